/*
 * Gives the tests direct access to the test database and to scratch folders. Exec opens a new
 * connection for each statement and binds named parameters, AddWave inserts one waveform row
 * through it, and TempDir makes a folder unique to each call. No connection or state is shared
 * between calls.
 */
using System;
using System.IO;
using MySql.Data.MySqlClient;

namespace Zenrozo.EWS.Client.Tests
{
    /// <summary>Rows for the tests, written into the MariaDB database that db/schema.sql creates.</summary>
    internal static class Db
    {
        public const string ConnStr = "server=127.0.0.1;port=3306;database=ews;user id=ews;password=ews;SslMode=None;AllowPublicKeyRetrieval=true";

        public static void Exec(string sql, params (string, object)[] ps)
        {
            using var conn = new MySqlConnection(ConnStr);
            conn.Open();
            using var cmd = new MySqlCommand(sql, conn);
            // Each tuple is a name and a value, and the name has to match a placeholder such as
            // "@t" in the SQL text.
            foreach (var (n, v) in ps) cmd.Parameters.AddWithValue(n, v);
            cmd.ExecuteNonQuery();
        }

        public static void AddWave(string eventTime, byte[] json, byte[] wave) =>
            Exec("insert into wave_data (EventTime, JsonFile, WaveData) values (@t, @j, @w)", ("@t", eventTime), ("@j", json), ("@w", wave));

        public static string TempDir()
        {
            // The trailing separator lets callers append a file name directly, as in TempDir() +
            // "day.png".
            string dir = Path.Combine(Path.GetTempPath(), "ews-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
