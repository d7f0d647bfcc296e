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
    private void btnIncrement_Click(object sender, RoutedEventArgs e)
    {
      string tQuery = (sender as Button).Name.ToString();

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
          tCurValue = (float)(tCurValue + tResolution);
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
            wrCommand.WriteData(0, "CHAN 1A" + "\n");
            tRegCurOrVolt = lblModeD1A.Content.ToString();
            tCheckExistingState = bmCmd.GetCurrentState("1A", tRegCurOrVolt);
            tResolution = getResolution("1A", tRegCurOrVolt);
            tCurValue = float.Parse(tCheckExistingState);
            tCurValue = (float)(tCurValue + tResolution);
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
            if (globalVar.bPsValueIsBeingSetB[iChan] == true)
              txtPowerD4B.Text = bmCmd.GetCurrentState("4B", tRegCurOrVolt);
          }
        }
      }
      #endregion
    }
    #endregion

    #region toggleAllLoadState
    private void toggleAllLoadState(bool state)
    {
      globalVar.loadIsOn = state;
      for (int i = 1; i < 5; i++)
      {
        globalVar.bLdIsButtonPressed[i] = state;
        globalVar.bLdIsButtonPressedA[i] = state;
        globalVar.bLdIsButtonPressedB[i] = state;
      }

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
    private double getResolution(string module, string mode)
    {
      Double iResult = 0; ;
      rrMethod = new RegClass.registryCall();
      dmCmd = new DisplayClass.displayMethods();
      int tSelectedShunt;
      string tSelectedOption;
      dmCmd.QueryChannel(module, out tSelectedShunt, out tSelectedOption);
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
        if (globalVar.iChannelSelected[tSelectedShunt] == 1)
        {
          if (mode == "CC") iResult = globalVar.dCCresolutionA[tSelectedShunt];
          else if (mode == "CR") iResult = globalVar.dCRresolutionA[tSelectedShunt];
          else if (mode == "CV") iResult = globalVar.dCVresolutionA[tSelectedShunt];
          else if (mode == "CP") iResult = globalVar.dCPresolutionA[tSelectedShunt];
        }
        else
        {
          if (mode == "CC") iResult = globalVar.dCCresolutionB[tSelectedShunt];
          else if (mode == "CR") iResult = globalVar.dCRresolutionB[tSelectedShunt];
          else if (mode == "CV") iResult = globalVar.dCVresolutionB[tSelectedShunt];
          else if (mode == "CP") iResult = globalVar.dCPresolutionB[tSelectedShunt];
        }
      }
      return iResult;
    }
    #endregion
    #region btnDecrement_Click
    private void btnDecrement_Click(object sender, RoutedEventArgs e)
    {
      string tQuery = (sender as Button).Name.ToString();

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
          tCurValue = (float)(tCurValue - tResolution);
          if (tCurValue <= 0) tCurValue = (float)0.01;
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
            wrCommand.WriteData(0, "CHAN 1A" + "\n");
            tRegCurOrVolt = lblModeD1A.Content.ToString();
            tCheckExistingState = bmCmd.GetCurrentState("1A", tRegCurOrVolt);
            tResolution = getResolution("1A", tRegCurOrVolt);
            tCurValue = float.Parse(tCheckExistingState);
            tCurValue = (float)(tCurValue - tResolution);
            if (tCurValue <= 0) tCurValue = (float)0.01;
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
            if (tCurValue <= 0) tCurValue = (float)0.01;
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
          wrCommand.WriteData(0, "CHAN 2" + "\n");
          tRegCurOrVolt = lblModeS2.Content.ToString();
          tCheckExistingState = bmCmd.GetCurrentState("2", tRegCurOrVolt);
          tResolution = getResolution("2", tRegCurOrVolt);
          tCurValue = float.Parse(tCheckExistingState);
          tCurValue = (float)(tCurValue - tResolution);
          if (tCurValue <= 0) tCurValue = (float)0.01;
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
            if (tCurValue <= 0) tCurValue = (float)0.01;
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
            if (tCurValue <= 0) tCurValue = (float)0.01;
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
          wrCommand.WriteData(0, "CHAN 3" + "\n");
          tRegCurOrVolt = lblModeS3.Content.ToString();
          tCheckExistingState = bmCmd.GetCurrentState("3", tRegCurOrVolt);
          tResolution = getResolution("3", tRegCurOrVolt);
          tCurValue = float.Parse(tCheckExistingState);
          tCurValue = (float)(tCurValue - tResolution);
          if (tCurValue <= 0) tCurValue = (float)0.01;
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
            if (tCurValue <= 0) tCurValue = (float)0.01;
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
            if (tCurValue <= 0) tCurValue = (float)0.01;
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
          wrCommand.WriteData(0, "CHAN 4" + "\n");
          tRegCurOrVolt = lblModeS4.Content.ToString();
          tCheckExistingState = bmCmd.GetCurrentState("4", tRegCurOrVolt);
          tResolution = getResolution("4", tRegCurOrVolt);
          tCurValue = float.Parse(tCheckExistingState);
          tCurValue = (float)(tCurValue - tResolution);
          if (tCurValue <= 0) tCurValue = (float)0.01;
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
            if (tCurValue <= 0) tCurValue = (float)0.01;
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
            if (tCurValue <= 0) tCurValue = (float)0.01;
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
      string tQuery = (sender as Button).Name.ToString();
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

      if (globalVar.bShortIsButtonPressed[tSelectedShunt] == true) wrCommand.WriteData(0, "TCONFIG SHORT\n");
      else if (globalVar.bOPPIsButtonPressed[tSelectedShunt] == true) wrCommand.WriteData(0, "TCONFIG OPP\n");
      else if (globalVar.bOCPIsButtonPressed[tSelectedShunt] == true) wrCommand.WriteData(0, "TCONFIG OCP\n");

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
    private void btnShort_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      agCmd = new GenericWin();
      wrCommand = new CommClass.procCommands();
      string tQuery = (sender as Button).Name.ToString();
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
    private void btnShort_Click(object sender, RoutedEventArgs e)
    {
      string tQuery = (sender as Button).Name.ToString();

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
    private void btnOPP_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      agCmd = new GenericWin();
      wrCommand = new CommClass.procCommands();
      string tQuery = (sender as Button).Name.ToString();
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
    private void btnOPP_Click(object sender, RoutedEventArgs e)
    {
      string tQuery = (sender as Button).Name.ToString();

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

  }
}
