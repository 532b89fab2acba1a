/*
 * Lets the user edit how database fields map to handheld fields in a DataGrid bound to a
 * DTOFieldInfo array built from the sync filter. OnForm_Load builds the column styles, binds the
 * array, fills the config-data usage bar, prepares tooltips and sets the QSales checkbox, and only
 * then marks the form as initialized. Edits in the combo column enable OK, and edits in the
 * check-box column also re-measure the config data size. ValidateFormData combines three checks
 * (required name fields, size limit, non-empty user-defined names) and passes the grid to
 * FormValidator. Toggling the QSales checkbox writes slots 66 to 72 of the filter's two field
 * arrays and then rebuilds the style and data source the same way the load does; callers read the
 * edited rows back through GetDTOFieldInfoList.
 */
#region Using Directives
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

using MelneBex.Logging;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.ControlLib;
#endregion


namespace MelneBex.PELTERIA.WinUI.Forms
{
    /// <summary>
    /// Dialog for editing the mapping of database fields to handheld fields.
    /// </summary>
    public class FieldMappingForm : BaseDialogForm
    {
        #region Private Variables
        /// <summary>
        /// One logger shared by every instance of the dialog; it records style-building and resize
        /// steps and their failures.
        /// </summary>
        private static ILogger log = LogManager.GetLogger("MUP");

        /// <summary>
        /// Current grid style, kept so that CreateFieldMappingTableStyle can remove it before it
        /// adds a rebuilt style.
        /// </summary>
        private DataGridTableStyle tsFieldMapping;
        /// <summary>
        /// Supplies the field structures for the combo column, the QSales field table and the
        /// database file name used in a validation message.
        /// </summary>
        private DTODBCache m_dbCache;
        /// <summary>
        /// Its DTOFieldInfoList seeds the grid, and OnQSalesCheckedChanged writes directly into its
        /// FieldInfoList and DTOFieldInfoList.
        /// </summary>
        private ISyncFilter m_filter;

        /// <summary>
        /// Row and column whose tooltip is currently shown; -1 means none, so the next hover over
        /// any cell or header is treated as new.
        /// </summary>
        int hitRow;
        int hitColumn;
        private ToolTip dataGridToolTip;
        private Label lblFieldMapping;
        private DataGrid dgFieldMapping;
        private SolidProgressBar spbConfigDataUsage;
        private CheckBox cbQSales;
        /// <summary>
        /// Set only at the end of OnForm_Load, so the checkbox change raised while loading skips
        /// the confirmation and the rewrite of the mapping.
        /// </summary>
        private bool m_isFormInitialized;
        /// <summary>
        /// When true, the QSales checkbox is disabled and forced unchecked during load.
        /// </summary>
        private bool m_isAccountBasic = false;
        #endregion
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #region Constructor
        /// <summary>
        /// The designer controls are built first; the cache and filter are only stored here and are
        /// not read until OnForm_Load, so the grid stays empty until the form loads.
        /// </summary>
        public FieldMappingForm(DTODBCache dbCache, ISyncFilter filter, bool isAccountBasic)
        {
            InitializeComponent();
            m_dbCache = dbCache;
            m_filter = filter;
            m_isAccountBasic = isAccountBasic;
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Owned components are released only on an explicit Dispose, not when called from a
            // finalizer.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FieldMappingForm));
            this.lblFieldMapping = new System.Windows.Forms.Label();
            this.dgFieldMapping = new System.Windows.Forms.DataGrid();
            this.spbConfigDataUsage = new MelneBex.ControlLib.SolidProgressBar();
            this.cbQSales = new System.Windows.Forms.CheckBox();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgFieldMapping)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Location = new System.Drawing.Point(0, 272);
            this.pnlButtons.Size = new System.Drawing.Size(562, 40);
            // 
            // btnOKNext
            // 
            this.btnOKNext.Location = new System.Drawing.Point(384, 8);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(469, 8);
            // 
            // lblFieldMapping
            // 
            this.lblFieldMapping.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)); 
            this.lblFieldMapping.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblFieldMapping.Location = new System.Drawing.Point(16, 8);
            this.lblFieldMapping.Name = "lblFieldMapping";
            this.lblFieldMapping.Size = new System.Drawing.Size(338, 18);
            this.lblFieldMapping.TabIndex = 1;
            this.lblFieldMapping.Text = "Click on the Act! field names to change the handheld fieldmapping.";
            this.lblFieldMapping.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dgFieldMapping
            // 
            this.dgFieldMapping.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right))); 
            this.dgFieldMapping.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgFieldMapping.CaptionText = "Field Mapping";
            this.dgFieldMapping.CaptionVisible = false;
            this.dgFieldMapping.DataMember = "";
            this.dgFieldMapping.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgFieldMapping.Location = new System.Drawing.Point(16, 24);
            this.dgFieldMapping.Name = "dgFieldMapping";
            this.dgFieldMapping.Size = new System.Drawing.Size(528, 224);
            this.dgFieldMapping.TabIndex = 2;
            this.dgFieldMapping.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnFieldMapping_MouseMove);
            // 
            // spbConfigDataUsage
            // 
            this.spbConfigDataUsage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.spbConfigDataUsage.BackColor = System.Drawing.Color.Transparent;
            this.spbConfigDataUsage.DrawingColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(192)), ((System.Byte)(0)));
            this.spbConfigDataUsage.Location = new System.Drawing.Point(16, 248);
            this.spbConfigDataUsage.Maximum = 256;
            this.spbConfigDataUsage.Minimum = 0;
            this.spbConfigDataUsage.Name = "spbConfigDataUsage";
            this.spbConfigDataUsage.PercentageMode = MelneBex.ControlLib.SolidProgressBar.PercentageDrawingMode.FillBarRelativeToMaximum;
            this.spbConfigDataUsage.Size = new System.Drawing.Size(528, 24);
            this.spbConfigDataUsage.Step = 1;
            this.spbConfigDataUsage.TabIndex = 3;
            this.spbConfigDataUsage.Value = 0;
            // 
            // cbQSales
            // 
            this.cbQSales.AutoSize = true;
            this.cbQSales.Location = new System.Drawing.Point(434, 6);
            this.cbQSales.Name = "cbQSales";
            this.cbQSales.Size = new System.Drawing.Size(110, 17);
            this.cbQSales.TabIndex = 4;
            this.cbQSales.Text = "Map QSales fields";
            this.cbQSales.UseVisualStyleBackColor = true;
            this.cbQSales.CheckedChanged += new System.EventHandler(this.OnQSalesCheckedChanged);
            // 
            // FieldMappingForm
            // 
            this.ClientSize = new System.Drawing.Size(562, 312);
            this.Controls.Add(this.cbQSales);
            this.Controls.Add(this.spbConfigDataUsage);
            this.Controls.Add(this.dgFieldMapping);
            this.Controls.Add(this.lblFieldMapping);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.Name = "FieldMappingForm";
            this.Text = "Field Mapping";
            this.Resize += new System.EventHandler(this.OnForm_Resize);
            this.Controls.SetChildIndex(this.lblFieldMapping, 0);
            this.Controls.SetChildIndex(this.dgFieldMapping, 0);
            this.Controls.SetChildIndex(this.spbConfigDataUsage, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.Controls.SetChildIndex(this.cbQSales, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgFieldMapping)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Converts an array of PELTERIAFieldInfo into a hashtable. Key = bbName, Value = PELTERIAFieldInfo object.
        /// </summary>
        /// <param name="fieldInfoList"></param>
        /// <returns></returns>
        private Hashtable getFieldInfoAsHashtable(PELTERIAFieldInfo[] fieldInfoList)
        {
            // Builds a table keyed by bbName; a null list gives an empty table, and Hashtable.Add
            // throws ArgumentException on a duplicate or null key.
            Hashtable fieldTable = new Hashtable();
            if (fieldInfoList != null)
            {
                foreach (PELTERIAFieldInfo finfo in fieldInfoList)
                {
                    fieldTable.Add(finfo.bbName, finfo);
                }
            }
            return fieldTable;
        }

        
        /// <summary>
        /// Overridable method that is called during Form_Load.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnForm_Load(object sender, System.EventArgs e)
        {
            // Nothing is bound at design time; every step below needs the filter and cache passed
            // to the constructor.
            if (this.DesignMode) return;

            // Only a PELTERIAUser filter supplies a user id to the combo column; any other filter
            // passes null.
            if (m_filter is PELTERIAUser)
                CreateFieldMappingTableStyle(((PELTERIAUser)m_filter).id);
            else
                CreateFieldMappingTableStyle(null);

            // The grid is bound to the array returned by FieldMapUtil, whose type name matches the
            // "DTOFieldInfo[]" MappingName of the style built just above, so the columns apply to
            // it.
            DTOFieldInfo[] dtoFieldInfoArr = FieldMapUtil.CreateNewFieldMappingDataSource(m_filter.DTOFieldInfoList);
            dgFieldMapping.DataSource = dtoFieldInfoArr;
            // false means an over-limit size is shown on the bar without raising a warning when
            // the dialog opens.
            UpdateConfigDataUsageProgressBar(false);
            SetFormTitle();
            InitializeDataGridToolTip();
            base.OnForm_Load(sender, e);
            // Setting Checked may raise OnQSalesCheckedChanged; m_isFormInitialized is still false
            // here, so that handler does not prompt or rebuild.
            if (m_isAccountBasic)
            {
                cbQSales.Enabled = false;
                cbQSales.Checked = false;
            }
            else
            {
                cbQSales.Enabled = true;
                cbQSales.Checked = m_filter.MapQSalesFields;
            }
            // From here on, a QSales toggle asks for confirmation and rewrites the mapping.
            m_isFormInitialized = true;
        }
        
        /// <summary>
        /// Overridable method that is called during Save of the Form data.
        /// </summary>
        protected override void SaveFormData()
        {
        }

        private void OnForm_Resize(object sender, System.EventArgs e)
        {
            // Recomputes column widths from the current grid width whenever the form is resized.
            ResizeFieldMappingDataGridColumns();
        }

        /// <summary>
        /// Creates the field mapping table style for the given user.
        /// </summary>
        /// <param name="userID">Id of the user, or null.</param>
        private void CreateFieldMappingTableStyle(string userID)
        {
            // Any failure while building the style is logged and shown to the user instead of
            // propagating, and the grid keeps whatever styles it already had.
            try 
            {
                //Remove any existing table style
                if (tsFieldMapping != null)
                {
                    // A DataGrid rejects a second table style with the same MappingName, so the
                    // previous style must go before a rebuild.
                    if (dgFieldMapping.TableStyles.Contains(tsFieldMapping)) dgFieldMapping.TableStyles.Remove(tsFieldMapping);
                }

                // Base width for the wider columns: the display, user-defined and sample columns
                // get 140 and the drop-down list column 130.
                int NUMERIC_COL_WIDTH = 120;

                tsFieldMapping = new DataGridTableStyle();
                // DataGrid matches a style to an array data source by the array's type name, so
                // this string must match the bound element type.
                tsFieldMapping.MappingName = "DTOFieldInfo[]";
                tsFieldMapping.AlternatingBackColor = System.Drawing.Color.LightGray;

                //1. Recno column
                DataGridTextBoxColumn recNoCol = new DataGridTextBoxColumn();
                recNoCol.MappingName = "RecNo";
                recNoCol.HeaderText = ResourceMgr.getResourceString("map.header.recno");
                // RecNo is narrow and read-only; the resize loop also skips it and leaves its
                // width at 25.
                recNoCol.Width = 25;
                recNoCol.ReadOnly = true;
                tsFieldMapping.GridColumnStyles.Add(recNoCol);

                //2. DisplayName column
                String displayName_ComboTextTitle = WinUIUtils.getResourceString("warn.settings.fieldmap.change");
                String displayName_ComboUnmappedItem = ResourceUtils.getDoNotMapString();
                String dbNameCol = GlobalUtils.GetPELTERIAApplicationName();
                // The combo lists the fields in m_dbCache.FieldStructTable for the given user id,
                // with the do-not-map entry as the unmapped choice, the warning text as its title
                // and the application name as its column label.
                DTODatagridComboBox dgcbDisplayName = new DTODatagridComboBox(true, true, displayName_ComboTextTitle, displayName_ComboUnmappedItem, ref dgFieldMapping, dbNameCol, m_dbCache.FieldStructTable, userID);
                DataGridComboBoxColumn ComboTextColumn = new DataGridComboBoxColumn(dgcbDisplayName);
                // A combo change only enables OK; unlike the check-box column, it does not
                // re-measure the config data size.
                ComboTextColumn.DataGridComboBoxDataChanged += new DataGridComboBoxDataChangedEventHandler(ComboTextCol_DataGridComboBoxDataChanged);

                ComboTextColumn.MappingName = "DisplayName";
                ComboTextColumn.HeaderText = ResourceMgr.getResourceString ("map.header.displayname");
                ComboTextColumn.Width = NUMERIC_COL_WIDTH + 20;
                tsFieldMapping.GridColumnStyles.Add(ComboTextColumn );
                // Rows are sized from the combo height plus 3 so the embedded combo box fits
                // inside a row.
                tsFieldMapping.PreferredRowHeight = ComboTextColumn.ColumnComboBox.Height + 3;
                // DropDownList lets users pick only listed items, not type free text.
                ComboTextColumn.ColumnComboBox.DropDownStyle = ComboBoxStyle.DropDownList;

                //3. UserDefinedName column
                DataGridTextBoxColumn udnCol = new DataGridTextBoxColumn();
                udnCol.MappingName = "UserDefinedName";
                udnCol.HeaderText = ResourceMgr.getResourceString("map.header.udn");
                udnCol.Width = NUMERIC_COL_WIDTH + 20;
                // The only editable text column; IsDisplayDataValid rejects a mapped row whose
                // value here is empty.
                udnCol.ReadOnly = false;
                tsFieldMapping.GridColumnStyles.Add(udnCol);

                //4. SampleData column
                DataGridTextBoxColumn sampleDataCol = new DataGridTextBoxColumn();
                sampleDataCol.MappingName = "SampleData";
                sampleDataCol.HeaderText = ResourceMgr.getResourceString("map.header.sampledata");
                sampleDataCol.Width = NUMERIC_COL_WIDTH + 20;
                sampleDataCol.ReadOnly = true;
                tsFieldMapping.GridColumnStyles.Add(sampleDataCol);

                // The two drop-down columns are added only for the listed account types; any other
                // type gets a four-column grid, which also changes the average width in
                // ResizeFieldMappingDataGridColumns.
                if (m_filter.AccountTypeName.Equals(AccountTypeName.AACTSYNC1) ||
                    m_filter.AccountTypeName.Equals(AccountTypeName.ACT2005SYNC2) ||
                    m_filter.AccountTypeName.Equals(AccountTypeName.ACT2006SYNC2) ||
                    m_filter.AccountTypeName.Equals(AccountTypeName.ACT2008SYNC2) ||
                    m_filter.AccountTypeName.Equals(AccountTypeName.ACT2009SYNC2) ||
                    m_filter.AccountTypeName.Equals(AccountTypeName.COMACTSYNC) ||
                    m_filter.AccountTypeName.Equals(AccountTypeName.ACT2010SYNC2)) 
                {
                    //5. DropDownListName column
                    DataGridTextBoxColumn ddlCol = new DataGridTextBoxColumn();
                    ddlCol.MappingName = "DropDownListName";
                    ddlCol.HeaderText = ResourceMgr.getResourceString("map.header.dropdownlist");
                    ddlCol.Width = NUMERIC_COL_WIDTH + 10;
                    ddlCol.ReadOnly = true;
                    tsFieldMapping.GridColumnStyles.Add(ddlCol);

                    //6. SyncDropDown column
                    String syncDropDown_DataGridComboBoxDataChanged = WinUIUtils.getResourceString("warn.settings.dropdown.change");
                    // The column receives the grid, the application name and a warning text; each
                    // state change reruns the size check through OnCheckBox_StateChanged.
                    DataGridCheckBoxColumn checkBoxCol = new DataGridCheckBoxColumn(dgFieldMapping, dbNameCol, syncDropDown_DataGridComboBoxDataChanged, true);
                    checkBoxCol.CheckBoxStateChanged += new CheckBoxStateChangedEventHandler(this.OnCheckBox_StateChanged);
                    checkBoxCol.MappingName = "SyncDropDown";
                    checkBoxCol.HeaderText = ResourceMgr.getResourceString("map.header.syncdropdown");
                    checkBoxCol.Width = 110;
                    // AllowNull false keeps the check box to two states.
                    checkBoxCol.AllowNull = false;
                    tsFieldMapping.GridColumnStyles.Add(checkBoxCol);
                }

                // The style takes effect only once it is added, after all of its columns are in
                // place.
                dgFieldMapping.TableStyles.Add(tsFieldMapping);
                log.Debug("/createFieldMappingTableStyle");
            }
            catch (Exception ex)
            {
                log.Warn("/createFieldMappingTableStyle: " + ex.Message);
                // The user sees the raw exception message.
                GlobalUtils.Message(ex.Message);
            }

        }

        /// <summary>
        /// Updates the ConfigDataUsageProgressBar everytime a checkbox item is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCheckBox_StateChanged(object sender, CheckBoxStateChangedEventArgs e)
        {
            // The returned flag is ignored; IsConfigDataSizeValid already refreshes the bar and
            // shows a warning when the limit is exceeded, and OK is enabled either way.
            IsConfigDataSizeValid();
            btnOKNext.Enabled = true;
        }

        /// <summary>
        /// Determines if config data size is valid.
        /// </summary>
        /// <returns></returns>
        private bool IsConfigDataSizeValid()
        {
            // Turns the limit exception from UpdateConfigDataUsageProgressBar(true) into a warning
            // box and a false result; the bar has already been updated before that throw.
            try
            {
                UpdateConfigDataUsageProgressBar(true);
            }
            catch (Exception ex)
            {
                GlobalUtils.Message(ex.Message, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }
  
        /// <summary>
        /// Resizes all datagrid columns sufficiently wide so the longest string will be readable.
        /// </summary>
        private void ResizeFieldMappingDataGridColumns()
        {
            //need to declare some vars which are assigned in the try block
            //to avoid the "unassigned var" error in the exception handler.
            log.Debug("Resizing Field mapping");

            // Created outside the try so that the finally block can dispose it on every path,
            // including the early return.
            Graphics g = dgFieldMapping.CreateGraphics();

            DataGridTableStyle ts = null;
            DataGridColumnStyle col = null;
            DTOFieldInfo fieldInfo = null;
            string propValStr = "";

            try
            {
                // Resize events can arrive before OnForm_Load binds the grid; in that case widths
                // are left alone, and the finally block still disposes g.
                if (dgFieldMapping.TableStyles == null || dgFieldMapping.DataSource == null)
                {
                    log.Debug("/Resizing Field mapping");
                    return;
                }


                // Assumes the style added by CreateFieldMappingTableStyle is the first one; if
                // none exists, the index throws and the catch below reports it.
                ts = dgFieldMapping.TableStyles[0];
                int colHeaderWidth, propValWidth, searchStrLength;
                DTOFieldInfo[] fieldInfoList = (DTOFieldInfo[])dgFieldMapping.DataSource;
                searchStrLength = fieldInfoList.Length;
                // The average divides the grid width by all columns, RecNo included: 528 pixels
                // over 6 columns gives 88.0, over 4 columns 132.0. The loop below starts at index
                // 1 and so never resizes RecNo.
                double avgColWidth = (double)dgFieldMapping.Width / (double)ts.GridColumnStyles.Count;

                //Loop amongst each column - skipping the first column which is RecNo
                for (int i = 1; i < ts.GridColumnStyles.Count; i++)
                {
                    col = ts.GridColumnStyles[i];
                    colHeaderWidth = (int)(g.MeasureString(col.HeaderText, dgFieldMapping.Font).Width);

                    // SampleData ignores its content and always takes the average width plus 2, so
                    // long samples are cut off and rely on the tooltip.
                    if (col.MappingName == "SampleData")
                    {
                        col.Width = (int)avgColWidth + 2; //add width for line width.
                        continue;
                    }

                    //use g.MeasureString() to calc the required width of the data and
                    //loop through each row to see which one has the widest data.
                    for (int j = 0; j < searchStrLength; j++)
                    {
                        fieldInfo = fieldInfoList[j];
                        // Each row's value is read by mapping name; a name
                        // GetDTOFieldInfoPropertyValue does not know yields "" and measures as
                        // zero.
                        propValStr = GetDTOFieldInfoPropertyValue(fieldInfo, col.MappingName);
                        propValWidth = (int)(g.MeasureString(propValStr, dgFieldMapping.Font).Width);
                        // After the row loop the column gets the widest of header and values, but
                        // never less than the average, plus 2: widest 150 with average 88 gives
                        // 152, widest 60 gives 90.
                        colHeaderWidth = Math.Max(colHeaderWidth, propValWidth);
                    }

                    //set the width of the column to the width of the longest string in the column.
                    col.Width = (Math.Max(colHeaderWidth, (int)avgColWidth)) + 2; //add width for line width.
                }

            }
            catch (Exception ex)
            {
                // An exception stops the remaining columns from resizing; the columns already done
                // keep their new widths.
                log.Warn(" Error - ResizeDataGridColumns: " + ex.Message);
                GlobalUtils.Message(ex.Message);
            }
            finally
            {
                g.Dispose();
            }
            log.Debug("/Resizing Field mapping");
        }

        /// <summary>
        /// Gets the new DTOFieldInfo array
        /// </summary>
        public DTOFieldInfo[] GetDTOFieldInfoList()
        {
            // Returns the array currently bound to the grid, which holds the user's edits; after a
            // QSales toggle this is the newly built array.
            return (DTOFieldInfo[])dgFieldMapping.DataSource;
        }

        /// <summary>
        /// Updates the ConfigDataUsageProgressBar.
        /// (Calculates size used by config data and sets progress bar properties).
        /// </summary>
        /// <param name="throwException">Throws an exception if config file size exceeds limit.</param>
        private void UpdateConfigDataUsageProgressBar(bool throwException)
        {
            string msg = "";
            // The bar is always scaled against MaxConfigDataSize, while the maxSize reported by
            // the size check goes into the messages.
            int max = ConfigDataValues.MaxConfigDataSize;
            int currSize = 0;
            int maxSize = 0;

            DTOFieldInfo[] dtoFieldInfoArr = (DTOFieldInfo[])dgFieldMapping.DataSource;

            // CheckDropDownListsSize fills currSize and maxSize through ref and returns whether
            // the drop-down data fits.
            bool sizeOK = WinUIUtils.CheckDropDownListsSize(ref currSize, ref maxSize, dtoFieldInfoArr);

            // The percentage is truncated toward zero: currSize 300 against max 1000 gives 30.
            msg = string.Format(WinUIUtils.getResourceString("config.data.usage"), (int)((float)currSize / (float)max * 100), maxSize);
            //Update progressbar msg and progress percentage
            spbConfigDataUsage.Update((float)currSize, (float)max, msg);
            // The bar has already been updated, so it shows the over-limit usage even when the
            // exception is thrown; with throwException false an oversize result is only shown.
            if (throwException)
                if (!sizeOK)
                    throw new Exception(string.Format
                        (WinUIUtils.getResourceString("config.maxsize.exceeded"), maxSize));
        }

        //--------------
        //Datagrid Tool Tip
        //--------------

        /// <summary>
        /// Initializes the DataGrid Tool-Tip.
        /// </summary>
        private void InitializeDataGridToolTip()
        {
            // Resetting the remembered hit makes the first hover after a (re)initialization count
            // as new.
            hitRow = -1;
            hitColumn = -1;
            // A new ToolTip is created on every call; it is called on load and after each
            // confirmed QSales toggle.
            dataGridToolTip = new ToolTip();
            // The tooltip appears 200 ms after the pointer rests.
            dataGridToolTip.InitialDelay = 200;
        }

        /// <summary>
        /// Displays the DataGrid tooltips.
        /// </summary>
        /// <param name="dataGrid"></param>
        /// <param name="hitPoint"></param>
        void DisplayDataGridToolTip(DataGrid dataGrid, Point hitPoint)
        {
            // Before binding there are no rows or columns to test.
            if (dataGrid.DataSource == null) return;

            // Get the DataGrid's hit test info
            DataGrid.HitTestInfo hitTestInfo = dataGrid.HitTest(hitPoint);
            // The binding manager gives the row count, so a hit at or past the last bound row
            // shows no tooltip.
            BindingManagerBase mgr = this.BindingContext[dataGrid.DataSource, dataGrid.DataMember];
            Graphics g = dataGrid.CreateGraphics();

            DataGridTableStyle gridStyle = null;
            DataGridColumnStyle gridCol = null;
            // A tip is considered only for a cell or column header on a bound row, and only when
            // that row or column differs from the last shown tip; for a header the row is -1,
            // which still passes the row check.
            string tipStr = "", dgStr = "";

            //If we have hit a cell or a column header and the hit is on a different cell/column
            //from last time, then show the tooltip.
            if (hitTestInfo.Row < mgr.Count &&
                ((hitTestInfo.Type == DataGrid.HitTestType.Cell) ||
                (hitTestInfo.Type == DataGrid.HitTestType.ColumnHeader)) &&
                ((hitTestInfo.Row != hitRow) ||
                (hitTestInfo.Column != hitColumn)))
            {
                // If we are already showing a tooltip, hide it.
                if (dataGridToolTip != null && dataGridToolTip.Active) dataGridToolTip.Active = false;

                // Columns are taken from the first style, the one CreateFieldMappingTableStyle
                // adds.
                gridStyle = dataGrid.TableStyles[0];
                gridCol = (DataGridColumnStyle)gridStyle.GridColumnStyles[hitTestInfo.Column];

                int strWidth;
                if (hitTestInfo.Type == DataGrid.HitTestType.Cell)
                {
                    // The cell text is measured with the grid font and shown as a tip only when it
                    // is wider than its column, that is, when it is visibly cut off.
                    dgStr = dataGrid[hitTestInfo.Row, hitTestInfo.Column].ToString();
                    strWidth = (int)(g.MeasureString(dgStr, dataGrid.Font).Width);
                    if (strWidth > gridCol.Width) tipStr = dgStr; else tipStr = "";
                }
                else if (hitTestInfo.Type == DataGrid.HitTestType.ColumnHeader)
                {
                    // Header text gets the same treatment: a tip only when it is wider than the
                    // column.
                    strWidth = (int)(g.MeasureString(gridCol.HeaderText, dataGrid.Font).Width);
                    if (strWidth > gridCol.Width) tipStr = gridCol.HeaderText; else tipStr = "";
                }
                // The hit position is remembered only when a tip is shown; otherwise it is reset
                // so the same cell is tested again on the next move.
                if (tipStr != "")
                {
                    hitRow = hitTestInfo.Row;
                    hitColumn = hitTestInfo.Column;
                    dataGridToolTip.SetToolTip(dataGrid, tipStr);
                    dataGridToolTip.Active = true;
                }
                else
                {
                    hitRow = -1;
                    hitColumn = -1;
                }
            }
            // The Graphics object created for measuring is released on every path that gets past
            // the data-source check.
            g.Dispose();
        }
        /// <summary>
        /// Event handler for MouseMove of the DataGrid.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnFieldMapping_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Every mouse move over the grid runs the hit test; the remembered row and column keep
            // the tip from being reset while the pointer stays in one cell.
            DisplayDataGridToolTip(dgFieldMapping, new Point(e.X, e.Y));
        }
        //--------------
        //End of Datagrid Tool Tip
        //--------------

        private void ComboTextCol_DataGridComboBoxDataChanged()
        {
            // A new combo choice only marks the dialog as changed by enabling OK.
            btnOKNext.Enabled = true;
        }

        /// <summary>
        /// Gets a DTOFieldInfo object property's content.
        /// </summary>
        /// <param name="dtoFI">DTOFieldInfo object that contains from the DataSource bound to the Datagrid.</param>
        /// <param name="propertyName">The property to pull the value from.</param>
        /// <returns>String content of a DTOFieldInfo object's property.</returns>
        private string GetDTOFieldInfoPropertyValue(DTOFieldInfo dtoFI, String propertyName)
        {
            // An unknown property name leaves the result as "".
            string propVal = "";
            switch (propertyName)
            {
                case "RecNo":
                    propVal = dtoFI.RecNo.ToString();
                    break;
                case "HHName":
                    propVal = dtoFI.HHName.ToString();
                    break;
                case "DisplayName":
                    propVal = dtoFI.DisplayName.ToString();
                    break;
                case "UserDefinedName":
                    propVal = dtoFI.UserDefinedName.ToString();
                    break;
                case "SampleData":
                    propVal = dtoFI.SampleData.ToString();
                    break;
                case "DropDownListName":
                    propVal = dtoFI.DropDownListName.ToString();
                    break;
                case "SyncDropDown":
                    propVal = dtoFI.SyncDropDown.ToString();
                    break;

            }
            return propVal;

        }

        protected override bool ValidateFormData()
        {
            // The delegate is handed to FormValidator together with the grid, whose Tag is set
            // below.
            FormValidator.ControlValidator cv = new FormValidator.ControlValidator(FormValidator.IsDataValid);

            //Initialize any messages for substitution
            string msg = "";

            // Each failing check overwrites msg, so the last failure wins: if both the name-field
            // check and the display-name check fail, only the display-name message remains.
            bool isOK = IsFieldMappingValid();
            if (!isOK) msg = string.Format(WinUIUtils.getResourceString("warn.fieldmapping.empty"), 
                m_dbCache.DatabaseFileName);
            // Besides returning the flag, this refreshes the usage bar and shows its own warning
            // box when the size is exceeded.
            bool sizeOK = IsConfigDataSizeValid();
            if (!sizeOK) msg = WinUIUtils.getResourceString("warn.configsize.exceeds.limit");
            bool isDisplayDataValid = IsDisplayDataValid();
            if (!isDisplayDataValid) msg = "Display names for mapped fields must not be empty!!!";

            // Non-short-circuit & is harmless here because all three results are already computed;
            // the grid's Tag carries the combined result.
            dgFieldMapping.Tag = (isOK & sizeOK & isDisplayDataValid);

            bool valid =  FormValidator.FieldIsValid(epDialogErrorProvider, dgFieldMapping, msg, cv);
            return valid;
        }

        /// <summary>
        /// Returns true as soon as rows whose DBName ends in FIRSTNAME, LASTNAME and COMPANYNAME
        /// have all been seen; the row that sets the last flag satisfies the closing check itself.
        /// If any of the three is missing, the loop ends and false is returned; any exception, for
        /// example from an unbound grid, is logged and also gives false.
        /// </summary>
        private bool IsFieldMappingValid()
        {
            try
            {
                DTOFieldInfo dtoFieldInfo;
                DTOFieldInfo[] dtoFieldInfoArr = (DTOFieldInfo[])dgFieldMapping.DataSource;
                // Both the current and the older do-not-map strings are treated as unmapped.
                string doNotMapOldStr = ResourceUtils.getDoNotMapOldString();
                string doNotMapStr = ResourceUtils.getDoNotMapString();
                bool hasFirstName = false;
                bool hasLastName = false;
                bool hasCompany = false;

                for (int i = 0; i < dtoFieldInfoArr.Length; i++)
                {
                    dtoFieldInfo = dtoFieldInfoArr[i];
                    if (dtoFieldInfo.DBName.EndsWith("FIRSTNAME"))
                        if (!dtoFieldInfo.DBName.Equals(doNotMapStr) && !dtoFieldInfo.DBName.Equals(doNotMapOldStr)) 
                            hasFirstName = true;
                    if (dtoFieldInfo.DBName.EndsWith("LASTNAME"))
                        if (!dtoFieldInfo.DBName.Equals(doNotMapStr) && !dtoFieldInfo.DBName.Equals(doNotMapOldStr)) 
                            hasLastName = true;
                    if (dtoFieldInfo.DBName.EndsWith("COMPANYNAME"))
                        if (!dtoFieldInfo.DBName.Equals(doNotMapStr) && !dtoFieldInfo.DBName.Equals(doNotMapOldStr)) 
                            hasCompany = true;

                    // Example: FIRSTNAME at row 2, LASTNAME at row 3 and COMPANYNAME at row 5 make
                    // the method return true while it is on row 5.
                    if (hasFirstName && hasLastName && hasCompany)
                        if (!dtoFieldInfo.DBName.Equals("") && !dtoFieldInfo.DBName.Equals(doNotMapStr) && !dtoFieldInfo.DBName.Equals(doNotMapOldStr))
                            return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                log.Warn("isFieldMappingValid: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Stops with false at the first mapped row whose UserDefinedName is empty; unmapped rows
        /// are ignored, and an empty array gives true. Any exception is logged and gives false.
        /// </summary>
        private bool IsDisplayDataValid()
        {
            try
            {
                DTOFieldInfo dtoFieldInfo;
                DTOFieldInfo[] dtoFieldInfoArr = (DTOFieldInfo[])dgFieldMapping.DataSource;

                for (int i = 0; i < dtoFieldInfoArr.Length; i++)
                {
                    dtoFieldInfo = dtoFieldInfoArr[i];
                    if (dtoFieldInfo.IsMapped)
                        if (dtoFieldInfo.UserDefinedName == "")
                            return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                log.Warn("isDisplayDataValid: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Works on the filter's own arrays rather than on the grid's array, and relies on both
        /// having at least 73 entries, since slots 66 to 72 are reserved for the seven QSales
        /// fields.
        /// </summary>
        private void OnQSalesCheckedChanged(object sender, EventArgs e)
        {
            int cnt = 0;
            bool reservedSlotsMapped = false;
            // Counts mapped entries and notes whether any reserved slot is already in use while
            // the QSales mapping is off.
            for (int i = 0; i < m_filter.FieldInfoList.Length; i++)
            {
                if (m_filter.FieldInfoList[i].isMapped)
                {
                    cnt++;
                    if (i >= 66 && i <= 72 && !m_filter.MapQSalesFields)
                        reservedSlotsMapped = true;
                }
            }

            // Enabling is refused when more than 66 fields are mapped or a reserved slot is taken:
            // 67 mapped fields, or one mapped entry at index 70, blocks it. The method then
            // returns before touching the filter.
            if (cnt > 66 || reservedSlotsMapped)
            {
                if (cbQSales.Checked)
                {
                    MessageBox.Show("The option you have selected requires more custom fields than you currently have available. Please review your current field mapping settings to free up at least seven custom fields to support the mapping of accounting fields."
                        , "MelneBex - Classic", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            // During load this handler only reacts to the initial state, so the confirmation and
            // the rewrite below run only after OnForm_Load has finished.
            if (m_isFormInitialized)
            {
                DialogResult dr = MessageBox.Show(WinUIUtils.getResourceString("warn.settings.fieldmap.change"), "MelneBex - Classic",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // The filter is rewritten only when the message box returns OK; any other result
                // leaves the mapping as it was.
                if (dr == DialogResult.OK)
                {
                    if (cbQSales.Checked)
                    {
                        // The flag is set before the slots are filled, so a later toggle treats
                        // slots 66 to 72 as QSales slots rather than user mappings.
                        m_filter.MapQSalesFields = true;
                        PELTERIAFieldInfo[] pelteriaFieldArr = m_filter.FieldInfoList;
                        DTOFieldInfo[] dtoArr = m_filter.DTOFieldInfoList;
                        Hashtable qsalesFields = m_dbCache.QSalesFields;
                        // Each QSales key is matched by prefix to a fixed slot, from TotalBalance
                        // at 66 and user44 through FirstInvoiceDate at 72 and user50. A key
                        // matching no prefix is ignored, and if two keys share a prefix, whichever
                        // the hashtable yields last wins.
                        IDictionaryEnumerator ENUM = qsalesFields.GetEnumerator();
                        string key = "";
                        PELTERIAFieldStruct fs;
                        PELTERIAFieldInfo _pelteriaFI = new PELTERIAFieldInfo();
                        while (ENUM.MoveNext())
                        {
                            key = (string)ENUM.Key;
                            fs = (PELTERIAFieldStruct)ENUM.Value;
                            if (key.StartsWith("CUST_QB_TotalBalance"))
                            {
                                // Slot 66 gets a new PELTERIAFieldInfo, and the grid row object is
                                // updated in place from the field struct; UserDefinedName copies
                                // the display name, so the row passes IsDisplayDataValid whenever
                                // that name is non-empty.
                                _pelteriaFI = new PELTERIAFieldInfo(key, "user44", fs.DisplayName, false, FieldSecurityAccess.AccessFullUpdate, fs.AllowEmpty, fs.AllowMultiSelect);
                                pelteriaFieldArr[66] = _pelteriaFI;
                                dtoArr[66].SetFieldStruct(fs);
                                dtoArr[66].DBName = key;
                                dtoArr[66].DisplayName = fs.DisplayName;
                                dtoArr[66].HHName = "user44";
                                dtoArr[66].AllowEmpty = fs.AllowEmpty;
                                dtoArr[66].AllowMultiSelect = fs.AllowMultiSelect;
                                dtoArr[66].PELTERIADataType = fs.PELTERIADataType;
                                dtoArr[66].UserDefinedName = fs.DisplayName;
                            }
                            else if (key.StartsWith("CUST_QB_PastDueTotal"))
                            {
                                // Same pattern for slot 67 with handheld name user45.
                                _pelteriaFI = new PELTERIAFieldInfo(key, "user45", fs.DisplayName, false, FieldSecurityAccess.AccessFullUpdate, fs.AllowEmpty, fs.AllowMultiSelect);
                                pelteriaFieldArr[67] = _pelteriaFI;
                                dtoArr[67].SetFieldStruct(fs);
                                dtoArr[67].DBName = key;
                                dtoArr[67].DisplayName = fs.DisplayName;
                                dtoArr[67].HHName = "user45";
                                dtoArr[67].AllowEmpty = fs.AllowEmpty;
                                dtoArr[67].AllowMultiSelect = fs.AllowMultiSelect;
                                dtoArr[67].PELTERIADataType = fs.PELTERIADataType;
                                dtoArr[67].UserDefinedName = fs.DisplayName;
                            }
                            else if (key.StartsWith("CUST_STTotal"))
                            {
                                // Same pattern for slot 68 with handheld name user46.
                                _pelteriaFI = new PELTERIAFieldInfo(key, "user46", fs.DisplayName, false, FieldSecurityAccess.AccessFullUpdate, fs.AllowEmpty, fs.AllowMultiSelect);
                                pelteriaFieldArr[68] = _pelteriaFI;
                                dtoArr[68].SetFieldStruct(fs);
                                dtoArr[68].DBName = key;
                                dtoArr[68].DisplayName = fs.DisplayName;
                                dtoArr[68].HHName = "user46";
                                dtoArr[68].AllowEmpty = fs.AllowEmpty;
                                dtoArr[68].AllowMultiSelect = fs.AllowMultiSelect;
                                dtoArr[68].PELTERIADataType = fs.PELTERIADataType;
                                dtoArr[68].UserDefinedName = fs.DisplayName;
                            }
                            else if (key.StartsWith("CUST_QB_Terms"))
                            {
                                // Same pattern for slot 69 with handheld name user47.
                                _pelteriaFI = new PELTERIAFieldInfo(key, "user47", fs.DisplayName, false, FieldSecurityAccess.AccessFullUpdate, fs.AllowEmpty, fs.AllowMultiSelect);
                                pelteriaFieldArr[69] = _pelteriaFI;
                                dtoArr[69].SetFieldStruct(fs);
                                dtoArr[69].DBName = key;
                                dtoArr[69].DisplayName = fs.DisplayName;
                                dtoArr[69].HHName = "user47";
                                dtoArr[69].AllowEmpty = fs.AllowEmpty;
                                dtoArr[69].AllowMultiSelect = fs.AllowMultiSelect;
                                dtoArr[69].PELTERIADataType = fs.PELTERIADataType;
                                dtoArr[69].UserDefinedName = fs.DisplayName;
                            }
                            else if (key.StartsWith("CUST_QB_CreditLimit"))
                            {
                                // Same pattern for slot 70 with handheld name user48.
                                _pelteriaFI = new PELTERIAFieldInfo(key, "user48", fs.DisplayName, false, FieldSecurityAccess.AccessFullUpdate, fs.AllowEmpty, fs.AllowMultiSelect);
                                pelteriaFieldArr[70] = _pelteriaFI;
                                dtoArr[70].SetFieldStruct(fs);
                                dtoArr[70].DBName = key;
                                dtoArr[70].DisplayName = fs.DisplayName;
                                dtoArr[70].HHName = "user48";
                                dtoArr[70].AllowEmpty = fs.AllowEmpty;
                                dtoArr[70].AllowMultiSelect = fs.AllowMultiSelect;
                                dtoArr[70].PELTERIADataType = fs.PELTERIADataType;
                                dtoArr[70].UserDefinedName = fs.DisplayName;
                            }
                            else if (key.StartsWith("CUST_STLastInvoiceDate"))
                            {
                                // Same pattern for slot 71 with handheld name user49.
                                _pelteriaFI = new PELTERIAFieldInfo(key, "user49", fs.DisplayName, false, FieldSecurityAccess.AccessFullUpdate, fs.AllowEmpty, fs.AllowMultiSelect);
                                pelteriaFieldArr[71] = _pelteriaFI;
                                dtoArr[71].SetFieldStruct(fs);
                                dtoArr[71].DBName = key;
                                dtoArr[71].DisplayName = fs.DisplayName;
                                dtoArr[71].HHName = "user49";
                                dtoArr[71].AllowEmpty = fs.AllowEmpty;
                                dtoArr[71].AllowMultiSelect = fs.AllowMultiSelect;
                                dtoArr[71].PELTERIADataType = fs.PELTERIADataType;
                                dtoArr[71].UserDefinedName = fs.DisplayName;
                            }
                            else if (key.StartsWith("CUST_STFirstInvoiceDate"))
                            {
                                // Same pattern for slot 72 with handheld name user50.
                                _pelteriaFI = new PELTERIAFieldInfo(key, "user50", fs.DisplayName, false, FieldSecurityAccess.AccessFullUpdate, fs.AllowEmpty, fs.AllowMultiSelect);
                                pelteriaFieldArr[72] = _pelteriaFI;
                                dtoArr[72].SetFieldStruct(fs);
                                dtoArr[72].DBName = key;
                                dtoArr[72].DisplayName = fs.DisplayName;
                                dtoArr[72].HHName = "user50";
                                dtoArr[72].AllowEmpty = fs.AllowEmpty;
                                dtoArr[72].AllowMultiSelect = fs.AllowMultiSelect;
                                dtoArr[72].PELTERIADataType = fs.PELTERIADataType;
                                dtoArr[72].UserDefinedName = fs.DisplayName;
                            }
                        }
                    }
                    else
                    {
                        // Turning the option off returns each reserved slot to a blank custom
                        // field with an empty DBName, "Custom field" as its names and the same
                        // handheld name it had before.
                        m_filter.MapQSalesFields = false;
                        PELTERIAFieldInfo[] pelteriaFieldArr = m_filter.FieldInfoList;
                        DTOFieldInfo[] dtoArr = m_filter.DTOFieldInfoList;
                        Hashtable qsalesFields = m_dbCache.QSalesFields;
                        IDictionaryEnumerator ENUM = qsalesFields.GetEnumerator();
                        string key = "";
                        PELTERIAFieldStruct fs;
                        PELTERIAFieldInfo _pelteriaFI = new PELTERIAFieldInfo();
                        // A slot is cleared only if its key is present in m_dbCache.QSalesFields;
                        // a slot without a matching key keeps whatever it held.
                        while (ENUM.MoveNext())
                        {
                            key = (string)ENUM.Key;
                            fs = (PELTERIAFieldStruct)ENUM.Value;
                            if (key.StartsWith("CUST_QB_TotalBalance"))
                            {
                                // The field struct is not used when clearing; the DTO row keeps
                                // its other properties and only its names are reset.
                                _pelteriaFI = new PELTERIAFieldInfo("", "user44", "Custom field", false, FieldSecurityAccess.AccessFullUpdate, true, false);
                                pelteriaFieldArr[66] = _pelteriaFI;
                                dtoArr[66].DBName = "";
                                dtoArr[66].DisplayName = "";
                                dtoArr[66].UserDefinedName = "Custom field";
                                dtoArr[66].HHName = "user44";
                            }
                            else if (key.StartsWith("CUST_QB_PastDueTotal"))
                            {
                                _pelteriaFI = new PELTERIAFieldInfo("", "user45", "Custom field", false, FieldSecurityAccess.AccessFullUpdate, true, false);
                                pelteriaFieldArr[67] = _pelteriaFI;
                                dtoArr[67].DBName = "";
                                dtoArr[67].DisplayName = "";
                                dtoArr[67].UserDefinedName = "Custom field";
                                dtoArr[67].HHName = "user45";
                            }
                            else if (key.StartsWith("CUST_STTotal"))
                            {
                                _pelteriaFI = new PELTERIAFieldInfo("", "user46", "Custom field", false, FieldSecurityAccess.AccessFullUpdate, true, false);
                                pelteriaFieldArr[68] = _pelteriaFI;
                                dtoArr[68].DBName = "";
                                dtoArr[68].DisplayName = "";
                                dtoArr[68].UserDefinedName = "Custom field";
                                dtoArr[68].HHName = "user46";
                            }
                            else if (key.StartsWith("CUST_QB_Terms"))
                            {
                                _pelteriaFI = new PELTERIAFieldInfo("", "user47", "Custom field", false, FieldSecurityAccess.AccessFullUpdate, true, false);
                                pelteriaFieldArr[69] = _pelteriaFI;
                                dtoArr[69].DBName = "";
                                dtoArr[69].DisplayName = "";
                                dtoArr[69].UserDefinedName = "Custom field";
                                dtoArr[69].HHName = "user47";
                            }
                            else if (key.StartsWith("CUST_QB_CreditLimit"))
                            {
                                _pelteriaFI = new PELTERIAFieldInfo("", "user48", "Custom field", false, FieldSecurityAccess.AccessFullUpdate, true, false);
                                pelteriaFieldArr[70] = _pelteriaFI;
                                dtoArr[70].DBName = "";
                                dtoArr[70].DisplayName = "";
                                dtoArr[70].UserDefinedName = "Custom field";
                                dtoArr[70].HHName = "user48";
                            }
                            else if (key.StartsWith("CUST_STLastInvoiceDate"))
                            {
                                _pelteriaFI = new PELTERIAFieldInfo("", "user49", "Custom field", false, FieldSecurityAccess.AccessFullUpdate, true, false);
                                pelteriaFieldArr[71] = _pelteriaFI;
                                dtoArr[71].DBName = "";
                                dtoArr[71].DisplayName = "";
                                dtoArr[71].UserDefinedName = "Custom field";
                                dtoArr[71].HHName = "user49";
                            }
                            else if (key.StartsWith("CUST_STFirstInvoiceDate"))
                            {
                                _pelteriaFI = new PELTERIAFieldInfo("", "user50", "Custom field", false, FieldSecurityAccess.AccessFullUpdate, true, false);
                                pelteriaFieldArr[72] = _pelteriaFI;
                                dtoArr[72].DBName = "";
                                dtoArr[72].DisplayName = "";
                                dtoArr[72].UserDefinedName = "Custom field";
                                dtoArr[72].HHName = "user50";
                            }
                        }                
                    }
                    // The same rebuild as in OnForm_Load follows, so the grid shows the rewritten
                    // filter arrays; the old style is removed inside CreateFieldMappingTableStyle.
                    if (m_filter is PELTERIAUser)
                        CreateFieldMappingTableStyle(((PELTERIAUser)m_filter).id);
                    else
                        CreateFieldMappingTableStyle(null);

                    DTOFieldInfo[] dtoFieldInfoArr = FieldMapUtil.CreateNewFieldMappingDataSource(m_filter.DTOFieldInfoList);
                    // The grid now holds a fresh array, and GetDTOFieldInfoList returns this new
                    // array from here on.
                    dgFieldMapping.DataSource = dtoFieldInfoArr;
                    // The size is re-measured without throwing, so an oversize result shows only
                    // on the bar until validation.
                    UpdateConfigDataUsageProgressBar(false);
                    SetFormTitle();
                    // Reinitializing the tooltip also resets the remembered hit position, since
                    // the rows may have changed.
                    InitializeDataGridToolTip();
                }
                else
                {
                    return;
                }
            }
        }
        #endregion
    }
}
