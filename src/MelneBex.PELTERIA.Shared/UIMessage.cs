/*
 * Carries one notification from the sync engine to the UI: the processing state and, when there is
 * one, the summary of a sync and an error text ready for display.
 */
using System;

namespace MelneBex.PELTERIA.Shared
{
    /// <summary>
    /// Notification sent by the sync engine to the UI (body of the IPC message).
    /// </summary>
    [Serializable]
    public class UIMessage
    {
        /// <summary>
        /// Defaults are the Ready state, no summary and an empty error text.
        /// </summary>
        private ProcessingType m_notification = ProcessingType.Ready;
        private SyncSummary m_syncSummary = null;
        private string m_formattedErrorDescription = "";

        public UIMessage()
        {
        }

        public ProcessingType Notification
        {
            get { return m_notification; }
            set { m_notification = value; }
        }

        public SyncSummary SyncSummary
        {
            get { return m_syncSummary; }
            set { m_syncSummary = value; }
        }

        public string FormattedErrorDescription
        {
            get { return m_formattedErrorDescription; }
            set { m_formattedErrorDescription = value; }
        }
    }
}
