/*
 * Holds proxy settings as plain mutable properties: the parameterless constructor leaves the proxy
 * off, the three-argument one turns it on with type, server and port, and SetAuth turns on
 * credentials as a separate step.
 */
namespace Drarolor.JabberICQ
{
	public class ProxyConnection
	{
		private bool proxyUse;
		private int proxyType;
		private string proxyServer;
		private int proxyPort;
		private bool proxyAuth;
		private string proxyUser;
		private string proxyPass;

		public bool Use
		{
			get { return proxyUse; }
			set { proxyUse = value; }
		}
		public string Server
		{
			get { return proxyServer; }
			set { proxyServer = value; }
		}
		public int Port
		{
			get	{ return proxyPort;	}
			set	{ proxyPort = value; }
		}
		public string User
		{
			get{ return proxyUser; }
			set { proxyUser = value; }
		}
		public string Pass
		{
			get	{ return proxyPass;	}
			set { proxyPass = value; }
		}
		public int TypeProxy
		{
			get { return proxyType;	}
			set	{ proxyType = value;	}
		}
		public bool Auth
		{
			get	{ return proxyAuth;	}
			set	{ proxyAuth = value; }
		}

		public ProxyConnection()
		{
			this.Use = false;
		}
		/// <summary>
		/// Auth stays false here, so credentials apply only after SetAuth is called.
		/// </summary>
		public ProxyConnection(int type, string server, int port)
		{
			this.Use = true;
			this.TypeProxy = type;
			this.Server = server;
			this.Port = port;
		}
		public void SetAuth(string user, string pass)
		{
			this.Auth = true;
			this.User = user;
			this.Pass = pass;
		}
		/// <summary>
		/// Gives host and port only, e.g. server "proxy" with port 8080 yields "proxy:8080"; type
		/// and credentials are left out.
		/// </summary>
		public override string ToString()
		{
			return this.Server + ":" + this.Port;
		}
	}
}
