/*
 * Shows the result of an update check: the message text, a status line, and a download button that
 * is enabled only when an update is available.
 */
using System.Diagnostics;
using System.Windows;

namespace StashByte.View
{
    /// <summary>
    /// Interaction logic for UpdateMessageWindow.xaml
    /// </summary>
    public partial class UpdateMessageWindow : Window
    {
        public UpdateMessageWindow(string message, bool isUpdateAvailable)
        {
            InitializeComponent();
            this.updateMessageTB.Text = message;
            this.getUpdateBtn.IsEnabled = isUpdateAvailable;
            if (isUpdateAvailable)
            {
                this.updateSubMessageTB.Text = "Update Available on Website";
            }
            else
            {
                this.updateSubMessageTB.Text = "No Update Available";
            }
        }

        private void UpdateCloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Opens the download page in the default browser; it can only be clicked when the
        /// constructor enabled it.
        /// </summary>
        private void GetUpdateBtn_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("https://vendor.example/stashbyte/") { UseShellExecute = true });
        }
    }
}
