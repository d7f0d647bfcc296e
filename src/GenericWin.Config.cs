/*
 * Builds a configuration dialog for one module in code and shows it modally. First it works out
 * which module number the settings belong to. On a daisy-chained series-4 bus it selects the
 * channel and asks the instrument which module answered; otherwise it uses the passed module. Next
 * it reads polarity, sense, load on/off, MPPT time and averaging, from the instrument when a bus
 * is in use or from saved registry settings when not. It then builds a new GenericWin whose radio
 * buttons and text boxes start from those values, and registers named controls on that window.
 * Mouse, key, Cancel and Update events go to that window's handlers. Finally it places the window
 * by module number and shows it. The method reads and writes the shared globalVar arrays, indexed
 * by the resolved module number, and replaces the dmCmd and wrCommand fields on each call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System;
using System.Globalization;
using CommClass;
using RegClass;
using DisplayClass;


namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for GenericWin.xaml
    /// </summary>
    public partial class GenericWin : Window
    {
      //The 'QueryConfigSettings' method displays the current configuration setting of load on/off, polarity, and sense
       public void QueryConfigSettings(string module)
       {
           

           // Starts at "1" and stays "1" when a bus is in use but the model series is not 4, so in
           // that case every call resolves to module 1 whatever module was passed.
           string mod_no = "1";
           // Sent after "CHAN <module>" has selected a channel; the reply names the module
           // location that answered, possibly with a letter suffix.
           string actual_mod_qry = "CHAN?\n";
           string actual_mod_char;
           // These defaults match the registry fallbacks further down, and they are what the
           // dialog shows for any value the bus path does not query.
           string sLoadPolar = "POS";
           string sSense = "ON";
           string load_on = "1.0";
           string load_off = "0.500";
           // Kept as "2000" on the bus path when the model is in the first exclusion list below,
           // so the MPPT box then shows this default rather than a value read from the module.
           string mppt_val = "2000";
           string avg_val = "1";
           // Overwritten by each QueryNumberFormat call, so every text box is formatted from its
           // own value, not from the previous one.
           string numFormat;
           int iModNo = 0;
           // These two flags set IsChecked on each pair of radio buttons: one button gets the flag
           // and its partner gets the negation.
           bool polarPos = true;
           bool senseOn = true;

           // Both helper fields are replaced with new instances on every call, so no state from an
           // earlier dialog carries over through them.
           dmCmd = new displayMethods();
           // Every control, name registration and event handler below belongs to this new window
           // instance, not to the window this method is called on.
           GenericWin gc_win = new GenericWin();

           // Must be assigned before the first WriteData or QueryData call below, which all go
           // through this field to address 0.
           wrCommand = new procCommands();

           //Get the associated module location
            if (globalVar.iInterfaceBus > 0)
            {
                //Module configuration on a daisy chained bus
                if (globalVar.iModelSeries == 4)
                {
                    //Set specific module - to determine load polarity/sense etc.
                    wrCommand.WriteData(0, "CHAN " + module + "\n");
                    //Get corresponding module location if on a daisy chained bus
                    mod_no = wrCommand.QueryData(0, actual_mod_qry);
                }

            }
            else
            {
                //singly addressed module
                mod_no = module;
            }

            // The unstripped reply is kept for the title, so a reply of "2A" shows as
            // "Configuration - Module 2A".
            actual_mod_char = mod_no;
            // Letter suffixes are removed so the value can be parsed: "2A" becomes "2" and then 2.
            // int.Parse accepts surrounding whitespace such as a trailing newline, but any other
            // character throws a FormatException.
            mod_no = mod_no.Replace("A", "");
            mod_no = mod_no.Replace("B", "");
            // iModNo indexes globalVar.sModelStr, iMeasOptSelected and iDisplayModule and picks
            // the window position, so it must lie within those arrays' bounds.
            iModNo = int.Parse(mod_no);

        //Define Grids
            Grid content_gd = new Grid();
            // frame_gd is the window's root and holds the title, the background rectangle and
            // content_gd, which holds all the inputs.
            Grid frame_gd = new Grid();

        //Define Buttons
            Button cancel_btn = new Button();
            Button ok_btn = new Button();

        //Declare labels
            Label config_ttl_content = new Label();
            Label load_on_txt = new Label();
            Label load_off_txt = new Label();
            Label mppt_txt = new Label();
            Label avg_txt = new Label();

        //Declare Textboxes
            System.Windows.Controls.TextBox load_on_tb = new System.Windows.Controls.TextBox();
            System.Windows.Controls.TextBox load_off_tb = new System.Windows.Controls.TextBox();
            System.Windows.Controls.TextBox mppt_tb = new System.Windows.Controls.TextBox();
            System.Windows.Controls.TextBox avg_tb = new System.Windows.Controls.TextBox();

        //Declare shapes
            Rectangle main_gen_rect = new Rectangle();

        //Declare Groups
            GroupBox sense_group = new GroupBox();
            GroupBox pol_group = new GroupBox();
            GroupBox meas_opt_group = new GroupBox();

        //Declare Radio Buttons
            RadioButton sense_on_btn, sense_auto_btn, polar_pos_btn, polar_neg_btn;
            RadioButton meas_one_btn, meas_two_btn;

        //Declare Borders
            Border load_on_border = new Border();
            Border load_off_border = new Border();
            Border mppt_border = new Border();
            Border avg_border = new Border();


            //Query load on,load off, mppt, and average values from the module
            if (globalVar.iInterfaceBus > 0)
            {

                // For series 4 these queries follow the "CHAN" selection above, so they read the
                // selected module; for other series no channel is selected first.
                sLoadPolar = wrCommand.QueryData(0, "POLAR?\n");
                sSense = wrCommand.QueryData(0, "SENS?\n");
                load_on = wrCommand.QueryData(0, "LDON?\n");
                load_off = wrCommand.QueryData(0, "LDOF?\n");

                // On the bus only a reply of exactly "1" counts as positive polarity; anything
                // else, including "POS", checks the -LOAD button.
                polarPos = (sLoadPolar == "1") ? true : false;
                // Sense is on for either "1" or "ON", so both numeric and word replies are
                // accepted.
                senseOn = ((sSense == "1") || (sSense == "ON")) ? true : false;

                if (globalVar.iModelSeries == 4)
                {
                    // Models in this list are not asked for MPPTIME, so mppt_val keeps its "2000"
                    // default for them.
                    if (!((globalVar.sModelStr[iModNo] == "41D3024") || (globalVar.sModelStr[iModNo] == "41D5012") || (globalVar.sModelStr[iModNo] == "41D5024") || (globalVar.sModelStr[iModNo] == "42L0860") ||
                        (globalVar.sModelStr[iModNo] == "42L0824") || (globalVar.sModelStr[iModNo] == "42L0803") || (globalVar.sModelStr[iModNo] == "41D3002") || (globalVar.sModelStr[iModNo] == "41D1020") ||
                        (globalVar.sModelStr[iModNo] == "42D5002") || (globalVar.sModelStr[iModNo] == "42D5003") || (globalVar.sModelStr[iModNo] == "42D5006")))
                    {
                        mppt_val = wrCommand.QueryData(0, "MPPTIME?\n");
                    }
                    // Models in this list are not asked for AVG, so avg_val keeps "1". The three
                    // 42L08xx models also appear in the MPPT list and so keep both defaults.
                    if (!((globalVar.sModelStr[iModNo] == "41L0630") || (globalVar.sModelStr[iModNo] == "41L0660") || (globalVar.sModelStr[iModNo] == "41L2512") || (globalVar.sModelStr[iModNo] == "41L5012") ||
                        (globalVar.sModelStr[iModNo] == "41L0615") || (globalVar.sModelStr[iModNo] == "42L0860") || (globalVar.sModelStr[iModNo] == "42L0824") || (globalVar.sModelStr[iModNo] == "42L0803")))
                    {
                        avg_val = wrCommand.QueryData(0, "AVG?\n");

                    }
                }

            }
            else
            {
                // Without a bus the registry key is built from the module argument as passed; for
                // example, module "3" reads key "ConfigModule3".
                string reg_config_load = "ConfigModule" + (module);
                load_on = RegClass.registryCall.GetSetting(reg_config_load, "LoadOn", "1.0");
                load_off = RegClass.registryCall.GetSetting(reg_config_load, "LoadOff", "0.500");
                mppt_val = RegClass.registryCall.GetSetting(reg_config_load, "MPPT", "2000");
                avg_val = RegClass.registryCall.GetSetting(reg_config_load, "AVERAGE", "1");

                // Registry polarity is stored as a word and compared to "POS", unlike the bus
                // path, which compares to "1".
                sLoadPolar = RegClass.registryCall.GetSetting(reg_config_load, "POLAR", "POS");
                sSense = RegClass.registryCall.GetSetting(reg_config_load, "SENSE", "ON");

                polarPos = (sLoadPolar == "POS") ? true : false;
                senseOn = ((sSense == "1") || (sSense == "ON")) ? true : false;
                

            }

            // This block runs on both paths, so the measurement option always comes from the
            // registry, even when the other values come from the instrument.
            string reg_config_load_meas;

            //Configures windows based on saved reg file varaibles - Uses actual module associated BayLocation
                reg_config_load_meas = "ConfigModule" + (module);
                // A stored value that is not an integer makes int.Parse throw; a missing value
                // falls back to "1". The result is written to the shared global array and read
                // again further down to choose the checked radio button.
                globalVar.iMeasOptSelected[iModNo] = int.Parse(RegClass.registryCall.GetSetting(reg_config_load_meas, "TwoChanMeasOpt", "1"));


        //Setup Main Window Rectangle
            gc_win.AllowsTransparency = true;
            gc_win.WindowStyle = WindowStyle.None;
            gc_win.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cacac3"));
            gc_win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            gc_win.ResizeMode = ResizeMode.NoResize;
            gc_win.Width = 229d;
            gc_win.Height = 408d;
            // The window has no title bar, so left-button presses anywhere on it are sent to this
            // window's ConfigWinMove handler.
            gc_win.MouseLeftButtonDown += new MouseButtonEventHandler(gc_win.ConfigWinMove);


        //Setup Window Title Rectangle
            config_ttl_content.Name = "GenericWinTitle";
            // Only series 4 shows the module in the title, using the raw reply kept in
            // actual_mod_char.
            if (globalVar.iModelSeries == 4)
            {
                config_ttl_content.Content = "Configuration - Module " + actual_mod_char;
            }
            else
            {
                config_ttl_content.Content = "Configuration";

            }
            config_ttl_content.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            config_ttl_content.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            config_ttl_content.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
            config_ttl_content.Margin = new Thickness(0, 0, 0, 0);
            config_ttl_content.Width = 235;
            config_ttl_content.Height = 28;
            config_ttl_content.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            config_ttl_content.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            config_ttl_content.FontWeight = System.Windows.FontWeights.Bold;

        //Setup main rectangle
            main_gen_rect.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b2b2af"));
            main_gen_rect.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b2b2af"));
            // The rectangle starts 33 units down so it sits just below the 28-unit-high title
            // label.
            main_gen_rect.Margin = new Thickness(0, 33, 0, 0);
            main_gen_rect.StrokeThickness = 10;
            main_gen_rect.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            main_gen_rect.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            main_gen_rect.RadiusX = 5d;
            main_gen_rect.RadiusY = 5d;
            main_gen_rect.Height = 370;
            main_gen_rect.Width = 219;

        //Setup SENSE group
            sense_group.FontWeight = System.Windows.FontWeights.Bold;
            sense_group.Header = "SENSE :";
            sense_group.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            sense_group.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            sense_group.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            sense_group.Height = 51;
            sense_group.Width = 200;
            // The top margins stack the sections vertically: sense at 36, polarity at 90, then the
            // rows at 149, 184, 220 and 255, and measurement options at 288.
            sense_group.Margin = new Thickness(0, 36, 0, 0);
          
            sense_on_btn = new RadioButton();
            // Only the ON button is named and registered; the AUTO state is simply its opposite,
            // because both buttons share one parent grid.
            sense_on_btn.Name = "rSenseOn" + module;
            sense_on_btn.IsChecked = senseOn;
            sense_on_btn.Content = "ON";
            sense_on_btn.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            sense_on_btn.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            sense_on_btn.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            sense_on_btn.Margin = new Thickness(22, 4, 0, 4);
            sense_on_btn.Height = 21;
            sense_on_btn.Width = 54;

            sense_auto_btn = new RadioButton();
            // Checked as the negation of senseOn so exactly one of the pair starts checked.
            sense_auto_btn.IsChecked = !senseOn;
            sense_auto_btn.Content = "AUTO";
            sense_auto_btn.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            sense_auto_btn.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            sense_auto_btn.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            sense_auto_btn.Margin = new Thickness(105, 4, 27, 4);
            sense_auto_btn.FontWeight = System.Windows.FontWeights.Bold;
            sense_auto_btn.Height = 21;
            sense_auto_btn.Width = 54;

            // Each group gets its own Grid because WPF treats radio buttons with the same parent
            // and no GroupName as one exclusive set, which keeps the sense, polarity and
            // measurement choices independent.
            sense_group.Content = new Grid();

            ((Grid)sense_group.Content).Children.Add(sense_on_btn);
            ((Grid)sense_group.Content).Children.Add(sense_auto_btn);

        //Setup POLARITY group
            pol_group.FontWeight = System.Windows.FontWeights.Bold;
            pol_group.Header = "POLARITY :";
            pol_group.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            pol_group.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            pol_group.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            pol_group.Height = 51;
            pol_group.Width = 200;
            pol_group.Margin = new Thickness(0, 90, 0, 0);

            polar_pos_btn = new RadioButton();
            // As with sense, only +LOAD is named; -LOAD is its complement within this group's
            // grid.
            polar_pos_btn.Name = "rPolarPos" + module;
            polar_pos_btn.IsChecked = polarPos;
            polar_pos_btn.Content = "+LOAD";
            polar_pos_btn.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            polar_pos_btn.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            polar_pos_btn.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            polar_pos_btn.Margin = new Thickness(22, 4, 0, 0);
            polar_pos_btn.Height = 21;
            polar_pos_btn.Width = 78;

            polar_neg_btn = new RadioButton();
            polar_neg_btn.IsChecked = !polarPos;
            polar_neg_btn.Content = "-LOAD";
            polar_neg_btn.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            polar_neg_btn.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            polar_neg_btn.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            polar_neg_btn.Margin = new Thickness(105, 4, 0, 0);
            polar_neg_btn.FontWeight = System.Windows.FontWeights.Bold;
            polar_neg_btn.Height = 21;
            polar_neg_btn.Width = 74;

            pol_group.Content = new Grid();

            ((Grid)pol_group.Content).Children.Add(polar_pos_btn);
            ((Grid)pol_group.Content).Children.Add(polar_neg_btn);


        //Setup LOAD ON textbox and label
            load_on_txt.Content = "LOAD ON (V)";
            load_on_txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            load_on_txt.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            load_on_txt.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            load_on_txt.Margin = new Thickness(14, 149, 0, 0);
            load_on_txt.Width = 90;
            load_on_txt.Height = 28;
            load_on_txt.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            load_on_txt.FontWeight = System.Windows.FontWeights.Bold;           

            // The module suffix makes the name unique for each module, and the RegisterName call
            // further down makes the box findable under this name on gc_win.
            load_on_tb.Name = "xTxtLoadOn" + module;
            load_on_tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            load_on_tb.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            load_on_tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            load_on_tb.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            load_on_tb.Margin = new Thickness(0, 0, 0, 0);
            load_on_tb.Width = 100;
            load_on_tb.Height = 30;
            load_on_tb.TextWrapping = System.Windows.TextWrapping.NoWrap;
            
            // Get number format.
            dmCmd.QueryNumberFormat(load_on, out numFormat);
            load_on_tb.Text = (double.Parse(load_on, CultureInfo.InvariantCulture).ToString(numFormat));
            load_on_tb.FontFamily = new System.Windows.Media.FontFamily("Arial");
            load_on_tb.FontSize = 20;
            load_on_tb.BorderThickness = new Thickness(0, 0, 0, 0);
            load_on_tb.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            load_on_tb.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            load_on_tb.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            // All four value boxes share one Enter-key preview handler on gc_win.
            load_on_tb.PreviewKeyDown += new KeyEventHandler(gc_win.TextBoxEnterPressed_PreviewKeyDown);

            load_on_border.Padding = new Thickness(1, 1, 1, 1);
            load_on_border.CornerRadius = new CornerRadius(5);
            load_on_border.BorderThickness = new Thickness(1, 1, 1, 1);
            load_on_border.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            load_on_border.SnapsToDevicePixels = true;
            load_on_border.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            // The border holds the text box and sits 2 units above its label's 149 offset so the
            // taller box lines up with the label's text.
            load_on_border.Margin = new Thickness(96, 147, 0, 0);
            load_on_border.Width = 100;
            load_on_border.Height = 33;
            load_on_border.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            load_on_border.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            load_on_border.Child = load_on_tb;


        //Setup LOAD OFF textbox and label
            load_off_txt.Content = "LOAD OFF (V)";
            load_off_txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            load_off_txt.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            load_off_txt.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            load_off_txt.Margin = new Thickness(14, 184, 0, 0);
            load_off_txt.Width = 90;
            load_off_txt.Height = 28;
            load_off_txt.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            load_off_txt.FontWeight = System.Windows.FontWeights.Bold;

            load_off_tb.Name = "xTxtLoadOff" + module;
            load_off_tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            load_off_tb.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            load_off_tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            load_off_tb.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            load_off_tb.Margin = new Thickness(0, 0, 0, 0);
            load_off_tb.Width = 100;
            load_off_tb.Height = 30;
            load_off_tb.TextWrapping = System.Windows.TextWrapping.NoWrap;
            
            // Get number format.
            dmCmd.QueryNumberFormat(load_off, out numFormat);
            // Formatted the same way as the load-on value, with numFormat recomputed from
            // load_off.
            load_off_tb.Text = (double.Parse(load_off, CultureInfo.InvariantCulture).ToString(numFormat));
            load_off_tb.FontFamily = new System.Windows.Media.FontFamily("Arial");
            load_off_tb.FontSize = 20;
            load_off_tb.BorderThickness = new Thickness(0, 0, 0, 0);
            load_off_tb.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            load_off_tb.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            load_off_tb.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            load_off_tb.PreviewKeyDown += new KeyEventHandler(gc_win.TextBoxEnterPressed_PreviewKeyDown);

            load_off_border.Padding = new Thickness(1, 1, 1, 1);
            load_off_border.CornerRadius = new CornerRadius(5);
            load_off_border.BorderThickness = new Thickness(1, 1, 1, 1);
            load_off_border.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            load_off_border.SnapsToDevicePixels = true;
            load_off_border.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            load_off_border.Margin = new Thickness(96, 182, 0, 0);
            load_off_border.Width = 100;
            load_off_border.Height = 33;
            load_off_border.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            load_off_border.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            load_off_border.Child = load_off_tb;

        //Setup MPPT textbox and label
            mppt_txt.Content = "MPPT (mSec)";
            mppt_txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            mppt_txt.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            mppt_txt.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            mppt_txt.Margin = new Thickness(14, 220, 0, 0);
            mppt_txt.Width = 90;
            mppt_txt.Height = 28;

            mppt_txt.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            mppt_txt.FontWeight = System.Windows.FontWeights.Bold;

            mppt_tb.Name = "xTxtMPPT" + module;
            mppt_tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            mppt_tb.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            mppt_tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            mppt_tb.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            mppt_tb.Margin = new Thickness(0, 0, 0, 0);
            mppt_tb.Width = 100;
            mppt_tb.Height = 30;
            mppt_tb.TextWrapping = System.Windows.TextWrapping.NoWrap;
            
            // Get number format.
            dmCmd.QueryNumberFormat(mppt_val, out numFormat);
            // mppt_val may be the "2000" default here when the model skipped the MPPTIME query.
            mppt_tb.Text = (double.Parse(mppt_val, CultureInfo.InvariantCulture).ToString(numFormat));

            mppt_tb.FontFamily = new System.Windows.Media.FontFamily("Arial");
            mppt_tb.FontSize = 20;
            mppt_tb.BorderThickness = new Thickness(0, 0, 0, 0);
            mppt_tb.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            mppt_tb.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            mppt_tb.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            mppt_tb.PreviewKeyDown += new KeyEventHandler(gc_win.TextBoxEnterPressed_PreviewKeyDown);

            mppt_border.Padding = new Thickness(1, 1, 1, 1);
            mppt_border.CornerRadius = new CornerRadius(5);
            mppt_border.BorderThickness = new Thickness(1, 1, 1, 1);
            mppt_border.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            mppt_border.SnapsToDevicePixels = true;
            mppt_border.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            mppt_border.Margin = new Thickness(96, 217, 0, 0);
            mppt_border.Width = 100;
            mppt_border.Height = 33;
            mppt_border.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            mppt_border.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            mppt_border.Child = mppt_tb;

        //Setup Average textbox and label
            avg_txt.Content = "AVERAGE";
            avg_txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            avg_txt.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            avg_txt.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            avg_txt.Margin = new Thickness(14, 255, 0, 0);
            avg_txt.Width = 90;
            avg_txt.Height = 28;
            avg_txt.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            avg_txt.FontWeight = System.Windows.FontWeights.Bold;

            avg_tb.Name = "xTxtAverage" + module;
            avg_tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            avg_tb.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            avg_tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            avg_tb.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            avg_tb.Margin = new Thickness(0, 0, 0, 0);
            avg_tb.Width = 100;
            avg_tb.Height = 30;
            avg_tb.TextWrapping = System.Windows.TextWrapping.NoWrap;
            
            // Get number format.
            dmCmd.QueryNumberFormat(avg_val, out numFormat);
            // avg_val may be the "1" default here when the model skipped the AVG query.
            avg_tb.Text = (double.Parse(avg_val, CultureInfo.InvariantCulture).ToString(numFormat));
            avg_tb.FontFamily = new System.Windows.Media.FontFamily("Arial");
            avg_tb.FontSize = 20;
            avg_tb.BorderThickness = new Thickness(0, 0, 0, 0);
            avg_tb.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            avg_tb.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            avg_tb.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            avg_tb.PreviewKeyDown += new KeyEventHandler(gc_win.TextBoxEnterPressed_PreviewKeyDown);

            avg_border.Padding = new Thickness(1, 1, 1, 1);
            avg_border.CornerRadius = new CornerRadius(5);
            avg_border.BorderThickness = new Thickness(1, 1, 1, 1);
            avg_border.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            avg_border.SnapsToDevicePixels = true;
            avg_border.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            avg_border.Margin = new Thickness(96, 252, 0, 0);
            avg_border.Width = 100;
            avg_border.Height = 33;
            avg_border.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            avg_border.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            avg_border.Child = avg_tb;

        //Setup Measurement Option group
            meas_opt_group.FontWeight = System.Windows.FontWeights.Bold;
            meas_opt_group.Header = "Meas. Option :";
            meas_opt_group.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            meas_opt_group.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            meas_opt_group.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            meas_opt_group.Height = 71;
            meas_opt_group.Width = 200;
            // The group sits below the averaging row; whether it is added to the window at all is
            // decided further down.
            meas_opt_group.Margin = new Thickness(0, 288, 0, 0);

            meas_one_btn = new RadioButton();
            meas_one_btn.Name = "xRbtnOneMeasOpt" + module;
            meas_one_btn.Content = "One Channel Active";
            meas_one_btn.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            meas_one_btn.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            meas_one_btn.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            meas_one_btn.Margin = new Thickness(22, 0, 0, 18);

            meas_one_btn.Height = 21;
            meas_one_btn.Width = 156;

            meas_two_btn = new RadioButton();
            meas_two_btn.Name = "xRbtnTwoMeasOpt" + module;
            meas_two_btn.Content = "Two Channels Active";
            meas_two_btn.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            meas_two_btn.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            meas_two_btn.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            meas_two_btn.Margin = new Thickness(22, 25, 10, 0);
            meas_two_btn.FontWeight = System.Windows.FontWeights.Bold;
            meas_two_btn.Height = 21;

            // Only a stored value of 2 selects two channels; any other value, including 0 or 3,
            // checks the one-channel button.
            if (globalVar.iMeasOptSelected[iModNo] == 2)
            {
                meas_one_btn.IsChecked = false;
                meas_two_btn.IsChecked = true;
            }
            else
            {
                meas_one_btn.IsChecked = true;
                meas_two_btn.IsChecked = false;
            }

            meas_opt_group.Content = new Grid();

            ((Grid)meas_opt_group.Content).Children.Add(meas_one_btn);
            ((Grid)meas_opt_group.Content).Children.Add(meas_two_btn);

       //Setup Cancel and OK buttons
            cancel_btn.Name = "xBtnCancel" + module;
            cancel_btn.FontWeight = System.Windows.FontWeights.Bold;
            cancel_btn.Content = "Cancel";
            cancel_btn.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            cancel_btn.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            cancel_btn.Width = 95;
            cancel_btn.Height = 30;
            cancel_btn.Margin = new Thickness(14, 368, 0, 0);
            // Cancel and Update both go to handlers on gc_win, which find the inputs through the
            // names registered below.
            cancel_btn.Click += new RoutedEventHandler(gc_win.xBtnCancel_Click);

            // Named "xConfigOk" but labeled "Update", and wired to UpdateConfigSettings_Click.
            ok_btn.Name = "xConfigOk" + module;
            ok_btn.FontWeight = System.Windows.FontWeights.Bold;
            ok_btn.Content = "Update";
            ok_btn.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            ok_btn.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            ok_btn.Width = 95;
            ok_btn.Height = 30;
            ok_btn.Margin = new Thickness(120, 368, 0, 0);
            ok_btn.Click += new RoutedEventHandler(gc_win.UpdateConfigSettings_Click);

        //Setup Grids
            content_gd.Margin = new Thickness(0, 0, 0, 0);

            // Controls created in code are not in the window's XAML name scope, so FindName on
            // gc_win finds them only after RegisterName. Because gc_win is new on each call, the
            // same names can be registered again for another dialog without clashing.
            gc_win.RegisterName(load_on_tb.Name, load_on_tb);
            gc_win.RegisterName(load_off_tb.Name, load_off_tb);
            gc_win.RegisterName(mppt_tb.Name, mppt_tb);
            gc_win.RegisterName(avg_tb.Name, avg_tb);
            gc_win.RegisterName(cancel_btn.Name, cancel_btn);
            gc_win.RegisterName(ok_btn.Name, ok_btn);
            gc_win.RegisterName(meas_one_btn.Name, meas_one_btn);
            gc_win.RegisterName(meas_two_btn.Name, meas_two_btn);

            // Only one button from each sense and polarity pair is registered; handlers can tell
            // the selection from that button alone, since its partner always holds the opposite
            // state.
            gc_win.RegisterName(sense_on_btn.Name, sense_on_btn);
            gc_win.RegisterName(polar_pos_btn.Name, polar_pos_btn);

            // Children are added in this order to content_gd, a single-cell grid, so each control
            // is placed only by its own margin and alignment.
            content_gd.Children.Add(sense_group);
            content_gd.Children.Add(pol_group);

            content_gd.Children.Add(load_on_txt);
            content_gd.Children.Add(load_on_border);        
            content_gd.Children.Add(load_off_txt);
            content_gd.Children.Add(load_off_border);
            content_gd.Children.Add(mppt_txt);
            content_gd.Children.Add(mppt_border);            
            content_gd.Children.Add(avg_txt);
            content_gd.Children.Add(avg_border);

            content_gd.Children.Add(cancel_btn);
            content_gd.Children.Add(ok_btn);

            // The measurement-option group appears only when a bus is in use and iDisplayModule
            // for this module is 2; otherwise the window is shortened to fit without it.
            if ((globalVar.iInterfaceBus > 0) && (globalVar.iDisplayModule[iModNo] == 2))
            {
                content_gd.Children.Add(meas_opt_group);
            }
            else
            {
                // Without the group the window drops from 408 to 339, the rectangle from 370 to
                // 300, and both buttons move up from 368 to 296, just below the averaging row.
                gc_win.Height = 339;
                main_gen_rect.Height = 300;

                cancel_btn.Margin = new Thickness(14, 296, 0, 0);
                ok_btn.Margin = new Thickness(120, 296, 0, 0);
            }


            // In a Grid, later children draw on top, so the title and rectangle go first and the
            // input grid lies over the rectangle.
            frame_gd.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cacac3"));
            frame_gd.Margin = new Thickness(0, 0, 0, 0);
            frame_gd.Children.Add(config_ttl_content);
            frame_gd.Children.Add(main_gen_rect);
            frame_gd.Children.Add(content_gd);
            gc_win.Content = frame_gd;

       //Setup Windows Location
            if (iModNo == 1)
            {
                gc_win.Top = 100;
                gc_win.Left = 200;
            }
            else if(iModNo == 2)
            {
                gc_win.Top = 100;
                gc_win.Left = 600;
            }
            else if(iModNo == 3)
            {
                gc_win.Top = 100;
                gc_win.Left = 1000;
            }
            else if(iModNo == 4)
            {
                gc_win.Top = 100;
                gc_win.Left = 1400;
            }

        //Display Configure Win
            gc_win.ShowDialog();


        }
    }
}
