/*
 * Builds a fresh SpawningSet on each call, so a caller may change the result without affecting
 * later calls. It holds six entries that share definition "o", have configurations "1" to "6", and
 * all use weight 100, min 0 and max -1, with minMoves set to 2.
 */
using System.Collections.Generic;

namespace PuzzleCore {
	public static class DefaultSpawningSet {
		public static SpawningSet Create() {
			var spawningSet = new SpawningSet {
				entries = new List<SpawningSet.Entry>() {
					new SpawningSet.Entry() {
						// definition and configuration are set directly; the packed entityConfig
						// field is only filled by OnBeforeSerialize.
						definition = "o",
						configuration = "1",
						weight = 100,
						min = 0,
						max = -1
					},
					new SpawningSet.Entry() {
						definition = "o",
						configuration = "2",
						weight = 100,
						min = 0,
						max = -1
					},
					new SpawningSet.Entry() {
						definition = "o",
						configuration = "3",
						weight = 100,
						min = 0,
						max = -1
					},
					new SpawningSet.Entry() {
						definition = "o",
						configuration = "4",
						weight = 100,
						min = 0,
						max = -1
					},
					new SpawningSet.Entry() {
						definition = "o",
						configuration = "5",
						weight = 100,
						min = 0,
						max = -1
					},
					new SpawningSet.Entry() {
						definition = "o",
						configuration = "6",
						weight = 100,
						min = 0,
						max = -1
					}
				},
				minMoves = 2
			};
			return spawningSet;
		}
	}
}
