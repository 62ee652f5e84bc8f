using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Options;

namespace BelraNo.RequestExtensions;

/// <summary>Signs requests: the sign of a timestamp is its HMAC-SHA256 under the app's RequestSignSecret.</summary>
public class DefaultRequestSignAuthService(IOptions<AppSettingsOptions> appSettings)
{
    public string GetMasterKey(string timestamp) =>
        Convert.ToHexString(HMACSHA256.HashData(Encoding.UTF8.GetBytes(appSettings.Value.RequestSignSecret), Encoding.UTF8.GetBytes(timestamp))).ToLowerInvariant();
}
