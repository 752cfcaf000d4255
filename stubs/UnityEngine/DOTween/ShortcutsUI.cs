// Stand-in for DG.Tweening's shortcut extensions on UI and TextMesh Pro types: Graphic/Image/TMP_Text colour and fade, Image fill amount, ScrollRect scroll position.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensionsUI
	{
		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
		{
			return Tweens.Color(target, () => target.color, c => target.color = c, endValue, duration);
		}

		public static TweenerCore<float, float, FloatOptions> DOFade(this Graphic target, float endValue, float duration)
		{
			return Tweens.Float(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
		}

		public static TweenerCore<float, float, FloatOptions> DOFade(this TMP_Text target, float endValue, float duration)
		{
			return Tweens.Float(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
		}

		public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
		{
			if (endValue > 1f) endValue = 1f;
			else if (endValue < 0f) endValue = 0f;
			return Tweens.Float(target, () => target.fillAmount, f => target.fillAmount = f, endValue, duration);
		}

		public static TweenerCore<float, float, FloatOptions> DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
		{
			return Tweens.Float(target, () => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = Tweens.Snap(v, snapping), endValue, duration);
		}
	}
}
