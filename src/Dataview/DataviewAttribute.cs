using Microsoft.AspNetCore.Components;
using BlazorComponent;
using Masa.Blazor;

namespace BelraNo.Dataview;
/// <summary>
/// Base for the grid column and form field markers; Order sets position and ComponentType names the
/// page type.
/// </summary>
public class BaseDataviewColumnAttribute : Attribute
{
    public string Title { get; set; }//标题

    public string Name { get; set; }//名称

    public int Order { get; set; }//排序

    public string ComponentType { get; set; }//页面类型
}

/// <summary>
/// 绑定dataview，用於绑定表单元素下拉框
/// </summary>
[AttributeUsage(AttributeTargets.Property, Inherited = true)]
public class BindDataviewAttribute : Attribute
{
    /// <summary>
    /// Marked required, so every use of the attribute must set the bound type.
    /// </summary>
    public required System.Type DvType { get; set; }
}


/// <summary>
/// 绑定dataview，用於绑定表单元素下拉框
/// </summary>
public class BindSelectDvsAttribute : BindDataviewAttribute
{    
    /// <summary>
    /// Value and label both default to "Id" when not set.
    /// </summary>
    public string ValueFieldName { get; set; } = "Id";

    public string LabelFieldName { get; set; } = "Id";

}



[AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = true)]
public class DataviewColumnAttribute : BaseDataviewColumnAttribute
{

    /// <summary>
    /// Columns are centred unless Align is given.
    /// </summary>
    public DataTableHeaderAlign Align { get; set; } = DataTableHeaderAlign.Center;
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = true)]
public class DataviewFormItemAttribute : BaseDataviewColumnAttribute
{

    public bool Readonly { get; set; } //是否只读

    /// <summary>
    /// These two narrow read-only mode to adding or modifying, while Readonly applies in every
    /// mode.
    /// </summary>
    public bool IsReadonlyWhenAdd { get; set; } //是否只读

    public bool IsReadonlyWhenModify { get; set; } //是否只读

}

/// <summary>
/// Marks an entity class as a data view; Title names its tables and forms.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class DataviewAttribute : Attribute
{
    public string? Title { get; set; }
}

/// <summary>
/// Names the properties that the entity's table leaves out.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class QueryIgnoresAttribute : Attribute
{
    public string[] Fields { get; set; } = [];
}

/// <summary>
/// Marks a property read from a joined table: a column of the entity's table, not of its form.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class JoinColumnAttribute : Attribute
{
}
