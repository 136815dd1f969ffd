using System.IO;
using SQLite;

namespace StashByte.Database
{
    /// <summary>
    /// Owns the database location and makes sure the folder and Files table exist before any other
    /// code opens a connection.
    /// </summary>
    public class DatabaseHelper
    {
        private const string databaseName = "StashByte.db";
        private const string mainFolderName = ".SB";

        // This path should work for every client
        public readonly string DatabasePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
            mainFolderName, 
                databaseName);

        public DatabaseHelper()
        {
            //Check If Database exist. If not, then create new one
            CreateDatabase();
        }

        private void CreateDatabase()
        {
            // Check Directory exist. If not, then create new one.
            var directory = Path.GetDirectoryName(DatabasePath);
            // SQLite creates the database file but not missing folders, so the folder must exist
            // first.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // Create new database if not created
            using (SQLiteConnection connection = new SQLiteConnection(DatabasePath))
            {
                connection.CreateTable<Model.FileData>();
            }
        }
    }
}
