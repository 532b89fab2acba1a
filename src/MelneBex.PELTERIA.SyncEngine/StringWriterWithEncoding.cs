/*
 * Writes into a caller-supplied StringBuilder while reporting the encoding given at construction
 * instead of StringWriter's default UTF-16.
 */
using System;
using System.IO;
using System.Text;

namespace MelneBex.PELTERIA.SyncEngine
{
    [Serializable()]
    public class StringWriterWithEncoding : StringWriter
    {
        Encoding m_encoding;

        public StringWriterWithEncoding(StringBuilder sb, Encoding encoding) : base(sb)
        {
            this.m_encoding = encoding;
        }
        /// <summary>
        /// XmlWriter and similar writers read this value to name the encoding of their output.
        /// </summary>
        public override Encoding Encoding
        {
            get { return m_encoding; }
        }
    }
}
