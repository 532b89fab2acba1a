// Stand-in for axcsCheck4Update.axMain of the axcsCheck4Update update checker (third-party, not available).
// It downloads the version file from the URL it is given and reads the newest version and its download
// address from it; the caller compares that version with the one installed. The version file:
//   <CurrentVersion>
//     <Version>7.2.1.0</Version>
//     <Path>http://127.0.0.1:8080/PELTERIASetup.exe</Path>
//   </CurrentVersion>
// A file that can't be fetched or read throws, as the callers expect (they catch it).
using System;
using System.Net;
using System.Xml;

namespace axcsCheck4Update
{
    public class axMain
    {
        private readonly int[] version = new int[4];
        private readonly string newVersionPath;

        public axMain(string versionFileUrl)
        {
            string xml;
            using (WebClient client = new WebClient())
                xml = client.DownloadString(versionFileUrl);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlNode versionNode = doc.DocumentElement.SelectSingleNode("Version");
            if (versionNode == null)
                throw new FormatException("The version file " + versionFileUrl + " names no Version.");

            string[] parts = versionNode.InnerText.Trim().Split('.');
            if (parts.Length > version.Length)
                throw new FormatException("Bad version '" + versionNode.InnerText + "' in " + versionFileUrl);
            for (int i = 0; i < parts.Length; i++)
                version[i] = int.Parse(parts[i]);

            XmlNode pathNode = doc.DocumentElement.SelectSingleNode("Path");
            newVersionPath = pathNode == null ? "" : pathNode.InnerText.Trim();
        }

        /// <summary>One part of the newest version named in the version file.</summary>
        public int GetVersion(enVerion part)
        {
            return version[(int)part];
        }

        /// <summary>Where the newest version can be downloaded.</summary>
        public string GetNewVersionPath()
        {
            return newVersionPath;
        }
    }
}
