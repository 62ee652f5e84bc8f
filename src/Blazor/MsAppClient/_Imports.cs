/*
 * A component whose render tree adds nothing; it carries only the using directives above it and
 * renders no output.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Masa.Blazor;
using Masa.Blazor.Presets;
using BelraNo.Blazor.MsAppClient.Components;
namespace BelraNo.Blazor.MsAppClient
{
    public class _Imports : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
        }
    }
}
