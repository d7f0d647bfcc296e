using System;
using System.Windows;



namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Swallows only a COMException carrying this one error code; every other exception stays
        /// unhandled and keeps its default handling.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {


            var comException = e.Exception as System.Runtime.InteropServices.COMException;
            if (comException != null && comException.ErrorCode == -2147221040)
                e.Handled = true;
        }

        //Launch the Program
        [STAThread]
        public static void Main()
        {
            //Bring up Splash-Screen (must be in 'images' folder, with 'dcsplash.png' image name)
            SplashScreen splashScreen = new SplashScreen("images/dcsplash.png");
            // Passing true makes the splash close by itself once the main window has loaded.
            splashScreen.Show(true);
            //Start Program
            App app = new App();
            // A custom Main has to call this to load App.xaml before Run.
            app.InitializeComponent();
            app.Run();
        }
    }
}
