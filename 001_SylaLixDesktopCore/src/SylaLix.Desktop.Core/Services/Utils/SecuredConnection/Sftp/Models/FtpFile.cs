/*
 * Remote file entry that reports FileType.File as its type and adds a Size, which defaults to 0
 * and can be changed later.
 */
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Enums;

namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Models
{
    public class FtpFile : FtpFsNode
    {
        /// <inheritdoc />
        public override FileType Type => FileType.File;
        public long Size { get; set; }
        public FtpFile(String name, String fullPath, FsPermission permissions, Int64 size = 0) :
            base(name, fullPath, permissions)
        {
            Size = size;
        }
    }
}
