/*
 * Maps handheld opportunity fields to Act! opportunity fields, working on rows that FieldMapUtil
 * builds from the filter's current list. Selecting a grid row refills the combo with the Act!
 * fields that row allows, less those mapped by other rows. Committing a choice in the combo
 * rewrites the selected row from the chosen field's structure, refreshes the grid and marks the
 * form dirty. m_isFilling keeps the combo's handler from acting while the list is being rebuilt.
 * Callers read the edited rows from GetDTOOpportunityFieldInfoList.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;
using MelneBex.PELTERIA.WinUI.BaseForms;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Dialog for editing the mapping of Act! opportunity fields to handheld opportunity fields:
	/// the grid lists the handheld fields; the Act! field of the selected row is picked below it,
	/// among the fields the row may be mapped to that no other row uses.
	/// </summary>
	public class OpportunityFieldMappingForm : BaseDialogForm
	{
		private DTODBCache m_dbCache;
		private ISyncFilter m_filter;
		private DTOOpportunityFieldInfo[] m_rows;
		private bool m_isFilling;

		private Label lblFieldMapping;
		private DataGrid dgFieldMapping;
		private Label lblActField;
		private ComboBox cmbActField;

		public OpportunityFieldMappingForm(DTODBCache dbCache, ISyncFilter filter)
		{
			m_dbCache = dbCache;
			m_filter = filter;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblFieldMapping = new Label();
			this.dgFieldMapping = new DataGrid();
			this.lblActField = new Label();
			this.cmbActField = new ComboBox();
			((System.ComponentModel.ISupportInitialize)(this.dgFieldMapping)).BeginInit();
			this.lblFieldMapping.Location = new Point(16, 8);
			this.lblFieldMapping.Size = new Size(528, 18);
			this.lblFieldMapping.Text = "Select a handheld field, then the Act! opportunity field it shows.";
			this.dgFieldMapping.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.dgFieldMapping.CaptionVisible = false;
			this.dgFieldMapping.Location = new Point(16, 28);
			this.dgFieldMapping.Name = "dgFieldMapping";
			this.dgFieldMapping.ReadOnly = true;
			this.dgFieldMapping.Size = new Size(528, 200);
			this.dgFieldMapping.CurrentCellChanged += new EventHandler(this.OnFieldMapping_CurrentCellChanged);
			this.lblActField.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.lblActField.Location = new Point(16, 240);
			this.lblActField.Size = new Size(100, 18);
			this.lblActField.Text = "Act! field:";
			this.cmbActField.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.cmbActField.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbActField.Location = new Point(120, 238);
			this.cmbActField.Name = "cmbActField";
			this.cmbActField.Size = new Size(250, 21);
			this.cmbActField.SelectionChangeCommitted += new EventHandler(this.OnActField_SelectionChangeCommitted);
			this.ClientSize = new Size(562, 312);
			this.Controls.Add(this.lblFieldMapping);
			this.Controls.Add(this.dgFieldMapping);
			this.Controls.Add(this.lblActField);
			this.Controls.Add(this.cmbActField);
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.Name = "OpportunityFieldMappingForm";
			this.Text = "Opportunity Field Mapping";
			((System.ComponentModel.ISupportInitialize)(this.dgFieldMapping)).EndInit();
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			// In the designer nothing is loaded, and base.OnForm_Load is skipped as well.
			if (this.DesignMode) return;

			m_rows = FieldMapUtil.CreateNewOpportunityFieldMappingDataSource(m_filter.DTOOpportunityFieldInfoList);
			// An empty array spares later Length checks and indexing any null tests.
			if (m_rows == null) m_rows = new DTOOpportunityFieldInfo[0];

			DataGridTableStyle ts = new DataGridTableStyle();
			// For an array data source the DataGrid matches a table style by the array's type
			// name, so this must match the type of m_rows or the columns below are not applied.
			ts.MappingName = "DTOOpportunityFieldInfo[]";
			ts.AlternatingBackColor = Color.LightGray;
			AddColumn(ts, "RecNo", ResourceMgr.getResourceString("map.header.recno"), 25);
			AddColumn(ts, "DisplayName", ResourceMgr.getResourceString("map.header.displayname"), 150);
			AddColumn(ts, "UserDefinedName", ResourceMgr.getResourceString("map.header.udn"), 150);
			AddColumn(ts, "SampleData", ResourceMgr.getResourceString("map.header.sampledata"), 150);
			dgFieldMapping.TableStyles.Add(ts);
			dgFieldMapping.DataSource = m_rows;
			// Shows the first row's choices, because no cell-change event has fired yet.
			if (m_rows.Length > 0)
				FillActFields(0);

			SetFormTitle();
			base.OnForm_Load(sender, e);
		}

		private void AddColumn(DataGridTableStyle ts, string mappingName, string header, int width)
		{
			DataGridTextBoxColumn col = new DataGridTextBoxColumn();
			col.MappingName = mappingName;
			col.HeaderText = header;
			col.Width = width;
			col.ReadOnly = true;
			ts.GridColumnStyles.Add(col);
		}

		/// <summary>
		/// The new opportunity field mapping.
		/// </summary>
		public DTOOpportunityFieldInfo[] GetDTOOpportunityFieldInfoList()
		{
			return m_rows;
		}

		private void OnFieldMapping_CurrentCellChanged(object sender, EventArgs e)
		{
			if (dgFieldMapping.CurrentRowIndex >= 0 && dgFieldMapping.CurrentRowIndex < m_rows.Length)
				FillActFields(dgFieldMapping.CurrentRowIndex);
		}

		/// <summary>
		/// The Act! fields this row may be mapped to, less those other rows use; "do not map" first.
		/// </summary>
		private void FillActFields(int row)
		{
			// Set before Items.Clear and SelectedItem so the commit handler ignores changes made
			// here.
			m_isFilling = true;
			string doNotMap = ResourceUtils.getDoNotMapString();
			ArrayList names = new ArrayList();
			names.Add(doNotMap);
			ArrayList options = m_rows[row].getMappedOptions();
			if (options != null)
			{
				foreach (string option in options)
				{
					PELTERIAFieldStruct fs = FieldStruct(option);
					// Example: if row 2 maps DB name X and this row's options are X and Y, only
					// "do not map" and Y's display name are listed; an option whose display name
					// is already listed is skipped too.
					if (fs == null || IsMappedElsewhere(option, row) || names.Contains(fs.DisplayName))
						continue;
					names.Add(fs.DisplayName);
				}
			}
			cmbActField.Items.Clear();
			cmbActField.Items.AddRange(names.ToArray());
			// Falls back to "do not map" when the row is unmapped or its display name is no longer
			// in the list.
			cmbActField.SelectedItem = m_rows[row].IsMapped && names.Contains(m_rows[row].DisplayName) ? m_rows[row].DisplayName : doNotMap;
			m_isFilling = false;
		}

		private PELTERIAFieldStruct FieldStruct(string dbName)
		{
			if (dbName == null || m_dbCache == null || m_dbCache.OpportunityFieldStructTable == null)
				return null;
			return m_dbCache.OpportunityFieldStructTable[dbName] as PELTERIAFieldStruct;
		}

		private bool IsMappedElsewhere(string dbName, int row)
		{
			for (int i = 0; i < m_rows.Length; i++)
				if (i != row && m_rows[i].DBName == dbName)
					return true;
			return false;
		}

		private void OnActField_SelectionChangeCommitted(object sender, EventArgs e)
		{
			int row = dgFieldMapping.CurrentRowIndex;
			if (m_isFilling || row < 0 || row >= m_rows.Length)
				return;

			DTOOpportunityFieldInfo item = m_rows[row];
			string selected = (string)cmbActField.SelectedItem;
			PELTERIAFieldStruct fs = null;
			string dbName = null;
			ArrayList options = item.getMappedOptions();
			if (options != null)
				foreach (string option in options)
				{
					PELTERIAFieldStruct candidate = FieldStruct(option);
					// The first option with the chosen display name that no other row uses wins;
					// when no option matches the chosen name, the row is reset below.
					if (candidate != null && candidate.DisplayName == selected && !IsMappedElsewhere(option, row))
					{
						fs = candidate;
						dbName = option;
						break;
					}
				}

			if (fs == null)
			{
				item.DBName = "";
				item.DisplayName = ResourceUtils.getDoNotMapString();
				// Unmapping puts the handheld name back as the name shown in the grid.
				item.UserDefinedName = item.HHName;
				item.SampleData = "";
				item.DropDownListName = "";
				item.SetFieldStruct(null);
			}
			else
			{
				item.DBName = dbName;
				item.DisplayName = fs.DisplayName;
				item.UserDefinedName = fs.DisplayName;
				item.SampleData = fs.SampleData;
				item.DropDownListName = fs.getFormattedDropDownListName();
				item.PELTERIADataType = fs.PELTERIADataType;
				item.AllowEmpty = fs.AllowEmpty;
				item.AllowMultiSelect = fs.AllowMultiSelect;
				item.SetFieldStruct(fs);
			}
			dgFieldMapping.Refresh();
			IsFormDirty = true;
		}

		protected override bool ValidateFormData()
		{
			bool valid = true;
			foreach (DTOOpportunityFieldInfo row in m_rows)
				if (row.IsMapped && row.UserDefinedName == "")
					valid = false;
			// The grid's Tag carries the result so that IsDataValid can report it beside the grid.
			dgFieldMapping.Tag = valid;
			return FormValidator.FieldIsValid(epDialogErrorProvider, dgFieldMapping, "Display names for mapped fields must not be empty!!!",
				new FormValidator.ControlValidator(FormValidator.IsDataValid));
		}
	}
}
