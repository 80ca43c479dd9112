/*
 * SSH connection manager whose SSH list is protected and so hidden from outside callers.
 */
namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Ssh;

public interface ISshService : ISecuredConnectionService<ISshConnection>
{
    protected IEnumerable<ISshConnection> SshConnections { get; }
}
