// Stand-in for UnityEngine.Networking's DownloadHandler, DownloadHandlerBuffer, UploadHandler and UploadHandlerRaw: plain holders of the bytes sent and received.
using System;
using System.Text;

namespace UnityEngine.Networking
{
	public abstract class DownloadHandler : IDisposable
	{
		private byte[] _data;

		public bool isDone { get; private set; }

		public byte[] data { get { return _data; } }

		public string text { get { return _data == null ? null : Encoding.UTF8.GetString(_data); } }

		internal void ReceiveData(byte[] bytes)
		{
			_data = bytes;
			isDone = true;
		}

		public void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}

	public abstract class UploadHandler : IDisposable
	{
		public byte[] data { get; protected set; }

		public string contentType { get; set; }

		/// <summary>
		/// Fixed at 1 in this stub even before sending; Unity reports the share of the body sent so
		/// far, from 0 to 1.
		/// </summary>
		public float progress { get { return 1f; } }

		public void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { this.data = data; }
	}
}
