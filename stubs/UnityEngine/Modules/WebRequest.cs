// Stand-in for the engine's web requests (UnityEngine.Networking): a request really goes out through System.Net.Http and its answer comes back.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public abstract class DownloadHandler : IDisposable
	{
		internal byte[] received = new byte[0];

		public string text => System.Text.Encoding.UTF8.GetString(received);

		public void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}

	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		// The downloaded bytes decoded as an image, or null where they are none that can be read.
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				return t.LoadImage(received) ? t : null;
			}
		}

		public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
	}

	public abstract class UploadHandler : IDisposable
	{
		internal byte[] payload = new byte[0];

		public void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			payload = data ?? new byte[0];
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
	}

	public class UnityWebRequest : IDisposable
	{
		public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

		static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		readonly Dictionary<string, string> headers = new Dictionary<string, string>();
		UnityWebRequestAsyncOperation operation;

		public UnityWebRequest() { }

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url;
			this.method = method;
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);

		public string url { get; set; }
		public string method { get; set; } = "GET";
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public int timeout { get; set; }
		public long responseCode { get; private set; }
		public Result result { get; private set; } = Result.InProgress;
		public string error { get; private set; }

		public void SetRequestHeader(string name, string value) => headers[name] = value;

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (operation != null)
				return operation;
			operation = new UnityWebRequestAsyncOperation();
			Task.Run(Send);
			return operation;
		}

		async Task Send()
		{
			try
			{
				using var message = new HttpRequestMessage(new HttpMethod(method), url);
				if (uploadHandler != null)
					message.Content = new ByteArrayContent(uploadHandler.payload);
				foreach (var h in headers)
				{
					if (h.Value == null)
						continue;
					if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
					{
						message.Content ??= new ByteArrayContent(new byte[0]);
						message.Content.Headers.Remove(h.Key);
						message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
				using var cancel = new System.Threading.CancellationTokenSource();
				if (timeout > 0)
					cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
				using HttpResponseMessage response = await client.SendAsync(message, cancel.Token);
				byte[] body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
				responseCode = (long)response.StatusCode;
				if (downloadHandler != null)
					downloadHandler.received = body;
				if (responseCode >= 400)
				{
					error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
					result = Result.ProtocolError;
				}
				else
					result = Result.Success;
			}
			catch (OperationCanceledException)
			{
				error = "Request timeout";
				result = Result.ConnectionError;
			}
			catch (Exception e)
			{
				error = e.InnerException?.Message ?? e.Message;
				result = Result.ConnectionError;
			}
			operation.Complete();
		}

		public void Dispose()
		{
			downloadHandler?.Dispose();
			uploadHandler?.Dispose();
		}
	}
}
