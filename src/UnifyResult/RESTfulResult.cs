namespace BelraNo.UnifyResult;

/// <summary>The server's unified JSON result.</summary>
public class RESTfulResult<T>
{
    public int? StatusCode { get; set; }
    public T? Data { get; set; }
    public bool Succeeded { get; set; }
    public object? Errors { get; set; }
}
