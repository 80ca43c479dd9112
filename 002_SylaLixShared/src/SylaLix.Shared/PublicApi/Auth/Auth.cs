/*
 * Defines the login and token-refresh request bodies and the returned token pair; when validation
 * runs, the attributes reject missing or empty fields and a malformed email.
 */
using System.ComponentModel.DataAnnotations;

namespace SylaLix.Shared.PublicApi.Auth
{
    public class AuthenticationRequest
    {
        [Required(AllowEmptyStrings = false)]
        [EmailAddress]
        public string? Email { get; init; }

        [Required(AllowEmptyStrings = false)]
        public string? Password { get; init; }
    }

    public class RefreshAuthRequest
    {
        [Required(AllowEmptyStrings = false)]
        public string? RefreshToken { get; init; }
    }

    public class AuthenticationData
    {
        public string? AccessToken { get; init; }
        public string? RefreshToken { get; init; }
    }
}
