/*
 * Drives the tournament player-profile modal. Configure fills name, country, avatar and highest
 * league, and unlocks editing only when the profile belongs to the local player. Dismiss then
 * sends the chosen country and avatar to the backend and mirrors them into the shared tournament
 * model. The avatar dropdown calls back into this root, through OnAvatarPressed and
 * ImageCacheService.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament.UserProfile
{
    public class GtUserProfileRoot : ModalSceneRoot
    {
        /// <summary>
        /// Set in Configure. It gates editing in the UI, OnAvatarPressed and the save done in
        /// Dismiss.
        /// </summary>
        public bool _isMainPlayer;

        /// <summary>
        /// Public so PlayerAvatarDropdown can load the Facebook picture through this root.
        /// </summary>
        [Inject] 
        public IImageCacheService ImageCacheService;

        [Inject] 
        private IFacebookManager _facebookManager = null;
        
        [Inject] 
        private IBackend _backend;
        
        [Inject] 
        private CoroutineRunner _coroutineRunner;

        [Inject] 
        private GlobalTournamentModel _gtModel;

        [SerializeField] 
        private TextMeshProUGUI _playerName;

        [Header("Leagues")] 
        [SerializeField] 
        private TextMeshProUGUI _leagueName;

        [SerializeField] 
        private Image _leagueImage;

        [SerializeField] 
        private GlobalTournamentLeagueDataMappings _globalTournamentLeagueDataMappings;

        [Header("Flags")] 
        [SerializeField] 
        private GlobalTournamentFlagsDropdown _flagsDropdown;

        [SerializeField] 
        private TMP_Dropdown _flagsDropdownScript;

        [SerializeField] 
        private GameObject _editCountryImage;

        [Header("Avatars")] 
        [SerializeField] 
        private PlayerAvatarDropdown _avatarDropdown;
        
        [SerializeField] 
        private Dropdown _avatarDropdownScript;

        [SerializeField] 
        private GameObject _editPlayerAvatar;

        /// <summary>
        /// Order matters: _isMainPlayer is computed first, because the interactable and edit-icon
        /// settings below depend on it. The avatar dropdown receives this root and needs
        /// ImageCacheService already injected.
        /// </summary>
        public void Configure(GlobalTournamentPlayerModel gtPlayerModel)
        {
            _isMainPlayer = _facebookManager.IsMainPlayer(gtPlayerModel.FacebookUserData);
            
            _playerName.text = gtPlayerModel.FacebookUserData.FirstName;
            
            _flagsDropdown.Configure(gtPlayerModel.BackendUserData.Country);
            _avatarDropdown.Configure(this, gtPlayerModel);
            UpdateHighestLeague(gtPlayerModel);

            _flagsDropdownScript.interactable = _isMainPlayer;
            _avatarDropdownScript.interactable = _isMainPlayer;
            
            _editCountryImage.SetActive(_isMainPlayer);
            _editPlayerAvatar.SetActive(_isMainPlayer);
        }

        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// For the local player, the current dropdown selections are always sent, changed or not.
        /// The request runs on the injected runner, and the model is updated at once without
        /// waiting for the backend reply. Other players' profiles close without any request.
        /// </summary>
        public override void Dismiss()
        {
            if (_isMainPlayer)
            {
                string selectedCountry = _flagsDropdown.GetSelectedCountryCode();
                ProfileImage profileImage = _avatarDropdown.GetSelectedAvatar();
                GlobalTournamentUserCall gtUserCall = new GlobalTournamentUserCall(selectedCountry, profileImage);
                _coroutineRunner.StartRoutine(_backend.Request(gtUserCall));
                _gtModel.UpdateMainPlayerProfile(selectedCountry, profileImage);
            }
            
            base.Dismiss();
        }

        /// <summary>
        /// A pressed avatar cell becomes the chosen avatar; only the local player may change it.
        /// </summary>
        public void OnAvatarPressed(GtAvatarCell avatarCell)
        {
            if (!_isMainPlayer)
            {
                return;
            }

            _avatarDropdown.SelectAvatar(avatarCell.ProfileImage);
        }

        /// <summary>
        /// With no highest league the image is hidden. The league name text is not changed in that
        /// case.
        /// </summary>
        public void UpdateHighestLeague(GlobalTournamentPlayerModel gtPlayerModel)
        {
            GlobalTournamentLeague? globalTournamentLeague = gtPlayerModel.BackendUserData.HighestLeague;
            
            if (globalTournamentLeague != null)
            {
                GlobalTournamentLeagueDataMappings.LeagueDataMapping leagueDataMapping =
                    _globalTournamentLeagueDataMappings.GetLeagueDataMapping(gtPlayerModel.BackendUserData
                        .HighestLeague);

                _leagueImage.sprite = leagueDataMapping.LeagueImage;
                _leagueName.text = leagueDataMapping.GetLeagueName();
            }

            _leagueImage.gameObject.SetActive(globalTournamentLeague != null);
        }
    }
}
