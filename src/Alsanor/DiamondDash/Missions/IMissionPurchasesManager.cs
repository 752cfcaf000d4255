/*
 * Pays to complete or to replace a mission. Both methods return IEnumerator, so they are stepped
 * over frames as coroutines rather than finishing in one call.
 */
using System.Collections;
using Alsanor.DiamondDash.Missions.Core;

namespace Alsanor.DiamondDash.Missions
{
    public interface IMissionPurchasesManager
    {
        IEnumerator CompleteMissionByPaying(MissionPurchaseToken token, MissionModel missionModel);
        IEnumerator ReplaceMissionByPaying(MissionPurchaseToken token, MissionModel missionModel);
    }
}
