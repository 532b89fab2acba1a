/*
 * Represents a note or history entry built on PELTERIAEntity, with some values in plain fields and
 * the dates in the entity's property store. Whether an entry is a note decides which date Json.NET
 * writes. Entries sort newest first by createTime.
 */
using System;
using System.Collections;

using Newtonsoft.Json;

namespace MelneBex.PELTERIA.DomainModel
{

    public class PELTERIANoteHistory : PELTERIAEntity, IComparable
    {
        String m_regarding;
        String m_details;
        String m_type;
        String[] m_cid;
        int m_duration = 0;
        String m_recordManager;

        public PELTERIANoteHistory()
        {
        }

        /// <summary>
        /// After the base constructor loads the hashtable, the details and regarding values are
        /// passed to ProcessRTFField.
        /// </summary>
        public PELTERIANoteHistory(Hashtable ht) : base(ht)
        {
            ProcessRTFField("details", false);
            ProcessRTFField("regarding", false);
        }

        [JsonIgnore]
        public bool isNote
        {
            get
            {
                // Prefers the "type" entry in Properties and falls back to the type field only
                // when that entry is null. The match with "Note" is case-sensitive.
                String t = (String)Properties["type"] ?? this.m_type;
                if ("Note".Equals(t))
                    return true;
                else
                    return false;
            }
        }

        public String regarding
        {
            get { return this.m_regarding; }
            set { this.m_regarding = value; }
        }

        public String recordManager
        {
            get { return this.m_recordManager; }
            set { this.m_recordManager = value; }
        }

        public DateTime? displayDate
        {
            get
            {
                // A missing value reads as DBConstants.PLACEHOLDER_DATETIME. Otherwise the stored
                // value is converted to a DateTime and then to UTC.
                if (this.getValue("displayDate") == null)
                    return (DateTime?)DBConstants.PLACEHOLDER_DATETIME;
                else
                    return (DateTime?)Convert.ToDateTime(this.getValue("displayDate")).ToUniversalTime();
            }
            set
            { this.put("displayDate", value); }
        }

        /// <summary>
        /// Json.NET calls ShouldSerialize methods by property name, so displayDate is written only
        /// for notes.
        /// </summary>
        public Boolean ShouldSerializedisplayDate()
        {
            if (this.isNote)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public DateTime? startTime
        {
            get
            {
                if (this.getValue("startTime") == null)
                    return (DateTime?)DBConstants.PLACEHOLDER_DATETIME;
                else
                    return (DateTime?)Convert.ToDateTime(this.getValue("startTime")).ToUniversalTime();
            }
            set
            { this.put("startTime", value); }
        }

        /// <summary>
        /// Inverse of ShouldSerializedisplayDate: other entries write startTime and notes do not,
        /// so exactly one of the two dates is written.
        /// </summary>
        public Boolean ShouldSerializestartTime()
        {
            if (this.isNote)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public String details
        {
            get { return this.m_details; }
            set { this.m_details = value; }
        }

        public String type
        {
            get { return this.m_type; }
            set { this.m_type = value; }
        }

        public int durationMins
        {
            get { return this.m_duration; }
            set { this.m_duration = value; }
        }

        public String[] contactList
        {
            get { return this.m_cid; }
            set { this.m_cid = value; }
        }

        /// <summary>
        /// Orders by createTime descending: if this entry was created later than obj, it returns -1
        /// and sorts first. An argument that is not a PELTERIANoteHistory makes the cast throw.
        /// </summary>
        public int CompareTo(Object obj)
        {
            PELTERIANoteHistory cn = (PELTERIANoteHistory)obj;

            if (this.createTime.CompareTo(cn.createTime) > 0)
            {
                return -1;
            }
            else if (this.createTime.CompareTo(cn.createTime) < 0)
                return 1;
            else
                return 0;
        }
    }
}
