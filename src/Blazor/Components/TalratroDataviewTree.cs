/*
 * Renders a searchable tree of entities inside a card, with per-node edit and delete buttons and a
 * modal form for editing. BuildRenderTree writes the whole markup by hand: an optional page title,
 * a toolbar with an add button and a search field, the tree or a loading skeleton, and the modal
 * form. The tree's key, text, icon and children come from the IDataviewTree methods of each item,
 * and SearchText is shared between the search field and the tree's Search filter. Edit, delete,
 * load and save go through the base class handlers, and EditRecId and EditFormVisible drive the
 * modal form. OnParametersSet moves Class and Style out of the extra attributes so that they style
 * the card rather than the tree.
 */
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using BelraNo;
using BelraNo.Blazor.MsAppClient;
using BelraNo.Dataview;

using SqlSugar;
using OneOf;
using System.Linq.Expressions;
using BlazorComponent;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.Components.Authorization;
using BelraNo.Blazor.Services;
using BelraNo.Extensions;

namespace BelraNo.Blazor.Components
{
    /// <summary>
    /// TDv must implement IDataviewTree&lt;TDv&gt;, since the tree reads keys, labels, icons and
    /// children through that interface.
    /// </summary>
    public class TalratroDataviewTree<TDv>:BaseDataviewTable<TDv> where TDv : BaseEntity, IDataviewTree<TDv>, new()
    {
        /// <summary>
        /// Starts empty so the tree shows every node until the user types.
        /// </summary>
        protected string SearchText { get; set; } = "";

        /// <summary>
        /// The sequence numbers passed to the builder must stay fixed, unique literals for each
        /// source position, because Blazor compares them between renders to decide what changed.
        /// Renumbering or reusing them can make it update the wrong elements.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // In page mode the component also sets the browser page title to Title.
            if (PageMode)
            {
                builder.OpenComponent<PageTitle>(0);
                builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
                {
                    titleBuilder.AddContent(2, Title);
                }));
                builder.CloseComponent();
            }
            builder.OpenComponent<MCard>(3);
            builder.AddComponentParameter(4, "Width", (StringNumber)"100%");
            builder.AddComponentParameter(5, "Height", (StringNumber)"100%");
            builder.AddComponentParameter(6, "Flat", true);
            builder.AddComponentParameter(7, "Style", CardStyle);
            builder.AddComponentParameter(8, "Class", CardClass);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                // A supplied HeaderContent replaces the whole toolbar, including the add button
                // and the search field, so search and adding are then gone unless that content
                // provides them.
                if (HeaderContent != null)
                {
                    cardBuilder.AddContent(10, HeaderContent);
                }
                else
                {
                    cardBuilder.OpenComponent<MToolbar>(11);
                    cardBuilder.AddComponentParameter(12, "Flat", true);
                    cardBuilder.AddComponentParameter(13, "Dark", true);
                    // Outside page mode the toolbar is dense and square-cornered to sit flush in a
                    // smaller container.
                    cardBuilder.AddComponentParameter(14, "Dense", !PageMode);
                    cardBuilder.AddComponentParameter(15, "Class", "primary " + (PageMode ? "" : "rounded-0"));
                    // The extension row holding the search field is 85 high in page mode and 55
                    // otherwise.
                    cardBuilder.AddComponentParameter(16, "ExtensionHeight", (StringNumber)(PageMode ? "85" : "55"));
                    cardBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(toolbarBuilder =>
                    {
                        if (!string.IsNullOrEmpty(Icon))
                        {
                            toolbarBuilder.OpenComponent<MAppBarNavIcon>(18);
                            toolbarBuilder.AddAttribute(19, "ChildContent", (RenderFragment)(navIconBuilder =>
                            {
                                navIconBuilder.OpenComponent<MIcon>(20);
                                navIconBuilder.AddAttribute(21, "ChildContent", (RenderFragment)(iconBuilder =>
                                {
                                    iconBuilder.AddContent(22, Icon);
                                }));
                                navIconBuilder.CloseComponent();
                            }));
                            toolbarBuilder.CloseComponent();
                        }
                        if (!string.IsNullOrEmpty(Title))
                        {
                            toolbarBuilder.OpenComponent<MToolbarTitle>(23);
                            toolbarBuilder.AddComponentParameter(24, "Style", PageMode ? "" : "font-size: 1rem;");
                            toolbarBuilder.AddAttribute(25, "ChildContent", (RenderFragment)(titleBuilder =>
                            {
                                titleBuilder.AddContent(26, Title);
                            }));
                            toolbarBuilder.CloseComponent();
                        }
                        toolbarBuilder.OpenComponent<MSpacer>(27);
                        toolbarBuilder.CloseComponent();
                        toolbarBuilder.AddMarkupContent(28, "\n                ");
                        toolbarBuilder.OpenComponent<MButton>(29);
                        toolbarBuilder.AddComponentParameter(30, "Icon", true);
                        toolbarBuilder.AddComponentParameter(31, "Link", true);
                        toolbarBuilder.AddComponentParameter(32, "Dark", true);
                        toolbarBuilder.AddComponentParameter(33, "Small", !PageMode);
                        // Passing null to EditDataHandle opens the form for a new record rather
                        // than an existing one.
                        toolbarBuilder.AddComponentParameter(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditDataHandle(null)));
                        toolbarBuilder.AddAttribute(35, "ChildContent", (RenderFragment)(buttonBuilder =>
                        {
                            buttonBuilder.OpenComponent<MIcon>(36);
                            buttonBuilder.AddComponentParameter(37, "Large", PageMode);
                            buttonBuilder.AddAttribute(38, "ChildContent", (RenderFragment)(iconBuilder =>
                            {
                                iconBuilder.AddContent(39, "mdi-plus");
                            }));
                            buttonBuilder.CloseComponent();
                        }));
                        toolbarBuilder.CloseComponent();
                    }));
                    cardBuilder.AddAttribute(40, "ExtensionContent", (RenderFragment)(extensionBuilder =>
                    {
                        extensionBuilder.OpenComponent<MTextField<string>>(41);
                        extensionBuilder.AddComponentParameter(42, "Dense", !PageMode);
                        extensionBuilder.AddComponentParameter(43, "PrependInnerIcon", "mdi-magnify");
                        // The label is null when no I18n service is present.
                        extensionBuilder.AddComponentParameter(44, "Label", I18n?.T("Search"));
                        extensionBuilder.AddComponentParameter(45, "Flat", true);
                        extensionBuilder.AddComponentParameter(46, "SoloInverted", true);
                        extensionBuilder.AddComponentParameter(47, "Rounded", true);
                        extensionBuilder.AddComponentParameter(48, "HideDetails", (StringBoolean)true);
                        extensionBuilder.AddComponentParameter(49, "Clearable", true);
                        extensionBuilder.AddComponentParameter(50, "ClearIcon", "mdi-close-circle-outline");
                        extensionBuilder.AddComponentParameter(51, "Value", SearchText);
                        // Writing SearchText triggers a re-render, which passes the new text to
                        // the tree's Search parameter so the tree filters as the user types.
                        extensionBuilder.AddComponentParameter(52, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchText = value));
                        // Blazor input components use ValueExpression to identify the bound field,
                        // for example for validation messages.
                        extensionBuilder.AddComponentParameter(53, "ValueExpression", (Expression<Func<string>>)(() => SearchText));
                        extensionBuilder.CloseComponent();
                    }));
                    cardBuilder.CloseComponent();
                }
                cardBuilder.OpenComponent<MCardText>(54);
                cardBuilder.AddComponentParameter(55, "Class", "overflow-y-auto px-0 px-sm-" + (PageMode ? "4" : "2"));
                // The scroll area takes the card height minus the header, e.g. calc(100% - 150px)
                // in page mode and calc(100% - 103px) otherwise, so only the tree scrolls.
                cardBuilder.AddComponentParameter(56, "Style", "height: calc(100% - " + (PageMode ? "150" : "103") + "px);");
                cardBuilder.AddAttribute(57, "ChildContent", (RenderFragment)(cardTextBuilder =>
                {
                    // The tree is rendered only when Items holds at least one entry; a null or
                    // empty list shows nothing here except the skeleton while loading.
                    if (Items?.Any() ?? false)
                    {
                        cardTextBuilder.OpenComponent<MTreeview<TDv, long>>(58);
                        cardTextBuilder.AddComponentParameter(59, "Class", "ma-xl-0");
                        cardTextBuilder.AddComponentParameter(60, "Hoverable", true);
                        cardTextBuilder.AddComponentParameter(61, "Activatable", true);
                        cardTextBuilder.AddComponentParameter(62, "OpenOnClick", true);
                        cardTextBuilder.AddComponentParameter(63, "Rounded", true);
                        cardTextBuilder.AddComponentParameter(64, "Transition", true);
                        cardTextBuilder.AddComponentParameter(65, "Items", Items);
                        cardTextBuilder.AddComponentParameter(66, "Dense", !PageMode);
                        cardTextBuilder.AddComponentParameter(67, "Search", SearchText);
                        // The key type long matches the MTreeview<TDv, long> type argument, so
                        // GetValue must return a value unique to each node.
                        cardTextBuilder.AddComponentParameter(68, "ItemKey", new Func<TDv, long>(r => r.GetValue()));
                        cardTextBuilder.AddComponentParameter(69, "ItemText", new Func<TDv, string>(r => r.GetLabel()));
                        cardTextBuilder.AddComponentParameter(70, "ItemChildren", new Func<TDv, List<TDv>>(r => r.GetChildren()));
                        // Remaining caller attributes go to the tree; Class and Style have already
                        // been taken out in OnParametersSet so they reach the card instead.
                        cardTextBuilder.AddMultipleAttributes(71, Attributes);
                        cardTextBuilder.AddComponentParameter(72, "PrependContent", (RenderFragment<TreeviewItem<TDv>>)(context => prependBuilder =>
                        {
                            // GetIcon is called twice per node, once to test and once to render,
                            // so it should return the same value each time.
                            if (!string.IsNullOrEmpty(context.Item.GetIcon()))
                            {
                                prependBuilder.OpenComponent<MIcon>(73);
                                prependBuilder.AddAttribute(74, "ChildContent", (RenderFragment)(iconBuilder =>
                                {
                                    iconBuilder.AddContent(75, context.Item.GetIcon());
                                }));
                                prependBuilder.CloseComponent();
                            }
                        }));
                        cardTextBuilder.AddComponentParameter(76, "AppendContent", (RenderFragment<TreeviewItem<TDv>>)(context => appendBuilder =>
                        {
                            appendBuilder.OpenComponent<MButton>(77);
                            appendBuilder.AddComponentParameter(78, "Icon", true);
                            appendBuilder.AddComponentParameter(79, "Link", true);
                            appendBuilder.AddComponentParameter(80, "Small", !PageMode);
                            // With OpenOnClick set, a click on a node toggles it; stopping
                            // propagation keeps the edit and delete clicks from also opening or
                            // closing the node.
                            appendBuilder.AddComponentParameter(81, "OnClickStopPropagation", true);
                            // Editing passes the entity's Id, while the tree itself keys nodes by
                            // GetValue.
                            appendBuilder.AddComponentParameter(82, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditDataHandle(context.Item.Id)));
                            appendBuilder.AddAttribute(83, "ChildContent", (RenderFragment)(buttonBuilder =>
                            {
                                buttonBuilder.OpenComponent<MIcon>(84);
                                buttonBuilder.AddComponentParameter(85, "Small", !PageMode);
                                buttonBuilder.AddAttribute(86, "ChildContent", (RenderFragment)(iconBuilder =>
                                {
                                    iconBuilder.AddContent(87, "mdi-pencil");
                                }));
                                buttonBuilder.CloseComponent();
                            }));
                            appendBuilder.CloseComponent();
                            appendBuilder.AddMarkupContent(88, "\n                    ");
                            appendBuilder.OpenComponent<MButton>(89);
                            appendBuilder.AddComponentParameter(90, "Icon", true);
                            appendBuilder.AddComponentParameter(91, "Link", true);
                            appendBuilder.AddComponentParameter(92, "Small", !PageMode);
                            appendBuilder.AddComponentParameter(93, "OnClickStopPropagation", true);
                            // Delete receives the whole item rather than an id.
                            appendBuilder.AddComponentParameter(94, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteDataHandle(context.Item)));
                            appendBuilder.AddAttribute(95, "ChildContent", (RenderFragment)(buttonBuilder =>
                            {
                                buttonBuilder.OpenComponent<MIcon>(96);
                                buttonBuilder.AddComponentParameter(97, "Small", !PageMode);
                                buttonBuilder.AddAttribute(98, "ChildContent", (RenderFragment)(iconBuilder =>
                                {
                                    iconBuilder.AddContent(99, "mdi-delete");
                                }));
                                buttonBuilder.CloseComponent();
                            }));
                            appendBuilder.CloseComponent();
                        }));
                        cardTextBuilder.CloseComponent();
                    }
                    // This check is independent of the one above, so while loading the skeleton
                    // appears below any tree already shown.
                    if (DataLoadingState)
                    {
                        cardTextBuilder.OpenComponent<MSkeletonLoader>(100);
                        cardTextBuilder.AddComponentParameter(101, "Class", "ma-xl-0");
                        cardTextBuilder.AddComponentParameter(102, "Type", "list-item,list-item,list-item,list-item,list-item,list-item");
                        cardTextBuilder.CloseComponent();
                    }
                }));
                cardBuilder.CloseComponent();
                cardBuilder.AddMarkupContent(103, "\n    ");
                // The modal form is rendered on every pass; EditFormVisible decides whether it
                // shows, and EditRecId tells it which record to fetch through GetEditDataHandle.
                cardBuilder.OpenComponent<TalratroDataviewModalForm<TDv>>(104);
                cardBuilder.AddComponentParameter(105, "PageMode", PageMode);
                cardBuilder.AddComponentParameter(106, "RecId", EditRecId);
                cardBuilder.AddComponentParameter(107, "GetEditDataFunc", new Func<long?, Task<TDv>>(GetEditDataHandle));
                cardBuilder.AddComponentParameter(108, "SaveDataFunc", new Func<TDv, bool, Task<bool>>(SaveDataHandle));
                cardBuilder.AddComponentParameter(109, "Visible", EditFormVisible);
                // Closing the form inside the modal writes false back here so the next render
                // keeps it hidden.
                cardBuilder.AddComponentParameter(110, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => EditFormVisible = value));
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Moves Class and Style from the caller's extra attributes to the card, e.g. Class="my-2"
        /// ends up on the MCard and not on the tree.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (Attributes?.ContainsKey("Class") ?? false)
            {
                CardClass = Attributes["Class"] as string;
                // The key is removed so the same class is not also spread onto the tree by
                // AddMultipleAttributes.
                Attributes.Remove("Class");
            }
            if (Attributes?.ContainsKey("Style") ?? false)
            {
                CardStyle = Attributes["Style"] as string;
                Attributes.Remove("Style");
            }
        }
    }
}
