/*
 * Claims the reward of a regular event. It skips events that are already claimed or not active for
 * the main player, marks the reward claimed locally, then sends ClaimEventCall with the
 * KeepInQueue timeout behaviour. After a successful or timed-out response, it applies all reward
 * entries to the boosts in one transaction. It then shows one reward popup per entry, waiting for
 * each popup before the next. The popup text and reward type depend on the event type, and plural
 * text keys are chosen when an entry's amount exceeds 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.RegularEvents.Enum;
using Alsanor.DiamondDash.Services.SpinningWheel;

namespace Alsanor.DiamondDash.Commands
{
    public class ClaimEventCommand : BaseAsyncCommand
    {
        [Inject] private IBackend _backend;
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private IRegularEventsModel _eventsModel;
        [Inject] private CommandFactory _commandFactory;
        
        public Coroutine ExecuteAsync(RegularEventModel evtModel)
        {
            return StartCoroutine(Run(evtModel));
        }

        private IEnumerator Run(RegularEventModel evtModel)
        {
            bool isClaimed = evtModel.Reward.Claimed;
            bool isActive = evtModel.IsActive(_mainPlayer);
            
            if (isClaimed)
            {
                yield break;
            }

            if (!isActive)
            {
                yield break;
            }

            // The local claim happens before the request, so a failed response that is not a
            // timeout leaves the event claimed locally with no rewards applied.
            _eventsModel.ClaimRewardLocal(evtModel);

            ClaimEventCall ev = new ClaimEventCall(evtModel.Id);
            yield return _backend.Request(ev, Backend.TimeoutBehaviourType.KeepInQueue);

            // A timeout is treated like success: the rewards below are granted without a confirmed
            // server response.
            bool globalRequestWasTakenAway = ev.Response.IsTimeout;
            
            if (!globalRequestWasTakenAway && !ev.Response.Successful)
            {
                yield break;
            }
            
            // A null or empty rewards map ends the command right after the claim.
            if (evtModel.Reward.Rewards != null && evtModel.Reward.Rewards.Count > 0)
            {
                _mainPlayer.ExecuteTransaction(new UpdateBoostAfterEventsTransaction(evtModel.Reward.Rewards));

                // One popup is shown per dictionary entry, in the dictionary's enumeration order,
                // and each popup is awaited before the next.
                foreach (KeyValuePair<string, int> entry in evtModel.Reward.Rewards)
                {
                    var title = L.Format("income_gift");
                    // For example, an EmpoweredColor entry with value 2 uses key
                    // "income_color_pl", while a value of 1 uses "income_color".
                    var declination = entry.Value > 1 ?  "_pl" : string.Empty;
                    
                    switch (evtModel.EventType)
                    {
                        case RegularEventType.EmpoweredColor:
                            yield return _commandFactory
                                .Get<ShowRewardPopupAsyncCommand>()
                                .ExecuteAsync(title, L.Format("income_color" + declination, entry.Value), 
                                    new Dictionary<RewardType, int> {{RewardType.EnhancedColor, entry.Value}}, true, true);
                            break;
                        // Both hole event variants share the same hole text and the EnhancedHole
                        // reward type.
                        case RegularEventType.EmpoweredHoleBinary:
                        case RegularEventType.EmpoweredHoleSuperNova:
                            yield return _commandFactory
                                .Get<ShowRewardPopupAsyncCommand>()
                                .ExecuteAsync(title, L.Format("income_hole" + declination, entry.Value), 
                                    new Dictionary<RewardType, int> {{RewardType.EnhancedHole, entry.Value}}, true, true);
                            break;
                        case RegularEventType.EmpoweredCube:
                            yield return _commandFactory
                                .Get<ShowRewardPopupAsyncCommand>()
                                .ExecuteAsync(title, L.Format("income_sort" + declination, entry.Value), 
                                    new Dictionary<RewardType, int> {{RewardType.EnhancedSort, entry.Value}}, true, true);
                            break;
                        // MoreLuckyGems is shown with the bomb text key and RewardType.Bomb.
                        case RegularEventType.MoreLuckyGems:
                            yield return _commandFactory
                                .Get<ShowRewardPopupAsyncCommand>()
                                .ExecuteAsync(title, L.Format("income_bomb" + declination, entry.Value), 
                                    new Dictionary<RewardType, int> {{RewardType.Bomb, entry.Value}}, true, true);
                            break;
                        // An unhandled event type throws here, after the reward transaction has
                        // already been executed.
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }
    }
}
