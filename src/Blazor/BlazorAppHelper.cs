/*
 * Static holder for the path base: UseBlazorAppClient sets it and app clients read it.
 */
using System.Linq.Expressions;


namespace BelraNo.Blazor;


internal static class BlazorAppHelper
{
    internal static string BasePath { get; set; } = "";
}
