/*
 * Generic API envelope pairing a status code and item count with an optional payload.
 */
namespace SylaLix.Desktop.Core.Services.Api.Models;

public class Response<T>
{
    public int Status { get; set; }
    public int Count { get; set; }
    public T? Data { get; set; }
}
