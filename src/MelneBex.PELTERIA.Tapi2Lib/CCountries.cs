/*
 * Builds the full list of countries TAPI knows by following a chain of single-country queries. The
 * constructor calls GetData at once. GetData starts at country ID 1; FillStruct fetches that
 * country's list structure through lineGetCountry with a growing buffer, and PopulateCountry
 * parses the first entry into a CCountry whose NextCountryID selects the next request. The chain
 * ends when NextCountryID is 0 or negative, and each GetData replaces the collection.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace MelneBex.PELTERIA.Tapi2Lib
{
    public class CCountries
    {
        /// <summary>
        /// Sequential layout of the list header with six 32-bit fields, so Marshal.SizeOf gives 24
        /// bytes and the first query offers exactly that.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class HelperStruct
        {
            internal uint TotalSize;
            internal uint NeededSize;
            internal uint UsedSize;
            internal uint NumCountries;
            internal uint CountryListSize;
            internal uint CountryListOffset;
        }

        /// <summary>
        /// Replaced as a whole by each GetData, so a reference taken earlier from CountryList keeps
        /// the older list.
        /// </summary>
        private CountryListCollection m_countries;
        private CTapi m_CTapi;

        public CCountries(CTapi tapi)
        {
            m_CTapi = tapi;
            m_countries = new CountryListCollection();
            GetData();
        }

        public CountryListCollection CountryList
        {
            get
            {
                return m_countries;
            }
        }

        internal CTapi.LineErrReturn GetData()
        {
            m_countries = new CountryListCollection();
            CTapi.LineErrReturn error = CTapi.LineErrReturn.LINEERR_STRUCTURETOOSMALL;
 
            HelperStruct lineCountryList = null;
            // Countries are fetched one at a time: if country 1 reports next ID 7 and country 7
            // reports next ID 0, the loop requests 1, then 7, and stops with two countries.
            int currentCountryID = 1;
            do
            {
                byte[] arr = null;
                // FillStruct replaces lineCountryList with a fresh header and arr with the bytes
                // of its last pass.
                FillStruct(ref lineCountryList, currentCountryID, ref arr);

                CCountry country = PopulateCountry(lineCountryList,arr);
                if (country != null)
                {
                    m_countries.Add(country);
                    currentCountryID = country.NextCountryID;
                }
            } while (currentCountryID > 0);
            return error;
        }

        private CCountry PopulateCountry(HelperStruct hStruct,byte[] arr)
        {
            CCountry crt = null;

            // The entry is read from CountryListOffset inside the returned buffer; only the first
            // entry is parsed.
            int offset = (int)hStruct.CountryListOffset;
  

            // Strings are decoded as UTF-16 little-endian, the default of UnicodeEncoding.
            UnicodeEncoding enc = new UnicodeEncoding();
            System.Text.Decoder d = enc.GetDecoder();

            LineCountryEntry c = new LineCountryEntry();

            // Eleven 32-bit fields in the platform byte order, 4 bytes apart, for a 44-byte entry:
            // ID, code and next ID, then size and offset pairs for the name and three dialing
            // rules.
            c.CountryID = BitConverter.ToInt32(arr, offset);
            offset += 4;
            c.CountryCode = BitConverter.ToInt32(arr, offset);
            offset += 4;
            c.NextCountryID = BitConverter.ToInt32(arr, offset);
            offset += 4;
            c.CountryNameSize = BitConverter.ToInt32(arr, offset);
            offset += 4;
            c.CountryNameOffset = BitConverter.ToInt32(arr, offset);
            offset += 4;
            c.SameAreaRuleSize = BitConverter.ToInt32(arr, offset);
            offset += 4;
            c.SameAreaRuleOffset = BitConverter.ToInt32(arr, offset);
            offset += 4;
            c.LongDistanceRuleSize = BitConverter.ToInt32(arr, offset);
            offset += 4;
            c.LongDistanceRuleOffset = BitConverter.ToInt32(arr, offset);
            offset += 4;
            c.InternationalRuleSize = BitConverter.ToInt32(arr, offset);
            offset += 4;
            c.InternationalRuleOffset = BitConverter.ToInt32(arr, offset);
            offset += 4;

            crt = new CCountry();

            crt.m_countryId = c.CountryID;
            crt.m_code = c.CountryCode;
            crt.m_nextCountryID = c.NextCountryID;
            // The string offsets are applied from the start of arr, which is also the start of the
            // list structure; a zero size gives null.
            crt.m_name = CAPIUtils.StringFromByteArray(arr, c.CountryNameOffset, c.CountryNameSize, d);
            crt.m_sameAreaRule = CAPIUtils.StringFromByteArray(arr, c.SameAreaRuleOffset, c.SameAreaRuleSize, d);
            crt.m_longDistanceRule = CAPIUtils.StringFromByteArray(arr, c.LongDistanceRuleOffset, c.LongDistanceRuleSize, d);
            crt.m_internationalRule = CAPIUtils.StringFromByteArray(arr, c.InternationalRuleOffset, c.InternationalRuleSize, d);

            return crt;
        }

        /// <summary>
        /// Plain holder for the parsed entry, filled by hand from the byte array rather than by
        /// marshaling.
        /// </summary>
        internal class LineCountryEntry
        {
            internal int CountryID;
            internal int CountryCode;
            internal int NextCountryID;
            internal int CountryNameSize;
            internal int CountryNameOffset;
            internal int SameAreaRuleSize;
            internal int SameAreaRuleOffset;
            internal int LongDistanceRuleSize;
            internal int LongDistanceRuleOffset;
            internal int InternationalRuleSize;
            internal int InternationalRuleOffset;
        }

        private CTapi.LineErrReturn FillStruct(ref HelperStruct hStruct, int countryId, ref byte[] totalbuffer)
        {
            CTapi.LineErrReturn lineError = CTapi.LineErrReturn.LINEERR_STRUCTURETOOSMALL;
            //create it with 0 count so we request the needed size the first time
            hStruct = new HelperStruct();

            int numBytes	= (int)1;
            
            // Figure out how big the buffer should be
            int minSize = Marshal.SizeOf(hStruct);
            int ActualNeededSize = minSize;
            int currentSize = minSize;
            bool ContinueLoop = true;
       
            IntPtr ptrHeap;
            int dwCountryID = countryId;
            int id = 131074;
            while (ContinueLoop) 
            {
                // The first pass sends TotalSize 24. If NeededSize comes back as 300, the next
                // pass allocates 300 bytes and sends TotalSize 277 + 24 - 1 = 300.
                if (ActualNeededSize - currentSize > 0)
                    numBytes = ActualNeededSize - minSize + 1;
                else
                    numBytes = 1;

                hStruct.TotalSize = (uint)(numBytes + minSize - 1);

                ptrHeap = Marshal.AllocHGlobal(ActualNeededSize);
                Marshal.StructureToPtr(hStruct, ptrHeap, true);

                lineError = CTapi.lineGetCountry(dwCountryID, id, ptrHeap); // ptrHeap receives a LineCountryList structure
                
                Marshal.PtrToStructure(ptrHeap, hStruct);
                
                currentSize = (int)hStruct.TotalSize;
                ActualNeededSize = (int)hStruct.NeededSize;
                
                // The loop repeats only on success with more data needed or on
                // LINEERR_STRUCTURETOOSMALL; the bytes of the final pass go to totalbuffer.
                ContinueLoop = !(lineError != CTapi.LineErrReturn.LINEERR_OK || ActualNeededSize <= currentSize) || lineError == CTapi.LineErrReturn.LINEERR_STRUCTURETOOSMALL;
                
                if (!ContinueLoop) 
                {
                    totalbuffer = new byte[currentSize];
                    Marshal.Copy(ptrHeap, totalbuffer, 0, currentSize);
                }
                Marshal.FreeHGlobal(ptrHeap);
            }
            return lineError;
        }
    }
}
