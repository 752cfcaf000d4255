using System;
using JetBrains.Annotations;

namespace Alsanor.DiamondDash.Foundation.Injection
{
    /// <summary>
    /// MeansImplicitUse keeps IDE analysis from flagging marked members as unused; fields and
    /// properties accept it.
    /// </summary>
    [MeansImplicitUse]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class Inject : Attribute
    {
        public Inject()
        {
        }
    }
}
