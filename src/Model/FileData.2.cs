using System.Windows.Media.Imaging;
using SQLite;

namespace StashByte.Model
{
    /// <summary>
    /// Rows are stored in the "Files" table; Icon is never persisted, so it must be rebuilt after
    /// every load.
    /// </summary>
    [Table("Files")]
    internal class FileData
    {
        [PrimaryKey, AutoIncrement, Column("id")]
        public int Id { get; set; }

        [Column("file_name")]
        public string? FileName { get; set; }

        [Column("file_path")]
        public string? FilePath { get; set; }

        [Column("is_directory")]
        public bool IsDirectory { get; set; }

        [Column("ext")]
        public string? Extension { get; set; }

        /// <summary>
        /// BitmapSource cannot be a SQLite column, so it is excluded from the table.
        /// </summary>
        [Ignore]
        public BitmapSource? Icon { get; set; }
    }
}
