/*
 * Small observer types that hold callbacks as multicast delegates, in variants taking zero to
 * three arguments. Each signal has two lists: persistent listeners, called on every Dispatch, and
 * once-listeners, called on the next Dispatch only and then dropped. Dispatch runs the persistent
 * list first and the once list second. Adding a callback that is already in the same list does
 * nothing, but one callback can sit in both lists, and RemoveListener takes it out of both.
 */
using System;

namespace Alsanor.DiamondDash.Foundation.Signals
{
    public class Signal
    {
        private Action listener;
        private Action onceListener;

        /// <summary>
        /// Example: with A added by AddListener and B by AddListenerOnce, the first Dispatch calls
        /// A then B, and the second calls only A.
        /// </summary>
        public void Dispatch()
        {
            if (listener != null)
            {
                // A multicast delegate calls its entries in the order they were added. An
                // exception from one entry stops the rest and also skips the once-listeners.
                listener();
            }
            if (onceListener != null)
            {
                // The field is cleared before the callbacks run. A once-listener that dispatches
                // again therefore cannot run the same batch twice, and one added during the call
                // waits for the next Dispatch.
                var tmp = onceListener;
                onceListener = null;
                tmp();
            }
        }

        public void AddListener(Action callback)
        {
            AddUnique(ref listener, callback);
        }

        public void AddListenerOnce(Action callback)
        {
            AddUnique(ref onceListener, callback);
        }

        private void AddUnique(ref Action listeners, Action callback)
        {
            if (listeners != null)
            {
                // Delegates compare equal when they have the same method and target. Re-adding a
                // method group of the same object is ignored, while a new lambda that captures
                // different state counts as a different callback.
                Delegate[] listenerList = listeners.GetInvocationList();
                if (listenerList != null)
                {
                    for (int i = 0; i < listenerList.Length; i++)
                    {
                        Delegate listener = listenerList[i];
                        // Each invocation-list entry has a single target, so a callback that is
                        // itself multicast never matches and is always appended.
                        if (listener == (Delegate) callback)
                        {
                            return;
                        }
                    }
                }
            }

            // Combine with null listeners returns the callback itself, and with a null callback
            // returns listeners unchanged.
            listeners = (Action) Delegate.Combine(listeners, callback);
        }

        public void RemoveListener(Action callback)
        {
            // Because AddUnique keeps each list free of duplicates, -= removes the one occurrence.
            // A callback that is not present leaves the list as it is.
            listener -= callback;
            onceListener -= callback;
        }

        public void RemoveAllListeners()
        {
            listener = null;
            onceListener = null;
        }

        public bool HasListener()
        {
            // Once-listeners count until the Dispatch that consumes them.
            return listener != null || onceListener != null;
        }
    }

    /// <summary>
    /// Same rules as the parameterless Signal, for one argument.
    /// </summary>
    public class Signal<T0>
    {
        private Action<T0> listener;
        private Action<T0> onceListener;

        public void Dispatch(T0 value0)
        {
            if (listener != null)
            {
                listener(value0);
            }
            if (onceListener != null)
            {
                var tmp = onceListener;
                onceListener = null;
                // The same value0 reaches the persistent listeners and then the once-listeners.
                tmp(value0);
            }
        }

        public void AddListener(Action<T0> callback)
        {
            AddUnique(ref listener, callback);
        }

        public void AddListenerOnce(Action<T0> callback)
        {
            AddUnique(ref onceListener, callback);
        }

        private void AddUnique(ref Action<T0> listeners, Action<T0> callback)
        {
            if (listeners != null)
            {
                // The foreach does the same uniqueness check as the loop in the parameterless
                // Signal.
                foreach (Delegate existing in listeners.GetInvocationList())
                {
                    if (existing == (Delegate) callback)
                    {
                        return;
                    }
                }
            }

            listeners = (Action<T0>) Delegate.Combine(listeners, callback);
        }

        public void RemoveListener(Action<T0> callback)
        {
            listener -= callback;
            onceListener -= callback;
        }

        public void RemoveAllListeners()
        {
            listener = null;
            onceListener = null;
        }

        public bool HasListener()
        {
            return listener != null || onceListener != null;
        }
    }

    /// <summary>
    /// Two-argument variant; Resource.AmountChanged uses it to pass the old and new amounts, in
    /// that order.
    /// </summary>
    public class Signal<T0, T1>
    {
        private Action<T0, T1> listener;
        private Action<T0, T1> onceListener;

        public void Dispatch(T0 value0, T1 value1)
        {
            if (listener != null)
            {
                listener(value0, value1);
            }
            if (onceListener != null)
            {
                var tmp = onceListener;
                onceListener = null;
                tmp(value0, value1);
            }
        }

        public void AddListener(Action<T0, T1> callback)
        {
            AddUnique(ref listener, callback);
        }

        public void AddListenerOnce(Action<T0, T1> callback)
        {
            AddUnique(ref onceListener, callback);
        }

        private void AddUnique(ref Action<T0, T1> listeners, Action<T0, T1> callback)
        {
            if (listeners != null)
            {
                Delegate[] listenerList = listeners.GetInvocationList();
                if (listenerList != null)
                {
                    for (int i = 0; i < listenerList.Length; i++)
                    {
                        Delegate listener = listenerList[i];
                        if (listener == (Delegate) callback)
                        {
                            return;
                        }
                    }
                }
            }

            listeners = (Action<T0, T1>) Delegate.Combine(listeners, callback);
        }

        public void RemoveListener(Action<T0, T1> callback)
        {
            listener -= callback;
            onceListener -= callback;
        }

        public void RemoveAllListeners()
        {
            listener = null;
            onceListener = null;
        }

        public bool HasListener()
        {
            return listener != null || onceListener != null;
        }
    }

    /// <summary>
    /// Three-argument variant, with the same dispatch order, once semantics and uniqueness rules.
    /// </summary>
    public class Signal<T0, T1, T2>
    {
        private Action<T0, T1, T2> listener;
        private Action<T0, T1, T2> onceListener;

        public void Dispatch(T0 value0, T1 value1, T2 value2)
        {
            if (listener != null)
            {
                listener(value0, value1, value2);
            }
            if (onceListener != null)
            {
                var tmp = onceListener;
                onceListener = null;
                tmp(value0, value1, value2);
            }
        }

        public void AddListener(Action<T0, T1, T2> callback)
        {
            AddUnique(ref listener, callback);
        }

        public void AddListenerOnce(Action<T0, T1, T2> callback)
        {
            AddUnique(ref onceListener, callback);
        }

        private void AddUnique(ref Action<T0, T1, T2> listeners, Action<T0, T1, T2> callback)
        {
            if (listeners != null)
            {
                Delegate[] listenerList = listeners.GetInvocationList();
                if (listenerList != null)
                {
                    for (int i = 0; i < listenerList.Length; i++)
                    {
                        Delegate listener = listenerList[i];
                        if (listener == (Delegate) callback)
                        {
                            return;
                        }
                    }
                }
            }

            listeners = (Action<T0, T1, T2>) Delegate.Combine(listeners, callback);
        }

        public void RemoveListener(Action<T0, T1, T2> callback)
        {
            listener -= callback;
            onceListener -= callback;
        }

        public void RemoveAllListeners()
        {
            listener = null;
            onceListener = null;
        }

        public bool HasListener()
        {
            return listener != null || onceListener != null;
        }
    }
}
