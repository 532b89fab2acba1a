using System;
using System.Xml.Serialization;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.ConfigurationManager.MUP
{
	/// <summary>
	/// OAuth tokens of the Gmail or Outlook 365 account the alerts are sent from.
	/// </summary>
	public class Token
	{
		private Password m_accessToken = new Password("");
		private Password m_refreshToken = new Password("");
		/// <summary>
		/// Stays DateTime.MinValue until set.
		/// </summary>
		private DateTime m_expiryTime;

		public Token()
		{
		}

		public Password AccessToken
		{
			get {return m_accessToken;}
			set {m_accessToken = value;}
		}

		public Password RefreshToken
		{
			get {return m_refreshToken;}
			set {m_refreshToken = value;}
		}

		/// <summary>Saved under the element name ProfileLoader reads.</summary>
		[XmlElement("ExpityTime")]
		public DateTime ExpiryTime
		{
			// The XML name must stay as written; changing it would stop expiry times stored under
			// it from being read back.
			get {return m_expiryTime;}
			set {m_expiryTime = value;}
		}
	}
}
