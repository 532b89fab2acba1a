/*
 * Holds everything needed to send one alert e-mail: how to reach the sender (an SMTP server with
 * port, credentials and SSL, or the Gmail or Outlook 365 sender data with an OAuth Token), which
 * provider is chosen through EmailProviderType, and the recipients, subject and body of the
 * message. The parameterless constructor keeps the field defaults, and the full constructor
 * overwrites the fields it takes. Each property is a plain read/write accessor with no validation.
 */
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.ConfigurationManager.MUP
{
	/// <summary>
	/// How alert e-mails are sent (SMTP server, or a Gmail / Outlook 365 account signed in with OAuth)
	/// and, for a single message, to whom and what.
	/// </summary>
	public class EMailSettings
	{
		/// <summary>
		/// A new object starts with empty strings rather than nulls, port 25, a timeout of 100, a
		/// Password built from an empty string and the custom e-mail server as provider.
		/// </summary>
		private string m_smtpServer = "";
		/// <summary>
		/// The port is text, so any string is accepted here, including an empty or non-numeric one.
		/// </summary>
		private string m_smtpPort = "25";
		private int m_smtpTimeout = 100;
		private string m_emailUsername = "";
		private Password m_emailPassword = new Password("");
		private string m_sentFromName = "";
		private string m_sentFromEMail = "";
		private bool m_useAuth = false;
		private bool m_useSSL = false;
		/// <summary>
		/// Neither constructor takes a mode, so it stays None until the AuthenticationMode property
		/// is set.
		/// </summary>
		private SMTPAuthenticationMode m_authenticationMode = SMTPAuthenticationMode.None;
		private string m_toName = "";
		private string m_toEmail = "";
		private string m_body = "";
		private string m_subject = "";
		private bool m_isBodyHtml = false;
		private string m_ccName = "";
		private string m_ccEmail = "";
		private string m_bccName = "";
		private string m_bccEmail = "";
		/// <summary>
		/// The custom-server, Gmail and Outlook 365 sender data are stored side by side, and
		/// changing EmailProviderType clears none of the other sets.
		/// </summary>
		private string m_sentFromNameGmail = "";
		private string m_sentFromEMailGmail = "";
		private string m_authGmail = "";
		private string m_sentFromNameOutlook365 = "";
		private string m_sentFromEMailOutlook365 = "";
		private string m_authOutlook365 = "";
		private EmailProviderType m_emailProviderType = EmailProviderType.CustomEmailServer;
		/// <summary>
		/// A fresh Token by default, so a new object's Token is not null; the full constructor
		/// stores whatever token it is given, null included.
		/// </summary>
		private Token m_token = new Token();

		public EMailSettings()
		{
		}

		/// <summary>
		/// The token is kept by reference, so later changes to that Token object show through this
		/// object as well.
		/// </summary>
		public EMailSettings(string smtpServer, string smtpPort, string emailUsername, string emailPassword,
			string sentFromName, string sentFromEMail, int smtpTimeout, bool useAuth, bool useSSL,
			string toName, string toEmail, string body, string subject, bool isBodyHtml,
			string ccName, string ccEmail, string bccName, string bccEmail,
			string sentFromNameGmail, string sentFromEMailGmail, string authGmail,
			string sentFromNameOutlook365, string sentFromEMailOutlook365, string authOutlook365,
			EmailProviderType emailProviderType, Token token)
		{
			m_smtpServer = smtpServer;
			m_smtpPort = smtpPort;
			m_emailUsername = emailUsername;
			// The password arrives as a plain string and is wrapped in a new Password here,
			// whereas the EmailPassword property takes a Password object directly.
			m_emailPassword = new Password(emailPassword);
			m_sentFromName = sentFromName;
			m_sentFromEMail = sentFromEMail;
			m_smtpTimeout = smtpTimeout;
			m_useAuth = useAuth;
			m_useSSL = useSSL;
			m_toName = toName;
			m_toEmail = toEmail;
			m_body = body;
			m_subject = subject;
			m_isBodyHtml = isBodyHtml;
			m_ccName = ccName;
			m_ccEmail = ccEmail;
			m_bccName = bccName;
			m_bccEmail = bccEmail;
			m_sentFromNameGmail = sentFromNameGmail;
			m_sentFromEMailGmail = sentFromEMailGmail;
			m_authGmail = authGmail;
			m_sentFromNameOutlook365 = sentFromNameOutlook365;
			m_sentFromEMailOutlook365 = sentFromEMailOutlook365;
			m_authOutlook365 = authOutlook365;
			m_emailProviderType = emailProviderType;
			m_token = token;
		}

		public string SmtpServer { get {return m_smtpServer;} set {m_smtpServer = value;} }
		public string SmtpPort { get {return m_smtpPort;} set {m_smtpPort = value;} }
		public int SmtpTimeout { get {return m_smtpTimeout;} set {m_smtpTimeout = value;} }
		public string EmailUsername { get {return m_emailUsername;} set {m_emailUsername = value;} }
		public Password EmailPassword { get {return m_emailPassword;} set {m_emailPassword = value;} }
		public string SentFromName { get {return m_sentFromName;} set {m_sentFromName = value;} }
		public string SentFromEMail { get {return m_sentFromEMail;} set {m_sentFromEMail = value;} }
		public bool UseAuth { get {return m_useAuth;} set {m_useAuth = value;} }
		public bool UseSSL { get {return m_useSSL;} set {m_useSSL = value;} }
		public SMTPAuthenticationMode AuthenticationMode { get {return m_authenticationMode;} set {m_authenticationMode = value;} }
		/// <summary>
		/// To, CC and BCC each hold one name and one address as plain strings; nothing here parses
		/// or checks the addresses.
		/// </summary>
		public string To_Name { get {return m_toName;} set {m_toName = value;} }
		public string To_Email { get {return m_toEmail;} set {m_toEmail = value;} }
		public string Body { get {return m_body;} set {m_body = value;} }
		public string Subject { get {return m_subject;} set {m_subject = value;} }
		public bool IsBodyHtml { get {return m_isBodyHtml;} set {m_isBodyHtml = value;} }
		public string CC_Name { get {return m_ccName;} set {m_ccName = value;} }
		public string CC_Email { get {return m_ccEmail;} set {m_ccEmail = value;} }
		public string BCC_Name { get {return m_bccName;} set {m_bccName = value;} }
		public string BCC_Email { get {return m_bccEmail;} set {m_bccEmail = value;} }
		public string SentFromNameGmail { get {return m_sentFromNameGmail;} set {m_sentFromNameGmail = value;} }
		public string SentFromEMailGmail { get {return m_sentFromEMailGmail;} set {m_sentFromEMailGmail = value;} }
		public string AuthGmail { get {return m_authGmail;} set {m_authGmail = value;} }
		public string SentFromNameOutlook365 { get {return m_sentFromNameOutlook365;} set {m_sentFromNameOutlook365 = value;} }
		public string SentFromEMailOutlook365 { get {return m_sentFromEMailOutlook365;} set {m_sentFromEMailOutlook365 = value;} }
		public string AuthOutlook365 { get {return m_authOutlook365;} set {m_authOutlook365 = value;} }
		public EmailProviderType EmailProviderType { get {return m_emailProviderType;} set {m_emailProviderType = value;} }
		public Token Token { get {return m_token;} set {m_token = value;} }
	}
}
