/*
 * Sets a new password for one PELTERIA user on the PELTERIA server. Validation first checks the
 * length and the confirmation locally. Only when both pass does it send the request, using the
 * server URL from the app settings and the user's current decrypted password. The server's answer
 * becomes the validation result, and any exception is shown as a warning and counts as failure.
 */
using System;
using System.Windows.Forms;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.WinUI.BaseForms;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Takes a new PELTERIA password for a user (typed twice) and changes it on the PELTERIA server;
	/// the caller keeps it in the user's settings. A refusal of the server keeps the dialog open.
	/// </summary>
	public class ResetPasswordForm : BaseDialogForm
	{
		private MainController m_mainController;
		private PELTERIAUser m_pelteriaUser;
		private Label lblUser;
		private Label lblNewPassword;
		private TextBox tbNewPassword;
		private Label lblConfirmPassword;
		private TextBox tbConfirmPassword;

		public ResetPasswordForm(MainController mainController, PELTERIAUser pelteriaUser)
		{
			InitializeComponent();
			m_mainController = mainController;
			m_pelteriaUser = pelteriaUser;
		}

		/// <summary>
		/// The user's new password.
		/// </summary>
		public string NewUserPassword
		{
			get { return tbNewPassword.Text; }
		}

		private void InitializeComponent()
		{
			this.lblUser = new Label();
			this.lblNewPassword = new Label();
			this.tbNewPassword = new TextBox();
			this.lblConfirmPassword = new Label();
			this.tbConfirmPassword = new TextBox();
			this.SuspendLayout();
			this.lblUser.Location = new System.Drawing.Point(16, 12);
			this.lblUser.Name = "lblUser";
			this.lblUser.Size = new System.Drawing.Size(368, 32);
			AdminSecurityRows.Add(this, this.lblNewPassword, this.tbNewPassword, "New password:", "tbNewPassword", 52, 0);
			AdminSecurityRows.Add(this, this.lblConfirmPassword, this.tbConfirmPassword, "Confirm password:", "tbConfirmPassword", 84, 1);
			this.ClientSize = new System.Drawing.Size(400, 160);
			this.Controls.Add(this.lblUser);
			this.Name = "ResetPasswordForm";
			this.Text = "Reset user password";
			this.ResumeLayout(false);
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			lblUser.Text = "New password for PELTERIA user " + m_pelteriaUser.PELTERIAUserName + ":";
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		protected override bool ValidateFormData()
		{
			// Combining with &= runs both checks, so each field's error mark is updated.
			bool valid = FormValidator.FieldIsValid(epDialogErrorProvider, tbNewPassword, WinUIUtils.getResourceString("msg.newpasswordreset.length"),
				new FormValidator.ControlValidator(HasPasswordLength));
			valid &= FormValidator.FieldIsValid(epDialogErrorProvider, tbConfirmPassword, WinUIUtils.getResourceString("msg.newpassword.confirm"),
				new FormValidator.ControlValidator(IsConfirmed));
			// The && keeps the server call from running when a local check has failed.
			return valid && ChangePasswordOnServer();
		}

		private bool ChangePasswordOnServer()
		{
			try
			{
				// The request's result is returned as it stands; false fails validation.
				return new PELTERIAHttpManager().ChangePasswordRequest(m_mainController.ConfigurationManager.AppSettings.PELTERIAServer,
					m_pelteriaUser.PELTERIAUserName, m_pelteriaUser.PELTERIAPassword.getDecryptedText(), tbNewPassword.Text);
			}
			catch (Exception ex)
			{
				GlobalUtils.Message(ex.Message, MessageBoxIcon.Warning);
				return false;
			}
		}

		private static bool HasPasswordLength(Control control)
		{
			// Only a minimum applies here: six characters or more pass, e.g. "abc123", with no
			// upper limit.
			return control.Text.Length >= 6;
		}

		private bool IsConfirmed(Control control)
		{
			return control.Text.Equals(tbNewPassword.Text);
		}
	}
}
