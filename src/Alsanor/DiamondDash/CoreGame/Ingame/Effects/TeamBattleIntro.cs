/*
 * Plays a team-battle intro over the board. Run sizes its rect to the full board and writes both
 * scores. It then slides the blue side in from the left and the red side in from the right, fades
 * in the versus image while shrinking it from twice its size, and plays the star animation once,
 * waiting for its completion event. Finally it slides both sides back out. Each step is yielded,
 * so the steps run strictly one after another, and callers can yield on Run to wait for the whole
 * intro.
 */
using System.Collections;
using DG.Tweening;
using PuzzleCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Alsanor.DiamondDash.Foundation.Utils;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Effects
{
    public class TeamBattleIntro : View
    {
        [SerializeField]
        private Image _blueside;
        [SerializeField]
        private Image _redside;
        [SerializeField]
        private Image _versus;

        [SerializeField]
        private TextMeshProUGUI _blueScoreText;
        [SerializeField]
        private TextMeshProUGUI _redScoreText;


        [SerializeField]
        private SpriteAnim _starsAnimation;
        [SerializeField]
        private Image _starsImage;

        [Inject]
        private BoardView _boardView;
        [Inject]
        private PuzzleCore.Grid _grid;
        [SerializeField]
        private Canvas _canvas;

        /// <summary>
        /// Canvas and GameObject are switched together, so the intro is either fully visible and
        /// active or fully off.
        /// </summary>
        public void SetActive(bool active)
        {
            _canvas.enabled = active;
            this.gameObject.SetActive(active);
        }

        public IEnumerator Run(int blueScore, int redScore)
        {
            // The rect is sized to the board before moveDistance is read, so the slide distance
            // matches the board width.
            _boardView.ScaleRectTransformToFullBoard((RectTransform) this.transform, _canvas);
            _blueScoreText.FormatScore(blueScore);
            _redScoreText.FormatScore(redScore);

            // Each side starts one full width off centre. With a width of 800, blue starts at x =
            // -800 and red at x = 800, and both slide to x = 0.
            var moveDistance = ((RectTransform)this.transform).sizeDelta.x;

            _starsImage.color = Color.clear;
            // The versus image starts transparent and at scale 2, then fades in and scales to 1
            // over 0.25 s.
            _versus.DOFade(0, 0);
            _versus.rectTransform.localScale = Vector3.one * 2.0f;
            _blueside.rectTransform.anchoredPosition = new Vector2(-moveDistance, _blueside.rectTransform.anchoredPosition.y);
            _redside.rectTransform.anchoredPosition = new Vector2(moveDistance, _redside.rectTransform.anchoredPosition.y);

            // Join runs both slides at once over 0.25 s, and false turns off snapping to whole
            // units.
            yield return DOTween.Sequence()
                          .Append(_blueside.rectTransform.DOAnchorPosX(0, 0.25f, false))
                          .Join(_redside.rectTransform.DOAnchorPosX(0, 0.25f, false))
                          .WaitForCompletion();

            yield return DOTween.Sequence()
                         .Append(_versus.DOFade(1, 0.25f))
                         .Join(_versus.rectTransform.DOScale(1, 0.25f))
                         .WaitForCompletion();

            // The stars image is made visible only now, so it stays hidden (Color.clear) while the
            // sides slide in.
            _starsImage.color = Color.white;
            _starsAnimation.PlayAnimation(0, false);
            // A local flag captured by the lambda marks completion. The handler is removed
            // afterward so later runs don't stack handlers. Run waits here until the animation
            // raises its completion event.
            bool executed = false;
            System.Action onExecuted = () => { executed = true; };
            _starsAnimation.OnAnimationCompleted += onExecuted;
            yield return new WaitUntil(() => executed);
            _starsAnimation.OnAnimationCompleted -= onExecuted;

            // Both sides leave in parallel to the same off-screen positions they started from.
            yield return DOTween.Sequence()
                          .Append(_blueside.rectTransform.DOAnchorPosX(-moveDistance, 0.25f, false))
                          .Join(_redside.rectTransform.DOAnchorPosX(moveDistance, 0.25f, false))
                          .WaitForCompletion();
        }
    }
}
