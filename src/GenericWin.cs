/*
 * Shows a borderless modal dialog for one module's OCP settings (start, step and stop currents and
 * a voltage threshold) and writes edits back. QueryOCPsettings reads the four values from the
 * instrument when a bus is selected, or otherwise from registry keys. It then builds a fresh
 * GenericWin in code and registers its boxes and buttons under module-suffixed names in that
 * window's NameScope. The dialog's handlers run on that new instance. Update gets the module back
 * from its button's name, finds the boxes with FindName, and either sends text commands over the
 * bus or validates and saves to the same registry keys before closing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using NationalInstruments.NI4882;

namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for GenericWin.xaml
    /// </summary>
    public partial class GenericWin : Window
    {
        /// <summary>
        /// Runs on the calling window, but every control and handler built below belongs to
        /// xGenWin, a separate instance; the call blocks in ShowDialog until that dialog closes.
        /// </summary>
        public void QueryOCPsettings(string module)
        {
            // These fields are set on the calling instance only; the dialog's own copies stay
            // unset until its Update handler calls UpdateModule.
            dmCmd = new DisplayClass.displayMethods();
                string xChInput = null;
                int iButtonLeftSpacing;
                // The constructor gives this window its own NameScope, which the RegisterName
                // calls below need and which lets the dialog's handlers find the boxes later.
                GenericWin xGenWin = new GenericWin();
                wrCommand = new CommClass.procCommands();
                string xFormattedValue = null;
                string xStartNum = "10";
                string xStepNum = "5";
                string xStopNum = "50";
                string xVthRef = "0.6";
                // Only iButtonLeftSpacing from this call is used below, to place the dialog.
                dmCmd.QueryChannel(module, out iButtonLeftSpacing, out xChInput);

            // A positive bus setting reads the instrument; zero or less reads the values saved by
            // SaveSettings.
            if (globalVar.iInterfaceBus > 0)
            {
                // The channel is selected first because the four queries that follow carry no
                // module and read whichever channel is current.
                wrCommand.WriteData(0, "CHAN " + module + "\n");
                xStartNum = wrCommand.QueryData(0, "OCP:START?\n");
                xStepNum = wrCommand.QueryData(0, "OCP:STEP?\n");
                xStopNum = wrCommand.QueryData(0, "OCP:STOP?\n");
                // Each reply is later parsed with the invariant culture, so a reply that isn't a
                // plain number makes Double.Parse throw before the dialog opens.
                xVthRef = wrCommand.QueryData(0, "VTH?\n");
            }
            else
            {
                // Section and keys carry the module suffix, e.g. module 2A reads section
                // OcpSettings2A and key OcpStart2A; SaveSettings writes the same names, so an
                // Update made here is read back next time.
                string strFileSection = "OcpSettings" + module;
                string subKeyStart = "OcpStart" + module;
                // A key never saved yields "0.0", which parses to 0 and shows as zero in its box.
                xStartNum = RegClass.registryCall.GetSetting(strFileSection, subKeyStart, "0.0");

                string subKeyStep = "OcpStep" + module;
                xStepNum = RegClass.registryCall.GetSetting(strFileSection, subKeyStep, "0.0");

                string subKeyStop = "OcpStop" + module;
                xStopNum = RegClass.registryCall.GetSetting(strFileSection, subKeyStop, "0.0");

                string subKeyVth = "OcpVth" + module;
                xVthRef = RegClass.registryCall.GetSetting(strFileSection, subKeyVth, "0.0");
            }

            // WPF allows transparency only on a window whose WindowStyle is None, so both are set
            // together before ShowDialog.
            xGenWin.AllowsTransparency = true;
            xGenWin.WindowStyle = System.Windows.WindowStyle.None;
            xGenWin.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cacac3"));    //Outter section of GUI: Lighter Gray
            xGenWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            xGenWin.ResizeMode = ResizeMode.NoResize;
            // 229 by 235 pixels fits the four input rows and the button row, which starts at top
            // 192 and is 30 high.
            xGenWin.Width = 229;
            xGenWin.Height = 235;
            // With no system title bar, left-button presses on the window go to ConfigWinMove on
            // the dialog itself.
            xGenWin.MouseLeftButtonDown += new MouseButtonEventHandler(xGenWin.ConfigWinMove);

            Label xGenWinTitle = new Label();
            xGenWinTitle.Name = "GenericWinTitle";
            // Series 4 names the module in the title; every other series shows the plain title.
            if (globalVar.iModelSeries == 4)
                xGenWinTitle.Content = "OCP Settings - Module " + module;
            else
                xGenWinTitle.Content = "OCP Settings";
            xGenWinTitle.HorizontalAlignment = HorizontalAlignment.Left;
            xGenWinTitle.VerticalAlignment = VerticalAlignment.Top;
            xGenWinTitle.HorizontalContentAlignment = HorizontalAlignment.Left;
            xGenWinTitle.Margin = new Thickness(0, 0, 0, 0);
            xGenWinTitle.Width = 235;
            xGenWinTitle.Height = 28;
            xGenWinTitle.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));      //Dark blue
            xGenWinTitle.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));      //White 
            xGenWinTitle.FontWeight = FontWeights.Bold;

            // Added to the frame before the field grid, so it draws underneath the labels, boxes
            // and buttons.
            Rectangle xChanDefDisplayContainer = new Rectangle  //rounded rectangular around Ch Def, and input/output
            {
                Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b2b2af")),      //Even lighter gray
                Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b2b2af")),      //Even lighter gray
                Margin = new Thickness(0, 33, 0, 0),
                StrokeThickness = 10,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                RadiusX = 5,
                RadiusY = 5,
                Height = 196,
                Width = 219
            };

            // The four rows sit 35 pixels apart: labels at top 40, 75, 110 and 145, and their
            // boxes two pixels higher at 38, 73, 108 and 143.
            Label xIstarLabel = new Label();
            xIstarLabel.Content = "ISTAR (A)";
            xIstarLabel.HorizontalAlignment = HorizontalAlignment.Left;
            xIstarLabel.VerticalAlignment = VerticalAlignment.Top;
            xIstarLabel.VerticalContentAlignment = VerticalAlignment.Center;
            xIstarLabel.Margin = new Thickness(14, 40, 0, 0);
            xIstarLabel.Width = 100;
            xIstarLabel.Height = 28;
            xIstarLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));      //Black
            xIstarLabel.FontWeight = FontWeights.Bold;
            TextBox xTxtOcpStart = new TextBox();
            // The module suffix keeps names distinct per module, e.g. xTxtIstar3B;
            // UpdateOCPsettings_Click rebuilds exactly this prefix plus module to find the box
            // again.
            xTxtOcpStart.Name = "xTxtIstar" + module;
            xTxtOcpStart.HorizontalAlignment = HorizontalAlignment.Left;
            xTxtOcpStart.VerticalAlignment = VerticalAlignment.Top;
            xTxtOcpStart.HorizontalContentAlignment = HorizontalAlignment.Center;
            xTxtOcpStart.VerticalContentAlignment = VerticalAlignment.Center;
            xTxtOcpStart.Margin = new Thickness(0, 0, 0, 0);
            xTxtOcpStart.Width = 100;
            xTxtOcpStart.Height = 30;
            xTxtOcpStart.TextWrapping = TextWrapping.NoWrap;
            // The format string is chosen from the raw text as read, before it is turned into a
            // number.
            dmCmd.QueryNumberFormat(xStartNum, out xFormattedValue);
            // Parsing uses the invariant culture because the bus replies and saved keys carry a
            // decimal point, while ToString formats in the current culture, the same culture
            // PopupNumber parses with on Update.
            xTxtOcpStart.Text = Double.Parse(xStartNum, CultureInfo.InvariantCulture).ToString(xFormattedValue);
            xTxtOcpStart.FontFamily = new System.Windows.Media.FontFamily("Arial");
            xTxtOcpStart.FontSize = 20;
            xTxtOcpStart.BorderThickness = new Thickness(0, 0, 0, 0);     //No borderline required
            xTxtOcpStart.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));      //Dark blue
            xTxtOcpStart.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));      //White 
            xTxtOcpStart.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));      //Dark blue
            // Bound on xGenWin, so Enter in the box moves focus within the dialog rather than the
            // caller.
            xTxtOcpStart.PreviewKeyDown += new KeyEventHandler(xGenWin.TextBoxEnterPressed_PreviewKeyDown);
            // Without this registration, FindName in PopupText returns null for the box and Update
            // cannot read it.
            xGenWin.RegisterName(xTxtOcpStart.Name, xTxtOcpStart);
            // The TextBox has no border of its own; this Border draws the rounded dark-blue
            // outline and is the element placed in the grid.
            Border xTxtOcpStartContainer = new Border();
            xTxtOcpStartContainer.Padding = new System.Windows.Thickness(1, 1, 1, 1);
            xTxtOcpStartContainer.CornerRadius = new CornerRadius(5);
            xTxtOcpStartContainer.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
            xTxtOcpStartContainer.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));      //Dark blue
            xTxtOcpStartContainer.SnapsToDevicePixels = true;
            xTxtOcpStartContainer.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));      //Dark blue
            xTxtOcpStartContainer.Margin = new Thickness(96, 38, 0, 0);
            xTxtOcpStartContainer.Width = 100;
            xTxtOcpStartContainer.Height = 33;
            xTxtOcpStartContainer.VerticalAlignment = VerticalAlignment.Top;
            xTxtOcpStartContainer.HorizontalAlignment = HorizontalAlignment.Center;
            xTxtOcpStartContainer.Child = xTxtOcpStart;     //parent
            ////////////////////////////////////////////////////////////////////////
            Label xIstepLabel = new Label();
            // The ISTEP, ISTOP and VOLT TH rows repeat the ISTAR row, changing only the name
            // prefix, the value shown and the top margins.
            xIstepLabel.Content = "ISTEP (A)";
            xIstepLabel.HorizontalAlignment = HorizontalAlignment.Left;
            xIstepLabel.VerticalAlignment = VerticalAlignment.Top;
            xIstepLabel.VerticalContentAlignment = VerticalAlignment.Center;
            xIstepLabel.Margin = new Thickness(14, 75, 0, 0);
            xIstepLabel.Width = 100;
            xIstepLabel.Height = 28;
            xIstepLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));      //Black
            xIstepLabel.FontWeight = FontWeights.Bold;
            TextBox xTxtOcpStep = new TextBox();
            xTxtOcpStep.Name = "xTxtIstep" + module;
            xTxtOcpStep.HorizontalAlignment = HorizontalAlignment.Left;
            xTxtOcpStep.VerticalAlignment = VerticalAlignment.Top;
            xTxtOcpStep.HorizontalContentAlignment = HorizontalAlignment.Center;
            xTxtOcpStep.VerticalContentAlignment = VerticalAlignment.Center;
            xTxtOcpStep.Margin = new Thickness(0, 0, 0, 0);
            xTxtOcpStep.Width = 100;
            xTxtOcpStep.Height = 30;
            xTxtOcpStep.TextWrapping = TextWrapping.NoWrap;
            dmCmd.QueryNumberFormat(xStepNum, out xFormattedValue);
            xTxtOcpStep.Text = Double.Parse(xStepNum, CultureInfo.InvariantCulture).ToString(xFormattedValue);
            xTxtOcpStep.FontFamily = new System.Windows.Media.FontFamily("Arial");
            xTxtOcpStep.FontSize = 20;
            xTxtOcpStep.BorderThickness = new Thickness(0, 0, 0, 0);     //No borderline required
            xTxtOcpStep.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));      //Dark blue
            xTxtOcpStep.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));      //White 
            xTxtOcpStep.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));      //Dark blue
            xTxtOcpStep.PreviewKeyDown += new KeyEventHandler(xGenWin.TextBoxEnterPressed_PreviewKeyDown);
            xGenWin.RegisterName(xTxtOcpStep.Name, xTxtOcpStep);
            Border xTxtOcpStepContainer = new Border();
            xTxtOcpStepContainer.Padding = new System.Windows.Thickness(1, 1, 1, 1);
            xTxtOcpStepContainer.CornerRadius = new CornerRadius(5);
            xTxtOcpStepContainer.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
            xTxtOcpStepContainer.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));      //Dark blue
            xTxtOcpStepContainer.SnapsToDevicePixels = true;
            xTxtOcpStepContainer.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));      //Dark blue
            xTxtOcpStepContainer.Margin = new Thickness(96, 73, 0, 0);
            xTxtOcpStepContainer.Width = 100;
            xTxtOcpStepContainer.Height = 33;
            xTxtOcpStepContainer.VerticalAlignment = VerticalAlignment.Top;
            xTxtOcpStepContainer.HorizontalAlignment = HorizontalAlignment.Center;
            xTxtOcpStepContainer.Child = xTxtOcpStep;
            ////////////////////////////////////////////////////////////////////////
            Label xIstopLabel = new Label();
            xIstopLabel.Content = "ISTOP (A)";
            xIstopLabel.HorizontalAlignment = HorizontalAlignment.Left;
            xIstopLabel.VerticalAlignment = VerticalAlignment.Top;
            xIstopLabel.VerticalContentAlignment = VerticalAlignment.Center;
            xIstopLabel.Margin = new Thickness(14, 110, 0, 0);
            xIstopLabel.Width = 100;
            xIstopLabel.Height = 28;
            xIstopLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));      //Black
            xIstopLabel.FontWeight = FontWeights.Bold;
            TextBox xTxtOcpStop = new TextBox();
            xTxtOcpStop.Name = "xTxtIstop" + module;
            xTxtOcpStop.HorizontalAlignment = HorizontalAlignment.Left;
            xTxtOcpStop.VerticalAlignment = VerticalAlignment.Top;
            xTxtOcpStop.HorizontalContentAlignment = HorizontalAlignment.Center;
            xTxtOcpStop.VerticalContentAlignment = VerticalAlignment.Center;
            xTxtOcpStop.Margin = new Thickness(0, 0, 0, 0);
            xTxtOcpStop.Width = 100;
            xTxtOcpStop.Height = 30;
            xTxtOcpStop.TextWrapping = TextWrapping.NoWrap;
            dmCmd.QueryNumberFormat(xStopNum, out xFormattedValue);
            xTxtOcpStop.Text = Double.Parse(xStopNum, CultureInfo.InvariantCulture).ToString(xFormattedValue);
            xTxtOcpStop.FontFamily = new System.Windows.Media.FontFamily("Arial");
            xTxtOcpStop.FontSize = 20;
            xTxtOcpStop.BorderThickness = new Thickness(0, 0, 0, 0);     //No borderline required
            xTxtOcpStop.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));      //Dark blue
            xTxtOcpStop.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));      //White 
            xTxtOcpStop.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));      //Dark blue
            xTxtOcpStop.PreviewKeyDown += new KeyEventHandler(xGenWin.TextBoxEnterPressed_PreviewKeyDown);
            xGenWin.RegisterName(xTxtOcpStop.Name, xTxtOcpStop);
            Border xTxtOcpStopContainer = new Border();
            xTxtOcpStopContainer.Padding = new System.Windows.Thickness(1, 1, 1, 1);
            xTxtOcpStopContainer.CornerRadius = new CornerRadius(5);
            xTxtOcpStopContainer.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
            xTxtOcpStopContainer.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));      //Dark blue
            xTxtOcpStopContainer.SnapsToDevicePixels = true;
            xTxtOcpStopContainer.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));      //Dark blue
            xTxtOcpStopContainer.Margin = new Thickness(96, 108, 0, 0);
            xTxtOcpStopContainer.Width = 100;
            xTxtOcpStopContainer.Height = 33;
            xTxtOcpStopContainer.VerticalAlignment = VerticalAlignment.Top;
            xTxtOcpStopContainer.HorizontalAlignment = HorizontalAlignment.Center;
            xTxtOcpStopContainer.Child = xTxtOcpStop;
            ////////////////////////////////////////////////////////////////////////
            Label xVthLabel = new Label();
            xVthLabel.Content = "VOLT TH";
            xVthLabel.HorizontalAlignment = HorizontalAlignment.Left;
            xVthLabel.VerticalAlignment = VerticalAlignment.Top;
            xVthLabel.VerticalContentAlignment = VerticalAlignment.Center;
            xVthLabel.Margin = new Thickness(14, 145, 0, 0);
            xVthLabel.Width = 100;
            xVthLabel.Height = 28;
            xVthLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));      //Black
            xVthLabel.FontWeight = FontWeights.Bold;
            TextBox xTxtVoltTh = new TextBox();
            xTxtVoltTh.Name = "xTxtVoltTh" + module;
            xTxtVoltTh.HorizontalAlignment = HorizontalAlignment.Left;
            xTxtVoltTh.VerticalAlignment = VerticalAlignment.Top;
            xTxtVoltTh.HorizontalContentAlignment = HorizontalAlignment.Center;
            xTxtVoltTh.VerticalContentAlignment = VerticalAlignment.Center;
            xTxtVoltTh.Margin = new Thickness(0, 0, 0, 0);
            xTxtVoltTh.Width = 100;
            xTxtVoltTh.Height = 30;
            xTxtVoltTh.TextWrapping = TextWrapping.NoWrap;
            dmCmd.QueryNumberFormat(xVthRef, out xFormattedValue);
            xTxtVoltTh.Text = Double.Parse(xVthRef, CultureInfo.InvariantCulture).ToString(xFormattedValue);
            xTxtVoltTh.FontFamily = new System.Windows.Media.FontFamily("Arial");
            xTxtVoltTh.FontSize = 20;
            xTxtVoltTh.BorderThickness = new Thickness(0, 0, 0, 0);     //No borderline required
            xTxtVoltTh.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));      //Dark blue
            xTxtVoltTh.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));      //White 
            xTxtVoltTh.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));      //Dark blue
            xTxtVoltTh.PreviewKeyDown += new KeyEventHandler(xGenWin.TextBoxEnterPressed_PreviewKeyDown);
            xGenWin.RegisterName(xTxtVoltTh.Name, xTxtVoltTh);
            Border xTxtVoltThContainer = new Border();
            xTxtVoltThContainer.Padding = new System.Windows.Thickness(1, 1, 1, 1);
            xTxtVoltThContainer.CornerRadius = new CornerRadius(5);
            xTxtVoltThContainer.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
            xTxtVoltThContainer.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));      //Dark blue
            xTxtVoltThContainer.SnapsToDevicePixels = true;
            xTxtVoltThContainer.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));      //Dark blue
            xTxtVoltThContainer.Margin = new Thickness(96, 143, 0, 0);
            xTxtVoltThContainer.Width = 100;
            xTxtVoltThContainer.Height = 33;
            xTxtVoltThContainer.VerticalAlignment = VerticalAlignment.Top;
            xTxtVoltThContainer.HorizontalAlignment = HorizontalAlignment.Center;
            xTxtVoltThContainer.Child = xTxtVoltTh;     //parent
            ////////////////////////////////////////////////////////////////////////
            Button xBtnCancel = new Button();
            xBtnCancel.Name = "xBtnCancel" + module;
            xBtnCancel.FontWeight = FontWeights.Bold;
            xBtnCancel.Content = "Cancel";
            xBtnCancel.HorizontalAlignment = HorizontalAlignment.Left;
            xBtnCancel.VerticalAlignment = VerticalAlignment.Top;
            xBtnCancel.Width = 95;
            xBtnCancel.Height = 30;
            xBtnCancel.Margin = new Thickness(14, 192, 0, 0);
            // Cancel closes the dialog without reading or writing any box.
            xBtnCancel.Click += new RoutedEventHandler(xGenWin.xBtnCancel_Click);
            Button xBtnOk = new Button();
            // The name carries the module because UpdateModule hands this name to QueryChannel to
            // learn which module and axis to update.
            xBtnOk.Name = "xOCPOk" + module;
            xBtnOk.FontWeight = FontWeights.Bold;
            xBtnOk.Content = "Update";
            xBtnOk.HorizontalAlignment = HorizontalAlignment.Left;
            xBtnOk.VerticalAlignment = VerticalAlignment.Top;
            xBtnOk.Width = 95;
            xBtnOk.Height = 30;
            xBtnOk.Margin = new Thickness(120, 192, 0, 0);
            // Runs on the dialog, so this.Close and FindName in the handler act on xGenWin.
            xBtnOk.Click += new RoutedEventHandler(xGenWin.UpdateOCPsettings_Click);
            //////////////////////////////////
            Grid xGenWindowContainer = new Grid();
            xGenWindowContainer.Margin = new Thickness(0, 0, 0, 0);
            xGenWindowContainer.Children.Add(xIstarLabel);
            xGenWindowContainer.Children.Add(xIstepLabel);
            xGenWindowContainer.Children.Add(xIstopLabel);
            xGenWindowContainer.Children.Add(xVthLabel);
            xGenWindowContainer.Children.Add(xTxtOcpStartContainer);
            xGenWindowContainer.Children.Add(xTxtOcpStepContainer);
            xGenWindowContainer.Children.Add(xTxtOcpStopContainer);
            xGenWindowContainer.Children.Add(xTxtVoltThContainer);
            xGenWindowContainer.Children.Add(xBtnCancel);
            xGenWindowContainer.Children.Add(xBtnOk);
            xGenWin.RegisterName(xBtnCancel.Name, xBtnCancel);
            xGenWin.RegisterName(xBtnOk.Name, xBtnOk);
            // All three children share one cell, so their placement comes from margins and
            // alignment alone, and later children draw over earlier ones.
            Grid xWindowFrame = new Grid();
            xWindowFrame.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cacac3"));      //Outter section of GUI: Lighter Gray
            xWindowFrame.Margin = new Thickness(0, 0, 0, 0);
            xWindowFrame.Children.Add(xGenWinTitle);
            xWindowFrame.Children.Add(xChanDefDisplayContainer);
            xWindowFrame.Children.Add(xGenWindowContainer);
            xGenWin.Content = xWindowFrame;
            // Values 1 to 4 place the dialog at Left 200, 600, 1000 or 1400, all at Top 100; any
            // other value leaves Top and Left unset.
            if (iButtonLeftSpacing == 1)
            {
                xGenWin.Top = 100; xGenWin.Left = 200;
            }
            else if (iButtonLeftSpacing == 2)
            {
                xGenWin.Top = 100; xGenWin.Left = 600;
            }
            else if (iButtonLeftSpacing == 3)
            {
                xGenWin.Top = 100; xGenWin.Left = 1000;
            }
            else if (iButtonLeftSpacing == 4)
            {
                xGenWin.Top = 100; xGenWin.Left = 1400;
            }
            // Modal: returns only after Cancel, or an Update that closes the dialog.
            xGenWin.ShowDialog();
        }

        public GenericWin()
        {
            // Without a NameScope set here, RegisterName on this window has nowhere to store the
            // dialog's control names.
            NameScope.SetNameScope(this, new NameScope());
        }

        // Enter is taken and moves to the next box
        public void TextBoxEnterPressed_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Other keys pass through, so normal typing is unaffected.
            if (e.Key != Key.Return) return;
            // Marking Enter as handled keeps it from reaching the TextBox; focus then moves to the
            // next element in tab order.
            e.Handled = true;
            (sender as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        public void xBtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Runs on the dialog instance, so only the dialog closes and ShowDialog in
            // QueryOCPsettings returns.
            this.Close();
        }

        // the module ("1".."4", "1A".."4B") of a pop-up's Update button
        private string UpdateModule(object sender, out int axis)
        {
            string module;
            // The dialog instance never had these fields set, so they are created here before
            // SendSettings or SaveSettings uses wrCommand; callers must run this first.
            wrCommand = new CommClass.procCommands();
            dmCmd = new DisplayClass.displayMethods();
            // QueryChannel receives the button's name, e.g. xOCPOk2A, and yields the axis and
            // module through its out parameters.
            dmCmd.QueryChannel((sender as Button).Name, out axis, out module);
            return module;
        }

        private string PopupText(string name)
        {
            // FindName searches this window's NameScope; a name never registered returns null, and
            // the Text access then throws.
            return ((TextBox)this.FindName(name)).Text;
        }

        // "" for a single module, "A" or "B" for the selected channel of a dual module
        private static string ChannelLetter(int axis)
        {
            // axis indexes both global arrays directly, so it must lie within their bounds.
            if (globalVar.iDisplayModule[axis] == 1) return "";
            // Any selection value other than 1 gives B, e.g. iChannelSelected[axis] equal to 2
            // yields "B".
            return (globalVar.iChannelSelected[axis] == 1) ? "A" : "B";
        }

        // over a bus: CHAN <module>, then "<command> <value>" for each box the pop-up queried
        private void SendSettings(string module, string[] commands, string[] boxes)
        {
            // Channel selection goes first so the commands that follow, which carry no module,
            // apply to this module.
            wrCommand.WriteData(0, "CHAN " + module + "\n");
            // commands and boxes are parallel and commands.Length governs, so boxes needs at least
            // as many entries; box text is sent as typed, e.g. OCP:STEP with box xTxtIstep2
            // holding 5.0 sends "OCP:STEP 5.0\n".
            for (int i = 0; i < commands.Length; i++)
                wrCommand.WriteData(0, commands[i] + " " + PopupText(boxes[i] + module) + "\n");
        }

        // a box's number as typed in the user's culture; else an Entry Error, and the pop-up stays open
        private bool PopupNumber(string name, out double dValue)
        {
            // NumberStyles.Float accepts surrounding spaces, a leading sign, the culture's decimal
            // separator and an exponent, but no thousands separators, so 1,000 fails in a culture
            // whose decimal separator is a point.
            if (double.TryParse(PopupText(name), NumberStyles.Float, CultureInfo.CurrentCulture, out dValue)) return true;
            // The warning names no box; SaveSettings stops at the first box that fails.
            MessageBox.Show("Enter a number in each box", "Entry Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }

        // in simulation: each box into the registry key its Query reads, with a decimal point as the Query reads it;
        // nothing is saved (false) while a box holds no number
        private bool SaveSettings(string section, string[] keys, string[] boxes, string module)
        {
            double dValue;
            // The first pass only validates, so one bad box leaves every key as it was instead of
            // saving a partial set.
            for (int i = 0; i < keys.Length; i++)
                if (!PopupNumber(boxes[i] + module, out dValue)) return false;
            // The second pass rereads each box and stores its text, after ConvertCommaToDecimal,
            // under the key at the same index; keys.Length governs both passes, so boxes needs at
            // least as many entries.
            for (int i = 0; i < keys.Length; i++)
                RegClass.registryCall.SaveSetting(section, keys[i], wrCommand.ConvertCommaToDecimal(PopupText(boxes[i] + module)));
            // True tells the Update handler it may close the dialog.
            return true;
        }

        public void UpdateOCPsettings_Click(object sender, RoutedEventArgs e)
        {
            int axis;
            string module = UpdateModule(sender, out axis);
            // These prefixes match the names given in QueryOCPsettings, and their order (start,
            // step, stop, threshold) matches the command and key arrays below.
            string[] boxes = { "xTxtIstar", "xTxtIstep", "xTxtIstop", "xTxtVoltTh" };

            // The bus path sends the text unchecked and always closes; the registry path returns
            // early when SaveSettings rejects a box, leaving the dialog open for correction.
            if (globalVar.iInterfaceBus > 0)
                SendSettings(module, new[] { "OCP:START", "OCP:STEP", "OCP:STOP", "VTH" }, boxes);
            else if (!SaveSettings("OcpSettings" + module, new[] { "OcpStart" + module, "OcpStep" + module, "OcpStop" + module, "OcpVth" + module }, boxes, module))
                return;

            // Closing the dialog ends ShowDialog in QueryOCPsettings.
            this.Close();
        }
    }
}
