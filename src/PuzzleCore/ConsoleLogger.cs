/*
 * Forwards exception, log and error notifications to the Unity console; an error's title and
 * message are joined by a newline.
 */
using System;
using UnityEngine;

namespace PuzzleCore {
    public class ConsoleLogger : Feature {
        public void OnException(Exception ex)
        {
            Debug.LogException (ex);
        }

        public void OnLog (string message)
        {
            Debug.Log (message);
        }

        public void OnLogError(string title, string message)
        {
            Debug.LogError (title + "\n" + message);
        }
    }
}
