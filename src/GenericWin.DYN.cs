/*
 * Shows the DYN settings dialog for one module and applies its values when the user presses
 * Update. QueryDYNsettings reads four values: high time, low time, rise and fall. It gets them
 * from the instrument over the interface bus when globalVar.iInterfaceBus is above zero, and from
 * the registry otherwise; the registry path holds only the two times, so rise and fall keep their
 * defaults there. It then builds a frameless window in code, registers each text box and button
 * under a name ending in the module string, and blocks in ShowDialog. The Update button runs
 * UpdateDYNsettings_Click on that same dialog instance, which hands the values to SendSettings or
 * saves the times and copies them into the global timing arrays, and then closes the dialog.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Management;
using NationalInstruments.NI4882;
using System.Reflection;
using System.Windows.Interop;
using System.Windows.Markup;
using System.IO.Ports;

namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for GenericWin.xaml
    /// </summary>
    public partial class GenericWin : Window
    {
        #region *** DYN Settings Subroutine ***
        /// <summary>
        /// Does not return until the modal dialog closes. The module string is appended to every
        /// control name and registry key, so the update handler must rebuild the same names to find
        /// the controls again.
        /// </summary>
        public void QueryDYNsettings(string module)
        {
            // dmCmd is a field that is reassigned on each call. It supplies the channel location
            // below and the display format for each of the four values.
            dmCmd = new DisplayClass.displayMethods();
            string tmpString;
            // The dialog is a second GenericWin instance, so the handlers wired below run on it. A
            // call to this.Close() inside them therefore closes the dialog, not the window that
            // called this method.
            GenericWin winDynSetting = new GenericWin();

            #region *** Read DYN Settings ***
            wrCommand = new CommClass.procCommands();
            // These defaults are shown only when the chosen path does not overwrite them. In the
            // registry path, rise and fall always stay at 125.00 because only the two times are
            // read there.
            string strTimeHi = "1000";
            string strTimeLo = "1000";
            string strRise = "125.00";
            string strFall = "125.00";
            string mux; int mod_loc;
            // mod_loc decides where the dialog is placed on screen just before it is shown.
            dmCmd.QueryChannel(module, out mod_loc, out mux);
            if (globalVar.iInterfaceBus > 0)
            {
                // The four queries that follow name no module, so the CHAN command must be sent
                // first for their replies to refer to this module.
                wrCommand.WriteData(0, "CHAN " + module + "\n");
                strTimeHi = wrCommand.QueryData(0, "PERD:HIGH?\n");
                strTimeLo = wrCommand.QueryData(0, "PERD:LOW?\n");
                strRise = wrCommand.QueryData(0, "RISE?\n");
                strFall = wrCommand.QueryData(0, "FALL?\n");
            }
            else
            {
                // Keys are fixed names with the module appended. For example, module "2" reads
                // ModuleDynTimeHi2 and ModuleDynTimeLo2 from section ModuleDynSettings2, with
                // "1000" passed as the default for each.
                string projSection = "ModuleDynSettings" + module;
                string projKeyHi = "ModuleDynTimeHi" + module;
                strTimeHi = RegClass.registryCall.GetSetting(projSection, projKeyHi, "1000");
                string projKeyLo = "ModuleDynTimeLo" + module;
                strTimeLo = RegClass.registryCall.GetSetting(projSection, projKeyLo, "1000");
            }
            #endregion

            #region *** DYN Setting Form ***
            // With WindowStyle.None there is no system title bar to drag. The MouseLeftButtonDown
            // handler lets the user move the window, and the dark label below serves as its title.
            winDynSetting.AllowsTransparency = true;
            winDynSetting.WindowStyle = WindowStyle.None;
            winDynSetting.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cacac3"));
            winDynSetting.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            winDynSetting.ResizeMode = ResizeMode.NoResize; // Disable Resize
            winDynSetting.Width = 229;
            winDynSetting.Height = 235;
            winDynSetting.MouseLeftButtonDown += winDynSetting.ConfigWinMove;

            Label lblDynSettingTitle = new Label();
            lblDynSettingTitle.Name = "GenericWinTitle";
            // Only model series 4 shows the module number in the title. Every other series gets
            // the plain "DYN Settings" text.
            if (globalVar.iModelSeries == 4)
                lblDynSettingTitle.Content = "DYN Settings - Module " + module;
            else
                lblDynSettingTitle.Content = "DYN Settings";
            lblDynSettingTitle.HorizontalAlignment = HorizontalAlignment.Left;
            lblDynSettingTitle.VerticalAlignment = VerticalAlignment.Top;
            lblDynSettingTitle.HorizontalContentAlignment = HorizontalAlignment.Left;
            lblDynSettingTitle.Margin = new Thickness(0, 0, 0, 0);
            lblDynSettingTitle.Width = 235;
            lblDynSettingTitle.Height = 28;
            lblDynSettingTitle.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            lblDynSettingTitle.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
            lblDynSettingTitle.FontWeight = FontWeights.Bold;

            // This rounded panel is drawn behind the inputs. It is added to the root grid before
            // grdInput, so it stays underneath them.
            Rectangle recInputKeyBorder = new Rectangle();
            recInputKeyBorder.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b2b2af"));
            recInputKeyBorder.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b2b2af"));
            recInputKeyBorder.Margin = new Thickness(0, 33, 0, 0);
            recInputKeyBorder.StrokeThickness = 10;
            recInputKeyBorder.HorizontalAlignment = HorizontalAlignment.Center;
            recInputKeyBorder.VerticalAlignment = VerticalAlignment.Top;
            recInputKeyBorder.RadiusX = 5;
            recInputKeyBorder.RadiusY = 5;
            recInputKeyBorder.Height = 196;
            recInputKeyBorder.Width = 219;

            #region *** Static Text ***
            Label lblTimeHi = new Label();
            lblTimeHi.Content = "TIME Hi (mSec)";
            lblTimeHi.HorizontalAlignment = HorizontalAlignment.Left;
            lblTimeHi.VerticalAlignment = VerticalAlignment.Top;
            lblTimeHi.VerticalContentAlignment = VerticalAlignment.Center;
            // All rows share one Grid cell and are positioned only by margin. Labels sit at top
            // 40, 75, 110 and 145, and the matching bordered fields at 38, 73, 108 and 143, so
            // each row is 35 pixels below the previous one.
            lblTimeHi.Margin = new Thickness(14, 40, 0, 0);
            lblTimeHi.Width = 100;
            lblTimeHi.Height = 28;
            lblTimeHi.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            lblTimeHi.FontWeight = FontWeights.Bold;

            TextBox xTxtTimeHi = new TextBox();
            // The name gets the module suffix, for example xTxtTimeHi3. UpdateDYNsettings_Click
            // builds the same string to read the entered text back.
            xTxtTimeHi.Name = "xTxtTimeHi" + module;
            xTxtTimeHi.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            xTxtTimeHi.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            xTxtTimeHi.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            xTxtTimeHi.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            xTxtTimeHi.Margin = new System.Windows.Thickness(0, 0, 0, 0);
            xTxtTimeHi.Width = 100;
            xTxtTimeHi.Height = 30;
            xTxtTimeHi.TextWrapping = System.Windows.TextWrapping.NoWrap;
            // QueryNumberFormat derives a format string from the raw text. The value is parsed
            // with the invariant culture, so a reply such as "125.00" means 125 on any PC locale,
            // and it is then displayed using that format. Trailing whitespace such as a newline is
            // accepted, but text that is not a number makes double.Parse throw before the dialog
            // appears.
            dmCmd.QueryNumberFormat(strTimeHi, out tmpString);
            xTxtTimeHi.Text = double.Parse(strTimeHi, CultureInfo.InvariantCulture).ToString(tmpString);
            xTxtTimeHi.FontFamily = new System.Windows.Media.FontFamily("Arial");
            xTxtTimeHi.FontSize = 20;
            xTxtTimeHi.BorderThickness = new System.Windows.Thickness(0, 0, 0, 0);
            xTxtTimeHi.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtTimeHi.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
            xTxtTimeHi.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            // This handler is taken from the dialog instance, not from the window running this
            // method. The same holds for the other three fields.
            xTxtTimeHi.PreviewKeyDown += winDynSetting.TextBoxEnterPressed_PreviewKeyDown;

            // The border draws the rounded dark frame. The text box has zero border thickness and
            // the same background colour, so the two appear as a single field.
            Border border1 = new Border();
            border1.Padding = new Thickness(1, 1, 1, 1);
            border1.CornerRadius = new System.Windows.CornerRadius(5);
            border1.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
            border1.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#2F2F6D"));
            border1.SnapsToDevicePixels = true;
            border1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border1.Margin = new System.Windows.Thickness(96, 38, 0, 0);
            border1.Width = 100;
            border1.Height = 33;
            border1.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            border1.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            border1.Child = xTxtTimeHi;

            Label lblTimeLo = new Label();
            lblTimeLo.Content = "TIME Lo (mSec)";
            lblTimeLo.HorizontalAlignment = HorizontalAlignment.Left;
            lblTimeLo.VerticalAlignment = VerticalAlignment.Top;
            lblTimeLo.VerticalContentAlignment = VerticalAlignment.Center;
            lblTimeLo.Margin = new Thickness(14, 75, 0, 0);
            lblTimeLo.Width = 100;
            lblTimeLo.Height = 28;
            lblTimeLo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            lblTimeLo.FontWeight = FontWeights.Bold;

            TextBox xTxtTimeLo = new TextBox();
            xTxtTimeLo.Name = "xTxtTimeLo" + module;
            xTxtTimeLo.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            xTxtTimeLo.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            xTxtTimeLo.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            xTxtTimeLo.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            xTxtTimeLo.Margin = new System.Windows.Thickness(0, 0, 0, 0);
            xTxtTimeLo.Width = 100;
            xTxtTimeLo.Height = 30;
            xTxtTimeLo.TextWrapping = System.Windows.TextWrapping.NoWrap;
            // The low time is formatted the same way as the high time: an invariant-culture parse,
            // then display with the format QueryNumberFormat returns for this text.
            dmCmd.QueryNumberFormat(strTimeLo, out tmpString);
            xTxtTimeLo.Text = double.Parse(strTimeLo, CultureInfo.InvariantCulture).ToString(tmpString);
            xTxtTimeLo.FontFamily = new System.Windows.Media.FontFamily("Arial");
            xTxtTimeLo.FontSize = 20;
            xTxtTimeLo.BorderThickness = new System.Windows.Thickness(0, 0, 0, 0);
            xTxtTimeLo.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtTimeLo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
            xTxtTimeLo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtTimeLo.PreviewKeyDown += winDynSetting.TextBoxEnterPressed_PreviewKeyDown;

            Border border2 = new Border();
            border2.Padding = new Thickness(1, 1, 1, 1);
            border2.CornerRadius = new System.Windows.CornerRadius(5);
            border2.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
            border2.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#2F2F6D"));
            border2.SnapsToDevicePixels = true;
            border2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border2.Margin = new System.Windows.Thickness(96, 73, 0, 0);
            border2.Width = 100;
            border2.Height = 33;
            border2.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            border2.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            border2.Child = xTxtTimeLo;

            Label lblRise = new Label();
            lblRise.Content = "Rise (mA/uSec)";
            lblRise.HorizontalAlignment = HorizontalAlignment.Left;
            lblRise.VerticalAlignment = VerticalAlignment.Top;
            lblRise.VerticalContentAlignment = VerticalAlignment.Center;
            lblRise.Margin = new Thickness(14, 110, 0, 0);
            lblRise.Width = 100;
            lblRise.Height = 28;
            lblRise.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            lblRise.FontWeight = FontWeights.Bold;

            TextBox xTxtRise = new TextBox();
            xTxtRise.Name = "xTxtRise" + module;
            xTxtRise.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            xTxtRise.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            xTxtRise.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            xTxtRise.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            xTxtRise.Margin = new System.Windows.Thickness(0, 0, 0, 0);
            xTxtRise.Width = 100;
            xTxtRise.Height = 30;
            xTxtRise.TextWrapping = System.Windows.TextWrapping.NoWrap;
            // Rise uses its own format string from QueryNumberFormat, so its decimal places can
            // differ from those of the two times.
            dmCmd.QueryNumberFormat(strRise, out tmpString);
            xTxtRise.Text = double.Parse(strRise, CultureInfo.InvariantCulture).ToString(tmpString);
            xTxtRise.FontFamily = new System.Windows.Media.FontFamily("Arial");
            xTxtRise.FontSize = 20;
            xTxtRise.BorderThickness = new System.Windows.Thickness(0, 0, 0, 0);
            xTxtRise.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtRise.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
            xTxtRise.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtRise.PreviewKeyDown += winDynSetting.TextBoxEnterPressed_PreviewKeyDown;

            Border border5 = new Border();
            border5.Padding = new Thickness(1, 1, 1, 1);
            border5.CornerRadius = new System.Windows.CornerRadius(5);
            border5.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
            border5.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#2F2F6D"));
            border5.SnapsToDevicePixels = true;
            border5.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border5.Margin = new System.Windows.Thickness(96, 108, 0, 0);
            border5.Width = 100;
            border5.Height = 33;
            border5.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            border5.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            border5.Child = xTxtRise;

            Label lblFall = new Label();
            lblFall.Content = "Fall (mA/uSec)";
            lblFall.HorizontalAlignment = HorizontalAlignment.Left;
            lblFall.VerticalAlignment = VerticalAlignment.Top;
            lblFall.VerticalContentAlignment = VerticalAlignment.Center;
            lblFall.Margin = new Thickness(14, 145, 0, 0);
            lblFall.Width = 100;
            lblFall.Height = 28;
            lblFall.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            lblFall.FontWeight = FontWeights.Bold;

            TextBox xTxtFall = new TextBox();
            xTxtFall.Name = "xTxtFall" + module;
            xTxtFall.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            xTxtFall.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            xTxtFall.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            xTxtFall.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            xTxtFall.Margin = new System.Windows.Thickness(0, 0, 0, 0);
            xTxtFall.Width = 100;
            xTxtFall.Height = 30;
            xTxtFall.TextWrapping = System.Windows.TextWrapping.NoWrap;
            // Fall is formatted the same way as rise, so the same parse and format rules apply.
            dmCmd.QueryNumberFormat(strFall, out tmpString);
            xTxtFall.Text = double.Parse(strFall, CultureInfo.InvariantCulture).ToString(tmpString);
            xTxtFall.FontFamily = new System.Windows.Media.FontFamily("Arial");
            xTxtFall.FontSize = 20;
            xTxtFall.BorderThickness = new System.Windows.Thickness(0, 0, 0, 0);
            xTxtFall.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtFall.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
            xTxtFall.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtFall.PreviewKeyDown += winDynSetting.TextBoxEnterPressed_PreviewKeyDown;

            Border border6 = new Border();
            border6.Padding = new Thickness(1, 1, 1, 1);
            border6.CornerRadius = new System.Windows.CornerRadius(5);
            border6.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
            border6.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#2F2F6D"));
            border6.SnapsToDevicePixels = true;
            border6.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border6.Margin = new System.Windows.Thickness(96, 143, 0, 0);
            border6.Width = 100;
            border6.Height = 33;
            border6.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            border6.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            border6.Child = xTxtFall;

            Button xBtnCancel = new Button();
            xBtnCancel.Name = "xBtnCancel" + module;
            xBtnCancel.FontWeight = FontWeights.Bold;
            xBtnCancel.Content = "Cancel";
            xBtnCancel.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            xBtnCancel.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            xBtnCancel.Width = 95;
            xBtnCancel.Height = 30;
            xBtnCancel.Margin = new System.Windows.Thickness(14,192, 0, 0);
            // Cancel is wired to the dialog instance's handler, so closing happens on the dialog,
            // not on the caller.
            xBtnCancel.Click += winDynSetting.xBtnCancel_Click;

            Button xDynSettingOk = new Button();
            xDynSettingOk.Name = "xDynSettingOk" + module;
            xDynSettingOk.FontWeight = FontWeights.Bold;
            xDynSettingOk.Content = "Update";
            xDynSettingOk.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            xDynSettingOk.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            xDynSettingOk.Width = 95;
            xDynSettingOk.Height = 30;
            xDynSettingOk.Margin = new System.Windows.Thickness(120, 192, 0, 0);
            // Update runs UpdateDYNsettings_Click on winDynSetting, which looks up the text boxes
            // through the names registered just below.
            xDynSettingOk.Click += winDynSetting.UpdateDYNsettings_Click;

            Grid grdInput = new Grid();
            grdInput.Margin = new Thickness(0, 0, 0, 0);

            // Register the control names with the dialog
            winDynSetting.RegisterName(xTxtTimeHi.Name, xTxtTimeHi);
            // Setting Name on a control created in code does not add it to the window's name
            // scope, so these calls are what make the by-name lookups work. Each name may be
            // registered only once per dialog, which holds because each dialog registers one
            // module's set a single time.
            winDynSetting.RegisterName(xTxtTimeLo.Name, xTxtTimeLo);
            winDynSetting.RegisterName(xTxtRise.Name, xTxtRise);
            winDynSetting.RegisterName(xTxtFall.Name, xTxtFall);
            winDynSetting.RegisterName(xBtnCancel.Name, xBtnCancel);
            winDynSetting.RegisterName(xDynSettingOk.Name, xDynSettingOk);

            // Labels are added before the bordered fields and buttons. Since everything shares one
            // cell, later children are drawn on top of earlier ones.
            grdInput.Children.Add(lblTimeHi);
            grdInput.Children.Add(lblTimeLo);
            grdInput.Children.Add(lblRise);
            grdInput.Children.Add(lblFall);
            grdInput.Children.Add(border1);
            grdInput.Children.Add(border2);
            grdInput.Children.Add(border5);
            grdInput.Children.Add(border6);
            grdInput.Children.Add(xBtnCancel);
            grdInput.Children.Add(xDynSettingOk);
            #endregion

            // The root grid is filled in drawing order: title first, then the background panel,
            // then the input grid on top.
            Grid dataGrid11 = new Grid();
            dataGrid11.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cacac3"));
            dataGrid11.Margin = new Thickness(0, 0, 0, 0);
            dataGrid11.Children.Add(lblDynSettingTitle);
            dataGrid11.Children.Add(recInputKeyBorder);
            dataGrid11.Children.Add(grdInput);

            winDynSetting.Content = dataGrid11;

            // mod_loc values 1 to 4 place the dialog at top 100 with left offsets of 200, 600,
            // 1000 and 1400, which are 400 pixels apart. Any other value leaves Top and Left unset
            // here.
            if (mod_loc == 1)
            {
                winDynSetting.Top = 100;
                winDynSetting.Left = 200;
            }
            else if (mod_loc == 2)
            {
                winDynSetting.Top = 100;
                winDynSetting.Left = 600;
            }
            else if (mod_loc == 3)
            {
                winDynSetting.Top = 100;
                winDynSetting.Left = 1000;
            }
            else if (mod_loc == 4)
            {
                winDynSetting.Top = 100;
                winDynSetting.Left = 1400;
            }

            // The call blocks until the dialog closes. Values are applied only by the Update
            // handler, so closing by Cancel returns here with nothing changed.
            winDynSetting.ShowDialog();
            #endregion
        }
        #endregion

        /// <summary>
        /// Runs on the dialog instance that QueryDYNsettings created. UpdateModule derives the
        /// module suffix and an axis index from the clicked button.
        /// </summary>
        public void UpdateDYNsettings_Click(object sender, RoutedEventArgs e)
        {
            int axis;
            string module = UpdateModule(sender, out axis);

            // The command headers and text box base names are paired by position, for example
            // PERD:HIGH with xTxtTimeHi. Both arrays must therefore stay in the same order and
            // have the same length.
            if (globalVar.iInterfaceBus > 0)
                SendSettings(module, new[] { "PERD:HIGH", "PERD:LOW", "RISE", "FALL" }, new[] { "xTxtTimeHi", "xTxtTimeLo", "xTxtRise", "xTxtFall" });
            else
            {
                // Both texts are read before saving. Only the two times are handled in this path,
                // and rise and fall are neither stored nor applied.
                string strTimeHi = PopupText("xTxtTimeHi" + module);
                string strTimeLo = PopupText("xTxtTimeLo" + module);
                // If SaveSettings returns false, the handler returns early. The dialog stays open
                // and the global arrays keep their old values.
                if (!SaveSettings("ModuleDynSettings" + module, new[] { "ModuleDynTimeHi" + module, "ModuleDynTimeLo" + module }, new[] { "xTxtTimeHi", "xTxtTimeLo" }, module))
                    return;

                // the simulation reads the times of the channel while it runs
                string ch = ChannelLetter(axis);
                // ChannelLetter maps the axis to a letter. An empty string selects the plain
                // arrays, "A" selects the A arrays, and any other result falls through to the B
                // arrays.
                double[] timeHigh = (ch == "") ? globalVar.dDYNtimeHighOn : (ch == "A") ? globalVar.dDYNtimeHighOnA : globalVar.dDYNtimeHighOnB;
                double[] timeLow = (ch == "") ? globalVar.dDYNtimeLowOn : (ch == "A") ? globalVar.dDYNtimeLowOnA : globalVar.dDYNtimeLowOnB;
                // Both arrays are indexed by axis, so axis must lie within their bounds. Text that
                // is not a number throws here, after SaveSettings has already succeeded.
                timeHigh[axis] = double.Parse(strTimeHi);
                timeLow[axis] = double.Parse(strTimeLo);
            }

            // Closes the dialog, because this handler runs on the dialog instance. It is skipped
            // only by the early return when saving fails.
            this.Close();
        }
    }
}
