// Stand-in app frame, popups and preset dialogs of the Masa.Blazor UI library (not served here).
using BlazorComponent;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Masa.Blazor
{
    /// <summary>Wraps the app's body and renders the open popups and toasts of the IPopupService.</summary>
    public class MApp : MComponent, IDisposable
    {
        [Inject] private IPopupService PopupService { get; set; } = null!;
        [Inject] private MasaBlazor MasaBlazor { get; set; } = null!;
        private PopupService? Popups => PopupService as PopupService;

        protected override void OnInitialized()
        {
            if (Popups is not null) Popups.Changed += Refresh;
        }

        private void Refresh() => _ = InvokeAsync(StateHasChanged);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder);
            if (MasaBlazor.Theme.Themes.Light.Primary is { } primary)
            {
                builder.AddMarkupContent(4, $"<style>.primary{{background-color:{primary};color:#fff}}</style>");
            }
            builder.AddContent(5, ChildContent);
            foreach (var popup in Popups?.Popups.ToList() ?? [])
            {
                builder.OpenComponent<CascadingValue<PopupItem>>(6);
                builder.SetKey(popup);
                builder.AddComponentParameter(7, "Value", popup);
                builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(b =>
                {
                    b.OpenComponent<DynamicComponent>(9);
                    b.AddComponentParameter(10, "Type", popup.Type);
                    b.AddComponentParameter(11, "Parameters", popup.Parameters!);
                    b.CloseComponent();
                }));
                builder.CloseComponent();
            }
            foreach (var toast in Popups?.Toasts.ToList() ?? [])
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "m-toast " + toast.Type.ToString().ToLowerInvariant());
                builder.AddContent(14, toast.Message);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        public void Dispose()
        {
            if (Popups is not null) Popups.Changed -= Refresh;
        }
    }
}

namespace Masa.Blazor.Popup.Components
{
    /// <summary>
    /// Base of confirm popups: open while Visible is true; setting it false closes the popup, whose result is
    /// whether OnOk ran.
    /// </summary>
    public class Confirm : ComponentBase
    {
        [CascadingParameter] public PopupItem? Popup { get; set; }
        [Parameter] public string? Title { get; set; }
        [Parameter] public AlertTypes Type { get; set; }

        private Func<PopupOkEventArgs<bool>, Task>? _onOk;
        private bool _okRan;
        private bool _visible = true;

        [Parameter]
        public Func<PopupOkEventArgs<bool>, Task>? OnOk
        {
            get => _onOk;
            set => _onOk = value is null ? null : async args => { await value(args); _okRan = true; };
        }

        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                if (!value) Popup?.Close(_okRan);
            }
        }
    }
}

namespace Masa.Blazor.Presets
{
    public class ModalActionEventArgs
    {
        public bool IsCanceled { get; private set; }
        public void Cancel() => IsCanceled = true;
    }

    /// <summary>A titled panel shown while Value is true, with Cancel and Save; Save validates FormModel first.</summary>
    public class PModal : MComponent
    {
        [Parameter] public bool Value { get; set; }
        [Parameter] public EventCallback<bool> ValueChanged { get; set; }
        [Parameter] public string? Title { get; set; }
        [Parameter] public object? FormModel { get; set; }
        [Parameter] public EventCallback<ModalActionEventArgs> OnSave { get; set; }
        [Parameter] public EventCallback<ModalActionEventArgs> OnCancel { get; set; }
        private List<string> _messages = [];

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Value) return;
            OpenRoot(builder);
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__title");
            builder.AddContent(6, Title);
            builder.CloseElement();
            builder.AddContent(7, ChildContent);
            ValidationMessages.Render(builder, 8, _messages);
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-modal__actions");
            Button(builder, 11, "cancel", () => OnCancel.InvokeAsync(new ModalActionEventArgs()));
            Button(builder, 12, "save", async () =>
            {
                if (new FormContext(FormModel, messages => _messages = messages).Validate())
                    await OnSave.InvokeAsync(new ModalActionEventArgs());
            });
            builder.CloseElement();
            builder.CloseElement();
        }

        private void Button(RenderTreeBuilder builder, int sequence, string action, Func<Task> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", "m-btn m-modal__" + action);
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddContent(4, action == "save" ? "Save" : "Cancel");
            builder.CloseElement();
            builder.CloseRegion();
        }
    }

    /// <summary>The same panel as PModal, drawn as a drawer.</summary>
    public class PDrawer : PModal { }
}
