/*
 * Extends a secured connection with SFTP file work. It tracks a current remote directory and its
 * listing, changes directory, downloads to a stream or path, uploads from a stream or local file,
 * and hashes a remote file.
 */
namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp;

using Models;
using Results;

public interface ISftpConnection : ISecuredConnection
{
    string CurrentDirectory { get; }

    IEnumerable<FtpFsNode> Files { get; }

    Task<SftpResult> ChangeDirectoryAsync(FtpDirectory path);
    /// <summary>
    /// The flag chooses between an absolute path and one relative to CurrentDirectory.
    /// </summary>
    Task<SftpResult> ChangeDirectoryAsync(string path, bool absolute);

    Task<SftpResult> DownloadFileAsync(FtpFile path, Stream outputStream);
    Task<SftpResult> DownloadFileAsync(FtpFile path, string outputPath);

    /// <summary>
    /// Uploads overwrite an existing remote file unless replace is false.
    /// </summary>
    Task<SftpResult> UploadFileAsync(string path, Stream inputStream, bool replace = true);
    Task<SftpResult> UploadFileAsync(string filePath, string remotePath, bool replace = true);

    /// <summary>
    /// Returns the SHA-256 of the remote file as a string.
    /// </summary>
    Task<string> Sha256Async(string remotePath);
}
