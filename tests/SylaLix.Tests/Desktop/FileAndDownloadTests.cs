/*
 * Exercises FileService and the download service against a temporary folder and TestClient's local
 * server. Each FileServiceTests instance works in its own fresh temp folder, deleted with all
 * contents on dispose, and builds paths with the service's own separator. File operations report a
 * FileOperationStatus rather than throwing, which the last test pins for missing files, missing
 * folders and an empty path. Downloads are checked for an exact byte copy, and for ConnectionError
 * on both an HTTP error status and a refused connection.
 */
using System.Text;
using Microsoft.Extensions.Options;
using SylaLix.Desktop.Core.Constants;
using SylaLix.Desktop.Core.Services.Utils.Download;
using SylaLix.Desktop.Core.Services.Utils.Files;
using SylaLix.Desktop.Core.Services.Utils.Files.Models;

namespace SylaLix.Tests.Desktop;

public sealed class FileServiceTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "SylaLix.Tests-" + Guid.NewGuid());
    /// <summary>
    /// The app folder name set here is what GetLocalAppDataFolder appends, as checked further down.
    /// </summary>
    private readonly FileService _files = new(Options.Create(new AppSettings { DefaultAppFolder = "SylaLix.Tests" }));

    public FileServiceTests() => Directory.CreateDirectory(_folder);

    public void Dispose() => Directory.Delete(_folder, true);

    private string PathOf(string name) => _folder + _files.Separator + name;

    [Fact]
    public async Task SavesAndReadsTextBytesAndStreams()
    {
        var text = PathOf("text.txt");
        // With UseTemp, the check further down expects no .tmp file left next to the target;
        // AddToEnd then appends to the existing text, giving "one two".
        Assert.Equal(FileOperationStatus.Ok, _files.SaveFile(text, "one", null, SaveParams.UseTemp).Status);
        Assert.Equal(FileOperationStatus.Ok, (await _files.SaveFileAsync(text, " two", Encoding.UTF8, SaveParams.AddToEnd)).Status);
        Assert.Equal("one two", _files.ReadFileAsString(text).Content);
        // The flags combine, so this appends " é" while still using UseTemp; the non-ASCII
        // character checks that saving with a null encoding still reads back the same text.
        _files.SaveFile(text, " é", null, SaveParams.UseTemp | SaveParams.AddToEnd);
        Assert.Equal("one two é", _files.ReadFileAsString(text).Content);
        Assert.False(_files.FileExists(text + ".tmp"));
        // Without SaveParams the save replaces the content, giving "three".
        _files.SaveFile(text, "three");
        Assert.Equal("three", (await _files.ReadFileAsStringAsync(text)).Content);
        await _files.SaveFileAsync(text, "four é");
        Assert.Equal("four é", (await _files.ReadFileAsStringAsync(text)).Content);

        var bytes = PathOf("bytes.bin");
        _files.SaveFile(bytes, [1, 2]);
        await _files.SaveFileAsync(bytes, [3], SaveParams.AddToEnd);
        Assert.Equal([1, 2, 3], _files.ReadFileAsByteArray(bytes).Content);

        var stream = PathOf("stream.bin");
        _files.SaveFile(stream, new MemoryStream([4, 5]));
        // The "new" subfolder does not exist yet; the save is expected to create it.
        var nested = PathOf("new" + _files.Separator + "stream.bin");
        Assert.Equal(FileOperationStatus.Ok, (await _files.SaveFileAsync(nested, new MemoryStream([6]))).Status);
        await _files.SaveFileAsync(stream, _files.OpenFileStream(nested, FileMode.Open).Stream, SaveParams.AddToEnd);
        // A bare name with no folder is a relative path; the test deletes it by the same name once
        // saved.
        var bare = "SylaLix.Tests-" + Guid.NewGuid();
        Assert.Equal(FileOperationStatus.Ok, (await _files.SaveFileAsync(bare, new MemoryStream([7]))).Status);
        File.Delete(bare);
        // The 7 went only to the bare file, so stream.bin holds its own 4, 5 and the 6 appended
        // from the nested file.
        Assert.Equal([4, 5, 6], (await _files.ReadFileAsByteArrayAsync(stream)).Content);
    }

    [Fact]
    public void ListsFilesAndGivesTheAppFolders()
    {
        _files.SaveFile(PathOf("a.tar"), "a");
        Directory.CreateDirectory(PathOf("folder"));

        // The listing includes only files, so the subfolder is absent and a.tar is the single
        // entry, its extension kept with the dot.
        var list = _files.GetFilesList(_folder);
        Assert.Equal(FileOperationStatus.Ok, list.Status);
        Assert.Equal(["a.tar"], list.Files.Select(i => i.Name));
        Assert.Equal(".tar", list.Files.Single().Extension);
        Assert.True(_files.DirectoryExists(PathOf("folder")));
        Assert.False(_files.FileExists(PathOf("folder")));

        // The local app-data folder is the system one plus the DefaultAppFolder set on the
        // service, joined with Separator.
        Assert.Equal(SystemVariables.LocalAppDataFolder + _files.Separator + "SylaLix.Tests", _files.GetLocalAppDataFolder().SourcePath);
        Assert.Equal(AppContext.BaseDirectory, _files.GetAppExecutableFolder().SourcePath);
    }

    [Fact]
    public void FsNodeCollection_SplitsPathsIntoFoldersAndFiles()
    {
        // The trailing separator marks dir as a folder; dir\sub is never given, yet appears as a
        // folder implied by the file path, and nodes come out parents first.
        var nodes = new FsNodeCollection(["dir\\", "dir\\sub\\file.txt"], '\\').GetNodes();

        Assert.Equal([("dir", NodeType.Directory), ("dir\\sub", NodeType.Directory), ("dir\\sub\\file.txt", NodeType.File)],
            nodes.Select(i => (i.FullName, i.Type)));
    }

    [Fact]
    public void ReturnsTheStatusOfAFailedOperation()
    {
        // The same missing file gives FileNotFound when opening a stream but IoError when read as
        // a string; an empty path gives BadPath.
        Assert.Equal(FileOperationStatus.FileNotFound, _files.OpenFileStream(PathOf("missing"), FileMode.Open).Status);
        Assert.Equal(FileOperationStatus.DirectoryNotFound, _files.GetFilesList(PathOf("missing")).Status);
        Assert.Equal(FileOperationStatus.IoError, _files.ReadFileAsString(PathOf("missing")).Status);
        Assert.Equal(FileOperationStatus.BadPath, _files.SaveFile("", "text").Status);
    }
}

public sealed class DownloadServiceTests : IDisposable
{
    private readonly TestClient _client = new();

    public void Dispose() => _client.Dispose();

    [Fact]
    public async Task Download_WritesTheBodyIntoTheFile()
    {
        var archive = _client.ServeFirmware("1.0.0");
        // The downloads subfolder does not exist beforehand, so the download must create it.
        var path = Path.Combine(_client.ServedFolder, "downloads", "copy.tar");

        var result = await _client.Download.DownloadAsync(new Uri(_client.Api.BaseAddress + "firmwares/files/1.0.0.tar"), path);

        Assert.Equal(DownloadStatus.Ok, result.Status);
        Assert.Equal(await File.ReadAllBytesAsync(archive), await File.ReadAllBytesAsync(path));
    }

    [Fact]
    public async Task Download_ConnectionErrorForAnHttpErrorStatusOrARefusedConnection()
    {
        // The local server answers 404 for this name, which the download reports as
        // ConnectionError, the same status as when nothing listens on the port.
        var result = await _client.Download.DownloadAsync(new Uri(_client.Api.BaseAddress + "firmwares/files/missing.tar"),
            Path.Combine(_client.ServedFolder, "missing.tar"));
        var refused = await _client.Download.DownloadAsync(new Uri($"http://127.0.0.1:{TestClient.FreePort()}/1.0.0.tar"),
            Path.Combine(_client.ServedFolder, "refused.tar"));

        Assert.Equal(DownloadStatus.ConnectionError, result.Status);
        Assert.Equal(DownloadStatus.ConnectionError, refused.Status);
    }
}
