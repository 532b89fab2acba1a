/*
 * Shows a statistics page as plain text. The form stores a URL, a request body and a header block,
 * and sends nothing until the form loads. On load, PostForm sends the body as a POST and returns
 * the reply's HTML. PageText then turns that HTML into text lines for the read-only box and puts
 * the page title in the window caption. Any exception is logged, and its message replaces the
 * text.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using HtmlAgilityPack;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;
using MelneBex.Logging;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Shows a user's statistics page from the PELTERIA server: posts the login form data to the page's URL
	/// with the given headers and lists the text of the page it answers.
	/// </summary>
	public class UserStatisticsForm : Form
	{
		private static ILogger log = LogManager.GetLogger("MUP");

		private string m_url;
		private byte[] m_postData;
		private string m_headers;
		private TextBox tbStatistics;

		public UserStatisticsForm(string url, byte[] postData, string headers)
		{
			InitializeComponent();
			m_url = url;
			m_postData = postData;
			m_headers = headers;
		}

		private void InitializeComponent()
		{
			this.tbStatistics = new TextBox();
			this.SuspendLayout();
			this.tbStatistics.Dock = DockStyle.Fill;
			this.tbStatistics.Multiline = true;
			this.tbStatistics.Name = "tbStatistics";
			this.tbStatistics.ReadOnly = true;
			this.tbStatistics.ScrollBars = ScrollBars.Vertical;
			this.ClientSize = new System.Drawing.Size(480, 320);
			this.Controls.Add(this.tbStatistics);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.Name = "UserStatisticsForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "User statistics";
			this.Load += new EventHandler(this.OnForm_Load);
			this.ResumeLayout(false);
		}

		private void OnForm_Load(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// PostForm runs on the UI thread, so the form stays unresponsive until the whole
				// reply is read; the wait cursor marks that time.
				tbStatistics.Text = PageText(PostForm());
			}
			catch (Exception ex)
			{
				log.Error("UserStatisticsForm: " + ex.Message, ex);
				tbStatistics.Text = ex.Message;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		// The page the server answers (an error page too).
		private string PostForm()
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_url);
			request.Method = "POST";
			// Splitting on both CR and LF leaves an empty entry between each "\r\n" pair; the
			// colon check below skips it.
			foreach (string line in m_headers.Split('\r', '\n'))
			{
				int colon = line.IndexOf(':');
				// Skips lines with no colon, and lines whose name would be empty because they
				// start with one.
				if (colon <= 0) continue;
				string name = line.Substring(0, colon).Trim(), value = line.Substring(colon + 1).Trim();
				// HttpWebRequest takes Content-Type only through its ContentType property, not
				// through the Headers collection.
				if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) request.ContentType = value;
				else request.Headers[name] = value;
			}
			// The length must be set before GetRequestStream, because the body is written to the
			// request stream straight away.
			request.ContentLength = m_postData.Length;
			using (Stream body = request.GetRequestStream())
				body.Write(m_postData, 0, m_postData.Length);

			HttpWebResponse response;
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException ex)
			{
				// An HTTP error status arrives as a WebException that carries a response; that
				// error page is read like a normal one. Only failures with no response at all,
				// such as a refused connection, reach the caller's catch.
				if (ex.Response == null) throw;
				response = (HttpWebResponse)ex.Response;
			}
			using (response)
			using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
				return reader.ReadToEnd();
		}

		// One line per heading, paragraph and table row ("heading: cell").
		private string PageText(string html)
		{
			HtmlDocument doc = new HtmlDocument();
			doc.LoadHtml(html);
			HtmlNode title = doc.DocumentNode.SelectSingleNode("//title");
			if (title != null)
				this.Text = HtmlEntity.DeEntitize(title.InnerText).Trim();

			StringBuilder text = new StringBuilder();
			// The union returns headings, paragraphs and rows in document order. HtmlAgilityPack
			// returns null rather than an empty collection when nothing matches, so the page's
			// whole inner text is used instead.
			HtmlNodeCollection nodes = doc.DocumentNode.SelectNodes("//h1|//h2|//h3|//p|//tr");
			if (nodes == null)
				return HtmlEntity.DeEntitize(doc.DocumentNode.InnerText).Trim();
			foreach (HtmlNode node in nodes)
			{
				// Only direct th/td children count, joined by ": ". For example,
				// <tr><th>Contacts</th><td>12</td></tr> gives "Contacts: 12".
				if (node.Name == "tr")
				{
					string row = "";
					foreach (HtmlNode cell in node.ChildNodes)
					{
						if (cell.Name != "th" && cell.Name != "td") continue;
						row += (row.Length == 0 ? "" : ": ") + HtmlEntity.DeEntitize(cell.InnerText).Trim();
					}
					text.Append(row).Append("\r\n");
				}
				else
					text.Append(HtmlEntity.DeEntitize(node.InnerText).Trim()).Append("\r\n");
			}
			return text.ToString();
		}
	}
}
