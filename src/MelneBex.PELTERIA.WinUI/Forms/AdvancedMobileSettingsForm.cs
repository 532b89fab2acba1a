/*
 * Carries six handheld permission flags through a dialog. The constructor takes the current values
 * and works out which boxes are locked. The load override shows the values, with locked boxes
 * unticked and disabled. SaveFormData first records, for each flag, whether its box now differs
 * from the value on entry, and only then takes the box's state as the new value. Callers read both
 * the new values and the Is...Changed flags from the properties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.WinUI.BaseForms;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// What a handheld user may do: one-way sync, export/import of contacts and calendar, send all data.
	/// Basic accounts can't export or import; with PELTERIA+ security and the console's password in use, export is
	/// off; a Browse Act! user syncs one way. The values and which of them changed are handed back to the wizard.
	/// </summary>
	public class AdvancedMobileSettingsForm : BaseDialogForm
	{
		/// <summary>
		/// The current values. SaveFormData replaces them with the box states.
		/// </summary>
		private bool m_oneWaySync, m_allowExport, m_allowImport, m_allowCalendarExport, m_allowCalendarImport, m_allowSendAllData;
		/// <summary>
		/// Set only in SaveFormData, so each one reads false until it has run.
		/// </summary>
		private bool m_isOneWaySyncChanged, m_isAllowExportChanged, m_isAllowImportChanged, m_isAllowCalendarExportChanged,
			m_isAllowCalendarImportChanged, m_isAllowSendAllDataChanged;
		private bool m_isExportLocked, m_isImportLocked, m_isBrowseUser;

		private CheckBox cbOneWaySync, cbAllowExport, cbAllowImport, cbAllowCalendarExport, cbAllowCalendarImport, cbAllowSendAllData;

		public AdvancedMobileSettingsForm(bool oneWaySync, bool allowExport, bool allowImport, bool allowCalendarExport,
			bool securityPurchased, bool allowSendAllData, bool allowCalendarImport, PELTERIAAppSettingsMUP appSettings,
			bool isAccountBasic, bool isBrowseUser)
		{
			// A browse user is forced to one-way sync. For example, oneWaySync false with
			// isBrowseUser true gives true, and the load override disables the box so the user
			// cannot clear it.
			m_oneWaySync = oneWaySync || isBrowseUser;
			m_allowExport = allowExport;
			m_allowImport = allowImport;
			m_allowCalendarExport = allowCalendarExport;
			m_allowCalendarImport = allowCalendarImport;
			m_allowSendAllData = allowSendAllData;
			// Export is locked for a basic account, or when security was purchased and the
			// settings use a password. A null appSettings locks export only for a basic account.
			m_isExportLocked = isAccountBasic || (securityPurchased && appSettings != null && appSettings.UsePassword);
			m_isImportLocked = isAccountBasic;
			m_isBrowseUser = isBrowseUser;
			InitializeComponent();
		}

		/// <summary>
		/// Builds a 368 by 20 check box at x = 16 and the given y, and adds it to the form. It
		/// returns the box so the caller can keep it in a field.
		/// </summary>
		private CheckBox AddCheckBox(string name, string text, int y)
		{
			CheckBox cb = new CheckBox();
			cb.Location = new Point(16, y);
			cb.Name = name;
			cb.Size = new Size(368, 20);
			cb.Text = text;
			this.Controls.Add(cb);
			return cb;
		}

		private void InitializeComponent()
		{
			this.cbOneWaySync = AddCheckBox("cbOneWaySync", "One-way sync (Act! to handheld only)", 16);
			this.cbAllowExport = AddCheckBox("cbAllowExport", "Allow export of contacts from the handheld", 44);
			this.cbAllowImport = AddCheckBox("cbAllowImport", "Allow import of contacts to the handheld", 72);
			this.cbAllowCalendarExport = AddCheckBox("cbAllowCalendarExport", "Allow export of the calendar from the handheld", 100);
			this.cbAllowCalendarImport = AddCheckBox("cbAllowCalendarImport", "Allow import of the calendar to the handheld", 128);
			this.cbAllowSendAllData = AddCheckBox("cbAllowSendAllData", "Allow the handheld to ask for all data again", 156);
			this.ClientSize = new Size(400, 230);
			this.Name = "AdvancedMobileSettingsForm";
			this.Text = "Advanced Handheld Settings";
		}

		public bool OneWaySync { get { return m_oneWaySync; } }
		public bool AllowExport { get { return m_allowExport; } }
		public bool AllowImport { get { return m_allowImport; } }
		public bool AllowCalendarExport { get { return m_allowCalendarExport; } }
		public bool AllowCalendarImport { get { return m_allowCalendarImport; } }
		public bool AllowSendAllData { get { return m_allowSendAllData; } }
		public bool IsOneWaySyncChanged { get { return m_isOneWaySyncChanged; } }
		public bool IsAllowExportChanged { get { return m_isAllowExportChanged; } }
		public bool IsAllowImportChanged { get { return m_isAllowImportChanged; } }
		public bool IsAllowCalendarExportChanged { get { return m_isAllowCalendarExportChanged; } }
		public bool IsAllowCalendarImportChanged { get { return m_isAllowCalendarImportChanged; } }
		public bool IsAllowSendAllDataChanged { get { return m_isAllowSendAllDataChanged; } }

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			cbOneWaySync.Checked = m_oneWaySync;
			cbOneWaySync.Enabled = !m_isBrowseUser;
			// A locked flag is shown unticked even when its stored value is true.
			cbAllowExport.Checked = m_allowExport && !m_isExportLocked;
			cbAllowCalendarExport.Checked = m_allowCalendarExport && !m_isExportLocked;
			cbAllowExport.Enabled = cbAllowCalendarExport.Enabled = !m_isExportLocked;
			cbAllowImport.Checked = m_allowImport && !m_isImportLocked;
			cbAllowCalendarImport.Checked = m_allowCalendarImport && !m_isImportLocked;
			cbAllowImport.Enabled = cbAllowCalendarImport.Enabled = !m_isImportLocked;
			cbAllowSendAllData.Checked = m_allowSendAllData;
			SetFormTitle();
			base.OnForm_Load(sender, e);
		}

		protected override void SaveFormData()
		{
			// The comparisons must come before the values are overwritten below. Locked boxes stay
			// unticked, so a locked flag stored as true comes back changed. For example,
			// allowExport true on a basic account gives IsAllowExportChanged true and AllowExport
			// false. A browse user's m_oneWaySync is already true, so no change is reported even
			// if the caller passed false.
			m_isOneWaySyncChanged = m_oneWaySync != cbOneWaySync.Checked;
			m_isAllowExportChanged = m_allowExport != cbAllowExport.Checked;
			m_isAllowImportChanged = m_allowImport != cbAllowImport.Checked;
			m_isAllowCalendarExportChanged = m_allowCalendarExport != cbAllowCalendarExport.Checked;
			m_isAllowCalendarImportChanged = m_allowCalendarImport != cbAllowCalendarImport.Checked;
			m_isAllowSendAllDataChanged = m_allowSendAllData != cbAllowSendAllData.Checked;
			m_oneWaySync = cbOneWaySync.Checked;
			m_allowExport = cbAllowExport.Checked;
			m_allowImport = cbAllowImport.Checked;
			m_allowCalendarExport = cbAllowCalendarExport.Checked;
			m_allowCalendarImport = cbAllowCalendarImport.Checked;
			m_allowSendAllData = cbAllowSendAllData.Checked;
		}
	}
}
