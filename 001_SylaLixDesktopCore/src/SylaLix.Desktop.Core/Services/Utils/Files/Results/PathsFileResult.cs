/*
 * Result of a directory listing, with one IFileModel per file. The list and the constructor are
 * internal, and FileService passes a null list on failure.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using SylaLix.Desktop.Core.Services.Utils.Files.Interfaces;

namespace SylaLix.Desktop.Core.Services.Utils.Files.Results
{
    public class PathsFileResult:FileResult
    {
         internal IEnumerable<IFileModel>Files { get; }
        internal PathsFileResult(IEnumerable<IFileModel> files, string sourcePath, FileOperationStatus status) : base(sourcePath, status)
        {
            Files=files;
        }
    }
}
