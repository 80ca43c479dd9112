/*
 * Wraps one SSH.NET SFTP client for a single remote host, built from the auth info given to the
 * constructor. ConnectAsync opens the session and fills Files with a listing of the working
 * directory, and each directory change refreshes that listing. Blocking client calls run on the
 * thread pool. The navigation and transfer methods turn library exceptions into an SftpResult that
 * pairs an SFTP status with a request status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SylaLix.Desktop.Core.Services.Utils.Files;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Enums;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Models.AuthInfo;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Models;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Enums;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Models;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Results;
using SylaLix.Shared.Utils.Models.Cryptography;
using Renci.SshNet;
using Renci.SshNet.Common;
using Renci.SshNet.Sftp;

namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp;

public class SftpConnection : ISftpConnection
{
    /// <summary>
    /// Created once in the constructor and never replaced, so the connection targets one host for
    /// its whole life. Connected and CurrentDirectory read straight from it.
    /// </summary>
    private readonly SftpClient _client;
    private readonly IFileService _fileService;

    public string Host { get; private set; }
    public int Port { get; private set; }
    public string User { get; private set; }
    public bool Connected => _client.IsConnected;

    public string CurrentDirectory => _client.WorkingDirectory;
    /// <summary>
    /// Null until the first listing runs in ConnectAsync. After that, each refresh replaces it with
    /// a new sequence.
    /// </summary>
    public IEnumerable<FtpFsNode> Files { get; private set; }

    internal SftpConnection(SshAuthInfo authInfo, IFileService fileService)
    {
        _fileService = fileService;
        // The auth subtype picks the client overload: a password, a private key file, or, for any
        // other subtype, only host, port and user with no password or key.
        switch (authInfo)
        {
            case PasswordAuthInfo passwordAuthInfo:
                _client = new SftpClient(passwordAuthInfo.Host, passwordAuthInfo.Port, passwordAuthInfo.User, passwordAuthInfo.Password);
                break;
            case PrivateKeyAuthInfo privateKeyAuthInfo:
                // A null or empty passphrase is treated as an unencrypted key, so the
                // passphrase-free PrivateKeyFile constructor is used.
                var privateKeyFile = string.IsNullOrEmpty(privateKeyAuthInfo.PassPhrase)
                    ? new PrivateKeyFile(privateKeyAuthInfo.KeyPath)
                    : new PrivateKeyFile(privateKeyAuthInfo.KeyPath, privateKeyAuthInfo.PassPhrase);
                _client = new SftpClient(privateKeyAuthInfo.Host, privateKeyAuthInfo.Port, privateKeyAuthInfo.User, privateKeyFile);
                break;
            default:
                _client = new SftpClient(authInfo.Host, authInfo.Port, authInfo.User);
                break;
        }

        // Host, User and Port are copied from the auth info, not from the client, so they are set
        // even if connecting later fails.
        SetInfo(authInfo);
    }

    private void SetInfo(SshAuthInfo info)
    {
        Host = info.Host;
        User = info.User;
        Port = info.Port;
    }

    /// <summary>
    /// Any listing error, such as a missing or unreadable directory, leaves Files empty instead of
    /// propagating. Because of this, a directory change never fails just because its listing
    /// failed.
    /// </summary>
    private void GetDirectoryInfo()
    {
        try
        {
            var files = _client.ListDirectory(CurrentDirectory);
            Files = files.ToFsNodeList();
        }
        catch (Exception)
        {
            Files = new List<FtpFsNode>();
        }
    }

    public async Task<ISecuredRequestResult> ConnectAsync()
    {
        try
        {
            // Connect blocks on network I/O, so it runs on the thread pool. The listing afterwards
            // runs on the continuation.
            await Task.Run(() =>
            {
                _client.Connect();
            });
            GetDirectoryInfo();

            return new SftpResult(SftpStatus.Ok, RequestStatus.Ok);
        }
        catch (ProxyException)
        {
            return new SftpResult(SftpStatus.Failed, RequestStatus.ProxyError);
        }
        catch (SshAuthenticationException)
        {
            return new SftpResult(SftpStatus.Failed, RequestStatus.AuthFailed);
        }
        catch (System.Net.Sockets.SocketException)
        {
            return new SftpResult(SftpStatus.Failed, RequestStatus.ConnectionError);
        }
        catch (ObjectDisposedException)
        {
            // ObjectDisposedException derives from InvalidOperationException, so it must be caught
            // first, or a disposed client would be reported as AlreadyConnected.
            return new SftpResult(SftpStatus.Failed, RequestStatus.UnknownError);
        }
        catch (InvalidOperationException)
        {
            // Any other InvalidOperationException raised during connecting is reported as
            // AlreadyConnected.
            return new SftpResult(SftpStatus.Failed, RequestStatus.AlreadyConnected);
        }
        catch (Exception)
        {
            return new SftpResult(SftpStatus.Failed, RequestStatus.UnknownError);
        }
    }

    /// <summary>
    /// Navigates to a directory node, typically one taken from Files, by its full path, and then
    /// refreshes Files inside the same background task.
    /// </summary>
    public async Task<SftpResult> ChangeDirectoryAsync(FtpDirectory path)
    {
        try
        {
            await Task.Run(() =>
            {
                _client.ChangeDirectory(path.FullPath);
                GetDirectoryInfo();
            });
            return new SftpResult(SftpStatus.Ok, RequestStatus.Ok);
        }
        catch (SftpPathNotFoundException)
        {
            return new SftpResult(SftpStatus.PathNotFound, RequestStatus.Failed);
        }
        catch (SftpPermissionDeniedException)
        {
            return new SftpResult(SftpStatus.InsufficientPermissions, RequestStatus.Failed);
        }
        catch (SshConnectionException)
        {
            return new SftpResult(SftpStatus.Failed, RequestStatus.NotConnected);
        }
        catch (Exception)
        {
            return new SftpResult(SftpStatus.Failed, RequestStatus.UnknownError);
        }
    }

    public async Task<SftpResult> ChangeDirectoryAsync(string path, bool absolute)
    {
        try
        {
            await Task.Run(() =>
            {
                // A relative path is joined to the working directory with a slash: a current
                // directory of "/home/u" and a path of "logs" give "/home/u/logs". An absolute
                // path is passed through unchanged.
                if (absolute)
                    _client.ChangeDirectory(path);
                else
                    _client.ChangeDirectory(CurrentDirectory + "/" + path);

                GetDirectoryInfo();
            });
            return new SftpResult(SftpStatus.Ok, RequestStatus.Ok);
        }
        catch (SftpPathNotFoundException)
        {
            return new SftpResult(SftpStatus.PathNotFound, RequestStatus.Failed);
        }
        catch (SftpPermissionDeniedException)
        {
            return new SftpResult(SftpStatus.InsufficientPermissions, RequestStatus.Failed);
        }
        catch (SshConnectionException)
        {
            return new SftpResult(SftpStatus.Failed, RequestStatus.NotConnected);
        }
        catch (Exception)
        {
            return new SftpResult(SftpStatus.Failed, RequestStatus.UnknownError);
        }
    }

    public async Task<SftpResult> DownloadFileAsync(FtpFile file, Stream outputStream)
    {
        try
        {
            await Task.Run(() =>
            {
                _client.DownloadFile(file.FullPath, outputStream);
            });
            return new SftpResult(SftpStatus.Ok, RequestStatus.Ok);
        }
        catch (SftpPathNotFoundException)
        {
            return new SftpResult(SftpStatus.PathNotFound, RequestStatus.Failed);
        }
        catch (SftpPermissionDeniedException)
        {
            return new SftpResult(SftpStatus.InsufficientPermissions, RequestStatus.Failed);
        }
        catch (SshConnectionException)
        {
            return new SftpResult(SftpStatus.Failed, RequestStatus.NotConnected);
        }
        catch (SshException)
        {
            // SshException is the base of the path, permission and connection exceptions above, so
            // this catch must follow them. It maps any remaining SSH failure to ConnectionError.
            return new SftpResult(SftpStatus.Failed, RequestStatus.ConnectionError);
        }
        catch (ArgumentException)
        {
            // Argument errors, such as an invalid path or stream, are reported as PathNotFound.
            return new SftpResult(SftpStatus.PathNotFound, RequestStatus.Failed);
        }
        catch (Exception)
        {
            return new SftpResult(SftpStatus.Failed, RequestStatus.UnknownError);
        }
    }

    public async Task<SftpResult> DownloadFileAsync(FtpFile file, string outputPath)
    {
        // FileMode.Create creates the local file or truncates an existing one. If the file service
        // cannot open it, no download is attempted and PathNotFound is returned.
        var res = _fileService.OpenFileStream(outputPath, FileMode.Create);
        if (res.Status != FileOperationStatus.Ok)
        {
            return new SftpResult(SftpStatus.PathNotFound, RequestStatus.Failed);
        }

        // The stream is disposed when this method exits, which happens only after the awaited
        // download below has finished.
        await using var outputStream = res.Stream;

        return await DownloadFileAsync(file, outputStream);
    }

    public async Task<SftpResult> UploadFileAsync(string path, Stream inputStream, bool replace = true)
    {
        try
        {
            await Task.Run(() =>
            {
                _client.UploadFile(inputStream, path, replace);
            });
            return new SftpResult(SftpStatus.Ok, RequestStatus.Ok);
        }
        catch (SftpPermissionDeniedException)
        {
            return new SftpResult(SftpStatus.InsufficientPermissions, RequestStatus.Failed);
        }
        catch (SshConnectionException)
        {
            return new SftpResult(SftpStatus.Failed, RequestStatus.NotConnected);
        }
        catch (SshException)
        {
            return new SftpResult(SftpStatus.Failed, RequestStatus.ConnectionError);
        }
        catch (ArgumentException)
        {
            return new SftpResult(SftpStatus.PathNotFound, RequestStatus.Failed);
        }
        catch (Exception)
        {
            // Unlike the other methods, an unexpected error here is reported as
            // RequestStatus.Failed rather than UnknownError.
            return new SftpResult(SftpStatus.Failed, RequestStatus.Failed);
        }
    }

    public async Task<SftpResult> UploadFileAsync(string filePath, string remotePath, bool replace = true)
    {
        // Opens an existing local file. If it cannot be opened, the upload is skipped and
        // PathNotFound is returned.
        var res = _fileService.OpenFileStream(filePath, FileMode.Open);
        if (res.Status != FileOperationStatus.Ok)
        {
            return new SftpResult(SftpStatus.PathNotFound, RequestStatus.Failed);
        }

        await using var inputStream = res.Stream;
        return await UploadFileAsync(remotePath, inputStream, replace);
    }

    public async Task<string> Sha256Async(string remotePath)
    {
        // A missing remote file yields an empty string. Errors from Exists or OpenRead are not
        // caught and reach the caller.
        if (!_client.Exists(remotePath))
            return string.Empty;

        var stream = _client.OpenRead(remotePath);

        return await Task.Run(() => Hash.Sha256(stream, true));
    }

    public void Disconnect()
    {
        // Ends the session but keeps the client object, so Connected becomes false and a later
        // ConnectAsync reuses the same instance.
        _client.Disconnect();
    }
}
