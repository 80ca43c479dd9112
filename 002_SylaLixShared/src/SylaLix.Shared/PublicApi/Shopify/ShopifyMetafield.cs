/*
 * Maps the Shopify metafields response: the envelope's metafields array deserializes into
 * ShopifyMetafield objects, each with id, key, value, description and type.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace SylaLix.Shared.PublicApi.Shopify
{
    public class ShopifyMetafield
    {

        #region Public Properties

        #region MyRegion

        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("key")]
        public string? Key { get; set; }

        /// <summary>
        /// Read as a JSON string whatever Type says; callers interpret it by Type.
        /// </summary>
        [JsonPropertyName("value")]
        public string? Value { get; set; }

        [JsonPropertyName("description")]
        public string? Description { get; set; }

        [JsonPropertyName("type")]
        public string? Type { get; set; }

        #endregion

        #endregion

    }

    public class ShopifyMetafieldResponse
    {
        [JsonPropertyName("metafields")]
        public List<ShopifyMetafield>? Metafields { get; init; }
    }
}
