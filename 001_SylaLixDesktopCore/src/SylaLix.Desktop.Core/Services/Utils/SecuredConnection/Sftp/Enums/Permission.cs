/*
 * Remote permission flags. None is 1, not 0, so it is a real bit.
 */
namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Sftp.Enums;

[Flags]
public enum Permission
{
    None = 0b_0000_0001,
    Read = 0b_0000_0010,
    Write = 0b_0000_0100,
    Execute = 0b_0000_1000
}
