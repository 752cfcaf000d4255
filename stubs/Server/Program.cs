// Stand-in for the game's server: a loopback HTTP program that answers each backend call's path with a plain JSON body made from the request, and confirms no purchase.
// Usage: BackendServer [port]  (or BACKEND_SERVER_PORT; default 8085). Point the player at it with HTTP_PROXY=http://127.0.0.1:PORT (https is tunnelled with CONNECT and answered with a self-signed certificate).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace BackendServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8085;
			if (args.Length > 1) Game.StatePath = args[1];
			string setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("BACKEND_SERVER_PORT");
			if (!string.IsNullOrEmpty(setting) && !int.TryParse(setting, out port))
			{
				Console.Error.WriteLine("usage: BackendServer [port [state-file]]");
				return 2;
			}
			Console.WriteLine("backend stand-in listening on 127.0.0.1:" + Listen(port));
			Console.Out.Flush();
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
			return 0;
		}

		/// <summary>The game state of the server last started in this process (a test's handle to end the week).</summary>
		public static Game Current;

		/// <summary>Starts answering on 127.0.0.1 (port 0 takes a free one) in the background; returns the port.</summary>
		public static int Listen(int port)
		{
			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			var game = new Game();
			Current = game;
			X509Certificate2 certificate = Certificates.Create();
			Task.Run(() =>
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					Task.Run(() => new Connection(client, game, certificate).Run());
				}
			});
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}
	}

	/// <summary>One HTTP/1.1 request as read from the wire.</summary>
	public sealed class Request
	{
		public string Method;
		public string Target;
		public string Scheme = "http";
		public string Host;
		public string Path;
		public string Query;
		public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public byte[] Body = new byte[0];
	}

	public sealed class Response
	{
		public int Code = 200;
		public string Body = "{}";

		public Response(int code, string body)
		{
			Code = code;
			Body = body;
		}
	}

	/// <summary>Reads requests from a connection (keep-alive), answers them; CONNECT opens a TLS tunnel answered the same way.</summary>
	public sealed class Connection
	{
		private readonly TcpClient _client;
		private readonly Game _game;
		private readonly X509Certificate2 _certificate;
		private Stream _stream;
		private byte[] _buffer = new byte[0];

		public Connection(TcpClient client, Game game, X509Certificate2 certificate)
		{
			_client = client;
			_game = game;
			_certificate = certificate;
		}

		public void Run()
		{
			try
			{
				_stream = _client.GetStream();
				string tunnelHost = null;
				while (true)
				{
					Request request = ReadRequest();
					if (request == null) break;
					if (request.Method == "CONNECT")
					{
						tunnelHost = request.Target.Split(':')[0];
						Write("HTTP/1.1 200 Connection Established\r\n\r\n");
						var tls = new SslStream(_stream, false);
						tls.AuthenticateAsServer(_certificate, false, false);
						_stream = tls;
						_buffer = new byte[0];
						continue;
					}
					if (tunnelHost != null)
					{
						request.Scheme = "https";
						if (request.Host == null) request.Host = tunnelHost;
					}
					Response response;
					try
					{
						response = _game.Answer(request);
						_game.Save();
					}
					catch (Exception e)
					{
						response = new Response(500, Json.Error("server_error: " + e.Message));
					}
					Console.WriteLine(string.Format("{0} {1}://{2}{3} -> {4} {5}", request.Method, request.Scheme, request.Host, request.Path, response.Code, response.Body));
					Console.Out.Flush();
					byte[] body = Encoding.UTF8.GetBytes(response.Body);
					Write(string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: application/json\r\nContent-Length: {2}\r\nConnection: keep-alive\r\n\r\n", response.Code, Reason(response.Code), body.Length));
					_stream.Write(body, 0, body.Length);
					_stream.Flush();
				}
			}
			catch (Exception e) when (e is IOException || e is SocketException || e is System.Security.Authentication.AuthenticationException)
			{
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("connection error: " + e.Message);
			}
			finally
			{
				_client.Close();
			}
		}

		private static string Reason(int code)
		{
			switch (code)
			{
				case 200: return "OK";
				case 400: return "Bad Request";
				case 402: return "Payment Required";
				case 404: return "Not Found";
				default: return "Error";
			}
		}

		private void Write(string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			_stream.Write(bytes, 0, bytes.Length);
			_stream.Flush();
		}

		private bool Fill()
		{
			var chunk = new byte[8192];
			int n = _stream.Read(chunk, 0, chunk.Length);
			if (n <= 0) return false;
			var joined = new byte[_buffer.Length + n];
			Buffer.BlockCopy(_buffer, 0, joined, 0, _buffer.Length);
			Buffer.BlockCopy(chunk, 0, joined, _buffer.Length, n);
			_buffer = joined;
			return true;
		}

		private byte[] Take(int count)
		{
			var taken = new byte[count];
			Buffer.BlockCopy(_buffer, 0, taken, 0, count);
			var rest = new byte[_buffer.Length - count];
			Buffer.BlockCopy(_buffer, count, rest, 0, rest.Length);
			_buffer = rest;
			return taken;
		}

		private string ReadLine()
		{
			while (true)
			{
				for (int i = 0; i + 1 < _buffer.Length; i++)
				{
					if (_buffer[i] == '\r' && _buffer[i + 1] == '\n')
					{
						string line = Encoding.ASCII.GetString(Take(i));
						Take(2);
						return line;
					}
				}
				if (!Fill()) return null;
			}
		}

		private byte[] ReadBytes(int count)
		{
			while (_buffer.Length < count)
			{
				if (!Fill()) throw new IOException("connection closed in body");
			}
			return Take(count);
		}

		private Request ReadRequest()
		{
			string first = ReadLine();
			while (first != null && first.Length == 0) first = ReadLine();
			if (first == null) return null;
			string[] parts = first.Split(' ');
			if (parts.Length < 2) return null;
			var request = new Request { Method = parts[0], Target = parts[1] };
			string line;
			while (!string.IsNullOrEmpty(line = ReadLine()))
			{
				int colon = line.IndexOf(':');
				if (colon > 0) request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
			}
			if (request.Headers.TryGetValue("Transfer-Encoding", out string encoding) && encoding.Contains("chunked"))
			{
				var body = new MemoryStream();
				while (true)
				{
					int size = Convert.ToInt32(ReadLine().Split(';')[0].Trim(), 16);
					if (size == 0)
					{
						while (!string.IsNullOrEmpty(ReadLine())) { }
						break;
					}
					body.Write(ReadBytes(size), 0, size);
					ReadLine();
				}
				request.Body = body.ToArray();
			}
			else if (request.Headers.TryGetValue("Content-Length", out string length) && int.TryParse(length, out int count) && count > 0)
			{
				request.Body = ReadBytes(count);
			}
			string target = request.Target;
			if (request.Method != "CONNECT" && Uri.TryCreate(target, UriKind.Absolute, out Uri absolute) && (absolute.Scheme == "http" || absolute.Scheme == "https"))
			{
				request.Scheme = absolute.Scheme;
				request.Host = absolute.Host;
				target = absolute.PathAndQuery;
			}
			else if (request.Headers.TryGetValue("Host", out string host))
			{
				request.Host = host.Split(':')[0];
			}
			int q = target.IndexOf('?');
			request.Path = q < 0 ? target : target.Substring(0, q);
			request.Query = q < 0 ? "" : target.Substring(q + 1);
			return request;
		}
	}

	public static class Certificates
	{
		/// <summary>A self-signed certificate for the TLS tunnels (made at start, kept in memory).</summary>
		public static X509Certificate2 Create()
		{
			using (RSA rsa = RSA.Create(2048))
			{
				var request = new CertificateRequest("CN=backend stand-in", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				var names = new SubjectAlternativeNameBuilder();
				names.AddDnsName("localhost");
				names.AddIpAddress(IPAddress.Loopback);
				request.CertificateExtensions.Add(names.Build());
				using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
				{
					return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
				}
			}
		}
	}

	public static class Json
	{
		public static string Error(string error)
		{
			return new JsonObject { ["error"] = error }.ToJsonString();
		}

		public static int Int(JsonNode node, string key, int fallback = 0)
		{
			JsonNode value = node?[key];
			if (value == null) return fallback;
			try
			{
				return value.GetValue<int>();
			}
			catch (Exception)
			{
				return int.TryParse(value.ToString(), out int parsed) ? parsed : fallback;
			}
		}

		public static long Long(JsonNode node, string key, long fallback = 0)
		{
			JsonNode value = node?[key];
			if (value == null) return fallback;
			try
			{
				return value.GetValue<long>();
			}
			catch (Exception)
			{
				return long.TryParse(value.ToString(), out long parsed) ? parsed : fallback;
			}
		}

		public static bool Bool(JsonNode node, string key)
		{
			JsonNode value = node?[key];
			if (value == null) return false;
			try
			{
				return value.GetValue<bool>();
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static string Str(JsonNode node, string key)
		{
			JsonNode value = node?[key];
			return value == null ? null : value.ToString();
		}

		public static JsonNode Copy(JsonNode node)
		{
			return node == null ? null : JsonNode.Parse(node.ToJsonString());
		}
	}
}
