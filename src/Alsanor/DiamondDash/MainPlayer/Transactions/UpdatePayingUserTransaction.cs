using System;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    /// <summary>
    /// Stores the server's paying-user flag and the time of the last purchase.
    /// </summary>
    public class UpdatePayingUserTransaction : MainPlayerModelTransaction
    {
        private readonly bool _isPayingUser;
        private readonly DateTime? _lastTransactionDateTimeUtc;

        public UpdatePayingUserTransaction(bool payingUser, long? lastTransactionTimeStamp)
        {
            _isPayingUser = payingUser;
            // The timestamp is read as .NET ticks and taken as UTC, so the device's time zone
            // does not shift it.
            _lastTransactionDateTimeUtc = lastTransactionTimeStamp != null ? new DateTime(lastTransactionTimeStamp.Value, DateTimeKind.Utc) : (DateTime?) null;
        }

        public override void Execute(MainPlayer mainPlayer)
        {
            mainPlayer.IsPayingUser = _isPayingUser;
            // A null timestamp clears any stored time.
            mainPlayer.LastPayingTransactionTime = _lastTransactionDateTimeUtc;
        }
    }
}
