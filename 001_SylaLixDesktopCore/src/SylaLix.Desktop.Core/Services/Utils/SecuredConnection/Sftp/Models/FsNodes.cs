/*
 * Models remote file-system entries with separate owner, group and others permission sets, where
 * FtpDirectory is a node whose Type is always Directory.
 */
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Enums;

namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Models;

public class FsPermission
{
    public Permission Owner { get; set; }
    public Permission Group { get; set; }
    public Permission Others { get; set; }

    /// <summary>
    /// Ors in one flag for each true argument: (true, false, true) gives Read | Execute, and all
    /// false gives None.
    /// </summary>
    public static Permission GetPermission(bool r, bool w, bool x)
    {
        return Permission.None
               | (r ? Permission.Read : Permission.None)
               | (w ? Permission.Write : Permission.None)
               | (x ? Permission.Execute : Permission.None);
    }
}

public class FtpDirectory( string name, string fullPath, FsPermission permissions) : FtpFsNode(name, fullPath, permissions)
{
    public override FileType Type => FileType.Directory;
}
