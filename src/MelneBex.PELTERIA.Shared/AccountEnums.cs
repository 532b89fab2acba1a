namespace MelneBex.PELTERIA.Shared
{
	/// <summary>
	/// Kind of PELTERIA account the server reports.
	/// </summary>
	public enum AccountType
	{
		/// <summary>
		/// Numeric values follow declaration order, here and in every enum of this file, so
		/// inserting a member renumbers every member after it.
		/// </summary>
		Key,
		Trial,
		AccountFree
	}

	/// <summary>
	/// Subscription state of a PELTERIA account on the server.
	/// </summary>
	public enum AccountTypeStatus
	{
		Active,
		Expired,
		Disabled,
		TerminatedActiveActivity
	}

	/// <summary>
	/// Handheld account plan (names used by the server and by every settings file version).
	/// </summary>
	public enum AccountTypeName
	{
		/// <summary>
		/// None is 0, the value of an unset field.
		/// </summary>
		None,
		AACTSYNC1,
		ACT,
		ACT2005SYNC2,
		ACT2006SYNC2,
		ACT2008SYNC2,
		ACT2009SYNC2,
		ACT2010SYNC2,
		ALL,
		ALTAVISTA,
		AccountName,
		Android,
		AndroidBasic,
		AndroidPro,
		BB10Pro,
		BBBasic,
		BBEntry,
		BBPlayBookPro,
		BBPro,
		BBQNXWebAccess,
		BBWebAccess,
		BISPORTALL,
		Basic120,
		Basic40,
		Basic50R,
		Basic51,
		Basic65,
		BasicAccount,
		BlackBerry,
		BlackBerryBasic,
		BlackBerryEnterprise,
		BlackBerryEntry,
		BlackBerryProfessional,
		BlackBerryQNX,
		BrowseUser,
		COMACTSYNC,
		CONTACT,
		CRMOUTLOOK,
		CRMOnlyAccount,
		DANGER40,
		Enterprise,
		Entry,
		Entry120,
		Entry50,
		Entry70,
		EntryPremiumAccount,
		EntryStandardAccount,
		HHCRCONNECT,
		HHCRCONNECTCLOUD,
		HHCRCONNECTDEMOACCOUNT,
		HHCRCONNECTENTERPRISE,
		HHCRCONNECTMOBILE,
		HHCRCONNECTSAASSYNC,
		HHCRCONNECTTRIAL,
		/// <summary>
		/// IPad and iPad, IPhoneBasic and iPhoneBasic, IPhonePro and iPhonePro, and PlayBook and
		/// Playbook are distinct members differing only in case. Parsing names must be
		/// case-sensitive to tell them apart.
		/// </summary>
		IPad,
		IPadBasic,
		IPhone,
		IPhoneBasic,
		IPhonePro,
		LIGHTLOOP,
		LimitedBasic,
		LimitedEntry,
		LimitedPremium,
		MACTIVITY,
		MelneBex,
		PAPERLESSOFFIECE,
		PROFESSIONAL,
		Platinum,
		PlayBook,
		Playbook,
		PocketBlackBerry,
		PremierBasic,
		PremiumAccount,
		Pro120,
		Pro120R,
		Pro40,
		Pro50,
		Pro51,
		Pro65,
		Pro70,
		Roadbox,
		Siebel,
		Sugar_CRM,
		TRAXPDA20,
		TrialBasicAccount,
		TrialBasicPlus,
		TrialEnterprise,
		TrialOptimize,
		TrialPremier,
		TrialPremiumAccount,
		WM,
		WMBasic,
		WMEntry,
		WMPro,
		WindowsMobileBasic,
		WindowsMobileEnterprise,
		WindowsMobileEntry,
		WindowsMobilePro,
		WindowsMobileProfessional,
		Windows_Mobile_Premier,
		Windows_Mobile_Professional,
		Windows_Mobile_Std,
		Zumobi,
		iPad,
		iPadBasic,
		iPadPro,
		iPhoneBasic,
		iPhoneEnterprise,
		iPhoneEntry,
		iPhonePro,
		iPhoneProfessional,
		registered,
		registered_basic,
		registered_consultant_suite,
		registered_consultant_suite_trial,
		registered_gold,
		registered_offline_exchange_trial_basic,
		registered_offline_outlook_trial_basic,
		registered_onetime,
		registered_onetime_basic,
		registered_silver,
		registered_trial,
		registered_trial_basic,
		salesforce
	}

	/// <summary>
	/// PELTERIA Plus level of an account.
	/// </summary>
	public enum PELTERIAPlusType
	{
		None,
		ALLDATA,
		Basic,
		Gold,
		MID,
		MIN,
		MyPELTERIA,
		MyPELTERIAPlus,
		PELTERIAInitialType,
		PELTERIALite,
		PELTERIAPlus,
		PELTERIAPlusGPS,
		PROFESSIONAL,
		Premium,
		Silver,
		SmartPhone
	}

	/// <summary>
	/// Subscription the server sold for an account.
	/// </summary>
	public enum SubscriptionType
	{
		None,
		API,
		API1,
		API2,
		FreeSubscriptionType,
		PELTERIA,
		PremiumAPISubscription,
		Pro,
		StandardAPISubscription,
		WindowsOS
	}

	/// <summary>
	/// State of a handheld user in the settings.
	/// </summary>
	public enum UserStatus
	{
		/// <summary>
		/// Full is 0, so an unset UserStatus reads as Full.
		/// </summary>
		Full,
		Active,
		Inactive,
		Disabled,
		Invalid,
		ITEM_NONRENEWED
	}
}
