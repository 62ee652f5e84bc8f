// Stand-in services of the Masa.Blazor UI library (not served here): options, I18n, breakpoints and popups.
using System.Text.Json;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace BlazorComponent.I18n
{
    /// <summary>Texts from {culture}.json in the I18n folder: the current culture, then the fallback, else the key.</summary>
    public class I18n(Locale locale, string folder)
    {
        private readonly Dictionary<string, Dictionary<string, string>> _texts = new();

        public string T(string key)
        {
            foreach (var culture in new[] { locale.Current, locale.Fallback })
            {
                if (Texts(culture).TryGetValue(key, out var text)) return text;
            }
            return key;
        }

        private Dictionary<string, string> Texts(string culture)
        {
            lock (_texts)
            {
                if (!_texts.TryGetValue(culture, out var texts))
                {
                    var file = Path.Combine(folder, culture + ".json");
                    texts = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) ?? new() : new();
                    _texts[culture] = texts;
                }
                return texts;
            }
        }
    }
}

namespace Masa.Blazor
{
    public record Locale(string Current, string Fallback);

    public class ThemeOptions
    {
        public string? Primary { get; set; }
    }

    public class Theme
    {
        public (ThemeOptions Light, ThemeOptions Dark) Themes { get; } = (new ThemeOptions(), new ThemeOptions());
    }

    public class MasaBlazorOptions
    {
        public Locale Locale { get; set; } = new("en-US", "en-US");
        public Theme Theme { get; } = new();
        public void ConfigureTheme(Action<Theme> configure) => configure(Theme);
    }

    public class Breakpoint
    {
        /// <summary>The stand-in measures no browser, so it is never mobile.</summary>
        public bool Mobile => false;
    }

    public class MasaBlazor(MasaBlazorOptions options)
    {
        public Breakpoint Breakpoint { get; } = new();
        public Theme Theme => options.Theme;
    }

    public interface IMasaBuilder
    {
        IServiceCollection Services { get; }
    }

    public static class MasaBlazorServiceCollectionExtensions
    {
        private record MasaBuilder(IServiceCollection Services) : IMasaBuilder;

        public static IMasaBuilder AddMasaBlazor(this IServiceCollection services, Action<MasaBlazorOptions>? configure = null)
        {
            var options = new MasaBlazorOptions();
            configure?.Invoke(options);
            services.AddSingleton(options);
            services.AddSingleton<MasaBlazor>();
            services.AddScoped<IPopupService, PopupService>();
            return new MasaBuilder(services);
        }

        /// <summary>I18n texts from a folder relative to the app's content root.</summary>
        public static IMasaBuilder AddI18nForServer(this IMasaBuilder builder, string folder)
        {
            builder.Services.AddSingleton(sp => new BlazorComponent.I18n.I18n(sp.GetRequiredService<MasaBlazorOptions>().Locale,
                Path.Combine(sp.GetService<IHostEnvironment>()?.ContentRootPath ?? Directory.GetCurrentDirectory(), folder)));
            return builder;
        }
    }

    public interface IPopupService
    {
        Task<object?> OpenAsync(Type componentType, IDictionary<string, object?> parameters);
        Task ToastSuccessAsync(string message);
        Task ToastErrorAsync(string message);
    }

    /// <summary>An open popup: MApp renders it, and Close ends the task its opener waits on.</summary>
    public class PopupItem(Type type, IDictionary<string, object?> parameters, Action<PopupItem, object?> onClose)
    {
        public Type Type { get; } = type;
        public IDictionary<string, object?> Parameters { get; } = parameters;
        public TaskCompletionSource<object?> Result { get; } = new();
        public void Close(object? result) => onClose(this, result);
    }

    public class PopupService : IPopupService
    {
        public List<PopupItem> Popups { get; } = new();
        public List<(AlertTypes Type, string Message)> Toasts { get; } = new();
        public event Action? Changed;

        public Task<object?> OpenAsync(Type componentType, IDictionary<string, object?> parameters)
        {
            var item = new PopupItem(componentType, parameters, (popup, result) =>
            {
                Popups.Remove(popup);
                Changed?.Invoke();
                popup.Result.TrySetResult(result);
            });
            Popups.Add(item);
            Changed?.Invoke();
            return item.Result.Task;
        }

        public Task ToastSuccessAsync(string message) => Toast(AlertTypes.Success, message);

        public Task ToastErrorAsync(string message) => Toast(AlertTypes.Error, message);

        private Task Toast(AlertTypes type, string message)
        {
            var toast = (type, message);
            Toasts.Add(toast);
            Changed?.Invoke();
            _ = Task.Delay(4000).ContinueWith(_ => { Toasts.Remove(toast); Changed?.Invoke(); });
            return Task.CompletedTask;
        }
    }
}

namespace BlazorComponent
{
    /// <summary>Validates a form's model by its DataAnnotations and shows the messages in the form.</summary>
    public class FormContext(object? model, Action<List<string>> showMessages)
    {
        public bool Validate()
        {
            var results = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            var valid = model is null || System.ComponentModel.DataAnnotations.Validator.TryValidateObject(model, new(model), results, true);
            showMessages(results.Select(r => r.ErrorMessage ?? "").ToList());
            return valid;
        }
    }
}
