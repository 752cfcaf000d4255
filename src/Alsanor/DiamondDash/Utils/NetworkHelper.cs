using UnityEngine;

namespace Alsanor.DiamondDash.Utils
{
	/// <summary>
	/// network helper. This class may help you to check the status of your network.
	/// </summary>
	public class NetworkHelper
	{
		public NetworkHelper ()
		{
		}

		/// <summary>
		/// Determines if is wifi connected.
		/// </summary>
		/// <returns><c>true</c> if is wifi connected; otherwise, <c>false</c>.</returns>
		public static bool IsWifiConnected ()
		{

			// This reports a local-area connection, not a checked route to the internet.
			return (UnityEngine.Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork);
		}

		/// <summary>
		/// Determines if is offline.
		/// </summary>
		/// <returns><c>true</c> if is offline; otherwise, <c>false</c>.</returns>
		public static bool IsOffline ()
		{
			// Reachability only says whether a network route exists; Online does not promise that
			// a request will succeed.
			return (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable);
		}

		/// <summary>
		/// Determines if is online.
		/// </summary>
		/// <returns><c>true</c> if is online; otherwise, <c>false</c>.</returns>
		public static bool IsOnline ()
		{
			return !IsOffline ();
		}
	}
}
