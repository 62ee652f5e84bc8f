// Plain stand-in for the app's sign-in service, which is not rebuilt here: the token is the setting
// "SignIn:Token", and a token signs in a user named by it. With no token set, nobody is signed in.
using System.Security.Claims;
using BelraNo.Authorization;
using Microsoft.Extensions.Configuration;

namespace BelraNo.SignIn;

public class SettingAuthenticationServiceProvider(IConfiguration configuration) : IAuthenticationServiceProvider
{
    public Task<string?> GetToken() => Task.FromResult(configuration["SignIn:Token"]);

    public ClaimsPrincipal? CreateClaimsPrincipalByToken(string token) =>
        new(new ClaimsIdentity([new Claim(ClaimTypes.Name, token)], "SignIn"));
}
