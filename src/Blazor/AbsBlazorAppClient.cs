/*
 * Abstract base for the app client that pages use to navigate. It wraps the injected
 * NavigationManager and leaves page-name, login and home navigation to subclasses. BasePath reads
 * the value that UseBlazorAppClient stores in BlazorAppHelper, so it is only set after startup has
 * run.
 */
using BlazorComponent;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Options;
using BelraNo.Blazor.Data;
using BelraNo.Blazor.MsAppClient;
using BelraNo.Blazor.MsAppClient.DynamicModule;
using BelraNo.Blazor.Providers;
using BelraNo.Blazor.Services;
using BelraNo.ConfigurableOptions;
using BelraNo.Extensions;
using BelraNo.RequestExtensions;
using SqlSugar;
using System;
using System.Linq.Expressions;
using System.Security.Claims;




namespace BelraNo.Blazor;


public abstract class AbsBlazorAppClient(NavigationManager navigation) : IBlazorAppClient
{
    public string ClientId { get; set; } = "";

    public string BasePath => BlazorAppHelper.BasePath;

  
    protected NavigationManager NavigationMan { get; set; } = navigation;

    public void NavigationToUrl(string url, bool forceLoad = false)
    {
        // A null url becomes empty. Leading slashes are stripped so that NavigateTo resolves the
        // path against the app's base URI rather than the host root.
        NavigationMan.NavigateTo((url ?? "").ToWebAccessPath().TrimStart('/'), forceLoad);
    }


    public abstract void NavigationTo(string pageName, PageParams? args = null);

    public abstract void ToLoginPage();

    public abstract void ToHomePage();
}
