namespace Microsoft.AspNetCore.Http;

public static class HttpContextMetadataExtensions
{
    /// <summary>The metadata of type T on the request's endpoint, or null.</summary>
    public static T? GetMetadata<T>(this HttpContext context) where T : class => context.GetEndpoint()?.Metadata.GetMetadata<T>();
}
