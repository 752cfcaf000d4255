using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services
{
	/// <summary>
	/// Service that provides ab test configuration lookup services.
	/// </summary>
	public class AbTestingService
	{
		#region CachedData
		
		[JsonObject(MemberSerialization.Fields)]
		private class CachedData : CommonSerializer<CachedData>
		{
			public string abTestString = string.Empty;
		}
		#endregion
		
		private const string CachedDataPrefsKey = "AbTests";
		
		/// <summary>
		/// The ab test configurations sent from backend.
		/// </summary>
		private Dictionary<string, string> _abTestConfigs;

		/// <summary>
		/// The _cached data.
		/// <see cref="CachedData"/>
		/// </summary>
		CachedData _cachedData;

		/// <summary>
		/// Initialization logic.
		/// </summary>
		public void Initialize ()
		{
			// The raw server string is persisted, so the last known test setup survives restarts
			// before the next setup call.
			_cachedData = CachedData.LoadOrCreate(CachedDataPrefsKey, 1);
			
			_abTestConfigs = DictFromString(_cachedData.abTestString);
		}

		/// <summary>
		/// Updates model from game setup request.
		/// </summary>
		/// <param name="applicationSetup">Application setup.</param>
		public void UpdateFromGameSetupCall(JObject applicationSetup)
		{
			string testString = (string)applicationSetup["test_configuration"];

			// A missing key leaves the cached configs alone; an identical string skips reparsing
			// and saving.
			if (testString == null || _cachedData.abTestString.Equals(testString))
			{
				return; // nothing to do
			}

			_cachedData.abTestString = testString;
			_abTestConfigs = DictFromString(testString);

			Save(); // save new configs
		}

		/// <summary>
		/// New economy AB test getter.
		/// </summary>
		/// <returns><c>true</c>if B version.</returns>
		public bool IsNewGemsEnabled()
		{
			// Any variant other than "b", or an absent test, counts as the control group.
			return ConfigurationForTest("u_new_gems_1").Equals("b"); 
		}

		public bool IsTBOpenForAll()
		{
			return ConfigurationForTest("u_tb_no_facebook_2").Equals("b"); 
		}

		public bool IsGDPREnabled()
		{
			// Either platform's test key turning "b" enables it.
			return ConfigurationForTest("u_gdpr_1").Equals("b") || ConfigurationForTest("ios_gdpr_1").Equals("b"); 
		}

		/// <summary>
		/// Returns varaintname for given test name.
		/// </summary>
		/// <returns>The varaint name for given test.</returns>
		/// <param name="testName">Test name.</param>
		private string ConfigurationForTest(string testName)
		{
			// Unknown tests return an empty string, never null, so callers can call Equals
			// directly.
			if (_abTestConfigs != null && _abTestConfigs.ContainsKey(testName))
			{
				return _abTestConfigs[testName];
			}
			
			return string.Empty;
		}

		/// <summary>
		/// Save this instance.
		/// </summary>
		private void Save()
		{
			WooDebug.Log("Saving ab-test string: "+_cachedData.abTestString);
			_cachedData.Save(CachedDataPrefsKey);
		}

		/// <summary>
		/// Returns a dictionary representation of the retrieved ab string.
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="testString">Test string.</param>
		private Dictionary<string, string> DictFromString(string testString)
		{
			var configs = new Dictionary<string, string>();
			
			if (!string.IsNullOrEmpty(testString))
			{
				// tests are: 	"key1=variableA, key2=variableB"
				
				string[] tests = testString.Split(new char[]{','}); // split tests 
				
				foreach(string test in tests)
				 {
					// Entries without exactly one '=' are dropped, for example "key" or "a=b=c".
					string[] variable = test.Split(new char[]{'='});
					// split key and variable 
					if (variable.Length == 2)
					{
						// A repeated key makes Add throw, so the whole parse fails.
						configs.Add(variable[0].Trim(), variable[1].Trim()); // add key and variable
					}
				}
			}
			
			return configs;
		}
		
	}
}
