/*
 * Sets up the example's data and navigation: Seed creates the Product table and adds twelve
 * products when the table holds none, Product defines the table's columns, and ExampleClient turns
 * navigation requests into URL changes, sending login to "/" and home to "/products".
 */
using System.ComponentModel.DataAnnotations;
using BelraNo;
using BelraNo.Blazor;
using BelraNo.Blazor.MsAppClient;
using BelraNo.Dataview;
using Microsoft.AspNetCore.Components;
using SqlSugar;

namespace Example;

/// <summary>The example's startup module.</summary>
public class ExampleStartup : IAppStartup
{
    /// <summary>Creates the products table and fills it when it is empty.</summary>
    public static void Seed(ISqlSugarClient db)
    {
        db.CodeFirst.InitTables<Product>();
        var total = new RefAsync<int>();
        db.Queryable<Product>().ToPageListAsync(1, 1, total).GetAwaiter().GetResult();
        // The count is read once before the loop and never updated inside it, so on an empty table
        // all twelve inserts run, and otherwise none do.
        for (var i = 1; total.Value == 0 && i <= 12; i++)
        {
            // i % 3 cycles the kinds: product 1 is Music, 2 is Other and 3 is Book; prices run
            // 1.5, 3, … up to 18.
            db.Insertable(new Product { Name = "Product " + i, Price = i * 1.5, Kind = (ProductKind)(i % 3) }).ExecuteCommandAsync().GetAwaiter().GetResult();
        }
    }
}

public enum ProductKind
{
    Book,
    Music,
    [Display(Name = "Other goods")] Other
}

[Dataview(Title = "Products")]
public class Product : BaseEntity
{
    [SugarColumn(ColumnDescription = "Name"), Required]
    public string Name { get; set; } = "";

    [SugarColumn(ColumnDescription = "Price")]
    public double Price { get; set; }

    [SugarColumn(ColumnDescription = "Kind")]
    public ProductKind Kind { get; set; }
}

public class ExampleClient(NavigationManager navigation) : AbsBlazorAppClient(navigation)
{
    public override void NavigationTo(string pageName, PageParams? args = null) => NavigationToUrl(pageName);

    public override void ToLoginPage() => NavigationToUrl("/");

    public override void ToHomePage() => NavigationToUrl("/products");
}
