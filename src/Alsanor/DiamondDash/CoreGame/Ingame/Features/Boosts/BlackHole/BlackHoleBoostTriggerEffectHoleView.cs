/*
 * Plays the pulse of the black hole's center: it grows to scale 8 in 0.2 s, holds for 0.4 s and
 * returns to scale 1 in 0.5 s. HasFinished turns true from the sequence's completion callback
 * about 1.1 s after Execute, so callers poll it rather than wait on a return value.
 */
using DG.Tweening;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.BlackHole
{
    public class BlackHoleBoostTriggerEffectHoleView : MonoBehaviour
    {
        public bool HasFinished { get; private set; }

        public void Execute()
        {
            // Reset first so a repeated call reads as running until the new sequence completes.
            HasFinished = false;

            Sequence blackHoleCenterSequence = DOTween.Sequence();
            blackHoleCenterSequence.Append(transform.DOScale(8f, 0.2f))
                .AppendInterval(0.4f)
                .Append(transform.DOScale(1f, 0.5f))
                .OnComplete(() => { HasFinished = true; });
        }
    }
}
