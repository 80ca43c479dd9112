/*
 * Base SSH connection details; the port defaults to 22, the standard SSH port.
 */
namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Models.AuthInfo
{
    public class SshAuthInfo
    {
        public String User = "";
        public String Host = "";
        public int Port = 22;
    }
}
