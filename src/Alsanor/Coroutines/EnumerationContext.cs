namespace Alsanor.Coroutines;

/// <summary>
/// The context an IYieldOperation runs in.
/// </summary>
public class EnumerationContext
{
}
