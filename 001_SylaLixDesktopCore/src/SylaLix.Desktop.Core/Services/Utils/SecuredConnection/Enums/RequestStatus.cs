/*
 * Outcome codes for secured (SSH/SFTP) requests, including connection-state cases.
 */
namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Enums;

public enum RequestStatus
{
    Ok,
    Failed,
    ProxyError,
    AuthFailed,
    ConnectionError,
    NotConnected,
    AlreadyConnected,
    UnknownError,
    WrongAuthMethod
}
