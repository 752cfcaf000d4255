/// <summary>
/// Three location-awareness modes with explicit values zero to two.
/// </summary>
public enum MoPubLocationAwareness
{
    TRUNCATED = 0,
    DISABLED = 1,
    NORMAL = 2
}
