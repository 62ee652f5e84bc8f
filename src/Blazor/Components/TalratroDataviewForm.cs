/*
 * An edit form shown inline as a card: a title, a scrollable validated form around the dynamic
 * items for DataModel, and a row with cancel and save buttons. While DataModel is null, a skeleton
 * of list items takes the place of the fields. Each parameter set calls the inherited
 * LoadDataModel. Save runs the form's validation through the FormContext the form hands to its
 * content, and calls the inherited HandleOnSave only when validation passes. Cancel goes straight
 * to the inherited HandleOnCancel. The sheet's size follows the MasaBlazor breakpoint, so on
 * mobile the form fills the available space instead of stopping at a fixed height.
 */
using BlazorComponent;
using BlazorComponent.I18n;
using Masa.Blazor;
using Masa.Blazor.Presets;
using Microsoft.AspNetCore.Components;
using SqlSugar;

namespace BelraNo.Blazor.Components;

/// <summary>
/// Inline edit form shown as a card; it loads the record for RecId when parameters are set.
/// </summary>
public class TalratroDataviewForm<TDv>: BaseDataviewForm<TDv> where TDv:BaseEntity,new()
{
    [Inject]
    private I18n I18n { get; set; } = null!;

    /// <summary>
    /// Read only for its Breakpoint, which sizes the form's sheet.
    /// </summary>
    [Inject]
    private MasaBlazor MasaBlazor { get; set; } = null!;

    /// <summary>
    /// Builds card, title, form, sheet, container and actions. Each sequence number belongs to one
    /// fixed position in the tree and is what Blazor diffs on, so positions must keep their
    /// numbers.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Masa.Blazor.MCard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<Masa.Blazor.MCardTitle>(2);
            __builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenElement(4, "span");
                __builder3.AddAttribute(5, "class", "text-h6");
                __builder3.AddContent(6, Title);
                __builder3.CloseElement();
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(7, "\n    ");
            __builder2.OpenComponent<Masa.Blazor.MForm>(8);
            // Validation runs against DataModel, so a load that replaces the object gives the form
            // the new record.
            __builder2.AddComponentParameter(9, "Model", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>((DataModel)));
            __builder2.AddComponentParameter(10, "EnableValidation", (object)(true));
            __builder2.AddComponentParameter(11, "EnableI18n", (object)(true));
            // The FormContext passed to this template is captured by the save button, so
            // SubmitForm validates this exact form.
            __builder2.AddAttribute(12, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<BlazorComponent.FormContext>)((context) => (__builder3) => {
                __builder3.OpenComponent<Masa.Blazor.MSheet>(13);
                __builder3.AddComponentParameter(14, "Class", (object)("flex-grow-1 flex-shrink-1 overflow-y-auto"));
                // On mobile the sheet gets height 0 and max-height 100%, leaving its size to the
                // flex-grow class. On wider screens it grows with its content up to 600px and then
                // scrolls.
                __builder3.AddComponentParameter(15, "Height", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BlazorComponent.StringNumber>((MasaBlazor.Breakpoint.Mobile ? "0" : "auto")));
                __builder3.AddComponentParameter(16, "MaxHeight", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BlazorComponent.StringNumber>((MasaBlazor.Breakpoint.Mobile ? "100%" : "600px")));
                __builder3.AddAttribute(17, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<Masa.Blazor.MContainer>(18);
                    __builder4.AddAttribute(19, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        // Until a record is loaded, a skeleton of ten list items stands in for the
                        // fields.
                        if (DataModel != null)
                        {
                            __Blazor.BelraNo.Blazor.Components.TalratroDataviewForm.TypeInference.CreateTalratroDynamicDataFormItems_0(__builder5, 20, 21, DataModel);
                        }
                        else
                        {
                            __builder5.OpenComponent<Masa.Blazor.MSkeletonLoader>(22);
                            __builder5.AddComponentParameter(23, "Type", (object)("list-item@10"));
                            __builder5.CloseComponent();
                        }
                    }
                    ));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(24, "\n        ");
                __builder3.OpenComponent<Masa.Blazor.MCardActions>(25);
                __builder3.AddAttribute(26, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<Masa.Blazor.MSpacer>(27);
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(28, "\n            ");
                    __builder4.OpenComponent<Masa.Blazor.MButton>(29);
                    __builder4.AddComponentParameter(30, "Color", (object)("blue darken-1"));
                    __builder4.AddComponentParameter(31, "Text", (object)(true));
                    // Cancel skips validation and calls the inherited handler directly.
                    __builder4.AddComponentParameter(32, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, HandleOnCancel)));
                    __builder4.AddAttribute(33, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.AddContent(34, I18n.T("CancelText"));
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(35, "\n            ");
                    __builder4.OpenComponent<Masa.Blazor.MButton>(36);
                    __builder4.AddComponentParameter(37, "Color", (object)("blue darken-1"));
                    __builder4.AddComponentParameter(38, "Text", (object)(true));
                    __builder4.AddComponentParameter(39, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ()=>SubmitForm(context))));
                    // SaveLoading shows a spinner on the save button while a save runs.
                    __builder4.AddComponentParameter(40, "Loading", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(SaveLoading));
                    __builder4.AddAttribute(41, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.AddContent(42, I18n.T("SaveText"));
                    }
                    ));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }

    protected override void OnParametersSet()
    {
        // The record loads first, and again only for another RecId or after a cancel or a save, so
        // a parent re-render keeps unsaved edits.
        LoadDataModel();
        base.OnParametersSet();
    }

    /// <summary>
    /// Does nothing for a null context or failed validation; the form shows the field messages
    /// itself.
    /// </summary>
    public async Task SubmitForm(FormContext? context)
    {
        if (context?.Validate() == true)
        {
            await HandleOnSave();
        }

    }
}
