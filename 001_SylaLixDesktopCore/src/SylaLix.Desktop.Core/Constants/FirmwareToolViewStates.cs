/*
 * Lists the states of the firmware tool view as strings equal to their names. They cover checking
 * for updates, downloading, connecting to the pedal and updating its firmware, with a success or
 * failure state for each.
 */
namespace SylaLix.Desktop.Core.Constants;

public static class FirmwareToolViewStates
{
    /// <summary>
    /// Update-check states come first, then the download states.
    /// </summary>
    public const string PrepareCheckForUpdates = "PrepareCheckForUpdates";
    public const string CheckingUpdates = "CheckingUpdates";
    public const string CheckingUpdatesFailedNoInternet = "CheckingUpdatesFailedNoInternet";
    public const string DownloadingUpdate = "DownloadingUpdate";
    public const string DownloadUpdateCompleted = "DownloadUpdateCompleted";
    /// <summary>
    /// Pedal states cover connecting, an up-to-date result, and updating.
    /// </summary>
    public const string PedalConnectingAttempt = "PedalConnectingAttempt";
    public const string PedalConnectFailed = "PedalConnectFailed";
    public const string PedalConnectSuccess = "PedalConnectSuccess";
    public const string PedalFirmwareUpToDate = "PedalFirmwareUpToDate";
    public const string PedalFirmwareUpdating = "PedalFirmwareUpdating";
    public const string PedalFirmwareUpdateSuccess = "PedalFirmwareUpdateSuccess";
    public const string PedalFirmwareUpdateFailed = "PedalFirmwareUpdateFailed";
}
