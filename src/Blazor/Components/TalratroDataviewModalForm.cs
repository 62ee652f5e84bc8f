/*
 * An edit form shown either as a modal dialog or, when Drawer is set, as a side drawer, with the
 * same field content in both. Visibility is shared with the parent through Visible and
 * VisibleChanged. OnParametersSet clears the record while the form is hidden and calls the
 * inherited LoadDataModel while it is shown. The preset's save action runs the inherited
 * HandleOnSave: success closes the panel, while an exception cancels the preset's action, shows an
 * error toast and leaves the panel open. Cancel closes the panel first and then runs the inherited
 * cancel handling. On mobile the dialog gets a fullscreen class.
 */
using Masa.Blazor.Presets;
using Microsoft.AspNetCore.Components;
using SqlSugar;
using BlazorComponent;
using Masa.Blazor;
using System.Linq.Expressions;

namespace BelraNo.Blazor.Components;
public class TalratroDataviewModalForm<TDv>: BaseDataviewForm<TDv> where TDv: BaseEntity, new()
{
    [Parameter]
    public EventCallback<bool> VisibleChanged { get; set; }

    [Parameter]
    public bool Visible { get; set; }

    [Parameter]
    public  bool Drawer{ get; set; }

    [Parameter]
    public bool PageMode { get; set; }

    /// <summary>
    /// Shared by the dialog and the drawer, and numbered apart from them. It shows the fields only
    /// when a record exists and the panel is visible; otherwise it shows a skeleton of ten list
    /// items.
    /// </summary>
    private RenderFragment FormContent => __builder2 =>
    {
        __builder2.OpenElement(27, "div");
        if (DataModel != null && Visible)
        {
            __Blazor.BelraNo.Blazor.Components.TalratroDataviewModalForm.TypeInference.CreateTalratroDynamicDataFormItems_0(__builder2, 28, 29, DataModel);
        }
        else
        {
            __builder2.OpenComponent<Masa.Blazor.MSkeletonLoader>(30);
            __builder2.AddComponentParameter(31, "Type", (object)("list-item@10"));
            __builder2.CloseComponent();
        }
        __builder2.CloseElement();
    };

    [Inject]
    private MasaBlazor MasaBlazor { get; set; } = null!;

    /// <summary>
    /// Clears the local flag before notifying the parent, so this component renders closed whether
    /// or not the parent passes a new value back.
    /// </summary>
    private async Task SetVisible(bool visible)
    {
        Visible = false;
        await VisibleChanged.InvokeAsync(visible);
    }

    /// <summary>
    /// Both branches pass the same model, title, size and handlers. Only the dialog also adds the
    /// mobile fullscreen class.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (!Drawer)
        {
            __builder.OpenComponent<Masa.Blazor.Presets.PModal>(0);
            __builder.AddComponentParameter(1, "FormModel", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(DataModel));
            // Persistent keeps the panel open on an outside click, so it closes through save or
            // cancel.
            __builder.AddComponentParameter(2, "Persistent", (object)(true));
            __builder.AddComponentParameter(3, "AutoScrollToTop", (object)(true));
            __builder.AddComponentParameter(4, "Class", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>((MasaBlazor.Breakpoint.Mobile ? "m-dialog--fullscreen" : "")));
            __builder.AddComponentParameter(5, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(Title));
            __builder.AddComponentParameter(6, "MaxWidth", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BlazorComponent.StringNumber>((600)));
            __builder.AddComponentParameter(7, "Width", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BlazorComponent.StringNumber>(("100%")));
            __builder.AddComponentParameter(8, "OnSave", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Masa.Blazor.Presets.ModalActionEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Masa.Blazor.Presets.ModalActionEventArgs>(this, HandleModalOnSave)));
            __builder.AddComponentParameter(9, "OnCancel", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Masa.Blazor.Presets.ModalActionEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Masa.Blazor.Presets.ModalActionEventArgs>(this, HandleOnCancel)));
            __builder.AddComponentParameter(10, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(Visible));
            // A change coming from the preset updates only the local Visible flag; it does not
            // raise VisibleChanged.
            __builder.AddComponentParameter(11, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Visible = __value, Visible))));
            __builder.AddAttribute(12, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddContent(13, FormContent);
            }
            ));
            __builder.CloseComponent();
        }
        else
        {
            // Drawer branch, with its own sequence numbers so the two branches never share a
            // position.
            __builder.OpenComponent<Masa.Blazor.Presets.PDrawer>(14);
            __builder.AddComponentParameter(15, "FormModel", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(DataModel));
            __builder.AddComponentParameter(16, "Persistent", (object)(true));
            __builder.AddComponentParameter(17, "AutoScrollToTop", (object)(true));
            __builder.AddComponentParameter(18, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(Title));
            __builder.AddComponentParameter(19, "MaxWidth", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BlazorComponent.StringNumber>((600)));
            __builder.AddComponentParameter(20, "Width", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BlazorComponent.StringNumber>(("100%")));
            __builder.AddComponentParameter(21, "OnSave", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Masa.Blazor.Presets.ModalActionEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Masa.Blazor.Presets.ModalActionEventArgs>(this, HandleModalOnSave)));
            __builder.AddComponentParameter(22, "OnCancel", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Masa.Blazor.Presets.ModalActionEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Masa.Blazor.Presets.ModalActionEventArgs>(this, HandleOnCancel)));
            __builder.AddComponentParameter(23, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(Visible));
            __builder.AddComponentParameter(24, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Visible = __value, Visible))));
            __builder.AddAttribute(25, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddContent(26, FormContent);
            }
            ));
            __builder.CloseComponent();
        }
    }

    protected override void OnParametersSet()
    {
        // Skips loading while hidden, so a closed form makes no fetch; a closed panel drops its
        // record, so that it loads anew when the panel opens. An open panel loads again only for
        // another RecId, so a parent re-render keeps unsaved edits.
        if (!Visible)
        {
            DataModel = default!;
            Loaded = false;
        }
        else
        {
            LoadDataModel();
        }
        base.OnParametersSet();
    }

    /// <summary>
    /// ModalActionEventArgs comes from the preset; calling Cancel on it stops the preset's own save
    /// handling.
    /// </summary>
    protected async Task HandleModalOnSave(ModalActionEventArgs args)
    {
        try
        {
           await HandleOnSave();
        }
        catch (Exception)
        {
            // A failing save cancels the modal's own save action, tells the user, and keeps the
            // panel open with the edits.
            args.Cancel();
            await PopupService.ToastErrorAsync("保存失败");
            return;
        }
        // Reached only when HandleOnSave returned without throwing.
        await SetVisible(false);
    }

    /// <summary>
    /// Closes the panel before the inherited cancel handling runs.
    /// </summary>
    protected override async Task HandleOnCancel()
    {
        await SetVisible(false);
        await base.HandleOnCancel();
    }
}
