/*
 * In-memory IBoostConfigurations whose entries are set directly, through the public dictionary or
 * the indexer setter. Initialize loads nothing, so looking up a base type that was never set
 * throws KeyNotFoundException.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.Models;

namespace Alsanor.DiamondDash.Boosts
{
    public class BoostConfigurationsStub : IBoostConfigurations
    {
        public Dictionary<BoostType.BaseType, BoostConfiguration> BoostConfigurations = new Dictionary<BoostType.BaseType, BoostConfiguration>();

        public BoostConfigurationsStub()
        {
        }

        public BoostConfiguration this[BoostType.BaseType boostBaseType]
        {
            get { return BoostConfigurations[boostBaseType]; }
            set { BoostConfigurations[boostBaseType] = value; }
        }

        public void Initialize()
        {
        }
    }
}
