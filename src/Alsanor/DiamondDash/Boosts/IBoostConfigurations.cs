/*
 * Looks up a BoostConfiguration by BoostType.BaseType through a read-only indexer, and also
 * exposes Initialize.
 */
using Alsanor.DiamondDash.CoreGame.Models;

namespace Alsanor.DiamondDash.Boosts;

public interface IBoostConfigurations
{
    BoostConfiguration this[global::Alsanor.DiamondDash.CoreGame.Models.BoostType.BaseType boostBaseType] { get; }
    void Initialize();
}
