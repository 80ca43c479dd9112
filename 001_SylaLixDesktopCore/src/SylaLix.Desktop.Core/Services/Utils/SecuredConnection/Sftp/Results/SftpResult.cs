/*
 * Pairs an SFTP-specific status with the general RequestStatus, which it passes to the
 * SecuredRequestResult base; both are read-only after construction.
 */
namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Results;

using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Enums;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Models;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Enums;

public class SftpResult(SftpStatus sftpStatus, RequestStatus status) : SecuredRequestResult(status)
{
    public SftpStatus SftpStatus { get; } = sftpStatus;
}
