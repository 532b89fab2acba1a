/*
 * Chooses a pair of field-map config file paths in the install folder, one general and one for
 * opportunities, from the current thread's UI culture when the object is built. The setters can
 * later replace either path.
 */
using System;
using System.Globalization;
using System.Threading;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.ConfigurationManager
{
    internal class BBConfig
    {
        private string m_pelteriaFieldMapPath = "";
        private string m_pelteriaOpportunityFieldMapPath = "";

        public BBConfig()
        {

            // Only the language prefix of the culture name is tested, so "fr-CA" and "fr-FR" both
            // pick the French files. Any culture whose name does not start with "fr" or "de" gets
            // the default pair.
            CultureInfo lCulture = Thread.CurrentThread.CurrentUICulture;
            if ((lCulture.Name.StartsWith("fr")))
            {
                // The file name is appended directly to getInstallDir's result, with no separator
                // inserted between them.
                m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + "bbfrenchfieldmap.config";
                m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + "bbfrenchoppfieldmap.config";
            }
            else if ((lCulture.Name.StartsWith("de")))
            {
                m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + "bbgermanfieldmap.config";
                m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + "bbgermanoppfieldmap.config";
            }
            else
            {
                m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + "bbfieldmap.config";
                m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + "bboppfieldmap.config";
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
