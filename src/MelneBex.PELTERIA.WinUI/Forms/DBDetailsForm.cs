/*
 * Shows, for one database and one user, how many records of each data group would be sent to the
 * handheld in a sync, how large they are in KB, and each group's share of the total size. On load
 * it either reuses a summary handed in by the caller or, when there is none or settings were
 * changed, runs a review through the main controller behind a progress window and shows the
 * summary that comes back through UpdateReviewFinished. The controller's review-in-process flag is
 * set when a review starts and is cleared by CloseProgressForm on completion, cancel or error.
 * Each group's display step fills its row and adds to two running totals, and displayTotal has to
 * run after all of them because it divides by the summed size.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MelneBex.Logging;
using MelneBex.CommandManagement;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.Shared.Publisher;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Defines the dialog that can show the Sync data info to the user.
	/// </summary>
	public class DBDetailsForm : BaseDialogForm
	{
		#region Class Members

		private static ILogger log = LogManager.GetLogger("MUP");

		/// <summary>
		/// When true, the load handler runs a fresh review even if a summary was passed in, so the
		/// figures reflect the changed settings.
		/// </summary>
		private bool m_isSettingsFormUpdated;
		/// <summary>
		/// Running sums built up by the per-group display methods: record count, and size in KB.
		/// They start at zero and are only read by displayTotal, which uses the size as the
		/// denominator for every percentage.
		/// </summary>
		private double m_dbTotalNo = 0;
		private double m_dbTotalSize = 0;
	
		/// <summary>
		/// Summary being shown; it is either passed to the constructor or replaced by the review
		/// result in UpdateReviewFinished.
		/// </summary>
		private MelneBex.PELTERIA.Shared.SyncSummary m_syncSummaryDTO;
		private MainController m_mainController;
		private PELTERIAUser m_currentPELTERIAUser;
		private HHCDBSettings m_currentDB;
		private Actions m_actionsManager = null;

		/// <summary>
		/// The data grid is laid out as rows of four labels: a bold group name, then count, size in
		/// KB and percentage of total size. These sit at x positions 128, 248 and 368, under the
		/// column headings at y 75.
		/// </summary>
		private System.Windows.Forms.Label lblDBDetailsDescription;
		private System.Windows.Forms.Label lblGroupOfData;
		private System.Windows.Forms.Label lblCount;
		private System.Windows.Forms.Label lblSize;
		private System.Windows.Forms.Label lblTotalPercent;
		private System.Windows.Forms.Label lblContacts;
		private System.Windows.Forms.Label lblContactsSize;
		private System.Windows.Forms.Label lblContactsTotal;
		private System.Windows.Forms.Label lblTotal;
		private System.Windows.Forms.Label lblGrandTotal;
		private System.Windows.Forms.Label lblLineOne;
		private System.Windows.Forms.Label lblLineTwo;
		private System.Windows.Forms.Label lblLineThree;
		private System.Windows.Forms.Label lblContactsNo;
		private System.Windows.Forms.Label lblTotalNo;
		private System.Windows.Forms.Label lblTotalSize;
		private System.Windows.Forms.Label lblLineFive;
		private System.Windows.Forms.Label lblLineEight;
		private System.Windows.Forms.Label lblLineSeven;
		private System.Windows.Forms.Label lblActivities;
		private System.Windows.Forms.Label lblActivitiesNo;
		private System.Windows.Forms.Label lblActivitiesSize;
		private System.Windows.Forms.Label lblActivitiesTotal;
		private System.Windows.Forms.Label lblNHNo;
		private System.Windows.Forms.Label lblNHSize;
		private System.Windows.Forms.Label lblNHTotal;
		private System.Windows.Forms.Label lblAvailableSpace;
		private System.Windows.Forms.LinkLabel llblClickHere;
        private System.Windows.Forms.Label lblSecContact;
        private System.Windows.Forms.Label lblSecContactsNo;
        private System.Windows.Forms.Label lblSecContactsSize;
        private System.Windows.Forms.Label lblSecContactsTotal;
        private System.Windows.Forms.Label lblOpp;
        private System.Windows.Forms.Label lblOppNo;
        private System.Windows.Forms.Label lblOppSize;
        private System.Windows.Forms.Label lblOppTotal;
		private Label lblNH;
	    
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion Class Members

		/// <summary>
		/// Initializes a new instance of the <see cref="DBDetailsForm"/> class.
		/// </summary>
		public DBDetailsForm(bool isSettingsFormUpdated, MelneBex.PELTERIA.Shared.SyncSummary summaryDTO, MainController mainController, string currentPELTERIAUserName, HHCDBSettings currentDB)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // S110714-768 : This is added since in some Win 8 devices Sync data info open in seperate thread
            CheckForIllegalCrossThreadCalls = false;
			
			m_isSettingsFormUpdated = isSettingsFormUpdated;
			m_syncSummaryDTO = summaryDTO;
			m_mainController = mainController;
			m_currentDB = currentDB;
			// The user is resolved from the database settings by name here, and CreateReviewData
			// later reads this object's user name to build the review request.
			m_currentPELTERIAUser = (PELTERIAUser)currentDB.GetUserByPELTERIAName(currentPELTERIAUserName);

		    // Only the visibility of the secondary-contact row depends on this setting; its count
		    // and size are still written and added to the totals whatever the setting is.
		    setDBDetailsSecondaryContactsControlsVisible(ConfigurationMgr.IsSyncSecondaryContactsEnabled());
		}

        /// <summary>
        /// Shows or hides all four labels of the secondary-contacts row together, so the name,
        /// count, size and percentage cells never get out of step.
        /// </summary>
        private void setDBDetailsSecondaryContactsControlsVisible(bool isSyncSecondaryContactsEnabled)
        {
            lblSecContact.Visible = isSyncSecondaryContactsEnabled;
            lblSecContactsNo.Visible = isSyncSecondaryContactsEnabled;
            lblSecContactsSize.Visible = isSyncSecondaryContactsEnabled;
            lblSecContactsTotal.Visible = isSyncSecondaryContactsEnabled;
        }

		/// <summary>
		/// The on form load event handler.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">Event parameters.</param>
		protected override void  OnForm_Load(object sender, EventArgs e)
		{
			// The title is set before the design-mode check, so it is also applied in the
			// designer.
			SetFormTitle();

			// In the designer no controller or summary exists, so the runtime logic below is
			// skipped.
			if(DesignMode)
				return;
			
			//If allready a Review in process , inform the user
            if (m_mainController.IsReviewInProcess)
            {
                // A second review cannot start while one is running, so the user is told and the
                // dialog closes without showing any figures.
                string message = WinUIUtils.getResourceString("msg.review.inprocess");
                GlobalUtils.Message(message);
                Close();
            }   
			else if(m_syncSummaryDTO == null || m_isSettingsFormUpdated)
			{
				// The flag is raised before the progress window appears, and every failure path
				// below clears it again through CloseProgressForm.
				m_mainController.SetReviewInProcess(true);
				DisplayProgressForm();
				try
				{
					CreateReviewData();
				}
				catch(Exception ex)
				{
					// If the review setup throws, the progress window is closed and the flag reset
					// before the error message, so the user is not left with a stuck progress
					// dialog.
					log.Error("DBDetailsForm error:" + ex.Message, ex);
					CloseProgressForm();
					GlobalUtils.Message("Error while displaying Sync data info! Error is:" + ex.Message, System.Windows.Forms.MessageBoxIcon.Error);	
					Close();
					return;
				}
			}
            else if (m_syncSummaryDTO != null)
            {
                // A summary already exists and settings are unchanged, so it is shown directly
                // without running a review.
                InitializeDBDetails(m_syncSummaryDTO);
            }

		}
		#region Windows.Forms custom code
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DBDetailsForm));
			this.lblDBDetailsDescription = new System.Windows.Forms.Label();
			this.lblGroupOfData = new System.Windows.Forms.Label();
			this.lblCount = new System.Windows.Forms.Label();
			this.lblSize = new System.Windows.Forms.Label();
			this.lblTotalPercent = new System.Windows.Forms.Label();
			this.lblContacts = new System.Windows.Forms.Label();
			this.lblContactsNo = new System.Windows.Forms.Label();
			this.lblContactsSize = new System.Windows.Forms.Label();
			this.lblContactsTotal = new System.Windows.Forms.Label();
            this.lblActivities = new System.Windows.Forms.Label();
            this.lblActivitiesNo = new System.Windows.Forms.Label();
            this.lblActivitiesSize = new System.Windows.Forms.Label();
            this.lblActivitiesTotal = new System.Windows.Forms.Label();
            this.lblNH = new System.Windows.Forms.Label();
            this.lblNHNo = new System.Windows.Forms.Label();
            this.lblNHSize = new System.Windows.Forms.Label();
            this.lblNHTotal = new System.Windows.Forms.Label();
			this.lblTotal = new System.Windows.Forms.Label();
			this.lblTotalNo = new System.Windows.Forms.Label();
			this.lblTotalSize = new System.Windows.Forms.Label();
			this.lblGrandTotal = new System.Windows.Forms.Label();
			this.lblLineOne = new System.Windows.Forms.Label();
			this.lblLineTwo = new System.Windows.Forms.Label();
			this.lblLineThree = new System.Windows.Forms.Label();
			this.lblLineFive = new System.Windows.Forms.Label();
			this.lblLineEight = new System.Windows.Forms.Label();
			this.lblLineSeven = new System.Windows.Forms.Label();
			this.lblAvailableSpace = new System.Windows.Forms.Label();
			this.llblClickHere = new System.Windows.Forms.LinkLabel();
            this.lblSecContact = new System.Windows.Forms.Label();
            this.lblSecContactsNo = new System.Windows.Forms.Label();
            this.lblSecContactsSize = new System.Windows.Forms.Label();
            this.lblSecContactsTotal = new System.Windows.Forms.Label();
            this.lblOpp = new System.Windows.Forms.Label();
            this.lblOppNo = new System.Windows.Forms.Label();
            this.lblOppSize = new System.Windows.Forms.Label();
            this.lblOppTotal = new System.Windows.Forms.Label();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Location = new System.Drawing.Point(0, 359);
			this.pnlButtons.Size = new System.Drawing.Size(498, 40);
			// 
			// btnOKNext
			// 
			this.btnOKNext.Enabled = true;
			this.btnOKNext.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnOKNext.Location = new System.Drawing.Point(208, 8);
			this.btnOKNext.Text = "&Close";
			// 
			// btnCancel
			// 
			this.btnCancel.Enabled = false;
			this.btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnCancel.Location = new System.Drawing.Point(392, 8);
			this.btnCancel.Visible = false;
			// 
			// lblDBDetailsDescription
			// 
			this.lblDBDetailsDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblDBDetailsDescription.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDBDetailsDescription.Location = new System.Drawing.Point(16, 20);
			this.lblDBDetailsDescription.Name = "lblDBDetailsDescription";
			this.lblDBDetailsDescription.Size = new System.Drawing.Size(464, 55);
			this.lblDBDetailsDescription.TabIndex = 0;
			this.lblDBDetailsDescription.Text = "The screen allows you to estimate the size of the data you have selected to sync " +
			"to your handheld. This estimate is based on options you have set in settings fo" +
			"rm.";
			// 
			// lblGroupOfData
			// 
			this.lblGroupOfData.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblGroupOfData.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblGroupOfData.Location = new System.Drawing.Point(3, 75);
			this.lblGroupOfData.Name = "lblGroupOfData";
			this.lblGroupOfData.Size = new System.Drawing.Size(121, 23);
			this.lblGroupOfData.TabIndex = 1;
			this.lblGroupOfData.Text = "Group of data:";
			this.lblGroupOfData.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblCount
			// 
			this.lblCount.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblCount.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCount.Location = new System.Drawing.Point(128, 75);
			this.lblCount.Name = "lblCount";
			this.lblCount.Size = new System.Drawing.Size(100, 18);
			this.lblCount.TabIndex = 2;
			this.lblCount.Text = "Count:";
			this.lblCount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblSize
			// 
			this.lblSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblSize.Location = new System.Drawing.Point(248, 75);
			this.lblSize.Name = "lblSize";
			this.lblSize.Size = new System.Drawing.Size(100, 18);
			this.lblSize.TabIndex = 3;
			this.lblSize.Text = "Size (KB):";
			this.lblSize.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblTotalPercent
			// 
			this.lblTotalPercent.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblTotalPercent.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTotalPercent.Location = new System.Drawing.Point(368, 75);
			this.lblTotalPercent.Name = "lblTotalPercent";
			this.lblTotalPercent.Size = new System.Drawing.Size(100, 18);
			this.lblTotalPercent.TabIndex = 4;
			this.lblTotalPercent.Text = "Total (%):";
			this.lblTotalPercent.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblContacts
			// 
			this.lblContacts.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblContacts.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblContacts.Location = new System.Drawing.Point(3, 126);
			this.lblContacts.Name = "lblContacts";
			this.lblContacts.Size = new System.Drawing.Size(117, 18);
			this.lblContacts.TabIndex = 5;
			this.lblContacts.Text = "Contacts:";
			this.lblContacts.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblContactsNo
			// 
			this.lblContactsNo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblContactsNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblContactsNo.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblContactsNo.Location = new System.Drawing.Point(128, 123);
			this.lblContactsNo.Name = "lblContactsNo";
			this.lblContactsNo.Size = new System.Drawing.Size(100, 23);
			this.lblContactsNo.TabIndex = 6;
			this.lblContactsNo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblContactsSize
			// 
			this.lblContactsSize.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblContactsSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblContactsSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblContactsSize.Location = new System.Drawing.Point(248, 123);
			this.lblContactsSize.Name = "lblContactsSize";
			this.lblContactsSize.Size = new System.Drawing.Size(100, 23);
			this.lblContactsSize.TabIndex = 7;
			this.lblContactsSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblContactsTotal
			// 
			this.lblContactsTotal.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblContactsTotal.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblContactsTotal.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblContactsTotal.Location = new System.Drawing.Point(368, 123);
			this.lblContactsTotal.Name = "lblContactsTotal";
			this.lblContactsTotal.Size = new System.Drawing.Size(100, 23);
			this.lblContactsTotal.TabIndex = 8;
			this.lblContactsTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblActivities
			// 
			this.lblActivities.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblActivities.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblActivities.Location = new System.Drawing.Point(3, 158);
			this.lblActivities.Name = "lblActivities";
			this.lblActivities.Size = new System.Drawing.Size(117, 18);
			this.lblActivities.TabIndex = 9;
			this.lblActivities.Text = "Activities:";
			this.lblActivities.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblActivitiesNo
			// 
			this.lblActivitiesNo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblActivitiesNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblActivitiesNo.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblActivitiesNo.Location = new System.Drawing.Point(128, 155);
			this.lblActivitiesNo.Name = "lblActivitiesNo";
			this.lblActivitiesNo.Size = new System.Drawing.Size(100, 23);
			this.lblActivitiesNo.TabIndex = 10;
			this.lblActivitiesNo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblActivitiesSize
			// 
			this.lblActivitiesSize.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblActivitiesSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblActivitiesSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblActivitiesSize.Location = new System.Drawing.Point(248, 155);
			this.lblActivitiesSize.Name = "lblActivitiesSize";
			this.lblActivitiesSize.Size = new System.Drawing.Size(100, 23);
			this.lblActivitiesSize.TabIndex = 11;
			this.lblActivitiesSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblActivitiesTotal
			// 
			this.lblActivitiesTotal.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblActivitiesTotal.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblActivitiesTotal.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblActivitiesTotal.Location = new System.Drawing.Point(368, 155);
			this.lblActivitiesTotal.Name = "lblActivitiesTotal";
			this.lblActivitiesTotal.Size = new System.Drawing.Size(100, 23);
			this.lblActivitiesTotal.TabIndex = 12;
			this.lblActivitiesTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblNH
			// 
			this.lblNH.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblNH.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblNH.Location = new System.Drawing.Point(0, 190);
			this.lblNH.Name = "lblNH";
			this.lblNH.Size = new System.Drawing.Size(120, 18);
			this.lblNH.TabIndex = 13;
			this.lblNH.Text = "Notes/history:";
			this.lblNH.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblNHNo
			// 
			this.lblNHNo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblNHNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblNHNo.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblNHNo.Location = new System.Drawing.Point(128, 187);
			this.lblNHNo.Name = "lblNHNo";
			this.lblNHNo.Size = new System.Drawing.Size(100, 23);
			this.lblNHNo.TabIndex = 14;
			this.lblNHNo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblNHSize
			// 
			this.lblNHSize.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblNHSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblNHSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblNHSize.Location = new System.Drawing.Point(248, 187);
			this.lblNHSize.Name = "lblNHSize";
			this.lblNHSize.Size = new System.Drawing.Size(100, 23);
			this.lblNHSize.TabIndex = 15;
			this.lblNHSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblNHTotal
			// 
			this.lblNHTotal.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblNHTotal.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblNHTotal.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblNHTotal.Location = new System.Drawing.Point(368, 187);
			this.lblNHTotal.Name = "lblNHTotal";
			this.lblNHTotal.Size = new System.Drawing.Size(100, 23);
			this.lblNHTotal.TabIndex = 16;
			this.lblNHTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblTotal
			// 
			this.lblTotal.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblTotal.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTotal.Location = new System.Drawing.Point(31, 298);
			this.lblTotal.Name = "lblTotal";
			this.lblTotal.Size = new System.Drawing.Size(88, 18);
			this.lblTotal.TabIndex = 18;
			this.lblTotal.Text = "Total:";
			this.lblTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblTotalNo
			// 
			this.lblTotalNo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblTotalNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblTotalNo.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTotalNo.Location = new System.Drawing.Point(128, 298);
			this.lblTotalNo.Name = "lblTotalNo";
			this.lblTotalNo.Size = new System.Drawing.Size(100, 23);
			this.lblTotalNo.TabIndex = 19;
			this.lblTotalNo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblTotalSize
			// 
			this.lblTotalSize.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblTotalSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblTotalSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTotalSize.Location = new System.Drawing.Point(248, 298);
			this.lblTotalSize.Name = "lblTotalSize";
			this.lblTotalSize.Size = new System.Drawing.Size(100, 23);
			this.lblTotalSize.TabIndex = 20;
			this.lblTotalSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblGrandTotal
			// 
			this.lblGrandTotal.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblGrandTotal.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblGrandTotal.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblGrandTotal.Location = new System.Drawing.Point(368, 298);
			this.lblGrandTotal.Name = "lblGrandTotal";
			this.lblGrandTotal.Size = new System.Drawing.Size(100, 23);
			this.lblGrandTotal.TabIndex = 21;
			this.lblGrandTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblLineOne
			// 
			this.lblLineOne.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblLineOne.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblLineOne.Location = new System.Drawing.Point(128, 91);
			this.lblLineOne.Name = "lblLineOne";
			this.lblLineOne.Size = new System.Drawing.Size(120, 16);
			this.lblLineOne.TabIndex = 23;
			this.lblLineOne.Text = "_______________________________________________________________";
			// 
			// lblLineTwo
			// 
			this.lblLineTwo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblLineTwo.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblLineTwo.Location = new System.Drawing.Point(240, 91);
			this.lblLineTwo.Name = "lblLineTwo";
			this.lblLineTwo.Size = new System.Drawing.Size(128, 16);
			this.lblLineTwo.TabIndex = 24;
			this.lblLineTwo.Text = "______________________";
			// 
			// lblLineThree
			// 
			this.lblLineThree.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblLineThree.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblLineThree.Location = new System.Drawing.Point(360, 91);
			this.lblLineThree.Name = "lblLineThree";
			this.lblLineThree.Size = new System.Drawing.Size(112, 16);
			this.lblLineThree.TabIndex = 25;
			this.lblLineThree.Text = "______________________";
			// 
			// lblLineFive
			// 
			this.lblLineFive.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblLineFive.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblLineFive.Location = new System.Drawing.Point(127, 274);
			this.lblLineFive.Name = "lblLineFive";
			this.lblLineFive.Size = new System.Drawing.Size(120, 23);
			this.lblLineFive.TabIndex = 31;
			this.lblLineFive.Text = "__________________________";
			this.lblLineFive.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblLineEight
			// 
			this.lblLineEight.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblLineEight.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblLineEight.Location = new System.Drawing.Point(343, 274);
			this.lblLineEight.Name = "lblLineEight";
			this.lblLineEight.Size = new System.Drawing.Size(128, 23);
			this.lblLineEight.TabIndex = 38;
			this.lblLineEight.Text = "______________________";
			this.lblLineEight.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblLineSeven
			// 
			this.lblLineSeven.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblLineSeven.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblLineSeven.Location = new System.Drawing.Point(239, 274);
			this.lblLineSeven.Name = "lblLineSeven";
			this.lblLineSeven.Size = new System.Drawing.Size(128, 23);
			this.lblLineSeven.TabIndex = 39;
			this.lblLineSeven.Text = "______________________";
			this.lblLineSeven.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblAvailableSpace
			// 
			this.lblAvailableSpace.AutoSize = true;
			this.lblAvailableSpace.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblAvailableSpace.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblAvailableSpace.Location = new System.Drawing.Point(74, 331);
			this.lblAvailableSpace.Name = "lblAvailableSpace";
			this.lblAvailableSpace.Size = new System.Drawing.Size(332, 13);
			this.lblAvailableSpace.TabIndex = 40;
			this.lblAvailableSpace.Text = "for help on how to determine the space available on your handheld.";
			this.lblAvailableSpace.Visible = false;

			// 
			// llblClickHere
			// 
			this.llblClickHere.AutoSize = true;
			this.llblClickHere.Enabled = false;
			this.llblClickHere.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.llblClickHere.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.llblClickHere.Location = new System.Drawing.Point(18, 331);
			this.llblClickHere.Name = "llblClickHere";
			this.llblClickHere.Size = new System.Drawing.Size(53, 13);
			this.llblClickHere.TabIndex = 41;
			this.llblClickHere.TabStop = true;
			this.llblClickHere.Text = "Click here";
			this.llblClickHere.Visible = false;
			this.llblClickHere.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblClickHere_LinkClicked);
            // 
            // lblSecContact
            // 
            this.lblSecContact.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblSecContact.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblSecContact.Location = new System.Drawing.Point(7, 251);
            this.lblSecContact.Name = "lblSecContact";
            this.lblSecContact.Size = new System.Drawing.Size(120, 18);
            this.lblSecContact.TabIndex = 42;
            this.lblSecContact.Text = "Secondary contacts:";
            // 
            // lblSecContactsNo
            // 
            this.lblSecContactsNo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSecContactsNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblSecContactsNo.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblSecContactsNo.Location = new System.Drawing.Point(128, 251);
            this.lblSecContactsNo.Name = "lblSecContactsNo";
            this.lblSecContactsNo.Size = new System.Drawing.Size(100, 24);
            this.lblSecContactsNo.TabIndex = 43;
            this.lblSecContactsNo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblSecContactsSize
            // 
            this.lblSecContactsSize.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSecContactsSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblSecContactsSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblSecContactsSize.Location = new System.Drawing.Point(248, 251);
            this.lblSecContactsSize.Name = "lblSecContactsSize";
            this.lblSecContactsSize.Size = new System.Drawing.Size(100, 24);
            this.lblSecContactsSize.TabIndex = 44;
            this.lblSecContactsSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblSecContactsTotal
            // 
            this.lblSecContactsTotal.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSecContactsTotal.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblSecContactsTotal.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblSecContactsTotal.Location = new System.Drawing.Point(368, 251);
            this.lblSecContactsTotal.Name = "lblSecContactsTotal";
            this.lblSecContactsTotal.Size = new System.Drawing.Size(100, 24);
            this.lblSecContactsTotal.TabIndex = 45;
            this.lblSecContactsTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblOpp
            // 
            this.lblOpp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblOpp.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblOpp.Location = new System.Drawing.Point(0, 219);
            this.lblOpp.Name = "lblOpp";
            this.lblOpp.Size = new System.Drawing.Size(120, 23);
            this.lblOpp.TabIndex = 46;
            this.lblOpp.Text = "Opportunities:";
            this.lblOpp.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblOppNo
            // 
            this.lblOppNo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblOppNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblOppNo.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblOppNo.Location = new System.Drawing.Point(128, 219);
            this.lblOppNo.Name = "lblOppNo";
            this.lblOppNo.Size = new System.Drawing.Size(100, 23);
            this.lblOppNo.TabIndex = 47;
            this.lblOppNo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblOppSize
            // 
            this.lblOppSize.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblOppSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblOppSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblOppSize.Location = new System.Drawing.Point(248, 219);
            this.lblOppSize.Name = "lblOppSize";
            this.lblOppSize.Size = new System.Drawing.Size(100, 23);
            this.lblOppSize.TabIndex = 48;
            this.lblOppSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblOppTotal
            // 
            this.lblOppTotal.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblOppTotal.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblOppTotal.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblOppTotal.Location = new System.Drawing.Point(368, 219);
            this.lblOppTotal.Name = "lblOppTotal";
            this.lblOppTotal.Size = new System.Drawing.Size(100, 23);
            this.lblOppTotal.TabIndex = 49;
            this.lblOppTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// DBDetailsForm
			// 
			this.ClientSize = new System.Drawing.Size(498, 399);
            this.Controls.Add(this.lblOppTotal);
            this.Controls.Add(this.lblOppSize);
            this.Controls.Add(this.lblOppNo);
            this.Controls.Add(this.lblOpp);
            this.Controls.Add(this.llblClickHere);
            this.Controls.Add(this.lblSecContactsTotal);
            this.Controls.Add(this.lblSecContactsSize);
            this.Controls.Add(this.lblSecContactsNo);
            this.Controls.Add(this.lblSecContact);
            this.Controls.Add(this.lblAvailableSpace);
			this.Controls.Add(this.lblDBDetailsDescription);
			this.Controls.Add(this.lblLineSeven);
			this.Controls.Add(this.lblLineEight);
			this.Controls.Add(this.lblLineFive);
			this.Controls.Add(this.lblLineThree);
			this.Controls.Add(this.lblLineTwo);
			this.Controls.Add(this.lblLineOne);
			this.Controls.Add(this.lblGrandTotal);
			this.Controls.Add(this.lblTotalSize);
			this.Controls.Add(this.lblTotalNo);
			this.Controls.Add(this.lblTotal);
			this.Controls.Add(this.lblNHTotal);
			this.Controls.Add(this.lblNHSize);
			this.Controls.Add(this.lblNHNo);
			this.Controls.Add(this.lblNH);
			this.Controls.Add(this.lblActivitiesTotal);
			this.Controls.Add(this.lblActivitiesSize);
			this.Controls.Add(this.lblActivitiesNo);
			this.Controls.Add(this.lblActivities);
			this.Controls.Add(this.lblContactsTotal);
			this.Controls.Add(this.lblContactsSize);
			this.Controls.Add(this.lblContactsNo);
			this.Controls.Add(this.lblContacts);
			this.Controls.Add(this.lblTotalPercent);
			this.Controls.Add(this.lblSize);
			this.Controls.Add(this.lblCount);
			this.Controls.Add(this.lblGroupOfData);
			this.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "DBDetailsForm";
			this.Text = "Sync Data Info";
			this.Controls.SetChildIndex(this.lblGroupOfData, 0);
			this.Controls.SetChildIndex(this.lblCount, 0);
			this.Controls.SetChildIndex(this.lblSize, 0);
			this.Controls.SetChildIndex(this.lblTotalPercent, 0);
			this.Controls.SetChildIndex(this.lblContacts, 0);
			this.Controls.SetChildIndex(this.lblContactsNo, 0);
			this.Controls.SetChildIndex(this.lblContactsSize, 0);
			this.Controls.SetChildIndex(this.lblContactsTotal, 0);
			this.Controls.SetChildIndex(this.lblActivities, 0);
			this.Controls.SetChildIndex(this.lblActivitiesNo, 0);
			this.Controls.SetChildIndex(this.lblActivitiesSize, 0);
			this.Controls.SetChildIndex(this.lblActivitiesTotal, 0);
			this.Controls.SetChildIndex(this.lblNH, 0);
			this.Controls.SetChildIndex(this.lblNHNo, 0);
			this.Controls.SetChildIndex(this.lblNHSize, 0);
			this.Controls.SetChildIndex(this.lblNHTotal, 0);
			this.Controls.SetChildIndex(this.lblTotal, 0);
			this.Controls.SetChildIndex(this.lblTotalNo, 0);
			this.Controls.SetChildIndex(this.lblTotalSize, 0);
			this.Controls.SetChildIndex(this.lblGrandTotal, 0);
			this.Controls.SetChildIndex(this.lblLineOne, 0);
			this.Controls.SetChildIndex(this.lblLineTwo, 0);
			this.Controls.SetChildIndex(this.lblLineThree, 0);
			this.Controls.SetChildIndex(this.lblLineFive, 0);
			this.Controls.SetChildIndex(this.lblLineEight, 0);
			this.Controls.SetChildIndex(this.lblLineSeven, 0);
			this.Controls.SetChildIndex(this.lblDBDetailsDescription, 0);
			this.Controls.SetChildIndex(this.lblAvailableSpace, 0);
            this.Controls.SetChildIndex(this.lblSecContact, 0);
            this.Controls.SetChildIndex(this.lblSecContactsNo, 0);
            this.Controls.SetChildIndex(this.lblSecContactsSize, 0);
            this.Controls.SetChildIndex(this.lblSecContactsTotal, 0);
            this.Controls.SetChildIndex(this.llblClickHere, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.Controls.SetChildIndex(this.lblOpp, 0);
            this.Controls.SetChildIndex(this.lblOppNo, 0);
            this.Controls.SetChildIndex(this.lblOppSize, 0);
            this.Controls.SetChildIndex(this.lblOppTotal, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion


		/// <summary>
		/// Creates the db details.
		/// </summary>
		/// <param name="dtoSummary">The dto summary.</param>
		private void InitializeDBDetails(MelneBex.PELTERIA.Shared.SyncSummary dtoSummary)
			
		{
			// The order matters: the five group methods each add their count and size to the
			// running totals, and displayTotal divides by the total size, so it must come last.
			// Each group method catches its own errors, so a failure in one row leaves that row,
			// and its share of the totals, out and the rest still run; this outer catch mostly
			// covers displayTotal.
			try
			{
				displayContactsDetails(dtoSummary);
				displayActivitiesDetails(dtoSummary);
				displayNHDetails(dtoSummary);
				displayOpportunitiesDetails(dtoSummary);
                displaySecondaryContactsDetails(dtoSummary);

				displayTotal(dtoSummary);
			}
			catch(Exception ex)
			{
				string message = "Error loading DBDetailsForm: " + ex.Message;
				log.Warn(message);
				GlobalUtils.Message(message, MessageBoxIcon.Warning);
			}

		}
		/// <summary>
		/// Displays the contacts details.
		/// </summary>
		/// <param name="dtoSummary">The dto summary.</param>
		private void displayContactsDetails(MelneBex.PELTERIA.Shared.SyncSummary dtoSummary)
		{
			try
			{
				lblContactsNo.Text = dtoSummary.ContactCount.ToString();	
				// Sizes are divided by 1000 to give the KB figure shown under the Size (KB)
				// heading; for example 25000 becomes 25 and is shown as "25.00". The same
				// conversion is used in displayTotal, so the shares line up with these cells.
				double contactSizeKB = dtoSummary.ContactSize/1000;
				lblContactsSize.Text = string.Format("{0:#,##0.00}",contactSizeKB);
				
				// The size added to the total is the KB value shown in this row, not the raw size.
				m_dbTotalNo += dtoSummary.ContactCount;
				m_dbTotalSize += contactSizeKB ;
			}
			catch(Exception ex)
			{
				log.Warn(ex.Message);
				GlobalUtils.Message("displayContactsDetails: " + ex.Message);
			}
		}
		/// <summary>
		/// Displays the activities details.
		/// </summary>
		/// <param name="dtoSummary">The dto summary.</param>
		private void displayActivitiesDetails(MelneBex.PELTERIA.Shared.SyncSummary dtoSummary)
		{
			try
			{
				// Same pattern as the contacts row: show the count, show size in KB with two
				// decimals, then add both to the running totals.
				lblActivitiesNo.Text = dtoSummary.ActivityCount.ToString();	
				double activitiesSizeKB = dtoSummary.ActivitySize/1000;
				lblActivitiesSize.Text = string.Format("{0:#,##0.00}",activitiesSizeKB);

				m_dbTotalNo += dtoSummary.ActivityCount;
				m_dbTotalSize += activitiesSizeKB ;
			}
			catch(Exception ex)
			{
				log.Debug(ex.Message);
				GlobalUtils.Message("displayActivitiesDetails: " + ex.Message);
			}
		}
		/// <summary>
		/// Displays the NH details.
		/// </summary>
		/// <param name="dtoSummary">The dto summary.</param>
		private void displayNHDetails(MelneBex.PELTERIA.Shared.SyncSummary dtoSummary)
		{
			try
			{
				// Notes/history row, filled and accumulated exactly like the other groups.
				lblNHNo.Text = dtoSummary.NoteHistoryCount.ToString();
				double nHSizeKB = dtoSummary.NoteHistorySize/1000;
				lblNHSize.Text = string.Format("{0:#,##0.00}", nHSizeKB);

				m_dbTotalNo += dtoSummary.NoteHistoryCount;
				m_dbTotalSize += nHSizeKB;
			}
			catch(Exception ex)
			{
				log.Debug(ex.Message);
				GlobalUtils.Message("displayNHDetails: " + ex.Message);
			}
		}

        private void displayOpportunitiesDetails(MelneBex.PELTERIA.Shared.SyncSummary dtoSummary)
        {
            try
            {
                // Opportunities row, filled and accumulated like the other groups.
                lblOppNo.Text = dtoSummary.OpportunityCount.ToString();
                double oppSizeKB = dtoSummary.OpportunitySize/ 1000;
                lblOppSize.Text = string.Format("{0:#,##0.00}", oppSizeKB);

                m_dbTotalNo += dtoSummary.OpportunityCount;
                m_dbTotalSize += oppSizeKB;
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                GlobalUtils.Message("displayOpportunityDetails: " + ex.Message);
            }
        }

		/// <summary>
		/// Displays the secondary contacts details.
		/// </summary>
		/// <param name="dtoSummary">The dto summary.</param>
        private void displaySecondaryContactsDetails(MelneBex.PELTERIA.Shared.SyncSummary dtoSummary)
        {
            try
            {
                // This row is filled even when the labels are hidden, and its size is part of the
                // denominator used by every percentage.
                lblSecContactsNo.Text = dtoSummary.SecondaryContactCount.ToString();
                double secondaryContactSizeKB = dtoSummary.SecondaryContactSize / 1000;
                lblSecContactsSize.Text = string.Format("{0:#,##0.00}", secondaryContactSizeKB);

                m_dbTotalNo += dtoSummary.SecondaryContactCount;
                m_dbTotalSize += secondaryContactSizeKB;
            }
            catch(Exception ex)
            {
                GlobalUtils.Message("displaySecondaryContactsDetails: " + ex.Message);
            }
        }

		/// <summary>
		/// Displays the total.
		/// </summary>
		/// <param name="dtoSummary">The dto summary.</param>
		private void displayTotal(MelneBex.PELTERIA.Shared.SyncSummary dtoSummary)
		{
			// With no size at all, the percentages would divide by zero, so the method returns and
			// leaves the percentage and total cells blank, since the designer gives them no text.
			if(m_dbTotalSize == 0)
				return;

			double contactsSizeKB = dtoSummary.ContactSize/1000;
			// Each share is the group's KB size divided by the summed KB size. For example, 30 KB
			// of contacts out of 120 KB in total gives 0.25.
			double contactsTotal = contactsSizeKB/m_dbTotalSize;

			double activityTotal = (dtoSummary.ActivitySize/1000)/m_dbTotalSize;
			double nHTotal = (dtoSummary.NoteHistorySize/1000)/m_dbTotalSize;
			double oppTotal = (dtoSummary.OpportunitySize/1000) / m_dbTotalSize;
            double secondaryContactsTotal = (dtoSummary.SecondaryContactSize / 1000) / m_dbTotalSize;
			// The % in the format string multiplies by 100, so 0.25 is shown as "25.00 %"; the
			// separators follow the current culture.
			lblContactsTotal.Text = string.Format("{0:#,##0.00 %}", contactsTotal);	
			lblActivitiesTotal.Text = string.Format("{0:#,##0.00 %}", activityTotal);	
			lblNHTotal.Text = string.Format("{0:#,##0.00 %}", nHTotal);
			lblOppTotal.Text = string.Format("{0:#,##0.00 %}", oppTotal);
		    lblSecContactsTotal.Text = string.Format("{0:#,##0.00 %}", secondaryContactsTotal);
		    
			// The count total is held as a double but built only from whole-number counts, so
			// ToString shows it without decimals.
			lblTotalNo.Text = m_dbTotalNo.ToString();
			
			lblTotalSize.Text = string.Format("{0:#,##0.00}", m_dbTotalSize);
			
			// Because each share uses the same denominator that the group sizes were summed into,
			// this comes to 1, shown as "100.00 %", when every group step added its size.
			double grandTotal = contactsTotal + activityTotal + nHTotal + oppTotal + secondaryContactsTotal;

			lblGrandTotal.Text = string.Format("{0:#,##0.00 %}", grandTotal);
		}

		/// <summary>
		/// Handles the LinkClicked event of the llblClickHere control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.LinkLabelLinkClickedEventArgs"/> instance containing the event data.</param>
		private void llblClickHere_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Passes the help page address to the shell so it opens in the default handler; the
			// link label that triggers this is created hidden and disabled.
			System.Diagnostics.Process.Start("http://www.support.example/kb/index.php?action=artikel&cat=1&id=12&artlang=en");

		}

		/// <summary>
		/// This form has no data to save.
		/// </summary>
		protected override void SaveFormData()
		{

		}

		/// <summary>
		/// Validates from data.
		/// </summary>
		/// <returns>True if the form data was Validated.</returns>
		protected override bool ValidateFormData()
		{
			// The form collects no input, so there is nothing to check and it always reports
			// valid.
			return true;
		}
		#region Progress form related code

		/// <summary>
		/// Creates the progress form.
		/// </summary>
		private void DisplayProgressForm()
		{
			// Title, message and cancel-button text come from the resource strings so the progress
			// window can be localized.
			string progressMessage = WinUIUtils.getResourceString("msg.reviewing.data");
			string windowTitle = WinUIUtils.getResourceString("msg.review.data");
			string cancelButtonText = WinUIUtils.getResourceString("msg.review.cancel");
			ProgressForm.DisplayProgressForm(windowTitle, LayoutType.OneLabel, progressMessage, true, cancelButtonText);

			//We register it as subscriber for non form events (progress events)
			m_mainController.AttachSubscriber(ProgressForm.progressForm);
			// Cancelling from the progress window is routed to OnReviewCancelled, which resets the
			// review state and closes this dialog.
			ProgressForm.progressForm.CancelButtonPushed += new CancelButtonPushedEventHandler(OnReviewCancelled);

		}

		/// <summary>
		/// Tears down the review UI in a set order. The terminate event is published while the
		/// progress form is still attached, so it receives the event and closes; only then is it
		/// detached and the review flag cleared.
		/// </summary>
		private void CloseProgressForm()
		{
			ProgressEvent progressEvent = new  ProgressEvent(ProgressFormState.TerminateProgress);
			m_mainController.PublishEvent(progressEvent);
		
			m_mainController.DetachSubscriber(ProgressForm.progressForm);
			
			m_mainController.SetReviewInProcess(false);
		}

		#endregion


		/// <summary>
		/// Reviews the data.
		/// </summary>
		private void CreateReviewData()
		{
			// A null configuration means building it failed and was already reported, so the
			// progress window is closed, the flag reset and the dialog shut instead of starting
			// the review.
			ConfigurationMgr reviewConfig = CreateReviewConfiguration();
			if(reviewConfig == null)
			{
				CloseProgressForm();
				GlobalUtils.Message("Failed to create review configuration. Operation aborted!", System.Windows.Forms.MessageBoxIcon.Error);
				Close();
				return;
			}
			
			//we save this configuration to disk so it can be acessable from any of the providers or wraper 
			reviewConfig.SaveConfigurationFromUI(true);

			// The review is limited to one data source and one user: the currently selected
			// database and the user resolved in the constructor.
			ArrayList reviewDataSourceNames = new ArrayList();
			reviewDataSourceNames.Add(m_currentDB.CurrentDatabase);

			ArrayList reviewPELTERIAUsers = new ArrayList();
			reviewPELTERIAUsers.Add(m_currentPELTERIAUser.PELTERIAUserName);

			// UpdateReviewFinished receives the outcome, so results are shown there rather than
			// after this call returns.
			DelegateUpdateReviewFinished reviewFinishedDelegate = new DelegateUpdateReviewFinished(UpdateReviewFinished);

			//Call the review blocking method
			m_mainController.ReviewData(reviewDataSourceNames, reviewPELTERIAUsers, reviewFinishedDelegate);
		}
		
		/// <summary>
		/// Creates the review configuration.
		/// </summary>
		/// <returns>The Configuration Manager that should be used for review.</returns>
		private ConfigurationMgr CreateReviewConfiguration()
		{
			try																						
			{									
				log.Debug("createReviewConfiguration");
				// The configuration fetched here has its database list replaced by a single entry,
				// the current database, so the review covers only that one.
				ConfigurationMgr reviewConfig = ConfigurationMgr.GetConfiguration();

				reviewConfig.DBSettingsList = new HHCDBSettings[] {m_currentDB};
																													
				log.Debug("/createReviewConfiguration");
				return reviewConfig;											
			}
			catch(Exception ex)
			{
				// On failure the error is logged and shown, and null is returned; CreateReviewData
				// checks for null and aborts.
				log.Error("createReviewConfiguration: " + ex.Message,ex);
				GlobalUtils.Message(ex.Message);
				return null;
			}
		}
		/// <summary>
		/// The delegate method that is called by the Main core when the Review Routine has finished!
		/// </summary>
		/// <param name="uiMessage">the summary of the review data!</param>
		public void UpdateReviewFinished(UIMessage uiMessage)
		{
			//ReviewData is a sync operation so reset the status!
			CloseProgressForm();
			// The progress UI is already closed above, so a missing message only needs this dialog
			// closed before the exception is raised.
			if(uiMessage == null)
			{
				Close();
				throw new ArgumentNullException("Review data summary can not be null!");
			}

			// A communication failure gets a fixed resource message, while a general failure shows
			// the error text carried in the message; both close the dialog without figures.
			if(uiMessage.Notification == ProcessingType.Failed_Communication)
			{
				string message = WinUIUtils.getResourceString("error.review.communication.failed");
				GlobalUtils.Message(message, MessageBoxIcon.Error);
				Close();
			}
			else
				if(uiMessage.Notification == ProcessingType.Failed)
			{
				GlobalUtils.Message(uiMessage.FormattedErrorDescription, MessageBoxIcon.Error);
				Close();
			}
			else
			{
				// On success the new summary replaces any earlier one and goes through the same
				// display path used when a summary is passed in.
				m_syncSummaryDTO = uiMessage.SyncSummary;

				InitializeDBDetails(m_syncSummaryDTO);
			}
		}
	
		#region ProgressForm event handlers		

		/// <summary>
		/// Called when , the REVIEW process is being cancelled , as the cancel link was pushed on the process form!
		/// </summary>
		/// <param name="sender">the event sender</param>
		/// <param name="e">The Event Arguments</param>
		private void OnReviewCancelled(object sender, EventArgs e)
		{
			// Same teardown as normal completion, so the controller no longer reports a review in
			// process once the dialog closes.
			CloseProgressForm();

			Close();
		}
		#endregion


	}
}
