/*
 * Tests the library two ways: HostTests starts a real WebApplication on an in-memory test server
 * and checks the HTML it returns for a path, while AppComponentTests renders the library's
 * components in bUnit over the services that LibraryContext builds. GetAsync builds, seeds and
 * starts a new app for each request, so each call gets its own SQLite file and its own sign-in
 * token. The component tests share nothing between facts, because each test gets a new
 * LibraryContext with its own temporary folder and database.
 */
using BelraNo.Authorization;
using BelraNo.Blazor.Data;
using BelraNo.Blazor.MsAppClient;
using BelraNo.Blazor.MsAppClient.DynamicModule;
using BelraNo.Blazor.Components;
using BelraNo.SignIn;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using Xunit;

namespace BelraNo.Blazor.Tests;

/// <summary>An app hosted as the example hosts it, answering through a test server.</summary>
public class HostTests
{
    /// <summary>
    /// Builds a separate host for each call, so two calls in one test can use different tokens
    /// without sharing state. The host only sees the seeded row, the two named routes and whatever
    /// token the caller passes in.
    /// </summary>
    private static async Task<string> GetAsync(string path, string? token = null)
    {
        // This static module list is shared by every test, which is why the assembly-level
        // CollectionBehavior in TestModel.cs turns off parallel test runs.
        MkApp.AppModules = [new TestStartup()];
        var folder = Directory.CreateTempSubdirectory("belrano").FullName;
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = folder });
        builder.WebHost.UseTestServer();
        // A null token leaves the key unset, so the request is anonymous; the secret-page test
        // shows that any non-null value here lets the protected content render.
        builder.Configuration["SignIn:Token"] = token;
        // The database file sits in the new temporary folder, and the row is inserted before the
        // app is built, so the items page has exactly one record to list.
        var db = new SqlSugarClient(new ConnectionConfig { ConnectionString = $"Data Source={folder}/host.db", DbType = DbType.Sqlite });
        db.CodeFirst.InitTables<Item>();
        await db.Insertable(new Item { Name = "Hosted item" }).ExecuteCommandAsync();
        builder.Services.AddSingleton<ISqlSugarClient>(db);
        builder.Services.AddScoped<IAuthenticationServiceProvider, SettingAuthenticationServiceProvider>();
        builder.Services.AddBlazorAppClient<TestClient>();
        await using var app = builder.Build();
        // Maps the app at base "/" with two named routes. The requested paths "/items" and
        // "/secret" must match these Route values, and the "/" base appears in the page as the
        // base href.
        app.UseBlazorAppClient<TestApp>("/", [new RouteNode { Name = "items", Route = "/items" }, new RouteNode { Name = "secret", Route = "/secret" }]);
        await app.StartAsync();
        var response = await app.GetTestClient().GetAsync(path);
        // Every request must succeed, so an anonymous request for "/secret" has to render the
        // unauthorized view with a success status rather than fail.
        Assert.True(response.IsSuccessStatusCode, $"{path} answered {response.StatusCode}");
        return await response.Content.ReadAsStringAsync();
    }

    [Fact]
    public async Task NamedPageIsServedInTheLayoutUnderTheHeader()
    {
        var html = await GetAsync("/items");
        Assert.Contains("<base href=\"/\"", html);
        Assert.Matches("class=\"test-layout\"><header class=\"test-header\">Header</header>.*Hosted item", html);
        Assert.Contains("_content/BelraNo.Blazor/assets/js/fp.min.js", html);
    }

    [Fact]
    public async Task AuthorizedPageShowsTheUnauthorizedViewUntilATokenIsSet()
    {
        var anonymous = await GetAsync("/secret");
        Assert.Contains("Please sign in", anonymous);
        Assert.DoesNotContain("Secret page", anonymous);
        // The second call builds a new app with "alice" in configuration, and the same path now
        // shows the protected page.
        Assert.Contains("Secret page", await GetAsync("/secret", "alice"));
    }
}

/// <summary>The frame components, the page frame, the client fingerprint, navigation and run-time modules, through the
/// library's components in bUnit.</summary>
public class AppComponentTests : LibraryContext
{
    [Fact]
    public void UnknownPathShowsTheNotFoundComponentInTheLayout()
    {
        Services.GetRequiredService<NavigationManager>().NavigateTo("nowhere");
        var cut = Render<BlazorAppContent>();
        Assert.Matches("test-layout.*test-header.*test-not-found", cut.Markup);
    }

    [Fact]
    public void ModulePagesAreRoutedUntilTheModuleIsRemoved()
    {
        var modules = Services.GetRequiredService<IDynamicModuleServiceProvider>();
        // Registers one module under base URL "mod" with two pages, so "mod/extra" and "mod/more"
        // both resolve to ExtraPage.
        modules.AddBlazorModule(option => { option.BaseUrl = "mod"; option.AddBlazorPage<ExtraPage>("extra").AddBlazorPage<ExtraPage>("more"); });
        Services.GetRequiredService<NavigationManager>().NavigateTo("mod/extra");
        Assert.Contains("Extra page", Render<BlazorAppContent>().Markup);
        Services.GetRequiredService<NavigationManager>().NavigateTo("mod/more");
        Assert.Contains("Extra page", Render<BlazorAppContent>().Markup);

        // The module is removed by the name "BelraNo.Blazor.DynamicPages", not by its base URL.
        // After removal the current "mod/more" path has no route and falls through to the
        // not-found component.
        modules.Remove("BelraNo.Blazor.DynamicPages");
        Assert.Contains("test-not-found", Render<BlazorAppContent>().Markup);
    }

    [Fact]
    public void ClientIdIsTheBrowserFingerprintAfterTheFirstRender()
    {
        // The interop identifier is set up exactly as the library calls it. The value it returns
        // only becomes ClientId once the first render has run.
        JSInterop.Setup<string>("MkCreaeFingerPrintId").SetResult("fp-42");
        Render<BlazorAppContent>();
        Assert.Equal("fp-42", Services.GetRequiredService<IBlazorAppClient>().ClientId);
    }

    [Fact]
    public void NavigationToUrlGoesToTheWebAccessPathUnderTheBase()
    {
        var client = Services.GetRequiredService<IBlazorAppClient>();
        client.NavigationToUrl("admin\\\\users//1");
        Assert.Equal("http://localhost/admin/users/1", Services.GetRequiredService<NavigationManager>().Uri);
        // A trailing slash is kept as given.
        client.NavigationToUrl("reports/");
        Assert.Equal("http://localhost/reports/", Services.GetRequiredService<NavigationManager>().Uri);
    }

    /// <summary>
    /// HeadOutlet is rendered next to the page so that the page's title ends up in the markup.
    /// Title and ChildContent are passed by name as TalratroPage parameters.
    /// </summary>
    private IRenderedComponent<IComponent> RenderPage(string? title) => Render(builder =>
    {
        builder.OpenComponent<HeadOutlet>(0);
        builder.CloseComponent();
        builder.OpenComponent<TalratroPage>(1);
        builder.AddComponentParameter(2, "Title", title);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(4, "<p class=\"content\">Content</p>")));
        builder.CloseComponent();
    });

    [Fact]
    public void PageShowsItsContentToASignedInUserWithTheAppNameAsTitle()
    {
        // Settings is only read when IConfiguration is first resolved, so setting the token before
        // rendering still takes effect. The null Title then falls back to "Test app" from
        // AppSettings:AppName.
        Settings["SignIn:Token"] = "alice";
        var cut = RenderPage(null);
        Assert.Contains("<title>Test app</title>", cut.Markup);
        Assert.Contains("class=\"content\"", cut.Markup);
    }

    [Fact]
    public void PageShowsTheUnauthorizedViewToAnAnonymousUser()
    {
        var cut = RenderPage("Own title");
        Assert.Contains("<title>Own title</title>", cut.Markup);
        Assert.Contains("test-unauthorized", cut.Markup);
        Assert.DoesNotContain("class=\"content\"", cut.Markup);
    }
}
