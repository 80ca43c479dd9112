/*
 * Base entry of a remote file listing, with a name, a full path, permissions and a type that
 * subclasses override. Name and FullPath have private setters that reject null or empty text, so
 * they are checked once in the constructor and fixed afterwards. Permissions stays publicly
 * settable but rejects null with an ArgumentException.
 */
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Enums;
using System.Diagnostics.CodeAnalysis;

namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Models
{
    public class FtpFsNode
    {
        private String _name;
        private String _fullPath;
        private FsPermission _permissions;
        public FtpFsNode([NotNull] String name,
            [NotNull] String fullPath,
            [NotNull] FsPermission permissions)
        {
            // These assignments go through the setters so the checks run. Name is checked first,
            // so when both strings are empty the error is about the file name.
            Name = name;
            FullPath = fullPath;
            Permissions = permissions;
        }

        public String Name
        {
            [return: NotNull]
            get => _name;
            private set
            {
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentException("File name is null or empty.");
                }

                _name = value;
            }
        }

        public String FullPath
        {
            [return: NotNull]
            get => _fullPath;
            private set
            {
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentException("Path is null or empty.");
                }

                _fullPath = value;
            }
        }

        /// <summary>
        /// Without an override this returns the default FileType value.
        /// </summary>
        public virtual FileType Type { get; }
        public FsPermission Permissions
        {
            [return: NotNull]
            get => _permissions;
            set => _permissions = value ?? throw new ArgumentException("Permissions are null.");
        }
    }
}
