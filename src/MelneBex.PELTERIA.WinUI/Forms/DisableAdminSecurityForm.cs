/*
 * Asks for the admin password and, when applyChange was set, turns admin security off.
 * ValidateFormData checks the typed text against the password stored in the settings. SaveFormData
 * then clears UsePassword, stores an empty Password and marks the admin security change. With
 * applyChange false, SaveFormData leaves the settings as they were.
 */
using System;
using System.Windows.Forms;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.WinUI.BaseForms;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Turns admin security off, once the admin password is given.
	/// </summary>
	public class DisableAdminSecurityForm : BaseDialogForm
	{
		private PELTERIAAppSettingsMUP m_appSettings;
		private bool m_applyChange;
		private Label lblInfo;
		private Label lblPassword;
		private TextBox tbPassword;

		/// <param name="applyChange">OK turns admin security off in the settings (otherwise the dialog only checks the password).</param>
		public DisableAdminSecurityForm(PELTERIAAppSettingsMUP appSettings, bool applyChange)
		{
			InitializeComponent();
			m_appSettings = appSettings;
			m_applyChange = applyChange;
		}

		private void InitializeComponent()
		{
			this.lblInfo = new Label();
			this.lblPassword = new Label();
			this.tbPassword = new TextBox();
			this.SuspendLayout();
			this.lblInfo.Location = new System.Drawing.Point(16, 12);
			this.lblInfo.Size = new System.Drawing.Size(368, 32);
			this.lblInfo.Text = "Enter the admin password to turn admin security off.";
			AdminSecurityRows.Add(this, this.lblPassword, this.tbPassword, "Admin password:", "tbPassword", 52, 0);
			this.ClientSize = new System.Drawing.Size(400, 130);
			this.Controls.Add(this.lblInfo);
			this.Name = "DisableAdminSecurityForm";
			this.Text = "Disable admin security";
			this.ResumeLayout(false);
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		protected override bool ValidateFormData()
		{
			return FormValidator.FieldIsValid(epDialogErrorProvider, tbPassword, WinUIUtils.getResourceString("msg.currentpassword.incorect"),
				new FormValidator.ControlValidator(IsAdminPassword));
		}

		private bool IsAdminPassword(Control control)
		{
			// Uses the stored Password object's Equals with the typed text. m_appSettings and its
			// MUPPassword must not be null.
			return m_appSettings.MUPPassword.Equals(control.Text);
		}

		protected override void SaveFormData()
		{
			if (!m_applyChange)
				return;
			m_appSettings.UsePassword = false;
			m_appSettings.MUPPassword = new Password("");
			m_appSettings.IsAdminSecurityChanged = true;
		}
	}
}
