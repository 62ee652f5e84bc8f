/*
 * Registers and wires up the Blazor Server front end in two steps that must run in order:
 * AddBlazorAppClient at service registration, then UseBlazorAppClient on the built pipeline.
 * Registration scans components, and UseBlazorAppClient later reads that scan to turn named routes
 * into pages. It also resolves the dynamic-module manager that registration added, stores the path
 * base globally and mounts the Razor component endpoints under it.
 */
using BelraNo.Extensions;
using Microsoft.AspNetCore.StaticFiles;
using SqlSugar;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;
using BlazorComponent;
using Masa.Blazor;
using BelraNo.Blazor.Data;
using BelraNo.Blazor.MsAppClient;
using BelraNo.Blazor.MsAppClient.DynamicModule;
using BelraNo.Blazor.Providers;
using Microsoft.AspNetCore.Components;
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Blazor;


public static class BlazorAppServiceCollectionExtensions
{
    public static void AddBlazorAppClient<T>(this IServiceCollection services)where T:class,IBlazorAppClient
    {

   

        // Detailed circuit errors are sent to the browser only in development.
        services.AddRazorComponents(options => options.DetailedErrors = MkApp.IsDevelopment())
    .AddInteractiveServerComponents()
    .AddHubOptions(options =>
    {
        // A circuit is closed only after 120 seconds pass with no message from the client.
        options.ClientTimeoutInterval = TimeSpan.FromSeconds(120);
        options.HandshakeTimeout = TimeSpan.FromSeconds(30);       // 握手超时
    });

        // The scan must run before UseBlazorAppClient reads the component table to map route names
        // to component types.
        ComponentTableHelper.ScanComponent();
        services.AddBlazorDynamicModule();

        services.AddMasaBlazor(options =>
        {
            options.Locale = new Locale(
             "zh-CN",
                "en-US"
                );
            options.ConfigureTheme(theme =>
            {
                theme.Themes.Light.Primary = "#673ab7";
            });
        }).AddI18nForServer("wwwroot/i18n");

        services.AddHttpClient();
        services.AddAxiosService();
        services.AddCascadingAuthenticationState();
        // Registered as scoped, so each circuit gets its own authentication state provider.
        services.AddScoped<AuthenticationStateProvider, BlazorAuthenticationStateProvider>();
        // Replaces the default authorization result handler for the whole app, so component page
        // requests can pass through it.
        services.AddSingleton<IAuthorizationMiddlewareResultHandler, BlazorAuthorizeMiddlewareResultHandler>();

        // Components that inject IBlazorAppClient receive the caller-supplied type T.
        services.AddScoped<IBlazorAppClient, T>();
        services.AddAuthorization();
        // Bound from the AppSettings configuration section; AxiosService reads its header names
        // from these options.
        services.AddOptions<AppSettingsOptions>().BindConfiguration("AppSettings");
        services.AddScoped(typeof(BelraNo.Database.IDataServiceProvider<>), typeof(BelraNo.Database.SqlSugarDataServiceProvider<>));
        services.AddScoped<BelraNo.Supports.IStorageProvider, BelraNo.Supports.LocalStorageProvider>();
    }

    public static void UseBlazorAppClient<AppComponent>(this IApplicationBuilder app, string basePath, List<RouteNode> routes)
    {
        app.UseBlazorDynamicModule();
        // Maps each page name to its component type, using the scanned components that carry
        // TalratroPageNameAttribute. ToDictionary throws if two components share a page name.
        var components = ComponentTableHelper.GetComponentTables().Values.Where(item => item.HasAttribute<TalratroPageNameAttribute>(true)).ToDictionary(item => item.GetCustomAttribute<TalratroPageNameAttribute>(true).Name, item => item);
        var blazorDynamicModuleManager = app.ApplicationServices.GetRequiredService<DynamicModuleManager>();
        // A null or empty basePath is stored as "/" so that AbsBlazorAppClient.BasePath always has
        // a value.
        BlazorAppHelper.BasePath = string.IsNullOrEmpty(basePath) ? "/" : basePath;
        app.AddDynamicBlazorModule(mp =>
        {
            routes.ForEach(route =>
            {
                // A route whose name matches no component, or whose Route is empty, is skipped
                // without an error.
                var componentType = components.TryGetValue(route.Name, out var _type) ? _type : null;
                if (!string.IsNullOrEmpty(route.Route) && componentType != null)
                {
                    mp.AddBlazorPage(route.Route, componentType);
                }
            });
        });

        // At the root, the branch is mapped on an empty path, so it handles every request.
        // Otherwise only requests under the base path enter it.
        app.Map(BlazorAppHelper.BasePath.Trim() == "/" ? "" : BlazorAppHelper.BasePath, subapp =>
        {
            subapp.UsePathBase(BlazorAppHelper.BasePath);

            subapp.UseStaticFiles();

            // Order matters here: routing must come before antiforgery and authorization, and
            // those must come before the endpoints.
            subapp.UseRouting();

            subapp.UseAntiforgery();

            subapp.UseAuthorization();

            subapp.UseEndpoints(endpoints =>
            {
                // Module assemblies are added so that their routable components can be reached.
                // The list is copied to an array when the endpoints are built.
                endpoints.MapRazorComponents<AppComponent>()
                     .AddInteractiveServerRenderMode()
                     .AddAdditionalAssemblies(blazorDynamicModuleManager.ModuleAssemblys.ToArray());
            });
        });
    }
}
