namespace BelraNo.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// A web path: '/' separators, no doubled '/', one leading '/', a trailing '/' kept; "admin//users\" gives
    /// "/admin/users/".
    /// </summary>
    public static string ToWebAccessPath(this string path)
    {
        path = path.Replace('\\', '/');
        var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
        var trailing = parts.Length > 0 && path.EndsWith('/') ? "/" : "";
        return "/" + string.Join("/", parts) + trailing;
    }
}
