/*
 * Response envelope whose Data stays an undecoded JsonElement for later typed parsing.
 */
using System.Text.Json;

namespace SylaLix.Shared.Utils.Api
{
    public class ApiResponse
    {
        public int Status { get; set; }
        public int Count { get; set; }
        public JsonElement Data { get; set; }
    }
}
