/*
 * Shows a modal window that animates a status-bar progress bar for a time derived from
 * globalVar.dAutoSeqExeTime while a background task sleeps, then reports a result. When the sleep
 * ends, a continuation on the UI thread removes the bar and shows the result label and the OK
 * button. The result is "PASS" unless globalVar.iInterfaceBus is positive, in which case it is
 * whatever wrCommand.ClearBuffer(0) returns. All of this is set up before ShowDialog, so the
 * continuation runs inside the dialog's own message loop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for AutoSeqProgressBar.xaml
    /// </summary>
    public partial class AutoSeqProgressBar : Window
    {
        private System.Windows.Controls.ProgressBar progress = new System.Windows.Controls.ProgressBar();

        public AutoSeqProgressBar()
        {
            InitializeComponent();
            StartProgressBar();
            // ShowDialog blocks the caller until the window closes, so constructing this object is
            // enough to show it and wait for it.
            this.ShowDialog();

        }

        private void StartProgressBar()
        {
            string bufferData = "PASS";
            // wrCommand has to be assigned here, before the continuation that reads it is
            // scheduled.
            wrCommand = new CommClass.procCommands();
            progress.IsIndeterminate = false;
            progress.Orientation = Orientation.Horizontal;
            progress.Width = 280;
            progress.Height = 12;

            // Twice the sequence time plus three seconds, e.g. dAutoSeqExeTime 2.5 gives 8
            // seconds.
            double SecondsToComplete = globalVar.dAutoSeqExeTime*2 + 3;

            var duration = new Duration(TimeSpan.FromSeconds(SecondsToComplete));
            // The animation targets 200 while a ProgressBar's default Maximum is 100, so the bar
            // looks full halfway through the duration, which is about when the background sleep
            // ends.
            var doubleAnimation = new System.Windows.Media.Animation.DoubleAnimation(200, duration);

            autoSeqStatusBar.Items.Add(progress);

            try
            {
                // Captured here on the UI thread so that the continuation below can touch the
                // window's controls.
                var myTaskScheduler = System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext();
                Action MainThreadDoWork = () =>
                {
                    // The cast applies before the multiplication and truncates, e.g. 8.6 seconds
                    // becomes 8 * 1000 / 2 = 4000 ms.
                    System.Threading.Thread.Sleep((int)SecondsToComplete * 1000 / 2);
                };

                Action StartAnimation = () =>
                {
                    progress.BeginAnimation(RangeBase.ValueProperty, doubleAnimation);
                };

                Action FinalThreadDoWork = () =>
                {
                    btnAutoSeqOk.Visibility = System.Windows.Visibility.Visible;
                    lblAutoSeqResult.Visibility = System.Windows.Visibility.Visible;
                    if (globalVar.iInterfaceBus > 0)
                    {
                        bufferData = wrCommand.ClearBuffer(0);

                        lblAutoSeqResult.Content = bufferData;
                    }
                    else
                    {
                        lblAutoSeqResult.Content = "PASS";
                    }

                    // Only the exact text "PASS" turns the label green; any other buffer text
                    // turns it red.
                    if (bufferData == ("PASS"))
                        lblAutoSeqResult.Foreground = new SolidColorBrush(
                        (System.Windows.Media.Color)ColorConverter.ConvertFromString("#07f007"));
                    else
                        lblAutoSeqResult.Foreground = new SolidColorBrush(
                        (System.Windows.Media.Color)ColorConverter.ConvertFromString("Red"));

                    txtBlkAutoSeq.Text = "Test Completed";
                    txtBlkAutoSeq.HorizontalAlignment = HorizontalAlignment.Center;
                    txtBlkAutoSeq.VerticalAlignment = VerticalAlignment.Center;
                    autoSeqStatusBar.Items.Remove(progress);
                };

                System.Threading.Tasks.Task heavyTask = System.Threading.Tasks.Task.Factory.StartNew(() => MainThreadDoWork());
                System.Threading.Tasks.Task animationTask = new System.Threading.Tasks.Task(StartAnimation);
                // RunSynchronously starts the animation on this thread, which owns the progress
                // bar.
                animationTask.RunSynchronously();
                // Runs FinalThreadDoWork on the UI scheduler once the sleep task finishes.
                heavyTask.ContinueWith((t) => FinalThreadDoWork(), myTaskScheduler);
            }
            catch (Exception ex)
            {
                // This catch covers only the setup above; the continuation runs later, outside
                // this block.
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnCloseAsWin_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Lets the borderless window be moved by dragging it with the left button.
            this.DragMove();
        }

        private CommClass.procCommands wrCommand { set; get; }
    }
}
