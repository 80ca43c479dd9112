/*
 * Result payloads returned by user operations. The classes with no members act as bare success
 * markers, and User extends IdentifiedUnit with profile data.
 */
using System.Text.Json.Serialization;

using SylaLix.Shared.PublicApi.Auth;
using SylaLix.Shared.PublicApi.Base;

namespace SylaLix.Shared.PublicApi.User
{
    public class User : IdentifiedUnit
    {
        public string? FirstName { get; set; }
        public string? LastName { get; set; }

        /// <summary>
        /// Computed and not serialized; a null part becomes empty, so a null FirstName gives a
        /// leading space, e.g. " X".
        /// </summary>
        [JsonIgnore]
        public string FullName => FirstName + " " + LastName;

        public string? Email { get; set; }

        /// <summary>
        /// Excluded from JSON both ways, so a password never appears in serialized output and is
        /// never read from input.
        /// </summary>
        [JsonIgnore]
        public string? Password { get; set; }

        public string? Phone { get; set; }
        public string? Address { get; set; }

        public bool EmailIsVerified { get; set; }
        public bool Subscribed { get; set; }
        public bool ConfirmedAgreement { get; set; }
    }

    public class UserResetPasswordCommandResult;

    public class UserNotExistsResult;

    public class UserAuthenticationResult
    {
        public User? AuthenticatedUser { get; init; }
        public AuthenticationData? AuthenticationData { get; init; }
    }

    public class UserUpdatedResult
    {
        public User? UpdatedUser { get; init; }
    }

    public class UserCodeVerificationResult;

    public class UserRegistrationResult
    {
        public string? Email { get; init; }
    }

    public class RequestUserDeleteResult;
}
