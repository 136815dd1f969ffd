/*
 * Row model for the Files table, which the main window also reads with raw queries; Icon is kept
 * out of storage and rebuilt on each load.
 */
using SQLite;
using System.Windows.Media.Imaging;


namespace StashByte.Model
{
    [Table("Files")]
    public class FileData
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [MaxLength(255)]
        public string FileName { get; set; }

        [MaxLength(255)]
        public string FilePath { get; set; }

        public bool IsDirectory { get; set; }
        public string? Extension { get; set; }

        [Ignore]
        public BitmapSource Icon { get; set; }
    }
}
