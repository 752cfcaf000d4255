/*
 * Shows the life-request inbox as a modal scene with one of three panels: a Facebook login prompt
 * when logged out, a no-request panel with an ask-friends button, or a list of request cells with
 * an accept-and-send button. Configure subscribes the view to the request service and network
 * signals and draws it once. OnDisable removes those same listeners, so Configure has to run
 * before the modal is shown. RefreshView rebuilds the view from the service's current inbox data
 * whenever an inbox refresh completes or a consume result arrives. Buttons are wired once in
 * OnPostConstruct and start commands through the command factory.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Commands.Facebook;
using Alsanor.DiamondDash.CoreGame.MainMenu.Hud;
using Alsanor.DiamondDash.CoreGame.MainMenu.MultiFriendSelector;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Inbox
{
    public class InboxRoot : ModalSceneRoot
    {
        [Inject]
        private Injector _inject;
        [Inject]
        private ILifeRequestsService _requestService;
        [Inject]
        private IFacebookManager _facebookManager;
        [Inject]
        private IImageCacheService _imageCache;
        [Inject]
        private CommandFactory _commandFactory;
        [Inject]
        private NetworkStateChangeManager _networkStateChangeManager;

        [Header("No Request")]
        [SerializeField]
        private GameObject _noRequestPanel;
        [SerializeField]
        private Button _askFriendsButton;

        [Header("Request Available")]
        [SerializeField]
        private GameObject _requestAvailablePanel;
        [SerializeField]
        private Button _acceptAndSendButton;
        [SerializeField]
        private RectTransform _cellContainer;
        [SerializeField]
        private GameObject _inboxRequestEntryPrefab;
        [SerializeField]
        private TextMeshProUGUI _requestAvailableHeaderText;
        [SerializeField]
        public ScrollRectNested _scrollRect;

        public InboxNotificationView InboxAmount;

        [Header("Login to Facebook")]
        [SerializeField]
        private GameObject _lockedBecauseFBPanel;
        [SerializeField]
        private Image _inputBlockOverlay;
        [SerializeField]
        private Button _loginButton;

        #region Inbox

        public void Configure()
        {
            if (_scrollRect != null)
            {
                // Gives the nested scroll view the nearest ScrollRect found on or above the canvas
                // as its parent scroll.
                _scrollRect._parentScrollRect = _canvas.gameObject.GetComponentInParent<ScrollRect>();
            }
            _requestService.RefreshInboxCompleteSignal.AddListener(RefreshView);
            _requestService.ConsumeLifeRequestResultSignal.AddListener(OnConsumeLife);
            _networkStateChangeManager.OnNetworkReachabilityChange.AddListener(OnNetworkStatusChanged);

            // InboxAmount carries no Inject attribute, so its own dependencies are injected here
            // by hand before the first refresh.
            _inject.Inject(InboxAmount);
            
            RefreshView();
        }

        public void OnDisable()
        {
            // Undoes the three AddListener calls in Configure, so a disabled inbox stops reacting
            // to service and network signals.
            _networkStateChangeManager.OnNetworkReachabilityChange.RemoveListener(OnNetworkStatusChanged);
            _requestService.RefreshInboxCompleteSignal.RemoveListener(RefreshView);
            _requestService.ConsumeLifeRequestResultSignal.RemoveListener(OnConsumeLife);
        }

        /// <summary>
        /// The consume result is not inspected; any result triggers a full redraw from the
        /// service's inbox data.
        /// </summary>
        private void OnConsumeLife(LifeRequestsService.ConsumeRequestResult requestResult)
        {
            RefreshView();
        }

        private void RefreshView()
        {
            bool loggedIn = _facebookManager.IsLoggedIn;
            ILifeRequestsInboxDataReadonly inboxData = _requestService.InboxData;
            // A null inbox counts as having no requests, so a logged-in player then sees the
            // no-request panel.
            bool hasRequests = inboxData != null && inboxData.HasRequests();
            bool showList = loggedIn;

            // When logged out, only the login panel stays active. When logged in, both content
            // panels are switched on here and then narrowed to one below, based on hasRequests.
            _lockedBecauseFBPanel.SetActive(!loggedIn);
            _noRequestPanel.SetActive(loggedIn);
            _requestAvailablePanel.SetActive(loggedIn);

            if (showList)
            {
                List<LifeRequest> requests = hasRequests ? inboxData.LifeRequestList : null;
                _noRequestPanel.SetActive(!hasRequests);
                _requestAvailablePanel.SetActive(hasRequests);

                if (hasRequests)
                {
                    // Picks the plural or singular header key by count. For example, three
                    // requests format the plural key with 3, and a single request formats the
                    // singular key with 1.
                    string titleString = requests.Count() > 1 ? "app_requests_title_label" : "app_requests_singular_title_label";
                    _requestAvailableHeaderText.text = L.Format(titleString, requests.Count());
                    // Old cells are removed first, so each refresh rebuilds the list instead of
                    // appending to it.
                    ClearCellContainer();

                    //Creating the content cells;
                    foreach (LifeRequest request in requests)
                    {
                        GameObject inboxCellGameObject = Instantiate(_inboxRequestEntryPrefab, _cellContainer.transform);
                        var requestCell = inboxCellGameObject.GetComponent<InboxEntryCellController>();
                        // Each cell is injected before Configure, so its dependencies are in place
                        // when it sets itself up with its request.
                        _inject.Inject(requestCell);
                        requestCell.Configure(_facebookManager, _imageCache, request);
                    }
                }

                // Sets the ask-friends button from the current connection; later changes arrive
                // through OnNetworkStatusChanged.
                _askFriendsButton.interactable = NetworkHelper.IsOnline();
            }
        }
        
        public override void OnPostConstruct()
        {
            // Button listeners are added once at construction, unlike the service listeners, which
            // Configure adds and OnDisable removes.
            _askFriendsButton.onClick.AddListener(OnNoRequestsAskFriendsButtonPressed);
            _acceptAndSendButton.onClick.AddListener(OnRequestsAvailableSendAllButtonPressed);
            _loginButton.onClick.AddListener(OnFBLoginButtonPressed);

            base.OnPostConstruct();
        }

        private void OnNoRequestsAskFriendsButtonPressed()
        {
            ShowMultiFriendSelectorAsyncCommand cmd = _commandFactory.Get<ShowMultiFriendSelectorAsyncCommand>();
            cmd.ExecuteAsync(MultiFriendSelectorType.Ask, null);
        }

        private void OnRequestsAvailableSendAllButtonPressed()
        {
            StartCoroutine(SendAllEnumerator());
        }

        private IEnumerator SendAllEnumerator()
        {
            FacebookConsumeLivesCommand consumeAllCmd = _commandFactory.Get<FacebookConsumeLivesCommand>();
            // Hands the whole current request list to the consume command. The view itself is
            // redrawn only when the service raises one of the signals subscribed in Configure.
            yield return consumeAllCmd.Run(_requestService.InboxData.LifeRequestList);
        }

        private void ClearCellContainer()
        {
            if (_cellContainer == null)
            {
                return;
            }
            // Destroy takes effect only at the end of the frame, so childCount stays fixed during
            // this loop and index i reaches every child. The old cells stay visible until then.
            for (int i = 0; i < _cellContainer.childCount; i++)
            {
                ClearCell(i);
            }
        }

        private void ClearCell(int cellIndex)
        {
            Destroy(_cellContainer.GetChild(cellIndex).gameObject);
        }

        private void OnNetworkStatusChanged(NetworkStateChangeManager.OnlineState state)
        {
            // Any state other than Online disables the button.
            _askFriendsButton.interactable = state == NetworkStateChangeManager.OnlineState.Online;
        }

        private IEnumerator LoginProcess()
        {
            // When offline, shows the offline popup and ends without trying to log in.
            if (NetworkHelper.IsOffline())
            {
                _commandFactory.Get<ShowOfflinePopupAsyncCommand>().ExecuteAsync();
                yield break;
            }

            PerformFacebookLoginProcessAsyncCommand cmd = _commandFactory.Get<PerformFacebookLoginProcessAsyncCommand>();
            // Waits for the whole login flow, passing DiscardFromQueue as its timeout behaviour.
            yield return cmd.Run(TimeoutBehaviourType.DiscardFromQueue);

            if (cmd.Successful)
            {
                // On success the inbox closes; on failure it stays open on the login panel.
                Dismiss();
            }
        }

        private void OnFBLoginButtonPressed()
        {
            StartCoroutine(LoginProcess());
        }

        #endregion
    }
}
