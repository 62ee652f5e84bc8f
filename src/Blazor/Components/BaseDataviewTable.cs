/*
 * A base table component for TDv records that keeps the row count, the loading flag and the
 * edit-form state, and supplies edit, save and delete handlers for derived table components to
 * call. OnInitialized takes Title from the DataviewAttribute on TDv when none is given and starts
 * in the loading state when AutoLoad is set. With AutoLoad the first render calls DataRefresh;
 * without it, the count follows the Items parameter. Each handler uses the parent's callback when
 * one is set and otherwise works on the in-memory Items list.
 */
using BlazorComponent;
using BlazorComponent.I18n;
using Masa.Blazor;
using BelraNo.Dataview;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Force.DeepCloner;

namespace BelraNo.Blazor.Components;

/// <summary>
/// TDv must derive from BaseEntity, whose Id is used to match rows, and must have a parameterless
/// constructor so that a blank record can be made for an insert.
/// </summary>
public class BaseDataviewTable<TDv>: OwningComponentBase where TDv:BaseEntity,new()
{
    #region Page Properties

    [Inject]
    protected IPopupService PopupService { [return: NotNull] get; set; } = null!;

    [Inject]
    protected I18n I18n { [return: NotNull] get; set; } = null!;

    /// <summary>
    /// Resolved from the component's own scope, so the client lives as long as this component.
    /// </summary>
    protected ISqlSugarClient DbClient => ScopedServices.GetRequiredService<ISqlSugarClient>();

    #endregion

    [Parameter] public string? Icon { get; set; }
    [Parameter] public string? Title { get; set; }
    [Parameter] public bool PageMode { get; set; }
    [Parameter] public bool Full { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }
    [Parameter] public List<TDv>? Items { get; set; }
    [Parameter]
    public required Func<long?, Task<TDv>> GetEditDataFunc { get; set; }

    [Parameter]
    public required Func<TDv, bool, Task<bool>> SaveDataFunc { get; set; }

    [Parameter]
    public required Func<TDv, Task> DeleteDataFunc { get; set; }

    [Parameter]
    public bool Border { get; set; } = true;

    [Parameter]
    public bool AutoLoad { get; set; } = true;


    [Parameter]
    public RenderFragment? HeaderContent { get; set; }

    [Parameter]
    public RenderFragment<DataviewTableItemColContext<TDv>>? ItemColContent { get; set; }

    [Parameter]
    public RenderFragment<DataviewTableItemColContext<TDv>>? ItemActionColContent { get; set; }


    protected string? CardStyle { get; set; }
    protected string? CardClass { get; set; }
    /// <summary>
    /// Starts as AutoLoad, so an auto-loading table shows as loading until DataRefresh has run.
    /// </summary>
    protected bool DataLoadingState { get; set; }
    protected bool EditFormVisible { get; set; }
    protected long? EditRecId { get; set; }
    /// <summary>
    /// SqlSugar's holder that async paging queries can fill with a total; the int assignments here
    /// store a plain count.
    /// </summary>
    protected RefAsync<int> TotalRecCount{ get; set; }=0;

    /// <summary>
    /// Does nothing here; derived tables override it to load rows. It is called after the first
    /// render and after a delete, but only when AutoLoad is set.
    /// </summary>
    protected virtual void DataRefresh()
    {
    }

    protected override async Task OnParametersSetAsync()
    {
        if (!AutoLoad)
        {
            // Without AutoLoad the count is recomputed on every parameter set, for example 3 for
            // three listed items and 0 when Items is null.
            TotalRecCount = Items?.Count??0;
        }
        await base.OnParametersSetAsync();
    }

    protected override void OnInitialized()
    {
        if (string.IsNullOrEmpty(Title))
        {
            // Stays null when TDv has no DataviewAttribute.
            Title = typeof(TDv).GetCustomAttribute<DataviewAttribute>()?.Title;
        }
        DataLoadingState = AutoLoad;
        base.OnInitialized();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // firstRender is true only once, so an automatic refresh happens once per component
            // instance.
            if (AutoLoad)
            {
                DataRefresh();
            }
        }
        base.OnAfterRender(firstRender);
    }

    /// <summary>
    /// A null recId opens the form for a new record.
    /// </summary>
    protected void EditDataHandle(long? recId=null)
    {
        EditRecId = recId;
        EditFormVisible = true;
    }

    /// <summary>
    /// Uses the callback first, then a deep clone of the listed row, then a new TDv. The clone lets
    /// form edits leave the listed row untouched until a save replaces it. First throws when no
    /// listed row has that Id.
    /// </summary>
    protected  Task<TDv> GetEditDataHandle(long? recId)
    {
        if (GetEditDataFunc is not null)
        {
            return GetEditDataFunc.Invoke(recId);
        }
        if (recId.HasValue && Items is not null)
        {
            return Task.FromResult(Items.First(x => x.Id == recId.Value).DeepClone());
        }
        return Task.FromResult(new TDv());
    }

    protected async Task<bool> SaveDataHandle(TDv data, bool isNew)
    {
        if (SaveDataFunc is not null)
        {
            return await SaveDataFunc.Invoke(data, isNew);
        }
        else
        {
            // Without a save callback, an insert appends to the local list and refreshes the
            // count; an update puts the form's copy in the listed row's place.
            if (isNew)
            {
                // When Items is null nothing is stored and the count becomes 0.
                Items?.Add(data);
                TotalRecCount = Items?.Count ?? 0;
            }
            else if (Items?.FindIndex(x => x.Id == data.Id) is int index and >= 0)
            {
                // When no listed row has the Id, the index is -1 and nothing changes, but the
                // method still returns true.
                Items[index] = data;
            }
            return true;
        }
    }

    protected async Task DeleteDataHandle(TDv data)
    {
        // The delete runs only when the user confirms; cancelling does nothing. Without a delete
        // callback the row is removed from Items.
        await PopupService.MiniConfirmAsync(options =>
        {
            // The title joins the translated word for delete and the translated Title.
            options.Title = I18n.T("Delete") + I18n.T(Title!);
            options.Type = AlertTypes.Warning;
            options.OnOk = async (args) =>
            {
                if (DeleteDataFunc is not null)
                {
                    await DeleteDataFunc.Invoke(data);
                }
                else
                {
                    Items?.Remove(data);
                    TotalRecCount = Items?.Count ?? 0;
                }
                // With AutoLoad the data is reloaded; otherwise only a re-render runs, because
                // Items was already changed in place.
                if (AutoLoad) DataRefresh(); else StateHasChanged();
            };
        });
    }
}
