// Stand-in for the publisher's account and telemetry SDK: sends nothing and answers as a service that nobody is signed in to.
using System.Collections.Generic;
using System.Threading.Tasks;
using PDX.SDK.Contracts;
using PDX.SDK.Contracts.Configuration;
using PDX.SDK.Contracts.Credential;
using PDX.SDK.Contracts.Enums;
using PDX.SDK.Contracts.Service.Account.Result;
using PDX.SDK.Contracts.Service.Inventory.Result;
using PDX.SDK.Contracts.Service.Profile.Result;
using PDX.SDK.Contracts.Service.Telemetry.Models;

namespace PDX.SDK
{
	public class Context : IContext
	{
		public AccountService Account { get; } = new AccountService();
		public ProfileService Profile { get; } = new ProfileService();
		public InventoryService Inventory { get; } = new InventoryService();
		public TelemetryService Telemetry { get; } = new TelemetryService();

		/// <summary>
		/// All three arguments are ignored and the task comes back already completed. Every service
		/// in the context answers at once with a newly constructed result, so Success is false and
		/// the other properties are null.
		/// </summary>
		public static Task<IContext> Create(Platform platform, string gameId, Config config)
		{
			return Task.FromResult<IContext>(new Context());
		}

		public Task<Result> Shutdown()
		{
			return Task.FromResult(new Result());
		}
	}
}

namespace PDX.SDK.Contracts
{
	public interface IContext
	{
		AccountService Account { get; }
		ProfileService Profile { get; }
		InventoryService Inventory { get; }
		TelemetryService Telemetry { get; }
		Task<Result> Shutdown();
	}

	public class Result
	{
		public bool Success { get; set; }
	}

	public class AccountService
	{
		/// <summary>
		/// The credential is ignored: the result has Success false and a null UserId, as when no
		/// one is signed in.
		/// </summary>
		public Task<LoginResult> Login(ICredential credential)
		{
			return Task.FromResult(new LoginResult());
		}

		public Task<StartupResult> Startup()
		{
			return Task.FromResult(new StartupResult());
		}

		public Task<Result> Logout()
		{
			return Task.FromResult(new Result());
		}
	}

	public class ProfileService
	{
		public Task<GetProfileResult> Get()
		{
			return Task.FromResult(new GetProfileResult());
		}
	}

	public class InventoryService
	{
		public Task<InventoryItemsResult> GetInventoryItems()
		{
			return Task.FromResult(new InventoryItemsResult());
		}
	}

	public class TelemetryService
	{
		/// <summary>
		/// The events are discarded and nothing is sent, yet the call still completes with a new
		/// result whose Success is false.
		/// </summary>
		public Task<Result> Send(List<JsonEventBuilder> events)
		{
			return Task.FromResult(new Result());
		}
	}
}

namespace PDX.SDK.Contracts.Configuration
{
	public class Config
	{
		public string GameVersion { get; set; }
		public Ecosystem Ecosystem { get; set; }
		public string UserIdType { get; set; }
		public bool TelemetryDebugEnabled { get; set; }
		public bool SkipLegalChecksAndEnableTelemetry { get; set; }
		public BackendEnvironment Environment { get; set; }
		public string DiskIORoot { get; set; }
	}
}

namespace PDX.SDK.Contracts.Enums
{
	public enum Platform { Steam }
	public enum Ecosystem { PARADOX }
	public enum BackendEnvironment { DEVELOP }
}

namespace PDX.SDK.Contracts.Credential
{
	public interface ICredential
	{
	}

	public class SessionToken : ICredential
	{
		public SessionToken(string token)
		{
		}
	}

	public class EmailAndPasswordCredential : ICredential
	{
		public EmailAndPasswordCredential(string email, string password)
		{
		}
	}
}

namespace PDX.SDK.Contracts.Service.Account.Result
{
	public class LoginResult : PDX.SDK.Contracts.Result
	{
		public string UserId { get; set; }
	}

	public class StartupResult : PDX.SDK.Contracts.Result
	{
	}
}

namespace PDX.SDK.Contracts.Service.Profile.Result
{
	public class GetProfileResult : PDX.SDK.Contracts.Result
	{
		public SocialProfile Social { get; set; }
	}

	public class SocialProfile
	{
		public string DisplayName { get; set; }
	}
}

namespace PDX.SDK.Contracts.Service.Inventory.Result
{
	public class InventoryItemsResult : PDX.SDK.Contracts.Result
	{
		public Dictionary<string, string> InventoryItems { get; set; }
	}
}

namespace PDX.SDK.Contracts.Service.Telemetry
{
	public class JsonBuilder
	{
		readonly List<Models.JsonEventBuilder> events = new List<Models.JsonEventBuilder>();

		public Models.JsonEventBuilder AddEvent(string name)
		{
			Models.JsonEventBuilder e = new Models.JsonEventBuilder(this, name);
			events.Add(e);
			return e;
		}

		public List<Models.JsonEventBuilder> Build()
		{
			return events;
		}
	}
}

namespace PDX.SDK.Contracts.Service.Telemetry.Models
{
	public class JsonEventBuilder
	{
		readonly JsonBuilder builder;
		public string Name { get; }
		public Dictionary<string, object> Payload { get; private set; }

		internal JsonEventBuilder(JsonBuilder builder, string name)
		{
			this.builder = builder;
			Name = name;
		}

		public JsonBuilder SetPayload(Dictionary<string, object> payload)
		{
			Payload = payload;
			return builder;
		}
	}
}
