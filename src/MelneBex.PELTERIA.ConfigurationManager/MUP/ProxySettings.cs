/*
 * Holds the proxy address, port, optional user name and Password, and the HTTP version as plain
 * read/write values; a new instance has the proxy off, empty strings, an empty Password and HTTP
 * 1.1.
 */
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.ConfigurationManager.MUP
{
	/// <summary>
	/// The proxy the console and the sync engine reach the PELTERIA server through.
	/// </summary>
	public class ProxySettings
	{
		private bool m_enabled = false;
		private string m_address = "";
		/// <summary>
		/// The port is text, so any string is accepted, including the empty default.
		/// </summary>
		private string m_port = "";
		private bool m_authorizationRequired = false;
		/// <summary>
		/// The user name and password are kept whether or not AuthorizationRequired is set;
		/// clearing that flag removes neither.
		/// </summary>
		private string m_proxyUserName = "";
		private Password m_proxyPassword = new Password("");
		private HttpProtocolVersion m_protocolVersion = HttpProtocolVersion.V1_1;

		public ProxySettings()
		{
		}

		public bool Enabled
		{
			get {return m_enabled;}
			set {m_enabled = value;}
		}

		public string Address
		{
			get {return m_address;}
			set {m_address = value;}
		}

		public string Port
		{
			get {return m_port;}
			set {m_port = value;}
		}

		public bool AuthorizationRequired
		{
			get {return m_authorizationRequired;}
			set {m_authorizationRequired = value;}
		}

		public string ProxyUserName
		{
			get {return m_proxyUserName;}
			set {m_proxyUserName = value;}
		}

		public Password ProxyPassword
		{
			get {return m_proxyPassword;}
			set {m_proxyPassword = value;}
		}

		public HttpProtocolVersion ProtocolVersion
		{
			get {return m_protocolVersion;}
			set {m_protocolVersion = value;}
		}
	}
}
