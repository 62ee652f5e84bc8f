/*
 * Wires dynamic Blazor modules into the app. AddBlazorDynamicModule registers DynamicModuleManager
 * and the provider as singletons, and UseBlazorDynamicModule then hands each non-startup module's
 * assembly to the manager. AddDynamicBlazorModule builds a route table, lets the caller change it,
 * and compiles it into a new assembly of routable pages that is registered the same way. The
 * manager's assembly list is what the app's Router reads as additional assemblies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Masa.Blazor;
using BelraNo.Blazor.MsAppClient.Extensions;
using BelraNo.Extensions;

namespace BelraNo.Blazor.MsAppClient.DynamicModule
{
    public static class DynamicModuleServiceCollectionExtensions
    {
        internal static void AddBlazorDynamicModule(this Microsoft.Extensions.DependencyInjection.IServiceCollection services)
        {
            services.AddSingleton<DynamicModuleManager>();
            services.AddSingleton<IDynamicModuleServiceProvider, BasicClientDynamicModuleServiceProvider>();
        }

        internal static void UseBlazorDynamicModule(this Microsoft.AspNetCore.Builder.IApplicationBuilder app)
        {
            var service = app.ApplicationServices.GetRequiredService<IDynamicModuleServiceProvider>();
            //初始化模块
            foreach (var module in MkApp.AppModules)
            {
                // Modules implementing IAppStartup are skipped, so their assemblies are not added.
                if (module is IAppStartup)
                {
                    continue;
                }
                service?.Register(module.GetType().Assembly);
            }
        }

        public static void AddDynamicBlazorModule(this IApplicationBuilder app, Action<BlazorModuleOption> action = null)
        {
            var service = app.ApplicationServices.GetService<IDynamicModuleServiceProvider>();
            // GetService returns null when AddBlazorDynamicModule was not called, and then no
            // pages are built.
            if (service == null) return;
            service.AddBlazorModule(action);
        }
    }

    /// <summary>
    /// BlazonWasm动态模块服务实现
    /// </summary>
    class BasicClientDynamicModuleServiceProvider : IDynamicModuleServiceProvider
    {
        public DynamicModuleManager ModuleManager { get; set; }
        public BasicClientDynamicModuleServiceProvider(DynamicModuleManager manager)
        {
            ModuleManager = manager;
        }

        public void Register(Assembly assembly)
        {
            ModuleManager.Register(assembly);
        }

        public void Remove(Assembly assembly)
        {
            ModuleManager.Remove(assembly);
        }

        public void Remove(String assemblyName)
        {
            ModuleManager.Remove(assemblyName);
        }

        public void AddBlazorModule(Action<BlazorModuleOption> action)
        {
            // GetExecutingAssembly yields the assembly that contains this class, not the caller's.
            // Only its exported types marked with DynamicRouteAttribute seed the table.
            var executingAssembly = Assembly.GetExecutingAssembly();
            var currentType = executingAssembly.ExportedTypes.Where(t => t.IsDefined(typeof(DynamicRouteAttribute), true));
            var routeMaps = currentType.Select(t => new DynamicRouteMap { RouteTemplate = t.GetCustomAttribute<DynamicRouteAttribute>().Template, RenderComponentType = t }).ToList();
            var option = new BlazorModuleOption(routeMaps);
            action?.Invoke(option);
            // An empty table compiles and registers nothing.
            if (option.RouteTable.Any())
            {
                foreach (var route in option.RouteTable)
                {
                    // A route keeps its own layout and falls back to the option's. With BaseUrl
                    // "admin" and template "users", the joined text is "admin/users"; with the
                    // default empty BaseUrl it is "/users", before ToWebAccessPath is applied.
                    route.LayoutType ??= option.LayoutType;
                    route.RouteTemplate = (option.BaseUrl + "/" + route.RouteTemplate).ToWebAccessPath();
                }
                Register(DynamicModuleManager.Builder(executingAssembly, option.RouteTable.ToList()));
            }
        }
    }
}
