using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alsanor.Coroutines;

/// <summary>
/// Runs routines on a hidden host object. A routine typed IEnumerator&lt;T&gt; results in the last
/// T it yields; nested routines it yields run inline (so their exceptions reach the outer routine's
/// Catch); anything else it yields (null, WaitForSeconds, AsyncOperation...) is waited on as Unity
/// does.
/// </summary>
public static class Coroutines
{
    private static CoroutineHost host;

    public static Future Start(IEnumerator routine)
    {
        var future = new Future();
        Host.StartCoroutine(Run(routine, _ => { }, future));
        return future;
    }

    public static Future<T> Start<T>(IEnumerator<T> routine)
    {
        var future = new Future<T>();
        T result = default(T);
        Host.StartCoroutine(Run(routine, value => { if (value is T) result = (T)value; }, future, () => future.SetResult(result)));
        return future;
    }

    /// <summary>
    /// A routine that results in the value; a value that is a yield instruction is waited on first.
    /// </summary>
    public static IEnumerator<T> Yield<T>(T value)
    {
        return new Routine<T>(new object[] { value }.GetEnumerator());
    }

    public static IEnumerator Empty()
    {
        return Enumerable.Empty<object>().GetEnumerator();
    }

    /// <summary>
    /// Starts one routine per item at once and ends when all of them have; the first exception
    /// among them is rethrown then.
    /// </summary>
    public static IEnumerator StartAllAndAwait<T>(IEnumerable<T> items, Func<T, IEnumerator> start)
    {
        var futures = items.Select(item => Start(start(item))).ToList();
        while (futures.Any(f => !f.IsCompleted))
        {
            yield return null;
        }
        var failed = futures.FirstOrDefault(f => f.IsFaulted);
        if (failed != null)
        {
            throw failed.Exception;
        }
    }

    internal static MonoBehaviour Host
    {
        get
        {
            if (host == null)
            {
                var go = new GameObject("Coroutines");
                UnityEngine.Object.DontDestroyOnLoad(go);
                host = go.AddComponent<CoroutineHost>();
            }
            return host;
        }
    }

    /// <summary>
    /// Steps the routine with nested routines inlined.
    /// </summary>
    internal static IEnumerator Flatten(IEnumerator routine)
    {
        while (routine.MoveNext())
        {
            object current = routine.Current;
            var nested = current as IEnumerator;
            if (nested != null)
            {
                IEnumerator inner = Flatten(nested);
                while (inner.MoveNext())
                {
                    yield return inner.Current;
                }
            }
            else
            {
                yield return current;
            }
        }
    }

    internal static bool IsWaitable(object value)
    {
        return value is YieldInstruction || value is IEnumerator;
    }

    private static IEnumerator Run(IEnumerator routine, Action<object> onValue, Future future, Action onDone = null)
    {
        IEnumerator steps = Flatten(routine);
        while (true)
        {
            object current;
            try
            {
                if (!steps.MoveNext())
                {
                    break;
                }
                current = steps.Current;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                future.Fail(e);
                yield break;
            }
            onValue(current);
            if (current == null || IsWaitable(current))
            {
                yield return current;
            }
        }
        if (onDone != null)
        {
            onDone();
        }
        future.Finish();
    }

    public class CoroutineHost : MonoBehaviour
    {
    }
}

/// <summary>
/// Chaining of routines: the continuation runs after the source routine ends, with its result.
/// </summary>
public static class RoutineExtensions
{
    public static IEnumerator ContinueWith(this IEnumerator source, Action next)
    {
        return Chain(source, () => { next(); return null; });
    }

    public static IEnumerator ContinueWith(this IEnumerator source, Func<IEnumerator> next)
    {
        return Chain(source, next);
    }

    public static IEnumerator ContinueWith<T>(this IEnumerator<T> source, Action<T> next)
    {
        return WithResult(source, (T result) => { next(result); return null; });
    }

    public static IEnumerator ContinueWith<T>(this IEnumerator<T> source, Func<T, IEnumerator> next)
    {
        return WithResult(source, next);
    }

    public static IEnumerator<R> ContinueWith<R>(this IEnumerator source, Func<R> next)
    {
        return new Routine<R>(Chain(source, () => Coroutines.Yield(next())));
    }

    public static IEnumerator<R> ContinueWith<T, R>(this IEnumerator<T> source, Func<T, R> next)
    {
        return new Routine<R>(WithResult(source, (T result) => Coroutines.Yield(next(result))));
    }

    public static IEnumerator<R> ContinueWith<T, R>(this IEnumerator<T> source, Func<T, IEnumerator<R>> next)
    {
        return new Routine<R>(WithResult(source, next));
    }

    /// <summary>
    /// The value as a routine that results in it (Coroutines.Yield as an extension).
    /// </summary>
    public static IEnumerator<T> Yield<T>(this T value)
    {
        return Coroutines.Yield(value);
    }

    /// <summary>
    /// Runs the action once the routine has ended (not when it throws).
    /// </summary>
    public static IEnumerator OnComplete(this IEnumerator source, Action action)
    {
        return source.ContinueWith(action);
    }

    /// <summary>
    /// If the routine throws a TException, the routine ends with the handler's result instead.
    /// </summary>
    public static IEnumerator<T> Catch<TException, T>(this IEnumerator<T> source, Func<TException, T> handler) where TException : Exception
    {
        return new Routine<T>(CatchRoutine(source, (TException e) => handler(e)));
    }

    public static IEnumerator Catch(this IEnumerator source, Action<Exception> handler)
    {
        return source.Catch<Exception>(handler);
    }

    public static IEnumerator Catch<TException>(this IEnumerator source, Action<TException> handler) where TException : Exception
    {
        return CatchRoutine(source, (TException e) => { handler(e); return null; });
    }

    private static IEnumerator CatchRoutine<TException>(IEnumerator source, Func<TException, object> handler) where TException : Exception
    {
        IEnumerator steps = Coroutines.Flatten(source);
        while (true)
        {
            object current;
            TException caught = null;
            try
            {
                if (!steps.MoveNext())
                {
                    yield break;
                }
                current = steps.Current;
            }
            catch (TException e)
            {
                caught = e;
                current = null;
            }
            if (caught != null)
            {
                object replacement = handler(caught);
                if (replacement != null)
                {
                    yield return replacement;
                }
                yield break;
            }
            yield return current;
        }
    }

    private static IEnumerator Chain(IEnumerator source, Func<IEnumerator> next)
    {
        IEnumerator steps = Coroutines.Flatten(source);
        while (steps.MoveNext())
        {
            yield return steps.Current;
        }
        IEnumerator continuation = next();
        if (continuation != null)
        {
            // Inlined, so the routine's last step is the continuation's result.
            IEnumerator rest = Coroutines.Flatten(continuation);
            while (rest.MoveNext())
            {
                yield return rest.Current;
            }
        }
    }

    /// <summary>
    /// Steps the source, keeping the last T it yields as its result (those values are not passed
    /// on unless they are something to wait on), then runs the continuation on the result.
    /// </summary>
    private static IEnumerator WithResult<T>(IEnumerator<T> source, Func<T, IEnumerator> next)
    {
        T result = default(T);
        IEnumerator steps = Coroutines.Flatten(source);
        while (steps.MoveNext())
        {
            object current = steps.Current;
            if (current is T)
            {
                result = (T)current;
                if (!Coroutines.IsWaitable(current))
                {
                    continue;
                }
            }
            yield return current;
        }
        IEnumerator continuation = next(result);
        if (continuation != null)
        {
            // Inlined, so the routine's last step is the continuation's result.
            IEnumerator rest = Coroutines.Flatten(continuation);
            while (rest.MoveNext())
            {
                yield return rest.Current;
            }
        }
    }
}

/// <summary>
/// Presents an untyped routine as an IEnumerator&lt;T&gt;: Current is the step when it is a T.
/// </summary>
internal sealed class Routine<T> : IEnumerator<T>
{
    private readonly IEnumerator inner;
    private object current;

    public Routine(IEnumerator inner)
    {
        this.inner = inner;
    }

    public T Current => current is T ? (T)current : default(T);

    object IEnumerator.Current => current;

    public bool MoveNext()
    {
        if (inner.MoveNext())
        {
            current = inner.Current;
            return true;
        }
        return false;
    }

    public void Reset()
    {
        throw new NotSupportedException();
    }

    public void Dispose()
    {
    }
}
