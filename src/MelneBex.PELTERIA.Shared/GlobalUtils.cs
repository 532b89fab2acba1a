using System;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using Microsoft.Win32;
using MelneBex.PELTERIA.Shared.Exceptions;
using MelneBex.PELTERIA.Shared.Resources;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Collections;

namespace MelneBex.PELTERIA.Shared
{
	/// <summary>
	/// <para>
	///		Class GlobalUtils is utility class. It allows read and write to registry, tells us what the install
	///		directory of the application is and other things
	/// </para>
	/// </summary>
	///
	public sealed class GlobalUtils
	{
		/// <summary>
		/// Lazily filled caches. Null means not read yet; a value that is missing from the registry
		/// stays null and is looked up again on the next call.
		/// </summary>
		private static string m_pelteriaInstallDir = null;
		private static string m_appName = null;
		private static string m_pluginVersion = null;
		private GlobalUtils()
		{}
		
		public static string getInstallDir()
		{
			if(m_pelteriaInstallDir == null)
				m_pelteriaInstallDir= (string)GlobalUtils.getRegistryValue("Software\\MelneBex\\PELTERIA", "InstallDir");
			return m_pelteriaInstallDir;
		}

		public static string GetLoggerConfigFilePath()
		{
			// The file name is appended directly, so the InstallDir value must end with a path
			// separator.
			return getInstallDir() + "pelteriaLogger.config";
		}

		/// <summary>
		/// Reads from the current user hive first. The machine hive is tried only when the key
		/// itself is absent there. If the key exists under the current user but lacks the value,
		/// this returns null without looking in the machine hive.
		/// </summary>
		public static object getRegistryValue(string keyName, string keyValue)
		{
			//when the app is launching we have to discover if the user installed this app for himself only
			//or all users

			object objValue = null;
            try
            {
                RegistryKey key = Registry.CurrentUser;
                RegistryKey skey = key.OpenSubKey(keyName);
                if (skey != null)
                {
                    objValue = skey.GetValue(keyValue);
                }
                else
                {
                    key = Registry.LocalMachine;
                    skey = key.OpenSubKey(keyName);
                    if (skey != null)
                    {
                        objValue = skey.GetValue(keyValue);
                    }
                }
            }
            catch (Exception x)
            {
				// Any failure, including a missing permission, reaches the caller as
				// RegistryLookupFailedException carrying the key, the value name and the original
				// message.
				string msg = ResourceMgr.getResourceString("exception.registry.lookup.failed");
                throw new RegistryLookupFailedException(String.Format(msg, keyName, keyValue, x.Message));
			}

			return objValue;
		}
		/// <summary>
		/// Same lookup as getRegistryValue, but the machine hive is tried first and the current
		/// user hive is the fallback.
		/// </summary>
		public static object getLMRegistryValue(string keyName, string keyValue)
		{
			//when the app is launching we have to discover if the user installed this app for himself only
			//or all users

			object objValue = null;
			try
			{
				RegistryKey key = Registry.LocalMachine;
				RegistryKey skey = key.OpenSubKey(keyName);
				if (skey != null)
				{
					objValue = skey.GetValue(keyValue);
				}
				else
				{
					key = Registry.CurrentUser;
					skey = key.OpenSubKey(keyName);
					if (skey != null)
					{
						objValue = skey.GetValue(keyValue);
					}
				}
			}
			catch (System.Exception x)
			{
				string msg = ResourceMgr.getResourceString("exception.registry.lookup.failed");
				throw new RegistryLookupFailedException(String.Format(msg, keyName, keyValue, x.Message));
			}

			return objValue;
		}


		/// <summary>
		/// Writes only to a key that already exists, found in the same user-then-machine order.
		/// Nothing is created, and a missing key is a silent no-op.
		/// </summary>
		public static void setRegistryValue(string keyName, string valueName, object value)
		{
			RegistryKey rk = getRegistryKey(keyName);
			if(rk != null)
			{
				rk.SetValue(valueName, value);
				rk.Close();
			}
		}

		public static void setRegistryValue64(string keyName, string valueName, object value)
		{
			// Always uses the 64-bit view of the machine hive, whatever the bitness of the
			// process, and needs write access to it.
			RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
			RegistryKey rks = rk.OpenSubKey(keyName, true);
			if (rks != null)
			{
				rks.SetValue(valueName, value);
				rks.Close();
			}
			rk.Close();
		}

        private static RegistryKey getRegistryKey(string keyName)
		{
			//when the app is launching we have to discover if the user installed this app for himself only
			//or all users

			RegistryKey key = Registry.CurrentUser;
			RegistryKey skey = key.OpenSubKey(keyName, true);
            if (skey == null)
            {
				key = Registry.LocalMachine;
                // Failures while opening the machine key for writing are swallowed, so the caller
                // sees the same null as for a missing key.
                try
                {
                    skey = key.OpenSubKey(keyName, true);
                }
                catch (Exception)
                {
                }
            }
			
			return skey;
		}

		/// <summary>
		/// Matching is case-sensitive. Any unknown or null string falls back to the default, as in
		/// the parsers below.
		/// </summary>
		public static AccountType GetAccountType(string accType)
		{
			switch(accType)
			{
				case "Key":
					return AccountType.Key;
				case "Trial":
					return AccountType.Trial;
				default:
					return AccountType.Key;
			}
		}
		public static PELTERIAPlusType GetPELTERIAPlusType(string pelteriaPlusType)
		{
			switch(pelteriaPlusType)
			{
				case "None":
					return PELTERIAPlusType.None;
				case "Basic":
					return PELTERIAPlusType.Basic;
				case "Premium":
					return PELTERIAPlusType.Premium;
				default:
					return PELTERIAPlusType.None;
			}
		}

		public static SubscriptionType GetSubscriptionType(string subscriptionType)
		{
			switch (subscriptionType)
			{
				case "Pro":
					return SubscriptionType.Pro;
				case "API":
					return SubscriptionType.API;
                case "WindowsOS":
                    return SubscriptionType.WindowsOS;
				default:
					return SubscriptionType.Pro;
			}
		}

		/// <summary>
		/// Only the exact lowercase "true" yields true.
		/// </summary>
		public static bool GetIsMobileDisabled(string isMobileDisabled)
		{
			switch (isMobileDisabled)
			{
				case "true":
					return true;
                case "false":
                    return false;
                default:
                    return false;
            }
		}

		public static AccountTypeName GetAccountTypeName(string accTypeName)
		{
			switch(accTypeName)
			{
				case "BBEntry":
					return AccountTypeName.BBEntry;
				case "BBBasic":
					return AccountTypeName.BBBasic;
				case "BBPro":
					return AccountTypeName.BBPro;
				case "WMEntry":
					return AccountTypeName.WMEntry;
				case "WMBasic":
					return AccountTypeName.WMBasic;
				case "WMPro":
					return AccountTypeName.WMPro;
				case "iPhoneEntry":
					return AccountTypeName.iPhoneEntry;
				case "iPhoneBasic":
					return AccountTypeName.iPhoneBasic;
				case "iPhonePro":
					return AccountTypeName.iPhonePro;
				case "AndroidPro":
					return AccountTypeName.AndroidPro;
                case "AndroidBasic":
                    return AccountTypeName.AndroidBasic;
                case "iPadPro":
                    return AccountTypeName.iPadPro;
                case "iPadBasic":
                    return AccountTypeName.iPadBasic;
				case "BBPlayBookPro":
					return AccountTypeName.BBPlayBookPro;
                case "BB10Pro":
                    return AccountTypeName.BB10Pro;
                default:
					return AccountTypeName.BBPro; 
			}
		}

		/// <summary>
		/// Accepts "true"/"True" and "false"/"False". Any other spelling, such as "TRUE", yields
		/// false.
		/// </summary>
		public static bool GetSecurityPurchased(string securityPurchased)
		{
			switch(securityPurchased)
			{
				case "true":
					return true;
				case "false":
					return false;
                case "True":
                    return true;
                case "False":
                    return false;
				default:
					return false;
			}
		}

		public static AccountTypeStatus GetAccountTypeStatus(string accTypeStatus)
		{
			switch(accTypeStatus)
			{
				case "Active":
					return AccountTypeStatus.Active;
				case "Expired":
					return AccountTypeStatus.Expired;
				case "Disabled":
					return AccountTypeStatus.Disabled;
				default:
					return AccountTypeStatus.Active; 
			}
		}

		public static void Message(string msg)
		{
			Message(msg, MessageBoxIcon.Information);
		}

		public static void Message(string msg, MessageBoxIcon msgIcon)
		{
			Message(msg, GetPELTERIAApplicationName(), msgIcon);
		}
    
		public static void Message(string msg, string caption, MessageBoxIcon msgIcon)
		{
			// The new topmost owner form keeps the box above other windows.
			MessageBox.Show(new Form(){TopMost = true}, msg, caption, MessageBoxButtons.OK, msgIcon);
		}
		
		public static DialogResult Dialog(string msg, MessageBoxButtons btns, MessageBoxIcon msgIcon)
		{
			return MessageBox.Show(msg, GetPELTERIAApplicationName(), btns, msgIcon);
		}	
	
		public static String returnIfExists(object oMsg)
		{
			if(oMsg == null || oMsg.ToString().Length == 0 )
				return "";
			else
			{
				return oMsg.ToString();
			}
		}

		/// <summary>
		/// Boundaries are 06:59:00 and 18:01:00. A time exactly on a boundary counts as day: 06:58
		/// is night, 06:59:00 is day, 18:01:00 is day, and 18:01:01 is night.
		/// </summary>
		public static SyncSchedule CheckSyncSchedule(DateTime currentTime)
		{
			//Weekend or Weekday Day or Weekday Night?
			//SYNC IF: Weekend and Weekday Night ONLY
			//Weekend: Friday at 7:01 pm to Monday at 7:01 am
			//Weekday Night: Weekday at 7:01 pm to Weekday at 7:01 am

			DateTime boundaryTime;

			DayOfWeek machineDay = currentTime.DayOfWeek;

			// Saturday and Sunday are Weekend at any hour.
			if(machineDay == DayOfWeek.Saturday || machineDay == DayOfWeek.Sunday)
				return SyncSchedule.Weekend;


			if(machineDay == DayOfWeek.Monday) //Only on Monday Weekend by itself is empty
			{
				// On Monday, the early hours still belong to the weekend that began on Friday
				// evening.
				boundaryTime = new DateTime(currentTime.Year, currentTime.Month,currentTime.Day,6,59,0);
				if(currentTime.CompareTo(boundaryTime) < 0)
					return SyncSchedule.Weekend;
				else
				{
					boundaryTime = new DateTime(currentTime.Year, currentTime.Month,currentTime.Day,18,1,0);
					if(currentTime.CompareTo(boundaryTime) > 0)
						return SyncSchedule.WeekdayNight;
					else
						return SyncSchedule.WeekdayDay;
				}
			}
		
		
			//on Friday Weekend by itself is empty
			if(machineDay == DayOfWeek.Friday)
			{
				// On Friday, the early hours are the tail of Thursday night and the evening starts
				// the weekend.
				boundaryTime = new DateTime(currentTime.Year, currentTime.Month,currentTime.Day,6,59,0);
				if(currentTime.CompareTo(boundaryTime) < 0)
					return SyncSchedule.WeekdayNight;
				else
				{
					boundaryTime = new DateTime(currentTime.Year, currentTime.Month,currentTime.Day,18,1,0);
					if(currentTime.CompareTo(boundaryTime) > 0)
						return SyncSchedule.Weekend;
					else
						return SyncSchedule.WeekdayDay;
				}
			}

			//for any other weekday
			boundaryTime = new DateTime(currentTime.Year, currentTime.Month,currentTime.Day,6,59,0);
			if(currentTime.CompareTo(boundaryTime) < 0)
				return SyncSchedule.WeekdayNight;
			else
			{
				boundaryTime = new DateTime(currentTime.Year, currentTime.Month,currentTime.Day,18,1,0);
				if(currentTime.CompareTo(boundaryTime) > 0)
					return SyncSchedule.WeekdayNight;
				else
					return SyncSchedule.WeekdayDay;
			}
		}

		public static void WriteToApplicationLog(string msg, EventLogEntryType errorType)
		{
			try
			{
				// Checking for or creating an event source may need administrator rights. A
				// SecurityException is only written to debug output and nothing is logged.
				if(!System.Diagnostics.EventLog.SourceExists("PELTERIA"))
				{
					System.Diagnostics.EventLog.CreateEventSource("PELTERIA","PELTERIAServiceLog");
				}

				EventLog pelteriaLog = new EventLog();
				pelteriaLog.Source = "PELTERIA";
				pelteriaLog.Log = "PELTERIAServiceLog";
				try
				{
					// The log is emptied once it holds more than 100 entries. A failure while
					// trimming does not stop the write below.
					if (pelteriaLog.Entries.Count > 100)
						pelteriaLog.Clear();
				}
				catch (System.Exception x) {
					Debug.WriteLine(x.Message);
				}
				pelteriaLog.WriteEntry(msg, errorType);
			}
			catch(System.Security.SecurityException x)
			{
				Debug.WriteLine(x.Message);
			}
			catch(Exception x)
			{
				Debug.WriteLine(x.Message);
			}
		}
	
		/// <summary>
		/// Values not listed return 0, the same as None.
		/// </summary>
		public static int getNNumberAsInt(NumberNToSync nhNumber)
		{
			switch(nhNumber)
			{
				case NumberNToSync.None:
					return 0;
				case NumberNToSync.Recent1:
					return 1;
				case NumberNToSync.Recent2:
					return 2;
				case NumberNToSync.Recent3:
					return 3;
				case NumberNToSync.Recent4:
					return 4;
				case NumberNToSync.Recent5:
					return 5;
				case NumberNToSync.Recent10:
					return 10;
				case NumberNToSync.Recent15:
					return 15;
				case NumberNToSync.Recent20:
					return 20;
			}

			return 0;

		}

		public static int getHNumberAsInt(NumberHToSync nhNumber)
		{
			switch(nhNumber)
			{
				case NumberHToSync.None:
					return 0;
				case NumberHToSync.Recent1:
					return 1;
				case NumberHToSync.Recent2:
					return 2;
				case NumberHToSync.Recent3:
					return 3;
				case NumberHToSync.Recent4:
					return 4;
				case NumberHToSync.Recent5:
					return 5;
				case NumberHToSync.Recent10:
					return 10;
				case NumberHToSync.Recent15:
					return 15;
				case NumberHToSync.Recent20:
					return 20;
			}

			return 0;
		}

		public static int getStatusAlertFrequencyAsInt(StatusAlertsFrequency statusAlerts)
		{
			switch(statusAlerts)
			{
				case StatusAlertsFrequency.OneDay:
					return 1;
				case StatusAlertsFrequency.TwoDays:
					return 2;
				case StatusAlertsFrequency.ThreeDays:
					return 3;
				case StatusAlertsFrequency.FourDays:
					return 4;
				case StatusAlertsFrequency.FiveDays:
					return 5;
				case StatusAlertsFrequency.SixDays:
					return 6;
				case StatusAlertsFrequency.SevenDays:
					return 7;
				case StatusAlertsFrequency.EightDays:
					return 8;
				case StatusAlertsFrequency.NineDays:
					return 9;
				case StatusAlertsFrequency.TenDays:
					return 10;
				case StatusAlertsFrequency.FifteenDays:
					return 15;
				case StatusAlertsFrequency.ThirtyDays:
					return 30;
				case StatusAlertsFrequency.FortyFiveDays:
					return 45;
				case StatusAlertsFrequency.NinetyDays:
					return 90;
			    case StatusAlertsFrequency.HundredEightyDays:
					return 180;
				case StatusAlertsFrequency.TwoHundredSeventyDays:
					return 270;
				case StatusAlertsFrequency.ThreeHundredSixtyDays:
					return 360;
				// Unknown values fall back to one day.
				default:
					return 1;
			}
		}

		/// <summary>
		/// Accepts ASCII digits only, with no sign, separator or decimal point. An empty string
		/// returns true, and null throws.
		/// </summary>
		public static bool isNumeric(string str)
		{
			for(int i = 0; i < str.Length; i++)
			{
				if(str[i] < '0' || str[i] > '9')
					return false;
			}
			return true;
		}

        public static bool IsEmailAddress(String inputEmail)
		{
			inputEmail = inputEmail.Trim();
			String strRegex = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" +
			                  @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" +
			                  @".)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";

			Regex re = new Regex(strRegex);
			if (re.IsMatch(inputEmail))
				return true;
			else
				return false;
		}

		public static bool RemoveFilesOlderThenNDays(string path, string searchPattern)
		{
			var deleted = false;
			try
			{
				var directory = new DirectoryInfo(path);
				var filesInfo = directory.GetFiles(searchPattern);
				var noOfDays = ConfigDataValues.KeepFilesNDays;
				var allFiles = new ArrayList();
				foreach (FileInfo fileInfo in filesInfo)
				{
					allFiles.Add(fileInfo);
				}
				// Example: with KeepFilesNDays = 7, a run at noon on the 10th deletes files last
				// written before noon on the 3rd.
				var dateTimeOlderThenNDays = DateTime.Now.AddDays((-1 * noOfDays));
				for (int i = 0; i < allFiles.Count; i++)
				{
					var file = (FileInfo)allFiles[i];
					if (file != null && file.LastWriteTime.CompareTo(dateTimeOlderThenNDays) < 0)
					{
						try
						{
							// A file that cannot be deleted is reported and skipped. The result is
							// true if at least one file was removed.
							file.Delete();
							deleted = true;
						}
						catch (Exception x)
						{
							string msg = String.Format("PELTERIA: Can not deleted file {0}. Error is:{1}", file.Name, x.Message);
							System.Diagnostics.Debug.WriteLine(msg);
						}
					}
				} //for
			}
			catch (System.Exception x)
			{
				Debug.WriteLine("RemoveFilesOlderThenNDays error: " + x.Message);
			}
			return deleted;
		}

		/// <summary>
		/// These are the SQL Server smalldatetime bounds, taken at midnight. The round trip through
		/// the culture's short date pattern needs that pattern to parse its own output.
		/// </summary>
		public static DateTime GetMinSmallDateTime()
		{
			DateTime dt = new DateTime(1900, 1, 1);
			string TnDate = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
			string sdt = dt.ToString(TnDate, System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat);
			return DateTime.ParseExact(sdt, TnDate, System.Globalization.CultureInfo.CurrentCulture);
		}

		public static DateTime GetMaxSmallDateTime()
		{
			DateTime dt = new DateTime(2079, 6, 6);
			string TnDate = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
			string sdt = dt.ToString(TnDate, System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat);
			return DateTime.ParseExact(sdt, TnDate, System.Globalization.CultureInfo.CurrentCulture);
		}

		public static string GetPELTERIAApplicationName()
		{
			// An empty cached value counts as unread, so after a failed read every call queries
			// the registry again and logs another warning.
			if(m_appName == null || m_appName.Length == 0)
			{
				try
				{
					m_appName = (string)GlobalUtils.getRegistryValue("Software\\MelneBex\\PELTERIA", "AppName");
                }
				catch(RegistryLookupFailedException x)
				{
					//we could not read the registry value, so log an error in application log
					WriteToApplicationLog(x.Message, EventLogEntryType.Warning);
					m_appName = "";
				}
			}
			return m_appName;
		}

		public static string GetPELTERIAVersion()
		{
			if(m_pluginVersion == null || m_pluginVersion.Length == 0)
			{
				try
				{
					m_pluginVersion = (string)GlobalUtils.getRegistryValue("Software\\MelneBex\\PELTERIA", "Version");
				}
				catch(RegistryLookupFailedException x)
				{
					//we could not read the registry value, so log an error in application log
					m_pluginVersion = "";
					WriteToApplicationLog(x.Message, EventLogEntryType.Warning);
				}
            }
			return m_pluginVersion;
		}

		public static void ReplaceLocation()
		{
			//3.6.0.11 Hotfix Customization - Change the config file to point to right path files
			string originalPathValue = "";
			// Rewrites updaterconfiguration.config in place, using a temporary copy as the source.
			string installPath = GlobalUtils.getInstallDir() + "updaterconfiguration.config";
			// Only the first 14 lines are checked. The rest is copied unchanged.
			long lineToUpdate = 14; //path value is on 14 line

			if(File.Exists(installPath))
			{
				DirectoryInfo updaterConfigdir = new DirectoryInfo(installPath);
				string updatedPath = GlobalUtils.getInstallDir()+ "updaterconfiguration1.config";
				// Create a file to write to.
				try
				{
					// A failed copy returns before the original is opened for writing, so the
					// original stays intact.
					File.Copy(installPath, updatedPath, true);
				}
				catch(Exception x)
				{
					Debug.WriteLine("Error copying file:"+x.Message);
					return;
				}
				// Opening the writer truncates the original. From here on, the copy is the only
				// source of its content.
				StreamWriter fileWriter = new StreamWriter(installPath);
				fileWriter.AutoFlush = true;
				StreamReader sr =new StreamReader(updatedPath);
				String line;
				long lineCount=0;

				// If the file has fewer than 14 lines, the missing lines are skipped.
				while(lineCount < lineToUpdate)
				{
					line = sr.ReadLine();
					if(line != null)
					{
						int pos = line.IndexOf("basePath=\".\\");
						// A match in the first column (pos 0) is left as is.
						if(pos > 0)
						{
							originalPathValue = "basePath=\""+GlobalUtils.getInstallDir()+"\"";
							string restOfTheLine = line.Substring(0,pos);
							// The 13 characters `basePath=".\"` are skipped. For example, `<x
							// basePath=".\" />` becomes `<x  basePath="<InstallDir>" />`.
							line = line.Substring(0,pos)+" "+ originalPathValue + line.Substring(pos+13);
						}
						fileWriter.WriteLine(line);
					}
					lineCount++;
				}

				line = sr.ReadToEnd();
				fileWriter.WriteLine(line);
				sr.Close();
				sr = null;
				fileWriter.Flush();
				fileWriter.Close();
				fileWriter = null;

				// The temporary copy is removed only after the writer has been closed.
				if(File.Exists(updatedPath))
					File.Delete(updatedPath);
			} //if File.Exists
		}

		/// <summary>
		/// Only years 1901–2999 count as set, so both DateTime.MinValue and the smalldatetime
		/// minimum of 1900-01-01 count as unset.
		/// </summary>
		public static bool IsDateSet(DateTime dt)
		{
			if(dt.Year > 1900 && dt.Year < 3000)
				return true;
			else
				return false;
		}

		public static bool IsMapped(string dbName)
		{
			// Null throws. An empty name or either do-not-map marker means unmapped.
			if(!dbName.Equals(ResourceUtils.getDoNotMapString()) &&
				!dbName.Equals(ResourceUtils.getDoNotMapOldString()) &&
				dbName.Length > 0)
				return true;
			else
				return false;
		}
	
		public static void ProcessStart(string fileName)
		{
			Process.Start(fileName);
        }

		/// <summary>
		/// This is required to fix the parsing issue (for Emoji text seems to be the only affected use cases) for XmlTextWriter. It uses a regex that tolerates  
		/// incorrect Xml character if the characters appear like this "&#;" or "&#x;".
		/// The problem with Xml editors that go the extra step of logically encoding the text as well. This means that all the &'s and all the #'s and all the 
		/// x's are encoded. Therefore, you are left with incorrect Xml character that is no longer of the form &#d[d…] or &#xh[h…].
		/// </summary>
		private static readonly Regex EmojiRegex = new Regex("&#x?[A-Fa-f0-9]+;");
		/// <summary>
		/// Removes numeric character references that decode to characters XML does not allow, and
		/// keeps all other references. For example, "&amp;#x1;" is removed and "&amp;#65;" is kept.
		/// </summary>
		private static string ReplaceInvalidXmlCharacterReferences(string input)
		{
			if (input.IndexOf("&#") == -1)
			{
				return input;
			}

			try
			{
				string sReturnString = EmojiRegex.Replace(input, match =>
				{
					String value = match.Value;

					var numberInfo = NumberFormatInfo.InvariantInfo;
					uint characterReference;
					// Only a lowercase x marks hex. A decimal reference containing A–F, such as
					// "&#1F;", fails to parse and is kept.
					bool isValid = value[2] == 'x' ?
						UInt32.TryParse(value.Substring(3, value.Length - 4), NumberStyles.AllowHexSpecifier, numberInfo, out characterReference)
						: UInt32.TryParse(value.Substring(2, value.Length - 3), NumberStyles.Integer, numberInfo, out characterReference);

					// The cast keeps only the low 16 bits, so "&#x1F600;" is tested as 0xF600 and
					// kept.
					return (isValid && !XmlConvert.IsXmlChar((char)characterReference)) ? String.Empty : value;
				});

				return sReturnString;
			}
			catch (System.Exception)
			{
				// On any failure, the whole text is replaced by this fixed notice.
				return "There is a problem parsing this text. Probably some unknown image or emoji character in this text is causing problems. Your data in Act! is not affected by this issue.";
			}
		}

        /// <summary>
		/// Will validate every character to see if it is a valid XML parsable character or not.
		/// Tabs, Carriage returns, and Newlines are left alone so that the mWare server can process
		/// them as standard whitespace.
		/// http://en.wikipedia.org/wiki/Unicode#General_scheme
		/// http://en.wikipedia.org/wiki/Specials_%28Unicode_block%29#Replacement_character
		/// </summary>
		/// <param name="strValue">string to be normalized.</param>
		/// <returns>normalized string.</returns>
		public static string NormalizeStringForXML(string strValue)
		{
			// Drops U+FFFE, U+FFFF and controls below 0x20 other than tab, LF and CR. Surrogate
			// halves pass through unchanged, and null input throws.
			var normalizedBuilder = new StringBuilder();

			for (int index = 0; index < strValue.Length; index++)
			{
				// Loop through every character, and ensure that all invalid XML characters are skipped.
				char ch = strValue[index];

				 // Is it a reserved invalid Unicode character?  (U+FFFE || U+FFFF)	
				if (ch > '\uFFFD')
				{
					Debug.WriteLine("Invalid unicode character.");
					continue;
				}

				// Is it a legit non printable XML control character? (These are all < 32 in decimal)
				if (ch < '\x20' && ch != '\x0A' && ch != '\x0D' && ch != '\x09') // Is it a non printable XML character?
				{
					Debug.WriteLine("Invalid XML character.");
					continue;
				}

				normalizedBuilder.Append(ch);
			}

            // Remove invalid XML character references present from Act! so the rest of the text can be seen properly.
            return ReplaceInvalidXmlCharacterReferences(normalizedBuilder.ToString());
		}

		/// <summary>
		/// Takes a datetime string from the local PC and converts it to a mWare UTC datestring
		/// </summary>
		/// <param name="stringDateTime">A PC datetime string</param>
		/// <returns>An mWare datetime string</returns>
		public static string ConvertToMWareDateFormat(string stringDateTime)
		{
			string returnString = "";
			try
			{
				// Parsed with the current culture. A time with no zone is treated as local when
				// converted to UTC.
				DateTime pcTime = DateTime.Parse(stringDateTime, CultureInfo.CurrentCulture);
				DateTime mWareUtcTime = TimeZoneInfo.ConvertTimeToUtc(pcTime);
				// The 1 before H and the trailing 000 are literal text: hour 9 is written as "19"
				// and hour 15 as "115". ConvertFromACTDateFormat reads the same pattern.
				returnString = mWareUtcTime.ToString(@"yyyy-M-dT1H-m-s-000");
			}
			catch(Exception x)
			{
				// Callers receive a plain Exception that carries only the original message.
				throw new Exception(x.Message);
			}
			return returnString;
		}

		/// <summary>
		/// Takes a date string from Act!(UTC) and converts it to a local PC date-time object
		/// </summary>
		/// <param name="strActDateTime">A UTC datetime string created by Act!</param>
		/// <returns>a PC datetime object</returns>
		public static DateTime ConvertFromACTDateFormat(string strActDateTime)
		{
			DateTime utcTime;
			try
			{
				// ParseExact returns an unspecified kind, which ConvertTimeFromUtc treats as UTC.
				utcTime = DateTime.ParseExact(strActDateTime, @"yyyy-M-dT1H-m-s-000", CultureInfo.CurrentCulture);
			}
			catch(System.ArgumentNullException x)
			{
				throw new Exception(x.Message);
			}
			catch(System.FormatException x)
			{
				throw new Exception(x.Message);
			}
			return TimeZoneInfo.ConvertTimeFromUtc(utcTime, TimeZoneInfo.Local);
		}

		/// <summary>
		/// Returns detailed message about exceptions held in this exception.
		/// </summary>
		/// <param name="ex">the exception being analyzed</param>
		/// <returns>a string representation for this exception</returns>
		public static string GetInnerExceptions(Exception ex)
		{
			string detailedMessage = "\r\n\n-------- Exceptions ------------------------";
			string tab = "  ";
			detailedMessage = detailedMessage + "\r\n" + FormattedExceptionMessage(ex);

			// Each deeper inner exception is indented two more spaces. A null exception yields
			// only the header, an empty line and the footer.
			while (ex != null && ex.InnerException != null)
			{
				detailedMessage = detailedMessage + "\r\n" + tab + FormattedExceptionMessage(ex.InnerException);
				ex = ex.InnerException;
				tab += "  ";
			}

			detailedMessage += "\r\n--------------------------------------------";
			return detailedMessage;
		}

		private static string FormattedExceptionMessage(Exception ex)
		{
			if (ex != null)
			{
				return String.Format("Type:{0} Message:{1}", ex.GetType().ToString(), ex.Message);
			}

			return "";
		}
	}
}
