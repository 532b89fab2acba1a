using System;
using System.Collections;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// One row of the opportunity field-mapping grid: a handheld field, the ACT! field it is mapped to
	/// (DBName), the ACT! fields it may be mapped to (the mapped options) and the ACT! field's structure.
	/// </summary>
	public class DTOOpportunityFieldInfo
	{
		private ArrayList m_mappedOptions;
		/// <summary>
		/// Null until SetFieldStruct is called, so GetOppFieldStruct can return null.
		/// </summary>
		private PELTERIAFieldStruct m_fieldStruct = null;

		private int m_recNo = 0;
		private string m_hhName = "";
		private string m_dbName = "";
		private string m_displayName = "";
		private string m_userDefinedName = "";
		private string m_sampleData = "";
		private string m_dropDownListName = "";
		private bool m_syncDropDown = false;
		/// <summary>
		/// A new row defaults to read-write access, varchar data, empty not allowed and single
		/// select.
		/// </summary>
		private FieldSecurityAccess m_fieldAccess = FieldSecurityAccess.ReadWrite;
		private PELTERIADataType m_dataType = PELTERIADataType.varchar;
		private bool m_allowEmpty = false;
		private bool m_allowMultiSelect = false;

		public DTOOpportunityFieldInfo(ArrayList mappedOptions)
		{
			// Keeps the caller's list, not a copy, so later changes to it show through
			// getMappedOptions.
			m_mappedOptions = mappedOptions;
		}

		/// <summary>
		/// The ACT! field names this handheld field may be mapped to.
		/// </summary>
		public ArrayList getMappedOptions()
		{
			return m_mappedOptions;
		}

		/// <summary>
		/// The getter is GetOppFieldStruct while the setter is SetFieldStruct; callers use both
		/// names as they stand.
		/// </summary>
		public PELTERIAFieldStruct GetOppFieldStruct()
		{
			return m_fieldStruct;
		}

		public void SetFieldStruct(PELTERIAFieldStruct fieldStruct)
		{
			m_fieldStruct = fieldStruct;
		}

		public int RecNo
		{
			get { return m_recNo; }
			set { m_recNo = value; }
		}

		public string HHName
		{
			get { return m_hhName; }
			set { m_hhName = value; }
		}

		public string DBName
		{
			get { return m_dbName; }
			set { m_dbName = value; }
		}

		public string DisplayName
		{
			get { return m_displayName; }
			set { m_displayName = value; }
		}

		public string UserDefinedName
		{
			get { return m_userDefinedName; }
			set { m_userDefinedName = value; }
		}

		public string SampleData
		{
			get { return m_sampleData; }
			set { m_sampleData = value; }
		}

		public string DropDownListName
		{
			get { return m_dropDownListName; }
			set { m_dropDownListName = value; }
		}

		public bool SyncDropDown
		{
			get { return m_syncDropDown; }
			set { m_syncDropDown = value; }
		}

		public FieldSecurityAccess FieldAccess
		{
			get { return m_fieldAccess; }
			set { m_fieldAccess = value; }
		}

		public PELTERIADataType PELTERIADataType
		{
			get { return m_dataType; }
			set { m_dataType = value; }
		}

		public bool AllowEmpty
		{
			get { return m_allowEmpty; }
			set { m_allowEmpty = value; }
		}

		public bool AllowMultiSelect
		{
			get { return m_allowMultiSelect; }
			set { m_allowMultiSelect = value; }
		}

		/// <summary>
		/// True when the handheld field is mapped to an ACT! field.
		/// </summary>
		public bool IsMapped
		{
			// Depends only on DBName. Which names count as unmapped is decided by
			// GlobalUtils.IsMapped.
			get { return GlobalUtils.IsMapped(m_dbName); }
		}
	}
}
