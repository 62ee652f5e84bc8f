/*
 * Renders a TalratroDynamicDataFormItems<TDv> with its Model parameter, inferring TDv from the
 * model passed. TDv must be a BaseEntity with a public parameterless constructor.
 */
namespace __Blazor.BelraNo.Blazor.Components.TalratroDataviewForm
{
    internal static class TypeInference
    {
        public static void CreateTalratroDynamicDataFormItems_0<TDv>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, TDv __arg0)
            where TDv : global::SqlSugar.BaseEntity, new()
        {
            __builder.OpenComponent<global::BelraNo.Blazor.Components.TalratroDynamicDataFormItems<TDv>>(seq);
            __builder.AddComponentParameter(__seq0, "Model", __arg0);
            __builder.CloseComponent();
        }
    }
}
