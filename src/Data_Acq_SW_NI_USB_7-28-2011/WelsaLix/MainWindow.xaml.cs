using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using System.Windows.Markup;

using NationalInstruments.NI4882;
using Microsoft.Win32;


namespace WelsaLix
{
    public partial class MainTab : Window 
    {
        /// <summary>
        /// Ordnance related initialization for combos.
        /// </summary>
        /// 
        #region Ordnance method of initializing combo boxes

        private void oLoadAllComboColors()
        {
            try
            {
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
                MessageBox.Show(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Tube related initialization for combos.
        /// </summary>
        /// 
        #region Tube method of initializing combo boxes

        private void tLoadAllComboColors()
        {
            try
            {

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

        private void comboCmdLine_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void ComboToggleChan_DropDownClosed(object sender, EventArgs e)
        {
            string sSens;
            int ichan;

            string sourceName = (sender as ComboBox).Name.ToString(); // getting the name of the calling combo box

            ComboBox updateCombo = (ComboBox)this.FindName(sourceName); // locating the combo box in this changing the control of that combo box

            dmCmd = new DisplayClass.displayMethods();
            dmCmd.QueryChannel(sourceName, out ichan, out sSens);   // querying the channel  this is used to get the channel the combo box controls

            if (ichan == 1)
            {
                if (globalVar.iDisplayModule[ichan] == 2)
                {
                    if (updateCombo.SelectedIndex == 0)
                    {
                        dataLogGridD1B.Visibility = System.Windows.Visibility.Hidden;
                        dataLogGridD1A.Visibility = System.Windows.Visibility.Visible;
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

            string sourceName = (sender as ComboBox).Name.ToString(); // getting the name of the calling combo box

            ComboBox updateCombo = (ComboBox)this.FindName(sourceName); // locating the combo box in this changing the control of that combo box

            dmCmd = new DisplayClass.displayMethods();
            dmCmd.QueryChannel(sourceName, out ichan, out sSens);   // querying the channel  this is used to get the channel the combo box controls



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

            updateCombo.SelectedIndex = 0; // reset the selection of this combo.
        }
    }
}
