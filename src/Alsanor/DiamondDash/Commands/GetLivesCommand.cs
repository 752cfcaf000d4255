/*
 * Requests lives from the backend for a given amount. If the response carries a life count in
 * gamestate.lifes, the player's lives are set to it through a transaction.
 */
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Commands
{
    /// <summary>
    /// Sets the live resource to an absolute amount, replacing the current value rather than adding
    /// to it.
    /// </summary>
    public class UpdateLivesTransaction : MainPlayerModelTransaction
    {
        private int _amount;
        public UpdateLivesTransaction(int amount)
        {
            _amount = amount;
        }

        public override void Execute(MainPlayer.MainPlayer mainPlayer)
        {
            mainPlayer.GetResourceData(ResourceType.Live).Set(_amount);
        }
    }
    public class GetLivesCommand : BaseAsyncCommand
    {
        [Inject] private IBackend _backend;
        [Inject] private IMainPlayer _mainPlayer;

        public Coroutine ExecuteAsync(int amount)
        {
            return StartCoroutine(Run(amount));
        }

        IEnumerator Run(int amount)
        {
            GetLifeCall call = new GetLifeCall(amount);
            yield return _backend.Request(call);

            // On an error the player's lives are left unchanged.
            if (call.IsError)
                yield break;

            var response = call.Response;
            UpdateMainPlayer(response);
        }

        private void UpdateMainPlayer(BackendCall.ResponseData response)
        {
            var jsonObject = response.JsonObject;
            // The update applies only when both gamestate and its lifes entry exist. The key is
            // spelled "lifes" in the response.
            if(jsonObject["gamestate"] != null && jsonObject["gamestate"]["lifes"] != null)
            {
                var lives = (int)jsonObject["gamestate"]["lifes"];
                // A backend count lower than the local one is still applied and only logged as a
                // downgrade. For example, local 5 and backend 3 end with 3 lives.
                if (_mainPlayer.Lives.Amount > lives)
                {
                    WooDebug.Log("[MainPlayer] Lives: "+_mainPlayer.Lives.Amount+" Backend: "+lives);
                    WooDebug.LogWarning("Downgrade Lives (from GetLife)");
                }
                _mainPlayer.ExecuteTransaction(new UpdateLivesTransaction(lives));
            }
        }
    }
}
