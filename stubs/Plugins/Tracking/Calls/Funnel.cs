// Stand-in for the maker's tracking library (Alsanor.Tracking.Calls): funnel steps are tracked like other calls.
using System.Collections.Generic;

namespace Alsanor.Tracking.Calls
{
	public static class Funnel
	{
		public static void Step(uint number, string description)
		{
			Tracking.Track("funnel", new Dictionary<string, object> { { "step", number }, { "desc", description } });
		}
	}
}
