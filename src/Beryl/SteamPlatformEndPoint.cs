/*
 * Wraps a Steamworks networking identity and IP address, built from a Steam ID, a local port, an
 * IP string or a numeric IPv4. GetIPString falls back from the stored string to the formatted
 * address and then to a local host lookup.
 */
using System.Net;
using System.Net.Sockets;
using Steamworks;

namespace Beryl
{
	public class SteamPlatformEndPoint : PlatformEndPoint
	{
		public SteamNetworkingIdentity NetworkingIdentity;

		public SteamNetworkingIPAddr NetworkingIPAddr;

		public ushort port;

		public string ip;

		public uint numericalIP;

		/// <summary>
		/// Leaves the IP fields at their defaults, so ShouldDirectConnect returns false.
		/// </summary>
		public SteamPlatformEndPoint(CSteamID steam_id)
		{
			NetworkingIdentity.SetSteamID(steam_id);
		}

		/// <summary>
		/// Clears the address so only the port is set; with the Steam user API active, the identity
		/// also receives the local user's Steam ID.
		/// </summary>
		public SteamPlatformEndPoint(ushort port)
		{
			this.port = port;
			NetworkingIPAddr.Clear();
			if (GlobalStateManager.useSteamUserAPI())
			{
				NetworkingIPAddr.m_port = port;
				NetworkingIdentity.SetIPAddr(NetworkingIPAddr);
				NetworkingIdentity.SetSteamID(SteamUser.GetSteamID());
			}
			else
			{
				NetworkingIPAddr.m_port = port;
				NetworkingIdentity.SetIPAddr(NetworkingIPAddr);
			}
		}

		public SteamPlatformEndPoint(string ip, ushort port)
		{
			this.port = port;
			this.ip = ip;
			NetworkingIdentity = default(SteamNetworkingIdentity);
			// Parses "ip:port" together and derives numericalIP from the parsed address.
			NetworkingIPAddr.ParseString(ip + ":" + port);
			numericalIP = NetworkingIPAddr.GetIPv4();
			NetworkingIdentity.SetIPAddr(NetworkingIPAddr);
		}

		public SteamPlatformEndPoint(uint ip, ushort port)
		{
			this.port = port;
			numericalIP = ip;
			NetworkingIdentity = default(SteamNetworkingIdentity);
			NetworkingIPAddr.SetIPv4(ip, port);
			NetworkingIdentity.SetIPAddr(NetworkingIPAddr);
		}

		public string GetIPString(bool get_local = false)
		{
			if (!string.IsNullOrEmpty(ip))
			{
				return ip;
			}
			NetworkingIPAddr.ToString(out var pszAddr, bWithPort: false);
			if (!string.IsNullOrEmpty(pszAddr))
			{
				return pszAddr;
			}
			if (get_local)
			{
				// Returns the first IPv4 address starting with "192", otherwise the first IPv4
				// found, otherwise "".
				IPAddress[] addressList = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
				string text = "";
				foreach (IPAddress iPAddress in addressList)
				{
					if (iPAddress.AddressFamily != AddressFamily.InterNetwork)
					{
						continue;
					}
					string text2 = iPAddress.ToString();
					if (string.IsNullOrEmpty(text))
					{
						text = text2;
					}
					if (text2.StartsWith("192"))
					{
						return text2;
					}
				}
				if (!string.IsNullOrEmpty(text))
				{
					return text;
				}
			}
			return "";
		}

		/// <summary>
		/// numericalIP is nonzero only when the string or uint constructor stored one.
		/// </summary>
		public bool ShouldDirectConnect()
		{
			return numericalIP != 0;
		}

		public bool IsFakeIP()
		{
			return false;
		}
	}
}
