/*
 * Wires the desktop client's file, download, SFTP and firmware services into a DI container, and
 * points them at an API server started on a free loopback port. Each test gets its own temporary
 * served folder and a uniquely named app folder. Pedal holds the SSH endpoint and credentials that
 * the settings and SFTP auth use. A test creates a TestClient, may change AppSettings through the
 * callback before the container is built, and serves firmware tars into ServedFolder. It then
 * resolves services from the properties and disposes the client, which stops the server and
 * deletes both folders.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using SylaLix.Api.StandIn;
using SylaLix.Desktop.Core.Constants;
using SylaLix.Desktop.Core.Services.Firmware;
using SylaLix.Desktop.Core.Services.Utils.Download;
using SylaLix.Desktop.Core.Services.Utils.Files;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Models.AuthInfo;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp;
using SylaLix.Shared.Utils.Models.Compression;

namespace SylaLix.Tests;

/// <summary>The pedal stand-in that stubs/pedal/start.sh starts</summary>
internal static class Pedal
{
    public const string Host = "127.0.0.1";
    public const int Port = 2222;
    public const string User = "update";
    public const string Password = "pedal-stand-in";
    public const string Folder = "/var/lib/sylalix-pedal/firmware/";

    /// <summary>
    /// Host, port and user stay fixed. Only the password can be changed.
    /// </summary>
    public static PasswordAuthInfo AuthInfo(string password = Password) =>
        new() { Host = Host, Port = Port, User = User, Password = password };
}

/// <summary>
/// The services joined as the desktop client joins them, against the pedal and an API stand-in of its own,
/// with a local app folder and a served firmware folder of the test's own
/// </summary>
internal sealed class TestClient : IDisposable
{
    /// <summary>
    /// Owns every registered singleton and is disposed together with them in Dispose.
    /// </summary>
    private readonly ServiceProvider _provider;

    public ApiStandIn Api { get; }
    public AppSettings Settings { get; }
    /// <summary>
    /// The GUID suffix keeps concurrent tests from sharing a served folder.
    /// </summary>
    public string ServedFolder { get; } = Path.Combine(Path.GetTempPath(), "SylaLix.Tests-" + Guid.NewGuid());
    /// <summary>
    /// Computed from Settings on every read, so it reflects any folder names the configure callback
    /// changed.
    /// </summary>
    public string LocalFirmwareFolder => Path.Combine(SystemVariables.LocalAppDataFolder, Settings.DefaultAppFolder, Settings.FirmwareFolder);
    public IFileService Files => _provider.GetRequiredService<IFileService>();
    public IDownloadService Download => _provider.GetRequiredService<IDownloadService>();
    public IFirmwareService Firmware => _provider.GetRequiredService<IFirmwareService>();

    public TestClient(Action<AppSettings>? configure = null)
    {
        // The folder must exist before it is passed to the API server.
        Directory.CreateDirectory(ServedFolder);
        Api = new ApiStandIn(FreePort(), ServedFolder);
        Api.Start();

        Settings = new AppSettings
        {
            DefaultAppFolder = "SylaLix.Tests-" + Guid.NewGuid(),
            UnixIp = Pedal.Host,
            WindowsIp = Pedal.Host,
            Port = Pedal.Port,
            User = Pedal.User,
            Password = Pedal.Password,
            RemoteFirmwareFolderPath = Pedal.Folder
        };
        // Runs after the defaults, so a test can override any of them. It also runs before
        // registration, and the options instance wraps this same object.
        configure?.Invoke(Settings);

        var services = new ServiceCollection();
        // The open generic registration resolves every ILogger<T> to NullLogger<T>, so the
        // services log nothing.
        services.AddSingleton(typeof(Microsoft.Extensions.Logging.ILogger<>), typeof(NullLogger<>));
        services.AddSingleton(Options.Create(Settings));
        // The HttpClientData name and base address match the named client registered next.
        // Services that create the "api" client therefore reach the local server.
        services.AddSingleton(Options.Create(new HttpClientData { HttpClientName = "api", BaseAddress = Api.BaseAddress }));
        services.AddHttpClient("api", client => client.BaseAddress = new Uri(Api.BaseAddress));
        services.AddSingleton<IFileService, FileService>();
        services.AddSingleton<IDownloadService, DownloadService>();
        services.AddSingleton<ISftpService, SftpService>();
        services.AddSingleton<IFirmwareService, FirmwareService>();
        _provider = services.BuildServiceProvider();
    }

    /// <summary>Serves a firmware archive: <c>fw</c>, <c>stspin</c> and <c>.version</c>, unless other entries are given</summary>
    public string ServeFirmware(string version, params (string Key, string Content)[] entries)
    {
        var path = Path.Combine(ServedFolder, version + ".tar");
        // With no entries given, the fw content includes a fresh GUID, so serving the same version
        // twice gives different archives. The path is returned to the caller.
        WriteArchive(path, entries.Length > 0
            ? entries
            : [("fw", "fw " + version + " " + Guid.NewGuid()), ("stspin", "stspin " + version), (".version", version)]);
        return path;
    }

    public static void WriteArchive(string path, params (string Key, string Content)[] entries)
    {
        // Each key becomes the entry path inside the tar, and each content is stored as UTF-8
        // bytes. Save writes the archive before Close.
        var archive = ScWritableArchive.OpenArchive(File.Create(path), ArchiveFormat.Tar);
        foreach (var (key, content) in entries)
            archive.AddEntry(new MemoryStream(Encoding.UTF8.GetBytes(content)), key);
        archive.Save();
        archive.Close();
    }

    public static int FreePort()
    {
        // Binding to port 0 lets the OS choose an unused port. The listener is stopped right away
        // so the server can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        // The server and provider are disposed before the folders are deleted. The app folder is
        // removed only if something created it.
        Api.Dispose();
        _provider.Dispose();
        Directory.Delete(ServedFolder, true);
        var appFolder = Path.Combine(SystemVariables.LocalAppDataFolder, Settings.DefaultAppFolder);
        if (Directory.Exists(appFolder))
            Directory.Delete(appFolder, true);
    }
}
