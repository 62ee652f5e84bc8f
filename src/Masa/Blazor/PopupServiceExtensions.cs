/*
 * Opens the mini confirm component as a popup and turns the service's result into a bool, with
 * options built either by a caller delegate or from a title, alert type and ok handler.
 */
using BlazorComponent;
using Microsoft.AspNetCore.Components;
using BelraNo.Blazor.MsAppClient.Components.MiniConfirm;

namespace Masa.Blazor;

public static class PopupServiceExtensions
{
    public static async Task<bool> MiniConfirmAsync(this IPopupService service, Action<MiniConfirmOptions> parameters)
    {
        var options = new MiniConfirmOptions();
        // The delegate fills a fresh options object, so fields it leaves alone keep their
        // defaults.
        parameters(options);

        var opened = await service.OpenAsync(typeof(TalratroMiniConfirm), ComponentExtensions.ToParameters(options));
        // Only a boxed true gives true; null or any non-bool result gives false.
        return opened is bool confirmed && confirmed;
    }

    public static async Task<bool> MiniConfirmAsync(this IPopupService service, string title, AlertTypes type, Func<PopupOkEventArgs<bool>, Task> onOk)
    {
        var options = new MiniConfirmOptions
        {
            Title = title,
            Type = type,
            OnOk = onOk
        };

        var opened = await service.OpenAsync(typeof(TalratroMiniConfirm), ComponentExtensions.ToParameters(options));
        return opened is bool confirmed && confirmed;
    }
}
public class MiniConfirmOptions
{
    public Func<PopupOkEventArgs<bool>, Task> OnOk { get; set; }
    public string Title { get; set; }
    public AlertTypes Type { get; set; }
}
