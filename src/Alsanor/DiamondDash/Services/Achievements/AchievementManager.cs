/*
 * Wraps Google Play Games achievements behind a facade that forwards every call and signal to an
 * internal implementation; the constructor always picks the Google Play one, and a fake variant
 * reports success at once instead. Initialize must run first to activate the Play Games platform
 * behind UnityEngine.Social. A successful Authenticate also requests the achievement list
 * asynchronously, and until that list arrives GetAchievement returns null. Unlock and increment
 * results come back through AchievementUnlockedSignal, which the achievement commands wait on.
 */
using UnityEngine;
using GooglePlayGames.BasicApi;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using Alsanor.DiamondDash.Foundation.Signals;
using System;
using System.Linq;

namespace Alsanor.DiamondDash.Services.Achievements{
	public class AchievementManager : IAchievementManager{
		/// <summary>
		/// Holds the two signals shared by both implementations; they are created in the
		/// constructor so they exist before any listener subscribes, and the facade's signal
		/// properties return these same instances.
		/// </summary>
		public abstract class BaseAchievementManagerInternal{
			public Signal<bool> AuthenticateSignal {get;protected set;}
			
			public Signal<bool, Achievement.Type> AchievementUnlockedSignal {get;protected set;}
			
			protected BaseAchievementManagerInternal(){
				AuthenticateSignal = new Signal<bool>();
				AchievementUnlockedSignal = new Signal<bool, Achievement.Type> ();
			}
			
			public abstract void Initialize();
			
			public abstract void Authenticate();
			
			public abstract IAchievement GetAchievement(Achievement.Type type);
			
			public abstract bool IsAuthenticated();
			
			public abstract bool IsNativeUiAvaiable();
			
			public abstract void ShowNativeAchievementUi();
			
			public abstract void UnlockAchievement(Achievement.Type type);
			
			public abstract void IncrementAchievement(Achievement.Type type, int progression);
		}
		
		/// <summary>
		/// Makes no platform calls: authentication always succeeds, and every unlock or increment
		/// dispatches success synchronously, inside the call itself.
		/// </summary>
		class FakeAchievementManagerInternal : BaseAchievementManagerInternal{
			
			public FakeAchievementManagerInternal():base()
			{
					
			}
			
			public override void Initialize(){
				Debug.Log ("[GPGS] Init 'FakeAchievementManager' for achievements");
			}
			
			public override void Authenticate(){
				AuthenticateSignal.Dispatch (true);
			}
			
			public override IAchievement GetAchievement(Achievement.Type type){
				return null;
			}
			
			public override bool IsAuthenticated(){
				return true;
			}

			public override bool IsNativeUiAvaiable(){
				return false;
			}
			
			public override void ShowNativeAchievementUi(){
				Debug.LogWarning ("[GPGS] 'FakeAchievementManager' is Loadet can't open nativ ui.");
			}
			
			public override void UnlockAchievement(Achievement.Type type){
				AchievementUnlockedSignal.Dispatch (true, type);
			}
			
			public override void IncrementAchievement(Achievement.Type type, int progression){
				AchievementUnlockedSignal.Dispatch (true, type);
			}
		}
		
		class GooglePlayAchievementManagerInternal : BaseAchievementManagerInternal{
			IAchievement[] _achievements;

			public GooglePlayAchievementManagerInternal():base()
			{
					
			}
			
			public override void Initialize(){
				PlayGamesClientConfiguration _config = new PlayGamesClientConfiguration.Builder ().Build ();
			
				// InitializeInstance must come before Activate, which makes Play Games the
				// provider behind the UnityEngine.Social calls below.
				PlayGamesPlatform.InitializeInstance (_config);
				PlayGamesPlatform.DebugLogEnabled = false;
				PlayGamesPlatform.Activate ();
			
				Debug.Log ("[GPGS] Init 'GooglePlayAchievementManagerInternal' for achievements");
			}
			
			public override void Authenticate(){
				// A user who is already authenticated gets only the warning and no
				// AuthenticateSignal dispatch.
				if (IsAuthenticated ()) {
					Debug.LogWarning("[GPGS] User is already authenticated");
					return;
				}

				UnityEngine.Social.localUser.Authenticate((bool success) => {
					if (success) {
						Debug.Log ("[GPGS] Authenticate as '" + UnityEngine.Social.localUser.userName + "' with id: "+UnityEngine.Social.localUser.id);
						// The list loads asynchronously while the signal fires right away, so a
						// listener reacting to authentication may still see GetAchievement return
						// null.
						UnityEngine.Social.LoadAchievements (LoadAchievementsHaendler);
						AuthenticateSignal.Dispatch (true);
					} else {
						Debug.Log ("[GPGS] Authentication failed");
						AuthenticateSignal.Dispatch (false);
					}
				});
			}
			
			public override IAchievement GetAchievement(Achievement.Type type){
				// Returns null if the achievement list is missing or holds no matching ID.
				if (_achievements == null) {
					return null;
				}
				// Looks up the ID through AchievementMapping and returns the first loaded
				// achievement with that ID.
				return _achievements.FirstOrDefault(x => x.id == Achievement.AchievementMapping[type]);
			}
			
			public override bool IsAuthenticated(){
				return UnityEngine.Social.localUser.authenticated;
			}
			
			public override bool IsNativeUiAvaiable(){
				return IsAuthenticated ();
			}
			
			public override void ShowNativeAchievementUi(){
				if (!IsAuthenticated ()) {
					return;
				}
				Debug.Log ("[GPGS] Open nativ achievement ui.");
				UnityEngine.Social.ShowAchievementsUI ();
			}

			public override void UnlockAchievement(Achievement.Type type){
				// Returns without dispatching any signal when the user is not authenticated or the
				// loaded achievement is already completed; if the list has not loaded, the
				// completed check cannot apply and the report goes ahead.
				if (!IsAuthenticated () || (GetAchievement (type) != null && GetAchievement (type).completed)) {
					return;
				}

				// A progress of 100 reports the achievement as fully unlocked.
				UnityEngine.Social.ReportProgress (Achievement.AchievementMapping [type], 100, (bool success) => {
					if (success) {
						Debug.Log ("[GPGS] Unlook achievement '" + type + "'");
						AchievementUnlockedSignal.Dispatch (true, type);
					} else {
						Debug.Log ("[GPGS] Error at unlook achievement '" + type + "'");
						AchievementUnlockedSignal.Dispatch (false, type);
					}
				});
			}
			
			public override void IncrementAchievement(Achievement.Type type, int progression){
				if (!IsAuthenticated () || (GetAchievement (type) != null && GetAchievement (type).completed)) {
					return;
				}

				// Increments by the given number of steps through the Play Games API directly,
				// since UnityEngine.Social has no increment call; success and failure both go to
				// AchievementUnlockedSignal.
				PlayGamesPlatform.Instance.IncrementAchievement(Achievement.AchievementMapping[type], progression, (bool success) => {
					if (success) {
						Debug.Log ("[GPGS] Increment achievement '" + type + "' process to "+progression);
						AchievementUnlockedSignal.Dispatch (true, type);
					} else {
						Debug.Log ("[GPGS] Error at increment achievement '" + type + "'");
						AchievementUnlockedSignal.Dispatch (false, type);
					}
				});
			}
			
			void LoadAchievementsHaendler(IAchievement[] achievements)
			{
				// Each load replaces the whole cache, and GetAchievement reads only this array.
				_achievements = achievements;
			}
		}
		
		/// <summary>
		/// Every public member forwards to this implementation.
		/// </summary>
		BaseAchievementManagerInternal _achievementManagerInternal;
		
		public AchievementManager ()
		{
			_achievementManagerInternal = new GooglePlayAchievementManagerInternal ();
		}

		public Signal<bool> AuthenticateSignal{
			get {
				return _achievementManagerInternal.AuthenticateSignal;
			}
		}
			
		public Signal<bool, Achievement.Type> AchievementUnlockedSignal{
			get {
				return _achievementManagerInternal.AchievementUnlockedSignal;
			}
		}
		
		public void Initialize(){
			_achievementManagerInternal.Initialize();
		}
		
		public void Authenticate(){
			_achievementManagerInternal.Authenticate();
		}
		
		public IAchievement GetAchievement(Achievement.Type type){
			return _achievementManagerInternal.GetAchievement(type);
		}
		
		public bool IsAuthenticated(){
			return _achievementManagerInternal.IsAuthenticated();
		}
		
		public bool IsNativeUiAvaiable(){
			return _achievementManagerInternal.IsAuthenticated();
		}
		
		public void ShowNativeAchievementUi(){
			_achievementManagerInternal.ShowNativeAchievementUi();
		}
		
		public void UnlockAchievement(Achievement.Type type){
			_achievementManagerInternal.UnlockAchievement (type);
		}
		
		public void IncrementAchievement(Achievement.Type type, int progression){
			_achievementManagerInternal.IncrementAchievement (type, progression);
		}
	}
}
