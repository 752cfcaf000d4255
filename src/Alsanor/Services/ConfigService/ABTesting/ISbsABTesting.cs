/*
 * Exposes tracking data and AB test group assignments as strings.
 */
namespace Alsanor.Services.ConfigService.ABTesting
{
    public interface ISbsABTesting
    {
        string trackingData { get; }
        string abTestGroups { get; }
    }
}
