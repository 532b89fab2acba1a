/*
 * Update notifications run through one shared instance: GetInstance creates it with the settings
 * on first call and starts it. The constructor that takes images builds a taskbar popup whose
 * content click opens a download page in the default browser and whose close button hides it.
 * DisplayMessage shows that popup when it exists and may also open a modal auxForm.
 * SendUpdateAlert reads the MUP settings, mails the alert and can update a status bar panel.
 * Start, Stop and GoOffline are synchronized, so they lock on the instance.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.DomainModel.Constants;
using MelneBex.PELTERIA.Shared.ConnectionManagement;
using MelneBex.Logging;
using System.Diagnostics;

namespace MelneBex.PELTERIA.CommunicationManager
{
    /// <summary>
    /// Summary description for DetectNewSoftware.
    /// </summary>
    public class DetectNewSoftware
    {
        private static MelneBex.Logging.ILogger log =
            MelneBex.Logging.LogManager.GetLogger("SyncEngine");
        /// <summary>
        /// The single shared instance handed out by GetInstance; it stays null until that first
        /// call.
        /// </summary>
        static DetectNewSoftware detectNewSoftware = null;

        /// <summary>
        /// Created only by InitializeWindowsNofitication, so every member except CloseClick checks
        /// it for null. CloseClick is only wired once the notifier exists.
        /// </summary>
        private TaskbarNotifier taskbarNotifier1;
        public Thread pollThread = null;
        private ThreadRunner thread = null;
        private int manifestDownloaded = 0;
        public PELTERIAAppSettingsMUP appSettings;
        /// <summary>
        /// SendUpdateAlert casts this to a StatusBarPanel. Any other type, or null, throws there,
        /// and its catch block logs that as a warning.
        /// </summary>
        private Object UIDisplayMessage = null;
        private bool bOnlyOnce = false;
        private bool SuspendBackground = false;

        private bool forcedOffline = false;

        /// <summary>
        /// When true, DisplayMessage skips the modal auxForm but still shows the popup.
        /// </summary>
        private bool bIsCalledFromService = false;

        public DetectNewSoftware()
        {
            // The notifier is not built on this path, so the bitmap setters do nothing and
            // DisplayMessage shows no popup.
            InitializeNotificationUpdates();
        }
        public DetectNewSoftware(bool OnlyOnce, Image imBackground, Image imCloseBackground)
        {
            // This is set to true whatever OnlyOnce holds, so an instance built here never opens
            // auxForm from DisplayMessage.
            bOnlyOnce = true;
            // This must run before the two bitmap setters, because they skip silently while the
            // notifier is null.
            InitializeWindowsNofitication();
            SetBackgroundBitmap(imBackground);
            SetCloseBitmap(imCloseBackground);
            SuspendBackground = true;
            SuspendBackground = false;
        }

        public DetectNewSoftware(PELTERIAAppSettingsMUP AppSettings, Object DisplayMessage)
        {
        }

        public DetectNewSoftware(PELTERIAAppSettingsMUP AppSettings)
        {
        }

        /// <summary>
        /// On the first call, this builds the instance and calls Start. Later calls ignore
        /// appSettings and return the existing object.
        /// </summary>
        public static DetectNewSoftware GetInstance(PELTERIAAppSettingsMUP appSettings)
        {
            if (detectNewSoftware == null)
            {
                log.Debug("DetectNewSoftware is null.");
                detectNewSoftware = new DetectNewSoftware(appSettings);
                detectNewSoftware.Start();
            }
            else
                log.Debug("DetectNewSoftware is not null.");


            return detectNewSoftware;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Start()
        {
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Stop()
        {
        }

        /// <summary>
        /// Stop run thread, because we want to shutdown
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void GoOffline()
        {
            forcedOffline = true;
            // leave the queue intact, but stop the thread from running
            Stop();
        }

        private void WorkerMethod()
        {
            // wait 24 hours
            Thread.Sleep(1000 * 60 * 60 * 24);

        }//end WorkerMethod

        public void Dispose()
        {
            Stop();
        }

        private void InitializeNotificationUpdates()
        {
        }

        private void CloseClick(Object obj, EventArgs ea)
        {
            taskbarNotifier1.Hide();
        }

        private void ContentClick(Object obj, EventArgs ea)
        {
            Process.Start("http://www.vendor.example/downloads.php");
        }

        public void SetBackgroundBitmap(Image imBackground)
        {
            if (taskbarNotifier1 != null)
            {
                taskbarNotifier1.SetBackgroundBitmap(imBackground, Color.FromArgb(255, 0, 255));
            }
        }

        public void SetCloseBitmap(Image imBackground)
        {
            if (taskbarNotifier1 != null)
            {
                taskbarNotifier1.SetCloseBitmap(imBackground, Color.FromArgb(255, 0, 255), new Point(167, 8));
            }
        }

        private void InitializeWindowsNofitication()
        {
            this.taskbarNotifier1 = new TaskbarNotifier();

            taskbarNotifier1.TitleRectangle = new Rectangle(40, 9, 100, 25);
            taskbarNotifier1.ContentRectangle = new Rectangle(8, 41, 163, 68);
            taskbarNotifier1.CloseClickable = true;
            taskbarNotifier1.TitleClickable = false;
            taskbarNotifier1.ContentClickable = true;
            taskbarNotifier1.EnableSelectionRectangle = true;
            taskbarNotifier1.KeepVisibleOnMousOver = true;
            taskbarNotifier1.ReShowOnMouseOver = false;

            this.taskbarNotifier1.ContentClick += new EventHandler(ContentClick);
            this.taskbarNotifier1.CloseClick += new EventHandler(CloseClick);

        }

        /// <summary>
        /// The popup appears whenever a notifier exists. The dialog also needs both
        /// bIsCalledFromService and bOnlyOnce to be false, and ShowDialog then blocks until the
        /// form closes.
        /// </summary>
        private void DisplayMessage(string Title, string message)
        {
            if (taskbarNotifier1 != null)
                taskbarNotifier1.Show(Title, message, 400, 7000, 400);


            // when called from the service, don't show the dialog
            if (!bIsCalledFromService)
            {
                if (!bOnlyOnce)
                {
                    auxForm f = new auxForm();
                    f.ShowDialog();
                }
            }
        }

        public void SendUpdateAlert(string strMessage)
        {
            log.Debug("SendUpdateAlert");
            try
            {
                PELTERIAAppSettingsMUP settinsMup = appSettings;
                // If alerts are switched off in the MUP settings, the method returns before any
                // mail is sent or any panel is changed.
                if (!settinsMup.UpgradeAlerts.SendAlerts)
                {
                    // nothing to do
                    log.Debug("\tMUP is not set for sending update alerts - abort");
                    return;
                }

                // start the email manager
                PELTERIAMailManager mailManager = new PELTERIAMailManager();
                // The mail manager gets the message together with both the email settings and the
                // alert settings from the same MUP object.
                mailManager.SendUpdateAlert(
                    strMessage,
                    settinsMup.EmailSettings,
                    settinsMup.UpgradeAlerts);

                // update the parent status panel
                if (settinsMup.NotifyUpdates)
                    ((System.Windows.Forms.StatusBarPanel)UIDisplayMessage).Text =
                        MelneBex.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("upgrade.status.available");
            }
            catch (Exception e)
            {
                // Only the exception's message is logged. The method still writes its closing
                // debug line afterwards.
                log.Warn("Send update alert error: " + e.Message);
            }
            log.Debug("/SendUpdateAlert");
        }

        private void UpdateList(String displayString)
        {
        }
    }//end class
}//end namespace
