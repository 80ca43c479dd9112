/*
 * Adds an SSH-specific status to the general RequestStatus held by SecuredRequestResult; the
 * generic subclass also carries an optional payload.
 */
namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Ssh.Results;

using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Enums;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Models;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Ssh.Enums;

public class SshResult(SshStatus sshStatus, RequestStatus status) : SecuredRequestResult(status)
{
    public SshStatus SshStatus { get; } = sshStatus;
}

/// <summary>
/// Result stays default(T), null for reference types, when no payload is passed.
/// </summary>
public class SshResult<T>(SshStatus sshStatus, RequestStatus status, T? result = default) : SshResult(sshStatus, status)
{
    public T? Result { get; } = result;
}
