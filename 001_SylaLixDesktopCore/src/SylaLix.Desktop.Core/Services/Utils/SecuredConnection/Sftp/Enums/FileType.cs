/*
 * Tells a remote file from a remote directory.
 */
namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Enums;

public enum FileType
{
    File,
    Directory
}
