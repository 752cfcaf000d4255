// Stand-in for the maker's tracking library (Alsanor.Tracking.Parameters): adds parameters to each tracked call.
using System.Collections.Generic;

namespace Alsanor.Tracking.Parameters
{
	public interface IParameterProvider
	{
		void AddParametersTo(Dictionary<string, object> data);
	}
}
