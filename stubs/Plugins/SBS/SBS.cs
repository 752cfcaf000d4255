// Stand-in for the maker's backend-services SDK entry point (SBS): a local sign-in and the bundled configuration, no network.
using System;
using System.Collections.Generic;
using Alsanor.Services.Authentication;
using UnityEngine;

namespace Alsanor.Services
{
	public static class SBS
	{
		private static string _gameId;
		private static SbsConfigService _configService;

		public static bool IsInitialized
		{
			get { return _gameId != null; }
		}

		public static void Init(string gameId)
		{
			_gameId = gameId;
			Debug.Log("SBS: init " + gameId);
		}

		public static SbsConfigService GetConfigService()
		{
			return _configService ?? (_configService = new SbsConfigService());
		}

		public static class Authentication
		{
			private const string UserIdKey = "SBS.user_id";
			private const string DeviceIdKey = "SBS.device_id";
			private static UserContext _context;

			/// <summary>Signs in locally: the user and device ids are made once and kept in PlayerPrefs.</summary>
			public static IEnumerator<UserContext> Authenticate(int timeout)
			{
				if (_gameId == null)
				{
					throw new InvalidOperationException("SBS.Init must be called before Authenticate");
				}
				if (!PlayerPrefs.HasKey(UserIdKey))
				{
					PlayerPrefs.SetString(UserIdKey, Guid.NewGuid().ToString("N"));
					PlayerPrefs.SetString(DeviceIdKey, SystemInfo.deviceUniqueIdentifier);
				}
				_context = new UserContext
				{
					user_id = PlayerPrefs.GetString(UserIdKey),
					device_id = PlayerPrefs.GetString(DeviceIdKey),
				};
				yield return _context;
			}

			public static UserContext GetUserContext()
			{
				return _context ?? new UserContext();
			}
		}
	}
}
