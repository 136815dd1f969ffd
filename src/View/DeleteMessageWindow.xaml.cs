/*
 * Confirmation dialog for clearing the list: Deleting records which button closed it, and the
 * caller reads it after ShowDialog returns; closing it any other way leaves it false.
 */
using System.Windows;

namespace StashByte.View
{
    /// <summary>
    /// Interaction logic for DeleteMessageWindow.xaml
    /// </summary>
    public partial class DeleteMessageWindow : Window
    {
        public bool Deleting { get; set; }
        public DeleteMessageWindow()
        {
            InitializeComponent();
        }

        private void DeleteCloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Deleting = false;
            Close();
        }

        private void DeleteConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            Deleting = true;
            Close();
        }
    }
}
