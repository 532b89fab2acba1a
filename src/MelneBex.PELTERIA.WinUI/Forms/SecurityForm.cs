/*
 * Edits the handheld security settings held in the MUP app settings. Values are loaded into the
 * controls on load. On save they are written back into the same PELTERIASecurity object, and
 * IsAdminSecurityChanged is then set.
 */
using System;
using System.Windows.Forms;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.WinUI.BaseForms;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Handheld security (PELTERIASecurity): after how many failed logins a handheld is locked or disabled,
	/// and whether its data is wiped then.
	/// </summary>
	public class SecurityForm : BaseDialogForm
	{
		private PELTERIAAppSettingsMUP m_appSettings;
		private Label lblLockAfter;
		private NumericUpDown nudLockAfter;
		private Label lblDisableAfter;
		private NumericUpDown nudDisableAfter;
		private CheckBox cbWipeData;

		public SecurityForm(PELTERIAAppSettingsMUP appSettings)
		{
			InitializeComponent();
			m_appSettings = appSettings;
		}

		private void InitializeComponent()
		{
			this.lblLockAfter = new Label();
			this.nudLockAfter = new NumericUpDown();
			this.lblDisableAfter = new Label();
			this.nudDisableAfter = new NumericUpDown();
			this.cbWipeData = new CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.nudLockAfter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudDisableAfter)).BeginInit();
			this.SuspendLayout();
			this.lblLockAfter.Location = new System.Drawing.Point(16, 16);
			this.lblLockAfter.Size = new System.Drawing.Size(284, 21);
			this.lblLockAfter.Text = "Lock the handheld after (failed logins, 0 = never):";
			this.lblLockAfter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.nudLockAfter.Location = new System.Drawing.Point(300, 16);
			this.nudLockAfter.Maximum = 99;
			this.nudLockAfter.Name = "nudLockAfter";
			this.nudLockAfter.Size = new System.Drawing.Size(60, 21);
			this.nudLockAfter.TabIndex = 0;
			this.lblDisableAfter.Location = new System.Drawing.Point(16, 48);
			this.lblDisableAfter.Size = new System.Drawing.Size(284, 21);
			this.lblDisableAfter.Text = "Disable it after (failed logins, 0 = never):";
			this.lblDisableAfter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.nudDisableAfter.Location = new System.Drawing.Point(300, 48);
			this.nudDisableAfter.Maximum = 99;
			this.nudDisableAfter.Name = "nudDisableAfter";
			this.nudDisableAfter.Size = new System.Drawing.Size(60, 21);
			this.nudDisableAfter.TabIndex = 1;
			this.cbWipeData.Location = new System.Drawing.Point(16, 80);
			this.cbWipeData.Name = "cbWipeData";
			this.cbWipeData.Size = new System.Drawing.Size(344, 21);
			this.cbWipeData.TabIndex = 2;
			this.cbWipeData.Text = "Wipe the handheld's data when it is disabled";
			this.ClientSize = new System.Drawing.Size(400, 160);
			this.Controls.Add(this.lblLockAfter);
			this.Controls.Add(this.nudLockAfter);
			this.Controls.Add(this.lblDisableAfter);
			this.Controls.Add(this.nudDisableAfter);
			this.Controls.Add(this.cbWipeData);
			this.Name = "SecurityForm";
			this.Text = "Security";
			((System.ComponentModel.ISupportInitialize)(this.nudLockAfter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudDisableAfter)).EndInit();
			this.ResumeLayout(false);
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			PELTERIASecurity security = m_appSettings.PELTERIASecurity;
			// Clamped to the up-down's 0–99 range, because assigning a Value outside Minimum and
			// Maximum throws; e.g. 150 shows as 99 and -3 as 0.
			nudLockAfter.Value = Math.Max(0, Math.Min(security.lockAfter, 99));
			nudDisableAfter.Value = Math.Max(0, Math.Min(security.disableAfter, 99));
			cbWipeData.Checked = security.wipeData;
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		protected override void SaveFormData()
		{
			PELTERIASecurity security = m_appSettings.PELTERIASecurity;
			security.lockAfter = (int)nudLockAfter.Value;
			security.disableAfter = (int)nudDisableAfter.Value;
			security.wipeData = cbWipeData.Checked;
			// The flag is set on every save, whether or not any value changed.
			m_appSettings.IsAdminSecurityChanged = true;
		}
	}
}
