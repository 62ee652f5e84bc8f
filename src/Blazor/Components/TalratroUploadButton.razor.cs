/*
 * Renders a button that opens the browser's file picker and reports the upload outcome. An
 * invisible InputFile is stretched over the button to catch clicks. When files are chosen, they go
 * to the caller's Uploaded delegate if one is set, otherwise to the injected storage provider.
 * Either way the resulting StorageResult is passed to OnUploaded. OnParametersSet must run before
 * rendering, because it builds ButtonStyle and removes any Style entry from the forwarded
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Masa.Blazor;
using Masa.Blazor.Presets;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using BelraNo.Supports;

namespace BelraNo.Blazor.Components;

public class TalratroUploadButton : ComponentBase
{
    [Parameter] public bool Multiple { get; set; }

    /// <summary>
    /// Collects every attribute that matches no declared parameter; these are forwarded to MButton,
    /// except any Style entry, which OnParametersSet merges into ButtonStyle.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public IDictionary<string, object>? Attributes { get; set; }

    [Parameter] public RenderFragment ChildContent { get; set; }

    [Parameter] public EventCallback<StorageResult> OnUploaded { get; set; }

    /// <summary>
    /// When set, this delegate replaces the storage-provider path entirely, and exceptions it
    /// throws are not caught here.
    /// </summary>
    [Parameter] public virtual Func<InputFileChangeEventArgs, Task<StorageResult>> Uploaded { get; set; }


    [Inject] protected IStorageProvider StorageProvider { get; set; }
    [Inject] protected IPopupService PopupService { [return: NotNull] get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MButton>(0);
        // Style is set here, and OnParametersSet has already taken Style out of Attributes, so it
        // is not passed to the button twice.
        builder.AddComponentParameter(1, "Style", ButtonStyle);
        builder.AddMultipleAttributes(2, Attributes);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            // With no ChildContent, the button shows a default label and a right-aligned
            // cloud-upload icon.
            if (ChildContent == null)
            {
                contentBuilder.AddMarkupContent(4, "<span>上传</span>\n        ");
                contentBuilder.OpenComponent<MIcon>(5);
                contentBuilder.AddComponentParameter(6, "Right", true);
                contentBuilder.AddComponentParameter(7, "Dark", true);
                contentBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.AddContent(9, " mdi-cloud-upload");
                }));
                contentBuilder.CloseComponent();
            }
            else
            {
                contentBuilder.AddContent(10, ChildContent);
            }
            contentBuilder.OpenComponent<InputFile>(11);
            contentBuilder.AddComponentParameter(12, "multiple", Multiple);
            // Passing this as receiver makes the component re-render after the upload handler
            // completes.
            contentBuilder.AddComponentParameter(13, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnClickToUpload));
            // At 200% size offset by -50%, the transparent input covers the whole button; the
            // button's overflow: hidden clips the excess.
            contentBuilder.AddComponentParameter(14, "style", "position: absolute; width: 200%; height: 200%;left: -50%;top: -50%; opacity: 0; cursor: pointer;");
            contentBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private async Task OnClickToUpload(InputFileChangeEventArgs e)
    {
        StorageResult storageResult = default;
        if (Uploaded is null)
        {
            try
            {
                // GetMultipleFiles throws when more than its default maximum of 10 files is
                // selected; for example, 11 files end up in the catch below.
                storageResult = await StorageProvider.AddFile(e.GetMultipleFiles(), false);
            }
            catch (Exception ex)
            {
                // The failure is turned into a result instead of rethrown, so OnUploaded still
                // fires on this path.
                storageResult = new StorageResult() { Msg = "获取物理服务器上传失败: {@Msg}", Ex = ex };
            }
        }
        else
            storageResult = await Uploaded(e);

        // Runs for both paths; if no OnUploaded handler is bound, InvokeAsync does nothing.
        await OnUploaded.InvokeAsync(storageResult);
    }

    private string ButtonStyle { get; set; }

    protected override void OnParametersSet()
    {
        // Reset on every parameter set so caller styles don't accumulate across re-renders.
        ButtonStyle = "overflow: hidden;";
        if (Attributes?.ContainsKey("Style") ?? false)
        {
            // The caller's style is appended directly, e.g. "color: red" gives "overflow:
            // hidden;color: red"; a non-string value adds nothing, because as string yields null.
            ButtonStyle += Attributes["Style"] as string;
            Attributes.Remove("Style");
        }
    }
}
