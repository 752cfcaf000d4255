namespace PuzzleCore;

/// <summary>
/// Internal and distinct from Alsanor.Coroutines.IPoolable, which uses Release instead of Clear.
/// </summary>
internal interface IPoolable
{
    void Clear();
}
