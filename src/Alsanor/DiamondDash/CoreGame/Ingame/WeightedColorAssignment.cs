/*
 * Assigns definitions or colors to new board entities that still need assignment, mostly by
 * weighted random choice from the level's spawning sets. During the first minute, randomly placed
 * time slots occasionally flag a refill in which every new entity gets the same single entry,
 * producing a large same-colored drop. OnLevelInitialized must run first to create the slots;
 * Assign runs per refill, and OnDiamondDissolved suppresses the single-color refill on the next
 * call. A slot that falls due sets the flag for the following Assign, not the current one.
 */
using System;
using System.Collections.Generic;
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.ObjectiveSystem;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;

namespace Alsanor.DiamondDash.CoreGame.Ingame
{
    public class WeightedColorAssignment : Controller
    {
        /// <summary>
        /// Inclusive bounds on how many entities must await assignment for the single-color refill
        /// to happen; outside them the flag is kept for a later call.
        /// </summary>
        private const int MIN_GEMS_FOR_REFILL_WITH_SAME_TYPE = 8;
        private const int MAX_GEMS_FOR_REFILL_WITH_SAME_TYPE = 22;
        [Inject] private Round round;
        [Inject] private Events events;
        [Inject] private LevelConfigModel _config;
        [Inject] private TimeBasedObjectiveSystem _timeSystem;

        /// <summary>
        /// Filled once by GenerateTimeSlots; each slot fires at most once.
        /// </summary>
        private List<TimeSlot> _timeSlots = new List<TimeSlot>();
        private bool _refillWithSameColor;
        /// <summary>
        /// Set by OnDiamondDissolved and cleared at the end of every Assign, so it affects only the
        /// next call.
        /// </summary>
        private bool _diamondDissolved;

        private class TimeSlot
        {
            public float time;
            public bool triggered;
        }

        public WeightedColorAssignment() { }

        public void OnLevelInitialized()
        {
            GenerateTimeSlots();
        }

        public void OnDiamondDissolved()
        {
            _diamondDissolved = true;
        }

        private void GenerateTimeSlots()
        {
            BalanceData currentBalance = _config.BalanceData.Process();
            // Picks a count uniformly between the configured min and max: min 2, max 4 and
            // Random.value 0.25 give 2.5.
            float numberOfBigLinesFalling = currentBalance.MinNumberOfBigGroupsFallingIn +
                (UnityEngine.Random.value * (currentBalance.MaxNumberOfBigGroupsFallingIn - currentBalance.MinNumberOfBigGroupsFallingIn));
            // Zero occurs when the minimum is 0 and the random offset is 0; returning here avoids
            // dividing 60 by zero.
            if (numberOfBigLinesFalling == 0)
            {
                return;
            }
            float timeBetweenBigLinesFalling = 60 / numberOfBigLinesFalling;
            // creates x time slots over the first 60 seconds of the game, where the chosen number x is the amount of big line drops we want in that time.
            // Each slot gets a random trigger time inside its own 1/x part of the minute.
            // Therefore the algorithm makes sure that there is exactly one big line falling each 1/xth minute in the first minute.
            for (int i = 0; i < numberOfBigLinesFalling; i++)
            {
                TimeSlot slot = new TimeSlot();
                // With a fractional count the loop runs up to the next whole number: 2.5 gives
                // slots i = 0, 1 and 2 with width 24, so the last slot falls between 48 and 72
                // seconds.
                slot.time = (i * timeBetweenBigLinesFalling) + (UnityEngine.Random.value * timeBetweenBigLinesFalling);
                slot.triggered = false;
                _timeSlots.Add(slot);
            }
        }

        private bool IsRefillTime()
        {
            bool refill = false;
            // Elapsed seconds are taken as 60 minus the countdown, so a countdown of 45 gives
            // progress 15 and fires any untriggered slot whose time is below 15.
            int time = _timeSystem.Time.CountdownTimeInSeconds;
            int progress = (60 - time);
            foreach (TimeSlot slot in _timeSlots)
            {
                // Several overdue slots are all marked triggered at once but still yield a single
                // refill.
                if (!slot.triggered && progress > slot.time)
                {
                    slot.triggered = true;
                    refill = true;
                }
            }
            return refill;
        }

        public void Assign(Matrix<Entity> items)
        {
            bool refillWithSameTypeOfGem = false;
            // Entities are counted only while the flag is set and no diamond has dissolved since
            // the previous Assign.
            if(_refillWithSameColor && !_diamondDissolved)
            {
                int itemNum = CountItems(items);
                refillWithSameTypeOfGem = itemNum <= MAX_GEMS_FOR_REFILL_WITH_SAME_TYPE && itemNum >= MIN_GEMS_FOR_REFILL_WITH_SAME_TYPE;
            }
            // With 15 entities awaiting assignment, inside 8 to 22, all get one entry and the flag
            // clears; with 30 the flag stays set and the refill falls back to random.
            if (_refillWithSameColor && refillWithSameTypeOfGem) 
            {
                _refillWithSameColor = false;
                AssignOneColor(items);
            }
            else
            {
                AssignRandom(items);
            }
            // IsRefillTime runs on every call and consumes due slots even when the flag is already
            // set.
            _refillWithSameColor = _refillWithSameColor || IsRefillTime();
            _diamondDissolved = false;
        }

        private int CountItems(Matrix<Entity> items)
        {
            // Counts only non-null cells still marked for smart assignment, the same cells the
            // assign loops fill.
            int num = 0;
            for (int w = 0; w < items.size.x; ++w)
            {
                for (int h = 0; h < items.size.y; ++h)
                {
                    Entity e = items[w, h];
                    if (e != null && e.needsSmartAssignment)
                    {
                        ++num;
                    }
                }
            }
            return num;
        }

        private void AssignOneColor(Matrix<Entity> items)
        {
            // Always uses the first spawning set, whichever set spawned each entity, and picks one
            // entry for the whole board.
            SpawningSet spawningSet = round.currentLevel.spawningSets[0];
            SpawningSet.Entry entry = PickSpawningSetEntry(spawningSet.entries);
            for (int w = 0; w < items.size.x; ++w)
            {
                for (int h = 0; h < items.size.y; ++h)
                {
                    Entity e = items[w, h];
                    if (e != null && e.needsSmartAssignment)
                    {
                        AssignEntity(e, entry.definition, entry.configuration);
                    }
                }
            }
        }
        private void AssignRandom(Matrix<Entity> items)
        {
            for (int w = 0; w < items.size.x; ++w)
            {
                for (int h = 0; h < items.size.y; ++h)
                {
                    Entity e = items[w, h];
                    if (e != null && e.needsSmartAssignment)
                    {
                        // Each entity draws its own entry from the spawning set indexed by its
                        // spawnedBy value.
                        SpawningSet spawningSet = round.currentLevel.spawningSets[e.spawnedBy];
                        SpawningSet.Entry entry = PickSpawningSetEntry(spawningSet.entries);
                        AssignEntity(e, entry.definition, entry.configuration);
                    }
                }
            }
        }

        private void AssignEntity(Entity e, string definition, string configuration)
        {
            e.configuration = configuration;
            // Clearing the flag keeps this entity out of later counts and assignments.
            e.needsSmartAssignment = false;
            // An entity without a type gets the definition and is initialised through the InitItem
            // event. One with a type keeps it and takes only its color from the configuration,
            // which int.Parse requires to be numeric: "3" sets spriteIndex 3 and EntityColor value
            // 3.
            if (e.type == null)
            {
                e.definition = definition;
                events.InitItem(e);
            }
            else
            {
                e.spriteIndex = int.Parse(configuration);
                e.color = (EntityColor)e.spriteIndex;
            }
        }

        private SpawningSet.Entry PickSpawningSetEntry(List<SpawningSet.Entry> entries)
        {
            // priority over non prio items
            // used to spawn special diamonds first
            foreach (SpawningSet.Entry entry in entries)
            {
                // The first entry with weight int.MaxValue is returned outright, before any
                // weights are summed.
                if(entry.weight == int.MaxValue)
                {
                    return entry;
                }
            }

            // otherwise normal
            int weightSum = entries.SumBy(a => a.weight);
            if (weightSum > 0)
            {
                // Random.Range with int arguments excludes the maximum. Weights 3, 1 and 6 sum to
                // 10, so indices 0 to 2 pick the first entry, 3 the second and 4 to 9 the third.
                int weightedIndex = UnityEngine.Random.Range(0, weightSum);
                int searchedWeightValue = 0;
                foreach (SpawningSet.Entry entry in entries)
                {
                    searchedWeightValue += entry.weight;
                    if (weightedIndex < searchedWeightValue)
                    {
                        return entry;
                    }
                }
            }
            // Reached when no entry has weight int.MaxValue and the weights do not sum above zero,
            // which includes an empty list.
            throw new Exception("No entry found in spawning set.");
        }
    }
}
