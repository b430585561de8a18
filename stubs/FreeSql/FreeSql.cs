// Stand-in for FreeSql: the select chain the module uses. The SQL runs through MySql.Data (MySQL)
// or Microsoft.Data.Sqlite (SQLite), one connection per query; columns are mapped to the
// entity's properties by name, ignoring case. An expression Where reads the entity's whole table
// and filters the rows in memory with the compiled predicate.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using MySql.Data.MySqlClient;

public interface IFreeSql : IDisposable
{
    FreeSql.ISelect<T1> Select<T1>() where T1 : class;
}

namespace FreeSql.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public string Name { get; set; }
    }
}

namespace FreeSql
{
    public enum DataType { MySql, Sqlite }

    public class FreeSqlBuilder
    {
        private DataType _type;
        private string _connectionString;

        public FreeSqlBuilder UseConnectionString(DataType dataType, string connectionString)
        {
            _type = dataType;
            _connectionString = connectionString;
            return this;
        }

        public IFreeSql Build() => new Orm(_type, _connectionString);
    }

    public interface ISelect<T1> where T1 : class
    {
        ISelect<T1> WithSql(string sql, object parms = null);
        ISelect<T1> Where(Expression<Func<T1, bool>> exp);
        List<T1> ToList();
        Task<List<T1>> ToListAsync(CancellationToken cancellationToken = default);
        T1 First();
    }

    internal class Orm : IFreeSql
    {
        private readonly DataType _type;
        private readonly string _connectionString;

        public Orm(DataType type, string connectionString) { _type = type; _connectionString = connectionString; }

        public ISelect<T1> Select<T1>() where T1 : class => new Select<T1>(this);

        public void Dispose() { }

        public DbConnection Open()
        {
            DbConnection conn = _type == DataType.MySql ? new MySqlConnection(_connectionString) : new SqliteConnection(_connectionString);
            conn.Open();
            return conn;
        }
    }

    internal class Select<T1> : ISelect<T1> where T1 : class
    {
        private readonly Orm _orm;
        private string _sql;
        private object _parms;
        private Func<T1, bool> _filter = _ => true;

        public Select(Orm orm)
        {
            _orm = orm;
            string table = typeof(T1).GetCustomAttribute<DataAnnotations.TableAttribute>()?.Name ?? typeof(T1).Name;
            _sql = "select * from " + table;
        }

        /// <summary>
        /// The given SQL replaces the table query outright. FreeSql instead wraps it as a subquery
        /// that later clauses build on, whereas here any Where only filters the returned rows in
        /// memory.
        /// </summary>
        public ISelect<T1> WithSql(string sql, object parms = null) { _sql = sql; _parms = parms; return this; }

        public ISelect<T1> Where(Expression<Func<T1, bool>> exp)
        {
            var before = _filter;
            var predicate = exp.Compile();
            _filter = row => before(row) && predicate(row);
            return this;
        }

        public List<T1> ToList() => Read();

        /// <summary>
        /// The token only stops the read if it is cancelled before Task.Run starts Read. After that
        /// it is never checked, whereas FreeSql passes it on to the asynchronous database call.
        /// </summary>
        public Task<List<T1>> ToListAsync(CancellationToken cancellationToken = default) => Task.Run(Read, cancellationToken);

        public T1 First() => Read().FirstOrDefault();

        private List<T1> Read()
        {
            using var conn = _orm.Open();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = _sql;
            // Only an IDictionary<string, object> is bound as parameters. FreeSql also accepts an
            // anonymous object such as new { id = 1 }, which this stub silently ignores, leaving
            // its placeholders unbound.
            if (_parms is IDictionary<string, object> ps)
            {
                foreach (var p in ps)
                {
                    var parameter = cmd.CreateParameter();
                    parameter.ParameterName = "@" + p.Key;
                    parameter.Value = p.Value ?? DBNull.Value;
                    cmd.Parameters.Add(parameter);
                }
            }
            var rows = new List<T1>();
            using var reader = cmd.ExecuteReader();
            var props = Enumerable.Range(0, reader.FieldCount)
                .Select(i => typeof(T1).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase))
                .ToArray();
            while (reader.Read())
            {
                T1 row = Activator.CreateInstance<T1>();
                for (int i = 0; i < props.Length; i++)
                {
                    if (props[i] == null || !props[i].CanWrite || reader.IsDBNull(i)) continue;
                    props[i].SetValue(row, Convert(reader.GetValue(i), props[i].PropertyType));
                }
                if (_filter(row)) rows.Add(row);
            }
            return rows;
        }

        private static object Convert(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) && value is DateTime dt) return dt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            if (type == typeof(DateTime) && value is string s) return DateTime.Parse(s, CultureInfo.InvariantCulture);
            if (type.IsEnum) return Enum.ToObject(type, value);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
