/*
 * Syncs the free spins and jackpot counters of the wooden and diamond wheels from the backend's
 * daily spin setup. The request is skipped entirely while the PlayerPrefs key
 * ddu_SpinningWheelData_needs_be_sync exists. Jackpot counters keep the larger of the server and
 * local values, while free spins from the server are added to the local spin tickets. After a
 * non-null response is applied, the key is written and PlayerPrefs saved, so later runs skip the
 * request until the key is removed.
 */
using System;
using System.Collections;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;

namespace Alsanor.DiamondDash.Commands
{
    public class DailySpinSetupCommand : BackendAsyncCommand
    {
        [Inject] private IBackend _backend;
        [Inject] private IMainPlayer _mainPlayer;
        public bool Successful = false;

        /// <summary>
        /// The timeout behaviour defaults to Wait and is passed straight to the backend request.
        /// </summary>
        public override IEnumerator Run(TimeoutBehaviourType timeoutBehaviourType = TimeoutBehaviourType.Wait)
        {
            // The free spins and jackpot counters will not be updated
            // if has the new dirty bit set.
            // We check against the new key since the dirty bit is consumed
            // by a Tournament Event after it syncs.
          if (!PlayerPrefs.HasKey("ddu_SpinningWheelData_needs_be_sync"))
            {
                DailySpinSetupCall call = new DailySpinSetupCall();
                yield return _backend.Request(call, timeoutBehaviourType);
				
                if (call.IsError)
                {
                    Debug.LogWarning("Error calling /daily_spin/setup: " + call.Response.ErrorDescription);
                }
                else
                {
                    DailySpinSetupCall.BackendResponse response = call.ParseResponse();

                    if (response != null)
                    {
                        // Update Wooden setup
                        ISpinningWheelInventory woodenInventory = _mainPlayer.GetSpinningWheelInventory(WheelType.WoodenWheel);

                        if (response.Wood.Jackpot != null)
                        {
                            // For example, if the server reports 2 jackpots won and the local
                            // counter is 3, the counter stays 3; Math.Max means these counters
                            // never go down here.
                            woodenInventory.SetJackpotsWonCounter(Math.Max(response.Wood.Jackpot.Won, woodenInventory.GetJackpotsWonCounter()));
                            woodenInventory.SetJackpotBarCounter(Math.Max(response.Wood.Jackpot.Level, woodenInventory.GetJackpotBarCounter()));
                        }
                        // This update is additive: 4 free spins from the server plus 1 local
                        // ticket gives 5. The key written below keeps later runs from adding the
                        // same spins again.
                        woodenInventory.SetSpinTickets(response.Wood.FreeSpins + woodenInventory.GetSpinTickets());

                        // Update Diamond setup
                        ISpinningWheelInventory diamondInventory = _mainPlayer.GetSpinningWheelInventory(WheelType.DiamondWheel);

                        if (response.Diamond.Jackpot != null)
                        {
                            diamondInventory.SetJackpotsWonCounter(Math.Max(response.Diamond.Jackpot.Won, diamondInventory.GetJackpotsWonCounter()));
                            diamondInventory.SetJackpotBarCounter(Math.Max(response.Diamond.Jackpot.Level, diamondInventory.GetJackpotBarCounter()));
                        }
                        diamondInventory.SetSpinTickets(response.Diamond.FreeSpins + diamondInventory.GetSpinTickets());

                        // HasKey tests only that the key is present, so the stored value 0 is
                        // never read by this check.
                        PlayerPrefs.SetInt("ddu_SpinningWheelData_needs_be_sync", 0);
                        PlayerPrefs.Save();
                    }
                    
                    // Set for any non-error response, including a null parse result where nothing
                    // was applied; a run skipped by the key check leaves it untouched.
                    Successful = true;
                }
            }
        }
    }
}
