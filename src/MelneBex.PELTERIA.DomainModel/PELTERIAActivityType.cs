/*
 * Holds one activity type (id, name, active flag and its note history types) in a form the
 * XmlSerializer can read and write. Equals compares two instances by value, using the private
 * isNHListChanged check to compare their note history lists entry by entry. IsDefaultType tests a
 * type id against a fixed set of default ids.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Xml.Serialization;
using MelneBex.Logging;

namespace MelneBex.PELTERIA.DomainModel
{
    public class PELTERIAActivityType
    {
        static ILogger log = LogManager.GetLogger("DBManager");

        string m_Name = "";
        int m_TypeId = 0;
        bool m_IsActive = true;
        PELTERIANoteHistoryType[] m_NHTypeList = null;
        SortedList m_mappedActivityTypeList = null;
        int[] DefaultActivityTypesArray = new int[] { 0, 1, 2, 6 };  // Default activity types (activity, email, phone calls, fax)

        //Added default constructor so that object can be XML Serialized
        public PELTERIAActivityType() { }

        public String name
        {
            get { return this.m_Name; }
            set { this.m_Name = value; }
        }

        public override string ToString()
        {
            return name;
        }

        public override bool Equals(object searchActivityType)
        {
            if(searchActivityType == null)
                return false;
            try
            {
                // A non-matching argument type makes this cast throw; the catch below logs the
                // message to debug output and the method returns false.
                PELTERIAActivityType searchTemp = (PELTERIAActivityType)searchActivityType;
                if (searchTemp.noteHistoryTypes == null)
                    return false;
                // The id, name, active flag and list length must all match before the slower
                // per-entry list comparison runs.
                if (this.id.Equals(searchTemp.id) &&  this.name.Equals(searchTemp.name) && this.noteHistoryTypes.Length.Equals(searchTemp.noteHistoryTypes.Length) && this.active.Equals(searchTemp.active) && !isNHListChanged(searchTemp.noteHistoryTypes))
                {
                    return true;
                }
            }
            catch(Exception e)
            {
                Debug.WriteLine("PELTERIAActivityType:Equals error - " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Returns true when the given list is null, its length differs, or any entry has no Equals
        /// match here. It also returns true when a matched entry differs in name or active flag, so
        /// entries that are Equals but renamed or toggled still count as a change.
        /// </summary>
        private bool isNHListChanged(PELTERIANoteHistoryType[] nhTypeList)
        {
            bool nhListChanged = false;
            if(nhTypeList == null)
                return true;
            if (!nhTypeList.Length.Equals(this.noteHistoryTypes.Length))
                return true;
            for(int i=0; i< nhTypeList.Length; i++)
            {
                PELTERIANoteHistoryType childNH = nhTypeList[i];
                bool found = false;
                for(int j=0; j<this.noteHistoryTypes.Length; j++)
                {
                    PELTERIANoteHistoryType parentNH = this.noteHistoryTypes[j];
                    if(childNH.Equals(parentNH))
                    {
                        found = true;
                        // For example, if both lists hold the same note history type but it is
                        // active in one and inactive in the other, this returns true.
                        if(!childNH.name.Equals(parentNH.name) || !childNH.active.Equals(parentNH.active))
                            return true;
                    }
                }
                // With equal lengths, an entry with no counterpart here means the two lists hold
                // different members.
                if(!found)
                    return true;
            }
            return nhListChanged;
        }

        public int id
        {
            get { return this.m_TypeId; }
            set { this.m_TypeId = value; }
        }

        /// <summary>
        /// XmlSerializer writes this as an attribute instead of a child element; it defaults to
        /// true when absent.
        /// </summary>
        [XmlAttribute]
        public bool active
        {
            get { return this.m_IsActive; }
            set { this.m_IsActive = value; }
        }


        public PELTERIANoteHistoryType[] noteHistoryTypes
        {
            get { return this.m_NHTypeList; }
            set { this.m_NHTypeList = value; }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Function to differentiate default activity types from custom activity types
        /// </summary>
        public bool IsDefaultType(int typeId)
        {
            // A linear scan of the four ids: a typeId of 6 returns true, while 3 returns false.
            for (int i = 0; i < DefaultActivityTypesArray.Length; i++)
            {
                if (DefaultActivityTypesArray[i] == typeId)
                    return true;
            }
            return false;
        }
    }
}
