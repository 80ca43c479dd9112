/*
 * Result of a text read, holding the content (null on failure) and the encoding, which FileService
 * reports even when the read fails.
 */
using System;
using System.Text;

namespace SylaLix.Desktop.Core.Services.Utils.Files.Results
{
    public class StringFileResult : FileResult
    {
        public String? Content { get; }
        
        public Encoding? Encoding { get; }
        public StringFileResult(String? content, Encoding? encoding, string sourcePath, FileOperationStatus status) : base(sourcePath, status)
        {
            Content = content;
            Encoding = encoding;
        }
    }
}
