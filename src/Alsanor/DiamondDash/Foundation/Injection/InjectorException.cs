using System;

namespace Alsanor.DiamondDash.Foundation.Injection
{
    /// <summary>
    /// Exception to be thrown in case of Injector encounters an error, e.g. if no instance can be resolved for a requested type.
    /// </summary>
    public class InjectorException : Exception
    {
        /// <summary>
        /// Carries a message only; no inner exception is passed on.
        /// </summary>
        public InjectorException(string message) : base(message)
        {
        }
    }
}
