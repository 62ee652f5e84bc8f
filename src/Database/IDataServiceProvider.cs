using SqlSugar;

namespace BelraNo.Database;

/// <summary>Reads the records of TDv a page at a time.</summary>
public interface IDataServiceProvider<TDv> where TDv : BaseEntity, new()
{
    /// <summary>Page pageNo (from 1) of pageSize records; the whole count goes into total.</summary>
    Task<List<TDv>> GetPageListAsync(int pageNo, int pageSize, RefAsync<int> total);
}

public class SqlSugarDataServiceProvider<TDv>(ISqlSugarClient db) : IDataServiceProvider<TDv> where TDv : BaseEntity, new()
{
    public Task<List<TDv>> GetPageListAsync(int pageNo, int pageSize, RefAsync<int> total) =>
        db.Queryable<TDv>().ToPageListAsync(pageNo, pageSize, total);
}
