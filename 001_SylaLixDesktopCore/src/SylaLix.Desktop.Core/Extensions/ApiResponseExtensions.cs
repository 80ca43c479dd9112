/*
 * Turns a raw API response into a typed DataResult by deserializing its JSON payload with
 * camelCase names.
 */
namespace SylaLix.Desktop.Core.Extensions;

using System.Text.Json;
using SylaLix.Shared.Utils.Api;
using Constants;

public static class ApiResponseExtensions
{
    public static DataResult<T> ToDataResult<T>(this ApiResponse response) where T : class, new()
    {
        // Data is parsed only when Status is 0 and Count is positive.
        if (response is { Status: 0, Count: > 0 })
        {
            var options = new JsonSerializerOptions
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase
            };

            var data = JsonSerializer.Deserialize<T>(response.Data, options);

            return new DataResult<T>(data, response.Count, "");
        }

        // Any other case yields a default value and zero count. For example, Status 0 with Count 0
        // gives the message "...remote server: 0.".
        return new(default(T), 0, $"Error while retrieving data from the remote server: {response.Status}.");
    }
}
