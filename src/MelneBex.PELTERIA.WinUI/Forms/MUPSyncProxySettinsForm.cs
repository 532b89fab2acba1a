/*
 * Edits the proxy settings used to reach the PELTERIA server. OnForm_Load copies the settings
 * passed in into the controls. EnableControls, run again whenever either check box changes,
 * enables the address fields only with the proxy on and the credential fields only when
 * authorization is also on. Validation is skipped when no proxy is used. SaveFormData builds a new
 * ProxySettings from the controls and replaces the held one, so the object given to the
 * constructor is never written to.
 */
using System;
using System.Windows.Forms;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.WinUI.BaseForms;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Edits a copy of the proxy settings the PELTERIA server is reached through; OK hands the copy back (ProxySettings).
	/// </summary>
	public class MUPSyncProxySettinsForm : BaseDialogForm
	{
		private ProxySettings m_proxySettings;
		private CheckBox cbUseProxy;
		private Label lblAddress;
		private TextBox tbAddress;
		private Label lblPort;
		private TextBox tbPort;
		private Label lblProtocol;
		private ComboBox cmbProtocol;
		private CheckBox cbAuthorization;
		private Label lblUserName;
		private TextBox tbUserName;
		private Label lblPassword;
		private TextBox tbPassword;

		public MUPSyncProxySettinsForm(ProxySettings proxySettings)
		{
			InitializeComponent();
			m_proxySettings = proxySettings;
		}

		/// <summary>
		/// The proxy settings as edited.
		/// </summary>
		public ProxySettings ProxySettings
		{
			get { return m_proxySettings; }
		}

		private void InitializeComponent()
		{
			this.cbUseProxy = new CheckBox();
			this.lblAddress = new Label();
			this.tbAddress = new TextBox();
			this.lblPort = new Label();
			this.tbPort = new TextBox();
			this.lblProtocol = new Label();
			this.cmbProtocol = new ComboBox();
			this.cbAuthorization = new CheckBox();
			this.lblUserName = new Label();
			this.tbUserName = new TextBox();
			this.lblPassword = new Label();
			this.tbPassword = new TextBox();
			this.SuspendLayout();
			this.cbUseProxy.Location = new System.Drawing.Point(16, 12);
			this.cbUseProxy.Name = "cbUseProxy";
			this.cbUseProxy.Size = new System.Drawing.Size(300, 21);
			this.cbUseProxy.Text = "Connect through a proxy server";
			this.cbUseProxy.CheckedChanged += new EventHandler(this.OnCheckBox_CheckedChanged);
			AddRow(this.lblAddress, this.tbAddress, "Address:", "tbAddress", 40);
			AddRow(this.lblPort, this.tbPort, "Port:", "tbPort", 68);
			AddRow(this.lblProtocol, this.cmbProtocol, "HTTP version:", "cmbProtocol", 96);
			this.cmbProtocol.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbProtocol.Items.AddRange(new object[] { "HTTP 1.0", "HTTP 1.1" });
			this.cbAuthorization.Location = new System.Drawing.Point(16, 128);
			this.cbAuthorization.Name = "cbAuthorization";
			this.cbAuthorization.Size = new System.Drawing.Size(300, 21);
			this.cbAuthorization.Text = "The proxy requires a user name and password";
			this.cbAuthorization.CheckedChanged += new EventHandler(this.OnCheckBox_CheckedChanged);
			AddRow(this.lblUserName, this.tbUserName, "User name:", "tbUserName", 156);
			AddRow(this.lblPassword, this.tbPassword, "Password:", "tbPassword", 184);
			this.tbPassword.PasswordChar = '*';
			this.ClientSize = new System.Drawing.Size(400, 260);
			this.Controls.Add(this.cbUseProxy);
			this.Controls.Add(this.cbAuthorization);
			this.Name = "MUPSyncProxySettinsForm";
			this.Text = "Proxy settings";
			this.ResumeLayout(false);
		}

		private void AddRow(Label label, Control control, string text, string name, int top)
		{
			label.Location = new System.Drawing.Point(32, top);
			label.Size = new System.Drawing.Size(100, 21);
			label.Text = text;
			label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			control.Location = new System.Drawing.Point(140, top);
			control.Name = name;
			control.Size = new System.Drawing.Size(220, 21);
			this.Controls.Add(label);
			this.Controls.Add(control);
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			cbUseProxy.Checked = m_proxySettings.Enabled;
			tbAddress.Text = m_proxySettings.Address;
			tbPort.Text = m_proxySettings.Port;
			// The enum value serves as the list index: 0 selects "HTTP 1.0" and 1 selects "HTTP
			// 1.1", so the enum and the item order in InitializeComponent must stay aligned.
			cmbProtocol.SelectedIndex = (int)m_proxySettings.ProtocolVersion;
			cbAuthorization.Checked = m_proxySettings.AuthorizationRequired;
			tbUserName.Text = m_proxySettings.ProxyUserName;
			tbPassword.Text = m_proxySettings.ProxyPassword.getDecryptedText();
			EnableControls();
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		private void OnCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			EnableControls();
		}

		private void EnableControls()
		{
			bool useProxy = cbUseProxy.Checked;
			tbAddress.Enabled = tbPort.Enabled = cmbProtocol.Enabled = cbAuthorization.Enabled = useProxy;
			// Example: with the proxy off and authorization still ticked, user name and password
			// stay disabled, because both flags must be set.
			tbUserName.Enabled = tbPassword.Enabled = useProxy && cbAuthorization.Checked;
		}

		protected override string DialogAbortedWarningMessage
		{
			get { return WinUIUtils.getResourceString("warn.changes.discarded"); }
		}

		protected override bool ValidateFormData()
		{
			if (!cbUseProxy.Checked)
				return true;
			bool valid = FormValidator.FieldIsValid(epDialogErrorProvider, tbAddress, WinUIUtils.getResourceString("msg.proxy.address.data.invalid"),
				new FormValidator.ControlValidator(FormValidator.HasTextValidator));
			// The port passes when its trimmed text parses as a long, e.g. " 8080 "; text such as
			// "80a" fails.
			valid &= FormValidator.FieldIsValid(epDialogErrorProvider, tbPort, WinUIUtils.getResourceString("msg.proxy.port.data.invalid"),
				new FormValidator.ControlValidator(FormValidator.IsNumericValidator));
			// The user name is required only with authorization on; the password is never checked.
			if (cbAuthorization.Checked)
				valid &= FormValidator.FieldIsValid(epDialogErrorProvider, tbUserName, WinUIUtils.getResourceString("msg.proxy.authorization.data.invalid"),
					new FormValidator.ControlValidator(FormValidator.HasTextValidator));
			return valid;
		}

		protected override void SaveFormData()
		{
			// All fields are copied even when their controls are disabled, so address and
			// credentials survive turning the proxy off and on again.
			ProxySettings proxy = new ProxySettings();
			proxy.Enabled = cbUseProxy.Checked;
			proxy.Address = tbAddress.Text.Trim();
			proxy.Port = tbPort.Text.Trim();
			proxy.ProtocolVersion = (HttpProtocolVersion)cmbProtocol.SelectedIndex;
			proxy.AuthorizationRequired = cbAuthorization.Checked;
			// Unlike address and port, the user name is stored untrimmed.
			proxy.ProxyUserName = tbUserName.Text;
			proxy.ProxyPassword = new Password(tbPassword.Text);
			m_proxySettings = proxy;
		}
	}
}
