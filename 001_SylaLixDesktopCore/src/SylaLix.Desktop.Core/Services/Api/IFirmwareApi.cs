/*
 * Declares the Refit endpoint that fetches the latest firmware record.
 */
namespace SylaLix.Desktop.Core.Services.Api;

using Refit;

public interface IFirmwareApi
{
    [Get("/firmwares/latest")]
    Task<TResult> GetLatestFirmwareAsync<TResult>();
}
