/*
 * Tests the upload button, which writes files under an "uploads" folder in the context's content
 * root or hands them to a caller's handler. It also tests AxiosService, whose calls reach the
 * browser through one JS interop function, and the reflection helpers that build dataview column
 * and form lists from the attributes on the test models. All of these use the services and
 * temporary folder from LibraryContext.
 */
using BelraNo.Blazor.Components;
using BelraNo.Blazor.Services;
using BelraNo.Dataview;
using BelraNo.RequestExtensions;
using BelraNo.Supports;
using BelraNo.UnifyResult;
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BelraNo.Blazor.Tests;

/// <summary>The upload button, browser HTTP calls and the dataview metadata.</summary>
public class ServiceTests : LibraryContext
{
    /// <summary>
    /// The content root of the test environment is Folder, and the stored files are found here.
    /// </summary>
    private string Uploads => Path.Combine(Folder, "uploads");

    [Fact]
    public void UploadButtonStoresEachPickedFile()
    {
        StorageResult? result = null;
        // The result arrives asynchronously after the upload, which is why the tests wait for the
        // callback before asserting.
        var cut = Render<TalratroUploadButton>(p => p.Add(b => b.OnUploaded, r => result = r));
        // A text file and a binary file in one pick are each stored under their own name, with
        // their bytes unchanged.
        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("alpha", "a.txt"), InputFileContent.CreateFromBinary([1, 2, 3], "b.bin"));
        cut.WaitForAssertion(() => Assert.NotNull(result));
        Assert.Null(result!.Ex);
        Assert.Equal("alpha", File.ReadAllText(Path.Combine(Uploads, "a.txt")));
        Assert.Equal([1, 2, 3], File.ReadAllBytes(Path.Combine(Uploads, "b.bin")));
    }

    [Fact]
    public void UploadButtonHandsFilesToTheCallersHandlerOrReportsAFailure()
    {
        var results = new List<StorageResult>();
        var handled = new StorageResult { Msg = "handled" };
        // When an Uploaded handler is given, its result object itself is passed to OnUploaded and
        // nothing is written to disk.
        var own = Render<TalratroUploadButton>(p => p.Add(b => b.OnUploaded, r => results.Add(r)).Add(b => b.Uploaded, _ => Task.FromResult(handled)));
        own.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("x", "own.txt"));
        own.WaitForAssertion(() => Assert.Same(handled, Assert.Single(results)));
        Assert.False(File.Exists(Path.Combine(Uploads, "own.txt")));

        // A file already exists under the name that is about to be uploaded.
        Directory.CreateDirectory(Uploads);
        File.WriteAllText(Path.Combine(Uploads, "taken.txt"), "before");
        var cut = Render<TalratroUploadButton>(p => p.Add(b => b.OnUploaded, r => results.Add(r)));
        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("after", "taken.txt"));
        // results[^1] is the latest report. Uploading onto a taken name reports an exception and
        // leaves the earlier content in place.
        cut.WaitForAssertion(() => Assert.NotNull(results[^1].Ex));
        Assert.Equal("before", File.ReadAllText(Path.Combine(Uploads, "taken.txt")));
        // The failure does not stop the same button from storing the next, unused name.
        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("fresh", "fresh.txt"));
        cut.WaitForAssertion(() => Assert.Null(results[^1].Ex));
    }

    public class Payload { public string? Name { get; set; } }

    [Fact]
    public async Task AxiosCallsSendSignedHeadersAndReturnTheData()
    {
        // The matcher accepts every invocation of "MKAxios", so both the post and the get are
        // answered with the same result.
        var call = JSInterop.Setup<RESTfulResult<Payload>>("MKAxios", _ => true);
        call.SetResult(new RESTfulResult<Payload> { Succeeded = true, Data = new Payload { Name = "answer" } });
        var axios = Services.GetRequiredService<AxiosService>();
        var body = new { Id = 3 };

        Assert.Equal("answer", (await axios.Post<Payload>("api/items", body)).Data!.Name);
        Assert.Equal("answer", (await axios.Get<Payload>("api/items", new { Page = 2 })).Data!.Name);

        var post = call.Invocations.First().Arguments;
        // The post passes the method, content type, encoding and the two XSRF names first, in this
        // order.
        Assert.Equal(["post", "json", "utf-8", "XSRF-TOKEN", "X-XSRF-TOKEN"], post.Take(5));
        var headers = Assert.IsType<Dictionary<string, string>>(post[5]);
        Assert.Equal(["X-Client-Id", "X-Sign", "X-Timestamp"], headers.Keys.Order());
        // The signature can be recomputed from the timestamp header alone with
        // DefaultRequestSignAuthService.GetMasterKey.
        Assert.Equal(Services.GetRequiredService<DefaultRequestSignAuthService>().GetMasterKey(headers["X-Timestamp"]), headers["X-Sign"]);
        // The URL and the body follow as arguments six and seven.
        Assert.Equal(("api/items", (object?)body), ((string)post[6]!, post[7]));
        Assert.Equal("get", call.Invocations.Last().Arguments[0]);
    }

    [Fact]
    public void ColumnsFollowTheDataviewAttributes()
    {
        // Name takes its title "Item name" from ColumnDescription, and the others use their
        // property names. Secret (listed in QueryIgnores) and Ignored (IsIgnore) are missing,
        // while the join column Owner is listed.
        var columns = typeof(Item).GetDataviewColumnList().Select(c => (c.Item1.Name, c.Item2.Title)).ToList();
        Assert.Equal([("Name", "Item name"), ("Size", "Size"), ("Kind", "Kind"), ("Owner", "Owner")], columns);
    }

    [Fact]
    public void FormItemsLeaveOutJoinedColumnsAndKeepMarkedItemsInOrder()
    {
        // The form list differs from the column list: Secret stays in, and the join column Owner
        // is left out.
        Assert.Equal(["Name", "Size", "Kind", "Secret"], typeof(Item).GetDataviewFormItemList().Select(f => f.Item1.Name));
        var order = typeof(Order).GetDataviewFormItemList().Select(f => (f.Item1.Name, f.Item2.Title)).ToList();
        // All three Order properties are marked. Title has Order = 5 and moves behind TagId and
        // Lines, even though it is declared first.
        Assert.Equal([("TagId", "TagId"), ("Lines", "Lines"), ("Title", "Order title")], order);
    }
}
