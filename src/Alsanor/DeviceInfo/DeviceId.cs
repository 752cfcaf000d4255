using UnityEngine;

namespace Alsanor.DeviceInfo
{
	/// <summary>
	/// The device's own identifier, as the player reports it.
	/// </summary>
	public static class DeviceId
	{
		public static string uniqueIdentifier
		{
			get { return SystemInfo.deviceUniqueIdentifier; }
		}
	}
}
