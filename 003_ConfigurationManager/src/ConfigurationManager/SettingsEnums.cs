namespace MelneBex.PELTERIA.Shared
{
	/// <summary>
	/// Which program the settings belong to (registry value PELTERIAMode: 0 = MUP, else CP).
	/// The names of the multiple user (admin console) mode from the several versions are one value.
	/// </summary>
	public enum PELTERIAPluginMode
	{
		MUP = 0,
		Mobile = MUP,
		MULTIPLE_USER_MODE = MUP,
		MODE_1 = MUP,
		SmartClient = MUP,
		PELTERIAPlugin = MUP,
		CP = 1,
		SUP = 2,
		ACT = 3,
		Activesync = 4,
		NonPlugin = 5
	}

	/// <summary>
	/// SMTP authentication, in the order of the SMTP mode list (0 = none, 1 = plain text, 2 = NTLM).
	/// </summary>
	public enum SMTPAuthenticationMode
	{
		None = 0,
		NONE = None,
		Anonymous = None,
		PlainText = 1,
		Ntlm = 2
	}

	/// <summary>
	/// Who sends the e-mail: a custom SMTP server, Gmail or Outlook 365 (both signed in with OAuth).
	/// </summary>
	public enum EmailProviderType
	{
		CustomEmailServer = 0,
		SMTP = CustomEmailServer,
		Gmail = 1,
		Outlook365 = 2,
		Outlook = Outlook365
	}
}
