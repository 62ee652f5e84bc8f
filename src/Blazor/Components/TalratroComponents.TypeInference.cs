/*
 * Renders one MSelect component into a render tree, taking its type arguments TItem, TItemValue
 * and TValue from the types of the arguments passed, so the caller need not spell them out.
 */
namespace __Blazor.BelraNo.Blazor.Components.TalratroDataSelect
{
    internal static class TypeInference
    {
        public static void CreateMSelect_0<TItem, TItemValue, TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq,
            int __seq0, global::System.Collections.Generic.IList<TItem> __arg0, int __seq1, global::System.Func<TItem, string> __arg1,
            int __seq2, global::System.Func<TItem, TItemValue> __arg2, int __seq3, string? __arg3, int __seq4, bool __arg4,
            int __seq5, global::System.Collections.Generic.IEnumerable<global::System.Collections.Generic.KeyValuePair<string, object>>? __arg5,
            int __seq6, TValue __arg6, int __seq7, global::Microsoft.AspNetCore.Components.EventCallback<TValue> __arg7,
            int __seq8, global::System.Linq.Expressions.Expression<global::System.Func<TValue>> __arg8)
        {
            // seq numbers the component frame, and __seq0 to __seq8 number its parameters in the
            // order they are added here.
            __builder.OpenComponent<global::Masa.Blazor.MSelect<TItem, TItemValue, TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Items", __arg0);
            __builder.AddComponentParameter(__seq1, "ItemText", __arg1);
            __builder.AddComponentParameter(__seq2, "ItemValue", __arg2);
            __builder.AddComponentParameter(__seq3, "Label", __arg3);
            __builder.AddComponentParameter(__seq4, "Dense", __arg4);
            // When __arg5 is null, no extra attributes are added.
            __builder.AddMultipleAttributes(__seq5, __arg5);
            // Value, ValueChanged and ValueExpression together form a two-way binding of Value;
            // ValueExpression names the bound member for validation.
            __builder.AddComponentParameter(__seq6, "Value", __arg6);
            __builder.AddComponentParameter(__seq7, "ValueChanged", __arg7);
            __builder.AddComponentParameter(__seq8, "ValueExpression", __arg8);
            __builder.CloseComponent();
        }
    }
}
