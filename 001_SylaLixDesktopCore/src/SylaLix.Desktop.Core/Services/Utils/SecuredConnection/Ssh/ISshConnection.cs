/*
 * Extends a secured connection with SSH use: single commands, an interactive shell with its
 * console stream, reading shell output frames, and changing directory.
 */
namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Ssh;

using Models;
using Results;

public interface ISshConnection : ISecuredConnection
{
    bool OpenedShell { get; }

    Stream ConsoleStream { get; }

    Task<SshResult<string>> SendCommandAsync(string command);

    /// <summary>
    /// GetShellFrameAsync and ConsoleStream are tied to the shell opened here.
    /// </summary>
    Task<SshResult> OpenShellAsync(ShellParams shellParams);

    Task<SshResult<string>> GetShellFrameAsync();

    Task<SshResult<string>> ChangeDirectoryAsync(string path);
}
