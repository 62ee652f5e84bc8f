/*
 * Contract for registering and removing assemblies as dynamic modules, by assembly or by name, and
 * for configuring Blazor modules.
 */
using BlazorComponent;
using Microsoft.AspNetCore.Components;
using BelraNo.Blazor;
using System.Reflection;

namespace BelraNo.Blazor.MsAppClient.DynamicModule
{
    public interface IDynamicModuleServiceProvider
    {
        /// <summary>
        /// An internal interface property, so only this assembly can read or set the module
        /// manager.
        /// </summary>
        internal DynamicModuleManager ModuleManager { set; get; }
        void Register(Assembly assembly);
        void Remove(Assembly assembly);
        void Remove(string assemblyName);
        void AddBlazorModule(Action<BlazorModuleOption> action);
    }
}
