/*
 * Registers the axios options, the axios service and the request sign service as scoped, and
 * records the axios script path as a side effect.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using BelraNo.Blazor;
using BelraNo.Blazor.Services;

namespace Microsoft.Extensions.DependencyInjection;

public static class AxiosServiceCollctionExtensions
{
    /// <summary>
    /// Stays null until AddAxiosService has run.
    /// </summary>
    internal static string AxiosScript { get; set; }

    /// <summary>
    /// 註冊Axios js檔案路徑
    /// </summary>
    /// <param name="services"><see name="IServiceCollection"/>集合</param>
    public static void AddAxiosService(this IServiceCollection services)
    {
        services.AddOptions<AxiosSettingsOptions>();
        services.AddScoped<AxiosService>();
        services.AddScoped<BelraNo.RequestExtensions.DefaultRequestSignAuthService>();
        AxiosScript = "_content/BelraNo.Blazor/assets/js/axios.min.js";
    }
}
