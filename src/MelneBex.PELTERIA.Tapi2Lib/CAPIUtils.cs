/*
 * Static helpers that move data between structures, unmanaged memory and byte arrays. RawSerialize
 * and GetSize work on a structure's marshaled layout, subarray slices a returned buffer, and
 * StringFromByteArray decodes a string field found by offset and size, stopping at the first
 * control character. Each helper frees its own unmanaged block before it returns.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Globalization;  

namespace MelneBex.PELTERIA.Tapi2Lib
{
    public class CAPIUtils
    {
        public CAPIUtils()
        {
        }

        public static byte[] RawSerialize(object anything) 
        {
            // Marshal.SizeOf sets both the size of the temporary block and the length of the
            // returned array.
            int rawsize = Marshal.SizeOf(anything);
            IntPtr buffer = Marshal.AllocHGlobal(rawsize);
            Marshal.StructureToPtr(anything, buffer, false);
            byte[] rawdatas = new byte[rawsize];
            Marshal.Copy(buffer, rawdatas, 0, rawsize);
            Marshal.FreeHGlobal(buffer);
            return rawdatas;
        }

        public static byte[] RawSerialize(object anything, int numBytes) 
        {
            // The result is numBytes long, read from the start of the block that holds the
            // marshaled object.
            IntPtr buffer = Marshal.AllocHGlobal(numBytes);
            Marshal.StructureToPtr(anything, buffer, false);
            byte[] rawdatas = new byte[numBytes];
            Marshal.Copy(buffer, rawdatas, 0, numBytes);
            Marshal.FreeHGlobal(buffer);
            return rawdatas;
        }

        public static uint GetSize(object anything) 
        {
            return (uint)Marshal.SizeOf(anything);
        }

        public static byte[] subarray(byte[] arr, int start, int len) 
        {
            // A range past the end of arr makes Marshal.Copy throw ArgumentOutOfRangeException.
            IntPtr bufferStart = Marshal.AllocHGlobal(len);
            Marshal.Copy(arr,start,bufferStart,len);
            byte[] retArr = new byte[len];
            Marshal.Copy(bufferStart, retArr, 0, len);
            Marshal.FreeHGlobal(bufferStart);
            return retArr;
        }

        public static string StringFromByteArray(byte[] arr, int offset, int len, Decoder dec) 
        {
            // An empty field, an empty buffer or a missing decoder gives null, not an empty
            // string.
            if (len == 0 || arr.Length == 0)
                return null;
            if (dec == null)
                return null;
            
            // Create the return string buffer
            StringBuilder sbRetVal = new StringBuilder(len);
            
            int ccount			=0;                      // char count
            char ch;                                     // current char

            ccount = dec.GetCharCount(arr, offset, len);
            char[] charbuf;
            charbuf = new char[ccount];
            dec.GetChars(arr, offset, len, charbuf, 0);
            
            for(int i=0;i<ccount;i++) 
            {
                ch = charbuf[i];
                // Decoding stops at the first control character, such as a terminating NUL, so the
                // characters '1','2','\0','x' give "12".
                if (System.Char.GetUnicodeCategory(ch) != UnicodeCategory.Control) 
                {
                    sbRetVal.Append(ch.ToString());
                } 
                else
                    return sbRetVal.ToString();
            }
            return sbRetVal.ToString();                     
        }

        public static string GetByteArrayToString(byte[] arr) 
        {
            int len = arr.Length;
            StringBuilder buf = new StringBuilder(len);
            for (int i=0;i<len;i++) 
            {
                // Each byte maps to the character with the same code, so 0x41 becomes 'A'; no text
                // decoding is done.
                buf.Append(Convert.ToChar(arr[i]));
            }
            return buf.ToString();
        }
    }
}
