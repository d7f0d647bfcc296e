/*
 * Builds the window from its XAML markup and makes the window itself the data source for that
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Management;
using NationalInstruments.NI4882;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for MainTab.xaml
    /// </summary>
    public partial class MainTab : Window
    {
        public MainTab()
        {
            InitializeComponent();
            // Bindings in the markup that name no source of their own resolve against this
            // window's properties.
            this.DataContext = this;
        }
    }
}
