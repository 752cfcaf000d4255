/*
 * Converts between seconds since the Unix epoch and UTC DateTime values.
 */
using System;

namespace Alsanor.DiamondDash.Utils
{
	public static class DateTimeUtils
	{
		public static DateTime DateTime1970 =  new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Adds both offsets to the epoch. A timestamp of 100 with 50 remaining gives 150 seconds
		/// past the epoch.
		/// </summary>
		public static DateTime FromRemainingSeconds(this long receivedTimestamp, long remainingSeconds)
		{
			var receivedTime = DateTime1970 + TimeSpan.FromSeconds(receivedTimestamp);
			var expirationTime = receivedTime + TimeSpan.FromSeconds(remainingSeconds);
			return expirationTime;
		}

		public static long GetSecondsSince1970()
		{
			return Convert.ToInt64((DateTime.UtcNow - DateTime1970).TotalSeconds);
		}
	}
}
