/*
 * Keeps every SSH connection it creates in one list: CreateConnection builds a connection from the
 * auth info, stores it and returns it, and RemoveConnection disconnects it and drops it. Both
 * properties expose that same list.
 */
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Models.AuthInfo;
using System.Collections.Generic;

namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Ssh;

/// <inheritdoc cref="ISshService"/>
public class SshService : ISshService
{
    /// <inheritdoc />
    
    IEnumerable<ISshConnection> ISshService.SshConnections => _sshConnections;
    
    /// <summary>
    /// AsReadOnly returns a read-only view over the list, so callers see later adds and removes but
    /// can't change it.
    /// </summary>
    public IReadOnlyCollection<ISshConnection> Connections => _sshConnections.AsReadOnly();
    
    #region ISshService methods

    /// <inheritdoc cref="ISshService.CreateConnection"/>
    public ISshConnection CreateConnection(SshAuthInfo authInfo)
    {
        // Every branch calls the same constructor, which itself picks the client setup from the
        // runtime auth type.
        var conn = authInfo switch
        {
            PasswordAuthInfo p => new SshConnection(p),
            PrivateKeyAuthInfo k => new SshConnection(k),
            _ => new SshConnection(authInfo)
        };

        _sshConnections.Add(conn);

        return conn;
    }

    /// <inheritdoc cref="ISshService.RemoveConnection"/>
    public void RemoveConnection(ISshConnection connection)
    {
        connection.Disconnect();
        // The cast requires a connection made here; any other ISshConnection is disconnected
        // first, then the cast throws InvalidCastException.
        _sshConnections.Remove((SshConnection)connection);
    }

    #endregion

    #region Private fields

    /// <summary>
    /// List of ssh connections
    /// </summary>
    private readonly List<SshConnection> _sshConnections = [];

    #endregion
}
