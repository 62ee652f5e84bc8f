namespace BelraNo.Extensions;

public static class DictionaryExtensions
{
    /// <summary>Adds each entry of values to the dictionary, replacing those of the same key; returns the dictionary.</summary>
    public static Dictionary<string, string> AddOrUpdate(this Dictionary<string, string> dictionary, Dictionary<string, string> values)
    {
        foreach (var (key, value) in values)
        {
            dictionary[key] = value;
        }
        return dictionary;
    }
}
