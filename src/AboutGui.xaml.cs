/*
 * Shows the running assembly's version and lets the user follow a link, close the window, or drag
 * it by pressing the left mouse button on it.
 */
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for AboutGui.xaml
    /// </summary>
    public partial class AboutGui : Window
    {
        public AboutGui()
        {
            InitializeComponent();
            lblVersion.Content = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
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
