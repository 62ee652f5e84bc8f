/*
 * Shared fixtures for the test assembly: an empty app module, a navigation client, entity models
 * whose SqlSugar and dataview attributes drive the column, form and table tests, and
 * LibraryContext. LibraryContext builds each bUnit test's services from AddBlazorAppClient over a
 * new temporary SQLite file. Parallel runs are turned off for the whole assembly because
 * MkApp.AppModules is static and each test sets it.
 */
using System.ComponentModel.DataAnnotations;
using BelraNo.Authorization;
using BelraNo.Blazor.MsAppClient;
using BelraNo.Dataview;
using BelraNo.SignIn;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.FileProviders;
using SqlSugar;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelraNo.Blazor.Tests;

/// <summary>
/// An empty module; the tests only need MkApp.AppModules to hold one instance.
/// </summary>
public class TestStartup : IAppStartup { }

/// <summary>
/// Every navigation goes through NavigationToUrl, with page names used directly as paths and page
/// parameters ignored.
/// </summary>
public class TestClient(NavigationManager navigation) : AbsBlazorAppClient(navigation)
{
    public override void NavigationTo(string pageName, PageParams? args = null) => NavigationToUrl(pageName);
    public override void ToLoginPage() => NavigationToUrl("login");
    public override void ToHomePage() => NavigationToUrl("");
}

public enum Kind { Small, [Display(Name = "Very big")] Big }

/// <summary>
/// QueryIgnores keeps Secret out of the column list, but Secret still appears as a form item.
/// </summary>
[Dataview(Title = "Items"), QueryIgnores(Fields = [nameof(Secret)])]
public class Item : BaseEntity
{
    /// <summary>
    /// The column description becomes the "Item name" title in the column list and the table
    /// header.
    /// </summary>
    [SugarColumn(ColumnDescription = "Item name"), Required(ErrorMessage = "Name is required")] public string Name { get; set; } = "";
    [SugarColumn, Display(Name = "Size")] public int Size { get; set; }
    [SugarColumn] public Kind Kind { get; set; }
    [SugarColumn] public string Secret { get; set; } = "";
    /// <summary>
    /// An ignored SugarColumn is neither a column nor a form item.
    /// </summary>
    [SugarColumn(IsIgnore = true)] public string Ignored { get; set; } = "";
    /// <summary>
    /// A join column is listed as a table column but left out of the form.
    /// </summary>
    [JoinColumn] public string? Owner { get; set; }
}

public class Tag : BaseEntity
{
    [SugarColumn] public string Name { get; set; } = "";
}

public class Line : BaseEntity
{
    [SugarColumn] public string Text { get; set; } = "";
}

public class Order : BaseEntity
{
    [SugarColumn, DataviewFormItem(Title = "Order title", Order = 5)] public string Title { get; set; } = "";
    /// <summary>
    /// TagId is edited with a data select bound to Tag, which shows each Tag's Name.
    /// </summary>
    [SugarColumn, DataviewFormItem(ComponentType = "TalratroDataSelect<>"), BindSelectDvs(DvType = typeof(Tag), LabelFieldName = "Name")] public long TagId { get; set; }
    [Navigate, DataviewFormItem] public List<Line>? Lines { get; set; }
}

/// <summary>
/// Nodes build their tree through Children, and every node reports the same folder icon.
/// </summary>
public class Node : BaseEntity, IDataviewTree<Node>
{
    [SugarColumn] public string Label { get; set; } = "";
    public List<Node> Children { get; set; } = [];
    public string GetIcon() => "mdi-folder";
    public long GetValue() => Id;
    public string GetLabel() => Label;
    public List<Node> GetChildren() => Children;
}

/// <summary>A bUnit context whose services come from AddBlazorAppClient, over a fresh SQLite file.</summary>
public abstract class LibraryContext : BunitContext
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own folder for the
    /// database and uploads.
    /// </summary>
    protected readonly string Folder = Directory.CreateTempSubdirectory("belrano").FullName;
    protected readonly SqlSugarClient Db;
    /// <summary>
    /// Tests may change these values until IConfiguration is first resolved.
    /// </summary>
    protected readonly Dictionary<string, string?> Settings = new() { ["AppSettings:AppName"] = "Test app" };

    protected LibraryContext()
    {
        MkApp.AppModules = [new TestStartup()];
        Db = new SqlSugarClient(new ConnectionConfig { ConnectionString = $"Data Source={Folder}/test.db", DbType = DbType.Sqlite });
        // Node has no table because the tree test passes its items directly.
        Db.CodeFirst.InitTables(typeof(Item), typeof(Tag), typeof(Line), typeof(Order));
        Services.AddSingleton<ISqlSugarClient>(Db);
        // The factory only builds the configuration on first resolve, which lets Settings changes
        // made earlier in a test take effect.
        Services.AddSingleton<IConfiguration>(_ => new ConfigurationBuilder().AddInMemoryCollection(Settings).Build());
        // One environment object serves both interfaces, so both report Folder as the content
        // root.
        var environment = new TestEnvironment { ContentRootPath = Folder };
        Services.AddSingleton<IHostEnvironment>(environment);
        Services.AddSingleton<IWebHostEnvironment>(environment);
        Services.AddScoped<IAuthenticationServiceProvider, SettingAuthenticationServiceProvider>();
        // The app's registrations, less the services that bUnit stands in for (navigation, JS interop);
        // the app's authorization and cascading values replace bUnit's placeholders.
        var app = new ServiceCollection();
        app.AddBlazorAppClient<TestClient>();
        // ToList makes every choice against bUnit's services before anything is added, so an app
        // type registered more than once is copied each time.
        foreach (var service in app.Where(d => d.ServiceType.Namespace!.Contains("Authorization") || d.ServiceType.Name == "ICascadingValueSupplier"
            || !Services.Any(own => own.ServiceType == d.ServiceType)).ToList())
            Services.Add(service);
        // In loose mode, JS calls that were not set up return default values instead of failing
        // the render.
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    protected void Seed(int count)
    {
        // Inserts "Item 1" to "Item n" with Size equal to i, one at a time, waiting for each
        // insert to finish.
        for (var i = 1; i <= count; i++)
            Db.Insertable(new Item { Name = "Item " + i, Size = i }).ExecuteCommandAsync().Wait();
    }

    /// <summary>
    /// Blocks on the query so that tests can check the stored rows synchronously.
    /// </summary>
    protected List<Item> AllItems() => Db.Queryable<Item>().ToListAsync().Result;

    /// <summary>
    /// Waits for the assertion, then for the render that met it to end: a load that lands from another thread
    /// holds the renderer's dispatcher until its render is done, and bUnit's Click and Change queue behind it
    /// and return before their handler has run.
    /// </summary>
    protected static void WaitFor<T>(IRenderedComponent<T> cut, Action assertion) where T : IComponent
    {
        cut.WaitForAssertion(assertion);
        cut.InvokeAsync(() => { }).Wait();
    }
}

/// <summary>
/// A fixed environment with empty file providers; LibraryContext sets only the content root.
/// </summary>
public class TestEnvironment : IWebHostEnvironment
{
    public string ApplicationName { get; set; } = "Tests";
    public IFileProvider ContentRootFileProvider { get; set; } = new NullFileProvider();
    public string ContentRootPath { get; set; } = "";
    public string EnvironmentName { get; set; } = "Production";
    public string WebRootPath { get; set; } = "";
    public IFileProvider WebRootFileProvider { get; set; } = new NullFileProvider();
}
