/*
 * Chooses the server URL: either the default one, taken from a fresh PELTERIAAppSettingsMUP, or
 * another URL typed in. The list comes from ResourceUtils.createSyncServersList, with index 0 as
 * the default and OtherServer as the typed choice. The URL box is enabled only for the typed
 * choice. SaveFormData turns the choice back into the URL that ServerUrl returns.
 */
using System;
using System.Windows.Forms;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.WinUI.BaseForms;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Picks the PELTERIA server the console and the sync engine talk to: the PELTERIA server, or another one by its URL.
	/// </summary>
	public class SelectSyncServerForm : BaseDialogForm
	{
		private const int OtherServer = 1;

		private string m_serverUrl;
		private string m_defaultServerUrl = new PELTERIAAppSettingsMUP().PELTERIAServer;
		private Label lblSelectServer;
		private ComboBox cmbSelectServer;
		private Label lblOtherServerUrl;
		private TextBox tbOtherServerUrl;

		public SelectSyncServerForm(string serverUrl)
		{
			InitializeComponent();
			m_serverUrl = serverUrl;
		}

		/// <summary>
		/// The URL of the server picked.
		/// </summary>
		public string ServerUrl
		{
			get { return m_serverUrl; }
		}

		private void InitializeComponent()
		{
			this.lblSelectServer = new Label();
			this.cmbSelectServer = new ComboBox();
			this.lblOtherServerUrl = new Label();
			this.tbOtherServerUrl = new TextBox();
			this.SuspendLayout();
			this.lblSelectServer.Location = new System.Drawing.Point(16, 16);
			this.lblSelectServer.Size = new System.Drawing.Size(100, 21);
			this.lblSelectServer.Text = "Sync server:";
			this.lblSelectServer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.cmbSelectServer.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbSelectServer.Location = new System.Drawing.Point(120, 16);
			this.cmbSelectServer.Name = "cmbSelectServer";
			this.cmbSelectServer.Size = new System.Drawing.Size(260, 21);
			this.cmbSelectServer.TabIndex = 0;
			this.cmbSelectServer.SelectedIndexChanged += new EventHandler(this.OnSelectServer_SelectedIndexChanged);
			this.lblOtherServerUrl.Location = new System.Drawing.Point(16, 48);
			this.lblOtherServerUrl.Size = new System.Drawing.Size(100, 21);
			this.lblOtherServerUrl.Text = "Server URL:";
			this.lblOtherServerUrl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tbOtherServerUrl.Location = new System.Drawing.Point(120, 48);
			this.tbOtherServerUrl.Name = "tbOtherServerUrl";
			this.tbOtherServerUrl.Size = new System.Drawing.Size(260, 21);
			this.tbOtherServerUrl.TabIndex = 1;
			this.ClientSize = new System.Drawing.Size(400, 130);
			this.Controls.Add(this.lblSelectServer);
			this.Controls.Add(this.cmbSelectServer);
			this.Controls.Add(this.lblOtherServerUrl);
			this.Controls.Add(this.tbOtherServerUrl);
			this.Name = "SelectSyncServerForm";
			this.Text = "Select sync server";
			this.ResumeLayout(false);
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			cmbSelectServer.DataSource = ResourceUtils.createSyncServersList();
			cmbSelectServer.DisplayMember = "Data";
			cmbSelectServer.ValueMember = "EnumValue";
			// A null, empty or default URL selects the default entry; any other URL selects the
			// other entry with that URL filled in.
			if (m_serverUrl == null || m_serverUrl.Length == 0 || m_serverUrl.Equals(m_defaultServerUrl))
			{
				cmbSelectServer.SelectedIndex = 0;
				tbOtherServerUrl.Text = "";
			}
			else
			{
				cmbSelectServer.SelectedIndex = OtherServer;
				tbOtherServerUrl.Text = m_serverUrl;
			}
			// Set here as well, because the handler does not run when the index did not change.
			tbOtherServerUrl.Enabled = cmbSelectServer.SelectedIndex == OtherServer;

			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		private void OnSelectServer_SelectedIndexChanged(object sender, EventArgs e)
		{
			tbOtherServerUrl.Enabled = cmbSelectServer.SelectedIndex == OtherServer;
		}

		protected override bool ValidateFormData()
		{
			if (cmbSelectServer.SelectedIndex != OtherServer)
				return true;
			return FormValidator.FieldIsValid(epDialogErrorProvider, tbOtherServerUrl, WinUIUtils.getResourceString("warn.serverurl.empty"), new FormValidator.ControlValidator(FormValidator.HasTextValidator));
		}

		protected override void SaveFormData()
		{
			// With the default entry chosen, the default URL is saved and any text typed in the
			// URL box is dropped.
			if (cmbSelectServer.SelectedIndex == OtherServer)
			{
				m_serverUrl = tbOtherServerUrl.Text.Trim();
				// Example: "abc" is saved as "abc/", while text already ending in a slash is kept
				// as it is.
				if (!m_serverUrl.EndsWith("/"))
					m_serverUrl += "/";
			}
			else
				m_serverUrl = m_defaultServerUrl;
		}
	}
}
