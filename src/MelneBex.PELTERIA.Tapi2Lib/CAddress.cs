/*
 * Holds the capabilities of one address on a TAPI line and loads them on request. GetAddrCaps asks
 * lineGetAddressCaps for the caps and grows an unmanaged buffer until the reported needed size
 * fits. FillAddressCaps then decodes the address string with the decoder chosen by the owning
 * line's StringFormat and copies the call state flags. The owning CLine supplies the device ID,
 * the TAPI handle and the negotiated version, and AddressValid becomes false when decoding fails.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MelneBex.PELTERIA.Tapi2Lib 
{
    public class CAddress
    {
        private uint						m_AddressID;
        private CLine                       m_CLine;
        /// <summary>
        /// Extension version passed to lineGetAddressCaps; it is 0 unless the three-argument
        /// constructor sets it.
        /// </summary>
        protected internal uint m_ExtVersion;

        private string						m_Address;
        private CTapi.LineCallInfoState		m_CallInfoStates;
        private CTapi.LineCallState			m_CallStates;
        private bool						m_AddressValid;

        public CAddress(CLine Line, uint AddressID)
        {
            this.m_CLine = Line;
            this.m_AddressID = AddressID;
            this.m_ExtVersion = 0;

            // Starts true and becomes false when FillAddressCaps throws while reading the returned
            // buffer, or when a caller sets it.
            this.m_AddressValid = true;
        }

        public CAddress(CLine Line, uint AddressID, uint ExtVersion) : this(Line, AddressID)
        {
            this.m_ExtVersion = ExtVersion;
        }

        public uint LineDeviceID
        {
            get
            {
                return m_CLine.DeviceID;
            }
        }

        public uint AddressID
        {
            get
            {
                return m_AddressID;
            }
        }

        public string Address
        {
            get
            {
                return m_Address;
            }
        }

        public CTapi.LineCallInfoState CallInfoStates
        {
            get
            {
                return m_CallInfoStates;
            }
        }

        public CTapi.LineCallState CallStates
        {
            get
            {
                return m_CallStates;
            }
        }

        public bool AddressValid
        {
            get
            {
                return m_AddressValid;
            }
            set
            {
                m_AddressValid = value;
            }
        }

        public uint ExtVersion
        {
            get
            {
                return m_ExtVersion;
            }
        }

        private IntPtr hTapi
        {
            get
            {
                return m_CLine.hTapi;
            }
        }

        public CTapi.LineErrReturn GetAddrCaps()
        {
            CTapi.lineaddresscaps l = new CTapi.lineaddresscaps();
            
            int numBytes	= (int)1;
            l.dwLineDeviceID = LineDeviceID;
            
            // Figure out how big the buffer should be
            int minSize = Marshal.SizeOf(l);
            int ActualNeededSize = minSize;
            int currentSize = minSize;
            bool ContinueLoop = true;
        
            IntPtr ptrHeap = IntPtr.Zero;
            
            // Loop until we get all the information
            byte[] buffer=null;
            CTapi.LineErrReturn lineError = CTapi.LineErrReturn.LINEERR_STRUCTURETOOSMALL;
            // Each pass writes dwTotalSize into the block and calls TAPI, which fills in
            // dwNeededSize. The first pass offers only the fixed size. If TAPI needs more, the
            // next pass allocates that size and sets dwTotalSize to it: with a fixed size of 100
            // and a needed size of 160, numBytes is 61 and dwTotalSize is 61 + 100 - 1 = 160.
            while (ContinueLoop) 
            {
                if (ActualNeededSize - currentSize > 0)
                    numBytes = ActualNeededSize - minSize + 1;
                else
                    numBytes = 1;

                l.dwTotalSize = (uint)(numBytes + minSize - 1);

                l.dwLineDeviceID = LineDeviceID;
                
                ptrHeap = Marshal.AllocHGlobal(ActualNeededSize);
                Marshal.StructureToPtr(l, ptrHeap, true);
                
                lineError = CTapi.lineGetAddressCaps(hTapi, LineDeviceID, AddressID, m_CLine.TapiNegotiatedVer, m_ExtVersion, ptrHeap);
                
                Marshal.PtrToStructure(ptrHeap, l);
                
                currentSize = (int)l.dwTotalSize;
                ActualNeededSize = (int)l.dwNeededSize;
                
                // The loop repeats when the call succeeded but needs more room than it was given,
                // or when TAPI returned LINEERR_STRUCTURETOOSMALL; any other error ends it.
                ContinueLoop = !(lineError != CTapi.LineErrReturn.LINEERR_OK || ActualNeededSize <= currentSize) || lineError == CTapi.LineErrReturn.LINEERR_STRUCTURETOOSMALL;
                // Buffer is ok, copy it to the byte array buffer
                if (!ContinueLoop) 
                {
                    // The copy starts at the structure's first byte, so the offset fields TAPI
                    // returned index straight into buffer.
                    buffer = new byte[currentSize];
                    Marshal.Copy(ptrHeap, buffer, 0, currentSize);
                }
                Marshal.FreeHGlobal(ptrHeap);
            }

            if (lineError == CTapi.LineErrReturn.LINEERR_OK) 
            {
                // Only a successful call is decoded; on failure the cached Address and state
                // fields keep their earlier values.
                if (!FillAddressCaps(l, buffer)) 
                {
                    this.m_AddressValid = false;
                }
            }
            return lineError;
        }

        public string GetAddressInfoString()
        {
            StringBuilder finfo = new StringBuilder(600);
            finfo.Append("Device ID: " + m_CLine.DeviceID + Environment.NewLine);
            finfo.Append("Address ID: " + AddressID + Environment.NewLine);
            finfo.Append("Address: " + Address + Environment.NewLine);
            finfo.Append("Call Info States: " + CallInfoStates + Environment.NewLine);
            finfo.Append("Call States: " + CallStates + Environment.NewLine);
            return finfo.ToString();
        }

        private bool FillAddressCaps(CTapi.lineaddresscaps addrcaps, byte[] buffer) 
        {
            try 
            {
                System.Text.Decoder d = null;
                CTapi.StringFormat format = m_CLine.StringFormat;
                d = CTapi.GetDecoder(format);
                // A zero address size gives a null Address.
                m_Address = CAPIUtils.StringFromByteArray(buffer, (int)addrcaps.dwAddressOffset, (int)addrcaps.dwAddressSize, d);
                m_CallInfoStates = addrcaps.dwCallInfoStates;
                m_CallStates = addrcaps.dwCallStates;
                return true;
            } 
            catch (Exception) 
            {
                return false;
            }
        }


    }
}
