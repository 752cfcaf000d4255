using System.Collections.Generic;

namespace Alsanor.Services.ErrorAnalytics
{
    //This only the entry point for all implementations.
    public interface IConsumer
    {
        /// <summary>
        /// This could be used to start and monitor the sending of an error log for a certain product.
        /// </summary>
        IEnumerator<bool> Consume(string product);
    }
}
