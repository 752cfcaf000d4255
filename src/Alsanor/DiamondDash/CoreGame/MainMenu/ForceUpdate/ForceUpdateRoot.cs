/*
 * Scene root for the update prompt. Configure chooses the visible buttons by update mode.
 * FriendlyForce shows the later and update buttons and hides the force-update button. Force hides
 * both and wires only the force-update button, leaving its visibility as set in the scene. Both
 * update buttons open the store page. Only the later button sets Finished, which
 * LoadForceUpdateAsyncCommand polls. All listeners are removed on destroy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Mode = Alsanor.DiamondDash.Services.UpdateChecker.Mode;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.ForceUpdate
{
    public class ForceUpdateRoot : SceneRoot
    {
        [SerializeField]
        private TextMeshProUGUI _descriptionText;

        [SerializeField]
        private Button _laterButton;

        [SerializeField]
        private Button _updateButton;

        [SerializeField]
        private Button _forceUpdateButton;

        public bool Finished { get; private set; }

        public void Configure(Mode updateMode)
        {
            // Finished is reset on each Configure, so it reflects only a press made after this
            // call.
            Finished = false;

            // Any other mode matches neither branch and leaves texts and buttons as they are in
            // the scene.
            if (updateMode == Mode.FriendlyForce)
            {
                _descriptionText.text = L.Format("force_update_label");
                _laterButton.gameObject.SetActive(true);
                _laterButton.onClick.AddListener(OnLaterButtonClicked);
                _updateButton.gameObject.SetActive(true);
                _updateButton.onClick.AddListener(OnUpdateButtonClicked);
                _forceUpdateButton.gameObject.SetActive(false);
            }
            else if (updateMode == Mode.Force)
            {
                _descriptionText.text = L.Format("force_update_label");
                _laterButton.gameObject.SetActive(false);
                _updateButton.gameObject.SetActive(false);
                _forceUpdateButton.onClick.AddListener(OnUpdateButtonClicked);
            }
        }

        protected override void OnDestroy()
        {
            _laterButton.onClick.RemoveAllListeners();
            _updateButton.onClick.RemoveAllListeners();
            _forceUpdateButton.onClick.RemoveAllListeners();
            base.OnDestroy();
        }

        private void OnLaterButtonClicked()
        {
            Finished = true;
        }

        private void OnUpdateButtonClicked()
        {
            UnityEngine.Application.OpenURL("market://details?id=com.alsanor.diamonddash");
        }
    }
}
