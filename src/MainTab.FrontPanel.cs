/*
 * Front-panel event handlers for a window that drives an instrument with up to four modules,
 * numbered 1 to 4, each either a single channel or a pair of channels A and B. Handlers work out
 * the module from the last character of the sender's name. They pick the channel from
 * globalVar.iDisplayModule and globalVar.iChannelSelected, or from the A/B radio buttons, then
 * write text commands through wrCommand, read and write set values through bmCmd, and repaint
 * buttons. Shared state lives in globalVar arrays indexed by module number. Each array comes in a
 * plain, A and B form, and the helpers near the end choose among them. Most command paths first
 * send "CHAN" with the channel option, or call SetProperChan, so that the following command goes
 * to that channel.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WelsaLix;

namespace WelsaLix
{
  /// <summary>
  /// Interaction logic for MainTab.xaml
  /// </summary>
  public partial class MainTab : Window
  {
    #region btnIncrement_Click
    /// <summary>
    /// Raises the set value of the button's channel by one resolution step. The module is the last
    /// character of the button name, for example "btnInc3" gives 3. A name that does not end in a
    /// digit makes int.Parse throw, and a digit outside 1 to 4 matches no branch, so nothing is
    /// sent.
    /// </summary>
    private void btnIncrement_Click(object sender, RoutedEventArgs e)
    {
      string tQuery = (sender as Button).Name;

      float tCurValue;
      string tRegCurOrVolt;
      string tCheckExistingState; 
      double tResolution;
      string strChannel = tQuery.Substring(tQuery.Length - 1);
      // iChan indexes every per-module globalVar array below, so these arrays must have at least
      // five entries; index 0 is not used here.
      int iChan = int.Parse(strChannel);

      #region shunt 1
      if (iChan == 1)
      {
        // *** display module; if module has only one shunt ***
        if (globalVar.iDisplayModule[iChan] == 1)
        {
          // The CHAN command goes out before the state is read or set, so the bus calls that
          // follow act on this channel.
          wrCommand.WriteData(0, "CHAN 1" + "\n");
          // The mode label's text, such as "CC", selects which stored value is stepped and which
          // resolution array getResolution reads.
          tRegCurOrVolt = lblModeS1.Content.ToString();
          tCheckExistingState = bmCmd.GetCurrentState("1", tRegCurOrVolt);
          tResolution = getResolution("1", tRegCurOrVolt);
          // float.Parse throws if the stored state is not a number, so the step stops before
          // anything is set. Worked example: state "1.50" with resolution 0.01 gives 1.51, which
          // is passed to SetCurrentState.
          tCurValue = float.Parse(tCheckExistingState);
          tCurValue = (float)(tCurValue + tResolution);
          bmCmd.SetCurrentState("1", tRegCurOrVolt, tCurValue);
          // The text box is refreshed only while its PRESET entry is open; the value is read back
          // from bmCmd so the box shows what was stored, not the local sum.
          if (globalVar.bPsValueIsBeingSet[iChan] == true)
          {
            txtPowerS1.Text = bmCmd.GetCurrentState("1", tRegCurOrVolt);
          }
        }
        else
        {
          // *** for shunt A ***
          if (rBtnChanA1.IsChecked == true)
          {
            wrCommand.WriteData(0, "CHAN 1A" + "\n");
            tRegCurOrVolt = lblModeD1A.Content.ToString();
            tCheckExistingState = bmCmd.GetCurrentState("1A", tRegCurOrVolt);
            tResolution = getResolution("1A", tRegCurOrVolt);
            tCurValue = float.Parse(tCheckExistingState);
            tCurValue = (float)(tCurValue + tResolution);
            bmCmd.SetCurrentState("1A", tRegCurOrVolt, tCurValue);
            // The A channel's PRESET flag lives in the A array but still uses the module number as
            // its index.
            if (globalVar.bPsValueIsBeingSetA[iChan] == true)
            {
              txtPowerD1A.Text = bmCmd.GetCurrentState("1A", tRegCurOrVolt);
            }
          }
          // *** for shunt B ***
          else if (rBtnChanB1.IsChecked == true)
          {
            // Same sequence as channel A, with the "1B" option, the B mode label and the B PRESET
            // flag.
            wrCommand.WriteData(0, "CHAN 1B" + "\n");
            tRegCurOrVolt = lblModeD1B.Content.ToString();
            tCheckExistingState = bmCmd.GetCurrentState("1B", tRegCurOrVolt);
            tResolution = getResolution("1B", tRegCurOrVolt);
            tCurValue = float.Parse(tCheckExistingState);
            tCurValue = (float)(tCurValue + tResolution);
            bmCmd.SetCurrentState("1B", tRegCurOrVolt, tCurValue);
            if (globalVar.bPsValueIsBeingSetB[iChan] == true)
            {
              txtPowerD1B.Text = bmCmd.GetCurrentState("1B", tRegCurOrVolt);
            }
          }
        }
      }
      #endregion
      #region shunt 2
      else if (iChan == 2)
      {
        // *** display module; if module has only one shunt ***
        if (globalVar.iDisplayModule[iChan] == 1)
        {
          // Module 2 repeats the module 1 sequence with the "2", "2A" and "2B" options and the
          // matching controls.
          wrCommand.WriteData(0, "CHAN 2" + "\n");
          tRegCurOrVolt = lblModeS2.Content.ToString();
          tCheckExistingState = bmCmd.GetCurrentState("2", tRegCurOrVolt);
          tResolution = getResolution("2", tRegCurOrVolt);
          tCurValue = float.Parse(tCheckExistingState);
          tCurValue = (float)(tCurValue + tResolution);
          bmCmd.SetCurrentState("2", tRegCurOrVolt, tCurValue);
          if (globalVar.bPsValueIsBeingSet[iChan] == true)
          {
            txtPowerS2.Text = bmCmd.GetCurrentState("2", tRegCurOrVolt);
          }
        }
        else
        {
          // *** for shunt A ***
          if (rBtnChanA2.IsChecked == true)
          {
            wrCommand.WriteData(0, "CHAN 2A" + "\n");
            tRegCurOrVolt = lblModeD2A.Content.ToString();
            tCheckExistingState = bmCmd.GetCurrentState("2A", tRegCurOrVolt);
            tResolution = getResolution("2A", tRegCurOrVolt);
            tCurValue = float.Parse(tCheckExistingState);
            tCurValue = (float)(tCurValue + tResolution);
            bmCmd.SetCurrentState("2A", tRegCurOrVolt, tCurValue);
            if (globalVar.bPsValueIsBeingSetA[iChan] == true)
            {
              txtPowerD2A.Text = bmCmd.GetCurrentState("2A", tRegCurOrVolt);
            }
          }
          // *** for shunt B ***
          else if (rBtnChanB2.IsChecked == true)
          {
            wrCommand.WriteData(0, "CHAN 2B" + "\n");
            tRegCurOrVolt = lblModeD2B.Content.ToString();
            tCheckExistingState = bmCmd.GetCurrentState("2B", tRegCurOrVolt);
            tResolution = getResolution("2B", tRegCurOrVolt);
            tCurValue = float.Parse(tCheckExistingState);
            tCurValue = (float)(tCurValue + tResolution);
            bmCmd.SetCurrentState("2B", tRegCurOrVolt, tCurValue);
            if (globalVar.bPsValueIsBeingSetB[iChan] == true)
            {
              txtPowerD2B.Text = bmCmd.GetCurrentState("2B", tRegCurOrVolt);
            }
          }
        }
      }
      #endregion
      #region shunt 3
      else if (iChan == 3)
      {
        // *** display module; if module has only one shunt ***
        if (globalVar.iDisplayModule[iChan] == 1)
        {
          // Module 3 follows the same order: select channel, read state, add resolution, store,
          // then refresh the box if PRESET is open.
          wrCommand.WriteData(0, "CHAN 3" + "\n");
          tRegCurOrVolt = lblModeS3.Content.ToString();
          tCheckExistingState = bmCmd.GetCurrentState("3", tRegCurOrVolt);
          tResolution = getResolution("3", tRegCurOrVolt);
          tCurValue = float.Parse(tCheckExistingState);
          tCurValue = (float)(tCurValue + tResolution);
          bmCmd.SetCurrentState("3", tRegCurOrVolt, tCurValue);
          if (globalVar.bPsValueIsBeingSet[iChan] == true)
          {
            txtPowerS3.Text = bmCmd.GetCurrentState("3", tRegCurOrVolt);
          }
        }
        else
        {
          // *** for shunt A ***
          if (rBtnChanA3.IsChecked == true)
          {
            wrCommand.WriteData(0, "CHAN 3A" + "\n");
            tRegCurOrVolt = lblModeD3A.Content.ToString();
            tCheckExistingState = bmCmd.GetCurrentState("3A", tRegCurOrVolt);
            tResolution = getResolution("3A", tRegCurOrVolt);
            tCurValue = float.Parse(tCheckExistingState);
            tCurValue = (float)(tCurValue + tResolution);
            bmCmd.SetCurrentState("3A", tRegCurOrVolt, tCurValue);
            if (globalVar.bPsValueIsBeingSetA[iChan] == true)
            {
              txtPowerD3A.Text = bmCmd.GetCurrentState("3A", tRegCurOrVolt);
            }
          }
          // *** for shunt B ***
          else if (rBtnChanB3.IsChecked == true)
          {
            wrCommand.WriteData(0, "CHAN 3B" + "\n");
            tRegCurOrVolt = lblModeD3B.Content.ToString();
            tCheckExistingState = bmCmd.GetCurrentState("3B", tRegCurOrVolt);
            tResolution = getResolution("3B", tRegCurOrVolt);
            tCurValue = float.Parse(tCheckExistingState);
            tCurValue = (float)(tCurValue + tResolution);
            bmCmd.SetCurrentState("3B", tRegCurOrVolt, tCurValue);
            if (globalVar.bPsValueIsBeingSetB[iChan] == true)
            {
              txtPowerD3B.Text = bmCmd.GetCurrentState("3B", tRegCurOrVolt);
            }           
          }
        }
      }
      #endregion
      #region shunt 4
      else if (iChan == 4)
      {
        // *** display module; if module has only one shunt ***
        if (globalVar.iDisplayModule[iChan] == 1)
        {
          // Module 4 follows the same order; only the control names and option strings change.
          wrCommand.WriteData(0, "CHAN 4" + "\n");
          tRegCurOrVolt = lblModeS4.Content.ToString();
          tCheckExistingState = bmCmd.GetCurrentState("4", tRegCurOrVolt);
          tResolution = getResolution("4", tRegCurOrVolt);
          tCurValue = float.Parse(tCheckExistingState);
          tCurValue = (float)(tCurValue + tResolution);
          bmCmd.SetCurrentState("4", tRegCurOrVolt, tCurValue);
          if (globalVar.bPsValueIsBeingSet[iChan] == true)
          {
            txtPowerS4.Text = bmCmd.GetCurrentState("4", tRegCurOrVolt);
          }
        }
        else
        {
          // *** for shunt A ***
          if (rBtnChanA4.IsChecked == true)
          {
            wrCommand.WriteData(0, "CHAN 4A" + "\n");
            tRegCurOrVolt = lblModeD4A.Content.ToString();
            tCheckExistingState = bmCmd.GetCurrentState("4A", tRegCurOrVolt);
            tResolution = getResolution("4A", tRegCurOrVolt);
            tCurValue = float.Parse(tCheckExistingState);
            tCurValue = (float)(tCurValue + tResolution);
            bmCmd.SetCurrentState("4A", tRegCurOrVolt, tCurValue);
            if (globalVar.bPsValueIsBeingSetA[iChan] == true)
            {
              txtPowerD4A.Text = bmCmd.GetCurrentState("4A", tRegCurOrVolt);
            }
          }
          // *** for shunt B ***
          else if (rBtnChanB4.IsChecked == true)
          {
            wrCommand.WriteData(0, "CHAN 4B" + "\n");
            tRegCurOrVolt = lblModeD4B.Content.ToString();
            tCheckExistingState = bmCmd.GetCurrentState("4B", tRegCurOrVolt);
            tResolution = getResolution("4B", tRegCurOrVolt);
            tCurValue = float.Parse(tCheckExistingState);
            tCurValue = (float)(tCurValue + tResolution);
            bmCmd.SetCurrentState("4B", tRegCurOrVolt, tCurValue);
            // Without braces only the next line depends on this test, which matches the braced
            // form of the other branches.
            if (globalVar.bPsValueIsBeingSetB[iChan] == true)
              txtPowerD4B.Text = bmCmd.GetCurrentState("4B", tRegCurOrVolt);
          }
        }
      }
      #endregion
    }
    #endregion

    #region toggleAllLoadState
    /// <summary>
    /// Turns every module's LOAD flag on or off at once and repaints the all-load button and the
    /// four module buttons. No command is written here, so the caller must send any instrument
    /// command itself.
    /// </summary>
    private void toggleAllLoadState(bool state)
    {
      globalVar.loadIsOn = state;
      // Indices 1 to 4 of the plain, A and B arrays are all set, so both channels of a dual module
      // follow the global state whatever channel is selected.
      for (int i = 1; i < 5; i++)
      {
        globalVar.bLdIsButtonPressed[i] = state;
        globalVar.bLdIsButtonPressedA[i] = state;
        globalVar.bLdIsButtonPressedB[i] = state;
      }

      // The on state uses the same highlight background, "#ffff00", that the other handlers use
      // for pressed buttons; the off state gives the all-load button a different background from
      // the four module buttons.
      if (state)
      {
        btnAllLOAD.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffff00"));
        btnAllLOAD.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#a2a2a2"));
        btnLOAD1.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffff00"));
        btnLOAD1.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#a2a2a2"));
        btnLOAD2.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffff00"));
        btnLOAD2.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#a2a2a2"));
        btnLOAD3.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffff00"));
        btnLOAD3.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#a2a2a2"));
        btnLOAD4.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffff00"));
        btnLOAD4.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#a2a2a2"));
      }
      else
      {
        btnAllLOAD.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
        btnAllLOAD.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#000000"));
        btnLOAD1.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#727272"));
        btnLOAD1.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
        btnLOAD2.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#727272"));
        btnLOAD2.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
        btnLOAD3.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#727272"));
        btnLOAD3.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
        btnLOAD4.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#727272"));
        btnLOAD4.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
      }
    }
    #endregion

    #region getResolution
    /// <summary>
    /// Returns the step size for a channel and mode. module is an option such as "2" or "2B", and
    /// mode is the text of a mode label. Modes other than "CC", "CR", "CV" and "CP", such as "LED",
    /// return 0, so increment and decrement then store the value unchanged.
    /// </summary>
    private double getResolution(string module, string mode)
    {
      Double iResult = 0; ;
      // Fresh helper instances replace the shared dmCmd and rrMethod properties on every call, so
      // later handlers use these new objects.
      rrMethod = new RegClass.registryCall();
      dmCmd = new DisplayClass.displayMethods();
      int tSelectedShunt;
      string tSelectedOption;
      // QueryChannel returns the shunt index used to read the resolution arrays below; the string
      // output is not used here.
      dmCmd.QueryChannel(module, out tSelectedShunt, out tSelectedOption);
      // getRegResolution runs before any resolution array is read, so the arrays read below are
      // the ones in place after that call.
      rrMethod.getRegResolution(module);
      if (globalVar.iDisplayModule[tSelectedShunt] == 1)
      {
        if (mode == "CC") iResult = globalVar.dCCresolution[tSelectedShunt];
        else if (mode == "CR") iResult = globalVar.dCRresolution[tSelectedShunt];
        else if (mode == "CV") iResult = globalVar.dCVresolution[tSelectedShunt];
        else if (mode == "CP") iResult = globalVar.dCPresolution[tSelectedShunt];
      }
      else
      {
        // Each branch reads the same array for a given mode, so for now the single/dual and A/B
        // tests do not change the result.
        if (globalVar.iChannelSelected[tSelectedShunt] == 1)
        {
          if (mode == "CC") iResult = globalVar.dCCresolution[tSelectedShunt];
          else if (mode == "CR") iResult = globalVar.dCRresolution[tSelectedShunt];
          else if (mode == "CV") iResult = globalVar.dCVresolution[tSelectedShunt];
          else if (mode == "CP") iResult = globalVar.dCPresolution[tSelectedShunt];
        }
        else
        {
          if (mode == "CC") iResult = globalVar.dCCresolution[tSelectedShunt];
          else if (mode == "CR") iResult = globalVar.dCRresolution[tSelectedShunt];
          else if (mode == "CV") iResult = globalVar.dCVresolution[tSelectedShunt];
          else if (mode == "CP") iResult = globalVar.dCPresolution[tSelectedShunt];
        }
      }
      return iResult;
    }
    #endregion
    #region btnDecrement_Click
    /// <summary>
    /// Lowers the set value of the button's channel by one resolution step. It follows the same
    /// module and channel choice as btnIncrement_Click, and keeps the result above zero.
    /// </summary>
    private void btnDecrement_Click(object sender, RoutedEventArgs e)
    {
      string tQuery = (sender as Button).Name;

      float tCurValue;
      string tRegCurOrVolt;
      string tCheckExistingState;
      double tResolution;
      string strChannel = tQuery.Substring(tQuery.Length - 1);
      int iChan = int.Parse(strChannel);

      #region shunt 1
      if (iChan == 1)
      {
        // *** display module; if module has only one shunt ***
        if (globalVar.iDisplayModule[iChan] == 1)
        {
          wrCommand.WriteData(0, "CHAN 1" + "\n");
          tRegCurOrVolt = lblModeS1.Content.ToString();
          tCheckExistingState = bmCmd.GetCurrentState("1", tRegCurOrVolt);
          tResolution = getResolution("1", tRegCurOrVolt);
          tCurValue = float.Parse(tCheckExistingState);
          // The float cast of the double difference happens before the clamp, so the clamp tests
          // the stored precision.
          tCurValue = (float)(tCurValue - tResolution);
          // Results at or below zero become 0.01. Example: 0.02 minus 0.05 gives -0.03, which is
          // stored as 0.01.
          if (tCurValue <= 0) tCurValue = 0.01f;
          bmCmd.SetCurrentState("1", tRegCurOrVolt, tCurValue);
          if (globalVar.bPsValueIsBeingSet[iChan] == true)
          {
            txtPowerS1.Text = bmCmd.GetCurrentState("1", tRegCurOrVolt);
          }
        }
        else
        {
          // *** for shunt A ***
          if (rBtnChanA1.IsChecked == true)
          {
            // Channel A of a dual module, chosen by rBtnChanA1 as in the increment path.
            wrCommand.WriteData(0, "CHAN 1A" + "\n");
            tRegCurOrVolt = lblModeD1A.Content.ToString();
            tCheckExistingState = bmCmd.GetCurrentState("1A", tRegCurOrVolt);
            tResolution = getResolution("1A", tRegCurOrVolt);
            tCurValue = float.Parse(tCheckExistingState);
            tCurValue = (float)(tCurValue - tResolution);
            if (tCurValue <= 0) tCurValue = 0.01f;
            bmCmd.SetCurrentState("1A", tRegCurOrVolt, tCurValue);
            if (globalVar.bPsValueIsBeingSetA[iChan] == true)
            {
              txtPowerD1A.Text = bmCmd.GetCurrentState("1A", tRegCurOrVolt);
            }
          }
          // *** for shunt B ***
          else if (rBtnChanB1.IsChecked == true)
          {
            wrCommand.WriteData(0, "CHAN 1B" + "\n");
            tRegCurOrVolt = lblModeD1B.Content.ToString();
            tCheckExistingState = bmCmd.GetCurrentState("1B", tRegCurOrVolt);
            tResolution = getResolution("1B", tRegCurOrVolt);
            tCurValue = float.Parse(tCheckExistingState);
            tCurValue = (float)(tCurValue - tResolution);
            if (tCurValue <= 0) tCurValue = 0.01f;
            bmCmd.SetCurrentState("1B", tRegCurOrVolt, tCurValue);
            if (globalVar.bPsValueIsBeingSetB[iChan] == true)
            {
              txtPowerD1B.Text = bmCmd.GetCurrentState("1B", tRegCurOrVolt);
            }
          }
        }
      }
      #endregion
      #region shunt 2
      else if (iChan == 2)
      {
        // *** display module; if module has only one shunt ***
        if (globalVar.iDisplayModule[iChan] == 1)
        {
          // Module 2 repeats the clamped decrement with its own labels and option strings.
          wrCommand.WriteData(0, "CHAN 2" + "\n");
          tRegCurOrVolt = lblModeS2.Content.ToString();
          tCheckExistingState = bmCmd.GetCurrentState("2", tRegCurOrVolt);
          tResolution = getResolution("2", tRegCurOrVolt);
          tCurValue = float.Parse(tCheckExistingState);
          tCurValue = (float)(tCurValue - tResolution);
          if (tCurValue <= 0) tCurValue = 0.01f;
          bmCmd.SetCurrentState("2", tRegCurOrVolt, tCurValue);
          if (globalVar.bPsValueIsBeingSet[iChan] == true)
          {
            txtPowerS2.Text = bmCmd.GetCurrentState("2", tRegCurOrVolt);
          }
        }
        else
        {
          // *** for shunt A ***
          if (rBtnChanA2.IsChecked == true)
          {
            wrCommand.WriteData(0, "CHAN 2A" + "\n");
            tRegCurOrVolt = lblModeD2A.Content.ToString();
            tCheckExistingState = bmCmd.GetCurrentState("2A", tRegCurOrVolt);
            tResolution = getResolution("2A", tRegCurOrVolt);
            tCurValue = float.Parse(tCheckExistingState);
            tCurValue = (float)(tCurValue - tResolution);
            if (tCurValue <= 0) tCurValue = 0.01f;
            bmCmd.SetCurrentState("2A", tRegCurOrVolt, tCurValue);
            if (globalVar.bPsValueIsBeingSetA[iChan] == true)
            {
              txtPowerD2A.Text = bmCmd.GetCurrentState("2A", tRegCurOrVolt);
            }
          }
          // *** for shunt B ***
          else if (rBtnChanB2.IsChecked == true)
          {
            wrCommand.WriteData(0, "CHAN 2B" + "\n");
            tRegCurOrVolt = lblModeD2B.Content.ToString();
            tCheckExistingState = bmCmd.GetCurrentState("2B", tRegCurOrVolt);
            tResolution = getResolution("2B", tRegCurOrVolt);
            tCurValue = float.Parse(tCheckExistingState);
            tCurValue = (float)(tCurValue - tResolution);
            if (tCurValue <= 0) tCurValue = 0.01f;
            bmCmd.SetCurrentState("2B", tRegCurOrVolt, tCurValue);
            if (globalVar.bPsValueIsBeingSetB[iChan] == true)
            {
              txtPowerD2B.Text = bmCmd.GetCurrentState("2B", tRegCurOrVolt);
            }
          }
        }
      }
      #endregion
      #region shunt 3
      else if (iChan == 3)
      {
        // *** display module; if module has only one shunt ***
        if (globalVar.iDisplayModule[iChan] == 1)
        {
          // Module 3 repeats the clamped decrement with its own labels and option strings.
          wrCommand.WriteData(0, "CHAN 3" + "\n");
          tRegCurOrVolt = lblModeS3.Content.ToString();
          tCheckExistingState = bmCmd.GetCurrentState("3", tRegCurOrVolt);
          tResolution = getResolution("3", tRegCurOrVolt);
          tCurValue = float.Parse(tCheckExistingState);
          tCurValue = (float)(tCurValue - tResolution);
          if (tCurValue <= 0) tCurValue = 0.01f;
          bmCmd.SetCurrentState("3", tRegCurOrVolt, tCurValue);
          if (globalVar.bPsValueIsBeingSet[iChan] == true)
          {
            txtPowerS3.Text = bmCmd.GetCurrentState("3", tRegCurOrVolt);
          }
        }
        else
        {
          // *** for shunt A ***
          if (rBtnChanA3.IsChecked == true)
          {
            wrCommand.WriteData(0, "CHAN 3A" + "\n");
            tRegCurOrVolt = lblModeD3A.Content.ToString();
            tCheckExistingState = bmCmd.GetCurrentState("3A", tRegCurOrVolt);
            tResolution = getResolution("3A", tRegCurOrVolt);
            tCurValue = float.Parse(tCheckExistingState);
            tCurValue = (float)(tCurValue - tResolution);
            if (tCurValue <= 0) tCurValue = 0.01f;
            bmCmd.SetCurrentState("3A", tRegCurOrVolt, tCurValue);
            if (globalVar.bPsValueIsBeingSetA[iChan] == true)
            {
              txtPowerD3A.Text = bmCmd.GetCurrentState("3A", tRegCurOrVolt);
            }
          }
          // *** for shunt B ***
          else if (rBtnChanB3.IsChecked == true)
          {
            wrCommand.WriteData(0, "CHAN 3B" + "\n");
            tRegCurOrVolt = lblModeD3B.Content.ToString();
            tCheckExistingState = bmCmd.GetCurrentState("3B", tRegCurOrVolt);
            tResolution = getResolution("3B", tRegCurOrVolt);
            tCurValue = float.Parse(tCheckExistingState);
            tCurValue = (float)(tCurValue - tResolution);
            if (tCurValue <= 0) tCurValue = 0.01f;
            bmCmd.SetCurrentState("3B", tRegCurOrVolt, tCurValue);
            if (globalVar.bPsValueIsBeingSetB[iChan] == true)
            {
              txtPowerD3B.Text = bmCmd.GetCurrentState("3B", tRegCurOrVolt);
            }
          }
        }
      }
      #endregion
      #region shunt 4
      else if (iChan == 4)
      {
        // *** display module; if module has only one shunt ***
        if (globalVar.iDisplayModule[iChan] == 1)
        {
          // Module 4 repeats the clamped decrement; its B branch puts the refresh on the same line
          // as its test.
          wrCommand.WriteData(0, "CHAN 4" + "\n");
          tRegCurOrVolt = lblModeS4.Content.ToString();
          tCheckExistingState = bmCmd.GetCurrentState("4", tRegCurOrVolt);
          tResolution = getResolution("4", tRegCurOrVolt);
          tCurValue = float.Parse(tCheckExistingState);
          tCurValue = (float)(tCurValue - tResolution);
          if (tCurValue <= 0) tCurValue = 0.01f;
          bmCmd.SetCurrentState("4", tRegCurOrVolt, tCurValue);
          if (globalVar.bPsValueIsBeingSet[iChan] == true)
          {
            txtPowerS4.Text = bmCmd.GetCurrentState("4", tRegCurOrVolt);
          }
        }
        else
        {
          // *** for shunt A ***
          if (rBtnChanA4.IsChecked == true)
          {
            wrCommand.WriteData(0, "CHAN 4A" + "\n");
            tRegCurOrVolt = lblModeD4A.Content.ToString();
            tCheckExistingState = bmCmd.GetCurrentState("4A", tRegCurOrVolt);
            tResolution = getResolution("4A", tRegCurOrVolt);
            tCurValue = float.Parse(tCheckExistingState);
            tCurValue = (float)(tCurValue - tResolution);
            if (tCurValue <= 0) tCurValue = 0.01f;
            bmCmd.SetCurrentState("4A", tRegCurOrVolt, tCurValue);
            if (globalVar.bPsValueIsBeingSetA[iChan] == true)
            {
              txtPowerD4A.Text = bmCmd.GetCurrentState("4A", tRegCurOrVolt);
            }
          }
          // *** for shunt B ***
          else if (rBtnChanB4.IsChecked == true)
          {
            wrCommand.WriteData(0, "CHAN 4B" + "\n");
            tRegCurOrVolt = lblModeD4B.Content.ToString();
            tCheckExistingState = bmCmd.GetCurrentState("4B", tRegCurOrVolt);
            tResolution = getResolution("4B", tRegCurOrVolt);
            tCurValue = float.Parse(tCheckExistingState);
            tCurValue = (float)(tCurValue - tResolution);
            if (tCurValue <= 0) tCurValue = 0.01f;
            bmCmd.SetCurrentState("4B", tRegCurOrVolt, tCurValue);
            if (globalVar.bPsValueIsBeingSetB[iChan] == true) txtPowerD4B.Text = bmCmd.GetCurrentState("4B", tRegCurOrVolt);
          }
        }
      }
      #endregion
    }
    #endregion

    #region btnStart_Stop

    // *** used as command if issued from start/stop button ***
    public void btnStartStop_Click(object sender, RoutedEventArgs e)
    {
      // Starts or stops a test on the channel named by the button. If a Short, OPP or OCP mode is
      // pressed, that configuration is sent first, so START runs the chosen test.
      string tQuery = (sender as Button).Name;
      wrCommand = new CommClass.procCommands();
      dmCmd = new DisplayClass.displayMethods();
      int tSelectedShunt;
      string tSelectedOption;
      // tSelectedShunt indexes the per-shunt flag arrays and tSelectedOption, such as "1A", is
      // used for the CHAN command and for finding buttons by name.
      dmCmd.QueryChannel(tQuery, out tSelectedShunt, out tSelectedOption);
      wrCommand.WriteData(0, "CHAN " + tSelectedOption + "\n");

      string btnShortName = "btnShort" + tSelectedOption;
      // FindName needs buttons named exactly "btnShort", "btnOPP" and "btnOCP" plus the option.
      // Their backgrounds are set below without a null check, so a missing button throws on the
      // stop path.
      Button btnShorted = (Button)this.FindName(btnShortName);

      string btnOppName = "btnOPP" + tSelectedOption;
      Button btnOppLocated = (Button)this.FindName(btnOppName);

      string btnOcpName = "btnOCP" + tSelectedOption;
      Button btnOcpLocated = (Button)this.FindName(btnOcpName);

      // Only one TCONFIG goes out, checked in the order Short, OPP, OCP. The three click handlers
      // keep at most one of them pressed.
      if (globalVar.bShortIsButtonPressed[tSelectedShunt] == true) wrCommand.WriteData(0, "TCONFIG SHORT\n");
      else if (globalVar.bOPPIsButtonPressed[tSelectedShunt] == true) wrCommand.WriteData(0, "TCONFIG OPP\n");
      else if (globalVar.bOCPIsButtonPressed[tSelectedShunt] == true) wrCommand.WriteData(0, "TCONFIG OCP\n");

      // The start/stop flag is a toggle. Stopping also clears all three test modes and their
      // highlights, so the next START runs without a test configuration unless one is pressed
      // again.
      if (globalVar.bSSIsButtonPressed[tSelectedShunt] == true)
      {
        wrCommand.WriteData(0, "STOP\n");
        globalVar.bSSIsButtonPressed[tSelectedShunt] = false;
        btnShorted.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#e3e3e3"));
        btnOppLocated.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#e3e3e3"));
        btnOcpLocated.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#e3e3e3"));
        globalVar.bShortIsButtonPressed[tSelectedShunt] = false;
        globalVar.bOPPIsButtonPressed[tSelectedShunt] = false;
        globalVar.bOCPIsButtonPressed[tSelectedShunt] = false;
      }
      else
      {
        wrCommand.WriteData(0, "START\n");
        globalVar.bSSIsButtonPressed[tSelectedShunt] = true;
      }
    }
    #endregion

    #region btnShort_MouseRightButtonDown
    /// <summary>
    /// Right-click opens the Short settings pop-up for the module's selected channel. This picks
    /// the option string with the same rule as SelectedChannel, so any iChannelSelected value other
    /// than 1 means B.
    /// </summary>
    private void btnShort_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      // A new GenericWin is created for each right-click and kept in agCmd.
      agCmd = new GenericWin();
      wrCommand = new CommClass.procCommands();
      string tQuery = (sender as Button).Name;
      string strChannel = tQuery.Substring(tQuery.Length - 1);
      int iChan = int.Parse(strChannel);

      if (iChan == 1)
      {
        if (globalVar.iDisplayModule[iChan] == 1) agCmd.QueryShortSettings("1");
        else
        {
          if (globalVar.iChannelSelected[iChan] == 1) agCmd.QueryShortSettings("1A");
          else agCmd.QueryShortSettings("1B");
        }
      }
      else if (iChan == 2)
      {
        if (globalVar.iDisplayModule[iChan] == 1) agCmd.QueryShortSettings("2");
        else
        {
          if (globalVar.iChannelSelected[iChan] == 1) agCmd.QueryShortSettings("2A");
          else agCmd.QueryShortSettings("2B");
        }
      }
      else if (iChan == 3)
      {
        if (globalVar.iDisplayModule[iChan] == 1) agCmd.QueryShortSettings("3");
        else
        {
          if (globalVar.iChannelSelected[iChan] == 1) agCmd.QueryShortSettings("3A");
          else agCmd.QueryShortSettings("3B");
        }
      }
      else if (iChan == 4)
      {
        if (globalVar.iDisplayModule[iChan] == 1) agCmd.QueryShortSettings("4");
        else
        {
          if (globalVar.iChannelSelected[iChan] == 1) agCmd.QueryShortSettings("4A");
          else agCmd.QueryShortSettings("4B");
        }
      }
    }
    #endregion

    #region btnShort_Click
    /// <summary>
    /// Toggles the Short test mode for the channel named by the button. Any change first stops a
    /// running test, and the start flag is cleared so the next start/stop click sends START.
    /// </summary>
    private void btnShort_Click(object sender, RoutedEventArgs e)
    {
      string tQuery = (sender as Button).Name;

      wrCommand = new CommClass.procCommands();
      dmCmd = new DisplayClass.displayMethods();
      int tSelectedShunt;
      string tSelectedOption;
      dmCmd.QueryChannel(tQuery, out tSelectedShunt, out tSelectedOption);
      wrCommand.WriteData(0, "CHAN " + tSelectedOption + "\n");

      string btnShortName = "btnShort" + tSelectedOption;
      Button btnShorted = (Button)this.FindName(btnShortName);

      string btnOppName = "btnOPP" + tSelectedOption;
      Button btnOppLocated = (Button)this.FindName(btnOppName);

      string btnOcpName = "btnOCP" + tSelectedOption;
      Button btnOcpLocated = (Button)this.FindName(btnOcpName);

      // STOP is written on both the on and the off path, before the flag test.
      wrCommand.WriteData(0, "STOP\n");
      globalVar.bSSIsButtonPressed[tSelectedShunt] = false;

      // Turning Short on clears OPP and OCP, both in globalVar and in the button colors, so at
      // most one test mode is ever pressed. Turning it off touches only the Short button.
      if (globalVar.bShortIsButtonPressed[tSelectedShunt] == false)
      {
        btnShorted.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffff00"));
        btnOppLocated.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#e3e3e3"));
        btnOcpLocated.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#e3e3e3"));

        globalVar.bShortIsButtonPressed[tSelectedShunt] = true;
        globalVar.bOPPIsButtonPressed[tSelectedShunt] = false;
        globalVar.bOCPIsButtonPressed[tSelectedShunt] = false;
      }
      else
      {
        globalVar.bShortIsButtonPressed[tSelectedShunt] = false;
        btnShorted.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#e3e3e3"));
      }
    }
    #endregion

    #region btnOPP_MouseRightButtonDown
    /// <summary>
    /// Right-click opens the OPP settings pop-up for the module's selected channel, with the same
    /// channel rule as the Short pop-up.
    /// </summary>
    private void btnOPP_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      agCmd = new GenericWin();
      wrCommand = new CommClass.procCommands();
      string tQuery = (sender as Button).Name;
      string strChannel = tQuery.Substring(tQuery.Length - 1);
      int iChan = int.Parse(strChannel);

      if (iChan == 1)
      {
        if (globalVar.iDisplayModule[iChan] == 1) agCmd.QueryOPPsettings("1");
        else
        {
          if (globalVar.iChannelSelected[iChan] == 1) agCmd.QueryOPPsettings("1A");
          else agCmd.QueryOPPsettings("1B");
        }
      }
      else if (iChan == 2)
      {
        if (globalVar.iDisplayModule[iChan] == 1) agCmd.QueryOPPsettings("2");
        else
        {
          if (globalVar.iChannelSelected[iChan] == 1) agCmd.QueryOPPsettings("2A");
          else agCmd.QueryOPPsettings("2B");
        }
      }
      else if (iChan == 3)
      {
        if (globalVar.iDisplayModule[iChan] == 1) agCmd.QueryOPPsettings("3");
        else
        {
          if (globalVar.iChannelSelected[iChan] == 1) agCmd.QueryOPPsettings("3A");
          else agCmd.QueryOPPsettings("3B");
        }
      }
      else if (iChan == 4)
      {
        if (globalVar.iDisplayModule[iChan] == 1) agCmd.QueryOPPsettings("4");
        else
        {
          if (globalVar.iChannelSelected[iChan] == 1) agCmd.QueryOPPsettings("4A");
          else agCmd.QueryOPPsettings("4B");
        }
      }
    }
    #endregion

    #region btnOPP_Click
    /// <summary>
    /// Toggles the OPP test mode in the same way as btnShort_Click: select channel, STOP, clear the
    /// start flag, then set OPP and clear the other two, or clear OPP alone.
    /// </summary>
    private void btnOPP_Click(object sender, RoutedEventArgs e)
    {
      string tQuery = (sender as Button).Name;

      wrCommand = new CommClass.procCommands();
      dmCmd = new DisplayClass.displayMethods();
      int tSelectedShunt;
      string tSelectedOption;
      dmCmd.QueryChannel(tQuery, out tSelectedShunt, out tSelectedOption);
      wrCommand.WriteData(0, "CHAN " + tSelectedOption + "\n");

      string btnShortName = "btnShort" + tSelectedOption;
      Button btnShorted = (Button)this.FindName(btnShortName);

      string btnOppName = "btnOPP" + tSelectedOption;
      Button btnOppLocated = (Button)this.FindName(btnOppName);

      string btnOcpName = "btnOCP" + tSelectedOption;
      Button btnOcpLocated = (Button)this.FindName(btnOcpName);

      wrCommand.WriteData(0, "STOP\n");
      globalVar.bSSIsButtonPressed[tSelectedShunt] = false;

      // Setting OPP clears Short and OCP so that btnStartStop_Click finds only one pressed mode.
      if (globalVar.bOPPIsButtonPressed[tSelectedShunt] == false)
      {
        btnOppLocated.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffff00"));
        btnShorted.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#e3e3e3"));
        btnOcpLocated.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#e3e3e3"));

        globalVar.bOPPIsButtonPressed[tSelectedShunt] = true;
        globalVar.bOCPIsButtonPressed[tSelectedShunt] = false;
        globalVar.bShortIsButtonPressed[tSelectedShunt] = false;
      }
      else
      {
        globalVar.bOPPIsButtonPressed[tSelectedShunt] = false;
        btnOppLocated.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#e3e3e3"));
      }
    }
    #endregion


    #region helper properties
    /// <summary>
    /// Shared helpers built with the window. Several handlers replace dmCmd, wrCommand and agCmd
    /// with new instances, and the shorter handlers below use whatever instance is current. agCmd
    /// starts null and is set before each pop-up call.
    /// </summary>
    private DisplayClass.displayMethods dmCmd { get; set; } = new DisplayClass.displayMethods();
    private CommClass.procCommands wrCommand { get; set; } = new CommClass.procCommands();
    private BusClass.busMethods bmCmd { get; set; } = new BusClass.busMethods();
    private GenericWin agCmd { get; set; }
    private RegClass.registryCall rrMethod { get; set; } = new RegClass.registryCall();
    #endregion

    #region instrument setters (the code holds only their queries)
    /// <summary>
    /// Command texts written by the channel toggles; each pair is chosen by the new flag value,
    /// with the first text used when the flag turns on.
    /// </summary>
    private const string sLoadOn = "LOAD ON\n", sLoadOff = "LOAD OFF\n";
    private const string sDynOn = "DYN ON\n", sDynOff = "DYN OFF\n";
    private const string sLevelHigh = "LEV HIGH\n", sLevelLow = "LEV LOW\n";
    /// <summary>
    /// The range toggle sends "RANG 2" when its flag turns on and "RANG 1" when it turns off.
    /// </summary>
    private const string sRangeHigh = "RANG 2\n", sRangeLow = "RANG 1\n";
    private const string sDimOn = "DIM ON\n", sDimOff = "DIM OFF\n";
    /// <summary>
    /// The position in this array is the mode number stored in the sMode arrays: 0 CC, 1 CR, 2 CV,
    /// 3 CP, 4 LED.
    /// </summary>
    private static readonly string[] sModeNames = { "CC", "CR", "CV", "CP", "LED" };
    #endregion

    #region module helpers
    // module number: the last character of the sender's name
    private int ModuleOf(object sender)
    {
      // Example: "btnLOAD3" gives 3. A name whose last character is not a digit throws
      // FormatException, and a sender that is not a FrameworkElement throws InvalidCastException.
      string tName = ((FrameworkElement)sender).Name;
      return int.Parse(tName.Substring(tName.Length - 1));
    }

    // "1" for a single module, "1A" or "1B" for the selected channel of a dual module
    private string SelectedChannel(int iChan)
    {
      // Example: module 2 with iDisplayModule[2] == 1 gives "2". Otherwise iChannelSelected[2] ==
      // 1 gives "2A", and any other value gives "2B".
      if (globalVar.iDisplayModule[iChan] == 1) return iChan.ToString();
      return iChan + (globalVar.iChannelSelected[iChan] == 1 ? "A" : "B");
    }

    // the single, A or B array of the selected channel
    private T[] SelectedArray<T>(int iChan, T[] single, T[] chanA, T[] chanB)
    {
      // Uses the same selection rule as SelectedChannel, so the array returned always matches the
      // channel string for the same module.
      if (globalVar.iDisplayModule[iChan] == 1) return single;
      return (globalVar.iChannelSelected[iChan] == 1) ? chanA : chanB;
    }

    // control of a channel's display panel: ("txtPower", "1") -> txtPowerS1, ("txtPower", "1A") -> txtPowerD1A
    private T PanelControl<T>(string sBase, string sChan) where T : class
    {
      // Returns null when no element has that name or it is not a T, and callers use the result
      // without a check. A one-character channel means a single module, which gets the "S" infix;
      // two characters mean a dual channel, which gets "D".
      return this.FindName(sBase + (sChan.Length == 1 ? "S" : "D") + sChan) as T;
    }

    private static Brush ColorBrush(string sColor)
    {
      // ColorConverter.ConvertFromString throws FormatException for a string it cannot parse; all
      // callers here pass "#rrggbb" literals.
      return new SolidColorBrush((Color)ColorConverter.ConvertFromString(sColor));
    }

    private static bool IsLedModel(string sModel)
    {
      // Exact, case-sensitive match against a fixed list of model strings; only these models may
      // step into LED mode in btnMODE_Click.
      return sModel == "41D3024" || sModel == "41D5012" || sModel == "41D5024" || sModel == "42D5003" ||
             sModel == "41D3002" || sModel == "41D5002" || sModel == "41D1020" || sModel == "42D5006";
    }

    // LOAD, DYN, RANGE and LEVEL: flip the flag of the selected channel, send it, repaint
    private void ToggleChannelFlag(int iChan, bool[] single, bool[] chanA, bool[] chanB, string sCmdOn, string sCmdOff)
    {
      // The flag array comes from the current single/dual and A/B selection, but the index is
      // always the module number.
      bool[] tFlags = SelectedArray(iChan, single, chanA, chanB);
      bool tNext = !tFlags[iChan];
      // SetProperChan runs before WriteData so the on/off command follows the channel selection;
      // the flag is stored only after the write, then UpdateMainFrame redraws the module.
      SetProperChan(iChan.ToString());
      wrCommand.WriteData(0, tNext ? sCmdOn : sCmdOff);
      tFlags[iChan] = tNext;
      UpdateMainFrame(iChan);
    }

    // an open PRESET entry follows a change of mode or level
    private void RefreshPresetDisplay(int iChan)
    {
      string tChan = SelectedChannel(iChan);
      // Nothing changes unless the selected channel's PRESET entry is open. The unit label and the
      // value box then follow the mode label, with the value read back from bmCmd.
      if (!PresetEditFlags(tChan)[iChan]) return;
      string tMode = PanelControl<Label>("lblMode", tChan).Content.ToString();
      PanelControl<Label>("lblPower", tChan).Content = dmCmd.GetModeUnit(tMode);
      PanelControl<TextBox>("txtPower", tChan).Text = bmCmd.GetCurrentState(tChan, tMode);
    }
    #endregion

    #region btnPreset_Click
    private void btnPreset_Click(object sender, RoutedEventArgs e)
    {
      // The preset button's name goes to pressPresetBtn before ShowBlink is called for the module
      // the name ends with.
      pressPresetBtn((sender as Button).Name);
      ShowBlink(ModuleOf(sender));
    }
    #endregion

    #region settings pop-ups
    /// <summary>
    /// Each settings button opens its pop-up on a new GenericWin for the module's selected channel,
    /// found with SelectedChannel.
    /// </summary>
    private void btnLimit_Click(object sender, RoutedEventArgs e)
    {
      agCmd = new GenericWin();
      agCmd.QueryLimitSettings(SelectedChannel(ModuleOf(sender)));
    }

    private void btnDYNsetting_Click(object sender, RoutedEventArgs e)
    {
      agCmd = new GenericWin();
      agCmd.QueryDYNsettings(SelectedChannel(ModuleOf(sender)));
    }

    private void btnConfig_Click(object sender, RoutedEventArgs e)
    {
      agCmd = new GenericWin();
      agCmd.QueryConfigSettings(SelectedChannel(ModuleOf(sender)));
    }

    private void btnDIMsettings_Click(object sender, RoutedEventArgs e)
    {
      agCmd = new GenericWin();
      agCmd.QueryDIMsettings(SelectedChannel(ModuleOf(sender)));
    }

    private void btnOCP_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      agCmd = new GenericWin();
      agCmd.QueryOCPsettings(SelectedChannel(ModuleOf(sender)));
    }

    /// <summary>
    /// Right-click on the step buttons opens the resolution settings, which relate to the step
    /// getResolution reads.
    /// </summary>
    private void btnIncDec_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      agCmd = new GenericWin();
      agCmd.QueryResSettings(SelectedChannel(ModuleOf(sender)));
    }
    #endregion

    #region channel toggles
    /// <summary>
    /// LOAD, DYN and RANGE each flip the flag for the selected channel through ToggleChannelFlag,
    /// passing their own plain, A and B arrays and command pair.
    /// </summary>
    private void btnLOAD_Click(object sender, RoutedEventArgs e)
    {
      ToggleChannelFlag(ModuleOf(sender), globalVar.bLdIsButtonPressed, globalVar.bLdIsButtonPressedA, globalVar.bLdIsButtonPressedB, sLoadOn, sLoadOff);
    }

    private void btnDYN_Click(object sender, RoutedEventArgs e)
    {
      ToggleChannelFlag(ModuleOf(sender), globalVar.bDYNIsButtonPressed, globalVar.bDYNIsButtonPressedA, globalVar.bDYNIsButtonPressedB, sDynOn, sDynOff);
    }

    private void btnRange_Click(object sender, RoutedEventArgs e)
    {
      ToggleChannelFlag(ModuleOf(sender), globalVar.bRngIsButtonPressed, globalVar.bRngIsButtonPressedA, globalVar.bRngIsButtonPressedB, sRangeHigh, sRangeLow);
    }

    private void btnLEVEL_Click(object sender, RoutedEventArgs e)
    {
      int iChan = ModuleOf(sender);
      // LEVEL toggles like the others, and then an open PRESET entry is refreshed for the new
      // level.
      ToggleChannelFlag(iChan, globalVar.bLVLIsButtonPressed, globalVar.bLVLIsButtonPressedA, globalVar.bLVLIsButtonPressedB, sLevelHigh, sLevelLow);
      RefreshPresetDisplay(iChan);
    }

    // CC, CR, CV, CP and, on LED models, LED
    private void btnMODE_Click(object sender, RoutedEventArgs e)
    {
      // Steps the selected channel's mode in order CC, CR, CV, CP, then LED on LED models, then
      // back to CC. The stored mode is a number kept as a string.
      int iChan = ModuleOf(sender);
      string[] tModes = SelectedArray(iChan, globalVar.sMode, globalVar.sModeA, globalVar.sModeB);
      int tMode;
      // A stored mode that does not parse counts as 0, so the click moves to 1, CR.
      if (!int.TryParse(tModes[iChan], out tMode)) tMode = 0;
      tMode++;
      // Worked example: stored "3" (CP) becomes 4. On a model not in IsLedModel that wraps to 0
      // (CC); on an LED model it becomes LED. Stored "4" becomes 5, which wraps to 0 on any model.
      if (tMode > 4 || (tMode == 4 && !IsLedModel(globalVar.sModelStr[iChan]))) tMode = 0;
      SetProperChan(iChan.ToString());
      // The mode is written to the instrument before the array is updated, then the frame is
      // redrawn and an open PRESET entry picks up the new unit and value.
      wrCommand.WriteData(0, "MODE " + sModeNames[tMode] + "\n");
      tModes[iChan] = tMode.ToString();
      UpdateMainFrame(iChan);
      RefreshPresetDisplay(iChan);
    }

    private void btnDIM_Click(object sender, RoutedEventArgs e)
    {
      int iChan = ModuleOf(sender);
      // DIM uses only the plain per-module array, not the A/B arrays, so both channels of a dual
      // module share one DIM state.
      bool tNext = !globalVar.bDIMIsButtonPressed[iChan];
      SetProperChan(iChan.ToString());
      wrCommand.WriteData(0, tNext ? sDimOn : sDimOff);
      globalVar.bDIMIsButtonPressed[iChan] = tNext;
      ((Button)this.FindName("btnDIM" + iChan)).Background = ColorBrush(tNext ? "#ffff00" : "#e3e3e3");
    }
    #endregion

    #region btnOCP_Click
    /// <summary>
    /// Toggles the OCP test mode in the same way as the Short and OPP handlers. Setting it clears
    /// the other two modes, and every click first sends STOP and clears the start flag.
    /// </summary>
    private void btnOCP_Click(object sender, RoutedEventArgs e)
    {
      string tQuery = (sender as Button).Name;

      wrCommand = new CommClass.procCommands();
      dmCmd = new DisplayClass.displayMethods();
      int tSelectedShunt;
      string tSelectedOption;
      dmCmd.QueryChannel(tQuery, out tSelectedShunt, out tSelectedOption);
      wrCommand.WriteData(0, "CHAN " + tSelectedOption + "\n");

      Button btnShorted = (Button)this.FindName("btnShort" + tSelectedOption);
      Button btnOppLocated = (Button)this.FindName("btnOPP" + tSelectedOption);
      Button btnOcpLocated = (Button)this.FindName("btnOCP" + tSelectedOption);

      wrCommand.WriteData(0, "STOP\n");
      globalVar.bSSIsButtonPressed[tSelectedShunt] = false;

      if (globalVar.bOCPIsButtonPressed[tSelectedShunt] == false)
      {
        btnOcpLocated.Background = ColorBrush("#ffff00");
        btnShorted.Background = ColorBrush("#e3e3e3");
        btnOppLocated.Background = ColorBrush("#e3e3e3");

        globalVar.bOCPIsButtonPressed[tSelectedShunt] = true;
        globalVar.bOPPIsButtonPressed[tSelectedShunt] = false;
        globalVar.bShortIsButtonPressed[tSelectedShunt] = false;
      }
      else
      {
        globalVar.bOCPIsButtonPressed[tSelectedShunt] = false;
        btnOcpLocated.Background = ColorBrush("#e3e3e3");
      }
    }
    #endregion

    #region channel selection and two-channel measurement
    /// <summary>
    /// Selects channel A or B of a dual module from the radio button's name and mirrors it on both
    /// radio sets. The "rBtnChan" and "SrBtnChan" buttons therefore always agree with
    /// globalVar.iChannelSelected.
    /// </summary>
    private void SelectChan_Click(object sender, RoutedEventArgs e)
    {
      string tName = (sender as RadioButton).Name;
      int iChan = ModuleOf(sender);
      // The letter is the second-to-last character. Example: "SrBtnChanB3" has 'B' before '3', so
      // channel B of module 3 is selected and iChannelSelected[3] becomes 2.
      bool tIsA = tName[tName.Length - 2] == 'A';
      globalVar.iChannelSelected[iChan] = tIsA ? 1 : 2;
      ((RadioButton)this.FindName("rBtnChanA" + iChan)).IsChecked = tIsA;
      ((RadioButton)this.FindName("rBtnChanB" + iChan)).IsChecked = !tIsA;
      ((RadioButton)this.FindName("SrBtnChanA" + iChan)).IsChecked = tIsA;
      ((RadioButton)this.FindName("SrBtnChanB" + iChan)).IsChecked = !tIsA;
      // SetProperChan and UpdateMainFrame run after the selection is stored, so both see the new
      // channel.
      SetProperChan(iChan.ToString());
      UpdateMainFrame(iChan);
    }

    private void btnSetDualMeas_Click(object sender, RoutedEventArgs e)
    {
      int iChan = ModuleOf(sender);
      // The toggle runs first, so the pause flag is set to the opposite of the new button state:
      // pressing it on clears the pause, and pressing it off sets it.
      toggleDualMeasButton(iChan);
      setPauseMeasureState(iChan, !globalVar.bStartDualMeasIsPressed[iChan]);
    }

    private void toggleDualMeasButton(int slot)
    {
      globalVar.bStartDualMeasIsPressed[slot] = !globalVar.bStartDualMeasIsPressed[slot];
      // The pressed state uses the shared highlight color and the released state the plain button
      // color.
      string tColor = globalVar.bStartDualMeasIsPressed[slot] ? "#ffff00" : "#e3e3e3";
      ((Button)this.FindName("btnSetDualMeas" + slot)).Background = ColorBrush(tColor);
    }

    private void setPauseMeasureState(int slot, bool state)
    {
      globalVar.bPauseMeasurement[slot] = state;
    }
    #endregion

    #region PRESET entry
    // Enter sets the typed value of the channel whose PRESET is on, and shows what the load took
    private void PresetEntry(object sender, KeyEventArgs e, string sChan)
    {
      // sChan is "1", "1A" or "1B". Its first character is the module number used to index the
      // PRESET flag array.
      TextBox tBox = (TextBox)sender;
      int iChan = int.Parse(sChan.Substring(0, 1));
      // Keys other than Enter, boxes whose names start with "Ps", and channels whose PRESET entry
      // is not open fall through without setting e.Handled, so the key keeps its normal handling.
      if (e.Key != Key.Enter || tBox.Name.StartsWith("Ps") || !PresetEditFlags(sChan)[iChan]) return;
      string tMode = PanelControl<Label>("lblMode", sChan).Content.ToString();
      float tValue;
      // If the text is not a number nothing is set, but the stored value is still read back below.
      // That puts the current value back in the box in place of the bad text.
      if (float.TryParse(tBox.Text, out tValue)) bmCmd.SetCurrentState(sChan, tMode, tValue);
      string tShown = bmCmd.GetCurrentState(sChan, tMode);
      PanelControl<TextBox>("txtPower", sChan).Text = tShown;
      // The typed box and the channel's txtPower box both show the value read back from bmCmd.
      // Marking the event handled keeps the Enter key from going on to other handlers.
      tBox.Text = tShown;
      e.Handled = true;
    }

    private void PresetClear(object sender, string sChan)
    {
      TextBox tBox = (TextBox)sender;
      // A double-click empties the box only while that channel's PRESET entry is open, with the
      // same "Ps" name exclusion as PresetEntry.
      if (!tBox.Name.StartsWith("Ps") && PresetEditFlags(sChan)[int.Parse(sChan.Substring(0, 1))]) tBox.Clear();
    }

    private bool[] PresetEditFlags(string sChan)
    {
      // Routes by the channel's suffix: "A" gives the A array, "B" the B array, and anything else,
      // such as "3", the single-module array.
      if (sChan.EndsWith("A")) return globalVar.bPsValueIsBeingSetA;
      if (sChan.EndsWith("B")) return globalVar.bPsValueIsBeingSetB;
      return globalVar.bPsValueIsBeingSet;
    }

    private string DualChannelOf(object sender)
    {
      int tShunt;
      string tOption;
      // Only the option string from QueryChannel is returned; the shunt index is not used by these
      // callers.
      dmCmd.QueryChannel(((FrameworkElement)sender).Name, out tShunt, out tOption);
      return tOption;
    }

    private void txtPowerS_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Single-module boxes take their channel from the last digit of the name; the dual A and B
      // boxes below use QueryChannel.
      PresetEntry(sender, e, ModuleOf(sender).ToString());
    }

    private void txtPowerDA_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      PresetEntry(sender, e, DualChannelOf(sender));
    }

    private void txtPowerDB_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      PresetEntry(sender, e, DualChannelOf(sender));
    }

    private void txtPowerS_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      PresetClear(sender, ModuleOf(sender).ToString());
    }

    private void txtPowerDA_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      PresetClear(sender, DualChannelOf(sender));
    }

    private void txtPowerDB_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      PresetClear(sender, DualChannelOf(sender));
    }
    #endregion

    #region simulated power supply
    // sOption "1", "1A" or "1B": keeps the typed supply voltage or current, which the simulation reads
    private void SetSimPs(string sOption, bool bVolt)
    {
      // Example: "1A" gives module 1 and suffix "A", so the box is pStxtVoltD1A or pStxtCurrD1A
      // and the A array is used. "1" gives an empty suffix, the "S" box and the plain array.
      int iChan = int.Parse(sOption.Substring(0, 1));
      string tCh = sOption.Substring(1);
      TextBox tBox = PanelControl<TextBox>(bVolt ? "pStxtVolt" : "pStxtCurr", sOption);
      string[] tValues;
      if (bVolt) tValues = (tCh == "") ? globalVar.sSimSetPsVolt : (tCh == "A") ? globalVar.sSimSetPsVoltA : globalVar.sSimSetPsVoltB;
      else tValues = (tCh == "") ? globalVar.sSimSetPsCurr : (tCh == "A") ? globalVar.sSimSetPsCurrA : globalVar.sSimSetPsCurrB;
      double tValue;
      // Text that does not parse falls back to the stored value, so the box is reset to the last
      // good entry. If the stored string does not parse either, double.Parse throws.
      if (!double.TryParse(tBox.Text, out tValue)) tValue = double.Parse(tValues[iChan]);
      tValues[iChan] = tValue.ToString();
      string tFormat;
      // The number format comes from dmCmd for the stored string and is used to redisplay the
      // value in the box.
      dmCmd.QueryNumberFormat(tValues[iChan], out tFormat);
      tBox.Text = tValue.ToString(tFormat);
    }

    private void pSbtnVoltSet_Click(object sender, RoutedEventArgs e)
    {
      SetSimPs(DualChannelOf(sender), true);
    }

    private void pSbtnCurrSet_Click(object sender, RoutedEventArgs e)
    {
      SetSimPs(DualChannelOf(sender), false);
    }

    private void txtVoltSet_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Only Enter in a box whose name starts with "pStxtVolt" is handled. Other keys and boxes
      // pass through and are not marked handled.
      if (e.Key != Key.Enter || !(sender as TextBox).Name.StartsWith("pStxtVolt")) return;
      SetSimPs(DualChannelOf(sender), true);
      e.Handled = true;
    }

    private void txtCurrSet_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Same rule for current entry boxes, whose names start with "pStxtCurr".
      if (e.Key != Key.Enter || !(sender as TextBox).Name.StartsWith("pStxtCurr")) return;
      SetSimPs(DualChannelOf(sender), false);
      e.Handled = true;
    }

    /// <summary>
    /// A double-click empties the supply voltage box without changing the stored value; the stored
    /// value is used again if Enter is pressed on empty text.
    /// </summary>
    private void txtSimPsVoltClear_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      (sender as TextBox).Clear();
    }

    /// <summary>
    /// A double-click empties the supply current box without changing the stored value.
    /// </summary>
    private void txtSimPsCurrClear_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      (sender as TextBox).Clear();
    }
    #endregion
  }
}
