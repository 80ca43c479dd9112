/*
 * Names an HTTP client and its base address. It also shares one Refit setup that serializes JSON
 * through Newtonsoft.
 */
namespace SylaLix.Desktop.Core.Constants;

using Refit;

public class HttpClientData
{
    public string HttpClientName { get; set; }
    public string BaseAddress { get; set; }

    /// <summary>
    /// Static and shared by all API clients. Property names become camelCase on the wire, so
    /// `BaseAddress` is sent as `baseAddress`.
    /// </summary>
    public static RefitSettings RefitSettings = new()
    {
        ContentSerializer = new NewtonsoftJsonContentSerializer(
            new Newtonsoft.Json.JsonSerializerSettings()
            {
                ContractResolver =
                    new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
            })
    };
}
