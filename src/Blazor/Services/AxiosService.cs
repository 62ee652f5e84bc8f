/*
 * Sends HTTP requests from the browser through a JavaScript function named MKAxios and adds signed
 * default headers to each call. Each Post or Get builds a timestamp and gets a value from
 * GetMasterKey for it. It merges these with the headers set by SetHeaders and any per-call
 * headers, then joins the configured base URL with the path. The JS result is deserialized as a
 * RESTfulResult of the requested type.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using BelraNo.ConfigurableOptions;
using BelraNo.Extensions;
using BelraNo.RequestExtensions;
using BelraNo.UnifyResult;
using System.Dynamic;
using System.IO;
using System.Text.Json;

namespace BelraNo.Blazor.Services;



public class AxiosService
{
    IJSRuntime JSRuntime { get; set; }

    IOptions<AppSettingsOptions> AppSettings { get; set; }

    IOptionsMonitor<AxiosSettingsOptions> Options { get; set; }

    DefaultRequestSignAuthService RequestSignAuthService { get; set; } 

    private Dictionary<string, string> DefaultHeaders = new Dictionary<string, string>();

    public AxiosService(IOptionsMonitor<AxiosSettingsOptions> options, IJSRuntime jsRuntime, IOptions<AppSettingsOptions> appSettingsOptions, DefaultRequestSignAuthService defaultRequestSignAuthService) {
        Options = options;
        JSRuntime = jsRuntime;
        AppSettings = appSettingsOptions;
        RequestSignAuthService= defaultRequestSignAuthService;
    }


    public void SetHeaders(Dictionary<string, string> headers)
    {
        // Replaces the whole default header set with the given dictionary instead of merging into
        // it.
        DefaultHeaders=headers;
    }

    public async Task<RESTfulResult<T>> Post<T>(string url, object? data = null, Dictionary<string, string>? headers = null) where T : class
    {
        // The value is Unix milliseconds minus the local UTC offset. At UTC+8, for example, it is
        // 28,800,000 lower than true Unix time. The same string is both signed and sent.
        var timestamp = (DateTimeOffset.Now.ToUnixTimeMilliseconds() - Convert.ToInt64(DateTimeOffset.Now.Offset.TotalMilliseconds)).ToString();
        // Three headers are added on each call, under names taken from AppSettings: an empty
        // client id, the signature and the timestamp.
        var defaultHeaders = DefaultHeaders.AddOrUpdate(new Dictionary<string, string> {
            { AppSettings.Value.RequestClientIdAttrName,""},
            { AppSettings.Value.RequestSignAttrName,RequestSignAuthService.GetMasterKey(timestamp)},
            { AppSettings.Value.RequestDateTimeAttrName,timestamp}
        });
        // With no per-call headers, the merged defaults are used as they are. Otherwise the
        // defaults are merged into the caller's dictionary.
        headers = headers == null ? defaultHeaders : headers.AddOrUpdate(defaultHeaders);
        // Path.Combine returns url unchanged when it begins with a slash, so only relative paths
        // get the base URL in front.
        return await JSRuntime.InvokeAsync<RESTfulResult<T>>("MKAxios", "post", "json", "utf-8", "XSRF-TOKEN", "X-XSRF-TOKEN", headers, Path.Combine(Options.CurrentValue.BaseUrl, url), data);
    }

    public async Task<RESTfulResult<T>> Get<T>(string url, object? data = null, Dictionary<string, string>? headers = null) where T : class
    {
        var timestamp = (DateTimeOffset.Now.ToUnixTimeMilliseconds() - Convert.ToInt64(DateTimeOffset.Now.Offset.TotalMilliseconds)).ToString();
        var defaultHeaders = DefaultHeaders.AddOrUpdate(new Dictionary<string, string> {
            { AppSettings.Value.RequestClientIdAttrName,""},
            { AppSettings.Value.RequestSignAttrName,RequestSignAuthService.GetMasterKey(timestamp)},
            { AppSettings.Value.RequestDateTimeAttrName,timestamp}
        });
        headers = headers == null ? defaultHeaders : headers.AddOrUpdate(defaultHeaders);
        return await JSRuntime.InvokeAsync<RESTfulResult<T>>("MKAxios", "get", "json", "utf-8", "XSRF-TOKEN", "X-XSRF-TOKEN", headers, Path.Combine(Options.CurrentValue.BaseUrl, url), data);
    }

    /// <summary>
    /// A call with only url and a headers dictionary binds to this overload, because its parameter
    /// type is more specific than object. This keeps the headers from being sent as data.
    /// </summary>
    public async Task<RESTfulResult<T>> Get<T>(string url, Dictionary<string, string>? headers = null) where T : class
    {
        return await Get<T>(url, null, headers);
    }

}
