namespace MelneBex.PELTERIA.Shared
{
	/// <summary>
	/// Access a handheld user has to a mapped field.
	/// </summary>
	public enum FieldSecurityAccess
	{
		/// <summary>
		/// None is the zero value, so an unset field of this type reads as None.
		/// </summary>
		None,
		AccessFullUpdate,
		AllowUpdate,
		Deny,
		Edit,
		Full_Control,
		NoAccess,
		NotAllowed,
		READWRITE,
		ReadOnly,
		ReadWrite,
		Read_Only
	}

	/// <summary>
	/// Data type of an ACT! field as the handheld knows it.
	/// </summary>
	public enum PELTERIADataType
	{
		/// <summary>
		/// Names are matched as written, so spellings that differ only in case or form, such as
		/// Email, EMAIL, String and STRING, are separate values.
		/// </summary>
		varchar,
		AnnualEvent,
		BOOL,
		Calculated,
		Character,
		Currency,
		Date,
		DateTime,
		Decimal,
		EMAIL,
		Email,
		InitialCaps,
		Lowercase,
		Memo,
		Number,
		PELTERIA_STRING,
		PHONENUMBER,
		Phone,
		Picture,
		STRING,
		String,
		Time,
		UIDoEntireDropdownRefresh,
		Uppercase,
		Url,
		WEB,
		YesNo,
		pelteriaString
	}
}
