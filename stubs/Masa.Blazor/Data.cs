// Stand-in data components of the Masa.Blazor UI library (not served here): table, iterator and tree view.
using BlazorComponent;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Masa.Blazor
{
    /// <summary>
    /// Server-paged items: the items given are page Page of ItemsPerPage out of ServerItemsLength. OnOptionsUpdate is
    /// raised at start and whenever the page or page size changes, OnPageCount whenever the page count changes.
    /// </summary>
    public abstract class MDataBase<TItem> : MComponentBase
    {
        [Parameter] public IEnumerable<TItem>? Items { get; set; }
        [Parameter] public StringBoolean? Loading { get; set; }
        [Parameter] public RenderFragment? LoadingContent { get; set; }
        [Parameter] public RenderFragment? NoDataContent { get; set; }
        [Parameter] public RenderFragment? FooterContent { get; set; }
        [Parameter] public int Page { get; set; } = 1;
        [Parameter] public int ItemsPerPage { get; set; } = 10;
        [Parameter] public int ServerItemsLength { get; set; }
        [Parameter] public EventCallback<DataOptions> OnOptionsUpdate { get; set; }
        [Parameter] public EventCallback<int> OnPageCount { get; set; }

        private (int Page, int ItemsPerPage)? _options;
        private int? _pageCount;

        protected override async Task OnParametersSetAsync()
        {
            if (_options != (Page, ItemsPerPage))
            {
                _options = (Page, ItemsPerPage);
                await OnOptionsUpdate.InvokeAsync(new DataOptions { Page = Page, ItemsPerPage = ItemsPerPage });
            }
            var pageCount = ItemsPerPage > 0 ? (ServerItemsLength + ItemsPerPage - 1) / ItemsPerPage : 0;
            if (_pageCount != pageCount)
            {
                _pageCount = pageCount;
                await OnPageCount.InvokeAsync(pageCount);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder);
            builder.AddContent(4, Top);
            if (Loading?.IsTrue == true) builder.AddContent(5, LoadingContent);
            else if (Items?.Any() != true) builder.AddContent(6, NoDataContent);
            else builder.AddContent(7, Body(Items.ToList()));
            builder.AddContent(8, FooterContent);
            builder.CloseElement();
        }

        protected abstract RenderFragment? Top { get; }
        protected abstract RenderFragment Body(List<TItem> items);
    }

    public class MDataTable<TItem> : MDataBase<TItem>
    {
        [Parameter] public IEnumerable<DataTableHeader<TItem>>? Headers { get; set; }
        [Parameter] public RenderFragment<ItemColProps<TItem>>? ItemColContent { get; set; }
        [Parameter] public RenderFragment? TopContent { get; set; }
        protected override RenderFragment? Top => TopContent;

        protected override RenderFragment Body(List<TItem> items) => builder =>
        {
            var headers = Headers?.ToList() ?? [];
            // Rows appear in the order given, with no sorting by header, no paging of Items and no
            // default footer; Masa.Blazor's data table instead sorts on a header click, shows a
            // footer with page controls and pages the items itself unless ServerItemsLength is
            // set.
            builder.OpenElement(0, "table");
            builder.OpenElement(1, "thead");
            builder.OpenElement(2, "tr");
            foreach (var header in headers)
            {
                builder.OpenElement(3, "th");
                builder.AddAttribute(4, "style", header.Width is null ? null : $"width:{header.Width}");
                builder.AddContent(5, header.Text);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(6, "tbody");
            foreach (var item in items)
            {
                builder.OpenElement(7, "tr");
                foreach (var header in headers)
                {
                    var props = new ItemColProps<TItem>(header, item);
                    builder.OpenElement(8, "td");
                    builder.AddAttribute(9, "class", "text-" + header.Align.ToString().ToLowerInvariant());
                    if (ItemColContent is null) builder.AddContent(10, props.Value);
                    else builder.AddContent(11, ItemColContent(props));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        };
    }

    public class MDataIterator<TItem> : MDataBase<TItem>
    {
        [Parameter] public RenderFragment? HeaderContent { get; set; }
        [Parameter] public RenderFragment<(IEnumerable<TItem>, Func<TItem, bool>, Action<TItem, bool>)>? ChildContent { get; set; }
        private readonly HashSet<TItem> _selected = new();
        protected override RenderFragment? Top => HeaderContent;

        protected override RenderFragment Body(List<TItem> items) => builder =>
            builder.AddContent(0, ChildContent?.Invoke((items, _selected.Contains, (item, on) => { if (on) _selected.Add(item); else _selected.Remove(item); })));
    }

    /// <summary>Nested lists of Items; Search keeps the nodes whose text contains it, with their ancestors.</summary>
    public class MTreeview<TItem, TKey> : MComponentBase
    {
        [Parameter] public IEnumerable<TItem>? Items { get; set; }
        [Parameter] public Func<TItem, TKey>? ItemKey { get; set; }
        [Parameter] public Func<TItem, string>? ItemText { get; set; }
        [Parameter] public Func<TItem, List<TItem>>? ItemChildren { get; set; }
        [Parameter] public string? Search { get; set; }
        [Parameter] public RenderFragment<TreeviewItem<TItem>>? PrependContent { get; set; }
        [Parameter] public RenderFragment<TreeviewItem<TItem>>? AppendContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder);
            builder.AddContent(4, Nodes(Items));
            builder.CloseElement();
        }

        private bool Matches(TItem item) => string.IsNullOrEmpty(Search)
            || ItemText!(item).Contains(Search, StringComparison.OrdinalIgnoreCase)
            || (ItemChildren?.Invoke(item) ?? []).Any(Matches);

        private RenderFragment Nodes(IEnumerable<TItem>? items) => builder =>
        {
            builder.OpenElement(0, "ul");
            foreach (var item in (items ?? []).Where(Matches))
            {
                var node = new TreeviewItem<TItem>(item);
                builder.OpenElement(1, "li");
                builder.SetKey(ItemKey!(item));
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "m-treeview-node__root");
                builder.AddContent(4, PrependContent?.Invoke(node));
                builder.OpenElement(5, "span");
                builder.AddAttribute(6, "class", "m-treeview-node__label");
                builder.AddContent(7, ItemText!(item));
                builder.CloseElement();
                builder.AddContent(8, AppendContent?.Invoke(node));
                builder.CloseElement();
                var children = ItemChildren?.Invoke(item);
                // Children always render here, so every node shows expanded, whereas in
                // Masa.Blazor's tree view nodes start collapsed unless opened.
                if (children?.Any() == true) builder.AddContent(9, Nodes(children));
                builder.CloseElement();
            }
            builder.CloseElement();
        };
    }
}
