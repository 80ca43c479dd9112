/*
 * Outcome codes for SFTP operations.
 */
namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Enums;

public enum SftpStatus
{
    Ok,
    Failed,
    PathNotFound,
    InsufficientPermissions
}
