/*
 * Full-screen modal backdrop that fades a CanvasGroup in and out with DOTween and holds a blurred
 * image. SetZIndex puts its canvas at a given sorting order and fades in if not already shown;
 * Deactivate fades out, then hides the canvas and sets the order back to 0. Fades use unscaled
 * time through SetUpdate(true), so they still run when the time scale is zero.
 */
using DG.Tweening;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.UiElements
{
    public class ModalBackgroundRoot : SceneRoot
    {
        [SerializeField]
        private Canvas _canvas = null;

        [SerializeField]
        private CanvasGroup _canvasGroup = null;

        [SerializeField]
        private BluredRawImage _blurredImage = null;

        public void Blur()
        {
            _canvas.gameObject.SetActive(false);
            _blurredImage.Blur(0.1f);
            _canvas.gameObject.SetActive(true);
        }

        private int SortingOrder
        {
            get => _canvas.sortingOrder;

            set => _canvas.sortingOrder = value;
        }

        private bool _active = false;

        public void SetZIndex(int sortOrder)
        {
            SortingOrder = sortOrder;
            // When already shown, only the sorting order changes and no new fade starts.
            if (_active)
                return;

            _active = true;
            // Stops a running fade-out so its completion callback cannot hide the canvas or zero
            // the order after this fade-in.
            _canvasGroup.DOKill();
            _canvas.gameObject.SetActive(true);
            _canvasGroup.DOFade(1, 0.5f).SetUpdate(true);
        }

        public void Deactivate()
        {
            if (!_active)
                return;

            _canvasGroup.DOKill();
            _active = false;
            _canvasGroup.DOFade(0, 0.5f).OnComplete(() =>
            {
                _canvas.gameObject.SetActive(false);
                SortingOrder = 0;
            }).SetUpdate(true);
        }

        public void Reset()
        {
            Deactivate();
            _blurredImage.Dispose();
            Blur();
        }

        protected override void Awake()
        {
            base.Awake();
            _blurredImage.Init();

            // Forced true so Deactivate gets past its guard and fades the backdrop out at startup.
            _active = true;
            Deactivate();
        }
    }
}
