using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Hosting;

namespace BelraNo.Supports;

/// <summary>Stores uploaded files.</summary>
public interface IStorageProvider
{
    Task<StorageResult> AddFile(IReadOnlyList<IBrowserFile> files, bool overwrite);
}

/// <summary>What a store did: a message, and the exception when it failed.</summary>
public class StorageResult
{
    public string? Msg { get; set; }
    public Exception? Ex { get; set; }
}

/// <summary>Stores each file under its own name in the folder "uploads" under the app's content root.</summary>
public class LocalStorageProvider(IHostEnvironment environment) : IStorageProvider
{
    public long MaxFileSize { get; set; } = 100 * 1024 * 1024;

    public async Task<StorageResult> AddFile(IReadOnlyList<IBrowserFile> files, bool overwrite)
    {
        var folder = Path.Combine(environment.ContentRootPath, "uploads");
        try
        {
            Directory.CreateDirectory(folder);
            foreach (var file in files)
            {
                await using var target = new FileStream(Path.Combine(folder, Path.GetFileName(file.Name)), overwrite ? FileMode.Create : FileMode.CreateNew);
                await file.OpenReadStream(MaxFileSize).CopyToAsync(target);
            }
            return new StorageResult { Msg = $"{files.Count} file(s) stored in {folder}" };
        }
        catch (Exception ex)
        {
            return new StorageResult { Msg = ex.Message, Ex = ex };
        }
    }
}
