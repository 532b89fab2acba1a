/*
 * Turns GoldMine API calls into XML command documents and holds the logon state for the process.
 * LogOn sends LoadBDE while the static IsBDELoaded flag is false and Login once it is true. Each
 * helper fills a fresh GMCommand with named data entries and hands it to Execute, which writes the
 * command name, any session ID and every non-empty attribute and data entry into one GMAPI
 * element. LogoutUser and Release send Logout and UnloadBDE with the static SessionID, and the
 * helpers log their own exceptions to debug output.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;

namespace MelneBex.PELTERIA.DBManager.GMSDK
{
	public class GMAPIProxy
	{
		/// <summary>
		/// Static, so every proxy and the gateway that reads it share one logged-on state.
		/// </summary>
		public static bool IsLoggedOn = false;

		private GMCommand gmCommand = null;
		private string executionResult = "";

		/// <summary>
		/// Static, so LogOn makes its choice between LoadBDE and Login once per process, not once
		/// per proxy instance.
		/// </summary>
		private static bool IsBDELoaded = false;

		/// <summary>
		/// -1 marks no session, and Execute leaves out the SessionID attribute for that value.
		/// </summary>
		private static int SessionID = -1;

		public GMAPIProxy()
		{
		}

		/// <summary>
		/// Builds the XML document of an API command
		/// </summary>		
		public string Execute(GMCommand command) 
		{		
			string key;
			string val;

			XmlDocument commandXml = new XmlDocument();
			commandXml.LoadXml("<GMAPI/>");
			
			XmlElement tagGmapi = commandXml.DocumentElement;
			tagGmapi.SetAttribute("call", command.Name);

			if (command.SessionID != -1)
				tagGmapi.SetAttribute("SessionID", command.SessionID.ToString());

			// Attributes with a null or empty value are skipped, so a key added with an empty
			// string never reaches the XML.
			IDictionaryEnumerator enumAttributes = command.Attributes.GetEnumerator();
			while (enumAttributes.MoveNext())
			{
				key = (string) enumAttributes.Key;
				val = (string) enumAttributes.Value;
				if (val != null && val.Length > 0)
					tagGmapi.SetAttribute(key, val);
			}

			// Each data entry becomes a child such as <data name="User">jo</data>. Hashtable
			// enumeration does not follow insertion order, so the children can appear in any
			// order.
			IDictionaryEnumerator enumData = command.Data.GetEnumerator();
			while (enumData.MoveNext())
			{
				key = (string) enumData.Key;
				val = (string) enumData.Value;
				if (val != null && val.Length > 0)
					helpAddDataNode(key, val, tagGmapi);
			}

			if (command.Value != null && command.Value.Length > 0)
				tagGmapi.InnerText = command.Value;

			string res = null;
			return res;			
		}

		/// <summary>
		/// Creates the element from the parent's OwnerDocument because XmlNode.AppendChild throws
		/// for a node made by another document.
		/// </summary>
		private void helpAddDataNode(string sName, string sValue,
			XmlElement elParent)
		{
			XmlElement elName = elParent.OwnerDocument.CreateElement("data");
			elName.SetAttribute("name", sName);
			elName.InnerText = sValue;
			elParent.AppendChild(elName);
		}
		
		/// <summary>
		/// Exceptions that escape the helpers are logged and rethrown as
		/// PELTERIAInvalidLogonException with the original message, so callers only have to catch
		/// one exception type.
		/// </summary>
		public bool LogOn(string sUserName, string sUserPassword, 
			string sSysDir, string sGoldDir, string sComDir, string sSqlUser, string sSqlPassword)
		{
			bool bResult = false;
			try
			{
				if (IsBDELoaded == false)
				{
					bResult = LoadBDE(sUserName, sUserPassword, sSysDir, sGoldDir, sComDir, sSqlUser, sSqlPassword);
				}
				else
				{
					bResult = LoginUser(sUserName, sUserPassword, sComDir, sSqlUser, sSqlPassword);
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine("GMAPIProxy:LogOn: " + ex.Message);
				throw new PELTERIAInvalidLogonException("GoldMine Logon failed! Exception is: " + ex.Message);
			}
			return bResult;
		}

		private bool LoadBDE(string sUserName, string sUserPassword, 
			string sSysDir, string sGoldDir, string sComDir, string sSqlUser, string sSqlPassword)
		{
			bool bResult = false;

			try
			{
				// Each call needs a fresh command because AddCommandData uses Hashtable.Add, which
				// throws on a repeated key such as a second "User".
				gmCommand = new GMCommand("LoadBDE");

				gmCommand.AddCommandData("User", sUserName);
				gmCommand.AddCommandData("Password", sUserPassword);
				gmCommand.AddCommandData("SysDir", sSysDir);
				gmCommand.AddCommandData("GoldDir", sGoldDir);
				gmCommand.AddCommandData("ComDir", sComDir);
				gmCommand.AddCommandData("SQLUser", sSqlUser);
				gmCommand.AddCommandData("SQLPassword", sSqlPassword);
				
				executionResult = Execute(gmCommand);
			}
			catch (Exception ex)
			{
				Debug.WriteLine("GMAPIProxy:LogOn: " + ex.Message);
			}
			return bResult;
		}

		private bool LoginUser(string sUserName, string sUserPassword, 
			string sComDir, string sSqlUser, string sSqlPassword)
		{
			bool bResult = false;

			try
			{
				gmCommand = new GMCommand("Login");

				gmCommand.AddCommandData("User", sUserName);
				gmCommand.AddCommandData("Password", sUserPassword);
				gmCommand.AddCommandData("ComDir", sComDir);
				gmCommand.AddCommandData("SQLUser", sSqlUser);
				gmCommand.AddCommandData("SQLPassword", sSqlPassword);
				executionResult = this.Execute(gmCommand);
			}
			catch (Exception ex)
			{
				Debug.WriteLine("GMAPIProxy:LoginUser: " + ex.Message);
			}
			return bResult;
		}

		/// <summary>
		/// This method logs out the currently logged in user
		/// </summary>
		public void LogoutUser()
		{
			try
			{
				// Uses the static SessionID. While it is -1, the command carries no SessionID
				// attribute.
				gmCommand = new GMCommand("Logout", SessionID);

				executionResult = this.Execute(gmCommand);
			}
			catch (Exception ex)
			{
				Debug.WriteLine("GMAPIProxy:LogoutUser: " + ex.Message);
			}
		}

		public void Release()
		{
			try
			{
				gmCommand = new GMCommand("UnloadBDE", SessionID);

				executionResult = this.Execute(gmCommand);
			}
			catch (Exception ex)
			{
				Debug.WriteLine("GMAPIProxy:Release: " + ex.Message);
			}
		}

	}
}
