/*
 * Holds the range of gem counts a color splash paints, with presets for the normal and empowered
 * boosts. Each preset checks WebGL first, so a WebGL build gets its values in any orientation,
 * then landscape, then falls back to the remaining case. The model draws the count with Unity's
 * int Random.Range, which excludes the maximum. The portrait default of 20–28 therefore paints 20
 * to 27 gems.
 */
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.ColorSplash
{
    public struct ColorSplashBoostBalanceData
    {
        public int MinGemsToPaint;
        /// <summary>
        /// Exclusive upper bound for the painted count.
        /// </summary>
        public int MaxGemsToPaint;

        public static ColorSplashBoostBalanceData Default()
        {
            if (ScreenFormatDetectionHelper.IsWebGL())
            {
                return new ColorSplashBoostBalanceData
                {
                    MinGemsToPaint = 22,
                    MaxGemsToPaint = 32
                };
            }
            if (ScreenFormatDetectionHelper.IsLandscape())
            {
                return new ColorSplashBoostBalanceData
                {
                    MinGemsToPaint = 20,
                    MaxGemsToPaint = 30
                };
            }
            return new ColorSplashBoostBalanceData
            {
                MinGemsToPaint = 20,
                MaxGemsToPaint = 28
            };
        }

        /// <summary>
        /// Larger ranges for the empowered boost: 75–80 on WebGL and landscape, and 40–50
        /// otherwise.
        /// </summary>
        public static ColorSplashBoostBalanceData Empowered()
        {
            if (ScreenFormatDetectionHelper.IsWebGL())
            {
                return new ColorSplashBoostBalanceData
                {
                    MinGemsToPaint = 75,
                    MaxGemsToPaint = 80
                };
            }
            if (ScreenFormatDetectionHelper.IsLandscape())
            {
                return new ColorSplashBoostBalanceData
                {
                    MinGemsToPaint = 75,
                    MaxGemsToPaint = 80
                };
            }
            return new ColorSplashBoostBalanceData
            {
                MinGemsToPaint = 40,
                MaxGemsToPaint = 50
            };
        }
    }
}
