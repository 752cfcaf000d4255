/*
 * Polls network reachability every ten seconds and dispatches a signal only when the online status
 * changes. Initialize creates the signal before it starts the polling coroutine, because the loop
 * dispatches on that signal.
 */
using UnityEngine;
using Alsanor.Coroutines;
using Alsanor.DiamondDash.Foundation.Injection;
using System.Collections;
using Alsanor.DiamondDash.Foundation.Signals;

namespace Alsanor.DiamondDash.Utils
{
	public class NetworkStateChangeManager
	{
		private WaitForSeconds _waitObj = new WaitForSeconds(10);
		/// <summary>
		/// Starting at NotSet ensures that the first poll dispatches whichever state it finds.
		/// </summary>
		private OnlineState _lastState = OnlineState.NotSet;

		public enum OnlineState
		{
			NotSet = -1,
			Online = 0,
			Offline = 1
		}

		public Signal<OnlineState> OnNetworkReachabilityChange { get; private set; }

		public void Initialize()
		{
			OnNetworkReachabilityChange = new Signal<OnlineState>();
			CoroutineRunner.Instance.StartCoroutine(RefreshEnumerator());
		}

		public IEnumerator RefreshEnumerator()
		{
			while (true)
			{
				// Anything other than NotReachable counts as Online, so a mobile data connection
				// counts as Online too.
				var currentState = NetworkHelper.IsOnline() ? OnlineState.Online : OnlineState.Offline;

				if (_lastState != currentState)
				{
					OnNetworkReachabilityChange.Dispatch(currentState);
				}

				_lastState = currentState;
				yield return _waitObj;
			}
		}
	}
}
