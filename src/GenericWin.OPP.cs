/*
 * Shows a modal dialog where the user reads and edits one module's OPP settings: a start, step and
 * stop power and a voltage threshold. QueryOPPsettings gets the four current values either from
 * the instrument over the interface bus or, in simulation, from stored settings. It formats them
 * into text boxes on a newly built GenericWin and places that window according to the module's
 * slot. The controls are registered by module-suffixed names on the new window.
 * UpdateOPPsettings_Click then runs on that window, writes the values back over the bus or saves
 * them, and closes the dialog unless saving returns false.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using System.Management;

// Reference to GPIB National Instruments NI-488.2 Interface
using NationalInstruments;
// Reference DynamicDataDisplay.dll
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for GenericWin.xaml
    /// </summary>
    public partial class GenericWin : Window
    {
        // Define method for reading OPP settings
        public void QueryOPPsettings(string module)
        {
            // The helper is kept in this instance's field, not in the new dialog's. It is used
            // below for the channel lookup and for choosing each value's number format.
            dmCmd = new DisplayClass.displayMethods();

            // Declare string format
            string strFormat;

            // A fresh GenericWin becomes the dialog. Every handler below is bound to Win's
            // methods, not this instance's, so clicks and key presses run on the dialog, where the
            // controls are registered by name.
            GenericWin Win = new GenericWin();
            wrCommand = new CommClass.procCommands();

            // Define fiels for storing PSTAR, PSTEP, PSTOP, and VoltTh for each module
            string User_Pstar = "10";
            string User_Pstep = "5";
            string User_Pstop = "50";
            string User_VoltTh = "50";

            // Define channel parameter
            string module_chan;
            int Module_Slot;
            // Module_Slot is what later picks the dialog's screen position. The lookup must happen
            // before the layout code that uses it.
            dmCmd.QueryChannel(module, out Module_Slot, out module_chan);

            // over a bus
            if (globalVar.iInterfaceBus > 0)
            {
                // CHAN is written before the four queries so that they read the selected module's
                // values. Moving the queries ahead of it would read whatever channel was selected
                // before.
                wrCommand.WriteData(0, "CHAN " + module + "\n");
                // The replies are later parsed with the invariant culture. double.Parse accepts
                // trailing white space such as a newline by default, but a reply that is not a
                // number throws FormatException and the dialog never opens.
                User_Pstar = wrCommand.QueryData(0, "OPP:START?\n");
                User_Pstep = wrCommand.QueryData(0, "OPP:STEP?\n");
                User_Pstop = wrCommand.QueryData(0, "OPP:STOP?\n");
                User_VoltTh = wrCommand.QueryData(0, "VTH?\n");
            }
            // in simulation
            else
            {
                // Each module has its own section and keys. For module "2" the section is
                // OppSettings2 and the keys are OppStart2, OppStep2, OppStop2 and OppVth2. A
                // missing key yields "0.0", which parses and displays as zero.
                string Ssetting = "OppSettings" + module;
                string strKey = "OppStart" + module;
                User_Pstar = RegClass.registryCall.GetSetting(Ssetting, strKey, "0.0");

                strKey = "OppStep" + module;
                User_Pstep = RegClass.registryCall.GetSetting(Ssetting, strKey, "0.0");

                strKey = "OppStop" + module;
                User_Pstop = RegClass.registryCall.GetSetting(Ssetting, strKey, "0.0");

                strKey = "OppVth" + module;
                User_VoltTh = RegClass.registryCall.GetSetting(Ssetting, strKey, "0.0");
            }
            // WPF requires WindowStyle None when AllowsTransparency is true. Both are set here,
            // before ShowDialog, so the borderless window can open.
            Win.AllowsTransparency = true;
            Win.WindowStyle = WindowStyle.None;
            Win.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cacac3"));
            Win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Win.ResizeMode = ResizeMode.NoResize;
            Win.Width = 229;
            Win.Height = 235;
            // With no system title bar, this left-button handler on the dialog is the only move
            // handling set up here.
            Win.MouseLeftButtonDown += Win.ConfigWinMove;

            Label Title = new Label();
            Title.Name = "GenericWinTitle";
            // Only model series 4 puts the module number in the title. Every other series shows a
            // plain "OPP Settings".
            if (globalVar.iModelSeries == 4) Title.Content = "OPP Settings - Module " + module;
            else Title.Content = "OPP Settings";
            Title.HorizontalAlignment = HorizontalAlignment.Left;
            Title.VerticalAlignment = VerticalAlignment.Top;
            Title.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
            Title.Margin = new Thickness(0, 0, 0, 0);
            Title.Width = 235;
            Title.Height = 28;
            Title.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            Title.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            Title.FontWeight = System.Windows.FontWeights.Bold;


            // The rounded panel starts 33 px down, just below the 28 px title, and is 196 px tall.
            // That brings its bottom to 229, inside the 235 px window height.
            Rectangle LightGreyRect = new Rectangle();
            LightGreyRect.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b2b2af"));
            LightGreyRect.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b2b2af"));
            LightGreyRect.Margin = new Thickness(0, 33, 0, 0);
            LightGreyRect.StrokeThickness = 10;
            LightGreyRect.HorizontalAlignment = HorizontalAlignment.Center;
            LightGreyRect.VerticalAlignment = VerticalAlignment.Top;
            LightGreyRect.RadiusX = 5; LightGreyRect.RadiusY = 5;
            LightGreyRect.Height = 196;
            LightGreyRect.Width = 219;

            // Create OPP setting label
            Label Title_Pstar = new Label();
            Title_Pstar.Content = "PSTAR (W)";
            Title_Pstar.HorizontalAlignment = HorizontalAlignment.Left;
            Title_Pstar.VerticalAlignment = VerticalAlignment.Top;
            Title_Pstar.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            // Labels sit at left 14 with tops 40, 75, 110 and 145, a 35 px pitch. Each value
            // border is placed 2 px higher (38, 73, 108, 143) so the text lines up.
            Title_Pstar.Margin = new Thickness(14, 40, 0, 0);
            Title_Pstar.Width = 100;
            Title_Pstar.Height = 28;
            Title_Pstar.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            Title_Pstar.FontWeight = System.Windows.FontWeights.Bold;

            //Textbox for PSTAR
            TextBox TxtPstar = new TextBox();
            // The name carries the module as a suffix, e.g. xTxtPstar2 for module "2". Its prefix
            // matches the first entry of the boxes array in UpdateOPPsettings_Click.
            TxtPstar.Name = "xTxtPstar" + module;
            TxtPstar.HorizontalAlignment = HorizontalAlignment.Left;
            TxtPstar.VerticalAlignment = VerticalAlignment.Top;
            TxtPstar.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            TxtPstar.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            TxtPstar.Margin = new Thickness(0, 0, 0, 0);
            TxtPstar.Width = 100;
            TxtPstar.Height = 30;
            TxtPstar.TextWrapping = TextWrapping.NoWrap;
            // QueryNumberFormat picks a format string from the raw text. The text is then parsed
            // with the invariant culture, matching the instrument and stored values, and
            // re-rendered by ToString with that format under the current culture.
            dmCmd.QueryNumberFormat(User_Pstar, out strFormat);
            TxtPstar.Text = double.Parse(User_Pstar, CultureInfo.InvariantCulture).ToString(strFormat);
            TxtPstar.FontFamily = new System.Windows.Media.FontFamily("Arial");
            TxtPstar.FontSize = 20;
            TxtPstar.BorderThickness = new Thickness(0, 0, 0, 0);
            TxtPstar.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            TxtPstar.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            TxtPstar.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            // The Enter-key handler is attached to this box and to the other three value boxes.
            TxtPstar.PreviewKeyDown += new KeyEventHandler(Win.TextBoxEnterPressed_PreviewKeyDown);

            Border TxtPstarBorder = new Border();
            TxtPstarBorder.Padding = new Thickness(1, 1, 1, 1);
            TxtPstarBorder.CornerRadius = new System.Windows.CornerRadius(5, 5, 5, 5);
            TxtPstarBorder.BorderThickness = new Thickness(1, 1, 1, 1);
            TxtPstarBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            TxtPstarBorder.SnapsToDevicePixels = true;
            TxtPstarBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            // The border, not the text box, carries the position, since the box has a zero margin
            // and fills the border's inside. To move a field, change this margin.
            TxtPstarBorder.Margin = new Thickness(96, 38, 0, 0);
            TxtPstarBorder.Width = 100;
            TxtPstarBorder.Height = 33;
            TxtPstarBorder.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            TxtPstarBorder.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            // The text box is the border's only child. Because of this the border, not the box, is
            // added to the grid later, since an element can have only one parent.
            TxtPstarBorder.Child = TxtPstar;


            // Create OPP setting label, pstep
            Label Title_Pstep = new Label();
            Title_Pstep.Content = "PSTEP (W)";
            Title_Pstep.HorizontalAlignment = HorizontalAlignment.Left;
            Title_Pstep.VerticalAlignment = VerticalAlignment.Top;
            Title_Pstep.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            Title_Pstep.Margin = new Thickness(14, 75, 0, 0);
            Title_Pstep.Width = 100;
            Title_Pstep.Height = 28;
            Title_Pstep.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            Title_Pstep.FontWeight = System.Windows.FontWeights.Bold;

            //Textbox for PSTEP
            TextBox TxtPstep = new TextBox();
            // The step box follows the same pattern as the start box. Its prefix xTxtPstep is the
            // second entry of the boxes array.
            TxtPstep.Name = "xTxtPstep" + module;
            TxtPstep.HorizontalAlignment = HorizontalAlignment.Left;
            TxtPstep.VerticalAlignment = VerticalAlignment.Top;
            TxtPstep.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            TxtPstep.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            TxtPstep.Margin = new Thickness(0, 0, 0, 0);
            TxtPstep.Width = 100;
            TxtPstep.Height = 30;
            TxtPstep.TextWrapping = TextWrapping.NoWrap;
            dmCmd.QueryNumberFormat(User_Pstep, out strFormat);
            TxtPstep.Text = double.Parse(User_Pstep, CultureInfo.InvariantCulture).ToString(strFormat);
            TxtPstep.FontFamily = new System.Windows.Media.FontFamily("Arial");
            TxtPstep.FontSize = 20;
            TxtPstep.BorderThickness = new Thickness(0, 0, 0, 0);
            TxtPstep.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            TxtPstep.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            TxtPstep.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            TxtPstep.PreviewKeyDown += new KeyEventHandler(Win.TextBoxEnterPressed_PreviewKeyDown);

            Border TxtPstepBorder = new Border();
            TxtPstepBorder.Padding = new Thickness(1, 1, 1, 1);
            TxtPstepBorder.CornerRadius = new System.Windows.CornerRadius(5, 5, 5, 5);
            TxtPstepBorder.BorderThickness = new Thickness(1, 1, 1, 1);
            TxtPstepBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            TxtPstepBorder.SnapsToDevicePixels = true;
            TxtPstepBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            TxtPstepBorder.Margin = new Thickness(96, 73, 0, 0);
            TxtPstepBorder.Width = 100;
            TxtPstepBorder.Height = 33;
            TxtPstepBorder.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            TxtPstepBorder.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            TxtPstepBorder.Child = TxtPstep;


            // Create OPP setting label, pstop
            Label Title_Pstop = new Label();
            Title_Pstop.Content = "PSTOP (W)";
            Title_Pstop.HorizontalAlignment = HorizontalAlignment.Left;
            Title_Pstop.VerticalAlignment = VerticalAlignment.Top;
            Title_Pstop.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            Title_Pstop.Margin = new Thickness(14, 110, 0, 0);
            Title_Pstop.Width = 100;
            Title_Pstop.Height = 28;
            Title_Pstop.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            Title_Pstop.FontWeight = System.Windows.FontWeights.Bold;

            //Textbox for PSTOP
            TextBox TxtPstop = new TextBox();
            // The stop box's prefix, xTxtPstop, is the third entry of the boxes array in
            // UpdateOPPsettings_Click.
            TxtPstop.Name = "xTxtPstop" + module;
            TxtPstop.HorizontalAlignment = HorizontalAlignment.Left;
            TxtPstop.VerticalAlignment = VerticalAlignment.Top;
            TxtPstop.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            TxtPstop.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            TxtPstop.Margin = new Thickness(0, 0, 0, 0);
            TxtPstop.Width = 100;
            TxtPstop.Height = 30;
            TxtPstop.TextWrapping = TextWrapping.NoWrap;
            // Here the key handler is attached before the text is set. The order is harmless
            // because PreviewKeyDown fires only on keyboard input, not on assigning Text.
            TxtPstop.PreviewKeyDown += new KeyEventHandler(Win.TextBoxEnterPressed_PreviewKeyDown);
            dmCmd.QueryNumberFormat(User_Pstop, out strFormat);
            TxtPstop.Text = double.Parse(User_Pstop, CultureInfo.InvariantCulture).ToString(strFormat);
            TxtPstop.FontFamily = new System.Windows.Media.FontFamily("Arial");
            TxtPstop.FontSize = 20;
            TxtPstop.BorderThickness = new Thickness(0, 0, 0, 0);
            TxtPstop.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            TxtPstop.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            TxtPstop.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));

            Border TxtPstopBorder = new Border();
            TxtPstopBorder.Padding = new Thickness(1, 1, 1, 1);
            TxtPstopBorder.CornerRadius = new System.Windows.CornerRadius(5, 5, 5, 5);
            TxtPstopBorder.BorderThickness = new Thickness(1, 1, 1, 1);
            TxtPstopBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            TxtPstopBorder.SnapsToDevicePixels = true;
            TxtPstopBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            TxtPstopBorder.Margin = new Thickness(96, 108, 0, 0);
            TxtPstopBorder.Width = 100;
            TxtPstopBorder.Height = 33;
            TxtPstopBorder.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            TxtPstopBorder.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            TxtPstopBorder.Child = TxtPstop;


            // Create OPP setting label, volth
            Label Title_Volth = new Label();
            Title_Volth.Content = "VOLT TH";
            Title_Volth.HorizontalAlignment = HorizontalAlignment.Left;
            Title_Volth.VerticalAlignment = VerticalAlignment.Top;
            Title_Volth.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            Title_Volth.Margin = new Thickness(14, 145, 0, 0);
            Title_Volth.Width = 100;
            Title_Volth.Height = 28;
            Title_Volth.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            Title_Volth.FontWeight = System.Windows.FontWeights.Bold;

            //Textbox for VOLTH
            TextBox TxtVolth = new TextBox();
            // This prefix is xTxtVoltTh, with a capital T, which is the exact spelling in the
            // boxes array. It differs from the label and variable spelling, so keep the two in
            // step.
            TxtVolth.Name = "xTxtVoltTh" + module;
            TxtVolth.HorizontalAlignment = HorizontalAlignment.Left;
            TxtVolth.VerticalAlignment = VerticalAlignment.Top;
            TxtVolth.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            TxtVolth.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            TxtVolth.Margin = new Thickness(0, 0, 0, 0);
            TxtVolth.Width = 100;
            TxtVolth.Height = 30;
            TxtVolth.TextWrapping = TextWrapping.NoWrap;
            dmCmd.QueryNumberFormat(User_VoltTh, out strFormat);
            TxtVolth.Text = double.Parse(User_VoltTh, CultureInfo.InvariantCulture).ToString(strFormat);
            TxtVolth.FontFamily = new System.Windows.Media.FontFamily("Arial");
            TxtVolth.FontSize = 20;
            TxtVolth.BorderThickness = new Thickness(0, 0, 0, 0);
            TxtVolth.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            TxtVolth.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            TxtVolth.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            TxtVolth.PreviewKeyDown += new KeyEventHandler(Win.TextBoxEnterPressed_PreviewKeyDown);

            Border TxtVolthBorder = new Border();
            TxtVolthBorder.Padding = new Thickness(1, 1, 1, 1);
            TxtVolthBorder.CornerRadius = new System.Windows.CornerRadius(5, 5, 5, 5);
            TxtVolthBorder.BorderThickness = new Thickness(1, 1, 1, 1);
            TxtVolthBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            TxtVolthBorder.SnapsToDevicePixels = true;
            TxtVolthBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            TxtVolthBorder.Margin = new Thickness(96, 143, 0, 0);
            TxtVolthBorder.Width = 100;
            TxtVolthBorder.Height = 33;
            TxtVolthBorder.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            TxtVolthBorder.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            TxtVolthBorder.Child = TxtVolth;


            // Create cancel button and set the event handler
            Button btn_OppSettingsCancel = new Button();
            btn_OppSettingsCancel.Name = "xBtnCancel" + module;
            btn_OppSettingsCancel.FontWeight = System.Windows.FontWeights.Bold;
            btn_OppSettingsCancel.Content = "Cancel";
            btn_OppSettingsCancel.HorizontalAlignment = HorizontalAlignment.Left;
            btn_OppSettingsCancel.VerticalAlignment = VerticalAlignment.Top;
            btn_OppSettingsCancel.Width = 95;
            btn_OppSettingsCancel.Height = 30;
            btn_OppSettingsCancel.Margin = new Thickness(14, 192, 0, 00);
            // Cancel is bound to the dialog's own handler, so it acts on Win and not on the window
            // that opened it.
            btn_OppSettingsCancel.Click += new RoutedEventHandler(Win.xBtnCancel_Click);

            // Create Ok button and set the event handler
            Button btn_OppSettingsOk = new Button();
            // Assign the button a name
            btn_OppSettingsOk.Name = "xOPPOk" + module;
            // The Update button sits 106 px right of Cancel on the same 192 px row. Both are 95 px
            // wide, which leaves an 11 px gap.
            btn_OppSettingsOk.FontWeight = System.Windows.FontWeights.Bold;
            btn_OppSettingsOk.Content = "Update";
            btn_OppSettingsOk.HorizontalAlignment = HorizontalAlignment.Left;
            btn_OppSettingsOk.VerticalAlignment = VerticalAlignment.Top;
            btn_OppSettingsOk.Width = 95;
            btn_OppSettingsOk.Height = 30;
            btn_OppSettingsOk.Margin = new Thickness(120, 192, 0, 0);
            // The click runs UpdateOPPsettings_Click on Win. Its this.Close() therefore closes the
            // dialog, and ShowDialog below then returns.
            btn_OppSettingsOk.Click += new RoutedEventHandler(Win.UpdateOPPsettings_Click);
           

            // Create Grid for OPP setting fields
            Grid OPPSettingsGrid = new Grid();
            OPPSettingsGrid.Margin = new Thickness(0, 0, 0, 0);
            
            // Assign Associated Names
            Win.RegisterName(TxtPstar.Name, TxtPstar);
            // The names go into Win's name scope so they can be looked up there later. Registering
            // a name twice in one scope throws ArgumentException. Each call builds a new Win, so
            // repeated calls for the same module do not collide.
            Win.RegisterName(TxtPstep.Name, TxtPstep);
            Win.RegisterName(TxtPstop.Name, TxtPstop);
            Win.RegisterName(TxtVolth.Name, TxtVolth);
            Win.RegisterName(btn_OppSettingsCancel.Name, btn_OppSettingsCancel);
            Win.RegisterName(btn_OppSettingsOk.Name, btn_OppSettingsOk);

            // Add all widgets to grid
            OPPSettingsGrid.Children.Add(Title_Pstar);
            // Labels and borders have fixed sizes and margins in one Grid cell, so their order
            // here only decides drawing order.
            OPPSettingsGrid.Children.Add(Title_Pstep);
            OPPSettingsGrid.Children.Add(Title_Pstop);
            OPPSettingsGrid.Children.Add(Title_Volth);

            // The borders are added rather than the text boxes, because each box already has its
            // border as parent.
            OPPSettingsGrid.Children.Add(TxtPstarBorder);
            OPPSettingsGrid.Children.Add(TxtPstepBorder);
            OPPSettingsGrid.Children.Add(TxtPstopBorder);
            OPPSettingsGrid.Children.Add(TxtVolthBorder);

            OPPSettingsGrid.Children.Add(btn_OppSettingsCancel);
            OPPSettingsGrid.Children.Add(btn_OppSettingsOk);


            // Create Grid for OPP settings form
            Grid OPPForm = new Grid();
            // Later children draw on top. The title, then the rectangle, then the settings grid
            // keeps the fields above the grey panel.
            OPPForm.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cacac3"));
            OPPForm.Margin = new Thickness(0, 0, 0, 0);
            OPPForm.Children.Add(Title);
            OPPForm.Children.Add(LightGreyRect);
            OPPForm.Children.Add(OPPSettingsGrid);



            // The dialog's whole visual tree is set as its content in one step, after all controls
            // are built and registered.
            Win.Content = OPPForm;

            // Slots 1 to 4 map to Left 200, 600, 1000 and 1400, a 400 px step, all at Top 100. For
            // slot 3 the dialog opens at (1000, 100). Any other slot sets no position here.
            if (Module_Slot == 1)
            {
                Win.Top = 100;
                Win.Left = 200;
            }
            else if (Module_Slot == 2)
            {
                Win.Top = 100;
                Win.Left = 600;
            }
            else if (Module_Slot == 3)
            {
                Win.Top = 100;
                Win.Left = 1000;
            }
            else if (Module_Slot == 4)
            {
                Win.Top = 100;
                Win.Left = 1400;
            }

            // ShowDialog blocks until the dialog closes, so QueryOPPsettings returns only after
            // Cancel or a successful Update.
            Win.ShowDialog();
        }

        /// <summary>
        /// The handler runs on the dialog instance built by QueryOPPsettings, whose name scope
        /// holds the module-suffixed boxes.
        /// </summary>
        public void UpdateOPPsettings_Click(object sender, RoutedEventArgs e)
        {
            int axis;
            // UpdateModule returns the module string from the clicked button. It is appended to
            // section and key names below and passed to the send and save helpers.
            string module = UpdateModule(sender, out axis);
            // The prefixes pair by index with the bus commands and the storage keys below. Index 0
            // links xTxtPstar to OPP:START and OppStart, and index 3 links xTxtVoltTh to VTH and
            // OppVth.
            string[] boxes = { "xTxtPstar", "xTxtPstep", "xTxtPstop", "xTxtVoltTh" };

            // Over a bus, the values go to the instrument with the same command names the dialog
            // queried. In simulation they are saved under the same section and keys
            // QueryOPPsettings reads, and a false result returns early so the dialog stays open
            // for correction.
            if (globalVar.iInterfaceBus > 0)
                SendSettings(module, new[] { "OPP:START", "OPP:STEP", "OPP:STOP", "VTH" }, boxes);
            else if (!SaveSettings("OppSettings" + module, new[] { "OppStart" + module, "OppStep" + module, "OppStop" + module, "OppVth" + module }, boxes, module))
                return;

            // The dialog closes after sending, or after a successful save, which ends the
            // ShowDialog call in QueryOPPsettings.
            this.Close();
        }
    }
}
