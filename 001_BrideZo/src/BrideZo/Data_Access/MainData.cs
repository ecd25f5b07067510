using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

namespace BrideZo.Data_Access
{
    /// <summary>
    /// The application's local database: one SQLite file in its data folder, opened for each
    /// statement. The work is done at once, so the tasks returned are already complete and
    /// callers may block on them from the UI thread.
    /// </summary>
    public class MainData
    {
        /// <summary>
        /// App.gAppDataSettingsFolder's rule, written out here because App is a WPF type and
        /// WatchFolderRunner reads this database without WPF.
        /// </summary>
        public static string DataFolder = Path.Combine(Environment.GetFolderPath(Utility.isUserAdmin() ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.ApplicationData), "BrideZo");

        static MainData() => SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());

        private static TResult Run<TResult>(string sql, IDictionary<string, object> values, Func<SqliteCommand, TResult> run)
        {
            Directory.CreateDirectory(DataFolder);
            using (var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Path.Combine(DataFolder, "BrideZo.db") }.ToString()))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                foreach (var value in values ?? new Dictionary<string, object>())
                    command.Parameters.AddWithValue("@" + value.Key, value.Value ?? DBNull.Value);
                return run(command);
            }
        }

        /// <summary>
        /// Makes the table named after T, one column for each public property of T, unless it
        /// exists; gives the table's name.
        /// </summary>
        public Task<string> CheckAndCreateTable<T>(T record)
        {
            string columns = string.Join(", ", typeof(T).GetProperties().Select(p => $"\"{p.Name}\" " + (Type.GetTypeCode(p.PropertyType) switch
            {
                TypeCode.String or TypeCode.DateTime or TypeCode.Object or TypeCode.Char => "TEXT",
                TypeCode.Single or TypeCode.Double or TypeCode.Decimal => "REAL",
                _ => "INTEGER"
            })));
            Run($"CREATE TABLE IF NOT EXISTS \"{typeof(T).Name}\" ({columns})", null, c => c.ExecuteNonQuery());
            return Task.FromResult(typeof(T).Name);
        }

        /// <summary>
        /// Runs sql and gives the rows it returns.
        /// </summary>
        public Task<DataTable> WriteToDatabaseAsync(string sql, object args = null)
        {
            return Task.FromResult(Run(sql, null, c =>
            {
                var table = new DataTable();
                using (var reader = c.ExecuteReader())
                    if (reader.FieldCount > 0)
                        table.Load(reader);
                return table;
            }));
        }

        public Task<bool> InsertIntoTable(string table, Dictionary<string, object> values) =>
            Task.FromResult(Run($"INSERT INTO \"{table}\" ({string.Join(", ", values.Keys.Select(k => $"\"{k}\""))}) VALUES ({string.Join(", ", values.Keys.Select(k => "@" + k))})", values, c => c.ExecuteNonQuery() == 1));
    }
}
