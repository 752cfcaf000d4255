using System.Collections.Generic;

namespace Alsanor.Services.ConfigServiceV2
{
    /// <summary>
    /// Values are Failed 0, Unchanged 1 and Success 2. A zero-initialised FetchResult reads as
    /// Failed.
    /// </summary>
    public enum FetchResult
    {
        Failed,
        /// <summary>
        /// A test for == Success alone treats an unchanged fetch the same as a failure.
        /// </summary>
        Unchanged,
        Success
    }

    /// <summary>
    ///     Configuration service that consults the
    ///     SBS Config Backend for game configuration changes.
    /// </summary>
    public interface ISbsConfigService
    {
        /// <summary>
        ///     Gets the latest config as json.
        /// </summary>
        string GetLatestJson();

        /// <summary>
        ///     Fetch configuration from SBS Config Backend.
        /// </summary>
        /// <param name="timeout">The overall timeout</param>
        IEnumerator<SbsConfigService.Result> Fetch(int timeout = 15);

        /// <summary>
        ///     Clears the config cache.
        /// </summary>
        void ClearConfigCache();

        /// <summary>
        /// This is the only member with a setter, so it can be switched at runtime.
        /// </summary>
        bool BundledOnly { get; set; }

        /// <summary>
        /// Retrieves array of AB tests.
        /// </summary>
        /// <returns>Array of AbTestConfigs.</returns>
        IEnumerator<AbTestConfig> GetAbTestConfig();

        /// <summary>
        /// Can be used to force specific AB tests during debugging.
        /// </summary>
        /// <param name="abTestString">String must be in format "test1:group1;test2:group2".</param>
        void ForceAbTests(string abTestString);

        /// <summary>
        /// Gets information about AB test.
        /// </summary>
        string AbTests { get; }
    }

    /// <summary>
    ///     Type-safe version of <c>ISbsConfigService</c>.
    /// </summary>
    /// <typeparam name="T">The type of the configuration</typeparam>
    public interface ISbsConfigService<out T>
    {
        /// <summary>
        ///     Gets the latest config.
        /// </summary>
        T GetLatest();
    }
}
