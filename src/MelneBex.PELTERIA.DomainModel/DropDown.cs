/*
 * Holds a named list of drop-down items that serializes to XML as Item elements, plus a separate
 * JSON-facing wrapper. DropDownItem equality and hashing use only the item name. List lookups
 * elsewhere, such as Contains and Remove, therefore match items by name whatever their type
 * marker. The list getters create an empty array on first read, so callers never get null from
 * them.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace MelneBex.PELTERIA.DomainModel
{
    public class DropDown : IDisposable
    {
        DropDownItem[] m_items;
        int m_itemsCount = 0;
        String m_name = "";

        public DropDown()
        {

        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #region Properties   

        [XmlAttribute][JsonIgnore]
        public string name
        {
            // Reports an empty name while no item array exists. Once listItems has been read or
            // assigned, the stored name is returned.
            get
            {
                if (m_items == null)
                    return "";
                else
                    return this.m_name;
            }
            set { this.m_name = value; }
        }

        [XmlAttribute][JsonIgnore]
        public int itemCount
        {
            // The count comes from the array length, not from the value passed to the setter. An
            // array that was never created counts as 0.
            get
            {
                // The itemCount represents the number of items 
                // found within the dropdown.
                if (m_items == null)
                    return 0;
                else
                    return m_items.Length;
            }
            set { m_itemsCount = value; }
        }

        [XmlElement("Item")]
        public DropDownItem[] listItems
        {
            // Replaces null with an empty array and keeps it, which also makes name start
            // returning the stored name.
            get
            {
                if (m_items == null)
                {
                    m_items = new DropDownItem[] { };
                }
                return m_items;
            }
            set { m_items = value; }
        }
        #endregion
    }

    [XmlTypeAttribute("Item")]
    public class DropDownItem
    {
        string m_itemName = "";
        string m_itemType = "";

        public DropDownItem() { }

        #region Public Methods
        public DropDownItem(string name, string type)
        {
            m_itemName = name;
            m_itemType = type;
        }
        #endregion

        #region Properties
        [XmlAttribute]
        public string type
        {
            get { return this.m_itemType; }
            set { this.m_itemType = value; }
        }

        public string name
        {
            get { return this.m_itemName; }
            set { this.m_itemName = value; }
        }
        #endregion

        /// <summary>
        /// A non-DropDownItem argument fails the cast, which is caught and logged, and the result
        /// is false. Otherwise two items are equal when their names match and their types are
        /// ignored, so "A" typed N equals "A" typed D.
        /// </summary>
        public override bool Equals(Object newItem)
        {
            DropDownItem newDDLItem;

            try
            {
                newDDLItem = (DropDownItem)newItem;
            }
            catch (Exception ex)
            {

                System.Diagnostics.Debug.WriteLine("PELTERIAFieldStruct:Equals error - " + ex.Message);
                return false;

            }

            if (this.name.Equals(newDDLItem.name))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Hashes the name alone to stay consistent with Equals. A null name hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return this.name == null ? 0 : this.name.GetHashCode();
        }

        public int CompareTo(Object obj)
        {
            return 0;
        }
    }

    /// <summary>
    /// Carries only an item array under the dropDown property, which defaults to an empty array on
    /// first read like DropDown.listItems.
    /// </summary>
    public class DropDownDto : IDisposable
    {
        DropDownItem[] m_items;
        int m_itemsCount = 0;
        String m_name = "";

        public DropDownDto()
        {

        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #region Properties   
        public DropDownItem[] dropDown
        {
            get
            {
                if (m_items == null)
                {
                    m_items = new DropDownItem[] { };
                }
                return m_items;
            }
            set { m_items = value; }
        }
        #endregion
    }
}
