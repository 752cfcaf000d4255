/*
 * Runs a one-shot coroutine timer that counts real time only while the app is focused and
 * unpaused, then calls the action with the seconds counted. Starting again cancels the previous
 * timer. Focus and pause changes reset the tick baseline, so inactive time is never counted.
 */
using System;
using System.Collections;
using UnityEngine;

public class TimeoutBehaviour : MonoBehaviour
{
    private Action<float> _timeoutAction;
    private float _timeout;
    private float _accumulator = 0;
    private float _realtimeOfLastTick;
    private bool _isAppInFocus = true;
    private bool _isAppPaused = false;

    private Coroutine _timeoutRoutine;

    public void StartTimeoutRoutine(float timeout, Action<float> timeoutAction)
    {
        // stop any running routine
        StopTimeoutRoutine();

        _timeoutAction = timeoutAction;
        _timeout = timeout;
        _accumulator = 0f;

        _realtimeOfLastTick = Time.realtimeSinceStartup;
        _timeoutRoutine = StartCoroutine(TimeoutRoutine());
    }

    public void StopTimeoutRoutine()
    {
        _timeoutAction = null;

        if (_timeoutRoutine != null)
        {
            StopCoroutine(_timeoutRoutine);
        }

        _timeoutRoutine = null;
    }

    private IEnumerator TimeoutRoutine()
    {
        // With a timeout of zero or less the loop never runs and the action fires within
        // StartCoroutine itself.
        while (_accumulator < _timeout)
        {
            float now = Time.realtimeSinceStartup;

            if (IsAppActive)
            {
                // With a 5 s timeout, 2 active seconds and then a 30 s pause, the resume callback
                // moves the baseline to now, so the timer fires after 3 more active seconds.
                _accumulator += now - _realtimeOfLastTick;
            }

            _realtimeOfLastTick = now;

            yield return null;
        }

        // Cleared before the action, so an action that starts the timeout again keeps its handle.
        _timeoutRoutine = null;

        if (_timeoutAction != null)
        {
            _timeoutAction.Invoke(_accumulator);
        }
    }

    private bool IsAppActive
    {
        get { return _isAppInFocus && !_isAppPaused; }
    }

    private void OnApplicationPause(bool isPaused)
    {
        _isAppPaused = isPaused;
        UpdateLastTickTime();
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        _isAppInFocus = hasFocus;
        UpdateLastTickTime();
    }

    private void UpdateLastTickTime()
    {
        if (IsAppActive)
        {
            _realtimeOfLastTick = Time.realtimeSinceStartup;
        }
    }
}
