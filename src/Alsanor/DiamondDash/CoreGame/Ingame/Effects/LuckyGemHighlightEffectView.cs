using UnityEngine;
using DG.Tweening;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Effects
{
    /// <summary>
    /// Tints the highlight with the colour mapped from the gem, fades it in, then keeps it bouncing
    /// forever.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class LuckyGemHighlightEffectView : GemHighlightEffectView
    {
        [SerializeField] ParticleSystem _stars;
        [SerializeField] GemColorToColorMapping _gemColorToTintColorMapping;

        protected override void ShowInternal(PuzzleCore.Entity entity, bool instant)
        {
            Color mappedColor = _gemColorToTintColorMapping.GetMappedTypeOfColor(entity.color);
            
            if (instant) {
                SpriteRenderer.color = new Color(mappedColor.r, mappedColor.g, mappedColor.b, 1f);
                // The finished callback fires before the bounce begins, in both the instant and
                // the faded path.
                OnEffectFinishedHandler?.Invoke(gameObject);
                StartBounceAnimation();
            }
            else {
                SpriteRenderer.color = new Color(mappedColor.r, mappedColor.g, mappedColor.b, 0f);

                Sequence = DOTween.Sequence()
                    .AppendInterval(1f)
                    .Append(SpriteRenderer.DOFade(1f, FadeDuration))
                    .OnComplete(() => {
                        OnEffectFinishedHandler?.Invoke(gameObject);
                        StartBounceAnimation();
                    });
            }
        }

        private Sequence _bounceSequence;

        private void OnDestroy() {
            _bounceSequence?.Kill();
        }

        protected void StartBounceAnimation() {
            // With SetLoops(-1) the pulse has no end, so it is kept and killed when the view is destroyed.
            _bounceSequence = DOTween.Sequence()
                .Append(transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 1f))
                .Append(transform.DOScale(new Vector3(1f, 1f, 1f), 1f))
                .SetLoops(-1);
        }
    }
}
