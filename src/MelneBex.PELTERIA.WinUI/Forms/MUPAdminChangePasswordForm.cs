/*
 * Adds or changes the console's admin password kept in the MUP app settings. On load it checks
 * whether a password is already set. If so, the current-password row is enabled and the OK button
 * gets the change text; otherwise the row is disabled and the button gets the add text. Validation
 * checks all three fields in one pass, and the caller reads the new password from
 * NewAdminPassword.
 */
using System;
using System.Windows.Forms;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.WinUI.BaseForms;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Sets the console's admin password: the current one (when there is one), the new one and its confirmation.
	/// </summary>
	public class MUPAdminChangePasswordForm : BaseDialogForm
	{
		private PELTERIAAppSettingsMUP m_appSettings;
		private Label lblCurrentPassword;
		private TextBox tbCurrentPassword;
		private Label lblNewPassword;
		private TextBox tbNewPassword;
		private Label lblConfirmPassword;
		private TextBox tbConfirmPassword;

		public MUPAdminChangePasswordForm(PELTERIAAppSettingsMUP appSettings)
		{
			InitializeComponent();
			m_appSettings = appSettings;
		}

		/// <summary>
		/// The new admin password.
		/// </summary>
		public string NewAdminPassword
		{
			get { return tbNewPassword.Text; }
		}

		private void InitializeComponent()
		{
			this.lblCurrentPassword = new Label();
			this.tbCurrentPassword = new TextBox();
			this.lblNewPassword = new Label();
			this.tbNewPassword = new TextBox();
			this.lblConfirmPassword = new Label();
			this.tbConfirmPassword = new TextBox();
			this.SuspendLayout();
			AddPasswordRow(this.lblCurrentPassword, this.tbCurrentPassword, "Current password:", "tbCurrentPassword", 16, 0);
			AddPasswordRow(this.lblNewPassword, this.tbNewPassword, "New password:", "tbNewPassword", 48, 1);
			AddPasswordRow(this.lblConfirmPassword, this.tbConfirmPassword, "Confirm password:", "tbConfirmPassword", 80, 2);
			this.ClientSize = new System.Drawing.Size(400, 160);
			this.Name = "MUPAdminChangePasswordForm";
			this.Text = "Admin password";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Lays out one label and masked text box at the given vertical offset; the three rows sit
		/// 32 pixels apart, at 16, 48 and 80.
		/// </summary>
		private void AddPasswordRow(Label label, TextBox textBox, string text, string name, int top, int tabIndex)
		{
			label.Location = new System.Drawing.Point(16, top);
			label.Size = new System.Drawing.Size(130, 21);
			label.Text = text;
			label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			textBox.Location = new System.Drawing.Point(150, top);
			textBox.Name = name;
			textBox.PasswordChar = '*';
			textBox.Size = new System.Drawing.Size(200, 21);
			textBox.TabIndex = tabIndex;
			this.Controls.Add(label);
			this.Controls.Add(textBox);
		}

		private bool HasAdminPassword
		{
			get { return m_appSettings.MUPPassword != null && m_appSettings.MUPPassword.getDecryptedText().Length > 0; }
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			lblCurrentPassword.Enabled = tbCurrentPassword.Enabled = HasAdminPassword;
			btnOKNext.Text = WinUIUtils.getResourceString(HasAdminPassword ? "text.adminpassword.change" : "text.adminpassword.add");
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		protected override bool ValidateFormData()
		{
			// Each check is combined with &=, so every field is evaluated and gets its error mark
			// set or cleared even after an earlier one fails.
			bool valid = FormValidator.FieldIsValid(epDialogErrorProvider, tbCurrentPassword, WinUIUtils.getResourceString("msg.currentpassword.incorect"),
				new FormValidator.ControlValidator(IsCurrentPassword));
			valid &= FormValidator.FieldIsValid(epDialogErrorProvider, tbNewPassword, WinUIUtils.getResourceString("msg.newpassword.length"),
				new FormValidator.ControlValidator(HasPasswordLength));
			valid &= FormValidator.FieldIsValid(epDialogErrorProvider, tbConfirmPassword, WinUIUtils.getResourceString("msg.newpassword.confirm"),
				new FormValidator.ControlValidator(IsConfirmed));
			return valid;
		}

		private bool IsCurrentPassword(Control control)
		{
			// With no admin password set, any text passes, which matches the current-password box
			// being disabled in that case; otherwise the comparison is left to the settings'
			// password object's Equals.
			return !HasAdminPassword || m_appSettings.MUPPassword.Equals(control.Text);
		}

		private static bool HasPasswordLength(Control control)
		{
			// Example: "abc12" (5 characters) fails, "abc123" (6) and any 10-character text pass,
			// and 11 characters fail.
			return control.Text.Length >= 6 && control.Text.Length <= 10;
		}

		private bool IsConfirmed(Control control)
		{
			// Exact comparison, case included, against the new-password box as it is at validation
			// time.
			return control.Text.Equals(tbNewPassword.Text);
		}
	}
}
