/*
 * Base for entities whose values are kept as strings in a Hashtable keyed by field name. The put
 * overloads remove any existing key and store a string, turning UTC DateTimes into local time
 * first; the typed getters convert back and return fallbacks for missing keys (empty string, -1,
 * false, a placeholder date). The hashtable constructor removes the "updateType" entry from the
 * table and keeps it in its own field, so it is neither a property nor counted by getSize.
 * ProcessRTFField rewrites one field in place as plain text, going through a shared static
 * RichTextBox for RTF or HtmlAgilityPack for HTML, and cuts it to a length limit with a truncation
 * message.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using HtmlAgilityPack;
using System.Text;
using MelneBex.Logging;
using MelneBex.PELTERIA.Shared;
using System.Threading;
using System.Windows.Forms;
using MelneBex.PELTERIA.Shared.Resources;

namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// Summary description for PELTERIAEntity.
	/// </summary>
	public abstract class PELTERIAEntity : DomainObject
	{
		/// <summary>
		/// Single-letter codes meant for the UpdateType property.
		/// </summary>
		public const string UPDATETYPE_New = "N";
		public const string UPDATETYPE_Modified = "M";
		public const string UPDATETYPE_UnModified = "U";
		public const string UPDATETYPE_Deleted = "D";
		public const string UPDATETYPE_Ignore = "I";		

		/// <summary>
		/// Values written through put are always strings; values added directly through Properties
		/// may be other types.
		/// </summary>
		private Hashtable m_htProperties;
		/// <summary>
		/// Empty until set, or until the hashtable constructor finds an "updateType" entry.
		/// </summary>
		private String m_updateType = "";

		protected PELTERIAEntity() 
		{
			// Each entity built this way gets its own new, empty table.
			m_htProperties = new Hashtable();
		}//constructor
		
		/// <summary>
		/// Construct a contact
		/// </summary>
		protected PELTERIAEntity(Hashtable ht) 
		{
			// Must be assigned before the extraction below, which reads through m_htProperties.
			m_htProperties = ht;
			// Moves "updateType" out of the shared table, so the caller's hashtable loses that
			// key.
			extractUpdateTypeFromHash();

		}//constructor


		/// <summary>
		/// Only the reference is read-only; callers can still add and remove entries in the table.
		/// </summary>
		[JsonIgnore]
        public Hashtable Properties
		{
			get { return m_htProperties; }

		}//properties

		[JsonIgnore]
        public String UpdateType 
		{ 
			get{return m_updateType;}
			set{ m_updateType=value;}
		}//updateType

        public override string id
		{
			// Stored as a string under "id" through the object overload of put; a null value is
			// ignored and leaves any old id in place.
			set{put("id",value);}
            get
            {
                // A missing id reads as "", never null.
                if (getString("id") == null)
                    return "";
                else
                    return getString("id");
            }
        }

        /// <summary>
        /// Json.NET calls a public ShouldSerialize method named after a property to decide whether
        /// to write that property.
        /// </summary>
        public bool ShouldSerializeid()
        {
            if (this.id == null) {
                return false;
            }
            else {
                return true;
            }
        }

        public string bbid
        {
            // Stored under "bbid" as a string.
            set { put("bbid", value); }
            get
            {
                // A missing key reads as "-1".
                if (getValue("bbid") == null)
                    return (-1).ToString();
                else
                    return getString("bbid");
            }
        }

        /// <summary>
        /// bbid is left out of JSON when it reads "-1" or "".
        /// </summary>
        public bool ShouldSerializebbid()
        {
            if (this.bbid == "-1" || this.bbid.Equals(""))
            {
                return false;
            }
            else
            {
                // Otherwise the value is given an "N" prefix and written back through the setter,
                // so serializing changes the stored value; "123" becomes "N123", while "N123" is
                // kept as it is.
                if (!bbid.StartsWith("N"))
                    bbid = "N" + bbid;
                return true;
            }
        }

        public DateTime createTime
		{ 
			// The DateTime overload of put is used, storing a local-time string.
			set{put("createTime",value);}
			get
			{
				// A missing key returns DBConstants.PLACEHOLDER_DATETIME, not a UTC conversion.
				if (getValue("createTime")==null)
					return DBConstants.PLACEHOLDER_DATETIME;
				else
                    return Convert.ToDateTime(getValue("createTime")).ToUniversalTime();
			}
		}//createTime


		public DateTime editTime
		{ 
			set{put("editTime",value);}
			get
			{
                // Same round trip as createTime. Example: setting 10:00 UTC on a UTC+2 machine
                // stores "12:00" local; reading parses it as unspecified time, which
                // ToUniversalTime treats as local, giving 10:00 UTC again, provided the same
                // culture and time zone are used for both.
                if (getValue("editTime")==null)
					return DBConstants.PLACEHOLDER_DATETIME;
				else
                    return Convert.ToDateTime(getValue("editTime")).ToUniversalTime();
			}
		}//editTime

		/// <summary>
		/// Take the update type out of the hashtable and keep it separately.
		/// </summary>
		private void extractUpdateTypeFromHash() 
		{
			//the updateType appears as a member in the Hashtable with the key "updateType"
			if (getString("updateType") != null)
			{
				// Only a non-null entry under "updateType" replaces the default empty string.
				m_updateType = (String) getString("updateType");
				// Removing the key keeps it out of getSize and out of the stored properties.
				m_htProperties.Remove("updateType");
			}

		}//extractUpdateTypeFromHash

		/// <summary>
		/// Gets the current vlaue with the given key
		/// </summary>
		/// <returns></returns>
		protected Object getValue(string key)
		{
			// A missing key and a key stored with a null value both return null.
			if (m_htProperties.ContainsKey(key))
                return m_htProperties[key];
			else
				return null;

		}//getValue

		/// <summary>
		/// Put a new key/value pair in the hashtable
		/// </summary>
		/// <param name="key"></param>
		/// <param name="oValue"></param>
		public void put(string key,Object oValue)
		{
			// A boxed DateTime goes to the DateTime overload so it gets the same local-time
			// handling; a null key or null value is silently ignored and any existing value is
			// kept.
			if (oValue is DateTime)
				put(key,(DateTime)oValue);
			else if (key!=null && oValue!=null)
			{
			
				//check and remove duplicates
				if (m_htProperties.ContainsKey(key))
					m_htProperties.Remove(key);

				// Every value is stored as its ToString form, so later reads see a string whatever
				// type was passed.
				m_htProperties.Add(key,oValue.ToString());

			}//if
		
		}//put

		public void put(string key,DateTime date)
		{
			// Only a null key is ignored; DateTime cannot be null.
			if (key!=null )
			{
			
				//check and remove duplicates
				if (m_htProperties.ContainsKey(key))
					m_htProperties.Remove(key);

				// Only UTC values are shifted to local time; Local and Unspecified values are
				// formatted as they are, using the current culture.
				m_htProperties.Add(key,(date.Kind == DateTimeKind.Utc ? date.ToLocalTime() : date).ToString());
			}//if		
		
		}//put


		public void put(string key,int iValue)
		{
			if (key!=null )
			{
			
				//check and remove duplicates
				if (m_htProperties.ContainsKey(key))
					m_htProperties.Remove(key);

				// Stored as the decimal string, so 42 becomes "42" and getInt turns it back.
				m_htProperties.Add(key,Convert.ToString(iValue));
			}//if		
		
		}//put


		/// <summary>
		/// Get a String the hashtable value
		/// </summary>
		/// <returns></returns>
		public String getString(String key)
		{
            if (m_htProperties.ContainsKey(key))
            {
                // The value must be a string; a non-string value, such as the bool stored by a
                // subclass, makes this cast throw.
                return (string)m_htProperties[key];
            }
			else
				return null;	
		
		}//getString

		/// <summary>
		/// Get an int the hashtable value
		/// </summary>
		/// <returns></returns>
		public int getInt(String key)
		{
			if (m_htProperties.ContainsKey(key))
			{
				// A non-numeric string throws here; a missing key returns -1 instead.
				return Convert.ToInt32(m_htProperties[key]);				
			}
			else
				return (-1);	
			
		}//getInt

		/// <summary>
		/// Get a boolean the hashtable value
		/// </summary>
		/// <returns></returns>
		public bool getBool(String key)
		{
			if (m_htProperties.ContainsKey(key))
			{
				 // Converts the stored value; "True" and "False" in any case work, and other text
				 // throws.
				 return Convert.ToBoolean(m_htProperties[key]);
			}
			else
				return false;	
		
		}//getBool

		/// <summary>
		/// Loops through the Hashtable giving us an estimate of its size
		/// </summary>
		/// <returns></returns>
		public virtual int getSize()
		{
			// Estimate is the sum of value lengths only; keys are not counted. Example:
			// {"id":"42","city":"Oslo"} gives 2 + 4 = 6.
			int iTotalSize = 0;
			IDictionaryEnumerator iDicEnum = Properties.GetEnumerator();
			while(iDicEnum.MoveNext())
			{
				// Null values add nothing.
				if (iDicEnum.Value != null)
					iTotalSize += iDicEnum.Value.ToString().Length;
                else
                    log.Debug("");
			}

			return iTotalSize;

		}//getSize

		/// <summary>
		/// Removes whichever key is passed, not only "bbid"; a missing key does nothing. After
		/// removing "bbid", the bbid getter reads "-1" again.
		/// </summary>
		public void resetBBID(String key)
		{
			if (m_htProperties.ContainsKey(key))
				m_htProperties.Remove(key);
		}//resetBBID

        #region RichText nested class

        /// <summary>
        /// One static logger shared by every entity instance.
        /// </summary>
        private static ILogger log = LogManager.GetLogger("SyncEngine");
        /// <summary>
        /// Static, so one RichTextBox is shared by all entities and calls; ProcessRTFField may
        /// replace it with a new instance.
        /// </summary>
        public static RichTextBox rtbText = new RichTextBox();

        /// <summary>
        /// Gets the body text of an HTML string by loading it into a WebBrowser control on a
        /// separate thread.
        /// </summary>
        private class ParseHTML
        {
            private string ReturnString;

            public ParseHTML()
            { }

            public string doParsing(string html)
            {
                Thread t = new Thread(new ParameterizedThreadStart(TParseMain));
                // The WebBrowser control needs a single-threaded apartment, so the worker thread
                // is set to STA before it starts.
                t.ApartmentState = ApartmentState.STA;
                t.Start(html);
                // Join blocks until the worker has written ReturnString, so the read below sees
                // the result.
                t.Join();

                return ReturnString;
            }

            void TParseMain(object html)
            {
                WebBrowser browser = new WebBrowser();

                // Gives the control a document before a new one is opened; OpenNew(true) then
                // replaces it, and the HTML is written into it.
                browser.DocumentText = "test";
                System.Windows.Forms.HtmlDocument doc = browser.Document.OpenNew(true);

                doc.Write((string)html);

                // Only the body's text is kept; tags are dropped.
                ReturnString = doc.Body.InnerText;
            }
        }

        private bool IsRtfFormatted(string rtfString)
        {

            if (rtfString.Contains("Jane Doe goes by JD"))
                System.Diagnostics.Debug.WriteLine("Here");

            if (rtfString == null || rtfString.Equals(""))
                return false;

            // Counts as RTF only when the text starts exactly with "{\rtf"; leading spaces make it
            // fall through to the HTML or plain-text checks.
            return rtfString.StartsWith(@"{\rtf");

        }

        /// <summary>
        /// Any '&lt;' followed by at least one non-'&gt;' character and then '&gt;' counts as HTML.
        /// Example: "a &lt;b&gt; c" is true, while "a &lt; b" and "&lt;&gt;" are false.
        /// </summary>
        public static bool IsHtmlFormatted(string inputText)
        {
            string pattern = "<[^>]+>";  // simple test for <tags>
            Regex rxPattern = new Regex(pattern);  // construct rx object
            if (rxPattern.IsMatch(inputText))  // test for pattern match
                return true; else return false;
        }

        private string ParseHtml(string html)
        {
            ILogger log = LogManager.GetLogger("DBManager");

            StringBuilder returnValue = new StringBuilder();
            string fullBody = "";

            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();

            // &lt; and &gt; are decoded first so escaped markup becomes real tags that the parser
            // below can read.
            html = Regex.Replace(html, "&lt;", "<");
            html = Regex.Replace(html, "&gt;", ">");
            // &amp; is decoded after &lt;, so "&amp;lt;" ends as the text "&lt;" rather than "<".
            html = Regex.Replace(html, "&amp;", "&");
            html = Regex.Replace(html, "&quot;", "'");
            html = Regex.Replace(html, "&rsquo;", "'");
            html = Regex.Replace(html, "&lsquo;", "'");
            html = Regex.Replace(html, "&ldquo;", "“");
            html = Regex.Replace(html, "&euro;", "€");
            html = Regex.Replace(html, "&yen;", "¥");
            html = Regex.Replace(html, "&pound;", "£");
            html = Regex.Replace(html, "&ugrave;", "ù");
            html = Regex.Replace(html, "&ucirc;", "û");
            html = Regex.Replace(html, "&uuml;", "ü");
            html = Regex.Replace(html, "&yuml;", "ÿ");
            html = Regex.Replace(html, "&agrave;", "à");
            html = Regex.Replace(html, "&acirc;", "â");
            html = Regex.Replace(html, "&aelig;", "æ");
            html = Regex.Replace(html, "&ccedil;", "ç");
            html = Regex.Replace(html, "&eacute;", "é");
            html = Regex.Replace(html, "&egrave;", "è");
            html = Regex.Replace(html, "&ecirc;", "ê");
            html = Regex.Replace(html, "&euml;", "ë");
            html = Regex.Replace(html, "&iuml;", "ï");
            html = Regex.Replace(html, "&icirc;", "î");
            html = Regex.Replace(html, "&ocirc;", "ô");
            html = Regex.Replace(html, "&oelig;", "œ");

            // Parses after decoding, so the named entities above reach the parser as literal
            // characters.
            doc.LoadHtml(html);

            HtmlNode newRoot = doc.DocumentNode;

            // Only leaf nodes are used, so text nodes (and childless elements) are taken once each
            // and not again through their parents. Example: "<p>Hi <b>there</b></p>" yields "Hi"
            // and "there" on separate lines.
            foreach (HtmlNode node in newRoot.DescendantsAndSelf())
            {
                if (!node.HasChildNodes)
                {
                    string text = node.InnerText;
                    // Nodes with empty text add no line; each kept text is trimmed and ends with a
                    // newline.
                    if (!string.IsNullOrEmpty(text))
                        returnValue.AppendLine(text.Trim());
                }
            }

            fullBody = returnValue.ToString();

            try
            {
            }
            catch (Exception e)
            {
                Console.WriteLine("exception:" + e.Message);
                log.Error("Error parsing new html: "+e.Message, e);
            }

            Console.WriteLine("after:" + html);

            return fullBody;
        }

        /// <summary>
        /// Rewrites one stored field as plain text, in place; a missing field does nothing. The
        /// limit is 2000 characters for "details" when isActivity is true, and 5000 otherwise.
        /// </summary>
        protected void ProcessRTFField(string fieldName, bool isActivity)
        {
            if (m_htProperties.ContainsKey(fieldName))
            {
                try
                {
                    // Fetched once, before the branch, because any of the three paths may need it
                    // for truncation.
                    string TruncatedMsg = ResourceMgr.getResourceString("msg.note.truncated");

                    //activity details are truncated to 2000 characters, everything else to 5000
                    int maxlength = 5000;

                    if (isActivity && fieldName.Equals("details"))
                        maxlength = 2000;
                    else
                        maxlength = 5000;

                    // The stored value must be a string; otherwise the cast throws and the outer
                    // catch handles it.
                    string rawtext = (string)m_htProperties[fieldName];
                    if (rawtext.Contains("ugrave"))
                        log.Debug("");

                    if (IsRtfFormatted(rawtext))
                    {
                        try
                        {
                            // Loading may fail when the shared box still holds earlier content.
                            rtbText.Rtf = (string)m_htProperties[fieldName];
                        }
                        catch (Exception)
                        {
                            //sometimes rtfbox holds rtf from previous contacts which causes the conversion to rtf from current rtf string to fails
                            // giving an exception. This field is set to new everytime so it wont hold any data unless a user had updated the field
                            // We need to clean the field before there is another attempt to convert the rtf.
                            rtbText = new RichTextBox();
                            // A second failure on a fresh box goes to the outer catch, leaving the
                            // field unchanged.
                            rtbText.Rtf = rawtext;
                        }

                        // A load that leaves Rtf empty is also retried once on a new box.
                        if (rtbText.Rtf == "")
                        {
                            rtbText = new RichTextBox();
                            rtbText.Rtf = rawtext;
                        }

                        // The old value is removed before the plain text is added, since
                        // Hashtable.Add rejects a duplicate key.
                        m_htProperties.Remove(fieldName);


                        if (rtbText.Text.Length == 0)
                            m_htProperties.Add(fieldName, "");

                        else if (rtbText.Text.Length <= maxlength)
                        {
                            // Text within the limit gets "(RO)" appended only when
                            // SyncRtfAsReadOnly is set.
                            if (ConfigDataValues.SyncRtfAsReadOnly)
                                m_htProperties.Add(fieldName, rtbText.Text + "(RO)");
                            else
                                m_htProperties.Add(fieldName, rtbText.Text);
                        }
                        else
                        {
                            // Over the limit, 15 characters are given up for the message and
                            // "(RO)" is always added. Example: 6000 characters at limit 5000 keep
                            // the first 4985, then the message, then "(RO)".
                            m_htProperties.Add(fieldName, rtbText.Text.Substring(0, maxlength - 15) + TruncatedMsg + "(RO)");
                        }

                        // Clears the shared box so its text does not carry over to the next call.
                        rtbText.Clear();
                    }
                    else if (IsHtmlFormatted(rawtext))
                    {
                        // HTML goes through ParseHtml, which gives one trimmed line per leaf text
                        // node.
                        string plainText = ParseHtml(rawtext);

                        m_htProperties.Remove(fieldName);

                        if (plainText.Length == 0)
                            m_htProperties.Add(fieldName, "");

                        else if (plainText.Length <= maxlength)
                            m_htProperties.Add(fieldName, plainText);
                        else
                        {
                            // Unlike the RTF path, the full limit is kept before the message and
                            // no "(RO)" is added. Example: a 2500-character activity "details"
                            // keeps 2000 characters, then the message.
                            m_htProperties.Add(fieldName, plainText.Substring(0, maxlength) + TruncatedMsg);
                        }
                    }
                    else
                    {
                        // Text that is neither RTF nor HTML is kept as it is, under the same
                        // length rules as the HTML path.
                        string plainText = rawtext;
                        m_htProperties.Remove(fieldName);

                        if (plainText.Length == 0)
                            m_htProperties.Add(fieldName, "");

                        else if (plainText.Length <= maxlength)
                            m_htProperties.Add(fieldName, plainText);
                        else
                        {
                            m_htProperties.Add(fieldName, plainText.Substring(0, maxlength) + TruncatedMsg);
                        }
                    }
                }
                catch (Exception err)
                {
                    // Errors only go to debug output; the caller is not told and the field stays
                    // as it was when the error occurred.
                    Debug.WriteLine("Error processing rtf field: " + err.Message + " ; text is: " + (string)m_htProperties[fieldName]);
                }
            }
        }

        #endregion

    }//PELTERIAEntity
}//MelneBex.PELTERIA.DomainModel
