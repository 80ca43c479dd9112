/*
 * Drives the firmware update flow through TestClient's firmware service, its served archives and
 * the pedal. An UpdateSession carries state between steps: GetLatestFirmwareVersionAsync stores
 * the server's latest version and hash, DownloadLatestVersionAsync needs that check first and
 * unpacks into a folder named by the version, ConnectToThePedalAsync opens the connection, and
 * UploadFirmwareToThePedalAsync needs both the download and the connection. Steps taken out of
 * order return a status such as InvalidArgument, UpdateRequired or ConnectingPedalError instead of
 * throwing.
 */
using System.Text;
using SylaLix.Desktop.Core.Services.Firmware.Models;
using SylaLix.Shared.Utils.Models.Cryptography;

namespace SylaLix.Tests.Desktop;

public sealed class FirmwareServiceTests : IDisposable
{
    private readonly TestClient _client = new();

    public void Dispose() => _client.Dispose();

    /// <summary>
    /// Returns a session whose check found a newer firmware on the server, failing the test
    /// otherwise.
    /// </summary>
    private async Task<UpdateSession> CheckedSessionAsync()
    {
        var session = _client.Firmware.CreateUpdateSession();
        Assert.Equal(UpdateStatus.UpdateRequired, (await _client.Firmware.GetLatestFirmwareVersionAsync(session)).Status);
        return session;
    }

    private async Task<UpdateSession> DownloadedSessionAsync()
    {
        var session = await CheckedSessionAsync();
        Assert.Equal(UpdateStatus.Ok, (await _client.Firmware.DownloadLatestVersionAsync(session)).Status);
        return session;
    }

    [Fact]
    public void LocalFirmware_PicksTheHighestArchiveVersion()
    {
        // Before the local firmware folder exists the local check gives NoFirmware.
        var session = _client.Firmware.CreateUpdateSession();
        Assert.Equal(UpdateStatus.NoFirmware, _client.Firmware.GetLatestLocalFirmwareVersion(session).Status);

        Directory.CreateDirectory(_client.LocalFirmwareFolder);
        // Versions are compared part by part as numbers, so 1.10.0 beats 1.9.2 even though it
        // sorts lower as text; notes.txt is ignored, and the files are empty, so the version comes
        // from the names.
        foreach (var name in new[] { "1.9.2.tar", "1.10.0.tar", "notes.txt" })
            File.WriteAllText(Path.Combine(_client.LocalFirmwareFolder, name), "");

        Assert.Equal(UpdateStatus.Ok, _client.Firmware.GetLatestLocalFirmwareVersion(session).Status);
        Assert.Equal("1.10.0", session.LocalFirmwareVersion.Version);
    }

    [Fact]
    public async Task CheckForUpdate_KeepsTheApisLatestFirmware()
    {
        _client.ServeFirmware("1.9.2");
        _client.ServeFirmware("1.10.0");

        var session = await CheckedSessionAsync();

        Assert.Equal("1.10.0", session.LatestFirmwareVersion.Version);
        // The expected hash is the SHA-256 of the .version entry's text, which ServeFirmware fills
        // with the version by default, as the download test below reads back.
        Assert.Equal(Hash.Sha256(new MemoryStream(Encoding.UTF8.GetBytes("1.10.0"))), session.LatestFirmwareHash);
    }

    [Fact]
    public async Task CheckForUpdate_FetchingErrorWhenTheApiAnswersAnError()
    {
        var session = _client.Firmware.CreateUpdateSession();
        // Nothing is served, so the server's 404 gives FetchingError; a null session is refused
        // with InvalidArgument.
        Assert.Equal(UpdateStatus.FetchingError, (await _client.Firmware.GetLatestFirmwareVersionAsync(session)).Status);
        Assert.Equal(UpdateStatus.InvalidArgument, (await _client.Firmware.GetLatestFirmwareVersionAsync(null!)).Status);
    }

    [Fact]
    public async Task Download_UnpacksTheArchiveIntoItsVersionFolder()
    {
        _client.ServeFirmware("1.2.3");

        var session = await DownloadedSessionAsync();

        // Once the version is on disk, a new check reports HaveLatestOnPc instead of
        // UpdateRequired.
        Assert.Equal(UpdateStatus.HaveLatestOnPc, (await _client.Firmware.GetLatestFirmwareVersionAsync(session)).Status);
        // The archive is kept under its version name beside the folder it unpacks into.
        Assert.True(File.Exists(Path.Combine(_client.LocalFirmwareFolder, "1.2.3.tar")));
        Assert.Equal("1.2.3", File.ReadAllText(Path.Combine(_client.LocalFirmwareFolder, "1.2.3", ".version")));
        Assert.True(File.Exists(Path.Combine(_client.LocalFirmwareFolder, "1.2.3", "fw")));
    }

    [Theory]
    [InlineData("stspin", ".version", "other")]
    [InlineData("fw", ".version", "../outside")]
    public async Task Download_RefusesABadArchive(string first, string second, string third)
    {
        // The first set has no fw entry and an unknown name; the second has fw but an entry whose
        // path climbs out of the version folder, which must not be written.
        _client.ServeFirmware("1.2.3", (first, "1"), (second, "2"), (third, "3"));
        var session = await CheckedSessionAsync();

        Assert.Equal(UpdateStatus.BadFirmwareFile, (await _client.Firmware.DownloadLatestVersionAsync(session)).Status);
        Assert.False(File.Exists(Path.Combine(_client.LocalFirmwareFolder, "outside")));
    }

    [Fact]
    public async Task Download_RefusesAVersionFileWithAnotherHash()
    {
        var archive = _client.ServeFirmware("1.2.3");
        var session = await CheckedSessionAsync();
        // The archive is replaced after the check, so its .version hash no longer matches the one
        // the session kept and the download is refused.
        TestClient.WriteArchive(archive, ("fw", "fw"), ("stspin", "stspin"), (".version", "tampered"));

        Assert.Equal(UpdateStatus.BadFirmwareFile, (await _client.Firmware.DownloadLatestVersionAsync(session)).Status);
    }

    [Fact]
    public async Task Download_FetchingErrorWhenTheDownloadFails()
    {
        var archive = _client.ServeFirmware("1.2.3");
        var session = await CheckedSessionAsync();
        // Deleting the served archive after the check makes the server answer 404, reported as
        // FetchingError; a session that was never checked gives InvalidArgument.
        File.Delete(archive);
        Assert.Equal(UpdateStatus.FetchingError, (await _client.Firmware.DownloadLatestVersionAsync(session)).Status);

        var fresh = _client.Firmware.CreateUpdateSession();
        Assert.Equal(UpdateStatus.InvalidArgument, (await _client.Firmware.DownloadLatestVersionAsync(fresh)).Status);
    }

    [Fact]
    public async Task Connect_OpensAnSftpConnectionToThePedal()
    {
        var session = _client.Firmware.CreateUpdateSession();

        Assert.Equal(UpdateStatus.Ok, (await _client.Firmware.ConnectToThePedalAsync(session)).Status);
        Assert.True(session.ConnectedPedal);

        _client.Firmware.Disconnect(session);
        Assert.False(session.ConnectedPedal);
    }

    [Theory]
    [InlineData("wrong password", Pedal.Port)]
    [InlineData(Pedal.Password, 0)]
    public async Task Connect_ConnectingPedalErrorForAWrongPasswordOrPort(string password, int port)
    {
        using var client = new TestClient(settings =>
        {
            settings.Password = password;
            // When the data gives 0, a free port from FreePort is used instead, where the
            // connection is expected to fail.
            settings.Port = port == 0 ? TestClient.FreePort() : port;
        });
        var session = client.Firmware.CreateUpdateSession();

        Assert.Equal(UpdateStatus.ConnectingPedalError, (await client.Firmware.ConnectToThePedalAsync(session)).Status);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task Upload_SendsEveryUnpackedFileToThePedal(bool withStSpin)
    {
        if (withStSpin)
            _client.ServeFirmware("2.0.0");
        else
            _client.ServeFirmware("2.0.0", ("fw", "fw alone " + Guid.NewGuid()), (".version", "2.0.0"));
        var session = await DownloadedSessionAsync();
        Assert.Equal(UpdateStatus.Ok, (await _client.Firmware.ConnectToThePedalAsync(session)).Status);

        Assert.Equal(UpdateStatus.Ok, (await _client.Firmware.UploadFirmwareToThePedalAsync(session)).Status);
        _client.Firmware.Disconnect(session);

        var unpacked = Directory.GetFiles(Path.Combine(_client.LocalFirmwareFolder, "2.0.0"));
        // Three unpacked files with stspin, two without.
        Assert.Equal(withStSpin ? 3 : 2, unpacked.Length);
        foreach (var file in unpacked)
            Assert.Equal(File.ReadAllText(file), File.ReadAllText(Pedal.Folder + Path.GetFileName(file)));
    }

    [Fact]
    public async Task Upload_RefusedBeforeADownloadOrAConnection()
    {
        var fresh = _client.Firmware.CreateUpdateSession();
        // A fresh session with nothing downloaded gives UpdateRequired; a downloaded one that
        // never connected gives ConnectingPedalError.
        Assert.Equal(UpdateStatus.UpdateRequired, (await _client.Firmware.UploadFirmwareToThePedalAsync(fresh)).Status);

        _client.ServeFirmware("2.0.0");
        var downloaded = await DownloadedSessionAsync();
        Assert.Equal(UpdateStatus.ConnectingPedalError, (await _client.Firmware.UploadFirmwareToThePedalAsync(downloaded)).Status);
    }
}
