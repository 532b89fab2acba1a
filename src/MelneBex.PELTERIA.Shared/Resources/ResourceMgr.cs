using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;

namespace MelneBex.PELTERIA.Shared.Resources
{
	/// <summary>
	/// Gives the English texts (ResourceStrings.resx) and the icons (*.ico) embedded in this assembly, by key.
	/// </summary>
	public sealed class ResourceMgr
	{
		private const string ResourcePrefix = "MelneBex.PELTERIA.Shared.Resources.";
		/// <summary>
		/// The base name is the manifest name of the embedded ResourceStrings file: namespace
		/// prefix, folder, then file name.
		/// </summary>
		private static ResourceManager m_resourceManager =
			new ResourceManager(ResourcePrefix + "ResourceStrings", typeof(ResourceMgr).Assembly);

		private ResourceMgr()
		{}

		/// <summary>
		/// Returns the text of the key, or null when there is none.
		/// </summary>
		public static string getResourceString(string key)
		{
			return m_resourceManager.GetString(key);
		}

		/// <summary>
		/// Returns the icon of the key (file key + ".ico"), or null when there is none.
		/// </summary>
		public static Icon getResourceIcon(string key)
		{
			// GetExecutingAssembly is this assembly, the one the strings are read from too.
			Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourcePrefix + key + ".ico");
			if (stream == null)
				return null;
			// The stream is disposed once the icon has been built from it.
			using (stream)
			{
				return new Icon(stream);
			}
		}
	}
}
