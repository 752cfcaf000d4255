/*
 * Fades and slides a CanvasGroup in or out for scene transitions, with Show and Resume sharing one
 * path and Hide and Supsend the other. TweenSample sets alpha directly for a normalized time.
 * TweenPlayWait runs a tween sequence as a coroutine on unscaled time, so it still plays while the
 * game's time scale is zero.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Alsanor.DiamondDash.Utils;


namespace Alsanor.DiamondDash.Transitions
{
    public class SceneTransitions
    {
        /// <summary>
        /// tNormalized runs from 0 to 1; for example, 0.25 gives alpha 0.25 when showing and 0.75
        /// when hiding. Other transition values leave alpha unchanged.
        /// </summary>
        public static void TweenSample ( SceneTransition transitionType, CanvasGroup canvasGroup, float tNormalized )
        {
            switch (transitionType)
            {
                case SceneTransition.Show:
                case SceneTransition.Resume: 
                canvasGroup.alpha = tNormalized;
                break;
                case SceneTransition.Hide:
                case SceneTransition.Supsend:
                canvasGroup.alpha = 1 - tNormalized;
                break;
            }
        }

        public static IEnumerator TweenPlayWait ( SceneTransition transitionType, CanvasGroup canvasGroup, Vector3 initialPosition, float duration = 0.25f )
        {
            // With no group there is nothing to animate, and the coroutine ends at once.
            if( canvasGroup == null )
            {
                yield break;
            }

            switch (transitionType)
            {
                case SceneTransition.Show:
                case SceneTransition.Resume: 
                // Hides the group for one frame. Alpha must be 1 again before the sequence,
                // because From() tweens from 0 back up to the value it finds.
                canvasGroup.alpha = 0;
                yield return null;
                canvasGroup.alpha = 1;

                var pos = initialPosition;
                // Starts at local y 500 and drops to initialPosition.y with an OutBack ease, which
                // overshoots and settles.
                canvasGroup.transform.localPosition = new Vector3( pos.x, 500, pos.z );
                yield return DOTween.Sequence()
                    .SetRecyclable()
                    .SetAutoKill()
                    .SetUpdate(true)
                    .Insert( 0, canvasGroup.DOFade( 0f, duration ).From() )
                    .Insert(0, canvasGroup.transform.DOLocalMoveY( initialPosition.y, duration ).SetEase(Ease.OutBack))
                    .WaitForCompletion();
                break;
                case SceneTransition.Hide:
                case SceneTransition.Supsend:
                // Mirrors the show path: it fades out and rises to local y 500 with InBack, which
                // pulls back slightly before leaving.
                yield return DOTween.Sequence()
                    .SetRecyclable()
                    .SetAutoKill()
                    .SetUpdate(true)
                    .Insert( 0, canvasGroup.DOFade( 0f, duration ) )
                    .Insert(0, canvasGroup.transform.DOLocalMoveY( 500, duration ).SetEase(Ease.InBack))
                    .WaitForCompletion();
                break;
                default:
                throw new System.NotImplementedException("The requestet transition " + transitionType + "is not defined!");
            }

            // Gives one extra frame after the tween before the caller resumes.
            yield return null;
        }
    }
}
