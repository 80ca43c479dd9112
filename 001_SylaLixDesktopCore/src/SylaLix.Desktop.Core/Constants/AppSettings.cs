/*
 * Holds the connection and path settings for reaching the pedal and its firmware files. The pedal
 * address is picked by host platform through SystemVariables.IsUnix. The same port, user and
 * password go into password-based auth records for the Windows and Unix addresses.
 */
namespace SylaLix.Desktop.Core.Constants;

using Services.Utils.SecuredConnection.Models.AuthInfo;

public class AppSettings
{
    public string DefaultAppFolder { get; set; } = "SylaLix";
    public string FirmwareFolder { get; set; } = "Firmware";
    public string RemoteFirmwareFolderPath { get; set; } = "/firmware/";

    /// <summary>
    /// With the default folder this yields "/firmware/" + "fw" = "/firmware/fw", so
    /// RemoteFirmwareFolderPath must keep its trailing slash.
    /// </summary>
    public string RemoteFirmwareFilePath
    {
        get { return RemoteFirmwareFolderPath + "fw"; }
    }

    public string RemoteVersionFilePath { get; set; } = ".version";

    public string WindowsIp { get; set; } = "192.168.6.2";
    public string UnixIp { get; set; } = "192.168.7.2";

    public int Port { get; set; } = 22;

    public string Ip
    {
        // Read on every access, so it always follows the current WindowsIp or UnixIp value.
        get { return SystemVariables.IsUnix ? UnixIp : WindowsIp; }
    }

    public string User { get; set; } = "update";
    public string Password { get; set; } = "<PEDAL_PASSWORD>";

    private PasswordAuthInfo? _windowsAuthInfo;
    private PasswordAuthInfo? _unixAuthInfo;

    /// <summary>
    /// Built on first read and cached, so later changes to WindowsIp, Port, User or Password do not
    /// reach the cached record.
    /// </summary>
    internal PasswordAuthInfo WindowsAuthInfo =>
        _windowsAuthInfo ??= new PasswordAuthInfo
            { Host = WindowsIp, Port = Port, User = User, Password = Password };

    internal PasswordAuthInfo UnixAuthInfo =>
        _unixAuthInfo ??= new PasswordAuthInfo { Host = UnixIp, Port = Port, User = User, Password = Password };

    /// <summary>
    /// The SFTP accessors return the same cached instances as the plain auth properties.
    /// </summary>
    internal PasswordAuthInfo UnixSftpAuthInfo => UnixAuthInfo;
    internal PasswordAuthInfo WindowsSftpAuthInfo => WindowsAuthInfo;
}
