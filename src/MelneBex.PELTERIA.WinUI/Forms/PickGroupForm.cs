/*
 * Shows a tree of the groups passed to the constructor and lets the user pick one. OnForm_Load
 * fills the tree, ValidateFormData requires a selected node, and SaveFormData copies that node's
 * Tag into SelectedGroup, which callers read after the dialog closes.
 */
using System;
using System.Windows.Forms;
using MelneBex.Logging;
using MelneBex.PELTERIA.WinUI;
using MelneBex.PELTERIA.DomainModel;
using FormValidator=MelneBex.PELTERIA.WinUI.Validation.Validator;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.ControlLib;
 
namespace MelneBex.PELTERIA.WinUI.Forms
{
	public class PickGroupForm : BaseDialogForm
	{
		private static readonly ILogger log = LogManager.GetLogger("MUP");

		private PELTERIAGroup					m_selectedGroup		 = null;
		private PELTERIAGroup[]					m_selectedGroups	 = null;
		private TreeView						tvGroups;
		private System.ComponentModel.IContainer components = null;
		private ToolTip toolTipPickGroup;
		
 
		public PickGroupForm(PELTERIAGroup[] pelteriaGroups)
		{
			// A failure while building the controls is only logged, so the form is still
			// constructed.
			try
			{
				m_selectedGroups = pelteriaGroups;
				InitializeComponent();
			}
			catch(Exception e)
			{
				log.Warn("PickGroupForm - c-tor: " + e.Message);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PickGroupForm));
			this.tvGroups = new System.Windows.Forms.TreeView();
			this.toolTipPickGroup = new System.Windows.Forms.ToolTip(this.components);
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			resources.ApplyResources(this.pnlButtons, "pnlButtons");
			// 
			// btnOKNext
			// 
			resources.ApplyResources(this.btnOKNext, "btnOKNext");
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			// 
			// tvGroups
			// 
			resources.ApplyResources(this.tvGroups, "tvGroups");
			this.tvGroups.ItemHeight = 16;
			this.tvGroups.Name = "tvGroups";
			this.tvGroups.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnGroups_AfterSelect);
			// 
			// PickGroupForm
			// 
			resources.ApplyResources(this, "$this");
			this.ControlBox = false;
			this.Controls.Add(this.tvGroups);
			this.Name = "PickGroupForm";
			this.Controls.SetChildIndex(this.tvGroups, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

 

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			// Skipped in the designer, where no groups are supplied.
			if (this.DesignMode) return;

			try
			{
				// With a null array the tree stays empty, and validation then fails because no
				// node can be selected.
				if (m_selectedGroups != null)
					GroupHelper.loadTreeView(m_selectedGroups, tvGroups);
			}
			catch(Exception ex)
			{
				log.Warn("Error loading PickFolderForm: " + ex.Message);
			}
			
			base.OnForm_Load( sender, e );

			SetFormTitle();
		}

		#region Init Methods

		protected override Control.ControlCollection EditableControls
		{
			get
			{
				return this.Controls ;
			}
		}


		#endregion

		#region Save form data

		protected override void SaveFormData()
		{
			// Casts the selected node's Tag; a null SelectedNode would throw, which is why
			// validation requires a selection.
			m_selectedGroup = (PELTERIAGroup)tvGroups.SelectedNode.Tag;
		}

 

		#endregion

		private void OnGroups_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Each selection marks the form dirty.
			IsFormDirty = true;
		}

		public PELTERIAGroup SelectedGroup
		{
			// Null until SaveFormData runs or a caller sets it.
			get { return m_selectedGroup; }
			set{m_selectedGroup = value;}
		}

		#region Validation
		protected override bool ValidateFormData()
		{		
			string strErrorMessage = WinUIUtils.getResourceString("warn.settings.node.notselected");
			FormValidator.ControlValidator dataValidValidator   = new FormValidator.ControlValidator(FormValidator.IsDataValid);             
			
			// The result of IsNodeSelected is put in the tree's Tag just before FieldIsValid
			// checks the tree with the IsDataValid delegate; on failure the not-selected warning
			// is shown on the tree.
			tvGroups.Tag = IsNodeSelected();
			bool valid = FormValidator.FieldIsValid(epDialogErrorProvider, tvGroups, strErrorMessage,dataValidValidator);	
			
			return valid;
		}        

		private bool IsNodeSelected()
		{			
			if(tvGroups.SelectedNode == null)
				return false; 
			return true;
		}
		#endregion
	}
}
