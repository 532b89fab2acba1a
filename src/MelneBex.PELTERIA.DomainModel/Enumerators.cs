using System;

namespace MelneBex.PELTERIA.DomainModel
{
    //// This enum is written according to the number at the end of the SAVEBYUSER column in HISTORY table in the DB
    //// specifically for non-custom history types (less than 20)
    public enum ACTHistoryTypes
    {
        /// <summary>
        /// The numbers are the stored history type codes, so existing values must not be
        /// renumbered. Library sits at Int32.MaxValue, apart from every other code.
        /// </summary>
        Library = Int32.MaxValue,
        CallAttempted = 0,
        CallCompleted = 1,
        CallReceived = 2,
        FieldChanged = 3,
        Access = 4,
        LetterSent = 5,
        MeetingHeld = 6,
        MeetingNotHeld = 7,
        ToDoDone = 8,
        ToDoNotDone = 9,
        Timer = 10,
        CallErased = 11,
        ContactDeleted = 12,
        ContactUpdated = 13,
        ActivityUpdated = 14,
        ActivityDeleted = 15,
        EmailSent = 16,
        CallLeftMessage = 17,

        /// <summary>
        /// Numbers between the named codes (18 to 23, 28 to 31, 35, 36, 38, 40 to 49) have no name;
        /// casting one gives a value that Enum.IsDefined rejects.
        /// </summary>
        PersonalActivityCompleted = 24,
        PersonalActivityNotCompleted = 25,
        PersonalActivityPostponed = 26,
        PersonalActivityCancelled = 27,

        VacationCompleted = 32,
        VacationNotCompleted = 33,
        VacationCancelled = 34,

        PersonalActivityErased = 37,
        VacationErased = 39,

        FaxSent = 50,
        SentSync = 51,
        ReceivedSync = 52,
        ReplaceFieldsLog = 53,
        ToDoErased = 54,
        MeetingErased = 55,
        Error = 56,
        OpportunityWon = 57,
        OpportunityLost = 58,
        OpportunityNew = 59,
        OpportunityInactive = 60,
        OpportunityStage = 61,
        Quote = 62,
        EmailNotSent = 63,
        FaxNotSent = 64,
        DataMoved = 65,
        OpportunityOpened = 66,
        ContactLinked = 67,
        ContactUnlinked = 68,

        Attachment = 101,
        EMail = 102,
        LibraryDocumentAttached = 103,


        Completed = 1000,
        NotCompleted = 1001,
        Erased = 1002,
    }

    // Types of items displayed in the filters list on the divisions,users,processes and stages page
    public enum PELTERIANodeType
    {
        Database = 0,        // Enterprise note only (divisions or users)
        User = 1,            // Any note
        Profile = 2,         // Opportunity or PIP, can be in PELTERIANodes
        Process = 3,         // Opportunity or PIP, can be in PELTERIANodes
        Stage = 4,           // Opportunity or PIP, can be in PELTERIANodes
        Product = 5,         // Enterprise note only, can be in PELTERIANodes
        /// <summary>
        /// These aliases share the value 0 with Database. Converting 0 to text may give any of the
        /// three names, so compare values, not names. A switch cannot have separate cases for them.
        /// </summary>
        PELTERIAFile = Database,     // an HHCDBSettings node
        PELTERIADatabase = Database,
    }
}
