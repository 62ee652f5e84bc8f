/*
 * Collects Blazor component types from the app's module assemblies and this assembly into a static
 * name-to-type table, and remembers which of them are marked as the app header, layout, not-found
 * or unauthorized component. ScanComponent fills this shared state and the lookup methods only
 * read it, so they see an empty table until a scan has run. The file also declares the marker
 * attributes, a page name attribute, a dynamic route attribute and a server render mode attribute.
 */
using System.Reflection;
using BelraNo.DependencyInjection;
using Microsoft.AspNetCore.Components;

namespace Microsoft.AspNetCore.Components;
public class TalratroServerRenderModeAttribute : RenderModeAttribute
{
    public override IComponentRenderMode Mode { get; } = new Components.Web.InteractiveServerRenderMode();
}

[AttributeUsage(AttributeTargets.Class)]
public class TalratroPageNameAttribute : Attribute
{
    public TalratroPageNameAttribute(string name)
    {
        Name = name ?? throw new ArgumentNullException(nameof(name));
    }
    public string Name { get; }
}

public static class ComponentTableHelper
{
    internal static Dictionary<string, Type> ComponentTables { get; set; } = new Dictionary<string, Type>();
    internal static Type? AppHeaderComponentType { get; set; }
    internal static Type? AppLayoutComponentType { get; set; }
    internal static Type? AppNotFoundComponentType { get; set; }
    internal static Type? AppUnauthorizedComponentType { get; set; }
    internal static void ScanComponent()
    {
        // Scan order matters because later writes overwrite earlier ones: modules [A, B] are
        // scanned as B, then A, then this assembly, so a component name found in both A and B maps
        // to A's type, and this assembly wins over both.
        var modules = BelraNo.MkApp.AppModules.Reverse().ToArray();
        var assemblies = new List<Assembly>(modules.Select(module => module.GetType().Assembly))
        {
            Assembly.GetExecutingAssembly()
        };

        assemblies.ForEach(assembly =>
        {
            foreach (var t in assembly.ExportedTypes)
            {
                // Only ComponentBase-derived types without SuppressSnifferAttribute enter the
                // table; Razor's _Imports class is also skipped below.
                if (typeof(ComponentBase).IsAssignableFrom(t)
                    && t.GetCustomAttribute<SuppressSnifferAttribute>() is null)
                {

                    if (t.Name == "_Imports")
                    {
                        continue;
                    }

                    string currentComponentName = t.Name;
                    if (t.IsGenericType)
                    {
                        var typeList = t.GetGenericArguments();
                        // The generic arity suffix is cut and replaced by empty slots, so Grid`2
                        // is keyed as "Grid<,>" and callers must ask for that form.
                        currentComponentName = currentComponentName.Split("`")[0];
                        currentComponentName += "<" + string.Join(",", typeList.Select(item => "")) + ">";
                    }
                    // The indexer replaces an entry with the same name instead of throwing.
                    ComponentTables[currentComponentName] = t;

                    // If several types carry one of these markers, the last one scanned is kept.
                    var appHeaderAttribute = t.GetCustomAttribute<BlazorAppHeaderComponentAttribute>();
                    if (appHeaderAttribute != null)
                    {
                        AppHeaderComponentType = t;
                    }

                    var appLayoutAttribute = t.GetCustomAttribute<BlazorAppLayoutComponentAttribute>();
                    if (appLayoutAttribute != null)
                    {
                        AppLayoutComponentType = t;
                    }

                    var appNotFoundAttribute = t.GetCustomAttribute<BlazorAppNotFoundComponentAttribute>();
                    if (appNotFoundAttribute != null)
                    {
                        AppNotFoundComponentType = t;
                    }

                    var appUnauthorizedAttribute = t.GetCustomAttribute<BlazorAppUnauthorizedComponentAttribute>();
                    if (appUnauthorizedAttribute != null)
                    {
                        AppUnauthorizedComponentType = t;
                    }

                }
            }
        });
        Console.WriteLine($"组件表扫描完成，共扫描到{ComponentTables.Count}个组件");
    }
    public static Type? GetComponentTypeByName(string name)
    {
        // Unknown names give null rather than an exception.
        return ComponentTables.TryGetValue(name, out var type) ? type : null;
    }

    public static Dictionary<string, Type> GetComponentTables()
    {
        // Returns the live dictionary, so changes a caller makes affect later lookups.
        return ComponentTables;
    }
}


[AttributeUsage(AttributeTargets.Class)]
public sealed class BlazorAppHeaderComponentAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class BlazorAppLayoutComponentAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class BlazorAppNotFoundComponentAttribute : Attribute
{
}


[AttributeUsage(AttributeTargets.Class)]
public sealed class BlazorAppUnauthorizedComponentAttribute : Attribute
{
}


/// <summary>
///  Register a Blazor component as dynamic route.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public sealed class DynamicRouteAttribute : Attribute
{
    public DynamicRouteAttribute(string template)
    {
        Template = template ?? throw new ArgumentNullException(nameof(template));
    }

    public string Template { get; }
}
