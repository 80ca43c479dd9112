/*
 * Declares the Refit endpoints for email login and token refresh.
 */
namespace SylaLix.Desktop.Core.Services.Api;

using SylaLix.Shared.PublicApi.Auth;
using Refit;

public interface IAuthApi
{
    [Post("/users/auth/email")]
    Task<TResult> LoginByEmailAsync<TResult>([Body]
        AuthenticationRequest request);

    /// <summary>
    /// The current token goes in the Authorization header with the Bearer scheme, and the refresh
    /// payload goes in the body.
    /// </summary>
    [Post("/users/refresh")]
    Task<TResult> RefreshTokenAsync<TResult>([Body]
        RefreshAuthRequest request, [Authorize(scheme: "Bearer")] string authToken);
}
