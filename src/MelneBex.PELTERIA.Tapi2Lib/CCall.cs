/*
 * Represents one TAPI call and caches everything lineGetCallInfo reports about it. GetCallInfo
 * grows an unmanaged buffer until the call information fits. FillCallInfo then records the line
 * handle, finds the matching CLine in the owning CTapi's Lines to pick a text decoder, and copies
 * the numeric fields, the party ID strings and the raw byte fields into properties. The properties
 * have public setters, so a later GetCallInfo overwrites whatever callers stored. Until a
 * successful GetCallInfo, hLine is zero and the other cached fields hold their defaults unless set
 * through their properties.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MelneBex.PELTERIA.Tapi2Lib
{
	public class CCall
    {
        /// <summary>
        /// Owning TAPI object; it supplies the application handle and the Lines array that GetLine
        /// searches.
        /// </summary>
        private CTapi m_CTapi;

        /// <summary>
        /// Call handle given at construction and used for every lineGetCallInfo request.
        /// </summary>
        private IntPtr m_hCall;
        /// <summary>
        /// Line handle copied from the last decoded call information; GetLine uses it to find the
        /// owning CLine, and it is zero until then.
        /// </summary>
        private IntPtr m_hLine;

        private uint m_LineDeviceID;
        private uint m_AddressID;
        /// <summary>
        /// Identifiers copied from dwCallID and dwRelatedCallID of the last decoded call
        /// information.
        /// </summary>
        private uint m_CallID;
        private uint m_RelatedCallID;

        private CTapi.LineCallParamFlags m_CallParamFlags;
        private CTapi.LineCallState m_CallStates;  
        /// <summary>
        /// Dial parameters structure copied as a whole from the call information.
        /// </summary>
        private CTapi.linedialparams m_DialParams;
        private CTapi.LineCallOrigin m_Origin;
        private CTapi.LineCallReason m_Reason;
        /// <summary>
        /// Typed as a call reason but filled from dwCompletionID, and only when Reason is
        /// LINECALLREASON_CALLCOMPLETION; otherwise it keeps its earlier value.
        /// </summary>
        private CTapi.LineCallReason m_CompletionID;
        /// <summary>
        /// Owner and monitor counts are snapshots taken at the last GetCallInfo, not kept current.
        /// </summary>
        private uint m_NumOwners;
        private uint m_NumMonitors;
        private uint m_Trunk;

        /// <summary>
        /// Each party (caller, called, connected, redirection, redirecting) has a flags field plus
        /// a number and a name decoded from the call information buffer; a zero-size field leaves
        /// the string null.
        /// </summary>
        private CTapi.LineCallPartyID m_CallerIDFlags;
        private string m_CallerID;
        private string m_CallerIDName;
        private CTapi.LineCallPartyID m_CalledIDFlags;
        private string m_CalledID;
        private string m_CalledIDName;
        private CTapi.LineCallPartyID m_ConnectedIDFlags;
        private string m_ConnectedID;
        private string m_ConnectedIDName;
        private CTapi.LineCallPartyID m_RedirectionIDFlags;
        private string m_RedirectionID;
        private string m_RedirectionIDName;
        private CTapi.LineCallPartyID m_RedirectingIDFlags;
        private string m_RedirectingID;
        private string m_RedirectingIDName;
        /// <summary>
        /// Further strings from the call information, decoded the same way as the party IDs.
        /// </summary>
        private string m_AppName;
        private string m_DisplayableAddress;
        private string m_CalledParty;
        private string m_Comment;

        /// <summary>
        /// Raw byte fields copied without decoding, so binary content such as embedded zeros is
        /// kept.
        /// </summary>
        private byte[] m_Display;
        private byte[] m_UserUserInfo;
        private byte[] m_DevSpecific;

        /// <summary>
        /// Only stores the TAPI owner and the handle; no TAPI call happens until GetCallInfo.
        /// </summary>
        public CCall(CTapi tapi,IntPtr hCall) 
        {
            m_CTapi = tapi;
            m_hCall = hCall;
            m_hLine = IntPtr.Zero;
        }

        public IntPtr hCall
        {
            get
            {
                return m_hCall;
            }
        }

        private IntPtr hTapi
        {
            get
            {
                return m_CTapi.hTapi;
            }
        }

        /// <summary>
        /// Read-only; it is set only by FillCallInfo from the call information.
        /// </summary>
        public IntPtr hLine
        {
            get
            {
                return m_hLine;
            }
        }

        public uint LineDeviceID
        {
            get
            {
                return m_LineDeviceID;
            }
            // These setters change only the cached copies; nothing is sent to TAPI.
            set
            {
                m_LineDeviceID = value;
            }
        }

        public uint AddressID
        {
            get
            {
                return m_AddressID;
            }
            set
            {
                m_AddressID = value;
            }
        }

        public uint CallID
        {
            get
            {
                return m_CallID;
            }
            set
            {
                m_CallID = value;
            }
        }

        public uint RelatedCallID
        {
            get
            {
                return m_RelatedCallID;
            }
            set
            {
                m_RelatedCallID = value;
            }
        }

        public CTapi.LineCallParamFlags CallParamFlags
        {
            get
            {
                return m_CallParamFlags;
            }
            set
            {
                m_CallParamFlags = value;
            }
        }

        public CTapi.LineCallState CallStates
        {
            get
            {
                return m_CallStates;
            }
            set
            {
                m_CallStates = value;
            }
        }

        public CTapi.linedialparams DialParams
        {
            get
            {
                return m_DialParams;
            }
            set
            {
                m_DialParams = value;
            }
        }

        public CTapi.LineCallOrigin Origin
        {
            get
            {
                return m_Origin;
            }
            set
            {
                m_Origin = value;
            }
        }

        public CTapi.LineCallReason Reason
        {
            get
            {
                return m_Reason;
            }
            set
            {
                m_Reason = value;
            }
        }

        public CTapi.LineCallReason CompletionID
        {
            get
            {
                return m_CompletionID;
            }
            set
            {
                m_CompletionID = value;
            }
        }

        public uint NumOwners
        {
            get
            {
                return m_NumOwners;
            }
            set
            {
                m_NumOwners = value;
            }
        }

        public uint NumMonitors
        {
            get
            {
                return m_NumMonitors;
            }
            set
            {
                m_NumMonitors = value;
            }
        }

        public uint Trunk
        {
            get
            {
                return m_Trunk;
            }
            set
            {
                m_Trunk = value;
            }
        }

        public CTapi.LineCallPartyID CallerIDFlags
        {
            get
            {
                return m_CallerIDFlags;
            }
            set
            {
                m_CallerIDFlags = value;
            }
        }

        public string CallerID
        {
            get
            {
                return m_CallerID;
            }
            set
            {
                m_CallerID = value;
            }
        }

        public string CallerIDName
        {
            get
            {
                return m_CallerIDName;
            }
            set
            {
                m_CallerIDName = value;
            }
        }

        public CTapi.LineCallPartyID CalledIDFlags
        {
            get
            {
                return m_CalledIDFlags;
            }
            set
            {
                m_CalledIDFlags = value;
            }
        }

        public string CalledID
        {
            get
            {
                return m_CalledID;
            }
            set
            {
                m_CalledID = value;
            }
        }

        public string CalledIDName
        {
            get
            {
                return m_CalledIDName;
            }
            set
            {
                m_CalledIDName = value;
            }
        }

        public CTapi.LineCallPartyID ConnectedIDFlags
        {
            get
            {
                return m_ConnectedIDFlags;
            }
            set
            {
                m_ConnectedIDFlags = value;
            }
        }

        public string ConnectedID
        {
            get
            {
                return m_ConnectedID;
            }
            set
            {
                m_ConnectedID = value;
            }
        }

        public string ConnectedIDName
        {
            get
            {
                return m_ConnectedIDName;
            }
            set
            {
                m_ConnectedIDName = value;
            }
        }

        public CTapi.LineCallPartyID RedirectionIDFlags
        {
            get
            {
                return m_RedirectionIDFlags;
            }
            set
            {
                m_RedirectionIDFlags = value;
            }
        }

        public string RedirectionID
        {
            get
            {
                return m_RedirectionID;
            }
            set
            {
                m_RedirectionID = value;
            }
        }

        public string RedirectionIDName
        {
            get
            {
                return m_RedirectionIDName;
            }
            set
            {
                m_RedirectionIDName = value;
            }
        }

        public CTapi.LineCallPartyID RedirectingIDFlags
        {
            get
            {
                return m_RedirectingIDFlags;
            }
            set
            {
                m_RedirectingIDFlags = value;
            }
        }

        public string RedirectingID
        {
            get
            {
                return m_RedirectingID;
            }
            set
            {
                m_RedirectingID = value;
            }
        }

        public string RedirectingIDName
        {
            get
            {
                return m_RedirectingIDName;
            }
            set
            {
                m_RedirectingIDName = value;
            }
        }

        public string AppName
        {
            get
            {
                return m_AppName;
            }
            set
            {
                m_AppName = value;
            }
        }

        public string DisplayableAddress
        {
            get
            {
                return m_DisplayableAddress;
            }
            set
            {
                m_DisplayableAddress = value;
            }
        }

        public string CalledParty
        {
            get
            {
                return m_CalledParty;
            }
            set
            {
                m_CalledParty = value;
            }
        }

        public string Comment
        {
            get
            {
                return m_Comment;
            }
            set
            {
                m_Comment = value;
            }
        }

        public byte[] Display
        {
            get
            {
                return m_Display;
            }
            set
            {
                m_Display = value;
            }
        }

        public byte[] UserUserInfo
        {
            get
            {
                return m_UserUserInfo;
            }
            set
            {
                m_UserUserInfo = value;
            }
        }

        public byte[] DevSpecific
        {
            get
            {
                return m_DevSpecific;
            }
            set
            {
                m_DevSpecific = value;
            }
        }

        /// <summary>
        /// Returns the TAPI result code of the last lineGetCallInfo pass. The cache is refreshed
        /// only when that code is LINEERR_OK, and whether FillCallInfo succeeded is not reflected
        /// in the return value.
        /// </summary>
        public CTapi.LineErrReturn GetCallInfo()
        {
            CTapi.linecallinfo c = new CTapi.linecallinfo();
            
            int numBytes = (int)1;
            
            // Figure out how big the buffer should be
            int minSize = Marshal.SizeOf(c);
            // Both sizes start at the fixed structure size, so the first pass asks for no extra
            // room.
            int ActualNeededSize = minSize;
            int currentSize = minSize;
            bool ContinueLoop = true;
        
            IntPtr ptrHeap;
            
            // Loop until we get all the information
            byte[] buffer=null;
            // The loop always runs at least once and overwrites this starting value.
            CTapi.LineErrReturn lineError = CTapi.LineErrReturn.LINEERR_STRUCTURETOOSMALL;
            // The first pass offers only the fixed structure size. After TAPI reports
            // dwNeededSize, the next pass allocates that many bytes and sets dwTotalSize to match:
            // with a fixed size of 300 and a needed size of 420, numBytes becomes 121 and
            // dwTotalSize becomes 121 + 300 - 1 = 420.
            while (ContinueLoop) 
            {
                if (ActualNeededSize - currentSize > 0)
                    numBytes = ActualNeededSize - minSize + 1;
                else
                    numBytes = 1;

                c.dwTotalSize = (uint)(numBytes + minSize - 1);

                // The allocation follows the last reported need, which on the first pass is the
                // fixed size.
                ptrHeap = Marshal.AllocHGlobal(ActualNeededSize);
                Marshal.StructureToPtr(c, ptrHeap, true);
                
                // TAPI writes the fixed fields and any variable data into the block.
                lineError = CTapi.lineGetCallInfo(hCall, ptrHeap);
                
                // PtrToStructure reads back into the existing object c, so after each pass its
                // dwTotalSize and dwNeededSize hold the latest TAPI answer for the comparison
                // below.
                Marshal.PtrToStructure(ptrHeap, c);
                
                currentSize = (int)c.dwTotalSize;
                ActualNeededSize = (int)c.dwNeededSize;
                
                // The loop repeats when the call succeeded but dwNeededSize exceeds dwTotalSize,
                // or when TAPI returned LINEERR_STRUCTURETOOSMALL; other errors stop it at once.
                ContinueLoop = !(lineError != CTapi.LineErrReturn.LINEERR_OK || ActualNeededSize <= currentSize) || lineError == CTapi.LineErrReturn.LINEERR_STRUCTURETOOSMALL;
                // Buffer is ok, copy it to the byte array buffer
                if (!ContinueLoop) 
                {
                    // Copies dwTotalSize bytes from the start of the structure, so each offset
                    // field in c indexes straight into buffer.
                    buffer = new byte[currentSize];
                    Marshal.Copy(ptrHeap, buffer, 0, currentSize);
                }
                Marshal.FreeHGlobal(ptrHeap);
            }

            // Only a successful result is decoded; buffer is also filled after other errors but is
            // not used then.
            if (lineError == CTapi.LineErrReturn.LINEERR_OK) 
            {
                FillCallInfo(c, buffer);
            }
            return lineError;
        }

        /// <summary>
        /// Linear search of the owning CTapi's Lines for the entry whose hLine equals this call's
        /// hLine; returns null when none matches.
        /// </summary>
        public CLine GetLine()
        {
            int OpenLines = 0;
            CLine cline;
            
            // Lines is read on every call, so a line added after this call object was created is
            // found too.
            for (OpenLines = 0; OpenLines < m_CTapi.Lines.Length; OpenLines++) 
            {
                cline = m_CTapi.Lines[OpenLines];
                if ((IntPtr)cline.hLine == hLine) 
                    return cline;
            }
            return null;
        }

        /// <summary>
        /// Builds a multi-line text summary from the cached properties. Null strings print as empty
        /// text, and the DevSpecific length line appears only when that array is set.
        /// </summary>
        public string GetCallInfoString()
        {
            StringBuilder finfo = new StringBuilder(600);
            finfo.Append("Device ID: " + LineDeviceID + Environment.NewLine);
            finfo.Append("Address ID: " + AddressID + Environment.NewLine);
            finfo.Append("CALL ID: " + CallID + Environment.NewLine);
            finfo.Append("Trunk: " + Trunk + Environment.NewLine);
            finfo.Append("Caller ID: " + CallerID + Environment.NewLine);
            finfo.Append("Caller ID Name: " + CallerIDName + Environment.NewLine);
            finfo.Append("Called ID: " + CalledID + Environment.NewLine);
            finfo.Append("Called ID Name: " + CalledIDName + Environment.NewLine);
            finfo.Append("Called ID: " + CalledID + Environment.NewLine);
            finfo.Append("Called ID Name: " + CalledIDName + Environment.NewLine);
            finfo.Append("Connected ID: " + ConnectedID + Environment.NewLine);
            finfo.Append("Connected ID Name: " + ConnectedIDName + Environment.NewLine);
            finfo.Append("Redirection ID: " + RedirectionID + Environment.NewLine);
            finfo.Append("Redirection ID Name: " + RedirectionIDName + Environment.NewLine);
            finfo.Append("Redirecting ID: " + RedirectingID + Environment.NewLine);
            finfo.Append("Redirecting ID Name: " + RedirectingIDName + Environment.NewLine);
            finfo.Append("App Name: " + AppName + Environment.NewLine);
            finfo.Append("Called Party: " + CalledParty + Environment.NewLine);
            finfo.Append("Displayable Address: " + DisplayableAddress + Environment.NewLine);
            finfo.Append("Comment: " + Comment + Environment.NewLine);
            if (DevSpecific != null)
                finfo.Append("Length of Dev Specific: " + DevSpecific.Length + Environment.NewLine);
            return finfo.ToString();
        }

        /// <summary>
        /// Copies the decoded structure and its raw buffer into the properties. Fields are assigned
        /// one by one, so an exception partway through leaves the earlier ones updated and the rest
        /// unchanged.
        /// </summary>
        private bool FillCallInfo(CTapi.linecallinfo callinfo, byte[] buffer) 
        {
            try 
            {
                // hLine must be stored before GetLine runs, because GetLine matches on it to find
                // the line whose StringFormat picks the decoder.
                m_hLine = callinfo.hLine;
                CLine CurrentCLine = GetLine();

                System.Text.Decoder d = null;
                // If no line matches, CurrentCLine is null and this throws; the catch then shows a
                // message box and returns false with only hLine updated.
                CTapi.StringFormat format = CurrentCLine.StringFormat;
                d = CTapi.GetDecoder(format);
                LineDeviceID = callinfo.dwLineDeviceID;
                AddressID = callinfo.dwAddressID;

                CallID = callinfo.dwCallID;
                RelatedCallID = callinfo.dwRelatedCallID;
                // Raw DWORD values are cast to the enum types without range checks.
                CallParamFlags = (CTapi.LineCallParamFlags)callinfo.dwCallParamFlags;
                CallStates = (CTapi.LineCallState)callinfo.dwCallStates;
                DialParams = callinfo.DialParams;
                Origin = (CTapi.LineCallOrigin)callinfo.dwOrigin;
                Reason = (CTapi.LineCallReason)callinfo.dwReason;
                // For any reason other than call completion, CompletionID keeps its previous
                // value, which is 0 on a fresh object.
                if (Reason == CTapi.LineCallReason.LINECALLREASON_CALLCOMPLETION) 
                {
                    CompletionID = (CTapi.LineCallReason)callinfo.dwCompletionID;
                }
                NumOwners = callinfo.dwNumOwners;
                NumMonitors = callinfo.dwNumMonitors;
                Trunk = callinfo.dwTrunk;
                CallerIDFlags = (CTapi.LineCallPartyID)callinfo.dwCallerIDFlags;
                // Each string comes from its offset and size in buffer, all through the one
                // decoder. A zero size yields null, and decoding stops at the first control
                // character.
                CallerID = CAPIUtils.StringFromByteArray(buffer, (int)callinfo.dwCallerIDOffset, (int)callinfo.dwCallerIDSize, d);
                CallerIDName = CAPIUtils.StringFromByteArray(buffer, (int)callinfo.dwCallerIDNameOffset, (int)callinfo.dwCallerIDNameSize, d);
                CalledIDFlags = (CTapi.LineCallPartyID)callinfo.dwCalledIDFlags;
                CalledID = CAPIUtils.StringFromByteArray(buffer, (int)callinfo.dwCalledIDOffset, (int)callinfo.dwCalledIDSize, d);
                CalledIDName = CAPIUtils.StringFromByteArray(buffer, (int)callinfo.dwCalledIDNameOffset, (int)callinfo.dwCalledIDNameSize, d);
                ConnectedIDFlags = (CTapi.LineCallPartyID)callinfo.dwConnectedIDFlags;
                ConnectedID = CAPIUtils.StringFromByteArray(buffer, (int)callinfo.dwConnectedIDOffset, (int)callinfo.dwConnectedIDSize, d);
                ConnectedIDName = CAPIUtils.StringFromByteArray(buffer, (int)callinfo.dwConnectedIDNameOffset, (int)callinfo.dwConnectedIDNameSize, d);
                RedirectionIDFlags = (CTapi.LineCallPartyID)callinfo.dwRedirectionIDFlags;
                RedirectionID = CAPIUtils.StringFromByteArray(buffer, (int)callinfo.dwRedirectionIDOffset, (int)callinfo.dwRedirectionIDSize, d);
                RedirectionIDName = CAPIUtils.StringFromByteArray(buffer, (int)callinfo.dwRedirectionIDNameOffset, (int)callinfo.dwRedirectionIDNameSize, d);
                RedirectingIDFlags = (CTapi.LineCallPartyID)callinfo.dwRedirectingIDFlags;
                RedirectingID = CAPIUtils.StringFromByteArray(buffer, (int)callinfo.dwRedirectingIDOffset, (int)callinfo.dwRedirectingIDSize, d);
                RedirectingIDName = CAPIUtils.StringFromByteArray(buffer, (int)callinfo.dwRedirectingIDNameOffset, (int)callinfo.dwRedirectingIDNameSize, d);
                AppName = CAPIUtils.StringFromByteArray(buffer, (int)callinfo.dwAppNameOffset, (int)callinfo.dwAppNameSize, d);
                DisplayableAddress = CAPIUtils.StringFromByteArray(buffer, (int)callinfo.dwDisplayableAddressOffset, (int)callinfo.dwDisplayableAddressSize, d);
                CalledParty = CAPIUtils.StringFromByteArray(buffer, (int)callinfo.dwCalledPartyOffset, (int)callinfo.dwCalledPartySize, d);
                Comment = CAPIUtils.StringFromByteArray(buffer, (int)callinfo.dwCommentOffset, (int)callinfo.dwCommentSize, d);

                // Display, user-user info and device-specific data stay as raw bytes; an offset
                // and size that run past buffer throw and end the fill.
                Display = CAPIUtils.subarray(buffer, (int)callinfo.dwDisplayOffset, (int)callinfo.dwDisplaySize);
                UserUserInfo = CAPIUtils.subarray(buffer, (int)callinfo.dwUserUserInfoOffset, (int)callinfo.dwUserUserInfoSize);
                DevSpecific = CAPIUtils.subarray(buffer, (int)callinfo.dwDevSpecificOffset, (int)callinfo.dwDevSpecificSize);

                return true;
            } 
            catch (Exception ex) 
            {
                // MessageBox.Show is modal, so this blocks the calling thread until the user
                // dismisses it.
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return false;
            }
        }

    }
}
