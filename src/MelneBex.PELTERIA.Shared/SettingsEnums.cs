using System.Xml.Serialization;

namespace MelneBex.PELTERIA.Shared
{
	/// <summary>
	/// Which program the settings belong to (registry value PELTERIAMode: 0 = MUP, else CP).
	/// The names of the multiple user (admin console) mode from the several versions are one value; MUP
	/// stands where the runtime's name lookup (binary search over the values) finds it, so ToString()
	/// gives "MUP", and the first name (the one XmlSerializer writes) is saved as "MUP" too: ProfileLoader
	/// compares the two.
	/// </summary>
	public enum PELTERIAPluginMode
	{
		/// <summary>
		/// XmlEnum on this member names value 0 "MUP" in XML, whichever alias the code used.
		/// </summary>
		[XmlEnum("MUP")]
		Mobile = 0,
		MULTIPLE_USER_MODE = Mobile,
		MODE_1 = Mobile,
		SmartClient = Mobile,
		PELTERIAPlugin = Mobile,
		MUP = Mobile,
		NonPlugin = Mobile,
		/// <summary>
		/// CP and the later modes each have their own value; only value 0 has aliases.
		/// </summary>
		CP = 1,
		SUP = 2,
		ACT = 3,
		Activesync = 4
	}

	/// <summary>
	/// SMTP authentication, in the order of the SMTP mode list (0 = none, 1 = plain text, 2 = NTLM).
	/// </summary>
	public enum SMTPAuthenticationMode
	{
		/// <summary>
		/// Values are the positions in the SMTP authentication list of ResourceUtils; keep the two
		/// in step.
		/// </summary>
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
		/// <summary>
		/// Outlook is an alias, so a comparison against either name matches the same value.
		/// </summary>
		Outlook = Outlook365
	}
}
