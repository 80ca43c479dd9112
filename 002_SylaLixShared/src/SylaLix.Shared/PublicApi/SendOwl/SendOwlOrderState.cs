/*
 * Maps each SendOwl order state to its snake_case wire name, which System.Text.Json uses instead
 * of the number when a string enum converter is configured.
 */
using System.Text.Json.Serialization;

namespace SylaLix.Shared.PublicApi.SendOwl
{
    public enum SendOwlOrderState
    {
        [JsonStringEnumMemberName("initial")] Initial,
        [JsonStringEnumMemberName("pending")] Pending,
        [JsonStringEnumMemberName("complete")] Complete,
        [JsonStringEnumMemberName("free")] Free,
        [JsonStringEnumMemberName("failed")] Failed,
        [JsonStringEnumMemberName("refunded")] Refunded,
        [JsonStringEnumMemberName("chargeback")] Chargeback,
        [JsonStringEnumMemberName("in_dispute")] InDispute,
        [JsonStringEnumMemberName("fraud_review")] FraudReview,
        [JsonStringEnumMemberName("imported")] Imported,
        [JsonStringEnumMemberName("subscription_setup")] SubscriptionSetup,
        [JsonStringEnumMemberName("subscription_active")] SubscriptionActive,
        [JsonStringEnumMemberName("subscription_complete")] SubscriptionComplete,
        [JsonStringEnumMemberName("subscription_cancelled")] SubscriptionCancelled
    }

    /// <summary>
    /// Adds no members to SendOwlOrder, so a webhook order deserializes with exactly the same
    /// fields.
    /// </summary>
    public class SendOwlWebHookOrder : SendOwlOrder;
}
