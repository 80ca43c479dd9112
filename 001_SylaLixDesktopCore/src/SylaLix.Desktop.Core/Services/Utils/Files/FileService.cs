/*
 * Wraps System.IO reads, writes and listings so callers get a result object with a
 * FileOperationStatus instead of an exception. Each method does its work in a try block and maps
 * exception types to statuses, and failed results carry null content. The three SaveFile and three
 * SaveFileAsync overloads share one flow. They choose the target (the path itself or a .tmp file
 * beside it), open it with OpenOrCreate, append or truncate, write, and then move the temporary
 * file over the path when one was used. Settings injected at construction supply the folder name
 * for the local app-data path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SylaLix.Desktop.Core.Constants;
using SylaLix.Desktop.Core.Services.Utils.Files.Results;
using Microsoft.Extensions.Options;

namespace SylaLix.Desktop.Core.Services.Utils.Files
{
  public class FileService : IFileService
    {
        /// <summary>
        /// Read through .Value each time LocalAppDataFolder is evaluated, so the folder name is not
        /// cached in this class.
        /// </summary>
        private readonly IOptions<AppSettings> _settings;
        /// <summary>
        /// Joins the system local app-data folder, the platform separator and the configured folder
        /// name: a base "B" and a DefaultAppFolder "F" give "B\F" on Windows and "B/F" elsewhere.
        /// </summary>
        private string LocalAppDataFolder => SystemVariables.LocalAppDataFolder + Separator + _settings.Value.DefaultAppFolder;
        /// <summary>
        /// Backslash on Windows and forward slash on any other system, decided again on each read
        /// through OperatingSystem.IsWindows.
        /// </summary>
        public char Separator
        {
            get
            {
                if (OperatingSystem.IsWindows())
                {
                    return '\\';
                }
                else
                {
                    return '/';
                }
            }
        }
        public FileService(IOptions<AppSettings> settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Always reports Ok, because reading the application domain's base directory needs no file
        /// access.
        /// </summary>
        public FileResult GetAppExecutableFolder()
        {
            return new FileResult(AppDomain.CurrentDomain.BaseDirectory, FileOperationStatus.Ok);
        }

        /// <summary>
        /// Only builds the string; the folder is neither created nor checked, so Ok says nothing
        /// about whether it exists.
        /// </summary>
        public FileResult GetLocalAppDataFolder()
        {
            return new FileResult(LocalAppDataFolder, FileOperationStatus.Ok);
        }

        /// <summary>
        /// Lists only the files directly inside path, not those in subfolders, and wraps each
        /// returned path in a FileModel; on any failure the list is null and the status depends on
        /// the exception type.
        /// </summary>
        public PathsFileResult GetFilesList(String path)
        {
            try
            {
                var files = Directory.GetFiles(path);
                List<FileModel> list = new List<FileModel>();
                list.AddRange(files.Select((k) => new FileModel(k)).ToList());
                return new PathsFileResult(list, path, FileOperationStatus.Ok);
            }
            catch (DirectoryNotFoundException e)
            {
                // This catch sits above the IOException one because DirectoryNotFoundException
                // derives from IOException; that order lets a missing folder get its own status.
                return new PathsFileResult(null, path, FileOperationStatus.DirectoryNotFound);
            }
            catch (IOException e)
            {
                return new PathsFileResult(null, path, FileOperationStatus.IoError);
            }
            catch (UnauthorizedAccessException e)
            {
                return new PathsFileResult(null, path, FileOperationStatus.InsufficientPermissions);
            }
            catch (ArgumentException e)
            {
                // ArgumentException also covers ArgumentNullException, so a null path ends here as
                // BadPath, like a malformed one.
                return new PathsFileResult(null, path, FileOperationStatus.BadPath);
            }
            catch (Exception e)
            {
                return new PathsFileResult(null, path, FileOperationStatus.UnknownError);
            }
        }

        /// <summary>
        /// On success the opened FileStream belongs to the caller, who must dispose it; on failure
        /// Stream is null. The mode decides whether a missing file is created or reported.
        /// </summary>
        public StreamFileResult OpenFileStream(String path, FileMode mode)
        {
            try
            {
                return new StreamFileResult(File.Open(path, mode), path, FileOperationStatus.Ok);
            }
            catch (FileNotFoundException e)
            {
                // FileNotFoundException is caught before IOException, from which it derives; a
                // missing directory in the path is a DirectoryNotFoundException, so it still ends
                // as IoError.
                return new StreamFileResult(null, path, FileOperationStatus.FileNotFound);
            }
            catch (IOException e)
            {
                return new StreamFileResult(null, path, FileOperationStatus.IoError);
            }
            catch (UnauthorizedAccessException e)
            {
                return new StreamFileResult(null, path, FileOperationStatus.InsufficientPermissions);
            }
            catch (ArgumentException e)
            {
                return new StreamFileResult(null, path, FileOperationStatus.BadPath);
            }
            catch (Exception e)
            {
                return new StreamFileResult(null, path, FileOperationStatus.UnknownError);
            }
        }

        public StringFileResult ReadFileAsString(String path, Encoding? encoding = null)
        {
            try
            {
                // The default is applied before the read, so every result, failed ones included,
                // reports the encoding that was requested.
                encoding ??= Encoding.UTF8;
                return new StringFileResult(File.ReadAllText(path, encoding), encoding, path, FileOperationStatus.Ok);
            }
            catch (IOException e)
            {
                // This method has no FileNotFound case: FileNotFoundException is an IOException,
                // so a missing file is reported as IoError.
                return new StringFileResult(null, encoding, path, FileOperationStatus.IoError);
            }
            catch (UnauthorizedAccessException e)
            {
                return new StringFileResult(null, encoding, path, FileOperationStatus.InsufficientPermissions);
            }
            catch (ArgumentException e)
            {
                return new StringFileResult(null, encoding, path, FileOperationStatus.BadPath);
            }
            catch (Exception e)
            {
                return new StringFileResult(null, encoding, path, FileOperationStatus.UnknownError);
            }
        }

        /// <summary>
        /// Uses the same exception-to-status mapping as ReadFileAsString; exceptions raised by the
        /// awaited read land in the same catch blocks.
        /// </summary>
        public async Task<StringFileResult> ReadFileAsStringAsync(String path, Encoding? encoding = null)
        {
            try
            {
                encoding ??= Encoding.UTF8;
                return new StringFileResult(await File.ReadAllTextAsync(path,encoding), encoding, path, FileOperationStatus.Ok);
            }
            catch (IOException e)
            {
                return new StringFileResult(null, encoding, path, FileOperationStatus.IoError);
            }
            catch (UnauthorizedAccessException e)
            {
                return new StringFileResult(null, encoding, path, FileOperationStatus.InsufficientPermissions);
            }
            catch (ArgumentException e)
            {
                return new StringFileResult(null, encoding, path, FileOperationStatus.BadPath);
            }
            catch (Exception e)
            {
                return new StringFileResult(null, encoding, path, FileOperationStatus.UnknownError);
            }
        }

        /// <summary>
        /// Reads the whole file into memory; a missing file, like any other IOException, gives
        /// IoError with null Content.
        /// </summary>
        public ByteArrayFileResult ReadFileAsByteArray(String path)
        {
            try
            {
                return new ByteArrayFileResult(File.ReadAllBytes(path), path, FileOperationStatus.Ok);
            }
            catch (IOException e)
            {
                return new ByteArrayFileResult(null, path, FileOperationStatus.IoError);
            }
            catch (UnauthorizedAccessException e)
            {
                return new ByteArrayFileResult(null, path, FileOperationStatus.InsufficientPermissions);
            }
            catch (ArgumentException e)
            {
                return new ByteArrayFileResult(null, path, FileOperationStatus.BadPath);
            }
            catch (Exception e)
            {
                return new ByteArrayFileResult(null, path, FileOperationStatus.UnknownError);
            }
        }

        /// <summary>
        /// Async form of ReadFileAsByteArray, with the same status for each exception type.
        /// </summary>
        public async Task<ByteArrayFileResult> ReadFileAsByteArrayAsync(String path)
        {
            try
            {
                return new ByteArrayFileResult(await File.ReadAllBytesAsync(path), path, FileOperationStatus.Ok);
            }
            catch (IOException e)
            {
                return new ByteArrayFileResult(null, path, FileOperationStatus.IoError);
            }
            catch (UnauthorizedAccessException e)
            {
                return new ByteArrayFileResult(null, path, FileOperationStatus.InsufficientPermissions);
            }
            catch (ArgumentException e)
            {
                return new ByteArrayFileResult(null, path, FileOperationStatus.BadPath);
            }
            catch (Exception e)
            {
                return new ByteArrayFileResult(null, path, FileOperationStatus.UnknownError);
            }
        }

        /// <summary>
        /// Writes text to path. With UseTemp the text first goes to path + ".tmp" and replaces path
        /// only after the write succeeds. With AddToEnd it is appended to the existing content;
        /// otherwise the file is overwritten. Example: UseTemp|AddToEnd on an existing "log.txt"
        /// copies it to "log.txt.tmp", appends there, then moves that copy over "log.txt".
        /// </summary>
        public FileResult SaveFile(String path, String data, Encoding? encoding = null, SaveParams saveParams = SaveParams.None)
        {
            try
            {
                // The write default is UTF-8 without a byte-order mark, unlike the Encoding.UTF8
                // default used for reading, so the saved file starts directly with the text.
                encoding ??= new UTF8Encoding(false);
                string finalPath = path;
                bool useTemp = saveParams.HasFlag(SaveParams.UseTemp);
                if (useTemp)
                {
                    finalPath += ".tmp";
                    // The original is copied only when appending; otherwise the truncation below
                    // empties the temporary file anyway.
                    if (saveParams.HasFlag(SaveParams.AddToEnd) && File.Exists(path))
                    {
                        File.Copy(path, finalPath, true);
                    }
                }

                // OpenOrCreate neither fails on a missing file nor truncates an existing one, so
                // the branch below decides between seeking to the end and truncating.
                using (var stream = File.Open(finalPath, FileMode.OpenOrCreate))
                {
                    if (stream.Length > 0 && saveParams.HasFlag(SaveParams.AddToEnd))
                    {
                        stream.Seek(0, SeekOrigin.End);
                    }
                    else
                    {
                        // Overwriting needs this truncation: writing "HI" over an existing "HELLO"
                        // without it would leave "HILLO".
                        stream.SetLength(0);
                    }

                    // Disposing the writer flushes its buffered text into the stream before the
                    // stream is closed.
                    using (var writer = new StreamWriter(stream, encoding))
                    {
                        writer.Write(data);
                    }
                }
                if (useTemp)
                {
                    // This runs only after both using blocks have closed the file handle; the
                    // overwrite flag replaces an existing file at path.
                    File.Move(finalPath, path, true);
                }
                return new FileResult(path, FileOperationStatus.Ok);
            }
            catch (ArgumentException e)
            {
                // Copy, open, write and move failures all map through these catch blocks. With
                // UseTemp, a failure before the move leaves path itself unchanged, because up to
                // then path is only read.
                return new FileResult(path, FileOperationStatus.BadPath);
            }
            catch (IOException e)
            {
                return new FileResult(path, FileOperationStatus.IoError);
            }
            catch (UnauthorizedAccessException e)
            {
                return new FileResult(path, FileOperationStatus.InsufficientPermissions);
            }
            catch (Exception e)
            {
                return new FileResult(path, FileOperationStatus.UnknownError);
            }
        }

        /// <summary>
        /// Byte-array form of the same flow; the bytes are written as they are, with no encoding.
        /// </summary>
        public FileResult SaveFile(String path, byte[] data, SaveParams saveParams = SaveParams.None)
        {
            try
            {
                string finalPath = path;
                bool useTemp = saveParams.HasFlag(SaveParams.UseTemp);
                if (useTemp)
                {
                    finalPath += ".tmp";
                    if (saveParams.HasFlag(SaveParams.AddToEnd) && File.Exists(path))
                    {
                        File.Copy(path, finalPath, true);
                    }
                }

                using (var stream = File.Open(finalPath, FileMode.OpenOrCreate))
                {
                    if (stream.Length > 0 && saveParams.HasFlag(SaveParams.AddToEnd))
                    {
                        stream.Seek(0, SeekOrigin.End);
                    }
                    else
                    {
                        stream.SetLength(0);
                    }

                    stream.Write(data);
                }
                if (useTemp)
                {
                    File.Move(finalPath, path, true);
                }
                return new FileResult(path, FileOperationStatus.Ok);
            }
            catch (ArgumentException e)
            {
                return new FileResult(path, FileOperationStatus.BadPath);
            }
            catch (IOException e)
            {
                return new FileResult(path, FileOperationStatus.IoError);
            }
            catch (UnauthorizedAccessException e)
            {
                return new FileResult(path, FileOperationStatus.InsufficientPermissions);
            }
            catch (Exception e)
            {
                return new FileResult(path, FileOperationStatus.UnknownError);
            }
        }

        /// <summary>
        /// Copies inputStream from its current position to its end; this method neither rewinds nor
        /// disposes the input.
        /// </summary>
        public FileResult SaveFile(
            [NotNull] String path,
            [NotNull] Stream inputStream,
            SaveParams saveParams = SaveParams.None)
        {
            try
            {
                string finalPath = path;
                bool useTemp = saveParams.HasFlag(SaveParams.UseTemp);
                if (useTemp)
                {
                    finalPath += ".tmp";
                    if (saveParams.HasFlag(SaveParams.AddToEnd) && File.Exists(path))
                    {
                        File.Copy(path, finalPath, true);
                    }
                }
                using (var stream = File.Open(finalPath, FileMode.OpenOrCreate))
                {
                    if (stream.Length > 0 && saveParams.HasFlag(SaveParams.AddToEnd))
                    {
                        stream.Seek(0, SeekOrigin.End);
                    }
                    else
                    {
                        stream.SetLength(0);
                    }

                    inputStream.CopyTo(stream);
                }
                if (useTemp)
                {
                    File.Move(finalPath, path, true);
                }
                return new FileResult(path, FileOperationStatus.Ok);
            }
            catch (ArgumentException e)
            {
                return new FileResult(path, FileOperationStatus.BadPath);
            }
            catch (IOException e)
            {
                return new FileResult(path, FileOperationStatus.IoError);
            }
            catch (UnauthorizedAccessException e)
            {
                return new FileResult(path, FileOperationStatus.InsufficientPermissions);
            }
            catch (Exception e)
            {
                return new FileResult(path, FileOperationStatus.UnknownError);
            }
        }

        /// <summary>
        /// Async form of the text SaveFile: the copy, the open and the move stay synchronous, and
        /// only the write is awaited.
        /// </summary>
        public async Task<FileResult> SaveFileAsync(String path, String data, Encoding? encoding = null, SaveParams saveParams = SaveParams.None)
        {
            try
            {
                encoding ??= new UTF8Encoding(false);
                string finalPath = path;
                bool useTemp = saveParams.HasFlag(SaveParams.UseTemp);
                if (useTemp)
                {
                    finalPath += ".tmp";
                    if (saveParams.HasFlag(SaveParams.AddToEnd) && File.Exists(path))
                    {
                        File.Copy(path, finalPath, true);
                    }
                }
                await using (var stream = File.Open(finalPath, FileMode.OpenOrCreate))
                {
                    if (stream.Length > 0 && saveParams.HasFlag(SaveParams.AddToEnd))
                    {
                        stream.Seek(0, SeekOrigin.End);
                    }
                    else
                    {
                        stream.SetLength(0);
                    }

                    // await using disposes the writer through DisposeAsync, which flushes buffered
                    // text before the outer stream closes.
                    await using (var writer = new StreamWriter(stream, encoding))
                    {
                       await writer.WriteAsync(data);
                    }
                }
                if (useTemp)
                {
                    File.Move(finalPath,path,true);
                }
                return new FileResult(path, FileOperationStatus.Ok);
            }
            catch (ArgumentException e)
            {
                return new FileResult(path, FileOperationStatus.BadPath);
            }
            catch (IOException e)
            {
                return new FileResult(path, FileOperationStatus.IoError);
            }
            catch (UnauthorizedAccessException e)
            {
                return new FileResult(path, FileOperationStatus.InsufficientPermissions);
            }
            catch (Exception e)
            {
                return new FileResult(path, FileOperationStatus.UnknownError);
            }
        }

        /// <summary>
        /// Awaits only the byte write; every other step matches the synchronous byte overload.
        /// </summary>
        public async Task<FileResult> SaveFileAsync(String path, byte[] data, SaveParams saveParams = SaveParams.None)
        {
            try
            {
                string finalPath = path;
                bool useTemp = saveParams.HasFlag(SaveParams.UseTemp);
                if (useTemp)
                {
                    finalPath += ".tmp";
                    if (saveParams.HasFlag(SaveParams.AddToEnd) && File.Exists(path))
                    {
                        File.Copy(path, finalPath, true);
                    }
                }
                await using (var stream = File.Open(finalPath, FileMode.OpenOrCreate))
                {
                    if (stream.Length > 0 && saveParams.HasFlag(SaveParams.AddToEnd))
                    {
                        stream.Seek(0, SeekOrigin.End);
                    }
                    else
                    {
                        stream.SetLength(0);
                    }

                    await stream.WriteAsync(data);
                }
                if (useTemp)
                {
                    File.Move(finalPath,path,true);
                }
                return new FileResult(path, FileOperationStatus.Ok);
            }
            catch (ArgumentException e)
            {
                return new FileResult(path, FileOperationStatus.BadPath);
            }
            catch (IOException e)
            {
                return new FileResult(path, FileOperationStatus.IoError);
            }
            catch (UnauthorizedAccessException e)
            {
                return new FileResult(path, FileOperationStatus.InsufficientPermissions);
            }
            catch (Exception e)
            {
                return new FileResult(path, FileOperationStatus.UnknownError);
            }
        }

        /// <summary>
        /// Among the shown save methods, only this one creates a missing parent directory for path;
        /// the others report IoError for a missing directory because DirectoryNotFoundException is
        /// an IOException.
        /// </summary>
        public async Task<FileResult> SaveFileAsync(
            [NotNull] String path,
            [NotNull] Stream inputStream,
            SaveParams saveParams = SaveParams.None)
        {
            try
            {
                string finalPath = path;
                bool useTemp = saveParams.HasFlag(SaveParams.UseTemp);
                if (useTemp)
                {
                    finalPath += ".tmp";
                    if (saveParams.HasFlag(SaveParams.AddToEnd) && File.Exists(path))
                    {
                        File.Copy(path, finalPath, true);
                    }
                }

                // GetDirectoryName gives null for a root and an empty string for a bare file name,
                // so both cases are skipped; the .tmp file lives in the same directory, so this
                // covers both targets.
                string? directoryPath = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
                await using (var stream = File.Open(finalPath, FileMode.OpenOrCreate))
                {
                    if (stream.Length > 0 && saveParams.HasFlag(SaveParams.AddToEnd))
                    {
                        stream.Seek(0, SeekOrigin.End);
                    }
                    else
                    {
                        stream.SetLength(0);
                    }

                    // Reading starts at the input's current position, and the caller keeps
                    // ownership of inputStream.
                    await inputStream.CopyToAsync(stream);
                }

                if (useTemp)
                {
                    File.Move(finalPath,path,true);
                }
                return new FileResult(path, FileOperationStatus.Ok);
            }
            catch (ArgumentException e)
            {
                return new FileResult(path, FileOperationStatus.BadPath);
            }
            catch (IOException e)
            {
                return new FileResult(path, FileOperationStatus.IoError);
            }
            catch (UnauthorizedAccessException e)
            {
                return new FileResult(path, FileOperationStatus.InsufficientPermissions);
            }
            catch (Exception e)
            {
                return new FileResult(path, FileOperationStatus.UnknownError);
            }
        }

      
        /// <summary>
        /// File.Exists returns false instead of throwing for null, invalid or inaccessible paths,
        /// so false does not prove the file is absent.
        /// </summary>
        public bool FileExists(String path)
        {
            return File.Exists(path);
        }
        /// <summary>
        /// Has the same non-throwing behaviour as FileExists, applied to directories.
        /// </summary>
        public bool DirectoryExists(String path)
        {
            return Directory.Exists(path);
        }
    
    }
}
