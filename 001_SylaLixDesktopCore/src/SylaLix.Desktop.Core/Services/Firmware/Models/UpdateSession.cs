namespace SylaLix.Desktop.Core.Services.Firmware.Models;

using SylaLix.Desktop.Core.Services.Firmware.Results;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Ssh;
using SylaLix.Shared.PublicApi.Firmware;

/// <summary>
/// Carries the state of one update run between firmware service steps: local and pedal hashes, the
/// latest remote firmware, download state, the SSH and SFTP connections, the local save path and
/// the unpack result.
/// </summary>
public class UpdateSession
{
    public bool HaveLocalFirmwares { get; internal set; }
    public string LocalFirmwareHash { get; set; } = string.Empty;
    public string PedalFirmwareHash { get; set; } = string.Empty;
    public FirmwareVersion LocalFirmwareVersion { get; set; }
    public Firmware LatestFirmware { get; internal set; }
    /// <summary>
    /// Null until LatestFirmware is set.
    /// </summary>
    public FirmwareVersion LatestFirmwareVersion => LatestFirmware?.Version;
    /// <summary>
    /// Empty rather than null when no latest firmware is known.
    /// </summary>
    public string LatestFirmwareHash => LatestFirmware?.Hash ?? string.Empty;
    public bool DownloadedLatestFirmware { get; internal set; }

    /// <summary>
    /// Reflects only the SFTP link; the SSH connection is not checked.
    /// </summary>
    public bool ConnectedPedal => SftpConnection is { Connected: true };

    internal ISshConnection SshConnection { get; set; }
    internal ISftpConnection SftpConnection { get; set; }
    internal string LocalSavePath { get; set; }
    internal UnpackResult UnpackResult { get; set; }

    /// <summary>
    /// The finalizer closes both connections only when the garbage collector runs it, so the timing
    /// is not fixed.
    /// </summary>
    ~UpdateSession()
    {
        SshConnection?.Disconnect();
        SftpConnection?.Disconnect();
    }
}
