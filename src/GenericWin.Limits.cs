/*
 * Reads one module's six high and low limits (voltage, current, power) and its NG on/off state,
 * then shows them for editing in a borderless modal dialog built entirely in code.
 * QueryLimitSettings gets the values either from the instrument, when iInterfaceBus is above zero,
 * or otherwise from stored settings. Module type and selected channel pick one of three sets of
 * global arrays or key names. It then creates a separate GenericWin, fills it with labelled text
 * boxes, registers their names, wires that instance's handlers and blocks in ShowDialog.
 * UpdateLimitSettings_Click later runs on that dialog instance, sends or saves the edited values
 * along the same bus-or-storage split, and closes the dialog.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Runtime.CompilerServices;

namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for GenericWin.xaml
    /// </summary>
    public partial class GenericWin : Window
    {  
        /// <summary>
        /// The caller passes the module as text. QueryChannel turns it into the channel index that
        /// addresses every globalVar array and picks the window position. The method returns only
        /// after the dialog has closed. A reply or stored value that does not parse as a number
        /// throws before any window is built.
        /// </summary>
        public void QueryLimitSettings(string module)
        {
            // A new instance is used rather than this. Every handler below is bound to limitWin's
            // own methods, so inside them this is the dialog. The calling window only gets its
            // dmCmd and wrCommand fields replaced.
            GenericWin limitWin = new GenericWin();

            // Every branch below overwrites all six limit strings. sLimitNg is read only on the
            // bus path, so on the other path its "1" survives and the dialog opens with NG set to
            // ON.
            string sLimitVoltHigh = "0";
            string sLimitVoltLow = "0";
            string sLimitCurrHigh = "0";             
            string sLimitCurrLow = "0";    
            string sLimitPowerHigh = "0";
            string sLimitPowerLow = "0";
            string sLimitNg = "1";

            // New helper objects are created on every call and stored in fields of the calling
            // window, not of limitWin.
            dmCmd = new DisplayClass.displayMethods();
            wrCommand = new CommClass.procCommands();

            int channel = 0;
            string deviceNumberString = null;
            // C# requires QueryChannel to assign both out values, so the zero above never reaches
            // the code below. channel then indexes the globalVar arrays and chooses the dialog's
            // position.
            dmCmd.QueryChannel(module, out channel, out deviceNumberString);

             // On this path each reply is kept twice. It is parsed into the global array slot for
             // this channel, and it is also held as raw text, which the dialog uses to choose a
             // number format and to fill its text box.
             if (globalVar.iInterfaceBus > 0) /* queries limit settings over the bus */
             {
                // The channel select has to go out first. None of the following query strings
                // names a channel, so each reply belongs to whatever channel this CHAN command
                // selected.
                wrCommand.WriteData(0, "CHAN " + module + "\n");

                // There are three destinations. If iDisplayModule[channel] is 1, the unsuffixed
                // arrays are filled. Otherwise iChannelSelected[channel] picks the A arrays (value
                // 1) or the B arrays (any other value). Each branch sends the same seven queries
                // in the same order.
                if (globalVar.iDisplayModule[channel] == 1)
                {
                    sLimitVoltHigh = wrCommand.QueryData(0, "LIM:VOLT:HIGH?\n");
                    // Invariant culture makes a reply such as "12.5" parse as 12.5 even when the
                    // system culture uses a comma as decimal separator. A non-numeric reply throws
                    // FormatException. That ends the method with the slots filled before it
                    // already updated and no dialog shown.
                    globalVar.dNGLimitVoltHigh[channel] = double.Parse(sLimitVoltHigh, CultureInfo.InvariantCulture);

                    sLimitVoltLow = wrCommand.QueryData(0, "LIM:VOLT:LOW?\n");
                    globalVar.dNGLimitVoltLow[channel] = double.Parse(sLimitVoltLow, CultureInfo.InvariantCulture);

                    sLimitCurrHigh = wrCommand.QueryData(0, "LIM:CURR:HIGH?\n");
                    globalVar.dNGLimitCurrHigh[channel] = double.Parse(sLimitCurrHigh, CultureInfo.InvariantCulture);

                    sLimitCurrLow = wrCommand.QueryData(0, "LIM:CURR:LOW?\n");
                    globalVar.dNGLimitCurrLow[channel] = double.Parse(sLimitCurrLow, CultureInfo.InvariantCulture);

                    sLimitPowerHigh = wrCommand.QueryData(0, "LIM:POW:HIGH?\n");
                    globalVar.dNGLimitPowerHigh[channel] = double.Parse(sLimitPowerHigh, CultureInfo.InvariantCulture);

                    sLimitPowerLow = wrCommand.QueryData(0, "LIM:POW:LOW?\n");
                    globalVar.dNGLimitPowerLow[channel] = double.Parse(sLimitPowerLow, CultureInfo.InvariantCulture);

                    sLimitNg = wrCommand.QueryData(0, "NG?\n");
                    // int.Parse uses NumberStyles.Integer, which accepts leading and trailing
                    // whitespace, so a reply like "1\n" stores 1. sLimitNg itself keeps the
                    // unparsed text for the radio buttons.
                    globalVar.iNGLimitState[channel] = int.Parse(sLimitNg);
                }
                else
               {
                    // A-channel set: the same seven queries, stored into the arrays ending in A.
                    if (globalVar.iChannelSelected[channel] == 1)
                    {
                        sLimitVoltHigh = wrCommand.QueryData(0, "LIM:VOLT:HIGH?\n");
                        globalVar.dNGLimitVoltHighA[channel] = double.Parse(sLimitVoltHigh, CultureInfo.InvariantCulture);

                        sLimitVoltLow = wrCommand.QueryData(0, "LIM:VOLT:LOW?\n");
                        globalVar.dNGLimitVoltLowA[channel] = double.Parse(sLimitVoltLow, CultureInfo.InvariantCulture);

                        sLimitCurrHigh = wrCommand.QueryData(0, "LIM:CURR:HIGH?\n");
                        globalVar.dNGLimitCurrHighA[channel] = double.Parse(sLimitCurrHigh, CultureInfo.InvariantCulture);

                        sLimitCurrLow = wrCommand.QueryData(0, "LIM:CURR:LOW?\n");
                        globalVar.dNGLimitCurrLowA[channel] = double.Parse(sLimitCurrLow, CultureInfo.InvariantCulture);

                        sLimitPowerHigh = wrCommand.QueryData(0, "LIM:POW:HIGH?\n");
                        globalVar.dNGLimitPowerHighA[channel] = double.Parse(sLimitPowerHigh, CultureInfo.InvariantCulture);

                        sLimitPowerLow = wrCommand.QueryData(0, "LIM:POW:LOW?\n");
                        globalVar.dNGLimitPowerLowA[channel] = double.Parse(sLimitPowerLow, CultureInfo.InvariantCulture);

                        sLimitNg = wrCommand.QueryData(0, "NG?\n");
                        globalVar.iNGLimitStateA[channel] = int.Parse(sLimitNg);
                    }
                    else
                    {
                        // Reached for any iChannelSelected value other than 1, including 0. The
                        // replies go into the arrays ending in B.
                        sLimitVoltHigh = wrCommand.QueryData(0, "LIM:VOLT:HIGH?\n");
                        globalVar.dNGLimitVoltHighB[channel] = double.Parse(sLimitVoltHigh, CultureInfo.InvariantCulture);

                        sLimitVoltLow = wrCommand.QueryData(0, "LIM:VOLT:LOW?\n");
                        globalVar.dNGLimitVoltLowB[channel] = double.Parse(sLimitVoltLow, CultureInfo.InvariantCulture);

                        sLimitCurrHigh = wrCommand.QueryData(0, "LIM:CURR:HIGH?\n");
                        globalVar.dNGLimitCurrHighB[channel] = double.Parse(sLimitCurrHigh, CultureInfo.InvariantCulture);

                        sLimitCurrLow = wrCommand.QueryData(0, "LIM:CURR:LOW?\n");
                        globalVar.dNGLimitCurrLowB[channel] = double.Parse(sLimitCurrLow, CultureInfo.InvariantCulture);

                        sLimitPowerHigh = wrCommand.QueryData(0, "LIM:POW:HIGH?\n");
                        globalVar.dNGLimitPowerHighB[channel] = double.Parse(sLimitPowerHigh, CultureInfo.InvariantCulture);

                        sLimitPowerLow = wrCommand.QueryData(0, "LIM:POW:LOW?\n");
                        globalVar.dNGLimitPowerLowB[channel] = double.Parse(sLimitPowerLow, CultureInfo.InvariantCulture);

                        sLimitNg = wrCommand.QueryData(0, "NG?\n");
                        globalVar.iNGLimitStateB[channel] = int.Parse(sLimitNg);
                    }
                }
            }
            else /* queries limit settings using serial */
            {
                // No device traffic happens on this path, and no globalVar array is written. The
                // six limit strings come from GetSetting and go straight to the dialog. The NG
                // state is not read, so sLimitNg keeps its initial "1".
                if (globalVar.iDisplayModule[channel] == 1)
                {
                    // Section and key names both carry the module. For module "2" this reads key
                    // "NGLimitVoltHigh2" from section "NGLimits2".
                    string NGsub = "NGLimits" + module;
                    string NGLimitVoltHigh = "NGLimitVoltHigh" + module;
                    // "0.0" is passed as the third argument. Whatever string comes back must later
                    // survive double.Parse with InvariantCulture when its text box is filled.
                    sLimitVoltHigh = RegClass.registryCall.GetSetting(NGsub, NGLimitVoltHigh, "0.0");

                    string NGLimitVoltLow = "NGLimitVoltLow" + module;
                    sLimitVoltLow = RegClass.registryCall.GetSetting(NGsub, NGLimitVoltLow, "0.0");

                    string NGLimitCurrHigh = "NGLimitCurrHigh" + module;
                    sLimitCurrHigh = RegClass.registryCall.GetSetting(NGsub, NGLimitCurrHigh, "0.0");

                    string NGLimitCurrLow = "NGLimitCurrLow" + module;
                    sLimitCurrLow = RegClass.registryCall.GetSetting(NGsub, NGLimitCurrLow, "0.0");

                    string NGLimitPowerHigh = "NGLimitPowerHigh" + module;
                    sLimitPowerHigh = RegClass.registryCall.GetSetting(NGsub, NGLimitPowerHigh, "0.0");

                    string NGLimitPowerLow = "NGLimitPowerLow" + module;
                    sLimitPowerLow = RegClass.registryCall.GetSetting(NGsub, NGLimitPowerLow, "0.0");
                }
                else
                {
                    if (globalVar.iChannelSelected[channel] == 1)
                    {
                        // For the A channel the letter sits between the setting name and the
                        // module. Module "2" reads "NGLimitVoltHighA2" from the same section
                        // "NGLimits2".
                        string NGsub = "NGLimits" + module;
                        string NGLimitVoltHigh = "NGLimitVoltHighA" + module;
                        sLimitVoltHigh = RegClass.registryCall.GetSetting(NGsub, NGLimitVoltHigh, "0.0");
                        string NGLimitVoltLow = "NGLimitVoltLowA" + module;
                        sLimitVoltLow = RegClass.registryCall.GetSetting(NGsub, NGLimitVoltLow, "0.0");

                        string NGLimitCurrHigh = "NGLimitCurrHighA" + module;
                        sLimitCurrHigh = RegClass.registryCall.GetSetting(NGsub, NGLimitCurrHigh, "0.0");
                        string NGLimitCurrLow = "NGLimitCurrLowA" + module;
                        sLimitCurrLow = RegClass.registryCall.GetSetting(NGsub, NGLimitCurrLow, "0.0");

                        string NGLimitPowerHigh = "NGLimitPowerHighA" + module;
                        sLimitPowerHigh = RegClass.registryCall.GetSetting(NGsub, NGLimitPowerHigh, "0.0");
                        string NGLimitPowerLow = "NGLimitPowerLowA" + module;
                        sLimitPowerLow = RegClass.registryCall.GetSetting(NGsub, NGLimitPowerLow, "0.0");

                    }
                    else
                    {
                        // The B variant uses the same section with a B before the module, e.g.
                        // "NGLimitVoltLowB2". These are the keys UpdateLimitSettings_Click writes
                        // when ChannelLetter yields "B".
                        string NGsub = "NGLimits" + module;
                        string NGLimitVoltHigh = "NGLimitVoltHighB" + module;
                        sLimitVoltHigh = RegClass.registryCall.GetSetting(NGsub, NGLimitVoltHigh, "0.0");
                        string NGLimitVoltLow = "NGLimitVoltLowB" + module;
                        sLimitVoltLow = RegClass.registryCall.GetSetting(NGsub, NGLimitVoltLow, "0.0");

                        string NGLimitCurrHigh = "NGLimitCurrHighB" + module;
                        sLimitCurrHigh = RegClass.registryCall.GetSetting(NGsub, NGLimitCurrHigh, "0.0");
                        string NGLimitCurrLow = "NGLimitCurrLowB" + module;
                        sLimitCurrLow = RegClass.registryCall.GetSetting(NGsub, NGLimitCurrLow, "0.0");

                        string NGLimitPowerHigh = "NGLimitPowerHighB" + module;
                        sLimitPowerHigh = RegClass.registryCall.GetSetting(NGsub, NGLimitPowerHigh, "0.0");
                        string NGLimitPowerLow = "NGLimitPowerLowB" + module;
                        sLimitPowerLow = RegClass.registryCall.GetSetting(NGsub, NGLimitPowerLow, "0.0");

                    }
                }
            }        

            // WPF accepts AllowsTransparency only together with WindowStyle.None, so these two
            // settings must be kept as a pair.
            limitWin.AllowsTransparency = true;
            limitWin.WindowStyle = WindowStyle.None;
            limitWin.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cacac3"));

            limitWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            limitWin.ResizeMode = ResizeMode.NoResize;
            limitWin.Width = 229;
            limitWin.Height = 356;           
            // The window has no system title bar, so left-button presses anywhere on it are routed
            // to ConfigWinMove on the dialog instance, not on the calling window.
            limitWin.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(limitWin.ConfigWinMove);  

            // This label takes the place of the missing title bar. Its Name is set but never
            // passed to RegisterName, so it is not reachable by name lookup on limitWin.
            Label limitWinTitle = new Label();
            limitWinTitle.Name = "GenericWinTitle";
            // Only model series 4 shows the module in the title. Module "3" gives "Limits - Module
            // 3"; every other series shows just "Limits".
            if (globalVar.iModelSeries == 4)
                limitWinTitle.Content = "Limits - Module " + module;
            else
            limitWinTitle.Content = "Limits";           
            limitWinTitle.HorizontalAlignment = HorizontalAlignment.Left;
            limitWinTitle.VerticalAlignment = VerticalAlignment.Top;
            limitWinTitle.HorizontalContentAlignment = HorizontalAlignment.Left;
            limitWinTitle.Margin = new Thickness(0, 0, 0, 0);
            limitWinTitle.Width = 235;
            limitWinTitle.Height = 28;
            limitWinTitle.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            limitWinTitle.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            limitWinTitle.FontWeight = FontWeights.Bold;

            // The rectangle starts 33 units down, just below the 28-unit title. It is added to the
            // outer grid before the limits grid, so it is drawn behind all the editing controls.
            Rectangle genericWinRectangle = new Rectangle();
            genericWinRectangle.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b2b2af"));
            genericWinRectangle.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b2b2af"));
            genericWinRectangle.Margin = new Thickness(0, 33, 0, 0);
            genericWinRectangle.StrokeThickness = 10;
            genericWinRectangle.HorizontalAlignment = HorizontalAlignment.Center;
            genericWinRectangle.VerticalAlignment = VerticalAlignment.Top;
            genericWinRectangle.RadiusX = 5.0;
            genericWinRectangle.RadiusY = 5.0;
            genericWinRectangle.Height = 317;
            genericWinRectangle.Width = 219;
          
            // The NG group box sits at top margin 36, above the first limit row at 95. Its content
            // grid holds the two radio buttons.
            GroupBox limitWinNgGrpBox = new GroupBox();              
            limitWinNgGrpBox.FontWeight = FontWeights.Bold;
            limitWinNgGrpBox.Header = "NG :";  
            limitWinNgGrpBox.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            limitWinNgGrpBox.HorizontalAlignment = HorizontalAlignment.Center;
            limitWinNgGrpBox.VerticalAlignment = VerticalAlignment.Top;
            limitWinNgGrpBox.Height = 51;
            limitWinNgGrpBox.Width = 200;
            limitWinNgGrpBox.Margin = new Thickness(0, 36, 0, 0);

            RadioButton limitWinNgOnRadio = new RadioButton();
            // The check compares text, not the parsed integer. Only a string exactly equal to "0"
            // selects OFF; any other text, including the non-bus default "1", selects ON.
            limitWinNgOnRadio.IsChecked = sLimitNg != "0";
            limitWinNgOnRadio.Content = "ON";
            limitWinNgOnRadio.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            
            limitWinNgOnRadio.HorizontalAlignment = HorizontalAlignment.Left;
            limitWinNgOnRadio.VerticalAlignment = VerticalAlignment.Center;
            limitWinNgOnRadio.Margin = new Thickness(22, 4, 0, 4);
            limitWinNgOnRadio.Height = 21;
            limitWinNgOnRadio.Width = 54;

            // Both radio buttons share one Grid parent and no GroupName is set, so WPF treats them
            // as a single group: checking one unchecks the other.
            RadioButton limitWinNgOffRadio = new RadioButton();
            limitWinNgOffRadio.IsChecked = sLimitNg == "0";
            limitWinNgOffRadio.Content = "OFF";
            limitWinNgOffRadio.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
           
            limitWinNgOffRadio.HorizontalAlignment = HorizontalAlignment.Left;
            limitWinNgOffRadio.VerticalAlignment = VerticalAlignment.Center;
            limitWinNgOffRadio.Margin = new Thickness(105, 4, 27, 4);
            limitWinNgOffRadio.FontWeight = FontWeights.Bold;
            limitWinNgOffRadio.Height = 21;
            limitWinNgOffRadio.Width = 54;

            // The radios use left margins 22 and 105 to sit side by side inside this single-cell
            // grid.
            Grid limitWinNgGrid = new Grid();
            limitWinNgGrid.Children.Add(limitWinNgOnRadio);
            limitWinNgGrid.Children.Add(limitWinNgOffRadio);
            limitWinNgGrpBox.Content = limitWinNgGrid;

            // The rows are laid out by margins in one grid cell. Labels sit at tops 95, 130, 165,
            // 200, 235 and 270, a step of 35. Each value box's border sits two units higher (93,
            // 128, …) so it lines up with its label. Update and Cancel sit below at 313.
            Label xLabelVoltHigh = new Label();
            xLabelVoltHigh.Content = "VOLT Hi (V)";
            xLabelVoltHigh.HorizontalAlignment = HorizontalAlignment.Left;
            xLabelVoltHigh.VerticalAlignment = VerticalAlignment.Top;
            xLabelVoltHigh.VerticalContentAlignment = VerticalAlignment.Center;
            xLabelVoltHigh.Margin = new Thickness(14, 95, 0, 0);
            xLabelVoltHigh.Width = 90;
            xLabelVoltHigh.Height = 28;
            xLabelVoltHigh.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            xLabelVoltHigh.FontWeight = FontWeights.Bold;

   
            // The module suffix makes the name unique per module, e.g. "xTxtVoltHi2" for module
            // "2". RegisterName below makes it resolvable by that name on limitWin.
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

            string xTxtVoltHiFormat;
            // The display format is chosen from the raw reply or stored text, before that text is
            // converted to a number.
            dmCmd.QueryNumberFormat(sLimitVoltHigh, out xTxtVoltHiFormat);

            // The text is parsed with the invariant culture and re-emitted with the chosen format.
            // If the format came back as "0.00", a value "5" would show as "5.00".
            xTxtVoltHi.Text = double.Parse(sLimitVoltHigh, CultureInfo.InvariantCulture).ToString(xTxtVoltHiFormat);

            xTxtVoltHi.FontFamily = new FontFamily("Arial");
            xTxtVoltHi.FontSize = 20;
            xTxtVoltHi.BorderThickness = new Thickness(0, 0, 0, 0);
            xTxtVoltHi.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtVoltHi.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            xTxtVoltHi.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            // Key handling goes to the dialog instance's TextBoxEnterPressed_PreviewKeyDown.
            // PreviewKeyDown runs before the text box itself processes the key.
            xTxtVoltHi.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(limitWin.TextBoxEnterPressed_PreviewKeyDown);

            // The text box has zero border thickness, so this Border supplies the rounded 5-unit
            // corners and the 1-unit outline. The Border, not the text box, carries the
            // positioning margin.
            Border xBorderVoltHi = new Border();
            xBorderVoltHi.Padding = new Thickness(1, 1, 1, 1);
            xBorderVoltHi.CornerRadius = new CornerRadius(5.0);
            xBorderVoltHi.BorderThickness = new Thickness(1, 1, 1, 1);
            xBorderVoltHi.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xBorderVoltHi.SnapsToDevicePixels = true;
            xBorderVoltHi.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xBorderVoltHi.Margin = new Thickness(96, 93, 0, 0);
            xBorderVoltHi.Width = 100;
            xBorderVoltHi.Height = 33;
            xBorderVoltHi.VerticalAlignment = VerticalAlignment.Top;
            xBorderVoltHi.HorizontalAlignment = HorizontalAlignment.Center;
            xBorderVoltHi.Child = xTxtVoltHi;

            // The voltage low row follows the same label, text box and border pattern as VOLT Hi,
            // one row step (35) lower.
            Label xLabelVoltLo = new Label();
            xLabelVoltLo.Content = "VOLT Lo (V)";
            xLabelVoltLo.HorizontalAlignment = HorizontalAlignment.Left;
            xLabelVoltLo.VerticalAlignment = VerticalAlignment.Top;
            xLabelVoltLo.VerticalContentAlignment = VerticalAlignment.Center;
            xLabelVoltLo.Margin = new Thickness(14, 130, 0, 0);
            xLabelVoltLo.Width = 90;
            xLabelVoltLo.Height = 28;
            xLabelVoltLo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            xLabelVoltLo.FontWeight = FontWeights.Bold;

            // This box is registered as "xTxtVoltLo" + module. It is second in both the
            // registration list and the update handler's box list.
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

            string xTxtVoltLoFormat;
            // Each limit gets its own format from its own raw text, so the six boxes can show
            // different numbers of decimals.
            dmCmd.QueryNumberFormat(sLimitVoltLow, out xTxtVoltLoFormat);
            xTxtVoltLo.Text = double.Parse(sLimitVoltLow, CultureInfo.InvariantCulture).ToString(xTxtVoltLoFormat);

            xTxtVoltLo.FontFamily = new FontFamily("Arial");
            xTxtVoltLo.FontSize = 20;
            xTxtVoltLo.BorderThickness = new Thickness(0, 0, 0, 0);
            xTxtVoltLo.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtVoltLo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            xTxtVoltLo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtVoltLo.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(limitWin.TextBoxEnterPressed_PreviewKeyDown);

            Border xBorderVoltLo = new Border();
            xBorderVoltLo.Padding = new Thickness(1, 1, 1, 1);
            xBorderVoltLo.CornerRadius = new CornerRadius(5.0);
            xBorderVoltLo.BorderThickness = new Thickness(1, 1, 1, 1);
            xBorderVoltLo.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xBorderVoltLo.SnapsToDevicePixels = true;
            xBorderVoltLo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xBorderVoltLo.Margin = new Thickness(96, 128, 0, 0);
            xBorderVoltLo.Width = 100;
            xBorderVoltLo.Height = 33;
            xBorderVoltLo.VerticalAlignment = VerticalAlignment.Top;
            xBorderVoltLo.HorizontalAlignment = HorizontalAlignment.Center;
            xBorderVoltLo.Child = xTxtVoltLo;

            // The current high row is the third row, at top 165, with its border at 163.
            Label xLblCurrHi = new Label();
            xLblCurrHi.Content = "Current Hi (A)";
            xLblCurrHi.HorizontalAlignment = HorizontalAlignment.Left;
            xLblCurrHi.VerticalAlignment = VerticalAlignment.Top;
            xLblCurrHi.VerticalContentAlignment = VerticalAlignment.Center;
            xLblCurrHi.Margin = new Thickness(14, 165, 0, 0);
            xLblCurrHi.Width = 90;
            xLblCurrHi.Height = 28;
            xLblCurrHi.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            xLblCurrHi.FontWeight = FontWeights.Bold;

            // This box is registered as "xTxtCurrHi" + module. Its position in the update
            // handler's list pairs it with the LIM:CURR:HIGH command.
            TextBox xTxtCurrHi = new TextBox();
            xTxtCurrHi.Name = "xTxtCurrHi" + module;
            xTxtCurrHi.HorizontalAlignment = HorizontalAlignment.Left;
            xTxtCurrHi.VerticalAlignment = VerticalAlignment.Top;
            xTxtCurrHi.HorizontalContentAlignment = HorizontalAlignment.Center;
            xTxtCurrHi.VerticalContentAlignment = VerticalAlignment.Center;
            xTxtCurrHi.Margin = new Thickness(0, 0, 0, 0);
            xTxtCurrHi.Width = 100;
            xTxtCurrHi.Height = 30;
            xTxtCurrHi.TextWrapping = TextWrapping.NoWrap;

            string xTxtCurrHiFormat;
            dmCmd.QueryNumberFormat(sLimitCurrHigh, out xTxtCurrHiFormat);
            xTxtCurrHi.Text = double.Parse(sLimitCurrHigh, CultureInfo.InvariantCulture).ToString(xTxtCurrHiFormat);

            xTxtCurrHi.FontFamily = new FontFamily("Arial");
            xTxtCurrHi.FontSize = 20;
            xTxtCurrHi.BorderThickness = new Thickness(0, 0, 0, 0);
            xTxtCurrHi.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCurrHi.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            xTxtCurrHi.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCurrHi.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(limitWin.TextBoxEnterPressed_PreviewKeyDown);

            Border xBorderCurrHi = new Border();
            xBorderCurrHi.Padding = new Thickness(1, 1, 1, 1);
            xBorderCurrHi.CornerRadius = new CornerRadius(5.0);
            xBorderCurrHi.BorderThickness = new Thickness(1, 1, 1, 1);
            xBorderCurrHi.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xBorderCurrHi.SnapsToDevicePixels = true;
            xBorderCurrHi.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xBorderCurrHi.Margin = new Thickness(96, 163, 0, 0);
            xBorderCurrHi.Width = 100;
            xBorderCurrHi.Height = 33;
            xBorderCurrHi.VerticalAlignment = VerticalAlignment.Top;
            xBorderCurrHi.HorizontalAlignment = HorizontalAlignment.Center;
            xBorderCurrHi.Child = xTxtCurrHi;

            // The current low row is the fourth row, at top 200.
            Label xLblCurrLo = new Label();
            xLblCurrLo.Content = "Curr Lo (A)";
            xLblCurrLo.HorizontalAlignment = HorizontalAlignment.Left;
            xLblCurrLo.VerticalAlignment = VerticalAlignment.Top;
            xLblCurrLo.VerticalContentAlignment = VerticalAlignment.Center;
            xLblCurrLo.Margin = new Thickness(14, 200, 0, 0);
            xLblCurrLo.Width = 90;
            xLblCurrLo.Height = 28;
            xLblCurrLo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            xLblCurrLo.FontWeight = FontWeights.Bold;

            // This box is registered as "xTxtCurrLo" + module and pairs with LIM:CURR:LOW on
            // update.
            TextBox xTxtCurrLo = new TextBox();
            xTxtCurrLo.Name = "xTxtCurrLo" + module;
            xTxtCurrLo.HorizontalAlignment = HorizontalAlignment.Left;
            xTxtCurrLo.VerticalAlignment = VerticalAlignment.Top;
            xTxtCurrLo.HorizontalContentAlignment = HorizontalAlignment.Center;
            xTxtCurrLo.VerticalContentAlignment = VerticalAlignment.Center;
            xTxtCurrLo.Margin = new Thickness(0, 0, 0, 0);
            xTxtCurrLo.Width = 100;
            xTxtCurrLo.Height = 30;
            xTxtCurrLo.TextWrapping = TextWrapping.NoWrap;

            string xTxtCurrLoFormat;
            dmCmd.QueryNumberFormat(sLimitCurrLow, out xTxtCurrLoFormat);

            xTxtCurrLo.Text = double.Parse(sLimitCurrLow, CultureInfo.InvariantCulture).ToString(xTxtCurrLoFormat);

            xTxtCurrLo.FontFamily = new FontFamily("Arial");
            xTxtCurrLo.FontSize = 20;
            xTxtCurrLo.BorderThickness = new Thickness(0, 0, 0, 0);
            xTxtCurrLo.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCurrLo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            xTxtCurrLo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtCurrLo.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(limitWin.TextBoxEnterPressed_PreviewKeyDown);

            Border xBorderCurrLo = new Border();
            xBorderCurrLo.Padding = new Thickness(1, 1, 1, 1);
            xBorderCurrLo.CornerRadius = new CornerRadius(5.0);
            xBorderCurrLo.BorderThickness = new Thickness(1, 1, 1, 1);
            xBorderCurrLo.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xBorderCurrLo.SnapsToDevicePixels = true;
            xBorderCurrLo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xBorderCurrLo.Margin = new Thickness(96, 198, 0, 0);
            xBorderCurrLo.Width = 100;
            xBorderCurrLo.Height = 33;
            xBorderCurrLo.VerticalAlignment = VerticalAlignment.Top;
            xBorderCurrLo.HorizontalAlignment = HorizontalAlignment.Center;
            xBorderCurrLo.Child = xTxtCurrLo;


            // The power high row is the fifth row, at top 235.
            Label xLblPowerHi = new Label();
            xLblPowerHi.Content = "Power Hi (W)";
            xLblPowerHi.HorizontalAlignment = HorizontalAlignment.Left;
            xLblPowerHi.VerticalAlignment = VerticalAlignment.Top;
            xLblPowerHi.VerticalContentAlignment = VerticalAlignment.Center;
            xLblPowerHi.Margin = new Thickness(14, 235, 0, 0);
            xLblPowerHi.Width = 90;
            xLblPowerHi.Height = 28;
            xLblPowerHi.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            xLblPowerHi.FontWeight = FontWeights.Bold;

            // This box is registered as "xTxtPowerHi" + module and pairs with LIM:POW:HIGH on
            // update.
            TextBox xTxtPowerHi = new TextBox();
            xTxtPowerHi.Name = "xTxtPowerHi" + module;
            xTxtPowerHi.HorizontalAlignment = HorizontalAlignment.Left;
            xTxtPowerHi.VerticalAlignment = VerticalAlignment.Top;
            xTxtPowerHi.HorizontalContentAlignment = HorizontalAlignment.Center;
            xTxtPowerHi.VerticalContentAlignment = VerticalAlignment.Center;
            xTxtPowerHi.Margin = new Thickness(0, 0, 0, 0);
            xTxtPowerHi.Width = 100;
            xTxtPowerHi.Height = 30;
            xTxtPowerHi.TextWrapping = TextWrapping.NoWrap;

            string xTxtPowerHiFormat;
            dmCmd.QueryNumberFormat(sLimitPowerHigh, out xTxtPowerHiFormat);

            xTxtPowerHi.Text = double.Parse(sLimitPowerHigh, CultureInfo.InvariantCulture).ToString(xTxtPowerHiFormat);
      
            xTxtPowerHi.FontFamily = new FontFamily("Arial");
            xTxtPowerHi.FontSize = 20;
            xTxtPowerHi.BorderThickness = new Thickness(0, 0, 0, 0);
            xTxtPowerHi.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtPowerHi.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            xTxtPowerHi.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtPowerHi.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(limitWin.TextBoxEnterPressed_PreviewKeyDown);

            Border xBorderPowerHi = new Border();
            xBorderPowerHi.Padding = new Thickness(1, 1, 1, 1);
            xBorderPowerHi.CornerRadius = new CornerRadius(5.0);
            xBorderPowerHi.BorderThickness = new Thickness(1, 1, 1, 1);
            xBorderPowerHi.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xBorderPowerHi.SnapsToDevicePixels = true;
            xBorderPowerHi.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xBorderPowerHi.Margin = new Thickness(96, 233, 0, 0);
            xBorderPowerHi.Width = 100;
            xBorderPowerHi.Height = 33;
            xBorderPowerHi.VerticalAlignment = VerticalAlignment.Top;
            xBorderPowerHi.HorizontalAlignment = HorizontalAlignment.Center;
            xBorderPowerHi.Child = xTxtPowerHi;

            // The power low row is the last row, at top 270. Its border ends at 301, above the
            // buttons at 313.
            Label xLblPowerLo = new Label();
            xLblPowerLo.Content = "Power Lo (W)";
            xLblPowerLo.HorizontalAlignment = HorizontalAlignment.Left;
            xLblPowerLo.VerticalAlignment = VerticalAlignment.Top;
            xLblPowerLo.VerticalContentAlignment = VerticalAlignment.Center;
            xLblPowerLo.Margin = new Thickness(14, 270, 0, 0);
            xLblPowerLo.Width = 90;
            xLblPowerLo.Height = 28;
            xLblPowerLo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            xLblPowerLo.FontWeight = FontWeights.Bold;

            // This box is registered as "xTxtPowerLo" + module and is last in both the
            // registration and update lists.
            TextBox xTxtPowerLo = new TextBox();
            xTxtPowerLo.Name = "xTxtPowerLo" + module;
            xTxtPowerLo.HorizontalAlignment = HorizontalAlignment.Left;
            xTxtPowerLo.VerticalAlignment = VerticalAlignment.Top;
            xTxtPowerLo.HorizontalContentAlignment = HorizontalAlignment.Center;
            xTxtPowerLo.VerticalContentAlignment = VerticalAlignment.Center;
            xTxtPowerLo.Margin = new Thickness(0, 0, 0, 0);
            xTxtPowerLo.Width = 100;
            xTxtPowerLo.Height = 30;
            xTxtPowerLo.TextWrapping = TextWrapping.NoWrap;

            string xTxtPowerLoFormat;
            dmCmd.QueryNumberFormat(sLimitPowerLow, out xTxtPowerLoFormat);
            xTxtPowerLo.Text = double.Parse(sLimitPowerLow, CultureInfo.InvariantCulture).ToString(xTxtPowerLoFormat);

            xTxtPowerLo.FontFamily = new FontFamily("Arial");
            xTxtPowerLo.FontSize = 20;
            xTxtPowerLo.BorderThickness = new Thickness(0, 0, 0, 0);
            xTxtPowerLo.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtPowerLo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            xTxtPowerLo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xTxtPowerLo.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(limitWin.TextBoxEnterPressed_PreviewKeyDown);

            Border xBorderPowerLo = new Border();
            xBorderPowerLo.Padding = new Thickness(1, 1, 1, 1);
            xBorderPowerLo.CornerRadius = new CornerRadius(5.0);
            xBorderPowerLo.BorderThickness = new Thickness(1, 1, 1, 1);
            xBorderPowerLo.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xBorderPowerLo.SnapsToDevicePixels = true;
            xBorderPowerLo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            xBorderPowerLo.Margin = new Thickness(96, 268, 0, 0);
            xBorderPowerLo.Width = 100;
            xBorderPowerLo.Height = 33;
            xBorderPowerLo.VerticalAlignment = VerticalAlignment.Top;
            xBorderPowerLo.HorizontalAlignment = HorizontalAlignment.Center;
            xBorderPowerLo.Child = xTxtPowerLo;

            // Cancel is bound to xBtnCancel_Click on limitWin. Its name carries the module suffix
            // like the text boxes.
            Button xBtnCancel = new Button();
            xBtnCancel.Name = "xBtnCancel" + module;
            xBtnCancel.FontWeight = FontWeights.Bold;
            xBtnCancel.Content = "Cancel";            
            xBtnCancel.HorizontalAlignment = HorizontalAlignment.Left;
            xBtnCancel.VerticalAlignment = VerticalAlignment.Top;
            xBtnCancel.Width = 95;
            xBtnCancel.Height = 30;
            xBtnCancel.Margin = new Thickness(14, 313, 0, 0);
            xBtnCancel.Click += new System.Windows.RoutedEventHandler(limitWin.xBtnCancel_Click);

            // The "Update" button calls UpdateLimitSettings_Click on limitWin, so inside that
            // handler this is the dialog. Closing it there ends the ShowDialog call below.
            Button xLimitOk = new Button();
            xLimitOk.Name = "xLimitOk" + module;
            xLimitOk.FontWeight = FontWeights.Bold;
            xLimitOk.Content = "Update";
            xLimitOk.HorizontalAlignment = HorizontalAlignment.Left;
            xLimitOk.VerticalAlignment = VerticalAlignment.Top;
            xLimitOk.Width = 95;
            xLimitOk.Height = 30;
            xLimitOk.Margin = new Thickness(120, 313, 0, 0);
            xLimitOk.Click += new System.Windows.RoutedEventHandler(limitWin.UpdateLimitSettings_Click);

            // This inner grid holds the group box, labels, borders and buttons in a single cell.
            // Every child is placed only by its margin and alignment.
            Grid limitWinLimits = new Grid();
            limitWinLimits.Margin = new Thickness(0, 0, 0, 0);

            // Setting Name in code does not add an element to a name scope, so these calls are
            // what make FindName on limitWin return the boxes and buttons. Each call uses a new
            // window, so names from an earlier dialog cannot collide here. Labels, radios and the
            // group box are not registered.
            limitWin.RegisterName(xTxtVoltHi.Name, xTxtVoltHi);
            limitWin.RegisterName(xTxtVoltLo.Name, xTxtVoltLo);
            limitWin.RegisterName(xTxtCurrHi.Name, xTxtCurrHi);
            limitWin.RegisterName(xTxtCurrLo.Name, xTxtCurrLo);
            limitWin.RegisterName(xTxtPowerHi.Name, xTxtPowerHi);
            limitWin.RegisterName(xTxtPowerLo.Name, xTxtPowerLo);
            limitWin.RegisterName(xBtnCancel.Name, xBtnCancel);
            limitWin.RegisterName(xLimitOk.Name, xLimitOk);

            // Children of the inner grid do not overlap, so the order in which they are added does
            // not affect what is drawn.
            limitWinLimits.Children.Add(limitWinNgGrpBox);
            limitWinLimits.Children.Add(xLabelVoltHigh);
            limitWinLimits.Children.Add(xLabelVoltLo);
            limitWinLimits.Children.Add(xLblCurrHi);
            limitWinLimits.Children.Add(xLblCurrLo);
            limitWinLimits.Children.Add(xLblPowerHi);
            limitWinLimits.Children.Add(xLblPowerLo);
            limitWinLimits.Children.Add(xBorderVoltHi);
            limitWinLimits.Children.Add(xBorderVoltLo);
            limitWinLimits.Children.Add(xBorderCurrHi);
            limitWinLimits.Children.Add(xBorderCurrLo);
            limitWinLimits.Children.Add(xBorderPowerHi);
            limitWinLimits.Children.Add(xBorderPowerLo);
            limitWinLimits.Children.Add(xBtnCancel);
            limitWinLimits.Children.Add(xLimitOk);
        

            // In a Grid, children added later are drawn on top. The order title, rectangle, then
            // limits grid keeps the rectangle behind the controls and beside the title.
            Grid grdmainctrl = new Grid();
            grdmainctrl.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cacac3"));
            grdmainctrl.Margin = new Thickness(0, 0, 0, 0);
            grdmainctrl.Children.Add(limitWinTitle);
            grdmainctrl.Children.Add(genericWinRectangle);
            grdmainctrl.Children.Add(limitWinLimits);
            limitWin.Content = grdmainctrl;   

            // For channels 1 to 4, Left is 200 + 400 × (channel − 1) with Top 100, so channel 3
            // opens at Left 1000. Any other channel value sets no Top or Left here.
            if (channel == 1)   /* open this window near configuration */
            {
                limitWin.Top = 100;
                limitWin.Left = 200;
            }
            else if (channel == 2)
            {
                limitWin.Top = 100;
                limitWin.Left = 600;
            }
            else if (channel == 3)
            {
                limitWin.Top = 100;
                limitWin.Left = 1000;
            }
            else if (channel == 4)
            {
                limitWin.Top = 100;
                limitWin.Left = 1400;
            }

 
            // ShowDialog blocks this call until limitWin closes, either through Update's Close or
            // through the Cancel handler. Only then does QueryLimitSettings return.
            limitWin.ShowDialog();         
        } 


        /// <summary>
        /// Runs on the dialog instance created by QueryLimitSettings. UpdateModule derives the
        /// module string and an axis value from the clicked button.
        /// </summary>
        public void UpdateLimitSettings_Click(object sender, RoutedEventArgs e)
        {
            int axis;
            string module = UpdateModule(sender, out axis);
            // These are base names without the module suffix, although the registered names carry
            // it. Their order matters: index i pairs with the i-th command or key below.
            string[] boxes = { "xTxtVoltHi", "xTxtVoltLo", "xTxtCurrHi", "xTxtCurrLo", "xTxtPowerHi", "xTxtPowerLo" };

            // This is the same bus test as the read path, so edits go back the way the values came
            // in. SendSettings receives the six LIM commands in the same order as boxes. No result
            // is checked, so the dialog closes afterwards.
            if (globalVar.iInterfaceBus > 0)
                SendSettings(module, new[] { "LIM:VOLT:HIGH", "LIM:VOLT:LOW", "LIM:CURR:HIGH", "LIM:CURR:LOW", "LIM:POW:HIGH", "LIM:POW:LOW" }, boxes);
            else
            {
                // The keys built here match the ones QueryLimitSettings reads only when ab is "",
                // "A" or "B". For example, ab "A" with module "2" gives "NGLimitVoltHighA2" in
                // section "NGLimits2".
                string ab = ChannelLetter(axis);
                // When SaveSettings returns false, the handler returns without closing, so the
                // dialog stays open with the user's edits still in the boxes.
                if (!SaveSettings("NGLimits" + module,
                    new[] { "NGLimitVoltHigh" + ab + module, "NGLimitVoltLow" + ab + module, "NGLimitCurrHigh" + ab + module,
                            "NGLimitCurrLow" + ab + module, "NGLimitPowerHigh" + ab + module, "NGLimitPowerLow" + ab + module }, boxes, module))
                    return;
            }

            // this is limitWin, because the button was wired to the dialog's method. Closing it
            // lets ShowDialog in QueryLimitSettings return.
            this.Close();
        }
      }
}
