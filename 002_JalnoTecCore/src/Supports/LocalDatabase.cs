/*
 * A key/value store of LocalStore rows in one SQLite table, opened through an async SQLite-net
 * connection. Rows are looked up by the pair Key and Group. SaveStoreAsync inserts a new pair or
 * updates only the Value of an existing one. Several methods block on their own async queries, so
 * calling them waits for the lookup before the write is issued. Each instance opens its own
 * connection, and callers such as OfflinePackage and Region create one for every operation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JalnoTec.Core.Models;
using JalnoTec.Core.Settings;
using SQLite;

namespace JalnoTec.Core.Supports
{
    public class LocalDatabase
    {
        readonly SQLiteAsyncConnection _database;

        public LocalDatabase()
        {
            // DbFolder is passed as the database file path; ticks storage keeps DateTime values at
            // full precision.
            _database = new SQLiteAsyncConnection(AppConfiguration.OfflineMode.DbFolder, storeDateTimeAsTicks: true);
            // Blocks until the table exists, so queries on a new instance never run against a
            // missing table.
            _database.CreateTableAsync<LocalStore>().Wait();
        }

        public Task<List<LocalStore>> GetStoresAsync()
        {
            return _database.Table<LocalStore>().ToListAsync();
        }

        public Task<List<LocalStore>> GetStoresByGroupAsync(string group)
        {
            // The "initApp" key is left out of group reads, so DeleteGroup never removes that row.
            return _database.Table<LocalStore>()
                .Where(x => x.Group == group && x.Key != "initApp")
                .ToListAsync();
        }

        public Task<LocalStore> GetStoreAsync(int id)
        {
            // Resolves to null when no row has the id.
            return _database.Table<LocalStore>().Where(i => i.Id == id).FirstOrDefaultAsync();
        }

        public Task<LocalStore> GetStoreByKeyAndGroupAsync(string key, string group)
        {
            // Resolves to null when the pair isn't stored; if duplicates exist, the first match is
            // returned.
            return _database.Table<LocalStore>()
                    .Where(x => x.Group == group && x.Key == key).FirstOrDefaultAsync();
        }

        public Task<int> SaveStoreAsync(LocalStore store)
        {
            // Blocking lookup that makes the save an upsert on Key and Group.
            var item = GetStoreByKeyAndGroupAsync(store.Key, store.Group).Result;
            if (item != null)
            {
                // Only Value is copied onto the existing row; its Id, CreateDate and other columns
                // stay as stored.
                item.Value = store.Value;
                return _database.UpdateAsync(item);
            }
            else
            {
                return _database.InsertAsync(store);
            }
        }

        public Task<int> DeleteStoreAsync(LocalStore store)
        {
            return _database.DeleteAsync(store);
        }

        public void DeleteGroup(string groupName)
        {
            // Rows are deleted one at a time, each waited on; an empty group does nothing.
            var items = GetStoresByGroupAsync(groupName).Result;
            foreach (var item in items)
            {
                DeleteStoreAsync(item).Wait();
            }
        }

        public Task<int> DeleteStoreByKeyAndGroupAsync(string key, string group)
        {
            var item = GetStoreByKeyAndGroupAsync(key, group).Result;
            if (item != null)
            {
                return _database.DeleteAsync(item);
            } else
            {
                // A missing pair is not an error and reports 0 rows deleted.
                return Task.FromResult(0);
            }
        }
    }
}
