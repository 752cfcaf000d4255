
/*
 * Extension checks on Events: whether features is set, and whether Injector reports a Feature
 * type.
 */
namespace PuzzleCore {
	public static class EventsExtensions {
		public static bool AreFeaturesReady(this Events events) {
			return events.features != null;
		}

		public static bool IsFeatureAvailable<T>(this Events events) where T : Feature {
			return Injector.EventsHas<T>();
		}
	}
}
