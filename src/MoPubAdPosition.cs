/// <summary>
/// Screen anchor positions for an ad, numbered zero to six.
/// </summary>
public enum MoPubAdPosition
{
    TopLeft = 0,
    TopCenter = 1,
    TopRight = 2,
    Centered = 3,
    BottomLeft = 4,
    BottomCenter = 5,
    BottomRight = 6
}
