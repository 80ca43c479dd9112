/*
 * Tests the SSH and SFTP services against the pedal described by Pedal.AuthInfo, which must be
 * reachable while the tests run. A connection is created by the service, reports NotConnected
 * until ConnectAsync succeeds, and is closed and dropped from the service by RemoveConnection.
 * Results carry a RequestStatus or SftpStatus plus the command output, so failures are checked as
 * statuses. SftpTests give each run a unique name for the files it uploads, and delete them and
 * the local temp file on dispose.
 */
using Microsoft.Extensions.Options;
using SylaLix.Desktop.Core.Constants;
using SylaLix.Desktop.Core.Services.Utils.Files;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Enums;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Enums;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Models;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Ssh;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Ssh.Models;
using SylaLix.Shared.Utils.Models.Cryptography;

namespace SylaLix.Tests.Desktop;

public class SshTests
{
    [Fact]
    public async Task Commands_RunOnThePedal()
    {
        var service = new SshService();
        var connection = service.CreateConnection(Pedal.AuthInfo());
        // Commands sent before ConnectAsync are refused with NotConnected.
        Assert.Equal(RequestStatus.NotConnected, (await connection.SendCommandAsync("echo hi")).SecuredRequestStatus);

        Assert.Equal(RequestStatus.Ok, (await connection.ConnectAsync()).SecuredRequestStatus);
        // The arithmetic runs in the remote shell, and the result keeps echo's trailing newline.
        Assert.Equal("pedal 42\n", (await connection.SendCommandAsync("echo pedal $((6*7))")).Result);
        // The Result of the directory change is expected to mention firmware, the folder the SFTP
        // test later opens.
        Assert.Contains("firmware", (await connection.ChangeDirectoryAsync("/var/lib/sylalix-pedal")).Result);

        service.RemoveConnection(connection);
        Assert.False(connection.Connected);
        Assert.Empty(service.Connections);
    }

    [Fact]
    public async Task Connect_AuthFailedForAWrongPassword()
    {
        var connection = new SshService().CreateConnection(Pedal.AuthInfo("wrong password"));
        Assert.Equal(RequestStatus.AuthFailed, (await connection.ConnectAsync()).SecuredRequestStatus);
    }

    [Fact]
    public async Task Shell_FrameHoldsWhatTheShellPrinted()
    {
        var service = new SshService();
        var connection = service.CreateConnection(Pedal.AuthInfo());
        await connection.ConnectAsync();

        Assert.Equal(RequestStatus.Ok, (await connection.OpenShellAsync(new ShellParams())).SecuredRequestStatus);
        // Shell input is written as raw bytes ending in a newline and flushed so the shell runs
        // it.
        await connection.ConsoleStream.WriteAsync("echo shell $((6*7))\n"u8.ToArray());
        await connection.ConsoleStream.FlushAsync();
        var printed = "";
        // Polls up to 100 times at 100 ms, about ten seconds, joining the frames, since the output
        // may arrive over several of them.
        for (var i = 0; i < 100 && !printed.Contains("shell 42"); i++)
        {
            await Task.Delay(100);
            printed += (await connection.GetShellFrameAsync()).Result;
        }

        service.RemoveConnection(connection);
        Assert.Contains("shell 42", printed);
    }
}

public sealed class SftpTests : IDisposable
{
    private readonly string _name = "sftp-" + Guid.NewGuid();
    /// <summary>
    /// GetTempFileName creates an empty file, so _local exists until the download test deletes and
    /// rewrites it.
    /// </summary>
    private readonly string _local = Path.GetTempFileName();
    private readonly SftpService _service = new(new FileService(Options.Create(new AppSettings())));
    private readonly ISftpConnection _connection;

    public SftpTests()
    {
        _connection = _service.CreateConnection(Pedal.AuthInfo());
    }

    public void Dispose()
    {
        _service.RemoveConnection(_connection);
        File.Delete(_local);
        File.Delete(Pedal.Folder + _name + ".a");
        File.Delete(Pedal.Folder + _name + ".b");
    }

    [Fact]
    public async Task Files_GoUpAndDownAndAreHashed()
    {
        byte[] content = [1, 2, 3, 42];
        Assert.Equal(RequestStatus.Ok, (await _connection.ConnectAsync()).SecuredRequestStatus);
        // The flag is true with the absolute path and false with the name resolved from the
        // current folder.
        Assert.Equal(SftpStatus.Ok, (await _connection.ChangeDirectoryAsync("/var/lib", true)).SftpStatus);
        Assert.Equal(SftpStatus.Ok, (await _connection.ChangeDirectoryAsync("sylalix-pedal", false)).SftpStatus);
        var folder = _connection.Files.OfType<FtpDirectory>().Single(i => i.Name == "firmware");

        Assert.Equal(SftpStatus.Ok, (await _connection.UploadFileAsync(Pedal.Folder + _name + ".a", new MemoryStream(content))).SftpStatus);
        await File.WriteAllBytesAsync(_local, content);
        Assert.Equal(SftpStatus.Ok, (await _connection.UploadFileAsync(_local, Pedal.Folder + _name + ".b")).SftpStatus);
        // With the third argument false, uploading over an existing file is expected to fail for
        // both the stream and the local-file overloads.
        Assert.NotEqual(SftpStatus.Ok, (await _connection.UploadFileAsync(Pedal.Folder + _name + ".a", new MemoryStream([9]), false)).SftpStatus);
        Assert.NotEqual(SftpStatus.Ok, (await _connection.UploadFileAsync(_local, Pedal.Folder + _name + ".b", false)).SftpStatus);

        // Changing into the FtpDirectory object makes its FullPath the current directory; both
        // uploads must appear there, so Pedal.Folder names this firmware folder.
        Assert.Equal(SftpStatus.Ok, (await _connection.ChangeDirectoryAsync(folder)).SftpStatus);
        Assert.Equal(folder.FullPath, _connection.CurrentDirectory);
        var uploaded = _connection.Files.OfType<FtpFile>().Where(i => i.Name.StartsWith(_name)).ToList();
        Assert.Equal(2, uploaded.Count);

        var downloaded = new MemoryStream();
        Assert.Equal(SftpStatus.Ok, (await _connection.DownloadFileAsync(uploaded[0], downloaded)).SftpStatus);
        Assert.Equal(content, downloaded.ToArray());
        // The local copy is deleted first, so the download has to recreate it.
        File.Delete(_local);
        Assert.Equal(SftpStatus.Ok, (await _connection.DownloadFileAsync(uploaded[1], _local)).SftpStatus);
        Assert.Equal(content, await File.ReadAllBytesAsync(_local));

        Assert.Equal(Hash.Sha256(new MemoryStream(content)), await _connection.Sha256Async(uploaded[1].FullPath));
        // A missing file gives an empty string rather than a hash.
        Assert.Equal(string.Empty, await _connection.Sha256Async(_name + ".missing"));
    }

    [Fact]
    public async Task ChangeDirectory_PathNotFoundForAMissingFolder()
    {
        await _connection.ConnectAsync();
        Assert.Equal(SftpStatus.PathNotFound, (await _connection.ChangeDirectoryAsync("/" + _name, true)).SftpStatus);
    }

    [Fact]
    public async Task Upload_InsufficientPermissionsWhereTheUserMayNotWrite()
    {
        await _connection.ConnectAsync();
        // The root folder is expected to refuse writes, giving InsufficientPermissions rather than
        // a generic error.
        var result = await _connection.UploadFileAsync("/" + _name, new MemoryStream([1]));
        Assert.Equal(SftpStatus.InsufficientPermissions, result.SftpStatus);
    }
}
