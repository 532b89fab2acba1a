using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using MelneBex.Logging;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.ConfigurationManager.MUP;

namespace MelneBex.PELTERIA.CommunicationManager
{
	/// <summary>
	/// HTTP client of the PELTERIA server (m-ware). Every call authenticates with HTTP Basic
	/// (PELTERIA user name and password) and exchanges JSON.
	///   GET  {server}api/v2/account/login                           - login test
	///   GET  {server}api/v2/account/status                          - account status
	///   POST {server}api/v2/account/password                        - new password in (JSON newPassword)
	///   POST {server}api/v2/sync/config?connectionType=PLUGIN       - sync configuration
	///   POST {url as given}   (SyncManager: {server}/api/v2/sync/update?connectionType=PLUGIN) - data chunk
	///   POST {server}api/v2/sync/receive?connectionType=PLUGIN      - acknowledge in, updates from handheld out
	/// 401 -> AuthorizationFailedException, 402 (subscription expired) -> SubscriptionExpiredException,
	/// 403 -> ForbiddenException, any other failure -> PELTERIACommunicationException.
	/// </summary>
	public class PELTERIAHttpManager
	{
		private const string LOGIN_PATH = "api/v2/account/login";
		private const string STATUS_PATH = "api/v2/account/status";
		private const string PASSWORD_PATH = "api/v2/account/password";
		private const string CONFIG_PATH = "api/v2/sync/config?connectionType=PLUGIN";
		private const string RECEIVE_PATH = "api/v2/sync/receive?connectionType=PLUGIN";
		/// <summary>
		/// 300000 ms = 5 minutes, used both for the whole request and for each stream read or
		/// write.
		/// </summary>
		private const int TIMEOUT = 300000;

		/// <summary>
		/// Static, so one proxy applies to every instance and thread.
		/// </summary>
		private static ProxySettings m_proxySetting = null;
		private static ILogger log = LogManager.GetLogger("SyncEngine");

		public PELTERIAHttpManager()
		{
		}

		/// <summary>
		/// Proxy used for all requests; null means a direct connection.
		/// </summary>
		public static ProxySettings ProxySetting
		{
			get { return m_proxySetting; }
			set { m_proxySetting = value; }
		}

		public bool TestLoginRequest(string url, string userName, string password)
		{
			HttpStatusCode status;
			string response = SendRequest(CombineUrl(url, LOGIN_PATH), "GET", userName, password, null, out status);
			CheckStatus(status, response, userName);
			// True only if the JSON "result" is exactly "OK"; a body that is not JSON makes
			// JObject.Parse throw.
			return "OK".Equals((string)JObject.Parse(response)["result"]);
		}

		public DTOAccountStatusResponse AccountStatusRequest(string url, string userName, string password)
		{
			HttpStatusCode status;
			string response = SendRequest(CombineUrl(url, STATUS_PATH), "GET", userName, password, null, out status);
			DTOAccountStatusResponse accountStatus = new DTOAccountStatusResponse();
			accountStatus.ResponseStatus = status;
			// 404 means the account does not exist; it is checked before CheckStatus, which would
			// throw on it.
			if (status == HttpStatusCode.NotFound)
			{
				accountStatus.IsAccountExistOnServer = false;
				return accountStatus;
			}
			CheckStatus(status, response, userName);

			JObject json = JObject.Parse(response);
			accountStatus.IsAccountExistOnServer = true;
			accountStatus.PELTERIAAccountType = GlobalUtils.GetAccountType((string)json["accountType"]);
			accountStatus.PELTERIAAccountTypeName = GlobalUtils.GetAccountTypeName((string)json["accountTypeName"]);
			accountStatus.PELTERIAAccountTypeStatus = GlobalUtils.GetAccountTypeStatus((string)json["status"]);
			accountStatus.SecurityPurchased = GlobalUtils.GetSecurityPurchased((string)json["securityPurchased"]);
			accountStatus.PELTERIAPlusType = GlobalUtils.GetPELTERIAPlusType((string)json["plusType"]);
			accountStatus.IsMobileDisabled = GlobalUtils.GetIsMobileDisabled((string)json["isMobileDisabled"]);
			accountStatus.SubscriptionType = GlobalUtils.GetSubscriptionType((string)json["subscriptionType"]);
			// Exact, case-sensitive match on "API".
			accountStatus.IsApiKey = "API".Equals((string)json["subscriptionType"]);
			return accountStatus;
		}

		/// <summary>
		/// Changes the account's password on the server (the account logs in with the current one).
		/// </summary>
		public bool ChangePasswordRequest(string url, string userName, string password, string newPassword)
		{
			JObject json = new JObject();
			json["newPassword"] = newPassword;
			return PostJson(CombineUrl(url, PASSWORD_PATH), userName, password, json.ToString());
		}

		public bool SendJsonConfigDataToMWare(string url, string userName, string password, string jsonData)
		{
			return PostJson(CombineUrl(url, CONFIG_PATH), userName, password, jsonData);
		}

		public bool SendJsonDataToMWare(string url, string userName, string password, string jsonData)
		{
			// The url is used as given, without CombineUrl.
			return PostJson(url, userName, password, jsonData);
		}

		/// <summary>
		/// Sends the acknowledge of the updates received so far and returns the JSON of the pending updates.
		/// </summary>
		public string ReceiveJsonDataFromMWare(string url, string userName, string password, string jsonAcknowledge)
		{
			HttpStatusCode status;
			string response = SendRequest(CombineUrl(url, RECEIVE_PATH), "POST", userName, password, jsonAcknowledge, out status);
			CheckStatus(status, response, userName);
			return response;
		}

		private bool PostJson(string url, string userName, string password, string jsonData)
		{
			HttpStatusCode status;
			string response = SendRequest(url, "POST", userName, password, jsonData, out status);
			CheckStatus(status, response, userName);
			return "OK".Equals((string)JObject.Parse(response)["result"]);
		}

		private static string CombineUrl(string url, string path)
		{
			return url.TrimEnd('/') + "/" + path;
		}

		private string SendRequest(string url, string method, string userName, string password, string jsonData, out HttpStatusCode status)
		{
			log.Debug(String.Format("PELTERIAHttpManager: {0} {1} user {2}", method, url, userName));
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = method;
			request.Timeout = TIMEOUT;
			request.ReadWriteTimeout = TIMEOUT;
			request.Accept = "application/json";
			// The header is sent with the first request rather than after a challenge. A user name
			// holding ':' is split wrongly by the server.
			request.Headers[HttpRequestHeader.Authorization] = "Basic " +
				Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
			SetProxy(request);

			HttpWebResponse response = null;
			try
			{
				// Null jsonData sends no body, as for the GET calls.
				if (jsonData != null)
				{
					// throws EncoderFallbackException on text that is not valid UTF-16
					byte[] body = new UTF8Encoding(false, true).GetBytes(jsonData);
					request.ContentType = "application/json; charset=utf-8";
					// Byte count, not character count: "é" takes 2 bytes.
					request.ContentLength = body.Length;
					using (Stream stream = request.GetRequestStream())
						stream.Write(body, 0, body.Length);
				}
				try
				{
					// Non-2xx answers raise WebException carrying the response; taking that
					// response lets CheckStatus map the status code.
					response = (HttpWebResponse)request.GetResponse();
				}
				catch (WebException webEx)
				{
					response = webEx.Response as HttpWebResponse;
					// No response at all (name lookup, timeout, refused connection) is rethrown
					// and wrapped below.
					if (response == null)
						throw;
				}
				status = response.StatusCode;
				using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
					return reader.ReadToEnd();
			}
			catch (WebException webEx)
			{
				log.Error("PELTERIAHttpManager: " + url, webEx);
				throw new PELTERIACommunicationException(webEx.Message);
			}
			catch (IOException ioEx)
			{
				log.Error("PELTERIAHttpManager: " + url, ioEx);
				throw new PELTERIACommunicationException(ioEx.Message);
			}
			finally
			{
				// Closing returns the connection to the pool; unclosed responses can stall later
				// requests to the same host.
				if (response != null)
					response.Close();
			}
		}

		private static void SetProxy(HttpWebRequest request)
		{
			// Read once into a local so a concurrent set cannot change it between the null check
			// and its use.
			ProxySettings proxySetting = m_proxySetting;
			if (proxySetting == null)
			{
				// Null also bypasses the system default proxy.
				request.Proxy = null;
				return;
			}
			// Convert.ToInt32 throws on a non-numeric port.
			WebProxy proxy = new WebProxy(proxySetting.Address, Convert.ToInt32(proxySetting.Port));
			if (proxySetting.AuthorizationRequired)
				proxy.Credentials = new NetworkCredential(proxySetting.ProxyUserName, proxySetting.ProxyPassword.getDecryptedText());
			request.Proxy = proxy;
			if (proxySetting.ProtocolVersion == HttpProtocolVersion.V1_0)
				request.ProtocolVersion = HttpVersion.Version10;
		}

		private static void CheckStatus(HttpStatusCode status, string response, string userName)
		{
			// Any 2xx counts as success.
			if ((int)status >= 200 && (int)status < 300)
				return;

			string message = null;
			string buyUrl = "";
			// The error body may be empty or not JSON; then the fallback reads e.g. "PELTERIA
			// server answered 500 (InternalServerError)".
			try
			{
				JObject json = JObject.Parse(response);
				message = (string)json["message"];
				if (json["buyUrl"] != null)
					buyUrl = (string)json["buyUrl"];
			}
			catch (Exception)
			{
			}
			if (String.IsNullOrEmpty(message))
				message = String.Format("PELTERIA server answered {0} ({1})", (int)status, status);

			switch ((int)status)
			{
				case 401:
					throw new AuthorizationFailedException(message);
				case 402:
					throw new SubscriptionExpiredException(message, userName, buyUrl);
				case 403:
					throw new ForbiddenException(message);
				default:
					throw new PELTERIACommunicationException(message);
			}
		}
	}
}
