/*
 * Keeps a short list of dropped files and folders in a SQLite table and shows it in a ListView,
 * from which items can be opened, copied as a path, dragged out again or deleted. Each database
 * action opens its own short-lived connection to the path held by DatabaseHelper. Every change to
 * the table is followed by LoadListViewData, which rebuilds the list from the table, prunes rows
 * whose paths no longer exist and then sets which controls are shown. Two flags carry state
 * between handlers: isDraggingFromList switches the list from select mode into drag-out mode, and
 * isListExpanded picks between the two window heights.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;
using SQLite;
using StashByte.Database;
using StashByte.Model;
using System.Windows.Interop;
using System.Drawing;
using System.Drawing.Imaging;
using StashByte.View;

namespace StashByte
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Upper bound on stored items, checked by CheckListViewAtLimit against the number of rows
        /// currently shown plus the number of paths in a drop.
        /// </summary>
        private const int listViewLimit = 30;
        private DatabaseHelper databaseHelper;  // A helper class to handle database operations

        /// <summary>
        /// Set and cleared by the copy-from-list button; while true, a left press on the list
        /// starts a drag-out instead of showing the item options, and it is cleared again once a
        /// drag completes.
        /// </summary>
        private bool isDraggingFromList;
        private bool isListExpanded;

        public MainWindow()
        {
            InitializeComponent();
            // The helper has to exist before LoadListViewData runs, since every database call
            // reads its DatabasePath; its constructor also creates the folder and the table.
            databaseHelper = new DatabaseHelper();  // Initialize the database helper
            LoadListViewData();  // Load data into the ListView
        }

        #region Extended
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException when the left button is no longer down by
            // the time it runs; the catch swallows that, so a quick click simply does nothing.
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    this.DragMove();
                }
            }
            catch (System.InvalidOperationException) { }
        }

        /// <summary>
        /// Shows the text in the app's own MessageWindow and blocks until that window is closed.
        /// </summary>
        private void ShowMyMessageBox(string message)
        {
            MessageWindow messageWindow = new MessageWindow(message);
            messageWindow.ShowDialog();
        }
        #endregion

        #region Image Buttons Functions
        private void InfoImageBtn_MouseDown(object sender, MouseEventArgs e)
        {
            InfoWindow infoWindow = new InfoWindow();
            infoWindow.ShowDialog();
        }
        private void ExpandImageBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each click flips the flag, so clicks alternate between the expanded heights (800 and
            // 720) and the normal ones (300 and 220); the list stays 80 units shorter than the
            // panel in both.
            isListExpanded = !isListExpanded;
            if (isListExpanded)
            {
                SetWindowExpandedSize();
            }
            else
            {
                SetWindowNormalSize();
            }
        }

        private void SetWindowExpandedSize()
        {
            // Change Image
            expandImageBtn.Source = new BitmapImage(new Uri("pack://application:,,,/Icons/unfold_less.png"));

            // Change Size
            mainWindowPanel.Height = 800;
            applicationsLV.Height = 720;
        }

        private void SetWindowNormalSize()
        {
            // Change Image
            expandImageBtn.Source = new BitmapImage(new Uri("pack://application:,,,/Icons/expand.png"));

            // Change Size
            mainWindowPanel.Height = 300;
            applicationsLV.Height = 220;
        }

        private void minimizeImageBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mainWindowPanel.WindowState = WindowState.Minimized;
        }

        private void CloseImageBtn_MouseDown(object sender, MouseEventArgs e)
        {
            Application.Current.Shutdown(); // Close the application
        }
        #endregion

        #region ListView Functions
        /// <summary>
        /// Handles files and folders dropped onto the list: data that isn't a FileDrop string array
        /// is ignored, and the list is reloaded in every case.
        /// </summary>
        private void ApplicationsLV_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(DataFormats.FileDrop) is string[] data)
            {
                // The limit is checked against the whole drop before duplicates are skipped, so
                // with 28 items listed a drop of 3 paths is refused as a whole even if one of them
                // is already stored.
                if (CheckListViewAtLimit(data))
                {
                    return;
                }

                // Each path goes through Path.GetFullPath before both the duplicate lookup and the
                // insert, so the check compares against paths in the same form they were stored
                // in.
                foreach (string item in data)
                {
                    // Prevent duplicate items from db
                    if (!CheckDatabaseForExistingFile(Path.GetFullPath(item)))
                    {
                        // The Directory attribute decides IsDirectory, which later picks the
                        // folder icon and makes the entry open in Explorer instead of through the
                        // shell.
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
                            // CreateTable adds the Files table if it is missing, for example when
                            // the database file was removed while the app was running, before the
                            // row is inserted with an auto-incremented Id.
                            connection.CreateTable<FileData>();
                            connection.Insert(file);
                        }
                    }
                }
            }
            LoadListViewData();
        }

        /// <summary>
        /// Returns true, after telling the user, when adding every dropped path would push the
        /// shown count past listViewLimit; 29 shown plus 1 dropped makes 30 and passes, 29 plus 2
        /// is refused.
        /// </summary>
        private bool CheckListViewAtLimit(string[] data)
        {
            int currentCount = applicationsLV.Items.Count;
            if (currentCount + data.Length > listViewLimit)
            {
                ShowMyMessageBox("Currently only allowed to store up to 30 items.");
                return true;
            }

            return false;
        }

        /// <summary>
        /// In drag-out mode, a left press hands the first selected item's path to the shell as a
        /// FileDrop, so it can be dropped as a copy into Explorer or another app.
        /// </summary>
        private void ApplicationsLV_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!isDraggingFromList)
                return;

            if (applicationsLV.SelectedItems.Count > 0)
            {
                FileData item = applicationsLV.SelectedItems[0] as FileData;

                SetFileNameAndShowOptions(item);

                DataObject data = new DataObject();
                data.SetData(DataFormats.FileDrop, new string[] { item.FilePath });
                // DoDragDrop blocks until the drop ends or is cancelled, so the flag and the
                // button icon below are reset only after the drag is over.
                DragDrop.DoDragDrop(applicationsLV, data, DragDropEffects.Copy);

                isDraggingFromList = false; // Reset dragging flag after drag and drop

                ChangeImageForCopyFromListButton();
            }
        }

        /// <summary>
        /// In normal mode, releasing the button over the list shows the item options for the
        /// selected entry; in drag-out mode the press handler acts instead.
        /// </summary>
        private void ApplicationsLV_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isDraggingFromList)
                return;

            FileData item = applicationsLV.SelectedItem as FileData;

            SetFileNameAndShowOptions(item);
        }

        /// <summary>
        /// Shows the options panel only for a non-null item; with nothing selected the panel keeps
        /// whatever visibility it had.
        /// </summary>
        private void SetFileNameAndShowOptions(FileData item)
        {
            if (item != null)
            {
                itemOptionsSP.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides the options panel whenever the list scrolls, so the panel is not left showing
        /// after the list has moved.
        /// </summary>
        private void ApplicationsLV_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            itemOptionsSP.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// A double-click runs the same open action as the start button.
        /// </summary>
        private void ApplicationsLV_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            UseFileFunction();
        }
        #endregion

        private void CopyImageButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Copies the stored full path as text and confirms it; with no selection nothing
            // happens.
            FileData item = applicationsLV.SelectedItem as FileData;
            if (item != null)
            {
                // Save to Clipboard
                Clipboard.SetText(item.FilePath);
                ShowMyMessageBox("The File Path was copied to Clipboard.");
            }
        }

        private void StartImageButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UseFileFunction();
        }

        private void CopyFromListImageBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles drag-out mode, and the icon swap below shows cancel.png while it is on, so
            // the same button also leaves the mode.
            isDraggingFromList = !isDraggingFromList;
            ChangeImageForCopyFromListButton();
        }

        private void ChangeImageForCopyFromListButton()
        {
            if (isDraggingFromList)
            {
                copyFromListImageBtn.Source = new BitmapImage(new Uri("pack://application:,,,/Icons/cancel.png"));
                return;
            }

            copyFromListImageBtn.Source = new BitmapImage(new Uri("pack://application:,,,/Icons/content_paste.png"));
        }

        /// <summary>
        /// Opens the selected entry: a folder goes straight to Explorer, a file to whatever program
        /// the shell associates with it.
        /// </summary>
        private void UseFileFunction()
        {
            FileData item = applicationsLV.SelectedItem as FileData;
            if (item != null)
            {
                // Folder
                if (item.IsDirectory)
                {
                    Process.Start("explorer.exe", item.FilePath + "\\");
                    return;
                }

                // File
                try
                {
                    Process.Start(new ProcessStartInfo(item.FilePath) { UseShellExecute = true });
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // When the shell cannot start the file (e.g. no program is associated with its
                    // type), the file's parent folder is opened instead.
                    DirectoryInfo parentFolderPath = Directory.GetParent(item.FilePath);
                    Process.Start("explorer.exe", parentFolderPath.ToString());
                }
            }
        }

        /// <summary>
        /// Deletes every stored row whose path equals the selected item's path, each through
        /// RemoveInvalidDataFromDatabase on its own connection, and then rebuilds the list.
        /// </summary>
        private void DeleteImageButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FileData item = applicationsLV.SelectedItem as FileData;
            if (item != null)
            {
                using (SQLiteConnection connection = new SQLiteConnection(databaseHelper.DatabasePath))
                {
                    // Query the database for all stored items
                    List<FileData> items = connection.Query<FileData>("SELECT * FROM Files");

                    // Iterate over the items and delete the matching one
                    foreach (FileData itemToDelete in items)
                    {
                        if (itemToDelete.FilePath == item.FilePath)
                        {
                            RemoveInvalidDataFromDatabase(itemToDelete);
                        }
                    }
                }
            }

            LoadListViewData();
        }

        private void CloseItemOptionsImageButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            itemOptionsSP.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Nothing is deleted unless the confirmation dialog reports that its confirm button was
        /// used.
        /// </summary>
        private void DeleteAllFromListImageBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DeleteMessageWindow messageWindow = new DeleteMessageWindow();
            messageWindow.ShowDialog();
            if (!messageWindow.Deleting)
            {
                return;
            }

            using (SQLiteConnection connection = new SQLiteConnection(databaseHelper.DatabasePath))
            {
                // Removes every row from the Files table but leaves the table itself in place.
                connection.DeleteAll<FileData>();
            }

            LoadListViewData();
            // With the list now empty, the window returns to normal height and the flag is reset
            // so the next expand click expands again.
            isListExpanded = false;
            SetWindowNormalSize();
        }

        /// <summary>
        /// Rebuilds the list from the database, and returns without clearing it if the database
        /// file is missing. Rows whose path no longer exists as a file or folder are deleted and
        /// named in one message. The rest are copied into new FileData objects with an icon, since
        /// Icon is not stored.
        /// </summary>
        private void LoadListViewData()
        {
            if (!File.Exists(databaseHelper.DatabasePath))
            {
                return;
            }

            applicationsLV.Items.Clear();
            StringBuilder removedFiles = new StringBuilder("");
            List<FileData> fileDatas = new List<FileData>();

            // Load data from the SQLite database
            using (SQLiteConnection connection = new SQLiteConnection(databaseHelper.DatabasePath))
            {
                var items = connection.Query<FileData>("SELECT * FROM Files");
                foreach (var item in items)
                {
                    if (!ValidateFileExist(item))
                    {
                        removedFiles.Append(item.FilePath + "\n");
                        // This delete opens a second connection while the outer one is still open;
                        // the rows were already read into a list by Query, so the loop is not
                        // disturbed.
                        RemoveInvalidDataFromDatabase(item);
                        continue;
                    }

                    // Add the item to the collection
                    var itemData = new FileData
                    {
                        FileName = item.FileName,
                        FilePath = item.FilePath,
                        Icon = ExtractIcon(item),
                        IsDirectory = item.IsDirectory,
                        Extension = item.Extension,
                    };

                    fileDatas.Add(itemData);
                }

                if (removedFiles.Length > 0)
                {
                    // All missing paths are reported together in one dialog after the loop, not
                    // one dialog per row.
                    MessageBox.Show("Some files may have been deleted or moved. See Files below: \n\n" + removedFiles + "\nFiles were removed from list.", "Not Found!");
                }
            }

            // Get info and Bind the collection to the ItemsSource property
            fileDatas.Reverse();
            // The rows were reversed before they are added here, so rows returned by the query as
            // A, B, C appear in the list as C, B, A.
            foreach (var fileData in fileDatas)
            {
                applicationsLV.Items.Add(fileData);
            }

            // Runs after every rebuild so the empty-state hints and the list buttons match the new
            // item count.
            VisibleStateOfObjects();
        }

        /// <summary>
        /// True when the path exists as a file or, failing that, as a directory, so stored folders
        /// are not pruned.
        /// </summary>
        private bool ValidateFileExist(FileData fileData)
        {
            bool fileExist = File.Exists(fileData.FilePath);
            if (!fileExist)
            {
                fileExist = Directory.Exists(fileData.FilePath);
            }

            return fileExist;
        }

        /// <summary>
        /// A linear scan of every stored row with an exact, case-sensitive string comparison; paths
        /// that differ only in letter case count as different.
        /// </summary>
        private bool CheckDatabaseForExistingFile(string filePath)
        {
            using (SQLiteConnection connection = new SQLiteConnection(databaseHelper.DatabasePath))
            {
                // Query the database for all stored items
                List<FileData> fileDatas = connection.Query<FileData>("SELECT * FROM Files");

                // Iterate over the items and look for the matching one
                foreach (FileData item in fileDatas)
                {
                    if (filePath == item.FilePath)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// sqlite-net deletes by the object's primary key, so the row removed is the one with this
        /// Id.
        /// </summary>
        private void RemoveInvalidDataFromDatabase(FileData fileData)
        {
            using (SQLiteConnection connection = new SQLiteConnection(databaseHelper.DatabasePath))
            {
                connection.Delete(fileData);
            }
        }

        /// <summary>
        /// Folders get a bundled image; files get the icon the shell associates with them, scaled
        /// to 70 by 70.
        /// </summary>
        private BitmapSource ExtractIcon(FileData file)
        {
            if (file.IsDirectory)
            {
                return new BitmapImage(new Uri("pack://application:,,,/Icons/folder.png"));
            }
            else
            {
                // The bitmap copies the icon's pixels, so the icon and its handle are released here.
                using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(file.FilePath))
                {
                    return Imaging.CreateBitmapSourceFromHIcon(
                          icon.Handle,
                          System.Windows.Int32Rect.Empty,
                          BitmapSizeOptions.FromWidthAndHeight(70, 70));
                }
            }
        }

        /// <summary>
        /// Switches between the empty state, where the arrow, bracket and drop hint are shown and
        /// the list buttons are hidden, and the filled state, where the reverse holds.
        /// </summary>
        private void VisibleStateOfObjects()
        {
            Visibility hideVisibility = this.Visibility;

            if (applicationsLV.Items.Count == 0)
            {
                hideVisibility = Visibility.Visible;
                // Opacity rather than Visibility hides the empty list while keeping it in layout
                // and hit testing, so it can still receive drops.
                applicationsLV.Opacity = 0;
                itemOptionsSP.Visibility = Visibility.Hidden;
                copyFromListImageBtn.Visibility = Visibility.Hidden;
                deleteAllFromListImageBtn.Visibility = Visibility.Hidden;
            }
            else
            {
                hideVisibility = Visibility.Hidden;
                applicationsLV.Opacity = 100;
                copyFromListImageBtn.Visibility = Visibility.Visible;
                deleteAllFromListImageBtn.Visibility = Visibility.Visible;
            }

            arrowImage.Visibility = hideVisibility;
            bracketImage.Visibility = hideVisibility;
            dragDropTB.Visibility = hideVisibility;
        }
    }
}
