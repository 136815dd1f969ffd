/*
 * About window that shows the installed version, opens the tutorial and contact pages in the
 * default browser, and checks for a newer release. The update check downloads a version string as
 * text, compares it with the installed version and opens a non-modal UpdateMessageWindow with the
 * result. Any failure along the way ends in one generic error message.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Braderex_Library;

namespace StashByte.View
{
    /// <summary>
    /// Interaction logic for InfoWindow.xaml
    /// </summary>
    public partial class InfoWindow : Window
    {

        public InfoWindow()
        {
            InitializeComponent();
            versionTB.Text = "Ver. " + AppVersionHelper.GetAppVersion();
        }

        /// <summary>
        /// DragMove throws InvalidOperationException if the left button is already released; that
        /// case is swallowed.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    DragMove();
                }
            }
            catch (System.InvalidOperationException) { }
        }

        private void CloseInfoImageBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void TutorialBtn_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("https://vendor.example/stashbyte/") { UseShellExecute = true });
        }

        private void ContactBtn_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://vendor.example/contact") { UseShellExecute = true });
        }

        /// <summary>
        /// The handler is async void, so exceptions from the download or from Version.Parse are
        /// caught here instead of reaching a caller.
        /// </summary>
        private async void CheckUpdatesBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string webURL = "https://vendor.example/jsons/apps/stashbyte_ver.txt";
                FileDataReader fileDataReader = new FileDataReader();
                string currentVersion = AppVersionHelper.GetAppVersion();
                string recentVersion = await fileDataReader.ReadTextFileAsync(webURL);

                // If either version string is null or empty, no window is shown at all.
                if (!String.IsNullOrEmpty(recentVersion) && !String.IsNullOrEmpty(currentVersion))
                {
                    // Version compares numerically, component by component, so 1.10.0 counts as
                    // newer than 1.9.2, which a plain string comparison would get the other way
                    // round.
                    bool updateAvailable = false;
                    // Only a fetched version newer than the installed one counts as an update;
                    // whitespace around the fetched text is ignored.
                    if (Version.Parse(recentVersion) > Version.Parse(currentVersion))
                    {
                        updateAvailable = true;
                    }

                    UpdateMessageWindow window = new UpdateMessageWindow("Latest Version: " + recentVersion + " \nInstalled Version: " + currentVersion, updateAvailable);
                    window.Show();
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Unable to get information from website. Try again later.");
            }
        }
    }
}
