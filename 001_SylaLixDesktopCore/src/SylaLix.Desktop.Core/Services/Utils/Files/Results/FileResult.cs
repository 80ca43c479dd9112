/*
 * Base result for file operations: a status plus a message that defaults to empty.
 */
namespace SylaLix.Desktop.Core.Services.Utils.Files.Results;

public partial class FileResult(FileOperationStatus status, string message = "")
{
    public FileOperationStatus FileOperationStatus { get; } = status;
    public string Message { get; } = message;
}
