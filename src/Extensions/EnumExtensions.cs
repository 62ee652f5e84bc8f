using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace BelraNo.Extensions;

public static class EnumExtensions
{
    /// <summary>Each member of the enum: its Display name (else its name) as Label, and its Value.</summary>
    public static List<(string Label, T Value)> GetEnumItemList<T>(Type enumType) =>
        Enum.GetValues(enumType).Cast<T>()
            .Select(value => (enumType.GetField(value!.ToString()!)?.GetCustomAttribute<DisplayAttribute>()?.Name ?? value.ToString()!, value))
            .ToList();
}
