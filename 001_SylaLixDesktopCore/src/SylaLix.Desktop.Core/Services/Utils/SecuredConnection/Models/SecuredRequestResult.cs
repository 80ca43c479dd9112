/*
 * Wraps a RequestStatus set once by the primary constructor; the SFTP and SSH result types extend
 * it.
 */
namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Models;

using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Enums;

public class SecuredRequestResult(RequestStatus status) : ISecuredRequestResult
{
    public RequestStatus SecuredRequestStatus { get; } = status;
}
