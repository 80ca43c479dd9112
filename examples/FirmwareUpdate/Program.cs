// The desktop client's part: settings, logging, the HttpClient factory and the services,
// created together, then one firmware update. The API and the pedal are the stand-ins of stubs/:
// dotnet run -- [API address, http://127.0.0.1:5080/ by default]
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SylaLix.Desktop.Core.Constants;
using SylaLix.Desktop.Core.Services.Firmware;
using SylaLix.Desktop.Core.Services.Utils.Download;
using SylaLix.Desktop.Core.Services.Utils.Files;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp;

// Names both the HttpClientData entry and the named client registered below, so the two refer to
// the same client.
const string apiClient = "SylaLixApi";
// The first argument, if any, replaces the default; keep its trailing slash, because relative
// request paths resolved against a base without one lose that base's last segment.
var apiAddress = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";

var services = new ServiceCollection();
services.AddLogging(logging => logging.AddSimpleConsole(console => console.SingleLine = true));
services.Configure<AppSettings>(settings =>
{
    // The pedal stand-in (stubs/pedal/start.sh)
    settings.UnixIp = "127.0.0.1";
    settings.WindowsIp = "127.0.0.1";
    settings.Port = 2222;
    settings.User = "update";
    settings.Password = "pedal-stand-in";
    settings.RemoteFirmwareFolderPath = "/var/lib/sylalix-pedal/firmware/";
});
services.Configure<HttpClientData>(data =>
{
    data.HttpClientName = apiClient;
    data.BaseAddress = apiAddress;
});
// The lambda runs when the client is created, so a malformed address throws at that point, not
// here.
services.AddHttpClient(apiClient, client => client.BaseAddress = new Uri(apiAddress));
services.AddSingleton<IFileService, FileService>();
services.AddSingleton<IDownloadService, DownloadService>();
services.AddSingleton<ISftpService, SftpService>();
services.AddSingleton<IFirmwareService, FirmwareService>();

using var provider = services.BuildServiceProvider();
var firmware = provider.GetRequiredService<IFirmwareService>();

// One session is passed to every step and exposes LatestFirmwareVersion after the version check;
// it is read with ?. because it can be null.
var session = firmware.CreateUpdateSession();
Console.WriteLine($"Local firmware: {firmware.GetLatestLocalFirmwareVersion(session).Status}");
Console.WriteLine($"Latest firmware: {(await firmware.GetLatestFirmwareVersionAsync(session)).Status} " +
                  $"({session.LatestFirmwareVersion?.Version})");
// Each status is only printed, so a failed step does not stop the later ones.
Console.WriteLine($"Download: {(await firmware.DownloadLatestVersionAsync(session)).Status}");
Console.WriteLine($"Connection: {(await firmware.ConnectToThePedalAsync(session)).Status}");
Console.WriteLine($"Upload: {(await firmware.UploadFirmwareToThePedalAsync(session)).Status}");
// Called unconditionally, even when connecting failed; the using declaration then disposes the
// provider and its singletons.
firmware.Disconnect(session);
