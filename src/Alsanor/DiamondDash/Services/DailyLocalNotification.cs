/*
 * Keeps a daily local notification scheduled. Initialize loads the stored date via LoadInto and
 * starts a coroutine that checks every 120 seconds whether today's UTC calendar date differs from
 * that date. When it does, or when no date is stored, the DailyNot notification is scheduled 23.5
 * hours ahead and the new date is saved. While the loop runs, this gives at most one schedule per
 * UTC day.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Services.Notifications;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DailyLocalNotification : CommonSerializer<DailyLocalNotification>
    {
        [Inject]
        private LocalNotifications _localNotifications;
        [Inject]
        private CoroutineRunner _coroutineRunner;

        [JsonProperty]
        private DateTime? _lastDailyLoginLimitedDate;

        private const string PlayerPrefsKey = "DailyLocalNotificationPlayerPrefsKey";

        public void Initialize()
        {
            LoadInto(PlayerPrefsKey);
            _coroutineRunner.StartCoroutine(MainLoop());
        }

        private IEnumerator MainLoop()
        {
            // One WaitForSeconds instance is reused for every pass of the loop.
            WaitForSeconds wait = new WaitForSeconds(120);
            while (true)
            {
                DateTime now = DateTime.UtcNow;
                // Compares the whole date in UTC, so a new day of any year schedules again.
                if (!_lastDailyLoginLimitedDate.HasValue || now.Date != _lastDailyLoginLimitedDate.Value.Date)
                {
                    ScheduleNotificationForTomorrow();
                }
                yield return wait;
            }
        }

        private void ScheduleNotificationForTomorrow()
        {
            DateTime now = DateTime.UtcNow;
            // The full timestamp is kept, but the loop compares only its Date part.
            _lastDailyLoginLimitedDate = now;

            const LocalNotifications.Type daily = LocalNotifications.Type.DailyNot;
            // Scheduling at 10:00 UTC makes the notification fire at 09:30 UTC the next day.
            _localNotifications.Schedule(daily, now.AddHours(23.5));

            Save(PlayerPrefsKey);
        }
    }
}
