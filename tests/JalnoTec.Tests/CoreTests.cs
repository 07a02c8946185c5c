// Tests of the core library's SQLite store and region, and the xunit collection of tests that share Core's static settings.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using JalnoTec.Core.Models;
using JalnoTec.Core.Settings;
using JalnoTec.Core.Supports;
using Xunit;

namespace JalnoTec.Tests
{
    // AppConfiguration and StateSettings are static: the classes that set them run one after another.
    [CollectionDefinition("Core statics")]
    public class CoreStatics
    {
    }

    /// <summary>
    /// Creates a fresh temp directory on construction and deletes it with all its contents on
    /// Dispose. As a class fixture it lives until the last test of the class has run.
    /// </summary>
    public class TempDir : IDisposable
    {
        public string Path { get; } = Directory.CreateTempSubdirectory("jalnotec-tests-").FullName;

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }

    [Collection("Core statics")]
    public class StoreTests : IClassFixture<TempDir>
    {
        public StoreTests(TempDir dir)
        {
            // The constructor runs before each test, but every test of the class shares this one
            // database file, so each test uses its own group names.
            AppConfiguration.OfflineMode.DbFolder = Path.Combine(dir.Path, "store.db3");
        }

        static LocalStore Row(string key, string group, string value)
        {
            return new LocalStore { Key = key, Group = group, Value = value, CreateDate = DateTime.UtcNow };
        }

        [Fact]
        public async Task Saving_a_key_again_updates_its_row_in_that_group_only()
        {
            var db = new LocalDatabase();
            // The same key is saved in two groups. The third save must replace the first row
            // instead of adding one, and must leave save-other alone.
            await db.SaveStoreAsync(Row("token", "save", "a"));
            await db.SaveStoreAsync(Row("token", "save-other", "b"));
            await db.SaveStoreAsync(Row("token", "save", "c"));

            Assert.Equal(new[] { "c" }, (await db.GetStoresByGroupAsync("save")).Select(s => s.Value));
            // A new LocalDatabase instance reads the same file, which shows the rows are persisted
            // rather than held by one instance.
            Assert.Equal("b", (await new LocalDatabase().GetStoreByKeyAndGroupAsync("token", "save-other")).Value);
        }

        [Fact]
        public async Task Rows_are_deleted_by_key_and_by_group_except_initApp()
        {
            var db = new LocalDatabase();
            foreach (var key in new[] { "pin", "keepMeLogin", "initApp" })
            {
                await db.SaveStoreAsync(Row(key, "delete", "1"));
            }
            await db.SaveStoreAsync(Row("keepMeLogin", "delete-other", "1"));

            // Delete returns the number of rows removed: 1 the first time, then 0 once the row is
            // gone.
            Assert.Equal(1, await db.DeleteStoreByKeyAndGroupAsync("pin", "delete"));
            Assert.Equal(0, await db.DeleteStoreByKeyAndGroupAsync("pin", "delete"));
            // DeleteGroup removes the group's rows except initApp; a row with the same key in
            // another group stays.
            db.DeleteGroup("delete");
            Assert.Null(await db.GetStoreByKeyAndGroupAsync("keepMeLogin", "delete"));
            Assert.NotNull(await db.GetStoreByKeyAndGroupAsync("initApp", "delete"));
            Assert.NotNull(await db.GetStoreByKeyAndGroupAsync("keepMeLogin", "delete-other"));
        }

        // A package that lists only its files (no folder entries) unzips with its folders.
        [Fact]
        public void The_offline_package_unzips_files_whose_folders_have_no_entry()
        {
            // The package and web folders go beside the database file, inside the fixture folder,
            // so they are deleted with it.
            var dir = Path.GetDirectoryName(AppConfiguration.OfflineMode.DbFolder);
            AppConfiguration.OfflineMode.Package = Path.Combine(dir, "package");
            AppConfiguration.OfflineMode.WebFolder = Path.Combine(dir, "web");
            // UnzipFile reads the package file named by Version ("3") from the Package folder.
            OfflinePackage.Version = "3";
            Directory.CreateDirectory(AppConfiguration.OfflineMode.Package);
            // The archive holds only the entry css/site.css with no css/ entry, so the unzip has
            // to create the folder itself.
            using (var zip = ZipFile.Open(Path.Combine(AppConfiguration.OfflineMode.Package, "3"), ZipArchiveMode.Create))
            using (var entry = new StreamWriter(zip.CreateEntry("css/site.css").Open()))
            {
                entry.Write("body{}");
            }

            new OfflinePackage().UnzipFile();
            Assert.Equal("body{}", File.ReadAllText(Path.Combine(AppConfiguration.OfflineMode.WebFolder, "css", "site.css")));
            // Version is static, so it is cleared to keep later tests in the collection from
            // seeing "3".
            OfflinePackage.Version = null;
        }

        [Fact]
        public void Region_is_saved_and_read_back()
        {
            Region.SetSelectedRegion("gb");
            // The static is blanked after saving, so only a read from storage can bring "gb" back.
            StateSettings.REGION_NAME = "";
            Region.GetSelectedRegion();
            Assert.Equal("gb", StateSettings.REGION_NAME);
        }
    }
}
