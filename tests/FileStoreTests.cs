/*
 * Exercises the SQLite file store through DatabaseHelper by pointing HOME at a new temporary
 * folder for each test. Each test drops a real file and folder as FileData rows, then reads them
 * back with the same query the start-up load uses. The constructor sets HOME before any
 * DatabaseHelper is created, and Dispose restores the old value and deletes the folder with
 * everything in it. Drop and Load each open and close their own connection, so every assertion
 * reads what is stored in the database file.
 */
using SQLite;
using StashByte.Database;
using StashByte.Model;
using Xunit;

namespace StashByte.Tests
{
    /// <summary>
    /// Each test points the user profile at a fresh folder and uses the store as MainWindow does.
    /// </summary>
    public class FileStoreTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own empty folder and
        /// database.
        /// </summary>
        private readonly string profile = Directory.CreateTempSubdirectory().FullName;
        /// <summary>
        /// Read when the instance is built, before the constructor changes HOME; if HOME was unset
        /// this is null, and restoring null removes the variable.
        /// </summary>
        private readonly string? oldHome = Environment.GetEnvironmentVariable("HOME");

        public FileStoreTests()
        {
            Environment.SetEnvironmentVariable("HOME", profile);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", oldHome);
            // The recursive delete also removes the database file and the dropped items.
            Directory.Delete(profile, true);
        }

        // As MainWindow's drop handler builds and stores a dropped item.
        private static void Drop(DatabaseHelper databaseHelper, string item)
        {
            // GetAttributes throws if the item does not exist, so callers must create it on disk
            // first.
            FileAttributes attr = File.GetAttributes(Path.GetFullPath(item));
            FileData file = new FileData
            {
                FileName = Path.GetFileName(item),
                FilePath = Path.GetFullPath(item),
                IsDirectory = attr.HasFlag(FileAttributes.Directory),
                Extension = Path.GetExtension(item)
            };
            using (SQLiteConnection connection = new SQLiteConnection(databaseHelper.DatabasePath))
            {
                // On a new database the table must exist before Insert; calling CreateTable when
                // the table already exists is allowed.
                connection.CreateTable<FileData>();
                connection.Insert(file);
            }
        }

        private static List<FileData> Load(DatabaseHelper databaseHelper)
        {
            using (SQLiteConnection connection = new SQLiteConnection(databaseHelper.DatabasePath))
            {
                // The name Files must match FileData's table mapping; with no rows the result is
                // an empty list.
                return connection.Query<FileData>("SELECT * FROM Files");
            }
        }

        private (string file, string folder) MakeItems()
        {
            string file = Path.Combine(profile, "notes.txt");
            File.WriteAllText(file, "x");
            string folder = Directory.CreateDirectory(Path.Combine(profile, "Docs")).FullName;
            return (file, folder);
        }

        [Fact]
        public void DroppedFileAndFolderAreStoredAndSurviveRestart()
        {
            DatabaseHelper databaseHelper = new DatabaseHelper();
            Assert.Equal(Path.Combine(profile, ".SB", "StashByte.db"), databaseHelper.DatabasePath);
            Assert.True(File.Exists(databaseHelper.DatabasePath));
            // The start-up load runs this query before anything is dropped.
            Assert.Empty(Load(databaseHelper));

            var (file, folder) = MakeItems();
            Drop(databaseHelper, file);
            Drop(databaseHelper, folder);

            // A second DatabaseHelper acts as a restart, showing the rows are read back from the
            // file rather than from the first instance.
            List<FileData> rows = Load(new DatabaseHelper());
            Assert.Equal(2, rows.Count);
            FileData fileRow = rows.Single(r => r.FilePath == file);
            Assert.Equal("notes.txt", fileRow.FileName);
            Assert.False(fileRow.IsDirectory);
            Assert.Equal(".txt", fileRow.Extension);
            FileData folderRow = rows.Single(r => r.FilePath == folder);
            Assert.Equal("Docs", folderRow.FileName);
            Assert.True(folderRow.IsDirectory);
            // Path.GetExtension returns "" for the Docs path, so folders are stored with an empty
            // extension.
            Assert.Equal("", folderRow.Extension);
        }

        [Fact]
        public void DeleteRemovesOneRowAndDeleteAllEmptiesTheTable()
        {
            DatabaseHelper databaseHelper = new DatabaseHelper();
            var (file, folder) = MakeItems();
            Drop(databaseHelper, file);
            Drop(databaseHelper, folder);

            using (SQLiteConnection connection = new SQLiteConnection(databaseHelper.DatabasePath))
            {
                // Delete finds the row by primary key, so the row is taken from Load instead of
                // building a new FileData.
                connection.Delete(Load(databaseHelper).Single(r => r.FilePath == file));
            }
            Assert.Equal(folder, Assert.Single(Load(databaseHelper)).FilePath);

            // Dropping the file again leaves two rows, so DeleteAll is shown to clear more than
            // one row.
            Drop(databaseHelper, file);
            using (SQLiteConnection connection = new SQLiteConnection(databaseHelper.DatabasePath))
            {
                connection.DeleteAll<FileData>();
            }
            Assert.Empty(Load(databaseHelper));
        }
    }
}
