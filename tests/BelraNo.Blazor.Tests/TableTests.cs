/*
 * bUnit tests for the dataview table, the tree, the modal form and the confirm popup, each
 * rendered inside MApp. RenderTable connects the table's load, save and delete functions to the
 * context's SQLite database, so a test can check its result both in the markup and in the stored
 * rows. Names reads the listed rows and Click presses a control by its icon class. WaitFor is used
 * where a later click must not run before the render it depends on has finished.
 */
using BelraNo.Blazor.Components;
using Bunit;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using Xunit;

namespace BelraNo.Blazor.Tests;

/// <summary>The record table, its iterator mode, the tree, the dialog and the confirm popup.</summary>
public class TableTests : LibraryContext
{
    /// <summary>
    /// A null id means a new record, so GetEditDataFunc returns an empty Item for it; any other id
    /// is loaded from the database. A save counts as successful only when exactly one row is
    /// inserted or updated, and a test can add more parameters through the optional callback.
    /// </summary>
    private IRenderedComponent<MApp> RenderTable(Action<ComponentParameterCollectionBuilder<TalratroDataviewTable<Item>>>? more = null) =>
        Render<MApp>(app => app.AddChildContent<TalratroDataviewTable<Item>>(table =>
        {
            table.Add(t => t.GetEditDataFunc, async id => id is null ? new Item() : (await Db.Queryable<Item>().InSingleAsync(id.Value))!);
            table.Add(t => t.SaveDataFunc, async (item, isNew) => await (isNew ? Db.Insertable(item) : Db.Updateable(item)).ExecuteCommandAsync() == 1);
            table.Add(t => t.DeleteDataFunc, item => Db.Deleteable(item).ExecuteCommandAsync());
            more?.Invoke(table);
        }));

    /// <summary>
    /// The first cell of each body row holds the Name column, because Name is the first column.
    /// </summary>
    private static List<string> Names(IRenderedComponent<MApp> cut) =>
        cut.FindAll("tbody tr td:first-child").Select(td => td.TextContent).ToList();

    /// <summary>
    /// Takes the first button or icon in document order that has the class itself or contains it.
    /// With several rows, "mdi-pencil" or "mdi-delete" therefore hits the first row.
    /// </summary>
    private static void Click(IRenderedComponent<MApp> cut, string icon) =>
        cut.FindAll("button, i").First(e => e.ClassList.Contains(icon) || e.QuerySelector("." + icon) is not null).Click();

    [Fact]
    public void TableLoadsTheFirstPageWithThePageCountInTheFooter()
    {
        // With 12 rows and 10 per page, the first page lists Item 1 to Item 10 and the footer
        // shows 12/10 rounded up, so "Page 1 / 2", joined with non-breaking spaces.
        Seed(12);
        var cut = RenderTable();
        cut.WaitForAssertion(() => Assert.Equal(Enumerable.Range(1, 10).Select(i => "Item " + i), Names(cut)));
        Assert.Contains("Page\u00A01\u00A0/\u00A02", cut.Find(".m-row span").TextContent);
        // The headers are the four dataview columns plus the Action column. Secret and Ignored are
        // not shown.
        Assert.Equal(["Item name", "Size", "Kind", "Owner", "Action"], cut.FindAll("th").Select(th => th.TextContent));
    }

    [Fact]
    public void PaginationAndPageSizeMenuLoadOtherPages()
    {
        Seed(25);
        var cut = RenderTable();
        // 25 rows at 10 per page give three pagination items.
        WaitFor(cut, () => Assert.Equal(3, cut.FindAll(".m-pagination__item").Count));
        cut.Find(".m-menu button").Click();
        // After this choice the page holds 20 rows, so the second pagination item holds the last
        // five, Item 21 to Item 25.
        cut.FindAll(".m-menu__content li")[1].Click();
        WaitFor(cut, () => Assert.Equal(20, Names(cut).Count));

        cut.FindAll(".m-pagination__item")[1].Click();
        cut.WaitForAssertion(() => Assert.Equal(Enumerable.Range(21, 5).Select(i => "Item " + i), Names(cut)));
    }

    [Fact]
    public void AddEditAndConfirmedDeleteChangeTheListedRecords()
    {
        Seed(2);
        var cut = RenderTable();
        WaitFor(cut, () => Assert.Equal(2, Names(cut).Count));

        Click(cut, "mdi-plus");
        // The add form starts with an empty Name, and the new row is listed last.
        WaitFor(cut, () => Assert.Equal("", cut.Find(".m-modal input").GetAttribute("value") ?? ""));
        cut.Find(".m-modal input").Change("Added");
        cut.Find(".m-modal__save").Click();
        WaitFor(cut, () => Assert.Equal(["Item 1", "Item 2", "Added"], Names(cut)));

        Click(cut, "mdi-pencil");
        // The pencil on the first row opens that record with its stored name.
        WaitFor(cut, () => Assert.Equal("Item 1", cut.Find(".m-modal input").GetAttribute("value")));
        cut.Find(".m-modal input").Change("Changed");
        cut.Find(".m-modal__save").Click();
        WaitFor(cut, () => Assert.Equal(["Changed", "Item 2", "Added"], Names(cut)));

        Click(cut, "mdi-delete");
        // The first dialog button cancels: the dialog closes and all three database rows remain.
        // The second button confirms the delete of the first row.
        cut.FindAll(".m-dialog button")[0].Click();
        WaitFor(cut, () => Assert.Empty(cut.FindAll(".m-dialog")));
        Assert.Equal(3, AllItems().Count);
        Click(cut, "mdi-delete");
        cut.FindAll(".m-dialog button")[1].Click();
        cut.WaitForAssertion(() => Assert.Equal(["Item 2", "Added"], Names(cut)));
    }

    [Fact]
    public void IteratorModeHandsTheItemsToBodyContent()
    {
        Seed(3);
        // When BodyContent is set, the table hands it the loaded items instead of drawing rows,
        // and this fragment just joins their names.
        var cut = RenderTable(table => table.Add(t => t.BodyContent, context => builder =>
            builder.AddContent(0, string.Join(",", context.Items.Select(i => i.Name)))));
        cut.WaitForAssertion(() => Assert.Contains("Item 1,Item 2,Item 3", cut.Markup));
    }

    [Fact]
    public void TreeShowsNodesFiltersThemAndOpensTheDialog()
    {
        // Root has one child, Leaf. AutoLoad is off, so the tree shows this list as given.
        var nodes = new List<Node> { new() { Id = 1, Label = "Root", Children = [new() { Id = 2, Label = "Leaf" }] }, new() { Id = 3, Label = "Other" } };
        var cut = Render<MApp>(app => app.AddChildContent<TalratroDataviewTree<Node>>(tree => tree
            .Add(t => t.AutoLoad, false).Add(t => t.Items, nodes).Add(t => t.Title, "Nodes")));
        Assert.Equal(["Root", "Leaf", "Other"], cut.FindAll(".m-treeview-node__label").Select(l => l.TextContent));
        // GetIcon returns the same icon for every node, so there is one folder icon per node:
        // three.
        Assert.Equal(3, cut.FindAll(".m-treeview-node__root i.mdi-folder").Count);

        // The filter "lea" keeps Leaf and its parent Root, and drops Other.
        cut.Find(".m-toolbar__extension input").Change("lea");
        Assert.Equal(["Root", "Leaf"], cut.FindAll(".m-treeview-node__label").Select(l => l.TextContent));

        // After filtering, the first pencil belongs to Root. Cancelling closes the form, and the
        // confirmed delete removes Root from the caller's own list.
        cut.FindAll("button").First(b => b.InnerHtml.Contains("mdi-pencil")).Click();
        WaitFor(cut, () => Assert.Equal("Root", cut.Find(".m-modal input").GetAttribute("value")));
        cut.Find(".m-modal__cancel").Click();
        cut.FindAll("button").First(b => b.InnerHtml.Contains("mdi-delete")).Click();
        cut.FindAll(".m-dialog button")[1].Click();
        cut.WaitForAssertion(() => Assert.Equal(["Other"], nodes.Select(n => n.Label)));
    }

    [Fact]
    public void DrawerFormLoadsTheRecordAndSavesIt()
    {
        Item? saved = null;
        var closed = false;
        var (loads, saves) = (0, 0);
        // RecId 7 is loaded through GetEditDataFunc, which counts its loads. The first save throws
        // and the second keeps the record only when it is not new.
        var cut = Render<MApp>(app => app.AddChildContent<TalratroDataviewModalForm<Item>>(form => form
            .Add(f => f.Drawer, true).Add(f => f.Visible, true).Add(f => f.RecId, 7)
            .Add(f => f.GetEditDataFunc, id => { loads++; return Task.FromResult(new Item { Id = id!.Value, Name = "Seven" }); })
            .Add(f => f.SaveDataFunc, (item, isNew) => ++saves == 1 ? Task.FromException<bool>(new InvalidOperationException("Database down"))
                : Task.FromResult((saved = isNew ? null : item) is not null))
            .Add(f => f.VisibleChanged, visible => closed = !visible)));
        WaitFor(cut, () => Assert.Equal("Seven", cut.Find(".m-drawer input").GetAttribute("value")));
        cut.Find(".m-drawer input").Change("Changed");
        // A re-render without new parameters does not fetch the record again, so the edited value
        // survives and the load count stays at 1.
        cut.Render(_ => { });
        Assert.Equal(1, loads);

        // The failed save keeps the drawer open, shows an error toast and keeps the edit.
        cut.Find(".m-modal__save").Click();
        Assert.False(closed);
        Assert.Contains("m-toast error", cut.Markup);
        Assert.Equal("Changed", cut.Find(".m-drawer input").GetAttribute("value"));
        cut.Find(".m-modal__save").Click();
        // Because RecId was given, the record is saved as existing, with id 7 and the edited name.
        // After that the drawer closes and a success toast appears.
        cut.WaitForAssertion(() => Assert.Equal((7, "Changed"), (saved?.Id, saved?.Name)));
        Assert.True(closed);
        Assert.Contains("m-toast success", cut.Markup);
    }

    [Fact]
    public async Task MiniConfirmRunsOnOkOnlyWhenConfirmed()
    {
        // MApp is rendered first, so the popup service has a host to show its dialog in.
        var cut = Render<MApp>();
        var popups = Services.GetRequiredService<IPopupService>();
        var ran = new List<string>();
        Task<bool> first = null!, second = null!;

        // Dialog calls go through the renderer's dispatcher because they change the rendered tree.
        // Here the second button confirms, so OnOk runs and the task returns true.
        await cut.InvokeAsync(() => { first = popups.MiniConfirmAsync("Sure?", AlertTypes.Warning, _ => { ran.Add("first"); return Task.CompletedTask; }); });
        Assert.Contains("Sure?", cut.Find(".m-dialog").TextContent);
        cut.FindAll(".m-dialog button")[1].Click();
        Assert.True(await first);

        await cut.InvokeAsync(() => { second = popups.MiniConfirmAsync(o => { o.Title = "Really?"; o.OnOk = _ => { ran.Add("second"); return Task.CompletedTask; }; }); });
        // The first button declines, so the task returns false and this OnOk never runs.
        cut.FindAll(".m-dialog button")[0].Click();
        Assert.False(await second);
        Assert.Equal(["first"], ran);
    }
}
