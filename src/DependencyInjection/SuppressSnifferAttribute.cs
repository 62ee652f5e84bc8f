namespace BelraNo.DependencyInjection;

/// <summary>Keeps a type out of the component scan.</summary>
[AttributeUsage(AttributeTargets.Class)]
public class SuppressSnifferAttribute : Attribute
{
}
