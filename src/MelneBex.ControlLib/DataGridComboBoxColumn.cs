/*
 * Replaces a DataGrid column's text box with a ComboBox that maps a DTOFieldInfo row to one of its
 * allowed database fields. Edit places the combo over the cell and fills it from the row's mapped
 * options, leaving out fields already mapped by other rows and fields the current user has no
 * access to. When the user commits a selection, ComboStartEditing may ask for confirmation, copies
 * the chosen field's details into the row's DTOFieldInfo and raises DataGridComboBoxDataChanged.
 * Leaving the combo or committing the cell writes the combo text back to the column.
 * DTODatagridComboBox carries the grid, field table, user and message settings these steps share,
 * and ComboMapOptionsDataSource supplies each list entry's shown and stored names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;
using MelneBex.PELTERIA.DomainModel;

namespace MelneBex.ControlLib
{
    /// <summary>
    /// Summary description for DataGridComboBoxColumn.
    /// </summary>
    public class DataGridComboBoxColumn : DataGridTextBoxColumn
    {
        #region Class Attributes
        public ComboBox ColumnComboBox = null;
        /// <summary>
        /// Edit records _source and _rowNum so that LeaveComboBox can write the combo text back to
        /// the row being edited.
        /// </summary>
        private CurrencyManager _source = null;
        private int _rowNum;
        /// <summary>
        /// True from a committed selection until LeaveComboBox or Commit writes the text back.
        /// Neither writes anything while it is false.
        /// </summary>
        private bool _isEditing = false;
        private DialogResult result;
        MessageBoxButtons buttons = MessageBoxButtons.OKCancel;
        /// <summary>
        /// Once the warning is confirmed, later selection changes in this column are not prompted
        /// again.
        /// </summary>
        private bool isMappingContinued = false;
        #endregion

        /// <summary>
        /// for checking data change
        /// </summary>
        public event DataGridComboBoxDataChangedEventHandler DataGridComboBoxDataChanged;

        DTODatagridComboBox dtoDatagridComboBox;
        public DataGridComboBoxColumn(DTODatagridComboBox dtoDatagridComboBox)
        {

            ColumnComboBox = new ComboBox();
            ColumnComboBox.Leave += new EventHandler(LeaveComboBox);

            ColumnComboBox.SelectionChangeCommitted +=
                new EventHandler(ComboStartEditing);

            this.dtoDatagridComboBox = dtoDatagridComboBox;
        }

        /// <summary>
        /// The combo text as it stood right after Edit loaded it. ComboStartEditing compares
        /// against it to detect a real change, and restores it on Cancel.
        /// </summary>
        string strComboBoxOldText = "";
        private void ComboStartEditing(object sender, EventArgs e)
        {
            try
            {

                _isEditing = true;
                string doNotMap = ResourceUtils.getDoNotMapString();

                // Informs the grid that editing has begun in this cell.
                base.ColumnStartedEditing((Control)sender);


                // Before the form is initialized, selection changes only mark the cell as edited
                // and leave every DTO untouched.
                if (dtoDatagridComboBox.IsFormInitialized)
                {
                    DTOFieldInfo[] dtoFieldInfoArray = (DTOFieldInfo[])dtoDatagridComboBox.DataGrid.DataSource;
                    DTOFieldInfo item = dtoFieldInfoArray[dtoDatagridComboBox.DataGrid.CurrentRowIndex];
                    if (ColumnComboBox.Text != strComboBoxOldText && !isMappingContinued)
                    {
                        if (dtoDatagridComboBox.DisplayWarningMessage)
                        {
                            result = MessageBox.Show(dtoDatagridComboBox.WarningString, dtoDatagridComboBox.AppName,
                                buttons, MessageBoxIcon.Warning);
                            if (result == DialogResult.OK)
                            {
                                isMappingContinued = true;
                                if (ColumnComboBox.Text == doNotMap) ColumnComboBox.SelectedIndex = -1;

                            }
                            else
                            {
                                // On Cancel, the earlier text is restored, or the selection is
                                // cleared if the cell started empty.
                                if (strComboBoxOldText.Equals("")) ColumnComboBox.SelectedIndex = -1;
                                else
                                    ColumnComboBox.Text = strComboBoxOldText;
                            }
                        }
                    }

                    // SelectedValue is the entry's RealName (the ValueMember), so DBName receives
                    // the stored field name, or "" when nothing is selected.
                    item.DBName = (String)ColumnComboBox.SelectedValue ?? "";
                    Debug.WriteLine(string.Format("ColumnComboBox.SelectedValue is: {0}", item.DBName));

                    // An empty value or any of the three do-not-map texts unmaps the row. Sample
                    // data and the drop-down list name are cleared, and the user-defined name
                    // falls back to HHName.
                    if (item.DBName.Equals("") || item.DBName.Equals(doNotMap) || item.DBName.Equals("Do not map"))
                    {
                        item.SampleData = "";
                        item.DropDownListName = "";
                        item.UserDefinedName = item.HHName;
                    }
                    else
                    {
                        // A name missing from the FieldStruct table leaves the row's other
                        // properties as they were, apart from DBName set above.
                        object o = dtoDatagridComboBox.FieldStruct[item.DBName];
                        if (o != null)
                        {
                            PELTERIAFieldStruct fs = (PELTERIAFieldStruct)o;
                            item.DropDownListName = fs.getFormattedDropDownListName();
                            item.UserDefinedName = fs.DisplayName;
                            item.SampleData = fs.SampleData;

                            //Check user permissions when creating DTO fields
                            if (this.dtoDatagridComboBox.PELTERIAUserID != null)
                                item.FieldAccess = GetUserFieldAccess(fs, dtoDatagridComboBox.PELTERIAUserID);
                            // FieldAccess is recomputed only when a user ID is set. Otherwise the
                            // row keeps its previous access value before the field struct is
                            // attached.
                            item.SetFieldStruct(fs);

                            // A read-only field is still mapped; the user only gets a warning.
                            if (item.FieldAccess == FieldSecurityAccess.Read_Only)
                                MessageBox.Show(ResourceMgr.getResourceString("warn.field.readonly"), dtoDatagridComboBox.AppName,
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    // Raised for every committed selection once the form is initialized, including
                    // cancelled and unmapped ones.
                    DataGridComboBoxDataChanged.Invoke();
                }
            }
            catch (Exception ex)
            {
                // Any exception is only written to debug output, so the row's DTO may be left
                // partly updated.
                Debug.WriteLine("ComboStartEditing:" + ex.Message);
            }
        }

        private void LeaveComboBox(object sender, EventArgs e)
        {
            try
            {
                if (_isEditing)
                {

                    SetColumnValueAtRow(_source, _rowNum, ColumnComboBox.Text);
                    _isEditing = false;
                    this.Invalidate();
                }
                // The combo is hidden whether or not anything was written.
                ColumnComboBox.Hide();

            }
            catch (Exception ex)
            {
                Debug.WriteLine("LeaveComboBox:" + ex.Message);

            }

        }

        #region Overridden Base Methods

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
        {
            try
            {

                // The base Edit positions the hidden TextBox for this cell. The combo copies its
                // parent, location and width but keeps its own height.
                base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
                _rowNum = rowNum;
                _source = source;
                ColumnComboBox.Parent = this.TextBox.Parent;
                ColumnComboBox.Location = this.TextBox.Location;
                ColumnComboBox.Size = new Size(this.TextBox.Size.Width, ColumnComboBox.Size.Height);
                // Options are loaded before the old text is saved, because loading sets the combo
                // text to the row's current mapping.
                loadMappedOptions();
                this.TextBox.Visible = false;
                ColumnComboBox.Visible = true;

                ColumnComboBox.BringToFront();
                ColumnComboBox.Focus();

                strComboBoxOldText = ColumnComboBox.Text;

            }
            catch (Exception ex)
            {
                // Edit failures are shown to the user in a message box instead of propagating to
                // the grid.
                System.Windows.Forms.MessageBox.Show("DataGridComboBoxColumn edit: " + ex.Message);
            }


        }

        /// <summary>
        /// Scans every row except the current one and returns true when another row already shows
        /// this display name. Skipping the current row keeps the row's own mapping available in its
        /// list.
        /// </summary>
        private bool IsMapped(string strDisplayName, int iCurrentRowIndex)
        {
            DTOFieldInfo[] dtoFieldInfoArray = (DTOFieldInfo[])this.dtoDatagridComboBox.DataGrid.DataSource;
            for (int i = 0; i < dtoFieldInfoArray.Length; i++)
            {
                if (i != iCurrentRowIndex)
                {
                    if (dtoFieldInfoArray[i].DisplayName == strDisplayName) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the option list for the grid's current row from its getMappedOptions, then
        /// selects and shows the row's current display name.
        /// </summary>
        private void loadMappedOptions()
        {
            DTOFieldInfo[] dtoFieldInfoArray = (DTOFieldInfo[])this.dtoDatagridComboBox.DataGrid.DataSource;
            DTOFieldInfo currentDTOFieldInfo = dtoFieldInfoArray[this.dtoDatagridComboBox.DataGrid.CurrentRowIndex];

            ArrayList arrayList = new ArrayList();

            ArrayList MappingOptions = currentDTOFieldInfo.getMappedOptions();


            string sOption = "";
            string sDisplayName = "";
            MelneBex.PELTERIA.DomainModel.PELTERIAFieldStruct fieldStruct;
            string doNotMap = ResourceUtils.getDoNotMapString();
            string doNotMapOld = ResourceUtils.getDoNotMapOldString();
            for (int i = 0; i < MappingOptions.Count; i++)
            {
                sOption = (string)MappingOptions[i];
                sDisplayName = "";
                // An empty option or either do-not-map form is shown as DoNotMapString.
                if (sOption.Equals("") || sOption.Equals(doNotMap) || sOption.Equals(doNotMapOld))
                    sDisplayName = dtoDatagridComboBox.DoNotMapString;
                else
                {
                    // An option with no entry in FieldStruct keeps an empty display name and is
                    // dropped by the filter below.
                    object o = dtoDatagridComboBox.FieldStruct[sOption];
                    if (o != null)
                    {
                        fieldStruct = (MelneBex.PELTERIA.DomainModel.PELTERIAFieldStruct)o;

                        //Check user permissions when filling display name combo
                        if (this.dtoDatagridComboBox.PELTERIAUserID != null && this.dtoDatagridComboBox.PELTERIAUserID != "")
                        {
                            // Access None hides the field. Full_Control and any other level show
                            // its display name.
                            FieldSecurityAccess fsAccess = GetUserFieldAccess(fieldStruct, dtoDatagridComboBox.PELTERIAUserID);

                            if (fsAccess.Equals(FieldSecurityAccess.Full_Control)) //full access
                                sDisplayName = fieldStruct.DisplayName;
                            else if (fsAccess.Equals(FieldSecurityAccess.None)) //no access
                                sDisplayName = "";
                            else
                                sDisplayName = fieldStruct.DisplayName;
                        }
                        else
                            sDisplayName = fieldStruct.DisplayName;
                    }
                }

                //if displayable and not mapped--could be "" for sDisplayName if permissions denies field access
                if (!sDisplayName.Equals(""))
                    if ((sDisplayName.Equals(doNotMap) || sDisplayName.Equals(doNotMapOld) || (!IsMapped(sDisplayName, this.dtoDatagridComboBox.DataGrid.CurrentRowIndex))))
                        arrayList.Add(new ComboMapOptionsDataSource(sDisplayName, sOption));
            }

            // Entries are sorted with mySort and bound with DisplayName shown and RealName as the
            // value that ComboStartEditing reads back.
            IComparer pComparer = new mySort();
            arrayList.Sort(pComparer);
            ColumnComboBox.DataSource = arrayList;
            ColumnComboBox.DisplayMember = "DisplayName";
            ColumnComboBox.ValueMember = "RealName";
            ColumnComboBox.SelectedValue = currentDTOFieldInfo.DisplayName;

            // An unmapped row shows the do-not-map text, whatever SelectedValue matched.
            if (currentDTOFieldInfo.DisplayName.Equals("") || currentDTOFieldInfo.DisplayName.Equals(doNotMapOld) || currentDTOFieldInfo.DisplayName.Equals(dtoDatagridComboBox.DoNotMapString))
                ColumnComboBox.Text = doNotMap;
            else
                ColumnComboBox.Text = currentDTOFieldInfo.DisplayName;

        }

        /// <summary>
        /// Gets a user's access permissions to the field
        /// </summary>
        FieldSecurityAccess GetUserFieldAccess(PELTERIAFieldStruct fs, string userID)
        {
            // Defaults to Full_Control when the field is null or has no entry for this user; only
            // an explicit entry changes the access level.
            FieldSecurityAccess fsa = FieldSecurityAccess.Full_Control;
            if (fs != null)
            {
                if (fs.FieldAccess.ContainsKey(userID))
                {
                    if (fs.FieldAccess.TryGetValue(userID, out fsa))
                        System.Diagnostics.Debug.WriteLine(string.Format("Access to field is: {0}", fsa.ToString()));
                }
            }

            return fsa;
        }

        /// <summary>
        /// Does not call the base Commit and always returns true, so a commit is never refused. The
        /// combo text is written only when a selection was committed.
        /// </summary>
        protected override bool Commit(System.Windows.Forms.CurrencyManager dataSource, int rowNum)
        {
            if (_isEditing)
            {
                _isEditing = false;
                SetColumnValueAtRow(dataSource, rowNum, ColumnComboBox.Text);
            }
            return true;
        }

        #endregion

    }

    /// <summary>
    /// Settings shared by the column: the grid whose DataSource is the DTOFieldInfo array, the
    /// FieldStruct table keyed by field name, the user ID, and the warning and do-not-map texts.
    /// </summary>
    public class DTODatagridComboBox
    {
        public DTODatagridComboBox(bool isFormInitialized, bool displayWarningMessage, string warnMessage, string doNotMapString, ref DataGrid dataGrid, string appName, 
            Hashtable htFieldStruct, string userID)
        {
            this.IsFormInitialized = isFormInitialized;
            DisplayWarningMessage = displayWarningMessage;
            WarningString = warnMessage;
            DoNotMapString = doNotMapString;
            DataGrid = dataGrid;
            AppName = appName;
            FieldStruct = htFieldStruct;
            PELTERIAUserID=userID;
        }

        public DataGrid DataGrid;
        public bool IsFormInitialized = false;
        public bool DisplayWarningMessage = false;
        public string WarningString = "";
        public string DoNotMapString = "";
        public string AppName = "";
        public Hashtable FieldStruct = new Hashtable();
        public string PELTERIAUserID = "";
        }

    /// <summary>
    /// One combo entry. DisplayName is what the list shows; RealName is the stored field name that
    /// comes back as SelectedValue.
    /// </summary>
    class ComboMapOptionsDataSource
    {
        public ComboMapOptionsDataSource(string sDisplayName, string sRealName)
        {
            this.m_DisplayName = sDisplayName;
            this.m_RealName = sRealName;
        }

        private string m_DisplayName;
        private string m_RealName;

        public string DisplayName
        {
            get
            {
                return m_DisplayName;
            }
        }

        public string RealName
        {
            get
            {
                return m_RealName;
            }
        }

    }

}
