/*
 * Carries the database-side description of a field, which PELTERIAFieldInfo.updateFieldInfo reads
 * to refresh a field. It supplies entry rules, format, length, drop-down, data type, per-user
 * access and the empty and multi-select flags. Apart from storing properties, it has one helper
 * that labels the drop-down with its item count.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using MelneBex.PELTERIA.Shared;

#endregion

namespace MelneBex.PELTERIA.DomainModel
{
    public class PELTERIAFieldStruct
    {
        #region Constant fields
        public const int LENGTH_DEFAULT_VALUE = 20;
        /// <summary>
        /// These rule strings match the literals compared and assigned in
        /// PELTERIAFieldInfo.updateFieldInfo, where "None" is upgraded to the drop-down rule when
        /// syncing.
        /// </summary>
        public const string ENTRY_RULES_None = "None";
        public const string ENTRY_RULES_Drop_Down = "Only from drop-down";
        public const string ENTRY_RULES_Protected = "Protected";
        #endregion

        #region Variable fields
        DropDown m_dropDown;

        private String m_dbFieldName = "";
        private String m_dbDisplayName = "";
        private String m_entryRules = "";
        private int m_length = 0;
        private String m_format = "";
        private String m_sampleData = "";
        /// <summary>
        /// Keyed by user ID. PELTERIAFieldInfo gives a user with no entry ReadWrite.
        /// </summary>
        private Dictionary<string, FieldSecurityAccess> m_userFieldAccess = new Dictionary<string, FieldSecurityAccess>();
        private Boolean m_isLimitToList = false;
        private Boolean m_allowMultiselect = false;
        private PELTERIADataType m_dataType = PELTERIADataType.varchar;
        /// <summary>
        /// Defaults to true, while PELTERIAFieldInfo starts allowEmpty as false.
        /// </summary>
        private Boolean m_allowEmpty = true;
        #endregion

        #region Constructors
        public PELTERIAFieldStruct()
        {
        }
        #endregion

        #region Public properties

        public String DBFieldName
        {
            get { return this.m_dbFieldName; }
            set { this.m_dbFieldName = value; }
        }

        public String DisplayName
        {
            get { return this.m_dbDisplayName; }
            set { this.m_dbDisplayName = value; }
        }

        public String Entry_Rules
        {
            get { return this.m_entryRules; }
            set { this.m_entryRules = value; }
        }

        public int Length
        {
            get { return this.m_length; }
            set { this.m_length = value; }
        }

        public Boolean AllowEmpty
        {
            get { return this.m_allowEmpty; }
            set { this.m_allowEmpty = value; }
        }

        public DropDown DropDown
        {
            get { return this.m_dropDown; }
            set { this.m_dropDown = value; }
        }

        public String Format
        {
            get { return this.m_format; }
            set { this.m_format = value; }
        }

        public String SampleData
        {
            get { return this.m_sampleData; }
            set { this.m_sampleData = value; }
        }

        public Dictionary<string, FieldSecurityAccess> FieldAccess
        {
            get { return this.m_userFieldAccess; }
            set { this.m_userFieldAccess = value; }
        }

        public Boolean IsLimitToList
        {
            get { return this.m_isLimitToList; }
            set { this.m_isLimitToList = value; }
        }

        public Boolean AllowMultiSelect
        {
            get { return this.m_allowMultiselect; }
            set { this.m_allowMultiselect = value; }
        }

        public PELTERIADataType PELTERIADataType
        {
            get { return m_dataType; }
            set { m_dataType = value; }
        }
        #endregion Public properties

        #region Public methods
        /// <summary>
        /// Returns an updated name of the drop-list, to indicate
        /// the number of items in the list.  This is used by
        /// clients. 
        /// </summary>
        public String getFormattedDropDownListName()
        {
            // A list named Colors with three items gives "Colors (3)". With no drop-down the
            // result is empty. A drop-down whose item array was never set gives " (0)", because
            // its name reads as empty until items exist.
            String listName = "";

            if (this.DropDown != null)
            {
                listName = this.DropDown.name;
                listName = listName + " (" + this.DropDown.itemCount.ToString() + ")";
            }
            return listName;
        }
        #endregion
    }
}
