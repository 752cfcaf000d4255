// Stand-in for the maker's tracking library (Alsanor.Tracking): the round counter that tracking calls read.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.Tracking
{
	public class RoundTracker
	{
		public enum RoundOutcome
		{
			RoundWon,
			RoundLost,
			RoundAborted
		}

		public class RoundData
		{
			public string roundId = string.Empty;
			public int playedRoundsInTotal;
		}

		public class PersistentData
		{
			public RoundData data = new RoundData();
		}

		public PersistentData PersistentRoundData = new PersistentData();

		public void StartLifecycle(string path)
		{
		}

		public IEnumerator TrackStartOfRound()
		{
			PersistentRoundData.data.roundId = System.Guid.NewGuid().ToString("N");
			Tracking.Track("sor", new Dictionary<string, object> { { "round_id", PersistentRoundData.data.roundId } });
			yield break;
		}

		public IEnumerator TrackEndOfRound(int level, string mode, int score, RoundOutcome outcome, Dictionary<string, object> data)
		{
			PersistentRoundData.data.playedRoundsInTotal++;
			data = data ?? new Dictionary<string, object>();
			data["score"] = score;
			data["outcome"] = outcome.ToString();
			Tracking.Track("eor", data);
			yield break;
		}
	}
}
