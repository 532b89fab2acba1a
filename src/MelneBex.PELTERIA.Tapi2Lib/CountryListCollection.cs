/*
 * Typed wrapper over an ArrayList of CCountry objects that CCountries fills in the order it
 * follows the country chain; construction is internal to the library.
 */
using System;
using System.Collections.Generic;

namespace MelneBex.PELTERIA.Tapi2Lib
{
    public sealed class CountryListCollection : System.Collections.IEnumerable
    {
        private System.Collections.ArrayList m_countryList;

        internal CountryListCollection()
        {
            m_countryList = new System.Collections.ArrayList();
        }

        internal CountryListCollection(int numberCountries)
        {
            // Sets the initial capacity only; the list starts empty.
            m_countryList = new System.Collections.ArrayList(numberCountries);
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return (System.Collections.IEnumerator)m_countryList.GetEnumerator();
        }

        public void Add(CCountry country)
        {
            // Duplicates are accepted, since nothing checks IDs.
            m_countryList.Add(country);
        }

        public int Count
        {
            get
            {
                return m_countryList.Count;
            }
        }

        public void Clear()
        {
            m_countryList.Clear();
        }


        public void Remove(CCountry country)
        {
            // Removes the first entry equal to country, if there is one.
            m_countryList.Remove(country);
        }


        public bool Contains(CCountry country)
        {
            return m_countryList.Contains(country);
        }

        public CCountry[] ToArray()
        { 
            // Copies into a new CCountry array, leaving the collection unchanged.
            return (CCountry[])m_countryList.ToArray(typeof(CCountry));
        }
    }
}
