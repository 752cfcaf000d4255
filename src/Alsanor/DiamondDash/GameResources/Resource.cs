/*
 * Tracks an amount of a game resource plus an optional end time, compared against DateTime.UtcNow,
 * until which the resource is unlimited. Changes go through Set and SetUnlimitedEndDate, which
 * dispatch AmountChanged with the old and new amounts and UnlimitedEndDateChanged with the new
 * date; Add, Subtract and CopyFrom all route through them. Backend values arrive as a timestamp
 * plus remaining seconds and become end dates through FromRemainingSeconds.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.GameResources
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class Resource : IResource
    {
        [JsonProperty]
        public int Amount { get; private set; }

        [JsonProperty]
        public DateTime? UnlimitedEndDate { get; private set; }

        public Signal<DateTime?> UnlimitedEndDateChanged { get; private set; }
        public Signal<int, int> AmountChanged { get; private set; }

        public Resource()
        {
            // Every constructor chains here, so neither signal is ever null.
            UnlimitedEndDateChanged = new Signal<DateTime?>();
            AmountChanged = new Signal<int, int>();
        }

        public Resource(int initialAmount) : this()
        {
            Amount = initialAmount;
        }

        public Resource(int initialAmount, DateTime? unlimitedEndDate) : this(initialAmount)
        {
            UnlimitedEndDate = unlimitedEndDate;
        }

        public static Resource Build(long receivedTimestamp, int amount, int unlimitedRemainingSeconds)
        {
            DateTime? unlimitedEndDate = null;
            // Zero or negative remaining seconds give a resource with no unlimited period.
            if (unlimitedRemainingSeconds > 0)
            {
                unlimitedEndDate = receivedTimestamp.FromRemainingSeconds(unlimitedRemainingSeconds);
            }

            Resource resource = new Resource(amount, unlimitedEndDate);
            return resource;
        }

        public bool HasEnough(int amount)
        {
            // HasEnough(0) is always true, and so is any negative amount.
            return Amount >= amount;
        }

        public bool IsUnlimited()
        {
            // Querying clears an expired date but assigns the property directly, so
            // UnlimitedEndDateChanged is not dispatched for that expiry.
            if(UnlimitedEndDate != null)
                if (UnlimitedEndDate.Value <= DateTime.UtcNow)
                    UnlimitedEndDate = null;

            return UnlimitedEndDate != null;
        }

        public void Set(int newValue)
        {
            var oldValue = Amount;
            Amount = newValue;
            // The signal fires even when the value does not change, e.g. Set(5) on 5 dispatches
            // (5, 5).
            AmountChanged.Dispatch(oldValue, newValue);
        }

        public void Add(int delta)
        {
            // There is no check here, so a negative delta can take Amount below zero.
            Set(Amount + delta);
        }

        public void Subtract(int delta)
        {
            // Example: with Amount 3, Subtract(5) only logs and leaves the amount unchanged, with
            // no signal and no result for the caller. Subtract(-2) passes the check and raises
            // Amount to 5.
            if (!HasEnough(delta))
            {
                WooDebug.Log("Amount: " + Amount + " delta: " + delta);
                WooDebug.LogWarning("Not enough resources to subtract");
                return;
            }

            Set(Amount - delta);
        }

        public void CopyFrom(IResource other)
        {
            // The amount and the date are set separately, so listeners get AmountChanged first,
            // then UnlimitedEndDateChanged.
            Set(other.Amount);
            SetUnlimitedEndDate(other.UnlimitedEndDate);
        }

        public void SetUnlimitedEndDate(long backendCallTimestamp, long remainingSeconds)
        {
            // Zero or negative remaining seconds clear the unlimited period and dispatch null.
            if (remainingSeconds <= 0)
            {
                SetUnlimitedEndDate(null);
            }
            else
            {
                SetUnlimitedEndDate(backendCallTimestamp.FromRemainingSeconds(remainingSeconds));
            }
        }

        public void AddToUnlimitedEndDate(long backendCallTimestamp, long remainingSeconds)
        {
            if (remainingSeconds <= 0)
            {
                return;
            }

            // Remaining time is rounded to whole seconds, and an expired date or no date counts as
            // 0. Example: an end 30 s from now plus 60 gives 90, and the new end is 90 s after
            // backendCallTimestamp.
            var currentRemainingSeconds = UnlimitedEndDate.HasValue ? Mathf.Max(Convert.ToInt32((UnlimitedEndDate.Value - DateTime.UtcNow).TotalSeconds), 0) : 0;
            long totalRemaining = currentRemainingSeconds + remainingSeconds;

            SetUnlimitedEndDate(backendCallTimestamp.FromRemainingSeconds(totalRemaining));
        }

        private void SetUnlimitedEndDate(DateTime? dateTime)
        {
            // Assigns and dispatches in one expression, sending the new value even when it equals
            // the old one.
            UnlimitedEndDateChanged.Dispatch(UnlimitedEndDate = dateTime);
        }
    }
}
