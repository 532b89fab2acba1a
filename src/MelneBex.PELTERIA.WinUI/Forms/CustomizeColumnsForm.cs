/*
 * Lets the user choose which columns of a DataGrid table style are shown, in what order and at
 * what width. Columns of width 0 go in the available list and the rest go in the displayed list.
 * Each list entry wraps a column style and holds a pending width, so the grid is untouched until
 * SaveFormData rebuilds the style's column collection. The buttons are bound to commands whose
 * update handlers enable or disable them. The #define makes the Debug calls below compile in every
 * build.
 */
#define DEBUG

using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Resources;
using CommandManager = MelneBex.CommandManagement.CommandManager;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.WinUI.ColumnStyles;
using MelneBex.PELTERIA.Shared;
using System.Text.RegularExpressions;


namespace MelneBex.PELTERIA.WinUI.Forms
{
    /// <summary>
    /// Summary description for CustomizeColumnsForm.
    /// </summary>
    public class CustomizeColumnsForm : BaseDialogForm
    {
		internal System.Windows.Forms.Label lblColumnWidth;
		internal System.Windows.Forms.TextBox txtColumnWidth;
		internal System.Windows.Forms.Label lblDisplayedFields;
		internal System.Windows.Forms.Button btnMoveDown;
		internal System.Windows.Forms.Button btnMoveUp;
		internal System.Windows.Forms.ListBox lbDisplayed;
		internal System.Windows.Forms.Button btnReset;
		internal System.Windows.Forms.Button btnRemove;
		internal System.Windows.Forms.Button btnAdd;
		internal System.Windows.Forms.Label lblAvailableFields;
		internal System.Windows.Forms.ListBox lbAvailable;
		internal System.Windows.Forms.Button btnRestoreDefaults;
		/// <summary>
		/// Window message ids that WndProc watches. When any of them arrives, validation of the
		/// width box is switched off so that closing does not run it.
		/// </summary>
		const int WM_CLOSE = 0x0010;
		const int WM_QUERYENDSESSION = 0x0011;
		const int WM_ENDSESSION = 0x0016;

		/// <summary>
		/// List entry for one column style. Width is the pending width, copied in at construction
		/// and written back only by SaveFormData. The list text is HeaderText, or NullText when the
		/// header is blank, which is how SaveFormData leaves hidden columns.
		/// </summary>
		private class DataGridColumnStyleReference
		{
			private System.Windows.Forms.DataGridColumnStyle m_RefDataGridColumnStyle;
			public int Width;
			public DataGridColumnStyleReference(System.Windows.Forms.DataGridColumnStyle refDataGridColumnStyle)
			{
				m_RefDataGridColumnStyle = refDataGridColumnStyle;
				Width = refDataGridColumnStyle.Width;
			}
			public System.Windows.Forms.DataGridColumnStyle RefDataGridColumnStyle
			{
				get
				{
					return m_RefDataGridColumnStyle;
				}
			}
			public override string ToString()
			{
				if(m_RefDataGridColumnStyle.HeaderText=="")
					return (m_RefDataGridColumnStyle.NullText).ToString();
				else
					return (m_RefDataGridColumnStyle.HeaderText).ToString();
			}

		}

        /// <summary>
        /// Replaced in the constructor by the grid's own "PELTERIAUsers" style, so SaveFormData
        /// edits the caller's grid style in place.
        /// </summary>
        private DataGridTableStyle m_tsUserAccounts = new DataGridTableStyle();
		private bool m_isSyncSecondaryContactsEnabled = false;
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomizeColumnsForm));
			this.lblColumnWidth = new System.Windows.Forms.Label();
			this.txtColumnWidth = new System.Windows.Forms.TextBox();
			this.lblDisplayedFields = new System.Windows.Forms.Label();
			this.btnMoveDown = new System.Windows.Forms.Button();
			this.btnMoveUp = new System.Windows.Forms.Button();
			this.lbDisplayed = new System.Windows.Forms.ListBox();
			this.btnReset = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.lblAvailableFields = new System.Windows.Forms.Label();
			this.lbAvailable = new System.Windows.Forms.ListBox();
			this.btnRestoreDefaults = new System.Windows.Forms.Button();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.btnRestoreDefaults);
			resources.ApplyResources(this.pnlButtons, "pnlButtons");
			this.pnlButtons.Controls.SetChildIndex(this.btnRestoreDefaults, 0);
			this.pnlButtons.Controls.SetChildIndex(this.btnOKNext, 0);
			this.pnlButtons.Controls.SetChildIndex(this.btnCancel, 0);
			// 
			// btnOKNext
			// 
			resources.ApplyResources(this.btnOKNext, "btnOKNext");
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			// 
			// lblColumnWidth
			// 
			resources.ApplyResources(this.lblColumnWidth, "lblColumnWidth");
			this.lblColumnWidth.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblColumnWidth.Name = "lblColumnWidth";
			// 
			// txtColumnWidth
			// 
			resources.ApplyResources(this.txtColumnWidth, "txtColumnWidth");
			this.txtColumnWidth.Name = "txtColumnWidth";
			// 
			// lblDisplayedFields
			// 
			resources.ApplyResources(this.lblDisplayedFields, "lblDisplayedFields");
			this.lblDisplayedFields.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblDisplayedFields.Name = "lblDisplayedFields";
			// 
			// btnMoveDown
			// 
			resources.ApplyResources(this.btnMoveDown, "btnMoveDown");
			this.btnMoveDown.Name = "btnMoveDown";
			// 
			// btnMoveUp
			// 
			resources.ApplyResources(this.btnMoveUp, "btnMoveUp");
			this.btnMoveUp.Name = "btnMoveUp";
			// 
			// lbDisplayed
			// 
			resources.ApplyResources(this.lbDisplayed, "lbDisplayed");
			this.lbDisplayed.Name = "lbDisplayed";
			this.lbDisplayed.SelectedIndexChanged += new System.EventHandler(this.OnDisplayed_SelectedIndexChanged);
			// 
			// btnReset
			// 
			resources.ApplyResources(this.btnReset, "btnReset");
			this.btnReset.CausesValidation = false;
			this.btnReset.Name = "btnReset";
			// 
			// btnRemove
			// 
			resources.ApplyResources(this.btnRemove, "btnRemove");
			this.btnRemove.CausesValidation = false;
			this.btnRemove.Name = "btnRemove";
			// 
			// btnAdd
			// 
			resources.ApplyResources(this.btnAdd, "btnAdd");
			this.btnAdd.Name = "btnAdd";
			// 
			// lblAvailableFields
			// 
			resources.ApplyResources(this.lblAvailableFields, "lblAvailableFields");
			this.lblAvailableFields.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblAvailableFields.Name = "lblAvailableFields";
			// 
			// lbAvailable
			// 
			resources.ApplyResources(this.lbAvailable, "lbAvailable");
			this.lbAvailable.Name = "lbAvailable";
			this.lbAvailable.SelectedIndexChanged += new System.EventHandler(this.OnAvailable_SelectedIndexChanged);
			// 
			// btnRestoreDefaults
			// 
			resources.ApplyResources(this.btnRestoreDefaults, "btnRestoreDefaults");
			this.btnRestoreDefaults.Name = "btnRestoreDefaults";
			// 
			// CustomizeColumnsForm
			// 
			this.AcceptButton = null;
			resources.ApplyResources(this, "$this");
			this.CausesValidation = false;
			this.Controls.Add(this.lblColumnWidth);
			this.Controls.Add(this.lblDisplayedFields);
			this.Controls.Add(this.lbDisplayed);
			this.Controls.Add(this.btnMoveDown);
			this.Controls.Add(this.btnMoveUp);
			this.Controls.Add(this.btnReset);
			this.Controls.Add(this.lblAvailableFields);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.lbAvailable);
			this.Controls.Add(this.txtColumnWidth);
			this.Name = "CustomizeColumnsForm";
			this.Controls.SetChildIndex(this.txtColumnWidth, 0);
			this.Controls.SetChildIndex(this.lbAvailable, 0);
			this.Controls.SetChildIndex(this.btnAdd, 0);
			this.Controls.SetChildIndex(this.btnRemove, 0);
			this.Controls.SetChildIndex(this.lblAvailableFields, 0);
			this.Controls.SetChildIndex(this.btnReset, 0);
			this.Controls.SetChildIndex(this.btnMoveUp, 0);
			this.Controls.SetChildIndex(this.btnMoveDown, 0);
			this.Controls.SetChildIndex(this.lbDisplayed, 0);
			this.Controls.SetChildIndex(this.lblDisplayedFields, 0);
			this.Controls.SetChildIndex(this.lblColumnWidth, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Embedded Class

		enum ColumnMoveDirection { Left, Right }
		#endregion

		private System.ComponentModel.Container components = null;

		public CustomizeColumnsForm(ref DataGrid dgUserAccount, bool isSyncSecondaryContactsEnabled)
		{
			InitializeComponent();

			m_tsUserAccounts = dgUserAccount.TableStyles["PELTERIAUsers"];
			// Kept for OnCommandRestoreDefault, which passes it to the default style factory.
			m_isSyncSecondaryContactsEnabled = isSyncSecondaryContactsEnabled;
		}

		/// <summary>
		/// Each command pairs an execute handler with an update handler and is bound to one button.
		/// "OK" gets only an update handler, so it controls the enabled state of btnOKNext.
		/// </summary>
		protected override void InitializeCommandManager()
		{
			// add commands to this form's controls
			CommandManager.Commands.Add(new CommandManagement.Command(
				"Add", new CommandManagement.Command.ExecuteHandler(OnCommandAdd), new CommandManagement.Command.UpdateHandler(UpdateCommandAdd)));
			CommandManager.Commands.Add(new CommandManagement.Command(
				"Remove", new CommandManagement.Command.ExecuteHandler(OnCommandRemove), new CommandManagement.Command.UpdateHandler(UpdateCommandRemove)));
			CommandManager.Commands.Add(new CommandManagement.Command(
				"MoveUp", new CommandManagement.Command.ExecuteHandler(OnCommandMoveUp), new CommandManagement.Command.UpdateHandler(UpdateCommandMoveUp)));
			CommandManager.Commands.Add(new CommandManagement.Command(
				"MoveDown", new CommandManagement.Command.ExecuteHandler(OnCommandMoveDown), new CommandManagement.Command.UpdateHandler(UpdateCommandMoveDown)));
			CommandManager.Commands.Add(new CommandManagement.Command(
				"RestoreDefault", new CommandManagement.Command.ExecuteHandler(OnCommandRestoreDefault), new CommandManagement.Command.UpdateHandler(UpdateCommandRestoreDefault)));
			CommandManager.Commands.Add(new CommandManagement.Command(
				"OK", null, new CommandManagement.Command.UpdateHandler(UpdateCommandOK)));

			// add all controls to each command
			CommandManager.Commands["Add"].CommandInstances.
				Add(new object[] { btnAdd });
			CommandManager.Commands["Remove"].CommandInstances.
				Add(new object[] { btnRemove });
			CommandManager.Commands["MoveUp"].CommandInstances.
				Add(new object[] { btnMoveUp });
			CommandManager.Commands["MoveDown"].CommandInstances.
				Add(new object[] { btnMoveDown });
			CommandManager.Commands["RestoreDefault"].CommandInstances.
				Add(new object[] { btnRestoreDefaults });
			CommandManager.Commands["OK"].CommandInstances.
				Add(new object[] { btnOKNext });
		}

		#region Command Handlers
		/// <summary>
		/// Moves the selected available column to the end of the displayed list and picks its
		/// width.
		/// </summary>
		private void OnCommandAdd(CommandManagement.Command cmd)
		{
			DisableColumnEditing();
			if(lbAvailable.SelectedIndex > -1)
			{
				DataGridColumnStyleReference item =  (DataGridColumnStyleReference) lbAvailable.SelectedItem;
				// The wrapped style's width is still the one last saved, so re-adding a column
				// removed in this session restores its old width. A zero width falls back to 7 per
				// header character with a minimum of 65: "Email" gives 35, so 65, and a
				// 12-character header gives 84.
				if(item.RefDataGridColumnStyle.Width > 0)
					item.Width = item.RefDataGridColumnStyle.Width;
				else
				{
					int width = item.RefDataGridColumnStyle.HeaderText.Length * 7;
					if(width > 65)
						item.Width = width;
					else
						item.Width = 65;
				}

				lbDisplayed.Items.Add(item);
				// Selecting the new entry raises SelectedIndexChanged, which shows its width in
				// the box.
				lbDisplayed.SelectedIndex = lbDisplayed.Items.Count - 1;
				int index = lbAvailable.SelectedIndex;

				lbAvailable.Items.RemoveAt(index);

				// Selection moves to the previous item. If the first item was taken, selection
				// stays at 0 when items remain, else it is cleared with -1.
				if(index > 0)
					index--;
				else if(lbAvailable.Items.Count > 0)
					index = 0;
				else
					index = -1;
				
				lbAvailable.SelectedIndex = index;
				DisplayColumnWidth();
				IsFormDirty = true;
			}
		}

		/// <summary>
		/// Moves the selected displayed column to the end of the available list with width 0, which
		/// SaveFormData asserts for hidden columns.
		/// </summary>
		private void OnCommandRemove(CommandManagement.Command cmd)
		{
			DisableColumnEditing();
			if(lbDisplayed.SelectedIndex > -1)
			{
				DataGridColumnStyleReference item = (DataGridColumnStyleReference) lbDisplayed.SelectedItem;
				// Setting the text raises TextChanged while the removed item is still selected, so
				// its width is zeroed there too.
				txtColumnWidth.Text = "0";
				item.Width = 0;
				lbAvailable.Items.Add(item);

				int index = lbDisplayed.SelectedIndex;
				lbDisplayed.Items.RemoveAt(index);

				// Removing index 0 keeps index 0, which now holds the next column.
				// UpdateCommandRemove keeps at least one item displayed, so index 0 is valid and
				// DisplayColumnWidth has a selected item.
				if(index > 0)
					index--;

				lbDisplayed.SelectedIndex = index;

				lbAvailable.SelectedIndex = lbAvailable.Items.Count - 1;
				DisplayColumnWidth();
				IsFormDirty = true;
			}
		}

		private void OnCommandMoveUp(CommandManagement.Command cmd)
		{			
			if (lbDisplayed.SelectedIndex > -1)
				ShiftColumns(ColumnMoveDirection.Left);
		}

		private void OnCommandMoveDown(CommandManagement.Command cmd)
		{
			if (lbDisplayed.SelectedIndex > -1)
				ShiftColumns(ColumnMoveDirection.Right);
		}

		/// <summary>
		/// After confirmation, rebuilds both lists from a fresh default style. The grid is changed
		/// only if the dialog is later saved.
		/// </summary>
		private void OnCommandRestoreDefault(CommandManagement.Command cmd)
		{
			DialogResult result = GlobalUtils.Dialog(WinUIUtils.getResourceString("customizecolumns.dialog.reset"),
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Exclamation);

			if(result == DialogResult.Yes)
			{
                DataGridTableStyle defaultTableStyle = MainFormDgStyle.CreateUserAccountsTableStyle(m_isSyncSecondaryContactsEnabled);
				lbAvailable.Items.Clear();
				lbDisplayed.Items.Clear();
				foreach(DataGridColumnStyle oCol in defaultTableStyle.GridColumnStyles)
				{
					if(oCol.Width == 0)
						lbAvailable.Items.Add(new DataGridColumnStyleReference(oCol));
					else
						lbDisplayed.Items.Add(new DataGridColumnStyleReference(oCol));
				}
				lbDisplayed.SelectedIndex = 0;
				// Blanking and restoring the text raises TextChanged twice. Its handler marks the
				// form dirty, which nothing else in this method does.
				string txtColumnWidth_Text  = txtColumnWidth.Text;
				txtColumnWidth.Text = "";
				txtColumnWidth.Text = txtColumnWidth_Text;
			}
		}
		#endregion

		#region Command Updates
		private void UpdateCommandAdd(CommandManagement.Command cmd)
		{
			cmd.Enabled = lbAvailable.Items.Count > 0 && lbAvailable.SelectedIndex > -1;
		}

		private void UpdateCommandRemove(CommandManagement.Command cmd)
		{
			//Can not remove all fields. There should be at least one field to be seen .
			cmd.Enabled = lbDisplayed.Items.Count > 1 && lbDisplayed.SelectedIndex > -1 ;
		}

		private void UpdateCommandMoveUp(CommandManagement.Command cmd)
		{
			cmd.Enabled = lbDisplayed.SelectedIndex > 0;
		}

		private void UpdateCommandMoveDown(CommandManagement.Command cmd)
		{
			// Enabled only when there is a selection and it is not the last item, so ShiftColumns
			// always has a neighbour below.
			cmd.Enabled = lbDisplayed.SelectedIndex < lbDisplayed.Items.Count - 1 && lbDisplayed.SelectedIndex >= 0;
		}

		private void UpdateCommandRestoreDefault(CommandManagement.Command cmd)
		{
			cmd.Enabled = true;
		}
		#endregion

		#region Forms Functions
		/// <summary>
		/// Fills both lists from the grid's style in collection order. After a save, that order is
		/// the displayed columns followed by the hidden ones.
		/// </summary>
		private void InitListBoxes()
		{
			lbAvailable.Items.Clear();
			lbDisplayed.Items.Clear();

			foreach(DataGridColumnStyle oCol in m_tsUserAccounts.GridColumnStyles)
			{
				if(oCol.Width==0)
				{
					lbAvailable.Items.Add(new DataGridColumnStyleReference(oCol));
				}
				else
					lbDisplayed.Items.Add(new DataGridColumnStyleReference(oCol));
			}
		}

		/// <summary>
		/// Swaps the selected entry with its neighbour and keeps it selected. For example, selIndex
		/// 2 with Right swaps items 2 and 3 and selects 3. The update handlers guarantee the
		/// neighbour exists.
		/// </summary>
		private void ShiftColumns(ColumnMoveDirection direction)
		{
			int selIndex = lbDisplayed.SelectedIndex;
			DataGridColumnStyleReference item = (DataGridColumnStyleReference) lbDisplayed.Items[selIndex];
			if(direction == ColumnMoveDirection.Right)
			{
				lbDisplayed.Items[selIndex] = lbDisplayed.Items[selIndex + 1];
				lbDisplayed.Items[selIndex + 1] = item;
			}
			else
			{
				lbDisplayed.Items[selIndex] = lbDisplayed.Items[selIndex - 1];
				lbDisplayed.Items[selIndex - 1] = item;
			}
			if(direction == ColumnMoveDirection.Right)
				lbDisplayed.SelectedIndex = selIndex + 1;
			else
				lbDisplayed.SelectedIndex = selIndex - 1;
			IsFormDirty = true;
		}

		private void DisableColumnEditing()
		{
			txtColumnWidth.Enabled = false;
		}
		#endregion

		#region Overridden Event Handlers
		protected override void OnForm_Load(object sender, EventArgs e)
		{
			InitListBoxes();
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		#endregion

		#region Overridden Forms Functions
		/// <summary>
		/// Clears the collection and re-adds every style, so the grid's column order becomes the
		/// displayed list's order followed by the hidden columns.
		/// </summary>
		protected override void SaveFormData()
		{
			m_tsUserAccounts.GridColumnStyles.Clear();

			foreach(DataGridColumnStyleReference item in lbDisplayed.Items)
			{
				item.RefDataGridColumnStyle.Width = item.Width;
				// Restores the header that was blanked while the column was hidden, using
				// NullText.
				if(item.RefDataGridColumnStyle.HeaderText == "")
					item.RefDataGridColumnStyle.HeaderText = item.RefDataGridColumnStyle.NullText;
				m_tsUserAccounts.GridColumnStyles.Add(item.RefDataGridColumnStyle);
			}

			foreach(DataGridColumnStyleReference item in lbAvailable.Items)
			{
				Debug.Assert(item.Width==0);
				item.RefDataGridColumnStyle.Width = 0;
				Debug.WriteLine("Available:" + item.RefDataGridColumnStyle.HeaderText + "!");
				// Hidden columns get a blank header, and the list later shows their NullText
				// instead.
				item.RefDataGridColumnStyle.HeaderText = "";
				m_tsUserAccounts.GridColumnStyles.Add(item.RefDataGridColumnStyle);
			}

			// The data is already saved, so the width box no longer needs to validate when the
			// dialog closes.
			txtColumnWidth.CausesValidation = false;
		}

		protected override bool ValidateFormData()
		{
			return IsDataValid();
		}
		#endregion

		#region Event Handlers
		private void OnAvailable_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Detaches the TextChanged handler while writing the stored width. This stops the write
		/// from marking the form dirty or parsing back into the item. The handler is then
		/// reattached.
		/// </summary>
		private void DisplayColumnWidth()
		{
			txtColumnWidth.TextChanged -= new EventHandler(this.OnColumnWidth_TextChanged);
			// lbDisplayed.SelectedItem is object of type DataGridColumnStyleReference type
			txtColumnWidth.Text = ((DataGridColumnStyleReference) lbDisplayed.SelectedItem).Width.ToString();
			txtColumnWidth.Enabled = true;
			txtColumnWidth.TextChanged += new EventHandler(this.OnColumnWidth_TextChanged);
			IsDataValid();
		}

		private void OnDisplayed_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(lbDisplayed.SelectedIndex >= 0)
			{
				DisplayColumnWidth();
			}
			else
			{
				DisableColumnEditing();
			}
		}

		#region Boilerplate Windows Events Handling
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// The | operators evaluate all three comparisons. Any one match is enough.
			if (m.Msg == WM_CLOSE | m.Msg == WM_QUERYENDSESSION | m.Msg == WM_ENDSESSION)
				txtColumnWidth.CausesValidation = false;
			base.WndProc (ref m);
		}
		#endregion

		/// <summary>
		/// On Escape, validation is turned off first so that invalid width text cannot stop the
		/// cancel click.
		/// </summary>
		private void txtColumnWidth_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// close dialog if user hits escape key
			if(e.KeyCode == Keys.Escape)
			{
				txtColumnWidth.CausesValidation=false;
				this.btnCancel.PerformClick();
			}
		}

		#endregion

		#region Properties
		protected override Control.ControlCollection EditableControls
		{
			get
			{
				// The new collection is empty and owned by the button panel, so no controls are
				// returned.
				Control.ControlCollection allControls = new Control.ControlCollection(this.pnlButtons);
				return allControls;
			}
		}

		protected override string DialogAbortedWarningMessage
			// warn user that exiting the form without OK will lose the changes
		{
			get
			{
				return WinUIUtils.getResourceString("warn.changes.discarded");
			}
		}
		#endregion  

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Any edit marks the form dirty. IsDataValid first strips non-digits, then the width is
		/// parsed. A parse failure, such as empty text or a value beyond int range, is swallowed
		/// and leaves the old width.
		/// </summary>
		private void OnColumnWidth_TextChanged(object sender, EventArgs e)
		{
			
			IsFormDirty = true;
			if(IsDataValid())
			{
				try
				{
					if(lbDisplayed.SelectedIndex >= 0)
						((DataGridColumnStyleReference) lbDisplayed.SelectedItem).Width = int.Parse(txtColumnWidth.Text);
				}
				catch(Exception)
				{
				}
			}
		}

		/// <summary>
		/// Called with one character at a time, so it works as a digit filter: "7" is returned and
		/// "a" gives "".
		/// </summary>
		private	string strColumnWidthCorrect ( string Value ) {
			if ( Regex.IsMatch(Value, "[0-9]") )
				return Value;
			else
				return "";
		}

		/// <summary>
		/// Builds a digit-only copy of the text, so "12a3" becomes "123", and writes it back before
		/// the numeric check. When called from OnColumnWidth_TextChanged, a changed write-back
		/// raises that handler again with the filtered text.
		/// </summary>
		private bool IsDataValid()
		{
			int j;
			string text = "";
			for ( j=0; j < txtColumnWidth.Text.Length; j++)
			{
				text += strColumnWidthCorrect( txtColumnWidth.Text[j].ToString() );
			}
			txtColumnWidth.Text = text;
			
			bool isDataValid;
			isDataValid = FormValidator.IsNumericValidator(txtColumnWidth);

			return isDataValid;
		}
    }
}
