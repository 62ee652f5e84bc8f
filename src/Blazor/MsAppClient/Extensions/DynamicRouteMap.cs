/*
 * Pairs a route template and component type with an optional layout type;
 * DynamicModuleManager.Builder turns each pair into a generated page class.
 */
using System;

namespace BelraNo.Blazor.MsAppClient.Extensions
{
    public class DynamicRouteMap
    {
        public required string RouteTemplate { get; set; }

        public required Type RenderComponentType { get; set; }

        public Type LayoutType { get; set; }
    }
}
