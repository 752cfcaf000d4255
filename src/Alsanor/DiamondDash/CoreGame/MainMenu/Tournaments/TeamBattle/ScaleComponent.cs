/*
 * Runs DOTween scale animations on one RectTransform. Only one sequence is kept at a time:
 * starting a new animation kills the previous one first, so two sequences never fight over
 * localScale. Stopping the animations, including when the object is destroyed, kills the current
 * sequence.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle
{
    using DG.Tweening;
    using UnityEngine;

    public class ScaleComponent : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _targetRectTransform;

        private Sequence _tweenSequence;
        public void StopAnimations()
        {
            if (_tweenSequence != null)
            {
                DOTween.Kill(_tweenSequence);
            }
        }

        /// <summary>
        /// Scales from "from" to "to" and back, each leg taking "duration". For example, from 1 to
        /// 1.2 over 0.3 seconds with loopsCount 2 runs for 1.2 seconds and ends at scale 1.
        /// </summary>
        public void ScaleTargetPingPong(float from, float to, float duration, int loopsCount = 1)
        {
            if (_tweenSequence != null)
            {
                DOTween.Kill(_tweenSequence);
            }

            _tweenSequence = DOTween.Sequence();
            _targetRectTransform.gameObject.SetActive(true);
            _targetRectTransform.localScale = new Vector3(from, from, from);
            _tweenSequence.Append(_targetRectTransform.transform.DOScale(to, duration));
            _tweenSequence.Append(_targetRectTransform.transform.DOScale(from, duration));
            _tweenSequence.SetLoops(loopsCount);
        }

        /// <summary>
        /// Activates the target, sets it to "from", waits "delay", then tweens once to "to" and
        /// stays there.
        /// </summary>
        public void ScaleTargetOnce(float from, float to, float duration, float delay = 0f)
        {
            if (_tweenSequence != null)
            {
                DOTween.Kill(_tweenSequence);
            }

            _tweenSequence = DOTween.Sequence();
            _targetRectTransform.localScale = new Vector3(from, from, from);
            _targetRectTransform.gameObject.SetActive(true);
            _tweenSequence.PrependInterval(delay);
            _tweenSequence.Append(_targetRectTransform.transform.DOScale(to, duration));
        }

        /// <summary>
        /// Kills the running sequence so it does not keep tweening a transform that has been
        /// destroyed.
        /// </summary>
        private void OnDestroy()
        {
            StopAnimations();
        }
    }
}
