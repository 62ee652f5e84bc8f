/*
 * Provides context objects that hand rows and edit and delete actions to table templates, and a
 * select component bound to one TDv value. The select's options come from a database table when
 * BindDv is set, from the TDv enum when no items are supplied, or else from the Items parameter.
 * OnParametersSetAsync builds the option list, and BuildRenderTree renders an MSelect over it.
 * Picking an option stores the value locally and then raises ValueChanged.
 */
using BlazorComponent;
using Masa.Blazor;
using Masa.Blazor.Presets;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using BelraNo.Extensions;
using SqlSugar;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace BelraNo.Blazor.Components;

/// <summary>
/// Gives a content template the listed rows together with the actions for editing a row by Id, or a
/// new row with null, and for deleting a row.
/// </summary>
public class TalratroDataviewTableContentContext<TDv> where TDv : BaseEntity, new()
{
    public required Action<long?> ToEditAction { get; set; }
    public required Func<TDv, Task> DeleteAction { get; set; }
    public required IEnumerable<TDv> Items { get; set; }
}

/// <summary>
/// A per-cell context: the header and row from ItemColProps, plus the same edit and delete actions.
/// </summary>
public class DataviewTableItemColContext<TDv> : ItemColProps<TDv> where TDv : BaseEntity, new()
{
    public required Action<long?> ToEditAction { get; set; }

    public required Func<TDv, Task> DeleteAction { get; set; }

    public DataviewTableItemColContext(DataTableHeader<TDv> header, TDv item) : base(header, item)
    {
    }
}

public class TalratroDataSelect<TDv>:OwningComponentBase
{
    private TDv InnerValue { get; set; } = default!;


    [Parameter]
    public List<DataItem<TDv>> Items { get; set; } = [];

    /// <summary>
    /// Both field names are put into the query text and used as the row dictionaries' keys, so they
    /// must match property names of BindDv.
    /// </summary>
    [Parameter]
    public string BindValueField { get; set; } = "Id";

    [Parameter]
    public string BindLabelField { get; set; } = "Name";
    [Parameter]public string? Label {  get; set; }  

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object>? Attributes { get; set; }

    /// <summary>
    /// When set, the options are queried again on every parameter set and replace any supplied
    /// Items.
    /// </summary>
    [Parameter]
    public  Type? BindDv { get; set; }

    [Parameter]
    public TDv Value
    {
        get => InnerValue;
        // A plain assignment, the parent's parameter among them; ValueChanged is raised only when
        // the user picks an option (BuildRenderTree).
        set
        {
            InnerValue = value;
        }
    }
    [Parameter] public EventCallback<TDv> ValueChanged { get; set; }

    public ISqlSugarClient DbClient => ScopedServices.GetRequiredService<ISqlSugarClient>();

    protected override async Task OnParametersSetAsync()
    {
        if (BindDv is not null)
        {
            // Selects only the value and label columns of the whole table. With the defaults the
            // selector becomes "it=>new(it.Id , it.Name)".
            var itemList=  await DbClient.QueryableByObject(BindDv, "it").Select("it", $"it=>new(it.{BindValueField} , it.{BindLabelField})", BindDv).ToListAsync();
            // The JSON round trip turns each selected row into a dictionary keyed by field name,
            // so the columns can be read by name.
            var data= Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string,Newtonsoft.Json.Linq.JToken>>>(Newtonsoft.Json.JsonConvert.SerializeObject(itemList));
            // The value is converted to TDv, since JSON numbers come back as long whatever the
            // column's type, for example for an int TDv.
            Items = data?.Select(item => new DataItem<TDv>(item[BindLabelField].ToString() ?? "", item[BindValueField].ToObject<TDv>()!))?.ToList()??[];

        }
        else if (Items.Count <= 0)
        {
            // The enum fallback runs only when no items were supplied; for a non-enum TDv the list
            // stays empty.
            if(typeof(TDv).IsEnum)
            {
                Items = EnumExtensions.GetEnumItemList<TDv>(typeof(TDv)).Select(item => new DataItem<TDv>(item.Label, item.Value)).ToList();
            }
        }
        await base.OnParametersSetAsync();
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Renders an MSelect from Items, with Label as the option text and Value as the option
        // value. The change callback sets Value before raising ValueChanged, so the pick shows
        // even if the parent does not bind it back.
        __Blazor.BelraNo.Blazor.Components.TalratroDataSelect.TypeInference.CreateMSelect_0<DataItem<TDv>, TDv, TDv>(__builder, 0, 1,
            Items, 2,
            u => u.Label, 3,
            u => u.Value, 4,
            Label, 5,
            true, 6,
            Attributes, 7,
            Value, 8, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<TDv>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this,
                __value => { Value = __value; return ValueChanged.InvokeAsync(__value); },
                Value)), 9, (Expression<Func<TDv>>)(() => Value));
    }
}
