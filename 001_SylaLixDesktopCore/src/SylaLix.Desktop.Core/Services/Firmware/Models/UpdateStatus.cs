/*
 * Outcome codes for firmware update session steps.
 */
namespace SylaLix.Desktop.Core.Services.Firmware.Models;

public enum UpdateStatus
{
    Ok,
    HaveLatestOnPc,
    UpdateRequired,
    FetchingError,
    ConnectingPedalError,
    SendingFileError,
    SendingCommandError,
    UnknownError,
    InvalidArgument,
    NoFirmware,
    BadFirmwareFile
}
