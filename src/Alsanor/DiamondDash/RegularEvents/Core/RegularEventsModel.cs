/*
 * Holds the list of timed game events, persisted under the "Events" key, and answers which of them
 * are active for the main player. Initialize must run before any query, because each query reads
 * the cached list. A backend refresh rebuilds the list from the response and drops event types the
 * client does not handle. It keeps the local copy of any event whose reward was claimed locally
 * but is still unclaimed on the backend; ClaimRewardLocal marks such claims and saves at once.
 */
namespace Alsanor.DiamondDash.RegularEvents.Core
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Backend.Calls;
    using Enum;
    using Foundation;
    using Foundation.Injection;
    using MainPlayer;
    using Foundation.Utils.Coroutines;
    using Backend;
    using Newtonsoft.Json;
    using UnityEngine;
    using Utils;

    public class RegularEventsModel : IRegularEventsModel
    {
        [Inject]
        IBackend _backend;

        [Inject]
        IMainPlayer _mainPlayer;

        [Inject]
        CoroutineRunner _coroutineRunner;

        Coroutine _refreshFromBackendCoroutine;
        CachedData _cachedData;

        public bool IsInitialized
        {
            get { return _cachedData != null && _cachedData.AllEvents != null; }
        }

        public void Initialize()
        {
            _cachedData = CommonSerializer<CachedData>.LoadOrCreate("Events", 1, null);
        }

        public List<RegularEventModel> GetActiveEvents()
        {
            List<RegularEventModel> activeEvents = new List<RegularEventModel>();

            for (int i = 0; i < _cachedData.AllEvents.Count; i++)
            {
                RegularEventModel regularEventModel = _cachedData.AllEvents[i];

                if (regularEventModel.IsActive(_mainPlayer))
                {
                    activeEvents.Add(regularEventModel);
                }
            }

            return activeEvents;
        }

        /// <summary>
        /// Scans the whole list and returns true if any event of the type is active.
        /// </summary>
        public bool IsEventActive(RegularEventType eventType)
        {
            bool isEventActive = false;

            for (int i = 0; i < _cachedData.AllEvents.Count; i++)
            {
                var regularEventModel = _cachedData.AllEvents[i];
                if (regularEventModel.EventType == eventType && regularEventModel.IsActive(_mainPlayer))
                {
                    isEventActive = true;
                }
            }

            return isEventActive;
        }

        public bool HasUnhandledEvents()
        {
            // False before initialization; otherwise true if some active event still has an
            // unclaimed reward.
            return IsInitialized && GetActiveEvents().Any(e => e.Reward.Claimed == false);
        }

        public List<RegularEventModel> GetAllEvents()
        {
            // Returns the live cached list, so changes made by the caller affect the stored data.
            return _cachedData.AllEvents;
        }

        /// <summary>
        /// While a refresh runs, callers get the same coroutine instead of a second request.
        /// </summary>
        public Coroutine RefreshFromBackend()
        {
            if (_refreshFromBackendCoroutine != null)
            {
                return _refreshFromBackendCoroutine;
            }

            _refreshFromBackendCoroutine = _coroutineRunner.StartRoutine(RefreshFromBackendEnumerator());

            return _refreshFromBackendCoroutine;
        }

        public void ClaimRewardLocal(RegularEventModel eventModel)
        {
            // Marks the first event with the same Id as claimed and saves; an unknown Id changes
            // nothing.
            for (int i = 0; i < _cachedData.AllEvents.Count; i++)
            {
                var localEvent = _cachedData.AllEvents[i];
                if (localEvent.Id == eventModel.Id)
                {
                    localEvent.Reward.Claimed = true;
                    Save();
                    break;
                }
            }
        }

        /// <summary>
        /// Only these types are kept from a backend response; other types are logged and dropped.
        /// </summary>
        static readonly HashSet<RegularEventType> _implementedEventTypes = new HashSet<RegularEventType>
        {
            RegularEventType.DoubleXp,
            RegularEventType.DoubleCoins,
            RegularEventType.TripleXp,
            RegularEventType.EmpoweredColor,
            RegularEventType.EmpoweredHoleBinary,
            RegularEventType.EmpoweredHoleSuperNova,
            RegularEventType.EmpoweredCube,
            RegularEventType.EmpoweredFire,
            RegularEventType.EmpoweredPlasma,
            RegularEventType.MoreLuckyGems,
            RegularEventType.LaserDiamond
        };

        IEnumerator RefreshFromBackendEnumerator()
        {
            EventsCall eventsCall = new EventsCall();
            yield return _backend.Request(eventsCall);

            // The snapshot is taken before the list is cleared, so locally claimed events can
            // still be looked up.
            List<RegularEventModel> oldData = _cachedData.AllEvents.ToList();

            bool successful = !eventsCall.IsError;

            // A failed request leaves the cached list and the saved file untouched.
            if (successful)
            {
                var responses = eventsCall.ParseResponse();
                // Events missing from the response are removed, even ones claimed locally.
                _cachedData.AllEvents.Clear();

                foreach (var response in responses)
                {
                    if (_implementedEventTypes.Contains(response.Type))
                    {
                        RegularEventModel newEvent = new RegularEventModel(response);
                        var oldEvent = oldData.FirstOrDefault(e => e.Id == newEvent.Id);

                        // Keep the local event if its reward was claimed locally but the backend does not know the claim yet.
                        if (oldEvent != null && oldEvent.Reward.Claimed && !newEvent.Reward.Claimed)
                        {
                            _cachedData.AllEvents.Add(oldEvent);
                            Debug.LogWarning("Found local claimed event '" + newEvent.EventType + "'. Skip BE data!");
                        }
                        else
                        {
                            _cachedData.AllEvents.Add(newEvent);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Event not implemented: " + response.Type);
                    }
                }

                Save();
            }

            // Reached only after the request yields, so the guard set by RefreshFromBackend is
            // cleared only once the refresh has finished.
            _refreshFromBackendCoroutine = null;
        }

        void Save()
        {
            _cachedData.Save("Events", null);
        }


        [JsonObject(MemberSerialization.Fields)]
        private class CachedData : CommonSerializer<CachedData>
        {
            public readonly List<RegularEventModel> AllEvents = new List<RegularEventModel>();
        }
    }
}
