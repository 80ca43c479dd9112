/*
 * SSH connection details extended with a key file path and its passphrase.
 */
namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Models.AuthInfo
{
    public class PrivateKeyAuthInfo : SshAuthInfo
    {
        public String KeyPath = "";
        public String PassPhrase = "";
    }
}
