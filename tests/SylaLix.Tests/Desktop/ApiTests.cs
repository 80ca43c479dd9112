/*
 * Checks how API responses are read: an envelope parsed from camelCase JSON and turned into a
 * typed result, and a sign-in followed by a token refresh made through a Refit client against
 * TestClient's local API. GetDataOrErrorCode returns an empty string on success and an error text
 * otherwise, handing back the data and its count through out parameters.
 */
using System.Text.Json;
using Refit;
using SylaLix.Desktop.Core.Extensions;
using SylaLix.Desktop.Core.Services.Api;
using SylaLix.Shared.PublicApi.Auth;
using SylaLix.Shared.PublicApi.User;
using SylaLix.Shared.Utils.Api;

namespace SylaLix.Tests.Desktop;

public class ApiTests
{
    [Fact]
    public void Envelope_GivesTheDataAndItsCountOrTheError()
    {
        var response = JsonSerializer.Deserialize<ApiResponse>(
            """{"status":0,"count":2,"data":{"firstName":"Ann","email":"ann@example.com"}}""",
            new JsonSerializerOptions(JsonSerializerDefaults.Web))!;

        // The count comes from the envelope's count field, here 2, not from the data, which is a
        // single user.
        Assert.Equal("", response.ToDataResult<User>().GetDataOrErrorCode(out var user, out var count));
        Assert.Equal(("Ann", "ann@example.com", 2), (user!.FirstName, user.Email, count));

        // A nonzero status, 4 here, gives the error text ending in that number, with null data and
        // a zero count.
        var error = new ApiResponse { Status = 4 }.ToDataResult<User>().GetDataOrErrorCode(out var none, out var noCount);
        Assert.Equal("Error while retrieving data from the remote server: 4.", error);
        Assert.Equal((null, 0), (none, noCount));
    }

    [Fact]
    public async Task SignIn_ThenRefreshTheTokens()
    {
        using var client = new TestClient();
        // Refit builds the IAuthApi implementation over an HttpClient aimed at the local server's
        // base address.
        var api = RestService.For<IAuthApi>(new HttpClient { BaseAddress = new Uri(client.Api.BaseAddress) });

        var signIn = await api.LoginByEmailAsync<ApiResponse>(new AuthenticationRequest { Email = "ann@example.com", Password = "secret" });
        Assert.Equal("", signIn.ToDataResult<UserAuthenticationResult>().GetDataOrErrorCode(out var result, out _));
        Assert.Equal("ann@example.com", result!.AuthenticatedUser!.Email);

        var tokens = result.AuthenticationData!;
        // The refresh sends the refresh token in the body and the access token as a separate
        // argument; the new access token must differ from the old one.
        var refresh = await api.RefreshTokenAsync<ApiResponse>(new RefreshAuthRequest { RefreshToken = tokens.RefreshToken }, tokens.AccessToken!);
        Assert.Equal("", refresh.ToDataResult<AuthenticationData>().GetDataOrErrorCode(out var refreshed, out _));
        Assert.NotEqual(tokens.AccessToken, refreshed!.AccessToken);
        Assert.NotEmpty(refreshed.RefreshToken!);
    }
}
