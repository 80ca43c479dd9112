/*
 * Runs a firmware update from this PC to a networked device that the code calls the pedal. The
 * caller threads one UpdateSession object through every step. GetLatestFirmwareVersionAsync asks
 * the server for the newest firmware and compares hashes. DownloadLatestVersionAsync fetches,
 * unpacks and hash-checks the archive. ConnectToThePedalAsync pings the device and opens SFTP,
 * UploadFirmwareToThePedalAsync copies the extracted files with the version file last, and
 * Disconnect closes the connections. Each step reads flags and paths that earlier steps stored on
 * the session, so the upload fails with a status unless download and connection have already
 * succeeded.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using SylaLix.Desktop.Core.Constants;
using SylaLix.Desktop.Core.Extensions;
using SylaLix.Desktop.Core.Services.Api;
using SylaLix.Desktop.Core.Services.Api.Models;
using SylaLix.Desktop.Core.Services.Firmware.Models;
using SylaLix.Desktop.Core.Services.Firmware.Results;
using SylaLix.Desktop.Core.Services.Utils.Download;
using SylaLix.Desktop.Core.Services.Utils.Files;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Enums;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Models;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Results;
using SylaLix.Shared.PublicApi.Firmware;
using SylaLix.Shared.Utils.Models.Compression;
using SylaLix.Shared.Utils.Models.Cryptography;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Refit;
using SharpCompress.Archives;
using SharpCompress.Archives.Tar;
using SharpCompress.Archives.Zip;
using AuthInfo = SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Models.AuthInfo;
using TableFirmware = SylaLix.Shared.PublicApi.Firmware.Firmware;

namespace SylaLix.Desktop.Core.Services.Firmware;

/// <summary>
/// Provides methods to update the firmware
/// </summary>
public class FirmwareService : IFirmwareService
{
    // Connection attempts (to check if the device is connected)
    // Because the wireless network can be unstable
    private const byte ConnectionAttempts = 3;

    private readonly ILogger<FirmwareService> _log;

    private readonly IDownloadService _downloadService;

    private readonly IFileService _fileService;

    private readonly ISftpService _sftpService;

    /// <summary>
    /// Refit client for the firmware API, built once in the constructor over a named HttpClient.
    /// </summary>
    private readonly IFirmwareApi _firmwareApi;

    private readonly AppSettings _appSettings;

    /// <summary>
    /// Absolute local firmware folder, ending with the file service's separator so that file names
    /// can be appended to it directly.
    /// </summary>
    private readonly string _localFirmwareFolder;

    public FirmwareService(
        ILogger<FirmwareService> log,
        IDownloadService download,
        IFileService file,
        ISftpService sftp,
        IOptions<AppSettings> appSettings,
        IOptions<HttpClientData> httpClientSettings,
        IHttpClientFactory httpClientFactory)
    {
        _log = log;
        _downloadService = download;
        _fileService = file;
        _sftpService = sftp;
        _appSettings = appSettings.Value;

        // Refit generates the API client over the factory's named client, and Newtonsoft with
        // camel-case property names sets how JSON keys are written and read.
        _firmwareApi = RestService.For<IFirmwareApi>(httpClientFactory.CreateClient(httpClientSettings.Value.HttpClientName),
            new RefitSettings
            {
                ContentSerializer = new NewtonsoftJsonContentSerializer(new JsonSerializerSettings
                    {ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()})
            });

        // Example: a local app data path A, separator '/' and FirmwareFolder 'firmware' give
        // 'A/firmware/'. The trailing separator matters because the download code appends file
        // names and version folders with no separator of its own.
        _localFirmwareFolder = _fileService.GetLocalAppDataFolder().SourcePath + _fileService.Separator +
                              _appSettings.FirmwareFolder + _fileService.Separator;
    }

    /// <summary>
    /// Calculates the SHA256 hash of the file
    /// </summary>
    /// <param name="file">File path</param>
    /// <returns><c>String</c> with hash</returns>
    private async Task<string> Sha256Async(string file)
    {
        _log.LogTrace("Taking hash of {File}", file);

        // A missing file yields an empty string rather than an exception, so a caller comparing it
        // to a server hash sees a mismatch.
        if (!File.Exists(file))
            return string.Empty;

        await using var stream = _fileService.OpenFileStream(file, FileMode.Open).Stream;
        // Hashing runs on the thread pool so a large file does not block the caller; the stream is
        // disposed only after the hash is done.
        var hash = await Task.Run(() => Hash.Sha256(stream, true));
        _log.LogTrace("Hash: {Hash}", hash);
        return hash;
    }

    /// <summary>
    /// Calculates the SHA256 hash of the <c>version</c> file on the pedal
    /// </summary>
    /// <param name="session">Update session</param>
    /// <exception cref="ArgumentException"></exception>
    private async Task GetPedalVersionHashAsync([NotNull] UpdateSession session)
    {
        _log.LogTrace("Taking hash of pedal firmware version...");

        // Null is rejected with ArgumentException, not ArgumentNullException.
        if (session == null)
            throw new ArgumentException("Update session is null.");

        // The hash is computed through the session's SFTP connection on the remote version file;
        // the null-forgiving operator assumes ConnectToThePedalAsync has stored a connection.
        var hash = await session.SftpConnection!.Sha256Async(_appSettings.RemoteVersionFilePath);

        session.PedalFirmwareHash = hash;
        _log.LogTrace("Pedal firmware hash: {Hash}", hash);
    }

    /// <summary>
    /// Taking SHA256 hash of the latest local firmware version
    /// </summary>
    /// <param name="session">Update session</param>
    /// <exception cref="ArgumentException"></exception>
    [SuppressMessage("ReSharper", "PossibleMultipleEnumeration")]
    private async Task GetLocalVersionHashAsync([NotNull] UpdateSession session)
    {
        if (session == null)
            throw new ArgumentException("Update session is null.");

        // Whether the version file exists under LocalSavePath decides whether local firmware
        // counts as present, and this overwrites any earlier HaveLocalFirmwares value.
        session.HaveLocalFirmwares = _fileService.FileExists(session.LocalSavePath + FirmwareArchiveData.VersionFile);

        if (!session.HaveLocalFirmwares)
        {
            // There're no files
            _log.LogTrace("No local firmware found");
            // An empty hash marks absence, so any later comparison with the server hash reports a
            // difference.
            session.LocalFirmwareHash = string.Empty;
            return;
        }

        _log.LogTrace("Taking hash of local firmware version...");
        session.LocalFirmwareHash = await Sha256Async(session.LocalSavePath + FirmwareArchiveData.VersionFile);
        _log.LogTrace("Local firmware hash: {Hash}", session.LocalFirmwareHash);
    }

    /// <summary>
    /// Checks connection to the pedal
    /// </summary>
    /// <returns>Authentication info if connection is OK, otherwise <c>null</c></returns>
    private async Task<AuthInfo.PasswordAuthInfo?> CheckConnectionAsync()
    {
        _log.LogInformation("Seeking for pedal network interfaces...");

        // One Ping instance serves all attempts and is disposed when the method returns.
        using var pinger = new Ping();

        // We will try the connection several times
        for (var attempt = 0; attempt < ConnectionAttempts; attempt++)
        {
            // Each attempt waits up to 2000 ms, so three failed attempts take about six seconds
            // before the method gives up.
            var result = await pinger.SendPingAsync(_appSettings.Ip, 2000);

            if (result.Status == IPStatus.Success)
            {
                _log.LogInformation("Found IP: {Ip}", _appSettings.Ip);
                // Credentials are chosen by the host operating system, not by anything the device
                // reports.
                return SystemVariables.IsUnix ? _appSettings.UnixAuthInfo : _appSettings.WindowsAuthInfo;
            }
        }

        return null;
    }


    /// <summary>
    /// Starts the firmware update session
    /// </summary>
    /// <returns>Update session</returns>
    public UpdateSession CreateUpdateSession()
    {
        _log.LogInformation("Starting update session...");
        // The new session starts empty; every later call reads and writes its properties, so the
        // same instance must be passed to each step.
        return new UpdateSession();
    }

    /// <summary>
    /// Detects the latest firmware version that located in "%LocalAppData%/{app name}/firmware" or "~/.config/{app name}/firmware"
    /// </summary>
    /// <param name="session">Update session</param>
    /// <returns>Result (<c>true</c> if there're firmware files on the PC, otherwise <c>false</c>)</returns>
    public UpdateSessionResult GetLatestLocalFirmwareVersion(UpdateSession session)
    {
        _log.LogTrace("Getting latest local firmware version...");
        var info = GetLatestLocalFirmwareVersion();

        // Null means no file in the local firmware folder parsed as a version.
        switch (info)
        {
            case null:
                // No firmware files at all
                _log.LogTrace("No firmware files found on PC");
                return new UpdateSessionResult(session, UpdateStatus.NoFirmware);
            default:
                _log.LogTrace("Found local firmware: {Version}", info.Version);
                // Only the success path stores the version; on NoFirmware the session's existing
                // LocalFirmwareVersion is left unchanged.
                session.LocalFirmwareVersion = info;
                return new UpdateSessionResult(session, UpdateStatus.Ok);
        }
    }

    /// <summary>
    /// Detects the latest local firmware version
    /// </summary>
    /// <returns>Firmware version (null if there're no firmware files)</returns>
    [SuppressMessage("ReSharper", "PossibleMultipleEnumeration")]
    private FirmwareVersion? GetLatestLocalFirmwareVersion()
    {
        _log.LogTrace("Getting local firmware files list...");

        var result = _fileService.GetFilesList(_localFirmwareFolder);

        // A null or empty listing both count as having no local firmware.
        if (result.Files == null || !result.Files.Any()) // Means that there's empty dir
        {
            _log.LogTrace("Local firmware files not found");
            return null;
        }

        var versionsList = new List<FirmwareVersion>();

        // Passed by ref to TryParse on every iteration, and its value is added to the list after
        // each successful parse.
        FirmwareVersion parsedVersion = default!;

        foreach (var file in result.Files)
        {
            // The extension is removed from the name, so a file '1.2.0.zip' with extension '.zip'
            // is parsed as '1.2.0'.
            var version =
                !string.IsNullOrEmpty(file.Extension) ? file.Name.Replace(file.Extension, "") : file.Name;
            _log.LogTrace("Local file: {Name}", version);
            // Files whose stripped names do not parse as versions are skipped without a log entry.
            if (FirmwareVersion.TryParse(version, ref parsedVersion))
                versionsList.Add(parsedVersion);
        }

        // Max picks the newest by FirmwareVersion's own ordering; an empty list gives null.
        return versionsList.Any() ? versionsList.Max() : null;
    }

    /// <summary>
    /// Detects the latest firmware version (downloads the hash of remote ZIP archive)
    /// </summary>
    /// <param name="session">Update session</param>
    /// <returns>Result</returns>
    public async Task<UpdateSessionResult> GetLatestFirmwareVersionAsync([NotNull] UpdateSession session)
    {
        // Unlike the private helpers, a null session produces a result holding a null session
        // rather than an exception.
        if (session == null)
            return new UpdateSessionResult(null, UpdateStatus.InvalidArgument);

        _log.LogInformation("Trying to get latest firmware version from server...");
        Response<TableFirmware> info;

        try
        {
            // ConfigureAwait(false) lets the rest of this method continue on a thread pool thread.
            info = await _firmwareApi.GetLatestFirmwareAsync<Response<TableFirmware>>()
                .ConfigureAwait(false);

            // A response that arrives but reports a non-Ok status maps to NoFirmware, which is
            // distinct from FetchingError for API exceptions.
            if (info.Status != (int)RequestStatus.Ok)
            {
                _log.LogError("Could not get latest firmware from the server");
                return new UpdateSessionResult(session, UpdateStatus.NoFirmware);
            }
        }
        catch (ApiException apiException)
        {
            _log.LogError("Could not get latest firmware from the server");
            _log.LogError("Got an API error");
            _log.LogError("Tried to connect to {Server}", apiException.Uri?.ToString());
            // The numeric and named forms of the HTTP status are both logged.
            _log.LogError("Got status code {StatusInt} ({Status})", (int) apiException.StatusCode,
                apiException.StatusCode.ToString());

            return new UpdateSessionResult(session, UpdateStatus.FetchingError);
        }
        catch (Exception)
        {
            // Any other exception becomes UnknownError; the exception itself is not logged.
            _log.LogError("Could not get latest firmware from the server");
            _log.LogError("Got unknown error");
            return new UpdateSessionResult(session, UpdateStatus.UnknownError);
        }


        var firmware = info.Data;

        // A successful response with no data is treated like a fetching failure.
        if (firmware == null)
        {
            _log.LogError("Got empty firmware data");
            return new UpdateSessionResult(session, UpdateStatus.FetchingError);
        }

        // DownloadLatestVersionAsync requires this value, and LatestFirmwareHash below is read
        // back from the session after this assignment.
        session.LatestFirmware = firmware;

        // Local version info (the folder is "firmware" in "appdata" for Windows and ".config" for Linux)
        if (session.HaveLocalFirmwares)
        {
            _log.LogInformation("Found local firmware, checking version...");
            // The local hash is recomputed from the version file under session.LocalSavePath.
            await GetLocalVersionHashAsync(session);
            // Any hash difference, including an empty local hash, means the PC copy is outdated;
            // equal hashes mean the newest version is already on the PC and no download is needed.
            return session.LocalFirmwareHash != session.LatestFirmwareHash
                ? new UpdateSessionResult(session, UpdateStatus.UpdateRequired)
                : new UpdateSessionResult(session, UpdateStatus.HaveLatestOnPc);
        }

        // If the app doesn't have firmware folder
        return new UpdateSessionResult(session, UpdateStatus.UpdateRequired);
    }

    /// <summary>
    /// Downloads the latest firmware archives via HTTP
    /// </summary>
    /// <param name="session">Update session</param>
    /// <returns>Result (<c>true</c> if it's OK, otherwise <c>false</c>)</returns>
    public async Task<UpdateSessionResult> DownloadLatestVersionAsync([NotNull] UpdateSession session)
    {
        _log.LogInformation("Downloading latest version...");

        // GetLatestFirmwareVersionAsync must have succeeded first, because it is the only step
        // here that sets LatestFirmware.
        if (session.LatestFirmware == null)
        {
            _log.LogError("Failed to download latest version");
            _log.LogTrace("Latest firmware is null");
            return new UpdateSessionResult(session, UpdateStatus.InvalidArgument);
        }

        var downloadUrl = session.LatestFirmware.DownloadUrl;
        _log.LogInformation("Latest firmware URL: {Url}", downloadUrl);


        // The Uri constructor throws on a malformed URL, and that exception is not caught in this
        // method.
        var uri = new Uri(downloadUrl);

        // Example: a URL whose path is /files/fw.zip has the segments '/', 'files/' and 'fw.zip',
        // so the archive is saved as 'fw.zip' in the local firmware folder.
        var fileName = uri.Segments.Last(); // the name of the file on the server

        var savePath =
            _localFirmwareFolder +
            fileName;

        _log.LogInformation("Saving to {Path}", savePath);

        var downloadResult = await _downloadService.DownloadAsync(uri, savePath);

        // Any download status other than Ok stops the process before unpacking, and the session's
        // paths stay unchanged.
        if (downloadResult.Status != DownloadStatus.Ok)
        {
            _log.LogError("Fetching error, stopping download");
            _log.LogTrace("Status is {LogStatus}", downloadResult.Status);
            return new UpdateSessionResult(session, UpdateStatus.FetchingError);
        }


        // Returning paths to the results
        session.LocalSavePath = _localFirmwareFolder + session.LatestFirmwareVersion!.Version +
                                SystemVariables.PathSeparator;

        _log.LogInformation("Unpacking the archive to {LogUnpackPath}", session.LocalSavePath);

        // LocalSavePath, set just above as the firmware folder plus the version plus a separator,
        // must be set before UnpackAsync, because it is both the extraction target and the base
        // for the path check.
        var unpackResult = await UnpackAsync(session, savePath);

        // Stored even on failure; the upload step later reads ExtractFolder and the file list from
        // it.
        session.UnpackResult = unpackResult;
        if (!unpackResult.Extracted)
        {
            _log.LogError("Failed to unpack the archive");
            return new UpdateSessionResult(session, UpdateStatus.BadFirmwareFile);
        }

        // get ".version" file hash, compare it to the latest firmware hash
        var hash = await Sha256Async(session.LocalSavePath + FirmwareArchiveData.VersionFile);

        // Integrity check: the extracted version file's hash must match the server's, with the
        // case of hex digits ignored. A missing version file gives an empty hash and fails here.
        if (!hash.Equals(session.LatestFirmwareHash, StringComparison.OrdinalIgnoreCase))
        {
            _log.LogError(
                "The calculated hash differs from the one stored in the database: the archive is corrupted");
            return new UpdateSessionResult(session, UpdateStatus.BadFirmwareFile);
        }


        // The upload step checks DownloadedLatestFirmware, and HaveLocalFirmwares lets a later
        // GetLatestFirmwareVersionAsync compare hashes against the local copy.
        session.HaveLocalFirmwares = true;
        session.DownloadedLatestFirmware = true;

        return new UpdateSessionResult(session, UpdateStatus.Ok);
    }

    /// <summary>
    /// Establishes connection to the pedal via SFTP
    /// </summary>
    /// <param name="session">Update session</param>
    /// <returns>Result</returns>
    public async Task<UpdateSessionResult> ConnectToThePedalAsync([NotNull] UpdateSession session)
    {
        _log.LogInformation("Checking connection to the pedal...");
        // A ping reachability check comes first, and its result also supplies the credentials.
        var authInfo = await CheckConnectionAsync();
        if (authInfo == null)
        {
            _log.LogError("Connection error, aborting");
            _log.LogTrace("Connection info is null!");
            return new UpdateSessionResult(session, UpdateStatus.ConnectingPedalError);
        }

        ISftpConnection connection;

        // Either a new connection is created and connected with retries, or the session's existing
        // connection is reconnected if needed.
        if (session.SftpConnection == null)
        {
            // New connection
            _log.LogInformation("Not connected via SFTP yet, connecting...");
            connection = _sftpService.CreateConnection(authInfo);

            // Retries up to ConnectionAttempts times, back to back.
            var connectResult = await ConnectAsync(connection);

            // Means a transmission error
            if (connectResult.SecuredRequestStatus != RequestStatus.Ok)
            {
                _log.LogError("Couldn't establish SFTP connection");
                return new UpdateSessionResult(session, UpdateStatus.ConnectingPedalError);
            }
        }
        else
        {
            connection = session.SftpConnection;
            if (!connection.Connected)
            {
                _log.LogInformation("Not connected via SFTP yet, connecting...");
                // An existing connection is reconnected with a single attempt, unlike the
                // new-connection path.
                var connectResult = await connection.ConnectAsync();

                // Means a transmission error
                if (connectResult.SecuredRequestStatus != RequestStatus.Ok)
                {
                    _log.LogError("Couldn't establish SFTP connection");
                    return new UpdateSessionResult(session, UpdateStatus.ConnectingPedalError);
                }
            }
        }

        _log.LogInformation("Connected via SFTP");
        // The connection is stored only on success; a newly created connection that failed to
        // connect is discarded.
        session.SftpConnection = connection;
        return new UpdateSessionResult(session, UpdateStatus.Ok);
    }

    /// <summary>
    /// Extracts and uploads the firmware archives from PC to the pedal's memory (via SFTP)
    /// </summary>
    /// <param name="session">Update session</param>
    /// <returns>Result (<c>true</c> if it's OK, otherwise <c>false</c>)</returns>
    public async Task<UpdateSessionResult> UploadFirmwareToThePedalAsync([NotNull] UpdateSession session)
    {
        _log.LogInformation("Trying to upload firmware to the pedal...");

        if (session == null)
        {
            _log.LogError("Aborting upload: error");
            _log.LogTrace("Update session is null!");
            return new UpdateSessionResult(null, UpdateStatus.InvalidArgument);
        }

        // Both preconditions are read from flags on the session, so skipping the earlier steps
        // yields a status rather than an exception.
        if (!session.DownloadedLatestFirmware)
        {
            _log.LogError("Aborting upload: don't have the latest firmware");
            return new UpdateSessionResult(session, UpdateStatus.UpdateRequired);
        }

        if (!session.ConnectedPedal)
        {
            _log.LogError("Aborting upload: not connected to the pedal");
            return new UpdateSessionResult(session, UpdateStatus.ConnectingPedalError);
        }


        // Checking the current version of firmware on the pedal
        await GetPedalVersionHashAsync(session);

        _log.LogInformation("Unpacking files via SFTP...");

        // UnpackResult was stored by DownloadLatestVersionAsync; ExtractFolder ends with a
        // separator, so entry names can be appended directly.
        var unpackFolder = session.UnpackResult!.ExtractFolder;

        // Only file entries are uploaded and directory nodes are dropped. The list is materialized
        // because it is walked three times below.
        var fileNodes = session.UnpackResult.Files.GetNodes()
            .Where(i => i.Type != Utils.Files.Models.NodeType.Directory)
            .ToList();

        var foundVersionFile = false;
        var foundFirmwareFile = false;

        // The version-file suffix is tested first, so an entry matching both suffixes counts only
        // as the version file.
        foreach (var file in fileNodes)
        {
            if (file.FullName.EndsWith(FirmwareArchiveData.VersionFile))
                foundVersionFile = true;
            else if (file.FullName.EndsWith(FirmwareArchiveData.FirmwareFile))
                foundFirmwareFile = true;
        }

        // Both required files must be among the file entries, otherwise nothing is sent.
        if (!foundVersionFile || !foundFirmwareFile)
        {
            _log.LogError("Aborting upload: couldn't find important files");
            return new UpdateSessionResult(session, UpdateStatus.BadFirmwareFile);
        }

        // Sending currently each file separately
        foreach (var fileNode in fileNodes)
        {
            // Only an entry whose full name equals the version file name, compared
            // case-insensitively, is held back here.
            if (fileNode.FullName.Equals(FirmwareArchiveData.VersionFile, StringComparison.OrdinalIgnoreCase))
                // The remote version file will be updated in the last operation
                continue;

            // Local and remote paths are built by plain concatenation, so RemoteFirmwareFolderPath
            // needs its own trailing separator for entries to land inside it.
            var sent = await SendFileAsync(session.SftpConnection!, unpackFolder + fileNode.FullName,
                _appSettings.RemoteFirmwareFolderPath + fileNode.FullName);

            // The first failure aborts the upload; files already sent stay on the device.
            if (sent != RequestStatus.Ok)
            {
                _log.LogError("Aborting upload: failed to upload {Name}", fileNode.Name);
                return new UpdateSessionResult(session, UpdateStatus.SendingFileError);
            }
        }

        // version file should be the last file uploaded
        var remotePath = _appSettings.RemoteFirmwareFolderPath + FirmwareArchiveData.VersionFile;

        _log.LogTrace("Uploading .version file...");

        // The version file is found by a Name suffix and sent to a fixed remote path whatever its
        // folder in the archive. Sending it last means the device's version file changes only
        // after every other file has been sent.
        var uploaded = await SendFileAsync(session.SftpConnection!,
            unpackFolder + fileNodes.First(i => i.Name.EndsWith(FirmwareArchiveData.VersionFile, StringComparison.OrdinalIgnoreCase)).FullName,
            remotePath);

        return uploaded != RequestStatus.Ok
            ? new UpdateSessionResult(session, UpdateStatus.SendingFileError)
            : new UpdateSessionResult(session, UpdateStatus.Ok);
    }

    /// <summary>
    /// Sends the file from PC to the pedal
    /// </summary>
    /// <param name="connection">SFTP connection</param>
    /// <param name="filePath">Local path</param>
    /// <param name="remotePath">Remote path</param>
    /// <returns>Request status</returns>
    private async Task<RequestStatus> SendFileAsync(ISftpConnection connection, string filePath, string remotePath)
    {
        _log.LogInformation("Uploading file (from: {FilePath}) (to: {RemotePath})", filePath, remotePath);

        // Checked before each file, so a connection lost between files stops the upload without an
        // attempt.
        if (!connection.Connected)
        {
            _log.LogError("Not connected, aborting");
            return RequestStatus.NotConnected;
        }

        // Process
        var result = await connection.UploadFileAsync(filePath, remotePath, true);

        // Only the SFTP status decides success; on failure the secured request status is passed
        // back to the caller.
        return result.SftpStatus != Utils.SecuredConnection.Sftp.Enums.SftpStatus.Ok ? result.SecuredRequestStatus : RequestStatus.Ok;
    }

    /// <summary>
    /// Connects to the pedal
    /// </summary>
    /// <param name="connection">SFTP connection class</param>
    /// <returns>Request status</returns>
    private async Task<ISecuredRequestResult> ConnectAsync(ISecuredConnection connection)
    {
        _log.LogInformation("Connecting to the pedal...");
        // Starts as UnknownError, and because ConnectionAttempts is 3 the loop always replaces it
        // with a real result.
        ISecuredRequestResult result = new SecuredRequestResult(RequestStatus.UnknownError);

        for (byte attempt = 0; attempt < ConnectionAttempts; attempt++)
        {
            _log.LogInformation("Attempt {Attempt}...", attempt + 1);

            result = await connection.ConnectAsync();

            if (result.SecuredRequestStatus == RequestStatus.Ok)
                return result;
        }

        return result; // Returning the last result as failed
    }

    /// <summary>
    /// Unpacks the ZIP/tar archive
    /// </summary>
    /// <param name="session">Update session</param>
    /// <param name="filePath">Archive file path</param>
    /// <returns>Unpacking result</returns>
    private async Task<UnpackResult> UnpackAsync([NotNull] UpdateSession session, string filePath)
    {
        // Declared outside the try so that finally can close it after early returns and
        // exceptions.
        ScArchive? archive = null;
        _log.LogInformation("Trying to unpack the archive...");

        try
        {
            archive = ScArchive.OpenArchive(filePath);

            // Keys of non-directory entries; they also become the file list returned in
            // UnpackResult.
            var entryNames = archive.Entries.Where(k => k.Type != EntryType.Directory).Select(i => i.Key).ToList();

            // Contains is used rather than EndsWith, so these names match anywhere in an entry
            // path.
            if (!(entryNames.Any(i => i.Contains(FirmwareArchiveData.FirmwareFile)) &&
                  entryNames.Any(i => i.Contains(FirmwareArchiveData.VersionFile))))
            {
                _log.LogError("Bad archive: couldn't find important files");
                return UnpackResult.Failed;
            }

            // Every entry, directories included, must resolve inside LocalSavePath; a single
            // escaping entry rejects the whole archive before anything is written.
            if (archive.Entries.Any(e => !IsInsideFolder(session.LocalSavePath, e.Key)))
            {
                _log.LogError("Bad archive: entry path points outside the extraction folder");
                return UnpackResult.Failed;
            }

            // Unpacking the archive
            _log.LogInformation("Extracting files...");

            // Extraction runs on the thread pool, and all entries go under LocalSavePath.
            await Task.Run(() => { archive.ExtractAll(session.LocalSavePath); });
            return new UnpackResult
            {
                Extracted = true,
                ExtractFolder = session.LocalSavePath,
                Files = new Utils.Files.Models.FsNodeCollection(entryNames)
            };
        }
        catch (Exception e)
        {
            // Any exception, such as an unreadable archive, becomes UnpackResult.Failed instead of
            // propagating.
            _log.LogError("Failed to unpack the archive");
            _log.TraceException(e);
            return UnpackResult.Failed;
        }
        finally
        {
            archive?.Close();
            _log.LogTrace("Archive closed");
        }
    }

    /// <summary>
    /// Checks that an archive entry resolves to a path inside the given folder
    /// </summary>
    /// <param name="folder">Base folder</param>
    /// <param name="entryName">Entry name from the archive</param>
    /// <returns><c>true</c> if the entry stays inside the folder</returns>
    private static bool IsInsideFolder(string folder, string? entryName)
    {
        // A null or empty entry name counts as inside, so it cannot reject the archive.
        if (string.IsNullOrEmpty(entryName))
            return true;

        // Both paths are normalized with GetFullPath, so '..' segments are resolved before they
        // are compared.
        var basePath = Path.GetFullPath(folder);
        // The trailing separator keeps a sibling with the same prefix out: with base '/d/fw/', the
        // path '/d/fw2/x' fails, though a bare '/d/fw' prefix would accept it.
        if (!basePath.EndsWith(Path.DirectorySeparatorChar))
            basePath += Path.DirectorySeparatorChar;

        // Example: base '/d/fw/' and entry '../x' give '/d/x', which does not start with the base,
        // so the result is false. An absolute entry name makes Path.Combine drop the base, and it
        // is then judged by the same prefix test.
        var fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
        // Comparison is case-sensitive on Unix and case-insensitive elsewhere.
        var comparison = SystemVariables.IsUnix ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        return fullPath.StartsWith(basePath, comparison);
    }

    /// <summary>
    /// A null session or a missing connection makes the matching call do nothing through the
    /// null-conditional operators; both the SFTP and SSH connections are closed.
    /// </summary>
    public void Disconnect(UpdateSession session)
    {
        _log.LogTrace("Disconnecting from the pedal...");

        session?.SftpConnection?.Disconnect();
        session?.SshConnection?.Disconnect();
    }
}
