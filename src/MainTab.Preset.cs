/*
 * Handles the four PRESET buttons of the main window and the timers that flash a channel's power
 * box while its preset value is being entered. pressPresetBtn reads the module number from the
 * button name and toggles one channel of that module between editing and idle. It updates the
 * button colours, power boxes and unit label, writes the channel and PRES commands through the
 * command objects, and then checks the bus error queue. The per-module flag arrays in globalVar
 * (bBlinkingSet, bBlinkingSetA, bBlinkingSetB and bToggleBlinking) are shared with BlinkTick,
 * ShowBlink, SetBlink and StopBlink, which turn them into yellow or default box backgrounds. A
 * timer that finds no flag set for its module clears every box and stops itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using System.IO.Ports;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using NationalInstruments.NI4882;
using System.Management;

namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for MainTab.xaml
    /// </summary>
    public partial class MainTab : Window
    {
        /// <summary>
        /// Toggles the PRESET state of one channel of the module named by the button's last
        /// character, so "btnPreset3" gives "3" and i = 3. When iDisplayModule[i] == 1, the S-named
        /// box and the bare channel string such as "3" are used. Any other value uses
        /// iChannelSelected[i] to pick the A box (value 1) or the B box (anything else). The
        /// channel's pressed flag sets the direction: false starts editing and true ends it. All
        /// twelve channel cases repeat one pattern, with only control names, timer and channel
        /// string changed.
        /// </summary>
        private void pressPresetBtn(string btnName)
        {
            // The three helpers are created anew on every press and stored in fields, so the rest
            // of this call works on fresh instances rather than ones left from an earlier press.
            wrCommand = new CommClass.procCommands();
            dmCmd = new DisplayClass.displayMethods();
            bmCmd = new BusClass.busMethods();
            string sMode;
            // Only the last character is read, so names must end in one digit. An empty name makes
            // Substring throw. A non-digit makes Int32.Parse throw a FormatException before any
            // bus command is sent. A digit outside 1 to 4 matches no branch below, so only the
            // remote, clear and error-query steps run.
            string s = btnName.Substring(btnName.Length - 1);
            int i = Int32.Parse(s);

            //set remote operation
            bmCmd.SetRemote();

            //clear errors
            bmCmd.ClearError();
            // Module 1: every globalVar array below is indexed with i = 1, and blinkingDisplay1
            // and btnPreset1 serve all three channel cases of this module.
            if (i == 1)
            {
                // A value of 1 selects the S-named controls and the bare channel string "1"; the
                // else branch handles the A and B boxes of the same module.
                if (globalVar.iDisplayModule[i] == 1)
                {
                    // False means this channel is idle, so this block enters edit mode and records
                    // the press; the next press on the same button takes the else branch and
                    // leaves it.
                    if (globalVar.bPsIsButtonPressed[i] == false)
                    {
                        //start blinking display panel when module power is selected
                        blinkingDisplay1.Start();
                        // All three flags for the channel are raised together; bBlinkingSet is the
                        // one BlinkTick and ShowBlink read for the channel string "1", so the box
                        // starts flashing on the next tick.
                        globalVar.bPsIsButtonPressed[i] = true;
                        globalVar.bPsValueIsBeingSet[i] = true;
                        globalVar.bBlinkingSet[i] = true;
                        // Yellow with grey text marks the button as active while a value is
                        // entered; the stop branch restores the orange and white pair.
                        btnPreset1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                        btnPreset1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                        // In every start branch the channel command goes out before the mode and
                        // state lookups and before PRES ON, and the same channel string is then
                        // passed to GetCurrentState.
                        wrCommand.WriteData(0, "CHAN 1\n");
                        // Both power boxes of the channel become editable so the operator can type
                        // the preset value; the stop branch makes them read-only again.
                        txtPowerS1.IsReadOnly = false;
                        StxtPowerS1.IsReadOnly = false;
                        // The unit and the current reading both follow the mode shown in the mode
                        // label; Content.ToString() throws a NullReferenceException if the label
                        // has no content.
                        sMode = lblModeS1.Content.ToString();
                        // The unit goes into globalVar.sModeUset and then into the power label,
                        // replacing the "W" that the stop branch writes back.
                        globalVar.sModeUset = dmCmd.GetModeUnit(sMode);
                        globalVar.sCurrentState = bmCmd.GetCurrentState("1", sMode);
                        lblPowerS1.Content = globalVar.sModeUset;
                        // The box is filled with the reading from GetCurrentState, so the operator
                        // edits from the present value rather than from an empty box.
                        txtPowerS1.Text = globalVar.sCurrentState;

                        // Keyboard.Focus only moves focus to a focusable element, so Focusable is
                        // set first; the caret then lands in the box that was just filled.
                        txtPowerS1.Focusable = true;
                        StxtPowerS1.Focusable = true;
                        Keyboard.Focus(txtPowerS1);

                        // PRES ON here and PRES OFF in the else branch are the only writes that
                        // differ between entering and leaving edit mode for the channel.
                        wrCommand.WriteData(0, "PRES ON\n");
                    }
                    else
                    {
                        //stop blinking
                        blinkingDisplay1.Stop();
                        // The flags are cleared before StopBlink, because StopBlink repaints from
                        // them; with this channel's flag false its boxes return to the default
                        // background.
                        globalVar.bPsIsButtonPressed[i] = false;
                        globalVar.bPsValueIsBeingSet[i] = false;
                        globalVar.bBlinkingSet[i] = false;
                        // blinkingDisplay1 was stopped just above; StopBlink starts it again only
                        // if another channel of module 1 still has a blink flag set.
                        StopBlink(i, blinkingDisplay1);
                        //change power button colors to ORANGE and WHITE (default condition)
                        btnPreset1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                        btnPreset1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        // CHAN 1 is written again ahead of PRES OFF, mirroring the start sequence.
                        wrCommand.WriteData(0, "CHAN 1\n");
                        // The boxes go back to read-only but keep the last text, and Focusable is
                        // left as it was set on start.
                        txtPowerS1.IsReadOnly = true;
                        StxtPowerS1.IsReadOnly = true;

                        // The unit label falls back to W whatever mode the channel is in; the next
                        // start press sets it again from GetModeUnit.
                        lblPowerS1.Content = "W";

                        wrCommand.WriteData(0, "PRES OFF\n");
                    }
                }
                else
                {
                    // Two-box case: iChannelSelected[1] == 1 works on the A channel, and every
                    // other value, 0 included, falls to the B channel.
                    if (globalVar.iChannelSelected[i] == 1)
                    {
                        // A and B keep separate pressed flags, so the same button acts on
                        // whichever channel is selected at that moment. If A is being edited and
                        // the selection then moves to B, the next press starts B instead of ending
                        // A, and both flash on blinkingDisplay1.
                        if (globalVar.bPsIsButtonPressedA[i] == false)
                        {
                            //start blinking display panel when module power is selected
                            blinkingDisplay1.Start();
                            globalVar.bPsIsButtonPressedA[i] = true;
                            globalVar.bPsValueIsBeingSetA[i] = true;
                            globalVar.bBlinkingSetA[i] = true;
                            btnPreset1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                            btnPreset1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                            // "1A" is used both for the CHAN command and for GetCurrentState, and
                            // it is the same string ShowBlink passes to SetBlink for this
                            // channel's boxes.
                            wrCommand.WriteData(0, "CHAN 1A\n");
                            txtPowerD1A.IsReadOnly = false;
                            StxtPowerD1A.IsReadOnly = false;
                            sMode = lblModeD1A.Content.ToString();
                            globalVar.sModeUset = dmCmd.GetModeUnit(sMode);
                            // GetCurrentState gets the A channel string with the mode read from
                            // lblModeD1A, so the reading and the unit from GetModeUnit share one
                            // mode.
                            globalVar.sCurrentState = bmCmd.GetCurrentState("1A", sMode);
                            lblPowerD1A.Content = globalVar.sModeUset;
                            txtPowerD1A.Text = globalVar.sCurrentState;

                            txtPowerD1A.Focusable = true;
                            StxtPowerD1A.Focusable = true;
                            Keyboard.Focus(txtPowerD1A);

                            wrCommand.WriteData(0, "PRES ON\n");
                        }
                        else
                        {
                            //stop blinking
                            blinkingDisplay1.Stop();
                            // Only the A flags of module 1 are cleared; the single and B flags
                            // keep their values, so those channels keep blinking if they were.
                            globalVar.bPsIsButtonPressedA[i] = false;
                            globalVar.bPsValueIsBeingSetA[i] = false;
                            globalVar.bBlinkingSetA[i] = false;
                            // The A boxes are cleared at once, and blinkingDisplay1 resumes if the
                            // single or B channel of module 1 still blinks.
                            StopBlink(i, blinkingDisplay1);
                            //change power button colors to ORANGE and WHITE (default condition)
                            btnPreset1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                            btnPreset1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            wrCommand.WriteData(0, "CHAN 1A\n");
                            txtPowerD1A.IsReadOnly = true;
                            StxtPowerD1A.IsReadOnly = true;

                            lblPowerD1A.Content = "W";

                            wrCommand.WriteData(0, "PRES OFF\n");
                        }
                    }
                    else
                    {
                        // B branch: bPsIsButtonPressedB[1] is independent of the A flag, so this
                        // toggles only the B channel's edit state.
                        if (globalVar.bPsIsButtonPressedB[i] == false)
                        {
                            //start blinking display panel when module power is selected
                            blinkingDisplay1.Start();
                            globalVar.bPsIsButtonPressedB[i] = true;
                            globalVar.bPsValueIsBeingSetB[i] = true;
                            globalVar.bBlinkingSetB[i] = true;
                            btnPreset1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                            btnPreset1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                            // The B channel is addressed as "1B", the same suffix ShowBlink uses
                            // for this box.
                            wrCommand.WriteData(0, "CHAN 1B\n");
                            txtPowerD1B.IsReadOnly = false;
                            StxtPowerD1B.IsReadOnly = false;
                            sMode = lblModeD1B.Content.ToString();
                            lblPowerD1B.Content = globalVar.sModeUset;
                            globalVar.sModeUset = dmCmd.GetModeUnit(sMode);
                            // GetCurrentState gets "1B" and the mode text from lblModeD1B, and the
                            // result is shown in txtPowerD1B as the starting value.
                            globalVar.sCurrentState = bmCmd.GetCurrentState("1B", sMode);
                            lblPowerD1B.Content = globalVar.sModeUset;
                            txtPowerD1B.Text = globalVar.sCurrentState;

                            txtPowerD1B.Focusable = true;
                            StxtPowerD1B.Focusable = true;
                            Keyboard.Focus(txtPowerD1B);

                            wrCommand.WriteData(0, "PRES ON\n");
                        }
                        else
                        {
                            //stop blinking
                            blinkingDisplay1.Stop();
                            // The B flags of module 1 drop to false here, before StopBlink
                            // repaints the module.
                            globalVar.bPsIsButtonPressedB[i] = false;
                            globalVar.bPsValueIsBeingSetB[i] = false;
                            globalVar.bBlinkingSetB[i] = false;
                            // Example: A and B of module 1 both blinking and B's edit ending.
                            // bBlinkingSetB[1] is now false, so ShowBlink clears the 1B boxes.
                            // Because bBlinkingSetA[1] is still true, StopBlink starts
                            // blinkingDisplay1 again and the A boxes keep flashing.
                            StopBlink(i, blinkingDisplay1);
                            //change power button colors to ORANGE and WHITE (default condition)
                            btnPreset1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                            btnPreset1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            wrCommand.WriteData(0, "CHAN 1B\n");
                            txtPowerD1B.IsReadOnly = true;
                            StxtPowerD1B.IsReadOnly = true;

                            lblPowerD1B.Content = "W";

                            wrCommand.WriteData(0, "PRES OFF\n");
                        }
                    }
                }
            }
            else if (i == 2)
            {
                // Module 2 repeats module 1 with blinkingDisplay2, btnPreset2 and channel strings
                // "2", "2A" and "2B"; the globalVar arrays are read at index 2.
                if (globalVar.iDisplayModule[i] == 1)
                {
                    // bPsIsButtonPressed[2] false starts editing the S-named box of module 2; true
                    // ends it.
                    if (globalVar.bPsIsButtonPressed[i] == false)
                    {
                        //start blinking display panel when module power is selected
                        blinkingDisplay2.Start();
                        globalVar.bPsIsButtonPressed[i] = true;
                        globalVar.bPsValueIsBeingSet[i] = true;
                        globalVar.bBlinkingSet[i] = true;
                        btnPreset2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                        btnPreset2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                        // CHAN 2 comes before GetCurrentState("2", ...) and PRES ON, in the same
                        // order as every start branch.
                        wrCommand.WriteData(0, "CHAN 2\n");
                        txtPowerS2.IsReadOnly = false;
                        StxtPowerS2.IsReadOnly = false;
                        sMode = lblModeS2.Content.ToString();
                        globalVar.sModeUset = dmCmd.GetModeUnit(sMode);
                        globalVar.sCurrentState = bmCmd.GetCurrentState("2", sMode);
                        lblPowerS2.Content = globalVar.sModeUset;
                        txtPowerS2.Text = globalVar.sCurrentState;

                        txtPowerS2.Focusable = true;
                        StxtPowerS2.Focusable = true;
                        Keyboard.Focus(txtPowerS2);

                        wrCommand.WriteData(0, "PRES ON\n");
                    }
                    else
                    {
                        //stop blinking
                        blinkingDisplay2.Stop();
                        // Module 2's single-channel flags are cleared, and module 1, 3 and 4 flags
                        // are untouched, so their timers keep running.
                        globalVar.bPsIsButtonPressed[i] = false;
                        globalVar.bPsValueIsBeingSet[i] = false;
                        globalVar.bBlinkingSet[i] = false;
                        // StopBlink(2, blinkingDisplay2) repaints module 2's boxes only and
                        // restarts its timer while the 2A or 2B flag is still set.
                        StopBlink(i, blinkingDisplay2);
                        //change power button colors to ORANGE and WHITE (default condition)
                        btnPreset2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                        btnPreset2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        wrCommand.WriteData(0, "CHAN 2\n");
                        txtPowerS2.IsReadOnly = true;
                        StxtPowerS2.IsReadOnly = true;

                        lblPowerS2.Content = "W";

                        wrCommand.WriteData(0, "PRES OFF\n");
                    }
                }
                else
                {
                    // iChannelSelected[2] picks the A channel on 1 and the B channel on any other
                    // value.
                    if (globalVar.iChannelSelected[i] == 1)
                    {
                        if (globalVar.bPsIsButtonPressedA[i] == false)
                        {
                            //start blinking display panel when module power is selected
                            blinkingDisplay2.Start();
                            globalVar.bPsIsButtonPressedA[i] = true;
                            globalVar.bPsValueIsBeingSetA[i] = true;
                            globalVar.bBlinkingSetA[i] = true;
                            btnPreset2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                            btnPreset2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                            wrCommand.WriteData(0, "CHAN 2A\n");
                            txtPowerD2A.IsReadOnly = false;
                            StxtPowerD2A.IsReadOnly = false;
                            sMode = lblModeD2A.Content.ToString();
                            globalVar.sModeUset = dmCmd.GetModeUnit(sMode);
                            // "2A" is passed with the mode from lblModeD2A, so the box opens with
                            // the reading in the unit just shown in lblPowerD2A.
                            globalVar.sCurrentState = bmCmd.GetCurrentState("2A", sMode);
                            lblPowerD2A.Content = globalVar.sModeUset;
                            txtPowerD2A.Text = globalVar.sCurrentState;

                            txtPowerD2A.Focusable = true;
                            StxtPowerD2A.Focusable = true;
                            Keyboard.Focus(txtPowerD2A);

                            wrCommand.WriteData(0, "PRES ON\n");
                        }
                        else
                        {
                            //stop blinking
                            blinkingDisplay2.Stop();
                            // Clearing the A flags of module 2 removes only the 2A highlight on
                            // the following repaint.
                            globalVar.bPsIsButtonPressedA[i] = false;
                            globalVar.bPsValueIsBeingSetA[i] = false;
                            globalVar.bBlinkingSetA[i] = false;
                            StopBlink(i, blinkingDisplay2);
                            //change power button colors to ORANGE and WHITE (default condition)
                            btnPreset2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                            btnPreset2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            wrCommand.WriteData(0, "CHAN 2A\n");
                            txtPowerD2A.IsReadOnly = true;
                            StxtPowerD2A.IsReadOnly = true;
                            lblPowerD2A.Content = "W";

                            wrCommand.WriteData(0, "PRES OFF\n");
                        }
                    }
                    else
                    {
                        // The B channel of module 2 toggles on its own pressed flag, independent
                        // of the A channel of the same module.
                        if (globalVar.bPsIsButtonPressedB[i] == false)
                        {
                            //start blinking display panel when module power is selected
                            blinkingDisplay2.Start();
                            globalVar.bPsIsButtonPressedB[i] = true;
                            globalVar.bPsValueIsBeingSetB[i] = true;
                            globalVar.bBlinkingSetB[i] = true;
                            btnPreset2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                            btnPreset2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                            wrCommand.WriteData(0, "CHAN 2B\n");
                            txtPowerD2B.IsReadOnly = false;
                            StxtPowerD2B.IsReadOnly = false;

                            sMode = lblModeD2B.Content.ToString();
                            lblPowerD2B.Content = globalVar.sModeUset;
                            globalVar.sModeUset = dmCmd.GetModeUnit(sMode);
                            // GetCurrentState receives "2B" with the mode text from lblModeD2B,
                            // matching the unit just looked up for that mode.
                            globalVar.sCurrentState = bmCmd.GetCurrentState("2B", sMode);
                            lblPowerD2B.Content = globalVar.sModeUset;
                            txtPowerD2B.Text = globalVar.sCurrentState;

                            txtPowerD2B.Focusable = true;
                            StxtPowerD2B.Focusable = true;
                            Keyboard.Focus(txtPowerD2B);

                            wrCommand.WriteData(0, "PRES ON\n");
                        }
                        else
                        {
                            //stop blinking
                            blinkingDisplay2.Stop();
                            globalVar.bPsIsButtonPressedB[i] = false;
                            globalVar.bPsValueIsBeingSetB[i] = false;
                            globalVar.bBlinkingSetB[i] = false;
                            // blinkingDisplay2 resumes here only if the single or 2A flag of
                            // module 2 is still set.
                            StopBlink(i, blinkingDisplay2);
                            //change power button colors to ORANGE and WHITE (default condition)
                            btnPreset2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                            btnPreset2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            wrCommand.WriteData(0, "CHAN 2B\n");
                            txtPowerD2B.IsReadOnly = true;
                            StxtPowerD2B.IsReadOnly = true;
                            lblPowerD2B.Content = "W";

                            // PRES OFF follows CHAN 2B, ending the edit for the B channel of
                            // module 2.
                            wrCommand.WriteData(0, "PRES OFF\n");
                        }
                    }
                }
            }
            else if (i == 3)
            {
                // Module 3 uses blinkingDisplay3, btnPreset3 and channel strings "3", "3A" and
                // "3B", with the globalVar arrays read at index 3.
                if (globalVar.iDisplayModule[i] == 1)
                {
                    if (globalVar.bPsIsButtonPressed[i] == false)
                    {
                        //start blinking display panel when module power is selected
                        blinkingDisplay3.Start();
                        globalVar.bPsIsButtonPressed[i] = true;
                        globalVar.bPsValueIsBeingSet[i] = true;
                        globalVar.bBlinkingSet[i] = true;
                        btnPreset3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                        btnPreset3.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                        wrCommand.WriteData(0, "CHAN 3\n");
                        txtPowerS3.IsReadOnly = false;
                        StxtPowerS3.IsReadOnly = false;
                        sMode = lblModeS3.Content.ToString();
                        globalVar.sModeUset = dmCmd.GetModeUnit(sMode);
                        // The reading for channel "3" is fetched in the mode shown by lblModeS3
                        // and placed in txtPowerS3 for editing.
                        globalVar.sCurrentState = bmCmd.GetCurrentState("3", sMode);
                        lblPowerS3.Content = globalVar.sModeUset;
                        txtPowerS3.Text = globalVar.sCurrentState;

                        txtPowerS3.Focusable = true;
                        StxtPowerS3.Focusable = true;
                        Keyboard.Focus(txtPowerS3);

                        wrCommand.WriteData(0, "PRES ON\n");
                    }
                    else
                    {
                        //stop blinking
                        blinkingDisplay3.Stop();
                        // Clearing all three single-channel flags of module 3 ends this channel's
                        // blink; the A and B flags stay as they were.
                        globalVar.bPsIsButtonPressed[i] = false;
                        globalVar.bPsValueIsBeingSet[i] = false;
                        globalVar.bBlinkingSet[i] = false;
                        StopBlink(i, blinkingDisplay3);
                        //change power button colors to ORANGE and WHITE (default condition)
                        btnPreset3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                        btnPreset3.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        wrCommand.WriteData(0, "CHAN 3\n");
                        txtPowerS3.IsReadOnly = true;
                        StxtPowerS3.IsReadOnly = true;
                        lblPowerS3.Content = "W";

                        wrCommand.WriteData(0, "PRES OFF\n");
                    }
                }
                else
                {
                    // iChannelSelected[3] equal to 1 picks the A channel; any other value picks B.
                    if (globalVar.iChannelSelected[i] == 1)
                    {
                        if (globalVar.bPsIsButtonPressedA[i] == false)
                        {
                            //start blinking display panel when module power is selected
                            blinkingDisplay3.Start();
                            globalVar.bPsIsButtonPressedA[i] = true;
                            globalVar.bPsValueIsBeingSetA[i] = true;
                            globalVar.bBlinkingSetA[i] = true;
                            btnPreset3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                            btnPreset3.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                            wrCommand.WriteData(0, "CHAN 3A\n");
                            txtPowerD3A.IsReadOnly = false;
                            StxtPowerD3A.IsReadOnly = false;
                            sMode = lblModeD3A.Content.ToString();
                            globalVar.sModeUset = dmCmd.GetModeUnit(sMode);
                            // "3A" goes to GetCurrentState with the mode from lblModeD3A, so the
                            // edit starts from the present A reading.
                            globalVar.sCurrentState = bmCmd.GetCurrentState("3A", sMode);
                            lblPowerD3A.Content = globalVar.sModeUset;
                            txtPowerD3A.Text = globalVar.sCurrentState;

                            txtPowerD3A.Focusable = true;
                            StxtPowerD3A.Focusable = true;
                            Keyboard.Focus(txtPowerD3A);

                            wrCommand.WriteData(0, "PRES ON\n");
                        }
                        else
                        {
                            //stop blinking
                            blinkingDisplay3.Stop();
                            // Only the A flags of module 3 are cleared before the repaint in
                            // StopBlink.
                            globalVar.bPsIsButtonPressedA[i] = false;
                            globalVar.bPsValueIsBeingSetA[i] = false;
                            globalVar.bBlinkingSetA[i] = false;
                            StopBlink(i, blinkingDisplay3);
                            //change power button colors to ORANGE and WHITE (default condition)
                            btnPreset3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                            btnPreset3.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            wrCommand.WriteData(0, "CHAN 3A\n");
                            txtPowerD3A.IsReadOnly = true;
                            StxtPowerD3A.IsReadOnly = true;
                            lblPowerD3A.Content = "W";

                            wrCommand.WriteData(0, "PRES OFF\n");
                        }
                    }
                    else
                    {
                        // The B channel of module 3 toggles on bPsIsButtonPressedB[3], separate
                        // from the A channel's flag.
                        if (globalVar.bPsIsButtonPressedB[i] == false)
                        {
                            //start blinking display panel when module power is selected
                            blinkingDisplay3.Start();
                            globalVar.bPsIsButtonPressedB[i] = true;
                            globalVar.bPsValueIsBeingSetB[i] = true;
                            globalVar.bBlinkingSetB[i] = true;
                            btnPreset3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                            btnPreset3.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                            wrCommand.WriteData(0, "CHAN 3B\n");
                            txtPowerD3B.IsReadOnly = false;
                            StxtPowerD3B.IsReadOnly = false;

                            sMode = lblModeD3B.Content.ToString();
                            lblPowerD3B.Content = globalVar.sModeUset;
                            globalVar.sModeUset = dmCmd.GetModeUnit(sMode);
                            // GetCurrentState gets "3B" with lblModeD3B's mode, and the result
                            // fills txtPowerD3B.
                            globalVar.sCurrentState = bmCmd.GetCurrentState("3B", sMode);
                            lblPowerD3B.Content = globalVar.sModeUset;
                            txtPowerD3B.Text = globalVar.sCurrentState;

                            txtPowerD3B.Focusable = true;
                            StxtPowerD3B.Focusable = true;
                            Keyboard.Focus(txtPowerD3B);

                            wrCommand.WriteData(0, "PRES ON\n");
                        }
                        else
                        {
                            //stop blinking
                            blinkingDisplay3.Stop();
                            globalVar.bPsIsButtonPressedB[i] = false;
                            globalVar.bPsValueIsBeingSetB[i] = false;
                            globalVar.bBlinkingSetB[i] = false;
                            // blinkingDisplay3 is restarted only while the single or 3A flag of
                            // module 3 is still set.
                            StopBlink(i, blinkingDisplay3);
                            //change power button colors to ORANGE and WHITE (default condition)
                            btnPreset3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                            btnPreset3.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            wrCommand.WriteData(0, "CHAN 3B\n");
                            txtPowerD3B.IsReadOnly = true;
                            StxtPowerD3B.IsReadOnly = true;
                            lblPowerD3B.Content = "W";

                            // PRES OFF is written after CHAN 3B, closing the B channel's edit.
                            wrCommand.WriteData(0, "PRES OFF\n");
                        }
                    }
                }
            }
            else if (i == 4)
            {
                // Module 4 uses blinkingDisplay4, btnPreset4 and channel strings "4", "4A" and
                // "4B", with the globalVar arrays read at index 4.
                if (globalVar.iDisplayModule[i] == 1)
                {
                    if (globalVar.bPsIsButtonPressed[i] == false)
                    {
                        //start blinking display panel when module power is selected
                        blinkingDisplay4.Start();
                        globalVar.bPsIsButtonPressed[i] = true;
                        globalVar.bPsValueIsBeingSet[i] = true;
                        globalVar.bBlinkingSet[i] = true;
                        btnPreset4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                        btnPreset4.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                        wrCommand.WriteData(0, "CHAN 4\n");
                        txtPowerS4.IsReadOnly = false;
                        StxtPowerS4.IsReadOnly = false;
                        sMode = lblModeS4.Content.ToString();
                        globalVar.sModeUset = dmCmd.GetModeUnit(sMode);
                        // The reading for channel "4" in the mode from lblModeS4 becomes the
                        // starting text of txtPowerS4.
                        globalVar.sCurrentState = bmCmd.GetCurrentState("4", sMode);
                        lblPowerS4.Content = globalVar.sModeUset;
                        txtPowerS4.Text = globalVar.sCurrentState;

                        txtPowerS4.Focusable = true;
                        StxtPowerS4.Focusable = true;
                        Keyboard.Focus(txtPowerS4);

                        wrCommand.WriteData(0, "PRES ON\n");
                    }
                    else
                    {
                        //stop blinking
                        blinkingDisplay4.Stop();
                        globalVar.bPsIsButtonPressed[i] = false;
                        globalVar.bPsValueIsBeingSet[i] = false;
                        globalVar.bBlinkingSet[i] = false;
                        // StopBlink(4, blinkingDisplay4) clears this channel's boxes and keeps the
                        // timer off unless 4A or 4B still blinks.
                        StopBlink(i, blinkingDisplay4);
                        //change power button colors to ORANGE and WHITE (default condition)
                        btnPreset4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                        btnPreset4.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        wrCommand.WriteData(0, "CHAN 4\n");
                        txtPowerS4.IsReadOnly = true;
                        StxtPowerS4.IsReadOnly = true;
                        lblPowerS4.Content = "W";

                        wrCommand.WriteData(0, "PRES OFF\n");
                    }
                }
                else
                {
                    // iChannelSelected[4] equal to 1 picks the A channel; any other value picks B.
                    if (globalVar.iChannelSelected[i] == 1)
                    {
                        if (globalVar.bPsIsButtonPressedA[i] == false)
                        {
                            //start blinking display panel when module power is selected
                            blinkingDisplay4.Start();
                            globalVar.bPsIsButtonPressedA[i] = true;
                            globalVar.bPsValueIsBeingSetA[i] = true;
                            globalVar.bBlinkingSetA[i] = true;
                            btnPreset4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                            btnPreset4.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                            wrCommand.WriteData(0, "CHAN 4A\n");
                            txtPowerD4A.IsReadOnly = false;
                            StxtPowerD4A.IsReadOnly = false;
                            sMode = lblModeD4A.Content.ToString();
                            globalVar.sModeUset = dmCmd.GetModeUnit(sMode);
                            // "4A" is sent with the mode from lblModeD4A, so the box and the unit
                            // label describe the same mode.
                            globalVar.sCurrentState = bmCmd.GetCurrentState("4A", sMode);
                            lblPowerD4A.Content = globalVar.sModeUset;
                            txtPowerD4A.Text = globalVar.sCurrentState;

                            txtPowerD4A.Focusable = true;
                            StxtPowerD4A.Focusable = true;
                            Keyboard.Focus(txtPowerD4A);

                            wrCommand.WriteData(0, "PRES ON\n");
                        }
                        else
                        {
                            //stop blinking
                            blinkingDisplay4.Stop();
                            // Only module 4's A flags drop here; its single and B flags keep their
                            // values.
                            globalVar.bPsIsButtonPressedA[i] = false;
                            globalVar.bPsValueIsBeingSetA[i] = false;
                            globalVar.bBlinkingSetA[i] = false;
                            StopBlink(i, blinkingDisplay4);
                            //change power button colors to ORANGE and WHITE (default condition)
                            btnPreset4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                            btnPreset4.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            wrCommand.WriteData(0, "CHAN 4A\n");
                            txtPowerD4A.IsReadOnly = true;
                            StxtPowerD4A.IsReadOnly = true;
                            lblPowerD4A.Content = "W";

                            wrCommand.WriteData(0, "PRES OFF\n");
                        }
                    }
                    else
                    {
                        // The B channel of module 4 toggles on its own pressed flag, apart from
                        // the A channel.
                        if (globalVar.bPsIsButtonPressedB[i] == false)
                        {
                            //start blinking display panel when module power is selected
                            blinkingDisplay4.Start();
                            globalVar.bPsIsButtonPressedB[i] = true;
                            globalVar.bPsValueIsBeingSetB[i] = true;
                            globalVar.bBlinkingSetB[i] = true;
                            btnPreset4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                            btnPreset4.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                            wrCommand.WriteData(0, "CHAN 4B\n");
                            txtPowerD4B.IsReadOnly = false;
                            StxtPowerD4B.IsReadOnly = false;

                            sMode = lblModeD4B.Content.ToString();
                            lblPowerD4B.Content = globalVar.sModeUset;
                            globalVar.sModeUset = dmCmd.GetModeUnit(sMode);
                            // GetCurrentState gets "4B" with lblModeD4B's mode, and the result
                            // fills txtPowerD4B.
                            globalVar.sCurrentState = bmCmd.GetCurrentState("4B", sMode);
                            lblPowerD4B.Content = globalVar.sModeUset;
                            txtPowerD4B.Text = globalVar.sCurrentState;

                            txtPowerD4B.Focusable = true;
                            StxtPowerD4B.Focusable = true;
                            Keyboard.Focus(txtPowerD4B);

                            wrCommand.WriteData(0, "PRES ON\n");
                        }
                        else
                        {
                            //stop blinking
                            blinkingDisplay4.Stop();
                            globalVar.bPsIsButtonPressedB[i] = false;
                            globalVar.bPsValueIsBeingSetB[i] = false;
                            globalVar.bBlinkingSetB[i] = false;
                            // blinkingDisplay4 resumes only while the single or 4A flag of module
                            // 4 is still set.
                            StopBlink(i, blinkingDisplay4);
                            //change power button colors to ORANGE and WHITE (default condition)
                            btnPreset4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                            btnPreset4.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            wrCommand.WriteData(0, "CHAN 4B\n");
                            txtPowerD4B.IsReadOnly = true;
                            StxtPowerD4B.IsReadOnly = true;
                            lblPowerD4B.Content = "W";

                            // PRES OFF after CHAN 4B ends the B channel's edit of module 4.
                            wrCommand.WriteData(0, "PRES OFF\n");
                        }
                    }
                }
            }

            //bus error catching routine...
            if (globalVar.iInterfaceBus > 0)
            {
                // The error query runs after whichever branch ran, even when i matched no module,
                // but only when iInterfaceBus is above 0.
                string sErrorBuf = bmCmd.ErrorQuery();
                // CR and LF are removed anywhere in the reply, so "00\r\n" becomes "00" and counts
                // as no error; any other text, including an empty reply, goes to ReportError.
                sErrorBuf = sErrorBuf.Replace("\r", "").Replace("\n", "");
                if (sErrorBuf != "00")
                {
                    string sErrMsg = bmCmd.ReportError(sErrorBuf);
                    // MessageBox.Show is modal, so the handler does not return until the operator
                    // closes the warning.
                    MessageBox.Show(sErrMsg, "Bus Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        // the PRESET value blinks while it is being set
        private void BlinkTick(int iChan, System.Windows.Threading.DispatcherTimer timer)
        {
            // bAny is true while the single, A or B channel of this module still has its blink
            // flag set.
            bool bAny = globalVar.bBlinkingSet[iChan] || globalVar.bBlinkingSetA[iChan] || globalVar.bBlinkingSetB[iChan];
            // The phase flips only while something blinks, and with nothing left it is forced to
            // false. With the phase false and only bBlinkingSetA set, it becomes true and the A
            // boxes turn yellow; the next tick makes it false and clears them.
            globalVar.bToggleBlinking[iChan] = bAny && !globalVar.bToggleBlinking[iChan];
            ShowBlink(iChan);
            // The timer stops on the tick that finds no flag set, after ShowBlink has cleared the
            // boxes, so an idle module's timer does not keep ticking.
            if (!bAny) timer.Stop();
        }

        // paints the blink phase of each channel of a module; a channel that no longer blinks is cleared
        private void ShowBlink(int iChan)
        {
            // A channel is painted only when its own flag and the module's shared phase are both
            // true, so all blinking channels of a module flash in step. For module 2 the strings
            // are "2", "2A" and "2B".
            SetBlink(iChan.ToString(), globalVar.bBlinkingSet[iChan] && globalVar.bToggleBlinking[iChan]);
            SetBlink(iChan + "A", globalVar.bBlinkingSetA[iChan] && globalVar.bToggleBlinking[iChan]);
            SetBlink(iChan + "B", globalVar.bBlinkingSetB[iChan] && globalVar.bToggleBlinking[iChan]);
        }

        /// <summary>
        /// Sets or clears the yellow highlight on two power boxes of one channel, fetched by
        /// PanelControl with the prefix "txtPower" or "StxtPower" and a channel string such as
        /// "3B".
        /// </summary>
        private void SetBlink(string sChan, bool bOn)
        {
            // The empty prefix and "S" make one pass for the txtPower prefix and one for the
            // StxtPower prefix, so both boxes of a channel always change together.
            foreach (string sTab in new[] { "", "S" })
            {
                TextBox tBox = PanelControl<TextBox>(sTab + "txtPower", sChan);
                // ClearValue removes the local background, so the box falls back to its style or
                // default value instead of a fixed colour.
                if (bOn) tBox.Background = ColorBrush("#ffff00");
                else tBox.ClearValue(Control.BackgroundProperty);
            }
        }

        // a channel's PRESET is set: its box is cleared at once, and the module's timer runs on while another channel blinks
        private void StopBlink(int iChan, System.Windows.Threading.DispatcherTimer timer)
        {
            // The caller has already cleared this channel's flag, so ShowBlink removes its
            // highlight at once instead of waiting for a tick; other channels of the module are
            // repainted in the current phase.
            ShowBlink(iChan);
            // The callers stop the timer just before this call, so it restarts only while another
            // channel of the same module still blinks; otherwise it stays stopped with all boxes
            // cleared.
            if (globalVar.bBlinkingSet[iChan] || globalVar.bBlinkingSetA[iChan] || globalVar.bBlinkingSetB[iChan]) timer.Start();
        }

        /// <summary>
        /// Each module's timer passes its own module number and itself, so BlinkTick can stop the
        /// very timer that raised the tick.
        /// </summary>
        private void blinkingDisplay1_Tick(object sender, EventArgs e) { BlinkTick(1, blinkingDisplay1); }
        private void blinkingDisplay2_Tick(object sender, EventArgs e) { BlinkTick(2, blinkingDisplay2); }
        private void blinkingDisplay3_Tick(object sender, EventArgs e) { BlinkTick(3, blinkingDisplay3); }
        private void blinkingDisplay4_Tick(object sender, EventArgs e) { BlinkTick(4, blinkingDisplay4); }

        // the "Simulation Mode" label blinks
        private void blinkSimLabel_Tick(object sender, EventArgs e)
        {
            // Hidden keeps the label's layout space, so nearby controls do not shift on each tick;
            // a label that is Collapsed becomes Visible on the first tick.
            txtInterface.Visibility = (txtInterface.Visibility == Visibility.Visible) ? Visibility.Hidden : Visibility.Visible;
        }
    }
}
