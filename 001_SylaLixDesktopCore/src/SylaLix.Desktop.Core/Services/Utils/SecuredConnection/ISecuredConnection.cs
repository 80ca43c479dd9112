/*
 * Common contract for secured connections: endpoint, user, connection state, async connect and
 * disconnect.
 */
namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection;

using Models;

public interface ISecuredConnection
{
    public string Host { get; }
    public int Port { get; }
    public string User { get; }

    public bool Connected { get; }

    public Task<ISecuredRequestResult> ConnectAsync();
    public void Disconnect();
}
