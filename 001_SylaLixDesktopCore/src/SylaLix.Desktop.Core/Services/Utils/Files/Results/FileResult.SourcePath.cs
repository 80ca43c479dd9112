/*
 * Base result of the file operations, holding the path used and the status. This constructor
 * chains to the status-only constructor, then sets both properties itself.
 */
using System.Diagnostics.CodeAnalysis;

namespace SylaLix.Desktop.Core.Services.Utils.Files.Results
{
    public partial class FileResult
    {
        public  FileOperationStatus Status { get; }
        public String SourcePath { get; }

        public FileResult([NotNull] String sourcePath, FileOperationStatus status) : this(status)
        {
            SourcePath = sourcePath;
            Status = status;
        }
    }
}
