/*
 * Increments an achievement and yields until the achievement manager dispatches
 * AchievementUnlockedSignal, whatever the result or the achievement type.
 */
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.Achievements;
using System.Collections;
using UnityEngine;

namespace Alsanor.DiamondDash.Services.Achievements
{
    public class IncrementAchievementCommand : BaseAsyncCommand
    {
        [Inject]
        protected IAchievementManager _achievementManager;
		
		bool _isProcessing;
		
		public Coroutine ExecuteAsync(Achievement.Type type, int progression){
			return StartCoroutine(Run (type, progression));
		}
		
		IEnumerator Run(Achievement.Type type, int progression){
			_isProcessing = true;
			// The listener is added before the call because an implementation may dispatch
			// synchronously inside IncrementAchievement, and a later subscription would miss that
			// dispatch.
			_achievementManager.AchievementUnlockedSignal.AddListenerOnce (AchievmentUnlockHaendler);
			_achievementManager.IncrementAchievement (type, progression);
			
			yield return new WaitUntil (() => {
				return !_isProcessing;
			});
		}
		
		/// <summary>
		/// Any achievement's dispatch reaches this handler, and the result is ignored, so success
		/// and failure both end the wait.
		/// </summary>
		void AchievmentUnlockHaendler(bool result, Achievement.Type achievementType){
			_achievementManager.AchievementUnlockedSignal.RemoveListener(AchievmentUnlockHaendler);
			_isProcessing = false;
		}
    }
}
