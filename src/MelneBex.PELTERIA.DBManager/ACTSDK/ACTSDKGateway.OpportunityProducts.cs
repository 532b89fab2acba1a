/*
 * Converts opportunity products between Act! and the device-side PELTERIA model. Outbound,
 * CreateOpportunityProducts reads each Act! product of an opportunity, takes its PELTERIA copy
 * from the Registry cache or builds one from the Act! fields, sets its update type from the sync
 * log, and keeps only what the device should receive. Inbound, InsertOpportunityProduct and
 * UpdateOpportunityProduct find the Act! opportunity, and setOpportunityProductProperties copies
 * values onto a new or existing Act! product, links it and saves it. Helpers cover contact name
 * parts and group sorting, and Dispose logs off and releases the framework.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelneBex.PELTERIA.Shared.Interfaces;
using Act.Framework;
using Act.Framework.Initialization;
using Act.Framework.Administration;
using Act.Framework.Contacts;
using Act.Framework.Calendar;
using Act.Framework.Opportunities;
using Act.Framework.Companies;
using Act.Framework.Tasks;
using Act.Framework.Users;
using Act.Framework.Groups;
using Act.Framework.Products;
using Act.Framework.Generic;
using Act.Framework.Activities;
using Act.Framework.Entities;
using Act.Framework.CustomEntities;
using Act.Shared;
using MelneBex.Logging;
using MelneBex.PELTERIA.Shared.Enums;
using MelneBex.PELTERIA.Shared.Resources;
using MelneBex.PELTERIA.DBManager.DisUtils;
using MelneBex.PELTERIA.DBSyncLog;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared.Extensions;
using MelneBex.PELTERIA.Shared;
using System.Diagnostics;
using System.Security.Cryptography;

namespace MelneBex.PELTERIA.DBManager.ACTSDK
{
	#region Act SDK Gateway class

	/// <summary>
	/// Support for database gateway implementation using act sdk
	/// </summary>
	public partial class ACTSDKGateway : DBGateway
	{
		/// <summary>
		/// One logger is shared by every gateway instance, so messages from all of them appear
		/// under the same "DBManager" name.
		/// </summary>
		private static ILogger log = LogManager.GetLogger("DBManager");

		/// <summary>
		/// These are the five characters counted as phone formatting: both parentheses, period,
		/// hyphen and space. readonly fixes only the array reference, and its elements can still be
		/// reassigned.
		/// </summary>
		public readonly static char[] PELTERIAPhoneFormattingSymbols = new char[] { '(', ')', '.', '-', ' ' };

		/// <summary>
		/// Contact name parts private class
		/// </summary>
		private class ContactNameParts
		{
			public ContactNameParts() { }

			/// <summary>
			/// Name parts start as empty strings rather than null, so updateNameParts compares
			/// against "" until they are set.
			/// </summary>
			public string FirstName = "";
			public string LastName = "";
			public string MiddleName = "";

			/// <summary>
			/// Updates the contact name parts.
			/// </summary>
			/// <param name="contact">The contact.</param>
			public void updateNameParts(Contact contact)
			{
				// The field collection is held so the name parts can be rewritten through it along
				// with the full name.
				Contact.ContactFieldCollection cfc = contact.ContactFields;

				// Check to see if name has changed
				if (contact.FirstName != FirstName || contact.LastName != LastName)
				{
					// The name is rewritten only when the first or last name differs. For example,
					// stored "Ann"/"Lee" against contact "Ann"/"Li" sets FullName to "Ann Lee".
					// MiddleName is not used, and the middle part is always written as empty.
					contact.FullName = FirstName + " " + LastName;
					cfc.SetNameParts(FirstName + " " + LastName, FirstName, "", LastName);
				}
			}
		} // End of ContactNameParts

		/// <summary>
		/// Orders Act! Group objects by Name for any non-generic sort that takes an IComparer. Null
		/// groups sort first when ascending and last when descending.
		/// </summary>
		public class ActGroupComparer : System.Collections.IComparer
		{
			/// <summary>
			/// The sort is ascending when the parameterless constructor is used.
			/// </summary>
			SortDirection m_direction = SortDirection.Ascending;
			public ActGroupComparer() { }
			public ActGroupComparer(SortDirection direction) { m_direction = direction; }
			int System.Collections.IComparer.Compare(object x, object y)
			{
                // Every argument must be a Group or null; any other object makes this cast throw
                // InvalidCastException.
                Group lhs = (Group)x;
				Group rhs = (Group)y;
				if (lhs == null && rhs == null)
				{
					return 0;
				}
				else if (lhs == null && rhs != null)
				{
					return (m_direction == SortDirection.Ascending) ? -1 : +1;
				}
				else if (lhs != null && rhs == null)
				{
					return (m_direction == SortDirection.Ascending) ? +1 : -1;
				}
				else
				{
					// Descending swaps the operands. Names "Beta" and "Alpha" give a positive
					// result ascending and a negative one descending. string.CompareTo uses the
					// current culture's ordering.
					return (m_direction == SortDirection.Ascending) ? lhs.Name.CompareTo(rhs.Name) : rhs.Name.CompareTo(lhs.Name);
				}
			}
		}

        /// <summary>
        /// makes steps to create special PELTERIAOpportunityProduct from Act! object for insertion to Device database</summary>
        /// <param name="actOpportunity">Act! Opportunity object</param>
        /// <param name="properties">properties</param>
        /// <param name="filter">filter object</param>
        /// <param name="pelteriaContactGUID">pelteria contact GUID</param>
        /// <param name="currentUserGUID">current user GUID</param>
        /// <param name="dbName">dbName</param>
        /// <param name="syncLogger">sync logger object</param>
        /// <param name="pelteriaUserName">pelteria user name</param>
        /// <param name="isSendalldata">is Send all data to device</param>
        /// <returns>PELTERIAOpportunityProduct array object</returns>
        PELTERIAOpportunityProduct[] CreateOpportunityProducts(Opportunity actOpportunity,
            Hashtable properties, DTOFilter filter, string pelteriaContactGUID, string currentUserGUID, string dbName, SyncLogger syncLogger, string pelteriaUserName, bool isSendalldata)
        {
            // This list collects entries for the device. The same object is stored in properties,
            // and the returned array is built from it.
            ArrayList pelteriaOppProducts = new ArrayList();
            CustomEntityList<OpportunityProduct> actOppProducts = actOpportunity.GetProducts(null);
            if (actOppProducts == null)
            {
                // A null product list means nothing to send: the method returns null and leaves
                // properties untouched.
                return null;
            }
            PELTERIAOpportunityProduct pelteriaOppProduct = null;
            OpportunityProduct actOppProduct = null;
            for (int i = 0; i < actOppProducts.Count; i++)
            {
                actOppProduct = actOppProducts[i];

                // The Registry cache is looked up by Act! ID, and the object is built on a miss. A
                // null result means the Act! fields could not be read, so the product is skipped.
                pelteriaOppProduct = LoadPELTERIAOpportunityProduct(actOppProduct);

                if (pelteriaOppProduct == null)
                {
                    continue;
                }
                bool isGUIDExist = false;
                
                // A full send marks every product new, "N", and skips the sync-log query.
                if (isSendalldata)
                {
                    pelteriaOppProduct.UpdateType = "N";
                }
                else 
                {
                    // Any matching sync-log record (a count above zero) means the device already
                    // has this product. SetUpdateType then picks the type from the last and
                    // current sync times.
                    if (syncLogger.IsOpportunityProductGUIDExist(pelteriaOppProduct.id, actOpportunity.ID.ToString(), pelteriaContactGUID, currentUserGUID, dbName, pelteriaUserName) > 0) isGUIDExist = true;
                    else isGUIDExist = false;
                    SetUpdateType(pelteriaOppProduct, filter.LastSyncTime, filter.CurrentSyncTime, isGUIDExist);
                }

                // Products typed other than "U" are always sent. A "U" product is dropped unless
                // the syncing scope changed and the device has no record of it, in which case it
                // is resent as new, "N".
                if (pelteriaOppProduct.UpdateType != "U")
                {
                    pelteriaOppProducts.Add(pelteriaOppProduct);
                }
                else
                {
                    if (filter.IsSyncingScopeChanged && !isGUIDExist)
                    {
                        pelteriaOppProduct.UpdateType = "N";
                        pelteriaOppProducts.Add(pelteriaOppProduct);
                    }
                }
            }
            // Hashtable.Add throws if "opportunityProducts" is already a key, so each properties
            // table can take only one call.
            properties.Add("opportunityProducts", pelteriaOppProducts);
            // ToArray with the element type yields a typed array, and an empty list gives an empty
            // array rather than null.
            return (PELTERIAOpportunityProduct[])pelteriaOppProducts.ToArray(typeof(PELTERIAOpportunityProduct));
        }

        /// <summary>
        /// Loads the PELTERIA opportunity product.
        /// </summary>
        /// <param name="actOpportunityProduct">The act opportunity product.</param>
        /// <returns>PELTERIAOpportunityProduct object</returns>
        private PELTERIAOpportunityProduct LoadPELTERIAOpportunityProduct(OpportunityProduct actOpportunityProduct)
        {
            // The cache is keyed by the Act! ID string, so repeated lookups reuse one PELTERIA
            // object per product.
            PELTERIAOpportunityProduct pelteriaOppProduct = Registry.getPELTERIAOpportunityProduct(actOpportunityProduct.ID.ToString());
            if (pelteriaOppProduct == null)
            {
                pelteriaOppProduct = CreatePELTERIAOpportunityProduct(actOpportunityProduct);
                Registry.addPELTERIAOpportunityProduct(pelteriaOppProduct);
            }            
            return pelteriaOppProduct;
        }

        private PELTERIAOpportunityProduct CreatePELTERIAOpportunityProduct(OpportunityProduct actOppProduct)
        {
            object obj;
            string val = "";
            Hashtable properties = new Hashtable();
            try
            {
                // A null product yields null, which CreateOpportunityProducts treats as a product
                // to skip.
                if (actOppProduct == null)
                {
                    return null;
                }

                // Every value is stored in its ToString form, so numeric and date fields reach the
                // PELTERIA constructor as strings formatted by the current culture.
                obj = actOppProduct.ID;
                properties.Add("id", obj.ToString());
                obj = actOppProduct.CreateDate;
                properties.Add("createTime", obj.ToString());

                val = ResourceMgr.getResourceString("error.invalid.etime.activity");
                properties.Add("editTime", DateTime.Now.ToString());
                Debug.WriteLine("ACTSDKGateway:CreatePELTERIAActivity: Invalid activity ETime field value");
                log.Debug("\tInvalid ETime field value for opp product: " + actOppProduct.Name);

                obj = actOppProduct.Name;
                properties.Add("name", obj.ToString());
                obj = actOppProduct.ItemNumber;
                properties.Add("itemNumber", obj.ToString());

                obj = actOppProduct.ProductID;
                properties.Add("productId", obj.ToString());
                obj = actOppProduct.Quantity;
                properties.Add("quantity", obj.ToString());
                
                obj = actOppProduct.Cost;
                properties.Add("cost", obj.ToString());
                obj = actOppProduct.Price;
                properties.Add("price", obj.ToString());
                obj = actOppProduct.Discount;
                properties.Add("discount", obj.ToString());
                obj = actOppProduct.DiscountPrice;
                properties.Add("discountPrice", obj.ToString());
            }
            catch (Exception ex)
            {
                // Any failure while reading fields logs the product name and error and returns
                // null. The product is then left out of this sync rather than sent with partial
                // values.
                log.Error(String.Format("Creating PELTERIAOpportunityProduct failed: {0}; Error is: {1}",
                    actOppProduct.Name, ex.Message), ex);
                Debug.WriteLine("ACTSDKGateway:CreatePELTERIAOpportunityProduct: " + ex.Message);
                SyncError syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.SyncWarning;
                syncError.Severity = SyncErrorSeverity.Moderate;
                syncError.Category = SyncErrorCategory.DataIncomplete;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "CreatePELTERIAOpportunityProduct";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
                return null;
            }
            // This point is reached only when every field was read without an exception.
            PELTERIAOpportunityProduct pelteriaOppProduct = new PELTERIAOpportunityProduct(properties);
            return pelteriaOppProduct;
        }

        /// <summary>
        /// insert ACT! OpportunityProduct object
        /// </summary> 
        /// <param name="pelteriaOppProduct">pelteriaOpportunityProduct object</param>
        /// <param name="pelteriaOpportunity">pelteriaOpportunity object</param>
        /// <param name="pelteriaContact">pelteriaContact object</param>
        public override void InsertOpportunityProduct(ref PELTERIAOpportunityProduct pelteriaOppProduct, 
            PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact)
        {
            log.Debug("InsertOpportunityProduct");

            // The contact is resolved first. A missing contact or opportunity ends the insert
            // silently, with nothing written.
            Contact c = GetActContact(pelteriaContact.id);

            if (c == null) return;

            Opportunity opp = GetActOpportunityForContact(pelteriaOpportunity.id, pelteriaContact.id);

            if (opp == null) return;

            CustomSubEntityManager<OpportunityProduct> opportunityProductManager = m_actFramework.Products.OpportunityProductManager;
            // The new entity is not saved here: setOpportunityProductProperties links it to the
            // opportunity and calls Update.
            OpportunityProduct actOppproduct = opportunityProductManager.CreateCustomEntity();

            // installing product parameter values
            setOpportunityProductProperties(pelteriaOppProduct, actOppproduct, opp);

            log.Debug("/InsertOpportunityProduct");
        }

        /// <summary>
        /// update ACT! OpportunityProduct object
        /// </summary>
        /// <param name="pelteriaOppProduct">pelteriaOpportunityProduct object</param>
        /// <param name="pelteriaOpportunity">pelteriaOpportunity object</param>
        /// <param name="pelteriaContact">pelteriaContact object</param>
        public override void UpdateOpportunityProduct(ref PELTERIAOpportunityProduct pelteriaOppProduct, 
            PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact)
        {
            // The opportunity is looked up before the id checks, so a missing opportunity ends
            // even an insert request with no change.
            Opportunity opp = GetActOpportunityForContact(pelteriaOpportunity.id, pelteriaContact.id);

            if (opp == null) return;
            CustomSubEntityManager<OpportunityProduct> opportunityProductManager = m_actFramework.Products.OpportunityProductManager;
            // An empty id means the device created the product, so the insert path runs, and it
            // also checks that the contact exists.
            if (string.IsNullOrEmpty(pelteriaOppProduct.id))
            {
                InsertOpportunityProduct(ref pelteriaOppProduct, pelteriaOpportunity, pelteriaContact);
                return;
            }
            // Ids longer than the 36-character hyphenated GUID form lose one leading character;
            // for example, a 37-character value becomes 36 characters. The Guid constructor throws
            // FormatException on text it cannot parse.
            if (pelteriaOppProduct.id.Length > 36)
            {
                pelteriaOppProduct.id = pelteriaOppProduct.id.Substring(1);
            }
            CustomEntityList<OpportunityProduct> products = m_actFramework.Products.GetOpportunityProduct(new System.Guid(pelteriaOppProduct.id));
            // When no Act! product matches a non-empty id, only a warning is logged and nothing is
            // written to Act!.
            if (products == null || products.Count == 0)
            {
                if (pelteriaOppProduct.id == null || (pelteriaOppProduct.id.Equals("")))
                {
                    InsertOpportunityProduct(ref pelteriaOppProduct, pelteriaOpportunity, pelteriaContact);
                }
                else log.Warn("Opportunity product has been deleted from database.");
            }
            else
            {
                // installing product parameter values and updates
                setOpportunityProductProperties(pelteriaOppProduct, products[0], opp);
            }
        }

        /// <summary>
        /// setting OpporunityProduct value
        /// </summary>
        /// <param name="pelteriaOppProduct">PELTERIAOpportunityProduct class</param>
        /// <param name="actOppProduct">ACT OpportunityProduct class</param>
        /// <param name="opp">ACT Opportunity class</param>
        private void setOpportunityProductProperties(PELTERIAOpportunityProduct pelteriaOppProduct, OpportunityProduct actOppProduct, Opportunity opp)
        {
            log.Info("Set opportunity product properties");

            // A bbid other than -1 marks the product as an update and replaces its id with the
            // Act! ID, so the device copy points at the saved record. bbid must convert to an
            // integer, or Convert.ToInt32 throws.
            if (Convert.ToInt32(pelteriaOppProduct.bbid) != -1)
            {
                pelteriaOppProduct.UpdateType = "U";
                pelteriaOppProduct.id = actOppProduct.ID.ToString();
            }

            // Values are staged in Properties and then applied from it below. name, itemNumber and
            // productId are skipped when null, while the four numeric fields are always added.
            if (pelteriaOppProduct.name != null) pelteriaOppProduct.Properties.Add("name", pelteriaOppProduct.name);
            if (pelteriaOppProduct.itemNumber != null) pelteriaOppProduct.Properties.Add("itemNumber", pelteriaOppProduct.itemNumber);
            if (pelteriaOppProduct.productId != null) pelteriaOppProduct.Properties.Add("productId", pelteriaOppProduct.productId);
            pelteriaOppProduct.Properties.Add("cost", pelteriaOppProduct.cost);
            pelteriaOppProduct.Properties.Add("price", pelteriaOppProduct.price);
            pelteriaOppProduct.Properties.Add("discount", pelteriaOppProduct.discount);
            pelteriaOppProduct.Properties.Add("discountPrice", pelteriaOppProduct.discountPrice);

            // saving data to database
            if (pelteriaOppProduct.Properties != null)
            {
                // Each key maps to one Act! field. quantity is applied only if Properties already
                // held it. discountPrice has no branch, so it reaches the final else and is not
                // written to Act!.
                IDictionaryEnumerator en = pelteriaOppProduct.Properties.GetEnumerator();
                string val = "";
                while (en.MoveNext())
                {
                    val = (string)en.Key;
                    if (val == "name")
                    {
                        actOppProduct.Name = pelteriaOppProduct.Properties[val].ToString();
                    }
                    else if (val == "itemNumber")
                    {
                        actOppProduct.ItemNumber = pelteriaOppProduct.Properties[val].ToString();
                    }
                    else if (val == "cost")
                    {
                        actOppProduct.Cost = Convert.ToDecimal(pelteriaOppProduct.Properties[val]);
                    }
                    else if (val == "discount")
                    {
                        actOppProduct.Discount = Convert.ToDecimal(pelteriaOppProduct.Properties[val]);
                    }
                    else if (val == "price")
                    {
                        actOppProduct.Price = Convert.ToDecimal(pelteriaOppProduct.Properties[val]);
                    }
                    else if (val == "quantity")
                    {
                        actOppProduct.Quantity = Convert.ToDecimal(pelteriaOppProduct.Properties[val]);
                    }
                    else if (val == "productId")
                    {
                        // The productId value must be GUID text, or the Guid constructor throws.
                        actOppProduct.ProductID = new System.Guid(pelteriaOppProduct.Properties[val].ToString());
                    }
                    else log.Debug("");
                }
            }

            // The product is linked to the opportunity before Update, so the saved record is
            // attached to it.
            actOppProduct.SetOpportunities(m_actFramework.Opportunities.GetOpportunityAsOpportunityList(opp));
            actOppProduct.Update();
            log.Info("/Set opportunity product properties");
        }

        /// <summary>
        /// Releases resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on an explicit Dispose. The session is logged
            // off before the framework is disposed, and the base class is disposed in every case.
            if (disposing)
            {
                if (PELTERIAActFramework != null)
                {
                    LogOff();
                    PELTERIAActFramework.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
	#endregion
}
