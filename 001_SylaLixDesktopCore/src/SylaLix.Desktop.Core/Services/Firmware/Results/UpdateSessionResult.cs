/*
 * Pairs an UpdateStatus with the session it applies to.
 */
namespace SylaLix.Desktop.Core.Services.Firmware.Results;

using SylaLix.Desktop.Core.Services.Firmware.Models;

/// <summary>
/// Both values are fixed at construction and read-only afterwards.
/// </summary>
public class UpdateSessionResult(UpdateSession session, UpdateStatus status)
{
    public UpdateStatus Status { get; } = status;
    public UpdateSession Session { get; } = session;
}
