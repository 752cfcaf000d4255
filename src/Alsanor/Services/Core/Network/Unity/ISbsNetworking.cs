/*
 * Sends an SbsRequest as an IEnumerator of SbsResponse, builds requests through RequestFactory,
 * clears the request cache, and keeps the timestamp, device UTC time and boot time of the last
 * response.
 */
using System;
using System.Collections.Generic;

namespace Alsanor.Services.Core.Network.Unity
{
	public interface ISbsNetworking
	{
		IEnumerator<SbsResponse> Send(SbsRequest sbsRequest);
		SbsRequestFactory RequestFactory { get; }
		void ClearRequestCache();
		DateTime LastResponseTimestamp { get; }
		DateTime LastResponseDeviceTimeUtc { get; }
		long LastResponseBootTime { get; }
	}
}
