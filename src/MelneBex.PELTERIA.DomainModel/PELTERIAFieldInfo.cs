/*
 * Describes one mapped field: its handheld name, database name, display name, entry rules, format,
 * length, data type, per-user access and an optional drop-down list. Instances are filled by the
 * constructors or by the updateFieldInfo overloads. Those overloads route changes through private
 * setters that refresh ETime only when a value actually differs, so ETime acts as the last-change
 * stamp. Drop-down content is held twice: dropDown holds the merged list and dropDownItems holds
 * the list last supplied. GetUpdatedDropDownItems reports differences between lists as items typed
 * N or D, the same markers setDropdown applies.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;

#endregion

namespace MelneBex.PELTERIA.DomainModel
{
    [XmlTypeAttribute("FieldInfo")]
    public class PELTERIAFieldInfo : IDisposable
    {
        /// <summary>
        /// Last-change time, written as an XML attribute and left out of JSON.
        /// </summary>
        [XmlAttribute][JsonIgnore]
        public DateTime ETime = DateTime.Now;

        private string m_hhName = "";
        private string m_dbName = "";
        private string m_userDefinedName = "";
        private string m_entryRules = "";
        private int m_length = 0;
        private string m_format = "";
        private bool m_syncDropDown = false;
        private DropDown m_dropDown;
        FieldSecurityAccess m_fieldAccess = FieldSecurityAccess.ReadWrite;
        PELTERIADataType m_dataType = PELTERIADataType.varchar;

        bool m_isAllowEmpty = false;
        bool m_isAllowMultiSelect = false;

        DropDownItem[] m_dropDownItems = new DropDownItem[] { };

        public PELTERIAFieldInfo()
        {
        }

        /// <summary>
        /// Entry rules, format and length start empty or zero. A null or empty defaultValue leaves
        /// dbName empty. An empty userDefinedName falls back to hhName, so "Qty" with display name
        /// "" shows as "Qty".
        /// </summary>
        public PELTERIAFieldInfo(String defaultValue, String hhName, String userDefinedName, Boolean syncDropDown, FieldSecurityAccess fieldAccess, bool isAllowEmpty, bool isAllowMultiSelect)
        {
            this.ETime = DateTime.Now;
            this.m_hhName = hhName;                                     // Hand held name
            this.m_userDefinedName = userDefinedName;                   // User name
            this.m_entryRules = "";                                     // Entry rules
            this.m_length = 0;
            this.m_format = "";                                         // Format
            this.m_syncDropDown = syncDropDown;                              // Sync dropdown list
            this.m_fieldAccess = fieldAccess;
            this.m_isAllowEmpty = isAllowEmpty;
            this.m_isAllowMultiSelect = isAllowMultiSelect;
            if (defaultValue != null && !defaultValue.Equals(""))
                this.m_dbName = defaultValue;
            if (m_userDefinedName.Equals(""))
                m_userDefinedName = m_hhName;
            if (m_syncDropDown && m_dropDown != null)
                m_dropDownItems = m_dropDown.listItems;
        }

        /// <summary>
        /// Initialized the dbName while cloning the fields for a  new section.
        /// </summary>
        /// <param name="cloneFI"></param>
        public PELTERIAFieldInfo(PELTERIAFieldInfo cloneFI)
        {
            // Copies every scalar setting, including ETime, so a clone does not look newer than
            // its source.
            ETime = cloneFI.ETime;
            m_hhName = cloneFI.bbName;                      // Hand held name, field name or ID
            m_userDefinedName = cloneFI.actName;            // User name, displayName
            m_entryRules = cloneFI.entryRules;
            m_length = cloneFI.length;
            m_format = cloneFI.format;                      // Format
            m_syncDropDown = cloneFI.SyncDropDown;          // Sync dropdown list
            m_fieldAccess = cloneFI.fieldAccess;
            m_isAllowEmpty = cloneFI.allowEmpty;
            m_isAllowMultiSelect = cloneFI.allowMultiSelect;
            m_dbName = cloneFI.dbName;

            // The drop-down is rebuilt item by item, with names passed through
            // GlobalUtils.NormalizeStringForXML and types kept. The clone therefore gets its own
            // DropDown and item objects.
            if (cloneFI.dropDown != null)
            {
                m_dropDown = new DropDown();
                ArrayList newList = new ArrayList();
                DropDownItem[] thisList = cloneFI.dropDown.listItems;
                if (thisList != null)
                {
                    DropDownItem item;
                    for (int i = 0; i < thisList.Length; i++)
                    {
                        item = new DropDownItem(GlobalUtils.NormalizeStringForXML(thisList[i].name), thisList[i].type);
                        newList.Add(item);
                    }
                    m_dropDown.itemCount = newList.Count;
                    m_dropDown.listItems = (DropDownItem[])newList.ToArray(typeof(DropDownItem));
                    m_dropDown.name = cloneFI.dropDown.name;
                }
                // dropDownItems refers to the source's item array itself, not to the rebuilt copy,
                // so both instances share that array.
                m_dropDownItems = cloneFI.dropDown.listItems;
            }
            m_dataType = cloneFI.dataType;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #region Update
        /// <summary>
        /// Applies a database-side field description for one user. A null fs clears only the
        /// database name. Any exception is logged and swallowed, and whatever setters already ran
        /// stay in effect.
        /// </summary>
        public void updateFieldInfo(String dbName, String userDefinedName, Boolean syncDropDown, PELTERIAFieldStruct fs, String userID)
        {
            try
            {
                this.actName = userDefinedName;
                // The sync flag is set before the entry rules because the rule choice below reads
                // m_syncDropDown.
                setSyncDropDown(syncDropDown);
                if (fs != null)
                {
                    /* Upon syncing with the Mobile Application, ignore the Entry Rules saved in the HH database and use the ones from AS */
                    if (m_syncDropDown)
                    {
                        // When syncing, a source rule of "None" is upgraded so that entry is
                        // limited to the list: "None" becomes "Only from drop-down", while
                        // "Protected" passes through. Without syncing the rule is always "None".
                        if (fs.Entry_Rules.Equals("None"))
                            setEntryRules("Only from drop-down");
                        else
                            setEntryRules(fs.Entry_Rules);
                    }
                    else
                        setEntryRules("None");

                    setFormat(fs.Format);
                    setLength(fs.Length);
                    if (syncDropDown)
                    {
                        // setDropdown runs first so that an existing list is merged with the
                        // incoming N and D items. setDropdownItems then stores the incoming list
                        // as given.
                        setDropdown(fs.DropDown);
                        setDropdownItems(fs.DropDown);
                    }
                    else
                    {
                        setDropdown(null);
                        setDropdownItems(null);
                    }
                    setDataType(fs.PELTERIADataType);
                    // Access is resolved before the database name because a NotAllowed result
                    // blanks the name.
                    setFieldAccess(fs.FieldAccess, userID);
                    if (this.m_fieldAccess != FieldSecurityAccess.NotAllowed)
                        setDBName(dbName);
                    else
                        setDBName("");
                    setAllowEmpty(fs.AllowEmpty);
                    setAllowMultiSelect(fs.AllowMultiSelect);
                }
                else
                    setDBName("");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("updateFieldInfo for: " + dbName + " Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Copies settings from another field info. Field access is taken over only when the filter
        /// is a PELTERIAUser, and that setter leaves ETime unchanged. actName is assigned directly
        /// and also leaves ETime unchanged.
        /// </summary>
        public void updateFieldInfo(PELTERIAFieldInfo fi, ISyncFilter syncFilter)
        {
            setDBName(fi.dbName);
            this.actName = fi.actName;
            setSyncDropDown(fi.SyncDropDown);
            setEntryRules(fi.entryRules);
            setFormat(fi.format);
            setLength(fi.length);
            if (fi.SyncDropDown)
            {
                setDropdown(fi.dropDown);
                setDropdownItems(fi.dropDown);
            }
            else
            {
                setDropdown(null);
                setDropdownItems(null);
            }
            setDataType(fi.dataType);
            /* Upon creating a new DB, assign Default privileges only */
            if (syncFilter is PELTERIAUser)
                setFieldAccess(fi.fieldAccess);
            setAllowEmpty(fi.allowEmpty);
            setAllowMultiSelect(fi.allowMultiSelect);
        }
        #endregion Update

        #region Setters
        /// <summary>
        /// The do-not-map marker from ResourceUtils is stored as an empty name, so choosing that
        /// entry unmaps the field. ETime moves only when the stored name changes.
        /// </summary>
        private void setDBName(string newDbName)
        {
            string tmpName;
            if (newDbName.Equals(ResourceUtils.getDoNotMapString()))
                tmpName = "";
            else
                tmpName = newDbName;

            if (!m_dbName.Equals(tmpName))
            {
                this.m_dbName = tmpName;
                this.ETime = DateTime.Now;
            }
        }

        private void setFormat(String newFormat)
        {
            if (!m_format.Equals(newFormat))
            {
                this.m_format = newFormat;
                this.ETime = DateTime.Now;
            }
        }

        private void setSyncDropDown(Boolean syncDropDown)
        {
            // Parsed as (!m_syncDropDown) == syncDropDown, which holds only when the values
            // differ. Stored false with incoming true gives true == true, so the flag and ETime
            // update.
            if (!m_syncDropDown == syncDropDown)
            {
                this.m_syncDropDown = syncDropDown;
                this.ETime = DateTime.Now;
            }
        }

        private void setLength(int newLength)
        {
            if (m_length != newLength)
            {
                this.m_length = newLength;
                this.ETime = DateTime.Now;
            }
        }

        private void setEntryRules(string newEntryRules)
        {
            if (!m_entryRules.Equals(newEntryRules))
            {
                this.m_entryRules = newEntryRules;
                this.ETime = DateTime.Now;
            }
        }

        private void setDataType(PELTERIADataType newDataType)
        {
            if (!m_dataType.Equals(newDataType))
            {
                this.m_dataType = newDataType;
                this.ETime = DateTime.Now;
            }
        }

        private void setAllowEmpty(bool allowEmpty)
        {
            // Same inequality test as setSyncDropDown: it passes only when the incoming value
            // differs from the stored one.
            if (!m_isAllowEmpty == allowEmpty)
            {
                this.m_isAllowEmpty = allowEmpty;
                this.ETime = DateTime.Now;
            }
        }

        private void setAllowMultiSelect(bool allowMultiSelect)
        {
            if (!m_isAllowMultiSelect == allowMultiSelect)
            {
                this.m_isAllowMultiSelect = allowMultiSelect;
                this.ETime = DateTime.Now;
            }
        }

        /// <summary>
        /// A null drop-down resets the items to an empty array rather than null, so readers of
        /// dropDownItems get no null from this path.
        /// </summary>
        public void setDropdownItems(DropDown newDropDown)
        {
            if (newDropDown == null)
            {
                m_dropDownItems = new DropDownItem[] { };
            }
            else
                m_dropDownItems = newDropDown.listItems;
        }

        /// <summary>
        /// With no current list, the incoming DropDown object itself is kept. Otherwise the current
        /// items are merged: repeats of a name are dropped, incoming items typed D remove that
        /// name, items typed N are added if the name is absent, and other types are ignored. For
        /// example, current [A, B] with incoming [B:D, C:N, A:X] gives [A, C:N]. The result is
        /// written into the existing DropDown, which also takes the incoming name.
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
                ArrayList dd = new ArrayList();

                // Contains relies on DropDownItem.Equals, so this pass keeps the first item for
                // each name.
                for (int i = 0; i < dropDown.listItems.Length; i++)
                {
                    if (!dd.Contains(dropDown.listItems[i]))
                    {
                        dd.Add(dropDown.listItems[i]);
                    }
                }

                for (int i = 0; i < newDropDown.listItems.Length; i++)
                {
                    if (newDropDown.listItems[i].type.Equals("D"))
                    {
                        if (dd.Contains(newDropDown.listItems[i]))
                        {
                            dd.Remove(newDropDown.listItems[i]);
                        }
                        continue;
                    }
                    if (newDropDown.listItems[i].type.Equals("N"))
                    {
                        if (!dd.Contains(newDropDown.listItems[i]))
                        {
                            dd.Add(newDropDown.listItems[i]);
                        }
                        continue;
                    }
                }

                this.dropDown.listItems = (DropDownItem[])dd.ToArray(typeof(DropDownItem));
                this.dropDown.name = newDropDown.name;
            }
        }

        /// <summary>
        /// A user absent from the map resolves to ReadWrite, and so does every user when the map is
        /// empty. The lookup result is only logged, and ETime moves when the rights change.
        /// </summary>
        private void setFieldAccess(Dictionary<string, FieldSecurityAccess> newFieldAccess, string userID)
        {
            FieldSecurityAccess newRights = FieldSecurityAccess.ReadWrite;

            if (newFieldAccess.ContainsKey(userID))
            {
                if (newFieldAccess.TryGetValue(userID, out newRights))
                    System.Diagnostics.Debug.WriteLine(string.Format("Access to field is: {0}", newRights.ToString()));
            }

            if (!m_fieldAccess.Equals(newRights))
            {
                m_fieldAccess = newRights;
                this.ETime = DateTime.Now;
            }
        }

        /// <summary>
        /// Sets access without refreshing ETime.
        /// </summary>
        public void setFieldAccess(FieldSecurityAccess newFieldAccess)
        {
            if (!m_fieldAccess.Equals(newFieldAccess))
            {
                m_fieldAccess = newFieldAccess;
            }
        }

        #endregion Setters

        #region JSON Incremental Sync
        /// <summary>
        /// Returns the changes that turn the stored list into searchDropDown, matched by name.
        /// Stored names missing from it come back typed D, and its names missing from the stored
        /// list come back typed N, deletions first. For example, stored [A, B] with search [B, C]
        /// gives [A:D, C:N]. If only one side exists, every name is reported as D or as N; if
        /// neither exists, the result is empty.
        /// </summary>
        public DropDownItem[] GetUpdatedDropDownItems(DropDown searchDropDown)
        {
            ArrayList ddItems = new ArrayList();

            if (searchDropDown != null || m_dropDown != null)
            {
                if (searchDropDown == null && m_dropDown != null)
                {
                    for (int j = 0; j < m_dropDown.listItems.Length; j++)
                    {
                        DropDownItem deleteDDItem = new DropDownItem(m_dropDown.listItems[j].name, "D");
                        ddItems.Add(deleteDDItem);
                    }
                    return (DropDownItem[])ddItems.ToArray(typeof(DropDownItem));
                }
                if (m_dropDown == null && searchDropDown != null)
                {
                    for (int j = 0; j < searchDropDown.listItems.Length; j++)
                    {
                        DropDownItem newDDItem = new DropDownItem(searchDropDown.listItems[j].name, "N");
                        ddItems.Add(newDDItem);
                    }

                    return (DropDownItem[])ddItems.ToArray(typeof(DropDownItem));
                }

                //If we got here, m_dropDown is not null and searchDropDown is not null
                //Both hashes are initialized and ready to compare
                Hashtable searchResultDDItem = new Hashtable();
                // Names map to their types, and only the first occurrence of a repeated name is
                // kept.
                for (int j = 0; j < searchDropDown.listItems.Length; j++)
                {
                    if (!searchResultDDItem.ContainsKey(searchDropDown.listItems[j].name))
                        searchResultDDItem.Add(searchDropDown.listItems[j].name, searchDropDown.listItems[j].type);
                }

                Hashtable existingDDItem = new Hashtable();
                for (int j = 0; j < m_dropDown.listItems.Length; j++)
                {
                    string ddStr = m_dropDown.listItems[j].name;
                    if (!existingDDItem.ContainsKey(ddStr))
                        existingDDItem.Add(ddStr, m_dropDown.listItems[j]);

                    // Checked for every stored entry, so a repeated stored name that is absent
                    // from the search list yields one D per repeat.
                    if (!searchResultDDItem.ContainsKey(ddStr))
                    {
                        DropDownItem deleteDDItem = new DropDownItem(ddStr, "D");
                        ddItems.Add(deleteDDItem);
                    }
                }

                for (int j = 0; j < searchDropDown.listItems.Length; j++)
                {
                    string ddStr = searchDropDown.listItems[j].name;
                    if (!existingDDItem.ContainsKey(ddStr))
                    {
                        DropDownItem newDDItem = new DropDownItem(ddStr, "N");
                        ddItems.Add(newDDItem);
                    }
                }
            }

            return (DropDownItem[])ddItems.ToArray(typeof(DropDownItem));
        }
        #endregion JSON Incremental Sync

        #region Properties

        [XmlElement("BBName")]
        public string bbName
        {
            get { return m_hhName; }
            set { m_hhName = value; }	// Handheld DB name (field ID)
        }

        [XmlElement("DBName")]
        public string dbName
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
        public FieldSecurityAccess fieldAccess
        {
            get { return this.m_fieldAccess; }
            set { this.m_fieldAccess = value; }
        }

        public int length
        {
            get { return this.m_length; }
            set { this.m_length = value; }
        }

        public string format
        {
            get { return this.m_format; }
            set { this.m_format = value; }
        }

        [JsonIgnore]
        public Boolean SyncDropDown
        {
            get { return this.m_syncDropDown; }
            set { this.m_syncDropDown = value; }
        }

        [JsonIgnore]
        public DropDown dropDown
        {
            get { return m_dropDown; }
            set { m_dropDown = value; }
        }

        /// <summary>
        /// Serialized under the element name DropDown. It holds the list last supplied through
        /// setDropdownItems or the constructors, not the merged dropDown list.
        /// </summary>
        [XmlElement("DropDown")]
        public DropDownItem[] dropDownItems
        {
            get { return m_dropDownItems; }
            set { m_dropDownItems = value; }
        }

        //Will be used when syncing with DB
        [XmlIgnore]
        [JsonIgnore]
        public bool isMapped
        {
            // Derived from dbName each time it is read. It has no setter and is excluded from XML
            // and JSON.
            get { return GlobalUtils.IsMapped(this.m_dbName); }
        }

        [XmlElement("DataType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PELTERIADataType dataType
        {
            get { return m_dataType; } set { m_dataType = value; }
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
        #endregion Properties
    }
}
