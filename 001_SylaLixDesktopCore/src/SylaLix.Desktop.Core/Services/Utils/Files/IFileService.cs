/*
 * Declares local file access: app folders, listing, opening streams, reading as text or bytes, and
 * saving text, bytes or streams. Sync and async overloads are offered. Each call reports a
 * FileResult-based outcome instead of a bare value, and SaveParams tunes how saves write.
 */
namespace SylaLix.Desktop.Core.Services.Utils.Files;

using System.Diagnostics.CodeAnalysis;
using System.Text;
using Results;

public interface IFileService
{
    /// <summary>
    /// Path separator character used when building paths.
    /// </summary>
    public char Separator { get; }

    public FileResult GetAppExecutableFolder();

    public FileResult GetLocalAppDataFolder();

    /// <summary>
    /// Lists the paths found under the given path.
    /// </summary>
    PathsFileResult GetFilesList([NotNull] string path);

    public StreamFileResult OpenFileStream([NotNull] string path, FileMode mode);


    /// <summary>
    /// Encoding may be null.
    /// </summary>
    public StringFileResult ReadFileAsString([NotNull] string path, Encoding? encoding = null);
    public Task<StringFileResult> ReadFileAsStringAsync([NotNull] string path, Encoding? encoding = null);

    public ByteArrayFileResult ReadFileAsByteArray([NotNull] string path);
    public Task<ByteArrayFileResult> ReadFileAsByteArrayAsync([NotNull] string path);


    /// <summary>
    /// The three save overloads differ only in the data source: text with an optional encoding,
    /// bytes, or a stream.
    /// </summary>
    public FileResult SaveFile([NotNull] string path,
        [NotNull] string data, Encoding encoding = null,
        SaveParams saveParams = SaveParams.None);

    public FileResult SaveFile([NotNull] string path, [NotNull] byte[] data, SaveParams saveParams = SaveParams.None);

    public FileResult SaveFile([NotNull] string path,
        [NotNull] Stream inputStream, SaveParams saveParams = SaveParams.None);


    public Task<FileResult> SaveFileAsync([NotNull] string path,
        string data, Encoding encoding = null, SaveParams saveParams = SaveParams.None);

    public Task<FileResult> SaveFileAsync([NotNull] string path, byte[] data, SaveParams saveParams = SaveParams.None);

    public Task<FileResult> SaveFileAsync([NotNull] string path,
        [NotNull] Stream inputStream, SaveParams saveParams = SaveParams.None);

    bool FileExists(string path);
    bool DirectoryExists(string path);
}

/// <summary>
/// Save options as bit flags. None is 1, not 0, so it is a real bit. For example, UseTemp |
/// AddToEnd = 0b110 = 6 does not include None.
/// </summary>
[Flags]
public enum SaveParams
{
    None = 0b_0000_0001,
    UseTemp = 0b_0000_0010,
    AddToEnd = 0b_0000_0100
}
