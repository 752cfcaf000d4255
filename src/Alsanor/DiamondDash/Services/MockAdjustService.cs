/*
 * No-op version of the adjust service: every method returns at once and tracks nothing.
 */
namespace Alsanor.DiamondDash.Services
{
	public class MockAdjustService : IAdjustService
	{
		public MockAdjustService ()
		{
			
		}

		public void Initialize()
		{
		}

		public void Track(string eventName)
		{

		}

		public void TrackPurchase(double amount, string currencyCode)
		{

		}
	}
}
