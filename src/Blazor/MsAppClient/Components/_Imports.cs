/*
 * A component whose render tree adds nothing, so rendering it produces no output; the file carries
 * only the using directives above it and this empty class.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Masa.Blazor;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Masa.Blazor.Presets;
using BelraNo.Blazor.MsAppClient;
namespace BelraNo.Blazor.MsAppClient.Components
{


    public class _Imports : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
        }
    }
}
