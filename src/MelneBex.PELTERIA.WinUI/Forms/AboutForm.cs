/*
 * Shows a fixed-size about box. The load handler sets the window title and the product label from
 * the application name, using PELTERIA when that name is null or empty, and sets the version label
 * from the version of the executing assembly.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// The console's name, version and maker.
	/// </summary>
	public class AboutForm : Form
	{
		private Label lblProduct;
		private Label lblVersion;
		private Label lblCopyright;
		private Button btnOK;

		public AboutForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// OK is both the accept and the cancel button, so Enter and Esc each close the dialog with
		/// DialogResult.OK.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblProduct = new Label();
			this.lblVersion = new Label();
			this.lblCopyright = new Label();
			this.btnOK = new Button();
			this.SuspendLayout();
			this.lblProduct.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.lblProduct.Location = new System.Drawing.Point(16, 16);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new System.Drawing.Size(328, 24);
			this.lblVersion.Location = new System.Drawing.Point(16, 48);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(328, 18);
			this.lblCopyright.Location = new System.Drawing.Point(16, 70);
			this.lblCopyright.Name = "lblCopyright";
			this.lblCopyright.Size = new System.Drawing.Size(328, 18);
			this.lblCopyright.Text = "Copyright \u00a9 MelneBex. All rights reserved.";
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.FlatStyle = FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(269, 100);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Text = "OK";
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(360, 136);
			this.Controls.Add(this.lblProduct);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblCopyright);
			this.Controls.Add(this.btnOK);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Load += new EventHandler(this.OnForm_Load);
			this.ResumeLayout(false);
		}

		private void OnForm_Load(object sender, EventArgs e)
		{
			string appName = GlobalUtils.GetPELTERIAApplicationName();
			if (appName == null || appName.Length == 0)
				appName = "PELTERIA";
			this.Text = "About " + appName;
			lblProduct.Text = appName;
			lblVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}
	}
}
