using Renci.SshNet;
using System;
using SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Models.AuthInfo;

namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Ssh;

/// <summary>
/// Provides extension methods for converting ssh authentication information to an instance of the <see cref="AuthenticationMethod"/> class
/// </summary>
public static class SshServiceAuthMethod
{
    /// <summary>
    /// Gets the authentication method by the specified <see cref="SshAuthInfo"/>
    /// </summary>
    /// <param name="authInfo">Authentication information of ssh connection</param>
    /// <returns>The instance inherits from the <see cref="AuthenticationMethod"/> class</returns>
    /// <exception cref="ArgumentNullException">The authInfo param is null</exception>
    /// <exception cref="ArgumentException">The authInfo param is incorrect</exception>
    /// <remarks>For more info, see <see cref="AuthenticationMethod"/> class.</remarks>
    internal static AuthenticationMethod GetAuthenticationMethod(SshAuthInfo authInfo)
    {
        // Both checks run before the switch, so every branch gets a non-null, non-empty user name.
        if (authInfo is null)
            throw new ArgumentNullException(nameof(authInfo), "Auth info is null.");

        if (string.IsNullOrEmpty(authInfo.User))
            throw new ArgumentException("User name is null.");

        // Order matters: the specific auth types are matched first. Anything else, including the
        // base type, falls back to "none" authentication with only the user name.
        return authInfo switch
        {
            PasswordAuthInfo p => new PasswordAuthenticationMethod(p.User, p.Password),
            PrivateKeyAuthInfo k => !string.IsNullOrEmpty(k.KeyPath)
                ? new PrivateKeyAuthenticationMethod(authInfo.User,
                    string.IsNullOrEmpty(k.PassPhrase)
                        ? new PrivateKeyFile(k.KeyPath)
                        : new PrivateKeyFile(k.KeyPath, k.PassPhrase)
                    )
                : throw new ArgumentException("Private key path is null or empty"),
            _ => new NoneAuthenticationMethod(authInfo.User)
        };
    }
}
