using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.WinUI.ColumnStyles;
using MelneBex.Logging;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Dialog for editing the sync wait time and the weekly sync schedule.
	/// </summary>
	public class SchedulingForm : BaseDialogForm
	{
		#region UI Controls

		private DataGridTableStyle tsSchedule;

		private PELTERIAAppSettingsMUP	m_appSettings;
		private System.Windows.Forms.GroupBox	groupWaitTime;
		private System.Windows.Forms.Label		lblminutes;
		private System.Windows.Forms.Label		lblHours;
		private System.Windows.Forms.DataGrid	dgSchedule;
		private System.Windows.Forms.Label		lblSchedulingSession;
		private System.Windows.Forms.NumericUpDown nudWaitMinutes;
		private System.Windows.Forms.Label		lblWaitTimes;
		private System.Windows.Forms.NumericUpDown nudWaitHours; 
		private System.Windows.Forms.GroupBox gbSchedule;
		private System.Windows.Forms.Label		lblNote;
		private System.ComponentModel.IContainer components = null;

		#endregion

		#region Constructor/Destructor
		/// <summary>
		/// SaveFormData writes the edited hours, minutes and weekly grid straight into this
		/// settings object.
		/// </summary>
		public SchedulingForm(PELTERIAAppSettingsMUP appSettings)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_appSettings = appSettings;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SchedulingForm));
			this.groupWaitTime = new System.Windows.Forms.GroupBox();
			this.lblWaitTimes = new System.Windows.Forms.Label();
			this.lblSchedulingSession = new System.Windows.Forms.Label();
			this.nudWaitMinutes = new System.Windows.Forms.NumericUpDown();
			this.nudWaitHours = new System.Windows.Forms.NumericUpDown();
			this.lblminutes = new System.Windows.Forms.Label();
			this.lblHours = new System.Windows.Forms.Label();
			this.gbSchedule = new System.Windows.Forms.GroupBox();
			this.lblNote = new System.Windows.Forms.Label();
			this.dgSchedule = new System.Windows.Forms.DataGrid();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.groupWaitTime.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudWaitMinutes)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudWaitHours)).BeginInit();
			this.gbSchedule.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgSchedule)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Location = new System.Drawing.Point(0, 392);
			this.pnlButtons.Size = new System.Drawing.Size(706, 40);
			// 
			// btnOKNext
			// 
			this.btnOKNext.Location = new System.Drawing.Point(540, 8);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(620, 8);
			// 
			// groupWaitTime
			// 
			this.groupWaitTime.Controls.Add(this.lblWaitTimes);
			this.groupWaitTime.Controls.Add(this.lblSchedulingSession);
			this.groupWaitTime.Controls.Add(this.nudWaitMinutes);
			this.groupWaitTime.Controls.Add(this.nudWaitHours);
			this.groupWaitTime.Controls.Add(this.lblminutes);
			this.groupWaitTime.Controls.Add(this.lblHours);
			this.groupWaitTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupWaitTime.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupWaitTime.Location = new System.Drawing.Point(16, 8);
			this.groupWaitTime.Name = "groupWaitTime";
			this.groupWaitTime.Size = new System.Drawing.Size(680, 64);
			this.groupWaitTime.TabIndex = 1;
			this.groupWaitTime.TabStop = false;
			this.groupWaitTime.Text = "Wait time between sync sesions";
			// 
			// lblWaitTimes
			// 
			this.lblWaitTimes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblWaitTimes.Location = new System.Drawing.Point(16, 40);
			this.lblWaitTimes.Name = "lblWaitTimes";
			this.lblWaitTimes.Size = new System.Drawing.Size(352, 18);
			this.lblWaitTimes.TabIndex = 7;
			this.lblWaitTimes.Text = "* Longer wait times will reduce the load on the server computer";
			// 
			// lblSchedulingSession
			// 
			this.lblSchedulingSession.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblSchedulingSession.Location = new System.Drawing.Point(16, 17);
			this.lblSchedulingSession.Name = "lblSchedulingSession";
			this.lblSchedulingSession.Size = new System.Drawing.Size(366, 18);
			this.lblSchedulingSession.TabIndex = 6;
			this.lblSchedulingSession.Text = "* All selected users synced each session";
			// 
			// nudWaitMinutes
			// 
			this.nudWaitMinutes.Increment = new System.Decimal(new int[] {
            5,
            0,
            0,
            0});
			this.nudWaitMinutes.Location = new System.Drawing.Point(608, 23);
			this.nudWaitMinutes.Maximum = new System.Decimal(new int[] {
            55,
            0,
            0,
            0});
			this.nudWaitMinutes.Name = "nudWaitMinutes";
			this.nudWaitMinutes.Size = new System.Drawing.Size(56, 21);
			this.nudWaitMinutes.TabIndex = 5;
			this.nudWaitMinutes.Value = new System.Decimal(new int[] {
            15,
            0,
            0,
            0});
			this.nudWaitMinutes.Validating += new System.ComponentModel.CancelEventHandler(this.OnWaitMinutes_Validating);
			// 
			// nudWaitHours
			// 
			this.nudWaitHours.Location = new System.Drawing.Point(480, 23);
			this.nudWaitHours.Maximum = new System.Decimal(new int[] {
            23,
            0,
            0,
            0});
			this.nudWaitHours.Name = "nudWaitHours";
			this.nudWaitHours.Size = new System.Drawing.Size(56, 21);
			this.nudWaitHours.TabIndex = 3;
			this.nudWaitHours.Validating += new System.ComponentModel.CancelEventHandler(this.OnWaitHours_Validating);
			// 
			// lblminutes
			// 
			this.lblminutes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblminutes.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblminutes.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblminutes.Location = new System.Drawing.Point(544, 24);
			this.lblminutes.Name = "lblminutes";
			this.lblminutes.Size = new System.Drawing.Size(56, 18);
			this.lblminutes.TabIndex = 4;
			this.lblminutes.Text = "Minutes:";
			this.lblminutes.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblHours
			// 
			this.lblHours.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblHours.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblHours.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblHours.Location = new System.Drawing.Point(424, 24);
			this.lblHours.Name = "lblHours";
			this.lblHours.Size = new System.Drawing.Size(48, 18);
			this.lblHours.TabIndex = 2;
			this.lblHours.Text = "Hours:";
			this.lblHours.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// gbSchedule
			// 
			this.gbSchedule.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.gbSchedule.Controls.Add(this.lblNote);
			this.gbSchedule.Controls.Add(this.dgSchedule);
			this.gbSchedule.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbSchedule.Location = new System.Drawing.Point(16, 88);
			this.gbSchedule.Name = "gbSchedule";
			this.gbSchedule.Size = new System.Drawing.Size(680, 304);
			this.gbSchedule.TabIndex = 2;
			this.gbSchedule.TabStop = false;
			this.gbSchedule.Text = "Weekly downtime schedule - click on cell to toggle RUNNING/STOPPED times";
			// 
			// lblNote
			// 
			this.lblNote.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblNote.Location = new System.Drawing.Point(16, 258);
			this.lblNote.Name = "lblNote";
			this.lblNote.Size = new System.Drawing.Size(426, 18);
			this.lblNote.TabIndex = 15;
			this.lblNote.Text = "NOTE: Settings are based on the local time of this computer.";
			// 
			// dgSchedule
			// 
			this.dgSchedule.AllowNavigation = false;
			this.dgSchedule.AllowSorting = false;
			this.dgSchedule.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.dgSchedule.BackgroundColor = System.Drawing.Color.White;
			this.dgSchedule.CaptionText = "Hour of day";
			this.dgSchedule.DataMember = "";
			this.dgSchedule.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgSchedule.Location = new System.Drawing.Point(16, 34);
			this.dgSchedule.Name = "dgSchedule";
			this.dgSchedule.PreferredColumnWidth = 20;
			this.dgSchedule.PreferredRowHeight = 20;
			this.dgSchedule.RowHeadersVisible = false;
			this.dgSchedule.RowHeaderWidth = 0;
			this.dgSchedule.Size = new System.Drawing.Size(648, 205);
			this.dgSchedule.TabIndex = 0;
			this.ttTooltip.SetToolTip(this.dgSchedule, "Adjust the \"Running/stopped\" time as required by clicking inside a specific \"hour" +
					"/day\" cell ");
			// 
			// SchedulingForm
			// 
			this.ClientSize = new System.Drawing.Size(706, 432);
			this.Controls.Add(this.gbSchedule);
			this.Controls.Add(this.groupWaitTime);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = true;
			this.MinimizeBox = true;
			this.Name = "SchedulingForm";
			this.Text = "Customize Syncing";
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.Controls.SetChildIndex(this.groupWaitTime, 0);
			this.Controls.SetChildIndex(this.gbSchedule, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.groupWaitTime.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nudWaitMinutes)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudWaitHours)).EndInit();
			this.gbSchedule.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgSchedule)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region BaseDialogForm overrides
		/// <summary>
		/// Define the dialog warning message when user leaves the screen. If not
		/// overridden, this will return the base class implementation - an error message.
		/// </summary>
		protected override string DialogAbortedWarningMessage
		{
			get 
			{
				return WinUIUtils.getResourceString("warn.changes.discarded");
			}
		}
		/// <summary>
		/// Handles the Form's Load event - Initializes the data lookups and
		/// initializes the form from the underlying business data object model.
		/// </summary>
		protected override void OnForm_Load(object sender, EventArgs e)
		{
			InitSchedule();
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}
		
		/// <summary>
		/// Save the data from the form to the edited business data object.
		/// </summary>
		protected override void SaveFormData()
		{
			// Row i is a day, Sunday first as in the dayNames order of InitSchedule; j is the
			// hour, 0 to 23.
			for (int i = 0; i < 7; i++)
			{
				for (int j = 0; j < 24; j++)
				{
					m_appSettings.SyncSchedule.DailySchedule[i][j] = (bool)dgSchedule[i, (j + 1)]; //Offset for the time label at the first column
				}
			}
			// The up/down boxes cap at 23 hours and 55 minutes in whole steps, so Int16 holds
			// both.
			m_appSettings.SyncSchedule.Hours = (int)Convert.ToInt16(nudWaitHours.Value);
			m_appSettings.SyncSchedule.Minutes = (int)Convert.ToInt16(nudWaitMinutes.Value);
		}
		#endregion

		#region Initialize Essential Data
		/// *****************************************************************************
		/// Routine:		InitSchedule()
		/// 
		/// Inputs:			None
		/// return:			None
		/// Description:	This function initializes the work schedule data grid table styles.
		/// *****************************************************************************
		private void InitSchedule()
		{
			log.Debug("InitSchedule");
			// Little fancy, but effective column header names!
			string[] dayNames = new string[] {
				WinUIUtils.getResourceString("schedule.day.sunday"), 
				WinUIUtils.getResourceString("schedule.day.monday"), 
				WinUIUtils.getResourceString("schedule.day.tuesday"), 
				WinUIUtils.getResourceString("schedule.day.wednesday"), 
				WinUIUtils.getResourceString("schedule.day.thursday"), 
				WinUIUtils.getResourceString("schedule.day.friday"), 
				WinUIUtils.getResourceString("schedule.day.saturday") };
			

			// Stored Hours must lie in 0 to 23 and Minutes in 0 to 55. A Value outside
			// Minimum..Maximum throws ArgumentOutOfRangeException.
			nudWaitHours.Value = m_appSettings.SyncSchedule.Hours;
			nudWaitMinutes.Value = m_appSettings.SyncSchedule.Minutes;
			tsSchedule = new DataGridTableStyle();
			DataTable workTable = new DataTable("SyncSchedule");
			
			// Must equal the DataTable name above, or the grid ignores this style and shows
			// default columns.
			tsSchedule.MappingName = "SyncSchedule";
			
			//First the leftmost time column- read-only text...
			DataColumn dcol;
			DataRow drow;
			string dayHour = WinUIUtils.getResourceString("schedule.column.dayhour");
			dcol = new DataColumn();
			dcol.DataType = Type.GetType("System.String");
			// The day column is keyed by the localized caption, the same string used to fill each
			// row below.
			dcol.ColumnName = dayHour;
			dcol.ReadOnly = true;
			workTable.Columns.Add(dcol);
			//create the column style at this point
			tsSchedule.GridColumnStyles.Add(CreateGridColumnStyle(false, dcol.ColumnName,
				dayHour, 80, true));

			//Now the 24 hours columns, boolean...
			for (int i = 0; i < 24; i++)
			{
				dcol = new DataColumn();
				dcol.DataType = Type.GetType("System.Boolean");
				// Hour columns are named "0" to "23". Rows are filled by position, so column k+1
				// holds hour k.
				dcol.ColumnName = Convert.ToString(i); 
				workTable.Columns.Add(dcol);
				//create the column style at this point
				tsSchedule.GridColumnStyles.Add(CreateGridColumnStyle(true,
					dcol.ColumnName, i.ToString(), 30, false));
			}
			
			//Now fill out the rows with the day in the first column and values for each column
			//from the PELTERIAAppSettings object
			for (int j = 0; j < 7; j++)
			{
				drow = workTable.NewRow();
				drow[dayHour] = dayNames[j];
				for (int k=0; k<24; k++)
				{
					drow[Convert.ToInt16(k) + 1] = m_appSettings.SyncSchedule.DailySchedule[j][k];
				}
				workTable.Rows.Add(drow);
			}
			//set the data grid with this data
			tsSchedule.AllowSorting = false;
			dgSchedule.TableStyles.Add(tsSchedule);
			// No append row: the grid must hold exactly the seven day rows that SaveFormData and
			// IsSchedulingDataValid index.
			workTable.DefaultView.AllowNew = false;
			dgSchedule.DataSource = workTable;
			foreach (DataGridColumnStyle dgc in tsSchedule.GridColumnStyles) dgSchedule.EndEdit(dgc, 0, true); // Mono's check box columns start out editing, and drawing, the first row
			// Hooked only now because ResizeScheduleDataGridColumns reads TableStyles[0] outside
			// its try block, which would throw before the style is added.
			dgSchedule.Click += new EventHandler(OnSchedule_Click);
			dgSchedule.SizeChanged += new EventHandler(OnSchedule_SizeChanged);
			log.Debug("/InitSchedule");
		} 

		/// *****************************************************************************
		/// Routine:		OnSchedule_Click()
		/// 
		/// Inputs:			None used (default Click handler)
		/// return:			None
		/// Description:	This function determines what cell we clicked on and does its
		///					processing.
		/// *****************************************************************************
		private void OnSchedule_Click(Object sender, EventArgs e)
		{
			log.Debug("onScheduleClick");
			// Click carries no position, so the cursor is mapped into grid coordinates for the hit
			// test.
			Point pt = dgSchedule.PointToClient(Control.MousePosition);
			DataGrid.HitTestInfo hit = dgSchedule.HitTest(pt);
			BindingManagerBase bmb = this.BindingContext[dgSchedule.DataSource, dgSchedule.DataMember];
			if (hit.Type == DataGrid.HitTestType.Cell)
			{
				object val = dgSchedule[hit.Row,hit.Column];
				// The day-name column holds strings, so clicks there change nothing.
				if(val.GetType() != Type.GetType("System.Boolean" )) return;  // only interested in boolean
				dgSchedule.EndEdit(tsSchedule.GridColumnStyles[hit.Column], hit.Row, true); // drop the grid's own edit of the cell: its commit would undo the toggle

				bool newVal = !Convert.ToBoolean(val);
				dgSchedule[hit.Row, hit.Column] = newVal;
				RefreshRow(hit.Row, hit.Column);
				// Marks the form as having unsaved changes.
				IsFormDirty = true;
			}
			log.Debug("/onScheduleClick");
		} 

		/// *****************************************************************************
		/// Routine:		OnSchedule_SizeChanged()
		/// 
		/// Inputs:			None used (default SizeChange handler)
		/// return:			None
		/// Description:	This function re-sets the column sizes based on the current 
		///					width of the grid in the parent window.
		/// *****************************************************************************
		private void OnSchedule_SizeChanged(Object sender, EventArgs e)
		{
			ResizeScheduleDataGridColumns();
		}

		/// *****************************************************************************
		/// Routine:		ResizeScheduleDataGridColumns()
		/// 
		/// Inputs:			None 
		/// return:			None
		/// Description:	: THIS FUNCTION RE-DRAWS THE "HOUR OF DAY" SCHEDULING DATA GRID
		///					WHEN THE USER RESIZES THE APPLICATION WINDOW.  IF THE WINDOW
		///					IS MAXIMIZED THE DATA GRID WILL EXPAND.
		///
		///					ALSO NOTE THAT THERE ARE 24 COLUMNS IN THIS GRID.
		/// *****************************************************************************
		private void ResizeScheduleDataGridColumns()
		{
			System.Data.DataTable dt;
			int numRows, numCols;
			int w;
			int c;
			int newWidth;
			System.Windows.Forms.DataGridTableStyle ts;
			//Get and set all column widths etc. Reset width of Hour of day column style to be most efficient, evenly partition other cols width.
			ts = dgSchedule.TableStyles[0];
			try 
			{	
				dt = (System.Data.DataTable) dgSchedule.DataSource;
				numRows = dt.Rows.Count;
				numCols = ts.GridColumnStyles.Count;
				
				if (this.WindowState == FormWindowState.Maximized)
				{
					// Column 0 keeps its width and the 24 hour columns share the rest, truncated.
					// A 648 px grid with an 80 px day column gives 568 / 24 = 23 px each.
					w = dgSchedule.Width - ts.GridColumnStyles[0].Width;
					newWidth = (int)((double)w / (numCols - 1));
					for(c=1;c < numCols;c++)
					{
						ts.GridColumnStyles[c].Width = newWidth;
					}
					dgSchedule.Refresh();
				}
				
				// Back to the 30 px set in InitSchedule. A minimized window matches neither branch
				// and keeps its widths.
				if (this.WindowState == FormWindowState.Normal)
				{
					for (c = 1; c < numCols; c++)
					{
						ts.GridColumnStyles[c].Width = Convert.ToInt32(30);
					} // Update the table style that is bound to this data grid
				}
			}
			catch(Exception ex)
			{
				// Resize errors are only logged; the dialog goes on with whatever widths were
				// already set.
				log.Warn(" Error - ResizeDataGridColumns: " + ex.Message);
			}
		}

		/// *****************************************************************************
		/// Routine:		RefreshRow()
		/// 
		/// Inputs:			row, col - grid indices
		/// return:			None
		/// Description:	: THIS FUNCTION FORCES THE DATA GRID TO RE-DRAW THE ROW THAT
		///					WAS CLICKED.
		/// *****************************************************************************
		private void RefreshRow(int row, int column)
		{
			Rectangle rc = dgSchedule.GetCellBounds(row, column);
			rc = new Rectangle(rc.Right, rc.Top, dgSchedule.Width, rc.Height);
			dgSchedule.Invalidate(rc);
		} 
		#endregion

		#region Helper functions
		/// *****************************************************************************
		/// Routine:		CreateGridColumnStyle()
		/// 
		/// Inputs:			mappingName string, headerText string
		/// return:			dgc a fully configured datagridcolumnstyle
		/// Description:	: create a datagridcolumnstyle object
		/// *****************************************************************************
		public DataGridColumnStyle CreateGridColumnStyle(bool isBoolean, 
			string mappingName, string headerText, int colWidth, bool isReadOnly)
		{
			DataGridColumnStyle dgc;
			if (isBoolean)
			{
				// SaveFormData and IsSchedulingDataValid cast every hour cell to bool, so these
				// cells must never hold null.
				dgc = new FormattableBooleanColumn();
				((FormattableBooleanColumn)dgc).AllowNull = false; 
			}
			else
			{
				dgc = new FormattableTextBoxColumn();
			}
			dgc.MappingName = mappingName;
			dgc.HeaderText = headerText;
			dgc.Width = colWidth;
			dgc.ReadOnly = isReadOnly;
			return dgc;
		} 

		#endregion

		#region Data Validation
		/// *****************************************************************************
		/// Routine:		ValidateFormData()
		/// 
		/// Inputs:			None 
		/// return:			bIsValid bool
		/// Description:	This function validates input on this dialog screen. The top level
		///					validate method calls this function prior to performing an OK or
		///					OK and Next sequence.
		/// *****************************************************************************
		protected override bool ValidateFormData()
		{
			FormValidator.ControlValidator validDateDelegate 
				= new FormValidator.ControlValidator(FormValidator.IsDataValid);
			// At least one hour of the week must be marked. The result is put on the grid's Tag
			// before the check on dgSchedule runs.
			dgSchedule.Tag=IsSchedulingDataValid();
			bool bIsValid = FormValidator.FieldIsValid(epDialogErrorProvider, 
				dgSchedule,
				WinUIUtils.getResourceString("warn.scheduling.empty"),
				validDateDelegate);
			return bIsValid;
		}

		private bool IsHourValid()
		{
			//NOTE: nudWaitHours.Value is a .NET decimal object - DO NOT CAST
			if (nudWaitHours.Value >= 0 && nudWaitHours.Value < 25)
				return true;
			return false;
		}

		private bool IsMinuteValid()
		{
			//NOTE: nudWaitMinutes.Value is a .NET decimal object that isn't acceptable in 
			//FormValidator.ValidateIntData
			if (Int32.Parse(nudWaitMinutes.Value.ToString()) % 15 == 0)
				return true;
			return false;
		}

		/// *****************************************************************************
		/// Routine:		IsSchedulingDataValid()
		/// 
		/// Inputs:			None 
		/// return:			bool - return True when at least one box is 'true' checked
		/// Description:	This function determines if the contents of the check boxes in the 
		///					data grid have at least one box checked.
		/// *****************************************************************************
		private bool IsSchedulingDataValid()
		{
			for(int i=0; i<7; i++)
			{
				for(int j=0; j<24; j++)
				{
					// Column 0 is the day name, so hours start at column 1. The first marked hour
					// ends the search.
					if((bool)dgSchedule[i, j+1])
						return true;
				}
			}
			return false;
		}

		/// *****************************************************************************
		/// Routine:		OnWaitHours_Validating() and OnWaitMinutes_Validating()
		/// 
		/// Inputs:         object sender - object generating the event
		///                 CancelEventArgs e - This event argument cancels the event.
		/// return:			None.
		/// Description:	This function validates the hours and minutes up/down boxes. 
		///					These are validated immediately when the hours and minutes
		///					boxes lose focus. THESE NUMBERS ARE NOT AS FIRST
		///					THOUGHT.  Here are the rules: When hours is 0 and minutes is
		///					less than 15, a warning is displayed.  Before, when hours was
		///					greater than 0 and minutes was less than 15 a warning was displayed.
		///					This logic has been modified.
		/// *****************************************************************************
		private void OnWaitHours_Validating(object sender, CancelEventArgs e)
		{
			log.Debug(string.Format("Hour: {0}, minutes: {1} ", nudWaitHours.Value, nudWaitMinutes.Value));
			// Refused only when the whole wait is under 15 minutes: 0 h 10 min is refused, while 1
			// h 0 min passes. Cancelling keeps focus in the box until the value changes.
			if(nudWaitMinutes.Value < 15)
			{
				if(nudWaitHours.Value == 0)
				{
					GlobalUtils.Message(GetMinSyncingIntervalWarning(), MessageBoxIcon.Warning);
					e.Cancel = true;
				}
			}
		}

		private void OnWaitMinutes_Validating(object sender, CancelEventArgs e)
		{
			log.Debug(string.Format("Hour: {0}, minutes: {1} ", nudWaitHours.Value, nudWaitMinutes.Value));
			// Same rule as OnWaitHours_Validating, so leaving either box enforces it.
			if(nudWaitHours.Value == 0)
			{
				if(nudWaitMinutes.Value < 15)
				{
					GlobalUtils.Message(GetMinSyncingIntervalWarning(), MessageBoxIcon.Warning);
					e.Cancel = true;
				}
			}
		}

		private string GetMinSyncingIntervalWarning()
		{
			return WinUIUtils.getResourceString("warn.schedule.15min");
		}
		#endregion

		private static ILogger log = LogManager.GetLogger("MUP");
	} //class
} //namespace
