/*
 * Gates application start behind a password check, then shows progress while a background thread
 * builds the database cache. OnCommandOK compares the typed text with the stored password, or
 * OnForm_Load skips the prompt when no password is needed; both paths hide the input controls,
 * start a looping progress bar and launch CreateDatabaseCache on a new thread. While that thread
 * works, LoginEvent notifications reach EventRaise and are marshalled to the UI thread to update
 * the status labels. When the cache call ends, the worker invokes UpdateForClosing, which fills
 * the bar, sets DialogResult to OK and closes the form.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Data;
using System.Threading;
using System.ComponentModel;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.CommandManagement;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Publisher;
using MelneBex.PELTERIA.Shared.Resources;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.ControlLib;
using Resources = MelneBex.PELTERIA.Shared.Resources;
using MelneBex.PELTERIA.CommunicationManager;



namespace MelneBex.PELTERIA.WinUI.Forms
{
    // Form for displaying Login to application.
	public class MUPLoginForm : SubscriberForm
    {
        private MainController m_mainController = null;
        /// <summary>
        /// Chooses the fade direction in OnfadeTimer_Tick; it is true until OnForm_Closing sets it
        /// to false and the form fades out.
        /// </summary>
        private bool m_formShowing = true;
        public bool m_cancelLoging = false;
        /// <summary>
        /// While true, UpdateCommandOK keeps the OK command disabled so a second login cannot start
        /// during the cache load.
        /// </summary>
        bool m_isLoging = false;
        public System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Timer progressBarTimer;
        private System.Windows.Forms.Label lblDbName;
        private System.Windows.Forms.PictureBox pbLogo;
        private System.Windows.Forms.Panel pnlLogo;
        private System.Windows.Forms.Timer fadeTimer;
        UpdateFormDelegate updateFormDel = null;
        CloseFormDelegate closeFormDel = null;
        /// <summary>
        /// With the designer Step of 20, the bar needs 20 timer ticks to go from 0 to this maximum
        /// before progressBarTimer_Tick wraps it back to 0.
        /// </summary>
        private int progressBarMaximValue = 400;
        /// <summary>
        /// Set at the end of OnForm_Load so checkbox changes made before then are not written to
        /// the settings.
        /// </summary>
        private bool m_isFormInitialized = false;
        private System.Windows.Forms.CheckBox cbRememberPassword;
        private bool m_isRememberPasswordChanged = false;
        private System.Windows.Forms.Label lblDbInfo;

        /// <summary>
        /// Used with Invoke so the worker thread can close the form on the UI thread.
        /// </summary>
        private delegate void CloseFormDelegate();
        /// <summary>
        /// Used with Invoke from EventRaise to run UpdateForm on the UI thread with the event's
        /// DbCacheInfo.
        /// </summary>
        private delegate void UpdateFormDelegate(DbCacheInfo dbCacheInfo);

        #region Constructors

		public MUPLoginForm (MainController mainController)
		{
            InitializeComponent();

			// Set after InitializeComponent so the value from resources cannot replace it.
			progressBar.Maximum = progressBarMaximValue;
     
			// The delegates are built once here because EventRaise and CreateDatabaseCache call
			// Invoke with them from other threads.
			this.updateFormDel = new UpdateFormDelegate(this.UpdateForm);
            this.closeFormDel = new CloseFormDelegate(this.UpdateForClosing);

			m_mainController = mainController;
            this.txtPassword.Select();
        }
        #endregion


        #region Form Events

        protected override void OnCommandOK(Command cmd)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // On success this stays true for the rest of the form's life, so the OK command
                // remains disabled while the cache loads.
                m_isLoging = true;
                btnCancel.Enabled = false;

                PELTERIAAppSettingsMUP appSettingsPELTERIA = (PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings;
                // A match hides the prompt and starts the load; DoEvents lets the form repaint its
                // new layout before the worker thread starts.
                if (appSettingsPELTERIA.MUPPassword.Equals(this.txtPassword.Text))
                {
                    ChangeLocation();
                    RunProgressBar();
                    System.Windows.Forms.Application.DoEvents();
                    StartDatabaseCacheThread();
                }
                else
                {
                    GlobalUtils.Message(WinUIUtils.getResourceString("warn.settings.login.incorrect"));
                    // Selecting the whole text lets the user type over the wrong password at once.
                    if (this.txtPassword.Text.Length > 0)
                        this.txtPassword.Select(0, this.txtPassword.Text.Length);
                    m_isLoging = false;
                    Cursor.Current = Cursors.Default;
                }
            }
            catch (Exception ex)
            {
                GlobalUtils.Message(ex.Message, MessageBoxIcon.Error);
                if (this.txtPassword.Text.Length > 0)
                    this.txtPassword.Select(0, this.txtPassword.Text.Length);
                Cursor.Current = Cursors.Default;
            }
            finally
            {
                // This runs on every path, but after a match ChangeLocation has already hidden the
                // button, so it stays out of view.
                btnCancel.Enabled = true;
            }
        }

protected override void UpdateCommandOK(Command cmd)
        {
            // Example: a password of only spaces trims to length 0, so OK stays disabled.
            cmd.Enabled = this.txtPassword.Text.Trim().Length > 0 && !m_isLoging;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

		        // Only the update delegate is cleared, so a later EventRaise call would pass a
		        // null delegate to Invoke.
		        updateFormDel = null;
		   }
           		base.Dispose(disposing);
		}
        #endregion


        #region "Windows Form Designer generated code"
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MUPLoginForm));
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lblDbName = new System.Windows.Forms.Label();
            this.lblDbInfo = new System.Windows.Forms.Label();
            this.pbLogo = new System.Windows.Forms.PictureBox();
            this.pnlLogo = new System.Windows.Forms.Panel();
            this.cbRememberPassword = new System.Windows.Forms.CheckBox();
            this.progressBarTimer = new System.Windows.Forms.Timer(this.components);
            this.fadeTimer = new System.Windows.Forms.Timer(this.components);
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
            this.pnlLogo.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            resources.ApplyResources(this.pnlButtons, "pnlButtons");
            // 
            // btnOKNext
            // 
            this.btnOKNext.DialogResult = System.Windows.Forms.DialogResult.None;
            resources.ApplyResources(this.btnOKNext, "btnOKNext");
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            // 
            // lblPassword
            // 
            this.lblPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblPassword, "lblPassword");
            this.lblPassword.Name = "lblPassword";
            // 
            // txtPassword
            // 
            resources.ApplyResources(this.txtPassword, "txtPassword");
            this.txtPassword.Name = "txtPassword";
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            this.progressBar.Step = 20;
            // 
            // lblDbName
            // 
            this.lblDbName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblDbName, "lblDbName");
            this.lblDbName.Name = "lblDbName";
            // 
            // lblDbInfo
            // 
            this.lblDbInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblDbInfo, "lblDbInfo");
            this.lblDbInfo.Name = "lblDbInfo";
            // 
            // pbLogo
            // 
            resources.ApplyResources(this.pbLogo, "pbLogo");
            this.pbLogo.Name = "pbLogo";
            this.pbLogo.TabStop = false;
            // 
            // pnlLogo
            // 
            this.pnlLogo.BackColor = System.Drawing.Color.White;
            this.pnlLogo.Controls.Add(this.pbLogo);
            this.pnlLogo.Controls.Add(this.cbRememberPassword);
            resources.ApplyResources(this.pnlLogo, "pnlLogo");
            this.pnlLogo.Name = "pnlLogo";
            // 
            // cbRememberPassword
            // 
            resources.ApplyResources(this.cbRememberPassword, "cbRememberPassword");
            this.cbRememberPassword.Name = "cbRememberPassword";
            this.cbRememberPassword.CheckedChanged += new System.EventHandler(this.OnRememberPassword_CheckedChanged);
            // 
            // progressBarTimer
            // 
            this.progressBarTimer.Tick += new System.EventHandler(this.progressBarTimer_Tick);
            // 
            // fadeTimer
            // 
            this.fadeTimer.Interval = 50;
            this.fadeTimer.Tick += new System.EventHandler(this.OnfadeTimer_Tick);
            // 
            // MUPLoginForm
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.White;
            this.ControlBox = false;
            this.Controls.Add(this.pnlLogo);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lblDbInfo);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.lblDbName);
            this.Name = "MUPLoginForm";
            this.ShowInTaskbar = true;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.OnForm_Closing);
            this.Controls.SetChildIndex(this.lblDbName, 0);
            this.Controls.SetChildIndex(this.progressBar, 0);
            this.Controls.SetChildIndex(this.lblPassword, 0);
            this.Controls.SetChildIndex(this.lblDbInfo, 0);
            this.Controls.SetChildIndex(this.txtPassword, 0);
            this.Controls.SetChildIndex(this.pnlLogo, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
            this.pnlLogo.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        private void ChangeLocation()
        {
            lblPassword.Visible = false;
            txtPassword.Visible = false;
            // Moves the status labels into the area the password controls used, so the progress
            // view fills that space.
            lblDbName.Location = new System.Drawing.Point(12, 315);
            lblDbInfo.Location = new System.Drawing.Point(218, 315);
            progressBar.BringToFront();

            btnCancel.Visible = false;
            btnCancel.Enabled = false;

            btnOKNext.Visible = false;
        }

        // Start thread to go to the database
        private void StartDatabaseCacheThread()
        {
            Debug.WriteLine("StartDatabaseCacheThread");


            Thread createDatabaseCache = new Thread(new ThreadStart(this.CreateDatabaseCache));
            createDatabaseCache.Name = "CreateDatabaseCache";
            // The thread runs CreateDatabaseCache without blocking the UI thread, so the progress
            // timer and UpdateForm can keep running.
            createDatabaseCache.Start();
        }

		// pulls the data from the database
        public void CreateDatabaseCache()
        {
            Debug.WriteLine("CreateDatabaseCache");

            try
            {
                // Runs on the worker thread; progress reports from this call come back through
                // EventRaise.
                this.m_mainController.CreateDatabaseCacheRegistry();
            }
            catch (PELTERIALockDatabaseException LDE)
            {
                // Lock and logon failures are only written to debug output; the finally block
                // still closes the form with DialogResult OK.
                Debug.WriteLine(LDE.Message);
            }
            catch (PELTERIAInvalidLogonException ILE)
            {
                Debug.WriteLine(ILE.Message);
            }
            finally
            {
                //we have to close the form, because in this point the progress bar had the maximum value
                if (this.IsHandleCreated == true)
                    this.Invoke(this.closeFormDel);
            }
        }
  #region Delegate Methods

        public void UpdateForClosing()
        {
            Debug.WriteLine("LoginForm: UpdateForClosing");
            UpdateProgressBar();
            // The result is OK on every path through CreateDatabaseCache, including the two logged
            // failures.
            DialogResult = DialogResult.OK;
            Close();

            Debug.WriteLine("/LoginForm: UpdateForClosing");
        }

		// Update progress bar
		private void UpdateProgressBar()
		{
            Debug.WriteLine("LoginForm: UpdateProgressBar");
			string dbLabelInfo = "";
            
            System.Windows.Forms.Cursor.Current = Cursors.Default;

			progressBarTimer.Stop();
			// The timer is stopped first so it cannot wrap the bar back to 0 after it is filled.
			progressBar.Value = progressBar.Maximum;
			dbLabelInfo = String.Format(Resources.ResourceMgr.getResourceString("loginform.retrieve.database"));
			lblDbInfo.Text = dbLabelInfo;
            // show label for 1 second and then continue
            Thread.Sleep(1000);
		}

		/// <summary>
		/// Run the progress bar
		/// </summary>
		private void RunProgressBar()
		{
			Debug.WriteLine("LoginForm: RunProgressBar");

            lblDbName.Visible = true;
            lblDbInfo.Visible = true;
            progressBar.Visible = true;
            // Starting the timer makes the bar move even though the cache load reports no
            // percentage.
            progressBarTimer.Enabled = true;
		}



		private void progressBarTimer_Tick(object sender, EventArgs e)
		{
			progressBar.PerformStep();
			// PerformStep does not pass Maximum, so once Value reaches 400 it is reset to 0 and
			// the bar loops.
			if (progressBar.Value >= progressBar.Maximum) 
				progressBar.Value = 0;
		}



		// Update Database Form
		public void UpdateForm(DbCacheInfo dbCacheInfo)
		{	
			string dbLabel = "" , dbLabelInfo ="";

			// Every listed retrieval action shows the database name plus a stage message; UNKNOWN
			// and any value without a case leave the labels unchanged.
			switch(dbCacheInfo.ActionType)
			{
				case ActionType.LoggingOn:
				    dbLabel = String.Format(Resources.ResourceMgr.getResourceString("loginform.database.name"), dbCacheInfo.DatabaseName );
					dbLabelInfo = String.Format(Resources.ResourceMgr.getResourceString("loginform.logging.on") );
                    lblDbName.Text = dbLabel; 
					lblDbInfo.Text = dbLabelInfo;
					break;
				case ActionType.RetrieveGroups:
                    dbLabel = String.Format(Resources.ResourceMgr.getResourceString("loginform.database.name"), dbCacheInfo.DatabaseName );
                    dbLabelInfo = String.Format(Resources.ResourceMgr.getResourceString("loginform.retrieve.groups"));
                    lblDbName.Text = dbLabel; 
					lblDbInfo.Text = dbLabelInfo;
					break;
				case ActionType.RetrieveNoteHistories:
                    dbLabel = String.Format(Resources.ResourceMgr.getResourceString("loginform.database.name"), dbCacheInfo.DatabaseName );
                    dbLabelInfo = String.Format(Resources.ResourceMgr.getResourceString("loginform.retrieve.notehistories"));
					lblDbName.Text = dbLabel; 
					lblDbInfo.Text = dbLabelInfo;
					break;
                case ActionType.RetrieveOpportunities:
                    dbLabel = String.Format(Resources.ResourceMgr.getResourceString("loginform.database.name"), dbCacheInfo.DatabaseName);
                    dbLabelInfo = String.Format(Resources.ResourceMgr.getResourceString("loginform.retrieve.opportunities"));
                    lblDbName.Text = dbLabel;
                    lblDbInfo.Text = dbLabelInfo;
                    break;
				case ActionType.RetrieveUsers:
                    dbLabel = String.Format(Resources.ResourceMgr.getResourceString("loginform.database.name"), dbCacheInfo.DatabaseName );
                    dbLabelInfo = String.Format(Resources.ResourceMgr.getResourceString("loginform.retrieve.users"));
                    lblDbName.Text = dbLabel; 
					lblDbInfo.Text = dbLabelInfo;
					break;
				case ActionType.LoginFailed:
                    dbLabel = String.Format(Resources.ResourceMgr.getResourceString("loginform.database.name"), dbCacheInfo.DatabaseName );
                    dbLabelInfo = "";
					lblDbName.Text = dbLabel; 
					lblDbInfo.Text = dbLabelInfo;
                    // For this action the DatabaseName field is shown as the error message text.
                    GlobalUtils.Message( dbCacheInfo.DatabaseName, MessageBoxIcon.Error );
					break;
				case ActionType.UNKNOWN:
					break;
			}
		}

		public override void EventRaise(PublisherEvent newEvent)
		{
			// Invoke is synchronous, so the publishing thread waits until UpdateForm has finished
			// on the UI thread.
			if (newEvent is LoginEvent)
				this.Invoke(this.updateFormDel, new object[] { newEvent.Data });
		}
		#endregion

        #region Event Handlers

        private void OnfadeTimer_Tick(object sender, System.EventArgs e)
        {
            if (m_formShowing)
            {
                // With Interval 50 the step is 1000 / 50 / 100 = 0.2, so a full fade takes 5
                // ticks, about 250 ms.
                double mySteepValue = 1000d / fadeTimer.Interval / 100;

                // The value is clamped to 1 and the timer stops, so Opacity never leaves the 0 to
                // 1 range.
                if (this.Opacity + mySteepValue >= 1)
                {
                    this.Opacity = 1;
                    fadeTimer.Stop();
                }
                else
                {
                    this.Opacity = this.Opacity + mySteepValue;
                }
            }
            else
            {
                double mySteepValue = 1000d / fadeTimer.Interval / 100;
                if (this.Opacity - mySteepValue <= 0)
                {
                    this.Opacity = 0;
                    fadeTimer.Stop();
                }
                else
                {
                    this.Opacity = this.Opacity - mySteepValue;
                }
            }

        }

        protected override void OnForm_Closing(object sender, CancelEventArgs e)
        {
            // The configuration is saved on any closing result except Cancel, including the OK set
            // by UpdateForClosing.
            if (!DialogResult.Equals(DialogResult.Cancel))
            {
                m_mainController.ConfigurationManager.SaveConfigurationFromUI(false);
            }

            m_formShowing = false;
            // The fade-out starts here, but the close is not cancelled, so the form may close
            // before the fade finishes.
            fadeTimer.Start();
        }

        protected override void OnForm_Load(object sender, EventArgs e)
        {
            PELTERIAAppSettingsMUP appSettingsPELTERIA = (PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings;

            // The prompt is skipped only when UsePassword is false and the decrypted password is
            // empty or equals "PASSWORD" in any letter case; any other stored value still asks for
            // the password.
            if (appSettingsPELTERIA.UsePassword == true || (appSettingsPELTERIA.UsePassword == false && (!appSettingsPELTERIA.MUPPassword.getDecryptedText().ToUpper().Equals("PASSWORD") && !appSettingsPELTERIA.MUPPassword.getDecryptedText().Equals(""))))
            {
                LoadPELTERIAWithPassword();
            }
            else
            {
                LoadPELTERIAWithoutPassword();
            }
            base.OnForm_Load(sender, e);

            this.SetFormTitle();

            m_isFormInitialized = true;
        }

        private void LoadPELTERIAWithPassword()
        {
            this.txtPassword.Text = "";
        }

        private void LoadPELTERIAWithoutPassword()
        {
            // OK is disabled and the checkbox hidden because the load starts right away without
            // user input.
            this.btnOKNext.Enabled = false;
            this.cbRememberPassword.Visible = false;

            ChangeLocation();
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                m_isLoging = true;
                RunProgressBar();
                System.Windows.Forms.Application.DoEvents();
                StartDatabaseCacheThread();
            }
            catch (Exception ex)
            {
                GlobalUtils.Message(ex.Message, MessageBoxIcon.Error);
                if (this.txtPassword.Text.Length > 0)
                    this.txtPassword.Select(0, this.txtPassword.Text.Length);
                Cursor.Current = Cursors.Default;
            }
        }

        private void OnRememberPassword_CheckedChanged(object sender, EventArgs e)
        {
            // Without this guard, a checkbox change made during form setup would be written to
            // RememberPassword before the user acts.
            if (m_isFormInitialized)
            {
                PELTERIAAppSettingsMUP appSettingsMUP = (PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings;
                appSettingsMUP.RememberPassword = cbRememberPassword.Checked;

                m_isRememberPasswordChanged = true;
            }
        }
        #endregion
    }
}
