/*
 * Per-round counters that StartRound sets back to zero.
 */
namespace PuzzleCore {
	public class TrackingData : Model {
		public int cascades;
		public int supergems;
		public int reshuffles;

		public void StartRound() {
			cascades = 0;
			supergems = 0;
			reshuffles = 0;
		}
	}
}
