// Stand-in for UnityEngine.Networking.UnityWebRequest and UnityWebRequestAsyncOperation: real HTTP through .NET HttpClient (proxy from HTTP_PROXY / HTTPS_PROXY); the response completes on the frame loop thread at the start of the frame after it arrived.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPOST = "POST";

		private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
		private UnityWebRequestAsyncOperation _operation;

		public UnityWebRequest() { }

		public UnityWebRequest(string url) { this.url = url; }

		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url;
			this.method = method;
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public string url { get; set; }

		public string method { get; set; } = kHttpVerbGET;

		public DownloadHandler downloadHandler { get; set; }

		public UploadHandler uploadHandler { get; set; }

		/// <summary>Seconds before the request is aborted; 0 waits as long as HttpClient's own limit.</summary>
		public int timeout { get; set; }

		public long responseCode { get; private set; }

		public string error { get; private set; }

		public bool isDone { get; private set; }

		public bool isNetworkError { get; private set; }

		public bool isHttpError { get { return responseCode >= 400; } }

		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
		}

		/// <summary>As Unity: the string is sent URL-encoded as application/x-www-form-urlencoded.</summary>
		public static UnityWebRequest Post(string uri, string postData)
		{
			byte[] data = string.IsNullOrEmpty(postData) ? null : System.Text.Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData));
			return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(data) { contentType = "application/x-www-form-urlencoded" });
		}

		/// <summary>
		/// Takes any header name at any time, and a header set after SendWebRequest is never sent,
		/// since BuildMessage has already copied the headers; Unity throws when a header is set
		/// after sending or names a header the system controls, such as Host or Content-Length.
		/// </summary>
		public void SetRequestHeader(string name, string value) { _headers[name] = value; }

		[Obsolete("Use SendWebRequest")]
		public AsyncOperation Send() { return SendWebRequest(); }

		/// <summary>Starts the request; the operation completes on the loop thread once the response (or error) has arrived.</summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
			_operation = new UnityWebRequestAsyncOperation { webRequest = this };
			HttpRequestMessage message;
			try
			{
				message = BuildMessage();
			}
			catch (Exception e)
			{
				Finish(0, null, null, "Invalid request: " + e.Message, true);
				_operation.Complete();
				return _operation;
			}
			UnityWebRequestAsyncOperation operation = _operation;
			PlayerLoop.BeginPending(operation);
			Task.Run(() => Execute(message)).ContinueWith(t =>
			{
				Action finish = t.Result;
				PlayerLoop.Post(operation, () => { finish(); operation.Complete(); });
			});
			return _operation;
		}

		/// <summary>
		/// Does nothing here, so the handlers stay as they are; Unity's Dispose frees the request's
		/// native resources and by default also disposes its download and upload handlers.
		/// </summary>
		public void Dispose() { }

		private HttpRequestMessage BuildMessage()
		{
			var message = new HttpRequestMessage(new HttpMethod(method), url);
			byte[] body = uploadHandler != null ? uploadHandler.data : null;
			if (body != null)
			{
				message.Content = new ByteArrayContent(body);
				if (!string.IsNullOrEmpty(uploadHandler.contentType)) message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
			}
			foreach (KeyValuePair<string, string> header in _headers)
			{
				if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
				{
					if (message.Content == null) continue;
					message.Content.Headers.Remove("Content-Type");
					message.Content.Headers.TryAddWithoutValidation("Content-Type", header.Value);
				}
				else
				{
					message.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			return message;
		}

		/// <summary>Runs off the loop thread; returns what sets the results, to run on the loop thread.</summary>
		private async Task<Action> Execute(HttpRequestMessage message)
		{
			using (var cancel = new CancellationTokenSource())
			{
				if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
				try
				{
					using (HttpResponseMessage response = await WebClient.Instance.SendAsync(message, HttpCompletionOption.ResponseContentRead, cancel.Token).ConfigureAwait(false))
					{
						byte[] data = await response.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
						var headers = new Dictionary<string, string>();
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) headers[h.Key] = string.Join(", ", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
						long code = (long)response.StatusCode;
						string httpError = code >= 400 ? "HTTP/1.1 " + code + " " + response.ReasonPhrase : null;
						return () => Finish(code, data, headers, httpError, false);
					}
				}
				catch (OperationCanceledException)
				{
					return () => Finish(0, null, null, "Request timeout", true);
				}
				catch (Exception e)
				{
					string text = e is HttpRequestException && e.InnerException != null ? e.InnerException.Message : e.Message;
					return () => Finish(0, null, null, "Cannot connect to destination host (" + text + ")", true);
				}
				finally
				{
					message.Dispose();
				}
			}
		}

		private void Finish(long code, byte[] data, Dictionary<string, string> headers, string errorText, bool networkError)
		{
			responseCode = code;
			error = errorText;
			isNetworkError = networkError;
			if (headers != null) responseHeaders = headers;
			if (downloadHandler != null) downloadHandler.ReceiveData(data ?? new byte[0]);
			isDone = true;
		}
	}

	/// <summary>The one HttpClient of the player. Its proxy is read from the environment at each request (HTTP_PROXY, and HTTPS_PROXY or else HTTP_PROXY for https), loopback targets included.</summary>
	internal static class WebClient
	{
		internal static readonly HttpClient Instance = Create();

		private static HttpClient Create()
		{
			var handler = new HttpClientHandler
			{
				Proxy = new EnvironmentProxy(),
				UseProxy = true,
				AllowAutoRedirect = true,
				// The server stand-in behind a loopback proxy answers https with its own
				// certificate; only then is a certificate without a trusted chain taken.
				ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) =>
					errors == System.Net.Security.SslPolicyErrors.None || EnvironmentProxy.IsLoopbackProxyFor(request.RequestUri)
			};
			return new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
		}
	}

	internal sealed class EnvironmentProxy : IWebProxy
	{
		public ICredentials Credentials { get; set; }

		private static string Setting(string name)
		{
			string value = Environment.GetEnvironmentVariable(name);
			if (string.IsNullOrEmpty(value)) value = Environment.GetEnvironmentVariable(name.ToLowerInvariant());
			return string.IsNullOrEmpty(value) ? null : value;
		}

		private static Uri ProxyFor(Uri destination)
		{
			string value = destination.Scheme == Uri.UriSchemeHttps ? Setting("HTTPS_PROXY") ?? Setting("HTTP_PROXY") : Setting("HTTP_PROXY");
			value = value ?? Setting("ALL_PROXY");
			if (value == null) return null;
			if (!value.Contains("://")) value = "http://" + value;
			string noProxy = Setting("NO_PROXY");
			if (noProxy != null)
			{
				foreach (string entry in noProxy.Split(','))
				{
					string host = entry.Trim().TrimStart('.');
					if (host.Length == 0) continue;
					if (host == "*" || destination.Host.Equals(host, StringComparison.OrdinalIgnoreCase) || destination.Host.EndsWith("." + host, StringComparison.OrdinalIgnoreCase)) return null;
				}
			}
			return Uri.TryCreate(value, UriKind.Absolute, out Uri uri) ? uri : null;
		}

		internal static bool IsLoopbackProxyFor(Uri destination)
		{
			Uri proxy = ProxyFor(destination);
			return proxy != null && (proxy.IsLoopback || (IPAddress.TryParse(proxy.Host, out IPAddress ip) && IPAddress.IsLoopback(ip)));
		}

		public Uri GetProxy(Uri destination) { return ProxyFor(destination); }

		public bool IsBypassed(Uri host) { return ProxyFor(host) == null; }
	}
}
