/*
 * Converts SSH.NET directory entries into the app's file and directory nodes. The nine owner,
 * group and others read, write and execute flags become three FsPermission values, and the
 * resulting nodes are returned sorted by name.
 */
using System.Collections.Generic;
using System.Linq;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Enums;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Models;
using Renci.SshNet.Sftp;

namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp;

public static class SftpFileConverter
{
    private static FsPermission ToFsPermission(this SftpFile file)
    {
        return new FsPermission
        {
            Owner = FsPermission.GetPermission(file.OwnerCanRead, file.OwnerCanWrite, file.OwnerCanExecute),
            Group = FsPermission.GetPermission(file.GroupCanRead, file.GroupCanWrite, file.GroupCanExecute),
            Others = FsPermission.GetPermission(file.OthersCanRead, file.OthersCanWrite, file.OthersCanExecute)
        };
    }

    public static FtpDirectory ToDirectory(this SftpFile node)
    {
        var permissions = node.ToFsPermission();
        return new FtpDirectory(node.Name, node.FullName, permissions);
    }

    public static FtpFile ToFile(this SftpFile node)
    {
        var permissions = node.ToFsPermission();
        return new FtpFile(node.Name, node.FullName, permissions, node.Length);
    }

    public static IEnumerable<FtpFsNode> ToFsNodeList(this IEnumerable<SftpFile> nodes)
    {
        var res = nodes.Select(f =>
        {
            // The cast gives the lambda a common FtpFsNode return type, so files and directories
            // can share one sequence.
            if (!f.IsDirectory)
                return f.ToFile() as FtpFsNode;
            return f.ToDirectory();
        });

        // Entries are first copied into a list and then ordered by Name with the default string
        // comparer. OrderBy is deferred, so the sort reruns each time the result is enumerated.
        return new List<FtpFsNode>(res).OrderBy(i => i.Name);
    }
}
