namespace MelneBex.PELTERIA.DBSyncLog
{
    /// <summary>
    /// One logged contact's GUID with the GUIDs of its logged activities and notes/histories.
    /// </summary>
    public class ContactIDHolder
    {
        public string contactGUID;
        /// <summary>
        /// Filled by GetUserSyncLogInfo in query order; empty rather than null when a contact has
        /// none.
        /// </summary>
        public string[] activityGUIDs;
        public string[] nhistoryGUIDs;

        public ContactIDHolder()
        {
        }
    }
}
