/*
 * Builds and handles the chart-colour, log-grid, data-logging and command controls of the main
 * window, repeated for modules 1 to 4 and, for the grids, channel combos and colour combos, across
 * three control sets whose names start with "", "o" or "t". Most handlers build a control name and
 * look it up with FindName, taking the module number from QueryChannel, from the sender's own
 * name, or from ModuleOf. Colour combos act as menus: a choice restores defaults or opens a colour
 * dialog for the module's plotter, header, legends and trace pens, and the combo then returns to
 * its first entry. Logging and macro looping each run on a DispatcherTimer per module (per channel
 * for logs), whose Tick appends a CSV line to a path kept in shared globalVar arrays or resends a
 * macro file's commands. Commands that contain '?' are sent as queries and their answers shown;
 * all others are only written.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Markup;

using NationalInstruments.NI4882;
using Microsoft.Win32;
using Microsoft.Research.DynamicDataDisplay;


namespace WelsaLix
{
    public partial class MainTab : Window 
    {
        /// <summary>
        /// Colour combos of the one-module chart tab.
        /// </summary>
        /// 
        #region one-module chart tab: initializing the colour combo boxes

        private void oLoadAllComboColors()
        {
            try
            {
                // Fills the twelve colour combos of the one-module chart tab (a plain, an A and a
                // B combo for each of modules 1 to 4) with the same seven entries. Order and
                // spelling must match the strings ComboSelectColor_SelectionChanged compares;
                // "Color" at index 0 matches none of them and is the resting entry that handler
                // returns to after every choice.
                ocomboChartColor1.Items.Add("Color");
                ocomboChartColor1.Items.Add("Default");
                ocomboChartColor1.Items.Add("Custom Background");
                ocomboChartColor1.Items.Add("Custom Header");
                ocomboChartColor1.Items.Add("Custom Voltage Trace");
                ocomboChartColor1.Items.Add("Custom Current Trace");
                ocomboChartColor1.Items.Add("Custom Power Trace");

                ocomboChartColor1A.Items.Add("Color");
                ocomboChartColor1A.Items.Add("Default");
                ocomboChartColor1A.Items.Add("Custom Background");
                ocomboChartColor1A.Items.Add("Custom Header");
                ocomboChartColor1A.Items.Add("Custom Voltage Trace");
                ocomboChartColor1A.Items.Add("Custom Current Trace");
                ocomboChartColor1A.Items.Add("Custom Power Trace");

                ocomboChartColor1B.Items.Add("Color");
                ocomboChartColor1B.Items.Add("Default");
                ocomboChartColor1B.Items.Add("Custom Background");
                ocomboChartColor1B.Items.Add("Custom Header");
                ocomboChartColor1B.Items.Add("Custom Voltage Trace");
                ocomboChartColor1B.Items.Add("Custom Current Trace");
                ocomboChartColor1B.Items.Add("Custom Power Trace");

                ocomboChartColor2.Items.Add("Color");
                ocomboChartColor2.Items.Add("Default");
                ocomboChartColor2.Items.Add("Custom Background");
                ocomboChartColor2.Items.Add("Custom Header");
                ocomboChartColor2.Items.Add("Custom Voltage Trace");
                ocomboChartColor2.Items.Add("Custom Current Trace");
                ocomboChartColor2.Items.Add("Custom Power Trace");

                ocomboChartColor2A.Items.Add("Color");
                ocomboChartColor2A.Items.Add("Default");
                ocomboChartColor2A.Items.Add("Custom Background");
                ocomboChartColor2A.Items.Add("Custom Header");
                ocomboChartColor2A.Items.Add("Custom Voltage Trace");
                ocomboChartColor2A.Items.Add("Custom Current Trace");
                ocomboChartColor2A.Items.Add("Custom Power Trace");

                ocomboChartColor2B.Items.Add("Color");
                ocomboChartColor2B.Items.Add("Default");
                ocomboChartColor2B.Items.Add("Custom Background");
                ocomboChartColor2B.Items.Add("Custom Header");
                ocomboChartColor2B.Items.Add("Custom Voltage Trace");
                ocomboChartColor2B.Items.Add("Custom Current Trace");
                ocomboChartColor2B.Items.Add("Custom Power Trace");

                ocomboChartColor3.Items.Add("Color");
                ocomboChartColor3.Items.Add("Default");
                ocomboChartColor3.Items.Add("Custom Background");
                ocomboChartColor3.Items.Add("Custom Header");
                ocomboChartColor3.Items.Add("Custom Voltage Trace");
                ocomboChartColor3.Items.Add("Custom Current Trace");
                ocomboChartColor3.Items.Add("Custom Power Trace");

                ocomboChartColor3A.Items.Add("Color");
                ocomboChartColor3A.Items.Add("Default");
                ocomboChartColor3A.Items.Add("Custom Background");
                ocomboChartColor3A.Items.Add("Custom Header");
                ocomboChartColor3A.Items.Add("Custom Voltage Trace");
                ocomboChartColor3A.Items.Add("Custom Current Trace");
                ocomboChartColor3A.Items.Add("Custom Power Trace");

                ocomboChartColor3B.Items.Add("Color");
                ocomboChartColor3B.Items.Add("Default");
                ocomboChartColor3B.Items.Add("Custom Background");
                ocomboChartColor3B.Items.Add("Custom Header");
                ocomboChartColor3B.Items.Add("Custom Voltage Trace");
                ocomboChartColor3B.Items.Add("Custom Current Trace");
                ocomboChartColor3B.Items.Add("Custom Power Trace");

                ocomboChartColor4.Items.Add("Color");
                ocomboChartColor4.Items.Add("Default");
                ocomboChartColor4.Items.Add("Custom Background");
                ocomboChartColor4.Items.Add("Custom Header");
                ocomboChartColor4.Items.Add("Custom Voltage Trace");
                ocomboChartColor4.Items.Add("Custom Current Trace");
                ocomboChartColor4.Items.Add("Custom Power Trace");

                ocomboChartColor4A.Items.Add("Color");
                ocomboChartColor4A.Items.Add("Default");
                ocomboChartColor4A.Items.Add("Custom Background");
                ocomboChartColor4A.Items.Add("Custom Header");
                ocomboChartColor4A.Items.Add("Custom Voltage Trace");
                ocomboChartColor4A.Items.Add("Custom Current Trace");
                ocomboChartColor4A.Items.Add("Custom Power Trace");

                ocomboChartColor4B.Items.Add("Color");
                ocomboChartColor4B.Items.Add("Default");
                ocomboChartColor4B.Items.Add("Custom Background");
                ocomboChartColor4B.Items.Add("Custom Header");
                ocomboChartColor4B.Items.Add("Custom Voltage Trace");
                ocomboChartColor4B.Items.Add("Custom Current Trace");
                ocomboChartColor4B.Items.Add("Custom Power Trace");

                /// select the first item in all the combo boxes for the colors

                ocomboChartColor1.SelectedIndex = 0;
                // If ComboSelectColor_SelectionChanged is already attached, this first selection
                // raises it; "Color" triggers no colour change, so the combos start without
                // opening any dialog.
                ocomboChartColor1A.SelectedIndex = 0;
                ocomboChartColor1B.SelectedIndex = 0;

                ocomboChartColor2.SelectedIndex = 0;
                ocomboChartColor2A.SelectedIndex = 0;
                ocomboChartColor2B.SelectedIndex = 0;

                ocomboChartColor3.SelectedIndex = 0;
                ocomboChartColor3A.SelectedIndex = 0;
                ocomboChartColor3B.SelectedIndex = 0;

                ocomboChartColor4.SelectedIndex = 0;
                ocomboChartColor4A.SelectedIndex = 0;
                ocomboChartColor4B.SelectedIndex = 0;

            }
            catch (Exception ex)
            {
                // Any exception ends the filling at the combo that failed; the combos after it
                // keep no entries, and only the exception message is shown.
                MessageBox.Show(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Colour combos of the two-module chart tab.
        /// </summary>
        /// 
        #region two-module chart tab: initializing the colour combo boxes

        private void tLoadAllComboColors()
        {
            try
            {

                // The same seven entries, in the same order, for the twelve colour combos of the
                // two-module chart tab; their "t" prefix is what ChartPart reads back to find that
                // tab's plotter, header and legends.
                tcomboChartColor1.Items.Add("Color");
                tcomboChartColor1.Items.Add("Default");
                tcomboChartColor1.Items.Add("Custom Background");
                tcomboChartColor1.Items.Add("Custom Header");
                tcomboChartColor1.Items.Add("Custom Voltage Trace");
                tcomboChartColor1.Items.Add("Custom Current Trace");
                tcomboChartColor1.Items.Add("Custom Power Trace");

                tcomboChartColor1A.Items.Add("Color");
                tcomboChartColor1A.Items.Add("Default");
                tcomboChartColor1A.Items.Add("Custom Background");
                tcomboChartColor1A.Items.Add("Custom Header");
                tcomboChartColor1A.Items.Add("Custom Voltage Trace");
                tcomboChartColor1A.Items.Add("Custom Current Trace");
                tcomboChartColor1A.Items.Add("Custom Power Trace");

                tcomboChartColor1B.Items.Add("Color");
                tcomboChartColor1B.Items.Add("Default");
                tcomboChartColor1B.Items.Add("Custom Background");
                tcomboChartColor1B.Items.Add("Custom Header");
                tcomboChartColor1B.Items.Add("Custom Voltage Trace");
                tcomboChartColor1B.Items.Add("Custom Current Trace");
                tcomboChartColor1B.Items.Add("Custom Power Trace");

                tcomboChartColor2.Items.Add("Color");
                tcomboChartColor2.Items.Add("Default");
                tcomboChartColor2.Items.Add("Custom Background");
                tcomboChartColor2.Items.Add("Custom Header");
                tcomboChartColor2.Items.Add("Custom Voltage Trace");
                tcomboChartColor2.Items.Add("Custom Current Trace");
                tcomboChartColor2.Items.Add("Custom Power Trace");

                tcomboChartColor2A.Items.Add("Color");
                tcomboChartColor2A.Items.Add("Default");
                tcomboChartColor2A.Items.Add("Custom Background");
                tcomboChartColor2A.Items.Add("Custom Header");
                tcomboChartColor2A.Items.Add("Custom Voltage Trace");
                tcomboChartColor2A.Items.Add("Custom Current Trace");
                tcomboChartColor2A.Items.Add("Custom Power Trace");

                tcomboChartColor2B.Items.Add("Color");
                tcomboChartColor2B.Items.Add("Default");
                tcomboChartColor2B.Items.Add("Custom Background");
                tcomboChartColor2B.Items.Add("Custom Header");
                tcomboChartColor2B.Items.Add("Custom Voltage Trace");
                tcomboChartColor2B.Items.Add("Custom Current Trace");
                tcomboChartColor2B.Items.Add("Custom Power Trace");

                tcomboChartColor3.Items.Add("Color");
                tcomboChartColor3.Items.Add("Default");
                tcomboChartColor3.Items.Add("Custom Background");
                tcomboChartColor3.Items.Add("Custom Header");
                tcomboChartColor3.Items.Add("Custom Voltage Trace");
                tcomboChartColor3.Items.Add("Custom Current Trace");
                tcomboChartColor3.Items.Add("Custom Power Trace");

                tcomboChartColor3A.Items.Add("Color");
                tcomboChartColor3A.Items.Add("Default");
                tcomboChartColor3A.Items.Add("Custom Background");
                tcomboChartColor3A.Items.Add("Custom Header");
                tcomboChartColor3A.Items.Add("Custom Voltage Trace");
                tcomboChartColor3A.Items.Add("Custom Current Trace");
                tcomboChartColor3A.Items.Add("Custom Power Trace");

                tcomboChartColor3B.Items.Add("Color");
                tcomboChartColor3B.Items.Add("Default");
                tcomboChartColor3B.Items.Add("Custom Background");
                tcomboChartColor3B.Items.Add("Custom Header");
                tcomboChartColor3B.Items.Add("Custom Voltage Trace");
                tcomboChartColor3B.Items.Add("Custom Current Trace");
                tcomboChartColor3B.Items.Add("Custom Power Trace");

                tcomboChartColor4.Items.Add("Color");
                tcomboChartColor4.Items.Add("Default");
                tcomboChartColor4.Items.Add("Custom Background");
                tcomboChartColor4.Items.Add("Custom Header");
                tcomboChartColor4.Items.Add("Custom Voltage Trace");
                tcomboChartColor4.Items.Add("Custom Current Trace");
                tcomboChartColor4.Items.Add("Custom Power Trace");

                tcomboChartColor4A.Items.Add("Color");
                tcomboChartColor4A.Items.Add("Default");
                tcomboChartColor4A.Items.Add("Custom Background");
                tcomboChartColor4A.Items.Add("Custom Header");
                tcomboChartColor4A.Items.Add("Custom Voltage Trace");
                tcomboChartColor4A.Items.Add("Custom Current Trace");
                tcomboChartColor4A.Items.Add("Custom Power Trace");

                tcomboChartColor4B.Items.Add("Color");
                tcomboChartColor4B.Items.Add("Default");
                tcomboChartColor4B.Items.Add("Custom Background");
                tcomboChartColor4B.Items.Add("Custom Header");
                tcomboChartColor4B.Items.Add("Custom Voltage Trace");
                tcomboChartColor4B.Items.Add("Custom Current Trace");
                tcomboChartColor4B.Items.Add("Custom Power Trace");

                /// select the first item in all the combo boxes for the colors

                tcomboChartColor1.SelectedIndex = 0;
                // Index 0 ("Color") is the neutral entry, so starting every combo there performs
                // no colour change.
                tcomboChartColor1A.SelectedIndex = 0;
                tcomboChartColor1B.SelectedIndex = 0;

                tcomboChartColor2.SelectedIndex = 0;
                tcomboChartColor2A.SelectedIndex = 0;
                tcomboChartColor2B.SelectedIndex = 0;

                tcomboChartColor3.SelectedIndex = 0;
                tcomboChartColor3A.SelectedIndex = 0;
                tcomboChartColor3B.SelectedIndex = 0;

                tcomboChartColor4.SelectedIndex = 0;
                tcomboChartColor4A.SelectedIndex = 0;
                tcomboChartColor4B.SelectedIndex = 0;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Left empty: commands are sent only by WriteReadCommands_Click or by Enter, and both read
        /// the combo's Text at that moment.
        /// </summary>
        private void comboCmdLine_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void ComboToggleChan_DropDownClosed(object sender, EventArgs e)
        {
            string sSens;
            int ichan;

            // The sender is one of the comboToggleChan combos from any of the three sets; its name
            // is what QueryChannel reads to find the module.
            string sourceName = (sender as ComboBox).Name; // getting the name of the calling combo box

            ComboBox updateCombo = (ComboBox)this.FindName(sourceName); // locating the combo box in this changing the control of that combo box

            // dmCmd is replaced with a new displayMethods on every close; only the module number
            // in ichan is used, and the second output is ignored. The branches handle modules 1 to
            // 4; any other value changes nothing.
            dmCmd = new DisplayClass.displayMethods();
            dmCmd.QueryChannel(sourceName, out ichan, out sSens);   // querying the channel  this is used to get the channel the combo box controls

            // Each module branch acts only when globalVar.iDisplayModule for that module is 2; for
            // any other value, closing the dropdown leaves the grids as they are.
            if (ichan == 1)
            {
                if (globalVar.iDisplayModule[ichan] == 2)
                {
                    // Index 0 (entry "1A") shows the A log grid and hides the B grid on all three
                    // sets, so the plain, "o" and "t" tabs stay in step whichever tab's combo was
                    // used.
                    if (updateCombo.SelectedIndex == 0)
                    {
                        dataLogGridD1B.Visibility = System.Windows.Visibility.Hidden;
                        dataLogGridD1A.Visibility = System.Windows.Visibility.Visible;
                        // The A combos are set to their own entry so the combo on the grid now
                        // shown names the channel it displays. These assignments do not raise
                        // DropDownClosed, so this handler is not re-entered by them.
                        comboToggleChan1A.SelectedIndex = 0;

                        odataLogGridD1B.Visibility = System.Windows.Visibility.Hidden;
                        odataLogGridD1A.Visibility = System.Windows.Visibility.Visible;
                        ocomboToggleChan1A.SelectedIndex = 0;

                        tdataLogGridD1B.Visibility = System.Windows.Visibility.Hidden;
                        tdataLogGridD1A.Visibility = System.Windows.Visibility.Visible;
                        tcomboToggleChan1A.SelectedIndex = 0;

                    }
                    else
                    {
                        // Example: picking "1B" (index 1) in ocomboToggleChan1A hides
                        // dataLogGridD1A, odataLogGridD1A and tdataLogGridD1A, shows the three D1B
                        // grids, and sets all three 1B combos to "1B".
                        dataLogGridD1A.Visibility = System.Windows.Visibility.Hidden;
                        dataLogGridD1B.Visibility = System.Windows.Visibility.Visible;
                        comboToggleChan1B.SelectedIndex = 1;

                        odataLogGridD1A.Visibility = System.Windows.Visibility.Hidden;
                        odataLogGridD1B.Visibility = System.Windows.Visibility.Visible;
                        ocomboToggleChan1B.SelectedIndex = 1;

                        tdataLogGridD1A.Visibility = System.Windows.Visibility.Hidden;
                        tdataLogGridD1B.Visibility = System.Windows.Visibility.Visible;
                        tcomboToggleChan1B.SelectedIndex = 1;

                    }

                }
            }
            else if (ichan == 2)
            {
                // Modules 2, 3 and 4 repeat the module-1 logic with their own D2, D3 and D4 grids
                // and their 2A/2B, 3A/3B and 4A/4B combos.
                if (globalVar.iDisplayModule[ichan] == 2)
                {
                    if (updateCombo.SelectedIndex == 0)
                    {
                        dataLogGridD2B.Visibility = System.Windows.Visibility.Hidden;
                        dataLogGridD2A.Visibility = System.Windows.Visibility.Visible;
                        comboToggleChan2A.SelectedIndex = 0;

                        odataLogGridD2B.Visibility = System.Windows.Visibility.Hidden;
                        odataLogGridD2A.Visibility = System.Windows.Visibility.Visible;
                        ocomboToggleChan2A.SelectedIndex = 0;

                        tdataLogGridD2B.Visibility = System.Windows.Visibility.Hidden;
                        tdataLogGridD2A.Visibility = System.Windows.Visibility.Visible;
                        tcomboToggleChan2A.SelectedIndex = 0;

                    }
                    else
                    {
                        dataLogGridD2A.Visibility = System.Windows.Visibility.Hidden;
                        dataLogGridD2B.Visibility = System.Windows.Visibility.Visible;
                        comboToggleChan2B.SelectedIndex = 1;

                        odataLogGridD2A.Visibility = System.Windows.Visibility.Hidden;
                        odataLogGridD2B.Visibility = System.Windows.Visibility.Visible;
                        ocomboToggleChan2B.SelectedIndex = 1;

                        tdataLogGridD2A.Visibility = System.Windows.Visibility.Hidden;
                        tdataLogGridD2B.Visibility = System.Windows.Visibility.Visible;
                        tcomboToggleChan2B.SelectedIndex = 1;

                    }

                }
            }
            else if (ichan == 3)
            {
                if (globalVar.iDisplayModule[ichan] == 2)
                {
                    if (updateCombo.SelectedIndex == 0)
                    {
                        dataLogGridD3B.Visibility = System.Windows.Visibility.Hidden;
                        dataLogGridD3A.Visibility = System.Windows.Visibility.Visible;
                        comboToggleChan3A.SelectedIndex = 0;

                        odataLogGridD3B.Visibility = System.Windows.Visibility.Hidden;
                        odataLogGridD3A.Visibility = System.Windows.Visibility.Visible;
                        ocomboToggleChan3A.SelectedIndex = 0;

                        tdataLogGridD3B.Visibility = System.Windows.Visibility.Hidden;
                        tdataLogGridD3A.Visibility = System.Windows.Visibility.Visible;
                        tcomboToggleChan3A.SelectedIndex = 0;

                    }
                    else
                    {
                        dataLogGridD3A.Visibility = System.Windows.Visibility.Hidden;
                        dataLogGridD3B.Visibility = System.Windows.Visibility.Visible;
                        comboToggleChan3B.SelectedIndex = 1;

                        odataLogGridD3A.Visibility = System.Windows.Visibility.Hidden;
                        odataLogGridD3B.Visibility = System.Windows.Visibility.Visible;
                        ocomboToggleChan3B.SelectedIndex = 1;

                        tdataLogGridD3A.Visibility = System.Windows.Visibility.Hidden;
                        tdataLogGridD3B.Visibility = System.Windows.Visibility.Visible;
                        tcomboToggleChan3B.SelectedIndex = 1;

                    }

                }
            }
            else if (ichan == 4)
            {
                if (globalVar.iDisplayModule[ichan] == 2)
                {
                    if (updateCombo.SelectedIndex == 0)
                    {
                        dataLogGridD4B.Visibility = System.Windows.Visibility.Hidden;
                        dataLogGridD4A.Visibility = System.Windows.Visibility.Visible;
                        comboToggleChan4A.SelectedIndex = 0;

                        odataLogGridD4B.Visibility = System.Windows.Visibility.Hidden;
                        odataLogGridD4A.Visibility = System.Windows.Visibility.Visible;
                        ocomboToggleChan4A.SelectedIndex = 0;

                        tdataLogGridD4B.Visibility = System.Windows.Visibility.Hidden;
                        tdataLogGridD4A.Visibility = System.Windows.Visibility.Visible;
                        tcomboToggleChan4A.SelectedIndex = 0;

                    }
                    else
                    {
                        dataLogGridD4A.Visibility = System.Windows.Visibility.Hidden;
                        dataLogGridD4B.Visibility = System.Windows.Visibility.Visible;
                        comboToggleChan4B.SelectedIndex = 1;

                        odataLogGridD4A.Visibility = System.Windows.Visibility.Hidden;
                        odataLogGridD4B.Visibility = System.Windows.Visibility.Visible;
                        ocomboToggleChan4B.SelectedIndex = 1;

                        tdataLogGridD4A.Visibility = System.Windows.Visibility.Hidden;
                        tdataLogGridD4B.Visibility = System.Windows.Visibility.Visible;
                        tcomboToggleChan4B.SelectedIndex = 1;

                    }

                }

            }
        }

        private void ComboSelectColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string sSens;
            int ichan;

            string sourceName = (sender as ComboBox).Name; // getting the name of the calling combo box

            ComboBox updateCombo = (ComboBox)this.FindName(sourceName); // locating the combo box in this changing the control of that combo box

            // dmCmd has to be assigned before any colour helper runs, because ChartModule calls
            // QueryChannel on this field rather than creating its own instance.
            dmCmd = new DisplayClass.displayMethods();
            dmCmd.QueryChannel(sourceName, out ichan, out sSens);   // querying the channel  this is used to get the channel the combo box controls



            // Each entry maps to one helper, and every helper takes the combo's name so it can
            // find the matching tab and module; "Color" matches no branch. Example: picking
            // "Custom Header" in tcomboChartColor2 calls HeaderColorOptions("tcomboChartColor2"),
            // which opens the colour dialog and recolours the "t" tab's header title for the
            // module QueryChannel reports.
            if (updateCombo.SelectedValue.ToString() == "Default")
                DefaultColor(sourceName);
            else if (updateCombo.SelectedItem.ToString() == "Custom Background")
                BGColorOptions(sourceName);
            else if (updateCombo.SelectedItem.ToString() == "Custom Header")
                HeaderColorOptions(sourceName);
            else if (updateCombo.SelectedItem.ToString() == "Custom Voltage Trace")
                VTColorOptions(sourceName);
            else if (updateCombo.SelectedItem.ToString() == "Custom Current Trace")
                CTColorOptions(sourceName);
            else if (updateCombo.SelectedItem.ToString() == "Custom Power Trace")
                PTColorOptions(sourceName);

            // Setting index 0 raises SelectionChanged once more. That pass finds "Color", calls no
            // helper, and sets index 0 again, which is no change and raises no further event. The
            // reset also lets the same entry be chosen again next time.
            updateCombo.SelectedIndex = 0; // reset the selection of this combo.
        }

        #region initializing the channel combo boxes of every chart tab and the colour combo boxes of the four-module chart tab

        // channel choice of the chart log grids of a dual module: index 0 = channel A, 1 = channel B
        private void LoadAllComboChans()
        {
            try
            {
                // Covers 24 combos: three sets ("", "o", "t") times modules 1 to 4 times channels
                // A and B. Example: ocomboToggleChan3B receives "3A" and "3B" and starts on index
                // 1. ComboToggleChan_DropDownClosed relies on this order: index 0 means the A
                // grid, and any other index means the B grid.
                foreach (string sSet in new[] { "", "o", "t" })
                    for (int i = 1; i < 5; i++)
                        foreach (string ch in new[] { "A", "B" })
                        {
                            ComboBox chanCombo = (ComboBox)this.FindName(sSet + "comboToggleChan" + i + ch);
                            chanCombo.Items.Add(i + "A");
                            chanCombo.Items.Add(i + "B");
                            chanCombo.SelectedIndex = (ch == "A") ? 0 : 1;
                        }
            }
            catch (Exception ex)
            {
                // A failed lookup or cast stops the loops at that combo; the combos after it stay
                // empty and only the message is shown.
                MessageBox.Show(ex.Message);
            }
        }

        private void LoadAllComboColors()
        {
            try
            {
                // Builds the twelve names from comboChartColor1, comboChartColor1A and
                // comboChartColor1B up to comboChartColor4B for the unprefixed chart tab. Each
                // combo gets the seven entries in the same order as oLoadAllComboColors and
                // tLoadAllComboColors, so the shared selection handler works on all three tabs.
                for (int i = 1; i < 5; i++)
                    foreach (string ch in new[] { "", "A", "B" })
                    {
                        ComboBox colorCombo = (ComboBox)this.FindName("comboChartColor" + i + ch);
                        foreach (string sItem in new[] { "Color", "Default", "Custom Background", "Custom Header", "Custom Voltage Trace", "Custom Current Trace", "Custom Power Trace" })
                            colorCombo.Items.Add(sItem);
                        colorCombo.SelectedIndex = 0;
                    }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region chart colours
        // the chart part of the module a colour combo belongs to: ("ocomboChartColor1A", "plotter") -> oplotter1
        private Control ChartPart(string comboName, string sPart)
        {
            // The text before "comboChartColor" is the set prefix ("", "o" or "t"), and the part
            // name and module number follow it. A name without "comboChartColor" makes IndexOf
            // return -1, and Substring then throws.
            return (Control)this.FindName(comboName.Substring(0, comboName.IndexOf("comboChartColor")) + sPart + ChartModule(comboName));
        }

        private int ChartModule(string comboName)
        {
            int ichan;
            string sSens;
            // Uses the dmCmd field as it currently stands, so the caller must have assigned it
            // first. The sensor output is discarded.
            dmCmd.QueryChannel(comboName, out ichan, out sSens);
            return ichan;
        }

        private bool PickColor(out Color color)
        {
            // The out parameter needs a value on every path; callers read it only when true is
            // returned.
            color = Colors.Black;
            // The Windows Forms dialog gives a System.Drawing.Color. Its alpha, red, green and
            // blue bytes are copied into a WPF Color, and the using block disposes the dialog on
            // both return paths.
            using (System.Windows.Forms.ColorDialog dlg = new System.Windows.Forms.ColorDialog())
            {
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return false;
                color = Color.FromArgb(dlg.Color.A, dlg.Color.R, dlg.Color.G, dlg.Color.B);
                return true;
            }
        }

        private void SetTraceColor(LineGraph trace, Color color)
        {
            // A new pen of width 2 replaces the whole LinePen each time, so no earlier pen setting
            // carries over.
            trace.LinePen = new Pen(new SolidColorBrush(color), 2);
        }

        private void DefaultColor(string comboName)
        {
            int ichan = ChartModule(comboName);
            // ClearValue removes the locally set brush, so the plotter background and the four
            // text colours fall back to whatever style or inherited value applies. This undoes
            // BGColorOptions, HeaderColorOptions and the legend colours set by TraceColorOptions.
            ChartPart(comboName, "plotter").ClearValue(Control.BackgroundProperty);
            foreach (string sPart in new[] { "headerTitle", "voltageLegend", "currentLegend", "powerLegend" })
                ChartPart(comboName, sPart).ClearValue(Control.ForegroundProperty);
            // The trace arrays are indexed by module number, the same number ChartPart appends to
            // the part names.
            SetTraceColor(voltGraph[ichan], Colors.Cyan);
            SetTraceColor(currGraph[ichan], Colors.Magenta);
            SetTraceColor(powerGraph[ichan], Colors.Yellow);
        }

        private void BGColorOptions(string comboName)
        {
            Color color;
            // The background changes only when the dialog is confirmed; cancelling leaves the
            // current brush in place.
            if (PickColor(out color)) ChartPart(comboName, "plotter").Background = new SolidColorBrush(color);
        }

        private void HeaderColorOptions(string comboName)
        {
            Color color;
            if (PickColor(out color)) ChartPart(comboName, "headerTitle").Foreground = new SolidColorBrush(color);
        }

        private void VTColorOptions(string comboName)
        {
            TraceColorOptions(comboName, "voltageLegend", voltGraph);
        }

        private void CTColorOptions(string comboName)
        {
            TraceColorOptions(comboName, "currentLegend", currGraph);
        }

        private void PTColorOptions(string comboName)
        {
            TraceColorOptions(comboName, "powerLegend", powerGraph);
        }

        private void TraceColorOptions(string comboName, string sLegend, LineGraph[] traces)
        {
            Color color;
            if (!PickColor(out color)) return;
            // The legend text and its trace get the same colour, so the legend keeps matching its
            // line; cancelling the dialog changes neither.
            ChartPart(comboName, sLegend).Foreground = new SolidColorBrush(color);
            SetTraceColor(traces[ChartModule(comboName)], color);
        }
        #endregion

        #region data logging
        // sender "ochkLogDataFile1A" -> set "o", key "1A", module 1, channel "A"
        private void LogTarget(object sender, string sBase, out string sSet, out string sKey, out int ichan, out string ch)
        {
            // The part before sBase is the set prefix and the part after it is the key. The key's
            // first character must be the module digit, and the rest, possibly empty, is the
            // channel. Example: "chkLogDataFile3" gives key "3", module 3 and channel "", which
            // selects the single-channel timer and arrays. A non-digit first character makes
            // int.Parse throw.
            string sName = ((FrameworkElement)sender).Name;
            sSet = sName.Substring(0, sName.IndexOf(sBase));
            sKey = sName.Substring(sSet.Length + sBase.Length);
            ichan = int.Parse(sKey.Substring(0, 1));
            ch = sKey.Substring(1);
        }

        private DispatcherTimer LogTimer(int ichan, string ch)
        {
            // Index 0 holds null so a module number from 1 to 4 indexes straight in. Any channel
            // other than "A" or "B" falls through to the single-channel timers.
            if (ch == "A") return new[] { null, logToFile1A, logToFile2A, logToFile3A, logToFile4A }[ichan];
            if (ch == "B") return new[] { null, logToFile1B, logToFile2B, logToFile3B, logToFile4B }[ichan];
            return new[] { null, logToFile1, logToFile2, logToFile3, logToFile4 }[ichan];
        }

        private string[] LogPaths(string ch)
        {
            // Returns the globalVar array itself, so UseLogFile's writes through it change the
            // shared path list that LogLine reads.
            return (ch == "A") ? globalVar.sPathFileNameA : (ch == "B") ? globalVar.sPathFileNameB : globalVar.sPathFileName;
        }

        private bool[] LogFilesCreated(string ch)
        {
            // The same shared-array rule applies here: setting an element changes the flag LogLine
            // checks before writing a header.
            return (ch == "A") ? globalVar.bFileNameCreatedA : (ch == "B") ? globalVar.bFileNameCreatedB : globalVar.bFileNameCreated;
        }

        // start or stop logging a channel at the interval (seconds) typed beside it
        private void logDataToFile_Click(object sender, RoutedEventArgs e)
        {
            string sSet, sKey, ch;
            int ichan;
            CheckBox logCheck = (CheckBox)sender;
            LogTarget(sender, "chkLogDataFile", out sSet, out sKey, out ichan, out ch);
            DispatcherTimer logTimer = LogTimer(ichan, ch);

            // Unchecking only stops the timer; the path and flag stay, so checking the box again
            // resumes the same file without a new header.
            if (logCheck.IsChecked != true)
            {
                logTimer.Stop();
                return;
            }

            // Reads the path box from the same set and key as the checkbox. A blank box opens the
            // save dialog, and cancelling that dialog unchecks the box and leaves the timer
            // stopped.
            string sPath = ((TextBox)this.FindName(sSet + "txtPathFileName" + sKey)).Text.Trim();
            if (sPath == "") sPath = BrowseLogFile(sSet, sKey);
            double dInterval;
            if (sPath == "")
            {
                logCheck.IsChecked = false;
                return;
            }
            // double.TryParse uses the current culture; zero, negative or unreadable text is
            // rejected. Example: 0.5 gives a 500 ms interval.
            if (!double.TryParse(((TextBox)this.FindName(sSet + "txtInterval" + sKey)).Text, out dInterval) || dInterval <= 0)
            {
                MessageBox.Show("Enter the logging interval in seconds", "Entry Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                logCheck.IsChecked = false;
                return;
            }
            // UseLogFile runs before Start so the first tick already writes to this path, with the
            // header flag cleared if the path is new.
            UseLogFile(ichan, ch, sPath);
            logTimer.Interval = TimeSpan.FromSeconds(dInterval);
            logTimer.Start();
        }

        private void dataFileBrowse_Click(object sender, RoutedEventArgs e)
        {
            string sSet, sKey, ch;
            int ichan;
            // Only records the chosen path; logging itself starts from the checkbox.
            LogTarget(sender, "btnFileOpen", out sSet, out sKey, out ichan, out ch);
            string sPath = BrowseLogFile(sSet, sKey);
            if (sPath != "") UseLogFile(ichan, ch, sPath);
        }

        // a new path starts a new log file: its header line is written again if it is empty
        private void UseLogFile(int ichan, string ch, string sPath)
        {
            // Choosing the path already in use keeps its flag. A different path clears the flag so
            // LogLine checks the new file for a header.
            if (sPath != LogPaths(ch)[ichan])
            {
                LogPaths(ch)[ichan] = sPath;
                LogFilesCreated(ch)[ichan] = false;
            }
        }

        // asks for the log file of a channel and shows it in its path box; "" when none was chosen
        private string BrowseLogFile(string sSet, string sKey)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = ".csv";
            dlg.Filter = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
            dlg.Title = "Save As";
            // There is no overwrite prompt because LogLine appends: picking an existing file adds
            // lines to it rather than replacing it.
            dlg.OverwritePrompt = false;

            if (dlg.ShowDialog() != true) return "";

            TextBox pathBox = (TextBox)this.FindName(sSet + "txtPathFileName" + sKey);
            pathBox.Text = dlg.FileName;
            // Moving the caret to the end and scrolling to its right edge keeps the end of a long
            // path, the file name, in view. Only the box of the given set is updated.
            pathBox.CaretIndex = pathBox.Text.Length;
            var rect = pathBox.GetRectFromCharacterIndex(pathBox.CaretIndex);
            pathBox.ScrollToHorizontalOffset(rect.Right);
            return dlg.FileName;
        }

        // appends the channel's latest reading to its log file: CSV, a header line in a new file
        private void LogLine(int ichan, string ch)
        {
            string sPath = LogPaths(ch)[ichan];
            try
            {
                StringBuilder sbLine = new StringBuilder();
                // The header check runs only until the first successful write, and only while the
                // flag is false and the file is missing or empty. An existing non-empty file gets
                // no header, even on the first line written in this session.
                if (!LogFilesCreated(ch)[ichan] && (!File.Exists(sPath) || new FileInfo(sPath).Length == 0))
                    sbLine.Append("Date,Time,Voltage(V),Current(A),Power(W)\r\n");
                // Date and time use the invariant culture, so the columns look the same on any
                // system; the time keeps milliseconds.
                DateTime now = DateTime.Now;
                sbLine.Append(now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).Append(',')
                      .Append(now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture));
                // The columns follow the header order: voltage, current, power. A NaN from
                // MeasValue is written as MeasString's text instead. Numbers use the invariant
                // culture, so the decimal separator is a point and does not clash with the comma
                // separators.
                foreach (char q in new[] { 'V', 'I', 'P' })
                {
                    double dValue = MeasValue(ichan, ch, q);
                    sbLine.Append(',').Append(double.IsNaN(dValue) ? MeasString(ichan, ch, q) : dValue.ToString(CultureInfo.InvariantCulture));
                }
                // Each tick opens, appends and closes the file. The flag is set only after the
                // write succeeds, so a failed first write still checks for a header next time.
                File.AppendAllText(sPath, sbLine.Append("\r\n").ToString());
                LogFilesCreated(ch)[ichan] = true;
            }
            catch (Exception ex)
            {
                // On any failure, the timer is stopped and this channel's checkbox is cleared on
                // all three sets, so logging has to be restarted by hand.
                LogTimer(ichan, ch).Stop();
                foreach (string sSet in new[] { "", "o", "t" })
                    ((CheckBox)this.FindName(sSet + "chkLogDataFile" + ichan + ch)).IsChecked = false;
                MessageBox.Show(ex.Message, "Writing to File Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Each timer's Tick is fixed to one module and channel; the empty channel selects the
        /// single-channel path and flag arrays.
        /// </summary>
        private void logToFile1_Tick(object sender, EventArgs e) { LogLine(1, ""); }
        private void logToFile2_Tick(object sender, EventArgs e) { LogLine(2, ""); }
        private void logToFile3_Tick(object sender, EventArgs e) { LogLine(3, ""); }
        private void logToFile4_Tick(object sender, EventArgs e) { LogLine(4, ""); }
        private void logToFile1A_Tick(object sender, EventArgs e) { LogLine(1, "A"); }
        private void logToFile1B_Tick(object sender, EventArgs e) { LogLine(1, "B"); }
        private void logToFile2A_Tick(object sender, EventArgs e) { LogLine(2, "A"); }
        private void logToFile2B_Tick(object sender, EventArgs e) { LogLine(2, "B"); }
        private void logToFile3A_Tick(object sender, EventArgs e) { LogLine(3, "A"); }
        private void logToFile3B_Tick(object sender, EventArgs e) { LogLine(3, "B"); }
        private void logToFile4A_Tick(object sender, EventArgs e) { LogLine(4, "A"); }
        private void logToFile4B_Tick(object sender, EventArgs e) { LogLine(4, "B"); }
        #endregion

        #region command line and command macros
        // sends the typed command to the module's channel; a query's answer shows in the receive box
        private void SendCmdLine(int ichan, ComboBox cmdCombo, TextBlock receiveBlock)
        {
            // Text is read rather than SelectedItem, so both typed and chosen commands are sent.
            // Blank or whitespace-only text sends nothing.
            string sCmd = (cmdCombo.Text ?? "").Trim();
            if (sCmd == "") return;
            // A new procCommands is made for each send, and SetProperChan is given the module
            // number before any write or query.
            wrCommand = new CommClass.procCommands();
            SetProperChan(ichan.ToString());
            // A '?' anywhere makes the command a query. Example: "VOLT?" is queried and its answer
            // shown, while "VOLT 5" is only written and the receive box is cleared so no earlier
            // answer remains. Every command gets a trailing newline.
            if (sCmd.IndexOf('?') > -1) receiveBlock.Text = wrCommand.QueryData(0, sCmd + "\n");
            else
            {
                wrCommand.WriteData(0, sCmd + "\n");
                receiveBlock.Text = "";
            }
        }

        private void WriteReadCommands_Click(object sender, RoutedEventArgs e)
        {
            // The module-1 button of the "s" set uses the s-prefixed combo and receive block.
            // Every other button takes its module from ModuleOf and finds the unprefixed controls
            // by name.
            if (sender == sWriteReadCommands1) SendCmdLine(1, scomboCmdLine1, stxtBlockReceive1);
            else SendCmdLine(ModuleOf(sender), (ComboBox)this.FindName("comboCmdLine" + ModuleOf(sender)), (TextBlock)this.FindName("txtBlockReceive" + ModuleOf(sender)));
        }

        private void comboCmdLine_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter is acted on; other keys reach the combo untouched. Marking Enter as
            // handled stops the combo from processing it as well.
            if (e.Key != Key.Enter) return;
            if (sender == scomboCmdLine1) SendCmdLine(1, scomboCmdLine1, stxtBlockReceive1);
            else SendCmdLine(ModuleOf(sender), (ComboBox)sender, (TextBlock)this.FindName("txtBlockReceive" + ModuleOf(sender)));
            e.Handled = true;
        }

        private void OpenTestFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".txt";
            dlg.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
            dlg.Title = "Open";

            if (dlg.ShowDialog() == true)
            {
                // Each module has its own macro path box, found by the module number from
                // ModuleOf.
                TextBox testFile = (TextBox)this.FindName("txtTestFile" + ModuleOf(sender));
                testFile.Text = dlg.FileName;
                testFile.CaretIndex = testFile.Text.Length;
                var rect = testFile.GetRectFromCharacterIndex(testFile.CaretIndex);
                testFile.ScrollToHorizontalOffset(rect.Right);
            }
        }

        private void LaunchNotepad_Click(object sender, RoutedEventArgs e)
        {
            string sPath = ((TextBox)this.FindName("txtTestFile" + ModuleOf(sender))).Text;
            // Quoting keeps the path as one argument when it contains spaces; an empty box starts
            // nothing.
            if (sPath != "") System.Diagnostics.Process.Start("notepad.exe", "\"" + sPath + "\"");
        }

        private DispatcherTimer MacroTimer(int ichan)
        {
            // Index 0 holds null so module numbers 1 to 4 index straight in, as in LogTimer.
            return new[] { null, loopCommandMacroTimer1, loopCommandMacroTimer2, loopCommandMacroTimer3, loopCommandMacroTimer4 }[ichan];
        }

        // sends the macro file's commands line by line; the answers of its queries show in the receive box
        private bool RunMacro(int ichan)
        {
            string[] sLines;
            try
            {
                // The file is read again on every run, so edits saved in Notepad take effect on
                // the next loop tick. A read failure stops that module's loop and returns false.
                sLines = File.ReadAllLines(((TextBox)this.FindName("txtTestFile" + ichan)).Text.Trim());
            }
            catch (Exception ex)
            {
                MacroTimer(ichan).Stop();
                MessageBox.Show(ex.Message, "Reading File Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            wrCommand = new CommClass.procCommands();
            SetProperChan(ichan.ToString());
            StringBuilder sbAnswers = new StringBuilder();
            // Lines are sent in file order and blank lines are skipped. Each query's answer is
            // gathered as "command : answer", and the receive box then shows only this run's
            // answers, or nothing if the macro has no queries.
            foreach (string sLine in sLines)
            {
                string sCmd = sLine.Trim();
                if (sCmd == "") continue;
                if (sCmd.IndexOf('?') > -1) sbAnswers.Append(sCmd).Append(" : ").Append(wrCommand.QueryData(0, sCmd + "\n")).Append('\n');
                else wrCommand.WriteData(0, sCmd + "\n");
            }
            ((TextBlock)this.FindName("txtBlockReceive" + ichan)).Text = sbAnswers.ToString();
            return true;
        }

        // runs the macro now, then every 5 seconds until the loop is aborted
        private void RunCommandMacro_Click(object sender, RoutedEventArgs e)
        {
            // The loop starts only if the first run could read the file; otherwise a warning is
            // shown and no timer starts.
            if (RunMacro(ModuleOf(sender))) MacroTimer(ModuleOf(sender)).Start();
        }

        private void btnAbortLoop_Click(object sender, RoutedEventArgs e)
        {
            // Ticks and clicks both run on the UI thread, so stopping takes effect between runs
            // and never cuts a macro short.
            MacroTimer(ModuleOf(sender)).Stop();
        }

        /// <summary>
        /// Each loop timer re-runs its own module's macro; a file-read failure inside RunMacro
        /// stops that timer.
        /// </summary>
        private void loopCommandMacroTimer1_Tick(object sender, EventArgs e) { RunMacro(1); }
        private void loopCommandMacroTimer2_Tick(object sender, EventArgs e) { RunMacro(2); }
        private void loopCommandMacroTimer3_Tick(object sender, EventArgs e) { RunMacro(3); }
        private void loopCommandMacroTimer4_Tick(object sender, EventArgs e) { RunMacro(4); }
        #endregion

        #region menus and tabs
        private void AboutGui_Click(object sender, RoutedEventArgs e)
        {
            var about_win = new AboutGui();
            // ShowDialog keeps the about window modal until it is closed.
            about_win.ShowDialog();
        }

        private void HelpContents_Click(object sender, RoutedEventArgs e)
        {
            Process p = new Process();
            // The path is relative, so it is resolved against the process's current directory.
            p.StartInfo.FileName = "HelpFiles\\GARMENIX DC Load Gui Help.chm";
            p.Start();
        }

        private void SelectHelpFile_Click(object sender, RoutedEventArgs e)
        {
            // This menu entry opens the same help file as HelpContents_Click.
            HelpContents_Click(sender, e);
        }

        private void MainFrameHelp_Click(object sender, RoutedEventArgs e)
        {
            // The main-frame help entry reuses HelpContents_Click, so the same file opens.
            HelpContents_Click(sender, e);
        }

        // every display is refreshed by the measurement tick: a change of tab needs nothing
        private void MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        #endregion
    }
}
