/*
 * Read-only description of one TAPI country entry: its ID, dialing code, the ID of the next
 * country in the chain, its name and three dialing rule strings. CCountries sets the internal
 * fields directly while parsing, and the public properties only read them.
 */
using System;
using System.Text;

namespace MelneBex.PELTERIA.Tapi2Lib
{
    public class CCountry
    {
        internal int m_countryId;
        internal int m_code;
        /// <summary>
        /// A value of 0 or below marks the last country, and CCountries stops there.
        /// </summary>
        internal int m_nextCountryID;
        internal string m_name;
        internal string m_sameAreaRule;
        internal string m_longDistanceRule;
        internal string m_internationalRule;
        
        public CCountry()
        {
        }

        public int ID
        {
            get  
            {
                return m_countryId;
            }
        }

        public int Code
        {
            get
            {
                return m_code;
            }
        }

        public int NextCountryID
        {
            get
            {
                return m_nextCountryID;
            }
        }

        public string Name
        {
            get
            {
                return m_name;
            }
        }

        public string SameAreaRule
        {
            get
            {
                return m_sameAreaRule;
            }
        }
        public string LongDistanceRule
        {
            get
            {
                return m_longDistanceRule;
            }
        }

        public string InternationalRule
        {
            get
            {
                return m_internationalRule;
            }
        }

        /// <summary>
        /// Returns the name, which is null when the entry's name size was zero.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The name is dereferenced with ToString, so this needs a non-null name; null rule strings
        /// just print as empty text.
        /// </summary>
        public string GetCountryStringDesc()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Country Id = " + m_countryId.ToString() + Environment.NewLine);
            sb.Append("Code = " + m_code.ToString() + Environment.NewLine);
            sb.Append("Name = " + m_name.ToString() + Environment.NewLine);
            sb.Append("Same Area Rule = "+ m_sameAreaRule + Environment.NewLine);
            sb.Append("Long Distance Rule = " + m_longDistanceRule + Environment.NewLine);
            // No line break follows the last rule.
            sb.Append("International Rule = " + m_internationalRule);
            return sb.ToString();
        }
    }
}
