/*
 * Installer component that, once installation finishes, sets up the MSMQ Windows feature when a
 * registry lookup finds no existing MSMQ setup. The after-install handler picks a Windows setup
 * tool and its arguments from the OS major version, product name and machine architecture. For
 * Windows 6.x and later it starts Dism or ocsetup, shows a progress form and waits for the tool to
 * exit. Older systems get sysocmgr with an unattend file and no wait. Failures are logged rather
 * than passed on to the installer.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;


namespace MelneBex.MSMQInstaller {
	[RunInstaller(true)]
	public class MSMQInstaller : System.Configuration.Install.Installer   {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MSMQInstaller()
		{
			// This call is required by the Designer.
			InitializeComponent();
			// Both handlers are wired here, so creating the installer is enough for the install
			// framework to raise them.
			AfterInstall += new InstallEventHandler(onMSMQInstallerAfterInstall);
			BeforeUninstall += new InstallEventHandler(onMSMQInstallerBeforeUninstall);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
        #endregion Component Designer generated code

        private void onMSMQInstallerAfterInstall(Object sender, InstallEventArgs e) {
			#region Variables

			string windowsDirectory = System.Environment.GetEnvironmentVariable("windir");
			// Read from the machine scope so the value reflects the hardware even if this
			// process's own environment shows a different architecture.
			string architectureBitness = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE", System.EnvironmentVariableTarget.Machine);
			int operatingSystemMajorVersion = System.Environment.OSVersion.Version.Major;
			string args = "";

			#endregion Variables

			try {
			    string instDir = MelneBex.PELTERIA.Shared.GlobalUtils.getInstallDir();
                // Only a null result is taken to mean MSMQ is absent; any other value skips every
                // setup tool below.
                object msmqExists = MelneBex.PELTERIA.Shared.GlobalUtils.getRegistryValue(@"Software\Microsoft\MSMQ\Setup", "msmq_Core");
                string operatingSystemName = (string)MelneBex.PELTERIA.Shared.GlobalUtils.getLMRegistryValue(@"Software\Microsoft\Windows NT\CurrentVersion", "ProductName");

				// Major version 6 and above use ocsetup or Dism; lower versions use the sysocmgr
				// branch.
				if (operatingSystemMajorVersion >= 6) {
					// A missing or unknown product name falls back to the generic Vista unattend
					// file, and the null test must come before the Contains calls.
					if (operatingSystemName == null || operatingSystemName == "UNKNOWN" || operatingSystemName == "") {
						args = " MSMQ-Container;MSMQ-Server /unattendfile:\"" + instDir + "MSMQVistaUnattended.xml\"";
					} else if (operatingSystemName.Contains("Vista") || operatingSystemName.Contains("Windows 7")) {
						if (architectureBitness == "AMD64") {
							args = " MSMQ-Container;MSMQ-Server /unattendfile:\"" + instDir + "MSMQVista64Unattended.xml\"";
						} else if (architectureBitness == "IA64") {
							args = " MSMQ-Container;MSMQ-Server /unattendfile:\"" + instDir + "MSMQVistaIA64Unattended.xml\"";
						} else {
							args = " MSMQ-Container;MSMQ-Server /unattendfile:\"" + instDir + "MSMQVistaUnattended.xml\"";
						}
					} else if (operatingSystemName.Contains("Server 2008")) {
						// Example: Server 2008 on AMD64 gives " MSMQ-Server
						// /unattendfile:\"<instDir>MSMQVistaServer64Unattended.xml\"". instDir is
						// joined without a separator, so it has to end with one.
						if (architectureBitness == "AMD64") {
							args = " MSMQ-Server /unattendfile:\"" + instDir + "MSMQVistaServer64Unattended.xml\"";
						} else if (architectureBitness == "IA64") {
							args = " MSMQ-Server /unattendfile:\"" + instDir + "MSMQVistaServerIA64Unattended.xml\"";
						} else {
							args = " MSMQ-Server /unattendfile:\"" + instDir + "MSMQVistaServerUnattended.xml\"";	
						}
					} else if (operatingSystemName.Contains("Windows 8") || operatingSystemName.Contains("Server 2012") || operatingSystemName.Contains("Windows 10") || operatingSystemName.Contains("Server 2016")) {
						args = " /online /enable-feature /all /featurename:MSMQ-Server";
					} else if (System.Environment.OSVersion.Version >= new Version(6, 2)) {
						args = " /online /enable-feature /all /featurename:MSMQ-Server";
					} else {
						args = " MSMQ-Container;MSMQ-Server /unattendfile:\"" + instDir + "MSMQVistaUnattended.xml\"";
					}
					
					Debug.WriteLine("Args: " + args);

					if (msmqExists == null) {
						// The leading " /online" marks Dism arguments; everything else goes to
						// ocsetup.
						if (args.StartsWith(" /online", StringComparison.Ordinal)) {
							string sys32Dir = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Windows), "system32");
							// A 32-bit process on 64-bit Windows is redirected from system32 to
							// SysWOW64, and "sysnative" reaches the real 64-bit Dism.
							if (System.Environment.Is64BitOperatingSystem && !System.Environment.Is64BitProcess) {
								sys32Dir = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Windows), "sysnative");
							}

							MelneBex.PELTERIA.Shared.GlobalUtils.WriteToApplicationLog("Sys32 directory path: " + sys32Dir, System.Diagnostics.EventLogEntryType.Information);
							
							System.Diagnostics.Process dismProcess = System.Diagnostics.Process.Start("\"" + sys32Dir + "\\Dism.exe\"", args);
							
							MelneBex.PELTERIA.Shared.ProgressForm.DisplayProgressForm("MelneBex - Classic", MelneBex.PELTERIA.Shared.LayoutType.Standard, "Please wait while MSMQ is being configured. This might take several minutes.", false, "");
							
							// Blocks until Dism exits, so the progress form stays open for the
							// whole configuration and the installer does not move on early.
							dismProcess.WaitForExit();

							MelneBex.PELTERIA.Shared.ProgressForm.CloseForm();
						} else {
							System.Diagnostics.Process setupProcess = System.Diagnostics.Process.Start("\"" + windowsDirectory + @"\system32\ocsetup.exe""", args);

                            MelneBex.PELTERIA.Shared.ProgressForm.DisplayProgressForm("MelneBex - Classic", MelneBex.PELTERIA.Shared.LayoutType.Standard, "Please wait while MSMQ is being configured. This might take several minutes.", false, "");
							
							setupProcess.WaitForExit();
							
							MelneBex.PELTERIA.Shared.ProgressForm.CloseForm();
						}
					}
				} else {
					args = @"/i:""" + windowsDirectory + @"\inf\sysoc.inf"" /u:""" + instDir + @"MSMQUnattended.txt""";

					if (msmqExists == null) {
						// Unlike the branches above, this starts sysocmgr without waiting for it
						// or showing a progress form.
						System.Diagnostics.Process.Start("\"" + windowsDirectory + @"\system32\sysocmgr.exe""", args);
					}
				}
			} catch (System.Exception ex) {
				// The exception is logged and swallowed, so a failed MSMQ setup does not fail or
				// roll back the surrounding installation.
				Debug.WriteLine("onMSMQInstallerAfterInstall: " + ex.Message);
				MelneBex.PELTERIA.Shared.GlobalUtils.WriteToApplicationLog("onMSMQInstallerAfterInstall: " + ex.Message + ex.InnerException + ex.StackTrace, System.Diagnostics.EventLogEntryType.Error);
			}
		}

		private void onMSMQInstallerBeforeUninstall(Object sender, InstallEventArgs e) {
		}
	}
}
