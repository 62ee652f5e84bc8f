// Stand-in components of the Masa.Blazor UI library (not served here): plain HTML with a class named after each
// component; look flags and other unknown parameters land on the root element as attributes.
using System.Text.RegularExpressions;
using BlazorComponent;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Masa.Blazor
{
    public abstract class MComponentBase : ComponentBase
    {
        [Parameter] public string? Class { get; set; }
        [Parameter] public string? Style { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public IDictionary<string, object>? Attributes { get; set; }

        protected virtual string Tag => "div";
        protected virtual string? ExtraClass => null;

        /// <summary>MCardTitle gives m-card-title.</summary>
        protected string CssName => "m-" + Regex.Replace(GetType().Name.Split('`')[0][1..], "(?<!^)([A-Z])", "-$1").ToLowerInvariant();

        /// <summary>Opens the root element with the unmatched attributes, the class and the style; sequence 0 to 3.</summary>
        protected void OpenRoot(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, Tag);
            builder.AddMultipleAttributes(1, Attributes?.Where(a => a.Value is not Delegate and not EventCallback)
                .Select(a => new KeyValuePair<string, object>(a.Key, a.Value is bool or string ? a.Value : a.Value?.ToString() ?? "")));
            builder.AddAttribute(2, "class", string.Join(" ", new[] { CssName, ExtraClass, Class }.Where(c => !string.IsNullOrWhiteSpace(c))));
            builder.AddAttribute(3, "style", Style);
        }
    }

    public abstract class MComponent : MComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder);
            builder.AddContent(4, ChildContent);
            builder.CloseElement();
        }

        /// <summary>The text that a fragment writes, such as an icon name.</summary>
        protected static string TextOf(RenderFragment? fragment)
        {
            if (fragment is null) return "";
            var builder = new RenderTreeBuilder();
            fragment(builder);
            var frames = builder.GetFrames();
            return string.Concat(frames.Array.Take(frames.Count).Select(f => f.FrameType == Microsoft.AspNetCore.Components.RenderTree.RenderTreeFrameType.Text ? f.TextContent : "")).Trim();
        }
    }

    public class MRow : MComponent { }
    public class MCol : MComponent { }
    public class MCard : MComponent { }
    public class MCardTitle : MComponent { }
    public class MCardText : MComponent { }
    public class MCardActions : MComponent { }
    public class MSheet : MComponent { }
    public class MContainer : MComponent { }
    public class MSpacer : MComponent { }
    public class MToolbarTitle : MComponent { }
    public class MAppBarNavIcon : MComponent { }
    public class MListItemTitle : MComponent { }
    public class MList : MComponent { protected override string Tag => "ul"; }
    public class MSkeletonLoader : MComponent { }

    public class MAlert : MComponent
    {
        [Parameter] public AlertTypes Type { get; set; }
        protected override string? ExtraClass => Type.ToString().ToLowerInvariant();
    }

    public class MListItem : MComponent
    {
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
        protected override string Tag => "li";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder);
            builder.AddAttribute(4, "onclick", OnClick);
            builder.AddContent(5, ChildContent);
            builder.CloseElement();
        }
    }

    public class MButton : MComponent
    {
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
        [Parameter] public bool OnClickStopPropagation { get; set; }
        [Parameter] public bool Loading { get; set; }
        protected override string Tag => "button";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder);
            builder.AddAttribute(4, "type", "button");
            builder.AddAttribute(5, "disabled", Loading);
            builder.AddAttribute(6, "onclick", OnClick);
            builder.AddEventStopPropagationAttribute(7, "onclick", OnClickStopPropagation);
            builder.AddContent(8, ChildContent);
            builder.CloseElement();
        }
    }

    /// <summary>The icon name given as ChildContent becomes the classes "mdi name".</summary>
    public class MIcon : MComponent
    {
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
        protected override string Tag => "i";
        protected override string? ExtraClass => "mdi " + TextOf(ChildContent);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder);
            if (OnClick.HasDelegate) builder.AddAttribute(4, "onclick", OnClick);
            builder.CloseElement();
        }
    }

    public class MDialog : MComponent
    {
        [Parameter] public bool Value { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The content renders in place, and only while Value is true, with no overlay and no
            // ValueChanged; Masa.Blazor's dialog instead shows an overlay and, unless persistent,
            // closes on a click outside and raises ValueChanged.
            if (Value) base.BuildRenderTree(builder);
        }
    }

    public class MToolbar : MComponent
    {
        [Parameter] public RenderFragment? ExtensionContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder);
            builder.AddContent(4, ChildContent);
            if (ExtensionContent is not null)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "m-toolbar__extension");
                builder.AddContent(7, ExtensionContent);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    /// <summary>A menu: the activator's click opens it, a click inside closes it.</summary>
    public class MMenu : MComponentBase
    {
        [Parameter] public RenderFragment<ActivatorProps>? ActivatorContent { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        private bool _open;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder);
            var attrs = new Dictionary<string, object> { ["onclick"] = EventCallback.Factory.Create<MouseEventArgs>(this, () => _open = !_open) };
            builder.AddContent(4, ActivatorContent?.Invoke(new ActivatorProps(attrs)));
            // The content closes only on a click inside it or on the activator, whereas
            // Masa.Blazor's menu also closes on a click outside.
            if (_open)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "m-menu__content");
                builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _open = false));
                builder.AddContent(8, ChildContent);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    /// <summary>Page buttons 1..Length; choosing one raises ValueChanged, then OnInput.</summary>
    public class MPagination : MComponentBase
    {
        [Parameter] public int Length { get; set; }
        [Parameter] public int Value { get; set; }
        [Parameter] public EventCallback<int> ValueChanged { get; set; }
        [Parameter] public EventCallback<int> OnInput { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder);
            // Every page from 1 to Length gets a button, with no previous or next buttons, whereas
            // Masa.Blazor's pagination has previous and next buttons and can shorten long ranges
            // with ellipses.
            for (var page = 1; page <= Length; page++)
            {
                var number = page;
                builder.OpenElement(4, "button");
                builder.AddAttribute(5, "type", "button");
                builder.AddAttribute(6, "class", number == Value ? "m-pagination__item active" : "m-pagination__item");
                builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    Value = number;
                    await ValueChanged.InvokeAsync(number);
                    await OnInput.InvokeAsync(number);
                }));
                builder.AddContent(8, number);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    /// <summary>A labelled text input whose text is converted to TValue.</summary>
    public class MTextField<TValue> : MComponentBase
    {
        [Parameter] public string? Label { get; set; }
        [Parameter] public TValue? Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public System.Linq.Expressions.Expression<Func<TValue>>? ValueExpression { get; set; }
        [Parameter] public bool Clearable { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder);
            builder.OpenElement(4, "label");
            builder.AddContent(5, Label);
            builder.OpenElement(6, "input");
            builder.AddAttribute(7, "value", Value?.ToString());
            builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetValue(e.Value?.ToString())));
            builder.CloseElement();
            builder.CloseElement();
            if (Clearable)
            {
                builder.OpenElement(9, "button");
                builder.AddAttribute(10, "type", "button");
                builder.AddAttribute(11, "class", "m-text-field__clear");
                builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetValue(null)));
                builder.AddContent(13, "×");
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        private async Task SetValue(string? text)
        {
            var type = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);
            Value = string.IsNullOrEmpty(text) && type != typeof(string) ? default
                : (TValue?)System.ComponentModel.TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text ?? "");
            await ValueChanged.InvokeAsync(Value!);
        }
    }

    /// <summary>A labelled select over Items; choosing one hands its ItemValue to ValueChanged.</summary>
    public class MSelect<TItem, TItemValue, TValue> : MComponentBase
    {
        [Parameter] public IList<TItem>? Items { get; set; }
        [Parameter] public Func<TItem, string>? ItemText { get; set; }
        [Parameter] public Func<TItem, TItemValue>? ItemValue { get; set; }
        [Parameter] public string? Label { get; set; }
        [Parameter] public TValue? Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public System.Linq.Expressions.Expression<Func<TValue>>? ValueExpression { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var items = Items ?? [];
            OpenRoot(builder);
            builder.OpenElement(4, "label");
            builder.AddContent(5, Label);
            // This renders a native select with a blank first option, whereas Masa.Blazor's select
            // opens its own drop-down list of items.
            builder.OpenElement(6, "select");
            builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
            {
                if (int.TryParse(e.Value?.ToString(), out var index) && index >= 0 && index < items.Count)
                {
                    Value = (TValue?)(object?)ItemValue!(items[index]);
                    await ValueChanged.InvokeAsync(Value!);
                }
            }));
            builder.OpenElement(8, "option");
            builder.AddAttribute(9, "value", "-1");
            builder.CloseElement();
            for (var i = 0; i < items.Count; i++)
            {
                builder.OpenElement(10, "option");
                builder.AddAttribute(11, "value", i.ToString());
                builder.AddAttribute(12, "selected", Equals(ItemValue!(items[i]), Value));
                builder.AddContent(13, ItemText!(items[i]));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>A form over Model; its FormContext validates the model and shows the messages below.</summary>
    public class MForm : MComponentBase
    {
        [Parameter] public object? Model { get; set; }
        [Parameter] public RenderFragment<FormContext>? ChildContent { get; set; }
        private List<string> _messages = [];

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder);
            builder.AddContent(4, ChildContent?.Invoke(new FormContext(Model, messages => _messages = messages)));
            // All messages show together below the form, whereas Masa.Blazor shows each message
            // under its own field.
            ValidationMessages.Render(builder, 5, _messages);
            builder.CloseElement();
        }
    }

    internal static class ValidationMessages
    {
        public static void Render(RenderTreeBuilder builder, int sequence, List<string> messages)
        {
            builder.OpenRegion(sequence);
            foreach (var message in messages)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "m-messages error--text");
                builder.AddContent(2, message);
                builder.CloseElement();
            }
            builder.CloseRegion();
        }
    }
}
