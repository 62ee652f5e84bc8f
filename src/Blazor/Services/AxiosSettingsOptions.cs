/*
 * Options holding the base URL that AxiosService joins with request paths.
 */
using BelraNo.ConfigurableOptions;
using Microsoft.Extensions.Configuration;
using Masa.Blazor.Presets;
namespace BelraNo.Blazor.Services
{
    public class AxiosSettingsOptions : IConfigurableOptionsListener<AxiosSettingsOptions>
    {
        /// <summary>
        /// When the options change, only BaseUrl is copied from the new values into this instance.
        /// </summary>
        public void OnListener(AxiosSettingsOptions options, IConfiguration configuration)
        {
            this.BaseUrl = options.BaseUrl;
        }

        public void PostConfigure(AxiosSettingsOptions options, IConfiguration configuration)
        {
        }

        public string BaseUrl { get; set; } = "";
    }
}
