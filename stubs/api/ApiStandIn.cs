// Stand-in for the SylaLix web API, a server of the product's maker that can't be had here.
// A small HTTP server on 127.0.0.1 that does the work of the calls the library makes:
//   GET  /firmwares/latest       the highest version among the archives of a folder (1.2.3.tar, 1.2.3.zip)
//   GET  /firmwares/files/<name> that archive, at the address that /firmwares/latest gives
//   POST /users/auth/email       a plain sign-in: the request's e-mail and fresh tokens
//   POST /users/refresh          new tokens for a Bearer token that it gave out, 401 for any other
// Answers are in the API's envelope (status, count, data), in camelCase JSON.

using System.Collections.Concurrent;
using System.Net;
using System.Text.Json;
using SylaLix.Shared.PublicApi.Auth;
using SylaLix.Shared.PublicApi.Firmware;
using SylaLix.Shared.PublicApi.User;
using SylaLix.Shared.Utils.Models.Compression;
using SylaLix.Shared.Utils.Models.Cryptography;

namespace SylaLix.Api.StandIn;

public sealed class ApiStandIn : IDisposable
{
    private static readonly string[] ArchiveExtensions = [".tar", ".zip"];
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    private readonly HttpListener _listener = new();
    private readonly string _firmwareFolder;
    private readonly ConcurrentDictionary<string, AuthenticationData> _tokens = new();

    public string BaseAddress { get; }

    public ApiStandIn(int port, string firmwareFolder)
    {
        BaseAddress = $"http://127.0.0.1:{port}/";
        _firmwareFolder = firmwareFolder;
        _listener.Prefixes.Add(BaseAddress);
    }

    public void Start()
    {
        _listener.Start();
        _ = Task.Run(ListenAsync);
    }

    public void Dispose() => _listener.Close();

    private async Task ListenAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception) when (!_listener.IsListening)
            {
                return;
            }

            _ = Task.Run(() => HandleAsync(context));
        }
    }

    private async Task HandleAsync(HttpListenerContext context)
    {
        var response = context.Response;
        try
        {
            var request = context.Request;
            var path = request.Url!.AbsolutePath;
            if (request.HttpMethod == "GET" && path == "/firmwares/latest")
                await LatestFirmwareAsync(response);
            else if (request.HttpMethod == "GET" && path.StartsWith("/firmwares/files/"))
                await ArchiveAsync(response, Path.GetFileName(path));
            else if (request.HttpMethod == "POST" && path == "/users/auth/email")
                await SignInAsync(request, response);
            else if (request.HttpMethod == "POST" && path == "/users/refresh")
                await RefreshAsync(request, response);
            else
                response.StatusCode = (int)HttpStatusCode.NotFound;
        }
        catch (Exception)
        {
            response.StatusCode = (int)HttpStatusCode.InternalServerError;
        }
        finally
        {
            response.Close();
        }
    }

    private async Task LatestFirmwareAsync(HttpListenerResponse response)
    {
        var archives = new Dictionary<FirmwareVersion, string>();
        FirmwareVersion version = default!;
        foreach (var file in Directory.Exists(_firmwareFolder) ? Directory.GetFiles(_firmwareFolder) : [])
        {
            if (ArchiveExtensions.Contains(Path.GetExtension(file))
                && FirmwareVersion.TryParse(Path.GetFileNameWithoutExtension(file), ref version))
                archives[version] = file;
        }

        if (archives.Count == 0)
        {
            response.StatusCode = (int)HttpStatusCode.NotFound;
            return;
        }

        var latest = archives.Keys.Max()!;
        var archivePath = archives[latest];
        var firmware = new Firmware
        {
            Version = latest,
            Hash = VersionFileHash(archivePath),
            DownloadUrl = BaseAddress + "firmwares/files/" + Path.GetFileName(archivePath)
        };
        await WriteEnvelopeAsync(response, firmware);
    }

    private static string VersionFileHash(string archivePath)
    {
        var archive = ScArchive.OpenArchive(archivePath);
        try
        {
            var versionFile = archive.Files.First(i => Path.GetFileName(i.Key) == ".version");
            using var stream = versionFile.Entry.OpenEntryStream();
            return Hash.Sha256(stream);
        }
        finally
        {
            archive.Close();
        }
    }

    private async Task ArchiveAsync(HttpListenerResponse response, string name)
    {
        var file = Path.Combine(_firmwareFolder, name);
        if (!File.Exists(file))
        {
            response.StatusCode = (int)HttpStatusCode.NotFound;
            return;
        }

        response.ContentType = "application/octet-stream";
        await using var stream = File.OpenRead(file);
        response.ContentLength64 = stream.Length;
        await stream.CopyToAsync(response.OutputStream);
    }

    private async Task SignInAsync(HttpListenerRequest request, HttpListenerResponse response)
    {
        var signIn = await JsonSerializer.DeserializeAsync<AuthenticationRequest>(request.InputStream, Json);
        if (string.IsNullOrEmpty(signIn?.Email) || string.IsNullOrEmpty(signIn.Password))
        {
            response.StatusCode = (int)HttpStatusCode.BadRequest;
            return;
        }

        await WriteEnvelopeAsync(response, new UserAuthenticationResult
        {
            AuthenticatedUser = new User { Id = Guid.NewGuid(), Email = signIn.Email },
            AuthenticationData = NewTokens()
        });
    }

    private async Task RefreshAsync(HttpListenerRequest request, HttpListenerResponse response)
    {
        var bearer = request.Headers["Authorization"]?.Split(' ', 2);
        var refresh = await JsonSerializer.DeserializeAsync<RefreshAuthRequest>(request.InputStream, Json);
        if (bearer is not ["Bearer", var token]
            || !_tokens.TryGetValue(token, out var given)
            || given.RefreshToken != refresh?.RefreshToken
            || !_tokens.TryRemove(token, out _))
        {
            response.StatusCode = (int)HttpStatusCode.Unauthorized;
            return;
        }

        await WriteEnvelopeAsync(response, NewTokens());
    }

    private AuthenticationData NewTokens()
    {
        var tokens = new AuthenticationData
        {
            AccessToken = Convert.ToHexString(Guid.NewGuid().ToByteArray()),
            RefreshToken = Convert.ToHexString(Guid.NewGuid().ToByteArray())
        };
        _tokens[tokens.AccessToken] = tokens;
        return tokens;
    }

    private static async Task WriteEnvelopeAsync<T>(HttpListenerResponse response, T data)
    {
        response.ContentType = "application/json";
        await JsonSerializer.SerializeAsync(response.OutputStream, new { status = 0, count = 1, data }, Json);
    }
}
