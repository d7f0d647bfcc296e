/*
 * Tells the user how to get a registration code; a link's URI is handed to Process.Start, a button
 * closes the window and a left-button press on it starts dragging.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for Unregistered.xaml: tells how to get a registration code
    /// </summary>
    public partial class Unregistered : Window
    {
        public Unregistered()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
            // Marking the event handled stops it from routing any further.
            e.Handled = true;
        }

        private void btn_closeWindow_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
