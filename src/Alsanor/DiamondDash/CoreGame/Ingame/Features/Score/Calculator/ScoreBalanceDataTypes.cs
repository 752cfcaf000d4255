/*
 * Enumerates the kinds of score balance data; Default is 0 and therefore the default value.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score.Calculator;

public enum ScoreBalanceDataTypes
{
    Default,
    MissionDiamondsToGold,
    DevCustom
}
