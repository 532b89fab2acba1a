using System;
using System.Collections;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;

namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// Each helper comes in a pair, one for plain field info and one for opportunity field info,
	/// with identical logic. A change to one helper normally belongs in its twin.
	/// </summary>
	public sealed class FieldMapUtil
	{

		/// <summary>
		/// Given a set of HHFields, this method counts the number of fields that are mapped to the database.
		/// </summary>
		public static int CountMappedFields(PELTERIAFieldInfo[] dtoFIList)
		{
			// A null list returns -1, which keeps "no list" distinct from "no mapped fields" (0).
			if (dtoFIList == null)
				return -1;

			int cnt = 0;
			for (int k = 0; k < dtoFIList.Length; k++)
			{
				if (dtoFIList[k].isMapped)
					cnt++;
			}

			return cnt;
		}

		public static int CountOpportunityMappedFields(PELTERIAOpportunityFieldInfo[] dtoFIList)
		{
			// Same -1 convention as CountMappedFields.
			if (dtoFIList == null)
				return -1;
			
			int cnt = 0;
			for (int k = 0; k < dtoFIList.Length; k++)
			{
				if (dtoFIList[k].isMapped)
					cnt++;
			}

			return cnt;
		}

		/// <summary>
		/// Based on the total size of a combobox (which may not fit on a device)
		/// Calculate the percentage of a dropdown that is being used - to give an error to the user if we exceed
		/// the maximum allowable dropdown comboboxes on a device.
		/// </summary>
		public static double CalculateDropDownSizeInPercentage(int totalDropDownSize, string strErrorMsg)
		{
			int maxDataSize = ConfigDataValues.MaxConfigDataSize;

			// Double division by zero does not throw; it would yield Infinity or NaN. The explicit
			// check turns a zero limit into the caller's error instead.
			if (maxDataSize == 0)
				throw new ApplicationException(strErrorMsg);

			// Example: 6000 / 24000 * 100 = 25.0. A result above 100 means the limit is exceeded.
			return (double)totalDropDownSize / (double)maxDataSize * 100;
		}

		/// <summary>
		/// Given a set of HHFields - this method calculates the size of the total dropdowns
		/// that are mapped to a set of fields.
		/// This will be used to prevent the end user mapping too many comboboxes/dropdownlists into the HH
		/// out of their max-configured data size.
		/// </summary>
		public static bool CheckDropDownListsSize(ref int totalDropDownsSize, ref int totalDropDownsItems, PELTERIAFieldInfo[] dtoFIList)
		{
			// The ref totals accumulate across calls, so callers pass in the running totals from
			// earlier field lists.
			PELTERIAFieldInfo hhfInfo = null;
			// A flat 8000 is added on every call, whatever the list holds.
			int staticDropDownSize = 8000;
			// Only the Length of this string (45) is used, as a per-item markup estimate.
			string staticDropDownString = "<Item Type=''N''><ItemName></ItemName></Item>";
			int dropDownItemsSize = 0;
			int dropDownItemsCount = 0;
			bool bOk = false;

			// Any exception, including one from a null list, null list items or names, or an
			// itemCount larger than listItems, is swallowed and reported as false. If the failure
			// happens inside the loop, the ref totals are left unchanged.
			try
			{
				for (int k = 0; k < dtoFIList.Length; k++)
				{
					hhfInfo = dtoFIList[k];

					// Only fields with SyncDropDown set count here, whereas the
					// Count...WithDropDownItems helpers ignore that flag.
					if (hhfInfo.SyncDropDown)
					{
						if (hhfInfo.dropDown != null)
						{
							for (int i = 0; i < hhfInfo.dropDown.itemCount; i++)
							{
								dropDownItemsSize = dropDownItemsSize + hhfInfo.dropDown.listItems[i].name.Length;
							}
							dropDownItemsCount = dropDownItemsCount + hhfInfo.dropDown.itemCount;
						}
					}
				}

				totalDropDownsItems = totalDropDownsItems + dropDownItemsCount;
				// The per-item term uses the running item total, so items from earlier calls are
				// counted again. Example: starting from 0/0, two items whose names total 10 chars
				// give 10 + 8000 + (int)(2 * 45 * 1.5 = 135) = 8145.
				totalDropDownsSize = totalDropDownsSize + (dropDownItemsSize + staticDropDownSize + (int)((totalDropDownsItems * staticDropDownString.Length) * 1.5f));

				bOk = ConfigDataValues.IsValidConfigDataSize(totalDropDownsSize);
			}
			catch (Exception)
			{
				
			}

			return bOk;
		}

		/// <summary>
		/// Same estimate as CheckDropDownListsSize, applied to opportunity fields.
		/// </summary>
		public static bool CheckOpportunityDropDownListsSize(ref int totalDropDownsSize, ref int totalDropDownsItems, PELTERIAOpportunityFieldInfo[] dtoFIList)
		{
			PELTERIAOpportunityFieldInfo hhfInfo = null;
			int staticDropDownSize = 8000;
			string staticDropDownString = "<Item Type=''N''><ItemName></ItemName></Item>";
			int dropDownItemsSize = 0;
			int dropDownItemsCount = 0;
			bool bOk = false;

			try
			{
				for (int k = 0; k < dtoFIList.Length; k++)
				{
					hhfInfo = dtoFIList[k];

					if (hhfInfo.SyncDropDown)
					{
						if (hhfInfo.dropDown != null)
						{
							for (int i = 0; i < hhfInfo.dropDown.itemCount; i++)
							{
								dropDownItemsSize = dropDownItemsSize + hhfInfo.dropDown.listItems[i].name.Length;
							}
							dropDownItemsCount = dropDownItemsCount + hhfInfo.dropDown.itemCount;
						}
					}
				}

				totalDropDownsItems = totalDropDownsItems + dropDownItemsCount;
				totalDropDownsSize = totalDropDownsSize + (dropDownItemsSize + staticDropDownSize + (int)((totalDropDownsItems * staticDropDownString.Length) * 1.5f));

				bOk = ConfigDataValues.IsValidConfigDataSize(totalDropDownsSize);
			}
			catch (Exception)
			{
				
			}

			return bOk;
		}

		/// <summary>
		/// Calculate the exact size when we don't know how many fields are being mapped, nor how many are map with dropdowns.
		/// </summary>
		public static int CountFieldsWithDropDownItems(PELTERIAFieldInfo[] dtoFIList)
		{
			int iCount = 0;

			// A null list throws here; unlike CountMappedFields, this method has no -1 case.
			foreach (PELTERIAFieldInfo hhfInfo in dtoFIList)
			{
				if (hhfInfo.dropDown != null)
					if (hhfInfo.dropDown.itemCount > 0)
					{
						iCount++;
					}
			}

			return iCount;
		}

		public static int CountOpportunityFieldsWithDropDownItems(PELTERIAOpportunityFieldInfo[] dtoFIList)
		{
			int iCount = 0;

			foreach (PELTERIAOpportunityFieldInfo hhfInfo in dtoFIList)
			{
				if (hhfInfo.dropDown != null)
					if (hhfInfo.dropDown.itemCount > 0)
					{
						iCount++;
					}
			}

			return iCount;
		}

		/// <summary>
		/// Builds a new DTO per entry and keeps the input order; a null input returns null.
		/// </summary>
		public static DTOFieldInfo[] CreateNewFieldMappingDataSource(DTOFieldInfo[] fiList)
		{

			if (fiList == null)
				return null;

			// create another structure that the GIRD will read from directly - any time that the combobox is modified this will need to be re-set.
			ArrayList fieldInfoListFromDB = new ArrayList();

			DTOFieldInfo sharedFieldInfoFromDB;
			ArrayList tempArrayList = null;

			for (var i =0; i < fiList.Length; i++)
			{
				// Copies the options into a fresh ArrayList so that the new DTO does not hold the
				// source's list object.
				tempArrayList = new ArrayList(fiList[i].getMappedOptions());
				sharedFieldInfoFromDB = new DTOFieldInfo(tempArrayList);

				sharedFieldInfoFromDB.HHName = fiList[i].HHName;
				sharedFieldInfoFromDB.DBName = fiList[i].DBName;
				sharedFieldInfoFromDB.UserDefinedName = fiList[i].UserDefinedName;
				// An empty DBName shows the localized do-not-map text. A null DBName is not equal
				// to "", so it keeps its DisplayName.
				if (fiList[i].DBName != "")
					sharedFieldInfoFromDB.DisplayName = fiList[i].DisplayName;
				else
					sharedFieldInfoFromDB.DisplayName = ResourceUtils.getDoNotMapString();
				sharedFieldInfoFromDB.SampleData = fiList[i].SampleData;
				sharedFieldInfoFromDB.DropDownListName = fiList[i].DropDownListName;
				sharedFieldInfoFromDB.FieldAccess = fiList[i].FieldAccess;
				sharedFieldInfoFromDB.SyncDropDown = fiList[i].SyncDropDown;

				sharedFieldInfoFromDB.SetFieldStruct(fiList[i].GetFieldStruct());

				sharedFieldInfoFromDB.PELTERIADataType = fiList[i].PELTERIADataType;
				
				sharedFieldInfoFromDB.AllowEmpty = fiList[i].AllowEmpty;
				sharedFieldInfoFromDB.AllowMultiSelect = fiList[i].AllowMultiSelect;

				sharedFieldInfoFromDB.RecNo = fiList[i].RecNo;

				fieldInfoListFromDB.Add(sharedFieldInfoFromDB);

			}

			return (DTOFieldInfo[])fieldInfoListFromDB.ToArray(typeof(DTOFieldInfo));

		}

        public static DTOOpportunityFieldInfo[] CreateNewOpportunityFieldMappingDataSource(DTOOpportunityFieldInfo[] fiList)
		{

			if (fiList == null)
				return null;

			// create another structure that the GIRD will read from directly - any time that the combobox is modified this will need to be re-set.
			ArrayList fieldInfoListFromDB = new ArrayList();

			DTOOpportunityFieldInfo sharedFieldInfoFromDB;
			ArrayList tempArrayList = null;

			for (var i =0; i < fiList.Length; i++)
			{
				tempArrayList = new ArrayList(fiList[i].getMappedOptions());
				sharedFieldInfoFromDB = new DTOOpportunityFieldInfo(tempArrayList);

				sharedFieldInfoFromDB.HHName = fiList[i].HHName;
				sharedFieldInfoFromDB.DBName = fiList[i].DBName;
				sharedFieldInfoFromDB.UserDefinedName = fiList[i].UserDefinedName;
				if (fiList[i].DBName != "")
					sharedFieldInfoFromDB.DisplayName = fiList[i].DisplayName;
				else
					sharedFieldInfoFromDB.DisplayName = ResourceUtils.getDoNotMapString();
				sharedFieldInfoFromDB.SampleData = fiList[i].SampleData;
				sharedFieldInfoFromDB.DropDownListName = fiList[i].DropDownListName;
				sharedFieldInfoFromDB.FieldAccess = fiList[i].FieldAccess;
				sharedFieldInfoFromDB.SyncDropDown = fiList[i].SyncDropDown;

				sharedFieldInfoFromDB.SetFieldStruct(fiList[i].GetOppFieldStruct());

				sharedFieldInfoFromDB.PELTERIADataType = fiList[i].PELTERIADataType;

				sharedFieldInfoFromDB.AllowEmpty = fiList[i].AllowEmpty;
				sharedFieldInfoFromDB.AllowMultiSelect = fiList[i].AllowMultiSelect;

				sharedFieldInfoFromDB.RecNo = fiList[i].RecNo;


				fieldInfoListFromDB.Add(sharedFieldInfoFromDB);
			}

			return (DTOOpportunityFieldInfo[])fieldInfoListFromDB.ToArray(typeof(DTOOpportunityFieldInfo));

		}


		/// <summary>
		/// This method returns a "mutable" HashTable - based on an immutable array of fields. This makes things more efficient when we have multiple
		/// updates - which can be re-persisted back to the server.
		/// </summary>
		private static Hashtable getFieldInfoAsHashtable(PELTERIAFieldInfo[] fieldInfoList)
		{
			Hashtable ht = new Hashtable();
			if (fieldInfoList != null)
			{
				PELTERIAFieldInfo fieldInfo;

				for (int i = 0; i < fieldInfoList.Length; i++)
				{
					fieldInfo = (PELTERIAFieldInfo)fieldInfoList[i];
					// Hashtable.Add throws on a duplicate or null bbName, so the input list must
					// have unique, non-null names.
					ht.Add(fieldInfo.bbName, fieldInfo);
				}
			}

			return (ht);
		}

		private static Hashtable getOpportunityFieldInfoAsHashtable(PELTERIAOpportunityFieldInfo[] fieldInfoList)
		{
			Hashtable ht = new Hashtable();
			if (fieldInfoList != null)
			{
				PELTERIAOpportunityFieldInfo fieldInfo;

				for (int i = 0; i < fieldInfoList.Length; i++)
				{
					fieldInfo = (PELTERIAOpportunityFieldInfo)fieldInfoList[i];
					ht.Add(fieldInfo.bbName, fieldInfo);
				}
			}

			return (ht);
		}

		/// <summary>
		/// DTO entries are matched to domain entries by HHName against bbName. Domain entries with
		/// no DTO counterpart are left out of the result, and the output follows the DTO order. A
		/// null DTO list throws.
		/// </summary>
		public static PELTERIAFieldInfo[] CreateFieldInfoList(DTOFieldInfo[] dtoFieldInfoList, PELTERIAFieldInfo[] FieldInfoList, string pelteriaUser_ID)
		{
			// similar to ResourceUCL, instead of a plain mapping from Presentation to Domain - I need to re-create the mutable domain object prior to binding it back the BO Layer.
			DTOFieldInfo dtoFI;
			Hashtable htFields = getFieldInfoAsHashtable(FieldInfoList);
			PELTERIAFieldInfo domainFI;

			string key = "";
			ArrayList alFieldList = new ArrayList();
			for (int i = 0; i < dtoFieldInfoList.Length; i++)
			{
				dtoFI = dtoFieldInfoList[i];

				key = dtoFI.HHName;
				if (htFields.ContainsKey(key))
				{
					// The update is made in place, so the objects in the caller's FieldInfoList
					// change as well.
					domainFI = (PELTERIAFieldInfo)htFields[key];
					domainFI.updateFieldInfo(dtoFI.DBName, dtoFI.UserDefinedName, dtoFI.SyncDropDown,
						dtoFI.GetFieldStruct(), pelteriaUser_ID);
				}
				else
				{
					domainFI = new PELTERIAFieldInfo(dtoFI.DBName, dtoFI.HHName, dtoFI.UserDefinedName, dtoFI.SyncDropDown, dtoFI.FieldAccess, dtoFI.AllowEmpty, dtoFI.AllowMultiSelect);
				}

				alFieldList.Add(domainFI);

			}
			htFields = null;

			return (PELTERIAFieldInfo[])alFieldList.ToArray(typeof(PELTERIAFieldInfo));

		}

		public static PELTERIAOpportunityFieldInfo[] CreateOpportunityFieldInfoList(DTOOpportunityFieldInfo[] dtoFieldInfoList, PELTERIAOpportunityFieldInfo[] FieldInfoList, string pelteriaUser_ID)
		{
			// similar to ResourceUCL, instead of a plain mapping from Presentation to Domain - I need to re-create the mutable domain object prior to binding it back the BO Layer.
			DTOOpportunityFieldInfo dtoFI;
			Hashtable htFields = getOpportunityFieldInfoAsHashtable(FieldInfoList);
			PELTERIAOpportunityFieldInfo domainFI;

			string key = "";
			ArrayList alFieldList = new ArrayList();
			for (int i = 0; i < dtoFieldInfoList.Length; i++)
			{
				dtoFI = dtoFieldInfoList[i];

				key = dtoFI.HHName;
				if (htFields.ContainsKey(key))
				{
					domainFI = (PELTERIAOpportunityFieldInfo)htFields[key];
					domainFI.updateFieldInfo(dtoFI.DBName, dtoFI.UserDefinedName, dtoFI.SyncDropDown,
						dtoFI.GetOppFieldStruct(), pelteriaUser_ID);
				}
				else
				{
					domainFI = new PELTERIAOpportunityFieldInfo(dtoFI.DBName, dtoFI.HHName, dtoFI.UserDefinedName, dtoFI.SyncDropDown, dtoFI.FieldAccess, dtoFI.AllowEmpty, dtoFI.AllowMultiSelect);
				}

				alFieldList.Add(domainFI);

			}
			htFields = null;

			return (PELTERIAOpportunityFieldInfo[])alFieldList.ToArray(typeof(PELTERIAOpportunityFieldInfo));

		}

		/// <summary>
		/// Each element is copied through the copy constructor. A null input yields an empty array
		/// rather than null, unlike CloneDTOFieldInfoList.
		/// </summary>
		public static PELTERIAFieldInfo[] CloneFieldInfoList(PELTERIAFieldInfo[] FieldInfoList)
		{
			PELTERIAFieldInfo newFI;
			
			ArrayList alFieldList = new ArrayList();

			if (FieldInfoList != null)
			{
				for (int i = 0; i < FieldInfoList.Length; i++)
				{
					newFI = new PELTERIAFieldInfo(FieldInfoList[i]);
					alFieldList.Add(newFI);
				}
			}

			return (PELTERIAFieldInfo[])alFieldList.ToArray(typeof(PELTERIAFieldInfo));

		}

		public static DTOFieldInfo[] CloneDTOFieldInfoList(DTOFieldInfo[] dtoFieldInfoList)
		{
			DTOFieldInfo[] newList = null;
			if (dtoFieldInfoList != null)
			{
				newList = new DTOFieldInfo[dtoFieldInfoList.Length];
				// Array.Copy copies references only, so the new array shares its DTO objects with
				// the source.
				Array.Copy(dtoFieldInfoList, newList, dtoFieldInfoList.Length);

				return (DTOFieldInfo[])newList;
			}
			else
				return null;
		}

		public static PELTERIAOpportunityFieldInfo[] CloneOpportunityFieldInfoList(PELTERIAOpportunityFieldInfo[] FieldInfoList)
		{
			PELTERIAOpportunityFieldInfo newFI;
			
			ArrayList alFieldList = new ArrayList();

			if (FieldInfoList != null)
			{
				for (int i = 0; i < FieldInfoList.Length; i++)
				{
					newFI = new PELTERIAOpportunityFieldInfo(FieldInfoList[i]);
					alFieldList.Add(newFI);
				}
			}

			return (PELTERIAOpportunityFieldInfo[])alFieldList.ToArray(typeof(PELTERIAOpportunityFieldInfo));

		}

		public static DTOOpportunityFieldInfo[] CloneDTOOpportunityFieldInfoList(DTOOpportunityFieldInfo[] dtoFieldInfoList)
		{
			DTOOpportunityFieldInfo[] newList = null;
			if (dtoFieldInfoList != null)
			{
				newList = new DTOOpportunityFieldInfo[dtoFieldInfoList.Length];
				// Same shallow copy as CloneDTOFieldInfoList: only the array is new.
				Array.Copy(dtoFieldInfoList, newList, dtoFieldInfoList.Length);

				return (DTOOpportunityFieldInfo[])newList;
			}
			else
				return null;
		}
	}
}
