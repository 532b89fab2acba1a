// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Act.Framework.Phones
{
    /// <summary>A phone format: '#' a digit, '%' an optional digit, '@' stop, '\' takes the next character as it is.</summary>
    public class Mask
    {
        public Mask(string maskText) { MaskText = maskText; }

        public string MaskText { get; private set; }

        public override string ToString() { return MaskText; }
    }

    public class Country
    {
        internal Country(string name, string alpha2, int dialCode, string mask)
        {
            Name = name;
            Alpha2 = alpha2;
            DialCode = dialCode;
            DefaultMask = new Mask(mask);
        }

        public string Name { get; private set; }
        public string Alpha2 { get; private set; }
        public int DialCode { get; private set; }
        public Mask DefaultMask { get; private set; }

        public override string ToString() { return Name; }
    }

    /// <summary>A phone number: digits (RawNumber), the text shown (FormattedNumber), its mask and country dial code.
    /// It is kept in the database as "+code formatted".</summary>
    public class PhoneNumber
    {
        public PhoneNumber(string formattedNumber, string rawNumber, Mask mask, int countryCode)
        {
            FormattedNumber = formattedNumber;
            RawNumber = rawNumber;
            Mask = mask;
            CountryCode = countryCode;
        }

        public string FormattedNumber { get; set; }
        public string RawNumber { get; set; }
        public Mask Mask { get; set; }
        public int CountryCode { get; set; }

        public override string ToString()
        {
            return "+" + CountryCode.ToString(CultureInfo.InvariantCulture) + " " + FormattedNumber;
        }

        internal static PhoneNumber FromStored(string text, int defaultCountryCode)
        {
            string t = (text ?? "").Trim();
            int code = defaultCountryCode;
            if (t.StartsWith("+"))
            {
                int end = 1;
                while (end < t.Length && char.IsDigit(t[end])) end++;
                if (end > 1 && end <= 4) code = int.Parse(t.Substring(1, end - 1), CultureInfo.InvariantCulture);
                t = t.Substring(end).Trim();
            }
            string raw = new string(t.Where(char.IsDigit).ToArray());
            Country c = PhoneManager.countries.FirstOrDefault(x => x.DialCode == code);
            return new PhoneNumber(t, raw, c == null ? null : c.DefaultMask, code);
        }
    }

    /// <summary>Countries with their dial codes and default phone masks.</summary>
    public class PhoneManager
    {
        internal static readonly Country[] countries =
        {
            new Country("United States", "US", 1, "(###) ###-####"),
            new Country("Canada", "CA", 1, "(###) ###-####"),
            new Country("United Kingdom", "GB", 44, "#### ### ####"),
            new Country("Ireland", "IE", 353, "## ### ####"),
            new Country("Germany", "DE", 49, "#### #######"),
            new Country("France", "FR", 33, "# ## ## ## ##"),
            new Country("Netherlands", "NL", 31, "## ### ####"),
            new Country("Australia", "AU", 61, "(##) #### ####"),
            new Country("New Zealand", "NZ", 64, "## ### ####"),
            new Country("South Africa", "ZA", 27, "## ### ####"),
            new Country("India", "IN", 91, "##### #####"),
            new Country("Japan", "JP", 81, "##-####-####")
        };

        readonly string culture;

        internal PhoneManager(string culture) { this.culture = culture; }

        internal static int DefaultDialCode(string culture)
        {
            try
            {
                ISO3166Country c = ISO3166.FromAlpha2(new RegionInfo(new CultureInfo(culture ?? "en-US").Name).TwoLetterISORegionName);
                if (c != null) return int.Parse(c.DialCodes[0], CultureInfo.InvariantCulture);
            }
            catch (ArgumentException) { }
            return 1;
        }

        /// <summary>The dial code of the database's country.</summary>
        public int DefaultCountryCode { get { return DefaultDialCode(culture); } }

        public Country[] GetAllCountries() { return (Country[])countries.Clone(); }

        /// <summary>The dial code of a country, or -1 for an unknown country.</summary>
        public int GetCountryCodeFromCountry(string countryName)
        {
            Country c = Find(countryName, true);
            return c == null ? -1 : c.DialCode;
        }

        /// <summary>The default mask of a country (exact name, or else the first country whose name starts so); null when unknown.</summary>
        public Mask GetDefaultMask(string countryName, bool exactMatch)
        {
            Country c = Find(countryName, exactMatch);
            return c == null ? null : c.DefaultMask;
        }

        static Country Find(string name, bool exact)
        {
            name = name ?? "";
            return countries.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? (exact || name == "" ? null : countries.FirstOrDefault(c => c.Name.StartsWith(name, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>Lays the digits into the mask.</summary>
        public string Format(string rawNumber, Mask mask)
        {
            if (mask == null) return rawNumber;
            var sb = new StringBuilder();
            string m = mask.MaskText;
            int d = 0;
            for (int i = 0; i < m.Length && d < rawNumber.Length; i++)
            {
                char ch = m[i];
                if (ch == '@') break;
                if (ch == '\\' && i + 1 < m.Length) sb.Append(m[++i]);
                else if (ch == '#' || ch == '%') sb.Append(rawNumber[d++]);
                else sb.Append(ch);
            }
            if (d < rawNumber.Length) sb.Append(rawNumber.Substring(d));
            return sb.ToString();
        }
    }

    public class ISO3166Country
    {
        internal ISO3166Country(string alpha2, string name, string[] dialCodes)
        {
            Alpha2 = alpha2;
            Name = name;
            DialCodes = dialCodes;
        }

        public string Alpha2 { get; private set; }
        public string Name { get; private set; }
        public string[] DialCodes { get; private set; }
    }

    /// <summary>Countries by their ISO 3166 two-letter codes.</summary>
    public static class ISO3166
    {
        /// <summary>The country with this two-letter code ("US"), or null.</summary>
        public static ISO3166Country FromAlpha2(string alpha2)
        {
            Country c = PhoneManager.countries.FirstOrDefault(x => string.Equals(x.Alpha2, (alpha2 ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            return c == null ? null : new ISO3166Country(c.Alpha2, c.Name, new[] { c.DialCode.ToString(CultureInfo.InvariantCulture) });
        }
    }
}
