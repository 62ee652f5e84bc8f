/*
 * Wraps page content in a common layout. It sets the browser tab title from Title, or from the
 * configured app name when Title is null. It then renders a flat, full-size, light-grey card whose
 * body depends on authorization. Authorized users see the optional Header followed by
 * ChildContent. Others see the application's configured unauthorized component, or an empty card
 * when none is configured. AuthorizeView depends on a cascading authentication state being
 * available higher in the component tree.
 */
using System;
using BlazorComponent;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using BelraNo.Dataview;
using Microsoft.AspNetCore.Components.Rendering;
using Masa.Blazor;
using Microsoft.Extensions.Options;

namespace BelraNo.Blazor.Components;

public class TalratroPage : ComponentBase
{
    [Parameter]
    public string Title { get; set; }
    [Parameter]
    public RenderFragment Header { get; set; }
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    /// <summary>
    /// Read only when Title is null, to supply the fallback title.
    /// </summary>
    [Inject]
    IOptions<AppSettingsOptions> AppSettings { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            // Example: Title "Orders" shows "Orders"; a null Title shows AppSettings.Value.AppName
            // instead.
            titleBuilder.AddContent(2, Title ?? AppSettings.Value.AppName);
        }));
        builder.CloseComponent();
        // Literal whitespace between the title element and the card; it produces no visible
        // content.
        builder.AddMarkupContent(3, "\n\n");
        builder.OpenComponent<MCard>(4);
        builder.AddComponentParameter(5, "Class", "pa-2");
        builder.AddComponentParameter(6, "Width", (StringNumber)"100%");
        builder.AddComponentParameter(7, "Height", (StringNumber)"100%");
        builder.AddComponentParameter(8, "Flat", true);
        builder.AddComponentParameter(9, "Style", "background: #fbfbfb");
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(cardBuilder =>
        {
            cardBuilder.OpenComponent<AuthorizeView>(11);
            // The authentication state passed as context is not read; the content is the same for
            // every authorized user.
            cardBuilder.AddAttribute(12, "Authorized", (RenderFragment<AuthenticationState>)(context => authorizedBuilder =>
            {
                // Header is optional, so a null Header leaves only ChildContent in the card.
                if (Header != null)
                {
                    authorizedBuilder.AddContent(13, Header);
                }
                authorizedBuilder.AddContent(14, ChildContent);
            }));
            cardBuilder.AddAttribute(15, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorizedBuilder =>
            {
                // This type is read from a static helper property; when it is null the
                // NotAuthorized branch renders nothing.
                if (ComponentTableHelper.AppUnauthorizedComponentType != null)
                {
                    notAuthorizedBuilder.OpenComponent<DynamicComponent>(16);
                    notAuthorizedBuilder.AddComponentParameter(17, "Type", ComponentTableHelper.AppUnauthorizedComponentType);
                    notAuthorizedBuilder.CloseComponent();
                }
            }));
            cardBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Empty override; all rendered output comes from parameters and injected options, so there is
    /// no setup to do here.
    /// </summary>
    protected override void OnInitialized()
    {
    }

}
