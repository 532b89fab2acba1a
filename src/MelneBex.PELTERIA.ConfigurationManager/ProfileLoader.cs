/*
 * Reads a saved profile XML file and copies its contents onto a ConfigurationMgr. The plugin mode
 * stored in the file must match the manager's mode; after that the optional LastTimeSynced date,
 * the application settings and the per-database settings list are loaded, in that order.
 * loadProfile is the only public entry and hands each sub-element to a private helper that either
 * fills an object it is given or builds and returns a new one. Most lookups try a capitalized
 * element name and then a lower-case or alternative spelling, skip optional elements that are
 * missing, and parse text with Convert, so malformed values surface as exceptions from Convert.
 * Helpers that turn text into an enum compare it with the enum member names case-sensitively and
 * fall back to a fixed default when nothing matches.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Xml;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.ConfigurationManager
{
  /// <summary>
  /// Declares no fields, so one instance can load any number of files; every helper receives the
  /// objects it reads from and writes to as arguments.
  /// </summary>
  public class ProfileLoader
  {
    public ProfileLoader()
    {
    }

    /// <summary>
    /// XmlDocument.Load throws before anything on cfgMgr changes if the file is missing or the XML
    /// is malformed. After the mode check, values are written onto cfgMgr as they are read, so an
    /// exception part way through leaves cfgMgr with the earlier parts already replaced and the
    /// later parts untouched.
    /// </summary>
    public void loadProfile(ConfigurationMgr cfgMgr, String configFileName) {

      XmlDocument profileDoc = new XmlDocument();
      profileDoc.Load(configFileName);
      XmlElement root = profileDoc.DocumentElement;

      // The root must have a PluginMode child, and its text is compared case-sensitively with the
      // member name of cfgMgr.PluginMode, so a file saved in one mode cannot be loaded into a
      // manager in another. For example, a manager in Activesync mode rejects any file whose
      // PluginMode text is not exactly Activesync, and the exception message carries both values.
      XmlElement xeMode = (XmlElement)root["PluginMode"];
      String mode = cfgMgr.PluginMode.ToString();
      if (!mode.Equals(xeMode.InnerText))
      {
        String msg = String.Format("Unable to load saved profile. Error is: Looking for plugin mode:{0}, found:{1}", 
          cfgMgr.PluginMode, xeMode.InnerText);
        throw new Exception(msg);
      }

      // The variable is reused for the optional LastTimeSynced element; when the element is
      // absent, the manager keeps its current value. Convert.ToDateTime parses with the current
      // culture, so dates are read back correctly only under a culture that accepts the format
      // they were saved in.
      xeMode = (XmlElement)root["LastTimeSynced"];
      if (xeMode != null)
        cfgMgr.LastTimeSynced = Convert.ToDateTime(xeMode.InnerText);

      // When both elements exist, the one named PELTERIAAppSettingsMUP takes priority over
      // AppSettings. If neither exists, the load stops with an exception after PluginMode and
      // LastTimeSynced have already been applied.
      String sAppSettingsElementName = "PELTERIAAppSettingsMUP";  
      XmlElement xeAppSettings = (XmlElement)root[sAppSettingsElementName]; // this is for the new version
      if (xeAppSettings == null)
        xeAppSettings = (XmlElement)root["AppSettings"];  // this is for the old version
      if (xeAppSettings != null)
      {
        // Start and end entries bracket the step in the application log. If loadAppSettings
        // throws, no end entry is written, which shows which step failed.
        GlobalUtils.WriteToApplicationLog("ProfileLoader: load app settings", EventLogEntryType.Information);
        // The manager's own AppSettings object is filled in place rather than replaced, so any
        // value missing from the file keeps whatever the object already held.
        this.loadAppSettings(cfgMgr.PluginMode, cfgMgr.AppSettings, xeAppSettings);
        GlobalUtils.WriteToApplicationLog("ProfileLoader: load app settings end", EventLogEntryType.Information);
      }
      else
        throw new Exception(String.Format("Invalid configuration file: {0} Application settings doesn't exist!", configFileName));

      // DBSettingsList is optional. When it is absent, cfgMgr.DBSettingsList is left as it was;
      // when it is present, loadDBSettings replaces the whole array.
      XmlElement xeDBSettingsList = (XmlElement)root["DBSettingsList"];
      if (xeDBSettingsList != null)
      {
        GlobalUtils.WriteToApplicationLog("ProfileLoader: load db settings", EventLogEntryType.Information);
        this.loadDBSettings(cfgMgr, xeDBSettingsList);
        GlobalUtils.WriteToApplicationLog("ProfileLoader: load db settings end", EventLogEntryType.Information);
      }

    }

    /// <summary>
    /// Fills appSettings in place. The common fields are read in every mode. The remaining fields
    /// are read only when mode is not Activesync, which is why the object is treated as
    /// PELTERIAAppSettingsMUP in that branch.
    /// </summary>
    private void loadAppSettings(PELTERIAPluginMode mode, PELTERIAAppSettings appSettings, XmlElement appElement)
    {
      XmlElement xeEl;

      // PELTERIAServer is copied as raw text, with surrounding whitespace kept.
      xeEl = (XmlElement)appElement["PELTERIAServer"];
      if (xeEl != null)
        appSettings.PELTERIAServer = xeEl.InnerText;

      xeEl = (XmlElement)appElement["LogFilesLocation"];
      // LogFilesLocation is always built from the install directory plus a Log folder and a
      // trailing directory separator. For an install directory of C:\App\ on Windows, the result
      // is C:\App\Log\.
      appSettings.LogFilesLocation = GlobalUtils.getInstallDir() + "Log" + System.IO.Path.DirectorySeparatorChar;

      xeEl = (XmlElement)appElement["LogFileSize"];
      // LogFileSize is parsed as a 16-bit integer, so text above 32767 throws OverflowException
      // and non-numeric text throws FormatException.
      if (xeEl != null)
        appSettings.LogFileSize = Convert.ToInt16(xeEl.InnerText);

      xeEl = (XmlElement)appElement["CreateExtensiveLogFiles"];
      // Convert.ToBoolean accepts True or False in any letter case and throws FormatException for
      // other text such as 1 or yes. The same rule applies to every boolean element read in this
      // class.
      if (xeEl != null)
        appSettings.CreateExtensiveLogFiles = Convert.ToBoolean(xeEl.InnerText);

      xeEl = (XmlElement)appElement["NotifyUpdates"];
      if (xeEl != null)
        appSettings.NotifyUpdates = Convert.ToBoolean(xeEl.InnerText);

      // Activesync mode has no extra application settings, so the empty branch leaves the common
      // fields as the only ones loaded.
      if (mode == PELTERIAPluginMode.Activesync)
      {
      }  // end of ActiveSync
      else // MUP
      {
        // In any mode other than Activesync, the caller must supply a PELTERIAAppSettingsMUP
        // instance; any other type makes this cast throw InvalidCastException.
        PELTERIAAppSettingsMUP o = (PELTERIAAppSettingsMUP)appSettings;

        // UsePassword is read before MUPPassword so that the password check below can override it.
        xeEl = (XmlElement)appElement["UsePassword"];
        if (xeEl != null)
        {
          o.UsePassword = Convert.ToBoolean(xeEl.InnerText);
        }

        // A password whose decrypted text is neither empty nor PASSWORD in any letter case forces
        // UsePassword to true, even if the file stored false. For example, a stored plain text of
        // Password upper-cases to PASSWORD and leaves the flag as read, while any other non-empty
        // text turns it on.
        xeEl = (XmlElement)appElement["MUPPassword"];
        if (xeEl != null)
        {
          o.MUPPassword = this.createPassword(xeEl);
          if (!o.MUPPassword.getDecryptedText().Equals("")  &&  !o.MUPPassword.getDecryptedText().ToUpper().Equals("PASSWORD"))
            o.UsePassword = true;
        }

        // RememberPassword and MUPEmail are optional and overwrite the MUP settings only when
        // present.
        xeEl = (XmlElement)appElement["RememberPassword"];
        if (xeEl != null)
        {
          o.RememberPassword = Convert.ToBoolean(xeEl.InnerText);
        }

        xeEl = (XmlElement)appElement["MUPEmail"];
        if (xeEl != null)
        {
          o.MUPEmail = xeEl.InnerText;
        }

        // The value starts as Weekly, so unknown or misspelled text falls back to Weekly. Each
        // comparison is a case-sensitive match against one member name, and member names are
        // distinct, so at most one check can match and the order of the checks does not change the
        // result. For example, daily in lower case yields Weekly, not Daily.
        xeEl = (XmlElement)appElement["CheckForDeletedFrequency"];
        if (xeEl != null)
        {
          CheckForDeleted v = CheckForDeleted.Weekly;
          if (xeEl.InnerText.Equals(CheckForDeleted.FirstSyncOnly.ToString()))
            v = CheckForDeleted.FirstSyncOnly;
          if (xeEl.InnerText.Equals(CheckForDeleted.Daily.ToString()))
            v = CheckForDeleted.Daily;
          if (xeEl.InnerText.Equals(CheckForDeleted.EveryTwoWeeks.ToString()))
            v = CheckForDeleted.EveryTwoWeeks;
          if (xeEl.InnerText.Equals(CheckForDeleted.Never.ToString()))
            v = CheckForDeleted.Never;
          if (xeEl.InnerText.Equals(CheckForDeleted.EverySync.ToString()))
            v = CheckForDeleted.EverySync;
          if (xeEl.InnerText.Equals(CheckForDeleted.Weekly.ToString()))
            v = CheckForDeleted.Weekly;
          o.CheckForDeletedFrequency = v;
        }

        // Proxy, SyncSchedule, EmailSettings and the alert and security sections are filled into
        // objects the MUP settings already own, so those objects must be non-null before loading.
        // An absent element leaves its object untouched.
        xeEl = (XmlElement)appElement["Proxy"];
        if (xeEl != null)
          this.loadProxySettings(o.Proxy, xeEl);

        xeEl = (XmlElement)appElement["SyncSchedule"];
        if (xeEl != null)
          this.loadSyncScheduleSettings(o.SyncSchedule, xeEl);

        xeEl = (XmlElement)appElement["EmailSettings"];
        if (xeEl != null)
          this.loadEmailSettings(o.EmailSettings, xeEl);

        xeEl = (XmlElement)appElement["ErrorAlerts"];
        if (xeEl != null)
          this.loadErrorAlertsSettings(o.ErrorAlerts, xeEl);

        xeEl = (XmlElement)appElement["StatusAlerts"];
        if (xeEl != null)
          this.loadStatusAlertsSettings(o.StatusAlerts, xeEl);

        xeEl = (XmlElement)appElement["UpgradeAlerts"];
        if (xeEl != null)
          this.loadUpgradeAlertsSettings(o.UpgradeAlerts, xeEl);

        // The three flags below are optional booleans that keep their current values when missing.
        xeEl = (XmlElement)appElement["IsAdminSecurityChanged"];
        if (xeEl != null)
          o.IsAdminSecurityChanged = Convert.ToBoolean(xeEl.InnerText);

        xeEl = (XmlElement)appElement["SendEmailWhenEnabled"];
        if (xeEl != null)
          o.SendEmailWhenEnabled = Convert.ToBoolean(xeEl.InnerText);

        xeEl = (XmlElement)appElement["SendEmailWhenDisabled"];
        if (xeEl != null)
          o.SendEmailWhenDisabled = Convert.ToBoolean(xeEl.InnerText);

        xeEl = (XmlElement)appElement["PELTERIASecurity"];
        if (xeEl != null)
          this.loadPELTERIASecuritySettings(o.PELTERIASecurity, xeEl);


        // RestartServiceAfter is a 16-bit value; text outside -32768 to 32767 throws
        // OverflowException.
        xeEl = (XmlElement)appElement["RestartServiceAfter"];
        if (xeEl != null)
          o.RestartServiceAfter = System.Convert.ToInt16(xeEl.InnerText);

      }  //end of MUP configuration settings
    }


    /// <summary>
    /// Builds a new array with one HHCDBSettings for each child of DBSettingsList, in document
    /// order; an empty DBSettingsList element yields an empty array. The manager's array is
    /// assigned only after the loop, so a failure in any entry aborts the whole list and leaves the
    /// previous DBSettingsList in place.
    /// </summary>
    private void loadDBSettings(ConfigurationMgr cfgMgr, XmlElement dbListElement)
    {
      HHCDBSettings dbSettings;
      ArrayList dbSettingsAL = new ArrayList();
      XmlNodeList dbSettingsList = dbListElement.ChildNodes;
      foreach (XmlNode dbNode in dbSettingsList)
      {
        dbSettings = this.getDBSetting(cfgMgr.PluginMode, dbNode); 
        dbSettingsAL.Add(dbSettings);
      }
      cfgMgr.DBSettingsList = (HHCDBSettings[])dbSettingsAL.ToArray(typeof(HHCDBSettings));
    }

    /// <summary>
    /// Builds one database entry. DatabaseFileName, AdminUserName, DeleteFromDB,
    /// IsSetForSendAllData and LastTimeSaved are read without a null check, so each of them must be
    /// present or a NullReferenceException aborts the load. The other elements are optional and
    /// leave the new object's defaults when missing.
    /// </summary>
    private HHCDBSettings getDBSetting(PELTERIAPluginMode mode, XmlNode dbNode)
    {
      HHCDBSettings dbSettings = new HHCDBSettings();
      XmlElement xe = (XmlElement)dbNode["DatabaseFileName"];
      dbSettings.DatabaseFileName = xe.InnerText;

      xe = (XmlElement)dbNode["AdminUserName"];
      dbSettings.AdminUserName = xe.InnerText;

      // AdminPasword and AdminPassword are both accepted. When both are present, the AdminPassword
      // element is read second and wins.
      xe = (XmlElement)dbNode["AdminPasword"];   
      if (xe != null)
      {
        dbSettings.AdminPassword = this.createPassword(xe);
      }

      xe = (XmlElement)dbNode["AdminPassword"];
      if (xe != null)
      {
        dbSettings.AdminPassword = this.createPassword(xe);
      }        

	  // backward compatibility:
      xe = (XmlElement)dbNode["CurrentHost"];
      // CurrentHost is optional, so files that carry it load the same way as files that do not.
      if (xe != null)
        dbSettings.CurrentHost = xe.InnerText;
		
      // DeleteFromDB and IsSetForSendAllData are mandatory booleans and must read True or False.
      xe = (XmlElement)dbNode["DeleteFromDB"];
      dbSettings.DeleteFromDB = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)dbNode["IsSetForSendAllData"];
      dbSettings.IsSetForSendAllData = Convert.ToBoolean(xe.InnerText);

      // Unlike the other optional fields, a missing IsSetForSendAllActivities is explicitly set to
      // false rather than left at the object's default.
      xe = (XmlElement)dbNode["IsSetForSendAllActivities"];
      if (xe != null)
        dbSettings.IsSetForSendAllActivities = Convert.ToBoolean(xe.InnerText);
      else
        dbSettings.IsSetForSendAllActivities = false;

      // LastTimeSaved is mandatory and parsed with the current culture.
      xe = (XmlElement)dbNode["LastTimeSaved"];
      dbSettings.LastTimeSaved = Convert.ToDateTime(xe.InnerText);

      // SyncStatus is optional here, but when it is present, all five of its children are required
      // by createSyncStatus.
      xe = (XmlElement)dbNode["SyncStatus"];
      if (xe != null)
        dbSettings.SyncStatus = this.createSyncStatus(xe);

      // createSyncConfig returns null in Activesync mode, so SyncConfig stays null for such
      // entries. In other modes it requires a SyncConfigMUP or SyncConfig child.
      dbSettings.SyncConfig = this.createSyncConfig(mode, dbNode);

      // The same SyncConfigMUP or SyncConfig element is looked up again so that its FieldInfo
      // entries can serve as the fallback field list for users that carry none of their own. It is
      // null when neither element exists.
      XmlElement xeSyncConfig = (XmlElement)dbNode["SyncConfigMUP"];
      if (xeSyncConfig == null)
        xeSyncConfig = (XmlElement)dbNode["SyncConfig"];

      // The profile list is read independently of users; neither depends on the other in this
      // method.
      xe = (XmlElement)dbNode["SyncProfilesList"];
      if (xe != null)
        dbSettings.SyncProfilesList = this.createProfilesList(xe);

      xe = (XmlElement)dbNode["UserList"];
      if (xe != null)
        dbSettings.UserList = this.createUserList(xe, xeSyncConfig);

      // CultureInfoName and CurrencyISO are copied as plain strings without validation.
      xe = (XmlElement)dbNode["CultureInfoName"];
      if (xe != null)
        dbSettings.CultureInfoName = xe.InnerText;

      xe = (XmlElement)dbNode["CurrencyISO"];
      if (xe != null)
        dbSettings.CurrencyISO = xe.InnerText;

      // The activity type, priority, process and product lists each drop children whose name is
      // empty, so blank entries in the file do not appear in the arrays.
      xe = (XmlElement)dbNode["ActivityTypeList"];
      if (xe != null)
        dbSettings.ActivityTypeList = this.createActivityTypesList(xe);

      xe = (XmlElement)dbNode["Priorities"];
      if (xe != null)
        dbSettings.Priorities = this.createPriorities(xe);

      xe = (XmlElement)dbNode["ProcessList"];
      if (xe != null)
        dbSettings.ProcessList = this.createProcessList(xe);

      xe = (XmlElement)dbNode["Products"];
      if (xe != null)
        dbSettings.Products = this.createProducts(xe);

      // Database-level email settings are built as a new object by loadDBEmailSettings, whereas
      // the application-level ones are filled in place.
      xe = (XmlElement)dbNode["EmailSettings"];
      if (xe != null)
        dbSettings.EmailSettings = this.loadDBEmailSettings(xe);

      return dbSettings;
    }

    /// <summary>
    /// Builds one PELTERIAUser per child of UserList, in document order. cfgElement is the
    /// database's sync configuration element and is used only when a user has no FieldInfo of its
    /// own; opportunity fields fall back to an initial list instead.
    /// </summary>
    private PELTERIAUser[] createUserList(XmlElement userListElement, XmlElement cfgElement)
    {
      PELTERIAUser user;
      ArrayList pelteriaUsers = new ArrayList();
      XmlNodeList userList = userListElement.ChildNodes;
      
      foreach (XmlNode pelteriaUser in userList)
      {
        user = this.createPELTERIAUser(pelteriaUser);

        // The indexer finds a FieldInfo element directly under the user node, and that element's
        // parent is handed to getFieldInfoList. getFieldInfoList collects every FieldInfo element
        // beneath the parent at any depth through GetElementsByTagName.
        XmlElement xeFieldInfo = (XmlElement)pelteriaUser["FieldInfo"];
        if (xeFieldInfo != null)
        {
          XmlNode xn = xeFieldInfo.ParentNode; // FieldInfoList
          XmlElement xeFieldInfoList = (XmlElement)xn;
          if (xeFieldInfoList != null)
            user.FieldInfoList = this.getFieldInfoList(xeFieldInfoList);
        }
        // If FieldInfoList is still null, the database-wide configuration element supplies the
        // list. When that element is null too, FieldInfoList stays null.
        if (user.FieldInfoList == null)
        {   // for the backward compatibility
          if (cfgElement != null)
          {
            user.FieldInfoList = this.getFieldInfoList(cfgElement);
          }
        }

        // Opportunity fields follow the same pattern with OpportunityFieldInfo elements.
        // GetElementsByTagName matches exact names, so these elements are not picked up by the
        // FieldInfo search above, and FieldInfo elements are not picked up by this one.
        XmlElement xeOppFieldInfo = (XmlElement)pelteriaUser["OpportunityFieldInfo"];
        if (xeOppFieldInfo != null)
        {
          XmlNode xn = xeOppFieldInfo.ParentNode; // FieldInfoList
          XmlElement xeFieldInfoList = (XmlElement)xn;
          if (xeFieldInfoList != null)
            user.OpportunityFieldInfoList = this.getOpportunityFieldInfoList(xeFieldInfoList);
        }
        // A user without stored opportunity fields receives the list from
        // getInitOpportunityFieldInfoList instead of keeping a null list.
        if (user.OpportunityFieldInfoList == null)
        {
          user.OpportunityFieldInfoList = this.getInitOpportunityFieldInfoList(user);
        }
        
        pelteriaUsers.Add(user);
      }
      // The array keeps the document order of the UserList children, and an empty UserList yields
      // an empty array.
      return (PELTERIAUser[])pelteriaUsers.ToArray(typeof(PELTERIAUser));
    }

    /// <summary>
    /// Reads every per-user field, each of them optional. The order matters wherever two elements
    /// write the same property, because the later read overwrites the earlier one.
    /// </summary>
    private PELTERIAUser createPELTERIAUser(XmlNode userNode)
    {
      PELTERIAUser user = new PELTERIAUser();
      // ID is preferred over id; when neither exists, user.id keeps its default.
      XmlElement xe = (XmlElement)userNode["ID"];
      if (xe == null)  // compatibility
        xe = (XmlElement)userNode["id"];   
      if (xe != null)
        user.id = xe.InnerText;

      xe = (XmlElement)userNode["DBUserName"];
      if (xe != null)
        user.DBUserName = xe.InnerText;

      // Both passwords go through createPassword, so each can be stored either encrypted or as
      // plain text.
      xe = (XmlElement)userNode["DBPassword"];
      if (xe != null)
      {
        user.DBPassword = this.createPassword(xe);
      }

      xe = (XmlElement)userNode["PELTERIAUserName"];
      if (xe != null)
        user.PELTERIAUserName = xe.InnerText;

      xe = (XmlElement)userNode["PELTERIAPassword"];
      if (xe != null)
      {
        user.PELTERIAPassword = this.createPassword(xe);
      }

      // The counters differ in width. ContactsSent, NHSent and OpportunitiesSent parse as 32-bit
      // integers, while the received counters and the secondary-contact counters parse as 16-bit
      // integers and throw OverflowException above 32767.
      xe = (XmlElement)userNode["ContactsSent"];
      if (xe != null)
        user.ContactsSent = Convert.ToInt32(xe.InnerText);

      xe = (XmlElement)userNode["ContactsReceived"];
      if (xe != null)
        user.ContactsReceived = Convert.ToInt16(xe.InnerText);

      xe = (XmlElement)userNode["ActivitiesSent"];
      if (xe != null)
        user.ActivitiesSent = Convert.ToInt16(xe.InnerText);

      xe = (XmlElement)userNode["ActivitiesReceived"];
      if (xe != null)
        user.ActivitiesReceived = Convert.ToInt16(xe.InnerText);

      xe = (XmlElement)userNode["NHSent"];
      if (xe != null)
        user.NHSent = Convert.ToInt32(xe.InnerText);

      xe = (XmlElement)userNode["NHReceived"];
      if (xe != null)
        user.NHReceived = Convert.ToInt16(xe.InnerText);

      xe = (XmlElement)userNode["OpportunitiesSent"];
      if (xe != null)
        user.OpportunitiesSent = Convert.ToInt32(xe.InnerText);

      xe = (XmlElement)userNode["OpportunitiesReceived"];
      if (xe != null)
        user.OpportunitiesReceived = Convert.ToInt16(xe.InnerText);

      xe = (XmlElement)userNode["SecondaryContactsSent"];
      if (xe != null)
        user.SecondaryContactsSent = Convert.ToInt16(xe.InnerText);

      xe = (XmlElement)userNode["SecondaryContactsReceived"];
      if (xe != null)
        user.SecondaryContactsReceived = Convert.ToInt16(xe.InnerText);

      // The sync and permission flags below are plain optional booleans; each one is read
      // independently of the others.
      xe = (XmlElement)userNode["SyncON"];
      if (xe != null)
        user.SyncON = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["SyncAllContacts"];
      if (xe != null)
        user.SyncAllContacts = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["SyncPrivateContacts"];
      if (xe != null)
        user.SyncPrivateContacts = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["OneWaySync"];
      if (xe != null)
        user.OneWaySync = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["AllowExport"];
      if (xe != null)
        user.AllowExport = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["AllowSendAllData"];
      if (xe != null)
        user.AllowSendAllData = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["AllowCalendarExport"];
      if (xe != null)
        user.AllowCalendarExport= Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["AllowCalendarImport"];
      if (xe != null)
        user.AllowCalendarImport = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["AllowImport"];
      if (xe != null)
        user.AllowImport = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["SyncSecondaryContacts"];
      if (xe != null)
        user.SyncSecondaryContacts = Convert.ToBoolean(xe.InnerText);

      // SyncActivitesEnabled and the later SyncActivites element both write SyncActivities. When a
      // file has both, the SyncActivites value read further down is the one kept.
      xe = (XmlElement)userNode["SyncActivitesEnabled"];
      if (xe != null)
        user.SyncActivities = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["SyncClearedActivities"];
      if (xe != null)
        user.SyncClearedActivities = Convert.ToBoolean(xe.InnerText);

      // EnableDailyAlerts sets its own flag and, when true, also switches on SendAlerts in the
      // user's current DailyAlerts object. If a DailyAlerts element is present, it is read near
      // the end and replaces that object, so its own SendAlerts value wins.
      xe = (XmlElement)userNode["EnableDailyAlerts"];
      if (xe != null)
      {
        user.EnableDailyAlerts = Convert.ToBoolean(xe.InnerText);
        if (Convert.ToBoolean(xe.InnerText))
          user.DailyAlerts.SendAlerts = true;
      }

      // Each check compares the text with a member name, and a later matching assignment
      // overwrites an earlier one; text that matches no name leaves SyncModeUIRequest unchanged.
      xe = (XmlElement)userNode["SyncModeUIRequest"];
      if (xe != null)
      {
        if (xe.InnerText.Equals(SyncModeUIRequest.Manual.ToString()))
          user.SyncModeUIRequest = SyncModeUIRequest.Manual;
        if (xe.InnerText.Equals(SyncModeUIRequest.Select_From_Groups.ToString()))
          user.SyncModeUIRequest = SyncModeUIRequest.Select_From_Groups;
        if (xe.InnerText.Equals(SyncModeUIRequest.Automatic.ToString()))
          user.SyncModeUIRequest = SyncModeUIRequest.Automatic;
        if (xe.InnerText.Equals(SyncModeUIRequest.Select_From_List.ToString()))
          user.SyncModeUIRequest = SyncModeUIRequest.Select_From_List;
        // this was a mistake and for backward compatibility, there may be a few users with this value saved
        if (xe.InnerText.Equals(SyncModeUIRequest.Select_From_List.ToString())) // the same as legacy
          user.SyncModeUIRequest = SyncModeUIRequest.Select_From_Favorites;
      }

      // Group GUIDs are kept as the raw text of each child, without format checks.
      xe = (XmlElement)userNode["GroupsToSyncGUIDs"];
      if (xe != null)
        user.GroupsToSyncGUIDs = this.getGroupsToSyncGUIDs(xe);

      xe = (XmlElement)userNode["GroupForNewContactsGUID"];
      if (xe != null)
        user.GroupForNewContactsGUID = xe.InnerText;

      // NHTypesToSync keeps only entries with an id; see getNHTypesToSync.
      xe = (XmlElement)userNode["NHTypesToSync"];
      if (xe != null)
      {
        user.NHTypesToSync = this.getNHTypesToSync(xe);
      }

      // NumberNHToSync is the older combined element. When it is present, it sets NumberNToSync to
      // NumberNPerYearToSync and decodes the H count with the legacy mapping. The separate
      // NumberHToSync and NumberNToSync elements are read afterwards, so in a file with all three
      // they override it. For example, a user with only NumberNHToSync holding
      // NumberHPerYearToSync ends with NumberNToSync set to NumberNPerYearToSync and NumberHToSync
      // set to Sync4PerYear.
      xe = (XmlElement)userNode["NumberNHToSync"];
      if (xe != null)
      {
        user.NumberNToSync = NumberNToSync.NumberNPerYearToSync;
        user.NumberHToSync = this.getNumberHToSync(xe, true);
      }

      xe = (XmlElement)userNode["NumberHToSync"];
      if (xe != null)
        user.NumberHToSync = this.getNumberHToSync(xe, false);

      xe = (XmlElement)userNode["NumberNToSync"];
      if (xe != null)
        user.NumberNToSync = this.getNumberNToSync(xe);

      xe = (XmlElement)userNode["SyncActivites"]; // compatibility
      if (xe != null)
        user.SyncActivities = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["MapQSalesFields"]; 
      if (xe != null)
        user.MapQSalesFields = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["SyncOpportunities"]; 
      if (xe != null)
        user.SyncOpportunities = System.Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["SyncProducts"]; 
      if (xe != null)
        user.SyncProducts = System.Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["ActivityTypesToSync"];
      if (xe != null)
        user.ActivityTypesToSync = this.getActivityTypesToSync(xe);

      // ProcessesToSync and StatusesToSync replace the user's arrays wholesale when their elements
      // exist.
      xe = (XmlElement)userNode["ProcessesToSync"];
      if (xe != null)
        user.ProcessesToSync = this.getProcessesToSync(xe);

      xe = (XmlElement)userNode["StatusesToSync"];
      if (xe != null)
        user.StatusesToSync = this.getStatusesToSync(xe);

      // The three activity-window settings map text to enums with their own defaults:
      // AllActivities, OneMonth and Today.
      xe = (XmlElement)userNode["SyncActivitiesFor"];
      if (xe != null)
        user.SyncActivitiesFor = this.getSyncActivitiesFor(xe);

      xe = (XmlElement)userNode["SyncActivitiesStarting"];
      if (xe != null)
        user.SyncActivitiesStarting = this.getSyncActivitiesStarting(xe);

      xe = (XmlElement)userNode["SyncActivitiesEnding"];
      if (xe != null)
        user.SyncActivitiesEnding = this.getSyncActivitiesEnding(xe);

      // All date fields in this method are parsed with the current culture.
      xe = (XmlElement)userNode["LastTimeSync"];
      if (xe != null)
        user.LastTimeSync = Convert.ToDateTime(xe.InnerText);

      xe = (XmlElement)userNode["LastTimeDataReceived"];
      if (xe != null)
        user.LastTimeDataReceived = Convert.ToDateTime(xe.InnerText);
      
      xe = (XmlElement)userNode["IsSetForSendAllData"];
      if (xe != null)
        user.IsSetForSendAllData = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["IsSetForSendAllActivities"];
      if (xe != null)
        user.IsSetForSendAllActivities = Convert.ToBoolean(xe.InnerText);

      // FilterByActivitesStartDate and FilterActivitiesStartDate are independent elements; the
      // date is applied whether or not the flag is true.
      xe = (XmlElement)userNode["FilterByActivitesStartDate"];
      if (xe != null)
        user.FilterByActivitesStartDate = System.Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["FilterActivitiesStartDate"];
      if (xe != null)
        user.FilterActivitiesStartDate = System.Convert.ToDateTime(xe.InnerText);

      xe = (XmlElement)userNode["FilterByOpenActivites"];
      if (xe != null)
        user.FilterByOpenActivites = System.Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["IsBrowseUser"];
      if (xe != null)
        user.IsBrowseUser = System.Convert.ToBoolean(xe.InnerText);

      // Only user infos with a non-empty id are kept.
      xe = (XmlElement)userNode["UserInfoList"];
      if (xe != null)
        user.UserInfoList = this.createDBUserInfoList(xe);

      // A user without OpportunityUserInfoList gets the empty array from
      // createDBOpportunityInitUserInfoList, so the property is assigned in both cases.
      xe = (XmlElement)userNode["OpportunityUserInfoList"];
      if (xe != null)
        user.OpportunityUserInfoList = this.createDBOpportunityUserInfoList(xe);
      else
        user.OpportunityUserInfoList = this.createDBOpportunityInitUserInfoList(user);

      xe = (XmlElement)userNode["UseProfile"];
      if (xe != null)
        user.UseProfile = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["SyncProfileID"];
      if (xe != null)
        user.SyncProfileID = xe.InnerText;

      // The configuration-tracking flags and dates below are optional and overwrite the defaults
      // only when present.
      xe = (XmlElement)userNode["IsConfigSent"];
      if (xe != null)
        user.IsConfigSent = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["LastTimeConfigSync"];
      if (xe != null)
        user.LastTimeConfigSync = Convert.ToDateTime(xe.InnerText);

      xe = (XmlElement)userNode["LastTimeConfigSaved"];
      if (xe != null)
        user.LastTimeConfigSaved = Convert.ToDateTime(xe.InnerText);

      // The Is...Changed flags are stored as read; nothing here derives them from the other
      // values.
      xe = (XmlElement)userNode["IsSyncingScopeChanged"];
      if (xe != null)
        user.IsSyncingScopeChanged = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["IsOneWaySyncChanged"];
      if (xe != null)
        user.IsOneWaySyncChanged = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["IsAllowExportChanged"];
      if (xe != null)
        user.IsAllowExportChanged = Convert.ToBoolean(xe.InnerText);
      
      xe = (XmlElement)userNode["IsAllowSendAllDataChanged"];
      if (xe != null)
        user.IsAllowSendAllDataChanged = Convert.ToBoolean(xe.InnerText);
      
      xe = (XmlElement)userNode["IsAllowCalendarExportChanged"];
      if (xe != null)
        user.IsAllowCalendarExportChanged = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["IsAllowCalendarImportChanged"];
      if (xe != null)
        user.IsAllowCalendarImportChanged = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["IsAllowImportChanged"];
      if (xe != null)
        user.IsAllowImportChanged = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["IsSyncProductsChanged"];
      if (xe != null)
        user.IsSyncProductsChanged = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)userNode["LastRemoteDBSyncTime"];
      if (xe != null)
        user.LastRemoteDBSyncTime = Convert.ToDateTime(xe.InnerText);

      // AccountTypeName text goes through getAccType, which gives HHCRCONNECT for unknown names.
      xe = (XmlElement)userNode["AccountTypeName"];
      if (xe != null)
        user.AccountTypeName = this.getAccType(xe);

      xe = (XmlElement)userNode["SecurityPurchased"];
      if (xe != null)
        user.SecurityPurchased = Convert.ToBoolean(xe.InnerText);

      // PELTERIAPlusType text goes through getPELTERIAPlusType, which gives MIN for unknown names.
      xe = (XmlElement)userNode["PELTERIAPlusType"];
      if (xe != null)
        user.PELTERIAPlusType = this.getPELTERIAPlusType(xe);

      // A stored DailyAlerts section replaces the whole object as the last step, so everything in
      // it comes from this element or from EmailDailyAlerts defaults.
      xe = (XmlElement)userNode["DailyAlerts"];
      if (xe != null)
        user.DailyAlerts = this.loadDailyAlertsSettings(xe);

      return user;
    }

    /// <summary>
    /// Creates one SyncProfile per child of SyncProfilesList in document order; an empty element
    /// yields an empty list.
    /// </summary>
    private SyncProfilesList createProfilesList(XmlElement profilesElement)
    {
      SyncProfile profile;      
      SyncProfilesList pList = new SyncProfilesList();
      XmlNodeList profiles = profilesElement.ChildNodes;
      foreach (XmlNode xmlProfile in profiles)
      {
        profile = this.createProfile(xmlProfile);
        pList.Add(profile);
      }
      return pList;
    }

    /// <summary>
    /// Reads a sync profile with largely the same filter elements as createPELTERIAUser, each
    /// optional. Where two elements write one property, the later read wins.
    /// </summary>
    private SyncProfile createProfile(XmlNode profileNode)
    {
      SyncProfile profile = new SyncProfile();
      // ID is preferred over id, as for users.
      XmlElement xe = (XmlElement)profileNode["ID"];
      if (xe == null)
        xe = (XmlElement)profileNode["id"];
      if (xe != null)
        profile.id = xe.InnerText;

      xe = (XmlElement)profileNode["Name"];
      if (xe != null)
        profile.Name = xe.InnerText;

      xe = (XmlElement)profileNode["SyncAllContacts"];
      if (xe != null)
        profile.SyncAllContacts = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)profileNode["SyncActivities"];
      if (xe != null)
        profile.SyncActivities = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)profileNode["SyncOpportunities"];
      if (xe != null)
        profile.SyncOpportunities = System.Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)profileNode["SyncProducts"];
      if (xe != null)
        profile.SyncProducts = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)profileNode["MapQSalesFields"];
      if (xe != null)
        profile.MapQSalesFields = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)profileNode["GroupsToSyncGUIDs"];
      if (xe != null)
        profile.GroupsToSyncGUIDs = this.getGroupsToSyncGUIDs(xe);

      xe = (XmlElement)profileNode["GroupForNewContactsGUID"];
      if (xe != null)
        profile.GroupForNewContactsGUID = xe.InnerText;

      xe = (XmlElement)profileNode["NHTypesToSync"];
      if (xe != null)
      {
        profile.NHTypesToSync = this.getNHTypesToSync(xe);
      }

      // Uses the same legacy decoding as for users: NumberNHToSync sets NumberNToSync to
      // NumberNPerYearToSync and maps the H count with isLegacy true, and the newer elements read
      // next override both.
      xe = (XmlElement)profileNode["NumberNHToSync"]; //for backward compatibility
      if (xe != null)
      {
        profile.NumberNToSync = NumberNToSync.NumberNPerYearToSync;
        profile.NumberHToSync = this.getNumberHToSync(xe, true);
      }

      xe = (XmlElement)profileNode["NumberHToSync"];
      if (xe != null)
        profile.NumberHToSync = this.getNumberHToSync(xe, false);

      xe = (XmlElement)profileNode["NumberNToSync"];
      if (xe != null)
        profile.NumberNToSync = this.getNumberNToSync(xe);

      xe = (XmlElement)profileNode["PELTERIAActivityType"];
      if (xe != null)
        profile.ActivityTypesToSync = this.getActivityTypesToSync(xe);

      xe = (XmlElement)profileNode["ProcessesToSync"];
      if (xe != null)
        profile.ProcessesToSync = this.getProcessesToSync(xe);

      xe = (XmlElement)profileNode["StatusesToSync"];
      if (xe != null)
        profile.StatusesToSync = this.getStatusesToSync(xe);

      xe = (XmlElement)profileNode["SyncActivitiesFor"];
      if (xe != null)
        profile.SyncActivitiesFor = this.getSyncActivitiesFor(xe);

      xe = (XmlElement)profileNode["SyncActivitiesStarting"];
      if (xe != null)
        profile.SyncActivitiesStarting = this.getSyncActivitiesStarting(xe);

      xe = (XmlElement)profileNode["SyncActivitiesEnding"];
      if (xe != null)
        profile.SyncActivitiesEnding = this.getSyncActivitiesEnding(xe);

      xe = (XmlElement)profileNode["FilterByActivitesStartDate"];
      if (xe != null)
        profile.FilterByActivitesStartDate = Convert.ToBoolean(xe.InnerText);

      xe = (XmlElement)profileNode["FilterActivitesStartDate"];
      if (xe != null)
        profile.FilterActivitiesStartDate = Convert.ToDateTime(xe.InnerText);

      xe = (XmlElement)profileNode["FilterByOpenActivites"];
      if (xe != null)
        profile.FilterByOpenActivites = Convert.ToBoolean(xe.InnerText);

      // AlwaysSyncContactsCreatedByPELTERIA is optional and left at the profile's default when
      // missing.
      xe = (XmlElement)profileNode["AlwaysSyncContactsCreatedByPELTERIA"];
      if (xe != null)
        profile.AlwaysSyncContactsCreatedByPELTERIA = System.Convert.ToBoolean(xe.InnerText);

      // A profile's field lists sit under FieldInfoList and OpportunityFieldInfoList elements. The
      // getters collect every FieldInfo or OpportunityFieldInfo descendant of those elements.
      xe = (XmlElement)profileNode["FieldInfoList"];
      if (xe != null)
        profile.FieldInfoList = this.getFieldInfoList(xe);

      xe = (XmlElement)profileNode["OpportunityFieldInfoList"];
      if (xe != null)
        profile.OpportunityFieldInfoList = this.getOpportunityFieldInfoList(xe);

      // As for users, a profile without OpportunityUserInfoList receives an empty array.
      xe = (XmlElement)profileNode["OpportunityUserInfoList"];
      if (xe != null)
        profile.OpportunityUserInfoList = this.createDBOpportunityUserInfoList(xe);
      else
        profile.OpportunityUserInfoList = this.createDBOpportunityInitUserInfoList(profile);

      xe = (XmlElement)profileNode["IsSyncingScopeChanged"];
      if (xe != null)
        profile.IsSyncingScopeChanged = Convert.ToBoolean(xe.InnerText);

      // The account type uses the same mapping and HHCRCONNECT default as users.
      xe = (XmlElement)profileNode["AccountTypeName"];
      if (xe != null)
        profile.AccountTypeName = this.getAccType(xe);

      return profile;
    }

    /// <summary>
    /// Children without a non-empty name are left out, so the result can be shorter than the child
    /// count; otherwise the array keeps document order.
    /// </summary>
    private PELTERIAActivityType[] createActivityTypesList(XmlElement activityTypeElement)
    {
      PELTERIAActivityType activityType;
      ArrayList activityTypes = new ArrayList();
      XmlNodeList activityTypesNodes = activityTypeElement.ChildNodes;
      foreach (XmlNode xe in activityTypesNodes)
      {
        activityType = this.createActivityType(xe);
        if (!activityType.name.Equals(""))
          activityTypes.Add(activityType);
      }
      PELTERIAActivityType[] activityTypesList = (PELTERIAActivityType[])activityTypes.ToArray(typeof(PELTERIAActivityType));
      return activityTypesList;
    }

    private PELTERIAActivityType createActivityType(XmlNode priorityNode)
    {
      PELTERIAActivityType pelteriaActivityType = new PELTERIAActivityType();
      // GetAttribute returns an empty string for a missing attribute, so an activity type is
      // active unless the attribute is exactly false. True, FALSE and a missing attribute all give
      // active. The node must be an element for the cast to succeed.
      pelteriaActivityType.active = !((XmlElement)priorityNode).GetAttribute("active").Equals("false");
      // ActivityTypeName and ActivityTypeId are preferred, with name and id as fallbacks. The id
      // parses as a 16-bit integer.
      XmlElement xe = (XmlElement)priorityNode["ActivityTypeName"];
      if (xe == null)
        xe = (XmlElement)priorityNode["name"];
      if (xe != null)
        pelteriaActivityType.name = xe.InnerText;

      xe = (XmlElement)priorityNode["ActivityTypeId"];
      if (xe == null)
        xe = (XmlElement)priorityNode["id"];

      if (xe != null)
        pelteriaActivityType.id = Convert.ToInt16(xe.InnerText);

      // Nested note history types are optional and are built with the same empty-name filter.
      xe = (XmlElement)priorityNode["NoteHistoryTypeList"];
      if (xe != null)
        pelteriaActivityType.noteHistoryTypes = this.createHistoryTypesList(xe);

      return pelteriaActivityType;
    }

    /// <summary>
    /// Keeps note history types with a non-empty name, in document order.
    /// </summary>
    private PELTERIANoteHistoryType[] createHistoryTypesList(XmlElement historyTypesElement)
    {
      PELTERIANoteHistoryType historyType;
      ArrayList historyTypes = new ArrayList();
      XmlNodeList historyTypesNodes = historyTypesElement.ChildNodes;
      foreach (XmlNode xe in historyTypesNodes)
      {
        historyType = this.createHistoryType(xe);
        if (!historyType.name.Equals(""))
          historyTypes.Add(historyType);
      }
      PELTERIANoteHistoryType[] historyTypesList = (PELTERIANoteHistoryType[])historyTypes.ToArray(typeof(PELTERIANoteHistoryType));
      return historyTypesList;
    }

    private PELTERIANoteHistoryType createHistoryType(XmlNode historyTypeNode)
    {
      PELTERIANoteHistoryType noteHistoryType = new PELTERIANoteHistoryType();
      // NHistoryTypeName and NHistoryTypeId are preferred over name and id, and the id is a 16-bit
      // integer.
      XmlElement xe = (XmlElement)historyTypeNode["NHistoryTypeName"];
      if (xe == null)
        xe = (XmlElement)historyTypeNode["name"];
      if (xe != null)
        noteHistoryType.name = xe.InnerText;

      xe = (XmlElement)historyTypeNode["NHistoryTypeId"];
      if (xe == null)
        xe = (XmlElement)historyTypeNode["id"];
      if (xe != null)
        noteHistoryType.id = Convert.ToInt16(xe.InnerText);

      return noteHistoryType;
    }

    /// <summary>
    /// Keeps priorities with a non-empty name, in document order.
    /// </summary>
    private PELTERIAPriority[] createPriorities(XmlElement priorityElement)
    {
      PELTERIAPriority priority;
      ArrayList priorities = new ArrayList();
      XmlNodeList priorityNodes = priorityElement.ChildNodes;
      foreach (XmlNode xe in priorityNodes)
      {
        priority = this.createPriority(xe);
        if (!priority.name.Equals(""))
          priorities.Add(priority);
      }
      PELTERIAPriority[] priorityList = (PELTERIAPriority[])priorities.ToArray(typeof(PELTERIAPriority));

      return priorityList;
    }

    /// <summary>
    /// PriorityName and PriorityId win over name and id; the id parses as a 16-bit integer and
    /// stays at its default when both are missing.
    /// </summary>
    private PELTERIAPriority createPriority(XmlNode priorityNode)
    {
      PELTERIAPriority pelteriaPriority = new PELTERIAPriority();
      XmlElement xe = (XmlElement)priorityNode["PriorityName"];
      if (xe == null)
        xe = (XmlElement)priorityNode["name"];
      if (xe != null)
        pelteriaPriority.name = xe.InnerText;

      xe = (XmlElement)priorityNode["PriorityId"];
      if (xe == null)
        xe = (XmlElement)priorityNode["id"];
      if (xe != null)
        pelteriaPriority.id = Convert.ToInt16(xe.InnerText);

      return pelteriaPriority;
    }

    /// <summary>
    /// Keeps processes whose process text is non-empty.
    /// </summary>
    private PELTERIAProcess[] createProcessList(XmlElement processElement)
    {
      PELTERIAProcess process;
      ArrayList processes = new ArrayList();
      XmlNodeList processNodes = processElement.ChildNodes;
      foreach (XmlNode xe in processNodes)
      {
        process = this.createProcess(xe);
        if (!process.process.Equals(""))
          processes.Add(process);
      }
      PELTERIAProcess[] processesList = (PELTERIAProcess[])processes.ToArray(typeof(PELTERIAProcess));

      return processesList;
    }

    /// <summary>
    /// Also used by getProcessesToSync for Process nodes inside a user or a profile, where the
    /// caller then overwrites id and process. Process ids stay strings, unlike activity type and
    /// priority ids.
    /// </summary>
    private PELTERIAProcess createProcess(XmlNode processNode)
    {
      PELTERIAProcess pelteriaProcess = new PELTERIAProcess();
      // Follows the same rule as activity types: only the exact text false deactivates a process.
      pelteriaProcess.active = !((XmlElement)processNode).GetAttribute("active").Equals("false");
      XmlElement xe = (XmlElement)processNode["ProcessName"];
      if (xe == null)
        xe = (XmlElement)processNode["process"];
      if (xe != null)
        pelteriaProcess.process = xe.InnerText;

      xe = (XmlElement)processNode["ProcessId"];
      if (xe == null)
        xe = (XmlElement)processNode["id"];
      if (xe != null)
        pelteriaProcess.id = xe.InnerText;

      // The description comes from ProcessDescription or processDescription and stays at its
      // default when both are missing.
      xe = (XmlElement)processNode["ProcessDescription"];
      if (xe == null)
        xe = (XmlElement)processNode["processDescription"];
      if (xe != null)
        pelteriaProcess.processDescription = xe.InnerText;

      // Stages come from ProcessStages or stages and are parsed by createProcessStages with the
      // empty-name filter.
      xe = (XmlElement)processNode["ProcessStages"];
      if (xe == null)
        xe = (XmlElement)processNode["stages"];
      if (xe != null)
        pelteriaProcess.stages = this.createProcessStages(xe);

      return pelteriaProcess;
    }

    /// <summary>
    /// Returns the stages with a non-empty name in document order; a stage element with no children
    /// gives an empty array.
    /// </summary>
    private PELTERIAStage[] createProcessStages(XmlElement processElement)
    {
      ArrayList stages = new ArrayList();
      PELTERIAStage stage = new PELTERIAStage();
      XmlNodeList processNodes = processElement.ChildNodes;

      foreach (XmlNode xe in processNodes)
      {
        stage = this.createStage(xe);
        if (!stage.name.Equals(""))
          stages.Add(stage);
      }

      return (PELTERIAStage[])stages.ToArray(typeof(PELTERIAStage));
    }

    /// <summary>
    /// Each field prefers the capitalized element name. Stage ids and process ids remain strings,
    /// while ordinal and probability parse as 16-bit integers.
    /// </summary>
    private PELTERIAStage createStage(XmlNode stageNode)
    {
      PELTERIAStage stage = new PELTERIAStage();

      XmlElement xe = (XmlElement)stageNode["StageName"];
      if (xe == null)
        xe = (XmlElement)stageNode["name"];
      if (xe != null)
        stage.name = xe.InnerText;

      xe = (XmlElement)stageNode["StageId"];
      if (xe == null)
        xe = (XmlElement)stageNode["id"];
      if (xe != null)
        stage.id = xe.InnerText;

      xe = (XmlElement)stageNode["StageDescription"];
      if (xe == null)
        xe = (XmlElement)stageNode["stageDescription"];
      if (xe != null)
        stage.stageDescription = xe.InnerText;

      // The process id is read from ProsessID first and from processId otherwise.
      xe = (XmlElement)stageNode["ProsessID"];
      if (xe == null)
        xe = (XmlElement)stageNode["processId"];
      if (xe != null)
        stage.processId = xe.InnerText;

      xe = (XmlElement)stageNode["StageOrdinal"];
      if (xe == null)
        xe = (XmlElement)stageNode["ordinal"];
      if (xe != null) 
        stage.ordinal = Convert.ToInt16(xe.InnerText);

      xe = (XmlElement)stageNode["Probability"];
      if (xe == null)
        xe = (XmlElement)stageNode["probability"];
      if (xe != null)
        stage.probability = Convert.ToInt16(xe.InnerText);


      return stage;
    }

    /// <summary>
    /// Keeps products with a non-empty name, in document order.
    /// </summary>
    private PELTERIAProduct[] createProducts(XmlElement productElement)
    {
      PELTERIAProduct product;
      ArrayList products = new ArrayList();
      XmlNodeList productNodes = productElement.ChildNodes;
      foreach (XmlNode xe in productNodes)
      {
        product = this.createProduct(xe);
        if (!product.name.Equals(""))
          products.Add(product);
      }
      PELTERIAProduct[] productsList = (PELTERIAProduct[])products.ToArray(typeof(PELTERIAProduct));
      return productsList;
    }

    private PELTERIAProduct createProduct(XmlNode productNode)
    {
      PELTERIAProduct pelteriaProduct = new PELTERIAProduct();
      // Name is preferred over name, and the same capitalized-first rule applies to productId and
      // itemNumber.
      XmlElement xe = (XmlElement)productNode["Name"];
      if (xe == null)
        xe = (XmlElement)productNode["name"];
      if (xe != null)
        pelteriaProduct.name = xe.InnerText;

      xe = (XmlElement)productNode["ProductId"];
      if (xe == null)
        xe = (XmlElement)productNode["productId"];
      if (xe != null)
        pelteriaProduct.productId = xe.InnerText;

      xe = (XmlElement)productNode["ItemNumber"];
      if (xe == null)
        xe = (XmlElement)productNode["itemNumber"];
      if (xe != null)
        pelteriaProduct.itemNumber = xe.InnerText;

      // Cost and price parse as decimals under the current culture. For example, 1,5 read under an
      // English (United States) culture is taken as 15, because the comma is a group separator
      // there.
      xe = (XmlElement)productNode["Cost"];
      if (xe == null)
        xe = (XmlElement)productNode["cost"];
      if (xe != null)
        pelteriaProduct.cost = Convert.ToDecimal(xe.InnerText);

      xe = (XmlElement)productNode["Price"];
      if (xe == null)
        xe = (XmlElement)productNode["price"];
      if (xe != null)
        pelteriaProduct.price = Convert.ToDecimal(xe.InnerText);

      return pelteriaProduct;
    }
    
    /// <summary>
    /// Keeps entries with a non-empty id; unlike the type lists, the filter is on id rather than
    /// name.
    /// </summary>
    private DBUserInfo[] createDBUserInfoList(XmlElement xe)
    {
      DBUserInfo userInfo;
      ArrayList userInfoList = new ArrayList();
      XmlNodeList userNodes = xe.ChildNodes;
      foreach (XmlNode xnUser in userNodes)
      {
        userInfo = this.createDBUserInfo(xnUser);
        if (!userInfo.id.Equals(""))
          userInfoList.Add(userInfo);
      }
      return (DBUserInfo[])userInfoList.ToArray(typeof(DBUserInfo));
    }

    private DBOpportunityUserInfo[] createDBOpportunityUserInfoList(XmlElement xe)
    {
      DBOpportunityUserInfo userInfo;
      ArrayList userInfoList = new ArrayList();
      XmlNodeList userNodes = xe.ChildNodes;
      foreach (XmlNode xnUser in userNodes)
      {
        userInfo = this.createDBOpportunityUserInfo(xnUser);
        if (!userInfo.id.Equals(""))
          userInfoList.Add(userInfo);
      }
      return (DBOpportunityUserInfo[])userInfoList.ToArray(typeof(DBOpportunityUserInfo));
    }

    /// <summary>
    /// Returns an empty array whatever filter is passed in.
    /// </summary>
    private DBOpportunityUserInfo[] createDBOpportunityInitUserInfoList(ISyncFilter syncProfile)
    {
      ArrayList userInfoList = new ArrayList();
      return (DBOpportunityUserInfo[])userInfoList.ToArray(typeof(DBOpportunityUserInfo));
    }

    /// <summary>
    /// UserName and UserId win over name and id; a missing id makes the caller drop the entry.
    /// </summary>
    private DBUserInfo createDBUserInfo(XmlNode userNode)
    {
      DBUserInfo user = new DBUserInfo();
      XmlElement xe = (XmlElement)userNode["UserName"];
      if (xe == null)
        xe = (XmlElement)userNode["name"];
      if (xe != null)
        user.name = xe.InnerText;

      xe = (XmlElement)userNode["UserId"];
      if (xe == null)
        xe = (XmlElement)userNode["id"];
      if (xe != null)
        user.id = xe.InnerText;
      return user;
    }

    /// <summary>
    /// Reads the same element names as createDBUserInfo, into the opportunity type.
    /// </summary>
    private DBOpportunityUserInfo createDBOpportunityUserInfo(XmlNode userNode)
    {
      DBOpportunityUserInfo user = new DBOpportunityUserInfo();
      XmlElement xe = (XmlElement)userNode["UserName"];
      if (xe == null)
        xe = (XmlElement)userNode["name"];
      if (xe != null)
        user.name = xe.InnerText;

      xe = (XmlElement)userNode["UserId"];
      if (xe == null)
        xe = (XmlElement)userNode["id"];
      if (xe != null)
        user.id = xe.InnerText;
      return user;
    }

    /// <summary>
    /// GetElementsByTagName searches all descendants, so PELTERIANoteHistoryType elements are found
    /// at any depth below xe. Entries without an id element are skipped. When an id is present, a
    /// name element must exist too, because its text is read unconditionally.
    /// </summary>
    private PELTERIANoteHistoryType[] getNHTypesToSync(XmlElement xe)
    {
      ArrayList nht = new ArrayList();
      PELTERIANoteHistoryType aType;
      XmlElement xName, xId;
      XmlNodeList notes = xe.GetElementsByTagName("PELTERIANoteHistoryType");
      foreach (XmlNode note in notes)
      {
        xName = (XmlElement)note["NHistoryTypeName"];
        if (xName == null)
          xName = (XmlElement)note["name"];
        xId = (XmlElement)note["NHistoryTypeId"];
        if (xId == null)
          xId = (XmlElement)note["id"];
        if (xId != null)
        {
          aType = new PELTERIANoteHistoryType();
          aType.name = xName.InnerText;
          if (xId != null)
            aType.id = Convert.ToInt16(xId.InnerText);
          nht.Add(aType);
        }
      }
      return (PELTERIANoteHistoryType[])nht.ToArray(typeof(PELTERIANoteHistoryType));
    }

    /// <summary>
    /// Uses the same scheme for activity types: descendants named PELTERIAActivityType are
    /// collected, entries without an id are skipped, and a name is required when the id exists.
    /// Unlike createActivityType, the active attribute and nested note types are not read here.
    /// </summary>
    private PELTERIAActivityType[] getActivityTypesToSync(XmlElement xe)
    {
      ArrayList at = new ArrayList();
      PELTERIAActivityType aType;
      XmlElement xName, xId;
      XmlNodeList aTypes = xe.GetElementsByTagName("PELTERIAActivityType");
      foreach (XmlNode note in aTypes)
      {
        xName = (XmlElement)note["ActivityTypeName"];
        if (xName == null)
          xName = (XmlElement)note["name"];
        xId = (XmlElement)note["ActivityTypeId"];
        if (xId == null)
          xId = (XmlElement)note["id"];
        if (xId != null)
        {
          aType = new PELTERIAActivityType();
          aType.id = Convert.ToInt16(xId.InnerText);
          aType.name = xName.InnerText;
          at.Add(aType);
        }
      }
      return (PELTERIAActivityType[])at.ToArray(typeof(PELTERIAActivityType));
    }

    /// <summary>
    /// Each descendant Process element is first built fully by createProcess. Its id is then
    /// overwritten by the ID or id child and its name by ProcessName or process. Nodes without ID
    /// or id are skipped, and a name element is required for the ones that remain.
    /// </summary>
    private PELTERIAProcess[] getProcessesToSync(XmlElement xe)
    {
      ArrayList processes = new ArrayList();
      PELTERIAProcess aProcess;
      XmlElement xProcessId, xName, xId;
      XmlNodeList pCodes = xe.GetElementsByTagName("Process");
      foreach (XmlNode pCode in pCodes)
      {
        xProcessId = (XmlElement)pCode["ID"];
        if (xProcessId == null)
          xProcessId = (XmlElement)pCode["id"];
        xName = (XmlElement)pCode["ProcessName"];
        if (xName == null)
          xName = (XmlElement)pCode["process"];
        xId = (XmlElement)pCode["ProcessId"]; // version less than 3.5 - xId does not exist
        if (xId == null)
          xId = (XmlElement)pCode["id"];
        if (xProcessId != null)
        {
          aProcess = this.createProcess(pCode);
          aProcess.id = xProcessId.InnerText;
          aProcess.process = xName.InnerText;
          processes.Add(aProcess);
        }
      }
      return (PELTERIAProcess[])processes.ToArray(typeof(PELTERIAProcess));
    }

    /// <summary>
    /// Takes the text of every child in order, including empty ones, so the array length equals the
    /// child count.
    /// </summary>
    private String[] getStatusesToSync(XmlElement xe)
    {
      ArrayList Statuses = new ArrayList();

      XmlNodeList statuses = xe.ChildNodes;
      foreach (XmlNode status in statuses)
      {
        Statuses.Add(status.InnerText);
      }
      return (String[])Statuses.ToArray(typeof(String));
    }

    /// <summary>
    /// Collects each child's text as a GUID string in order; the strings are neither checked nor
    /// de-duplicated.
    /// </summary>
    private String[] getGroupsToSyncGUIDs(XmlElement xe)
    {
      ArrayList GUIDs = new ArrayList();

      XmlNodeList guidNodes = xe.ChildNodes;
      foreach (XmlNode guidNode in guidNodes)
      {
        GUIDs.Add(guidNode.InnerText);
      }
      return (String[])GUIDs.ToArray(typeof(String));
    }

    /// <summary>
    /// Defaults to AllActivities; only the exact names TheUser and UserAndGroups change it.
    /// </summary>
    private SyncActivitiesFor getSyncActivitiesFor(XmlElement xe)
    {
      SyncActivitiesFor SA = SyncActivitiesFor.AllActivities;
      if (xe.InnerText.Equals(SyncActivitiesFor.TheUser.ToString()))
        SA = SyncActivitiesFor.TheUser;
      if (xe.InnerText.Equals(SyncActivitiesFor.UserAndGroups.ToString()))
        SA = SyncActivitiesFor.UserAndGroups;
      return SA;
    }

    /// <summary>
    /// Defaults to OneMonth. The text TwelveMonths maps to SixMonths, so a stored twelve-month
    /// window loads as six months.
    /// </summary>
    private SyncStartBefore getSyncActivitiesStarting(XmlElement xe)
    {
      SyncStartBefore SA = SyncStartBefore.OneMonth;
      if (xe.InnerText.Equals(SyncStartBefore.OneWeek.ToString()))
        SA = SyncStartBefore.OneWeek;
      if (xe.InnerText.Equals(SyncStartBefore.OneMonth.ToString()))
        SA = SyncStartBefore.OneMonth;
      if (xe.InnerText.Equals(SyncStartBefore.TwoMonths.ToString()))
        SA = SyncStartBefore.TwoMonths;
      if (xe.InnerText.Equals(SyncStartBefore.SixMonths.ToString()))
        SA = SyncStartBefore.SixMonths;
      if (xe.InnerText.Equals(SyncStartBefore.TwelveMonths.ToString())) // compatibility
        SA = SyncStartBefore.SixMonths;
      return SA;
    }

    /// <summary>
    /// Defaults to Today for unknown or differently cased text; every other member is matched by
    /// its exact name.
    /// </summary>
    private SyncEndAfter getSyncActivitiesEnding(XmlElement xe)
    {
      SyncEndAfter SA = SyncEndAfter.Today;
      if (xe.InnerText.Equals(SyncEndAfter.Immediately.ToString()))
        SA = SyncEndAfter.Immediately;
      if (xe.InnerText.Equals(SyncEndAfter.Yesterday.ToString()))
        SA = SyncEndAfter.Yesterday;
      if (xe.InnerText.Equals(SyncEndAfter.Today.ToString()))
        SA = SyncEndAfter.Today;
      if (xe.InnerText.Equals(SyncEndAfter.Tomorrow.ToString()))
        SA = SyncEndAfter.Tomorrow;
      if (xe.InnerText.Equals(SyncEndAfter.OneWeek.ToString()))
        SA = SyncEndAfter.OneWeek;
      if (xe.InnerText.Equals(SyncEndAfter.TwoWeeks.ToString()))
        SA = SyncEndAfter.TwoWeeks;
      if (xe.InnerText.Equals(SyncEndAfter.OneMonth.ToString()))
        SA = SyncEndAfter.OneMonth;
      if (xe.InnerText.Equals(SyncEndAfter.ThreeMonth.ToString()))
        SA = SyncEndAfter.ThreeMonth;
      if (xe.InnerText.Equals(SyncEndAfter.SixMonth.ToString()))
        SA = SyncEndAfter.SixMonth;
      return SA;
    }

    /// <summary>
    /// Defaults to MIN, so unknown text and the text MIN give the same result.
    /// </summary>
    private PELTERIAPlusType getPELTERIAPlusType(XmlElement xe)
    {
      PELTERIAPlusType pelteriaPT = PELTERIAPlusType.MIN;
      if (xe.InnerText.Equals(PELTERIAPlusType.None.ToString()))
        pelteriaPT = PELTERIAPlusType.None;
      if (xe.InnerText.Equals(PELTERIAPlusType.MIN.ToString()))
        pelteriaPT = PELTERIAPlusType.MIN;
      if (xe.InnerText.Equals(PELTERIAPlusType.MID.ToString()))
        pelteriaPT = PELTERIAPlusType.MID;
      if (xe.InnerText.Equals(PELTERIAPlusType.PROFESSIONAL.ToString()))
        pelteriaPT = PELTERIAPlusType.PROFESSIONAL;

      return pelteriaPT;
    }

    /// <summary>
    /// Defaults to HHCRCONNECT. Each accepted name has its own comparison, and since member names
    /// are distinct, at most one comparison matches.
    /// </summary>
    private AccountTypeName getAccType(XmlElement xe)
    {
      AccountTypeName accType = AccountTypeName.HHCRCONNECT;

      if (xe.InnerText.Equals(AccountTypeName.ALTAVISTA.ToString()))
        accType = AccountTypeName.ALTAVISTA;

      if (xe.InnerText.Equals(AccountTypeName.BISPORTALL.ToString()))
        accType = AccountTypeName.BISPORTALL;

      if (xe.InnerText.Equals(AccountTypeName.HHCRCONNECT.ToString()))
        accType = AccountTypeName.HHCRCONNECT;

      if (xe.InnerText.Equals(AccountTypeName.PAPERLESSOFFIECE.ToString()))
        accType = AccountTypeName.PAPERLESSOFFIECE;

      if (xe.InnerText.Equals(AccountTypeName.HHCRCONNECTSAASSYNC.ToString()))
        accType = AccountTypeName.HHCRCONNECTSAASSYNC;

      if (xe.InnerText.Equals(AccountTypeName.HHCRCONNECTDEMOACCOUNT.ToString()))
        accType = AccountTypeName.HHCRCONNECTDEMOACCOUNT;


      if (xe.InnerText.Equals(AccountTypeName.TRAXPDA20.ToString()))
        accType = AccountTypeName.TRAXPDA20;

      if (xe.InnerText.Equals(AccountTypeName.MACTIVITY.ToString()))
        accType = AccountTypeName.MACTIVITY;

      if (xe.InnerText.Equals(AccountTypeName.LIGHTLOOP.ToString()))
        accType = AccountTypeName.LIGHTLOOP;

      if (xe.InnerText.Equals(AccountTypeName.CRMOUTLOOK.ToString()))
        accType = AccountTypeName.CRMOUTLOOK;

      if (xe.InnerText.Equals(AccountTypeName.DANGER40.ToString()))
        accType = AccountTypeName.DANGER40;

      if (xe.InnerText.Equals(AccountTypeName.HHCRCONNECTTRIAL.ToString()))
        accType = AccountTypeName.HHCRCONNECTTRIAL;

      if (xe.InnerText.Equals(AccountTypeName.HHCRCONNECTENTERPRISE.ToString()))
        accType = AccountTypeName.HHCRCONNECTENTERPRISE;

      if (xe.InnerText.Equals(AccountTypeName.HHCRCONNECTMOBILE.ToString()))
        accType = AccountTypeName.HHCRCONNECTMOBILE;

      if (xe.InnerText.Equals(AccountTypeName.HHCRCONNECTCLOUD.ToString()))
        accType = AccountTypeName.HHCRCONNECTCLOUD;

      if (xe.InnerText.Equals(AccountTypeName.iPhonePro.ToString()))
        accType = AccountTypeName.iPhonePro;

      return accType;
    }

    /// <summary>
    /// Defaults to AllNPerYearToSync. The ten values in the loop are checked the same way as the
    /// named comparisons above. All comparisons are exact, so the result is the one member whose
    /// name equals the text, or the default.
    /// </summary>
    private NumberNToSync getNumberNToSync(XmlElement xe)
    {
      NumberNToSync num = NumberNToSync.AllNPerYearToSync;
      if (xe.InnerText.Equals(NumberNToSync.AllNPerYearToSync.ToString()))
        num = NumberNToSync.AllNPerYearToSync;
      if (xe.InnerText.Equals(NumberNToSync.NumberNPerYearToSync.ToString()))
        num = NumberNToSync.NumberNPerYearToSync;
      if (xe.InnerText.Equals(NumberNToSync.Recent1.ToString()))
        num = NumberNToSync.Recent1;
      if (xe.InnerText.Equals(NumberNToSync.Sync2PerYear.ToString()))
        num = NumberNToSync.Sync2PerYear;
      if (xe.InnerText.Equals(NumberNToSync.Sync3PerYear.ToString()))
        num = NumberNToSync.Sync3PerYear;
      if (xe.InnerText.Equals(NumberNToSync.Sync4PerYear.ToString()))
        num = NumberNToSync.Sync4PerYear;
      if (xe.InnerText.Equals(NumberNToSync.Sync5PerYear.ToString()))
        num = NumberNToSync.Sync5PerYear;
      if (xe.InnerText.Equals(NumberNToSync.Sync10PerYear.ToString()))
        num = NumberNToSync.Sync10PerYear;
      if (xe.InnerText.Equals(NumberNToSync.Sync15PerYear.ToString()))
        num = NumberNToSync.Sync15PerYear;
      if (xe.InnerText.Equals(NumberNToSync.Sync20PerYear.ToString()))
        num = NumberNToSync.Sync20PerYear;
      foreach (NumberNToSync offered in new NumberNToSync[] { NumberNToSync.ALLN, NumberNToSync.Recent2, NumberNToSync.Recent3, NumberNToSync.Recent4,
        NumberNToSync.Recent5, NumberNToSync.Recent10, NumberNToSync.Recent15, NumberNToSync.Recent20, NumberNToSync.None, NumberNToSync.Zero })  // the user wizard's other choices, Zero from Add Multiple Users
        if (xe.InnerText.Equals(offered.ToString()))
          num = offered;
      return num;
    }

    /// <summary>
    /// isLegacy changes only one case: the text NumberHPerYearToSync becomes Sync4PerYear when the
    /// value came from the old NumberNHToSync element, and stays NumberHPerYearToSync otherwise.
    /// Any other text maps to the member of the same name, or to AllHPerYearToSync when nothing
    /// matches.
    /// </summary>
    private NumberHToSync getNumberHToSync(XmlElement xe, Boolean isLegacy)
    {
      NumberHToSync num = NumberHToSync.AllHPerYearToSync;
      if (xe.InnerText.Equals(NumberHToSync.AllHPerYearToSync.ToString()))
        num = NumberHToSync.AllHPerYearToSync;
      if (xe.InnerText.Equals(NumberHToSync.Sync1PerYear.ToString()))
        num = NumberHToSync.Sync1PerYear;
      if (xe.InnerText.Equals(NumberHToSync.Recent1.ToString()))
        num = NumberHToSync.Recent1;
      if (xe.InnerText.Equals(NumberHToSync.Sync2PerYear.ToString()))
        num = NumberHToSync.Sync2PerYear;
      if (xe.InnerText.Equals(NumberHToSync.Sync3PerYear.ToString()))
        num = NumberHToSync.Sync3PerYear;
      if (xe.InnerText.Equals(NumberHToSync.Sync4PerYear.ToString()))
        num = NumberHToSync.Sync4PerYear;
      if (xe.InnerText.Equals(NumberHToSync.NumberHPerYearToSync.ToString()))
      {
        if (isLegacy)
          num = NumberHToSync.Sync4PerYear;
        else
          num = NumberHToSync.NumberHPerYearToSync;
      }
      if (xe.InnerText.Equals(NumberHToSync.Sync10PerYear.ToString()))
        num = NumberHToSync.Sync10PerYear;
      if (xe.InnerText.Equals(NumberHToSync.Sync15PerYear.ToString()))
        num = NumberHToSync.Sync15PerYear;
      if (xe.InnerText.Equals(NumberHToSync.Sync20PerYear.ToString()))
        num = NumberHToSync.Sync20PerYear;
      foreach (NumberHToSync offered in new NumberHToSync[] { NumberHToSync.ALLH, NumberHToSync.Recent2, NumberHToSync.Recent3, NumberHToSync.Recent4,
        NumberHToSync.Recent5, NumberHToSync.Recent10, NumberHToSync.Recent15, NumberHToSync.Recent20, NumberHToSync.None, NumberHToSync.Zero })  // the user wizard's other choices, Zero from Add Multiple Users
        if (xe.InnerText.Equals(offered.ToString()))
          num = offered;

      return num;
    }

    /// <summary>
    /// All five child elements are required; a missing one throws NullReferenceException and aborts
    /// the whole profile load. Both times are parsed with the current culture.
    /// </summary>
    private SyncStatus createSyncStatus(XmlElement statusElement)
    {
      SyncStatus syncStatus = new SyncStatus();
      XmlElement xe = (XmlElement)statusElement["LastTimeSyncStart"];
      syncStatus.LastTimeSyncStart = Convert.ToDateTime(xe.InnerText);
      xe = (XmlElement)statusElement["LastTimeSyncEnd"];
      syncStatus.LastTimeSyncEnd = Convert.ToDateTime(xe.InnerText);
      xe = (XmlElement)statusElement["Status"];
      syncStatus.Status = xe.InnerText;
      xe = (XmlElement)statusElement["SyncStatusDescription"];
      syncStatus.SyncStatusDescription = xe.InnerText;
      xe = (XmlElement)statusElement["SyncScheduleDescription"];
      syncStatus.SyncScheduleDescription = xe.InnerText;
      return syncStatus;
    }

    /// <summary>
    /// Returns null in Activesync mode. In other modes it builds a SyncConfigMUP from the
    /// SyncConfigMUP element or, failing that, the SyncConfig element.
    /// </summary>
    private SyncConfig createSyncConfig(PELTERIAPluginMode mode, XmlNode dbNode)
    {
      SyncConfig syncConfig = null;
      XmlElement xe = null;

      if (mode == PELTERIAPluginMode.Activesync)
      {
        return syncConfig;
      }
      else
      {
        xe = (XmlElement)dbNode["SyncConfigMUP"];
        if (xe == null)
          xe = (XmlElement)dbNode["SyncConfig"];
        syncConfig = new SyncConfigMUP();
      }
      // PluginName or pluginName, both timestamps and HHSyncSchedule are required; a missing one
      // throws NullReferenceException.
      XmlElement xeEl = (XmlElement)xe["PluginName"];
      if (xeEl == null)
        xeEl = (XmlElement)xe["pluginName"];
      syncConfig.pluginName = xeEl.InnerText;

      xeEl = (XmlElement)xe["LastTimeConfigSync"];
      syncConfig.LastTimeConfigSync = Convert.ToDateTime(xeEl.InnerText);

      xeEl = (XmlElement)xe["LastTimeConfigSaved"];
      syncConfig.LastTimeConfigSaved = Convert.ToDateTime(xeEl.InnerText);

      xeEl = (XmlElement)xe["HHSyncSchedule"];
      syncConfig.HHSyncSchedule = this.createHHSyncSchedule(xeEl);

      return syncConfig;
    }

    /// <summary>
    /// Collects every FieldInfo element at any depth beneath configElement, in document order. The
    /// optional ETime attribute is parsed as a date with the current culture.
    /// </summary>
    private PELTERIAFieldInfo[] getFieldInfoList(XmlElement configElement)
    {
      ArrayList fieldInfos = new ArrayList();
      PELTERIAFieldInfo fieldInfo;
      XmlNodeList fieldInfoNodeList = configElement.GetElementsByTagName("FieldInfo");
      foreach (XmlNode userFieldNode in fieldInfoNodeList)
      {
        fieldInfo = new PELTERIAFieldInfo();
        this.loadFieldInfo(ref fieldInfo, userFieldNode);
        XmlAttribute eTime = userFieldNode.Attributes["ETime"];
        if (eTime != null)
        {
          fieldInfo.ETime = Convert.ToDateTime(eTime.Value);
        }
        fieldInfos.Add(fieldInfo);
      }

      return (PELTERIAFieldInfo[])fieldInfos.ToArray(typeof(PELTERIAFieldInfo));
    }

    /// <summary>
    /// fi is passed by ref, so the assignments reach the caller's variable whether
    /// PELTERIAFieldInfo is a class or a struct. BBName, DBName, ACTName, SyncDropDown and the
    /// entry-rule, length and format elements (in either spelling) are required. Drop-down, data
    /// type, field access and the two Allow flags are optional.
    /// </summary>
    private void loadFieldInfo(ref PELTERIAFieldInfo fi, XmlNode fieldNode)
    {
      XmlElement x = (XmlElement)fieldNode["BBName"];
      // BBName is stored in its JSON spelling; for example, Home_Phone becomes homePhone and
      // User12 becomes user12.
      fi.bbName = this.getBBJsonNames(x.InnerText);
      x = (XmlElement)fieldNode["DBName"];
      fi.dbName = x.InnerText;
      x = (XmlElement)fieldNode["ACTName"];
      fi.actName = x.InnerText;
      x = (XmlElement)fieldNode["Entry_Rules"];
      if (x == null) x = (XmlElement)fieldNode["entryRules"];
      fi.entryRules = x.InnerText;
      x = (XmlElement)fieldNode["Length"];
      if (x == null) x = (XmlElement)fieldNode["length"];
      fi.length = Convert.ToInt16(x.InnerText);
      x = (XmlElement)fieldNode["Format"];
      if (x == null) x = (XmlElement)fieldNode["format"];
      fi.format = x.InnerText;
      x = (XmlElement)fieldNode["SyncDropDown"];
      fi.SyncDropDown = Convert.ToBoolean(x.InnerText);

      // DataType has no lower-case fallback, unlike the elements around it; a missing one leaves
      // dataType at its default.
      x = (XmlElement)fieldNode["DropDown"];
      if (x == null) x = (XmlElement)fieldNode["dropDown"];
      if (x != null)
        fi.dropDown = this.createDropDown(x);

      x = (XmlElement)fieldNode["DataType"];
      if (x != null)
        fi.dataType = GetPELTERIADataType(x.InnerText);

      // Field access text maps through GetUserFieldAccess, whose default is AllowUpdate.
      x = (XmlElement)fieldNode["FieldAccess"];
      if (x == null) x = (XmlElement)fieldNode["fieldAccess"];
      if (x != null)
        fi.fieldAccess = GetUserFieldAccess(x.InnerText);

      x = (XmlElement)fieldNode["AllowEmpty"];
      if (x == null) x = (XmlElement)fieldNode["allowEmpty"];
      if (x != null)
        fi.allowEmpty = Convert.ToBoolean(x.InnerText);

      x = (XmlElement)fieldNode["AllowMultiSelect"];
      if (x == null) x = (XmlElement)fieldNode["allowMultiSelect"];
      if (x != null)
        fi.allowMultiSelect = Convert.ToBoolean(x.InnerText);
    }

    /// <summary>
    /// Maps a fixed set of contact field names to their lower-camel JSON forms, checking each name
    /// in turn until one matches.
    /// </summary>
    private String getBBJsonNames(String bbName)
    {
      String jsonName = bbName;
      if (bbName == "Company" || bbName.Equals("Company")) jsonName = "company";
      else if (bbName == "FirstName" || bbName.Equals("FirstName")) jsonName = "firstName";
      else if (bbName == "LastName" || bbName.Equals("LastName")) jsonName = "lastName";
      else if (bbName == "Title" || bbName.Equals("Title")) jsonName = "title";
      else if (bbName == "Department" || bbName.Equals("Department")) jsonName = "department";
      else if (bbName == "PrimaryEmailAddress" || bbName.Equals("PrimaryEmailAddrress")) jsonName = "primaryEmailAddress";
      else if (bbName == "PersonalEmailAddress" || bbName.Equals("PersonalEmailAddress")) jsonName = "personalEmailAddress";
      else if (bbName == "Phone" || bbName.Equals("Phone")) jsonName = "phone";
      else if (bbName == "Ext" || bbName.Equals("Ext")) jsonName = "ext";
      else if (bbName == "Fax" || bbName.Equals("Fax")) jsonName = "fax";
      else if (bbName == "Home_Phone" || bbName.Equals("Home_Phone")) jsonName = "homePhone";
      else if (bbName == "MobilePhone" || bbName.Equals("MobilePhone")) jsonName = "mobilePhone";
      else if (bbName == "AltPhone" || bbName.Equals("AltPhone")) jsonName = "altPhone";
      else if (bbName == "Pager" || bbName.Equals("Pager")) jsonName = "pager";
      else if (bbName == "AltExt" || bbName.Equals("AltExt")) jsonName = "altExt";
      else if (bbName == "Addr1" || bbName.Equals("Addr1")) jsonName = "addr1";
      else if (bbName == "Addr2" || bbName.Equals("Addr2")) jsonName = "addr2";
      else if (bbName == "Addr3" || bbName.Equals("Addr3")) jsonName = "addr3";
      else if (bbName == "City" || bbName.Equals("City")) jsonName = "city";
      else if (bbName == "State" || bbName.Equals("State")) jsonName = "state";
      else if (bbName == "Zip" || bbName.Equals("Zip")) jsonName = "zip";
      else if (bbName == "Country" || bbName.Equals("Country")) jsonName = "country";
      else if (bbName == "User1" || bbName.Equals("User1")) jsonName = "user1";
      else if (bbName == "User2" || bbName.Equals("User2")) jsonName = "user2";
      else if (bbName == "User3" || bbName.Equals("User3")) jsonName = "user3";
      else if (bbName == "User4" || bbName.Equals("User4")) jsonName = "user4";
      else if (bbName == "User5" || bbName.Equals("User5")) jsonName = "user5";
      else if (bbName == "User6" || bbName.Equals("User6")) jsonName = "user6";
      else if (bbName == "User7" || bbName.Equals("User7")) jsonName = "user7";
      else if (bbName == "User8" || bbName.Equals("User8")) jsonName = "user8";
      else if (bbName == "User9" || bbName.Equals("User9")) jsonName = "user9";
      else if (bbName == "User10" || bbName.Equals("User10")) jsonName = "user10";
      else if (bbName == "User11" || bbName.Equals("User11")) jsonName = "user11";
      else if (bbName == "User12" || bbName.Equals("User12")) jsonName = "user12";
      else if (bbName == "User13" || bbName.Equals("User13")) jsonName = "user13";
      else if (bbName == "User14" || bbName.Equals("User14")) jsonName = "user14";
      else if (bbName == "User15" || bbName.Equals("User15")) jsonName = "user15";
      else if (bbName == "User16" || bbName.Equals("User16")) jsonName = "user16";
      else if (bbName == "User17" || bbName.Equals("User17")) jsonName = "user17";
      else if (bbName == "User18" || bbName.Equals("User18")) jsonName = "user18";
      else if (bbName == "User19" || bbName.Equals("User19")) jsonName = "user19";
      else if (bbName == "User20" || bbName.Equals("User20")) jsonName = "user20";
      else if (bbName == "User21" || bbName.Equals("User21")) jsonName = "user21";
      else if (bbName == "User22" || bbName.Equals("User22")) jsonName = "user22";
      else if (bbName == "User23" || bbName.Equals("User23")) jsonName = "user23";
      else if (bbName == "User24" || bbName.Equals("User24")) jsonName = "user24";
      else if (bbName == "User25" || bbName.Equals("User25")) jsonName = "user25";
      else if (bbName == "User26" || bbName.Equals("User26")) jsonName = "user26";
      else if (bbName == "User27" || bbName.Equals("User27")) jsonName = "user27";
      else if (bbName == "User28" || bbName.Equals("User28")) jsonName = "user28";
      else if (bbName == "User29" || bbName.Equals("User29")) jsonName = "user29";
      else if (bbName == "User30" || bbName.Equals("User30")) jsonName = "user30";
      else if (bbName == "User31" || bbName.Equals("User31")) jsonName = "user31";
      else if (bbName == "User32" || bbName.Equals("User32")) jsonName = "user32";
      else if (bbName == "User33" || bbName.Equals("User33")) jsonName = "user33";
      else if (bbName == "User34" || bbName.Equals("User34")) jsonName = "user34";
      else if (bbName == "User35" || bbName.Equals("User35")) jsonName = "user35";
      else if (bbName == "User36" || bbName.Equals("User36")) jsonName = "user36";
      else if (bbName == "User37" || bbName.Equals("User37")) jsonName = "user37";
      else if (bbName == "User38" || bbName.Equals("User38")) jsonName = "user38";
      else if (bbName == "User39" || bbName.Equals("User39")) jsonName = "user39";
      else if (bbName == "User40" || bbName.Equals("User40")) jsonName = "user40";
      else if (bbName == "User41" || bbName.Equals("User41")) jsonName = "user41";
      else if (bbName == "User42" || bbName.Equals("User42")) jsonName = "user42";
      else if (bbName == "User43" || bbName.Equals("User43")) jsonName = "user43";
      else if (bbName == "User44" || bbName.Equals("User44")) jsonName = "user44";
      else if (bbName == "User45" || bbName.Equals("User45")) jsonName = "user45";
      else if (bbName == "User46" || bbName.Equals("User46")) jsonName = "user46";
      else if (bbName == "User47" || bbName.Equals("User47")) jsonName = "user47";
      else if (bbName == "User48" || bbName.Equals("User48")) jsonName = "user48";
      else if (bbName == "User49" || bbName.Equals("User49")) jsonName = "user49";
      else if (bbName == "User50" || bbName.Equals("User50")) jsonName = "user50";
      else
      {
        // A name outside the table is logged as a warning and returned unchanged, so an unknown
        // field keeps its stored spelling.
        GlobalUtils.WriteToApplicationLog("Profile loader, field not found: " + bbName, EventLogEntryType.Warning);
        jsonName = bbName;
      }   
      
      return jsonName;
    }

    // opp field info

    private PELTERIAOpportunityFieldInfo[] getOpportunityFieldInfoList (XmlElement configElement)
    {
      // Works like getFieldInfoList, but for elements named OpportunityFieldInfo, with bbName
      // mapped by getBBJsonOppNames.
      ArrayList fieldInfos = new ArrayList();
      PELTERIAOpportunityFieldInfo fieldInfo;
      XmlNodeList fieldInfoNodeList = configElement.GetElementsByTagName("OpportunityFieldInfo");
      foreach (XmlNode userFieldNode in fieldInfoNodeList)
      {
        fieldInfo = new PELTERIAOpportunityFieldInfo();
        this.loadOpportunityFieldInfo(ref fieldInfo, userFieldNode);
        XmlAttribute eTime = userFieldNode.Attributes["ETime"];
        if (eTime != null)
        {
          fieldInfo.ETime = Convert.ToDateTime(eTime.Value);
        }
        fieldInfos.Add(fieldInfo);
      }

      return (PELTERIAOpportunityFieldInfo[])fieldInfos.ToArray(typeof(PELTERIAOpportunityFieldInfo));
    }   
    
    /// <summary>
    /// Builds the default opportunity field list through PELTERIAAppSettings with fixed arguments:
    /// not proactive, no configuration and the HHCRCONNECT account type.
    /// </summary>
    private PELTERIAOpportunityFieldInfo[] getInitOpportunityFieldInfoList(PELTERIAUser pelteriaUser)
    {
      return PELTERIAAppSettings.getOpportunityInitFieldList(false /* is proactive */, null /* pelteriaConfig */, AccountTypeName.HHCRCONNECT);
    }
        
    /// <summary>
    /// Reads the same required and optional elements as loadFieldInfo; only the name mapping
    /// differs.
    /// </summary>
    private void loadOpportunityFieldInfo(ref PELTERIAOpportunityFieldInfo fi, XmlNode fieldNode)
    {
      XmlElement x = (XmlElement)fieldNode["BBName"];
      fi.bbName = this.getBBJsonOppNames(x.InnerText);
      x = (XmlElement)fieldNode["DBName"];
      fi.dbName = x.InnerText;
      x = (XmlElement)fieldNode["ACTName"];
      fi.actName = x.InnerText;
      x = (XmlElement)fieldNode["Entry_Rules"];
      if (x == null) x = (XmlElement)fieldNode["entryRules"];
      fi.entryRules = x.InnerText;
      x = (XmlElement)fieldNode["Length"];
      if (x == null) x = (XmlElement)fieldNode["length"];      
      fi.length = Convert.ToInt16(x.InnerText);
      x = (XmlElement)fieldNode["Format"];
      if (x == null) x = (XmlElement)fieldNode["format"];      
      fi.format = x.InnerText;
      x = (XmlElement)fieldNode["SyncDropDown"];
      fi.SyncDropDown = Convert.ToBoolean(x.InnerText);

      x = (XmlElement)fieldNode["DropDown"];
      if (x == null) x = (XmlElement)fieldNode["dropDown"];      
      if (x != null)
        fi.dropDown = this.createDropDown(x);

      x = (XmlElement)fieldNode["DataType"];
      if (x != null)
        fi.dataType = GetPELTERIADataType(x.InnerText);

      x = (XmlElement)fieldNode["FieldAccess"];
      if (x == null) x = (XmlElement)fieldNode["fieldAccess"];      
      if (x != null)
        fi.fieldAccess = GetUserFieldAccess(x.InnerText);

      x = (XmlElement)fieldNode["AllowEmpty"];
      if (x == null) x = (XmlElement)fieldNode["allowEmpty"];      
      if (x != null)
        fi.allowEmpty = Convert.ToBoolean(x.InnerText);

      x = (XmlElement)fieldNode["AllowMultiSelect"];
      if (x == null) x = (XmlElement)fieldNode["allowMultiSelect"];
      if (x != null)
        fi.allowMultiSelect = Convert.ToBoolean(x.InnerText);
    }
    
    /// <summary>
    /// Maps Name, Reason, Competitor, ReferredBy and OppField1 through OppField18 to lower-camel
    /// names; for example, OppField7 becomes oppField7.
    /// </summary>
    private String getBBJsonOppNames(String bbName)
    {
      String jsonName = "";
      if (bbName == "Name" || bbName.Equals("Name")) jsonName = "name";
      else if (bbName == "Reason" || bbName.Equals("Reason")) jsonName = "reason";
      else if (bbName == "Competitor" || bbName.Equals("Competitor")) jsonName = "competitor";
      else if (bbName == "ReferredBy" || bbName.Equals("ReferredBy")) jsonName = "referredBy";
      else if (bbName == "OppField1" || bbName.Equals("OppField1")) jsonName = "oppField1";
      else if (bbName == "OppField2" || bbName.Equals("OppField2")) jsonName = "oppField2";
      else if (bbName == "OppField3" || bbName.Equals("OppField3")) jsonName = "oppField3";
      else if (bbName == "OppField4" || bbName.Equals("OppField4")) jsonName = "oppField4";
      else if (bbName == "OppField5" || bbName.Equals("OppField5")) jsonName = "oppField5";
      else if (bbName == "OppField6" || bbName.Equals("OppField6")) jsonName = "oppField6";
      else if (bbName == "OppField7" || bbName.Equals("OppField7")) jsonName = "oppField7";
      else if (bbName == "OppField8" || bbName.Equals("OppField8")) jsonName = "oppField8";
      else if (bbName == "OppField9" || bbName.Equals("OppField9")) jsonName = "oppField9";
      else if (bbName == "OppField10" || bbName.Equals("OppField10")) jsonName = "oppField10";
      else if (bbName == "OppField11" || bbName.Equals("OppField11")) jsonName = "oppField11";
      else if (bbName == "OppField12" || bbName.Equals("OppField12")) jsonName = "oppField12";
      else if (bbName == "OppField13" || bbName.Equals("OppField13")) jsonName = "oppField13";
      else if (bbName == "OppField14" || bbName.Equals("OppField14")) jsonName = "oppField14";
      else if (bbName == "OppField15" || bbName.Equals("OppField15")) jsonName = "oppField15";
      else if (bbName == "OppField16" || bbName.Equals("OppField16")) jsonName = "oppField16";
      else if (bbName == "OppField17" || bbName.Equals("OppField17")) jsonName = "oppField17";
      else if (bbName == "OppField18" || bbName.Equals("OppField18")) jsonName = "oppField18";
      else
      {
        // Any other name is logged as a warning and kept as it is.
        GlobalUtils.WriteToApplicationLog("Profile loader, field not found: " + bbName, EventLogEntryType.Warning);
        jsonName = bbName;
      }   
      
      return jsonName;
    }   

    /// <summary>
    /// Matches the stored type name exactly and case-sensitively. Unknown text, such as date in
    /// lower case, falls back to Character.
    /// </summary>
    private PELTERIADataType GetPELTERIADataType(String dataType)
    {
      switch (dataType)
      {
        case "AnnualEvent": return PELTERIADataType.AnnualEvent; // "AnnualEvent";

        case "Calculated": return PELTERIADataType.Calculated; // "Calculated";

        case "Character": return PELTERIADataType.Character; // "Character";

        case "Currency": return PELTERIADataType.Currency; // "Currency";

        case "Date": return PELTERIADataType.Date; //"Date";

        case "DateTime": return PELTERIADataType.DateTime; // "DateTime";

        case "Decimal": return PELTERIADataType.Decimal; // "Decimal";

        case "Email": return PELTERIADataType.Email; // "Email";

        case "InitialCaps": return PELTERIADataType.InitialCaps; // "InitialCaps";

        case "Lowercase": return PELTERIADataType.Lowercase; //"Lowercase";

        case "Memo": return PELTERIADataType.Memo; //"Memo";

        case "Number": return PELTERIADataType.Number; //Number

        case "Phone": return PELTERIADataType.Phone; //"Phone";

        case "Picture": return PELTERIADataType.Picture; //"Picture";

        case "Time": return PELTERIADataType.Time; //"Time";

        case "Uppercase": return PELTERIADataType.Uppercase; //"Uppercase";

        case "Url": return PELTERIADataType.Url; //"Url";

        case "YesNo": return PELTERIADataType.YesNo; //YesNo

        case "varchar": return PELTERIADataType.varchar; //varchar

        case "UIDoEntireDropdownRefresh": return PELTERIADataType.UIDoEntireDropdownRefresh; //opportunity fields' default
        
        default: return PELTERIADataType.Character;
      }
    }

    /// <summary>
    /// Unknown or differently cased text falls back to AllowUpdate; for example, readonly gives
    /// AllowUpdate, not ReadOnly.
    /// </summary>
    private FieldSecurityAccess GetUserFieldAccess(String access)
    {
      switch (access)
      {
        case "ReadOnly": return FieldSecurityAccess.ReadOnly; //"ReadOnly";
        case "Deny": return FieldSecurityAccess.Deny; // "Deny";
        case "ReadWrite": return FieldSecurityAccess.ReadWrite; // "ReadWrite";
        case "Edit": return FieldSecurityAccess.Edit; // "Edit";
        default: return FieldSecurityAccess.AllowUpdate;// "Allow Update";
      }
    }

    /// <summary>
    /// The Name attribute is preferred, and name is used when Name is missing or empty.
    /// </summary>
    private DropDown createDropDown(XmlElement ddElement)
    {
      DropDown dd = new DropDown();

      String n = ddElement.GetAttribute("Name");
      if (String.IsNullOrEmpty(n))
        n = ddElement.GetAttribute("name");
      if (n != null)
        dd.name = n;

      ArrayList arrItems = new ArrayList();
      DropDownItem item;
      String type;
      XmlAttribute xa;
      XmlElement xeItemName;

      // Items are found at any depth below the drop-down element. An item's Type or type attribute
      // defaults to N when absent. Items without an ItemName or name child are skipped, so the
      // array can be shorter than the Item count.
      XmlNodeList insertItems = ddElement.GetElementsByTagName("Item");
      foreach (XmlNode insertItem in insertItems)
      {
        xa = (XmlAttribute)insertItem.Attributes["Type"];
        if (xa == null)
          xa = (XmlAttribute)insertItem.Attributes["type"];
        if (xa != null)
          type = xa.Value;
        else
          type = "N";
        xeItemName = (XmlElement)insertItem["ItemName"];
        if (xeItemName == null)
          xeItemName = (XmlElement)insertItem["name"];
        if (xeItemName != null)
        {
          item = new DropDownItem(xeItemName.InnerText, type);
          arrItems.Add(item);
        }
      }
      dd.listItems = (DropDownItem[])arrItems.ToArray(typeof(DropDownItem));

      return dd;
    }

    /// <summary>
    /// The ETime attribute is preferred. When it is missing or empty, an ETime child element
    /// supplies the time instead, so one of the two must exist.
    /// </summary>
    private HHSyncSchedule createHHSyncSchedule(XmlElement scheduleElement)
    {
      HHSyncSchedule pelteria = new HHSyncSchedule();
      String eTime = scheduleElement.GetAttribute("ETime");
      if (eTime == null || eTime.Equals(""))
        eTime = scheduleElement["ETime"].InnerText;
      if (eTime != null)
        pelteria.ETime = Convert.ToDateTime(eTime);

      // The three slot values parse as unsigned 16-bit integers, so negative text or values above
      // 65535 throw OverflowException.
      XmlElement xe = (XmlElement)scheduleElement["WeekdayMorn"];
      if (xe == null)
        xe = (XmlElement)scheduleElement["weekdayMorn"];
      if (xe != null)
        pelteria.weekdayMorn = Convert.ToUInt16(xe.InnerText);

      xe = (XmlElement)scheduleElement["WeekdayEve"];
      if (xe == null)
        xe = (XmlElement)scheduleElement["weekdayEve"];
      if (xe != null)
        pelteria.weekdayEve = Convert.ToUInt16(xe.InnerText);

      xe = (XmlElement)scheduleElement["Weekend"];
      if (xe == null)
        xe = (XmlElement)scheduleElement["weekend"];      
      if (xe != null)
        pelteria.weekend = Convert.ToUInt16(xe.InnerText);
      
      return pelteria;
    }

    /// <summary>
    /// Fills the existing proxy object; each element is optional, and absent ones leave the current
    /// values.
    /// </summary>
    private void loadProxySettings(ProxySettings proxy, XmlElement proxyElement)
    {
      XmlElement proxyEl = (XmlElement)proxyElement["Enabled"];
      if (proxyEl != null)
        proxy.Enabled = Convert.ToBoolean(proxyEl.InnerText);

      proxyEl = (XmlElement)proxyElement["Address"];
      if (proxyEl != null)
        proxy.Address = proxyEl.InnerText;

      proxyEl = (XmlElement)proxyElement["Port"];
      // Port is kept as text and is not range-checked here.
      if (proxyEl != null)
        proxy.Port = proxyEl.InnerText;

      proxyEl = (XmlElement)proxyElement["AuthorizationRequired"];
      if (proxyEl != null)
        proxy.AuthorizationRequired = Convert.ToBoolean(proxyEl.InnerText);
      
      proxyEl = (XmlElement)proxyElement["ProxyUserName"];
      if (proxyEl != null)
        proxy.ProxyUserName = proxyEl.InnerText;

      proxyEl = (XmlElement)proxyElement["ProxyPassword"];
      if (proxyEl != null)
      {
        proxy.ProxyPassword = this.createPassword(proxyEl);
      }

      // Only the exact text V1_0 selects HTTP 1.0. Any other text selects V1_1, while a missing
      // element leaves the version unchanged.
      proxyEl = (XmlElement)proxyElement["ProtocolVersion"];
      if (proxyEl != null)
      {
        if (HttpProtocolVersion.V1_0.ToString().Equals(proxyEl.InnerText))
          proxy.ProtocolVersion = HttpProtocolVersion.V1_0;
        else
          proxy.ProtocolVersion = HttpProtocolVersion.V1_1;
      }
    }

    /// <summary>
    /// Hours and Minutes are 16-bit integers; the daily grid is loaded only when a DailySchedule
    /// element exists.
    /// </summary>
    private void loadSyncScheduleSettings(MUPSyncSchedule syncSchedule, XmlElement scheduleElement)
    {
      XmlElement scheduleEl = (XmlElement)scheduleElement["Hours"];
      if (scheduleEl != null)
        syncSchedule.Hours = Convert.ToInt16(scheduleEl.InnerText);

      scheduleEl = (XmlElement)scheduleElement["Minutes"];
      if (scheduleEl != null)
        syncSchedule.Minutes = Convert.ToInt16(scheduleEl.InnerText);

      scheduleEl = (XmlElement)scheduleElement["DailySchedule"];
      if (scheduleEl != null)
        this.loadMUPDailySchedule(syncSchedule, scheduleEl);

    }

    /// <summary>
    /// Expects one child per day and one grandchild per hour: at least 7 day nodes, each with at
    /// least 24 hour nodes. Only the first 7 days and the first 24 hours of each are read.
    /// </summary>
    private void loadMUPDailySchedule(MUPSyncSchedule mupSyncSchedule, XmlElement dailyScheduleElement)
    {
      XmlNodeList list = dailyScheduleElement.ChildNodes;
      // Too few day nodes throw with the count found; for example, 6 day nodes give the message
      // that the schedule contains only 6 elements.
      if (list.Count < 7)
      {
        throw new Exception (String.Format("Daily Schedule contains only {0} elements", list.Count));
      }
      bool[][] dailySchedule = new bool[7][];
      XmlNodeList dayList;
      // loop thru list of days
      for (int i = 0; i < 7; i++)
      {
        dayList = list[i].ChildNodes;
        // Day numbers in the message are zero-based, so a third day with 23 hour nodes is reported
        // as day #2 with 23 elements.
        if (dayList.Count < 24)
        {
          throw new Exception(String.Format("Hourly schedule for day #{0} contains only {1} elements", i, dayList.Count));
        }
        dailySchedule[i] = new bool[24];
        for (int k = 0; k < 24; k++)
        {
          // Each hour node's text must be True or False in any letter case.
          dailySchedule[i][k] = Convert.ToBoolean(dayList[k].InnerText);
        }
      }
      // The new grid replaces DailySchedule only after every cell has parsed, so a failure leaves
      // the previous grid in place.
      mupSyncSchedule.DailySchedule = dailySchedule;
    }

    /// <summary>
    /// Fills the application-level email settings in place. Most elements are optional and leave
    /// existing values when absent, but EmailProviderType and Token are always assigned.
    /// </summary>
    private void loadEmailSettings(EMailSettings emailSettings, XmlElement emailSettingsElement)
    {
      XmlElement emailSettingsEl = (XmlElement)emailSettingsElement["SmtpServer"];
      if (emailSettingsEl != null)
        emailSettings.SmtpServer = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["SmtpPort"];
      // SmtpPort is kept as text, while SmtpTimeout parses as a 16-bit integer.
      if (emailSettingsEl != null)
        emailSettings.SmtpPort = emailSettingsEl.InnerText;


      emailSettingsEl = (XmlElement)emailSettingsElement["SmtpTimeout"];
      if (emailSettingsEl != null)
        emailSettings.SmtpTimeout = Convert.ToInt16(emailSettingsEl.InnerText);

      emailSettingsEl = (XmlElement)emailSettingsElement["EmailUsername"];
      if (emailSettingsEl != null)
        emailSettings.EmailUsername = emailSettingsEl.InnerText;

      // The email password can be stored encrypted or as plain text; see createPassword.
      emailSettingsEl = (XmlElement)emailSettingsElement["EmailPassword"];
      if (emailSettingsEl != null)
      {
        emailSettings.EmailPassword = this.createPassword(emailSettingsEl);
      }

      emailSettingsEl = (XmlElement)emailSettingsElement["SentFromName"];
      if (emailSettingsEl != null)
        emailSettings.SentFromName = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["SentFromEMail"];
      if (emailSettingsEl != null)
        emailSettings.SentFromEMail = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["CC_Email"];
      if (emailSettingsEl != null)
        emailSettings.CC_Email = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["CC_Name"];
      if (emailSettingsEl != null)
        emailSettings.CC_Name = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["BCC_Email"];
      if (emailSettingsEl != null)
        emailSettings.BCC_Email = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["BCC_Email"];
      if (emailSettingsEl != null)
        emailSettings.BCC_Email = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["Body"];
      if (emailSettingsEl != null)
        emailSettings.Body = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["Subject"];
      if (emailSettingsEl != null)
        emailSettings.Subject = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["To_Email"];
      if (emailSettingsEl != null)
        emailSettings.To_Email = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["To_Name"];
      if (emailSettingsEl != null)
        emailSettings.To_Name = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["UseAuth"];
      if (emailSettingsEl != null)
        emailSettings.UseAuth = Convert.ToBoolean(emailSettingsEl.InnerText);

      emailSettingsEl = (XmlElement)emailSettingsElement["UseSSL"];
      if (emailSettingsEl != null)
        emailSettings.UseSSL = Convert.ToBoolean(emailSettingsEl.InnerText);

      emailSettingsEl = (XmlElement)emailSettingsElement["IsBodyHtml"];
      if (emailSettingsEl != null)
        emailSettings.IsBodyHtml = Convert.ToBoolean(emailSettingsEl.InnerText);

      // PlainText and Ntlm are recognised by their exact names, and any other text sets the mode
      // to None.
      emailSettingsEl = (XmlElement)emailSettingsElement["AuthenticationMode"];
      if (emailSettingsEl != null)
      {
        SMTPAuthenticationMode auth = SMTPAuthenticationMode.None;
        if (emailSettingsEl.InnerText.Equals(SMTPAuthenticationMode.PlainText.ToString()))
          auth = SMTPAuthenticationMode.PlainText;
        else
          if (emailSettingsEl.InnerText.Equals(SMTPAuthenticationMode.Ntlm.ToString()))
            auth = SMTPAuthenticationMode.Ntlm;
          else
            auth = SMTPAuthenticationMode.None;
        emailSettings.AuthenticationMode = auth;
      }  // end of v5.4 settings

      // Gmail selects Gmail, while Outlook365 or Office365 select Outlook365. Any other text
      // selects CustomEmailServer, and a missing element also sets CustomEmailServer, overwriting
      // any previous provider.
      emailSettingsEl = (XmlElement)emailSettingsElement["EmailProviderType"];
      if (emailSettingsEl != null)
      {
         if (emailSettingsEl.InnerText.Equals("Gmail"))
          emailSettings.EmailProviderType = EmailProviderType.Gmail;
        else if (emailSettingsEl.InnerText.Equals("Outlook365") || emailSettingsEl.InnerText.Equals("Office365"))
          emailSettings.EmailProviderType = EmailProviderType.Outlook365;
        else
          emailSettings.EmailProviderType = EmailProviderType.CustomEmailServer;
      }
      else
        emailSettings.EmailProviderType = EmailProviderType.CustomEmailServer;

      // The provider-specific sender names, addresses and auth strings are optional text values.
      emailSettingsEl = (XmlElement)emailSettingsElement["SentFromNameOutlook365"];
      if (emailSettingsEl != null)
        emailSettings.SentFromNameOutlook365 = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["SentFromEMailOutlook365"];
      if (emailSettingsEl != null)
        emailSettings.SentFromEMailOutlook365 = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["AuthOutlook365"];
      if (emailSettingsEl != null)
        emailSettings.AuthOutlook365 = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["SentFromNameGmail"];
      if (emailSettingsEl != null)
        emailSettings.SentFromNameGmail = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["SentFromEMailGmail"];
      if (emailSettingsEl != null)
        emailSettings.SentFromEMailGmail = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["AuthGmail"];
      if (emailSettingsEl != null)
        emailSettings.AuthGmail = emailSettingsEl.InnerText;

      // Without a Token element, a new Token is assigned, so this method never leaves Token at its
      // previous value.
      emailSettingsEl = (XmlElement)emailSettingsElement["Token"];
      if (emailSettingsEl != null)
        emailSettings.Token = this.loadToken(emailSettingsEl);
      else
        emailSettings.Token = new Token();
    }

    /// <summary>
    /// Builds a new EMailSettings for a database entry from the same elements as loadEmailSettings.
    /// The one difference is that EmailProviderType recognises only Gmail and Outlook365, so
    /// Office365 here yields CustomEmailServer.
    /// </summary>
    private EMailSettings loadDBEmailSettings(XmlElement emailSettingsElement)
    {
      EMailSettings emailSettings = new EMailSettings();
      XmlElement emailSettingsEl = (XmlElement)emailSettingsElement["SmtpServer"];
      if (emailSettingsEl != null)
        emailSettings.SmtpServer = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["SmtpPort"];
      if (emailSettingsEl != null)
        emailSettings.SmtpPort = emailSettingsEl.InnerText;

      // SmtpTimeout is a 16-bit integer, as in the application-level settings.
      emailSettingsEl = (XmlElement)emailSettingsElement["SmtpTimeout"];
      if (emailSettingsEl != null)
        emailSettings.SmtpTimeout = Convert.ToInt16(emailSettingsEl.InnerText);

      emailSettingsEl = (XmlElement)emailSettingsElement["EmailUsername"];
      if (emailSettingsEl != null)
        emailSettings.EmailUsername = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["EmailPassword"];
      if (emailSettingsEl != null)
      {
        emailSettings.EmailPassword = this.createPassword(emailSettingsEl);
      }

      emailSettingsEl = (XmlElement)emailSettingsElement["SentFromName"];
      if (emailSettingsEl != null)
        emailSettings.SentFromName = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["SentFromEMail"];
      if (emailSettingsEl != null)
        emailSettings.SentFromEMail = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["CC_Email"];
      if (emailSettingsEl != null)
        emailSettings.CC_Email = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["CC_Name"];
      if (emailSettingsEl != null)
        emailSettings.CC_Name = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["BCC_Email"];
      if (emailSettingsEl != null)
        emailSettings.BCC_Email = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["BCC_Email"];
      if (emailSettingsEl != null)
        emailSettings.BCC_Email = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["Body"];
      if (emailSettingsEl != null)
        emailSettings.Body = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["Subject"];
      if (emailSettingsEl != null)
        emailSettings.Subject = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["To_Email"];
      if (emailSettingsEl != null)
        emailSettings.To_Email = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["To_Name"];
      if (emailSettingsEl != null)
        emailSettings.To_Name = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["UseAuth"];
      if (emailSettingsEl != null)
        emailSettings.UseAuth = Convert.ToBoolean(emailSettingsEl.InnerText);

      emailSettingsEl = (XmlElement)emailSettingsElement["UseSSL"];
      if (emailSettingsEl != null)
        emailSettings.UseSSL = Convert.ToBoolean(emailSettingsEl.InnerText);

      emailSettingsEl = (XmlElement)emailSettingsElement["IsBodyHtml"];
      if (emailSettingsEl != null)
        emailSettings.IsBodyHtml = Convert.ToBoolean(emailSettingsEl.InnerText);

      emailSettingsEl = (XmlElement)emailSettingsElement["AuthenticationMode"];
      if (emailSettingsEl != null)
      {
        SMTPAuthenticationMode auth = SMTPAuthenticationMode.None;
        if (emailSettingsEl.InnerText.Equals(SMTPAuthenticationMode.PlainText.ToString()))
          auth = SMTPAuthenticationMode.PlainText;
        else
          if (emailSettingsEl.InnerText.Equals(SMTPAuthenticationMode.Ntlm.ToString()))
            auth = SMTPAuthenticationMode.Ntlm;
          else
            auth = SMTPAuthenticationMode.None;
        emailSettings.AuthenticationMode = auth;
      }  // end of v5.4 settings

      emailSettingsEl = (XmlElement)emailSettingsElement["EmailProviderType"];
      if (emailSettingsEl != null)
      {
        if (emailSettingsEl.InnerText.Equals("Gmail"))
          emailSettings.EmailProviderType = EmailProviderType.Gmail;
        else if (emailSettingsEl.InnerText.Equals("Outlook365"))
          emailSettings.EmailProviderType = EmailProviderType.Outlook365;
        else
          emailSettings.EmailProviderType = EmailProviderType.CustomEmailServer;
      }
      else
        emailSettings.EmailProviderType = EmailProviderType.CustomEmailServer;

      emailSettingsEl = (XmlElement)emailSettingsElement["SentFromNameOutlook365"];
      if (emailSettingsEl != null)
        emailSettings.SentFromNameOutlook365 = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["SentFromEMailOutlook365"];
      if (emailSettingsEl != null)
        emailSettings.SentFromEMailOutlook365 = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["AuthOutlook365"];
      if (emailSettingsEl != null)
        emailSettings.AuthOutlook365 = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["SentFromNameGmail"];
      if (emailSettingsEl != null)
        emailSettings.SentFromNameGmail = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["SentFromEMailGmail"];
      if (emailSettingsEl != null)
        emailSettings.SentFromEMailGmail = emailSettingsEl.InnerText;

      emailSettingsEl = (XmlElement)emailSettingsElement["AuthGmail"];
      if (emailSettingsEl != null)
        emailSettings.AuthGmail = emailSettingsEl.InnerText;

      // As at application level, a missing Token element produces a new Token.
      emailSettingsEl = (XmlElement)emailSettingsElement["Token"];
      if (emailSettingsEl != null)
        emailSettings.Token = this.loadToken(emailSettingsEl);
      else
        emailSettings.Token = new Token();

      return emailSettings;

    }

    /// <summary>
    /// Access and refresh tokens follow the same encrypted-or-plain rule as passwords. The expiry
    /// date is read from an element named ExpityTime and parsed with the current culture.
    /// </summary>
    private Token loadToken(XmlElement tokenElement)
    {
      Token token = new Token();
      XmlElement settingsEl = (XmlElement)tokenElement["AccessToken"];
      if (settingsEl != null)
        token.AccessToken = this.createPassword(settingsEl);

      settingsEl = (XmlElement)tokenElement["RefreshToken"];
      if (settingsEl != null)
        token.RefreshToken = this.createPassword(settingsEl);

      settingsEl = (XmlElement)tokenElement["ExpityTime"];
      if (settingsEl != null)
        token.ExpiryTime = Convert.ToDateTime(settingsEl.InnerText);

      return token;
    }

    /// <summary>
    /// Fills the error alert object in place; MaxLogFilesSize is a 16-bit integer.
    /// </summary>
    private void loadErrorAlertsSettings(EMailErrorAlerts errorAlerts, XmlElement errorElement)
    {
      XmlElement errorEl = (XmlElement)errorElement["SendAlerts"];
      if (errorEl != null)
        errorAlerts.SendAlerts = Convert.ToBoolean(errorEl.InnerText);

      // A present SendToList replaces the recipients; an absent one keeps the current list.
      errorEl = (XmlElement)errorElement["SendToList"];
      if (errorEl != null)
        this.loadSendToList(errorAlerts, errorEl);

      errorEl = (XmlElement)errorElement["AttachLogFiles"];
      if (errorEl != null)
        errorAlerts.AttachLogFiles = Convert.ToBoolean(errorEl.InnerText);

      errorEl = (XmlElement)errorElement["MaxLogFilesSize"];
      if (errorEl != null)
        errorAlerts.MaxLogFilesSize = Convert.ToInt16(errorEl.InnerText);
    }

    /// <summary>
    /// SendStatusFrequency and TimeToSendStatus parse as 16-bit integers, and
    /// LastTimeStatusAlertSent parses as a date under the current culture.
    /// </summary>
    private void loadStatusAlertsSettings(EMailStatusAlerts statusAlerts, XmlElement statusElement)
    {
      XmlElement statusEl = (XmlElement)statusElement["SendAlerts"];
      if (statusEl != null)
        statusAlerts.SendAlerts = Convert.ToBoolean(statusEl.InnerText);

      statusEl = (XmlElement)statusElement["SendToList"];
      if (statusEl != null)
        this.loadSendToList(statusAlerts, statusEl);

      statusEl = (XmlElement)statusElement["SendStatusFrequency"];
      if (statusEl != null)
        statusAlerts.SendStatusFrequency = Convert.ToInt16(statusEl.InnerText);

      statusEl = (XmlElement)statusElement["TimeToSendStatus"];
      if (statusEl != null)
        statusAlerts.TimeToSendStatus = Convert.ToInt16(statusEl.InnerText);

      statusEl = (XmlElement)statusElement["LastTimeStatusAlertSent"];
      if (statusEl != null)
        statusAlerts.LastTimeStatusAlertSent = Convert.ToDateTime(statusEl.InnerText);
    }

    /// <summary>
    /// Returns a new object, so settings absent from the element take EmailDailyAlerts defaults
    /// rather than any earlier values.
    /// </summary>
    private EmailDailyAlerts loadDailyAlertsSettings(XmlElement statusElement)
    {
      EmailDailyAlerts dailyAlerts = new EmailDailyAlerts();

      XmlElement statusEl = (XmlElement)statusElement["SendToList"];
      if (statusEl != null)
        this.loadDailyAlertsSendToList(dailyAlerts, statusEl);

      statusEl = (XmlElement)statusElement["SendDailyAlertFrequency"];
      if (statusEl != null)
        dailyAlerts.SendDailyAlertFrequency = Convert.ToInt16(statusEl.InnerText);

      statusEl = (XmlElement)statusElement["TimeToSendDailyAlert"];
      if (statusEl != null)
        dailyAlerts.TimeToSendDailyAlert = Convert.ToInt16(statusEl.InnerText);

      statusEl = (XmlElement)statusElement["LastTimeDailyAlertSent"];
      if (statusEl != null)
        dailyAlerts.LastTimeDailyAlertSent = Convert.ToDateTime(statusEl.InnerText);

      // SendAlerts is read last here, but it writes only its own field, so the order inside this
      // method does not change the result.
      statusEl = (XmlElement)statusElement["SendAlerts"];
      if (statusEl != null)
        dailyAlerts.SendAlerts = Convert.ToBoolean(statusEl.InnerText);

      return dailyAlerts;
    }

    /// <summary>
    /// Upgrade alerts carry only the send flag and the recipient list.
    /// </summary>
    private void loadUpgradeAlertsSettings(EMailUpgradeAlerts upgradeAlerts, XmlElement statusElement)
    {
      XmlElement statusEl = (XmlElement)statusElement["SendAlerts"];
      if (statusEl != null)
        upgradeAlerts.SendAlerts = Convert.ToBoolean(statusEl.InnerText);

      statusEl = (XmlElement)statusElement["SendToList"];
      if (statusEl != null)
        this.loadSendToList(upgradeAlerts, statusEl);
    }

    /// <summary>
    /// Replaces SendToList with the non-empty texts of the children, in order. For example, three
    /// children with one of them empty give two entries, and an element with no children gives an
    /// empty array.
    /// </summary>
    private void loadSendToList(EMailAlerts emailAlert, XmlElement xe)
    {
      ArrayList sendToList = new ArrayList();

      XmlNodeList sendToEmails = xe.ChildNodes;
      foreach (XmlNode sendToEmail in sendToEmails)
      {
        if (sendToEmail.InnerText != null && sendToEmail.InnerText.Length > 0)
          sendToList.Add(sendToEmail.InnerText);
      }
      emailAlert.SendToList = (String[])sendToList.ToArray(typeof(String)); 
    }

    /// <summary>
    /// Applies the same filtering as loadSendToList, but for the daily alert type, which
    /// loadSendToList does not accept.
    /// </summary>
    private void loadDailyAlertsSendToList(EmailDailyAlerts emailAlert, XmlElement xe)
    {
      ArrayList sendToList = new ArrayList();

      XmlNodeList sendToEmails = xe.ChildNodes;
      foreach (XmlNode sendToEmail in sendToEmails)
      {
        if (sendToEmail.InnerText != null && sendToEmail.InnerText.Length > 0)
          sendToList.Add(sendToEmail.InnerText);
      }
      emailAlert.SendToList = (String[])sendToList.ToArray(typeof(String));
    }

    /// <summary>
    /// Each value prefers the capitalized element name. disableAfter and lockAfter parse as 16-bit
    /// integers and wipeData as a boolean.
    /// </summary>
    private void loadPELTERIASecuritySettings( PELTERIASecurity securitySettings, XmlElement securitySettingsElement)
    {
      XmlElement securitySettingsEl = (XmlElement)securitySettingsElement["DisableAfter"];
      if (securitySettingsEl == null)
        securitySettingsEl = (XmlElement)securitySettingsElement["disableAfter"];
      if (securitySettingsEl != null)
        securitySettings.disableAfter = Convert.ToInt16(securitySettingsEl.InnerText);

      securitySettingsEl = (XmlElement)securitySettingsElement["LockAfter"];
      if (securitySettingsEl == null)
        securitySettingsEl = (XmlElement)securitySettingsElement["lockAfter"];
      if (securitySettingsEl != null)
        securitySettings.lockAfter = Convert.ToInt16(securitySettingsEl.InnerText);

      securitySettingsEl = (XmlElement)securitySettingsElement["WipeData"];
      if (securitySettingsEl == null)
        securitySettingsEl = (XmlElement)securitySettingsElement["wipeData"];
      if (securitySettingsEl != null)
        securitySettings.wipeData = Convert.ToBoolean(securitySettingsEl.InnerText);      
    }

    /// <summary>
    /// An EncryptedText child marks an encrypted value, which is assigned to EncryptedText on the
    /// Password created first. Without that child, the element's whole text is treated as a plain
    /// password and wrapped in a new Password. For example, an element holding only secret yields a
    /// Password built from secret.
    /// </summary>
    private Password createPassword(XmlElement xe)
    {
      Password password = new Password("");
      if (xe["EncryptedText"] != null)
        password.EncryptedText = xe["EncryptedText"].InnerText; // encrypted password
      else
        password = new Password(xe.InnerText); // text password

      return password;
    }

  }
}
