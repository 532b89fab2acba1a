/*
 * Drives the e-mail alerts form from inside the test process. Reflection reads the form's private
 * controls, and RunModal shows the form modally while a WinForms timer runs one scripted step per
 * tick on the UI thread. A background thread plays the SMTP server on a loopback port, so the test
 * mail the form sends can be captured and inspected. Afterwards the test checks the status text,
 * the SMTP traffic, the error shown for an empty alert list and the settings the form wrote back.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Data;
using System.Windows.Forms;
using Microsoft.Win32;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.WinUI;
using MelneBex.PELTERIA.WinUI.Forms;
using Xunit;

namespace MelneBex.PELTERIA.Tests
{
    /// <summary>The console's own forms: e-mail alerts.</summary>
    public class ConsoleTests
    {
        /// <summary>
        /// Walks from the runtime type up the base-type chain, because GetField with Instance flags
        /// does not return private fields declared on a base class. The first match wins, a missing
        /// name throws MissingFieldException, and a field of another type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        internal static T F<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        // Shows the form modally, one step per timer tick, until every step has run (or it gives up).
        internal static DialogResult RunModal(Form form, params Func<bool>[] steps) { return RunModal(form, 200, steps); }

        /// <summary>
        /// A step that returns false is retried on the next tick, and only true moves on to the
        /// next step. Ticks are counted across all steps, so with the default limit of 200 and a 50
        /// ms interval the form is closed after about ten seconds whatever state the steps reached.
        /// The form is disposed in the finally block, so callers must read its controls inside a
        /// step.
        /// </summary>
        internal static DialogResult RunModal(Form form, int limit, params Func<bool>[] steps)
        {
            int step = 0, ticks = 0;
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            // With limit 200, the 201st tick stops the timer and closes the form. Once every step
            // has run, the ticks only count toward that limit.
            timer.Tick += (s, e) => { if (++ticks > limit) { timer.Stop(); form.Close(); } else if (step < steps.Length && steps[step]()) step++; };
            // The timer starts on Shown, so no step touches the form before it is on screen.
            form.Shown += (s, e) => timer.Start();
            try { return form.ShowDialog(); } finally { timer.Dispose(); form.Dispose(); }
        }

        // One SMTP session on the listener: answers every command, keeps what was sent.
        static string ReceiveOneMail(TcpListener listener)
        {
            // AcceptTcpClient blocks this thread until the form's client connects. The session
            // ends on QUIT, or when the client closes the stream and ReadLine returns null.
            using (TcpClient client = listener.AcceptTcpClient())
            using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
            using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                var received = new StringBuilder();
                // An SMTP client waits for the 220 greeting before it sends its first command.
                writer.WriteLine("220 localhost");
                bool inData = false;
                for (string line; (line = reader.ReadLine()) != null; )
                {
                    received.AppendLine(line);
                    // While in DATA, every line is message body and gets no reply. Only a lone "."
                    // ends the body, and it is answered with 250.
                    if (inData) { if (line == ".") { inData = false; writer.WriteLine("250 queued"); } continue; }
                    string verb = line.Split(' ')[0].ToUpperInvariant();
                    // Every verb other than DATA and QUIT gets 250 OK. Body lines are appended
                    // too, so the result holds both the commands and the message text.
                    writer.WriteLine(verb == "DATA" ? "354 go on" : verb == "QUIT" ? "221 bye" : "250 OK");
                    inData = verb == "DATA";
                    if (verb == "QUIT") break;
                }
                return received.ToString();
            }
        }

        [Fact]
        public void EmailAlertsSendATestMailAndRefuseAnEmptyAlertList()
        {
            Assert.NotNull(InstallDirFixture.Dir);
            var app = (PELTERIAAppSettingsMUP)ConfigurationMgr.GetConfiguration().AppSettings;
            // Alerts start off with an empty recipient list, so the first OK is refused and leaves
            // the form open.
            app.ErrorAlerts.SendAlerts = false;
            app.ErrorAlerts.SendToList = new string[0];
            // Port 0 lets the OS pick a free port, which is read back from LocalEndpoint when the
            // port box is filled.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string received = null, status = null, error = null;
            // The session runs on its own thread because the form's test send blocks the UI
            // thread. received is only assigned when the session ends.
            var smtp = new Thread(() => received = ReceiveOneMail(listener));
            smtp.Start();

            var form = new EmailAlertsForm(app, null);
            ListBox errorList = F<ListBox>(form, "lstErrorAlertsEmails");
            // OK first shows a note on the Gmail/Outlook tokens' lifetime: closed once it is up
            var closer = new System.Windows.Forms.Timer { Interval = 100 };
            // Closes the first open form that is not the alerts form, that is, the note dialog
            // shown by OK.
            closer.Tick += (s, e) => { foreach (Form f in Application.OpenForms) if (f != form) { f.Close(); break; } };
            // Waits until OK is enabled. closer starts before the click because the click shows
            // the modal note, and closer's ticks keep running inside that dialog's message loop
            // until it closes the note.
            Func<bool> ok = () => { Button b = F<Button>(form, "btnOKNext"); if (!b.Enabled) return false; closer.Start(); b.PerformClick(); closer.Stop(); return true; };
            Assert.Equal(DialogResult.OK, RunModal(form,
                () => { F<TextBox>(form, "txtSMTPServer").Text = "127.0.0.1";
                        F<TextBox>(form, "txtSMTPPort").Text = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
                        F<TextBox>(form, "txtUsername").Text = "admin";
                        F<TextBox>(form, "txtFromName").Text = "PELTERIA Admin";
                        F<TextBox>(form, "txtFromEMail").Text = "admin@example.com";
                        F<Button>(form, "btnTestEMail").PerformClick();
                        // The status is read right after the click, so the test send is expected
                        // to finish within PerformClick.
                        status = F<TextBox>(form, "txtTestStatus").Text;
                        F<CheckBox>(form, "chkSendErrorAlerts").Checked = true; return true; },
                ok,
                () => { error = F<ErrorProvider>(form, "epDialogErrorProvider").GetError(errorList); errorList.Items.Add("ops@example.com"); return true; },
                ok));
            // Waits up to ten seconds for the SMTP session to end before the traffic is read.
            Assert.True(smtp.Join(10000));
            listener.Stop();

            Assert.Equal(WinUIUtils.getResourceString("smtp.test.succesful"), status);
            Assert.Contains("RCPT TO:<admin@example.com>", received);
            Assert.Contains("Test connection from PELTERIA", received);
            Assert.Equal(WinUIUtils.getResourceString("warn.erroralerts.emaillist.empty"), error);
            Assert.Equal(new[] { "ops@example.com" }, app.ErrorAlerts.SendToList);
            Assert.Equal("127.0.0.1", app.EmailSettings.SmtpServer);
        }
    }
}
