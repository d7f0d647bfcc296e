/*
 * Builds and shows a modal dialog for editing one module's short settings: a time in milliseconds
 * (or continuous mode), a high voltage and a low voltage. When iInterfaceBus is above zero the
 * values come from the instrument through bus commands; otherwise they come from registry entries
 * keyed by module. Each editable control is named with the module suffix and registered in the new
 * window's name scope, because the handlers are bound to that new window and look the controls up
 * by rebuilding those names. The radio handler switches the time box between editable and
 * read-only. The update handler writes the values back through the same bus or registry split and
 * then closes the dialog.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using NationalInstruments.NI4882;
using System.Reflection;
using System.Management;
using RegClass;
using CommClass;

namespace WelsaLix
{
    public partial class GenericWin : Window
    {

        /****************************** QUERY SHORT SETTINGS *************************************/
        public void QueryShortSettings(string module)
        {
            // Stored in the field rather than a local, so this instance's dmCmd is replaced on
            // every call.
            dmCmd = new DisplayClass.displayMethods();

            /* Declare New Windows */

            GenericWin confWin = new GenericWin();

            // The bus command helper is likewise kept in a field on the calling instance, not on
            // confWin.
            wrCommand = new CommClass.procCommands();

            /* Declare Functional Variables */
            string doubleFmt;
            // Both branches below overwrite all three strings, so these initial values only hold
            // until one of those branches runs.
            string sTStime = "1000", sVoltHigh = "60", sVoltLow = "0";
            string readValue;
            int slot;
            // True means a timed short and false means continuous; it decides which radio button
            // starts checked and whether the time box is editable.
            bool shortTimeMode = true;

            // Only slot is used later, to choose the screen position of the dialog once it is
            // built.
            dmCmd.QueryChannel(module, out slot, out readValue);

            // A positive bus setting means a live instrument is queried; zero or negative falls
            // back to stored registry values.
            if (globalVar.iInterfaceBus > 0)
            {

                // The channel must be selected first, because the three queries that follow carry
                // no module and apply to whichever channel is current.
                wrCommand.WriteData(0, "CHAN " + module + "\n");

                // query short time
                sTStime = wrCommand.QueryData(0, "STIME?\n");

                // query voltage high
                sVoltHigh = wrCommand.QueryData(0, "SVH?\n");

                // query voltage low
                sVoltLow = wrCommand.QueryData(0, "SVL?\n");

                // The test compares text, so only a reply of exactly "0" selects continuous mode
                // and any other reply counts as timed.
                shortTimeMode = sTStime != "0";
            }
            else
            {

                // Every registry value for a module sits under its own path, and the module is
                // also appended to each item name, e.g. module "2" gives
                // ShortSettings2/ShortVoltHigh2.
                string registryPath = "ShortSettings" + module;
                string itemKeyVoltHigh = "ShortVoltHigh" + module;

                // A missing entry yields "0.0", which still parses in the text boxes below.
                sVoltHigh = registryCall.GetSetting(registryPath,itemKeyVoltHigh,"0.0");

                string itemKeyVoltLow = "ShortVoltLow" + module;
                sVoltLow = registryCall.GetSetting(registryPath,itemKeyVoltLow,"0.0");

                string itemKeyContTime = "ShortContTime" + module;
                // When the time entry is absent the default "0.0" makes shortTimeMode false, so a
                // module that was never saved opens in continuous mode.
                sTStime = registryCall.GetSetting(registryPath ,itemKeyContTime,"0.0");

                // Continuous is recorded in the registry as the exact text "0.0", which is what
                // the update handler writes.
                shortTimeMode = sTStime != "0.0";
            }

            // WPF only allows a transparent window when WindowStyle is None, so these two settings
            // belong together.
            confWin.AllowsTransparency = true;
            confWin.WindowStyle = System.Windows.WindowStyle.None;
            confWin.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#cacac3");

            confWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            confWin.ResizeMode = ResizeMode.NoResize;
            confWin.Width = 229;
            confWin.Height = 235;
            // Without a standard title bar, left-button presses anywhere on the dialog go to the
            // dialog's own ConfigWinMove handler.
            confWin.MouseLeftButtonDown += new MouseButtonEventHandler(confWin.ConfigWinMove);


            // Draw the Default Background Of the Window

            Label winTitle = new Label();
            winTitle.Name = "GenericWinTitle";
            // Check Modle Types 
            if (globalVar.iModelSeries == 4)
            {
                // Only model series 4 shows the module number in the title; other series show a
                // plain heading.
                winTitle.Content = "Short Settings - Module " + module;

            }
            else
            {
                winTitle.Content = "Short Settings";
            }
            winTitle.HorizontalAlignment = HorizontalAlignment.Left;
            winTitle.VerticalAlignment = VerticalAlignment.Top;
            winTitle.HorizontalContentAlignment = HorizontalAlignment.Left;
            winTitle.Margin = new Thickness(0, 0, 0, 0);
            winTitle.Width = 235;
            winTitle.Height = 28;
            winTitle.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#2f2f6d");
            winTitle.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffffff");
            winTitle.FontWeight = FontWeights.Bold;

            Rectangle background = new Rectangle();
            background.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#b2b2af");
            background.Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#b2b2af");
            // The top margin of 33 starts the rounded panel just below the 28-pixel title label.
            background.Margin = new Thickness(0, 33, 0, 0);
            background.StrokeThickness = 10;
            background.HorizontalAlignment = HorizontalAlignment.Center;
            background.VerticalAlignment = VerticalAlignment.Top;
            background.RadiusX = 5d;
            background.RadiusY = 5d;
            background.Height = 196;
            background.Width = 219;


            GroupBox groupModeEncl = new GroupBox();
            groupModeEncl.FontWeight = FontWeights.Bold;
            groupModeEncl.Header = "SHORT SETUP :";
            groupModeEncl.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffffff");
            groupModeEncl.HorizontalAlignment = HorizontalAlignment.Center;
            groupModeEncl.VerticalAlignment = VerticalAlignment.Top;
            groupModeEncl.Height = 75;
            groupModeEncl.Width = 200;
            groupModeEncl.Margin = new Thickness(0, 36, 0, 0);




            // Both radio buttons go into the same Grid and set no GroupName, so WPF makes them
            // mutually exclusive as a pair.
            RadioButton xShortCont = new RadioButton();
            // The module suffix keeps these names unique per module and lets the handlers rebuild
            // them with FindName.
            xShortCont.Name = "rShortCont" + module;
            xShortCont.IsChecked = !shortTimeMode;
            xShortCont.Content = "Continuous";
            xShortCont.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#000000");
            xShortCont.HorizontalAlignment = HorizontalAlignment.Left;
            xShortCont.VerticalAlignment = VerticalAlignment.Center;
            // Inside the group box grid, the negative top margin lifts Continuous above centre and
            // the positive margin on Time puts it below, e.g. -18 against 26.
            xShortCont.Margin = new Thickness(12, -18, 0, 0);
            xShortCont.Height = 21;
            xShortCont.Width = 80;
            // Both radio buttons share one handler, which reads the Time button's state rather
            // than looking at which button was clicked.
            xShortCont.Click += new System.Windows.RoutedEventHandler(confWin.xShortContTime_Click);


            RadioButton xShortTime = new RadioButton();
            xShortTime.Name = "rShortTime" + module;
            xShortTime.Content = "Time (mSec)";
            xShortTime.IsChecked = shortTimeMode;
            xShortTime.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#000000");
            xShortTime.HorizontalAlignment = HorizontalAlignment.Left;
            xShortTime.VerticalAlignment = VerticalAlignment.Center;
            xShortTime.Margin = new Thickness(12, 26, 0, 0);
            xShortTime.FontWeight = FontWeights.Bold;
            xShortTime.Height = 21;
            xShortTime.Width = 90;
            xShortTime.Click += new System.Windows.RoutedEventHandler(confWin.xShortContTime_Click);

            TextBox xTxtTimeShort = new TextBox();
            xTxtTimeShort.Name = "xTxtTimeShort" + module;
            // Read-only by default; it only becomes editable when timed mode is checked.
            xTxtTimeShort.IsReadOnly = true;
            xTxtTimeShort.HorizontalAlignment = HorizontalAlignment.Left;
            xTxtTimeShort.VerticalAlignment = VerticalAlignment.Top;
            xTxtTimeShort.HorizontalContentAlignment = HorizontalAlignment.Center;
            xTxtTimeShort.VerticalContentAlignment = VerticalAlignment.Center;
            xTxtTimeShort.Margin = new Thickness(0, 0, 0, 0);
            xTxtTimeShort.Width = 70;
            xTxtTimeShort.Height = 30;
            xTxtTimeShort.TextWrapping = TextWrapping.NoWrap;
            if (xShortTime.IsChecked == true) xTxtTimeShort.IsReadOnly = false;
            // The display format is chosen from the raw text before parsing, so the box shows the
            // value in the format that QueryNumberFormat picks for that string.
            dmCmd.QueryNumberFormat(sTStime, out doubleFmt);
            // Parsing uses the invariant culture, so the stored or returned text must use '.' as
            // its decimal separator; Double.Parse throws a FormatException on text that is not a
            // number.
            xTxtTimeShort.Text = Double.Parse(sTStime, CultureInfo.InvariantCulture).ToString(doubleFmt);
            xTxtTimeShort.FontFamily = new FontFamily("Arial");
            xTxtTimeShort.FontSize = 20;
            xTxtTimeShort.BorderThickness = new Thickness(0, 0, 0, 0);
            xTxtTimeShort.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#2f2f6d");
            xTxtTimeShort.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffffff");
            xTxtTimeShort.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#2f2f6d");

            // The same Enter-key handler is attached to all three text boxes on the dialog.
            xTxtTimeShort.PreviewKeyDown += new KeyEventHandler(confWin.TextBoxEnterPressed_PreviewKeyDown);

            Border xBorTimeShort = new Border();
            xBorTimeShort.Padding = new Thickness(1, 1, 1, 1);
            xBorTimeShort.CornerRadius = new CornerRadius(5);
            xBorTimeShort.BorderThickness = new Thickness(1, 1, 1, 1);
            xBorTimeShort.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#2f2f6d");
            xBorTimeShort.SnapsToDevicePixels = true;
            xBorTimeShort.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#2f2f6d");
            // The left margin of 96 places the time box to the right of the "Time (mSec)" radio
            // button, which is 90 wide and starts at 12.
            xBorTimeShort.Margin = new Thickness(96, 18, 0, 0);
            xBorTimeShort.Width = 70;
            xBorTimeShort.Height = 33;
            xBorTimeShort.VerticalAlignment = VerticalAlignment.Top;
            xBorTimeShort.HorizontalAlignment = HorizontalAlignment.Center;
            xBorTimeShort.Child = xTxtTimeShort;

            Grid shortGrid = new Grid();

            shortGrid.Children.Add(xShortCont);
            shortGrid.Children.Add(xShortTime);
            shortGrid.Children.Add(xBorTimeShort);

            // The group box holds one child, so the two radio buttons and the time box share this
            // grid.
            groupModeEncl.Content = shortGrid;



            Label xLblVoltHi = new Label();
            xLblVoltHi.Content = "VOLT Hi (V)";
            xLblVoltHi.HorizontalAlignment = HorizontalAlignment.Left;
            xLblVoltHi.VerticalAlignment = VerticalAlignment.Top;
            xLblVoltHi.VerticalContentAlignment = VerticalAlignment.Center;
            // Label tops of 120 and 155 line up with the voltage boxes at 118 and 153, leaving a
            // 35-pixel row pitch.
            xLblVoltHi.Margin = new Thickness(14, 120, 0, 0);
            xLblVoltHi.Width = 100;
            xLblVoltHi.Height = 28;
            xLblVoltHi.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#000000");
            xLblVoltHi.FontWeight = FontWeights.Bold;

            TextBox xTxtVoltHi = new TextBox();
            xTxtVoltHi.Name = "xTxtVoltHi" + module;
            xTxtVoltHi.HorizontalAlignment = HorizontalAlignment.Left;
            xTxtVoltHi.VerticalAlignment = VerticalAlignment.Top;
            xTxtVoltHi.HorizontalContentAlignment = HorizontalAlignment.Center;
            xTxtVoltHi.VerticalContentAlignment = VerticalAlignment.Center;
            xTxtVoltHi.Margin = new Thickness(0, 0, 0, 0);
            xTxtVoltHi.Width = 100;
            xTxtVoltHi.Height = 30;
            xTxtVoltHi.TextWrapping = TextWrapping.NoWrap;
            // doubleFmt is reused, so each call here overwrites the format chosen for the previous
            // box.
            dmCmd.QueryNumberFormat(sVoltHigh, out doubleFmt);
            xTxtVoltHi.Text = Double.Parse(sVoltHigh, CultureInfo.InvariantCulture).ToString(doubleFmt);
            xTxtVoltHi.FontFamily = new FontFamily("Arial");
            xTxtVoltHi.FontSize = 20;
            xTxtVoltHi.BorderThickness = new Thickness(0, 0, 0, 0);
            xTxtVoltHi.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#2f2f6d");
            xTxtVoltHi.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffffff");
            xTxtVoltHi.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#2f2f6d");

            xTxtVoltHi.PreviewKeyDown += new KeyEventHandler(confWin.TextBoxEnterPressed_PreviewKeyDown);

            Border xBorVoltHi = new Border();
            xBorVoltHi.Padding = new Thickness(1, 1, 1, 1);
            xBorVoltHi.CornerRadius = new CornerRadius(5);
            xBorVoltHi.BorderThickness = new Thickness(1, 1, 1, 1);
            xBorVoltHi.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#2f2f6d");
            xBorVoltHi.SnapsToDevicePixels = true;
            xBorVoltHi.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#2f2f6d");
            xBorVoltHi.Margin = new Thickness(96, 118, 0, 0);
            xBorVoltHi.Width = 100;
            xBorVoltHi.Height = 33;
            xBorVoltHi.VerticalAlignment = VerticalAlignment.Top;
            xBorVoltHi.HorizontalAlignment = HorizontalAlignment.Center;
            xBorVoltHi.Child = xTxtVoltHi;

            Label xLblVoltLo = new Label();
            xLblVoltLo.Content = "VOLT Lo (V)";
            xLblVoltLo.HorizontalAlignment = HorizontalAlignment.Left;
            xLblVoltLo.VerticalAlignment = VerticalAlignment.Top;
            xLblVoltLo.VerticalContentAlignment = VerticalAlignment.Center;
            xLblVoltLo.Margin = new Thickness(14, 155, 0, 0);
            xLblVoltLo.Width = 100;
            xLblVoltLo.Height = 28;
            xLblVoltLo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#000000");
            xLblVoltLo.FontWeight = FontWeights.Bold;

            TextBox xTxtVoltLo = new TextBox();
            xTxtVoltLo.Name = "xTxtVoltLo" + module;
            xTxtVoltLo.HorizontalAlignment = HorizontalAlignment.Left;
            xTxtVoltLo.VerticalAlignment = VerticalAlignment.Top;
            xTxtVoltLo.HorizontalContentAlignment = HorizontalAlignment.Center;
            xTxtVoltLo.VerticalContentAlignment = VerticalAlignment.Center;
            xTxtVoltLo.Margin = new Thickness(0, 0, 0, 0);
            xTxtVoltLo.Width = 100;
            xTxtVoltLo.Height = 30;
            xTxtVoltLo.TextWrapping = TextWrapping.NoWrap;
            dmCmd.QueryNumberFormat(sVoltLow, out doubleFmt);
            xTxtVoltLo.Text = Double.Parse(sVoltLow, CultureInfo.InvariantCulture).ToString(doubleFmt);
            xTxtVoltLo.FontFamily = new FontFamily("Arial");
            xTxtVoltLo.FontSize = 20;
            xTxtVoltLo.BorderThickness = new Thickness(0, 0, 0, 0);
            xTxtVoltLo.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#2f2f6d");
            xTxtVoltLo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffffff");
            xTxtVoltLo.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#2f2f6d");

            xTxtVoltLo.PreviewKeyDown += new KeyEventHandler(confWin.TextBoxEnterPressed_PreviewKeyDown);

            Border xBorVoltLo = new Border();
            xBorVoltLo.Padding = new Thickness(1, 1, 1, 1);
            xBorVoltLo.CornerRadius = new CornerRadius(5);
            xBorVoltLo.BorderThickness = new Thickness(1, 1, 1, 1);
            xBorVoltLo.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#2f2f6d");
            xBorVoltLo.SnapsToDevicePixels = true;
            xBorVoltLo.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#2f2f6d");
            xBorVoltLo.Margin = new Thickness(96, 153, 0, 0);
            xBorVoltLo.Width = 100;
            xBorVoltLo.Height = 33;
            xBorVoltLo.VerticalAlignment = VerticalAlignment.Top;
            xBorVoltLo.HorizontalAlignment = HorizontalAlignment.Center;
            xBorVoltLo.Child = xTxtVoltLo;


            // Cancel - Button
            Button xBtnCancel = new Button();
            xBtnCancel.Name = "xBtnCancel" + module;
            xBtnCancel.FontWeight = FontWeights.Bold;
            xBtnCancel.Content = "Cancel";
            xBtnCancel.HorizontalAlignment = HorizontalAlignment.Left;
            xBtnCancel.VerticalAlignment = VerticalAlignment.Top;
            xBtnCancel.Width = 95;
            xBtnCancel.Height = 30;
            // Both buttons sit at a top of 192, with Cancel at left 14 and Update at left 120.
            xBtnCancel.Margin = new Thickness(14, 192, 0, 0);
            xBtnCancel.Click += new RoutedEventHandler(confWin.xBtnCancel_Click);

            // Update - Button
            Button xShortOk = new Button();
            xShortOk.Name = "xShortOk" + module;
            xShortOk.FontWeight = FontWeights.Bold;
            xShortOk.Content = "Update";
            xShortOk.HorizontalAlignment = HorizontalAlignment.Left;
            xShortOk.VerticalAlignment = VerticalAlignment.Top;
            xShortOk.Width = 95;
            xShortOk.Height = 30;
            xShortOk.Margin = new Thickness(120, 192, 0, 0);
            // Update is bound to confWin, so its handler runs on the dialog instance and finds the
            // controls registered below.
            xShortOk.Click += new RoutedEventHandler(confWin.UpdateShortSettings_Click);

            Grid xgridUpdateShort = new Grid();
            xgridUpdateShort.Margin = new Thickness(0, 0, 0, 0);
            // Controls created in code are not placed in a name scope on their own, so FindName in
            // the handlers would return null and their casts would fail. Each name can be
            // registered once per window, which holds because a fresh window is created on every
            // call.
            confWin.RegisterName(xShortCont.Name, xShortCont);
            confWin.RegisterName(xShortTime.Name, xShortTime);
            confWin.RegisterName(xTxtTimeShort.Name, xTxtTimeShort);
            confWin.RegisterName(xTxtVoltHi.Name, xTxtVoltHi);
            confWin.RegisterName(xTxtVoltLo.Name, xTxtVoltLo);
            confWin.RegisterName(xBtnCancel.Name, xBtnCancel);
            confWin.RegisterName(xShortOk.Name, xShortOk);

            xgridUpdateShort.Children.Add(xLblVoltHi);
            xgridUpdateShort.Children.Add(xLblVoltLo);
            xgridUpdateShort.Children.Add(xBorVoltHi);
            xgridUpdateShort.Children.Add(xBorVoltLo);
            xgridUpdateShort.Children.Add(xBtnCancel);
            xgridUpdateShort.Children.Add(xShortOk);
            // The group box is added last, so it is drawn above the labels and buttons that share
            // this grid.
            xgridUpdateShort.Children.Add(groupModeEncl);

            Grid masterGrid = new Grid();
            masterGrid.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#cacac3");
            masterGrid.Margin = new Thickness(0, 0, 0, 0);
            masterGrid.Children.Add(winTitle);
            masterGrid.Children.Add(background);
            // Children are layered in order: the title first, then the rounded background, then
            // the controls on top of it.
            masterGrid.Children.Add(xgridUpdateShort);

            confWin.Content = masterGrid;

            // Slots 1 to 4 put the dialog at a top of 100 with left 200, 600, 1000 or 1400, 400
            // pixels apart; for any other slot Top and Left are not assigned here.
            if (slot == 1)
            {
                confWin.Top = 100;
                confWin.Left = 200;
            }
            else if (slot == 2)
            {
                confWin.Top = 100;
                confWin.Left = 600;
            }
            else if (slot == 3)
            {
                confWin.Top = 100;
                confWin.Left = 1000;
            }
            else if (slot == 4)
            {
                confWin.Top = 100;
                confWin.Left = 1400;
            }

            // ShowDialog blocks until the dialog closes, either from Cancel or from a successful
            // Update.
            confWin.ShowDialog();

        }

        // Continuous locks the time box, Time opens it
        public void xShortContTime_Click(object sender, RoutedEventArgs e)
        {
            int axis;
            string module;
            dmCmd = new DisplayClass.displayMethods();
            // Called on the sender's name, the second output is the module string, which rebuilds
            // the names registered for the same module's controls.
            dmCmd.QueryChannel((sender as RadioButton).Name, out axis, out module);
            // this is the dialog window, because the handler was attached through confWin.
            TextBox tbTime = (TextBox)this.FindName("xTxtTimeShort" + module);
            RadioButton rbTime = (RadioButton)this.FindName("rShortTime" + module);
            // The Time button's state is read after the click has been applied, so a click on
            // either button leaves the time box editable exactly when Time is checked.
            tbTime.IsReadOnly = !(rbTime.IsChecked == true);
        }

        public void UpdateShortSettings_Click(object sender, RoutedEventArgs e)
        {
            int axis;
            // The module suffix comes from the Update button's name by way of UpdateModule; axis
            // is not used further.
            string module = UpdateModule(sender, out axis);
            bool bContinuous = ((RadioButton)this.FindName("rShortCont" + module)).IsChecked == true;
            // The time text is read before the mode branch, but it is only sent or stored when
            // continuous is off.
            string sTime = PopupText("xTxtTimeShort" + module);

            if (globalVar.iInterfaceBus > 0)
            {
                // Command names and text-box prefixes are matched by position, so SVH goes with
                // xTxtVoltHi and SVL with xTxtVoltLo.
                SendSettings(module, new[] { "SVH", "SVL" }, new[] { "xTxtVoltHi", "xTxtVoltLo" });
                // Continuous is sent as STIME 0, the exact reply QueryShortSettings tests for when
                // it reopens in continuous mode. In timed mode the box text is sent unchanged.
                wrCommand.WriteData(0, "STIME " + (bContinuous ? "0" : sTime) + "\n");
            }
            else
            {
                string registryPath = "ShortSettings" + module;
                double dTime;
                // The time is only validated in timed mode; if validation fails the method returns
                // before Close, so the dialog stays open for correction.
                if (!bContinuous && !PopupNumber("xTxtTimeShort" + module, out dTime)) return;
                // The voltages go through the same early return, so nothing below is saved when
                // either voltage is rejected.
                if (!SaveSettings(registryPath, new[] { "ShortVoltHigh" + module, "ShortVoltLow" + module }, new[] { "xTxtVoltHi", "xTxtVoltLo" }, module)) return;
                // Continuous is stored as "0.0", which matches both the default and the test
                // applied when the settings are read back.
                registryCall.SaveSetting(registryPath, "ShortContTime" + module, bContinuous ? "0.0" : wrCommand.ConvertCommaToDecimal(sTime));
            }

            // Reached only once all writes are done, ending the ShowDialog call in
            // QueryShortSettings.
            this.Close();
        }
   }
}
