namespace Alsanor.Coroutines;

/// <summary>
/// A value or none. OptionalResult.None converts to every OptionalResult&lt;T&gt;, and a T
/// converts to an OptionalResult&lt;T&gt; holding it.
/// </summary>
public struct OptionalResult<T>
{
    public static readonly OptionalResult<T> None = default(OptionalResult<T>);

    private readonly T value;

    public OptionalResult(T value)
    {
        this.value = value;
        HasValue = true;
    }

    public bool HasValue { get; }

    public T Value
    {
        get
        {
            if (!HasValue)
            {
                throw new System.InvalidOperationException("OptionalResult has no value");
            }
            return value;
        }
    }

    public T ValueOrDefault => HasValue ? value : default(T);

    public static implicit operator OptionalResult<T>(T value)
    {
        return new OptionalResult<T>(value);
    }

    public static implicit operator OptionalResult<T>(OptionalResult none)
    {
        return None;
    }

    public override string ToString()
    {
        return HasValue ? "Some(" + value + ")" : "None";
    }
}

/// <summary>
/// The untyped none, and the factory of typed results.
/// </summary>
public struct OptionalResult
{
    public static readonly OptionalResult None = default(OptionalResult);

    public static OptionalResult<T> Create<T>(T value)
    {
        return new OptionalResult<T>(value);
    }
}
