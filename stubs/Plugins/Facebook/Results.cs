// Stand-in for the Facebook SDK's result types (Facebook.Unity IResult and its kinds): one plain result object answers every call.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
		Texture2D Texture { get; }
	}

	public interface IAppRequestResult : IResult
	{
		string RequestID { get; }
		IEnumerable<string> To { get; }
	}

	public interface IShareResult : IResult
	{
	}

	public interface IAppLinkResult : IResult
	{
		string TargetUrl { get; }
	}

	internal class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult, IAppLinkResult
	{
		/// <summary>
		/// Neither FB nor GraphAnswer ever sets Error or Cancelled, so every answer reads as a
		/// success.
		/// </summary>
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
		public bool Cancelled { get; set; }
		public Texture2D Texture { get; set; }
		public string RequestID { get; set; }
		public IEnumerable<string> To { get; set; }
		public string TargetUrl { get; set; }
	}
}
