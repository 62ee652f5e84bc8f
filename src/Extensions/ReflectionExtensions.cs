/*
 * Tests whether a member carries attribute T, optionally counting inherited ones.
 */
using System.Reflection;

namespace BelraNo.Extensions;

public static class ReflectionExtensions
{
    public static bool HasAttribute<T>(this MemberInfo member, bool inherit) where T : Attribute => member.IsDefined(typeof(T), inherit);
}
