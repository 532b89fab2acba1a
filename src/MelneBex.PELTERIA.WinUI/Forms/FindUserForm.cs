/*
 * Runs a modal dialog that searches a user DataTable, supplied through the constructor, and
 * reports which row the user picked. Search filters the table with a "contains" match on
 * PELTERIAUserName or DBUserName and fills lvResults with one row per match. OK, SaveFormData or a
 * double-click turn the selected row into a position in the table's Rows, stored in
 * SelectedUserIndex, with the chosen name left in pelteriaUserName. Buttons are enabled or
 * disabled by command update handlers rather than by event code.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using MelneBex.Logging;

using MelneBex.CommandManagement;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.WinUI.BaseForms;

namespace MelneBex.PELTERIA.WinUI.Forms
{
    /// <summary>
    /// Summary description for FindUsers.
    /// </summary>
    public class FindUserForm : BaseDialogForm
    {
        private ILogger log = LogManager.GetLogger("MUP");

        #region WinForm Designer Locals

        internal ColumnHeader ColumnHeader1;
        internal ColumnHeader ColumnHeader3;
        internal ListView lvResults;
        internal ColumnHeader ColumnHeader2;
        internal Label lblFindWhat;
        internal TextBox txtQuery;
        private Button btnSearch;
        private Label lblFindDescription;
        private DataTable m_dtUsers;
        public int SelectedUserIndex = 0;
        public string pelteriaUserName;
        #endregion
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region User Defined Methods

        #region BaseDialogForm Required

        /// <summary>
        /// Each command pairs an execute handler with an update handler that sets Enabled.
        /// CommandInstances binds the command to its button, and btnOKNext comes from
        /// BaseDialogForm.
        /// </summary>
        protected override void InitializeCommandManager()
        {
            //Add Commands to collection
            CommandManager.Commands.Add(new Command("Search", new Command.ExecuteHandler(OnCommandSearch), new Command.UpdateHandler(UpdateCommandSearch)));
            CommandManager.Commands.Add(new Command("OK", new Command.ExecuteHandler(OnCommandOK), new Command.UpdateHandler(UpdateCommandOK)));


            //Add Command Instance Controls
            CommandManager.Commands["Search"].CommandInstances.Add(new object[] { btnSearch });
            CommandManager.Commands["OK"].CommandInstances.Add(new object[] { btnOKNext });
        }

        protected override bool ValidateFormData()
        {
            return true;
        }

        protected override void SaveFormData()
        {
            SelectedUserIndex = GetSelectedUserIndex();
        }

        #endregion

        #region Constructor

        public FindUserForm()
        {
            InitializeComponent();
            InitializeCommandManager();
        }

        /// <summary>
        /// m_dtUsers is assigned after the commands are wired; that is fine because the handlers
        /// read it only when they run.
        /// </summary>
        public FindUserForm(DataTable dtUsers)
        {
            InitializeComponent();
            InitializeCommandManager();
            m_dtUsers = dtUsers;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		#endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindUserForm));
            this.ColumnHeader1 = new ColumnHeader();
            this.ColumnHeader3 = new ColumnHeader();
            this.lvResults = new ListView();
            this.ColumnHeader2 = new ColumnHeader();
            this.lblFindWhat = new Label();
            this.txtQuery = new TextBox();
            this.btnSearch = new Button();
            this.lblFindDescription = new Label();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            resources.ApplyResources(this.pnlButtons, "pnlButtons");
            // 
            // btnOKNext
            // 
            resources.ApplyResources(this.btnOKNext, "btnOKNext");
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            // 
            // ColumnHeader1
            // 
            resources.ApplyResources(this.ColumnHeader1, "ColumnHeader1");
            // 
            // ColumnHeader3
            // 
            resources.ApplyResources(this.ColumnHeader3, "ColumnHeader3");
            // 
            // lvResults
            // 
            resources.ApplyResources(this.lvResults, "lvResults");
            this.lvResults.Columns.AddRange(new ColumnHeader[] {
                this.ColumnHeader1,
                this.ColumnHeader2,
                this.ColumnHeader3});
            this.lvResults.FullRowSelect = true;
            this.lvResults.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.lvResults.HideSelection = false;
            this.lvResults.MultiSelect = false;
            this.lvResults.Name = "lvResults";
            this.lvResults.UseCompatibleStateImageBehavior = false;
            this.lvResults.View = View.Details;
            this.lvResults.DoubleClick += new EventHandler(this.lvResults_DoubleClick);
            // 
            // ColumnHeader2
            // 
            resources.ApplyResources(this.ColumnHeader2, "ColumnHeader2");
            // 
            // lblFindWhat
            // 
            resources.ApplyResources(this.lblFindWhat, "lblFindWhat");
            this.lblFindWhat.Name = "lblFindWhat";
            // 
            // txtQuery
            // 
            resources.ApplyResources(this.txtQuery, "txtQuery");
            this.txtQuery.Name = "txtQuery";
            this.txtQuery.Validating += new System.ComponentModel.CancelEventHandler(this.OnQuery_Validating);
            // 
            // btnSearch
            // 
            resources.ApplyResources(this.btnSearch, "btnSearch");
            this.btnSearch.Name = "btnSearch";
            // 
            // lblFindDescription
            // 
            this.lblFindDescription.FlatStyle = FlatStyle.System;
            resources.ApplyResources(this.lblFindDescription, "lblFindDescription");
            this.lblFindDescription.Name = "lblFindDescription";
            // 
            // FindUserForm
            // 
            this.AcceptButton = this.btnSearch;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lblFindDescription);
            this.Controls.Add(this.txtQuery);
            this.Controls.Add(this.btnSearch);
            this.Controls.Add(this.lvResults);
            this.Controls.Add(this.lblFindWhat);
            this.Name = "FindUserForm";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Controls.SetChildIndex(this.lblFindWhat, 0);
            this.Controls.SetChildIndex(this.lvResults, 0);
            this.Controls.SetChildIndex(this.btnSearch, 0);
            this.Controls.SetChildIndex(this.txtQuery, 0);
            this.Controls.SetChildIndex(this.lblFindDescription, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

		#region Form Events
		
		private void lvResults_DoubleClick(object sender, EventArgs e)
		{
			// Ignores a double-click when nothing is selected or when the selected row has an
			// empty first column. The "no results" placeholder row has an empty first column, so
			// it cannot be chosen.
			if (lvResults.SelectedItems.Count == 0 || lvResults.SelectedItems[0].SubItems[0].Text == string.Empty)
				return;
			this.DialogResult = DialogResult.OK;
			this.Close();
			SelectedUserIndex = GetSelectedUserIndex();
		}

		/// <summary>
		/// Get a valid users selection
		/// </summary>
		/// <returns></returns>
		private int GetSelectedUserIndex()
		{
			// With no selection, the previous SelectedUserIndex is returned unchanged; it starts
			// at 0.
			if(lvResults.SelectedItems.Count > 0)
			{
				try
				{
					if(lvResults.SelectedItems[0].SubItems[0].Text == string.Empty)
						return SelectedUserIndex;

					pelteriaUserName = lvResults.SelectedItems[0].SubItems[0].Text;

					// Single quotes are doubled so the filter stays well formed. For example,
					// O'Neil becomes PELTERIAUserName = 'O''Neil'.
					string filter = string.Format("PELTERIAUserName = '{0}'", EscapeFilterValue(pelteriaUserName));

					DataRow [] drSelectedUsers = m_dtUsers.Select(filter);
					DataRow drSelected = null;
					if(drSelectedUsers == null || drSelectedUsers.Length == 0)
					{
						log.Warn("User not found in datatable: " + pelteriaUserName);
						// When no row matches, the index is set to 1 and drSelected stays null, so
						// the scan below is skipped.
						SelectedUserIndex = 1;
					}
					else
						drSelected = drSelectedUsers[0];
					
					if(drSelected != null)
					{
						// Scans every row and compares the column values with == on object. It
						// keeps the last position i that compares equal.
						for (int i=0;i<m_dtUsers.Rows.Count;i++)
						{
							DataRow drTemp = m_dtUsers.Rows[i];
							if( drTemp["PELTERIAUserName"] == drSelected["PELTERIAUserName"])
								SelectedUserIndex = i;
						}
					}
				}
				catch(Exception oex)
				{
	                // Any exception is logged only, and whatever SelectedUserIndex held is
	                // returned.
	                log.Error(oex.Message, oex);
				}
			}

			return SelectedUserIndex;
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			txtQuery.Select();
		}

		#endregion

		#region User Defined Methods

        /// <summary>
        /// Check for the presence of invalid characters
        /// </summary>
        public bool IsValidEntry(string strToCheck)
        {
			// Any character outside letters, digits, @, dot, underscore and hyphen fails the
			// check. For example, "a.b@c" passes and "a b" fails because of the space. An empty
			// string passes.
			Regex r = new Regex("[^a-zA-Z0-9@._-]");
            if (r.IsMatch(strToCheck))
                return false;
            else
                return true;
        }

        private static string EscapeFilterValue(string value)
        {
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Prepares text for a LIKE pattern in DataTable.Select.
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                // Wildcard and bracket characters are wrapped in brackets so they match literally,
                // and quotes are doubled. For example, 50% becomes 50[%], giving the pattern
                // '%50[%]%'.
                if (c == '*' || c == '%' || c == '[' || c == ']')
                    sb.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        #endregion

        #endregion

        #region Command Handlers

        private void OnCommandSearch(Command cmd)
        {
            // A blank or whitespace-only query does nothing and leaves the previous results in the
            // list.
            if (txtQuery.Text.Trim() == System.String.Empty)
                return;

            lvResults.Items.Clear();
            try
            {
                string PELTERIAUserNameFilter = "";
				string DBUserNameFilter = "";
				string filter = "";

				string query = EscapeLikeValue(txtQuery.Text);
				// Surrounding the query with % makes a substring match. The two column tests are
				// joined with OR below, so a hit in either column lists the row.
				DBUserNameFilter = string.Format("DBUserName  LIKE '%{0}%'", query);
				PELTERIAUserNameFilter = string.Format("PELTERIAUserName LIKE '%{0}%'", query);

                filter = DBUserNameFilter + " OR " + PELTERIAUserNameFilter;

				DataRow[] rows = m_dtUsers.Select(filter);

				foreach(DataRow dr in rows)
                {
                    // Each column is cast to string, so a DBNull value throws. That exception is
                    // caught below, shown to the user and logged.
                    ListViewItem lvItem = new ListViewItem(new string[] { (string)dr["PELTERIAUserName"],
																					(string)dr["DBUserName"],
																					(string)dr["DBName"]});
                    lvResults.Items.Add(lvItem);
                }

                if (lvResults.Items.Count == 0)
                {
					// When nothing matches, one placeholder row is shown with an empty first
					// column and a resource message in the second.
					ListViewItem lvItem = new ListViewItem(new string[] { string.Empty,
                                                                            WinUIUtils.getResourceString("findusers.search"),
                                                                            string.Empty});
                    lvResults.Items.Add(lvItem);
                }
            }
			catch(Exception oex)
			{
                GlobalUtils.Message(oex.Message, MessageBoxIcon.Error);
                log.Error(oex.Message, oex);
			}
        }

        protected override void OnCommandOK(Command cmd)
        {
			// set out variables for callers info
            SelectedUserIndex = GetSelectedUserIndex();
        }
        
        #endregion

		#region Update UI

        private void UpdateCommandSearch(Command cmd)
        {
            // Unlike the search itself, whitespace-only text still enables the Search button.
            cmd.Enabled = !txtQuery.Text.Equals("");
        }
       
        protected override void UpdateCommandOK(Command cmd)
        {
            // OK is enabled only for a real result row, not for the placeholder row with an empty
            // first column.
            if (lvResults.SelectedItems.Count > 0 && lvResults.SelectedItems[0].SubItems[0].Text != string.Empty)
                cmd.Enabled = true;
            else
                cmd.Enabled = false;

            // The update handler also clears the results whenever the query box is empty.
            if (txtQuery.Text.Equals(""))
                lvResults.Items.Clear();
        }
		#endregion

		#region Input Data
        
        private void OnQuery_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Setting Cancel keeps focus in the query box until its text passes IsValidEntry.
            if (!IsValidEntry(txtQuery.Text))
            {
                GlobalUtils.Message(WinUIUtils.getResourceString("findusers.validate"), MessageBoxIcon.Warning);
                e.Cancel = true;
            }
        }
		#endregion
    }
}
