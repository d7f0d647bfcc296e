/*
 * Shows a modal popup for one module's DIM settings: level, frequency and duty. It reads the
 * current values from the instrument when an interface bus is active and writes edited values back
 * when Update is clicked. QueryDIMsettings creates a new GenericWin and builds its controls in
 * code. It names the three text boxes and the buttons with the module as a suffix and registers
 * those names on the popup. UpdateDIMsettings_Click runs on that popup: it recovers the module
 * from its button's name, finds the boxes by the same names, and sends a channel select followed
 * by three set commands. Duty is a fraction on the instrument and a percentage on screen, so it is
 * multiplied by 100 on read and divided by 100 on write.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using CommClass;
using DisplayClass;

namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for GenericWin.xaml
    /// </summary>
    public partial class GenericWin : Window
    {
        /// <summary>
        /// Builds and shows the popup for the given module and blocks in ShowDialog until that
        /// popup closes through Cancel or Update.
        /// </summary>
        public void QueryDIMsettings(string module)
        {
            // These two assignments set the fields of the calling window, not of the popup created
            // below.
            dmCmd = new DisplayClass.displayMethods();
            string format;
            // A second window instance; every event handler below is bound to it, so inside those
            // handlers `this` is the popup rather than the caller.
            GenericWin dimPopWin = new GenericWin();
            wrCommand = new CommClass.procCommands();

            string level;
            string freq;
            string duty;

            // Defaults shown when no bus is in use. They are kept as strings so they pass through
            // the same parse-and-format path as instrument replies.
            level = "10";
            freq = "5";
            duty = "50";

            string defaultModule;
            int axis;

            // The axis returned here only chooses the popup's screen position at the end of the
            // method.
            dmCmd.QueryChannel(module, out axis, out defaultModule);

            // Only a bus value above zero talks to the instrument; zero or negative leaves the
            // defaults above in place.
            if (globalVar.iInterfaceBus > 0)
            {
                // CHAN must come first so the three queries that follow read this module's values
                // rather than whichever channel was last selected.
                wrCommand.WriteData(0, "CHAN " + module + "\n");
                level = wrCommand.QueryData(0, "DIM:LEV?\n");
                freq = wrCommand.QueryData(0, "FREQ?\n");
                duty = wrCommand.QueryData(0, "DUTY?\n");
                // Example: a reply of "0.5" becomes "50". The reply is parsed with the invariant
                // culture, so it must use '.' as decimal separator; a non-numeric reply throws
                // FormatException here.
                duty = (double.Parse(duty, CultureInfo.InvariantCulture) * 100).ToString(CultureInfo.InvariantCulture);   // a fraction, shown in %
            }
            else
            { }


            // WPF only allows a transparent window with WindowStyle.None, which is set on the next
            // line, before the window is shown.
            dimPopWin.AllowsTransparency = true;
            dimPopWin.WindowStyle = System.Windows.WindowStyle.None;
            dimPopWin.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cacac3"));
            dimPopWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dimPopWin.ResizeMode = ResizeMode.NoResize;
            dimPopWin.Width = 229;
            dimPopWin.Height = 200;
          
            // With no title bar, dragging is done by this mouse handler on the popup.
            dimPopWin.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(dimPopWin.ConfigWinMove);



            //Window Title

            Label titleLabel = new Label();
                titleLabel.Name = "GenericWinTitle";
                // Only model series 4 shows the module number in the title.
                if (globalVar.iModelSeries == 4)
                      titleLabel.Content = "DIM Settings - Module " + module;
                else
                     titleLabel.Content = "DIM Settings";
            
                titleLabel.HorizontalAlignment = HorizontalAlignment.Left;
                titleLabel.VerticalAlignment = VerticalAlignment.Top;
                titleLabel.HorizontalContentAlignment = HorizontalAlignment.Left;
                titleLabel.Margin = new Thickness(0, 0, 0, 0);
                titleLabel.Width = 235;
                titleLabel.Height = 28;
                titleLabel.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
                titleLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                titleLabel.FontWeight = FontWeights.Bold;

            // Rounded panel drawn behind the fields. Its top margin of 33 places it just below the
            // 28-high title label.
            System.Windows.Shapes.Rectangle dimWindow = new System.Windows.Shapes.Rectangle();
                dimWindow.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b2b2af"));
                dimWindow.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b2b2af"));
                dimWindow.Margin = new Thickness(0, 33, 0, 0);
                dimWindow.StrokeThickness = 10;
                dimWindow.HorizontalAlignment = HorizontalAlignment.Center;
                dimWindow.VerticalAlignment = VerticalAlignment.Top;
                dimWindow.RadiusX = 5;
                dimWindow.RadiusY = 5;
                dimWindow.Height = 161;
                dimWindow.Width = 219;

            //Level Display Box

            Label levelLabel = new Label();
                levelLabel.Content = "LEVEL (V)";
                levelLabel.HorizontalAlignment = HorizontalAlignment.Left;
                levelLabel.VerticalAlignment = VerticalAlignment.Top;
                levelLabel.VerticalContentAlignment = VerticalAlignment.Center;
                levelLabel.Margin = new Thickness(14, 40, 0, 0);
                levelLabel.Width = 100;
                levelLabel.Height = 28;
                levelLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                levelLabel.FontWeight = FontWeights.Bold;

            // The name carries the module, so module "2" gives "xTxtLevel2".
            // UpdateDIMsettings_Click rebuilds exactly this string to find the box, so the two
            // prefixes must stay in step. Because the module becomes part of a WPF element name,
            // it must form a valid identifier.
            TextBox tbTxtLevelDisplay = new TextBox();
                tbTxtLevelDisplay.Name = "xTxtLevel" + module;
                tbTxtLevelDisplay.HorizontalAlignment = HorizontalAlignment.Left;
                tbTxtLevelDisplay.VerticalAlignment = VerticalAlignment.Top;
                tbTxtLevelDisplay.HorizontalContentAlignment = HorizontalAlignment.Center;
                tbTxtLevelDisplay.VerticalContentAlignment = VerticalAlignment.Center;
                tbTxtLevelDisplay.Margin = new Thickness(0, 0, 0, 0);
                tbTxtLevelDisplay.Width = 100;
                tbTxtLevelDisplay.Height = 30;
                tbTxtLevelDisplay.TextWrapping = TextWrapping.NoWrap;
                // QueryNumberFormat chooses a format string from the value's text. The same format
                // is then used to display the parsed number.
                dmCmd.QueryNumberFormat(level, out format);
                // Parsing uses the invariant culture, but ToString(format) formats with the
                // current culture, and this text is what Update later sends for the level.
                tbTxtLevelDisplay.Text = (double.Parse(level, CultureInfo.InvariantCulture)).ToString(format);
                tbTxtLevelDisplay.FontFamily = new FontFamily("Arial");
                tbTxtLevelDisplay.FontSize = 20;
                tbTxtLevelDisplay.BorderThickness = new Thickness(0, 0, 0, 0);
                tbTxtLevelDisplay.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
                tbTxtLevelDisplay.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                tbTxtLevelDisplay.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
                // Key handling for this box goes to the popup's
                // TextBoxEnterPressed_PreviewKeyDown.
                tbTxtLevelDisplay.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(dimPopWin.TextBoxEnterPressed_PreviewKeyDown);

           
            // The Border supplies the rounded corners. The text box is its child, so the Border,
            // not the box, is added to the grid.
            Border rectLevelDisplay = new Border();
                rectLevelDisplay.Padding = new System.Windows.Thickness(1, 1, 1, 1);
                rectLevelDisplay.CornerRadius = new System.Windows.CornerRadius(5);
                rectLevelDisplay.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
                rectLevelDisplay.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
                rectLevelDisplay.SnapsToDevicePixels = true;
                rectLevelDisplay.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
                // Display boxes sit at tops 38, 73 and 108, 35 apart, each two above its label
                // (40, 75, 110), so label and box line up.
                rectLevelDisplay.Margin = new Thickness(96, 38, 0, 0);
                rectLevelDisplay.Width = 100;
                rectLevelDisplay.Height = 33;
                rectLevelDisplay.VerticalAlignment = VerticalAlignment.Top;
                rectLevelDisplay.HorizontalAlignment = HorizontalAlignment.Center;
                rectLevelDisplay.Child = tbTxtLevelDisplay;

            //Frequency Display Box

            Label freqLabel = new Label();
                freqLabel.Content = "FREQ (Hz)";
                freqLabel.HorizontalAlignment = HorizontalAlignment.Left;
                freqLabel.VerticalAlignment = VerticalAlignment.Top;
                freqLabel.VerticalContentAlignment = VerticalAlignment.Center;
                freqLabel.Margin = new Thickness(14, 75, 0, 0);
                freqLabel.Width = 100;
                freqLabel.Height = 28;
                freqLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                freqLabel.FontWeight = FontWeights.Bold;

            TextBox tbTxtFreqDisplay = new TextBox();
                // Same naming rule as the level box; the update handler looks this box up as
                // "xTxtFreq" plus the module.
                tbTxtFreqDisplay.Name = "xTxtFreq" + module;
                tbTxtFreqDisplay.HorizontalAlignment = HorizontalAlignment.Left;
                tbTxtFreqDisplay.VerticalAlignment = VerticalAlignment.Top;
                tbTxtFreqDisplay.HorizontalContentAlignment = HorizontalAlignment.Center;
                tbTxtFreqDisplay.VerticalContentAlignment = VerticalAlignment.Center;
                tbTxtFreqDisplay.Margin = new Thickness(0, 0, 0, 0);
                tbTxtFreqDisplay.Width = 100;
                tbTxtFreqDisplay.Height = 30;
                tbTxtFreqDisplay.TextWrapping = TextWrapping.NoWrap;
                // Same format-then-display path as the level value.
                dmCmd.QueryNumberFormat(freq, out format);
                tbTxtFreqDisplay.Text = (double.Parse(freq, CultureInfo.InvariantCulture)).ToString(format);
                tbTxtFreqDisplay.FontFamily = new FontFamily("Arial");
                tbTxtFreqDisplay.FontSize = 20;
                tbTxtFreqDisplay.BorderThickness = new Thickness(0, 0, 0, 0);
                tbTxtFreqDisplay.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
                tbTxtFreqDisplay.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                tbTxtFreqDisplay.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
                tbTxtFreqDisplay.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(dimPopWin.TextBoxEnterPressed_PreviewKeyDown);

          
            Border rectFreqDisplay = new Border();
                rectFreqDisplay.Padding = new System.Windows.Thickness(1, 1, 1, 1);
                rectFreqDisplay.CornerRadius = new System.Windows.CornerRadius(5);
                rectFreqDisplay.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
                rectFreqDisplay.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
                rectFreqDisplay.SnapsToDevicePixels = true;
                rectFreqDisplay.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
                rectFreqDisplay.Margin = new Thickness(96, 73, 0, 0);
                rectFreqDisplay.Width = 100;
                rectFreqDisplay.Height = 33;
                rectFreqDisplay.VerticalAlignment = VerticalAlignment.Top;
                rectFreqDisplay.HorizontalAlignment = HorizontalAlignment.Center;
                rectFreqDisplay.Child = tbTxtFreqDisplay;

            //Duty Display Box

            Label dutyLabel = new Label();
                dutyLabel.Content = "DUTY (%)";
                dutyLabel.HorizontalAlignment = HorizontalAlignment.Left;
                dutyLabel.VerticalAlignment = VerticalAlignment.Top;
                dutyLabel.VerticalContentAlignment = VerticalAlignment.Center;
                dutyLabel.Margin = new Thickness(14, 110, 0, 0);
                dutyLabel.Width = 100;
                dutyLabel.Height = 28;
                dutyLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                dutyLabel.FontWeight = FontWeights.Bold;

            TextBox tbTxtDutyDisplay = new TextBox();
                // Same naming rule; the update handler reads this box by name and parses its text
                // as a percentage.
                tbTxtDutyDisplay.Name = "xTxtDuty" + module;
                tbTxtDutyDisplay.HorizontalAlignment = HorizontalAlignment.Left;
                tbTxtDutyDisplay.VerticalAlignment = VerticalAlignment.Top;
                tbTxtDutyDisplay.HorizontalContentAlignment = HorizontalAlignment.Center;
                tbTxtDutyDisplay.VerticalContentAlignment = VerticalAlignment.Center;
                tbTxtDutyDisplay.Margin = new Thickness(0, 0, 0, 0);
                tbTxtDutyDisplay.Width = 100;
                tbTxtDutyDisplay.Height = 30;
                tbTxtDutyDisplay.TextWrapping = TextWrapping.NoWrap;
                // The duty value here is already a percentage when the bus is active, or the
                // default "50" otherwise.
                dmCmd.QueryNumberFormat(duty, out format);
                tbTxtDutyDisplay.Text = (double.Parse(duty, CultureInfo.InvariantCulture)).ToString(format);
                tbTxtDutyDisplay.FontFamily = new FontFamily("Arial");
                tbTxtDutyDisplay.FontSize = 20;
                tbTxtDutyDisplay.BorderThickness = new Thickness(0, 0, 0, 0);
                tbTxtDutyDisplay.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
                tbTxtDutyDisplay.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                tbTxtDutyDisplay.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
                tbTxtDutyDisplay.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(dimPopWin.TextBoxEnterPressed_PreviewKeyDown);

           
            Border rectDutyDisplay = new Border();
                rectDutyDisplay.Padding = new System.Windows.Thickness(1, 1, 1, 1);
                rectDutyDisplay.CornerRadius = new System.Windows.CornerRadius(5);
                rectDutyDisplay.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
                rectDutyDisplay.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
                rectDutyDisplay.SnapsToDevicePixels = true;
                rectDutyDisplay.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
                rectDutyDisplay.Margin = new Thickness(96, 108, 0, 0);
                rectDutyDisplay.Width = 100;
                rectDutyDisplay.Height = 33;
                rectDutyDisplay.VerticalAlignment = VerticalAlignment.Top;
                rectDutyDisplay.HorizontalAlignment = HorizontalAlignment.Center;
                rectDutyDisplay.Child = tbTxtDutyDisplay;
         
                //Buttons

            Button btnCancel = new Button();
                    // Named with the module like the other controls so it can be registered in the
                    // popup's namescope.
                    btnCancel.Name = "xBtnCancel" + module;
                    btnCancel.FontWeight = FontWeights.Bold;
                    btnCancel.Content = "Cancel";
                    btnCancel.HorizontalAlignment = HorizontalAlignment.Left;
                    btnCancel.VerticalAlignment = VerticalAlignment.Top;
                    btnCancel.Width = 95;
                    btnCancel.Height = 30;
                    btnCancel.Margin = new Thickness(14, 157, 0, 0);
                    btnCancel.Click += new RoutedEventHandler(dimPopWin.xBtnCancel_Click);

            Button btnDimSetConfigOK = new Button();
                    // The handler passes this button's name to QueryChannel to recover the module.
                    // The suffix is therefore the only link between this button and its three text
                    // boxes.
                    btnDimSetConfigOK.Name = "xDIMOk" + module;
                    btnDimSetConfigOK.FontWeight = FontWeights.Bold;
                    btnDimSetConfigOK.Content = "Update";
                    btnDimSetConfigOK.HorizontalAlignment = HorizontalAlignment.Left;
                    btnDimSetConfigOK.VerticalAlignment = VerticalAlignment.Top;
                    btnDimSetConfigOK.Width = 95;
                    btnDimSetConfigOK.Height = 30;
                    btnDimSetConfigOK.Margin = new Thickness(120, 157, 0, 0);
                    // Bound to the popup instance so FindName in the handler searches the
                    // namescope where the names are registered.
                    btnDimSetConfigOK.Click += new RoutedEventHandler(dimPopWin.UpdateDIMsettings_Click);

                    //Display Grid

            Grid dimPopGrid = new Grid();
                dimPopGrid.Margin = new Thickness(0, 0, 0, 0);
               

            // Register Named XAML Objects Dynamically for code-behind (vb, c#, etc) references

                dimPopWin.RegisterName(tbTxtLevelDisplay.Name, tbTxtLevelDisplay);
                // These registrations, and the level box's just above, put the names into the
                // popup's namescope. RegisterName throws if the same name is registered twice in
                // one scope.
                dimPopWin.RegisterName(tbTxtFreqDisplay.Name, tbTxtFreqDisplay);
                dimPopWin.RegisterName(tbTxtDutyDisplay.Name, tbTxtDutyDisplay);
                dimPopWin.RegisterName(btnCancel.Name, btnCancel);
                dimPopWin.RegisterName(btnDimSetConfigOK.Name, btnDimSetConfigOK);

            // The grid has no rows or columns, so every child occupies the same cell and is placed
            // only by its margins and alignments.
            dimPopGrid.Children.Add(levelLabel);
            dimPopGrid.Children.Add(freqLabel);
            dimPopGrid.Children.Add(dutyLabel);

            dimPopGrid.Children.Add(rectLevelDisplay);
            dimPopGrid.Children.Add(rectFreqDisplay);
            dimPopGrid.Children.Add(rectDutyDisplay);

            dimPopGrid.Children.Add(btnCancel);
            dimPopGrid.Children.Add(btnDimSetConfigOK);

            // Children are added title, panel, then the control grid, so later children draw on
            // top and the controls appear above the rounded panel.
            Grid grid = new Grid();
                grid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cacac3"));
	            grid.Margin = new Thickness(0,0,0,0);

            grid.Children.Add(titleLabel);
            grid.Children.Add(dimWindow);
            grid.Children.Add(dimPopGrid);

            dimPopWin.Content = grid;

            //Display DIM Settings window under parent window
            if (axis == 1)
                {
                    // Axes 1 to 4 place the popup at Left 200, 600, 1000 and 1400, all at Top 100.
                    // For any other axis no position is set here.
                    dimPopWin.Top = 100;
                    dimPopWin.Left = 200;
                }
                else if (axis == 2)
                {
                    dimPopWin.Top = 100;
                    dimPopWin.Left = 600;
                }
                else if (axis == 3)
                {
                    dimPopWin.Top = 100;
                    dimPopWin.Left = 1000;
                }
                else if (axis == 4)
                {
                    dimPopWin.Top = 100;
                    dimPopWin.Left = 1400;
                }

            // Modal: this call returns only after Cancel or Update closes the popup.
            dimPopWin.ShowDialog();

        } //QueryDIMsettings

        /// <summary>
        /// Runs on the popup window created in QueryDIMsettings, which is where the control names
        /// were registered.
        /// </summary>
        public void UpdateDIMsettings_Click(object sender, RoutedEventArgs e)
        {
            int axis;
            string module;
            string btnName;

            // The name has the form "xDIMOk" plus the module, for example "xDIMOk2".
            btnName = (sender as System.Windows.Controls.Button).Name;
            
            wrCommand = new CommClass.procCommands();

            // The module returned here is the suffix used to rebuild the text box names below.
            dmCmd.QueryChannel(btnName, out axis, out module);


            // Without an active bus nothing is sent, and the popup simply closes.
            if (globalVar.iInterfaceBus > 0)
            {
                string levelName;
                string freqName;
                string dutyName;

                levelName = "xTxtLevel" + module;
                // FindName searches this popup's namescope and returns the box registered under
                // "xTxtLevel" plus the module.
                TextBox tbLevelDisplay = (TextBox)this.FindName(levelName);

                freqName = "xTxtFreq" + module;
                TextBox tbFreqDisplay = (TextBox)this.FindName(freqName);

                dutyName = "xTxtDuty" + module;
                TextBox tbDutyDisplay = (TextBox)this.FindName(dutyName);

                double tempDuty;

                // If PopupNumber returns false, the method returns before any command is sent and
                // before Close, so the popup stays open with its values.
                if (!PopupNumber(dutyName, out tempDuty)) return;
                // Converts the on-screen percentage back to the instrument's fraction, for example
                // 50 becomes 0.5.
                tempDuty = tempDuty / 100;

                // Selects the module first so the three set commands apply to it.
                wrCommand.WriteData(0, "CHAN " + module + "\n");
                // Level and frequency are sent as the boxes' raw text; only the duty is parsed and
                // converted before sending.
                wrCommand.WriteData(0, "DIM:LEV " + tbLevelDisplay.Text + "\n");
                wrCommand.WriteData(0, "FREQ " + tbFreqDisplay.Text + "\n");
                // ToString() with no culture argument formats the fraction using the current
                // culture.
                wrCommand.WriteData(0, "DUTY " + (tempDuty).ToString() + "\n");
            }
            else
            { }

            // Closing the popup lets ShowDialog return in QueryDIMsettings.
            this.Close();

        } //UpdateDIMsettings_Click

    } //End of Class
}
