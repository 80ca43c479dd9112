/*
 * Exposes the request status of a secured operation.
 */
namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Models;

using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Enums;

public interface ISecuredRequestResult
{
    public RequestStatus SecuredRequestStatus { get; }
}
