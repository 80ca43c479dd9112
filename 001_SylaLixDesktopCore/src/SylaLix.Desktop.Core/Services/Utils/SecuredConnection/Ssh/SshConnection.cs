using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Enums;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Models;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Models.AuthInfo;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Ssh.Enums;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Ssh.Models;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Ssh.Results;
using Renci.SshNet;
using Renci.SshNet.Common;
using System;
using System.IO;
using System.Threading.Tasks;

namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Ssh;

/// <summary>
/// Connection to a host via ssh
/// </summary>
public class SshConnection : ISshConnection
{
    #region ISshConnection Properties

    /// <inheritdoc cref="ISshConnection.Host"/>
    public string Host { get; private set; }

    /// <inheritdoc cref="ISshConnection.Port"/>
    public int Port { get; private set; }

    /// <inheritdoc cref="ISshConnection.User"/>
    public string User { get; private set; }

    /// <inheritdoc cref="ISshConnection.Connected"/>
    public bool Connected => _client.IsConnected;

    /// <inheritdoc cref="ISshConnection.OpenedShell"/>
    public bool OpenedShell { get; private set; }

    /// <inheritdoc cref="ISshConnection.ConsoleStream"/>
    public Stream? ConsoleStream { get; private set; }

    /// <inheritdoc cref="ISshConnection.ShellParams"/>
    public ShellParams? ShellParams { get; private set; }

    #endregion

    /// <summary>
    /// Creates a new ssh connection service instance from the ssh auth info
    /// </summary>
    /// <param name="authInfo">Auth info of ssh connection</param>
    internal SshConnection(SshAuthInfo authInfo)
    {
        // The auth info's runtime type picks the login method. An empty or null passphrase opens
        // the key file without one. Any other auth info gets a client with no password and no key
        // files.
        _client = authInfo switch
        {
            PasswordAuthInfo p => new SshClient(p.Host, p.Port, p.User, p.Password),
            PrivateKeyAuthInfo k => new SshClient(k.Host, k.Port, k.User,
                string.IsNullOrEmpty(k.PassPhrase)
                    ? new PrivateKeyFile(k.KeyPath)
                    : new PrivateKeyFile(k.KeyPath, k.PassPhrase)),
            _ => new SshClient(authInfo.Host, authInfo.Port, authInfo.User, [])
        };

        SetInfo(authInfo);
    }

    ~SshConnection()
    {
        Disconnect();
        ConsoleStream?.Close();
    }

    /// <summary>
    /// Sets all connection information to <see cref="ISshConnection"/>
    /// </summary>
    /// <param name="info">Auth info of ssh connection to load</param>
    private void SetInfo(SshAuthInfo info)
    {
        Host = info.Host;
        User = info.User;
        Port = info.Port;
    }

    /// <summary>
    /// Try to connect to host by ssh
    /// </summary>
    /// <returns>Ssh connection result</returns>
    public async Task<ISecuredRequestResult> ConnectAsync()
    {
        try
        {
            // SshClient.Connect blocks, so it runs on the thread pool to keep the caller's thread
            // free.
            await Task.Run(() => _client.Connect());
            return new SshResult(SshStatus.Ok, RequestStatus.Ok);
        }
        catch (ProxyException)
        {
            return new SshResult(SshStatus.Failed, RequestStatus.ProxyError);
        }
        catch (SshAuthenticationException)
        {
            return new SshResult(SshStatus.Failed, RequestStatus.AuthFailed);
        }
        catch (System.Net.Sockets.SocketException)
        {
            return new SshResult(SshStatus.Failed, RequestStatus.ConnectionError);
        }
        catch (ObjectDisposedException)
        {
            // ObjectDisposedException derives from InvalidOperationException. This catch must stay
            // above the next one, or a disposed client would be reported as AlreadyConnected.
            return new SshResult(SshStatus.Failed, RequestStatus.UnknownError);
        }
        catch (InvalidOperationException)
        {
            // SSH.NET throws InvalidOperationException when Connect is called on a client that is
            // already connected.
            return new SshResult(SshStatus.Failed, RequestStatus.AlreadyConnected);
        }
        catch (Exception)
        {
            return new SshResult(SshStatus.Failed, RequestStatus.UnknownError);
        }
    }

    /// <summary>
    /// Sends command to host
    /// </summary>
    /// <param name="command">Command to send to host</param>
    /// <returns>Ssh connection result</returns>
    public async Task<SshResult<string>> SendCommandAsync(string command)
    {
        try
        {
            // Checked before CreateCommand, so a dropped link gives NotConnected without a round
            // trip.
            if (!Connected)
                return new SshResult<string>(SshStatus.Failed, RequestStatus.NotConnected);

            // The command is disposed when the method returns, after the awaited Execute has
            // finished.
            using var sshCommand = _client.CreateCommand(command);
            string? result = await Task.Run(() =>
            {
                sshCommand.Execute();
                return sshCommand.Result;
            });
                
            return new SshResult<string>(SshStatus.Ok, RequestStatus.Ok, result);
        }
        catch (SshOperationTimeoutException)
        {
            return new SshResult<string>(SshStatus.Failed, RequestStatus.ConnectionError);
        }
        catch (SshConnectionException)
        {
            return new SshResult<string>(SshStatus.Failed, RequestStatus.NotConnected);
        }
        catch (Exception)
        {
            return new SshResult<string>(SshStatus.Failed, RequestStatus.UnknownError);
        }
    }

    /// <summary>
    /// Opens ssh shell console
    /// </summary>
    /// <param name="shellParams">Data about the connected terminal</param>
    /// <returns>Ssh connection result</returns>
    public async Task<SshResult> OpenShellAsync(ShellParams shellParams)
    {
        try
        {
            if (!Connected)
                return new SshResult(SshStatus.Failed, RequestStatus.NotConnected);

            // Closes the previous shell, if any, before replacing it, so reopening leaves no
            // stream behind.
            ConsoleStream?.Close();
            // The window is always 80 columns by 24 rows with 0 pixel sizes and a 65536-byte
            // buffer. shellParams does not change it.
            ConsoleStream = _client.CreateShellStream(TerminalName, 80, 24, 0, 0, BufferSize);
            await ConsoleStream.WriteAsync(ReadOnlyMemory<byte>.Empty);
            // These are only set once the stream exists and the first write succeeded. A failure
            // above leaves them as they were.
            ShellParams = shellParams;
            OpenedShell = true;
                
            return new SshResult(SshStatus.Ok, RequestStatus.Ok);
        }
        catch (SshConnectionException)
        {
            return new SshResult(SshStatus.Failed, RequestStatus.NotConnected);
        }
        catch (Exception)
        {
            return new SshResult(SshStatus.Failed, RequestStatus.UnknownError);
        }
    }

    /// <summary>
    /// Gets the shell frame
    /// </summary>
    /// <returns>Ssh connection result</returns>
    public async Task<SshResult<string>> GetShellFrameAsync()
    {
        try
        {
            if (!Connected)
                return new SshResult<string>(SshStatus.Failed, RequestStatus.NotConnected);

            // The buffer is sized to what the stream holds now. With nothing received, the frame
            // is an empty string. Without an opened shell, ConsoleStream is null and the exception
            // is reported as UnknownError.
            byte[] buffer = new byte[ConsoleStream.Length];
            await ConsoleStream.ReadAsync(buffer);
            string data = System.Text.Encoding.UTF8.GetString(buffer);
            return new SshResult<string>(SshStatus.Ok, RequestStatus.Ok, data);
        }
        catch(SshConnectionException)
        {
            return new SshResult<string>(SshStatus.Failed, RequestStatus.ConnectionError);
        }
        catch (Exception)
        {
            return new SshResult<string>(SshStatus.Failed, RequestStatus.UnknownError);
        }
    }

    /// <inheritdoc cref="ISshConnection.Disconnect"/>
    public void Disconnect()
    {
        ConsoleStream?.Close();
        // _client can be null here. The finalizer still runs when the constructor threw before
        // assigning it.
        _client?.Disconnect();
    }

    #region private constants

    /// <summary>
    /// The name of the terminal, which info about you send to linux via ssh
    /// </summary>
    private const string TerminalName = "tty1";

    /// <summary>
    /// The buffer size for the ssh terminal 
    /// </summary>
    private const int BufferSize = 65536;

    #endregion

    #region private fields

    /// <summary>
    /// Ssh client
    /// </summary>
    private readonly SshClient _client;

    #endregion

    /// <inheritdoc />
    public async Task<SshResult<string>> ChangeDirectoryAsync(string path)
    {
        // Every SSH command runs in its own session, so the cd only affects this ls. Each quote is
        // closed, escaped and reopened: it's becomes 'it'\''s'.
        return  await SendCommandAsync($"cd '{path?.Replace("'", "'\\''")}' && ls");
    }
}
