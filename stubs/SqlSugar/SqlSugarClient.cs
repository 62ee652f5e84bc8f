// Small working replacement for the SqlSugar ORM (SqlSugarCore is not served here), over SQLite through
// Microsoft.Data.Sqlite: only the members that BelraNo.Blazor and its example call, every value bound as a parameter.
// Table name: the class name. Columns: public settable properties of simple types not marked IsIgnore or Navigate;
// Id is the key, and an insert with Id 0 gets the next one.
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace SqlSugar;

public enum DbType { Sqlite }

public class ConnectionConfig
{
    public string ConnectionString { get; set; } = "";
    public DbType DbType { get; set; }
}

[AttributeUsage(AttributeTargets.Property)]
public class SugarColumn : Attribute
{
    public bool IsIgnore { get; set; }
    public string? ColumnDescription { get; set; }
    /// <summary>
    /// Only IsIgnore is read in this stub: the key and identity column is always the property named
    /// Id, whatever IsPrimaryKey and IsIdentity say, whereas SqlSugar takes the key and identity
    /// from these flags.
    /// </summary>
    public bool IsPrimaryKey { get; set; }
    public bool IsIdentity { get; set; }
}

/// <summary>Marks a navigation list: not a column.</summary>
[AttributeUsage(AttributeTargets.Property)]
public class Navigate : Attribute { }

/// <summary>A value that an async query fills in, such as a total count.</summary>
public class RefAsync<T>
{
    public T Value { get; set; } = default!;
    public static implicit operator RefAsync<T>(T value) => new() { Value = value };
    public static implicit operator T(RefAsync<T> value) => value.Value;
}

public interface ISqlSugarClient
{
    CodeFirstProvider CodeFirst { get; }
    ISugarQueryable<T> Queryable<T>() where T : class, new();
    QueryableByObject QueryableByObject(Type entityType, string shortName);
    Command Insertable<T>(T entity) where T : class, new();
    Command Updateable<T>(T entity) where T : class, new();
    Command Deleteable<T>(T entity) where T : class, new();
}

public class SqlSugarClient(ConnectionConfig config) : ISqlSugarClient
{
    public CodeFirstProvider CodeFirst => new(this);

    internal SqliteConnection Open()
    {
        var connection = new SqliteConnection(config.ConnectionString);
        connection.Open();
        return connection;
    }

    internal async Task<int> ExecuteAsync(string sql, IEnumerable<object?> values)
    {
        using var connection = Open();
        using var command = Bind(connection, sql, values);
        return await command.ExecuteNonQueryAsync();
    }

    internal async Task<List<Dictionary<string, object?>>> ReadAsync(string sql, IEnumerable<object?> values)
    {
        using var connection = Open();
        using var command = Bind(connection, sql, values);
        using var reader = await command.ExecuteReaderAsync();
        var rows = new List<Dictionary<string, object?>>();
        while (await reader.ReadAsync())
        {
            rows.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => reader.IsDBNull(i) ? null : reader.GetValue(i)));
        }
        return rows;
    }

    private static SqliteCommand Bind(SqliteConnection connection, string sql, IEnumerable<object?> values)
    {
        var command = connection.CreateCommand();
        command.CommandText = sql;
        var i = 0;
        foreach (var value in values)
        {
            command.Parameters.AddWithValue("@p" + i++, value switch { null => DBNull.Value, Enum e => Convert.ToInt64(e), _ => value });
        }
        return command;
    }

    internal static string Table(Type type) => Quote(type.Name);

    internal static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

    internal static List<PropertyInfo> Columns(Type type) => type.GetProperties()
        .Where(p => p.CanWrite && IsSimple(p.PropertyType) && p.GetCustomAttribute<SugarColumn>()?.IsIgnore != true && p.GetCustomAttribute<Navigate>() is null)
        .OrderBy(p => p.Name != "Id")
        .ToList();

    private static bool IsSimple(Type type)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime);
    }

    internal static T ToEntity<T>(Dictionary<string, object?> row) where T : new()
    {
        var entity = new T();
        foreach (var column in Columns(typeof(T)))
        {
            if (row.TryGetValue(column.Name, out var value) && value is not null)
            {
                var type = Nullable.GetUnderlyingType(column.PropertyType) ?? column.PropertyType;
                column.SetValue(entity, type.IsEnum ? Enum.ToObject(type, value)
                    : type == typeof(DateTime) ? DateTime.Parse((string)value, System.Globalization.CultureInfo.InvariantCulture)
                    : Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        return entity;
    }

    public ISugarQueryable<T> Queryable<T>() where T : class, new() => new(this);

    /// <summary>
    /// shortName is ignored here, and the prefix is stripped from the selector in Select instead;
    /// in SqlSugar it names the alias the query uses for the table.
    /// </summary>
    public QueryableByObject QueryableByObject(Type entityType, string shortName) => new(this, entityType);

    public Command Insertable<T>(T entity) where T : class, new()
    {
        var columns = Columns(typeof(T)).Where(c => c.Name != "Id" || Convert.ToInt64(c.GetValue(entity)) != 0).ToList();
        return new(this, $"INSERT INTO {Table(typeof(T))} ({string.Join(", ", columns.Select(c => Quote(c.Name)))}) VALUES ({string.Join(", ", columns.Select((_, i) => "@p" + i))})",
            columns.Select(c => c.GetValue(entity)));
    }

    public Command Updateable<T>(T entity) where T : class, new()
    {
        var columns = Columns(typeof(T)).Where(c => c.Name != "Id").ToList();
        return new(this, $"UPDATE {Table(typeof(T))} SET {string.Join(", ", columns.Select((c, i) => Quote(c.Name) + " = @p" + i))} WHERE \"Id\" = @p{columns.Count}",
            columns.Select(c => c.GetValue(entity)).Append(typeof(T).GetProperty("Id")!.GetValue(entity)));
    }

    public Command Deleteable<T>(T entity) where T : class, new() =>
        new(this, $"DELETE FROM {Table(typeof(T))} WHERE \"Id\" = @p0", [typeof(T).GetProperty("Id")!.GetValue(entity)]);
}

/// <summary>A prepared insert, update or delete.</summary>
public class Command(SqlSugarClient client, string sql, IEnumerable<object?> values)
{
    public Task<int> ExecuteCommandAsync() => client.ExecuteAsync(sql, values.ToList());
}

public class CodeFirstProvider(SqlSugarClient client)
{
    /// <summary>Creates the table of each type unless it exists.</summary>
    public void InitTables(params Type[] types)
    {
        foreach (var type in types)
        {
            // Apart from Id, columns get no declared type, and a table that already exists is left
            // unchanged, so later properties have no column in it; SqlSugar maps property types to
            // column types, and its InitTables adds new columns to an existing table.
            var columns = SqlSugarClient.Columns(type).Select(c => c.Name == "Id" ? "\"Id\" INTEGER PRIMARY KEY AUTOINCREMENT" : SqlSugarClient.Quote(c.Name));
            client.ExecuteAsync($"CREATE TABLE IF NOT EXISTS {SqlSugarClient.Table(type)} ({string.Join(", ", columns)})", []).GetAwaiter().GetResult();
        }
    }

    public void InitTables<T>() => InitTables(typeof(T));
}

public class ISugarQueryable<T>(SqlSugarClient client) where T : class, new()
{
    private string From => "FROM " + SqlSugarClient.Table(typeof(T));

    /// <summary>Page pageNumber (from 1) of pageSize records in Id order; the whole count goes into total.</summary>
    public async Task<List<T>> ToPageListAsync(int pageNumber, int pageSize, RefAsync<int> total)
    {
        total.Value = Convert.ToInt32((await client.ReadAsync($"SELECT COUNT(*) AS n {From}", []))[0]["n"]);
        var rows = await client.ReadAsync($"SELECT * {From} ORDER BY \"Id\" LIMIT @p0 OFFSET @p1", [pageSize, (Math.Max(pageNumber, 1) - 1) * pageSize]);
        return rows.Select(SqlSugarClient.ToEntity<T>).ToList();
    }

    public async Task<T?> InSingleAsync(object id) =>
        (await client.ReadAsync($"SELECT * {From} WHERE \"Id\" = @p0", [id])).Select(SqlSugarClient.ToEntity<T>).FirstOrDefault();

    public async Task<List<T>> ToListAsync() => (await client.ReadAsync($"SELECT * {From} ORDER BY \"Id\"", [])).Select(SqlSugarClient.ToEntity<T>).ToList();
}

public class QueryableByObject(SqlSugarClient client, Type entityType)
{
    /// <summary>The columns named by a selector such as "it=>new(it.Id , it.Name)", each row an object with those names.</summary>
    public SelectedQuery Select(string shortName, string selector, Type resultType)
    {
        var inner = selector[(selector.IndexOf('(') + 1)..selector.LastIndexOf(')')];
        var names = inner.Split(',').Select(n => n.Trim()).Select(n => n.StartsWith(shortName + ".") ? n[(shortName.Length + 1)..] : n).ToList();
        var columns = SqlSugarClient.Columns(entityType).Select(c => c.Name).ToHashSet();
        var unknown = names.FirstOrDefault(n => !columns.Contains(n));
        if (unknown is not null) throw new ArgumentException($"{entityType.Name} has no column {unknown}", nameof(selector));
        return new(client, $"SELECT {string.Join(", ", names.Select(SqlSugarClient.Quote))} FROM {SqlSugarClient.Table(entityType)} ORDER BY \"Id\"");
    }
}

public class SelectedQuery(SqlSugarClient client, string sql)
{
    public async Task<List<object>> ToListAsync() => (await client.ReadAsync(sql, [])).Cast<object>().ToList();
}
