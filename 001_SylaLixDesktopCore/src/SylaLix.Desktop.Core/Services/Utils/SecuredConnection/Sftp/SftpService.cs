/*
 * Creates SFTP connections that share one file service and holds each one it created in a list
 * until RemoveConnection drops it.
 */
using System.Collections.Generic;
using SylaLix.Desktop.Core.Services.Utils.Files;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Models.AuthInfo;

namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp;

public class SftpService : ISftpService
{
    private readonly IFileService _fileService;

    IEnumerable<ISftpConnection> ISftpService.SftpConnections => _sftpConnections;

    /// <summary>
    /// A read-only view over the same list, so it reflects later additions and removals.
    /// </summary>
    public IReadOnlyCollection<ISftpConnection> Connections => _sftpConnections.AsReadOnly();

    private readonly List<SftpConnection> _sftpConnections = [];

    public SftpService(IFileService fileService)
    {
        _fileService = fileService;
    }

    public ISftpConnection CreateConnection(SshAuthInfo authInfo)
    {
        var conn = new SftpConnection(authInfo, _fileService);
        _sftpConnections.Add(conn);
        return conn;
    }

    public void RemoveConnection(ISftpConnection connection)
    {
        connection.Disconnect();
        // Disconnect runs before the cast, so an ISftpConnection that is not an SftpConnection is
        // disconnected and then throws InvalidCastException. A connection that is not in the list
        // is left alone.
        _sftpConnections.Remove((SftpConnection) connection);
    }
}
