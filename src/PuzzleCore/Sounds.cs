/*
 * Holds the game's sound clips, loaded by path, and picks among numbered variants by clamping or
 * wrapping an index.
 */
using System;
using UnityEngine;

namespace PuzzleCore {
	public class Sounds : Model {
		/// <summary>
		/// Fifteen clips, numbered 1 to 15 in their paths, held at indices 0 to 14.
		/// </summary>
		public Sound[] connect = CreateSounds("Audio/Linker/connect_{0}", 15);

        public Sound[] splash = CreateSounds("Audio/Linker/removing_creatures_{0}", 9);

        public Sound[] tap = CreateSounds("Audio/Tapper/explosion ({0})", 8);

        public Sound climbingGemSpawning = new Sound("Audio/climbingGemSpawning", ".wav");

        public Sound climbingGemMoving = new Sound("Audio/climbingGemMoving", ".wav");

        public Sound climbingGemLeaving = new Sound("Audio/climbingGemLeaving", ".wav");

        public Sound objectiveRemover = new Sound("Audio/objectiveRemover", ".wav");

        public Sound swappableObjectiveRemover = new Sound("Audio/swappableObjectiveRemover", ".wav");

        public Sound colorRemover = new Sound("Audio/colorRemover", ".wav");

        public Sound powerUpCharged = new Sound("Audio/powerUpCharged", ".wav");
        public Sound[] matches = new []{
			new Sound("Audio/match1", ".wav"),
			new Sound("Audio/match2", ".wav"),
			new Sound("Audio/match3", ".wav"),
			new Sound("Audio/match4", ".wav"),
			new Sound("Audio/match5", ".wav"),
		};

		public Sound swap = new Sound("Audio/swap", ".wav");
		public Sound explosion = new Sound("Audio/bomb", ".wav");
		public Sound win = new Sound("Audio/win", ".wav");
		public Sound outOfMoves = new Sound("Audio/outOfMoves", ".wav");

        
        /// <summary>
        /// Clamps the index, so counts past the end keep playing the last clip: a count of 20 plays
        /// index 14.
        /// </summary>
        public void PlayConnectSound(int count) {
			connect[Math.Min(count, connect.Length-1)].Play();
		}

        
        /// <summary>
        /// Wraps around the eight clips; for example, value 9 plays index 1.
        /// </summary>
        public void PlayTapSound(int value) {
			tap[value % tap.Length].Play();
		}

        
        /// <summary>
        /// Wraps around the five clips: cascade 7 plays index 2, the third match sound.
        /// </summary>
        public void PlayMatchSound(int cascade) {
			matches[cascade % matches.Length].Play();
		}

        
        /// <summary>
        /// Formats each number from min to max into the path and stores it at i - min, giving max -
        /// min + 1 sounds.
        /// </summary>
        public static Sound[] CreateSounds(string format, int max, int min=1) {
			var soundArray = new Sound[max-min+1];
			for (int i = min; i <= max; i++) {
				soundArray[i-min] = new Sound(string.Format(format, i), ".wav");
			}
			return soundArray;
		}
	}
}
