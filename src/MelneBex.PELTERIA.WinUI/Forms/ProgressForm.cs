using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Reflection;

using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Publisher;
using MelneBex.PELTERIA.WinUI.BaseForms;
using KQC.OAuth;


namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Allows the user(s) to abort a running thread (if cancel button is enabled on the form) and stop execution. 
	/// Provides the user(s) with previously loaded information.
	/// </summary>
	public class ProgressForm : SubscriberForm
	{

        #region Events

        /// <summary>
        /// Occurs when cancel button is pushed on a progres form.
        /// </summary>
        /// <returns>Returns a <see cref="CancelButtonPushedEventHandler"/> object.</returns>
        public event CancelButtonPushedEventHandler CancelButtonPushed;


        #endregion

        #region Designer variables

        private Label lbNotification1;  // This label is always visible
        private Label lbNotification2;  // By default is visible at startup
        private static bool m_cancelBtVisible = false;

        private static string m_warningMessage = "";    // When the operation is long Cancel button will be pushed.
        // The operation will be stopped and user will be warned with proper message (the same as default message).
        #endregion

        #region Variables

        private static string m_title;
        private static LayoutType m_layoutType;
        private static string m_defaultMessage;
        private string m_methodName;

        /// <summary>
        /// Displays the form modal or not.
        /// </summary>
        public bool m_displayModal = true;
        private object m_target = null;
        private object[] m_args = null;
        private Exception m_error = null;
        private Thread executeMethodThread = null;

        /// <summary>
        /// The currently displayed progress form.
        /// </summary>
        public static ProgressForm progressForm = null;

        /// <summary>
        /// Indicates whether the labels of the progress form are updated.
        /// </summary>
        public static bool UpdateControls = false;

        /// <summary>
        /// Delegate used to update the labels of the progress form.
        /// </summary>
        public static UpdateProgressFormDelegate UpdateFormDel = null;
        private static Thread displayProgressFormThread = null;

        #endregion

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Provides simple user feedback for background tasksFom showing time passed from the beginning of the operation by adding
        /// inside cycling bar.
        /// </summary>
        /// <returns>Returns a Windows progress bar control.</returns>
        private MelneBex.PELTERIA.Shared.TimelessProgressBar timelessProgressBar;

        /// <summary>
		/// Default constructor, should not be used.
		/// </summary>
		private ProgressForm()
		{
            InitializeComponent();
            progressForm = this;
            
            // Logic for UpdateForm method
            UpdateControlPositions(LayoutType.TwoLabels);
            UpdateFormDel = new UpdateProgressFormDelegate(UpdateProgressForm);
        }

        /// <summary>
        /// Used to display ProgressForm from a new thread.
        /// </summary>
        private ProgressForm(string title, LayoutType layoutType, string defaultMessage, string warningMessage)
        {
            InitializeComponent();
            progressForm = this;

            m_displayModal = true;
            lbNotification1.Text = defaultMessage;
            m_warningMessage = warningMessage;
            this.Text = title;
            UpdateControlPositions(layoutType);
            
            // Logic for UpdateForm method
            UpdateFormDel = new UpdateProgressFormDelegate(UpdateProgressForm);
        }

        /// <summary>
        /// Define UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnForm_Load(object sender, EventArgs e)
        {
            if (m_cancelBtVisible) pnlButtons.Visible = true;
            else pnlButtons.Visible = false;
        }

        /// <summary>
        /// Displays form asynchronously 
        /// </summary>
        /// <param name="title">Action name</param>
        /// <param name="layoutType">Numbers of labels: 1 or 2 : <see cref="LayoutType"/></param>
        /// <param name="defaultMessage">Indication message</param>
        /// <param name="cancelBtVisible">Displays or not Cancel button</param>
        public static void DisplayProgressForm(string title, LayoutType layoutType, string defaultMessage, bool cancelBtVisible, string warningMessage)
        {
            m_title = title;
            m_layoutType = layoutType;
            m_cancelBtVisible = cancelBtVisible;
            m_defaultMessage = defaultMessage;
            m_warningMessage = warningMessage;

            DisplayProgressFormThread();

            // Wait that the form is created
            while (ProgressForm.progressForm == null) Thread.Sleep(5);
	    }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                executeMethodThread = null;
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// This method initializes the progress form.
        /// </summary>
		private void InitializeComponent()
		{
            this.lbNotification1 = new System.Windows.Forms.Label();
            this.lbNotification2 = new System.Windows.Forms.Label();
            this.timelessProgressBar = new MelneBex.PELTERIA.Shared.TimelessProgressBar();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlButtons.Location = new System.Drawing.Point(0, 124);
            this.pnlButtons.Size = new System.Drawing.Size(330, 40);
            // 
            // btnOKNext
            // 
            this.btnOKNext.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(232, 8);
            this.btnCancel.Click += new System.EventHandler(this.onCancelClick);
            // 
            // lbNotification1
            // 
            this.lbNotification1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbNotification1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbNotification1.Location = new System.Drawing.Point(24, 48);
            this.lbNotification1.Name = "lbNotification1";
            this.lbNotification1.Size = new System.Drawing.Size(280, 41);
            this.lbNotification1.TabIndex = 1;
            // 
            // lbNotification2
            // 
            this.lbNotification2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbNotification2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbNotification2.Location = new System.Drawing.Point(24, 89);
            this.lbNotification2.Name = "lbNotification2";
            this.lbNotification2.Size = new System.Drawing.Size(280, 18);
            this.lbNotification2.TabIndex = 3;
            // 
            // timelessProgressBar
            // 
            this.timelessProgressBar.BorderStyle = System.Windows.Forms.Border3DStyle.Adjust;
            this.timelessProgressBar.CycleSpeed = 2000;
            this.timelessProgressBar.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.timelessProgressBar.ForeColor = System.Drawing.Color.SteelBlue;
            this.timelessProgressBar.Location = new System.Drawing.Point(8, 16);
            this.timelessProgressBar.Name = "timelessProgressBar";
            this.timelessProgressBar.ShapeSize = 7;
            this.timelessProgressBar.ShapeSpacing = 20;
            this.timelessProgressBar.ShapeToDraw = MelneBex.PELTERIA.Shared.ElementStyle.Filled;
            this.timelessProgressBar.Size = new System.Drawing.Size(320, 23);
            this.timelessProgressBar.TabIndex = 4;
            this.timelessProgressBar.Text = "timelessProgressBar";
            // 
            // ProgressForm
            // 
            this.ClientSize = new System.Drawing.Size(330, 164);
            this.ControlBox = false;
            this.Controls.Add(this.timelessProgressBar);
            this.Controls.Add(this.lbNotification1);
            this.Controls.Add(this.lbNotification2);
            this.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ProgressForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Progress Indicator";
            this.TopMost = true;
            this.Controls.SetChildIndex(this.lbNotification2, 0);
            this.Controls.SetChildIndex(this.lbNotification1, 0);
            this.Controls.SetChildIndex(this.timelessProgressBar, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region Method support

        /// <summary>
        /// Runs a specific method in run time.
        /// </summary>
        /// <param name="args">Array with input parameters</param>
        public void RunMethod(object target, string methodName, object[] args)
        {
            m_target = target;
            m_methodName = methodName;
            m_args = args;
            m_error = null;

            RunMethodThread();
            if (m_error != null)
                throw m_error;
        }
        #endregion

        #region Thread functions

        /// <summary>
        /// Creates a new thread used to execute specific method.
        /// </summary>
        private void RunMethodThread()
        {
            executeMethodThread = new Thread(new ThreadStart(ExecuteMethod));
            executeMethodThread.Name = "Execute target method";
            executeMethodThread.Start();

            DisplayForm();
        }

        /// <summary>
        /// Creates a new thread used to display ProgressForm
        /// </summary>
        private static void DisplayProgressFormThread()
        {
            displayProgressFormThread = new Thread(new ThreadStart(ProgressForm.DisplayForm));
            displayProgressFormThread.IsBackground = true;
            displayProgressFormThread.ApartmentState = ApartmentState.STA;
            displayProgressFormThread.Name = "Display progress form";
            displayProgressFormThread.Start();
        }

        /// <summary>
        /// Run progress form.
        /// </summary>
        private static void DisplayForm()
        {
            try
            {
                // Create progress form, if progress form is not created yet
                if (ProgressForm.progressForm == null)
                {
                    ProgressForm.progressForm = new ProgressForm(m_title, m_layoutType, m_defaultMessage, m_warningMessage);

                    // Update labels of progress form
                    ProgressForm.UpdateControls = true;

                    if (ProgressForm.progressForm.m_displayModal) progressForm.ShowDialog();
                    else progressForm.Show();
                }
                else
                {
                    // Display the already created progress form
                    ProgressForm.UpdateControls = true;

                    if (ProgressForm.progressForm.m_displayModal) progressForm.ShowDialog();
                    else progressForm.Show();
                }
            }
            catch (ThreadInterruptedException te)
            {
                Debug.WriteLine("ProgressForm:DisplayForm: " + te.Message);
            }
            catch (ThreadAbortException te)
            {
                Debug.WriteLine("ProgressForm:DisplayForm: " + te.Message);
                Thread.ResetAbort();
            }
            catch (Exception e)
            {
                Debug.WriteLine("ProgressForm:DisplayForm: " + e.Message);
            }
            finally
            {
                // Close progress form if it is already created (by this thread: after CloseForm the next progress form has its own)
                if (ProgressForm.progressForm != null && displayProgressFormThread == Thread.CurrentThread)
                {
                    try
                    {
                        CloseForm();
                    }
                    catch (Exception e)
                    {
                        HideForm();
                        Debug.WriteLine("ProgressForm:DisplayForm: " + e.Message);
                    }

                    ProgressForm.progressForm = null;
                    ProgressForm.UpdateControls = false;
                }
            }
        }

        /// <summary>
        /// Force: close progress form grace fully. Used for multi threads.
        /// </summary>
        public static void CloseForm()
        {
            if (progressForm == null) return;
            
            try
            {
                // Wait that the form is created
                while (!ProgressForm.progressForm.IsHandleCreated)
                {
                    Thread.Sleep(5000);
                }

                progressForm.Invoke(new MethodInvoker(progressForm.CloseDialog));
            }
            catch (Exception e)
            {
                Debug.WriteLine("CloseForm ProgressForm error: " + e.Message);
            }
            finally
            {
                progressForm = null;
                displayProgressFormThread = null;
                UpdateControls = false;
            }
        }

        // Ends the dialog loop as Close does on Windows: under Mono a Close is ignored while another modal form (the wizard) is still the active one
        private void CloseDialog() { DialogResult = DialogResult.Cancel; }

        /// <summary>
        /// Force: hide progress form grace fully. Used for multi threads.
        /// </summary>
        public static void HideForm()
        {
            if (progressForm == null) return;

            try
            {
                CloseForm();    // a form hidden from another thread hangs under Mono, and the next DisplayProgressForm would reuse it
            }
            catch (Exception e)
            {
                Debug.WriteLine("HideForm ProgressForm error: " + e.Message);
            }
        }


        /// <summary>
        /// Force: close progress form grace fully. Used for multi threads. 
        /// </summary>
        /// <param name="fwk">The OAuth framework whose running authorization is canceled.</param>
        public static void CloseForm(OAuthFramework fwk)
        {
            if (progressForm == null) return;

            try
            {
                if (fwk != null) fwk.CancelOAuth();

                // Wait that the form is created
                while (!ProgressForm.progressForm.IsHandleCreated)
                {
                    Thread.Sleep(5000);
                }
                
                progressForm.Invoke(new MethodInvoker(progressForm.CloseDialog));                
            }
            catch (Exception e)
            {
                Debug.WriteLine("CloseForm ProgressForm error: " + e.Message);
            }
            finally
            {
                progressForm = null;
                displayProgressFormThread = null;
                UpdateControls = false;
            }
        }


        #endregion

        #region Execute method functions

        private void ExecuteMethod()
        {
            try
            {
                CallMethod();
            }
            catch (ThreadInterruptedException)
            {
                // Exit thread
                return;
            }
            finally
            {
                CloseForm();
            }
        }

        private void CallMethod()
        {
            try
            {
                Type commandType = m_target.GetType();
                MethodInfo commandMethod = commandType.GetMethod(m_methodName);

                if (commandMethod != null)
                    commandType.InvokeMember(m_methodName, BindingFlags.InvokeMethod, null, m_target, m_args);
                else
                    Debug.WriteLine("ProgressForm:ExecuteMethod: Invalid method name or access level (it has to be public)!");
            }
            catch (ThreadInterruptedException tie)
            {
                throw tie;
            }
            catch (Exception e)
            {
                Debug.WriteLine("ProgressForm:CallMethod: " + e.Message);
                m_error = e;
            }
        }

        #endregion

        #region UpdateForm

        /// <summary>
        /// Update labels on the progress form. Static method, Thread safe
        /// </summary>
        /// <param name="args">0: notification1, 1: notification2. If progress form is constructed with: 
        /// LayoutType.OneLabel valid range is 0:0; LayoutType.TwoLabels: valid range is 0:1
        /// </param>
        public static void UpdateForm(string[] args)
        {
            Debug.WriteLine("UpdateForm");

            object[] paramArray = new object[] { args };

            ProgressForm form = ProgressForm.progressForm;
            if (form == null) return;

            // Wait that the form is created
            while (!form.IsHandleCreated)
            {
                Thread.Sleep(50);
            }

            form.Invoke(UpdateFormDel, paramArray);            
        }

        /// <summary>
        /// Update labels on the progress form.
        /// </summary>
        /// <param name="args">0: notification1, 1: notification2. If progress form is constructed with: 
        /// LayoutType.OneLabel valid range is 0:0; LayoutType.TwoLabels: valid range is 0:1
        /// </param>
        public void UpdateProgressForm(string[] args)
        {
            if (progressForm == null) return;
            
            if (args == null || args.Length == 0) {
                progressForm.UpdateControlPositions(LayoutType.OneLabel);
            }
            else {
                if (args.Length == 1) {
                    progressForm.lbNotification1.Text = args[0];
                }

                if (args.Length == 2) 
                {
                    progressForm.lbNotification1.Text = args[0];
                    progressForm.lbNotification2.Text = args[1];
                }
            }
        }

        /// <summary>
        /// Update progress form view
        /// </summary>
        /// <param name="layoutType">Numbers of labels: 1 or 2 : <see cref="LayoutType"/></param>
        private void UpdateControlPositions(LayoutType layoutType)
        {
            // Case 1 label was choosed 
            if (layoutType == LayoutType.OneLabel) {
                lbNotification2.Visible = false;
                if (!m_cancelBtVisible) this.Size = new Size(350 , 140);
            }

            // Case 2 labels was choosed 
            if (layoutType == LayoutType.TwoLabels) {
                lbNotification2.Visible = true;
                if (!m_cancelBtVisible) this.Size = new Size(350 , 150);
            }
        }

        #endregion

        #region Support functions

        private void onCancelClick(object sender, EventArgs e)
        {
            CancelForm();
        }

        /// <summary>
        /// Used to receive notification from publisher. Subscriber forms receive data from publisher.
        /// <see cref="MelneBex.PELTERIA.WinUI.Forms.ProgressForm.EventRaise"/>
        /// </summary>
        /// <param name="newEvent"></param>
        public override void EventRaise(PublisherEvent newEvent)
        {
            if (newEvent is ProgressEvent)
            {
                ProgressEvent progressEvent = (ProgressEvent)newEvent;

                // Update displayed values on the ProgressForm
                if (progressEvent.FormState.Equals(ProgressFormState.FormInUpdate))
                {
                    ProgressForm.UpdateForm(new string[]{Convert.ToString(newEvent.Data), newEvent.Name});
                }

                // Cancel the thread is canceable 
                else if (progressEvent.FormState.Equals(ProgressFormState.FormInCancel))
                {
                    CancelForm();
                }

                // Close the ProgressForm and also the methods thread
                else if (progressEvent.FormState.Equals(ProgressFormState.FormInClose) || progressEvent.FormState.Equals(ProgressFormState.Success) || progressEvent.FormState.Equals(ProgressFormState.TerminateProgress))
                {
                    CloseForm();
                }

                else if (progressEvent.FormState.Equals(ProgressFormState.FormInEnd))
                {
                } else Debug.WriteLine("Progress form state is not valid.");
            }
            Debug.WriteLine("/ProgressForm: EventRaise ");
        }

        /// <summary>
        /// If Cancel button is pushed a warning is shown. 
        /// </summary>
        private void CancelForm()
        {
            DialogResult warningResult = DialogResult.Yes;

            if (m_warningMessage != "")
                warningResult = MessageBox.Show(m_warningMessage, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (warningResult == DialogResult.Yes)
            {
                // Notify Core that this process is canceled
                if (CancelButtonPushed != null) CancelButtonPushed(this, new EventArgs());
                CloseForm();
            }
        }

        #endregion
    }
}
