/*
 * Converts Act opportunity data into PELTERIA domain objects for syncing. Two filter builders
 * assemble IFilterCriteria arrays from a DTOFilter: status codes, visibility, processes, owners
 * and an edit-date window. When the filter has no statuses or processes, they fill in defaults and
 * write them back to it. GetOpportunitiesForContact fetches a contact's opportunities with such a
 * filter and keeps those whose first linked contact is that contact. CreateOpportunities then
 * takes each one from the Registry cache or builds it from mapped fields, and tags it with an
 * update type. Products, processes and stages are mapped separately into PELTERIA arrays.
 */
using System;
using System.Collections;
using System.Diagnostics;

using Act.Framework;
using Act.Framework.Entities;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Framework.Contacts;

using Act.Shared.Collections;
using System.ComponentModel;

using MelneBex.Logging;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;
using MelneBex.PELTERIA.DBSyncLog;
using Process = Act.Framework.Opportunities.Process;

namespace MelneBex.PELTERIA.DBManager.ACTSDK {
    public partial class ACTSDKGateway : DBGateway {
        #region Get Opportunity data
        /// <summary>
        /// Collects status, visibility, process and owner criteria into one array, plus edit-date
        /// criteria only for an incremental sync whose scope has not changed. Missing statuses or
        /// processes are replaced by defaults and written back into the filter, so callers see the
        /// full lists afterwards. On any exception the failure is logged and null is returned.
        /// </summary>
        private IFilterCriteria[] GetOpportunityFilterByProcess(DTOFilter filter, bool isSendAllData) {
            IFilterCriteria[] opportunityFilter = null;
            SyncError syncError = null;
            ArrayList filterList = new ArrayList();

            try {
                MutableEntityFieldDescriptor fieldStatus = PELTERIAActFramework.Opportunities.GetMutableEntityFieldDescriptor("STATUSNUM");
                string[] statuses = null;
                // Maps each status label to the code sent to Act: Open to 0, Closed - Won to 1,
                // Closed - Lost to 2, and any other label to 3. For example {"Open", "Inactive"}
                // becomes {"0", "3"}.
                if (filter.Statuses != null) {
                    statuses = new string[filter.Statuses.Length];
                    for (int cnt = 0; cnt < filter.Statuses.Length; cnt++) {
                        if (filter.Statuses[cnt] == "Open") statuses[cnt] = "0";
                        else if (filter.Statuses[cnt] == "Closed - Won") statuses[cnt] = "1";
                        else if (filter.Statuses[cnt] == "Closed - Lost") statuses[cnt] = "2";
                        else statuses[cnt] = "3";
                    }
                } else {
                    // With no statuses given, all four codes are used, and the filter receives the
                    // four matching labels in the same order.
                    statuses = new string[4];
                    statuses[0] = "0";
                    statuses[1] = "1";
                    statuses[2] = "2";
                    statuses[3] = "3";
                    filter.Statuses = new string[] { "Open", "Closed - Won", "Closed - Lost", "Inactive" };
                }
                InFilterCriteria statusFilterCriteria = new InFilterCriteria(fieldStatus, statuses);
                if (statusFilterCriteria != null)
                    filterList.Add(statusFilterCriteria);

                PrivateFilterCriteria privateClause = new PrivateFilterCriteria(filter.Visibility);  // build the filter based on the visibility.
                string clause = privateClause.GetClause();
                // The visibility criterion is added only when it yields a clause; a null clause
                // leaves visibility out of the filter entirely.
                if (clause != null)
                    filterList.Add(privateClause);

                MutableEntityFieldDescriptor fieldProcess = PELTERIAActFramework.Opportunities.GetProcessFieldDescriptor();
                string[] processes = null;
                // Process names come from the filter when it has them. Otherwise every process
                // that has stages is fetched from Act, and that list is stored back on the filter.
                if (filter.Processes != null) {
                    processes = new string[filter.Processes.Length];
                    for (int cnt = 0; cnt < filter.Processes.Length; cnt++) {
                        processes[cnt] = filter.Processes[cnt].process;
                    }
                } else {
                    // If GetPELTERIAProcessList returns null, reading its Length throws, and the
                    // catch below leaves the whole result null.
                    PELTERIAProcess[] pelteriaProcesses = GetPELTERIAProcessList();
                    processes = new string[pelteriaProcesses.Length];
                    for (int cnt = 0; cnt < pelteriaProcesses.Length; cnt++) {
                        processes[cnt] = pelteriaProcesses[cnt].process;
                    }
                    filter.Processes = pelteriaProcesses;
                }
                InFilterCriteria processFilterCriteria = new InFilterCriteria(fieldProcess, processes);
                if (processFilterCriteria != null)
                    filterList.Add(processFilterCriteria);

                // The owner criterion lists the keys of OpportunityUserInfoList, taken as user
                // GUIDs. An empty table gives an empty list, and a null table throws into the
                // catch.
                MutableEntityFieldDescriptor fieldOwner = PELTERIAActFramework.Opportunities.GetUserFieldDescriptor();
                int cnt1 = 0;
                string[] userList = new string[filter.OpportunityUserInfoList.Count];
                foreach (string userGUID in filter.OpportunityUserInfoList.Keys) {
                    userList[cnt1] = userGUID;
                    cnt1++;
                }
                InFilterCriteria ownerFilterCriteria = new InFilterCriteria(fieldOwner, userList);
                if (ownerFilterCriteria != null)
                    filterList.Add(ownerFilterCriteria);


                MutableEntityFieldDescriptor fieldEditDate = PELTERIAActFramework.Opportunities.GetFieldDescriptor("TBL_OPPORTUNITY.EDITDATE", true);
                DateFilterCriteria editDateFilter =
                    new DateFilterCriteria(fieldEditDate, filter.LastSyncTime, filter.CurrentSyncTime);
                // The window runs from LastSyncTime to CurrentSyncTime. It is left out for a full
                // send or when the syncing scope has changed, so those runs fetch regardless of
                // edit date.
                if (!isSendAllData && !filter.IsSyncingScopeChanged && editDateFilter != null)
                    filterList.Add(editDateFilter);

                // Null is returned when no criterion was collected. ToArray with a type argument
                // produces a typed IFilterCriteria array rather than object[].
                if (filterList.Count > 0)
                    opportunityFilter = (IFilterCriteria[])filterList.ToArray(typeof(IFilterCriteria));
            } catch (Exception exp) {
                // The inner exception's message goes only to debug output; the log records the
                // outer message.
                if (exp.InnerException != null) {
                    System.Diagnostics.Debug.WriteLine("ACTSDKGateway:GetOpportunityFilter by Process: " + exp.InnerException.Message);
                }
                log.Warn("GetOpportunityFilter by process failed: " + exp.Message);
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.FullSyncCompletedWithErrors;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.DataError;
                syncError.ErrorMessage = exp.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetOpportunityFilterByProcess";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
            }
            return opportunityFilter;
        }

        /// <summary>
        /// Differs from GetOpportunityFilterByProcess in three ways: the edit-date window is always
        /// added, its table name comes from GetOpportunityTableName, and the requested statuses
        /// apply only when isSendAllData is true. For an incremental sync all four status codes are
        /// used and filter.Statuses is left untouched.
        /// </summary>
        private IFilterCriteria[] GetOpportunityFilterByProcessAndEditDate(DTOFilter filter, bool isSendAllData) {
            IFilterCriteria[] opportunityFilter = null;
            SyncError syncError = null;
            ArrayList filterList = new ArrayList();

            try {
                MutableEntityFieldDescriptor fieldStatus = PELTERIAActFramework.Opportunities.GetMutableEntityFieldDescriptor("STATUSNUM");
                string[] statuses = null;
                // Only a full send honours filter.Statuses, using the same label-to-code mapping
                // as the other builder, where unknown labels become 3.
                if (isSendAllData) {
                    if (filter.Statuses != null) {
                        statuses = new string[filter.Statuses.Length];
                        for (int cnt = 0; cnt < filter.Statuses.Length; cnt++) {
                            if (filter.Statuses[cnt] == "Open") statuses[cnt] = "0";
                            else if (filter.Statuses[cnt] == "Closed - Won") statuses[cnt] = "1";
                            else if (filter.Statuses[cnt] == "Closed - Lost") statuses[cnt] = "2";
                            else statuses[cnt] = "3";
                        }
                    } else {
                        statuses = new string[4];
                        statuses[0] = "0";
                        statuses[1] = "1";
                        statuses[2] = "2";
                        statuses[3] = "3";
                        filter.Statuses = new string[] { "Open", "Closed - Won", "Closed - Lost", "Inactive" };
                    }
                } else {
                    // Incremental sync uses all four codes, whatever filter.Statuses holds.
                    statuses = new string[4];
                    statuses[0] = "0";
                    statuses[1] = "1";
                    statuses[2] = "2";
                    statuses[3] = "3";
                }
                InFilterCriteria statusFilterCriteria = new InFilterCriteria(fieldStatus, statuses);
                if (statusFilterCriteria != null)
                    filterList.Add(statusFilterCriteria);

                PrivateFilterCriteria privateClause = new PrivateFilterCriteria(filter.Visibility);  // build the filter based on the visibility.
                string clause = privateClause.GetClause();
                if (clause != null)
                    filterList.Add(privateClause);

                MutableEntityFieldDescriptor fieldProcess = PELTERIAActFramework.Opportunities.GetProcessFieldDescriptor();
                string[] processes = null;
                if (filter.Processes != null) {
                    processes = new string[filter.Processes.Length];
                    for (int cnt = 0; cnt < filter.Processes.Length; cnt++) {
                        processes[cnt] = filter.Processes[cnt].process;
                    }
                } else {
                    PELTERIAProcess[] pelteriaProcesses = GetPELTERIAProcessList();
                    processes = new string[pelteriaProcesses.Length];
                    for (int cnt = 0; cnt < pelteriaProcesses.Length; cnt++) {
                        processes[cnt] = pelteriaProcesses[cnt].process;
                    }
                    filter.Processes = pelteriaProcesses;
                }
                InFilterCriteria processFilterCriteria = new InFilterCriteria(fieldProcess, processes);
                if (processFilterCriteria != null)
                    filterList.Add(processFilterCriteria);

                MutableEntityFieldDescriptor fieldOwner = PELTERIAActFramework.Opportunities.GetUserFieldDescriptor();
                int cnt1 = 0;
                string[] userList = new string[filter.OpportunityUserInfoList.Count];
                foreach (string userGUID in filter.OpportunityUserInfoList.Keys) {
                    userList[cnt1] = userGUID;
                    cnt1++;
                }
                InFilterCriteria ownerFilterCriteria = new InFilterCriteria(fieldOwner, userList);
                if (ownerFilterCriteria != null)
                    filterList.Add(ownerFilterCriteria);

                // The table prefix for EDITDATE is resolved by name; for example a result of
                // TBL_OPPORTUNITY gives the field TBL_OPPORTUNITY.EDITDATE.
                String tableName = GetOpportunityTableName("EDITDATE");
                MutableEntityFieldDescriptor fieldEditDate = PELTERIAActFramework.Opportunities.GetFieldDescriptor(tableName + ".EDITDATE", true);
                DateFilterCriteria editDateFilter =
                    new DateFilterCriteria(fieldEditDate, filter.LastSyncTime, filter.CurrentSyncTime);
                // Added for full and incremental runs alike, with LastSyncTime and CurrentSyncTime
                // as its bounds.
                if (editDateFilter != null)
                    filterList.Add(editDateFilter);
               
                if (filterList.Count > 0)
                    opportunityFilter = (IFilterCriteria[])filterList.ToArray(typeof(IFilterCriteria));
            } catch (Exception exp) {
                if (exp.InnerException != null) {
                    System.Diagnostics.Debug.WriteLine("ACTSDKGateway:GetOpportunityFilter by Process: " + exp.InnerException.Message);
                }
                log.Warn("GetOpportunityFilter by process failed: " + exp.Message);
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.FullSyncCompletedWithErrors;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.DataError;
                syncError.ErrorMessage = exp.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetOpportunityFilterByProcess";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
            }
            return opportunityFilter;
        }
        #endregion

        #region Get Products
        /// <summary>
        /// Get products from the ACT database
        /// </summary>
        public override PELTERIAProduct[] GetPELTERIAProducts() {
            // Null entries in the returned list are skipped. When Act returns no list, a message
            // box is shown. Either way, null rather than an empty array is returned if nothing was
            // collected.
            ProductList products = m_actFramework.Products.GetProducts(null);
            Product product;
            ArrayList productArrayList = new ArrayList();
            if (products != null) {
                for (int i =0; i < products.Count; i++){
                    product = products[i];
                    if (product != null) {
                        productArrayList.Add(product);
                    }
                }
            }
            else
                System.Windows.Forms.MessageBox.Show("products are not available...");
            if (productArrayList.Count > 0)
                return GetPELTERIAProducts(productArrayList);
            else
                return null;
        }

        /// <summary>
        /// Get product list
        /// </summary>
        private PELTERIAProduct[] GetPELTERIAProducts(ArrayList al) {
            ArrayList pelteriaProducts = new ArrayList();
            Product product;
            PELTERIAProduct pelteriaProduct;
            // getPELTERIAProduct always returns an object, so the output has one entry per input
            // product, in the same order.
            for (int cnt = 0; cnt < al.Count; cnt++) {
                product = (Product)al[cnt];
                pelteriaProduct = getPELTERIAProduct(product);
                if (pelteriaProduct != null)
                    pelteriaProducts.Add(pelteriaProduct);
            }
            return (PELTERIAProduct[])pelteriaProducts.ToArray(typeof(PELTERIAProduct));
        }

        /// <summary>
        /// get pelteria product
        /// </summary>
        private PELTERIAProduct getPELTERIAProduct(Product product) {
            PELTERIAProduct pelteriaProduct = new PELTERIAProduct();
            // The product ID is carried as its string form; name, item number, cost and price are
            // copied unchanged.
            pelteriaProduct.productId = product.ID.ToString();
            pelteriaProduct.name = product.Name;
            pelteriaProduct.itemNumber = product.ItemNumber;
            pelteriaProduct.cost = product.Cost;
            pelteriaProduct.price = product.Price;
            return pelteriaProduct;
        }
        #endregion

        #region Get Process and Stage
        /// <summary>
        /// Get the process and its stages from the ACT database...
        /// </summary>
        public override PELTERIAProcess[] GetPELTERIAProcessList() {
            // Null processes are skipped and a null array shows a message box. Null is returned
            // only when no process was collected; otherwise the stage-filtered array is returned,
            // which may still be empty.
            Process[] processes = m_actFramework.StageManager.Processes;
            Process process;
            ArrayList processArrayList = new ArrayList();
            if (processes != null) {
                for (int i=0; i < processes.Length;i++){
                    process = processes[i];
                    if (process != null) {
                        processArrayList.Add(process);
                    }
                }
            }
            else
                System.Windows.Forms.MessageBox.Show("Processes are not available...");
            if (processArrayList.Count > 0)
                return GetPELTERIAProcessList(processArrayList);
            else
                return null;
        }


        /// <summary>
        /// Get Opportunity Processes
        /// </summary>
        private PELTERIAProcess[] GetPELTERIAProcessList(ArrayList al) {
            ArrayList pelteriaProcesses = new ArrayList();
            Process process;
            PELTERIAProcess pelteriaProcess;
            // The result can be shorter than al when processes are dropped by the stage check
            // below.
            for (int cnt = 0; cnt < al.Count; cnt++) {
                process = (Process)al[cnt];
                pelteriaProcess = getPELTERIAProcess(process);
                if (pelteriaProcess != null) {
                    if (pelteriaProcess.stages != null && pelteriaProcess.stages.Length > 0)  //Only add those processes which have stages.
                        pelteriaProcesses.Add(pelteriaProcess);
                }
            }
            return (PELTERIAProcess[])pelteriaProcesses.ToArray(typeof(PELTERIAProcess));
        }

        /// <summary>
        /// Get Stage id from stage name and process name
        /// 
        ///     Added this function to not break the interface yet retrieve stage id so as to 
        /// 	provide the same stage id as used in the pelteria...
        /// </summary>
        /// <param name="processName"></param>
        /// <param name="stageName"></param>
        private string getStageIdByName(string processName, string stageName) {
            // Returns an empty string when either the process or the stage is not found. Names are
            // compared with exact, case-sensitive equality, and the first match wins in each loop.
            // If two processes share a name, only the earlier one's stages are searched.
            string stageId = "";
            string processId = "";
            Process process = null;
            Process[] processes = m_actFramework.StageManager.Processes;
            if (processes != null) {
                for (int i=0; i<processes.Length; i++) {
                    Process proc = processes[i];
                    if (proc != null && proc.Name == processName) {
                        processId = proc.ID.ToString();
                        process = proc;
                        break;
                    }
                }
            }
            if (process != null) {
                for (int i = 0; i < process.Stages.Length; i++) {
                    Stage stage = process.Stages[i];
                    if (stage != null && stage.Name == stageName) {
                        stageId = stage.ID.ToString();
                        break;
                    }
                }
            }
            return stageId;
        }

        /// <summary>
        /// get the pelteria compatible process from the actFramework process... 
        /// </summary>
        private PELTERIAProcess getPELTERIAProcess(Process process) {
            // Empty names and descriptions are replaced by a single space, so a blank process
            // still sends a non-empty value. A null value does not equal "" and passes through
            // unchanged.
            PELTERIAProcess pelteriaProcess = new PELTERIAProcess();
            pelteriaProcess.id = process.ID.ToString();
            pelteriaProcess.process = process.Name;
            if (pelteriaProcess.process == "")
                pelteriaProcess.process = " ";
            pelteriaProcess.processDescription = process.Description;
            if (pelteriaProcess.processDescription == "")
                pelteriaProcess.processDescription = " ";
            // A process whose Stages is null gets null here and is later dropped by
            // GetPELTERIAProcessList(ArrayList).
            pelteriaProcess.stages = getPELTERIAProcessStages(process.Stages);
            // Any status other than ProcessStatus.Active counts as inactive.
            if (process.Status == ProcessStatus.Active)
                pelteriaProcess.active = true;
            else
                pelteriaProcess.active = false;
            return pelteriaProcess;
        }

        /// <summary>
        /// Returns null for a null array, otherwise an array without the null entries. Each stage
        /// keeps its own ID, its number as ordinal, its probability and the ID of the process it
        /// reports. Blank names and descriptions are replaced by a single space, as for processes.
        /// </summary>
        private PELTERIAStage[] getPELTERIAProcessStages(Stage[] stages) {
            if (stages == null) return null;
            ArrayList processStages = new ArrayList();
            PELTERIAStage processStage;
            Stage stage;
            for (int cnt = 0; cnt < stages.Length; cnt++) {
                stage = stages[cnt];
                if (stage != null) {
                    processStage = new PELTERIAStage();
                    processStage.id = stage.ID.ToString();
                    processStage.name = stage.Name;
                    if (processStage.name == "")
                        processStage.name = " ";
                    processStage.stageDescription = stage.Description;
                    if (processStage.stageDescription == "")
                        processStage.stageDescription = " ";
                    processStage.ordinal = stage.Number;
                    processStage.probability = stage.Probability;
                    processStage.processId = stage.Process.ID.ToString();
                    processStages.Add(processStage);
                }
            }
            return (PELTERIAStage[])processStages.ToArray(typeof(PELTERIAStage));
        }
        #endregion

        #region Get opportunity by Process, statuses
        /// <summary>
        /// Returns an empty array when opportunity sync is switched off and null on failure.
        /// Otherwise it returns what CreateOpportunities gives back, which is null when no
        /// opportunity qualifies. Only opportunities whose first linked contact is this contact are
        /// kept, so an opportunity shared by several contacts is emitted once, under its first
        /// contact.
        /// </summary>
        private PELTERIAOpportunity[] GetOpportunitiesForContact(Contact contact, SortCriteria[] sortCriteria, IFilterCriteria[] oppFilter,
                            DTOFilter filter, SyncLogger syncLogger, String currentUserGUID, String dbName, String pelteriaContactGUID, String pelteriaUserName, bool isSendAllData) {
            SyncError syncError = null;
            PELTERIAOpportunity[] pelteriaOpportunities = null;
            Hashtable uniqueOpportunityTable = new Hashtable();
            ArrayList uniqueOpportunityList = new ArrayList();
            int uniqueCnt = 0;
            if (!filter.SyncOpportunities) return new PELTERIAOpportunity[0];

            log.Debug("GetOpportunitiesForContact: " + contact.FullName);
            try {
                // oppFilter comes from one of the filter builders. Act applies it together with
                // the contact ID and sort criteria.
                OpportunityList actOpportunitiesByContact = PELTERIAActFramework.Opportunities.GetOpportunitiesByContact(contact.ID, sortCriteria, oppFilter);
                if (actOpportunitiesByContact != null) {
                    Opportunity opp = null;
                    ContactList contactList = null;
                    log.Debug("Opportunities returned by Act: " + actOpportunitiesByContact.Count.ToString());
                    for (int cnt = 0; cnt < actOpportunitiesByContact.Count; cnt++) {
                        opp = actOpportunitiesByContact[cnt];
                        // On an incremental run an opportunity passes when it was created or
                        // modified at or after LastSyncTime, and created or modified before
                        // CurrentSyncTime. For example, with LastSyncTime 10:00 and
                        // CurrentSyncTime 11:00, Created 09:00 with LastModified 10:30 passes:
                        // 10:30 meets the first test and 09:00 the second. Created 08:00 with
                        // LastModified 09:30 fails the first test.
                        if (!isSendAllData && !filter.IsSyncingScopeChanged) {
                            if ((opp.Created >= filter.LastSyncTime || opp.LastModified >= filter.LastSyncTime) && 
                                (opp.Created < filter.CurrentSyncTime || opp.LastModified < filter.CurrentSyncTime)) {
                                    contactList = opp.GetContacts(null);
                                    if (contactList != null && contactList.Count > 0) {
                                        // Only the first contact returned by GetContacts counts; a
                                        // match further down the list is ignored.
                                        if (contactList[0].ID.Equals(contact.ID)) {
                                            // The table keyed by opportunity ID drops repeats if
                                            // Act returns the same opportunity more than once.
                                            if (!uniqueOpportunityTable.ContainsKey(opp.ID))
                                            {
                                                uniqueOpportunityTable.Add(opp.ID, opp);
                                            }
                                        }
                                    }
                             }
                        } else {
                            // Full send or changed scope: there is no date test, only the
                            // first-contact check and the duplicate guard.
                            contactList = opp.GetContacts(null);
                            if (contactList != null && contactList.Count > 0) {
                                if (contactList[0].ID.Equals(contact.ID)) {
                                    if (!uniqueOpportunityTable.ContainsKey(opp.ID)) {
                                        uniqueOpportunityTable.Add(opp.ID, opp);
                                    }
                                }
                            }
                        }
                    }
                }
                // Copies the unique opportunities out of the Hashtable. Their order follows the
                // table's enumeration, not Act's sort order.
                foreach (Guid key in uniqueOpportunityTable.Keys) {
                    uniqueOpportunityList.Add((Opportunity)uniqueOpportunityTable[key]);
                    uniqueCnt++;
                }
                if (uniqueOpportunityList != null)
                    log.Info("Opportunities in PELTERIA: " + uniqueOpportunityList.Count.ToString());

                // The GUIDs, database name and user name are passed through so the sync log can be
                // asked whether each opportunity was recorded before.
                pelteriaOpportunities = CreateOpportunities(uniqueOpportunityList, filter, pelteriaContactGUID, currentUserGUID, dbName, syncLogger, pelteriaUserName, isSendAllData);
            } catch (Exception exp) {
                // Any failure while reading from Act is logged, and the method returns null for
                // this contact.
                System.Diagnostics.Debug.WriteLine("ACTSDKGateway:GetOpportunitiesForContact: " + exp.Message);
                log.Warn("Retrieving opportunities failed: " + exp.Message);
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.FullSyncCompletedWithErrors;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.DataError;
                syncError.ErrorMessage = exp.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetOpportunitiesForContact";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
                return null;
            }
            if (pelteriaOpportunities != null) {
                log.Debug("/GetOpportunitiesForContact: " + contact.FullName + " " + pelteriaOpportunities.Length.ToString());
            } else
                log.Debug("/GetOpportunitiesForContact: " + contact.FullName);
            return pelteriaOpportunities;
        }

        /// <summary>
        /// Builds PELTERIA opportunities from the Act list and sets each one's UpdateType.
        /// Opportunities that load as null are skipped. Null is returned for a null or empty list,
        /// or when any exception escapes, so one failure discards the whole batch.
        /// </summary>
        private PELTERIAOpportunity[] CreateOpportunities(ArrayList actOpportunitiesByProcess, DTOFilter filter,
            String pelteriaContactGUID, String currentUserGUID, String dbName, SyncLogger syncLogger, String pelteriaUserName, bool isSendAllData) {
            Opportunity opportunity;
            PELTERIAOpportunity pelteriaOpportunity;
            ArrayList opportunityArrayList = new ArrayList();
            PELTERIAOpportunity[] pelteriaOpportunities;
            SyncError syncError = null;
            try {
                if (actOpportunitiesByProcess == null || actOpportunitiesByProcess.Count == 0)
                    return null;
                bool guidExist = false;
                for (int cnt = 0; cnt < actOpportunitiesByProcess.Count; cnt++) {
                    opportunity = (Opportunity)actOpportunitiesByProcess[cnt];
                    pelteriaOpportunity = LoadPELTERIAOpportunity((Opportunity)actOpportunitiesByProcess[cnt], filter.OpportunityMappedFieldsList,
                        filter, pelteriaContactGUID, currentUserGUID, dbName, syncLogger, pelteriaUserName, isSendAllData);
                    if (pelteriaOpportunity == null) 
                        continue;
                    // A full send marks every opportunity N without consulting the sync log.
                    if (isSendAllData)
                        pelteriaOpportunity.UpdateType = "N";
                    else {
                        // Otherwise the sync log is asked how many records match this opportunity,
                        // contact, user, database and user name. Any count above zero counts as
                        // logged before, and SetUpdateType combines that with the sync window to
                        // choose the type.
                        if (syncLogger.IsOpportunityGUIDExist(pelteriaOpportunity.id, pelteriaContactGUID, currentUserGUID, dbName, pelteriaUserName) > 0)
                            guidExist = true;
                        else 
                            guidExist = false;

                        SetUpdateType(pelteriaOpportunity, filter.LastSyncTime, filter.CurrentSyncTime, guidExist);
                    }
                    opportunityArrayList.Add(pelteriaOpportunity);
                }
                pelteriaOpportunities = (PELTERIAOpportunity[])opportunityArrayList.ToArray(typeof(PELTERIAOpportunity));
            } catch (Exception exp) {
                System.Diagnostics.Debug.WriteLine("CreateOpportunities error: " + exp.Message);
                log.Warn("\tCreateOpportunities error: " + exp.Message);
                return null;
            }
            return pelteriaOpportunities;
        }

        private PELTERIAOpportunity LoadPELTERIAOpportunity(Opportunity actOpportunity, SortedList oppMappedFieldList, DTOFilter filter,
                                              String pelteriaContactGUID, String currentUserGUID, String dbName, SyncLogger syncLogger, String pelteriaUserName, bool isSendAllData) {
            // The Registry is checked first by opportunity ID. A hit is returned as is, without
            // rereading fields or products from Act; only on a miss is the opportunity built and
            // stored.
            PELTERIAOpportunity pelteriaOpportunity = Registry.getPELTERIAOpportunity(actOpportunity.ID.ToString());
            if (pelteriaOpportunity == null) {
                pelteriaOpportunity = CreatePELTERIAOpportunity(actOpportunity, oppMappedFieldList, filter, pelteriaContactGUID, currentUserGUID, dbName, syncLogger, pelteriaUserName, isSendAllData);
                Registry.addPELTERIAOpportunity(pelteriaOpportunity);
            }
            return pelteriaOpportunity;
        }

        /// <summary>
        /// Fills a property table keyed by PELTERIA field names and constructs the opportunity from
        /// it. Each mapped field is read in its own try block, so a failing field is logged and
        /// skipped while the rest continue. A failure in the fixed fields afterwards returns null.
        /// </summary>
        private PELTERIAOpportunity CreatePELTERIAOpportunity(Opportunity actOpportunity, SortedList mappedFieldsList, DTOFilter filter,
                                            String pelteriaContactGUID, String currentUserGUID, String dbName, SyncLogger syncLogger, String pelteriaUserName, bool isSendAllData) {
            String fieldValue;
            String actFieldName = "";
            Hashtable properties = new Hashtable();
            PELTERIAOpportunity pelteriaOpportunity;
            SyncError syncError = null;
            PELTERIAOpportunityProduct[] oppProducts;
            try {
                if (actOpportunity == null)
                    return null;
                log.Info("Create opportunity:" + actOpportunity.Name);

                string noteMessage = ResourceMgr.getResourceString("msg.note.truncated");
                foreach (string pelteriaFieldName in mappedFieldsList.Keys) {
                    try {
                        // Each PELTERIA field maps to a table of Act field name to data type. The
                        // loop runs to the end, so the name and type used are those of the last
                        // entry enumerated.
                        Hashtable actFieldList = (Hashtable)mappedFieldsList[pelteriaFieldName];
                        IDictionaryEnumerator dicEnumerator = ((Hashtable)actFieldList).GetEnumerator();
                        PELTERIADataType pelteriaDataType = PELTERIADataType.PELTERIA_STRING;
                        while (dicEnumerator.MoveNext()) {
                            actFieldName = (string)dicEnumerator.Key;
                            pelteriaDataType = (PELTERIADataType)dicEnumerator.Value;
                        }
                        fieldValue = GetPropertyForOpportunity(actOpportunity, actFieldName, pelteriaDataType, false);
                        // Empty values are left out of the table. Values over 255 characters are
                        // cut to their first 235 characters and followed by the truncation note
                        // and (RO); a 300-character value, for example, keeps characters 0 to 234.
                        if (fieldValue != "") {
                            if (fieldValue.Length <= 255)
                                properties.Add(pelteriaFieldName, fieldValue);
                            else
                                properties.Add(pelteriaFieldName, fieldValue.Substring(0, 235) + noteMessage + "(RO)");
                        }
                    } catch (Exception exp) {
                        log.Warn("Error retrieving opportunity field:" + exp.Message);
                        System.Diagnostics.Debug.WriteLine("ACTSDKGateway:CreatePELTERIAOpportunity: " + exp.Message);
                        syncError = SyncErrorFactory.CreateSyncError();
                        syncError.SyncStatus = SyncingStatus.FullSyncCompletedWithErrors;
                        syncError.Severity = SyncErrorSeverity.Critical;
                        syncError.Category = SyncErrorCategory.PELTERIAForceFieldError;
                        syncError.ErrorMessage = exp.Message;
                        syncError.ClassName = "ACTSDKGateway";
                        syncError.MethodName = "CreatePELTERIAOpportunity";
                        syncError.DatabaseName = CurrentDatabaseName;
                        syncError.DBUserName = CurrentUserName;
                    }
                }
                // The table prefix found for CREATEUSERNAME is also used for CREATEDATE and
                // EDITDATE.
                string tableName = GetOpportunityTableName("CREATEUSERNAME");
                properties.Add("id", actOpportunity.ID.ToString());
                // createTime is read without a null check, so a missing create date throws into
                // the outer catch and the whole opportunity becomes null.
                properties.Add("createTime", actOpportunity.Fields[tableName + ".CREATEDATE", true].ToString());
                var editDate = actOpportunity.Fields[tableName + ".EDITDATE", true];
                // A null edit date falls back to the current local time and is logged at debug
                // level, rather than failing the record.
                if (editDate != null) {
                    properties.Add("editTime", actOpportunity.Fields[tableName + ".EDITDATE", true].ToString());
                } else {
                    properties.Add("editTime", DateTime.Now.ToString());
                    string err = String.Format(ResourceMgr.getResourceString("error.invalid.etime.contact"), actOpportunity.Name);
                    System.Diagnostics.Debug.WriteLine("ACTSDKGateway:CreatePELTERIAOpportunity:" + err);
                    log.Debug("\t" + err);
                }
                // contactList is added only when Act returns a contact list for the opportunity.
                GetOpportunityContactList(actOpportunity, properties);
                properties.Add("recordManager", actOpportunity.RecordManagerID.ToString());
                properties.Add("process", actOpportunity.Stage.Process.Name);
                properties.Add("stage", actOpportunity.Stage.Name);
                properties.Add("probability", actOpportunity.Probability.ToString());
                properties.Add("openDate", actOpportunity.OpenDate.ToString());
                properties.Add("estimatedCloseDate", actOpportunity.EstimatedCloseDate.ToString());
                // The actual close date is sent only when its year is not 9999.
                if (actOpportunity.ActualCloseDate.Year != 9999)
                    properties.Add("actualCloseDate", actOpportunity.ActualCloseDate.ToString());
                // Status names are matched through ToString. Won and Lost become the labels the
                // filter builders use, Closed - Won and Closed - Lost, and any other status is
                // sent under its own name.
                if (actOpportunity.Status.ToString() == "Won")
                    properties.Add("status", "Closed - Won");
                else if (actOpportunity.Status.ToString() == "Lost")
                    properties.Add("status", "Closed - Lost");
                else
                    properties.Add("status", actOpportunity.Status.ToString());
            } catch (Exception exp) {
                log.Warn("Error creating contact:" + exp.Message);
                System.Diagnostics.Debug.WriteLine("ACTSDKGateway:CreatePELTERIAContact: " + exp.Message);
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.FullSyncCompletedWithErrors;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.ContactError;
                syncError.ErrorMessage = exp.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "CreatePELTERIAContact";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
                return null;
            }
            // Products are built outside the try block, so an exception there is not caught here.
            // It reaches CreateOpportunities, which then returns null for the whole batch.
            oppProducts = CreateOpportunityProducts(actOpportunity, properties, filter, pelteriaContactGUID, currentUserGUID, dbName, syncLogger, pelteriaUserName, isSendAllData);
            // The opportunity is constructed from the collected table first and only then given
            // its products.
            pelteriaOpportunity = new PELTERIAOpportunity(properties);
            pelteriaOpportunity.opportunityProducts = oppProducts;
            return pelteriaOpportunity;
        }

        /// <summary>
        /// Adds the string IDs of at most the first 1000 contacts under contactList. The loop still
        /// visits every contact but ignores those past index 999. A null list adds no entry, and an
        /// empty list adds an empty array.
        /// </summary>
        private void GetOpportunityContactList(Opportunity actOpportunity, Hashtable properties) {
            ArrayList contactListOfOpp = new ArrayList();
            ContactList actContactList = actOpportunity.GetContacts(null);
            if (actContactList == null) return;
            for (int i = 0; i < actContactList.Count; i++) {
                if (i < 1000) contactListOfOpp.Add(actContactList[i].ID.ToString());
            }
            properties.Add("contactList", (String[])contactListOfOpp.ToArray(typeof(String)));
        }
        #endregion
    }
}
