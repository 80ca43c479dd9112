/*
 * Creates, tracks and removes secured connections of one kind from SSH auth info.
 */
namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection;

using Models.AuthInfo;

public interface ISecuredConnectionService<T> where T : ISecuredConnection
{
    public IReadOnlyCollection<T> Connections { get; }

    public T CreateConnection(SshAuthInfo authInfo);
    public void RemoveConnection(T connection);
}
