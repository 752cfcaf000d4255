/*
 * Fills one inbox row for a life request. The request's action chooses the message and which
 * button shows. The row also shows the sender's name and picture, plus buttons that accept or
 * remove the request. Configure must run before any button is pressed, because the click handlers
 * pass the stored request to their commands. Accepting and removing each send a one-item list to a
 * Facebook command taken from the injected factory.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Inbox
{
    public class InboxEntryCellController : MonoBehaviour
    {
        [Inject] private CommandFactory _commandFactory;
        [SerializeField]
        private ImageCacheSpriteBehaviour _userImageCache;
        [SerializeField]
        private TextMeshProUGUI _userNameTxt;
        [SerializeField]
        private Text _descriptionTxt;
        [SerializeField]
        private TextMeshProUGUI _debugFacebookIdText;
        [Header("Buttons")]
        [SerializeField]
        private Button _sendLivesButton;
        [SerializeField]
        private Button _claimLivesButton;
        [SerializeField]
        private Button _removeEntryButton;

        private LifeRequest _lifeRequestData;
        private IImageCacheService _imageCache;
        private IFacebookManager _facebookManager;

        public virtual void Configure(IFacebookManager facebookManager, IImageCacheService imageCache, LifeRequest lifeRequestData)
        {
            _lifeRequestData = lifeRequestData;
            _facebookManager = facebookManager;
            _imageCache = imageCache;

            OnDataChanged();
        }

        private void Awake()
        {
            _removeEntryButton.onClick.AddListener(OnRemoveInteraction);
            // The send and claim buttons both run the consume command. The action only decides
            // which of the two is visible.
            _sendLivesButton.onClick.AddListener(ClaimLivesAction);
            _claimLivesButton.onClick.AddListener(ClaimLivesAction);
        }

        private void OnRemoveInteraction()
        {
            FacebookRemoveLivesCommand cmd = _commandFactory.Get<FacebookRemoveLivesCommand>();
            // The commands take lists, so the single request is wrapped in one.
            cmd.ExecuteAsync(new List<LifeRequest>(){_lifeRequestData});
        }

        private void ClaimLivesAction()
        {
            FacebookConsumeLivesCommand consumeLivesCommand = _commandFactory.Get<FacebookConsumeLivesCommand>();
            consumeLivesCommand.ExecuteAsync(new List<LifeRequest>(){_lifeRequestData});
        }

        private void OnDataChanged()
        {
              
            // Send, SendResponse and AskResponse show the sent-life message with the claim button.
            // AskFor shows the asked-for message with the send button. Any other action throws.
            switch (_lifeRequestData.data.Action)
            {
                case FacebookAppRequestData.ActionType.Send:                       
                case FacebookAppRequestData.ActionType.SendResponse:
                case FacebookAppRequestData.ActionType.AskResponse:
                    _descriptionTxt.text = L.Format(LocaKeys.app_requests_sent_life_message);
                    _claimLivesButton.gameObject.SetActive(true);
                    _sendLivesButton.gameObject.SetActive(false);
                    break;
                case FacebookAppRequestData.ActionType.AskFor:
                    _descriptionTxt.text = L.Format(LocaKeys.app_requests_asked_for_life_message);
                    _claimLivesButton.gameObject.SetActive(false);
                    _sendLivesButton.gameObject.SetActive(true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            // The name is shown only when the sender is among the user's friends. Otherwise a
            // warning is logged and the name text is left as it was.
            if (_facebookManager.MainUserFriends.ContainsKey(_lifeRequestData.senderFacebookUserId))
            {
                FacebookUserData userData = _facebookManager.MainUserFriends[_lifeRequestData.senderFacebookUserId];
                _userNameTxt.text = userData.Name;
                _userNameTxt.gameObject.SetActive(true);
            }
            else
            {
                Debug.LogWarning("no friend with key: " + _lifeRequestData.senderFacebookUserId + " found!");
            }
            
            // The picture is looked up by an image cache id derived from the sender's id, whether
            // or not the sender is a friend.
            _userImageCache.Configure(_imageCache, FacebookManager.GetImageCacheIdForUser(_lifeRequestData.senderFacebookUserId));

            // The debug id text is cleared on every refresh.
            _debugFacebookIdText.text = string.Empty;
        }
    }
}
