/*
 * Reads ACT! opportunities and writes back the opportunities and product lines a handheld sends.
 * Every write starts with an ACT! lookup. Insert needs the contact. Update and both deletes look
 * for the opportunity only among that contact's own opportunities, so an id that belongs to
 * another contact counts as missing. setOpportunityProperties copies the handheld's values onto an
 * ACT! Opportunity without saving it, and its callers then call Update.
 */
using System;
using System.Collections;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.CustomEntities;
using Act.Framework.Opportunities;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using Process = Act.Framework.Opportunities.Process;

namespace MelneBex.PELTERIA.DBManager.ACTSDK
{
	/// <summary>
	/// ACT! opportunities by id and contact, and the opportunities and product lines written back from the handheld.
	/// </summary>
	public partial class ACTSDKGateway : DBGateway
	{
		#region ACT! opportunities by id and contact

		private Opportunity GetActOpportunity(string oppGuid)
		{
			// A null or empty id returns null before the Guid constructor would throw on it; any
			// other text that is not a well-formed GUID still throws FormatException.
			if (oppGuid == null || oppGuid == "")
				return null;
			OpportunityList list = PELTERIAActFramework.Opportunities.GetOpportunitiesByID(null, new Guid[] { new Guid(oppGuid) });
			// Only one id is requested, so the match, if there is one, is the first item.
			if (list == null || list.Count == 0)
				return null;
			return list[0];
		}

		private OpportunityList GetActOpportunitiesForContact(string contactGuid)
		{
			// Unlike GetActOpportunity, this does not check for null or empty, so contactGuid must
			// be a well-formed GUID string.
			return PELTERIAActFramework.Opportunities.GetOpportunitiesByContact(new Guid(contactGuid), null, null);
		}

		private Opportunity GetActOpportunityForContact(string oppGuid, string contactGuid)
		{
			OpportunityList list = GetActOpportunitiesForContact(contactGuid);
			// The match compares against ID.ToString(), which gives the lowercase hyphenated form,
			// so an uppercase or braced copy of the same GUID is not found and null is returned.
			for (int i = 0; list != null && i < list.Count; i++)
				if (list[i].ID.ToString() == oppGuid)
					return list[i];
			return null;
		}

		private CustomEntityList<OpportunityProduct> GetActOpportunityProductsForOpportunity(string oppGuid)
		{
			// Returns null, not an empty list, when the opportunity does not exist.
			Opportunity opp = GetActOpportunity(oppGuid);
			if (opp == null)
				return null;
			return opp.GetProducts(null);
		}

		#endregion

		#region Opportunities from the handheld

		public override void InsertOpportunity(ref PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact, SortedList mappedFieldsList)
		{
			log.Debug("InsertOpportunity");
			// When the contact is not in ACT!, nothing is created and pelteriaOpportunity.id stays
			// as the handheld sent it.
			Contact contact = GetActContact(pelteriaContact.id);
			if (contact == null)
				return;
			// The properties and the contact link are both set before the single Update, so the
			// new record is saved once with both.
			Opportunity opp = PELTERIAActFramework.Opportunities.CreateOpportunity();
			setOpportunityProperties(opp, pelteriaOpportunity, mappedFieldsList);
			opp.SetContacts(PELTERIAActFramework.Contacts.GetContactAsContactList(contact));
			opp.Update();
			// Any bbid other than -1 sets UpdateType to "U"; a bbid of -1 leaves UpdateType
			// unchanged.
			if (Convert.ToInt32(pelteriaOpportunity.bbid) != -1)
				pelteriaOpportunity.UpdateType = "U";
			// The id is read after Update and written back through ref, so the caller receives the
			// new ACT! id.
			pelteriaOpportunity.id = opp.ID.ToString();
			log.Debug("/InsertOpportunity");
		}

		public override void UpdateOpportunity(ref PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact, SortedList mappedFieldsList)
		{
			Opportunity opp = GetActOpportunityForContact(pelteriaOpportunity.id, pelteriaContact.id);
			if (opp == null)
			{
				log.Warn("Opportunity has been deleted from database: " + pelteriaOpportunity.id);
				return;
			}
			// The handheld's change is dropped when its editTime is earlier than ACT!'s
			// LastModified in UTC, and equal times still overwrite. For example, an edit at 10:00
			// UTC is skipped against an ACT! change at 10:05 UTC.
			if (pelteriaOpportunity.editTime.CompareTo(opp.LastModified.ToUniversalTime()) < 0)
				return;
			setOpportunityProperties(opp, pelteriaOpportunity, mappedFieldsList);
			opp.Update();
		}

		public override void DeleteOpportunity(PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact)
		{
			Opportunity opp = GetActOpportunityForContact(pelteriaOpportunity.id, pelteriaContact.id);
			// An opportunity that is already gone, or that belongs to another contact, is left
			// alone without an error.
			if (opp != null)
				opp.Delete();
		}

		public override void DeleteOpportunityProduct(PELTERIAOpportunityProduct pelteriaOppProduct, PELTERIAOpportunity pelteriaOpp, PELTERIAContact pelteriaContact)
		{
			Opportunity opp = GetActOpportunityForContact(pelteriaOpp.id, pelteriaContact.id);
			if (opp == null)
				return;
			CustomEntityList<OpportunityProduct> products = opp.GetProducts(null);
			// Every product line whose id string equals the handheld's id is deleted; when none
			// matches, nothing is deleted.
			for (int i = 0; i < products.Count; i++)
				if (products[i].ID.ToString() == pelteriaOppProduct.id)
					products[i].Delete();
		}

		/// <summary>
		/// The mapped fields, then name, process/stage, status and dates the handheld sent (not saved).
		/// </summary>
		private void setOpportunityProperties(Opportunity opp, PELTERIAOpportunity pelteriaOpportunity, SortedList mappedFieldsList)
		{
			if (mappedFieldsList != null)
			{
				// Each key is a handheld field name, and its value is a Hashtable from ACT! field
				// name to PELTERIADataType.
				foreach (string pelteriaField in mappedFieldsList.Keys)
				{
					string val = GetPELTERIAValue(pelteriaOpportunity, pelteriaField);
					if (val == null)
						continue;
					string dbName = "";
					PELTERIADataType dataType = PELTERIADataType.STRING;
					IDictionaryEnumerator enumerator = ((Hashtable)mappedFieldsList[pelteriaField]).GetEnumerator();
					// The loop keeps the last pair it reads, so when a Hashtable holds one pair,
					// that pair names the target field and its type.
					while (enumerator.MoveNext())
					{
						dbName = (string)enumerator.Key;
						dataType = (PELTERIADataType)enumerator.Value;
					}
					opp.Fields[FullFieldName(dbName, GetOpportunityTableName(dbName)), true] = ConvertFieldValue(val, dataType);
				}
			}
			string name = GetPELTERIAValue(pelteriaOpportunity, "name");
			if (name != null)
				opp.Name = name;
			string processName = GetPELTERIAValue(pelteriaOpportunity, "process");
			string stageName = GetPELTERIAValue(pelteriaOpportunity, "stage");
			// A stage is looked up only when one is sent. Without a process name, every process is
			// searched and the last match wins: if two processes both have a "Qualify" stage, the
			// second one's stage is set.
			if (stageName != null)
			{
				Process[] processes = PELTERIAActFramework.StageManager.Processes;
				for (int i = 0; i < processes.Length; i++)
				{
					if (processName != null && processes[i].Name != processName)
						continue;
					for (int j = 0; j < processes[i].Stages.Length; j++)
						if (processes[i].Stages[j].Name == stageName)
							opp.Stage = processes[i].Stages[j];
				}
			}
			string status = GetPELTERIAValue(pelteriaOpportunity, "status");
			// The two closed texts map to Won and Lost. Any other non-null text must name an
			// OpportunityStatus member, matched ignoring case, or Enum.Parse throws
			// ArgumentException.
			if (status == "Closed - Won")
				opp.Status = OpportunityStatus.Won;
			else if (status == "Closed - Lost")
				opp.Status = OpportunityStatus.Lost;
			else if (status != null)
				opp.Status = (OpportunityStatus)Enum.Parse(typeof(OpportunityStatus), status, true);
			string probability = GetPELTERIAValue(pelteriaOpportunity, "probability");
			// An empty string is skipped here and for each date. Non-empty text that Convert
			// cannot parse throws FormatException.
			if (probability != null && probability != "")
				opp.Probability = Convert.ToInt32(probability);
			string date = GetPELTERIAValue(pelteriaOpportunity, "openDate");
			if (date != null && date != "")
				opp.OpenDate = Convert.ToDateTime(date);
			date = GetPELTERIAValue(pelteriaOpportunity, "estimatedCloseDate");
			if (date != null && date != "")
				opp.EstimatedCloseDate = Convert.ToDateTime(date);
			date = GetPELTERIAValue(pelteriaOpportunity, "actualCloseDate");
			if (date != null && date != "")
				opp.ActualCloseDate = Convert.ToDateTime(date);
		}

		#endregion
	}
}
