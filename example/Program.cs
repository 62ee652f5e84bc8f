/*
 * Registers the example's startup module and opens the SQLite file example.db under the content
 * root. It seeds that database before the app is built, then serves the Blazor app client from "/"
 * with a single Products route.
 */
using BelraNo;
using BelraNo.Authorization;
using BelraNo.Blazor;
using BelraNo.Blazor.Data;
using BelraNo.SignIn;
using Example;
using Example.Components;
using SqlSugar;

// This is set before AddBlazorAppClient runs, as MkApp requires.
MkApp.AppModules = [new ExampleStartup()];

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
var db = new SqlSugarClient(new ConnectionConfig
{
    ConnectionString = "Data Source=" + Path.Combine(builder.Environment.ContentRootPath, "example.db"),
    DbType = DbType.Sqlite
});
ExampleStartup.Seed(db);
builder.Services.AddSingleton<ISqlSugarClient>(db);
builder.Services.AddScoped<IAuthenticationServiceProvider, SettingAuthenticationServiceProvider>();
builder.Services.AddBlazorAppClient<ExampleClient>();

var app = builder.Build();
app.UseStatusCodePagesWithReExecute("/not-found", createScopeForStatusCodePages: true);
app.UseBlazorAppClient<App>("/", [new RouteNode { Name = "products", Title = "Products", Route = "/products" }]);
app.Run();
