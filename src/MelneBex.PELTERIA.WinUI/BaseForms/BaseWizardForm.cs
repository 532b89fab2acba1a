using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MelneBex.CommandManagement;
using MelneBex.Logging;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;

namespace MelneBex.PELTERIA.WinUI.BaseForms
{
	/// <summary>
	/// Base of the console's wizards (user, multiple users, database). The pages are panels of the derived form;
	/// the controller's navigator holds the states (one per page) and their next/previous links.
	/// In wizard mode Next validates the page and moves to the next state, Back returns, and the last state's
	/// Finish (or a page whose next state is none) collects the data, hands it to the controller and closes with OK.
	/// As a dialog one page is shown, and OK validates it, collects the data and closes.
	/// </summary>
	public class BaseWizardForm : BaseDialogForm
	{
		/// <summary>
		/// Static, so every wizard form shares this one logger.
		/// </summary>
		protected static ILogger log = LogManager.GetLogger("MUP");

		protected Panel pnlWizardBanner;
		protected Label lblWizardTitle;
		protected Label lblWizardStepName;
		protected Button btnBack;

		private BaseController m_controller;
		private bool m_isInWizardMode = true;

		public BaseWizardForm()
		{
			InitializeWizardComponent();
		}

		private void InitializeWizardComponent()
		{
			this.pnlWizardBanner = new Panel();
			this.lblWizardTitle = new Label();
			this.lblWizardStepName = new Label();
			this.btnBack = new Button();
			this.pnlWizardBanner.SuspendLayout();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlWizardBanner
			// 
			this.pnlWizardBanner.BackColor = SystemColors.Window;
			this.pnlWizardBanner.Controls.Add(this.lblWizardTitle);
			this.pnlWizardBanner.Dock = DockStyle.Top;
			this.pnlWizardBanner.Name = "pnlWizardBanner";
			this.pnlWizardBanner.Size = new Size(570, 40);
			// 
			// lblWizardTitle
			// 
			this.lblWizardTitle.Dock = DockStyle.Fill;
			this.lblWizardTitle.Font = new Font("Tahoma", 11F, FontStyle.Bold);
			this.lblWizardTitle.Name = "lblWizardTitle";
			this.lblWizardTitle.Padding = new Padding(12, 0, 0, 0);
			this.lblWizardTitle.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// lblWizardStepName
			// 
			this.lblWizardStepName.Dock = DockStyle.Top;
			this.lblWizardStepName.Font = new Font("Tahoma", 8.25F, FontStyle.Bold);
			this.lblWizardStepName.Name = "lblWizardStepName";
			this.lblWizardStepName.Padding = new Padding(12, 0, 0, 0);
			this.lblWizardStepName.Size = new Size(570, 18);
			this.lblWizardStepName.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// btnBack
			// 
			this.btnBack.FlatStyle = FlatStyle.System;
			this.btnBack.Location = new Point(145, 8);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new Size(75, 23);
			this.btnBack.TabIndex = 2;
			this.btnBack.Text = "< Back";
			this.btnBack.Click += new EventHandler(this.OnBack_Click);
			// 
			// btnOKNext: the wizard decides when the form closes
			// 
			this.btnOKNext.DialogResult = DialogResult.None;
			this.btnOKNext.Click += new EventHandler(this.OnOKNext_Click);
			this.pnlButtons.Controls.Add(this.btnBack);
			// 
			// BaseWizardForm
			// 
			this.Controls.Add(this.lblWizardStepName);
			// Added after the step name so the banner docks above it at the top.
			this.Controls.Add(this.pnlWizardBanner);
			this.Name = "BaseWizardForm";
			this.pnlWizardBanner.ResumeLayout(false);
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#region Properties

		/// <summary>
		/// The controller whose navigator holds the wizard's states and whose Data the pages edit.
		/// </summary>
		public BaseController Controller
		{
			get { return m_controller; }
			set { m_controller = value; }
		}

		/// <summary>
		/// true: the pages are walked with Back/Next to Finish; false: one page is shown as a dialog with OK.
		/// </summary>
		public bool IsInWizardMode
		{
			get { return m_isInWizardMode; }
			set { m_isInWizardMode = value; }
		}

		/// <summary>
		/// Asked when the user leaves the wizard before Finish.
		/// </summary>
		protected virtual string WizardAbortedWarningMessage
		{
			get { return WinUIUtils.getResourceString("warn.wizard.dialog.aborted"); }
		}

		#endregion

		#region Overridables

		/// <summary>
		/// Fills the pages' controls from the controller's data.
		/// </summary>
		protected virtual void InitializeView(object Data)
		{
		}

		/// <summary>
		/// Shows the page of this state.
		/// </summary>
		protected virtual void ActivateWizardView(int state)
		{
		}

		/// <summary>
		/// Checks the page of this state before the wizard leaves it forward or finishes.
		/// </summary>
		protected virtual bool ValidateCurrentViewData(int viewState)
		{
			return true;
		}

		/// <summary>
		/// The data collected from the pages, saved in the controller on Finish/OK.
		/// </summary>
		protected virtual object GetWizardData()
		{
			// The default returns the controller's own Data object, which the pages edit in place.
			return Controller.Data;
		}

		/// <summary>
		/// Validates the current page and moves to the next state.
		/// </summary>
		protected virtual void DoNext()
		{
			State state = Controller.CurrentState;
			// An invalid page stays shown.
			if (!ValidateCurrentViewData(state.ID))
				return;
			// Next on the last state finishes instead of moving on.
			if (state.IsLast)
			{
				DoFinish();
				return;
			}
			Controller.GotoNextState();
			SetViewState(Controller.CurrentState.ID);
		}

		/// <summary>
		/// Returns to the previous state.
		/// </summary>
		protected virtual void DoBack()
		{
			if (Controller.CurrentState.IsFirst)
				return;
			Controller.GotoPreviousState();
			SetViewState(Controller.CurrentState.ID);
		}

		/// <summary>
		/// Validates the current page, hands the collected data to the controller and closes with OK.
		/// </summary>
		protected virtual void DoFinish()
		{
			if (!ValidateCurrentViewData(Controller.CurrentState.ID))
				return;
			object data = GetWizardData();
			// An override of GetWizardData can set DialogResult to Cancel to stop the finish
			// before anything is saved.
			if (this.DialogResult == DialogResult.Cancel)
				return;
			Controller.SaveData(data);
			IsFormDirty = false;
			// Setting OK closes the modal form. OnForm_Closing then hands over to the base rules,
			// which validate and save.
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Next/Finish is enabled in wizard mode; as a dialog, OK waits for a change.
		/// </summary>
		protected override void UpdateCommandOK(Command cmd)
		{
			// In wizard mode Next/Finish stays enabled, because each page is validated on click
			// instead.
			if (IsInWizardMode)
				btnOKNext.Enabled = true;
			else
				btnOKNext.Enabled = IsFormDirty;
		}

		protected override void InitializeCommandManager()
		{
			// There is no execute handler: OnOKNext_Click handles the click, and the command only
			// keeps the button's Enabled state current.
			CommandManager.Commands.Add(new Command("OK", null, new Command.UpdateHandler(UpdateCommandOK)));
			CommandManager.Commands["OK"].CommandInstances.Add(new object[] { btnOKNext });
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			// Without a controller, or in the designer, nothing is set up: no pages, no commands,
			// no dirty listeners.
			if (this.DesignMode || Controller == null) return;

			InitializeView(Controller.Data);
			SetViewState(Controller.CurrentState.ID);
			// Listeners attach only after InitializeView has filled the controls, and the flag is
			// cleared afterwards, so that filling never counts as an edit.
			base.OnForm_Load(sender, e);
			IsFormDirty = false;
		}

		protected override void OnForm_Closing(object sender, CancelEventArgs e)
		{
			// OK closes and dialog mode both follow the base rules. Leaving wizard mode without OK
			// always asks, whether or not the form is dirty.
			if (this.DialogResult == DialogResult.OK || !IsInWizardMode)
			{
				base.OnForm_Closing(sender, e);
				return;
			}
			if (GlobalUtils.Dialog(WizardAbortedWarningMessage, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
			{
				e.Cancel = true;
				this.DialogResult = DialogResult.None;
			}
		}

		#endregion

		/// <summary>
		/// Shows the page of this state: the step's name under the banner, Back in wizard mode only,
		/// and Next, Finish (last state) or OK (dialog) on the OK button; the derived form brings its panel to front.
		/// </summary>
		protected void SetViewState(int state)
		{
			State current = Controller.CurrentState;
			// Moves the navigator only when the requested state differs, so callers may pass any
			// state ID.
			if (current == null || current.ID != state)
			{
				Controller.GotoState(state);
				current = Controller.CurrentState;
			}

			lblWizardTitle.Text = this.Text;
			lblWizardStepName.Text = current == null ? "" : current.Name;
			btnBack.Visible = IsInWizardMode;
			if (IsInWizardMode)
			{
				btnBack.Enabled = current != null && !current.IsFirst;
				btnOKNext.Text = ResourceMgr.getResourceString(current != null && current.IsLast ? "wizard.button.finish" : "wizard.button.next");
			}
			else
				btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.ok");

			ActivateWizardView(state);
		}

		private void OnOKNext_Click(object sender, EventArgs e)
		{
			// In dialog mode the one page is finished at once.
			if (!IsInWizardMode)
				DoFinish();
			else if (Controller.CurrentState.IsLast)
				DoFinish();
			else
				DoNext();
		}

		private void OnBack_Click(object sender, EventArgs e)
		{
			DoBack();
		}
	}
}
