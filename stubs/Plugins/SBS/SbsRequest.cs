// Stand-in for the maker's backend-services SDK networking: a request, a response and the factory that makes requests.
using System.Collections.Generic;
using Alsanor.Services.Core.Network;

namespace Alsanor.Services.Core.Network.Unity
{
	public class SbsRequest
	{
		public HttpMethod method;
		public string url;
		public string body;
		public Dictionary<string, string> headers = new Dictionary<string, string>();
	}

	public class SbsResponse
	{
		public int statusCode;
		public string body;
	}

	public class SbsRequestFactory
	{
		public SbsRequest Create(HttpMethod method, string url, string body = null)
		{
			return new SbsRequest { method = method, url = url, body = body };
		}
	}
}
