// Stand-in for the maker's backend-services SDK config service: serves the configurations bundled under Resources/SbsConfig, fetches nothing.
using System.Collections.Generic;
using Alsanor.Services.ConfigServiceV2;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Alsanor.Services
{
	public class SbsConfigService : ISbsConfigService
	{
		public class Result
		{
			public FetchResult fetchResult;
		}

		public class ConfigNode
		{
			private readonly JObject _json;

			public ConfigNode(JObject json)
			{
				_json = json;
			}

			public ConfigNode GetNode(string name)
			{
				var node = _json[name] as JObject;
				return node == null ? null : new ConfigNode(node);
			}

			public string GetString(string name)
			{
				var value = _json[name];
				return value == null ? null : (string) value;
			}
		}

		private string _forcedAbTests = string.Empty;

		public bool BundledOnly { get; set; } = true;

		public string AbTests
		{
			get { return _forcedAbTests; }
		}

		public ConfigNode GetConfig(string name)
		{
			var asset = Resources.Load<TextAsset>("SbsConfig/" + name);
			return asset == null ? null : new ConfigNode(JObject.Parse(asset.text));
		}

		public string GetLatestJson()
		{
			var asset = Resources.Load<TextAsset>("SbsConfig/config");
			return asset == null ? "{}" : asset.text;
		}

		public IEnumerator<Result> Fetch(int timeout = 15)
		{
			yield return new Result { fetchResult = FetchResult.Unchanged };
		}

		public void ClearConfigCache()
		{
		}

		public IEnumerator<AbTestConfig> GetAbTestConfig()
		{
			yield break;
		}

		public void ForceAbTests(string abTestString)
		{
			_forcedAbTests = abTestString ?? string.Empty;
		}
	}
}
