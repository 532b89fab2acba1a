/*
 * Turns a phone string that may have a bracketed country code, such as "[49]030 1234", into Act
 * PhoneNumber data. The constructor first works out the default country code and region name from
 * the current UI culture. It then reads the bracketed code and strips formatting symbols to get
 * the raw digits. Create picks a mask from the PhoneManager's countries, and Update reuses the
 * mask already on a number. Both then lay the raw digits into that mask.
 */
using System;
using System.Text;
using System.Resources;
using System.Globalization;
using MelneBex.Logging;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.Shared;
using Act.Framework;
using Act.Framework.Phones;

namespace MelneBex.PELTERIA.DomainModel
{
	public class PhoneNumberHelper
	{
		public static readonly char[] PELTERIAFormattingSymbols = new Char [] { '(', ')' , '.', '-', ' ' };
		private static readonly ILogger log = LogManager.GetLogger("DBManager");

		private string m_rawNumber;
		private PhoneManager m_pm;
		private string m_friendlyAppName;
		private uint m_TapiVersion;
		private IntPtr m_AppHandle;
		private int m_countryCode = -1;
		private string m_defaultCountryName = "";
		private int m_defaultCountryCode = 1;

		/// <summary>
		/// The defaults must be computed first: getCountryCode falls back to m_defaultCountryCode,
		/// and getDefaultMask compares against m_defaultCountryName.
		/// </summary>
		public PhoneNumberHelper(string pelteriaPhoneNumber, PhoneManager pm)
		{
			m_pm = pm;
			m_defaultCountryCode = getDefaultCountryCode();
			m_defaultCountryName = getDefaultCountryName();
			m_countryCode = getCountryCode(pelteriaPhoneNumber);
			m_rawNumber = getRawNumber(pelteriaPhoneNumber);
		}

		public void Update(PhoneNumber pn)
		{
			pn.RawNumber = m_rawNumber;
			if(pn.Mask != null)
				pn.FormattedNumber = getFormattedNumber(pn.Mask.MaskText);
			else
				pn.FormattedNumber = pn.RawNumber;
			// A code of zero or below is replaced by the regional default.
			if(m_countryCode > 0)
				pn.CountryCode = m_countryCode;
			else
				pn.CountryCode = m_defaultCountryCode;
		}

		public PhoneNumber Create()
		{
			if(m_countryCode < 0)
				m_countryCode = m_defaultCountryCode;
			Mask mkUsed = getDefaultMask(m_pm);
			string formattedNumber;
			if(mkUsed != null)
				formattedNumber = getFormattedNumber(mkUsed.MaskText);
			else
				formattedNumber = m_rawNumber;
			PhoneNumber pn = new PhoneNumber(formattedNumber, m_rawNumber, mkUsed, m_countryCode);
			return pn;
		}

		/// <summary>
		/// Example: "[49]030" gives 49. With no brackets, IndexOf returns -1, the length becomes -1
		/// and Substring throws, so the default is kept. A value outside the Int16 range also falls
		/// back to the default.
		/// </summary>
		private int getCountryCode(string pelteriaPhoneNumber)
		{
			int countryCode = m_defaultCountryCode;
			int starIndex = pelteriaPhoneNumber.IndexOf("[");
			int endIndex = pelteriaPhoneNumber.IndexOf("]");

			try
			{
				countryCode = Convert.ToInt16(pelteriaPhoneNumber.Substring(starIndex + 1, endIndex - (starIndex + 1)));
			}
			catch(Exception ex)
			{
				log.Warn(string.Format("PhoneNumberHelper:GetCountryCode error - default country code {0} will be returned: {1}. Unsupported phone format or client version is too old.", countryCode, ex.Message));
			}
			log.Info(String.Format("Country Code found:{0}", countryCode));
			return countryCode;
		}

		/// <summary>
		/// The first dial code listed for the UI culture's region, or 1 when reading or converting
		/// it fails.
		/// </summary>
		private int getDefaultCountryCode()
		{
			string countryName = getDefaultRegion().TwoLetterISORegionName;
			ISO3166Country ct = ISO3166.FromAlpha2(countryName);
			int defaultCountryCode = 1;
			try
			{
				defaultCountryCode = System.Convert.ToInt32(ct.DialCodes.GetValue(0));
			}
			catch(Exception) {}

			return defaultCountryCode;
		}

		private string getDefaultCountryName()
		{
			RegionInfo ri = getDefaultRegion();
			return ri.DisplayName;
		}

		/// <summary>
		/// A neutral culture has no region, so it is first made specific. An empty name, as with
		/// the invariant culture, falls back to the current region.
		/// </summary>
		private RegionInfo getDefaultRegion()
		{
			CultureInfo ci = CultureInfo.CurrentUICulture;
			if(ci.IsNeutralCulture)
				ci = CultureInfo.CreateSpecificCulture(ci.Name);
			if(ci.Name.Length == 0)
				return RegionInfo.CurrentRegion;
			return new RegionInfo(ci.Name);
		}

		/// <summary>
		/// '#' and '%' each take the next raw digit, '@' stops, and a backslash makes the next '#',
		/// '%' or '\\' literal. Output ends once the digits run out. So mask "(###) ###-####" with
		/// raw "55512" gives "(555) 12", and digits beyond the mask are dropped.
		/// </summary>
		private string getFormattedNumber(string maskText)
		{
			int index = 0;
			bool bForceStop = false;
			StringBuilder sb = new StringBuilder();
			bool bIsEscaped = false;
			for(int i = 0; i < maskText.Length; i++)
			{
				if(bForceStop || index > m_rawNumber.Length - 1)
				{
					break;
				}
				switch(maskText[i])
				{
					case '@'://Stop mask text here, there are no more digits
						bForceStop = true;
						break;
					case '%'://Optional digit
						if(bIsEscaped)
							sb.Append('%');
						else
						{
							sb.Append(m_rawNumber[index]);
							index++;
						}
						bIsEscaped = false;
						break;
					case '#'://Required digit
						if(bIsEscaped)
							sb.Append('#');
						else
						{
							sb.Append(m_rawNumber[index]);
							index++;
						}
						bIsEscaped = false;
						break;
					case '\\':
						if(bIsEscaped)
						{
							sb.Append('\\');
							bIsEscaped = false;
						}
						else
						{
							// A backslash as the last mask character has nothing to escape and is
							// emitted as '%'.
							if(i == maskText.Length - 1)
							{
								sb.Append('%');
								bIsEscaped = false;
							}
							else
								bIsEscaped = true;
						}
						break;
					default:
						sb.Append(maskText[i]);
						bIsEscaped = false;
						break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// The first country whose dialling code equals m_countryCode decides the result. Its own
		/// default mask is used, except when the code is the regional default; then the default
		/// region's mask is used. No match gives null.
		/// </summary>
		private Mask getDefaultMask(PhoneManager pm)
		{
			Mask mkUsed = null;
			int cc = -1;
			Country [] countries = pm.GetAllCountries();
			log.Debug("Default country name: " + m_defaultCountryName);
			foreach(Country country in countries)
			{
				cc = pm.GetCountryCodeFromCountry(country.Name);
				#region First attempt: Search for a default mask that matches best the user handheld country
				if(m_countryCode == cc && country.Name.Equals(m_defaultCountryName))
				{
					mkUsed = pm.GetDefaultMask(country.Name, true);
					return mkUsed;
				}
				#endregion

				#region Second attempt: Search for a default mask that matches best the phone area code (most likely modem dial area code)
				if(m_countryCode == cc && m_countryCode == m_defaultCountryCode)
				{
					mkUsed = pm.GetDefaultMask(m_defaultCountryName, true);
					return mkUsed;
				}
				#endregion

				#region Third attempt: Search for the first default mask for the fetched phone country code
				if(m_countryCode == cc)
				{
					mkUsed = pm.GetDefaultMask(country.Name, true);
					return mkUsed;
				}
				#endregion
			}
			return mkUsed;
		}

		/// <summary>
		/// Keeps every character after the first ']', or all characters when there is none, minus
		/// the formatting symbols. Example: "[1](555) 123-4567" gives "5551234567". Letters and '+'
		/// are kept.
		/// </summary>
		private string getRawNumber(string pelteriaPhoneNumber)
		{
			int index = pelteriaPhoneNumber.IndexOf("]");
			StringBuilder sb = new StringBuilder();
			try
			{
				for(int i = index + 1; i < pelteriaPhoneNumber.Length; i++)
				{
					string s = pelteriaPhoneNumber.Substring(i, 1);
					if(s.IndexOfAny(PELTERIAFormattingSymbols) == -1)
						sb.Append(s);
				}
				return sb.ToString();
			}
			catch(Exception ex)
			{
				log.Warn("PhoneNumberHelper:getRawNumber error - " + ex.Message);
			}
			return pelteriaPhoneNumber;
		}
	}

	
}
