using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using Microsoft.Win32;
using System.Management;

namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for MainTab.xaml
    /// </summary>
    public partial class MainTab : Window
    {
        private void LOCAL_Click(object sender, RoutedEventArgs e)
        {
            bmCmd = new BusClass.busMethods();
            bmCmd.SetLocal();
            measurementTimer.Stop();

            blinkingDisplay1.Stop();
            blinkingDisplay2.Stop();
            blinkingDisplay3.Stop();
            blinkingDisplay4.Stop();

            for (int i = 1; i < 5; i++)
            {
                if (globalVar.sModelStr[i] != "NULL")
                {
                    switch (i)
                    {
                        case 1:
                            if (globalVar.iDisplayModule[i] == 1)
                            {
                                lblREMs1.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                lblREMd1A.Visibility = Visibility.Hidden;
                                lblREMd1B.Visibility = Visibility.Hidden;
                            }
                            break;
                        case 2:
                            if (globalVar.iDisplayModule[i] == 1)
                            {
                                lblREMs2.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                lblREMd2A.Visibility = Visibility.Hidden;
                                lblREMd2B.Visibility = Visibility.Hidden;
                            }
                            break;
                        case 3:
                            if (globalVar.iDisplayModule[i] == 1)
                            {
                                lblREMs3.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                lblREMd3A.Visibility = Visibility.Hidden;
                                lblREMd3B.Visibility = Visibility.Hidden;
                            }
                            break;
                        case 4:
                            if (globalVar.iDisplayModule[i] == 1)
                            {
                                lblREMs4.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                lblREMd4A.Visibility = Visibility.Hidden;
                                lblREMd4B.Visibility = Visibility.Hidden;
                            }
                            break;
                    }
                }
            }

        }

        private void INIT_Click(object sender, RoutedEventArgs e)
        {
            wrCommand = new CommClass.procCommands();

            Mouse.OverrideCursor = Cursors.Wait;

            measurementTimer.Stop();
            wrCommand.WriteData(0, "*RST\n");
            Thread.Sleep(4500);

            for (int i = 1; i < 5; i++) UpdateMainFrame(i);
            toggleAllLoadState(false);

            Mouse.OverrideCursor = Cursors.Arrow;
        }

    }
}
