/*
 * Renders the component type held in ComponentTableHelper.AppHeaderComponentType through
 * DynamicComponent, reading it on each render, and renders nothing while that type is null.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using BelraNo.Blazor.MsAppClient;

namespace BelraNo.Blazor.MsAppClient.Components
{

    public class TalratroHeaderComponent : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (ComponentTableHelper.AppHeaderComponentType != null)
            {
                __builder.OpenComponent<DynamicComponent>(0);
                // No parameters are passed, so the header component is created with its defaults.
                __builder.AddComponentParameter(1, "Type", (Object)RuntimeHelpers.TypeCheck<Type>(ComponentTableHelper.AppHeaderComponentType));
                __builder.CloseComponent();
            }
        }
    }
}
