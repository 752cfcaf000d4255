using System;
using JetBrains.Annotations;

namespace Alsanor.DiamondDash.Foundation.Injection
{
    /// <summary>
    /// MeansImplicitUse keeps IDE analysis from flagging marked properties as unused; only
    /// properties accept it.
    /// </summary>
    [MeansImplicitUse]
    [AttributeUsage(AttributeTargets.Property)]
    public class Inject : Attribute
    {
        public Inject()
        {
        }
    }
}
