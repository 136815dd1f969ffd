using System;
using System.IO;
using System.Windows;

namespace StashByte.Database
{
    public class DatabaseHelper
    {
        const string databaseName = "Files.db";
        
        /// <summary>
        /// Paths are set here once; the database file itself is not created.
        /// </summary>
        public DatabaseHelper()
        {
            CreateDatabaseFolderPath();
        }

        public string FinalPath { get; set; }
        public string DatabasePath { get; set; }

        private void CreateDatabaseFolderPath()
        {
            try
            {
                var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.
                    LocalApplicationData) + "\\StashByte";
                // CreateDirectory does nothing if the folder exists, so this runs safely on every
                // start.
                Directory.CreateDirectory(folderPath);
                DatabasePath = Path.Combine(folderPath, databaseName);
                FinalPath = folderPath;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
