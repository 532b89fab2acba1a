using System;
using System.Windows.Forms;

using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// The user wizard's handlers that its designer code wires, and the sync server of the first user.
	/// </summary>
	public partial class UserWizardForm
	{
		private const string DefaultSyncServer = "https://sync.example/server/";

		/// <summary>
		/// The sync server picked in the server list: the PELTERIA server, or the address typed for another server.
		/// </summary>
		private string getSyncServer(int index)
		{
			// Only index 1 with a non-blank address uses the typed server. Index 1 with a blank
			// address, or any other index, gives the default server.
			if (index == 1 && tbOtherServerUrl.Text.Trim() != "")
				return tbOtherServerUrl.Text.Trim();
			return DefaultSyncServer;
		}

		/// <summary>
		/// Encryption is the https address of the other server; without it, http.
		/// </summary>
		private void OnUseEncryption_CheckedChanged(object sender, EventArgs e)
		{
			string url = tbOtherServerUrl.Text.Trim();
			if (cbUseEncryption.Checked && url.StartsWith("http://"))
				tbOtherServerUrl.Text = "https://" + url.Substring("http://".Length);
			else if (!cbUseEncryption.Checked && url.StartsWith("https://"))
				tbOtherServerUrl.Text = "http://" + url.Substring("https://".Length);
		}

		/// <summary>
		/// Adds an address the user's daily summary is e-mailed to.
		/// </summary>
		private void llDailyAlerts_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			MUPAddEmailForm form = new MUPAddEmailForm();
			if (form.ShowDialog(this) == DialogResult.OK)
			{
				if (m_dailyAlerts == null) m_dailyAlerts = new EmailDailyAlerts();
				// The address list is rebuilt as a new array with the address added at the end.
				// Duplicates are not checked, so the same address can be listed twice.
				System.Collections.ArrayList sendToList = new System.Collections.ArrayList();
				if (m_dailyAlerts.SendToList != null) sendToList.AddRange(m_dailyAlerts.SendToList);
				sendToList.Add(form.EmailAddress);
				m_dailyAlerts.SendToList = (string[])sendToList.ToArray(typeof(string));
				// Adding an address also turns the alerts on.
				m_dailyAlerts.SendAlerts = true;
				IsFormDirty = true;
			}
			form.Dispose();
		}

		/// <summary>
		/// Deleting from Act! is a setting of the database: warns that it applies to all its users.
		/// </summary>
		private void DeleteFromAct_CheckedChanged(object sender, EventArgs e)
		{
			// While the form is being initialized, setting this box from data raises no warning.
			// Only a change the user makes does.
			if (m_isFormInitialized)
				GlobalUtils.Message("Changing this setting will affect all users in this database!", MessageBoxIcon.Warning);
		}

		/// <summary>
		/// Finds a group in the tree by (part of) its name and selects it.
		/// </summary>
		private void OnSearchGroups_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string text = InputBox("Find group", "Group name:");
			if (text == null || text.Trim() == "")
				return;
			// The search text is upper-cased once here. FindGroupNode upper-cases each node's
			// text, so the match ignores case and can be anywhere in the name.
			TreeNode node = FindGroupNode(tstvGroups.Nodes, text.Trim().ToUpper());
			if (node == null)
			{
				GlobalUtils.Message("No group named \"" + text.Trim() + "\" was found.", MessageBoxIcon.Information);
				return;
			}
			node.EnsureVisible();
			tstvGroups.SelectedNode = node;
			tstvGroups.Focus();
		}

		/// <summary>
		/// Depth-first, a parent before its children, so the first match in tree order is returned.
		/// </summary>
		private TreeNode FindGroupNode(TreeNodeCollection nodes, string upperText)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Text.ToUpper().IndexOf(upperText) >= 0)
					return node;
				TreeNode found = FindGroupNode(node.Nodes, upperText);
				if (found != null)
					return found;
			}
			return null;
		}

		private string InputBox(string title, string prompt)
		{
			using (Form f = new Form())
			{
				Label label = new Label();
				TextBox textBox = new TextBox();
				Button ok = new Button();
				Button cancel = new Button();
				label.Text = prompt;
				label.SetBounds(9, 12, 272, 16);
				textBox.SetBounds(12, 32, 272, 20);
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				ok.SetBounds(128, 64, 75, 23);
				cancel.Text = "Cancel";
				cancel.DialogResult = DialogResult.Cancel;
				cancel.SetBounds(209, 64, 75, 23);
				f.Text = title;
				f.ClientSize = new System.Drawing.Size(296, 98);
				f.Controls.AddRange(new Control[] { label, textBox, ok, cancel });
				f.FormBorderStyle = FormBorderStyle.FixedDialog;
				f.StartPosition = FormStartPosition.CenterParent;
				f.MinimizeBox = false;
				f.MaximizeBox = false;
				f.AcceptButton = ok;
				f.CancelButton = cancel;
				// Gives null on Cancel and the raw text on OK, which may be blank. Disposing the
				// form also disposes the controls added to it, after the text has been read.
				return f.ShowDialog(this) == DialogResult.OK ? textBox.Text : null;
			}
		}

		/// <summary>
		/// Ticks or clears every activity type.
		/// </summary>
		private void OnSelectAll_CheckedChanged(object sender, EventArgs e)
		{
			for (int i = 0; i < clbActivities.Items.Count; i++)
				clbActivities.SetItemChecked(i, cbSelectAll.Checked);
		}

		/// <summary>
		/// Ticks or clears every opportunity process.
		/// </summary>
		private void OnSelectAllProcesses_CheckedChanged(object sender, EventArgs e)
		{
			for (int i = 0; i < clbProcesses.Items.Count; i++)
				clbProcesses.SetItemChecked(i, cbSelectAllProcesses.Checked);
		}

		/// <summary>
		/// At most 20 most recent notes and histories together per contact: marks both lists when over.
		/// </summary>
		private void cmbNumberNToSync_SelectedIndexChanged(object sender, EventArgs e)
		{
			ShowNHNumberError();
		}

		/// <summary>
		/// No histories: their types can't be picked. Also checks the combined number.
		/// </summary>
		private void cmbNumberHToSync_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Index 0 is taken as no histories, which leaves nothing to pick the types of.
			clbNHistories.Enabled = cbSyncNH.Checked && cmbNumberHToSync.SelectedIndex != 0;
			ShowNHNumberError();
		}

		private void ShowNHNumberError()
		{
			// An empty error clears the mark on both lists at once.
			string error = isSelectedValueInRange() ? "" : "You can sync maximum 20 most recent items combined per contact in total.";
			epDialogErrorProvider.SetError(cmbNumberNToSync, error);
			epDialogErrorProvider.SetError(cmbNumberHToSync, error);
		}

		/// <summary>
		/// QuoteSales fields are mapped (or not) for the user: shows the mapping again.
		/// </summary>
		private void OnQSales_CheckedChanged(object sender, EventArgs e)
		{
			if (m_isFormInitialized)
				InitMappingInfoPane();
		}
	}
}
