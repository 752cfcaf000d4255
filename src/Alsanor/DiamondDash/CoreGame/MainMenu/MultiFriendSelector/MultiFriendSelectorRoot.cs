/*
 * Dialog that lets the player send lives to, or ask lives from, Facebook friends who are also
 * weekly-tournament opponents. Rebuild filters the opponents by cooldown and by the implicitly
 * preselected ids, syncs the cell list with the result, updates the header, icon and cooldown bar,
 * and sets the confirm button. It runs once from Configure and again on every tournament model
 * change and after each confirm. Confirm sends the selected ids plus the preselected ids. In Send
 * mode, closing the dialog also sends any preselected ids that are still unsent. When a rebuild
 * leaves no cells, the dialog closes itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using Alsanor.DiamondDash.CoreGame.MainMenu.MultiFriendSelector.Prefabs;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.Models;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.Social.Facebook;


namespace Alsanor.DiamondDash.CoreGame.MainMenu.MultiFriendSelector
{
	public class MultiFriendSelectorRoot : ModalSceneRoot
	{
		/// <summary>
		/// Read from the manager on every access, so each rebuild sees the current friend set.
		/// </summary>
		private Dictionary<string, FacebookUserData> AllFacebookFriends => _facebookManager.MainUserFriends;

		[Inject]
		private CommandFactory _commandFactory;
		[Inject]
		private IImageCacheService _imageCacheService;
		[Inject]
		private IFacebookManager _facebookManager;
		[Inject]
		private WeeklyTournamentModel _wtModel;

		[SerializeField]
		private Transform _playerCellsContainer;
		[SerializeField]
		private MfsCell _mfsCellPrefab;
		[SerializeField]
		private Button _confirmBtn;
		[SerializeField]
		private TextMeshProUGUI _confirmBtnTxt;
		[SerializeField]
		private TextMeshProUGUI _headerTxt;
		[SerializeField]
		private Image _iconImg;
		[SerializeField]
		private ProgressBar _friendsBar;

		private MultiFriendSelectorType _type;
		/// <summary>
		/// Ids the game requires in the request; they are never shown as cells, they reduce the
		/// cell limit and they enable confirm. They are emptied once sent.
		/// </summary>
		private string[] _implicitPreselectedUserIds;
		/// <summary>
		/// Set on the first dismiss so later close requests do nothing.
		/// </summary>
		private bool _isDismissing;


		/// <summary>
		/// preselectedUserIds must not be null, because its Length is read during the rebuild.
		/// Rebuild(true) runs before the model listener is added, so the bar is configured before
		/// any SetProgress call.
		/// </summary>
		public void Configure(MultiFriendSelectorType type, string[] preselectedUserIds)
		{
			_type = type;
			_implicitPreselectedUserIds = preselectedUserIds;

			Rebuild(true);

			_confirmBtn.onClick.AddListener(OnConfirmPressed);
			_wtModel.ModelChangedSignal.AddListener(OnModelChanged);
		}

		/// <summary>
		/// Removing the listener stops model changes from rebuilding a destroyed dialog.
		/// </summary>
		protected override void OnDestroy()
		{
			_wtModel.ModelChangedSignal.RemoveListener(OnModelChanged);

			base.OnDestroy();
		}


		private void OnModelChanged() => Rebuild();

		private void Rebuild(bool init = false)
		{
			RespawnPlayerList(out var totalPlayersCount, out var spawnedPlayersCount, out var inCooldownPlayersCount);

			// Share of opponents in cooldown: 3 of 12 gives 0.25. With no opponents, 0f/0 gives
			// NaN, which the bar receives unchanged.
			var cooldownProgress = (float)inCooldownPlayersCount / totalPlayersCount;
			string barText;

			// Update static dialog component based on given FriendSelectorType.
			switch (_type)
			{
				case MultiFriendSelectorType.Send:
					_headerTxt.text = L.Format("title_send_life_multi_grid_iphone");
					_confirmBtnTxt.text = L.Format("app_requests_button_send_life");
					_iconImg.sprite = SpriteDatabase.Instance.SendLive;
					barText = L.Format("text_NMFS_SendTo_NofN_Friends", inCooldownPlayersCount, totalPlayersCount);
					break;
				case MultiFriendSelectorType.Ask:
					_headerTxt.text = L.Format("title_ask_life_multi_grid_iphone");
					_confirmBtnTxt.text = L.Format("button_ask");
					_iconImg.sprite = SpriteDatabase.Instance.AskLive;
					barText = L.Format("text_NMFS_Asked_NofN_Friends", inCooldownPlayersCount, totalPlayersCount);
					break;
				default:
					throw new NotImplementedException(
						"The handling for the given MultiFriendSelectorType'" +
						_type +
						"' is not defined."
					);
			}

			// The first build configures the bar; later builds only update its progress and text.
			if (init)
				_friendsBar.Configure(cooldownProgress, barText);
			else
				_friendsBar.SetProgress(cooldownProgress, barText);

			UpdateConfirmButtonState();

			// When no one is left to pick, the dialog closes; in Send mode that close still sends
			// the preselected ids.
			if (spawnedPlayersCount == 0)
				StartCoroutine(DismissEnumerator());
		}

		private void RespawnPlayerList(out int totalPlayersCount, out int spawnedPlayersCount, out int playerCountInCooldown)
		{
			// Respawn player based on cooldown.
			var playersToSpawn = GetPlayersToSpawn(out totalPlayersCount, out playerCountInCooldown);
			RespawnPlayerCells(playersToSpawn);

			spawnedPlayersCount = playersToSpawn.Count;
		}

		private Dictionary<string, FacebookUserData> GetPlayersToSpawn(out int totalPlayersCount, out int playerCountInCooldown)
		{
			// The preselected ids take up slots, so a limit of 50 with 2 preselected leaves 48
			// cells.
			var maxPlayersToSpawn = DdConfiguration.Menu.MultiFriendSelector.MaxFriendCount - _implicitPreselectedUserIds.Length;
			var allFbFriends = AllFacebookFriends;
			var wtPlayers = GetWtPlayers();

			// An opponent counts as in cooldown when the remaining seconds for this dialog's type
			// are above zero.
			playerCountInCooldown = wtPlayers.Count(p => GetPlayerCooldown(_type, p) > 0);

			// Calculate the FB friends to spawn based on the given wtPlayers and filter callback. 
			var fbFriendsToSpawn = 
				FacebookHelper.GetFacebookFriendsFilteredByWTPlayers(
					allFbFriends, 
					wtPlayers, 
					maxPlayersToSpawn, 
					(fbUser, wtPlayer) =>
					{
						var isImplicitPreselected = _implicitPreselectedUserIds.Contains(fbUser.UserId);
						var cooldown = GetPlayerCooldown(_type, wtPlayer);

						// A friend gets a cell only if they are not preselected and their cooldown
						// has run out.
						return !isImplicitPreselected && cooldown <= 0;
					}
				);

			totalPlayersCount = wtPlayers.Count;

			return fbFriendsToSpawn;
		}

		private void RespawnPlayerCells(Dictionary<string, FacebookUserData> playersToSpawn)
		{
			// Destroy all MfsCells which do not represent a player over the given WT Model.
			var spawnedCells = GetSpawnedCells();

			foreach (var spawnedCell in spawnedCells)
			{
				// Cells are kept or destroyed by whether their user data is among the values to
				// spawn. Kept cells retain their current toggle state.
				var removeSpawnedCell = !playersToSpawn.ContainsValue(spawnedCell.FbUserData);

				if (removeSpawnedCell)
					Destroy(spawnedCell.gameObject);
			}

			// Spawn new player cells if needed.
			foreach (var playerToSpawn in playersToSpawn)
			{
				var fbUserDataToConfigure = playerToSpawn.Value;
				var maybeSpawnedCell = spawnedCells.Find(cell => cell.FbUserData == fbUserDataToConfigure);

				// Unity's Object bool conversion makes this true when Find returned null, meaning
				// the player has no cell yet.
				if (maybeSpawnedCell == false)
				{
					var spawnedCell = Instantiate(_mfsCellPrefab, _playerCellsContainer).GetComponent<MfsCell>();
					spawnedCell.Configure(fbUserDataToConfigure, _imageCacheService, OnListEntrySelectionStateChanged);
				}
			}

			// The container's children changed, so its layout is marked for rebuilding.
			LayoutRebuilder.MarkLayoutForRebuild(_playerCellsContainer as RectTransform);
		}

		private void OnConfirmPressed() => StartCoroutine(ConfirmEnumerator());

		private IEnumerator ConfirmEnumerator()
		{
			// The ids are gathered before the preselected array is cleared, so they are still
			// included in this send.
			var userList = GetFacebookIdsToSendRequestTo();
			// Preselected ids are sent once with the confirm; they are cleared before the send so
			// that a dismiss started meanwhile does not send them again.
			_implicitPreselectedUserIds = new string[0];
			yield return SendRequestsEnumerator(userList);
			// Rebuilding after the send filters by cooldown again and may close the dialog if no
			// one remains.
			Rebuild();
		}

		/// <summary>
		/// Every close goes through DismissEnumerator, so the once-only guard and the Send-mode
		/// flush both apply.
		/// </summary>
		public override void Dismiss() => StartCoroutine(DismissEnumerator());

		private IEnumerator DismissEnumerator()
		{
			// The dialog is dismissed only once, even if closing is requested again meanwhile.
			if (_isDismissing)
				yield break;
			_isDismissing = true;

			// Only Send mode flushes leftover preselected ids on close; Ask mode closes without
			// sending them.
			if (_type == MultiFriendSelectorType.Send && _implicitPreselectedUserIds.Length > 0)
			{
				var preselectedUserIds = _implicitPreselectedUserIds.ToList();
				_implicitPreselectedUserIds = new string[0];
				yield return SendRequestsEnumerator(preselectedUserIds);
			}

			base.Dismiss();
		}

		private IEnumerator SendRequestsEnumerator(List<string> facebookPlayerIds)
		{
			switch (_type)
			{
				case MultiFriendSelectorType.Send:
					// Sending.
					var sendLivesCommand = _commandFactory.Get<FacebookSendLivesCommand>();
					yield return sendLivesCommand.ExecuteAsync(facebookPlayerIds);
					break;
				case MultiFriendSelectorType.Ask:
					// Asking.
					var askLivesCommand = _commandFactory.Get<FacebookAskLivesCommand>();
					yield return askLivesCommand.ExecuteAsync(facebookPlayerIds);
					break;
				default:
					// Any selector type other than Send or Ask throws.
					throw new ArgumentOutOfRangeException();
			}
		} 

		private void OnListEntrySelectionStateChanged(bool newValue) => UpdateConfirmButtonState();

		private void UpdateConfirmButtonState()
		{
			var isDirty = false;
			// Automatically allow to confirm if we have implicit pre selected players by the game requirements.
			if (_implicitPreselectedUserIds.Length > 0)
			{
				isDirty = true;
			}
			else
			{
				// Iterate over all player and search for a selected player. Set dirty state if found.
				var spawnedCells = GetSpawnedCells();

				foreach (var cell in spawnedCells)
				{
					if (cell.IsSelected)
					{
						isDirty = true;

						break;
					}
				}
			}

			// Set button interactivity based on dirty state.
			_confirmBtn.interactable = isDirty;
		}

		private static int GetPlayerCooldown(MultiFriendSelectorType mfsType, WeeklyTournamentPlayerModel wtPlayer)
		{
			// Returns the remaining cap seconds for the dialog's type; a value above zero means
			// the player is in cooldown.
			return mfsType == MultiFriendSelectorType.Send ?
				wtPlayer.BackendPlayerData.SendLifeCapRemainingSeconds :
				wtPlayer.BackendPlayerData.AskLifeCapRemainingSeconds;
		}

		private List<WeeklyTournamentPlayerModel> GetWtPlayers() => _wtModel.GetOpponents();

		private List<string> GetFacebookIdsToSendRequestTo()
		{
			var userList = new List<string>();
			// The click sound plays here, when the ids are gathered on confirm.
			AudioManager.Play(AudioManager.AvailableSounds.Click);

			// Add list of all selected cells.
			var spawnedCells = GetSpawnedCells();

			foreach (var cell in spawnedCells)
			{
				if (cell.IsSelected)
				{
					// Selected cell ids come first, then the preselected ids; preselected friends
					// never get cells, so the two parts do not overlap within one build.
					userList.Add(cell.FbUserData.UserId);
				}
			}

			// Add list of all implicit pre selected players.
			userList.AddRange(_implicitPreselectedUserIds);

			return userList;
		}

		private List<MfsCell> GetSpawnedCells()
		{
			// Called with no includeInactive argument, so inactive cells are left out.
			var mfsCells = _playerCellsContainer.GetComponentsInChildren<MfsCell>();
			return mfsCells.ToList();
		}
	}
}
