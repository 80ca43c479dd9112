/*
 * Outcome codes for SSH operations.
 */
namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Ssh.Enums;

public enum SshStatus
{
    Ok,
    Failed
}
