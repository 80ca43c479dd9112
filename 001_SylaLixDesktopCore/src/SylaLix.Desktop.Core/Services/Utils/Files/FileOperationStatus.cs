/*
 * Outcome codes for local file operations.
 */
namespace SylaLix.Desktop.Core.Services.Utils.Files;

public enum FileOperationStatus
{
    Ok,
    FileNotFound,
    DirectoryNotFound,
    InsufficientPermissions,
    IoError,
    FileLocked,
    BadPath,
    UnknownError
}
