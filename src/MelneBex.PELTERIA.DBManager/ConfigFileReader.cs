using System;
using System.Collections;
using System.Xml;

namespace MelneBex.PELTERIA.DBManager
{
	/// <summary>
	/// Reads the appSettings of a .config file (e.g. DBManager.dll.config beside the install):
	/// reader["gatewayType"] is the value of &lt;add key="gatewayType" value="..." /&gt;.
	/// </summary>
	public class ConfigFileReader
	{
		private Hashtable m_settings = new Hashtable();

		public ConfigFileReader(string configFile)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(configFile);
			XmlNodeList nodes = doc.SelectNodes("/configuration/appSettings/add");
			foreach (XmlNode node in nodes)
			{
				XmlAttribute key = node.Attributes["key"];
				XmlAttribute val = node.Attributes["value"];
				// An add without a key is skipped, one without a value is stored as "", and a key
				// listed twice keeps the value from the last add in the file.
				if (key != null)
					m_settings[key.Value] = val == null ? "" : val.Value;
			}
		}

		/// <summary>The value of the setting, or "" when the file does not name it.</summary>
		public string this[string key]
		{
			get
			{
				object val = m_settings[key];
				return val == null ? "" : (string)val;
			}
		}
	}
}
