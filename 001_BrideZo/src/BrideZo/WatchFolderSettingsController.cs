/*
 * Stores and reads folder-watch job records in one database table, building the SQL text inside
 * each method. The constructor first checks or creates the table and passes the outcome to
 * OnTableChecked. Reads go through WriteToDatabaseAsync and map the returned DataTable to
 * FolderWatchJob objects. Saving deletes any row with the same Id and then inserts every public
 * property. Each query method rethrows any error unchanged.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace BrideZo
{
    public class WatchFolderSettingsController : BaseMongoController<FolderWatchJob>
    {
        /// <summary>
        /// Waits synchronously on the table check, so construction does not return until it has
        /// finished.
        /// </summary>
        public WatchFolderSettingsController() => this.OnTableChecked(this.Database.CheckAndCreateTable(new FolderWatchJob()).GetAwaiter().GetResult());

        public async Task<FolderWatchJob> GetSettings(string Id)
        {
            try
            {
                // Single quotes in the Id are doubled before interpolation, so O'Brien becomes
                // O''Brien and stays inside the SQL string literal.
                System.Data.DataTable results = await this.Database.WriteToDatabaseAsync($@"SELECT * FROM {this.GetTableName()} WHERE Id = '{Id?.Replace("'", "''")}'");
                // Yields null when no row matches.
                return results.DataTableToList<FolderWatchJob>().FirstOrDefault();
            }
            catch
            {
                throw;
            }
        }

        public async Task<List<FolderWatchJob>> GetAllSettings()
        {
            try
            {
                System.Data.DataTable results = await this.Database.WriteToDatabaseAsync($"SELECT * FROM {this.GetTableName()}");
                List<FolderWatchJob> settings = results.DataTableToList<FolderWatchJob>();
                return settings;
            }
            catch
            {
                throw;
            }
        }

        public async Task<List<FolderWatchJob>> GetAllSettingsForFolder(string folder)
        {
            try
            {
                // Matches the folderToWatch column exactly, with the same quote doubling.
                System.Data.DataTable results = await this.Database.WriteToDatabaseAsync($"SELECT * FROM {this.GetTableName()} WHERE folderToWatch = '{folder?.Replace("'", "''")}'");
                List<FolderWatchJob> settings = results.DataTableToList<FolderWatchJob>();
                return settings;
            }
            catch
            {
                throw;
            }
        }

        public async Task<bool> SaveSettings(FolderWatchJob settings)
        {
            try
            {
                // Removing any existing row with this Id first lets the insert below act as an
                // update; if the insert then fails, the old row is already gone.
                await this.Database.WriteToDatabaseAsync($@"DELETE FROM {this.GetTableName()} WHERE Id = '{settings.Id?.Replace("'", "''")}';", null);
                Dictionary<string, object> values = new Dictionary<string, object>();
                // Keys are the public property names, paired with each property's current value,
                // nulls included.
                foreach (System.Reflection.PropertyInfo prop in settings.GetType().GetProperties())
                {
                    try
                    {
                        _ = settings.GetType().GetProperty(prop.Name);
                        values.Add(prop.Name, prop.GetValue(settings));
                    }
                    catch
                    {
                        throw;
                    }
                }
                return await this.Database.InsertIntoTable(this.GetTableName(), values);
            }
            catch
            {
                throw;
            }
        }

        public async Task<bool> DeleteSetting(string Id)
        {
            try
            {
                await this.Database.WriteToDatabaseAsync($@"DELETE FROM {this.GetTableName()} WHERE Id = '{Id?.Replace("'", "''")}';", null);
                // Returns true whenever the delete does not throw, even if no row had that Id.
                return true;
            }
            catch
            {
                throw;
            }
        }
    }
}
