/*
 * Startup splash window that decides how the main window appears. When globalVar.iInterfaceBus is
 * positive, it shows an animated bar while a thread-pool task sleeps. A continuation on the UI
 * thread then closes the splash, loads modules into a new MainTab, and shows it unless
 * globalVar.sModuleDesc is "NULL". Otherwise MainTab is opened straight from the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Threading.Tasks;
using System.Threading;

namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for ProgressBar.xaml
    /// </summary>
    public partial class ProgressBar : Window
    {
        public ProgressBar()
        {
            InitializeComponent(); 
            
            // Zero or below skips the splash entirely, so this window is never shown in that case.
            if (globalVar.iInterfaceBus>0)
            {
                StartProgressBar();
            }
            else //if no interface device, skip progress bar
            {
                MainTab mainTabWindow = new MainTab();
                mainTabWindow.LoadModules();
                mainTabWindow.Show();
            }
        }

        private void StartProgressBar()
        {
            int iloadingPeriod = 5;  //loading delay + animation time in seconds (Investigating power meter need more time)
            System.Windows.Controls.ProgressBar progressBar = new System.Windows.Controls.ProgressBar();

            progressBar.IsIndeterminate = false;
            progressBar.Orientation = System.Windows.Controls.Orientation.Horizontal;

            progressBar.Width = 280;
            progressBar.Height = 12;

            // 5 × 1.35 gives 6.75 seconds to animate toward 200. The bar's default maximum is 100,
            // so it looks full after about 3.4 seconds, close to the 3.5-second sleep.
            Duration duration = new Duration(TimeSpan.FromSeconds(iloadingPeriod * 1.35));
            DoubleAnimation doubleanimation = new DoubleAnimation(200, duration);

            StatusBar.Items.Add(progressBar);

            // Shown before the tasks start so the bar is visible during the wait.
            Show();

            try
            {
                // Captured on the constructor's thread, so the continuation below runs there and
                // may touch StatusBar and create windows.
                var uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();

                Action MainThreadDoWork = () => { ////do heavy lifting here  
                    // Runs on a pool thread, leaving the UI thread free to render the animation.
                    Thread.Sleep(3500);
                };

                Action StartAnimation = () => {
                    progressBar.BeginAnimation(RangeBase.ValueProperty, doubleanimation);
                };

                Action FinalThreadDoWork = () => //main content
                {
                    StatusBar.Items.Remove(progressBar);
                    this.Close();
                    
                    MainTab mainTabWindow = new MainTab();
                    mainTabWindow.LoadModules();

                    //if forms is empty, do not display the MainTab otherwise will hang
                    //exit via Instr Discovery
                    if (globalVar.sModuleDesc != "NULL")
                    {
                        mainTabWindow.Show();
                    }
                    else
                    {
                        mainTabWindow.CloseTabWindow();
                    }
                };

                Task heavyTask = Task.Factory.StartNew(() => MainThreadDoWork());
                Task animationTask = new Task(StartAnimation);
                // Runs on the current UI thread, because BeginAnimation must be called from the
                // thread that owns the bar.
                animationTask.RunSynchronously();

                // No continuation options are given, so this runs even if the sleep task faults.
                heavyTask.ContinueWith((t) =>
                {
                    // The outer catch covers only setup, because this code runs later; errors here
                    // need their own handler.
                    try { FinalThreadDoWork(); }
                    catch (Exception err) { MessageBox.Show(err.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); }
                }, uiScheduler);

            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
