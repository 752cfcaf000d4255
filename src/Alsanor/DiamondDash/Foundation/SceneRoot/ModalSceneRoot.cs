/*
 * Base for modal scene roots that connects a close button, the Escape key and hud and nav-bar
 * transitions to the animated scene lifecycle. OnPostConstruct hides the close button, and only
 * OnShowModal shows it and wires its click. A press, or Escape when allowed, plays a click, makes
 * the canvas group non-interactive and calls Dismiss, which sets Dismissed. On Show or Resume, the
 * hud and nav bar get the transitions set in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Transitions;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Foundation.SceneRoot
{
    public abstract class ModalSceneRoot : AnimatedSceneRoot
    {
        [IgnoreReferenceCheck]
        [SerializeField]
        protected Button _closeButton;

        [Inject]
        protected ModalSceneManager _modalBackgroundManager;

        [Inject]
        protected HudControllerService _hudAnimations;

        [Inject]
        protected IBlockInputEngine _blockInput;

        [Header("ModalSceenRoot")]
        [SerializeField]
        protected SceneTransition _hudTransition = SceneTransition.Hide;

        [SerializeField]
        protected SceneTransition _navBarTransition = SceneTransition.Hide;

        protected virtual void Update()
        {
            // Unity reports the Android back button as KeyCode.Escape, so this also covers
            // hardware back; OnBackButton decides whether the press counts.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBackButton();
            }
        }

        public override void OnPostConstruct()
        {
            base.OnPostConstruct();

            if (_closeButton != null) _closeButton.gameObject.SetActive(false);
        }

        public void OnShowModal()
        {
            if (_closeButton != null)
            {
                _closeButton.onClick.AddListener(OnCloseButtonPressed);
                _closeButton.gameObject.SetActive(true);
            }
        }

        protected override void BeforeTransition(SceneTransition from, SceneTransition to)
        {
            base.BeforeTransition(from, to);

            // Going to Supsend plays a click. Going to Show or Resume pushes this modal's hud and
            // nav-bar settings, so a resumed modal restores its own layout.
            if (to == SceneTransition.Supsend)
            {
                AudioManager.PlayOneShot(AudioManager.AvailableSounds.Click);
            }
            if (to == SceneTransition.Show || to == SceneTransition.Resume)
            {
                _hudAnimations.TransitionHud(_hudTransition);
                _hudAnimations.TransitionNavBar(_navBarTransition);
            }
        }

        protected override void AfterTransition(SceneTransition from, SceneTransition to)
        {
            base.AfterTransition(from, to);

            if (to == SceneTransition.Supsend)
            {
            }
        }

        /// <summary>
        /// The base version only sets the flag; overrides can add work but should keep setting
        /// Dismissed.
        /// </summary>
        public virtual void Dismiss()
        {
            Dismissed = true;
        }

        public void OnCloseButtonPressed()
        {
            AudioManager.PlayOneShot(AudioManager.AvailableSounds.Click);

            // Turning interactable off first makes a second press or Escape a no-op, because
            // OnBackButton requires the canvas group to be interactable.
            _canvasGroup.interactable = false;
            Dismiss();
        }

        public virtual void OnBackButton()
        {
            // Escape closes the modal only when all four conditions hold, so a modal without a
            // close button ignores Escape, as does a modal while input is blocked.
            if (_canvasGroup.interactable && _closeButton != null && _closeButton.interactable && !_blockInput.IsBlocked())
            {
                OnCloseButtonPressed();
            }
        }
    }
}
