/*
 * Renders an edit form for an entity type TDv as a vertical stack of full-width rows, one per form
 * item. Each item is built from a property and its form-item attribute, found by reflection. On
 * every parameter set, OnParametersSetAsync binds these property/attribute pairs to the current
 * Model and orders them by OrderNum. BuildRenderTree then wraps each item's component in MRow >
 * MCol(12) > DynamicComponent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BlazorComponent;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BelraNo.Blazor.Components.DynamicDataFormItems;
using BelraNo.Dataview;
using SqlSugar;

namespace BelraNo.Blazor.Components;

public class TalratroDynamicDataFormItems<TDv> : ComponentBase where TDv : BaseEntity, new()
{
    /// <summary>
    /// Static, so the reflection lookup runs once per closed TDv type and is shared by every
    /// instance of that form.
    /// </summary>
    private static IEnumerable<(System.Reflection.PropertyInfo propInfo, DataviewFormItemAttribute attr)>
        FormItemInfos = typeof(TDv).GetDataviewFormItemList();

    [Parameter] public TDv Model { get; set; }

    /// <summary>
    /// Stays null until OnParametersSetAsync assigns it; the null check in BuildRenderTree renders
    /// nothing in that case.
    /// </summary>
    protected IEnumerable<DataFormItem<TDv>> FormItems { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (FormItems != null)
        {
            foreach (var item in FormItems)
            {
                // Sequence numbers are fixed per source position and repeat on each loop pass,
                // which keeps Blazor's diffing consistent between renders.
                builder.OpenComponent<MRow>(0);
                builder.AddAttribute(1, "ChildContent", (RenderFragment)(rowBuilder =>
                {
                    rowBuilder.OpenComponent<MCol>(2);
                    rowBuilder.AddComponentParameter(3, "Cols", (StringNumber)12);
                    rowBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(colBuilder =>
                    {
                        colBuilder.OpenComponent<DynamicComponent>(5);
                        // DynamicComponent creates whatever component type the item names and
                        // passes it the item's parameter dictionary.
                        colBuilder.AddComponentParameter(6, "Type", item.ComponentType);
                        colBuilder.AddComponentParameter(7, "Parameters", item.ComponentProps);
                        colBuilder.CloseComponent();
                    }));
                    rowBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }
    }

    protected override async Task OnParametersSetAsync()
    {
        // A missing Model is replaced by a fresh TDv, which the new() constraint allows, so items
        // never bind to null.
        Model ??= new TDv();
        // The LINQ query is deferred, so each enumeration in BuildRenderTree constructs new
        // DataFormItem instances against the Model current at that time.
        FormItems = FormItemInfos
            .Select(item => new DataFormItem<TDv>(Model, item.propInfo, item.attr))
            .OrderBy(field => field.OrderNum);

        await base.OnParametersSetAsync();
    }
}
