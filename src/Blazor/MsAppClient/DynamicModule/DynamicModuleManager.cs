using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc;
using BelraNo.Blazor.MsAppClient.Extensions;

namespace BelraNo.Blazor.MsAppClient.DynamicModule
{
    /// <summary>
    /// 动态模块实现
    /// </summary>
    public class DynamicModuleManager
    {
        internal List<Assembly> ModuleAssemblys { get; set; } = new List<Assembly>();

        /// <summary>
        /// 内部方法
        /// </summary>
        /// <param name="assembly"></param>
        internal void Register(Assembly assembly)
        {
            if (!ModuleAssemblys.Contains(assembly))
            {
                ModuleAssemblys.Add(assembly);
            }
        }
        internal void Remove(Assembly assembly) { ModuleAssemblys.Remove(assembly); }

        internal void Remove(string assemblyName)
        {
            var assembly = ModuleAssemblys.Find(a => a.GetName().Name == assemblyName);
            if (assembly != null)
            {
                Remove(assembly);
            }
        }

        /// <summary>
        /// Builds and compiles one C# source with a routable subclass per map, each named after its
        /// component with the MKDPage suffix and the map's index, and carrying the Route and optional
        /// Layout attributes.
        /// </summary>
        internal static Assembly Builder(Assembly currentAssembly, List<DynamicRouteMap> routeMaps)
        {
            StringBuilder codeBuilder = new StringBuilder();
            var pageReferenceNamespace = new List<string>();
            // If the assembly has no name, the namespace falls back to the default prefix.
            var ns = $"{currentAssembly.GetName().Name ?? "BelraNo.Blazor"}.DynamicPages";
            codeBuilder.AppendLine("using BelraNo.Blazor;");
            codeBuilder.AppendLine("using BelraNo.Blazor.Components;");
            codeBuilder.AppendLine("using Microsoft.AspNetCore.Components;");

            codeBuilder.AppendLine($"namespace {ns}.Pages;");

            routeMaps.ForEach(map =>
            {
                var currType = map.RenderComponentType;
                // Namespaces are gathered so the generated source can use bare type names; two
                // components sharing a simple name in different namespaces would make that name
                // ambiguous.
                if (currType.Namespace is not null && pageReferenceNamespace.Contains(currType.Namespace) == false)
                {
                    pageReferenceNamespace.Add(currType.Namespace);
                }
                if (map.LayoutType is not null)
                {
                    if (map.LayoutType.Namespace is not null && pageReferenceNamespace.Contains(map.LayoutType.Namespace) == false)
                    {
                        pageReferenceNamespace.Add(map.LayoutType.Namespace);
                    }
                    // The layout is written by its simple name, so its namespace has to be among
                    // the usings added below.
                    codeBuilder.AppendLine($"[Layout(typeof({map.LayoutType.Name}))]");
                }
                codeBuilder.AppendLine($"[Route(\"{map.RouteTemplate}\")]");
                // The page type must be non-sealed and accessible, as the generated class inherits
                // from it.
                // The index keeps the class names apart when one component has several routes.
                codeBuilder.AppendLine($"public class {currType.Name}MKDPage{routeMaps.IndexOf(map)} : {currType.Name}");
                codeBuilder.AppendLine("{");
                codeBuilder.AppendLine("}");
                codeBuilder.AppendLine("");
            });
            // Each using is inserted at position 0, so they end up in reverse order ahead of the
            // fixed usings, which is valid C#.
            pageReferenceNamespace.ForEach(ns => codeBuilder.Insert(0, @$"using {ns};" + "\n"));
            // The referenced assemblies are loaded into the default load context so the compiler
            // can resolve the types they contain.
            var referencedAssemblies = currentAssembly.GetReferencedAssemblies().Select(assName => System.Runtime.Loader.AssemblyLoadContext.Default.LoadFromAssemblyName(assName));
            return MkApp.CompileCSharpClassCode(codeBuilder.ToString(), ns,
                new Assembly[] { currentAssembly, typeof(ControllerBase).Assembly }.Concat(referencedAssemblies).ToArray()
                );


        }
    }
}
