/*
 * Tests render the library's form components with bUnit, drive their inputs and buttons, and
 * assert on the records, messages, toasts and lists that come out. RenderForm and RenderDetails
 * wrap the component in MApp, so that popups and toasts raised through the popup service appear in
 * the rendered markup. The tests that need rows in a select first insert them through Db, and then
 * wait for the asynchronous load before they assert. In each select, an option value is the
 * zero-based index of the entry, and an empty option comes first.
 */
using BelraNo.Blazor.Components;
using Bunit;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Xunit;

namespace BelraNo.Blazor.Tests;

/// <summary>The inline form, the generated fields, the detail table and the data select.</summary>
public class FormTests : LibraryContext
{
    /// <summary>
    /// The load function returns the given record instance, and RecId is taken from its Id, so the
    /// form edits an existing record rather than a new one.
    /// </summary>
    private IRenderedComponent<MApp> RenderForm<TDv>(TDv record, Func<TDv, bool, Task<bool>> save, Action? cancel = null) where TDv : SqlSugar.BaseEntity, new() =>
        Render<MApp>(app => app.AddChildContent<TalratroDataviewForm<TDv>>(form => form
            .Add(f => f.RecId, record.Id)
            .Add(f => f.GetEditDataFunc, _ => Task.FromResult(record))
            .Add(f => f.SaveDataFunc, save)
            .Add(f => f.OnCancel, () => cancel?.Invoke())));

    /// <summary>
    /// The button text must match exactly; if no action button carries that text, First throws and
    /// the test fails.
    /// </summary>
    private static void ClickAction(IRenderedComponent<MApp> cut, string text) =>
        cut.FindAll(".m-card-actions button").First(b => b.TextContent == text).Click();

    [Fact]
    public void InlineFormSavesTheTypedRecordWithAToast()
    {
        Item? saved = null;
        // The save callback keeps the item only when isNew is false, so a form that treated Id 5
        // as a new record would leave saved null and make the assertion below throw.
        var cut = RenderForm(new Item { Id = 5, Name = "Old", Kind = Kind.Small }, (item, isNew) => { saved = isNew ? null : item; return Task.FromResult(true); });
        // WaitFor is needed because the fields appear only after the asynchronous load; only the
        // first child of each label is compared, so other content inside a label is ignored.
        WaitFor(cut, () => Assert.Equal(["Item name", "Size", "Kind", "Secret"], cut.FindAll("label").Select(l => l.FirstChild!.TextContent.Trim())));
        cut.Find("input").Change("New");
        // Value "1" is the second entry, Kind.Big, as the enum select test shows.
        cut.Find("select").Change("1");
        ClickAction(cut, "SaveText");
        Assert.Equal(("New", Kind.Big), (saved!.Name, saved.Kind));
        // The toast's class comes from its type in lower case, so a successful save shows up as
        // .m-toast.success.
        Assert.Contains("保存成功", cut.Find(".m-toast.success").TextContent);
    }

    [Fact]
    public void InlineFormStopsAtValidationShowsFailureAndCancels()
    {
        var saves = 0;
        var cancelled = false;
        // On the first call, ++saves makes saves 1, and 1 > 1 is false, so the first save that
        // gets past validation reports failure; any later call reports success.
        var cut = RenderForm(new Item { Id = 5, Name = "Old" }, (_, _) => Task.FromResult(++saves > 1), () => cancelled = true);
        WaitFor(cut, () => cut.Find("input"));
        // An empty name fails validation, so the save callback must not run, and saves stays 0.
        cut.Find("input").Change("");
        ClickAction(cut, "SaveText");
        Assert.Equal(0, saves);
        Assert.Contains("Name is required", cut.Find(".m-messages").TextContent);

        cut.Find("input").Change("Valid");
        ClickAction(cut, "SaveText");
        Assert.Equal(1, saves);
        Assert.Contains("保存失败", cut.Find(".m-toast.error").TextContent);
        ClickAction(cut, "CancelText");
        Assert.True(cancelled);
    }

    [Fact]
    public async Task InlineFormHandsAFailedLoadToTheRenderer()
    {
        // A pending task lets the first render finish before the load fails on the asynchronous
        // path.
        var load = new TaskCompletionSource<Item>();
        Render<TalratroDataviewForm<Item>>(form => form
            .Add(f => f.GetEditDataFunc, _ => load.Task)
            .Add(f => f.SaveDataFunc, (_, _) => Task.FromResult(true)));
        load.SetException(new InvalidOperationException("No such record"));
        // The exception is expected on the renderer's unhandled-exception task; if none arrives
        // within five seconds, WaitAsync throws TimeoutException.
        var error = await Renderer.UnhandledException.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal("No such record", error.Message);
    }

    [Fact]
    public void GeneratedFieldsBindATableSelectAndADetailTable()
    {
        // The tags are inserted without an Id, so they get Ids 1 and 2 in insertion order before
        // the form loads them.
        Db.Insertable(new Tag { Name = "Red" }).ExecuteCommandAsync().Wait();
        Db.Insertable(new Tag { Name = "Blue" }).ExecuteCommandAsync().Wait();
        var order = new Order { Id = 1, Title = "First", Lines = [new Line { Id = 1, Text = "Line one" }] };
        var cut = Render<TalratroDynamicDataFormItems<Order>>(p => p.Add(f => f.Model, order));
        WaitFor(cut, () => Assert.Equal(["", "Red", "Blue"], cut.FindAll("select option").Select(o => o.TextContent)));
        // The title field is expected to be the last label.
        Assert.Equal("Order title", cut.FindAll("label")[^1].FirstChild!.TextContent.Trim());
        Assert.Contains("Line one", cut.Find(".m-data-table").TextContent);

        // Value "1" picks the second tag, Blue, whose Id is 2, and the form writes that Id back
        // into the model.
        cut.Find("select").Change("1");
        Assert.Equal(2, order.TagId);
    }

    [Fact]
    public void NullNavigateListBecomesAListOfThePropertyType()
    {
        var order = new Order { Id = 1 };
        Render<TalratroDynamicDataFormItems<Order>>(p => p.Add(f => f.Model, order));
        Assert.IsType<List<Line>>(order.Lines);
    }

    private (IRenderedComponent<MApp> Cut, List<Line> Lines) RenderDetails()
    {
        var lines = new List<Line> { new() { Id = 1, Text = "One" }, new() { Id = 2, Text = "Two" } };
        // AutoLoad is false, so the table shows exactly the given list, and the tests read the
        // edits back from that same list instance.
        var cut = Render<MApp>(app => app.AddChildContent<TalratroDataviewDetailEditTable<Line>>(table => table
            .Add(t => t.Items, lines).Add(t => t.AutoLoad, false).Add(t => t.Title, "Lines")));
        return (cut, lines);
    }

    private static void SaveDialog(IRenderedComponent<MApp> cut, string text)
    {
        // The modal opens only after the click has been handled, so the test waits for its input
        // before typing.
        WaitFor(cut, () => cut.Find(".m-modal input"));
        cut.Find(".m-modal input").Change(text);
        cut.Find(".m-modal__save").Click();
    }

    [Fact]
    public void DetailTableAddsARowToTheList()
    {
        var (cut, lines) = RenderDetails();
        // This button is found by its icon markup, because it has no text.
        cut.FindAll("button").First(b => b.InnerHtml.Contains("mdi-plus")).Click();
        SaveDialog(cut, "Three");
        Assert.Equal(["One", "Two", "Three"], lines.Select(l => l.Text));
        Assert.Equal(3, cut.FindAll("tbody tr").Count);
    }

    [Fact]
    public void DetailTableEditReplacesTheListedRow()
    {
        var (cut, lines) = RenderDetails();
        var first = lines[0];
        cut.FindAll("i.mdi-pencil")[0].Click();
        SaveDialog(cut, "Uno");
        Assert.Equal(["Uno", "Two"], lines.Select(l => l.Text));
        // An edit puts a new instance into the list in place of the old one, rather than changing
        // the old one.
        Assert.NotSame(first, lines[0]);
    }

    [Fact]
    public void DetailTableDeleteRemovesTheRowWithoutACallback()
    {
        var (cut, lines) = RenderDetails();
        // Index 1 is the second row's delete icon, and the dialog's second button confirms the
        // deletion.
        cut.FindAll("i.mdi-delete")[1].Click();
        cut.FindAll(".m-dialog button")[1].Click();
        // The removal happens only after the confirm popup's result arrives, so the assertion is
        // retried until it holds.
        cut.WaitForAssertion(() => Assert.Equal(["One"], lines.Select(l => l.Text)));
        Assert.Single(cut.FindAll("tbody tr"));
    }

    [Fact]
    public void EnumSelectListsTheMembersByDisplayName()
    {
        Kind? chosen = null;
        // Setting Value at render time is expected not to raise ValueChanged, so chosen stays
        // null.
        var cut = Render<TalratroDataSelect<Kind>>(p => p.Add(s => s.Label, "Kind").Add(s => s.ValueChanged, value => chosen = value).Add(s => s.Value, Kind.Small));
        Assert.Equal(["", "Small", "Very big"], cut.FindAll("option").Select(o => o.TextContent));
        Assert.Null(chosen);
        cut.Find("select").Change("1");
        Assert.Equal(Kind.Big, chosen);
    }

    [Fact]
    public void TableSelectTakesTheValueFieldAsTheSelectsValueType()
    {
        Db.Insertable(new Tag { Name = "Red" }).ExecuteCommandAsync().Wait();
        int? chosen = null;
        var cut = Render<TalratroDataSelect<int>>(p => p.Add(s => s.BindDv, typeof(Tag)).Add(s => s.ValueChanged, value => chosen = value));
        WaitFor(cut, () => Assert.Equal(["", "Red"], cut.FindAll("option").Select(o => o.TextContent)));
        // Value "0" is the first row, Red, and the select reports its Id, 1.
        cut.Find("select").Change("0");
        Assert.Equal(1, chosen);
    }
}
