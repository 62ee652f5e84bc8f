using System.Reflection;
using System.Runtime.Loader;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace BelraNo;

/// <summary>
/// The app's process-wide state: its module objects and its environment, and the compiler of run-time pages.
/// </summary>
public static class MkApp
{
    /// <summary>The app's module objects; set by the app before AddBlazorAppClient.</summary>
    public static IEnumerable<object> AppModules { get; set; } = [];

    /// <summary>Whether the host environment is Development.</summary>
    public static bool IsDevelopment() =>
        (Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") ?? Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT")) == "Development";

    /// <summary>
    /// Compiles C# source against the given assemblies and those loaded in the app, loads the result and returns
    /// it; a compile error throws with its diagnostics.
    /// </summary>
    public static Assembly CompileCSharpClassCode(string code, string assemblyName, Assembly[] references)
    {
        var metadata = references.Concat(AppDomain.CurrentDomain.GetAssemblies())
            .Where(assembly => !assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location))
            .Select(assembly => assembly.Location)
            .Distinct()
            .Select(location => MetadataReference.CreateFromFile(location));
        var compilation = CSharpCompilation.Create(assemblyName, [CSharpSyntaxTree.ParseText(code)], metadata,
            new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
        using var stream = new MemoryStream();
        var result = compilation.Emit(stream);
        if (!result.Success)
        {
            throw new InvalidOperationException("Compiling " + assemblyName + " failed:\n" +
                string.Join("\n", result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error)));
        }
        stream.Position = 0;
        return new AssemblyLoadContext(assemblyName).LoadFromStream(stream);
    }
}

/// <summary>Marks the app's startup module, which is not registered as a page module.</summary>
public interface IAppStartup
{
}

/// <summary>The app's settings, bound from the configuration section "AppSettings".</summary>
public class AppSettingsOptions
{
    public string AppName { get; set; } = "BelraNo";
    public string RequestClientIdAttrName { get; set; } = "X-Client-Id";
    public string RequestSignAttrName { get; set; } = "X-Sign";
    public string RequestDateTimeAttrName { get; set; } = "X-Timestamp";

    /// <summary>The secret that request signs are computed with; a random one unless the app sets it.</summary>
    public string RequestSignSecret { get; set; } = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32));
}
