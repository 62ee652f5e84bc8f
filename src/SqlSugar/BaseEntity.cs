namespace SqlSugar;

/// <summary>The base of every record: its key.</summary>
public class BaseEntity
{
    public long Id { get; set; }
}
