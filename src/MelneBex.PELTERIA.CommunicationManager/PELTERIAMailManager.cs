using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using MelneBex.Logging;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;

namespace MelneBex.PELTERIA.CommunicationManager
{
    /// <summary>
    /// Sends PELTERIA's e-mails (test, error, status, update and daily alerts) over SMTP:
    /// the administrator's own server, or a Gmail / Outlook 365 account signed in with OAuth
    /// (its access token is the SMTP password).
    /// </summary>
    public class PELTERIAMailManager
    {
        private const string GmailSmtpServer = "smtp.gmail.com";
        private const string OutlookSmtpServer = "smtp.office365.com";
        /// <summary>
        /// Port 587 with EnableSsl upgrades the connection through STARTTLS.
        /// </summary>
        private const int OAuthSmtpPort = 587;

        private PELTERIAAppSettingsMUP m_appSettings = null;
        private static ILogger log = LogManager.GetLogger("SyncEngine");

        public PELTERIAMailManager()
        {
        }

        public PELTERIAMailManager(PELTERIAAppSettingsMUP appSettings)
        {
            m_appSettings = appSettings;
        }

        #region Tests of the mail server
        /// <summary>Sends the test e-mail through the SMTP server of the settings; throws if it can't.</summary>
        public void TestMailServer(EMailSettings settings)
        {
            SendTest(settings, EmailProviderType.CustomEmailServer);
        }

        public void TestGmailMailServer(EMailSettings settings)
        {
            SendTest(settings, EmailProviderType.Gmail);
        }

        public void TestOutlookMailServer(EMailSettings settings)
        {
            SendTest(settings, EmailProviderType.Outlook365);
        }

        private void SendTest(EMailSettings settings, EmailProviderType providerType)
        {
            MailMessage mail = CreateMessage(settings, providerType, EmailMessageType.Test, settings.Body);
            // With no recipient the test goes to the sender address itself.
            if (settings.To_Email != "")
                mail.To.Add(new MailAddress(settings.To_Email, settings.To_Name));
            else
                mail.To.Add(mail.From);
            Send(mail, settings, providerType);
        }
        #endregion

        #region Alerts
        /// <summary>Sends a sync error alert to the alert's list (with the newest log files if the alert asks for them).</summary>
        public void SendErrorAlert(string message, EMailSettings settings, EMailAlerts alerts)
        {
            SendAlert(EmailMessageType.ErrorAlert, message, settings, alerts);
        }

        public void SendStatusAlert(string message, EMailSettings settings, EMailAlerts alerts)
        {
            SendAlert(EmailMessageType.StatusAlert, message, settings, alerts);
        }

        public void SendUpdateAlert(string message, EMailSettings settings, EMailAlerts alerts)
        {
            SendAlert(EmailMessageType.UpdateAlert, message, settings, alerts);
        }

        public void SendDailyAlert(string message, EMailSettings settings, EMailAlerts alerts)
        {
            SendAlert(EmailMessageType.DailyAlert, message, settings, alerts);
        }

        private void SendAlert(EmailMessageType messageType, string message, EMailSettings settings, EMailAlerts alerts)
        {
            log.Debug(string.Format("Sending {0} to {1} recipient(s)", messageType, alerts.SendToList.Length));
            // An empty list sends nothing, and the log files are not read.
            if (alerts.SendToList.Length == 0)
                return;

            MailMessage mail = CreateMessage(settings, settings.EmailProviderType, messageType, message);
            foreach (string address in alerts.SendToList)
                mail.To.Add(address);
            EMailErrorAlerts errorAlerts = alerts as EMailErrorAlerts;
            if (errorAlerts != null && errorAlerts.AttachLogFiles)
                AttachLogFiles(mail, errorAlerts.MaxLogFilesSize);
            Send(mail, settings, settings.EmailProviderType);
        }

        /// <summary>Attaches the newest log files while their total stays within maxSizeMB.</summary>
        private void AttachLogFiles(MailMessage mail, int maxSizeMB)
        {
            if (m_appSettings == null || !Directory.Exists(m_appSettings.LogFilesLocation))
                return;
            FileInfo[] logFiles = new DirectoryInfo(m_appSettings.LogFilesLocation).GetFiles();
            // Newest first, so the most recent logs are attached first.
            Array.Sort(logFiles, delegate(FileInfo a, FileInfo b) { return b.LastWriteTime.CompareTo(a.LastWriteTime); });
            long total = 0;
            foreach (FileInfo logFile in logFiles)
            {
                total += logFile.Length;
                // The running total stops at the first file that would exceed the limit, so later,
                // smaller files are skipped even if they would fit. 5 MB allows 5,242,880 bytes; a
                // newest file over that attaches nothing.
                if (total > (long)maxSizeMB * 1024 * 1024)
                    break;
                // The file is read fully into memory, so it is not held open while the mail is
                // sent.
                mail.Attachments.Add(new Attachment(new MemoryStream(File.ReadAllBytes(logFile.FullName)), logFile.Name));
            }
        }
        #endregion

        #region Sending
        private MailMessage CreateMessage(EMailSettings settings, EmailProviderType providerType, EmailMessageType messageType, string body)
        {
            MailMessage mail = new MailMessage();
            if (providerType == EmailProviderType.Gmail)
                mail.From = new MailAddress(settings.SentFromEMailGmail, settings.SentFromNameGmail);
            else if (providerType == EmailProviderType.Outlook365)
                mail.From = new MailAddress(settings.SentFromEMailOutlook365, settings.SentFromNameOutlook365);
            else
                mail.From = new MailAddress(settings.SentFromEMail, settings.SentFromName);
            if (settings.CC_Email != "")
                mail.CC.Add(new MailAddress(settings.CC_Email, settings.CC_Name));
            if (settings.BCC_Email != "")
                mail.Bcc.Add(new MailAddress(settings.BCC_Email, settings.BCC_Name));
            // A non-empty configured subject overrides the per-type default.
            mail.Subject = settings.Subject != "" ? settings.Subject : GetSubject(messageType);
            mail.Body = body;
            mail.IsBodyHtml = settings.IsBodyHtml;
            return mail;
        }

        private static string GetSubject(EmailMessageType messageType)
        {
            switch (messageType)
            {
                case EmailMessageType.Test: return "PELTERIA test e-mail";
                case EmailMessageType.ErrorAlert: return "PELTERIA error alert";
                case EmailMessageType.StatusAlert: return "PELTERIA status alert";
                case EmailMessageType.UpdateAlert: return "PELTERIA update available";
                default: return "PELTERIA daily summary";
            }
        }

        private void Send(MailMessage mail, EMailSettings settings, EmailProviderType providerType)
        {
            SmtpClient client;
            if (providerType == EmailProviderType.Gmail || providerType == EmailProviderType.Outlook365)
            {
                client = new SmtpClient(providerType == EmailProviderType.Gmail ? GmailSmtpServer : OutlookSmtpServer, OAuthSmtpPort);
                client.EnableSsl = true;
                // The sender address is the user name and the decrypted access token is the
                // password.
                client.Credentials = new NetworkCredential(mail.From.Address, settings.Token.AccessToken.getDecryptedText());
            }
            else
            {
                // int.Parse throws FormatException on a non-numeric port.
                client = new SmtpClient(settings.SmtpServer, int.Parse(settings.SmtpPort));
                client.EnableSsl = settings.UseSSL;
                if (settings.UseAuth)
                {
                    if (settings.AuthenticationMode == SMTPAuthenticationMode.Ntlm)
                        client.Credentials = CredentialCache.DefaultNetworkCredentials;
                    else
                        client.Credentials = new NetworkCredential(settings.EmailUsername, settings.EmailPassword.getDecryptedText());
                }
            }
            // Setting is in seconds: 30 gives 30000 ms.
            client.Timeout = settings.SmtpTimeout * 1000;
            try
            {
                client.Send(mail);
                log.Info(string.Format("E-mail '{0}' sent to {1}", mail.Subject, mail.To));
            }
            finally
            {
                // Runs on failure too; disposing the mail also releases the attachment streams.
                // Send errors still reach the caller.
                mail.Dispose();
                client.Dispose();
            }
        }
        #endregion
    }
}
