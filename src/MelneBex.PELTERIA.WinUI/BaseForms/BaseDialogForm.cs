using System;
using System.ComponentModel;
using System.Windows.Forms;

using MelneBex.CommandManagement;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.WinUI.BaseForms
{
	/// <summary>
	/// Base of the console's dialogs: OK and Cancel buttons on a bottom panel, an error provider and a tooltip,
	/// the form's commands, and the dirty flag its editable controls set.
	/// OK (the OK button closes the dialog with DialogResult.OK) validates the form's data, saves it and closes;
	/// invalid data keeps the dialog open. Leaving a dirty dialog otherwise asks with DialogAbortedWarningMessage.
	/// </summary>
	public class BaseDialogForm : Form
	{
		protected Panel pnlButtons;
		protected Button btnOKNext;
		protected Button btnCancel;
		protected ErrorProvider epDialogErrorProvider;
		protected ToolTip ttTooltip;
		private IContainer components;

		private CommandManager m_commandManager;
		private bool m_isFormDirty = false;
		private string m_title = null;

		public BaseDialogForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.pnlButtons = new Panel();
			this.btnOKNext = new Button();
			this.btnCancel = new Button();
			this.epDialogErrorProvider = new ErrorProvider();
			this.ttTooltip = new ToolTip(this.components);
			this.pnlButtons.SuspendLayout();
			((ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.btnOKNext);
			this.pnlButtons.Controls.Add(this.btnCancel);
			this.pnlButtons.Dock = DockStyle.Bottom;
			this.pnlButtons.Location = new System.Drawing.Point(0, 226);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(400, 40);
			this.pnlButtons.TabIndex = 100;
			// 
			// btnOKNext
			// 
			this.btnOKNext.DialogResult = DialogResult.OK;
			this.btnOKNext.FlatStyle = FlatStyle.System;
			this.btnOKNext.Location = new System.Drawing.Point(226, 8);
			this.btnOKNext.Name = "btnOKNext";
			this.btnOKNext.Size = new System.Drawing.Size(75, 23);
			this.btnOKNext.TabIndex = 0;
			this.btnOKNext.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.FlatStyle = FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(307, 8);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			// 
			// epDialogErrorProvider
			// 
			this.epDialogErrorProvider.ContainerControl = this;
			// 
			// BaseDialogForm
			// 
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(400, 266);
			this.Controls.Add(this.pnlButtons);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BaseDialogForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Load += new EventHandler(this.OnForm_Load);
			this.Closing += new CancelEventHandler(this.OnForm_Closing);
			this.pnlButtons.ResumeLayout(false);
			((ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_commandManager != null) m_commandManager.Dispose();
				if (components != null) components.Dispose();
				// The error provider was created outside the components container, so it is
				// disposed on its own.
				epDialogErrorProvider.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Properties

		/// <summary>
		/// The form's commands; their update handlers run when the application is idle.
		/// </summary>
		protected CommandManager CommandManager
		{
			get
			{
				// Created on first use. Dispose only disposes it if it exists.
				if (m_commandManager == null)
					m_commandManager = new CommandManager();
				return m_commandManager;
			}
		}

		/// <summary>
		/// Whether the user changed something on the form since it was loaded or saved.
		/// </summary>
		protected bool IsFormDirty
		{
			get { return m_isFormDirty; }
			set { m_isFormDirty = value; }
		}

		/// <summary>
		/// The controls whose changes make the form dirty.
		/// </summary>
		protected virtual Control.ControlCollection EditableControls
		{
			// By default this is every control on the form; nested controls are reached through
			// recursion.
			get { return this.Controls; }
		}

		/// <summary>
		/// Asked when the user leaves a dirty form without OK.
		/// </summary>
		protected virtual string DialogAbortedWarningMessage
		{
			get { return WinUIUtils.getResourceString("warn.changes.discarded"); }
		}

		#endregion

		#region Overridables

		/// <summary>
		/// Adds the form's commands: by default OK, on the OK button.
		/// </summary>
		protected virtual void InitializeCommandManager()
		{
			CommandManager.Commands.Add(new Command("OK", new Command.ExecuteHandler(OnCommandOK), new Command.UpdateHandler(UpdateCommandOK)));
			// The command keeps btnOKNext's Enabled state in step with UpdateCommandOK.
			CommandManager.Commands["OK"].CommandInstances.Add(new object[] { btnOKNext });
		}

		/// <summary>
		/// Runs when OK is clicked, before the form validates, saves and closes.
		/// </summary>
		protected virtual void OnCommandOK(Command cmd)
		{
		}

		/// <summary>
		/// OK is enabled once the form has changes.
		/// </summary>
		protected virtual void UpdateCommandOK(Command cmd)
		{
			cmd.Enabled = IsFormDirty;
		}

		protected virtual bool ValidateFormData()
		{
			return true;
		}

		protected virtual void SaveFormData()
		{
		}

		protected virtual void OnForm_Load(object sender, EventArgs e)
		{
			// Listeners are attached here, so values set before Load, such as in the constructor,
			// never mark the form dirty.
			InitializeCommandManager();
			EnableFormUpdatingListeners(EditableControls);
		}

		protected virtual void OnForm_Closing(object sender, CancelEventArgs e)
		{
			if (this.DialogResult == DialogResult.OK)
			{
				// A failed validation cancels the close and resets DialogResult to None, so the
				// next close is not taken as OK.
				if (!ValidateFormData())
				{
					e.Cancel = true;
					this.DialogResult = DialogResult.None;
					return;
				}
				SaveFormData();
				// Cleared so that a later close does not ask about discarding changes.
				IsFormDirty = false;
			}
			else if (IsFormDirty)
			{
				// Any answer except Yes keeps the dialog open.
				if (GlobalUtils.Dialog(DialogAbortedWarningMessage, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
				{
					e.Cancel = true;
					this.DialogResult = DialogResult.None;
				}
			}
		}

		#endregion

		/// <summary>
		/// Puts the application's name before the form's own title.
		/// </summary>
		protected void SetFormTitle()
		{
			// The title is captured once, so repeated calls never stack the name. Example: Text
			// "Users" and app name "App" give "App - Users" on every call.
			if (m_title == null) m_title = this.Text;
			string appName = GlobalUtils.GetPELTERIAApplicationName();
			this.Text = (appName == null || appName.Length == 0) ? m_title : appName + " - " + m_title;
		}

		#region Dirty form listeners

		/// <summary>
		/// From now on, edits in these controls (and the controls inside them) make the form dirty.
		/// </summary>
		protected void EnableFormUpdatingListeners(Control.ControlCollection controls)
		{
			SetFormUpdatingListeners(controls, true);
		}

		/// <summary>
		/// Edits in these controls no longer make the form dirty.
		/// </summary>
		protected void DisableFormUpdatingListeners(Control.ControlCollection controls)
		{
			SetFormUpdatingListeners(controls, false);
		}

		/// <summary>
		/// Recurses into the children of every control, whatever its type. Enabling twice attaches
		/// each handler twice, and each disable removes only one of them.
		/// </summary>
		private void SetFormUpdatingListeners(Control.ControlCollection controls, bool listen)
		{
			EventHandler changed = new EventHandler(OnEditableControl_Changed);
			foreach (Control control in controls)
			{
				if (control is CheckedListBox)
				{
					if (listen) ((CheckedListBox)control).ItemCheck += new ItemCheckEventHandler(OnEditableControl_ItemCheck);
					else ((CheckedListBox)control).ItemCheck -= new ItemCheckEventHandler(OnEditableControl_ItemCheck);
				}
				else if (control is ComboBox)
				{
					// Combo boxes count both typed text and list choices as edits.
					if (listen) { control.TextChanged += changed; ((ComboBox)control).SelectedIndexChanged += changed; }
					else { control.TextChanged -= changed; ((ComboBox)control).SelectedIndexChanged -= changed; }
				}
				else if (control is TextBoxBase)
				{
					if (listen) control.TextChanged += changed; else control.TextChanged -= changed;
				}
				else if (control is CheckBox)
				{
					if (listen) ((CheckBox)control).CheckedChanged += changed; else ((CheckBox)control).CheckedChanged -= changed;
				}
				else if (control is RadioButton)
				{
					if (listen) ((RadioButton)control).CheckedChanged += changed; else ((RadioButton)control).CheckedChanged -= changed;
				}
				else if (control is NumericUpDown)
				{
					if (listen) ((NumericUpDown)control).ValueChanged += changed; else ((NumericUpDown)control).ValueChanged -= changed;
				}
				else if (control is DateTimePicker)
				{
					if (listen) ((DateTimePicker)control).ValueChanged += changed; else ((DateTimePicker)control).ValueChanged -= changed;
				}

				if (control.Controls.Count > 0)
					SetFormUpdatingListeners(control.Controls, listen);
			}
		}

		private void OnEditableControl_Changed(object sender, EventArgs e)
		{
			IsFormDirty = true;
		}

		/// <summary>
		/// ItemCheck fires before the check state actually changes; only the fact that something
		/// changed is recorded.
		/// </summary>
		private void OnEditableControl_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			IsFormDirty = true;
		}

		#endregion
	}
}
