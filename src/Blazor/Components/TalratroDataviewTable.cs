/*
 * Shows one page at a time of TDv records from an injected data service. With no BodyContent it
 * renders an MDataTable with generated column headers and per-row edit and delete icons; otherwise
 * it renders an MDataIterator that hands the page's items to BodyContent. Both modes share an edit
 * modal form, a toolbar header with a create button, and a custom footer with a page-size menu and
 * a pager. Paging events from the view or the footer update PageNo or InnerPageRecCount and set
 * DataLoadingState; when AutoLoad is on, DataRefresh then fetches the page and re-renders.
 * OnParametersSet moves Class and Style out of Attributes into the card class and style, and takes
 * a new page size from PageRecCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BlazorComponent;
using BelraNo.Database;
using BelraNo.Dataview;
using Masa.Blazor;
using Masa.Blazor.Presets;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using OneOf.Types;
using Microsoft.Extensions.DependencyInjection;

namespace BelraNo.Blazor.Components
{
    /// <summary>
    /// Generic over the record type TDv, which must derive from SqlSugar.BaseEntity and have a
    /// parameterless constructor; row actions use each item's Id and the item itself.
    /// </summary>
    public class TalratroDataviewTable<TDv> : BaseDataviewTable<TDv> where TDv : SqlSugar.BaseEntity, new()
    {
        /// <summary>
        /// When this fragment is set, the component renders the iterator instead of the table; it
        /// receives the current page's items together with the edit and delete handlers.
        /// </summary>
        [Parameter] public RenderFragment<TalratroDataviewTableContentContext<TDv>> BodyContent { get; set; } = default!;

        /// <summary>
        /// 简单分页
        /// </summary>
        [Parameter] public bool SimplePagination { get; set; }

        /// <summary>
        /// Initial page size and also the step for the page-size menu, which offers 1 to 5 times
        /// this value, so 10 gives 10, 20, 30, 40 and 50.
        /// </summary>
        [Parameter] public int PageRecCount { get; set; } = 10;

        /// <summary>
        /// DataRefresh asks this service for one page, passing PageNo, InnerPageRecCount and
        /// TotalRecCount.
        /// </summary>
        [Inject] private IDataServiceProvider<TDv> DataServiceProvider { get; set; } = default!;

        /// <summary>
        /// One-based number of the page being shown; it is set from the view's options, from the
        /// pager's ValueChanged, or defaults to 1.
        /// </summary>
        protected int PageNo { get; set; } = 1;

        /// <summary>
        /// Page size the view and data loads actually use; OnParametersSet replaces the initial 1
        /// with PageRecCount on the first pass, because GivenPageRecCount starts at 0, unless
        /// PageRecCount is itself 0.
        /// </summary>
        protected int InnerPageRecCount { get; set; } = 1;

        /// <summary>
        /// The PageRecCount that InnerPageRecCount was last set from.
        /// </summary>
        protected int GivenPageRecCount { get; set; }

        /// <summary>
        /// Page count the view reports through OnPageCount; CreateFooter hides the footer while it
        /// is 1 or less.
        /// </summary>
        protected int PaginationCount { get; set; }

        /// <summary>
        /// Last options the view raised; only its Page is read.
        /// </summary>
        protected DataOptions? LoadDataOptions { get; set; }

        /// <summary>
        /// Built by each instance, so the "Action" header text is in its own user's language.
        /// </summary>
        protected IEnumerable<DataTableHeader<TDv>> TableHeaders { get; set; } = default!;

        /// <summary>
        /// Static placeholder of ten skeleton list items, shown as LoadingContent in both modes
        /// while DataLoadingState is true.
        /// </summary>
        protected static RenderFragment SkeletonLoaderContent => __builder2 =>
        {
            __builder2.OpenComponent<MSkeletonLoader>(0);
            __builder2.AddAttribute(1, "Class", "ma-xl-0");
            __builder2.AddAttribute(2, "Type", "list-item@10");
            __builder2.CloseComponent();
        };

        /// <summary>
        /// Sequence numbers are fixed constants that the Blazor diff uses to match frames between
        /// renders, so each call site keeps its own number: the table branch uses 11 to 51 and the
        /// iterator branch 52 to 73.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // In page mode the document title is set from Title.
            if (PageMode)
            {
                __builder.OpenComponent<PageTitle>(0);
                __builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(2, Title)));
                __builder.CloseComponent();
            }

            // The edit form is rendered in both modes; it reads EditRecId and EditFormVisible and
            // writes the closed state back through VisibleChanged.
            __builder.OpenComponent<TalratroDataviewModalForm<TDv>>(3);
            __builder.AddAttribute(4, "RecId", EditRecId);
            // Every occurrence of that text is removed from Title for the form's caption; a null
            // Title passes null.
            __builder.AddAttribute(5, "Title", Title?.Replace("管理", ""));
            __builder.AddAttribute(6, "PageMode", PageMode);
            // The form calls back into GetEditDataHandle with the record id, null for a new
            // record, and into SaveDataHandle to store the edited entity.
            __builder.AddAttribute(7, "GetEditDataFunc", new Func<long?, System.Threading.Tasks.Task<TDv>>(GetEditDataHandle));
            __builder.AddAttribute(8, "SaveDataFunc", new Func<TDv, bool, System.Threading.Tasks.Task<bool>>(SaveDataHandle));
            __builder.AddAttribute(9, "Visible", EditFormVisible);
            __builder.AddAttribute(10, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => EditFormVisible = value));
            // A saved record shows once the page is loaded again.
            __builder.AddAttribute(74, "OnSave", EventCallback.Factory.Create<TDv>(this, () => { if (AutoLoad) DataRefresh(); }));
            __builder.CloseComponent();

            // The presence of BodyContent alone decides between table mode and iterator mode.
            if (BodyContent == null)
            {
                __builder.OpenComponent<MDataTable<TDv>>(11);
                __builder.AddAttribute(12, "FixedHeader", true);
                __builder.AddAttribute(13, "Resizable", true);
                __builder.AddAttribute(14, "Headers", TableHeaders);
                __builder.AddAttribute(15, "Items", Items);
                __builder.AddAttribute(16, "ResizeMode", DataTableResizeMode.Overflow);
                __builder.AddAttribute(17, "Loading", (StringBoolean)DataLoadingState);
                __builder.AddAttribute(18, "LoadingText", I18n.T("DataLoadingText"));
                __builder.AddAttribute(19, "Style", CardStyle);
                __builder.AddAttribute(20, "Class", CardClass);
                __builder.AddMultipleAttributes(21, Attributes);
                // The built-in footer is switched off and CreateFooter supplies paging, so the
                // Page and ItemsPerPage values passed here are what drive the view's paging.
                __builder.AddAttribute(22, "HideDefaultFooter", true);
                __builder.AddAttribute(23, "Page", PageNo);
                // Option changes from the view go to HandleOnOptionsUpdate, which takes the page
                // number and reloads when AutoLoad is on.
                __builder.AddAttribute(24, "OnOptionsUpdate", EventCallback.Factory.Create<DataOptions>(this, HandleOnOptionsUpdate));
                __builder.AddAttribute(25, "ItemsPerPage", InnerPageRecCount);
                // Stores the page count the view computes, which CreateFooter uses to show the
                // footer and the pager length.
                __builder.AddAttribute(26, "OnPageCount", EventCallback.Factory.Create<int>(this, val => PaginationCount = val));
                // The server total is passed so the view computes its page count from
                // TotalRecCount rather than from the length of Items, e.g. 45 records at 10 per
                // page gives 5 pages.
                __builder.AddAttribute(27, "ServerItemsLength", (int)TotalRecCount);
                __builder.AddAttribute(28, "TopContent", (RenderFragment)(__builder2 =>
                {
                    // A supplied HeaderContent replaces the default toolbar entirely, including
                    // its create button.
                    if (HeaderContent != null)
                    {
                        __builder2.AddContent(29, HeaderContent);
                    }
                    else
                    {
                        __builder2.AddContent(30, CreateHeader());
                    }
                }));
                __builder.AddAttribute(31, "ItemColContent", (RenderFragment<ItemColProps<TDv>>)(context => __builder2 =>
                {
                    // "actions" matches the Value of the extra header added in OnInitialized, so
                    // only that column gets action content instead of a field value.
                    if (context.Header.Value == "actions")
                    {
                        if (ItemActionColContent == null)
                        {
                            __builder2.OpenComponent<MIcon>(32);
                            __builder2.AddAttribute(33, "Small", true);
                            // The pencil opens the edit form for this row's Id, while the delete
                            // icon below passes the whole item to DeleteDataHandle.
                            __builder2.AddAttribute(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditDataHandle(context.Item.Id)));
                            __builder2.AddAttribute(35, "ChildContent", (RenderFragment)(__builder3 => __builder3.AddContent(36, "mdi-pencil")));
                            __builder2.CloseComponent();
                            __builder2.OpenComponent<MIcon>(37);
                            __builder2.AddAttribute(38, "Small", true);
                            __builder2.AddAttribute(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteDataHandle(context.Item)));
                            __builder2.AddAttribute(40, "ChildContent", (RenderFragment)(__builder3 => __builder3.AddContent(41, "mdi-delete")));
                            __builder2.CloseComponent();
                        }
                        else
                        {
                            // A custom action cell gets the header, the item and both handlers, so
                            // it can offer edit and delete without reaching into this component.
                            __builder2.AddContent(42, ItemActionColContent(new DataviewTableItemColContext<TDv>(context.Header, context.Item)
                            {
                                ToEditAction = EditDataHandle,
                                DeleteAction = DeleteDataHandle
                            }));
                        }
                    }
                    else if (ItemColContent != null)
                    {
                        // ItemColContent, when set, renders every column except "actions", with
                        // the same context as the action cell.
                        __builder2.AddContent(43, ItemColContent(new DataviewTableItemColContext<TDv>(context.Header, context.Item)
                        {
                            ToEditAction = EditDataHandle,
                            DeleteAction = DeleteDataHandle
                        }));
                    }
                    else
                    {
                        // With no custom content the cell shows the value the table resolved for
                        // this column.
                        __builder2.AddContent(44, context.Value);
                    }
                }));
                __builder.AddAttribute(45, "LoadingContent", (RenderFragment)(__builder2 => __builder2.AddContent(46, SkeletonLoaderContent)));
                __builder.AddAttribute(47, "NoDataContent", (RenderFragment)(__builder2 =>
                {
                    // The empty-state text is the translated phrase followed by a full-width
                    // exclamation mark.
                    __builder2.AddContent(48, I18n?.T("No data for now"));
                    __builder2.AddContent(49, "！");
                }));
                __builder.AddAttribute(50, "FooterContent", (RenderFragment)(__builder2 => __builder2.AddContent(51, CreateFooter())));
                __builder.CloseComponent();
            }
            else
            {
                // Iterator mode wires paging, loading and footer the same way as the table, but
                // has no column headers, no cell templates and no empty-state content.
                __builder.OpenComponent<MDataIterator<TDv>>(52);
                __builder.AddAttribute(53, "Items", Items);
                __builder.AddAttribute(54, "Loading", (StringBoolean)DataLoadingState);
                __builder.AddAttribute(55, "LoadingText", I18n?.T("DataLoadingText"));
                __builder.AddAttribute(56, "Style", CardStyle);
                __builder.AddAttribute(57, "Class", CardClass);
                __builder.AddMultipleAttributes(58, Attributes);
                __builder.AddAttribute(59, "HideDefaultFooter", true);
                __builder.AddAttribute(60, "Page", PageNo);
                __builder.AddAttribute(61, "OnOptionsUpdate", EventCallback.Factory.Create<DataOptions>(this, HandleOnOptionsUpdate));
                __builder.AddAttribute(62, "ItemsPerPage", InnerPageRecCount);
                __builder.AddAttribute(63, "OnPageCount", EventCallback.Factory.Create<int>(this, val => PaginationCount = val));
                __builder.AddAttribute(64, "ServerItemsLength", (int)TotalRecCount);
                __builder.AddAttribute(65, "HeaderContent", (RenderFragment)(__builder2 =>
                {
                    if (HeaderContent != null)
                    {
                        __builder2.AddContent(66, HeaderContent);
                    }
                    else
                    {
                        __builder2.AddContent(67, CreateHeader());
                    }
                }));
                __builder.AddAttribute(68, "LoadingContent", (RenderFragment)(__builder2 => __builder2.AddContent(69, SkeletonLoaderContent)));
                // The iterator passes a tuple; only Item1, the current page's items, reaches
                // BodyContent, and the function and action in the other two members are not
                // forwarded.
                __builder.AddAttribute(70, "ChildContent", (RenderFragment<(IEnumerable<TDv>, Func<TDv, bool>, Action<TDv, bool>)>)(context => __builder2 =>
                {
                    __builder2.AddContent(71, BodyContent(new TalratroDataviewTableContentContext<TDv>
                    {
                        Items = context.Item1,
                        ToEditAction = EditDataHandle,
                        DeleteAction = DeleteDataHandle
                    }));
                }));
                __builder.AddAttribute(72, "FooterContent", (RenderFragment)(__builder2 => __builder2.AddContent(73, CreateFooter())));
                __builder.CloseComponent();
            }
        }

        /// <summary>
        /// Builds the default toolbar; the icon and title appear only when non-empty, while the
        /// plus button is always rendered.
        /// </summary>
        protected RenderFragment CreateHeader()
        {
            return __builder2 =>
            {
                __builder2.OpenComponent<MToolbar>(0);
                __builder2.AddAttribute(1, "Flat", true);
                // Page mode rounds the toolbar's top corners.
                __builder2.AddAttribute(2, "Class", PageMode ? "primary rounded-t" : "primary");
                __builder2.AddAttribute(3, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    if (!string.IsNullOrEmpty(Icon))
                    {
                        __builder3.OpenComponent<MAppBarNavIcon>(4);
                        __builder3.AddAttribute(5, "ChildContent", (RenderFragment)(__builder4 =>
                        {
                            __builder4.OpenComponent<MIcon>(6);
                            __builder4.AddAttribute(7, "ChildContent", (RenderFragment)(__builder5 => __builder5.AddContent(8, Icon)));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }
                    if (!string.IsNullOrEmpty(Title))
                    {
                        __builder3.OpenComponent<MToolbarTitle>(9);
                        // Outside page mode the title shrinks to 1rem; in page mode the style is
                        // empty.
                        __builder3.AddAttribute(10, "Style", PageMode ? "" : "font-size: 1rem;");
                        __builder3.AddAttribute(11, "ChildContent", (RenderFragment)(__builder4 => __builder4.AddContent(12, Title)));
                        __builder3.CloseComponent();
                    }

                    __builder3.OpenComponent<MSpacer>(13);
                    __builder3.CloseComponent();

                    __builder3.OpenComponent<MButton>(14);
                    __builder3.AddAttribute(15, "Icon", true);
                    __builder3.AddAttribute(16, "Link", true);
                    __builder3.AddAttribute(17, "Dark", true);
                    // Passing null to EditDataHandle opens the form for a new record rather than
                    // an existing one.
                    __builder3.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditDataHandle(null)));
                    __builder3.AddAttribute(19, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.OpenComponent<MIcon>(20);
                        __builder4.AddAttribute(21, "Large", true);
                        __builder4.AddAttribute(22, "ChildContent", (RenderFragment)(__builder5 => __builder5.AddContent(23, "mdi-plus")));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            };
        }

        /// <summary>
        /// Returns null, so no footer is rendered, while there is at most one page, e.g. 8 records
        /// at 10 per page.
        /// </summary>
        protected RenderFragment? CreateFooter()
        {
            if (PaginationCount <= 1) return null;

            return __builder2 =>
            {
                __builder2.OpenComponent<MRow>(0);
                __builder2.AddAttribute(1, "Class", "ma-2");
                __builder2.AddAttribute(2, "Align", (StringEnum<AlignTypes>)"center");
                __builder2.AddAttribute(3, "Justify", (StringEnum<JustifyTypes>)(SimplePagination ? "center" : "end"));
                __builder2.AddAttribute(4, "Style", "flex:initial !important");
                __builder2.AddAttribute(5, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    // The full footer shows "Page n / count", the page-size menu and a
                    // right-aligned pager with 8 visible buttons; simple pagination keeps only a
                    // centred pager with 4.
                    if (!SimplePagination)
                    {
                        __builder3.OpenElement(6, "span");
                        __builder3.AddAttribute(7, "class", "mr-4 grey--text");
                        __builder3.AddContent(8, I18n?.T("Page"));
                        __builder3.AddContent(9, "\u00A0");
                        __builder3.AddContent(10, PageNo);
                        __builder3.AddContent(11, "\u00A0/\u00A0");
                        __builder3.AddContent(12, PaginationCount);
                        __builder3.CloseElement();

                        __builder3.OpenComponent<MSpacer>(13);
                        __builder3.CloseComponent();

                        __builder3.OpenElement(14, "span");
                        __builder3.AddAttribute(15, "class", "grey--text");
                        __builder3.AddContent(16, I18n?.T("Items per page"));
                        __builder3.CloseElement();

                        __builder3.OpenComponent<MMenu>(17);
                        __builder3.AddAttribute(18, "OffsetY", true);
                        __builder3.AddAttribute(19, "ActivatorContent", (RenderFragment<ActivatorProps>)(context => __builder4 =>
                        {
                            __builder4.OpenComponent<MButton>(20);
                            __builder4.AddAttribute(21, "Dark", true);
                            __builder4.AddAttribute(22, "Text", true);
                            __builder4.AddAttribute(23, "Color", "primary");
                            __builder4.AddAttribute(24, "Class", "mr-2");
                            __builder4.AddMultipleAttributes(25, context.Attrs);
                            __builder4.AddAttribute(26, "ChildContent", (RenderFragment)(__builder5 =>
                            {
                                // The menu button shows the page size currently in use, not
                                // PageRecCount.
                                __builder5.AddContent(27, InnerPageRecCount);
                                __builder5.OpenComponent<MIcon>(28);
                                __builder5.AddAttribute(29, "ChildContent", (RenderFragment)(__builder6 => __builder6.AddContent(30, "mdi-chevron-down")));
                                __builder5.CloseComponent();
                            }));
                            __builder4.CloseComponent();
                        }));
                        __builder3.AddAttribute(31, "ChildContent", (RenderFragment)(__builder4 =>
                        {
                            __builder4.OpenComponent<MList>(32);
                            __builder4.AddAttribute(33, "ChildContent", (RenderFragment)(__builder5 =>
                            {
                                // Menu entries are multiples of PageRecCount rather than of the
                                // current size, so choosing 30 still offers 10 to 50.
                                for (var i = 1; i <= 5; i++)
                                {
                                    // The click handler takes this item's own page size.
                                    var number = i * PageRecCount;
                                    __builder5.OpenComponent<MListItem>(34);
                                    __builder5.AddAttribute(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => InnerPageRecCountChangeHandle(number)));
                                    __builder5.AddAttribute(36, "ChildContent", (RenderFragment)(__builder6 =>
                                    {
                                        __builder6.OpenComponent<MListItemTitle>(37);
                                        __builder6.AddAttribute(38, "ChildContent", (RenderFragment)(__builder7 => __builder7.AddContent(39, number)));
                                        __builder6.CloseComponent();
                                    }));
                                    // Each menu item is keyed by its index 1 to 5, which stays
                                    // stable across renders.
                                    __builder5.SetKey(i);
                                    __builder5.CloseComponent();
                                }
                            }));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }

                    // OnInput goes to PageNoChangeHandle to reload, and ValueChanged stores the
                    // chosen page in PageNo.
                    __builder3.OpenComponent<MPagination>(40);
                    __builder3.AddAttribute(41, "OnInput", EventCallback.Factory.Create<int>(this, PageNoChangeHandle));
                    __builder3.AddAttribute(42, "Length", PaginationCount);
                    __builder3.AddAttribute(43, "TotalVisible", (StringNumber)(SimplePagination ? 4 : 8));
                    __builder3.AddAttribute(44, "Value", PageNo);
                    __builder3.AddAttribute(45, "ValueChanged", EventCallback.Factory.Create<int>(this, value => PageNo = value));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            };
        }

        /// <summary>
        /// Runs whenever the parent supplies parameters, and rebuilds CardClass from scratch each
        /// time, so classes from an earlier pass are not carried over.
        /// </summary>
        protected override void OnParametersSet()
        {
            // Adds the full-size class in page mode or when Full is set.
            CardClass = PageMode || Full ? "mk-dv-table mk-table-full" : "mk-dv-table";

            // Class is appended to CardClass and removed from Attributes, so AddMultipleAttributes
            // cannot pass a second Class that would replace CardClass.
            if (Attributes?.ContainsKey("Class") ?? false)
            {
                CardClass = CardClass + " " + (Attributes["Class"] as string);
                Attributes.Remove("Class");
            }

            if (Attributes?.ContainsKey("Style") ?? false)
            {
                // A Style attribute replaces CardStyle outright; a non-string value gives an empty
                // style. It is removed from Attributes for the same reason as Class.
                CardStyle = Attributes["Style"] as string ?? "";
                Attributes.Remove("Style");

            }

            // Follows PageRecCount only when the parent sets a new one, so a page size picked from
            // the footer menu stays when the parent merely re-renders this component.
            if (PageRecCount != GivenPageRecCount) InnerPageRecCount = GivenPageRecCount = PageRecCount;
        }

        /// <summary>
        /// Loads page PageNo of InnerPageRecCount records into Items and TotalRecCount, then clears
        /// DataLoadingState and renders again.
        /// </summary>
        protected override async void DataRefresh()
        {
            // Results land in Items before the loading flag clears. Re-rendering through
            // InvokeAsync runs StateHasChanged on the component's dispatcher, since the handlers
            // call this without awaiting it.
            Items = await DataServiceProvider.GetPageListAsync(PageNo, InnerPageRecCount, TotalRecCount);
            DataLoadingState = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Headers are built with one per column returned by GetDataviewColumnList, taking Title,
        /// Align and Name from each tuple's second member, plus a trailing "actions" column; none
        /// is sortable. base.OnInitialized runs after they exist.
        /// </summary>
        protected override void OnInitialized()
        {
            // The ??= keeps the header list built first; columns and the action header are not
            // rebuilt for this instance after that.
            TableHeaders ??= typeof(TDv).GetDataviewColumnList()
                    .Select(item => new DataTableHeader<TDv>
                    {
                        Text = item.Item2.Title,
                        Align = item.Item2.Align,
                        Sortable = false,
                        Value = item.Item2.Name
                    })
                    .Concat(new[]
                    {
                        new DataTableHeader<TDv>
                        {
                            // The Action text is translated once, when the headers are built.
                            Text = I18n.T("Action"),
                            Value = "actions",
                            Sortable = false,
                            Width = "100px",
                             Align = DataTableHeaderAlign.Center
                        }
                    });

            base.OnInitialized();
        }


        /// <summary>
        /// With AutoLoad, loading is set before the refresh so the skeleton shows while new data is
        /// fetched; without it nothing is fetched, so nothing is loading.
        /// </summary>
        protected void InnerPageRecCountChangeHandle(int pageRecCount)
        {
            // PageNo is left as it is when the size changes, so the same page number is fetched at
            // the new size.
            InnerPageRecCount = pageRecCount;
            DataLoadingState = AutoLoad;

            if (AutoLoad) DataRefresh();
        }

        /// <summary>
        /// The argument is not read; the reload uses PageNo, which the pager's ValueChanged sets.
        /// </summary>
        protected void PageNoChangeHandle(int pageNo)
        {
            DataLoadingState = AutoLoad;

            if (AutoLoad) DataRefresh();
        }

        /// <summary>
        /// Only the page is taken from the options, and null options give page 1; the page size
        /// stays InnerPageRecCount, whatever the options contain.
        /// </summary>
        protected void HandleOnOptionsUpdate(DataOptions options)
        {
            LoadDataOptions = options;

            PageNo = LoadDataOptions?.Page ?? 1;
            DataLoadingState = AutoLoad;

            if (AutoLoad) DataRefresh();
        }
    }
}
