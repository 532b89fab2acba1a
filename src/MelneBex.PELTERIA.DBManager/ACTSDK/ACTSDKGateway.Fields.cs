/*
 * Reads the ACT! contact and opportunity field descriptors and turns them into PELTERIAFieldStruct
 * values or lists of custom-field real names for field mapping. It also finds, or creates, the
 * yes/no custom field that marks handheld-created contacts. Every lookup asks
 * PELTERIAActFramework.Fields for the table's descriptors again and scans them in order, so no
 * field state is kept between calls. AddIsCreatedByPELTERIAFieldToContactTable checks for the
 * field before creating it, so calling it again creates no second field.
 */
using System;
using System.Collections;
using Act.Framework;
using Act.Framework.Fields;
using Act.Framework.MutableEntities;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.DBManager.ACTSDK
{
	/// <summary>
	/// The ACT! field structure (contact and opportunity fields, custom fields) for field mapping, and the
	/// IsCreatedByPELTERIA contact field that marks contacts the handheld created.
	/// </summary>
	public partial class ACTSDKGateway : DBGateway
	{
		/// <summary>
		/// Used both as the display name when the field is created and as the display name that
		/// GetIsCreatedByPELTERIAName matches later.
		/// </summary>
		private const string IS_CREATED_BY_PELTERIA_FIELD = "IsCreatedByPELTERIA";
		/// <summary>
		/// The user's name is appended with no separator, e.g. user "Jo Smith" gives
		/// "-Auto-Sync-PELTERIA-Jo Smith".
		/// </summary>
		private const string AUTO_SYNC_GROUP_NAME = "-Auto-Sync-PELTERIA-";

		/// <summary>
		/// Returns null when no contact field's real name matches, because
		/// CreatePELTERIAFieldStruct passes a null descriptor straight through.
		/// </summary>
		public override PELTERIAFieldStruct GetContactFieldStruct(string dbFieldName)
		{
			return CreatePELTERIAFieldStruct(FindFieldDescriptor("TBL_CONTACT", dbFieldName));
		}

		/// <summary>
		/// Same lookup on the opportunity table, also null when nothing matches.
		/// </summary>
		public override PELTERIAFieldStruct GetOpportunityFieldStruct(string dbFieldName)
		{
			return CreatePELTERIAFieldStruct(FindFieldDescriptor("TBL_OPPORTUNITY", dbFieldName));
		}

		public override ArrayList GetContactCustomFields()
		{
			return GetCustomFields("TBL_CONTACT");
		}

		public override ArrayList GetOpportunityCustomFields()
		{
			return GetCustomFields("TBL_OPPORTUNITY");
		}

		/// <summary>
		/// Real name (TABLE.COLUMN) of the QuickBooks/Sage sales field whose column is dbName or starts with it
		/// (ACT! adds a suffix to add-on fields), or whose display name is realName; "" when the database has none.
		/// </summary>
		public override string GetQSalesFieldRealName(string dbName, string realName)
		{
			MutableEntityFieldDescriptor[] fields = PELTERIAActFramework.Fields.GetFieldDescriptors("TBL_CONTACT");
			for (int i = 0; i < fields.Length; i++)
			{
				// Built-in fields are never returned, even when their column or display name would
				// match.
				if (!fields[i].IsCustomField)
					continue;
				// The column test is a case-insensitive prefix match and the display-name test is
				// exact and case-sensitive; the first custom field in descriptor order that passes
				// either test wins.
				if (fields[i].ColumnName.StartsWith(dbName, StringComparison.OrdinalIgnoreCase) || fields[i].DisplayName == realName)
					return fields[i].RealName;
			}
			return "";
		}

		public override void AddIsCreatedByPELTERIAFieldToContactTable()
		{
			// The field may be found by its column "CUST_IsCreatedByPELTERIA" or by its display
			// name; either one counts as existing and skips creation.
			if (GetIsCreatedByPELTERIAName("CUST_" + IS_CREATED_BY_PELTERIA_FIELD) != "")
				return;
			// Length 0 is passed because a yes/no field carries no text length.
			PELTERIAActFramework.Fields.CreateCustomField("TBL_CONTACT", IS_CREATED_BY_PELTERIA_FIELD, FieldDataType.YesNo, 0);
			log.Info("Field " + IS_CREATED_BY_PELTERIA_FIELD + " added to the contact table");
		}

		/// <summary>
		/// Column of the IsCreatedByPELTERIA contact field (by its column or display name); "" when the database has none.
		/// </summary>
		private string GetIsCreatedByPELTERIAName(string fieldName)
		{
			MutableEntityFieldDescriptor[] fields = PELTERIAActFramework.Fields.GetFieldDescriptors("TBL_CONTACT");
			for (int i = 0; i < fields.Length; i++)
				if (fields[i].IsCustomField && (fields[i].ColumnName.Equals(fieldName, StringComparison.OrdinalIgnoreCase)
					|| fields[i].DisplayName == IS_CREATED_BY_PELTERIA_FIELD))
					return fields[i].ColumnName;
			return "";
		}

		/// <summary>
		/// The user's auto-sync group (a sub-group of -Auto-Sync-PELTERIA-); "" for no user.
		/// </summary>
		private string GetAutoSyncGroupName(string fullUserName)
		{
			// Null and empty names both give "", not the bare group prefix.
			if (fullUserName == null || fullUserName == "")
				return "";
			return AUTO_SYNC_GROUP_NAME + fullUserName;
		}

		private MutableEntityFieldDescriptor FindFieldDescriptor(string tableName, string dbFieldName)
		{
			// The given name is first expanded with the table name, and the match against RealName
			// ignores case.
			string fullName = FullFieldName(dbFieldName, tableName);
			MutableEntityFieldDescriptor[] fields = PELTERIAActFramework.Fields.GetFieldDescriptors(tableName);
			for (int i = 0; i < fields.Length; i++)
				if (fields[i].RealName.Equals(fullName, StringComparison.OrdinalIgnoreCase))
					return fields[i];
			return null;
		}

		private ArrayList GetCustomFields(string tableName)
		{
			ArrayList customFields = new ArrayList();
			MutableEntityFieldDescriptor[] fields = PELTERIAActFramework.Fields.GetFieldDescriptors(tableName);
			for (int i = 0; i < fields.Length; i++)
				if (fields[i].IsCustomField)
					customFields.Add(fields[i].RealName);
			return customFields;
		}

		private PELTERIAFieldStruct CreatePELTERIAFieldStruct(MutableEntityFieldDescriptor fd)
		{
			if (fd == null)
				return null;
			PELTERIAFieldStruct fieldStruct = new PELTERIAFieldStruct();
			fieldStruct.DBFieldName = fd.RealName;
			fieldStruct.DisplayName = fd.DisplayName;
			// A zero or negative length from ACT! falls back to the default length.
			fieldStruct.Length = fd.Length > 0 ? fd.Length : PELTERIAFieldStruct.LENGTH_DEFAULT_VALUE;
			fieldStruct.PELTERIADataType = GetPELTERIADataType(fd.FieldType);
			fieldStruct.IsLimitToList = fd.IsLimitToList;
			// Read-only takes precedence: a read-only field limited to a list becomes Protected,
			// yet still keeps IsLimitToList and its drop-down items.
			if (fd.IsReadOnly)
				fieldStruct.Entry_Rules = PELTERIAFieldStruct.ENTRY_RULES_Protected;
			else if (fd.IsLimitToList)
				fieldStruct.Entry_Rules = PELTERIAFieldStruct.ENTRY_RULES_Drop_Down;
			else
				fieldStruct.Entry_Rules = PELTERIAFieldStruct.ENTRY_RULES_None;
			string[] items = fd.DropDownItems;
			// A drop-down is attached only when ACT! lists at least one item; each item gets the
			// ACT! text and an empty second value.
			if (items.Length > 0)
			{
				DropDown dropDown = new DropDown();
				DropDownItem[] listItems = new DropDownItem[items.Length];
				for (int i = 0; i < items.Length; i++)
					listItems[i] = new DropDownItem(items[i], "");
				dropDown.listItems = listItems;
				dropDown.name = fd.DisplayName;
				fieldStruct.DropDown = dropDown;
			}
			return fieldStruct;
		}

		private static PELTERIADataType GetPELTERIADataType(FieldDataType fieldType)
		{
			// Any ACT! type not listed here, including plain text, maps to Character.
			switch (fieldType)
			{
				case FieldDataType.Number: return PELTERIADataType.Number;
				case FieldDataType.Decimal: return PELTERIADataType.Decimal;
				case FieldDataType.Currency: return PELTERIADataType.Currency;
				case FieldDataType.Date: return PELTERIADataType.Date;
				case FieldDataType.DateTime: return PELTERIADataType.DateTime;
				case FieldDataType.YesNo: return PELTERIADataType.YesNo;
				case FieldDataType.Phone: return PELTERIADataType.Phone;
				case FieldDataType.Email: return PELTERIADataType.Email;
				case FieldDataType.URL: return PELTERIADataType.Url;
				case FieldDataType.Memo: return PELTERIADataType.Memo;
				default: return PELTERIADataType.Character;
			}
		}
	}
}
