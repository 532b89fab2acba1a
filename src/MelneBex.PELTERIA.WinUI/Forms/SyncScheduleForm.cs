/*
 * Edits a sync schedule object through three drop-down lists, one each for weekdays, weeknights
 * and weekends. On load every list is bound to interval entries that show their Data text and
 * yield their EnumValue, and each list is then preset from the schedule's current values. Any
 * selection change enables the OK button. ValidateFormData rejects the case where all three
 * choices are 0. SaveFormData writes the non-null selections back through the schedule's setters,
 * and GetSyncSchedule returns the schedule.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MelneBex.Logging;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared.Resources;


namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Dialog for editing the handheld sync schedule.
	/// </summary>
	public class SyncScheduleForm : BaseDialogForm
	{
		private static ILogger log = LogManager.GetLogger("MUP");

		private HHSyncSchedule m_syncSchedule;
		private System.Windows.Forms.GroupBox gbSyncSchedule;
		private System.Windows.Forms.ComboBox cmbWeekends;
		private System.Windows.Forms.ComboBox cmbWeeknights;
		private System.Windows.Forms.ComboBox cmbWeekdays;
		private System.Windows.Forms.Label lblWeekends;
		private System.Windows.Forms.Label lblWeeknights;
		private System.Windows.Forms.Label lblWeekdays;
		private System.Windows.Forms.Label lblTimeWeekend;
		private System.Windows.Forms.Label lblTimeWeeknight;
		private System.Windows.Forms.Label lblTimeWeekday;

		private System.ComponentModel.IContainer components = null;

		public SyncScheduleForm(HHSyncSchedule syncSchedule)
		{
			InitializeComponent();
			
			m_syncSchedule = syncSchedule;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region auto-generated

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SyncScheduleForm));
			this.gbSyncSchedule = new System.Windows.Forms.GroupBox();
			this.lblTimeWeekend = new System.Windows.Forms.Label();
			this.lblTimeWeeknight = new System.Windows.Forms.Label();
			this.lblTimeWeekday = new System.Windows.Forms.Label();
			this.cmbWeekends = new System.Windows.Forms.ComboBox();
			this.cmbWeeknights = new System.Windows.Forms.ComboBox();
			this.cmbWeekdays = new System.Windows.Forms.ComboBox();
			this.lblWeekends = new System.Windows.Forms.Label();
			this.lblWeeknights = new System.Windows.Forms.Label();
			this.lblWeekdays = new System.Windows.Forms.Label();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.gbSyncSchedule.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOKNext
			// 
			this.btnOKNext.Location = new System.Drawing.Point(200, 8);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(285, 8);
			// gbSyncSchedule
			// 
			this.gbSyncSchedule.Controls.Add(this.lblTimeWeekend);
			this.gbSyncSchedule.Controls.Add(this.lblTimeWeeknight);
			this.gbSyncSchedule.Controls.Add(this.lblTimeWeekday);
			this.gbSyncSchedule.Controls.Add(this.cmbWeekends);
			this.gbSyncSchedule.Controls.Add(this.cmbWeeknights);
			this.gbSyncSchedule.Controls.Add(this.cmbWeekdays);
			this.gbSyncSchedule.Controls.Add(this.lblWeekends);
			this.gbSyncSchedule.Controls.Add(this.lblWeeknights);
			this.gbSyncSchedule.Controls.Add(this.lblWeekdays);
			this.gbSyncSchedule.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbSyncSchedule.Location = new System.Drawing.Point(8, 16);
			this.gbSyncSchedule.Name = "gbSyncSchedule";
			this.gbSyncSchedule.Size = new System.Drawing.Size(352, 200);
			this.gbSyncSchedule.TabIndex = 1;
			this.gbSyncSchedule.TabStop = false;
			this.gbSyncSchedule.Text = "Handheld sync schedule";
			// 
				// lblTimeWeekend
				// 
				this.lblTimeWeekend.FlatStyle = System.Windows.Forms.FlatStyle.System;
				this.lblTimeWeekend.Location = new System.Drawing.Point(8, 160);
				this.lblTimeWeekend.Name = "lblTimeWeekend";
				this.lblTimeWeekend.Size = new System.Drawing.Size(203, 18);
				this.lblTimeWeekend.TabIndex = 15;
				this.lblTimeWeekend.Text = "6:01 PM Fri - 6:59 AM Mon";
				this.lblTimeWeekend.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				// 
				// lblTimeWeeknight
				// 
				this.lblTimeWeeknight.FlatStyle = System.Windows.Forms.FlatStyle.System;
				this.lblTimeWeeknight.Location = new System.Drawing.Point(8, 112);
				this.lblTimeWeeknight.Name = "lblTimeWeeknight";
				this.lblTimeWeeknight.Size = new System.Drawing.Size(192, 18);
				this.lblTimeWeeknight.TabIndex = 14;
				this.lblTimeWeeknight.Text = "6:01 PM - 6:59 AM Mon - Thu";
				this.lblTimeWeeknight.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				// 
				// lblTimeWeekday
				// 
				this.lblTimeWeekday.FlatStyle = System.Windows.Forms.FlatStyle.System;
				this.lblTimeWeekday.Location = new System.Drawing.Point(8, 64);
				this.lblTimeWeekday.Name = "lblTimeWeekday";
				this.lblTimeWeekday.Size = new System.Drawing.Size(192, 18);
				this.lblTimeWeekday.TabIndex = 13;
				this.lblTimeWeekday.Text = "7:00 AM - 6:00 PM Mon - Fri";
				this.lblTimeWeekday.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbWeekends
			// 
			this.cmbWeekends.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbWeekends.Location = new System.Drawing.Point(160, 136);
			this.cmbWeekends.Name = "cmbWeekends";
			this.cmbWeekends.Size = new System.Drawing.Size(176, 21);
			this.cmbWeekends.TabIndex = 12;
			this.cmbWeekends.SelectedIndexChanged += new EventHandler(this.OnSelectedIndexChanged);
			// 
			// cmbWeeknights
			// 
			this.cmbWeeknights.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbWeeknights.Location = new System.Drawing.Point(160, 88);
			this.cmbWeeknights.Name = "cmbWeeknights";
			this.cmbWeeknights.Size = new System.Drawing.Size(176, 21);
			this.cmbWeeknights.TabIndex = 11;
			this.cmbWeeknights.SelectedIndexChanged += new EventHandler(this.OnSelectedIndexChanged);
			// 
			// cmbWeekdays
			// 
			this.cmbWeekdays.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbWeekdays.Location = new System.Drawing.Point(160, 40);
			this.cmbWeekdays.Name = "cmbWeekdays";
			this.cmbWeekdays.Size = new System.Drawing.Size(176, 21);
			this.cmbWeekdays.TabIndex = 10;
			this.cmbWeekdays.SelectedIndexChanged += new EventHandler(this.OnSelectedIndexChanged);
			// 
			// lblWeekends
			// 
			this.lblWeekends.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblWeekends.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblWeekends.Location = new System.Drawing.Point(8, 138);
			this.lblWeekends.Name = "lblWeekends";
			this.lblWeekends.Size = new System.Drawing.Size(144, 18);
			this.lblWeekends.TabIndex = 9;
			this.lblWeekends.Text = "Weekends:";
			this.lblWeekends.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblWeeknights
			// 
			this.lblWeeknights.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblWeeknights.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblWeeknights.Location = new System.Drawing.Point(8, 90);
			this.lblWeeknights.Name = "lblWeeknights";
			this.lblWeeknights.Size = new System.Drawing.Size(144, 18);
			this.lblWeeknights.TabIndex = 8;
			this.lblWeeknights.Text = "Weeknights:";
			this.lblWeeknights.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblWeekdays
			// 
			this.lblWeekdays.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblWeekdays.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblWeekdays.Location = new System.Drawing.Point(8, 42);
			this.lblWeekdays.Name = "lblWeekdays";
			this.lblWeekdays.Size = new System.Drawing.Size(144, 18);
			this.lblWeekdays.TabIndex = 7;
			this.lblWeekdays.Text = "Weekdays:";
			this.lblWeekdays.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;			
			// 
			// SyncScheduleForm
			// 
			this.ClientSize = new System.Drawing.Size(368, 266);
			this.Controls.Add(this.gbSyncSchedule);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SyncScheduleForm";
			this.Text = "Handheld Sync Schedule";
			this.Controls.SetChildIndex(this.gbSyncSchedule, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.gbSyncSchedule.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		private void InitSyncScheduleControls()
		{
			log.Debug("InitSyncScheduleControls");

			cmbWeekdays.DataSource = ResourceUtils.createSyncingIntervalsList();
			cmbWeekdays.DisplayMember = "Data";
			cmbWeekdays.ValueMember = "EnumValue";

			cmbWeeknights.DataSource = ResourceUtils.createSyncingIntervalsList();;
			cmbWeeknights.DisplayMember = "Data";
			cmbWeeknights.ValueMember = "EnumValue";

			cmbWeekends.DataSource = ResourceUtils.createSyncingIntervalsList();
			cmbWeekends.DisplayMember = "Data";
			cmbWeekends.ValueMember = "EnumValue";
			log.Debug("/InitSyncScheduleControls");

			// SelectedValue is assigned only after DataSource and ValueMember are set, because it
			// is matched against the EnumValue of the bound items.
			cmbWeekdays.SelectedValue = m_syncSchedule.weekdayMorn;
			cmbWeeknights.SelectedValue = m_syncSchedule.weekdayEve;
			cmbWeekends.SelectedValue = m_syncSchedule.weekend;
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
            if (this.DesignMode) return;
            InitSyncScheduleControls();

			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		protected override void SaveFormData()
		{
			// Convert.ToInt32 turns the bound EnumValue into the int the setters take. A null
			// SelectedValue leaves that part of the schedule unchanged.
			if (cmbWeekdays.SelectedValue != null) m_syncSchedule.setWeekdayMorn(Convert.ToInt32(cmbWeekdays.SelectedValue));
			if (cmbWeeknights.SelectedValue != null) m_syncSchedule.setWeekdayEve(Convert.ToInt32(cmbWeeknights.SelectedValue));
			if (cmbWeekends.SelectedValue != null) m_syncSchedule.setWeekend(Convert.ToInt32(cmbWeekends.SelectedValue));
		}

		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			// A change in any of the three lists re-enables OK.
			btnOKNext.Enabled = true;
		}
		
		public HHSyncSchedule GetSyncSchedule()
		{
			// Returns the schedule held since construction, with whatever SaveFormData applied to
			// it.
			return m_syncSchedule;
		}

		protected override bool ValidateFormData()
		{
			FormValidator.ControlValidator syncScheduleValidator = new FormValidator.ControlValidator(FormValidator.IsDataValid);
			string errorText = WinUIUtils.getResourceString("warn.settings.nosync");
			bool syncScheduleIsValid = IsSyncScheduleValid();
			// The result is stored in cmbWeekdays.Tag before FieldIsValid runs on that same
			// control with FormValidator.IsDataValid. The error for the whole schedule is
			// therefore shown against the weekday list.
			cmbWeekdays.Tag = syncScheduleIsValid;

			bool syncScheduleFormIsValid = FormValidator.FieldIsValid(epDialogErrorProvider, cmbWeekdays,
				errorText, syncScheduleValidator);

			return syncScheduleFormIsValid;	
		}

		private bool IsSyncScheduleValid()
		{
			// Example: 0, 0, 0 returns false, while 0, 0, 2 returns true. The (int) casts throw if
			// a list has no selection, so this relies on all three lists being bound and set.
			if ((int)cmbWeekdays.SelectedValue == 0 &&
				(int)cmbWeeknights.SelectedValue == 0 &&
				(int)cmbWeekends.SelectedValue == 0)
			{
				return false;
			}
			else return true;
		}
	}
}
