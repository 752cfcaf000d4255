using System;

namespace PuzzleCore;

/// <summary>
/// Pairs an Action&lt;Exception&gt; callback with an IRejectable.
/// </summary>
public struct RejectHandler
{
    public Action<Exception> callback;
    public IRejectable rejectable;
}
