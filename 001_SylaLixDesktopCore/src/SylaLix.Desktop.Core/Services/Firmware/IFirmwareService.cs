/*
 * Defines the firmware update workflow around one UpdateSession. It creates a session, reads the
 * local firmware version, fetches the latest remote one, downloads it, connects to the pedal,
 * uploads the firmware and disconnects. Each step except creation and disconnect takes the session
 * and reports an UpdateSessionResult, which pairs a status with a session.
 */
namespace SylaLix.Desktop.Core.Services.Firmware;

using System.Diagnostics.CodeAnalysis;
using Models;
using Results;

public interface IFirmwareService
{
    public UpdateSession CreateUpdateSession();

    public UpdateSessionResult GetLatestLocalFirmwareVersion([NotNull] UpdateSession session);

    public Task<UpdateSessionResult> GetLatestFirmwareVersionAsync([NotNull] UpdateSession session);

    public Task<UpdateSessionResult> DownloadLatestVersionAsync([NotNull] UpdateSession session);

    public Task<UpdateSessionResult> ConnectToThePedalAsync([NotNull] UpdateSession session);

    public Task<UpdateSessionResult> UploadFirmwareToThePedalAsync([NotNull] UpdateSession session);

    public void Disconnect(UpdateSession session);
}
