/*
 * Loads the current app version as text in Start; until then the string holds a question mark.
 */
using System;
using UnityEngine;

namespace Alsanor.DiamondDash.Services
{
	public class AppVersionInfoView : MonoBehaviour
	{
		#region Inspector

		[SerializeField]
		private Rect _drawRect = new Rect(5, 2, 50, 20);

		#endregion

		private string _versionString = "?";

		void Start()
		{
			_versionString = Versioning.Version.Load().ToString();
		}

	}
}
