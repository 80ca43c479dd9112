/*
 * Data shapes that System.Text.Json fills from SendOwl JSON and that DataAnnotations validation
 * can check. An order carries a cart, and the cart holds a list of wrapper objects. Each wrapper
 * holds one cart item, and each item holds its product. A subscription carries a component that
 * lists product ids. The Root and WebHookRequest classes match envelopes where the payload sits
 * under a single key such as "order" or "subscription". Their [Required] marks are enforced only
 * when a validator runs, not by the deserializer. Prices stay strings, so callers parse them
 * before doing arithmetic.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

using SylaLix.Shared.PublicApi.Auth;
using SylaLix.Shared.PublicApi.Base;

using System.ComponentModel.DataAnnotations;

namespace SylaLix.Shared.PublicApi.SendOwl
{
    /// <summary>
    /// Stays null when the cart has no cart_items key; an empty JSON array gives an empty list
    /// instead.
    /// </summary>
    public class SendOwlCart
    {
        #region Public Properties

        #region MyRegion

        [JsonPropertyName("cart_items")]
        public List<SendOwlCartItemRoot>? CartItems { get; set; }

        [JsonPropertyName("completed_checkout_at")]
        public DateTime? CompletedCheckoutAt { get; set; }

        #endregion

        #endregion
    }

    /// <summary>
    /// Needed because each element of cart_items is an object with a single cart_item key, not the
    /// item itself.
    /// </summary>
    public class SendOwlCartItemRoot
    {
        [JsonPropertyName("cart_item")]
        public SendOwlCartItem? CartItem { get; set; }
    }

    public class SendOwlCartItem
    {
        #region Public Properties

        #region MyRegion

        [JsonPropertyName("download_attempts")]
        public int? DownloadAttempts { get; set; }

        [JsonPropertyName("product")]
        public SendOwlProduct? Product { get; set; }

        /// <summary>
        /// Non-nullable, so a missing key leaves 0 and a JSON null makes deserialization throw.
        /// </summary>
        [JsonPropertyName("product_id")]
        public int ProductId { get; set; }

        [JsonPropertyName("price_at_checkout")]
        public string? PriceAtCheckout { get; set; }

        /// <summary>
        /// Quantity has no nullable form either, so an omitted quantity reads as 0 rather than as
        /// absent.
        /// </summary>
        [JsonPropertyName("quantity")]
        public int Quantity { get; set; }


        [JsonPropertyName("valid_until")]
        public DateTime? ValidUntil { get; set; }

        #endregion

        #endregion
    }

    public class SendOwlProduct
    {
        #region Public Properties

        #region MyRegion

        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("license_type")]
        public string? LicenseType { get; set; }

        [JsonPropertyName("name")]
        public string? Name { get; set; }

        [JsonPropertyName("price")]
        public string? Price { get; set; }

        [JsonPropertyName("product_type")]
        public string? ProductType { get; set; }

        /// <summary>
        /// Declared long rather than int; as a non-nullable value, an absent key gives 0.
        /// </summary>
        [JsonPropertyName("shopify_variant_id")]
        public long ShopifyVariantId { get; set; }

        #endregion

        #endregion
    }


    public class SendOwlOrder
    {

        #region Public Properties

        #region MyRegion

        [JsonPropertyName("access_allowed")]
        public bool AccessAllowed { get; set; }

        [JsonPropertyName("buyer_email")]
        public string? BuyerEmail { get; set; }

        [JsonPropertyName("buyer_ip_address")]
        public string? BuyerIpAddress { get; set; }

        [JsonPropertyName("buyer_name")]
        public string? BuyerName { get; set; }

        [JsonPropertyName("cart")]
        public SendOwlCart? Cart { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }

        [JsonPropertyName("dispatched_at")]
        public DateTime? DispatchedAt { get; set; }

        [JsonPropertyName("next_payment_date")]
        public DateTime? NextPaymentDate { get; set; }

        [JsonPropertyName("download_url")]
        public string? DownloadUrl { get; set; }

        [JsonPropertyName("for_subscription")]
        public bool ForSubscription { get; set; }

        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("subscription_id")]
        public int? SubscriptionId { get; set; }

        /// <summary>
        /// Filled from the sendowl_order_id key, which differs from both the property name and the
        /// id key above.
        /// </summary>
        [JsonPropertyName("sendowl_order_id")]
        public long LocalSystemOrderId { get; set; }

        /// <summary>
        /// The state string is matched to a SendOwlOrderState member name; a value with no matching
        /// member makes deserialization fail.
        /// </summary>
        [JsonPropertyName("state")]
        [JsonConverter(typeof(JsonStringEnumConverter<SendOwlOrderState>))]
        public SendOwlOrderState State { get; set; }

        [JsonPropertyName("subscription_management_url")]
        public string? SubscriptionManagementUrl { get; set; }

        #endregion // MyRegion

        #endregion // Public Properties

    }

    /// <summary>
    /// Has no members, so it serializes as an empty JSON object.
    /// </summary>
    public class SendOwlOrderResponse
    {
        #region Properties

        #region Public Properties

        #endregion // Public Properties

        #endregion // Properties
    }

    public class SendOwlOrderRoot
    {
        /// <summary>
        /// init allows the value to be set only through the deserializer or an object initializer.
        /// </summary>
        [Required]
        [JsonPropertyName("order")]
        public SendOwlOrder? Order { get; init; }
    }

    public class SendOwlOrderWebHookRequest
    {
        [Required]
        [JsonPropertyName("order")]
        public SendOwlWebHookOrder? Order { get; init; }
    }

    public class SendOwlSubscription
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("name")]
        public string? Name { get; set; }

        [JsonPropertyName("components")]
        public SendOwlSubscriptionComponent? Components { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        /// <summary>
        /// Unlike CreatedAt this is not nullable, so a JSON null here throws instead of being
        /// stored.
        /// </summary>
        [JsonPropertyName("updated_at")]
        public DateTime UpdatedAt { get; set; }

        [JsonPropertyName("access_all_products")]
        public bool AccessAllProducts { get; set; }

        [JsonPropertyName("access_subset_products")]
        public bool AccessSubsetProducts { get; set; }

        [JsonPropertyName("trial_price")]
        public string? TrialPrice { get; set; }

        [JsonPropertyName("trial_frequency")]
        public string? TrialFrequency { get; set; }

        [JsonPropertyName("recurring_price")]
        public string? RecurringPrice { get; set; }

        [JsonPropertyName("frequency_interval")]
        public string? FrequencyInterval { get; set; }

        [JsonPropertyName("frequency_value")]
        public int FrequencyValue { get; set; }

        /// <summary>
        /// Nullable, so a null or absent count stays distinct from zero.
        /// </summary>
        [JsonPropertyName("no_of_occurrences")]
        public int? NoOfOccurrences { get; set; }

        [JsonPropertyName("recurring_type")]
        public string? RecurringType { get; set; }

        [JsonPropertyName("currency_code")]
        public string? CurrencyCode { get; set; }
    }

    public class SendOwlSubscriptionRoot
    {
        [Required]
        [JsonPropertyName("subscription")]
        public SendOwlSubscription? Subscription { get; init; }
    }

    public class SendOwlSubscriptionComponent
    {
        /// <summary>
        /// Starts as an empty list, so an absent key yields no ids rather than null; an explicit
        /// JSON null still replaces it with null.
        /// </summary>
        [JsonPropertyName("product_ids")]
        public List<int> ProductIds { get; set; } = [];
    }
}
