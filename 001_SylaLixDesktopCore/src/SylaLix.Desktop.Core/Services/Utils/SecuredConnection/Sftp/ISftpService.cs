/*
 * SFTP connection manager that also enumerates its SFTP connections.
 */
namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp;

public interface ISftpService : ISecuredConnectionService<ISftpConnection>
{
    public IEnumerable<ISftpConnection> SftpConnections { get; }
}
