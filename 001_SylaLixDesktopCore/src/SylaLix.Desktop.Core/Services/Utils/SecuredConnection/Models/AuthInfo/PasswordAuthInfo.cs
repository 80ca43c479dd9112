/*
 * SSH connection details extended with a password, empty by default.
 */
namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Models.AuthInfo
{
    public class PasswordAuthInfo : SshAuthInfo
    {
        public String Password = "";
    }
}
