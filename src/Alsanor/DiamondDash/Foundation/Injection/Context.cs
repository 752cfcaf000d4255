namespace Alsanor.DiamondDash.Foundation.Injection
{
    /// <summary>
    /// The <see cref="Context"/> object represents is supposed to be a top-level context of an application.
    /// It will contain any needed injectors and offer interfaces for constructing more granular Contexts.
    /// </summary>
    public abstract class Context
    {
        /// <summary>
        /// This Injector will be used to resolve all Inject dependencies in this context.
        /// </summary>
        public readonly Injector Injector;

        /// <summary>
        /// A new context object has to be initialized with another context that will act as a parent for the injector tree.
        /// The Context can be null if it is the root of all contexts.
        /// </summary>
        /// <param name="parent">Context.</param>
        public Context(Context parent)
        {
            // Each child gets its own Injector built on the parent's Injector, forming a tree; a
            // null parent makes this a root whose Injector has no parent.
            if(parent != null)
            {
                this.Injector = new Injector(parent.Injector);
            }
            else
            {
                this.Injector = new Injector(null);
            }
        }
    }
}
