/*
 * Lets the user edit a table of auto-sequence steps, where each row holds a step, a bank, a state
 * and two times, and then save it, load it from a file, or send it as commands. The constructor
 * fills the grid from registry values under "SeqDataGridSettings" through the shared globalVar
 * arrays, and the close button copies the rows back into globalVar and the registry. The same
 * keyword lines (FILE, TOTSTEP, a STEP/SB/T1/T2 group for each row, REPEAT, SAVE, RUN F) are
 * parsed when a .seq file is opened, written when one is saved, and sent through
 * procCommands.WriteData when the sequence is run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using System.Management;

using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Microsoft.Win32;

namespace WelsaLix
{
    /// <summary>
    /// One grid row, with every column kept as text exactly as it is read from the registry or a
    /// .seq file; only the two times are ever parsed as numbers, in RunAutoSequence.
    /// </summary>
    public class Params
    {
        public string Step { get; set; }
        public string Bank { get; set; }
        public string State { get; set; }
        /// <summary>
        /// Seconds for the T1 phase, kept as text; RunAutoSequence passes it to double.Parse and
        /// adds it to globalVar.dAutoSeqExeTime, so a non-numeric value makes the whole run fail
        /// there.
        /// </summary>
        public string T1__second { get; set; }
        public string T2__second { get; set; }
    }
    /// <summary>
    /// Interaction logic for AutoSequenceWin.xaml
    /// </summary>
    public partial class AutoSequenceWin : System.Windows.Window
    {
        #region Private Variables

        /// <summary>
        /// Command sender used only by RunAutoSequence; RunAutoSequence_Click creates a new
        /// instance just before each call, so RunAutoSequence must be reached through that handler.
        /// </summary>
        private CommClass.procCommands wrCommand
        {
            get;
            set;
        }
        /// <summary>
        /// Set only in saveSeqToFile_Click, and closed in that method's finally block whenever
        /// globalVar.bSeqFileCreated is true.
        /// </summary>
        System.IO.StreamWriter seqFileWriteObj;      // used to write commands to a .seq

        #endregion

        #region Constructor - Start Window Operation

        public AutoSequenceWin()
        {
            InitializeComponent();
            List<Params> lstTable = new List<Params>();

            // The constructor and btn_closeWindow_Click both use this section name and the same
            // key names, so values saved when the window closes come back the next time it opens.
            string sReg = "SeqDataGridSettings";

            string keyNameSeqNum = "sSeqNum";
            // The third argument is the default passed to GetSetting for a key that has not been
            // saved yet; here sequence "2".
            globalVar.sSeqNum = RegClass.registryCall.GetSetting(sReg, keyNameSeqNum,"2");

            string keyNameTotalStep = "sSeqTotalStep";
            globalVar.sSeqTotalStep = RegClass.registryCall.GetSetting(sReg, keyNameTotalStep, "8");

            string keyNameRepeat = "sSeqRepeat";
            globalVar.sSeqRepeat = RegClass.registryCall.GetSetting(sReg, keyNameRepeat, "0");

            string keyNameSeqFilePath = "sSeqFilePath";
            globalVar.sSeqFilePath = RegClass.registryCall.GetSetting(sReg, keyNameSeqFilePath, "");

            // The number of rows comes from the stored step count (default "8"); int.Parse throws
            // if that text is not an integer, and every globalVar step array must hold at least
            // that many entries.
            for (int i = 0; i < int.Parse(globalVar.sSeqTotalStep); i++)
            {
                string keyNameSStep = "sSeqStep" + i.ToString();
                globalVar.sSeqStep[i]=RegClass.registryCall.GetSetting(sReg, keyNameSStep, "1");

                string keyNameGridBank = "sBankGrid" + i.ToString();
                globalVar.sBankGrid[i] = RegClass.registryCall.GetSetting(sReg, keyNameGridBank, "3");

                string keyNameGridState = "sStateGrid" + i.ToString();
                globalVar.sStateGrid[i] = RegClass.registryCall.GetSetting(sReg, keyNameGridState, "1");
                
                string keyNameGridT1 = "sT1Grid" + i.ToString();
                globalVar.sT1Grid[i] = RegClass.registryCall.GetSetting(sReg, keyNameGridT1, "0.1");

                string keyNameGridT2 = "sT2Grid" + i.ToString();
                globalVar.sT2Grid[i] = RegClass.registryCall.GetSetting(sReg, keyNameGridT2, "0.2");
                // Builds one row from the five values just read; on a first run with no saved keys
                // this gives 8 identical rows of Step "1", Bank "3", State "1", T1 "0.1", T2
                // "0.2".
                lstTable.Add(new Params() { Step = globalVar.sSeqStep[i].ToString(), Bank = globalVar.sBankGrid[i].ToString(), State = globalVar.sStateGrid[i].ToString(), T1__second = globalVar.sT1Grid[i], T2__second = globalVar.sT2Grid[i] });

            }
            // Grid edits change these Params objects in place, and the later handlers read them
            // back through dataGridAutoSeq.Items.
            dataGridAutoSeq.ItemsSource = lstTable;
        }
        #endregion

        #region Window Drag and Moving Related 

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be moved by pressing the left button on any part of it that raises
            // this event and dragging.
            this.DragMove();
        }
        #endregion

        #region Close Buttom Clicked
        private void btn_closeWindow_Click(object sender, RoutedEventArgs e)
        {
            int iRowCount=0;
            try
            {
               // Counts the grid rows, up to 16, by reading Items by index: once the index passes
               // the last Params row, the read or the cast throws, and the catch keeps the index
               // reached. With 5 rows the exception comes at index 5, giving "5"; with 16 or more
               // the loop finishes and the next line gives "16". The Step values assigned inside
               // the loop are always replaced by this count.
               for (iRowCount = 0; iRowCount < 16; iRowCount++) globalVar.sSeqTotalStep = ((Params)dataGridAutoSeq.Items[iRowCount]).Step;                  
               globalVar.sSeqTotalStep = iRowCount.ToString();
            }      
            catch(Exception ex)
            {
                globalVar.sSeqTotalStep= iRowCount.ToString();
            }
           
            // SelectedIndex is zero-based and sequence numbers are one-based, so index 1 is stored
            // as "2".
            globalVar.sSeqNum = Convert.ToString(comboSeqNumber.SelectedIndex + 1);
            globalVar.sSeqRepeat = txtRepeat.Text;
            globalVar.sSeqFilePath = txtAutoSeqFilePath.Text;
            // Copies only the counted rows back into the globalVar arrays, at indexes 0 up to the
            // count minus one, the same indexes the constructor reads.
            for (int n = 0; n < int.Parse(globalVar.sSeqTotalStep); n++)
            {
                globalVar.sSeqStep[n] = ((Params)dataGridAutoSeq.Items[n]).Step;
                globalVar.sBankGrid[n] = ((Params)dataGridAutoSeq.Items[n]).Bank;
                globalVar.sStateGrid[n] = ((Params)dataGridAutoSeq.Items[n]).State;
                globalVar.sT1Grid[n] = ((Params)dataGridAutoSeq.Items[n]).T1__second;
                globalVar.sT2Grid[n] = ((Params)dataGridAutoSeq.Items[n]).T2__second;
            } 

            string sReg = "SeqDataGridSettings";
            // Save GridView In Auto Sequnce Window
            string keyNameSeqNum = "sSeqNum";
            RegClass.registryCall.SaveSetting(sReg, keyNameSeqNum, globalVar.sSeqNum);

            string keyNameTotalStep = "sSeqTotalStep";
            RegClass.registryCall.SaveSetting(sReg, keyNameTotalStep, globalVar.sSeqTotalStep);
            
            string keyNameRepeat = "sSeqRepeat";
            RegClass.registryCall.SaveSetting(sReg, keyNameRepeat, globalVar.sSeqRepeat);
            
            string keyNameSeqFilePath = "sSeqFilePath";
            RegClass.registryCall.SaveSetting(sReg, keyNameSeqFilePath, globalVar.sSeqFilePath);


            // Saves one group of five keys per counted row. Keys for higher indexes left over from
            // an earlier, longer table stay in the registry, but the constructor never reads them
            // because its loop stops at the saved sSeqTotalStep.
            for (int i = 0; i < int.Parse(globalVar.sSeqTotalStep); i++)
            {
                string keyNameSStep = "sSeqStep" + i.ToString();
                RegClass.registryCall.SaveSetting(sReg, keyNameSStep, globalVar.sSeqStep[i]);

                string keyNameGridBank = "sBankGrid" + i.ToString();
                RegClass.registryCall.SaveSetting(sReg, keyNameGridBank, globalVar.sBankGrid[i]);

                string keyNameGridState = "sStateGrid" + i.ToString();
                RegClass.registryCall.SaveSetting(sReg, keyNameGridState, globalVar.sStateGrid[i]);

                string keyNameGridT1 = "sT1Grid" + i.ToString();
                RegClass.registryCall.SaveSetting(sReg, keyNameGridT1, globalVar.sT1Grid[i]);

                string keyNameGridT2 = "sT2Grid" + i.ToString();
                RegClass.registryCall.SaveSetting(sReg, keyNameGridT2, globalVar.sT2Grid[i]);               
            }
            this.Close();
        }
        /// <summary>
        /// Marking Return as handled in the preview stage keeps it from reaching the button, so
        /// pressing Enter while the button has focus does not save and close the window; every
        /// other key passes through.
        /// </summary>
        private void btn_closeWindow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(e.Key== System.Windows.Input.Key.Return)
            {
                e.Handled = true;
            }
        }
        #endregion

        #region Open AutoSeqTest File

        private void OpenAutoSeqTestFile_Click(object sender, RoutedEventArgs e)
        {
            string fullPath="";
            string slinedata, supCase;
            string[] arrLine;
            int ixdx, ixStep;
            List<Params> lstTableMod = new List<Params>();

            // Create OpenFileDialog 
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // Set filter for file extension and default file extension 
            dlg.DefaultExt = ".key";
            // The first filter shown is *.seq, with an all-files choice second.
            dlg.Filter = "Text Files (*.seq)|*.seq|All Files (*.*)|*.*";
            dlg.Title = "Open";

            // Display OpenFileDialog by calling ShowDialog method 
            Nullable<bool> result = dlg.ShowDialog();

            // Get the selected file name and display in a TextBox 
            if (result == true)
            {

                fullPath = dlg.FileName;
                txtAutoSeqFilePath.Text = fullPath;
                // Moving the caret to the end and scrolling to its right edge keeps the end of a
                // long path, the file name, visible in the text box.
                txtAutoSeqFilePath.CaretIndex = txtAutoSeqFilePath.Text.Length;

                var rect = txtAutoSeqFilePath.GetRectFromCharacterIndex(txtAutoSeqFilePath.CaretIndex);
                txtAutoSeqFilePath.ScrollToHorizontalOffset(rect.Right);

                // The time estimate is cleared here; only RunAutoSequence builds it up again.
                globalVar.dAutoSeqExeTime = 0;
                try
                {
                    using (FileStream FileObj = new FileStream(fullPath, FileMode.Open, FileAccess.Read))
                    using (StreamReader stm = new StreamReader(FileObj))
                    {
                        ixStep = 1; // start from sequence1            
                        // Reading stops at the end of the file or at the first empty or
                        // whitespace-only line, so anything after a blank line is ignored.
                        while (!string.IsNullOrWhiteSpace(slinedata = stm.ReadLine()))
                        {
                            // Keywords are found in an upper-cased copy so matching ignores case,
                            // while values are always split from the original line.
                            supCase = slinedata.ToUpper();
                            // IndexOf finds the keyword anywhere in the line, and the value must
                            // be the word right after a single space: "FILE 3" gives "3" and
                            // selects combo index 2.
                            ixdx = supCase.IndexOf("FILE");
                            if (ixdx > -1)
                            {
                                arrLine = slinedata.Split(' ');
                                globalVar.sSeqNum = arrLine[1];
                                comboSeqNumber.SelectedIndex = int.Parse(globalVar.sSeqNum) - 1;
                            }

                            ixdx = supCase.IndexOf("TOTSTEP");
                            if (ixdx > -1)
                            {
                                arrLine = slinedata.Split(' ');
                                // The stored TOTSTEP is not used to size the grid; the rows shown
                                // are the step groups actually read.
                                globalVar.sSeqTotalStep = arrLine[1];
                            }
                            ixdx = supCase.IndexOf("REPEAT");
                            if (ixdx > -1)
                            {
                                arrLine = slinedata.Split(' ');
                                globalVar.sSeqRepeat = arrLine[1];
                                // REPEAT 0 clears the check box and the count; any other value
                                // checks it and copies the value into the text box.
                                if (globalVar.sSeqRepeat == "0")
                                {
                                    chkRepeat.IsChecked = false;
                                    txtRepeat.Text = "0";
                                }
                                else
                                {
                                    chkRepeat.IsChecked = true;
                                    txtRepeat.Text = globalVar.sSeqRepeat;
                                }
                            }

                            // A line holding none of the five control keywords starts a step group
                            // of four lines in a row: STEP, SB, T1, T2. TOTSTEP lines are caught
                            // by the TOTSTEP check, so they never start a group even though they
                            // contain "STEP".
                            if (supCase.IndexOf("FILE") == -1 && supCase.IndexOf("TOTSTEP") == -1 && supCase.IndexOf("REPEAT") == -1 && supCase.IndexOf("SAVE") == -1 && supCase.IndexOf("RUN") == -1)
                            {
                                ixdx = supCase.IndexOf("STEP");
                                if (ixdx > -1)
                                {
                                    arrLine = slinedata.Split(' ');
                                    // ixStep starts at 1, so the first group read from a file is
                                    // stored at index 1 of each globalVar array.
                                    globalVar.sSeqStep[ixStep] = arrLine[1]; // Create base at index[1] because armLine[0] contain STEP
                                }

                                // The next three lines are read with no check; if the file ends
                                // early, ReadLine returns null, ToUpper throws and the catch shows
                                // the format warning. A line without its keyword leaves the
                                // earlier value at that index.
                                slinedata = stm.ReadLine();                                 // Read SB Line
                                supCase = slinedata.ToUpper();
                                ixdx = supCase.IndexOf("SB");                               // Lookup for SB
                                if (ixdx > -1)                                              // Test if SB in Line
                                {
                                    arrLine = slinedata.Split(' ');                         // Split into 2 array with ' ' delimiter
                                    // The SB value is "state,bank" with no space, as
                                    // saveSeqToFile_Click writes it: "SB 1,3" gives state "1" and
                                    // bank "3".
                                    string []cnvtBS = arrLine[1].Split(','); 
                                    globalVar.sBankGrid[ixStep] = cnvtBS[1];                // Get 2nd Element of delimited string array
                                    globalVar.sStateGrid[ixStep] = cnvtBS[0];
                                }

                                slinedata = stm.ReadLine();                                 // Read T1 Line Now
                                supCase = slinedata.ToUpper();
                                ixdx = supCase.IndexOf("T1");                               // Lookup for T1 File
                                if (ixdx > -1)                                              // Test if T1 in Line
                                {
                                    arrLine = slinedata.Split(' ');                         // Split into 2 array with ' '
                                    globalVar.sT1Grid[ixStep] = arrLine[1];   // Get 2nd Element
                                }
                                

                                slinedata = stm.ReadLine();                                 // Read T2 Line Now
                                supCase = slinedata.ToUpper();
                                ixdx = supCase.IndexOf("T2");                               // Lookup for T2 File
                                if (ixdx > -1)                                              // Test if T2 in Line
                                {
                                    arrLine = slinedata.Split(' ');                         // Split into 2 array with ' '
                                    globalVar.sT2Grid[ixStep] = arrLine[1];   // Get 2nd Element
                                }
                                lstTableMod.Add(new Params() { Step = globalVar.sSeqStep[ixStep].ToString(), Bank = globalVar.sBankGrid[ixStep].ToString(), State = globalVar.sStateGrid[ixStep].ToString(), T1__second = globalVar.sT1Grid[ixStep], T2__second = globalVar.sT2Grid[ixStep] });
                                ixStep++;
                            }
                        }                      
                        // The grid is replaced only after the whole file has been read; after an
                        // exception it keeps its old rows, though globalVar, the combo box and the
                        // repeat controls may already hold values from lines read before the
                        // failure.
                        dataGridAutoSeq.ItemsSource = lstTableMod;
                    } //File Stream Usage
                }
                catch (Exception es)
                {
                    // Every exception while opening or reading the file gives this same warning,
                    // with no detail.
                    System.Windows.MessageBox.Show("Incorrect File Format","Reading File Error",MessageBoxButton.OK,MessageBoxImage.Warning);
                }
            }
        }
        #endregion

        #region Execute AutoSequence Task
        private void RunAutoSequence_Click(object sender, RoutedEventArgs e)
        {
            int ret;
            wrCommand = new CommClass.procCommands();
            ret= RunAutoSequence();
            // RunAutoSequence returns 0 only when every command line was sent; the progress bar is
            // constructed only then.
            if (ret == 0)
            {
                AutoSeqProgressBar autoseqProgress = new AutoSeqProgressBar();
            }
        }



        /// <summary>
        /// Sends the table as command lines, each ending in "\n", and totals the expected run time.
        /// Returns 0 on success; on any exception it shows the message and returns -1, and lines
        /// sent before the failure have already gone out.
        /// </summary>
        private int RunAutoSequence()                         // Execute AutoSequence
        {
            string sstep, sbank, sstate, st1, st2;
            int iRowCount,iRow;
            globalVar.dAutoSeqExeTime = 0; 

            iRowCount = 0;
            try
            {
                // Counts the rows with the same index-until-exception loop as
                // btn_closeWindow_Click, capped at 16; iRowCount then sets how many step groups
                // are sent.
                for (iRowCount = 0; iRowCount < 16; iRowCount++) globalVar.sSeqTotalStep = ((Params)dataGridAutoSeq.Items[iRowCount]).Step;
                globalVar.sSeqTotalStep = iRowCount.ToString();
            }
            catch (Exception ex)
            {
                globalVar.sSeqTotalStep = iRowCount.ToString();
            }

            try
            {
                string slineCmd = "FILE ";
                // FILE takes the combo box text as it stands, and the RUN line below uses the same
                // text, so a selection of "2" ends with "RUN F2".
                slineCmd += comboSeqNumber.Text;
                wrCommand.WriteData(0, slineCmd+"\n");    

                slineCmd = "TOTSTEP ";
                slineCmd += globalVar.sSeqTotalStep;
                wrCommand.WriteData(0, slineCmd + "\n");

                for (iRow = 0; iRow < iRowCount; iRow++)
                {
                        sstep= ((Params)dataGridAutoSeq.Items[iRow]).Step;
                        sbank= ((Params)dataGridAutoSeq.Items[iRow]).Bank;
                        sstate= ((Params)dataGridAutoSeq.Items[iRow]).State;
                        st1= ((Params)dataGridAutoSeq.Items[iRow]).T1__second;
                        st2= ((Params)dataGridAutoSeq.Items[iRow]).T2__second;

                        slineCmd = "STEP ";
                        slineCmd += sstep;
                        wrCommand.WriteData(0, slineCmd + "\n");

                        // Unlike the file format, the command puts a space after the comma, so
                        // state "1" and bank "3" are sent as "SB 1, 3".
                        string sBankState=sstate+", "+ sbank;
                        slineCmd = "SB ";
                        slineCmd += sBankState;
                        wrCommand.WriteData(0, slineCmd + "\n");

                        slineCmd = "T1 ";
                        slineCmd += st1;
                        wrCommand.WriteData(0, slineCmd + "\n");
                        
                        // Each row adds T1 and T2; with the default rows of 0.1 and 0.2, two rows
                        // add up to 0.6 seconds.
                        globalVar.dAutoSeqExeTime+= double.Parse( st1);                       

                        slineCmd = "T2 ";
                        slineCmd += st2;
                        wrCommand.WriteData(0, slineCmd + "\n");

                        globalVar.dAutoSeqExeTime += double.Parse(st2);          
                }
                if ((bool)chkRepeat.IsChecked)
                {
                    slineCmd = "REPEAT ";
                    slineCmd += txtRepeat.Text;
                    wrCommand.WriteData(0, slineCmd + "\n");
                }
                else
                    wrCommand.WriteData(0, "REPEAT 0\n");

                // The total is multiplied by the repeat count plus one: 0.6 seconds with REPEAT 2
                // becomes 1.8. The text box is parsed even when the box is unchecked, where
                // chkRepeat_Click has set it to "0", giving a factor of 1.
                globalVar.dAutoSeqExeTime *= (double.Parse(txtRepeat.Text) + 1);
                wrCommand.WriteData(0, "SAVE\n");            //Must Send Save Command or else there will be no changes

                slineCmd = "RUN F";
                slineCmd += comboSeqNumber.Text;
                wrCommand.WriteData(0, slineCmd + "\n"); 

            }
            catch (Exception exep)
            {
                System.Windows.MessageBox.Show(exep.Message, "Reading File Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return (-(1));
            }
            return (0);
        }

        #endregion

        #region Text Box Checked
        /// <summary>
        /// Checking the box enables the count and starts it at 1; clearing it disables the box and
        /// resets it to 0, which both writers send as REPEAT 0.
        /// </summary>
        private void chkRepeat_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)chkRepeat.IsChecked)
            {
                txtRepeat.IsEnabled = true;
                txtRepeat.Text = "1";
            }
            else
            {
                txtRepeat.IsEnabled = false;
                txtRepeat.Text = "0";
            }
        }
        #endregion

        #region Execute Notepad
        private void launchNotepad_Click(object sender, RoutedEventArgs e)
        {
             // The path in the text box is also stored in globalVar; an empty path opens nothing.
             globalVar.sSeqFilePath = txtAutoSeqFilePath.Text;
             if (globalVar.sSeqFilePath != "") System.Diagnostics.Process.Start("notepad.exe", globalVar.sSeqFilePath);
        }
        #endregion

        #region Save To File
        /// <summary>
        /// Writes the same command lines as RunAutoSequence to a file chosen by the user, ending
        /// each line with "\r\n" and writing SB without a space so OpenAutoSeqTestFile can split
        /// it. If the dialog is cancelled, nothing is written.
        /// </summary>
        private void saveSeqToFile_Click(object sender, RoutedEventArgs e)
        {
            int iRowCount = 0;

            try
            {
                // Counts the rows with the same loop as the other handlers, up to 16; the count
                // becomes TOTSTEP and the number of step groups written.
                for (iRowCount = 0; iRowCount < 16; iRowCount++) globalVar.sSeqTotalStep = ((Params)dataGridAutoSeq.Items[iRowCount]).Step;
                globalVar.sSeqTotalStep = iRowCount.ToString();
            }
            catch (Exception ex)
            {
                globalVar.sSeqTotalStep = iRowCount.ToString();
            }
            try
            {
                string cmdstep, cmdbank, cmdstate, cmdT1, cmdT2;
                // Create a SaveFileDialog to request a path and file name to save to. 
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.DefaultExt = ".key";
                dlg.Filter = "Text Files (*.seq)|*.seq|All Files (*.*)|*.*";
                dlg.Title = "Save As";
                

                Nullable<bool> result = dlg.ShowDialog();
                if (result == true)
                {

                    globalVar.sSeqFilePath = dlg.FileName;
                    txtAutoSeqFilePath.Text = globalVar.sSeqFilePath;
                    txtAutoSeqFilePath.CaretIndex = txtAutoSeqFilePath.Text.Length;

                    var rect = txtAutoSeqFilePath.GetRectFromCharacterIndex(txtAutoSeqFilePath.CaretIndex);
                    txtAutoSeqFilePath.ScrollToHorizontalOffset(rect.Right);

                    // FileMode.Create replaces any existing file, so the Seek to the end stays at
                    // position 0. The flag set next tells the finally block that the writer exists
                    // and must be closed.
                    FileStream FileWriteObj = new FileStream(globalVar.sSeqFilePath, FileMode.Create, FileAccess.Write);
                    seqFileWriteObj = new StreamWriter(FileWriteObj);
                    globalVar.bSeqFileCreated = true;
                    seqFileWriteObj.BaseStream.Seek(0, SeekOrigin.End);

                    string slineCmd = "FILE ";
                    slineCmd += comboSeqNumber.Text;
                    seqFileWriteObj.Write(slineCmd + "\r\n");    //Write to stream

                    slineCmd = "TOTSTEP ";
                    slineCmd += globalVar.sSeqTotalStep;
                    seqFileWriteObj.Write(slineCmd + "\r\n");    //Write to stream

                    for (int ctr = 0; ctr < iRowCount; ctr++)
                    {
                        cmdstep = ((Params)dataGridAutoSeq.Items[ctr]).Step;
                        cmdbank = ((Params)dataGridAutoSeq.Items[ctr]).Bank;
                        cmdstate = ((Params)dataGridAutoSeq.Items[ctr]).State;
                        cmdT1 = ((Params)dataGridAutoSeq.Items[ctr]).T1__second;
                        cmdT2 = ((Params)dataGridAutoSeq.Items[ctr]).T2__second;
                        slineCmd = "STEP ";
                        slineCmd += cmdstep;
                        seqFileWriteObj.Write(slineCmd + "\r\n");       // Write to stream

                        // Stored as "state,bank", the order OpenAutoSeqTestFile expects when it
                        // reads SB lines.
                        string BankState = cmdstate + "," + cmdbank;
                        slineCmd = "SB ";
                        slineCmd += BankState;
                        seqFileWriteObj.Write(slineCmd + "\r\n");    //Write to stream

                        slineCmd = "T1 ";
                        slineCmd += cmdT1;
                        seqFileWriteObj.Write(slineCmd + "\r\n");    //Write to stream

                        slineCmd = "T2 ";
                        slineCmd += cmdT2;
                        seqFileWriteObj.Write(slineCmd + "\r\n");    //Write to stream
                    }
                    if ((bool)chkRepeat.IsChecked)
                    {
                        slineCmd = "REPEAT ";
                        slineCmd += txtRepeat.Text;
                        seqFileWriteObj.Write(slineCmd + "\r\n");    //Write to stream
                    }
                    else
                        seqFileWriteObj.Write("REPEAT 0\r\n");    //Write to stream

                    seqFileWriteObj.Write("SAVE\r\n");           //Must Send Save Command or else there will be no changes

                    slineCmd = "RUN F";
                    slineCmd += comboSeqNumber.Text;
                    seqFileWriteObj.Write(slineCmd + "\r\n");        //Write to stream

                    // Flushes the buffered text now; the finally block then closes the writer.
                    seqFileWriteObj.Flush();
                }
            }
            catch (Exception exct)
            {
                System.Windows.MessageBox.Show(exct.Message, "Writing to File Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            finally
            {
                // Closes the writer whether or not writing succeeded, and clears the shared flag
                // so the next save starts fresh.
                if (globalVar.bSeqFileCreated)
                {
                    seqFileWriteObj.Close();
                    globalVar.bSeqFileCreated = false;
                }
            }
        }
        #endregion

        #region Show Help For AutoSeq
        private void AutoSeqHelp_Click(object sender, RoutedEventArgs e)
        {
            string helpFilePath = "";
            // A relative path, so it is resolved against the process's current directory.
            helpFilePath = @"HelpFiles\GARMENIX DC Load Gui Help.chm";

            // Opens the compiled help file at the topic page for the step table.
            System.Windows.Forms.Help.ShowHelp(null, helpFilePath, "Auto_Sequence_Step_Table.htm");
        }
        #endregion

        #region DataGrid Right Click
        private void dataGridAutoSeq_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
        #endregion
    }
}
