/*
 * Reads persisted config data and exposes its hash and AB test string.
 */
namespace Alsanor.Services.ConfigServiceV2
{
    public interface IReadableConfigSource
    {
        PersistedConfigData Read();

        string Hash { get; }

        string AbTests { get; }
    }
}
