// Plain stand-in for the Masa.Blazor UI library, which is not served here: the value types, services and
// components that BelraNo.Blazor and its example call, rendering plain HTML. Written from those calls only.
namespace BlazorComponent
{
    /// <summary>A value given either as text or as a number.</summary>
    public class StringNumber(string value)
    {
        public static implicit operator StringNumber(string value) => new(value);
        public static implicit operator StringNumber(int value) => new(value.ToString());
        public static implicit operator StringNumber(double value) => new(value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public override string ToString() => value;
    }

    /// <summary>A value given either as text (such as "auto") or as a boolean.</summary>
    public class StringBoolean(string value)
    {
        public static implicit operator StringBoolean(string value) => new(value);
        public static implicit operator StringBoolean(bool value) => new(value ? "true" : "false");
        public bool IsTrue => value != "false";
        public override string ToString() => value;
    }

    /// <summary>An enum value given either as the member or as its name.</summary>
    public class StringEnum<T>(string value) where T : struct, Enum
    {
        public static implicit operator StringEnum<T>(string value) => new(value);
        public static implicit operator StringEnum<T>(T value) => new(value.ToString());
        public override string ToString() => value.ToLowerInvariant();
    }
}

namespace Masa.Blazor
{
    public enum AlertTypes { None, Success, Info, Warning, Error }
    public enum AlignTypes { None, Start, End, Center, Baseline, Stretch }
    public enum JustifyTypes { None, Start, End, Center, SpaceBetween, SpaceAround }
    public enum DataTableHeaderAlign { Start, Center, End }
    public enum DataTableResizeMode { Auto, Overflow }

    public class DataOptions
    {
        public int Page { get; set; }
        public int ItemsPerPage { get; set; }
    }

    public class DataTableHeader<T>
    {
        public string Text { get; set; } = "";
        public string Value { get; set; } = "";
        public DataTableHeaderAlign Align { get; set; }
        public bool Sortable { get; set; }
        public BlazorComponent.StringNumber? Width { get; set; }
    }

    /// <summary>One cell of a table: Value is the item's property named by Header.Value.</summary>
    public class ItemColProps<T>(DataTableHeader<T> header, T item)
    {
        public DataTableHeader<T> Header { get; } = header;
        public T Item { get; } = item;
        public object? Value => item?.GetType().GetProperty(header.Value)?.GetValue(item);
    }

    /// <summary>What a menu hands its activator: Attrs carry the click that opens the menu.</summary>
    public class ActivatorProps(Dictionary<string, object> attrs)
    {
        public Dictionary<string, object> Attrs { get; } = attrs;
    }

    public class TreeviewItem<T>(T item)
    {
        public T Item { get; } = item;
    }

    public class PopupOkEventArgs<T>(T value)
    {
        public T Value { get; } = value;
    }

    public static class ComponentExtensions
    {
        /// <summary>The object's set properties as component parameters.</summary>
        public static IDictionary<string, object?> ToParameters(object obj) =>
            obj.GetType().GetProperties().Where(p => p.GetValue(obj) is not null).ToDictionary(p => p.Name, p => p.GetValue(obj));
    }
}
