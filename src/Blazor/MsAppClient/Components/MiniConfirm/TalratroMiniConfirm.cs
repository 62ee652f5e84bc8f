/*
 * Renders a confirm popup as a dialog at most 400 wide, holding a tiled alert whose row shows the
 * Title, a close button and a check button. The open state comes from the inherited Visible flag,
 * and the alert's color type comes from the inherited Type. The close button only clears Visible
 * and then waits 256 ms. The check button first awaits OnOk, if one is set, with the current
 * Visible value, and then runs the same close step.
 */
using BlazorComponent;
using System;
using System.Threading.Tasks;
using Masa.Blazor;
using Masa.Blazor.Popup.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BelraNo.Blazor.MsAppClient.Components.MiniConfirm
{
    public class TalratroMiniConfirm : Confirm
    {
        /// <summary>
        /// Visible is cleared before the delay, so a render that happens during the wait already
        /// shows the dialog closed. The 256 ms only postpones when the returned task completes, and
        /// so when HandleOnOk returns.
        /// </summary>
        protected async Task CloseHandleAsync()
        {
            Visible = false;
            await Task.Delay(256);
        }

        /// <summary>
        /// OnOk runs before the close, so it receives Visible as it is at the click. If OnOk
        /// throws, the close is skipped and the dialog stays open.
        /// </summary>
        protected async Task HandleOnOk()
        {
            if (OnOk != null)
            {
                await OnOk(new PopupOkEventArgs<bool>(Visible));
            }

            await CloseHandleAsync();
        }
        /// <summary>
        /// Sequence numbers are fixed literals that Blazor's diff uses to match frames between
        /// renders. Each must stay constant and unique within this method whenever the tree is
        /// edited.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MDialog>(0);
            // Only Value is passed, with no change callback, so the dialog's open state follows
            // Visible one way. Closing goes through CloseHandleAsync, which clears it.
            __builder.AddComponentParameter(1, "Value", (Object)RuntimeHelpers.TypeCheck<bool>(Visible));
            __builder.AddComponentParameter(2, "MaxWidth", (Object)RuntimeHelpers.TypeCheck<StringNumber>((StringNumber)400));
            __builder.AddAttribute(3, "ChildContent", ((RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<MAlert>(4);
                __builder2.AddComponentParameter(5, "Class", (Object)"mb-0");
                __builder2.AddComponentParameter(6, "Type", (Object)RuntimeHelpers.TypeCheck<AlertTypes>(Type));
                __builder2.AddComponentParameter(7, "Tile", (Object)true);
                __builder2.AddAttribute(8, "ChildContent", ((RenderFragment)((__builder3) =>
                {
                    __builder3.OpenComponent<MRow>(9);
                    __builder3.AddComponentParameter(10, "Align", (Object)RuntimeHelpers.TypeCheck<StringEnum<AlignTypes>>((StringEnum<AlignTypes>)AlignTypes.Center));
                    __builder3.AddAttribute(11, "ChildContent", ((RenderFragment)((__builder4) =>
                    {
                        __builder4.OpenComponent<MCol>(12);
                        __builder4.AddComponentParameter(13, "Class", (Object)"grow");
                        // Title fills the growing column, and the two buttons sit in shrinking
                        // columns beside it.
                        __builder4.AddAttribute(14, "ChildContent", ((RenderFragment)((__builder5) => __builder5.AddContent(15, Title))));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(16, "\n            ");
                        __builder4.OpenComponent<MCol>(17);
                        __builder4.AddComponentParameter(18, "Class", (Object)"shrink px-0");
                        __builder4.AddAttribute(19, "ChildContent", ((RenderFragment)((__builder5) =>
                        {
                            __builder5.OpenComponent<MButton>(20);
                            __builder5.AddComponentParameter(21, "Icon", (Object)true);
                            __builder5.AddComponentParameter(22, "Link", (Object)true);
                            __builder5.AddComponentParameter(23, "Dark", (Object)true);
                            // The close button calls CloseHandleAsync directly, so OnOk is never
                            // invoked from it. Passing this as the receiver lets the component
                            // handle the event and re-render.
                            __builder5.AddComponentParameter(24, "OnClick", (Object)RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(EventCallback.Factory.Create<MouseEventArgs>((object)this, new Func<Task>(this.CloseHandleAsync))));
                            __builder5.AddAttribute(25, "ChildContent", ((RenderFragment)((__builder6) =>
                            {
                                __builder6.OpenComponent<MIcon>(26);
                                __builder6.AddAttribute(27, "ChildContent", (RenderFragment)((__builder7) => __builder7.AddContent(28, "mdi-close")));
                                __builder6.CloseComponent();
                            })));
                            __builder5.CloseComponent();
                        })));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(29, "\n            ");
                        __builder4.OpenComponent<MCol>(30);
                        __builder4.AddComponentParameter(31, "Class", (Object)"shrink  px-0");
                        __builder4.AddAttribute(32, "ChildContent", ((RenderFragment)((__builder5) =>
                        {
                            __builder5.OpenComponent<MButton>(33);
                            __builder5.AddComponentParameter(34, "Icon", (Object)true);
                            __builder5.AddComponentParameter(35, "Link", (Object)true);
                            __builder5.AddComponentParameter(36, "Dark", (Object)true);
                            // The check button goes through HandleOnOk, which invokes OnOk before
                            // closing.
                            __builder5.AddComponentParameter(37, "OnClick", (Object)RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(EventCallback.Factory.Create<MouseEventArgs>((object)this, new Func<Task>(this.HandleOnOk))));
                            __builder5.AddAttribute(38, "ChildContent", ((RenderFragment)((__builder6) =>
                            {
                                __builder6.OpenComponent<MIcon>(39);
                                __builder6.AddAttribute(40, "ChildContent", (RenderFragment)((__builder7) => __builder7.AddContent(41, "mdi-check")));
                                __builder6.CloseComponent();
                            })));
                            __builder5.CloseComponent();
                        })));
                        __builder4.CloseComponent();
                    })));
                    __builder3.CloseComponent();
                })));
                __builder2.CloseComponent();
            })));
            __builder.CloseComponent();
        }
    }


}
