using System.Security.Claims;

namespace BelraNo.Authorization;

/// <summary>The app's sign-in service: the current token, and the user it stands for.</summary>
public interface IAuthenticationServiceProvider
{
    /// <summary>The token, empty or null when nobody is signed in.</summary>
    Task<string?> GetToken();

    ClaimsPrincipal? CreateClaimsPrincipalByToken(string token);
}
