namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
	/// <summary>
	/// Empties the cooldown for life refill.
	/// </summary>
	public class EmptyLifeRefillCooldownTransaction : MainPlayerModelTransaction
	{
		public EmptyLifeRefillCooldownTransaction() {}

		/// <summary>
		/// Null makes DateTimeOfNewLifeChangedSignal fire with null.
		/// </summary>
		public override void Execute(MainPlayer mainPlayer)
		{
			mainPlayer.SetDateTimeOfNewLife(null);
		}
	}
}
