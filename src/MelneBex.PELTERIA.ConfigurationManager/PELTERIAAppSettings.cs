using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Globalization;
using System.Threading;

using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Exceptions;
using MelneBex.PELTERIA.Shared.Resources;

namespace MelneBex.PELTERIA.ConfigurationManager
{
    /// <summary>
    /// This is a configuration class that stores the application settings at one place for easy storage and 
    /// retrieval and also serves as a single place for interface contracts between components.
    /// </summary>
    public class PELTERIAAppSettings
    {
        /// <summary>
        /// Runs on every construction and writes the static field-map paths shared by all
        /// instances, so creating settings resets whichever path an earlier getInitFieldList or
        /// getMapOptions call picked.
        /// </summary>
        public PELTERIAAppSettings()
        {
            m_PELTERIAServer = "";
            m_logFilesLocation = "";
            m_logFileSize = 1;
            m_extensiveLogFiles = false; //bydefault we dont want this to be true, since its too cpu intensive
            m_notifyUpdates = true; //bydefault notify updates is true
            // Read from the calling thread, so two threads with different UI cultures can choose
            // different map files.
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            // Prefix match on the culture name: "fr-FR", "fr-CA" and "fr" all take the French
            // files, "de-AT" the German ones, every other culture the default files.
            if (culture.Name.StartsWith("fr"))
            {
                m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + "hhcfrenchfieldmap.config";
                m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + "hhcfrenchoppfieldmap.config";
            }
            else if (culture.Name.StartsWith("de"))
            {
                m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + "hhcgermanfieldmap.config";
                m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + "hhcgermanoppfieldmap.config";
            }
            else
            {
                m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + "hhcfieldmap.config";
                m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + "hhcoppfieldmap.config";
            }
        }

        private string m_PELTERIAServer;
        private string m_logFilesLocation;
        private int m_logFileSize;
        private bool m_extensiveLogFiles;
        private bool m_notifyUpdates;

        /// <summary>
        /// Gets or sets the web service server string.
        /// </summary>
        public string PELTERIAServer
        {
            get
            {
                // Null and empty both fall back to the default server, and the default is written
                // back into the field, so after a read the field is never empty.
                if (m_PELTERIAServer == null || m_PELTERIAServer.Equals(""))
                    m_PELTERIAServer = "https://mware.example/ws2007/"; //default server
                return m_PELTERIAServer;
            }

            set
            {
                m_PELTERIAServer = value;
            }
        }
       
        /// <summary>
        /// Gets or sets the Location of log files.
        /// Default is the Log folder below the install directory
        /// </summary>
        public string LogFilesLocation
        {
            get
            {
                // The default ends with a directory separator so a file name can be appended
                // directly; like the server, it is stored on first read.
                if (m_logFilesLocation == null || m_logFilesLocation.Equals(""))
                    m_logFilesLocation = GlobalUtils.getInstallDir() + "Log" + Path.DirectorySeparatorChar; //set to base directory
                return m_logFilesLocation;
            }

            set
            {
                m_logFilesLocation = value;
            }
        }

        /// <summary>
        /// Gets or sets the Size for which a log file should be cleaned up.
        /// Default is 1
        /// </summary>
        public int LogFileSize
        {
            get
            {
                // No range check here; the value is returned as set, zero or negative included.
                return m_logFileSize;
            }

            set
            {
                m_logFileSize = value;
            }
        }
       
        /// <summary>
        /// Gets or sets if only extensive log file creation is required.
        /// Default is notrequired
        /// </summary>
        public bool CreateExtensiveLogFiles
        {
            get
            {
                return m_extensiveLogFiles;
            }

            set
            {
                m_extensiveLogFiles = value;
            }
        }

        /// <summary>
        /// Gets or sets if only notify updates is required.
        /// Default is required - true
        /// </summary>
        public bool NotifyUpdates
        {
            get
            {
                return m_notifyUpdates;
            }

            set
            {
                m_notifyUpdates = value;
            }
        }
        ///////////////////////////////////////////////////////////////////
        /// Field Related
        /// ///////////////////////////////////////////////////////////////
        /// <summary>
		/// Used for the default & initial fields to use depending upon accountType
		/// </summary>
        private static PELTERIAFieldInfo[] m_initFieldList; //list of PELTERIA fields for the initial mapping, used for indicating defaults
        /// <summary>
        /// Static, so shared by every instance and caller; the load methods clear and refill this
        /// same Hashtable object rather than replacing it.
        /// </summary>
        private static Hashtable m_hashMapOptions = new Hashtable(); //hashtable of all pelteria fields and their list of matches in BB
        //the above which consists of the defaults & userdefined username would come from the fieldmap config file
        private static string m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + "hhcfieldmap.config";
        
        private Hashtable m_customContactFields = new Hashtable(); //all custom fields
        private Hashtable m_fieldStructTable = new Hashtable();

		//opportunityfields
		private static PELTERIAOpportunityFieldInfo[] m_initOpportunityFieldList; //list of PELTERIA opportunity fields for the initial mapping, used for indicating defaults
        /// <summary>
        /// Shared the same way as the contact tables above, but filled only by the opportunity
        /// loader.
        /// </summary>
        private static Hashtable m_hashOpportunityMapOptions = new Hashtable(); //hashtable of all pelteria fields and their list of matches in BB
		//the above which consists of the defaults & userdefined username would come from the fieldmap config file
        private static string m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + "hhcoppfieldmap.config";

        private Hashtable m_customOpportunityFields = new Hashtable(); //all custom fields
        private Hashtable m_opportunityFieldStructTable = new Hashtable();


        /// <summary>
		/// Used for the default & initial fields to use depending upon accountType.
		/// Memory cache is used only if there is no customfields requirement
        /// This function will cause the loadinitconfig to be called up only if m_inifieldlist is null or we want to add customfields to it
        /// OR if an accounttype is specified thats not handheld
        /// (since bb, wm & iphone dont have customfields explicitly specified, they're attainable only thru mapping)
        /// </summary>
        public static PELTERIAFieldInfo[] getInitFieldList(bool addCustomFields, ArrayList customFields, AccountTypeName accTypeName)
        {
            // The non short-circuit | evaluates every test, with the same result as ||. The cached
            // list is reused only when it exists, no custom fields are asked for, and the type is
            // not one named here; BlackBerry, PocketBlackBerry, Windows Mobile Premier and
            // Professional, Zumobi and None reload the file on every call.
            if ((m_initFieldList == null) | addCustomFields |
                accTypeName.Equals(AccountTypeName.BlackBerry) |
                accTypeName.Equals(AccountTypeName.PocketBlackBerry) |
                accTypeName.Equals(AccountTypeName.Windows_Mobile_Premier) |
                accTypeName.Equals(AccountTypeName.Windows_Mobile_Professional) |
                accTypeName.Equals(AccountTypeName.Zumobi) |
                accTypeName.Equals(AccountTypeName.None))
            {
                // The chosen path is written to the static field, so it stays in effect for later
                // callers until the next selection or a new PELTERIAAppSettings.
                if (accTypeName.Equals(AccountTypeName.MelneBex) |
                    accTypeName.Equals(AccountTypeName.Roadbox) |
                    accTypeName.Equals(AccountTypeName.Windows_Mobile_Std) |
                    accTypeName.Equals(AccountTypeName.salesforce) |
                    accTypeName.Equals(AccountTypeName.Siebel) |
                    accTypeName.Equals(AccountTypeName.Sugar_CRM) |
                    accTypeName.Equals(AccountTypeName.Android))
                {
                    PELTERIAConfig pelteriaConfig = new PELTERIAConfig(); //use custom c# classes if we need custom or unstored xmlnode values
                    m_pelteriaFieldMapPath = pelteriaConfig.PELTERIAFieldMapPath;
                }
                else if (accTypeName.Equals(AccountTypeName.BlackBerry) |
                    accTypeName.Equals(AccountTypeName.PocketBlackBerry))
                {
                    // Handheld types never get custom fields merged, even when the caller asked
                    // for them; they come only through mapping.
                    BBConfig bbConfig = new BBConfig(); //use custom c# classes if we need custom or unstored xmlnode values
                    m_pelteriaFieldMapPath = bbConfig.PELTERIAFieldMapPath;
                    //custom assignment of fields, override only for use by PELTERIAManager.GetInitializationInformation
                    addCustomFields = false;
                    customFields = null;
                }
                else if (accTypeName.Equals(AccountTypeName.Windows_Mobile_Professional) |
                    accTypeName.Equals(AccountTypeName.Windows_Mobile_Premier))
                {
                    WMConfig wmConfig = new WMConfig(); //use custom c# classes if we need custom or unstored xmlnode values
                    m_pelteriaFieldMapPath = wmConfig.PELTERIAFieldMapPath;
                    //custom assignment of fields, override only for use by PELTERIAManager.GetInitializationInformation
                    addCustomFields = false;
                    customFields = null;
                }
                else //apple
                {
                    // Reached by every type not matched above, Zumobi and None included, so those
                    // load the iPhoneConfig map path.
                    iPhoneConfig iphoneConfig = new iPhoneConfig(); //use custom c# classes if we need custom or unstored xmlnode values
                    m_pelteriaFieldMapPath = iphoneConfig.PELTERIAFieldMapPath;
                    //custom assignment of fields, override only for use by PELTERIAManager.GetInitializationInformation
                    addCustomFields = false;
                    customFields = null;
                }
                // Refills both the static field list and the static map options table, so a reload
                // here also changes the table getMapOptions hands out.
                loadInitFieldMapConfig(m_pelteriaFieldMapPath, addCustomFields, customFields);
            }
            // After a load whose error went to the message box this may be a short or empty array,
            // not null, so the null test above does not retry it.
            return m_initFieldList;
        }

        /// <summary>
        /// This function will call the loadinitconfig only if m_hashmapoptions is empty or if custom fields are requested
        /// </summary>
        public static Hashtable getMapOptions(bool addCustomFields, ArrayList customFields, AccountTypeName accTypeName)
        {
            // Unlike getInitFieldList, the account type alone never forces a reload: once the
            // table is filled, calls without custom fields return it whatever type is passed, even
            // if it was loaded from another type's file.
            if ((m_hashMapOptions == null || m_hashMapOptions.Count == 0) | addCustomFields)
            {
                // Same path choice as getInitFieldList, with the same override for handheld types.
                if (accTypeName.Equals(AccountTypeName.MelneBex) |
                    accTypeName.Equals(AccountTypeName.Roadbox) |
                    accTypeName.Equals(AccountTypeName.Windows_Mobile_Std) |
                    accTypeName.Equals(AccountTypeName.salesforce) |
                    accTypeName.Equals(AccountTypeName.Siebel) |
                    accTypeName.Equals(AccountTypeName.Sugar_CRM) |
                    accTypeName.Equals(AccountTypeName.Android))
                {
                    PELTERIAConfig pelteriaConfig = new PELTERIAConfig(); //use custom c# classes if we need custom or unstored xmlnode values
                    m_pelteriaFieldMapPath = pelteriaConfig.PELTERIAFieldMapPath;
                }
                else if (accTypeName.Equals(AccountTypeName.BlackBerry) |
                    accTypeName.Equals(AccountTypeName.PocketBlackBerry))
                {
                    BBConfig bbConfig = new BBConfig(); //use custom c# classes if we need custom or unstored xmlnode values
                    m_pelteriaFieldMapPath = bbConfig.PELTERIAFieldMapPath;
                    //custom assignment of fields, override only for use by PELTERIAManager.GetInitializationInformation
                    addCustomFields = false;
                    customFields = null;
                }
                else if (accTypeName.Equals(AccountTypeName.Windows_Mobile_Professional) |
                    accTypeName.Equals(AccountTypeName.Windows_Mobile_Premier))
                {
                    WMConfig wmConfig = new WMConfig(); //use custom c# classes if we need custom or unstored xmlnode values
                    m_pelteriaFieldMapPath = wmConfig.PELTERIAFieldMapPath;
                    //custom assignment of fields, override only for use by PELTERIAManager.GetInitializationInformation
                    addCustomFields = false;
                    customFields = null;
                }
                else //apple
                {
                    iPhoneConfig iphoneConfig = new iPhoneConfig(); //use custom c# classes if we need custom or unstored xmlnode values
                    m_pelteriaFieldMapPath = iphoneConfig.PELTERIAFieldMapPath;
                    //custom assignment of fields, override only for use by PELTERIAManager.GetInitializationInformation
                    addCustomFields = false;
                    customFields = null;
                }
                loadInitFieldMapConfig(m_pelteriaFieldMapPath, addCustomFields, customFields);
            }
            // The returned object is the shared static table; a later reload clears and refills it
            // under any caller still holding it.
            return m_hashMapOptions;
        }

        /// <summary>
        /// Load the field mapping from the xml file
        /// </summary>
        /// <param name="fieldMapPath"></param>
        /// <param name="addCustomFields"></param>
        /// <param name="customFields"></param>
        private static void loadInitFieldMapConfig(string fieldMapPath, bool addCustomFields, ArrayList customFields)
        {
            // Checked before the try, so a missing file reaches the caller as an exception and
            // leaves both caches as they were.
            if (!File.Exists(fieldMapPath))
            {
                throw new FieldMappingLoadingFailedException(
                    String.Format("Configuration file:{0} is missing! Fieldmapping failed!", fieldMapPath));
            }

            XmlDocument configDoc = null;
            FileStream fileStream = null;
            XmlNodeList fieldNodeList = null;
            XmlNodeList optionsFieldList = null;
            ArrayList customOptionsList = null;
            ArrayList optionsList_arrays = new ArrayList(); //arraylist containing the list of bb fields options to be handled for each outlook/pelteria
            ArrayList list = null; //string list for each hhcfield match, default, bbname, length
            ArrayList pelteriaFieldArray = new ArrayList();

            // Every failure inside this block, including the rethrown per-field ones, ends in the
            // message box below and is not passed to the caller.
            try
            {
                configDoc = new XmlDocument();
                // Without a resolver, external DTDs or entities named in the file are not fetched
                // while loading.
                configDoc.XmlResolver = null;

                //Load APP DIR\Config\.
                fileStream = new FileStream(fieldMapPath, FileMode.Open, FileAccess.Read);
                configDoc.Load(fileStream);
                fileStream.Close();

                //Get field nodes
                fieldNodeList = configDoc.GetElementsByTagName("field");

                //Add BB fields
                optionsFieldList = configDoc.DocumentElement["options"].ChildNodes;
                // Children of the root's options element form the shared option list, in file
                // order. If that element is missing this throws before the table is cleared, so
                // the old table survives while the field list below becomes empty.
                for (int i = 0; i < optionsFieldList.Count; i++)
                {
                    optionsList_arrays.Add(optionsFieldList[i].InnerText);
                }

                //add custom fields on main options if requested
                m_hashMapOptions.Clear(); //reinitialize hashtable

                // The table is already cleared at this point, so any failure from here on leaves
                // only the fields read before it.
                if (addCustomFields)
                {
                    customOptionsList = customFields;
                    if (customOptionsList != null)
                    {
                        // File options come first, then custom names not yet present, in the given
                        // order; e.g. file [A, B] with custom [B, C, C] gives [A, B, C]. A
                        // non-string entry fails the cast and ends the load.
                        for (int i = 0; i < customOptionsList.Count; i++)
                            if (!optionsList_arrays.Contains((String)customOptionsList[i]))
                                optionsList_arrays.Add((String)customOptionsList[i]);
                    }
                }

                IEnumerator fieldNodes = fieldNodeList.GetEnumerator();
                String strname = "";
                String pelteriaFieldName = "";
                String valueName = "";
                String optionName = "";
		        int newLength=0;
                string strDoNotMap = ResourceUtils.getDoNotMapString();
                string strDoNotMapOld = ResourceUtils.getDoNotMapOldString();
                FieldSecurityAccess pelteriaAccessLimits = FieldSecurityAccess.ReadOnly;

                // The first field that fails ends the whole loop; fields before it stay in both
                // the table and the field list.
                while (fieldNodes.MoveNext())
                {
                    try
                    {
                        XmlNode fieldNode = (XmlNode)fieldNodes.Current;
                        XmlAttributeCollection fieldAttrs = fieldNode.Attributes;
                        // A field element without a bbName attribute fails here and is reported
                        // through the catch blocks below.
                        strname = fieldAttrs["bbName"].Value;
                        pelteriaFieldName = "";
                        if (strname != null)
                        {
                            // A missing defaultUserName gives an empty value; the explicit reset
                            // keeps it from carrying over from the previous field.
                            if (fieldAttrs["defaultUserName"] != null)
                                valueName = fieldAttrs["defaultUserName"].Value;
                            else
                                valueName = "";

                            optionsFieldList = fieldNode.ChildNodes;
                            // A new list per field, since each list is stored in the table. bbName
                            // must be unique, as Hashtable.Add throws on a duplicate key and ends
                            // the load there.
                            list = new ArrayList();

                            //no match, only DoNotMap sent
                            if (optionsFieldList.Count == 0)
                            {
                                // A field with no child elements offers only the localized
                                // do-not-map entry and has no default.
                                list.Add(strDoNotMap);
                            }
                                //match, have to go thru all values
                            else
                            {
                                for (int a = 0; a < optionsFieldList.Count; a++)
                                {
                                    optionName = optionsFieldList[a].InnerText;
                                    XmlAttributeCollection optionAttrs = optionsFieldList[a].Attributes;
                                    // Only the exact value "true" marks a default; if several
                                    // options carry it the last one wins, and with none the field
                                    // name stays empty.
                                    if (optionAttrs["default"] != null && optionAttrs["default"].Value.Equals("true"))
                                        pelteriaFieldName = optionName;

                                    // The literal text "options" expands in place into the whole
                                    // shared list. Example: children [Name (default), options, old
                                    // do-not-map] with shared [A, B] give [Name, A, B, do-not-map]
                                    // and default Name.
                                    if (optionName.Equals("options")) //add options
                                    {
                                        for (int b = 0; b < optionsList_arrays.Count; b++)
                                        {
                                            list.Add((String)optionsList_arrays[b]);
                                        }
                                    }
                                    else if (optionName.Equals(strDoNotMapOld))
                                    {
                                        // The old do-not-map text is replaced by the current
                                        // localized one, so the list holds only the current
                                        // string.
                                        list.Add(strDoNotMap);
                                    }
                                    else
                                        list.Add(optionName);
                                }
                            }

                            //finally add field and its hashtable
                            m_hashMapOptions.Add(strname, list);

                            newLength++;

                            // Every field gets the same fixed access and flags; only the names
                            // come from the file.
                            PELTERIAFieldInfo newField = new PELTERIAFieldInfo(pelteriaFieldName, strname, valueName, false, pelteriaAccessLimits, true, false);
                            pelteriaFieldArray.Add(newField);
                        }
                        else
                        {
                            throw new FieldMappingLoadingFailedException(
                                String.Format("Invalid value {0} for bbname attribute in {1}", strname, fieldMapPath));
                        }                        
                    }
                    catch (Exception e)
                    {
                        // Rethrown as a FieldMappingLoadingFailedException carrying only the inner
                        // message; the outer catch then takes it.
                        throw new FieldMappingLoadingFailedException(e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are shown to the user and swallowed, so callers see a partial or empty
                // result rather than an exception.
                MessageBox.Show("getFieldMapConfig: " + e.Message);
            }
            finally
            {
                configDoc = null;
                fileStream = null;
                fieldNodeList = null;
                list = null;
            }
            // Runs after a reported error too, so the field list reflects what was read before the
            // failure.
            m_initFieldList = (PELTERIAFieldInfo[]) pelteriaFieldArray.ToArray(typeof(PELTERIAFieldInfo));
        }

        ///////////////////////////////////////////////////////////////////
        /// Opportunity Related
        /// ///////////////////////////////////////////////////////////////
        /// <summary>
        /// Used for the default & initial fields to use depending upon accountType.
        /// Memory cache is used only if there is no customfields requirement
        /// This function will cause the loadinitconfig to be called up only if m_inifieldlist is null or we want to add customfields to it
        /// OR if an accounttype is specified thats not handheld
        /// (since bb, wm & iphone dont have customfields explicitly specified, they're attainable only thru mapping)
        /// </summary>
        public static PELTERIAOpportunityFieldInfo[] getOpportunityInitFieldList(bool addCustomFields, ArrayList customFields, AccountTypeName accTypeName)
        {
            // Same cache rule as getInitFieldList, applied to the opportunity list; the contact
            // caches are not touched.
            if ((m_initOpportunityFieldList == null) | addCustomFields |
                accTypeName.Equals(AccountTypeName.BlackBerry) |
                accTypeName.Equals(AccountTypeName.PocketBlackBerry) |
                accTypeName.Equals(AccountTypeName.Windows_Mobile_Premier) |
                accTypeName.Equals(AccountTypeName.Windows_Mobile_Professional) |
                accTypeName.Equals(AccountTypeName.Zumobi) |
                accTypeName.Equals(AccountTypeName.None))
            {
                // Path choice mirrors the contact version but writes the opportunity path field.
                if (accTypeName.Equals(AccountTypeName.MelneBex) |
                    accTypeName.Equals(AccountTypeName.Roadbox) |
                    accTypeName.Equals(AccountTypeName.Windows_Mobile_Std) |
                    accTypeName.Equals(AccountTypeName.salesforce) |
                    accTypeName.Equals(AccountTypeName.Siebel) |
                    accTypeName.Equals(AccountTypeName.Sugar_CRM) |
                    accTypeName.Equals(AccountTypeName.Android))
                {
                    PELTERIAConfig pelteriaConfig = new PELTERIAConfig(); //use custom c# classes if we need custom or unstored xmlnode values
                    m_pelteriaOpportunityFieldMapPath = pelteriaConfig.PELTERIAOpportunityFieldMapPath;
                }
                else if (accTypeName.Equals(AccountTypeName.BlackBerry) |
                    accTypeName.Equals(AccountTypeName.PocketBlackBerry))
                {
                    BBConfig bbConfig = new BBConfig(); //use custom c# classes if we need custom or unstored xmlnode values
                    m_pelteriaOpportunityFieldMapPath = bbConfig.PELTERIAOpportunityFieldMapPath;
                    //custom assignment of fields, override only for use by PELTERIAManager.GetInitializationInformation
                    addCustomFields = false;
                    customFields = null;
                }
                else if (accTypeName.Equals(AccountTypeName.Windows_Mobile_Professional) |
                    accTypeName.Equals(AccountTypeName.Windows_Mobile_Premier))
                {
                    WMConfig wmConfig = new WMConfig(); //use custom c# classes if we need custom or unstored xmlnode values
                    m_pelteriaOpportunityFieldMapPath = wmConfig.PELTERIAOpportunityFieldMapPath;
                    //custom assignment of fields, override only for use by PELTERIAManager.GetInitializationInformation
                    addCustomFields = false;
                    customFields = null;
                }
                else //some other
                {
                    // Also reached by Zumobi, None and any other unmatched type.
                    iPhoneConfig iphoneConfig = new iPhoneConfig(); //use custom c# classes if we need custom or unstored xmlnode values
                    m_pelteriaOpportunityFieldMapPath = iphoneConfig.PELTERIAOpportunityFieldMapPath;
                    //custom assignment of fields, override only for use by PELTERIAManager.GetInitializationInformation
                    addCustomFields = false;
                    customFields = null;
                }
                loadInitOpportunityFieldMapConfig(m_pelteriaOpportunityFieldMapPath, addCustomFields, customFields);
            }
            return m_initOpportunityFieldList;
        }

        /// <summary>
        /// This function will call the loadinitconfig only if m_hashOpportunityMapOptions is empty or if custom fields are requested
        /// </summary>
        public static Hashtable getOpportunityMapOptions(bool addCustomFields, ArrayList customFields, AccountTypeName accTypeName)
        {
            // As in getMapOptions, the account type only picks the file when a reload happens.
            if ((m_hashOpportunityMapOptions == null || m_hashOpportunityMapOptions.Count == 0) | addCustomFields)
            {
                if (accTypeName.Equals(AccountTypeName.MelneBex) |
                    accTypeName.Equals(AccountTypeName.Roadbox) |
                    accTypeName.Equals(AccountTypeName.Windows_Mobile_Std) |
                    accTypeName.Equals(AccountTypeName.salesforce) |
                    accTypeName.Equals(AccountTypeName.Siebel) |
                    accTypeName.Equals(AccountTypeName.Sugar_CRM) |
                    accTypeName.Equals(AccountTypeName.Android))
                {
                    PELTERIAConfig pelteriaConfig = new PELTERIAConfig(); //use custom c# classes if we need custom or unstored xmlnode values
                    m_pelteriaOpportunityFieldMapPath = pelteriaConfig.PELTERIAOpportunityFieldMapPath;
                }
                else if (accTypeName.Equals(AccountTypeName.BlackBerry) |
                    accTypeName.Equals(AccountTypeName.PocketBlackBerry))
                {
                    BBConfig bbConfig = new BBConfig(); //use custom c# classes if we need custom or unstored xmlnode values
                    m_pelteriaOpportunityFieldMapPath = bbConfig.PELTERIAOpportunityFieldMapPath;
                    //custom assignment of fields, override only for use by PELTERIAManager.GetInitializationInformation
                    addCustomFields = false;
                    customFields = null;
                }
                else if (accTypeName.Equals(AccountTypeName.Windows_Mobile_Professional) |
                    accTypeName.Equals(AccountTypeName.Windows_Mobile_Premier))
                {
                    WMConfig wmConfig = new WMConfig(); //use custom c# classes if we need custom or unstored xmlnode values
                    m_pelteriaOpportunityFieldMapPath = wmConfig.PELTERIAOpportunityFieldMapPath;
                    //custom assignment of fields, override only for use by PELTERIAManager.GetInitializationInformation
                    addCustomFields = false;
                    customFields = null;
                }
                else //apple
                {
                    iPhoneConfig iphoneConfig = new iPhoneConfig(); //use custom c# classes if we need custom or unstored xmlnode values
                    m_pelteriaOpportunityFieldMapPath = iphoneConfig.PELTERIAOpportunityFieldMapPath;
                    //custom assignment of fields, override only for use by PELTERIAManager.GetInitializationInformation
                    addCustomFields = false;
                    customFields = null;
                }
                loadInitOpportunityFieldMapConfig(m_pelteriaOpportunityFieldMapPath, addCustomFields, customFields);
            }
            return m_hashOpportunityMapOptions;
        }

        /// <summary>
        /// Load the opportunity field mapping from the xml file
        /// </summary>
        /// <param name="fieldMapPath"></param>
        /// <param name="addCustomFields"></param>
        /// <param name="customFields"></param>
        private static void loadInitOpportunityFieldMapConfig(string fieldMapPath, bool addCustomFields, ArrayList customFields)
        {
            // Same handling as the contact loader: a missing file throws to the caller, everything
            // else below ends in a message box.
            if (!File.Exists(fieldMapPath))
            {
                throw new FieldMappingLoadingFailedException(
                    String.Format("Configuration file:{0} is missing! OpportunityFieldmapping failed!", fieldMapPath));
            }

            XmlDocument configDoc = null;
            FileStream fileStream = null;
            XmlNodeList fieldNodeList = null;
            XmlNodeList optionsFieldList = null;
            ArrayList customOptionsList = null;
            ArrayList optionsList_arrays = new ArrayList(); //arraylist containing the list of bb fields options to be handled for each outlook/pelteria

            ArrayList list = null; //string list for each hhcfield match, default, bbname, length 
            ArrayList pelteriaFieldArray = new ArrayList();

            try
            {
                configDoc = new XmlDocument();
                configDoc.XmlResolver = null;

                //Load APP DIR\Config\.
                fileStream = new FileStream(fieldMapPath, FileMode.Open, FileAccess.Read);
                configDoc.Load(fileStream);
                fileStream.Close();

                //Get field nodes
                fieldNodeList = configDoc.GetElementsByTagName("field");

                //Add BB fields
                optionsFieldList = configDoc.DocumentElement["options"].ChildNodes;
                for (int i = 0; i < optionsFieldList.Count; i++)
                {
                    optionsList_arrays.Add(optionsFieldList[i].InnerText);
                }

                //add custom fields on main options if requested

                m_hashOpportunityMapOptions.Clear(); //reinitialize hashtable

                if (addCustomFields)
                {
                    customOptionsList = customFields;
                    if (customOptionsList != null)
                    {
                        for (int i = 0; i < customOptionsList.Count; i++)
                            if (!optionsList_arrays.Contains((String)customOptionsList[i]))
                                optionsList_arrays.Add((String)customOptionsList[i]);
                    }
                }

                IEnumerator fieldNodes = fieldNodeList.GetEnumerator();
                String strname = "";
                String pelteriaFieldName = "";
                String valueName = "";
                String optionName = "";
                int newLength = 0;
                string strDoNotMap = ResourceUtils.getDoNotMapString();
                string strDoNotMapOld = ResourceUtils.getDoNotMapOldString();
                FieldSecurityAccess pelteriaAccessLimits = FieldSecurityAccess.ReadOnly;
                // Same per-field rules as the contact loader: the first failure ends the loop,
                // "options" expands the shared list, and the last default="true" wins.
                while (fieldNodes.MoveNext())
                {
                    try
                    {
                        XmlNode fieldNode = (XmlNode)fieldNodes.Current;
                        XmlAttributeCollection fieldAttrs = fieldNode.Attributes;
                        strname = fieldAttrs["bbName"].Value;
                        pelteriaFieldName = "";
                        if (strname != null)
                        {
                            if (fieldAttrs["defaultUserName"] != null)
                                valueName = fieldAttrs["defaultUserName"].Value;
                            else
                                valueName = "";

                            optionsFieldList = fieldNode.ChildNodes;
                            list = new ArrayList();

                            //no match, only DoNotMap sent
                            if (optionsFieldList.Count == 0)
                            {
                                list.Add(strDoNotMap);
                            }
                                //match, have to go thru all values
                            else
                            {
                                for (int a = 0; a < optionsFieldList.Count; a++)
                                {
                                    optionName = optionsFieldList[a].InnerText;
                                    XmlAttributeCollection optionAttrs = optionsFieldList[a].Attributes;
                                    if (optionAttrs["default"] != null && optionAttrs["default"].Value.Equals("true"))
                                        pelteriaFieldName = optionName;

                                    if (optionName.Equals("options")) //add options
                                    {
                                        for (int b = 0; b < optionsList_arrays.Count; b++)
                                        {
                                            list.Add((String)optionsList_arrays[b]);
                                        }
                                    }
                                    else if (optionName.Equals(strDoNotMapOld))
                                    {
                                        list.Add(strDoNotMap);
                                    }
                                    else
                                        list.Add(optionName);
                                }
                            }

                            //finally add field and its hashtable
                            m_hashOpportunityMapOptions.Add(strname, list);

                            newLength++;
                            PELTERIAOpportunityFieldInfo newField = new PELTERIAOpportunityFieldInfo(pelteriaFieldName, strname, valueName, false, pelteriaAccessLimits, true, false);
                            pelteriaFieldArray.Add(newField);
                        }
                        else
                        {
                            throw new FieldMappingLoadingFailedException(
                                String.Format("Invalid value {0} for opp bbname attribute in {1}", strname, fieldMapPath));
                        }                        
                    }
                    catch (Exception e)
                    {
                        throw new FieldMappingLoadingFailedException(e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("getOppFieldMapConfig: " + e.Message);
            }
            finally
            {
                configDoc = null;
                fileStream = null;
                fieldNodeList = null;
                list = null;
            }
            // As in the contact loader, set even after a reported error.
            m_initOpportunityFieldList = (PELTERIAOpportunityFieldInfo[])pelteriaFieldArray.ToArray(typeof(PELTERIAOpportunityFieldInfo));
        }
    }


    /// <summary>
    /// This is a configuration class that stores the Default application settings for any PELTERIA Users.
    /// 
    /// </summary>
    class PELTERIAConfig
        {
            //////////////////////////////////////////////////////////////////
            // Field Mapping related
            //////////////////////////////////////////////////////////////////
            public PELTERIAConfig()
            {
                // Same culture choice as PELTERIAAppSettings, but kept per instance; the get
                // methods create a new one on each reload, so a culture change on the thread takes
                // effect at the next reload.
                CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                if (culture.Name.StartsWith("fr"))
                {
                    m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + "hhcfrenchfieldmap.config";
                    m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + "hhcfrenchoppfieldmap.config";
                }
                else if (culture.Name.StartsWith("de"))
                {
                    m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + "hhcgermanfieldmap.config";
                    m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + "hhcgermanoppfieldmap.config";
                }
                else
                {
                    m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + "hhcfieldmap.config";
                    m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + "hhcoppfieldmap.config";
                }
            }

            /// <summary>
            /// Field initializers run before the constructor body, so these empty strings are
            /// always replaced there.
            /// </summary>
            private string m_pelteriaFieldMapPath = "";
            private string m_pelteriaOpportunityFieldMapPath = "";

            /// <summary>
            /// Gets or sets the Fieldmap path.
            /// Default is Application folder "hhcfieldmap.config"
            /// </summary>
            public string PELTERIAFieldMapPath
            {
                get
                {
                    return m_pelteriaFieldMapPath;
                }

                set
                {
                    m_pelteriaFieldMapPath = value;
                }
            }

            /// <summary>
            /// Gets or sets the OpportunityFieldmap path.
            /// Default is Application folder "hhcoppfieldmap.config"
            /// </summary>
            public string PELTERIAOpportunityFieldMapPath
            {
                get
                {
                    return m_pelteriaOpportunityFieldMapPath;
                }

                set
                {
                    m_pelteriaOpportunityFieldMapPath = value;
                }
            }
        }
}
