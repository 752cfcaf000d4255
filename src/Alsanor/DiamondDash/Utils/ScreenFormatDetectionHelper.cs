/*
 * Decides portrait or landscape once per install and keeps the choice in PlayerPrefs. The first
 * check treats tablets as landscape and phones as portrait, and later checks return the saved
 * value. It also supplies the aspect-ratio bounds used by the aspect adjusters: 0.5625 for 9:16
 * and 1 for square.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.Utils
{
    public static class ScreenFormatDetectionHelper
    {
		public const float MinAspectRatio = 9f / 16f;
		public const float MaxAspectRatio = 1f / 1f;

		public enum ScreenFormat 
		{
			Unknown,
			Portrait,
			Landscape,
		}

		public static bool IsPortrait()
		{
			return !IsLandscape();
		}

		public static bool IsWebGL()
		{
			return false;
		}

		public static bool IsLandscape()
		{
			ScreenFormat savedScreenFormat = GetSavedScreenFormat();

			if (savedScreenFormat == ScreenFormat.Unknown)
			{
				savedScreenFormat = TabletDetectionHelper.IsTablet() ? ScreenFormat.Landscape : ScreenFormat.Portrait;
				SetSavedScreenFormat(savedScreenFormat);
			}

			return savedScreenFormat == ScreenFormat.Landscape;
		}

		public static void SetupScreenOrientation()
		{
			bool isLandscape = ScreenFormatDetectionHelper.IsLandscape ();
			
			// Forcing the orientation first turns the device to it; switching to AutoRotation
			// afterwards lets it rotate only among the orientations enabled above.
			Screen.orientation = isLandscape ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
			Screen.autorotateToLandscapeLeft = isLandscape;
			Screen.autorotateToLandscapeRight = isLandscape;
			Screen.autorotateToPortrait = !isLandscape;
			Screen.autorotateToPortraitUpsideDown = false;
			
			Screen.orientation = ScreenOrientation.AutoRotation;
		}

		private const string PreferedScreenFormat = "ddu_prefered_screen_format";

		public static ScreenFormat GetSavedScreenFormat ()
		{
			return (ScreenFormat)PlayerPrefs.GetInt (PreferedScreenFormat, (int)ScreenFormat.Unknown);
		}

		public static void SetSavedScreenFormat (ScreenFormat screenFormat)
		{
			PlayerPrefs.SetInt (PreferedScreenFormat, (int) screenFormat);
			PlayerPrefs.Save();
		}

		public static float AspectRatio()
		{
			// Casting before dividing avoids integer division, so 1080x1920 gives 0.5625 rather
			// than 0.
			return (float)Screen.width / Screen.height;
		}
    }
}
