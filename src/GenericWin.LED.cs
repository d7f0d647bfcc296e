/*
 * Shows a modal dialog for viewing and editing five LED parameters of one module: the LED count,
 * Vo, Vd, Rd and Rr. QueryLEDsettings reads the values, either from the instrument over the
 * interface bus or from simulation arrays in globalVar. It then builds a new GenericWin whose
 * controls carry the module identifier in their names, registers those names and opens the window
 * modally. Its Update button runs UpdateLEDsettings_Click on that new window. The handler finds
 * the boxes by name and either writes them to the instrument or checks them and stores them in the
 * simulation arrays, then closes the window. Both methods choose between hardware and simulation
 * through globalVar.iInterfaceBus, and pick the simulation slot with the same iDisplayModule and
 * iChannelSelected tests, so a value saved there is the one read back next time.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Shell;
using System.Windows.Markup;

namespace WelsaLix
{
    public partial class GenericWin : Window
    {
        /// <summary>
        /// Instrument command object. Each method below assigns a new instance before its first
        /// use, so neither relies on a value the other left behind.
        /// </summary>
        private CommClass.procCommands wrCommand { get; set; }
        private MainTab amCmd { get; set; }
        private RegClass.registryCall rrMethod { get; set; }        
        /// <summary>
        /// Provides QueryChannel and QueryNumberFormat; like wrCommand, it is recreated at the
        /// start of both methods.
        /// </summary>
        private DisplayClass.displayMethods dmCmd { get; set; }
        /// <summary>
        /// Called on an existing window with a module identifier. That identifier goes to
        /// QueryChannel and is appended to every control name, so the popup's controls are unique
        /// to the module. The method returns only after the popup closes; any save happens in the
        /// popup's own Update handler, not here.
        /// </summary>
        public void QueryLEDsettings(string module)
        {
            dmCmd = new DisplayClass.displayMethods();              // Display Class            

            string ZeroLED, ZeroVO, ZeroVD, ZeroRD, ZeroRR;
            // This second GenericWin is the dialog. Every handler below is bound to its methods,
            // so they later run with the popup as their instance, not with the window that called
            // QueryLEDsettings.
            GenericWin popupSetting = new GenericWin();

            wrCommand = new CommClass.procCommands();               // New Command Process Class 

            // These starting values stay for any field the chosen source does not overwrite. The
            // simulation branches replace only the first four, so in simulation the Rr box always
            // starts at 0.
            ZeroLED = "1"; ZeroVO = "10"; ZeroVD = "5"; ZeroRD = "50"; ZeroRR = "0";
            // the instrument answers with a decimal point, the simulation keeps the values as typed
            CultureInfo culture = (globalVar.iInterfaceBus > 0) ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;

            string SelChannel = "";
            int iLocator;
            // iLocator indexes every globalVar array used below and also picks the popup's screen
            // position; SelChannel is not used further in this method.
            dmCmd.QueryChannel(module, out iLocator, out SelChannel);
            // A positive iInterfaceBus means an instrument is connected and supplies the values;
            // zero or less reads the simulation store instead.
            if (globalVar.iInterfaceBus > 0)
            {
                // The module is selected first, so the five queries that follow, which name no
                // channel, are sent after it.
                wrCommand.WriteData(0, "CHAN " + module + "\n");

                // Each reply replaces a default as raw text. Parsing happens further down, so a
                // reply that is not a plain number makes int.Parse or double.Parse throw before
                // the popup is shown.
                ZeroLED = wrCommand.QueryData(0, "LEDNO?\n");
                ZeroVO = wrCommand.QueryData(0, "VO?\n");
                ZeroVD = wrCommand.QueryData(0, "VD?\n");
                ZeroRD = wrCommand.QueryData(0, "RD?\n");
                ZeroRR = wrCommand.QueryData(0, "RR?\n");
            }
            else
            {
                // When iDisplayModule at this locator is 1, the single set of simulation arrays is
                // used. Otherwise iChannelSelected chooses the A arrays (value 1) or the B arrays;
                // UpdateLEDsettings_Click applies the same tests when saving.
                if (globalVar.iDisplayModule[iLocator] == 1)
                {
                    ZeroLED = globalVar.sSimLEDno[iLocator];
                    ZeroVO = globalVar.sSimLEDvo[iLocator];
                    ZeroVD = globalVar.sSimLEDvd[iLocator];
                    ZeroRD = globalVar.sSimLEDrd[iLocator];
                }
                else
                {
                    if (globalVar.iChannelSelected[iLocator] == 1)
                    {
                        ZeroLED = globalVar.sSimLEDnoA[iLocator];
                        ZeroVO = globalVar.sSimLEDvoA[iLocator];
                        ZeroVD = globalVar.sSimLEDvdA[iLocator];
                        ZeroRD = globalVar.sSimLEDrdA[iLocator];
                    }
                    else
                    {
                        ZeroLED = globalVar.sSimLEDnoB[iLocator];
                        ZeroVO = globalVar.sSimLEDvoB[iLocator];
                        ZeroVD = globalVar.sSimLEDvdB[iLocator];
                        ZeroRD = globalVar.sSimLEDrdB[iLocator];
                    }
                }
            }
                        
            // The window has no system frame, a fixed 229 by 270 size, centring on its owner and
            // the same grey as the panel grid; the label below is its only visible title.
            popupSetting.AllowsTransparency = true;
            popupSetting.WindowStyle = WindowStyle.None;
            popupSetting.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cacac3"));
            popupSetting.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            popupSetting.ResizeMode = ResizeMode.NoResize;
            popupSetting.Width = 229;
            popupSetting.Height = 270;
            popupSetting.MouseLeftButtonDown += popupSetting.ConfigWinMove;

            Label GenericWinTitle = new Label();
            GenericWinTitle.Name = "GenericWinTitle";
            // Model series 4 adds the module identifier to the title, for example "LED Settings -
            // Module 2"; every other series shows the plain title.
            if (globalVar.iModelSeries == 4)
                GenericWinTitle.Content = "LED Settings - Module " + module;
            else
                GenericWinTitle.Content = "LED Settings";

            GenericWinTitle.HorizontalAlignment = HorizontalAlignment.Left;
            GenericWinTitle.VerticalAlignment = VerticalAlignment.Top;
            GenericWinTitle.HorizontalContentAlignment = HorizontalAlignment.Left;
            GenericWinTitle.Margin = new Thickness(0, 0, 0, 0);
            GenericWinTitle.Width = 235;
            GenericWinTitle.Height = 28;
            GenericWinTitle.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            GenericWinTitle.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            GenericWinTitle.FontWeight = FontWeights.Bold;

            // Rounded backdrop starting 33 pixels down, under the fields and buttons. It is added
            // to grdConfig before grdModule, and later grid children draw on top, so it stays
            // underneath.
            Rectangle rect1 = new Rectangle();
            rect1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b2b2af"));
            rect1.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b2b2af"));
            rect1.Margin = new Thickness(0, 33, 0, 0);
            rect1.StrokeThickness = 10;
            rect1.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            rect1.VerticalAlignment = System.Windows.VerticalAlignment.Top;            
            rect1.RadiusX = 5;
            rect1.RadiusY = 5;
            rect1.Height = 232;
            rect1.Width = 219;

            #region LED label and TextBox
            // Each field is a label at x=14 beside a text box wrapped in a rounded Border at x=96.
            // The rows are 35 pixels apart: the borders sit at y=38, 73, 108, 143 and 178, and the
            // labels 2 pixels lower.
            Label lbllstiled = new Label();
            lbllstiled.Content = "No. of LED";
            lbllstiled.HorizontalAlignment = HorizontalAlignment.Left;
            lbllstiled.VerticalAlignment = VerticalAlignment.Top;
            lbllstiled.VerticalContentAlignment = VerticalAlignment.Center;
            lbllstiled.Margin = new Thickness(14, 40, 0, 0);
            lbllstiled.Width = 100;
            lbllstiled.Height = 28;
            lbllstiled.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            lbllstiled.FontWeight = FontWeights.Bold;

            TextBox boxLEDNo = new TextBox();
            // The name is the prefix plus the module identifier, for example xTxtLEDNO2 for module
            // "2". UpdateLEDsettings_Click rebuilds this exact string to find the box again, so
            // any prefix change must be made in both places.
            boxLEDNo.Name = "xTxtLEDNO" + module;
            boxLEDNo.HorizontalAlignment = HorizontalAlignment.Left;
            boxLEDNo.VerticalAlignment = VerticalAlignment.Top;
            boxLEDNo.HorizontalContentAlignment = HorizontalAlignment.Center;
            boxLEDNo.VerticalContentAlignment = VerticalAlignment.Center;
            boxLEDNo.Margin = new Thickness(0, 0, 0, 0);
            boxLEDNo.Width = 100;
            boxLEDNo.Height = 30;
            boxLEDNo.TextWrapping = TextWrapping.NoWrap;
            // The count goes through int.Parse, so a reply of "08" shows as 8, while a value such
            // as "1.0" throws a FormatException here.
            boxLEDNo.Text = int.Parse(ZeroLED).ToString("0");
            boxLEDNo.FontFamily = new FontFamily("Arial");
            boxLEDNo.FontSize = 20;
            boxLEDNo.BorderThickness = new Thickness(0, 0, 0, 0);
            boxLEDNo.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            boxLEDNo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            boxLEDNo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            // All five boxes share the popup's TextBoxEnterPressed_PreviewKeyDown handler.
            boxLEDNo.PreviewKeyDown += new KeyEventHandler(popupSetting.TextBoxEnterPressed_PreviewKeyDown);

            Border border1 = new Border();
            border1.Padding = new Thickness(1, 1, 1, 1);
            border1.CornerRadius = new CornerRadius(5);
            border1.BorderThickness = new Thickness(1, 1, 1, 1);
            border1.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border1.SnapsToDevicePixels = true;
            border1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border1.Margin = new Thickness(96, 38, 0, 0);
            border1.Width = 100;
            border1.Height = 33;
            border1.VerticalAlignment = VerticalAlignment.Top;
            border1.HorizontalAlignment = HorizontalAlignment.Center;
            border1.Child = boxLEDNo;

            Label lblVO = new Label();
            lblVO.Content = "Vo (V)";
            lblVO.HorizontalAlignment = HorizontalAlignment.Left;
            lblVO.VerticalAlignment = VerticalAlignment.Top;
            lblVO.VerticalContentAlignment = VerticalAlignment.Center;
            lblVO.Margin = new Thickness(14, 75, 0, 0);
            lblVO.Width = 100;
            lblVO.Height = 28;
            lblVO.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            lblVO.FontWeight = FontWeights.Bold;

            TextBox boxVO = new TextBox();
            boxVO.Name = "xTxtVO" + module;
            boxVO.HorizontalAlignment = HorizontalAlignment.Left;
            boxVO.VerticalAlignment = VerticalAlignment.Top;
            boxVO.HorizontalContentAlignment = HorizontalAlignment.Center;
            boxVO.VerticalContentAlignment = VerticalAlignment.Center;
            boxVO.Margin = new Thickness(0, 0, 0, 0);
            boxVO.Width = 100;
            boxVO.Height = 30;
            boxVO.TextWrapping = TextWrapping.NoWrap;
            string strVO;
            // QueryNumberFormat derives a format string from the raw text and returns it in strVO.
            // The same variable is reused for Vd, Rd and Rr, each call replacing the previous
            // format.
            dmCmd.QueryNumberFormat(ZeroVO, out strVO);
            // The value is parsed with the culture chosen above, so an instrument reply of "10.5"
            // reads as 10.5 whatever the PC's decimal separator. It is then formatted by ToString
            // with the current culture.
            boxVO.Text = double.Parse(ZeroVO, culture).ToString(strVO);
            boxVO.FontFamily = new FontFamily("Arial");
            boxVO.FontSize = 20;
            boxVO.BorderThickness = new Thickness(0, 0, 0, 0);
            boxVO.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            boxVO.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            boxVO.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            boxVO.PreviewKeyDown += new KeyEventHandler(popupSetting.TextBoxEnterPressed_PreviewKeyDown);

            Border border2 = new Border();
            border2.Padding = new Thickness(1, 1, 1, 1);
            border2.CornerRadius = new CornerRadius(5);
            border2.BorderThickness = new Thickness(1, 1, 1, 1);
            border2.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border2.SnapsToDevicePixels = true;
            border2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border2.Margin = new Thickness(96, 73, 0, 0);
            border2.Width = 100;
            border2.Height = 33;
            border2.VerticalAlignment = VerticalAlignment.Top;
            border2.HorizontalAlignment = HorizontalAlignment.Center;
            border2.Child = boxVO;

            Label lblVD = new Label();
            lblVD.Content = "Vd (V)";
            lblVD.HorizontalAlignment = HorizontalAlignment.Left;
            lblVD.VerticalAlignment = VerticalAlignment.Top;
            lblVD.VerticalContentAlignment = VerticalAlignment.Center;
            lblVD.Margin = new Thickness(14, 110, 0, 0);
            lblVD.Width = 100;
            lblVD.Height = 28;
            lblVD.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            lblVD.FontWeight = FontWeights.Bold;

            TextBox boxVD = new TextBox();
            boxVD.Name = "xTxtVD" + module;
            boxVD.HorizontalAlignment = HorizontalAlignment.Left;
            boxVD.VerticalAlignment = VerticalAlignment.Top;
            boxVD.HorizontalContentAlignment = HorizontalAlignment.Center;
            boxVD.VerticalContentAlignment = VerticalAlignment.Center;
            boxVD.Margin = new Thickness(0, 0, 0, 0);
            boxVD.Width = 100;
            boxVD.Height = 30;
            boxVD.TextWrapping = TextWrapping.NoWrap;
            dmCmd.QueryNumberFormat(ZeroVD, out strVO);
            // Same parse-and-format steps as Vo; text that double.Parse cannot read throws before
            // the dialog opens.
            boxVD.Text = double.Parse(ZeroVD, culture).ToString(strVO);
            boxVD.FontFamily = new FontFamily("Arial");
            boxVD.FontSize = 20;
            boxVD.BorderThickness = new Thickness(0, 0, 0, 0);
            boxVD.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            boxVD.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            boxVD.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            boxVD.PreviewKeyDown += new KeyEventHandler(popupSetting.TextBoxEnterPressed_PreviewKeyDown);

            Border border3 = new Border();
            border3.Padding = new Thickness(1, 1, 1, 1);
            border3.CornerRadius = new CornerRadius(5);
            border3.BorderThickness = new Thickness(1, 1, 1, 1);
            border3.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border3.SnapsToDevicePixels = true;
            border3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border3.Margin = new Thickness(96, 108, 0, 0);
            border3.Width = 100;
            border3.Height = 33;
            border3.VerticalAlignment = VerticalAlignment.Top;
            border3.HorizontalAlignment = HorizontalAlignment.Center;
            border3.Child = boxVD;

            Label lblRD = new Label();
            lblRD.Content = "Rd (Ω)";
            lblRD.HorizontalAlignment = HorizontalAlignment.Left;
            lblRD.VerticalAlignment = VerticalAlignment.Top;
            lblRD.VerticalContentAlignment = VerticalAlignment.Center;
            lblRD.Margin = new Thickness(14, 145, 0, 0);
            lblRD.Width = 100;
            lblRD.Height = 28;
            lblRD.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            lblRD.FontWeight = FontWeights.Bold;

            TextBox boxRD = new TextBox();
            boxRD.Name = "xTxtRD" + module;
            boxRD.HorizontalAlignment = HorizontalAlignment.Left;
            boxRD.VerticalAlignment = VerticalAlignment.Top;
            boxRD.HorizontalContentAlignment = HorizontalAlignment.Center;
            boxRD.VerticalContentAlignment = VerticalAlignment.Center;
            boxRD.Margin = new Thickness(0, 0, 0, 0);
            boxRD.Width = 100;
            boxRD.Height = 30;
            boxRD.TextWrapping = TextWrapping.NoWrap;
            dmCmd.QueryNumberFormat(ZeroRD, out strVO);
            boxRD.Text = double.Parse(ZeroRD, culture).ToString(strVO);
            boxRD.FontFamily = new FontFamily("Arial");
            boxRD.FontSize = 20;
            boxRD.BorderThickness = new Thickness(0, 0, 0, 0);
            boxRD.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            boxRD.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            boxRD.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            boxRD.PreviewKeyDown += new KeyEventHandler(popupSetting.TextBoxEnterPressed_PreviewKeyDown);

            Border border4 = new Border();
            border4.Padding = new Thickness(1, 1, 1, 1);
            border4.CornerRadius = new CornerRadius(5);
            border4.BorderThickness = new Thickness(1, 1, 1, 1);
            border4.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border4.SnapsToDevicePixels = true;
            border4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border4.Margin = new Thickness(96, 143, 0, 0);
            border4.Width = 100;
            border4.Height = 33;
            border4.VerticalAlignment = VerticalAlignment.Top;
            border4.HorizontalAlignment = HorizontalAlignment.Center;
            border4.Child = boxRD;

            Label lblRR = new Label();
            lblRR.Content = "Rr (Ω)";
            lblRR.HorizontalAlignment = HorizontalAlignment.Left;
            lblRR.VerticalAlignment = VerticalAlignment.Top;
            lblRR.VerticalContentAlignment = VerticalAlignment.Center;
            lblRR.Margin = new Thickness(14, 180, 0, 0);
            lblRR.Width = 100;
            lblRR.Height = 28;
            lblRR.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            lblRR.FontWeight = FontWeights.Bold;

            TextBox boxRR = new TextBox();
            boxRR.Name = "xTxtRR" + module;
            boxRR.HorizontalAlignment = HorizontalAlignment.Left;
            boxRR.VerticalAlignment = VerticalAlignment.Top;
            boxRR.HorizontalContentAlignment = HorizontalAlignment.Center;
            boxRR.VerticalContentAlignment = VerticalAlignment.Center;
            boxRR.Margin = new Thickness(0, 0, 0, 0);
            boxRR.Width = 100;
            boxRR.Height = 30;
            boxRR.TextWrapping = TextWrapping.NoWrap;
            dmCmd.QueryNumberFormat(ZeroRR, out strVO);
            // Rr is formatted like the other values; on the simulation path ZeroRR is still its
            // starting "0" here.
            boxRR.Text = double.Parse(ZeroRR, culture).ToString(strVO);
            boxRR.FontFamily = new FontFamily("Arial");
            boxRR.FontSize = 20;
            boxRR.BorderThickness = new Thickness(0, 0, 0, 0);
            boxRR.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            boxRR.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            boxRR.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            boxRR.PreviewKeyDown += new KeyEventHandler(popupSetting.TextBoxEnterPressed_PreviewKeyDown);

            Border border5 = new Border();
            border5.Padding = new Thickness(1, 1, 1, 1);
            border5.CornerRadius = new CornerRadius(5);
            border5.BorderThickness = new Thickness(1, 1, 1, 1);
            border5.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border5.SnapsToDevicePixels = true;
            border5.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border5.Margin = new Thickness(96, 178, 0, 0);
            border5.Width = 100;
            border5.Height = 33;
            border5.VerticalAlignment = VerticalAlignment.Top;
            border5.HorizontalAlignment = HorizontalAlignment.Center;
            border5.Child = boxRR;

            #endregion     

            Button btnCancel = new Button();
            btnCancel.Name = "xBtnCancel" + module;
            btnCancel.FontWeight = FontWeights.Bold;
            btnCancel.Content = "Cancel";
            btnCancel.HorizontalAlignment = HorizontalAlignment.Left;
            btnCancel.VerticalAlignment = VerticalAlignment.Top;
            btnCancel.Width = 95;
            btnCancel.Height = 30;
            btnCancel.Margin = new Thickness(14, 227, 0, 0); ;
            // Cancel runs the popup's own xBtnCancel_Click.
            btnCancel.Click += new RoutedEventHandler(popupSetting.xBtnCancel_Click);

            Button btnOk = new Button();
            // UpdateLEDsettings_Click passes this button's name to QueryChannel, so the name must
            // resolve to the same channel that module resolved to above.
            btnOk.Name = "xLEDOk" + module;
            btnOk.FontWeight = FontWeights.Bold;
            btnOk.Content = "Update";
            btnOk.HorizontalAlignment = HorizontalAlignment.Left;
            btnOk.VerticalAlignment = VerticalAlignment.Top;
            btnOk.Width = 95;
            btnOk.Height = 30;
            btnOk.Margin = new Thickness(120, 227, 0, 0);
            btnOk.Click += new RoutedEventHandler(popupSetting.UpdateLEDsettings_Click);

            Grid grdModule = new Grid();
            grdModule.Margin = new Thickness(0, 0, 0, 0);
            // Controls built in code are found by FindName only after they are registered in the
            // window's name scope. Registering them on the popup lets UpdateLEDsettings_Click,
            // running on the popup, find the boxes.
            popupSetting.RegisterName(boxLEDNo.Name, boxLEDNo);
            popupSetting.RegisterName(boxVO.Name, boxVO);
            popupSetting.RegisterName(boxVD.Name, boxVD);
            popupSetting.RegisterName(boxRD.Name, boxRD);
            popupSetting.RegisterName(boxRR.Name, boxRR);
            popupSetting.RegisterName(btnCancel.Name, btnCancel);
            popupSetting.RegisterName(btnOk.Name, btnOk);
 
            // Only the labels, Borders and buttons are added; each text box appears through the
            // Border that holds it.
            grdModule.Children.Add(lbllstiled);
            grdModule.Children.Add(lblVO);
            grdModule.Children.Add(lblVD);
            grdModule.Children.Add(lblRD);
            grdModule.Children.Add(lblRR);
            grdModule.Children.Add(border1);
            grdModule.Children.Add(border2);
            grdModule.Children.Add(border3);
            grdModule.Children.Add(border4);
            grdModule.Children.Add(border5);
            grdModule.Children.Add(btnCancel);
            grdModule.Children.Add(btnOk);         

            // The outer grid stacks the title, the backdrop and the field grid in that order, with
            // later children drawn on top.
            Grid grdConfig = new Grid();
            grdConfig.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cacac3"));
            grdConfig.Margin = new Thickness(0, 0, 0, 0);
            grdConfig.Children.Add(GenericWinTitle);
            grdConfig.Children.Add(rect1);
            grdConfig.Children.Add(grdModule);
            popupSetting.Content = grdConfig;

            // Locators 1 to 4 get fixed positions 400 pixels apart horizontally; any other locator
            // leaves Top and Left unset.
            if (iLocator == 1) { popupSetting.Top = 100; popupSetting.Left = 200; }
            else if (iLocator == 2) { popupSetting.Top = 100; popupSetting.Left = 600; }
            else if (iLocator == 3) { popupSetting.Top = 100; popupSetting.Left = 1000; }
            else if (iLocator == 4) { popupSetting.Top = 100; popupSetting.Left = 1400; }

            // The call blocks until Update or Cancel closes the popup, and nothing is read back
            // from the popup afterwards.
            popupSetting.ShowDialog();
        }
        /// <summary>
        /// Runs on the popup built by QueryLEDsettings, so this.FindName and Close act on the
        /// popup. It maps the clicked button's name to a channel, finds the five boxes, and either
        /// sends their text to the instrument or checks it and stores it in the simulation arrays
        /// before closing.
        /// </summary>
        public void UpdateLEDsettings_Click(object sender, RoutedEventArgs e)
        {
            int iLocator;
            string SelChannel;

            // The sender is the Update button. A sender that is not a Button makes the cast return
            // null, and reading .Name would then throw.
            string chkNamevalue = (sender as Button).Name;

            // QueryLEDsettings set these fields on the calling window, not on the popup, so the
            // popup creates its own here.
            wrCommand = new CommClass.procCommands();
            dmCmd = new DisplayClass.displayMethods();
            dmCmd.QueryChannel(chkNamevalue, out iLocator, out SelChannel);

            // These rebuild the names registered in QueryLEDsettings. If SelChannel is not the
            // module suffix used there, FindName returns null and the first .Text access throws.
            string valueLED = "xTxtLEDNO" + SelChannel;
            TextBox textboxLED = (TextBox)this.FindName(valueLED);

            string valueVO = "xTxtVO" + SelChannel;
            TextBox textboxVO = (TextBox)this.FindName(valueVO);

            string valueVD = "xTxtVD" + SelChannel;
            TextBox textboxVD = (TextBox)this.FindName(valueVD);

            string valueRD = "xTxtRD" + SelChannel;
            TextBox textboxRD = (TextBox)this.FindName(valueRD);

            string valueRR = "xTxtRR" + SelChannel;
            TextBox textboxRR = (TextBox)this.FindName(valueRR);

            
            // Same hardware test as in QueryLEDsettings, so a dialog opened on one path saves on
            // the same path unless iInterfaceBus changes while it is open.
            if (globalVar.iInterfaceBus > 0)
            {
                // CHAN goes first so the five settings follow the module selection. The text is
                // sent exactly as typed, without parsing, and no reply is read before the popup
                // closes.
                wrCommand.WriteData(0, "CHAN " + SelChannel + "\n");
                wrCommand.WriteData(0, "LEDNO " + textboxLED.Text + "\n");
                wrCommand.WriteData(0, "VO " + textboxVO.Text + "\n");
                wrCommand.WriteData(0, "VD " + textboxVD.Text + "\n");
                wrCommand.WriteData(0, "RD " + textboxRD.Text + "\n");
                wrCommand.WriteData(0, "RR " + textboxRR.Text + "\n");
            }
            else
            {
                int iLedNo;
                double dValue;
                // The simulation path checks every value before storing anything. A count such as
                // "1.5", or an empty box, fails int.TryParse, shows the warning and returns with
                // the popup still open and nothing changed.
                if (!int.TryParse(textboxLED.Text, out iLedNo))
                {
                    MessageBox.Show("Enter a whole number of LEDs", "Entry Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // PopupNumber is given the names of the Vo, Vd and Rd boxes, and the first false
                // result returns the same way. dValue is not used afterwards, and Rr is not
                // checked on this path.
                foreach (string sName in new[] { valueVO, valueVD, valueRD })
                    if (!PopupNumber(sName, out dValue)) return;

                // The raw text is stored, not the parsed numbers, so the next QueryLEDsettings
                // parses it again with CurrentCulture. The slot is chosen with the same tests as
                // the query; Rr is not stored.
                if (globalVar.iDisplayModule[iLocator] == 1)
                {
                    globalVar.sSimLEDno[iLocator] = textboxLED.Text;
                    globalVar.sSimLEDvo[iLocator] = textboxVO.Text;
                    globalVar.sSimLEDvd[iLocator] = textboxVD.Text;
                    globalVar.sSimLEDrd[iLocator] = textboxRD.Text;
                }
                else
                {
                    if(globalVar.iChannelSelected[iLocator] == 1)
                    {
                        globalVar.sSimLEDnoA[iLocator] = textboxLED.Text;
                        globalVar.sSimLEDvoA[iLocator] = textboxVO.Text;
                        globalVar.sSimLEDvdA[iLocator] = textboxVD.Text;
                        globalVar.sSimLEDrdA[iLocator] = textboxRD.Text;
                    }
                    else
                    {
                        globalVar.sSimLEDnoB[iLocator] = textboxLED.Text;
                        globalVar.sSimLEDvoB[iLocator] = textboxVO.Text;
                        globalVar.sSimLEDvdB[iLocator] = textboxVD.Text;
                        globalVar.sSimLEDrdB[iLocator] = textboxRD.Text;
                    }
                }
            }    

            // Closes the popup, which ends ShowDialog in QueryLEDsettings. It is reached after
            // sending on the hardware path and after a successful simulation save.
            Close();
        }
    }
}
