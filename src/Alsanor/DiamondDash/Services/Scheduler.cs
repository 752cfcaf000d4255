/*
 * Runs one-shot callbacks once a UTC target time has passed, each keyed by a string token. After
 * Unity calls Start, CheckSchedules polls once per second. It first collects the due tokens, then
 * removes and invokes each one, so the dictionary is never changed while it is being enumerated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Coroutines;


namespace Alsanor.DiamondDash.Services
{
    public class Scheduler : MonoBehaviour
    {
        [SerializeField]
        Dictionary<string, Schedule> _schedules = new Dictionary<string, Schedule>();

        readonly List<string> _schedulesToTrigger = new List<string>();

        public Scheduler()
        {

        }

        /// <summary>
        /// Reusing a token replaces the earlier schedule instead of adding a second one.
        /// </summary>
        public void AddSchedule(String token, DateTime targetUtcDateTime, Action onDateTimeReached)
        {
            _schedules[token] = new Schedule(targetUtcDateTime, onDateTimeReached);
        }

        public void RemoveSchedule(String token)
        {
            _schedules.Remove(token);
        }

        void Start()
        {
            // The first check runs immediately (delay 0) and then once per second, so a target can
            // fire up to about a second late.
            InvokeRepeating("CheckSchedules", 0, 1);
        }

        void CheckSchedules()
        {
            var time = DateTime.UtcNow;

            foreach (var keyValuePair in _schedules)
            {
                var token = keyValuePair.Key;
                var schedule = keyValuePair.Value;

                // The comparison is against UtcNow, so targets must be in UTC. A target already in
                // the past fires on the next check.
                if (schedule.TargetUtcDateTime <= time)
                {
                    _schedulesToTrigger.Add(token);
                }
            }

            for (int i = 0; i < _schedulesToTrigger.Count; i++)
            {
                var token = _schedulesToTrigger[i];
                // A callback that adds or removes schedules runs outside the enumeration; if it
                // removes a later due token, that token is skipped.
                Schedule schedule;
                if (!_schedules.TryGetValue(token, out schedule))
                {
                    continue;
                }
                // The schedule is removed before it is invoked, so a callback can add the same
                // token again for a later time without that entry being dropped.
                _schedules.Remove(token);
                schedule.Action();
            }

            _schedulesToTrigger.Clear();
        }

        [Serializable]
        public class Schedule
        {
            public DateTime TargetUtcDateTime;
            public Action Action;

            public Schedule(DateTime targetUtcDateTime, Action action)
            {
                TargetUtcDateTime = targetUtcDateTime;
                Action = action;
            }
        }
    }
}
