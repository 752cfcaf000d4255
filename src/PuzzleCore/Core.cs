/*
 * Runs one game frame once a level is set up. InitLevel is a coroutine that builds the level
 * through the level initializer, posts the init event and then switches the reshuffle and arriving
 * systems off. StartLevel starts the round, raises the start and settled events and sets up the
 * UI. Update runs CoreLoop only after the round has started, and hands any exception to
 * events.Exception instead of letting it propagate. CoreLoop wraps each frame in pre and post
 * events.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PuzzleCore
{
    /// <summary>
    /// The core handles the sequence of operations in a single game frame.
    /// </summary>
    public class Core : Controller, IUpdatable
    {
        [Inject]
        private InitLevel initLevel;

        [Inject]
        private MoveSystem moveSystem;

        [Inject]
        private ArrivingSystem arrivingSystem;

        [Inject]
        private ProcessMatchesSystem processMatchesSystem;

        [Inject]
        private ReshuffleSystem reshuffleSystem;

        [Inject]
        private DelayedActionSystem delayedActionSystem;

        [Inject]
        private RemoveEntitySystem removeEntitySystem;

        [Inject]
        private Events events;

        [Inject]
        private Round round;

        public Core()
        {
            Injector.AssertFeaturesRequirements();
        }

        public IEnumerator InitLevel(Level level, int moveCount = -1)
        {
            yield return initLevel.Initialize(level, moveCount);

            events.PostInit();
            
            reshuffleSystem.enabled = false;
            arrivingSystem.enabled = false;
        }

        public void StartLevel()
        {
            round.StartRound();
            events.StartLevel();
            events.EntitiesSettled();
            
            initLevel.InitUI();
        }

        public void Update()
        {
            try
            {
                if (round.started)
                {
                    CoreLoop();
                }
            }
            catch (Exception e)
            {
                events.Exception(e);
            }
        }

        private void CoreLoop()
        {
            events.PreGameUpdate();

            // While a reshuffle is active, input, movement, matching and entity removal are all
            // skipped for the frame, but delayed actions and the post update event still run.
            if (!reshuffleSystem.active)
            {
                events.ProcessInput();

                moveSystem.ProcessMovingEntities();

                events.Trickle();

                var matches = this.arrivingSystem.FindMatches();
                // A reshuffle check only happens in a frame that found no matches, so a board with
                // pending matches is never reshuffled first.
                if (matches != null && matches.Count > 0)
                {
                    processMatchesSystem.ProcessMatches(matches);
                }
                else
                {
                    reshuffleSystem.ReshuffleIfNeccessary();
                }

                // Cleanup and removal come after match processing, so entities destroyed by
                // matches this frame are removed in the same frame.
                arrivingSystem.CleanupArrivingEntities();
            
                removeEntitySystem.RemoveDestroyedEntities();
            }

            delayedActionSystem.Update();

            events.PostGameUpdate();
        }
    }
}
