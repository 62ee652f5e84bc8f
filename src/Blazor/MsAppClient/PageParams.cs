namespace BelraNo.Blazor.MsAppClient;


/// <summary>
/// 页面参数
/// </summary>
public class PageParams
{
    /// <summary>
    /// 参数
    /// </summary>
    public Dictionary<string, object>? Params { get; set; }

    /// <summary>
    /// URL后面参数
    /// </summary>
    public Dictionary<string, object>? Querys { get; set; }   

}
