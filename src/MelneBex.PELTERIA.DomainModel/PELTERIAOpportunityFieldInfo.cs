/*
 * Holds the mapping for one opportunity field between its handheld-side name (bbName), its
 * database name (dbName) and its user-facing name (actName), along with entry rules, format,
 * length, data type, access level and an optional drop-down list. Each private set method writes
 * its field only when the value differs, and then stamps ETime with the current time, so ETime
 * marks the last real change. The two updateFieldInfo overloads refresh all settings, either from
 * a PELTERIAFieldStruct for one user or from another instance. GetUpdatedDropDownItems compares
 * two drop-down lists and returns only the differences, marked "D" for removed and "N" for new;
 * setDropdown reads these same markers when it merges a list.
 */
using System;
using System.Windows.Forms;											
using System.Xml.Serialization;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace MelneBex.PELTERIA.DomainModel
{
	#region PELTERIA Field Info
    /// <summary>
    /// Serialized to XML under the type name OpportunityFieldInfo; the private fields below reach
    /// XML and JSON only through the public properties and the ETime field.
    /// </summary>
    [XmlType("OpportunityFieldInfo")]
	public class PELTERIAOpportunityFieldInfo : IDisposable
	{
		#region private/public variables
		/// <summary>
		/// Holds the current drop-down, or null when none is assigned; once one exists, setDropdown
		/// merges incoming changes into it instead of replacing it.
		/// </summary>
		private DropDown			m_dropDown; //DropDown instead of String[]
        /// <summary>
        /// Last-change stamp, written as an XML attribute and left out of JSON. It starts at
        /// construction time, and each private set method moves it forward only when a value
        /// actually changes.
        /// </summary>
        [XmlAttribute]
        [JsonIgnore]
        public DateTime ETime = DateTime.Now;

        /// <summary>
        /// Exposed as bbName and serialized as BBName; the settings constructor copies it into
        /// m_userDefinedName when no user-defined name is given.
        /// </summary>
        private string m_hhName = "";
		/// <summary>
		/// Database name. setDBName and updateFieldInfo store an empty string here in three cases:
		/// for the do-not-map choice, when access is NoAccess, and when no field structure is
		/// given.
		/// </summary>
		private string m_dbName = "";
		private string m_userDefinedName = "";
		private string m_entryRules = "";
		private int    m_length = 0;
        private string m_format = "";
        private bool m_syncDropDown = false;
        private FieldSecurityAccess m_fieldAccess = FieldSecurityAccess.Edit;
		private PELTERIADataType m_dataType = PELTERIADataType.UIDoEntireDropdownRefresh;
		private bool m_isAllowEmpty = false;
		private bool m_isAllowMultiSelect = false;
		/// <summary>
		/// Starts as an empty array rather than null, and setDropdownItems restores an empty array
		/// when given null, so readers can take Length without a null check.
		/// </summary>
		private DropDownItem[] m_dropDownItems = new DropDownItem[0];	//Added to support PELTERIAPlus dropdown.
		#endregion //private/public variables

		#region constructor/destructor
        public PELTERIAOpportunityFieldInfo()
        {
        }

        /// <summary>
        /// Builds an entry from explicit settings. Entry rules and format start empty and length
        /// starts at zero; updateFieldInfo can fill them in later.
        /// </summary>
        public PELTERIAOpportunityFieldInfo(string defaultValue, string hhName, string userDefinedName, bool syncDropDown, FieldSecurityAccess fieldAccess, bool isAllowEmpty, bool isAllowMultiSelect)
		{
			ETime = DateTime.Now;
			m_hhName = hhName;
			m_userDefinedName = userDefinedName;
			m_entryRules = "";
            m_length = 0;
            m_format = "";
            m_syncDropDown = syncDropDown;
            m_fieldAccess = fieldAccess;
			m_isAllowEmpty = isAllowEmpty;
			m_isAllowMultiSelect = isAllowMultiSelect;

            // A null or empty default value leaves dbName as the empty string from its
            // initializer; any other value becomes the database name.
            if ((defaultValue != null)&&(!defaultValue.Equals("")))
				m_dbName = defaultValue;
			
			// userDefinedName must not be null, because Equals is called on it. An empty one falls
			// back to the handheld name, so hhName "Amount" with userDefinedName "" gives actName
			// "Amount".
			if (m_userDefinedName.Equals(""))
				m_userDefinedName = m_hhName;

			if (m_syncDropDown && m_dropDown != null)
				m_dropDownItems = m_dropDown.listItems;
		}

		/// <summary>
		/// Copies another entry field by field, including its ETime, so the copy keeps the source's
		/// last-change stamp rather than its own creation time.
		/// </summary>
		public PELTERIAOpportunityFieldInfo(PELTERIAOpportunityFieldInfo cloneFI)
		{
			ETime = cloneFI.ETime;
			m_hhName = cloneFI.bbName;
			m_userDefinedName = cloneFI.actName;
			m_entryRules = cloneFI.entryRules;
            m_length = cloneFI.length;
            m_format = cloneFI.format;
            m_syncDropDown = cloneFI.SyncDropDown;
            m_fieldAccess = cloneFI.fieldAccess;
			m_isAllowEmpty = cloneFI.allowEmpty;
			m_isAllowMultiSelect = cloneFI.m_isAllowMultiSelect;

			m_dbName = cloneFI.dbName;
			// The drop-down is rebuilt rather than shared. Each item becomes a new DropDownItem
			// that keeps its type, and its name passes through GlobalUtils.NormalizeStringForXML.
			if (cloneFI.dropDown != null)
			{
				m_dropDown = new DropDown();
				ArrayList itemList = new ArrayList();
				DropDownItem[] items = cloneFI.dropDown.listItems;
				// When the source drop-down has no item array, the new DropDown is left without
				// items, count or name.
				if (items != null)
				{
					for (int i=0; i<items.Length; i++)
					{
                        DropDownItem item = new DropDownItem(GlobalUtils.NormalizeStringForXML(items[i].name), items[i].type); //Need to replace all characters that are not accepted for XML.
                        itemList.Add(item);
					}

					m_dropDown.itemCount = itemList.Count;
					m_dropDown.listItems = (DropDownItem[])itemList.ToArray(typeof(DropDownItem));
					m_dropDown.name = cloneFI.dropDown.name;
				}

				// m_dropDownItems takes the source's own listItems array, not the normalized copy
				// built above, so both instances point at that one array.
				m_dropDownItems = cloneFI.dropDown.listItems;
			}
			m_dataType = cloneFI.dataType;
		}

        /// <summary>
        /// Only suppresses finalization. Nothing is released, so the object stays fully usable
        /// after Dispose.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #endregion //constructor/destructor

        #region internal member function

        /// <summary>
        /// Refreshes this entry from a field structure for one user. setSyncDropDown must run
        /// before the entry rules are chosen, because that branch reads m_syncDropDown.
        /// </summary>
        public void updateFieldInfo(string dbName, string userDefinedName, bool syncDropDown, PELTERIAFieldStruct fs, string userID)
        {
            try
            {
                // actName is assigned directly, so a change of name alone does not move ETime.
                actName = userDefinedName;  //2.7.1
                setSyncDropDown(syncDropDown);        //2.8.0
                // Without a field structure, only the mapping is cleared and every other setting
                // keeps its value.
                if (fs != null)
                {
                    // With drop-down sync on, a "None" rule becomes "Only from drop-down" and any
                    // other rule is copied as is; with sync off, the rule is forced to "None".
                    if (m_syncDropDown)
                    {
                        if (fs.Entry_Rules.Equals("None"))  //8.0.3.5 - converting None to Only from drop-down
                            setEntryRules("Only from drop-down");
                        else
                            setEntryRules(fs.Entry_Rules);
                    }
                    else
                        setEntryRules("None");

                    setFormat(fs.Format);               //3.3.0
                    setLength(fs.Length);               //3.3.0

                    // Reads the parameter that setSyncDropDown has just stored in m_syncDropDown,
                    // so the two checks agree.
                    if (syncDropDown)
                    {
                        setDropdown(fs.DropDown);           //2.7.1
                        setDropdownItems(fs.DropDown);  //Added to support PELTERIAPlus dropdown.
                    }
                    else
                    {
                        setDropdown(null);           //2.7.1
                        setDropdownItems(null);  //Added to support PELTERIAPlus dropdown.
                    }
                    setDataType(fs.PELTERIADataType);                    //2.7.1
                    // Access is resolved for userID before the database name is set, because a
                    // NoAccess result clears dbName instead of mapping it.
                    setFieldAccess(fs.FieldAccess, userID);         //3.3.0
                    if (m_fieldAccess != FieldSecurityAccess.NoAccess)
                        setDBName(dbName);              //2.7.1
                    else
                        setDBName("");
                    setAllowEmpty(fs.AllowEmpty);       //8.0.3.6
                    setAllowMultiSelect(fs.AllowMultiSelect);       //8.0.3.6
                }
                else
                    setDBName("");              //2.7.1
            }
            catch (Exception fieldUpdateException)
            {
                // Any exception is only logged, for example a null Entry_Rules or a null userID in
                // the access lookup. Set methods that ran before the failure keep their new
                // values.
                Debug.WriteLine("updateFieldInfo for: " + dbName + " Error: " + fieldUpdateException.Message);
            }
        }

        /// <summary>
        /// Copies every setting from another entry; fi.dbName must not be null, because setDBName
        /// calls Equals on it. Access is copied only when syncFilter is a PELTERIAUser, and then
        /// through the public setFieldAccess, which does not move ETime.
        /// </summary>
        public void updateFieldInfo(PELTERIAOpportunityFieldInfo fi, ISyncFilter syncFilter)
        {
            setDBName(fi.dbName);           //2.7.1
            actName = fi.actName;  //2.7.1
            setSyncDropDown(fi.SyncDropDown);     //2.8.0
            setEntryRules(fi.entryRules);
            setFormat(fi.format);               //3.3.0
            setLength(fi.length);               //3.3.0
            if (fi.SyncDropDown)
            {
                setDropdown(fi.dropDown);           //2.7.1
                setDropdownItems(fi.dropDown);  //Added to support PELTERIAPlus dropdown.
            }
            else
            {
                setDropdown(null);           //2.7.1
                setDropdownItems(null);  //Added to support PELTERIAPlus dropdown.
            }
            setDataType(fi.dataType);                   //2.7.1

            if (syncFilter is PELTERIAUser)
                setFieldAccess(fi.fieldAccess);         //3.3.0
            setAllowEmpty(fi.allowEmpty);       //8.0.3.6
            setAllowMultiSelect(fi.allowMultiSelect);       //8.0.3.6
        }

        #endregion //internal member function

        #region PRIVATE FUNCTIONS

        /// <summary>
        /// The string from ResourceUtils.getDoNotMapString is stored as an empty string. newDbName
        /// must not be null, and ETime moves only if the stored value changes.
        /// </summary>
        private void setDBName(string newDbName)
        {
            string tmpDbName;

            if (newDbName.Equals(ResourceUtils.getDoNotMapString()))
                tmpDbName = "";
            else
                tmpDbName = newDbName;

            if (!m_dbName.Equals(tmpDbName))
            {
                m_dbName = tmpDbName;
                ETime = DateTime.Now;
            }
        }

        /// <summary>
        /// Follows the same change-only pattern as setDBName and relies on m_format being non-null
        /// for Equals.
        /// </summary>
        private void setFormat(string newFormat)
        {
            if (!m_format.Equals(newFormat))
            {
                m_format = newFormat;
                ETime = DateTime.Now;
            }
        }

        private void setSyncDropDown(bool syncDropDown)
        {
            if (m_syncDropDown != syncDropDown)
            {
                m_syncDropDown = syncDropDown;
                ETime = DateTime.Now;
            }
        }

        private void setLength(int newLength)
        {
            if (m_length != newLength)
            {
                m_length = newLength;
                ETime = DateTime.Now;
            }
        }

        private void setEntryRules(string newEntryRules)
        {
            if (!m_entryRules.Equals(newEntryRules))
            {
                m_entryRules = newEntryRules;
                ETime = DateTime.Now;
            }
        }

        private void setDataType(PELTERIADataType newDataType)
        {
            if (!m_dataType.Equals(newDataType))
            {
                m_dataType = newDataType;
                ETime = DateTime.Now;
            }
        }

        /// <summary>
        /// (!m_isAllowEmpty == allowEmpty) is true exactly when the two values differ. Stored false
        /// with new true gives true == true, so it updates; stored true with new true gives false
        /// == true, so it skips.
        /// </summary>
        private void setAllowEmpty(bool allowEmpty)
        {
            if (!m_isAllowEmpty == allowEmpty)
            {
                m_isAllowEmpty = allowEmpty;
                ETime = DateTime.Now;
            }
        }

        /// <summary>
        /// Uses the same inverted comparison as setAllowEmpty, so only a real change updates the
        /// flag and ETime.
        /// </summary>
        private void setAllowMultiSelect(bool allowMultiSelect)
        {
            if (!m_isAllowMultiSelect == allowMultiSelect)
            {
                m_isAllowMultiSelect = allowMultiSelect;
                ETime = DateTime.Now;
            }
        }

        /// <summary>
        /// Replaces the flat item list. Null gives an empty array; otherwise the incoming listItems
        /// array is referenced, not copied, and ETime is not touched.
        /// </summary>
        public void setDropdownItems(DropDown newDropDown)
        {
            if (newDropDown == null)
            {
                m_dropDownItems = new DropDownItem[0];
            }
            else
                m_dropDownItems = newDropDown.listItems;
        }

        /// <summary>
        /// Null clears the drop-down, and an empty slot takes the incoming object as is. Otherwise
        /// incoming items act as change markers: type "D" removes a matching item, type "N" adds
        /// one not yet present, and other types are ignored. For example, current [A, B] with
        /// incoming [B "D", C "N"] ends as [A, C].
        /// </summary>
        public void setDropdown(DropDown newDropDown)
        {
            if (newDropDown == null)
            {
                m_dropDown = null;
            }
            else if (m_dropDown == null)
            {
                m_dropDown = newDropDown;
            }
            else
            {
                // Copies each current item once, dropping repeats as judged by ArrayList.Contains,
                // which uses DropDownItem.Equals.
                ArrayList itemList = new ArrayList();
                for (int i = 0; i < dropDown.listItems.Length; i++)		//8.0.3.6
                {
                    if (!itemList.Contains(dropDown.listItems[i]))
                    {
                        itemList.Add(dropDown.listItems[i]);
                    }
                }
                for (int j = 0; j < newDropDown.listItems.Length; j++)	//8.0.3.6
                {
                    if (newDropDown.listItems[j].type.Equals("D"))
                    {
                        if (itemList.Contains(newDropDown.listItems[j]))
                        {
                            itemList.Remove(newDropDown.listItems[j]);
                        }
                    }

                    if (newDropDown.listItems[j].type.Equals("N"))
                    {
                        if (!itemList.Contains(newDropDown.listItems[j]))
                        {
                            itemList.Add(newDropDown.listItems[j]);
                        }
                    }
                }

                // The merged list is written back into the existing DropDown object along with the
                // incoming name; ETime does not change.
                dropDown.listItems = (DropDownItem[])itemList.ToArray(typeof(DropDownItem));
                dropDown.name = newDropDown.name;
            }
        }

        /// <summary>
        /// Looks up this user's access, and a user with no entry gets Edit. Because that default is
        /// taken before the change check, a missing entry also resets a narrower stored level back
        /// to Edit.
        /// </summary>
        private void setFieldAccess(Dictionary<string, FieldSecurityAccess> newFieldAccess, string userID)
        {
            FieldSecurityAccess tmpAccess = FieldSecurityAccess.Edit;

            if (newFieldAccess.ContainsKey(userID))
            {
                if (newFieldAccess.TryGetValue(userID, out tmpAccess))
                    Debug.WriteLine(String.Format("Access to field is: {0}", tmpAccess.ToString()));
            }

            if (!m_fieldAccess.Equals(tmpAccess))
            {
                m_fieldAccess = tmpAccess;
                ETime = DateTime.Now;
            }
        }

        /// <summary>
        /// Public overload that sets access without updating ETime, unlike the private one above.
        /// </summary>
        public void setFieldAccess(FieldSecurityAccess newFieldAccess)
        {
            if (!m_fieldAccess.Equals(newFieldAccess))
            {
                m_fieldAccess = newFieldAccess;
            }
        }

        /// <summary>
        /// Compares searchDropDown with the current drop-down by item name and returns only the
        /// differences. Both null gives an empty array; a current list alone marks every item "D",
        /// and a search list alone marks every item "N".
        /// </summary>
        public DropDownItem[] GetUpdatedDropDownItems(DropDown searchDropDown)
        {
            ArrayList itemArray = new ArrayList();

            if ((searchDropDown != null) || (m_dropDown != null))		//8.0.3.6
            {
                if ((searchDropDown == null) && (m_dropDown != null))
                {
                    for (int i = 0; i < m_dropDown.listItems.Length; i++)
                    {
                        DropDownItem item = new DropDownItem(m_dropDown.listItems[i].name, "D");
                        itemArray.Add(item);
                    }
                    return (DropDownItem[])itemArray.ToArray(typeof(DropDownItem));
                }
                else if ((m_dropDown == null) && (searchDropDown != null))
                {
                    for (int i = 0; i < searchDropDown.listItems.Length; i++)
                    {
                        DropDownItem item = new DropDownItem(searchDropDown.listItems[i].name, "N");
                        itemArray.Add(item);
                    }
                    return (DropDownItem[])itemArray.ToArray(typeof(DropDownItem));
                }

                //build all new dropdown first in the hash table
                Hashtable newDropDownHash = new Hashtable();
                // Keeps the first occurrence of each search name; later code reads only the keys,
                // never the stored type.
                for (int i = 0; i < searchDropDown.listItems.Length; i++)
                {
                    if (!newDropDownHash.ContainsKey((searchDropDown.listItems[i].name)))
                        newDropDownHash.Add((searchDropDown.listItems[i].name), searchDropDown.listItems[i].type);
                }

                //go through exiting list see if its in the new list or not
                Hashtable currDropDownHash = new Hashtable();
                // Current names not found among the search names become "D" entries, and a name
                // repeated in the current list yields one "D" per repeat.
                for (int i = 0; i < m_dropDown.listItems.Length; i++)
                {
                    String currItem = m_dropDown.listItems[i].name;
                    if (!currDropDownHash.ContainsKey(currItem))
                        currDropDownHash.Add(currItem, m_dropDown.listItems[i]);

                    if (!newDropDownHash.ContainsKey(currItem))
                    {
                        DropDownItem item = new DropDownItem(currItem, "D");
                        itemArray.Add(item);
                    }
                }

                //go through the new list and mark N those entries which are not in the existing list
                for (int i = 0; i < searchDropDown.listItems.Length; i++)
                {
                    String newItem = searchDropDown.listItems[i].name;
                    // Search names missing from the current list become "N" entries, placed after
                    // all "D" entries. With current [A, B] and search [B, C], the result is [A
                    // "D", C "N"].
                    if (!currDropDownHash.ContainsKey(newItem))
                    {
                        DropDownItem item = new DropDownItem(newItem, "N");
                        itemArray.Add(item);
                    }
                }
            }
            return (DropDownItem[])itemArray.ToArray(typeof(DropDownItem));
        }
    #endregion //private functions

		#region accessors
		
		/// <summary>
		/// Setters on these properties write the fields directly and, unlike the private set
		/// methods, leave ETime unchanged.
		/// </summary>
		[XmlElement("BBName")]
		public string  bbName
		{
			get { return m_hhName; }
			set { m_hhName = value; }
		}
		
		[XmlElement("DBName")]
		public string  dbName
		{
			get { return m_dbName; }
			set { m_dbName = value; }
		}
        
		[XmlElement("ACTName")]
		public string actName
		{
			get { return m_userDefinedName; }
            set { m_userDefinedName = value; }
		}

        public string entryRules
        {
            get { return m_entryRules; }
            set { m_entryRules = value; }
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public FieldSecurityAccess fieldAccess             //3.3.0
        {
            get { return m_fieldAccess; }
            set { m_fieldAccess = value; }
        }

        public int length
        {
            get { return m_length; }
            set { m_length = value; }
        }

		
		public string format
		{
			get { return m_format; }
			set {m_format = value;}
		}

        [JsonIgnore]
		public bool SyncDropDown
		{
			get { return m_syncDropDown; }
			set { m_syncDropDown = value; }
		}
	
		[JsonIgnore]
        public DropDown dropDown			
		{		
			get { return m_dropDown; }
			set { m_dropDown = value; }
		}
		
		[XmlIgnore]
        [JsonIgnore]
        public bool isMapped
		{
            // Computed from dbName by GlobalUtils.IsMapped and excluded from both XML and JSON, so
            // it is never stored.
            get { return GlobalUtils.IsMapped(m_dbName); }
		}
		[XmlElement("DataType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PELTERIADataType dataType
		{
			get { return m_dataType; }
			set { m_dataType = value; }
		}

		public bool allowEmpty
		{
			get { return m_isAllowEmpty; }
			set { m_isAllowEmpty = value; }
		}

		public bool allowMultiSelect
		{
			get { return m_isAllowMultiSelect; }
			set { m_isAllowMultiSelect = value; }
		}
		/// <summary>
		/// Unlike dropDown, this property is not marked JsonIgnore, so JSON output carries the flat
		/// item array while the DropDown object is left out.
		/// </summary>
		public DropDownItem[] dropDownItems			//Added to support PELTERIAPlus dropdown.
		{
			get { return m_dropDownItems; }
			set { m_dropDownItems = value; }
		}
		#endregion //accessors
	}
	#endregion //PELTERIA Field Info
}
