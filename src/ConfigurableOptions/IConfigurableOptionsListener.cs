using Microsoft.Extensions.Configuration;

namespace BelraNo.ConfigurableOptions;

/// <summary>Options that follow their configuration: OnListener when it changes, PostConfigure after binding.</summary>
public interface IConfigurableOptionsListener<TOptions>
{
    void OnListener(TOptions options, IConfiguration configuration);
    void PostConfigure(TOptions options, IConfiguration configuration);
}
