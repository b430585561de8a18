/*
 * Creates the two FreeSql handles the client shares as static fields: one for the remote MySQL
 * results database and one for a local SQLite file. Each is built by its class's static
 * initialiser on first access, reading app.config. A missing connection string or setting
 * therefore surfaces as a type initialisation error at that first use.
 */
using System;
using System.Configuration;
using System.IO;
using FreeSql;
using Microsoft.Data.Sqlite;

namespace Zenrozo.EWS.Client.Common
{
    /// <summary>The remote MySQL database of results (connection string TencetnMySQL).</summary>
    public static class FreeSqlTencent
    {
        public static IFreeSql tencentRemoteMySQL = new FreeSqlBuilder()
            .UseConnectionString(DataType.MySql, ConfigurationManager.ConnectionStrings["TencetnMySQL"].ConnectionString).Build();
    }

    /// <summary>The local SQLite store of results, in the file appSettings LocalSqLite names.</summary>
    public static class FreeSqlLocalSqLite
    {
        public static IFreeSql freeLocalSqLite = Create();

        private static IFreeSql Create()
        {
            // The file name is resolved against the application's base directory, not the current
            // directory.
            string cs = "Data Source=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["LocalSqLite"]);
            // The table is made with plain ADO.NET before FreeSql is built, and the connection is
            // closed again. "if not exists" leaves an existing table and its rows untouched.
            using (var conn = new SqliteConnection(cs))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                cmd.CommandText = "create table if not exists LocalRealtimeResultEntity (RTEventID integer primary key, EventTime text not null, X real, Y real, Z real, ML real, LocSta integer, MLSta integer)";
                cmd.ExecuteNonQuery();
            }
            return new FreeSqlBuilder().UseConnectionString(DataType.Sqlite, cs).Build();
        }
    }
}
