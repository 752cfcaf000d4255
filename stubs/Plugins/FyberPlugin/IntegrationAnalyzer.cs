// Stand-in for the Fyber SDK's IntegrationAnalyzer (its test suite screen): logs the request; there is no suite to show.
using UnityEngine;

namespace FyberPlugin
{
	public static class IntegrationAnalyzer
	{
		public static void ShowTestSuite()
		{
			Debug.Log("[Fyber stand-in] IntegrationAnalyzer.ShowTestSuite");
		}
	}
}
