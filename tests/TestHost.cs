using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>Each test starts a fresh stand-in player: no objects, a clean PlayerPrefs folder, scripts' exceptions rethrown.</summary>
	public abstract class PlayerTest : IDisposable
	{
		protected PlayerTest()
		{
			PlayerLoop.Reset();
			PlayerLoop.ThrowExceptions = true;
			UnityEngine.Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "alsanor-tests", Guid.NewGuid().ToString("N"));
			PlayerPrefs.Reload();
			Facebook.Unity.FB.LogOut();
		}

		private static int _serverPort;

		/// <summary>Starts the game's server stand-in in this process (once) and points the code's backend hosts at it, as the start command does.</summary>
		protected static void UseServerStandIn()
		{
			if (_serverPort == 0) _serverPort = BackendServer.Program.Listen(0);
			Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + _serverPort);
		}

		/// <summary>Runs the routine (an IEnumerator or a started Coroutine), then the action.</summary>
		protected static IEnumerator Then(object routine, Action done)
		{
			yield return routine;
			done();
		}

		/// <summary>Runs frames until the routine, started on the runner, has finished.</summary>
		protected static void Run(MonoBehaviour runner, IEnumerator routine)
		{
			bool done = false;
			runner.StartCoroutine(Then(routine, () => done = true));
			Assert.True(PlayerLoop.RunUntil(() => done, 100000));
		}

		/// <summary>Points the code's backend hosts at a server that takes one request (through the https tunnel the player opens) and answers it with status 200 and this body.</summary>
		protected static void AnswerNextRequestWith(string body)
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
			Task.Run(() =>
			{
				using (TcpClient client = listener.AcceptTcpClient())
				{
					Stream stream = client.GetStream();
					var read = new StringBuilder();
					var buffer = new byte[65536];
					while (!read.ToString().EndsWith("\r\n\r\n")) read.Append(Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
					stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"));
					var tls = new SslStream(stream, false);
					tls.AuthenticateAsServer(BackendServer.Certificates.Create(), false, false);
					stream = tls;
					read.Clear();
					while (!read.ToString().EndsWith("}")) read.Append(Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
					byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
					stream.Write(answer, 0, answer.Length);
				}
				listener.Stop();
			});
		}

		public void Dispose()
		{
			PlayerLoop.Reset();
		}
	}
}
