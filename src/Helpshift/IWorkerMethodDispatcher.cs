/*
 * Dispatches a call by method identifier and API name with an object array of arguments.
 */
using UnityEngine;

namespace Helpshift {
	public interface IWorkerMethodDispatcher {
		void resolveAndCallApi (string methodIdentifier, string api, object[] args);
	}		
}
