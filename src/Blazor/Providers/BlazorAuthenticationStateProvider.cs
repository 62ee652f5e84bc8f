/*
 * Supplies Blazor's authentication state from a token held by the injected authentication service.
 * A non-empty token that yields a principal gives that user; every other case gives an anonymous
 * user.
 */
using BelraNo.Authorization;
using BelraNo.Extensions;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Options;
using System.Security.Claims;
using System.Threading.Tasks;
using BelraNo.Blazor.MsAppClient;
using BelraNo.Blazor;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;

namespace BelraNo.Blazor.Providers;

public class BlazorAuthenticationStateProvider(IAuthenticationServiceProvider authenticationServiceProvider) : AuthenticationStateProvider
{

    IAuthenticationServiceProvider AuthenticationServiceProvider { get; set; } = authenticationServiceProvider;



    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        var token = await AuthenticationServiceProvider.GetToken();
        if (!string.IsNullOrEmpty(token))
        {
            var user = AuthenticationServiceProvider.CreateClaimsPrincipalByToken(token);
            if (user != null)
            {
                return new AuthenticationState(user);
            }
        }
        // An identity with no authentication type counts as unauthenticated, so authorization
        // checks treat this user as signed out.
        var anonymous = new ClaimsPrincipal(new ClaimsIdentity());
        return new AuthenticationState(anonymous);

    }

   

}
