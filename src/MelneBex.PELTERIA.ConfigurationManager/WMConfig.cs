/*
 * Chooses, at construction, the paths of the two Windows Mobile field map files under the install
 * directory from the current thread's UI culture. A culture name beginning "fr" gets the French
 * pair, "de" the German pair, and any other culture the default pair. The setters can replace
 * either path afterwards.
 */
using System;
using System.Globalization;
using System.Threading;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.ConfigurationManager
{
    /// <summary>
    /// Encapsulated values for Windows Mobile config files.
    /// </summary>
    internal class WMConfig
    {
        private string m_pelteriaFieldMapPath = "";
        private string m_pelteriaOpportunityFieldMapPath = "";

        public WMConfig()
        {
            // The culture is read once, in the constructor, so a later change of the thread's UI
            // culture does not move the paths.
            CultureInfo lCulture = Thread.CurrentThread.CurrentUICulture;
            // A prefix test, so both "fr-FR" and "fr-CA" take the French files, as does the
            // neutral "fr".
            if ((lCulture.Name.StartsWith("fr")))
            {
                m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + "wmfrenchfieldmap.config";
                m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + "wmfrenchoppfieldmap.config";
            }
            else if ((lCulture.Name.StartsWith("de")))
            {
                m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + "wmgermanfieldmap.config";
                m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + "wmgermanoppfieldmap.config";
            }
            else
            {
                // Any other culture lands here, including the invariant culture, whose name is
                // empty.
                m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + "wmfieldmap.config";
                m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + "wmoppfieldmap.config";
            }
        }

        public string PELTERIAFieldMapPath
        {
            get { return m_pelteriaFieldMapPath; }
            set { m_pelteriaFieldMapPath = value; }
        }

        public string PELTERIAOpportunityFieldMapPath
        {
            get { return m_pelteriaOpportunityFieldMapPath; }
            set { m_pelteriaOpportunityFieldMapPath = value; }
        }
    }
}
