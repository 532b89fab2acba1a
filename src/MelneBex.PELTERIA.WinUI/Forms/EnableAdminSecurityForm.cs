/*
 * Takes a new admin password twice and, when applyChange was set, stores it and turns admin
 * security on. AdminSecurityRows lays out both rows. ValidateFormData checks the length of the
 * first box and that the second box matches it. SaveFormData writes the new Password, sets
 * UsePassword and marks the admin security change, and with applyChange false it leaves the
 * settings unchanged.
 */
using System;
using System.Windows.Forms;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.WinUI.BaseForms;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Turns admin security on: the console then asks for the admin password set here at start, and the
	/// handhelds with security purchased lose their export rights.
	/// </summary>
	public class EnableAdminSecurityForm : BaseDialogForm
	{
		private PELTERIAAppSettingsMUP m_appSettings;
		private bool m_applyChange;
		private Label lblInfo;
		private Label lblNewPassword;
		private TextBox tbNewPassword;
		private Label lblConfirmPassword;
		private TextBox tbConfirmPassword;

		/// <param name="applyChange">OK turns admin security on in the settings (otherwise the dialog only takes the password).</param>
		public EnableAdminSecurityForm(PELTERIAAppSettingsMUP appSettings, bool applyChange)
		{
			InitializeComponent();
			m_appSettings = appSettings;
			m_applyChange = applyChange;
		}

		private void InitializeComponent()
		{
			this.lblInfo = new Label();
			this.lblNewPassword = new Label();
			this.tbNewPassword = new TextBox();
			this.lblConfirmPassword = new Label();
			this.tbConfirmPassword = new TextBox();
			this.SuspendLayout();
			this.lblInfo.Location = new System.Drawing.Point(16, 12);
			this.lblInfo.Size = new System.Drawing.Size(368, 32);
			this.lblInfo.Text = "Enter the admin password the console will ask for at start.";
			AdminSecurityRows.Add(this, this.lblNewPassword, this.tbNewPassword, "Admin password:", "tbNewPassword", 52, 0);
			AdminSecurityRows.Add(this, this.lblConfirmPassword, this.tbConfirmPassword, "Confirm password:", "tbConfirmPassword", 84, 1);
			this.ClientSize = new System.Drawing.Size(400, 160);
			this.Controls.Add(this.lblInfo);
			this.Name = "EnableAdminSecurityForm";
			this.Text = "Enable admin security";
			this.ResumeLayout(false);
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		protected override bool ValidateFormData()
		{
			// Both checks always run (&= rather than &&), so each box is checked against its own
			// message. For example, a 4-character password typed twice fails only the length
			// check.
			bool valid = FormValidator.FieldIsValid(epDialogErrorProvider, tbNewPassword, WinUIUtils.getResourceString("msg.newpassword.length"),
				new FormValidator.ControlValidator(AdminSecurityRows.HasPasswordLength));
			valid &= FormValidator.FieldIsValid(epDialogErrorProvider, tbConfirmPassword, WinUIUtils.getResourceString("msg.newpassword.confirm"),
				new FormValidator.ControlValidator(IsConfirmed));
			return valid;
		}

		private bool IsConfirmed(Control control)
		{
			// An exact, case-sensitive string match with the first box.
			return control.Text.Equals(tbNewPassword.Text);
		}

		protected override void SaveFormData()
		{
			if (!m_applyChange)
				return;
			m_appSettings.MUPPassword = new Password(tbNewPassword.Text);
			m_appSettings.UsePassword = true;
			m_appSettings.IsAdminSecurityChanged = true;
		}
	}

	/// <summary>
	/// A label and password box row of the admin security dialogs.
	/// </summary>
	internal sealed class AdminSecurityRows
	{
		private AdminSecurityRows()
		{
		}

		/// <summary>
		/// Places a 130-wide label and a 200-wide masked text box on one row at the given top, with
		/// the box at x = 150, and adds both to the form. Only the box gets a name and a tab index.
		/// </summary>
		public static void Add(Form form, Label label, TextBox textBox, string text, string name, int top, int tabIndex)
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
			form.Controls.Add(label);
			form.Controls.Add(textBox);
		}

		/// <summary>An admin password has 6 to 10 characters.</summary>
		public static bool HasPasswordLength(Control control)
		{
			// Counts characters: lengths 6 and 10 pass, while 5, 11 and an empty box fail.
			return control.Text.Length >= 6 && control.Text.Length <= 10;
		}
	}
}
