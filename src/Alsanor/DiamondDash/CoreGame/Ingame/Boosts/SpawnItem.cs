/*
 * Wraps a spawned Boost with a lifetime: the constructor starts a DelayHandler countdown,
 * UpdateLifeTime must be called repeatedly to advance it, and when it ends the listener receives
 * the current group id and the boost.
 */
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Boosts
{
    public class SpawnItem
    {
        private string _groupId;
        public delegate void LifeTimeExpiredListener(string groupId, Boost boost);
        private DelayHandler _delayHandler;

        public SpawnItem(string groupId, Boost boost, float lifeTime, LifeTimeExpiredListener onLifeTimeExpired)
        {
            _groupId = groupId;
            Boost = boost;
            // The lambda reads _groupId when it fires, so an UpdateGroupId call before expiry
            // changes the id the listener gets.
            _delayHandler = new DelayHandler(() => { onLifeTimeExpired(_groupId, Boost); });
            _delayHandler.StartDelay(lifeTime);
        }

        public Boost Boost { get; private set; }

        public void UpdateLifeTime()
        {
            _delayHandler.Update();
        }

        public void UpdateGroupId(string groupId)
        {
            _groupId = groupId;
        }
    }
}
