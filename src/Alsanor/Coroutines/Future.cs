using System;
using System.Collections;
using System.Collections.Generic;

namespace Alsanor.Coroutines;

/// <summary>
/// The outcome of a started routine: completed or not, and the exception that ended it, if any.
/// </summary>
public class Future
{
    public bool IsCompleted { get; protected set; }

    public Exception Exception { get; protected set; }

    public bool IsFaulted => Exception != null;

    public static Future<T> FromResult<T>(T result)
    {
        var future = new Future<T>();
        future.SetResult(result);
        return future;
    }

    internal void Fail(Exception e)
    {
        Exception = e;
        IsCompleted = true;
    }

    internal void Finish()
    {
        IsCompleted = true;
    }

    /// <summary>
    /// Waits a frame at a time until the routine completes; rethrows its exception.
    /// </summary>
    public IEnumerator Await()
    {
        return AwaitRoutine();
    }

    private IEnumerator AwaitRoutine()
    {
        while (!IsCompleted)
        {
            yield return null;
        }
        if (Exception != null)
        {
            throw Exception;
        }
    }
}

/// <summary>
/// A future carrying the routine's result: the last T it yielded.
/// </summary>
public class Future<T> : Future
{
    private T result;

    public T Result
    {
        get
        {
            if (Exception != null)
            {
                throw Exception;
            }
            return result;
        }
    }

    internal void SetResult(T value)
    {
        result = value;
        IsCompleted = true;
    }

    /// <summary>
    /// A routine that ends with this future: it waits until completion, then yields the result
    /// (or throws the exception).
    /// </summary>
    public new IEnumerator<T> Await()
    {
        return new Routine<T>(AwaitResult());
    }

    private IEnumerator AwaitResult()
    {
        while (!IsCompleted)
        {
            yield return null;
        }
        if (Exception != null)
        {
            throw Exception;
        }
        yield return result;
    }
}
