using BlazorComponent;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using SqlSugar;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BelraNo.Blazor.Components
{
    /// <summary>
    /// A label and value pair for selection lists.
    /// </summary>
    public class DataItem<T>
    {
        public string Label { get; set; }
        public T Value { get; set; }

        public DataItem(string label, T value)
        {
            Label = label;
            Value = value;
        }

    }

    public class TalratroDataviewDetailEditTable<TDv> : TalratroDataviewTable<TDv> where TDv : BaseEntity, new()
    {
    }

    /// <summary>
    /// Base edit form: saves DataModel through SaveDataFunc and reports the outcome with a toast.
    /// </summary>
    public class BaseDataviewForm<TDv> : BaseDataviewFormParameters<TDv> where TDv : BaseEntity, new()
    {

        [Inject]
        protected IPopupService PopupService { get; set; } = null!;

        protected bool SaveLoading { get; set; } = false;

        protected TDv DataModel { get; set; }

        /// <summary>
        /// Set when a load of the record for LoadedRecId starts; a cancel or a successful save
        /// clears it, so that the record loads anew. LoadCount numbers the loads.
        /// </summary>
        protected bool Loaded { get; set; }

        private long? LoadedRecId { get; set; }

        private int LoadCount { get; set; }

        /// <summary>
        /// Starts loading the record for RecId, without awaiting it, unless it is loaded already. The
        /// result is applied on the renderer's dispatcher unless a newer load has started; a failed
        /// load is handed to the renderer like an error of the component's own.
        /// </summary>
        protected void LoadDataModel()
        {
            if (Loaded && LoadedRecId == RecId) return;
            Loaded = true;
            LoadedRecId = RecId;
            var load = ++LoadCount;
            GetEditDataFunc.Invoke(RecId).ContinueWith(result => InvokeAsync(() =>
            {
                if (load != LoadCount) return Task.CompletedTask;
                if (result.IsFaulted) return DispatchExceptionAsync(result.Exception!.InnerException!);
                DataModel = result.Result;
                StateHasChanged();
                return Task.CompletedTask;
            }));
        }

        protected virtual async Task HandleOnSave()
        {
            // The SaveLoading flag guards against a double submit while a save is pending.
            if (SaveLoading) return;
            SaveLoading = true;
            var isOk = false;
            try
            {
                // A null RecId marks the save as an insert, otherwise it is an update; an
                // exception here propagates once the flag has been reset.
                isOk = await SaveDataFunc(DataModel, RecId is null);
            }
            finally
            {
                SaveLoading = false;
            }
            if (!isOk)
            {
                if (PopupService is not null)
                    await PopupService!.ToastErrorAsync("保存失败");
                return;
            }
            Loaded = false;
            if (PopupService is not null)
                await PopupService!.ToastSuccessAsync("保存成功");


            // OnSave is raised only after a successful save.
            await OnSave.InvokeAsync(DataModel);
        }


        protected virtual async Task HandleOnCancel()
        {
            // The model is cleared before notifying the parent, so the parent sees no stale edit
            // data.
            DataModel = default!;
            Loaded = false;
            await OnCancel.InvokeAsync();
        }
    }

    public class BaseDataviewFormParameters<TDv> : ComponentBase where TDv : BaseEntity, new()
    {

        [Parameter] public string Title { get; set; } = "数据保存";

        [Parameter] public long? RecId { get; set; }

        [Parameter]
        public EventCallback<TDv> OnSave { get; set; }

        [Parameter]
        public EventCallback OnCancel { get; set; }

        /// <summary>
        /// Loads the record for a given id; a null id means a new record.
        /// </summary>
        [Parameter]
        public required Func<long?, Task<TDv>> GetEditDataFunc { get; set; }

        /// <summary>
        /// Receives the model and an is-new flag, and returns false to report failure.
        /// </summary>
        [Parameter]
        public required Func<TDv, bool, Task<bool>> SaveDataFunc { get; set; }




    }
}
