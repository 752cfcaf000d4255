/*
 * Unlocks an achievement and yields until AchievementUnlockedSignal fires; the coroutine never
 * checks whether the report succeeded.
 */
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.Achievements;
using System.Collections;
using UnityEngine;

namespace Alsanor.DiamondDash.Services.Achievements 
{
    public class UnlockAchievementCommand : BaseAsyncCommand
    {
        [Inject]
        protected IAchievementManager _achievementManager;
		
		bool _isProcessing;
		
		public Coroutine ExecuteAsync(Achievement.Type type){
			return StartCoroutine(Run (type));
		}
		
		IEnumerator Run(Achievement.Type type){
			_isProcessing = true;
			// Listening before calling UnlockAchievement means a synchronous dispatch from inside
			// the call still clears the flag.
			_achievementManager.AchievementUnlockedSignal.AddListenerOnce (AchievmentUnlockHaendler);
			_achievementManager.UnlockAchievement (type);
			
			yield return new WaitUntil (() => {
				return !_isProcessing;
			});
		}
		
		void AchievmentUnlockHaendler(bool result, Achievement.Type achievementType){
			_achievementManager.AchievementUnlockedSignal.RemoveListener(AchievmentUnlockHaendler);
			// Clearing the flag lets the WaitUntil in Run finish on its next check.
			_isProcessing = false;
		}
    }
}
