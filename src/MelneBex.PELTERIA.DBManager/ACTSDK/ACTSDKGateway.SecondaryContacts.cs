/*
 * Moves secondary contacts between PELTERIASecondaryContact domain objects and the secondary
 * contacts that ACT! keeps under a parent contact. On the write side, InsertSecondaryContact
 * builds a new ACT contact from the object's fields. UpdateSecondaryContact finds the ACT contact
 * by ID, falls back to an insert when it is absent, and skips the write when ACT holds a newer
 * edit date. Otherwise setSecondaryContactProperties loads the object's Properties table, and
 * setSecondaryContact writes each changed field. On the read side, CreatePELTERIASecondaryContact
 * fills a Hashtable that uses the same property keys, LoadPELTERIASecondaryContact caches the
 * result in Registry, and GetDeletedSecondaryContacts reports caller IDs that ACT no longer has.
 * The domain "public" flag is stored inverted, as ACT's ISPRIVATE column, in both directions.
 */
using Act.Shared.Collections;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Framework.Entities;
using System;
using System.Collections;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;
using MelneBex.PELTERIA.DBSyncLog;
using MelneBex.Logging;

namespace MelneBex.PELTERIA.DBManager.ACTSDK
{
    /**ACTSDKGateway
    The class connects MelneBex application with ACT! db mostly using ACT! SDK
    */
    public partial class ACTSDKGateway : DBGateway
    {
        #region Secondary Contact
        /** insertSecondaryContact
		* This method submits a Secondary Contact for a Contact.
		* @param SecondaryContact - object containing Secondary Contact data. SecondaryContact.id=-1 and SecondaryContact.ctime=""
		* @param Contact - the Contact to which the Secondary Contact is attached
		* 
		* हे मैथड एक Contact के लिए Secondary Contact को सबमिट करता है.
		* @param SecondaryContact - Secondary Contact डाटा रखने वाला ऑब्जेक्ट.SecondaryContact.id=-1 और SecondaryContact.ctime=""
		* @param SecondaryContact - Contact जिसके लिए Secondary Contact है.
		*/
        public override void InsertSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, PELTERIAContact pelteriaContact)
        {
            // The parent is resolved from the domain contact's id, and its secondary list is
            // fetched unsorted (null criteria) only so that AddNew can create the new record
            // inside it.
            Contact actParentContact = GetActContact(pelteriaContact.id);
            ContactList secContacts = PELTERIAActFramework.Contacts.GetSecondaryContacts(null, actParentContact);
            // AddNew is reached through the list's IBindingList interface, so the new contact
            // starts out as a member of the parent's secondary contact list rather than as a
            // free-standing contact.
            Contact actNewSecondaryContact = (Contact)((System.ComponentModel.IBindingList)secContacts).AddNew();
            string fieldValue = "";
            string firstName = "";
            string lastName = "";
            string fullDBName = "";
            firstName = GlobalUtils.returnIfExists(pelteriaSecondaryContact.firstName);
            lastName = GlobalUtils.returnIfExists(pelteriaSecondaryContact.lastName);
            // FullName is the two name parts joined by one space. For example, "Ann" and "Lee"
            // give "Ann Lee", and two empty parts give a single space.
            actNewSecondaryContact.FullName = firstName + " " + lastName;

            // Every field below follows the same pattern: it is written only when the source value
            // is non-empty, so empty inputs leave the new record's default in place. The column is
            // addressed as the table name from GetTableName, a dot, and the column name, and the
            // true second index argument is passed on every access.
            fieldValue = GlobalUtils.returnIfExists(pelteriaSecondaryContact.title);
            if (fieldValue != "")
            {
                fullDBName = GetTableName("JOBTITLE");
                actNewSecondaryContact.Fields[fullDBName + ".JOBTITLE", true] = fieldValue;
            }
            fieldValue = GlobalUtils.returnIfExists(pelteriaSecondaryContact.phone);
            if (fieldValue != "")
            {
                fullDBName = GetTableName("BUSINESS_PHONE");
                actNewSecondaryContact.Fields[fullDBName + ".BUSINESS_PHONE", true] = fieldValue;
            }
            fieldValue = GlobalUtils.returnIfExists(pelteriaSecondaryContact.ext);
            if (fieldValue != "")
            {
                fullDBName = GetTableName("BUSINESS_SUFFIX");
                actNewSecondaryContact.Fields[fullDBName + ".BUSINESS_SUFFIX", true] = fieldValue;
            }
            fieldValue = GlobalUtils.returnIfExists(pelteriaSecondaryContact.mobilePhone);
            if (fieldValue != "")
            {
                fullDBName = GetTableName("MOBILE_PHONE");
                actNewSecondaryContact.Fields[fullDBName + ".MOBILE_PHONE", true] = fieldValue;
            }
            fieldValue = GlobalUtils.returnIfExists(pelteriaSecondaryContact.addr1);
            if (fieldValue != "")
            {
                fullDBName = GetTableName("BUSINESS_LINE1");
                actNewSecondaryContact.Fields[fullDBName + ".BUSINESS_LINE1", true] = fieldValue;
            }
            fieldValue = GlobalUtils.returnIfExists(pelteriaSecondaryContact.addr2);
            if (fieldValue != "")
            {
                fullDBName = GetTableName("BUSINESS_LINE2");
                actNewSecondaryContact.Fields[fullDBName + ".BUSINESS_LINE2", true] = fieldValue;
            }
            fieldValue = GlobalUtils.returnIfExists(pelteriaSecondaryContact.addr3);
            fullDBName = GetTableName("BUSINESS_LINE3");
            if (fieldValue != "")
            {
                actNewSecondaryContact.Fields[fullDBName + ".BUSINESS_LINE3", true] = fieldValue;
            }
            fieldValue = GlobalUtils.returnIfExists(pelteriaSecondaryContact.city);
            if (fieldValue != "")
            {
                fullDBName = GetTableName("BUSINESS_CITY");
                actNewSecondaryContact.Fields[fullDBName + ".BUSINESS_CITY", true] = fieldValue;
            }
            fieldValue = GlobalUtils.returnIfExists(pelteriaSecondaryContact.country);
            if (fieldValue != "")
            {
                fullDBName = GetTableName("BUSINESS_COUNTRYNAME");
                actNewSecondaryContact.Fields[fullDBName + ".BUSINESS_COUNTRYNAME", true] = fieldValue;
            }
            fieldValue = GlobalUtils.returnIfExists(pelteriaSecondaryContact.state);
            if (fieldValue != "")
            {
                fullDBName = GetTableName("BUSINESS_STATE");
                actNewSecondaryContact.Fields[fullDBName + ".BUSINESS_STATE", true] = fieldValue;
            }
            fieldValue = GlobalUtils.returnIfExists(pelteriaSecondaryContact.zip);
            if (fieldValue != "")
            {
                fullDBName = GetTableName("BUSINESS_POSTALCODE");
                actNewSecondaryContact.Fields[fullDBName + ".BUSINESS_POSTALCODE", true] = fieldValue;
            }
            fieldValue = GlobalUtils.returnIfExists(pelteriaSecondaryContact.company);
            if (fieldValue != "")
            {
                fullDBName = GetTableName("COMPANYNAME");
                actNewSecondaryContact.Fields[fullDBName + ".COMPANYNAME", true] = fieldValue;
            }
            fieldValue = GlobalUtils.returnIfExists(pelteriaSecondaryContact.fax);
            if (fieldValue != "")
            {
                fullDBName = GetTableName("FAX_PHONE");
                actNewSecondaryContact.Fields[fullDBName + ".FAX_PHONE", true] = fieldValue;
            }
            fieldValue = GlobalUtils.returnIfExists(pelteriaSecondaryContact.idStatus);
            if (fieldValue != "")
            {
                fullDBName = GetTableName("CATEGORY");
                actNewSecondaryContact.Fields[fullDBName + ".CATEGORY", true] = fieldValue;
            }
            fieldValue = GlobalUtils.returnIfExists(pelteriaSecondaryContact.webSite);
            if (fieldValue != "")
            {
                fullDBName = GetTableName("CONTACTWEBADDRESS");
                actNewSecondaryContact.Fields[fullDBName + ".CONTACTWEBADDRESS", true] = fieldValue;
            }

            fieldValue = GlobalUtils.returnIfExists(pelteriaSecondaryContact.primaryEmailAddress);
            if (fieldValue != "")
            {
                fullDBName = GetTableName("BUSINESS_EMAIL");
                actNewSecondaryContact.Fields[fullDBName + ".BUSINESS_EMAIL", true] = fieldValue;
            }

            // ISPRIVATE is written unconditionally, as the negation of Public. A Public of "True"
            // stores false, and "False" stores true. A value that Convert.ToBoolean cannot read
            // throws here, before Update is reached.
            bool isPublic = Convert.ToBoolean(pelteriaSecondaryContact.Public);
            fullDBName = GetTableName("ISPRIVATE");
            actNewSecondaryContact.Fields[fullDBName + ".ISPRIVATE", true] = !isPublic;

            // Update must come before the ID is read below, so that the id handed back to the
            // caller is the one of the saved record.
            actNewSecondaryContact.Update();
            // A bbid other than -1 makes the object report an update ("U") and replaces its id
            // with the new ACT ID. With bbid "-1", id and UpdateType are left as the caller set
            // them. A bbid that is not a number within the Int16 range makes Convert.ToInt16 throw
            // after the record is already saved.
            if (Convert.ToInt16(pelteriaSecondaryContact.bbid) != -1)
            {
                pelteriaSecondaryContact.UpdateType = "U";
                pelteriaSecondaryContact.id = actNewSecondaryContact.ID.ToString();
            }
        }



        /// <summary>
        /// Returns the raw entry stored in Properties under the given key, or null when that entry
        /// is missing or null. Only the "public" key is converted, to a bool, without the inversion
        /// that setSecondaryContact applies.
        /// </summary>
        private Object getActFieldValue(PELTERIASecondaryContact pelteriaSecondaryContact, string fieldValue)
        {
            Object actFieldValue = pelteriaSecondaryContact.Properties[fieldValue];
            string val = "";
            if (actFieldValue == null)
                return null;
            else val = actFieldValue.ToString();
            // The comparison ignores case, so "true" or "TRUE" gives true. Any other text, such as
            // "yes" or "1", gives false.
            if (fieldValue == "public")
            {
                if (val.ToUpper() == "TRUE") actFieldValue = true;
                else actFieldValue = false;
            }
            return actFieldValue;
        }

        /// <summary>
        /// Brings an existing ACT secondary contact up to date from the domain object, or inserts
        /// the contact when no ACT record with that id exists under the parent.
        /// </summary>
        public override void UpdateSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, PELTERIAContact pelteriaContact)
        {
            Contact actParentContact = GetActContact(pelteriaContact.id);
            ContactList secondaryContactList = PELTERIAActFramework.Contacts.GetSecondaryContacts(null, actParentContact);
            // A null list ends the call silently, with neither an insert nor an update.
            if (secondaryContactList == null) return;
            Contact actSecondaryContact = null;
            Contact foundSecondaryContact = null;
            // The loop has no break, so if several entries share the id, the last one matching is
            // the one updated. IDs are compared as strings, using the ACT ID's ToString form.
            for (int i = 0; i < secondaryContactList.Count; i++)
            {
                actSecondaryContact = secondaryContactList[i];
                if (actSecondaryContact.ID.ToString().Equals(pelteriaSecondaryContact.id))
                    foundSecondaryContact = actSecondaryContact;
            }
            // A domain contact whose id is unknown under this parent, such as a new one still
            // carrying id -1, is routed to InsertSecondaryContact instead.
            if (foundSecondaryContact == null)
            {
                InsertSecondaryContact(pelteriaSecondaryContact, pelteriaContact);
                return;
            }

            //Check for conflicts in the values
            string dbName;
            object act_val;
            string fullDBName;
            // Conflict check: ACT's EDITDATE is compared with the incoming editTime. When ACT
            // holds no edit date, the update always proceeds.
            dbName = "EDITDATE";
            fullDBName = GetTableName(dbName);
            act_val = foundSecondaryContact.Fields[fullDBName + "." + dbName, true];
            if (act_val != null)
            {
                DateTime actEditTime = (DateTime)act_val;
                // Only a strictly older incoming time is rejected. For example, an incoming 10:00
                // against an ACT 10:05 returns with nothing written, while equal times or a later
                // incoming time go on to the write.
                if ((pelteriaSecondaryContact.editTime.CompareTo(actEditTime) < 0))
                    //do not update with old data
                    return;
            }
            // The field copy and the single Update call both happen inside
            // setSecondaryContactProperties.
            setSecondaryContactProperties(foundSecondaryContact, pelteriaSecondaryContact);

        }

        /// <summary>
        /// Removes from the parent's secondary list each entry whose ACT ID, as a string, equals
        /// the domain object's id. No entry matching means nothing is changed.
        /// </summary>
        public override void DeleteSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, PELTERIAContact pelteriaContact)
        {
            Contact parentContact = GetActContact(pelteriaContact.id);
            ContactList secondaryContactList = PELTERIAActFramework.Contacts.GetSecondaryContacts(null, parentContact);
            Contact child;
            for (int i = 0; i < secondaryContactList.Count; i++)
            {
                child = secondaryContactList[i];
                // Removal goes through the list's non-generic IList interface.
                if (child.ID.ToString().Equals(pelteriaSecondaryContact.id))
                    ((IList)secondaryContactList).Remove(child);
            }
        }
        /// <summary>
        /// Writes a domain secondary contact onto an existing ACT contact. It first copies each
        /// non-null field into Properties, then calls setSecondaryContact once per ACT column,
        /// which reads those entries back. Name parts are gathered in cNameParts and applied just
        /// before the single Update.
        /// </summary>
        private void setSecondaryContactProperties(Contact actContact, PELTERIASecondaryContact pelteriaSecondaryContact)
        {
            log.Info("Set contact properties for contact:" + actContact.FullName);
            string dbName = "";
            ContactNameParts cNameParts = new ACTSDKGateway.ContactNameParts();
            SyncError syncError = null;
            string fieldValue = "";
            try
            {
                // Same id and UpdateType handling as in InsertSecondaryContact, except that here
                // the id comes from the existing ACT contact.
                if (Convert.ToInt16(pelteriaSecondaryContact.bbid) != -1)
                {
                    pelteriaSecondaryContact.UpdateType = "U";
                    pelteriaSecondaryContact.id = actContact.ID.ToString();
                }
                // Null fields are not added to Properties, so setSecondaryContact finds no entry
                // for them and leaves those ACT columns as they are. Empty strings are added, so
                // they can clear a column.
                if (pelteriaSecondaryContact.firstName != null)
                    pelteriaSecondaryContact.Properties.Add("firstName", pelteriaSecondaryContact.firstName);
                if (pelteriaSecondaryContact.lastName != null)
                    pelteriaSecondaryContact.Properties.Add("lastName", pelteriaSecondaryContact.lastName);
                if (pelteriaSecondaryContact.company != null)
                    pelteriaSecondaryContact.Properties.Add("company", pelteriaSecondaryContact.company);
                if (pelteriaSecondaryContact.primaryEmailAddress != null)
                    pelteriaSecondaryContact.Properties.Add("primaryEmailAddress", pelteriaSecondaryContact.primaryEmailAddress);
                if (pelteriaSecondaryContact.title != null)
                    pelteriaSecondaryContact.Properties.Add("title", pelteriaSecondaryContact.title);
                if (pelteriaSecondaryContact.phone != null)
                    pelteriaSecondaryContact.Properties.Add("phone", pelteriaSecondaryContact.phone);
                if (pelteriaSecondaryContact.ext != null)
                    pelteriaSecondaryContact.Properties.Add("ext", pelteriaSecondaryContact.ext);
                if (pelteriaSecondaryContact.addr1 != null)
                    pelteriaSecondaryContact.Properties.Add("addr1", pelteriaSecondaryContact.addr1);
                if (pelteriaSecondaryContact.addr2 != null)
                    pelteriaSecondaryContact.Properties.Add("addr2", pelteriaSecondaryContact.addr2);
                if (pelteriaSecondaryContact.addr3 != null)
                    pelteriaSecondaryContact.Properties.Add("addr3", pelteriaSecondaryContact.addr3);
                if (pelteriaSecondaryContact.city != null)
                    pelteriaSecondaryContact.Properties.Add("city", pelteriaSecondaryContact.city);
                if (pelteriaSecondaryContact.state != null)
                    pelteriaSecondaryContact.Properties.Add("state", pelteriaSecondaryContact.state);
                if (pelteriaSecondaryContact.zip != null)
                    pelteriaSecondaryContact.Properties.Add("zip", pelteriaSecondaryContact.zip);
                if (pelteriaSecondaryContact.country != null)
                    pelteriaSecondaryContact.Properties.Add("country", pelteriaSecondaryContact.country);
                if (pelteriaSecondaryContact.fax != null)
                    pelteriaSecondaryContact.Properties.Add("fax", pelteriaSecondaryContact.fax);
                if (pelteriaSecondaryContact.idStatus != null)
                    pelteriaSecondaryContact.Properties.Add("idStatus", pelteriaSecondaryContact.idStatus);
                if (pelteriaSecondaryContact.mobilePhone != null)
                    pelteriaSecondaryContact.Properties.Add("mobilePhone", pelteriaSecondaryContact.mobilePhone);
                if (pelteriaSecondaryContact.webSite != null)
                    pelteriaSecondaryContact.Properties.Add("webSite", pelteriaSecondaryContact.webSite);
                // "public" is added unconditionally, so ISPRIVATE is always evaluated, even when
                // Public holds a null or empty value.
                pelteriaSecondaryContact.Properties.Add("public", pelteriaSecondaryContact.Public);


                //-------------------First name----------------------------------
                dbName = "FIRSTNAME";
                // The keys passed here must match those added to Properties above, otherwise the
                // lookup returns null and the field is skipped. The last argument marks phone
                // columns.
                setSecondaryContact(pelteriaSecondaryContact, "firstName", dbName, actContact, cNameParts, false);

                //-------------------Last name----------------------------------
                dbName = "LASTNAME";
                setSecondaryContact(pelteriaSecondaryContact, "lastName", dbName, actContact, cNameParts, false);

                //-------------------title----------------------------------
                dbName = "JOBTITLE";
                setSecondaryContact(pelteriaSecondaryContact, "title", dbName, actContact, cNameParts, false);

                //-------------------phone----------------------------------
                dbName = "BUSINESS_PHONE";
                // BUSINESS_PHONE, MOBILE_PHONE and FAX_PHONE are the three columns passed as phone
                // fields, so they are written through SetPhoneNumber instead of
                // setContactProperty.
                setSecondaryContact(pelteriaSecondaryContact, "phone", dbName, actContact, cNameParts, true);

                //-------------------ext----------------------------------
                dbName = "BUSINESS_SUFFIX";
                setSecondaryContact(pelteriaSecondaryContact, "ext", dbName, actContact, cNameParts, false);

                //-------------------mobile----------------------------------
                dbName = "MOBILE_PHONE";
                setSecondaryContact(pelteriaSecondaryContact, "mobilePhone", dbName, actContact, cNameParts, true);

                //-------------------addr1----------------------------------
                dbName = "BUSINESS_LINE1";
                setSecondaryContact(pelteriaSecondaryContact, "addr1", dbName, actContact, cNameParts, false);

                //-------------------addr2----------------------------------
                dbName = "BUSINESS_LINE2";
                setSecondaryContact(pelteriaSecondaryContact, "addr2", dbName, actContact, cNameParts, false);

                //-------------------addr3----------------------------------
                dbName = "BUSINESS_LINE3";
                setSecondaryContact(pelteriaSecondaryContact, "addr3", dbName, actContact, cNameParts, false);

                //-------------------city----------------------------------
                dbName = "BUSINESS_CITY";
                setSecondaryContact(pelteriaSecondaryContact, "city", dbName, actContact, cNameParts, false);

                //-------------------country----------------------------------
                dbName = "BUSINESS_COUNTRYNAME";
                setSecondaryContact(pelteriaSecondaryContact, "country", dbName, actContact, cNameParts, false);

                //-------------------state----------------------------------
                dbName = "BUSINESS_STATE";
                setSecondaryContact(pelteriaSecondaryContact, "state", dbName, actContact, cNameParts, false);

                //-------------------zip----------------------------------
                dbName = "BUSINESS_POSTALCODE";
                setSecondaryContact(pelteriaSecondaryContact, "zip", dbName, actContact, cNameParts, false);

                //-------------------company----------------------------------
                dbName = "COMPANYNAME";
                setSecondaryContact(pelteriaSecondaryContact, "company", dbName, actContact, cNameParts, false);

                //-------------------fax----------------------------------
                dbName = "FAX_PHONE";
                setSecondaryContact(pelteriaSecondaryContact, "fax", dbName, actContact, cNameParts, true);

                //-------------------id_status----------------------------------
                dbName = "CATEGORY";
                setSecondaryContact(pelteriaSecondaryContact, "idStatus", dbName, actContact, cNameParts, false);

                //-------------------website----------------------------------
                dbName = "CONTACTWEBADDRESS";
                setSecondaryContact(pelteriaSecondaryContact, "webSite", dbName, actContact, cNameParts, false);

                //-------------------primaryEmailAddress----------------------------------
                dbName = "BUSINESS_EMAIL";
                setSecondaryContact(pelteriaSecondaryContact, "primaryEmailAddress", dbName, actContact, cNameParts, false);

                //-------------------public----------------------------------
                dbName = "ISPRIVATE";
                // The domain "public" key maps onto ISPRIVATE. setSecondaryContact inverts the
                // value before it compares and writes it.
                setSecondaryContact(pelteriaSecondaryContact, "public", dbName, actContact, cNameParts, false);

                // Name parts collected by IsContactNamePartUpdated are applied to the contact
                // before Update, so that they are saved in the same write as the other fields.
                cNameParts.updateNameParts(actContact);
                actContact.Update();
            }
            catch (Exception exc)
            {
                // Exceptions do not leave this method: a failure is written to the debug output
                // and the log, and the caller returns normally. Columns set before the failure
                // have no Update call after them from here.
                System.Diagnostics.Debug.WriteLine("ACTSDKGateway:setSecondaryContactProperties: " + exc.Message);
                string message = string.Format("Setting secondary contact properties for field: {0} failed. Error is: {1}",
                                       fieldValue, exc.Message);
                log.Warn(message);
                // The SyncError is filled with status INTERRUPTED, severity Error, category
                // SetSecondaryContactProperties, the exception message, and the current database
                // and user names.
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.INTERRUPTED;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.SetSecondaryContactProperties;
                syncError.ErrorMessage = exc.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "setSecondaryContactProperties";
                syncError.DatabaseName = base.CurrentDatabaseName;
                syncError.DBUserName = base.CurrentUserName;
            }
        }
        /**setSecondaryContact
		* This method sets the secondary Contact with data passed.
		* @param SecondaryContact - the updated SecondaryContact

		*मैथड Secondary Contact के लिए पास किए गए डाटा की सेटिंग करता है.
		* @param SecondaryContact - अपडेट किया गया हुआ SecondaryContact
		*/
        private void setSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, string fieldValue, string dbName,
                             Contact actContact, ContactNameParts cNameParts, bool isPhoneField)
        {
            // Takes the value for one column from Properties under the domain key. A missing entry
            // returns at once, leaving the ACT column untouched.
            Object actFieldValue = pelteriaSecondaryContact.Properties[fieldValue];
            string val = "";
            if (actFieldValue == null)
                return;
            else val = actFieldValue.ToString();
            // The value is inverted for ISPRIVATE: a Public of "True" (in any case) becomes false,
            // and val becomes "False". Any other text becomes true, and val becomes "True".
            if (fieldValue == "public")
            {
                if (val.ToUpper() == "TRUE") actFieldValue = false;
                else actFieldValue = true;
                val = actFieldValue.ToString();
            }

            String actContactFieldValue = "";
            // When IsContactNamePartUpdated takes the value into cNameParts, nothing is written
            // here, and the value reaches ACT later through updateNameParts.
            if (!IsContactNamePartUpdated(dbName, val, ref cNameParts))
            {
                actContactFieldValue = GetPropertyForContact(actContact, dbName, PELTERIADataType.STRING, false);
                // A write happens only when ACT's current string value differs from val. For
                // example, a phone of "555-0100" on both sides leaves the column alone.
                if (!actContactFieldValue.Equals(val))
                {
                    // Phone columns go through SetPhoneNumber with the string value. Other columns
                    // get the original object, which for ISPRIVATE is the inverted bool rather
                    // than its string form.
                    if (isPhoneField)
                        SetPhoneNumber(actContact, dbName, val);
                    else
                        setContactProperty(actContact, dbName, actFieldValue, PELTERIADataType.STRING);
                }
            }
        }

        /// <summary>
        /// Builds a domain secondary contact from an ACT contact by filling a Hashtable with the
        /// same property keys that setSecondaryContactProperties uses, then passing that table to
        /// the PELTERIASecondaryContact constructor. It returns null for a null contact or on any
        /// exception.
        /// </summary>
        private PELTERIASecondaryContact CreatePELTERIASecondaryContact(Contact actContact)
        {
            string strData = "";
            string strTime = "";
            Object data = null;
            System.Collections.Hashtable sCProperties = new System.Collections.Hashtable();
            PELTERIASecondaryContact pelteriaSecondaryContact;
            SyncError syncError = null;
            string dbColumnName = "";
            try
            {
                // This check is inside the try, but it comes before any member access, so the
                // catch below, which reads actContact.FullName, is only reached with a non-null
                // contact.
                if (actContact == null)
                    return null;
                data = actContact.ID;
                sCProperties.Add("id", data.ToString());
                // id and createTime are always present, as the ToString forms of the ACT ID and
                // the Created value.
                data = actContact.Created;
                sCProperties.Add("createTime", data.ToString());
                data = actContact.LastModified;
                // When no last-modified value is available, editTime becomes the string form of
                // DateTime.MinValue. That makes it the oldest possible time for any later conflict
                // comparison.
                if (data != null)
                {
                    strTime = data.ToString();
                    sCProperties.Add("editTime", strTime);
                }
                else
                {
                    String errorMessage = ResourceMgr.getResourceString("error.invalid.etime.contact");
                    sCProperties.Add("editTime", DateTime.MinValue.ToString());
                    System.Diagnostics.Debug.WriteLine("ACTSDKGateway:CreatePELTERIASecondaryContact: Invalid activity ETime field value");
                    log.Debug("\tInvalid ETime field value for secondary contact: " + actContact.FullName);
                }

                //-------------------public----------------------------------
                dbColumnName = "ISPRIVATE";
                // ISPRIVATE is read back as a bool and inverted into "public". For example, "True"
                // gives "False" and "False" gives "True". If the read returns an empty string, no
                // "public" entry is added at all.
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.BOOL, false);
                bool sPublic = true;
                if (strData == "True") sPublic = false;
                else sPublic = true;
                if (strData != "") sCProperties.Add("public", sPublic.ToString());

                //-------------------First name----------------------------------
                dbColumnName = "FIRSTNAME";
                // Every field below is added only when ACT returns a non-empty string, so empty
                // ACT columns appear as missing keys in the table.
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.STRING, false);
                if (strData != "") sCProperties.Add("firstName", strData);

                //-------------------Last name----------------------------------
                dbColumnName = "LASTNAME";
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.STRING, false);
                if (strData != "") sCProperties.Add("lastName", strData);

                //-------------------title----------------------------------
                dbColumnName = "JOBTITLE";
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.STRING, false);
                if (strData != "") sCProperties.Add("title", strData);

                //-------------------phone----------------------------------
                dbColumnName = "BUSINESS_PHONE";
                // Phone, fax and mobile columns are read with the PHONENUMBER type, the email
                // column with EMAIL and the web address with WEB. All other columns are read as
                // STRING.
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.PHONENUMBER, false);
                if (strData != "") sCProperties.Add("phone", strData);

                //-------------------ext----------------------------------
                dbColumnName = "BUSINESS_SUFFIX";
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.STRING, false);
                if (strData != "") sCProperties.Add("ext", strData);

                //-------------------addr1----------------------------------
                dbColumnName = "BUSINESS_LINE1";
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.STRING, false);
                if (strData != "") sCProperties.Add("addr1", strData);

                //-------------------addr2----------------------------------
                dbColumnName = "BUSINESS_LINE2";
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.STRING, false);
                if (strData != "") sCProperties.Add("addr2", strData);

                //-------------------addr3----------------------------------
                dbColumnName = "BUSINESS_LINE3";
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.STRING, false);
                if (strData != "") sCProperties.Add("addr3", strData);

                //-------------------city----------------------------------
                dbColumnName = "BUSINESS_CITY";
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.STRING, false);
                if (strData != "") sCProperties.Add("city", strData);

                //-------------------state----------------------------------
                dbColumnName = "BUSINESS_STATE";
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.STRING, false);
                if (strData != "") sCProperties.Add("state", strData);

                //-------------------country----------------------------------
                dbColumnName = "BUSINESS_COUNTRYNAME";
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.STRING, false);
                if (strData != "") sCProperties.Add("country", strData);

                //-------------------zip----------------------------------
                dbColumnName = "BUSINESS_POSTALCODE";
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.STRING, false);
                if (strData != "") sCProperties.Add("zip", strData);

                //-------------------primaryEmailAddress----------------------------------
                dbColumnName = "BUSINESS_EMAIL";
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.EMAIL, false);
                if (strData != "") sCProperties.Add("primaryEmailAddress", strData);

                //-------------------fax----------------------------------
                dbColumnName = "FAX_PHONE";
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.PHONENUMBER, false);
                if (strData != "") sCProperties.Add("fax", strData);

                //-------------------company----------------------------------
                dbColumnName = "COMPANYNAME";
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.STRING, false);
                if (strData != "") sCProperties.Add("company", strData);

                //-------------------id_status----------------------------------
                dbColumnName = "CATEGORY";
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.STRING, false);
                if (strData != "") sCProperties.Add("idStatus", strData);

                //-------------------website----------------------------------
                dbColumnName = "CONTACTWEBADDRESS";
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.WEB, false);
                if (strData != "") sCProperties.Add("webSite", strData);

                //-------------------mobile----------------------------------
                dbColumnName = "MOBILE_PHONE";
                strData = GetPropertyForContact(actContact, dbColumnName, PELTERIADataType.PHONENUMBER, false);
                if (strData != "") sCProperties.Add("mobilePhone", strData);
            }
            catch (Exception exc)
            {
                // On failure the partly filled table is discarded, a SyncError with category
                // CreateSecondaryContact is filled in, and null is returned.
                log.Error(
                    string.Format("Creating HHCACtivity failed: {0}; Error is: {1}", actContact.FullName,
                                  exc.Message), exc);
                System.Diagnostics.Debug.WriteLine("ACTSDKGateway:CreatePELTERIASecondaryContact: " + exc.Message);
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.INTERRUPTED;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.CreateSecondaryContact;
                syncError.ErrorMessage = exc.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "CreatePELTERIASecondaryContact";
                syncError.DatabaseName = base.CurrentDatabaseName;
                syncError.DBUserName = base.CurrentUserName;
                return null;
            }
            // The constructor runs outside the try, so an exception thrown by it reaches the
            // caller.
            pelteriaSecondaryContact = new PELTERIASecondaryContact(sCProperties);
            return pelteriaSecondaryContact;
        }
        /// <summary>
        /// Returns the domain object cached in Registry under the ACT ID's string form. Only when
        /// there is none is it built from the ACT contact and registered, so later calls for the
        /// same ID return that same cached object.
        /// </summary>
        private PELTERIASecondaryContact LoadPELTERIASecondaryContact(Contact actContact)
        {
            PELTERIASecondaryContact pelteriaSecondaryContact = Registry.getPELTERIASecondaryContact(actContact.ID.ToString());
            if (pelteriaSecondaryContact == null)
            {
                pelteriaSecondaryContact = CreatePELTERIASecondaryContact(actContact);
                // The newly created object is registered even if CreatePELTERIASecondaryContact
                // returned null.
                Registry.addPELTERIASecondaryContact(pelteriaSecondaryContact);
            }
            return pelteriaSecondaryContact;
        }
        /**GetDeletedSecondaryContacts
		*	A GET request should return all the deleted Secondary Contacts.
		*	
		*	@arg contactGuid - the GUID of the Contact
		*	@arg secondaryContactsGuids - the GUID-s of the secondary Contacts
		*	@return - an array of SecondaryContact
		*
		**/
        public override PELTERIASecondaryContact[] GetDeletedSecondaryContacts(string contactGuid, string[] secondaryContactsGuids)
        {
            // Reports as deleted every ID the caller supplies that is no longer among the parent's
            // ACT secondary contacts. The returned stubs carry only id and UpdateType "D".
            log.Debug("Get deleted SecondaryContacts");
            ContactList secondaryContactList = null;
            ArrayList sCGuids = new ArrayList();
            PELTERIASecondaryContact[] pelteriaSecondaryContacts = null;
            SyncError syncError = null;
            // The caller's IDs are copied into an ArrayList so that matches can be removed from
            // it. A null array throws here, outside the try.
            for (int sc = 0; sc < secondaryContactsGuids.Length; sc++)
                sCGuids.Add(secondaryContactsGuids[sc]);

            try
            {
                Contact parentContact = GetActContact(contactGuid);
                string dbName = GetTableName("FULLNAME");
                ContactFieldDescriptor fd = PELTERIAActFramework.Contacts.GetFieldDescriptor(dbName + ".FULLNAME", true)
                                    as ContactFieldDescriptor;
                // The list is fetched sorted ascending by FULLNAME. The sort only affects scan
                // order, not which IDs remain.
                SortCriteria[] sc = new SortCriteria[] {
                    new SortCriteria(fd, System.ComponentModel.ListSortDirection.Ascending) };
                secondaryContactList = PELTERIAActFramework.Contacts.GetSecondaryContacts(sc, parentContact);
                if (secondaryContactList != null)
                {
                    for (int i = 0; i < secondaryContactList.Count; i++)
                    {
                        if (secondaryContactList[i] == null)
                            continue;
                        // ArrayList.Remove drops only the first equal entry. A GUID that appears
                        // twice in the input and still exists in ACT therefore remains once and is
                        // reported as deleted.
                        if (sCGuids.Contains(secondaryContactList[i].ID.ToString()))
                            sCGuids.Remove(secondaryContactList[i].ID.ToString());
                    }
                }
                // No remaining IDs gives null rather than an empty array. For example, an input of
                // A, B and C, with A and C still in ACT, yields one stub for B.
                if (sCGuids.Count == 0)
                    return null;
                pelteriaSecondaryContacts = new PELTERIASecondaryContact[sCGuids.Count];
                for (int i = 0; i < sCGuids.Count; i++)
                {
                    // Each stub has only id and UpdateType set. Other fields are left as the
                    // parameterless constructor leaves them.
                    pelteriaSecondaryContacts[i] = new PELTERIASecondaryContact();
                    pelteriaSecondaryContacts[i].id = (string)sCGuids[i];
                    pelteriaSecondaryContacts[i].UpdateType = "D";
                }
            }
            catch (Exception e)
            {
                // Errors are only logged. The return value is then null if the failure happened
                // before the array was created, or a partly filled array if it happened while the
                // stubs were being built.
                System.Diagnostics.Debug.WriteLine("ACTSDKGateway:GetDeletedSecondaryContacts: " + e.Message);
                log.Error("Retrieving deleted SecondaryContacts failed: " + e.Message, e);
            }
            log.Debug("/Get deleted SecondaryContacts");
            return pelteriaSecondaryContacts;
        }
        #endregion
        /// <summary>
        /// Builds a single sort criterion that orders opportunities by OPENDATE, descending, so the
        /// latest open date comes first.
        /// </summary>
        private SortCriteria[] GetOpportunitySortCriteria()
        {
            MutableEntityFieldDescriptor fd = PELTERIAActFramework.Opportunities.GetMutableEntityFieldDescriptor("OPENDATE");
            SortCriteria[] sc = new SortCriteria[] {
                new SortCriteria(fd, System.ComponentModel.ListSortDirection.Descending)};
            return sc;
        }
    }
}
