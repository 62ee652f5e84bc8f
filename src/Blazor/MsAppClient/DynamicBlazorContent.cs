/*
 * Supplies three pieces of the host page: BlazorAppContent routes the app, BlazorAppHead writes
 * the base element and stylesheets, and BlazorAppScript writes the script tags. BlazorAppContent
 * cascades the injected IBlazorAppClient and the RouteData, and lets a Router resolve pages from
 * the entry assembly plus the assemblies held by DynamicModuleManager. Layout, not-authorized and
 * not-found content come from the types in ComponentTableHelper, read on each render. After the
 * first render it asks JavaScript for a client id and stores it on the shared client.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BlazorComponent;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using BelraNo.Blazor.Data;
using BelraNo.DependencyInjection;
using BelraNo.Extensions;
using System.Reflection;
using BelraNo.Blazor.MsAppClient.DynamicModule;
using BelraNo.Blazor.Components;
namespace BelraNo.Blazor.MsAppClient
{

    [SuppressSniffer]
    public class BlazorAppContent : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<CascadingValue<IBlazorAppClient>>(0);
            // The cascaded object is the injected client itself, so descendants share the same
            // instance whose ClientId OnAfterRenderAsync fills in later.
            __builder.AddComponentParameter(1, "Value", (object)BlazorAppClient);
            __builder.AddComponentParameter(2, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Routing.Router>(3);
                __builder2.AddComponentParameter(4, "AppAssembly", (object)RuntimeHelpers.TypeCheck<Assembly>(EntryAssembly));
                // ModuleAssemblys also holds the assemblies compiled by
                // DynamicModuleManager.Builder, whose generated classes carry the Route attributes
                // of the dynamic pages.
                __builder2.AddComponentParameter(5, "AdditionalAssemblies", (object)RuntimeHelpers.TypeCheck<IEnumerable<Assembly>>(DynamicModuleManager.ModuleAssemblys));
                __builder2.AddAttribute(6, "Found", (RenderFragment<RouteData>)((RouteData routeData) => 
                __builder3 => {
                    __builder3.OpenComponent<CascadingValue<RouteData>>(7);
                    __builder3.AddComponentParameter(8, "Value", ((object)routeData));
                    __builder3.AddComponentParameter(9, "ChildContent", (RenderFragment)((__builder4) =>
                    {
                        __builder4.OpenComponent<Microsoft.AspNetCore.Components.Authorization.AuthorizeRouteView>(10);
                        __builder4.AddComponentParameter(11, "RouteData", (Object)RuntimeHelpers.TypeCheck<RouteData>(routeData));
                        // RouteView applies a page's own Layout attribute when it has one, as
                        // generated dynamic pages may, and uses this default layout otherwise.
                        __builder4.AddComponentParameter(12, "DefaultLayout", (Object)RuntimeHelpers.TypeCheck<Type>(ComponentTableHelper.AppLayoutComponentType));
                        __builder4.AddAttribute(13, "NotAuthorized", (RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((Microsoft.AspNetCore.Components.Authorization.AuthenticationState context) =>
                        __builder5 => {
                            // With no unauthorized component type set, an unauthorized visit
                            // renders empty content.
                            if (ComponentTableHelper.AppUnauthorizedComponentType != null)
                            {
                                __builder5.OpenComponent<DynamicComponent>(14);
                                __builder5.AddComponentParameter(15, "Type", (Object)RuntimeHelpers.TypeCheck<Type>(ComponentTableHelper.AppUnauthorizedComponentType));
                                __builder5.CloseComponent();
                            }
                    }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.AddAttribute(16, "NotFound", (RenderFragment)((__builder3) =>
                {
                    __builder3.OpenComponent<Microsoft.AspNetCore.Components.LayoutView>(17);
                    // Unmatched URLs get the same app layout, which wraps the not-found component
                    // when one is set and nothing otherwise.
                    __builder3.AddComponentParameter(18, "Layout", (Object)RuntimeHelpers.TypeCheck<Type>(ComponentTableHelper.AppLayoutComponentType));
                    __builder3.AddAttribute(19, "ChildContent", (RenderFragment)((__builder4) =>
                    {
                        if (ComponentTableHelper.AppNotFoundComponentType != null)
                        {
                            __builder4.OpenComponent<DynamicComponent>(20);
                            __builder4.AddComponentParameter(21, "Type", (Object)RuntimeHelpers.TypeCheck<Type>(ComponentTableHelper.AppNotFoundComponentType));
                            __builder4.CloseComponent();
                        }
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }

        [Inject] private DynamicModuleManager DynamicModuleManager { get; set; }

        [Inject] private IBlazorAppClient BlazorAppClient { get; set; }

        [Inject] private IJSRuntime JS { get; set; }
        Assembly EntryAssembly = Assembly.GetEntryAssembly();
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // JavaScript interop is only available after rendering, hence the first-render
                // guard. The id is fetched once per component instance and nothing calls
                // StateHasChanged afterwards, so content that has already rendered does not change
                // because of it. A JavaScript failure surfaces as an exception from this method.
                BlazorAppClient.ClientId = await JS.InvokeAsync<string>("MkCreaeFingerPrintId");
            }
        }
    }

    [SuppressSniffer]
    public class BlazorAppHead : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "base");
            // The trailing slash is added before the path goes through ToWebAccessPath. The
            // browser then resolves the relative _content links below against this base.
            __builder.AddAttribute(1, "href", ((BlazorAppClient.BasePath + "/")).ToWebAccessPath());
            __builder.CloseElement();
            __builder.AddMarkupContent(2, "\n<link href=\"_content/Masa.Blazor/css/masa-blazor.min.css\" rel=\"stylesheet\">\n<link rel=\"stylesheet\" href=\"_content/BelraNo.Blazor/assets/css/materialdesign/v7.1.96/css/materialdesignicons.min.css\">\n<link rel=\"stylesheet\" href=\"_content/BelraNo.Blazor/assets/css/mk-css-helper.css\">\n<link rel=\"stylesheet\" href=\"_content/BelraNo.Blazor/assets/css/mk-app.css\">");
        }

        [Inject] IBlazorAppClient BlazorAppClient { get; set; }
    }

    [SuppressSniffer]
    public class BlazorAppScript : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The axios script tag is emitted only when the static AxiosScript is non-empty, and
            // it comes ahead of the fixed scripts.
            if (!string.IsNullOrEmpty(AxiosServiceCollctionExtensions.AxiosScript))
            {
                __builder.OpenElement(0, "script");
                __builder.AddAttribute(1, "src", (AxiosServiceCollctionExtensions.AxiosScript));
                __builder.CloseElement();
            }
            // These classic scripts run in the listed order, so fp.min.js runs before the Blazor
            // runtime script.
            __builder.AddMarkupContent(2, "<script src=\"_content/BelraNo.Blazor/assets/js/fp.min.js\"></script>\n<script src=\"_framework/blazor.web.js\"></script>\n<script src=\"_content/BlazorComponent/js/blazor-component.js\"></script>");
        }
    }
}
