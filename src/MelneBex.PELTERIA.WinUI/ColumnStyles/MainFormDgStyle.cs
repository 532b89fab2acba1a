/*
 * Builds the data behind a read-only user accounts grid and a grid editor column.
 * CreateUsersAccountsDataTable adds one row per user for every database setting and keeps the
 * result in the static m_dt. CreateUserAccountsTableStyle builds the matching column styles, and
 * both calls must get the same secondary-contacts flag so the table and the style have the same
 * columns. DataGridComboBoxColumn edits a cell by laying a ComboBox over the grid's text box. It
 * records the row and source in Edit, then writes the chosen text back when the combo is left, its
 * index changes or the grid commits.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;

using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.WinUI.ColumnStyles
{
	/// <summary>
	/// Builds the user accounts data table and its grid table style.
	/// </summary>
	public sealed class MainFormDgStyle
	{
		/// <summary>
		/// This name is both the DataTable's name and the table style's MappingName, which is what
		/// ties the style to the table in the grid.
		/// </summary>
		public const string TableName = "PELTERIAUsers";
		//For accessing sync results
		public static DataTable m_dt;

		/// <summary>
		/// Columns are added in display order with ID last as the primary key. As a result, a
		/// PELTERIA user name that appears in two database settings makes the second row fail to
		/// add and produce a warning.
		/// </summary>
		public static DataTable CreateUsersAccountsDataTable(HHCDBSettings[] dbSettingsList, bool isSyncingSecondaryContactsEnabled)
		{
			DataTable dtUserAccounts = new DataTable(TableName);

			//Add table columns
			dtUserAccounts.Columns.Add(CreateTableColumn("SyncStatus", Type.GetType("System.Int32")));
			dtUserAccounts.Columns.Add(CreateTableColumn("DBName", Type.GetType("System.String")));
			dtUserAccounts.Columns.Add(CreateTableColumn("DBUserName", Type.GetType("System.String")));
			dtUserAccounts.Columns.Add(CreateTableColumn("PELTERIAUserName", Type.GetType("System.String")));
			dtUserAccounts.Columns.Add(CreateTableColumn("LastTimeSynced", Type.GetType("System.String")));
			dtUserAccounts.Columns.Add(CreateTableColumn("LastTimeDataReceived", Type.GetType("System.String")));
			dtUserAccounts.Columns.Add(CreateTableColumn("ContactsNo", Type.GetType("System.String")));
			dtUserAccounts.Columns.Add(CreateTableColumn("ActivitiesNo", Type.GetType("System.String")));
			dtUserAccounts.Columns.Add(CreateTableColumn("NHNo", Type.GetType("System.String")));
			dtUserAccounts.Columns.Add(CreateTableColumn("OpportunitiesNo", Type.GetType("System.String")));
			// This column exists only when the flag is set; AddUserInfoToTable and
			// CreateUserAccountsTableStyle test the same flag before touching it.
			if(isSyncingSecondaryContactsEnabled)
				dtUserAccounts.Columns.Add(CreateTableColumn("SecondaryContactsNo", Type.GetType("System.String")));
			dtUserAccounts.Columns.Add(CreateTableColumn("LastSyncResult", Type.GetType("System.String")));

			DataColumn colPkField = CreateTableColumn("ID", Type.GetType("System.String"));
			dtUserAccounts.Columns.Add(colPkField);

			// ID holds the PELTERIA user name, so the key is unique per user name across all
			// database settings.
			dtUserAccounts.PrimaryKey = new DataColumn[] { colPkField }; 

			//Fill table with values
			LoadTableData(dtUserAccounts, dbSettingsList, isSyncingSecondaryContactsEnabled);

			// Each call replaces the shared table, so GetSyncResult always reads the table built
			// most recently.
			m_dt = dtUserAccounts;
			return dtUserAccounts;
		}

		/// <summary>
		/// A null type leaves the DataColumn at its default string data type.
		/// </summary>
		private static DataColumn CreateTableColumn(string columnName, Type type)
		{
			DataColumn column = new DataColumn();
			if (type != null)
				column.DataType = type;
			column.ColumnName = columnName;
			return column;
		}

		/// <summary>
		/// Walks every database setting and each user in its UserList. An empty settings array or
		/// empty user lists leave the table with no rows.
		/// </summary>
		private static void LoadTableData(DataTable dtUserAccounts, HHCDBSettings[] dbSettingsList, bool isSyncingSecondaryContactsEnabled)
		{
			HHCDBSettings dbSetting;
            
			PELTERIAUser[] userList = new PELTERIAUser[0];
            
			// On a freshly created table this removes nothing; it matters only when a populated
			// table is passed in.
			dtUserAccounts.Clear();

			for(int i = 0; i < dbSettingsList.Length; i++)
			{
				dbSetting = (HHCDBSettings)dbSettingsList[i]; 
				userList = dbSetting.UserList;

				for(int j = 0; j < userList.Length; j++)
				{
					PELTERIAUser user = (PELTERIAUser)userList[j]; 

					// Each row records the database name of the setting that owns the user.
					AddUserInfoToTable(dtUserAccounts, user, dbSetting.CurrentDatabase, isSyncingSecondaryContactsEnabled); 
				} 
			}
		}
        
		/// <summary>
		/// Builds one row from a user and adds it. Any failure, including a duplicate key, is
		/// reported as a warning and the row is skipped, so loading continues with the next user.
		/// </summary>
		private static void AddUserInfoToTable(DataTable dt, PELTERIAUser pelteriaUser, string currentDatabase, bool isSyncingSecondaryContactsEnabled)
		{
			try
			{
				DataRow dr = dt.NewRow();

				// The status code combines two flags. Without purchased security it is 0 or 1, and
				// with it 17 or 18, with SyncON adding one; for example, security purchased and
				// sync off gives 17.
				if(pelteriaUser.SecurityPurchased)
					dr["SyncStatus"] = (pelteriaUser.SyncON ? 18 : 17);
				else
					dr["SyncStatus"] = (pelteriaUser.SyncON ? 1 : 0);
 
				dr["DBName"] = currentDatabase; 
				dr["DBUserName"] = pelteriaUser.DBUserName;
				dr["PELTERIAUserName"] = pelteriaUser.PELTERIAUserName;
				// Dates that fail GlobalUtils.IsDateSet are shown as the localized not-set text
				// rather than a date string.
				if (MelneBex.PELTERIA.Shared.GlobalUtils.IsDateSet(pelteriaUser.LastTimeSync))
					dr["LastTimeSynced"] = pelteriaUser.LastTimeSync.ToString();
				else 
					dr["LastTimeSynced"] = WinUIUtils.getResourceString("text.notset"); 
 
				if (MelneBex.PELTERIA.Shared.GlobalUtils.IsDateSet(pelteriaUser.LastTimeDataReceived))
					dr["LastTimeDataReceived"] = pelteriaUser.LastTimeDataReceived.ToString();
				else 
					dr["LastTimeDataReceived"] = WinUIUtils.getResourceString("text.notset"); 
 
				// Counts are stored as "sent/received" text; for example, 12 contacts sent and 3
				// received gives "12/3".
				dr["ContactsNo"] = pelteriaUser.ContactsSent + "/" + pelteriaUser.ContactsReceived;
				dr["ActivitiesNo"] = pelteriaUser.ActivitiesSent + "/" + pelteriaUser.ActivitiesReceived;
				dr["NHNo"] = pelteriaUser.NHSent + "/" + pelteriaUser.NHReceived;
				dr["OpportunitiesNo"] = pelteriaUser.OpportunitiesSent + "/" + pelteriaUser.OpportunitiesReceived;
				if(isSyncingSecondaryContactsEnabled)
					dr["SecondaryContactsNo"] = pelteriaUser.SecondaryContactsSent + "/" + pelteriaUser.SecondaryContactsReceived;
				dr["LastSyncResult"] = pelteriaUser.LastTimeSyncedStatus;
 
				// The "Id" lookup reaches the "ID" column, because DataRow column lookup falls
				// back to a case-insensitive match.
				dr["Id"] = pelteriaUser.PELTERIAUserName;
				// Rows.Add enforces the primary key and throws on a duplicate user name, which the
				// catch below turns into a warning.
				dt.Rows.Add(dr);
			}
			catch (Exception e)
			{
				GlobalUtils.Message("addUserInfoToSyncDisplayTable: " + e.Message, MessageBoxIcon.Warning);
			} 
		}

		/// <summary>
		/// Builds column styles in the same order and with the same optional column as
		/// CreateUsersAccountsDataTable. Every column is read-only, and widths are in pixels.
		/// </summary>
		public static DataGridTableStyle CreateUserAccountsTableStyle(bool isSyncingSecondaryContactsEnabled)
		{
			string headerStatus = WinUIUtils.getResourceString("sync.header.syncstatus");
			string headerDBName = WinUIUtils.getResourceString("text.dbname");
			string headerDBUserName = WinUIUtils.getResourceString("text.act.user.name");
			string headerPELTERIAUserName = WinUIUtils.getResourceString("text.pelteria.user.name");
			string headerLastTimeSynced = WinUIUtils.getResourceString("sync.header.time.sent");
			string headerLastTimeDataReceived = WinUIUtils.getResourceString("sync.header.time.received");
			string headerContacts = WinUIUtils.getResourceString("sync.header.contacts");
			string headerActivities = WinUIUtils.getResourceString("sync.header.activities");
			string headerNH = WinUIUtils.getResourceString("sync.header.nh");
			string headerOpportunities = WinUIUtils.getResourceString("sync.header.opportunities");
			string headerSecondaryContacts = WinUIUtils.getResourceString("sync.header.secondarycontacts");
			string headerLastSyncResult = WinUIUtils.getResourceString("sync.header.syncresult");


			// A fresh style is built per call, so it can be added to a grid's TableStyles without
			// sharing column styles with another grid.
			DataGridTableStyle dgTableStyUserAccounts = new DataGridTableStyle();
			
			dgTableStyUserAccounts.GridColumnStyles.Add(CreateGridColumn(true, "SyncStatus", headerStatus, 70));
			dgTableStyUserAccounts.GridColumnStyles.Add(CreateGridColumn(false, "DBName", headerDBName, 120));
			dgTableStyUserAccounts.GridColumnStyles.Add(CreateGridColumn(false, "DBUserName", headerDBUserName, 120));
			dgTableStyUserAccounts.GridColumnStyles.Add(CreateGridColumn(false, "PELTERIAUserName", headerPELTERIAUserName, 120));
			dgTableStyUserAccounts.GridColumnStyles.Add(CreateGridColumn(false, "LastTimeSynced", headerLastTimeSynced, 120));
			dgTableStyUserAccounts.GridColumnStyles.Add(CreateGridColumn(false, "LastTimeDataReceived", headerLastTimeDataReceived, 120));
			dgTableStyUserAccounts.GridColumnStyles.Add(CreateGridColumn(false, "ContactsNo", headerContacts, 120));
			dgTableStyUserAccounts.GridColumnStyles.Add(CreateGridColumn(false, "ActivitiesNo", headerActivities, 120));
			dgTableStyUserAccounts.GridColumnStyles.Add(CreateGridColumn(false, "NHNo", headerNH, 120));
			dgTableStyUserAccounts.GridColumnStyles.Add(CreateGridColumn(false, "OpportunitiesNo", headerOpportunities, 120));
			if(isSyncingSecondaryContactsEnabled)
				dgTableStyUserAccounts.GridColumnStyles.Add(CreateGridColumn(false, "SecondaryContactsNo", headerSecondaryContacts, 120));
			dgTableStyUserAccounts.GridColumnStyles.Add(CreateGridColumn(false, "LastSyncResult", headerLastSyncResult, 100));
		
			dgTableStyUserAccounts.HeaderForeColor = SystemColors.ControlText;
			// The grid applies this style only to a bound table whose name equals TableName.
			dgTableStyUserAccounts.MappingName = TableName;
			dgTableStyUserAccounts.RowHeadersVisible = false;
			dgTableStyUserAccounts.AlternatingBackColor = Color.LemonChiffon;
			dgTableStyUserAccounts.ReadOnly = true;
			
			return dgTableStyUserAccounts;   
		}

		/// <summary>
		/// SyncStatus gets a SyncStatusDataGridColumn, and every other column gets a
		/// FormattableTextBoxColumn. Alignment starts centred, becomes right for the count columns
		/// and left for the text columns, while the two date columns stay centred.
		/// </summary>
		private static DataGridColumnStyle CreateGridColumn(bool isIconColumn, string mappingName, string headerText, int colWidth)
		{
			DataGridColumnStyle column = null;

			if (isIconColumn)
			{
				column = new SyncStatusDataGridColumn();
			}
			else
			{
				column = new FormattableTextBoxColumn();
			}

			column.MappingName = mappingName;
			column.HeaderText = headerText;
			// NullText is set to the header, so an empty cell drawn by the default painting shows
			// the column title.
			column.NullText = headerText;
			column.Width = colWidth;	//Bug #739
			column.ReadOnly = true;

			// The casts in these branches rely on only the SyncStatus column being an icon column,
			// since none of these mapping names is SyncStatus.
			if(column.MappingName.Equals("LastTimeSynced") || column.MappingName.Equals("LastTimeDataReceived"))
			{
				((FormattableTextBoxColumn)column).Format="d"; 
				((FormattableTextBoxColumn)column).SetCellFormat += new FormatCellEventHandler(SetCellFormat);
			}
 
			column.Alignment = HorizontalAlignment.Center;

			if(column.MappingName.Equals("ContactsNo") || column.MappingName.Equals("ActivitiesNo") || column.MappingName.Equals("NHNo")  
				|| column.MappingName.Equals("OpportunitiesNo") || column.MappingName.Equals("SecondaryContactsNo"))
			{
				// Count columns hold "sent/received" text; right alignment lines those values up
				// on their right edge.
				column.Alignment = HorizontalAlignment.Right;
				((FormattableTextBoxColumn)column).SetCellFormat += new FormatCellEventHandler(SetCellFormat);
			}

			if(column.MappingName.Equals("DBName") || column.MappingName.Equals("PELTERIAUserName") || column.MappingName.Equals("LastSyncResult") || column.MappingName.Equals("DBUserName"))
			{
				column.Alignment = HorizontalAlignment.Left;
				((FormattableTextBoxColumn)column).SetCellFormat += new FormatCellEventHandler(SetCellFormat);
			}

			column.ReadOnly = true;

			return column;   
		}

		/// <summary>
		/// Leaves the event args unchanged, so what Paint draws for these columns follows the
		/// defaults of DataGridFormatCellEventArgs.
		/// </summary>
		private static void SetCellFormat(object sender, DataGridFormatCellEventArgs e)
		{
		}

        /// <summary>
        /// Reads LastSyncResult by row index in m_dt's default view, so the index follows the
        /// view's current sort and filter. CreateUsersAccountsDataTable must have run first.
        /// </summary>
        private static string GetSyncResult(int row)
		{
			string strResult = "";
			
			DataView dv = m_dt.DefaultView;
			strResult = dv[row]["LastSyncResult"].ToString();

			return strResult;
		}
    }

    /// <summary>
    /// Grid column that edits through a ComboBox shown over the column's own text box. Every bound
    /// row must be a DTOUserProfileInfo, because the handlers cast the current item to that type.
    /// </summary>
    public class DataGridComboBoxColumn : DataGridTextBoxColumn
    {
        /// <summary>
        /// Raised without a null check in Edit and ComboStartEditing, so a subscriber must be
        /// attached before editing begins; otherwise the call throws and the catch ends that method
        /// early.
        /// </summary>
        public event DataGridComboBoxDataChangedEventHandler DataGridComboBoxDataChanged;

        /// <summary>
        /// Public so the owner can fill the profile names the combo offers.
        /// </summary>
        public System.Windows.Forms.ComboBox ColumnComboBox = null;

        /// <summary>
        /// Row index and source are captured in Edit and used later by LeaveComboBox to write the
        /// value back.
        /// </summary>
        private int _rowNum;
        private CurrencyManager _source = null;
        /// <summary>
        /// Set when editing starts and cleared after a write-back; while false, LeaveComboBox and
        /// Commit write nothing.
        /// </summary>
        private bool _isEditing = false;
        /// <summary>
        /// Combo text at the moment Edit showed the combo.
        /// </summary>
        public string strComboBoxOldText = "";

        /// <summary>
        /// Supplies the sync profiles list that getAccountTypeNameFromProfile searches.
        /// </summary>
        private DTOMultipleUsersWizardData m_dtoMultipleUsersWizardData;
		

        public DataGridComboBoxColumn(DTOMultipleUsersWizardData dtoMultipleUsersWizardData)
        {
            this.ColumnComboBox = new System.Windows.Forms.ComboBox();
            // Both losing focus and an index change run LeaveComboBox, so a new selection is
            // written to the cell at once.
            this.ColumnComboBox.Leave += new System.EventHandler(this.LeaveComboBox);
            this.ColumnComboBox.SelectionChangeCommitted += new System.EventHandler(this.ComboStartEditing);
            this.ColumnComboBox.SelectedIndexChanged += new System.EventHandler(this.LeaveComboBox);
            m_dtoMultipleUsersWizardData = dtoMultipleUsersWizardData;
        }

        /// <summary>
        /// On a user-committed selection, marks the row as using its own settings and flags
        /// editing. It then tells the grid the cell is being edited so the grid later calls Commit.
        /// </summary>
        private void ComboStartEditing(object sender, System.EventArgs e)
        {
            try
            {
                DataGridComboBoxDataChanged(); // clear the textbox in the dataGrid so that the settings are not saved at the next save operation
                if (_source != null)
                { // need to setup that we are going to user defined settings and not the default settings that come from the server
                    ((DTOUserProfileInfo)_source.Current).DefaultSettings = false;
                }
                this._isEditing = true; // fire the leave validation event in the datagrid
                this.ColumnStartedEditing((Control)sender);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("ComboStartEditing:" + ex.Message);
            }
        }

        /// <summary>
        /// Only while editing, checks whether the chosen profile's account type matches the row's.
        /// On a mismatch it warns and clears the cell; otherwise it stores the combo text. In every
        /// case the combo is hidden at the end.
        /// </summary>
        private void LeaveComboBox(object sender, System.EventArgs e)
        {
            try
            {
                if (this._isEditing)
                { // if we are not in edit mode, do not put back the textbox in the grid in editing mode
                    // check is another profile name is chosen and reset the value if is the case
                    if (ColumnComboBox.Text != "")
                    {
                        AccountTypeName accountTypeName = this.getAccountTypeNameFromProfile(ColumnComboBox.Text);
                        // For example, picking a profile whose account type is WMPro on a row
                        // whose type is BBBasic shows the warning.
                        if (!accountTypeName.Equals(((DTOUserProfileInfo)_source.Current).AccountTypeName))
                        {
                            // The box has only an OK button, so clearing the cell is the normal
                            // outcome of a mismatch.
                            DialogResult dlgResult = MessageBox.Show(String.Format(Shared.Resources.ResourceMgr.getResourceString("warn.profiles.comboselection"), getAccountTypeSelectionText(((DTOUserProfileInfo)_source.Current).AccountTypeName), getAccountTypeSelectionText(accountTypeName)), 
																						"MelneBex - Classic", 
																						MessageBoxButtons.OK, 
																						MessageBoxIcon.Warning);
                            if (dlgResult == DialogResult.OK)
                            {
                                this.SetColumnValueAtRow(_source, _rowNum, "");
                                this._isEditing = false;
                                this.Invalidate();
                                return;
                            }
                        }
                    }
                    // Reached when the types match or the text is empty; the row keeps the
                    // selected profile name.
                    this.SetColumnValueAtRow(_source, _rowNum, ColumnComboBox.Text);
                    this._isEditing = false;
                    this.Invalidate();
                }
                ColumnComboBox.Hide();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("LeaveComboBox:" + ex.Message);
            }
        }

        /// <summary>
        /// Maps an account type to its localized display text. Any type not listed, such as BBPro,
        /// falls back to the Android text.
        /// </summary>
        private string getAccountTypeSelectionText(AccountTypeName accType)
        {
            if (accType.Equals(AccountTypeName.BBWebAccess))
                return WinUIUtils.getResourceString("text.bb.entry");
            else if (accType.Equals(AccountTypeName.BBBasic))
                return WinUIUtils.getResourceString("text.bb.basic");
            else if (accType.Equals(AccountTypeName.WM))
                return WinUIUtils.getResourceString("text.wm.entry");
            else if (accType.Equals(AccountTypeName.WMBasic))
                return WinUIUtils.getResourceString("text.wm.basic");
            else if (accType.Equals(AccountTypeName.WMPro))
                return WinUIUtils.getResourceString("text.wm.pro");
            else if (accType.Equals(AccountTypeName.IPhone))
                return WinUIUtils.getResourceString("text.iPhone.entry");
            else if (accType.Equals(AccountTypeName.IPhoneBasic))
                return WinUIUtils.getResourceString("text.iPhone.basic");
            else if (accType.Equals(AccountTypeName.IPhonePro))
                return WinUIUtils.getResourceString("text.iPhone.pro");
            else if (accType.Equals(AccountTypeName.Android)) 
                return WinUIUtils.getResourceString("text.android"); 
            else if (accType.Equals(AccountTypeName.AndroidBasic))
                return WinUIUtils.getResourceString("text.android.basic");
            else if (accType.Equals(AccountTypeName.IPad)) 
                return WinUIUtils.getResourceString("text.iPad"); 
            else if (accType.Equals(AccountTypeName.IPadBasic)) 
                return WinUIUtils.getResourceString("text.iPad.basic"); 
            else if (accType.Equals(AccountTypeName.PlayBook)) 
                return WinUIUtils.getResourceString("text.playbook"); 
            else if (accType.Equals(AccountTypeName.BBQNXWebAccess))
                return WinUIUtils.getResourceString("text.bb.qnx");
            else
                return WinUIUtils.getResourceString("text.android");

        }

        /// <summary>
        /// Marks the row as using its own settings, then lets the base class position its text box.
        /// The combo then takes over that text box's parent, location and width, so base.Edit must
        /// run first.
        /// </summary>
        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
        {
            try
            {
                DataGridComboBoxDataChanged(); // clear the textbox in the dataGrid so that the settings are not saved at the next save operation
                if (source != null)
                { // need to setup that we are going to user defined settings and not the default settings that come from the server
                    ((DTOUserProfileInfo)source.Current).DefaultSettings = false;
                }
                this._isEditing = true;
                base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
                // Stored after base.Edit so the leave and commit handlers write to the row now
                // being edited.
                this._rowNum = rowNum;
                this._source = source;
                ColumnComboBox.Parent = TextBox.Parent;
                ColumnComboBox.Location = TextBox.Location;
                // Only the width is copied; the combo keeps its own height.
                ColumnComboBox.Size = new Size(TextBox.Size.Width, ColumnComboBox.Size.Height);
                TextBox.Visible = false;
                ColumnComboBox.Visible = true;
                ColumnComboBox.BringToFront();
                ColumnComboBox.Focus();
                strComboBoxOldText = ColumnComboBox.Text;
            }
            catch (Exception ex)
            {
                MessageBox.Show("DataGridComboBoxColumn edit: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the combo text only if an edit is still pending, and always returns true so the
        /// grid accepts the commit.
        /// </summary>
        protected override bool Commit(System.Windows.Forms.CurrencyManager dataSource, int rowNum)
        {
            if (this._isEditing)
            {
                this._isEditing = false;
                this.SetColumnValueAtRow(dataSource, rowNum, ColumnComboBox.Text);
            }
            return true;
        }

        /// <summary>
        /// Clears the cell of the source's current position, not the stored row, when that row does
        /// not use default settings. It does nothing before the first Edit.
        /// </summary>
        public void SetDefaultSettingsText()
        {
            if (_source != null)
            { // need to setup that we are going to user defined settings and not the default settings that come from the server
                if (!((DTOUserProfileInfo)_source.Current).DefaultSettings) this.SetColumnValueAtRow(_source, _source.Position, "");
            }
        }

        /// <summary>
        /// Linear, exact-name search that returns the account type of the first matching profile. A
        /// missing or empty list, or no match, returns BBPro.
        /// </summary>
        private AccountTypeName getAccountTypeNameFromProfile(string profileName)
        {
            if (m_dtoMultipleUsersWizardData.CurrentDBSetting.SyncProfilesList != null && m_dtoMultipleUsersWizardData.CurrentDBSetting.SyncProfilesList.Count > 0)
            {
                for (int i = 0; i < m_dtoMultipleUsersWizardData.CurrentDBSetting.SyncProfilesList.Count; i++)
                {
                    if (profileName == m_dtoMultipleUsersWizardData.CurrentDBSetting.SyncProfilesList[i].Name)
                    {
                        return m_dtoMultipleUsersWizardData.CurrentDBSetting.SyncProfilesList[i].AccountTypeName;
                    }
                }
            }
            return AccountTypeName.BBPro;
        }
    }
}
