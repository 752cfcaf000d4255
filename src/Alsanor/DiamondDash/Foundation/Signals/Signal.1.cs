using System;

namespace Alsanor.DiamondDash.Foundation.Signals
{
    /// <summary>
    /// Same rules as the parameterless Signal, for one argument: persistent first, one-shot
    /// cleared before invoking, no duplicates.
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
}
