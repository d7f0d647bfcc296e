/*
 * builds and shows a modal popup for one module's increment/decrement step sizes in four modes
 * (CC, CR, CV, CP), then saves the edited steps when Update is pressed. QueryResSettings resolves
 * the channel (from the instrument over the bus, or from the module argument), reads the stored
 * steps and formats them into four text boxes. The popup is a fresh GenericWin, so the key, Update
 * and Cancel handlers wired here run on that new window. UpdateResSettings_Click resolves the
 * channel the same way, passes the registry key names and control base names to SaveSettings, and
 * closes the popup only if saving succeeds.
 */
using CommClass;
using DisplayClass;
using RegClass;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WelsaLix
{
    public partial class GenericWin : Window
    {
        /// <summary>
        /// the module string is used twice: raw, for the CHAN command, the title and the
        /// control-name suffixes, and resolved into queryChan, which picks the registry entry and
        /// the index into the resolution arrays.
        /// </summary>
        public void QueryResSettings(string module)
        {
            string queryChan;
            string xFormattedValue;
            int iModule = 0;
            dmCmd = new displayMethods();
            // a new window instance, not this one; every control and event handler below is
            // attached to xGenWin, which ShowDialog then shows.
            GenericWin xGenWin = new GenericWin();
            wrCommand = new procCommands();
            rrMethod = new registryCall();
            // channel resolution has three cases: on a bus with series 4 the module is selected
            // and read back from the instrument; on a bus with any other series channel "1" is
            // used; with no bus (iInterfaceBus zero or less) the module argument is used as it is.
            if (globalVar.iInterfaceBus > 0)
            {
                if (globalVar.iModelSeries == 4)
                {
                    // the CHAN write must come before the CHAN? query, so the reply reflects the
                    // module just selected and not a previous selection.
                    wrCommand.WriteData(0, "CHAN " + module + "\n");
                    queryChan = wrCommand.QueryData(0, "CHAN?\n");
                }
                else
                {
                    queryChan = "1";
                }
            }
            else
            {
                queryChan = module;
            }
            // called with the resolved channel before any globalVar resolution array is read
            // below.
            rrMethod.getRegResolution(queryChan);
            // the channel text loses any "A" or "B" before parsing, so "2B" becomes 2 and "3"
            // stays 3; any other non-digit text, or empty text, makes int.Parse throw a
            // FormatException before the window is built.
            iModule = int.Parse(queryChan.Replace("A", "").Replace("B", ""));
            // WPF only allows AllowsTransparency when WindowStyle is None, so these two settings
            // belong together; without a system title bar the window is dragged through the
            // MouseLeftButtonDown handler wired below.
            xGenWin.AllowsTransparency = true;
            xGenWin.WindowStyle = WindowStyle.None;
            xGenWin.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cacac3"));
            xGenWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            xGenWin.ResizeMode = ResizeMode.NoResize;
            xGenWin.Width = 229;
            xGenWin.Height = 235;
            xGenWin.MouseLeftButtonDown += new MouseButtonEventHandler(xGenWin.ConfigWinMove);
            Label xGenWinTitle = new Label();
            xGenWinTitle.Name = "GenericWinTitle";
            // only series 4 shows the module number in the title, matching the only case where a
            // module was sent to the instrument.
            if (globalVar.iModelSeries == 4)
            {
                xGenWinTitle.Content = "Inc/Dec Resolution - Module " + module;
            }
            else
            {
                xGenWinTitle.Content = "Inc/Dec Resolution";
            }
            xGenWinTitle.HorizontalAlignment = HorizontalAlignment.Left;
            xGenWinTitle.VerticalAlignment = VerticalAlignment.Top;
            xGenWinTitle.HorizontalContentAlignment = HorizontalAlignment.Left;
            xGenWinTitle.Margin = new Thickness(0, 0, 0, 0);
            xGenWinTitle.Width = 235;
            xGenWinTitle.Height = 28;
            xGenWinTitle.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xGenWinTitle.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            xGenWinTitle.FontWeight = FontWeights.Bold;
            // a rounded panel behind the labels and boxes; it is added to xWindowFrame before
            // xGenWindowContainer, so the grid draws it underneath them.
            System.Windows.Shapes.Rectangle xChanDefDisplayContainer = new System.Windows.Shapes.Rectangle();
            xChanDefDisplayContainer.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b2b2af"));
            xChanDefDisplayContainer.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b2b2af"));
            xChanDefDisplayContainer.Margin = new Thickness(0, 33, 0, 0);
            xChanDefDisplayContainer.StrokeThickness = 10;
            xChanDefDisplayContainer.HorizontalAlignment = HorizontalAlignment.Center;
            xChanDefDisplayContainer.VerticalAlignment = VerticalAlignment.Top;
            xChanDefDisplayContainer.RadiusX = 5;
            xChanDefDisplayContainer.RadiusY = 5;
            xChanDefDisplayContainer.Height = 196;
            xChanDefDisplayContainer.Width = 219;
            // the four rows share one layout: labels at left margin 8 and box borders at left
            // margin 101, with top margins 40/38, 75/74, 110/110 and 146/146, so each label lines
            // up with its box.
            Label xCCmodeLabel = new Label();
            xCCmodeLabel.Content = "CC Mode (A)";
            xCCmodeLabel.HorizontalAlignment = HorizontalAlignment.Left;
            xCCmodeLabel.VerticalAlignment = VerticalAlignment.Top;
            xCCmodeLabel.VerticalContentAlignment = VerticalAlignment.Center;
            xCCmodeLabel.Margin = new Thickness(8, 40, 0, 0);
            xCCmodeLabel.Width = 110;
            xCCmodeLabel.Height = 28;
            xCCmodeLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            xCCmodeLabel.FontWeight = FontWeights.Bold;
            TextBox xTxtCCmode = new TextBox();
            // the module suffix here must match the name the Update handler looks up; RegisterName
            // below makes the box findable by this name on xGenWin.
            xTxtCCmode.Name = "xTxtCCmode" + module;
            xTxtCCmode.HorizontalAlignment = HorizontalAlignment.Left;
            xTxtCCmode.VerticalAlignment = VerticalAlignment.Top;
            xTxtCCmode.HorizontalContentAlignment = HorizontalAlignment.Center;
            xTxtCCmode.VerticalContentAlignment = VerticalAlignment.Center;
            xTxtCCmode.Margin = new Thickness(0, 0, 0, 0);
            xTxtCCmode.Width = 95;
            xTxtCCmode.Height = 30;
            xTxtCCmode.TextWrapping = TextWrapping.NoWrap;
            // QueryNumberFormat takes the value's default text and returns a format string in
            // xFormattedValue, which is then used to format the same double; iModule indexes all
            // four resolution arrays, so it must lie within their bounds.
            dmCmd.QueryNumberFormat(globalVar.dCCresolution[iModule].ToString(), out xFormattedValue);
            xTxtCCmode.Text = globalVar.dCCresolution[iModule].ToString(xFormattedValue);
            xTxtCCmode.FontFamily = new FontFamily("Arial");
            xTxtCCmode.FontSize = 20;
            xTxtCCmode.BorderThickness = new Thickness(0, 0, 0, 0);
            xTxtCCmode.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCCmode.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            xTxtCCmode.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            // each text box sends its key presses to the popup's handler, not to this window's.
            xTxtCCmode.PreviewKeyDown += new KeyEventHandler(xGenWin.TextBoxEnterPressed_PreviewKeyDown);
            // the border supplies the rounded dark frame, since the text box itself has zero
            // border thickness; the box is its Child, so the border's margin places it.
            Border xTxtCCmodeContainer = new Border();
            xTxtCCmodeContainer.Padding = new Thickness(1, 1, 1, 1);
            xTxtCCmodeContainer.CornerRadius = new CornerRadius(5);
            xTxtCCmodeContainer.BorderThickness = new Thickness(1, 1, 1, 1);
            xTxtCCmodeContainer.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCCmodeContainer.SnapsToDevicePixels = true;
            xTxtCCmodeContainer.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCCmodeContainer.Margin = new Thickness(101, 38, 0, 0);
            xTxtCCmodeContainer.Width = 95;
            xTxtCCmodeContainer.Height = 33;
            xTxtCCmodeContainer.VerticalAlignment = VerticalAlignment.Top;
            xTxtCCmodeContainer.HorizontalAlignment = HorizontalAlignment.Center;
            xTxtCCmodeContainer.Child = xTxtCCmode;
            Label xCRmodeLabel = new Label();
            xCRmodeLabel.Content = "CR Mode (Ohms)";
            xCRmodeLabel.HorizontalAlignment = HorizontalAlignment.Left;
            xCRmodeLabel.VerticalAlignment = VerticalAlignment.Top;
            xCRmodeLabel.VerticalContentAlignment = VerticalAlignment.Center;
            xCRmodeLabel.Margin = new Thickness(8, 75, 0, 0);
            xCRmodeLabel.Width = 110;
            xCRmodeLabel.Height = 28;
            xCRmodeLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            xCRmodeLabel.FontWeight = FontWeights.Bold;
            TextBox xTxtCRmode = new TextBox();
            xTxtCRmode.Name = "xTxtCRmode" + module;
            xTxtCRmode.HorizontalAlignment = HorizontalAlignment.Left;
            xTxtCRmode.VerticalAlignment = VerticalAlignment.Top;
            xTxtCRmode.HorizontalContentAlignment = HorizontalAlignment.Center;
            xTxtCRmode.VerticalContentAlignment = VerticalAlignment.Center;
            xTxtCRmode.Margin = new Thickness(0, 0, 0, 0);
            xTxtCRmode.Width = 95;
            xTxtCRmode.Height = 30;
            xTxtCRmode.TextWrapping = TextWrapping.NoWrap;
            // xFormattedValue is reused and overwritten here, so each row gets its own format from
            // its own value.
            dmCmd.QueryNumberFormat(globalVar.dCRresolution[iModule].ToString(), out xFormattedValue);
            xTxtCRmode.Text = globalVar.dCRresolution[iModule].ToString(xFormattedValue);
            xTxtCRmode.FontFamily = new FontFamily("Arial");
            xTxtCRmode.FontSize = 20;
            xTxtCRmode.BorderThickness = new Thickness(0, 0, 0, 0);
            xTxtCRmode.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCRmode.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            xTxtCRmode.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCRmode.PreviewKeyDown += new KeyEventHandler(xGenWin.TextBoxEnterPressed_PreviewKeyDown);
            Border xTxtCRmodeContainer = new Border();
            xTxtCRmodeContainer.Padding = new Thickness(1, 1, 1, 1);
            xTxtCRmodeContainer.CornerRadius = new CornerRadius(5);
            xTxtCRmodeContainer.BorderThickness = new Thickness(1, 1, 1, 1);
            xTxtCRmodeContainer.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCRmodeContainer.SnapsToDevicePixels = true;
            xTxtCRmodeContainer.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCRmodeContainer.Margin = new Thickness(101, 74, 0, 0);
            xTxtCRmodeContainer.Width = 95;
            xTxtCRmodeContainer.Height = 33;
            xTxtCRmodeContainer.VerticalAlignment = VerticalAlignment.Top;
            xTxtCRmodeContainer.HorizontalAlignment = HorizontalAlignment.Center;
            xTxtCRmodeContainer.Child = xTxtCRmode;
            Label xCVmodeLabel = new Label();
            xCVmodeLabel.Content = "CV Mode (V)";
            xCVmodeLabel.HorizontalAlignment = HorizontalAlignment.Left;
            xCVmodeLabel.VerticalAlignment = VerticalAlignment.Top;
            xCVmodeLabel.VerticalContentAlignment = VerticalAlignment.Center;
            xCVmodeLabel.Margin = new Thickness(8, 110, 0, 0);
            xCVmodeLabel.Width = 110;
            xCVmodeLabel.Height = 28;
            xCVmodeLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            xCVmodeLabel.FontWeight = FontWeights.Bold;
            TextBox xTxtCVmode = new TextBox();
            xTxtCVmode.Name = "xTxtCVmode" + module;
            xTxtCVmode.HorizontalAlignment = HorizontalAlignment.Left;
            xTxtCVmode.VerticalAlignment = VerticalAlignment.Top;
            xTxtCVmode.HorizontalContentAlignment = HorizontalAlignment.Center;
            xTxtCVmode.VerticalContentAlignment = VerticalAlignment.Center;
            xTxtCVmode.Margin = new Thickness(0, 0, 0, 0);
            xTxtCVmode.Width = 95;
            xTxtCVmode.Height = 30;
            xTxtCVmode.TextWrapping = TextWrapping.NoWrap;
            // same formatting step as the CC and CR rows, applied to the CV array.
            dmCmd.QueryNumberFormat(globalVar.dCVresolution[iModule].ToString(), out xFormattedValue);
            xTxtCVmode.Text = globalVar.dCVresolution[iModule].ToString(xFormattedValue);
            xTxtCVmode.FontFamily = new FontFamily("Arial");
            xTxtCVmode.FontSize = 20;
            xTxtCVmode.BorderThickness = new Thickness(0, 0, 0, 0);
            xTxtCVmode.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCVmode.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            xTxtCVmode.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCVmode.PreviewKeyDown += new KeyEventHandler(xGenWin.TextBoxEnterPressed_PreviewKeyDown);
            Border xTxtCVmodeContainer = new Border();
            xTxtCVmodeContainer.Padding = new Thickness(1, 1, 1, 1);
            xTxtCVmodeContainer.CornerRadius = new CornerRadius(5);
            xTxtCVmodeContainer.BorderThickness = new Thickness(1, 1, 1, 1);
            xTxtCVmodeContainer.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCVmodeContainer.SnapsToDevicePixels = true;
            xTxtCVmodeContainer.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCVmodeContainer.Margin = new Thickness(101, 110, 0, 0);
            xTxtCVmodeContainer.Width = 95;
            xTxtCVmodeContainer.Height = 33;
            xTxtCVmodeContainer.VerticalAlignment = VerticalAlignment.Top;
            xTxtCVmodeContainer.HorizontalAlignment = HorizontalAlignment.Center;
            xTxtCVmodeContainer.Child = xTxtCVmode;
            Label xCPmodeLabel = new Label();
            xCPmodeLabel.Content = "CP mode (W)";
            xCPmodeLabel.HorizontalAlignment = HorizontalAlignment.Left;
            xCPmodeLabel.VerticalAlignment = VerticalAlignment.Top;
            xCPmodeLabel.VerticalContentAlignment = VerticalAlignment.Center;
            xCPmodeLabel.Margin = new Thickness(8, 146, 0, 0);
            xCPmodeLabel.Width = 110;
            xCPmodeLabel.Height = 28;
            xCPmodeLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            xCPmodeLabel.FontWeight = FontWeights.Bold;
            // unlike the other three boxes this one sets no Margin, which leaves the default of
            // zero, the same value the others set explicitly.
            TextBox xTxtCPmode = new TextBox();
            xTxtCPmode.Name = "xTxtCPmode" + module;
            xTxtCPmode.HorizontalAlignment = HorizontalAlignment.Left;
            xTxtCPmode.VerticalAlignment = VerticalAlignment.Top;
            xTxtCPmode.HorizontalContentAlignment = HorizontalAlignment.Center;
            xTxtCPmode.VerticalContentAlignment = VerticalAlignment.Center;
            xTxtCPmode.Width = 95;
            xTxtCPmode.Height = 30;
            xTxtCPmode.TextWrapping = TextWrapping.NoWrap;
            // same formatting step applied to the CP array.
            dmCmd.QueryNumberFormat(globalVar.dCPresolution[iModule].ToString(), out xFormattedValue);
            xTxtCPmode.Text = globalVar.dCPresolution[iModule].ToString(xFormattedValue);
            xTxtCPmode.FontFamily = new FontFamily("Arial");
            xTxtCPmode.FontSize = 20;
            xTxtCPmode.BorderThickness = new Thickness(0, 0, 0, 0);
            xTxtCPmode.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCPmode.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            xTxtCPmode.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCPmode.PreviewKeyDown += new KeyEventHandler(xGenWin.TextBoxEnterPressed_PreviewKeyDown);
            Border xTxtCPmodeContainer = new Border();
            xTxtCPmodeContainer.Padding = new Thickness(1, 1, 1, 1);
            xTxtCPmodeContainer.CornerRadius = new CornerRadius(5);
            xTxtCPmodeContainer.BorderThickness = new Thickness(1, 1, 1, 1);
            xTxtCPmodeContainer.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCPmodeContainer.SnapsToDevicePixels = true;
            xTxtCPmodeContainer.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCPmodeContainer.Margin = new Thickness(101, 146, 0, 0);
            xTxtCPmodeContainer.Width = 95;
            xTxtCPmodeContainer.Height = 33;
            xTxtCPmodeContainer.VerticalAlignment = VerticalAlignment.Top;
            xTxtCPmodeContainer.HorizontalAlignment = HorizontalAlignment.Center;
            xTxtCPmodeContainer.Child = xTxtCPmode;
            Button xBtnCancel = new Button();
            xBtnCancel.Name = "xBtnCancel" + module;
            xBtnCancel.FontWeight = FontWeights.Bold;
            xBtnCancel.Content = "Cancel";
            xBtnCancel.HorizontalAlignment = HorizontalAlignment.Left;
            xBtnCancel.VerticalAlignment = VerticalAlignment.Top;
            xBtnCancel.Width = 95;
            xBtnCancel.Height = 30;
            xBtnCancel.Margin = new Thickness(14, 192, 0, 0);
            // Cancel is handled by the popup instance, so closing it ends the ShowDialog call
            // below.
            xBtnCancel.Click += new RoutedEventHandler(xGenWin.xBtnCancel_Click);
            Button xBtnOk = new Button();
            // the Update button's name uses the prefix xResOk with the module suffix, the same
            // pattern as the text boxes.
            xBtnOk.Name = "xResOk" + module;
            xBtnOk.FontWeight = FontWeights.Bold;
            xBtnOk.Content = "Update";
            xBtnOk.HorizontalAlignment = HorizontalAlignment.Left;
            xBtnOk.VerticalAlignment = VerticalAlignment.Top;
            xBtnOk.Width = 95;
            xBtnOk.Height = 30;
            xBtnOk.Margin = new Thickness(120, 192, 0, 0);
            // Update runs UpdateResSettings_Click on the popup, where this refers to xGenWin, so
            // its Close call closes the popup.
            xBtnOk.Click += new RoutedEventHandler(xGenWin.UpdateResSettings_Click);
            Grid xGenWindowContainer = new Grid();
            xGenWindowContainer.Margin = new Thickness(0, 0, 0, 0);
            // registering every named control on the popup lets code running on xGenWin find them
            // by name; the names carry the module suffix, so popups for different modules use
            // different names.
            xGenWin.RegisterName(xTxtCCmode.Name, xTxtCCmode);
            xGenWin.RegisterName(xTxtCRmode.Name, xTxtCRmode);
            xGenWin.RegisterName(xTxtCVmode.Name, xTxtCVmode);
            xGenWin.RegisterName(xTxtCPmode.Name, xTxtCPmode);
            xGenWin.RegisterName(xBtnCancel.Name, xBtnCancel);
            xGenWin.RegisterName(xBtnOk.Name, xBtnOk);
            // labels are added before the bordered boxes and buttons; they do not overlap, so the
            // order only matters for z-order within this grid.
            xGenWindowContainer.Children.Add(xCCmodeLabel);
            xGenWindowContainer.Children.Add(xCRmodeLabel);
            xGenWindowContainer.Children.Add(xCVmodeLabel);
            xGenWindowContainer.Children.Add(xCPmodeLabel);
            xGenWindowContainer.Children.Add(xTxtCCmodeContainer);
            xGenWindowContainer.Children.Add(xTxtCRmodeContainer);
            xGenWindowContainer.Children.Add(xTxtCVmodeContainer);
            xGenWindowContainer.Children.Add(xTxtCPmodeContainer);
            xGenWindowContainer.Children.Add(xBtnCancel);
            xGenWindowContainer.Children.Add(xBtnOk);
            // outer frame: title first, then the background rectangle, then the control grid, so
            // later children draw over earlier ones.
            Grid xWindowFrame = new Grid();
            xWindowFrame.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cacac3"));
            xWindowFrame.Margin = new Thickness(0, 0, 0, 0);
            xWindowFrame.Children.Add(xGenWinTitle);
            xWindowFrame.Children.Add(xChanDefDisplayContainer);
            xWindowFrame.Children.Add(xGenWindowContainer);
            xGenWin.Content = xWindowFrame;
            // modules 1 to 4 get fixed positions 400 pixels apart along one row (Left 200, 600,
            // 1000, 1400 at Top 100), so popups for different modules do not overlap; any other
            // index sets no position here.
            if (iModule == 1)
            {
                xGenWin.Top = 100;
                xGenWin.Left = 200;
            }
            else if (iModule == 2)
            {
                xGenWin.Top = 100;
                xGenWin.Left = 600;
            }
            else if (iModule == 3)
            {
                xGenWin.Top = 100;
                xGenWin.Left = 1000;
            }
            else if (iModule == 4)
            {
                xGenWin.Top = 100;
                xGenWin.Left = 1400;
            }
            // blocks until the popup is closed by Cancel or by a successful Update.
            xGenWin.ShowDialog();
        }

        // the inc/dec steps are a program setting, kept in the registry in every mode
        public void UpdateResSettings_Click(object sender, RoutedEventArgs e)
        {
            int axis;
            // UpdateModule works out the module from the clicked button; queryChan starts as that
            // module, which is the value kept when there is no interface bus.
            string module = UpdateModule(sender, out axis);
            string queryChan = module;

            // this repeats the channel resolution in QueryResSettings, so the save goes to the
            // same channel the values were read from; changing one without the other would save
            // under a different key.
            if (globalVar.iInterfaceBus > 0)
            {
                if (globalVar.iModelSeries == 4)
                {
                    // on series 4 the module is selected again before the read-back, because the
                    // instrument's current channel may have changed since the popup opened.
                    wrCommand.WriteData(0, "CHAN " + module + "\n");
                    queryChan = wrCommand.QueryData(0, "CHAN?\n");
                }
                else
                    queryChan = "1";
            }

            // the channel is stripped of "A"/"B" and parsed exactly as in QueryResSettings, so the
            // same text throws a FormatException here; the resulting number is turned into a
            // letter for the key names.
            string ab = ChannelLetter(int.Parse(queryChan.Replace("A", "").Replace("B", "")));
            // the registry section is "ModuleResolution" plus the channel, and the four value
            // names are built from the array name, the letter and the channel; for channel "3" the
            // CC key is "dCCresolution" + letter + "3". The value names and the control base names
            // are matched by position, CC, CR, CV, CP, so both arrays must keep the same order.
            if (!SaveSettings("ModuleResolution" + queryChan,
                new[] { "dCCresolution" + ab + queryChan, "dCRresolution" + ab + queryChan, "dCVresolution" + ab + queryChan, "dCPresolution" + ab + queryChan },
                new[] { "xTxtCCmode", "xTxtCRmode", "xTxtCVmode", "xTxtCPmode" }, module))
                return;

            // reached only when SaveSettings returns true; on false the method returns early and
            // the popup stays open so the entries can be corrected.
            this.Close();
        }
    }
}
