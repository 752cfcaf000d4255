/*
 * A list cell with one button: each click plays the click sound and then calls the tournament
 * root's Facebook login handler. The listener is wired in Awake, and Configure must supply the
 * root before the first click.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments
{
    public class FacebookCellController : NewBaseCellController
    {
        [SerializeField]
        private Button _button;

        private TournamentSceneRoot _root;

        public void Configure(TournamentSceneRoot root)
        {
            _root = root;
        }

        private void OnButtonClicked()
        {
            AudioManager.PlayOneShot(AudioManager.AvailableSounds.Click);
            _root.OnFacebookLoginPressed();
        }

        protected void Awake()
        {
            _button.onClick.AddListener(OnButtonClicked);
        }
    }
}
