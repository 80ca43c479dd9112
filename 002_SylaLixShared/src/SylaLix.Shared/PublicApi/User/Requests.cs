/*
 * Request bodies for user registration, profile update, code verification and password reset.
 * Their DataAnnotations marks are checked only when a validator runs, not when an object is built
 * or deserialized.
 */
using System.Text.Json.Serialization;

using SylaLix.Shared.PublicApi.Auth;
using SylaLix.Shared.PublicApi.Base;

using System.ComponentModel.DataAnnotations;

namespace SylaLix.Shared.PublicApi.User
{
    public class RegisterUserRequest
    {
        /// <summary>
        /// AllowEmptyStrings = false rejects null, empty and whitespace-only values alike.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        public string? FirstName { get; init; }

        [Required(AllowEmptyStrings = false)]
        public string? LastName { get; init; }

        [Required(AllowEmptyStrings = false)]
        [EmailAddress]
        public string? Email { get; init; }

        /// <summary>
        /// Optional here: [Phone] accepts null, so only a supplied number is format-checked.
        /// </summary>
        [Phone]
        public string? Phone { get; init; }

        public bool Subscribed { get; init; }
        public bool ConfirmedAgreement { get; init; }
    }

    /// <summary>
    /// Inherits every field and validation rule of RegisterUserRequest unchanged.
    /// </summary>
    public class UpdateUserRequest : RegisterUserRequest;

    public class VerifyUserCodeRequest
    {
        /// <summary>
        /// Plain [Required] already defaults to AllowEmptyStrings = false, so it rejects blank
        /// strings the same as the explicit form.
        /// </summary>
        [Required]
        [EmailAddress]
        public string? Email { get; init; }

        /// <summary>
        /// No attribute, so a null or empty code passes validation.
        /// </summary>
        public string? VerificationCode { get; init; }
    }

    public class ResetUserPasswordCommandRequest
    {
        [Required]
        [EmailAddress]
        public string? Email { get; init; }
    }

    public class UserPasswordRequest
    {
        [Required]
        [EmailAddress]
        public string? Email { get; init; }

        [Required(AllowEmptyStrings = false)]
        public string? PasswordRecoveryToken { get; init; }

        [Required(AllowEmptyStrings = false)]
        public string? Password { get; init; }
    }

    public class UserPhoneRequest
    {
        [Required(AllowEmptyStrings = false)]
        public string? FirstName { get; init; }

        [Required(AllowEmptyStrings = false)]
        public string? LastName { get; init; }

        [Required(AllowEmptyStrings = false)]
        [EmailAddress]
        public string? Email { get; init; }

        /// <summary>
        /// Unlike RegisterUserRequest, a phone number is mandatory here.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [Phone]
        public string? Phone { get; init; }

        public bool Subscribed { get; init; }
        public bool ConfirmedAgreement { get; init; }
    }

    public class UserSupportRequest
    {
        public string? Name { get; init; }
        public string? PhoneNumber { get; init; }
    }
}
