/*
 * Collects the route maps for one dynamic module. The constructor copies the seeded maps into a
 * new list, and AddBlazorPage replaces any map with the exact same template. BaseUrl and
 * LayoutType are applied to every map later, by AddBlazorModule.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using BelraNo.Blazor.MsAppClient.Extensions;

namespace BelraNo.Blazor.MsAppClient.DynamicModule
{
    public class BlazorModuleOption
    {
        internal List<DynamicRouteMap> RouteTable { get; set; }
        public string BaseUrl { get; set; } = "";
        public BlazorModuleOption(IEnumerable<DynamicRouteMap> routes)
        {
            RouteTable = new List<DynamicRouteMap>(routes);
        }

        public Type LayoutType { get; set; }
        public BlazorModuleOption AddBlazorPage(string routeTemplate, Type componentType,Type layoutType=null)
        {
            // The template comparison is exact and case-sensitive, so "Users" and "users" both
            // stay. A replacement is appended at the end of the list rather than kept in place.
            var map = RouteTable.Find(x => x.RouteTemplate == routeTemplate);
            if (map is not null)
            {
                RouteTable.Remove(map);
            }
            RouteTable.Add(new DynamicRouteMap { RouteTemplate=routeTemplate,RenderComponentType=componentType,LayoutType =layoutType});
            return this;
        }
        public BlazorModuleOption AddBlazorPage<T>(string routeTemplate,Type layoutType=null) where T : ComponentBase
        {
            return AddBlazorPage(routeTemplate, typeof(T),layoutType);
        }
    }
}
