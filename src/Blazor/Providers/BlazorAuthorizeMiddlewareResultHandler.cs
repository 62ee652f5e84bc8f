/*
 * Requests for Razor component endpoints pass the authorization middleware whatever its result,
 * which leaves authorization of those pages to the components. All other requests get the
 * framework's default challenge or forbid handling.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Authorization.Policy;
using Microsoft.AspNetCore.Http;

namespace BelraNo.Blazor.Providers;

public class BlazorAuthorizeMiddlewareResultHandler : IAuthorizationMiddlewareResultHandler
{
    private readonly AuthorizationMiddlewareResultHandler DefaultHandler = new AuthorizationMiddlewareResultHandler();

    public async Task HandleAsync(RequestDelegate next, HttpContext context, AuthorizationPolicy policy, PolicyAuthorizationResult authorizeResult)
    {
        var metaData= context.GetMetadata<Microsoft.AspNetCore.Components.Endpoints.RootComponentMetadata>();
      
        if (metaData!=null)
        {
             await next(context);
        }
        else
        {
             await DefaultHandler.HandleAsync(next, context, policy, authorizeResult);
        }

    }


}
