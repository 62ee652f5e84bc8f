/*
 * Uses reflection over a view type to decide which properties become table columns and form items,
 * and in what order. Properties qualify through SqlSugar column, navigation or join attributes.
 * Class-level attributes can name fields and take precedence over a property's own attribute.
 * GetDataviewFormItemList also reads the column list to reuse column titles. Attribute instances
 * are edited in place, but reflection returns fresh ones on each call, so these edits do not build
 * up across calls.
 */
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Reflection;
using SqlSugar;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Dataview;



public static class DataviewComponentExtensions
{
    internal static IEnumerable<PropertyInfo> GetAllFields(Type dvType)
    {
        // Includes non-public instance properties; private properties declared on base classes are
        // not returned.
        return dvType.GetProperties(BindingFlags.Instance | BindingFlags.Public |BindingFlags.NonPublic  | BindingFlags.FlattenHierarchy).ToList();
    }

    internal static IEnumerable<PropertyInfo> GetTableQueryFields(Type dvType, params string[] queryIgnores)
    {
        // An explicit ignore list replaces the class-level QueryIgnoresAttribute list instead of
        // adding to it.
        if (!queryIgnores.Any())
        {
            queryIgnores = dvType.GetCustomAttribute<QueryIgnoresAttribute>()?.Fields ?? Array.Empty<string>();
        }

        // A property qualifies if it has Navigate, a SugarColumn not marked IsIgnore, or
        // JoinColumnAttribute, and its name is not ignored.
        return GetAllFields(dvType)
            .Where(fieldInfo => (fieldInfo.HasAttribute<Navigate>() || (fieldInfo.HasAttribute<SugarColumn>() && fieldInfo.GetCustomAttribute<SugarColumn>()?.IsIgnore != true) || fieldInfo.HasAttribute<JoinColumnAttribute>()) && !queryIgnores.Contains(fieldInfo.Name))
            .ToList();
    }

    internal static IEnumerable<PropertyInfo> GetFormFields(Type dvType, params string[] ignores)
    {
        // Uses the same rule as the query fields but leaves out JoinColumnAttribute, so joined
        // properties never become form items. No class-level ignore list is read here.
        return GetAllFields(dvType)
         .Where(fieldInfo => (fieldInfo.HasAttribute<Navigate>() || (fieldInfo.HasAttribute<SugarColumn>() && fieldInfo.GetCustomAttribute<SugarColumn>()?.IsIgnore != true)) && !ignores.Contains(fieldInfo.Name))
         .ToList();
    }

    internal static IEnumerable<(PropertyInfo, DataviewColumnAttribute)> GetDataviewColumnList(this Type dvType)
    {
        var allFields = GetTableQueryFields(dvType).ToList();
        int orderNum = 0;
        // Class-level columns name their field through Name. Those with Order 0 get 0, 1, 2 and so
        // on in declaration order. An explicit Order is shifted by the field count: with 5 fields,
        // Order 3 becomes 8, which sorts after the low auto numbers.
        var columns = dvType.GetCustomAttributes<DataviewColumnAttribute>().Select(item =>
        {
          
            if (item.Order == 0)
            {
                item.Order = orderNum++;
            }
            else
            {
                item.Order += allFields.Count;
            }
            return item;
        }).ToList();
        // Only fields that have their own DataviewColumnAttribute or are named by a class-level
        // one are shown. If none match, every query field is shown.
        var filteredColumns = allFields.Where(field =>
            field.HasAttribute<DataviewColumnAttribute>() || columns.Any(item => item.Name == field.Name)
        ).ToList();
        // The counter restarts, so per-property auto orders begin at 0 again and can tie with
        // class-level ones. OrderBy is stable, so tied entries keep the order of the field list.
        orderNum = 0;
        return (filteredColumns.Any() ? filteredColumns : allFields)
            .Select(field =>
            {
                var display=field.GetCustomAttribute<DisplayAttribute>();
                // A class-level attribute takes precedence over the property's own. With neither,
                // a default attribute is created.
                var column = columns.FirstOrDefault(item => item.Name == field.Name) ?? field.GetCustomAttribute<DataviewColumnAttribute>() ?? new DataviewColumnAttribute();
                var sugarColumn= field.GetCustomAttribute<SugarColumn>();
                if (string.IsNullOrEmpty(column.Title))
                {
                    // The title falls back from DisplayAttribute.Name, to the SugarColumn
                    // description, to the property name.
                    column.Title = display?.Name?? sugarColumn?.ColumnDescription ?? field.Name;
                }
                column.Name = field.Name;

                if (columns.Any(item => ReferenceEquals(item, column)))
                {
                    // A class-level column got its order when it was read above.
                }
                else if (column.Order == 0)
                {
                    column.Order = orderNum++;
                }
                else
                {
                    column.Order += allFields.Count;
                }

                return (field, column);
            })
            .OrderBy(item => item.Item2.Order)
            .ToList();
    }

    public static IEnumerable<(PropertyInfo, DataviewFormItemAttribute)> GetDataviewFormItemList(this Type dvType)
    {
        var allFields = GetFormFields(dvType).ToList();
        int orderNum = 0;
        // Same numbering as for columns: Order 0 is auto-numbered in declaration order, and an
        // explicit Order is shifted by the form field count.
        var columns = dvType.GetCustomAttributes<DataviewFormItemAttribute>().Select(item =>
        {
            if (item.Order == 0)
            {
                item.Order = orderNum++;
            }
            else
            {
                item.Order += allFields.Count;
            }
            return item;
        }).ToList();

        // The column list is computed here only so that form items can borrow column titles.
        var dvColumns=dvType.GetDataviewColumnList();
        var filteredColumns = allFields.Where(field =>
            field.HasAttribute<DataviewFormItemAttribute>()|| columns.Any(item => item.Name == field.Name)
        ).ToList();

        orderNum = 0;
        // If no field has its own form item attribute or is named at class level, every form field
        // is shown.
        return (filteredColumns.Any() ?  filteredColumns : allFields)
            .Select(field =>
            {
                var display = field.GetCustomAttribute<DisplayAttribute>();
                var column = columns.FirstOrDefault(item => item.Name == field.Name) ?? field.GetCustomAttribute<DataviewFormItemAttribute>() ?? new ();
     
                // FirstOrDefault on the tuple list gives a default tuple when the field is not a
                // column, so dvColumn is null then.
                var dvColumn = dvColumns.FirstOrDefault(item => item.Item2.Name == field.Name).Item2;
                if (string.IsNullOrEmpty(column.Title))
                {
                    // The title falls back from DisplayAttribute.Name, to the column's title
                    // (which may itself come from SugarColumn), to the property name.
                    column.Title = display?.Name ?? dvColumn?.Title ?? field.Name;
                }

                if (columns.Any(item => ReferenceEquals(item, column)))
                {
                    // A class-level item got its order when it was read above.
                }
                else if (column.Order == 0)
                {
                    column.Order = orderNum++;
                }
                else
                {
                    column.Order += allFields.Count;
                }
                column.Name = field.Name;
                return (field, column);
            })
            .OrderBy(item => item.Item2.Order)
            .ToList();
    }



}
