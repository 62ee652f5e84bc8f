/*
 * Carries one route entry: an optional menu id, a name, title and route that default to empty, and
 * an optional icon name.
 */
using System;

namespace BelraNo.Blazor.Data
{
    public class RouteNode
    {
        public long? MenuId { get; set; }
        public string Name { get; set; } = string.Empty;

        public string Title { get; set; } = string.Empty;

        public string Route { get; set; } = string.Empty;

        public String? IconName { get; set; }

    }
}
