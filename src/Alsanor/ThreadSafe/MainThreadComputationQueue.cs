/*
 * Lets any thread queue actions that the Unity main thread then runs from Update. Both sides lock
 * the same static queue; Update copies and clears it under the lock and runs the copies outside
 * it, so an action can enqueue more work, which then runs on a later frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.ThreadSafe
{
    public class MainThreadComputationQueue : MonoBehaviour
    {
        public static MainThreadComputationQueue Shared;

        private static readonly Queue<Action> Inbox = new Queue<Action>();

        public MainThreadComputationQueue()
        {
        }

        public static void Enqueue(Action a)
        {
            lock (Inbox)
            {
                Inbox.Enqueue(a);
            }
        }

        public void Start()
        {
            // Shared stays null until Unity calls Start on this component.
            Shared = this;
        }

        public void Update()
        {
            Action[] events = null;

            lock (Inbox)
            {
                if (Inbox.Count > 0)
                {
                    events = Inbox.ToArray();
                    Inbox.Clear();
                }
            }

            if (events != null)
            {
                foreach (var a in events)
                {
                    a();
                }
            }
        }
    }
}
