/*
 * Sets up the main window for the modules chosen earlier, then lays out its panels and charts. It
 * creates the window's dispatcher timers and labels the interface bus in use. It then walks slots
 * 1 to 4 of globalVar.sModelStr, and for each filled slot it looks up a rating description, parses
 * voltage, current and power limits from that text into the shared globalVar arrays, shows single-
 * or dual-channel panels and queries the module's initial state. If loading succeeds, it picks one
 * of three measurement tabs by module count, binds chart collections to that tab's plotters and
 * starts the measurement timer. globalVar.sModuleDesc carries each lookup result and decides
 * whether the final stage runs at all.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Security.Permissions;

using WelsaLix.DataViewModel;

using NationalInstruments;
using NationalInstruments.NI4882;

// for plot
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for MainTab.xaml
    /// </summary>
    /// 

    public partial class MainTab : Window
    {
        // timers (created in LoadModules)
        private System.Windows.Threading.DispatcherTimer measurementTimer, blinkSimLabel;
        /// <summary>
        /// One macro-loop timer per module slot 1 to 4. LoadModules creates each one at Render
        /// priority with a 5 second interval and attaches its Tick handler, but does not start it.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer loopCommandMacroTimer1, loopCommandMacroTimer2, loopCommandMacroTimer3, loopCommandMacroTimer4;
        /// <summary>
        /// One logging timer per slot. LoadModules attaches the handlers but assigns no Interval,
        /// so each keeps the DispatcherTimer default of zero until other code sets one.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer logToFile1, logToFile2, logToFile3, logToFile4;
        /// <summary>
        /// Paired A and B logging timers for each slot, named like the A and B panels of the
        /// dual-channel layouts. Like the timers above, they are wired here without an interval and
        /// are not started.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer logToFile1A, logToFile1B, logToFile2A, logToFile2B, logToFile3A, logToFile3B, logToFile4A, logToFile4B;
        /// <summary>
        /// Blink timers for the simulation panel, one per slot, each with a 250 ms interval once
        /// started. LoadModules only creates them and attaches their handlers.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer blinkingDisplay1, blinkingDisplay2, blinkingDisplay3, blinkingDisplay4;
        /// <summary>
        /// Per-slot 50 ms chart-update timers for voltage, current and power. They are created only
        /// when loading succeeds, so these fields stay null if no module loads or an unsupported
        /// model ends the slot loop.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer updateVoltCollectionTimer1, updateVoltCollectionTimer2, updateVoltCollectionTimer3, updateVoltCollectionTimer4;
        private System.Windows.Threading.DispatcherTimer updateCurrCollectionTimer1, updateCurrCollectionTimer2, updateCurrCollectionTimer3, updateCurrCollectionTimer4;
        private System.Windows.Threading.DispatcherTimer updatePowerCollectionTimer1, updatePowerCollectionTimer2, updatePowerCollectionTimer3, updatePowerCollectionTimer4;

        // chart data (bound to the plotters in LoadModules) and the traces drawn from it, per module
        private VoltagePointCollection voltagePointCollection1, voltagePointCollection2, voltagePointCollection3, voltagePointCollection4;
        /// <summary>
        /// Like the voltage collections above, these current and power collections are created only
        /// on successful loading. Each one is wrapped in an EnumerableDataSource that a plotter
        /// reads to draw its line.
        /// </summary>
        private CurrentPointCollection currentPointCollection1, currentPointCollection2, currentPointCollection3, currentPointCollection4;
        private PowerPointCollection powerPointCollection1, powerPointCollection2, powerPointCollection3, powerPointCollection4;
        /// <summary>
        /// Line traces per slot, indexed by slot number 1 to 4. The length of 5 lets the slot
        /// number serve directly as the index, and element 0 is never assigned. Each array holds
        /// the graph returned by the plotter of whichever measurement tab was visible when
        /// LoadModules bound the charts.
        /// </summary>
        private LineGraph[] voltGraph = new LineGraph[5], currGraph = new LineGraph[5], powerGraph = new LineGraph[5];


        /// <summary>
        /// Must run after globalVar holds sModelStr, iModuleCount, iModelSeries, iInterfaceBus,
        /// iChannelSelected and the simulated supply strings, because every branch below reads
        /// them. Only blinkSimLabel (in simulation) and measurementTimer are started here. Command
        /// strings and line graphs are appended rather than replaced, so a second call adds them
        /// again. An exception from double.Parse on a malformed setting stops the method partway,
        /// leaving some panels shown and the measurement timer not started.
        /// </summary>
        public void LoadModules()
        {
            // Font size for the model label. It is reset to 13 for every slot and lowered to 12
            // only for 42D5003 and 42D5006, whose two-rating descriptions are the longest text
            // placed in that label.
            int iLabelSize;                     // model label size varies (for 42D5003 and 42D5006)
            // Counts filled slots in slot order and is compared with globalVar.iModuleCount to
            // recognise the last module. Empty slots are not counted. For example, with modules in
            // slots 2 and 4 and iModuleCount 2, slot 2 is entry 1 and slot 4 is entry 2.
            int iModuleEntry = 0;               // number of multiple models
            // Becomes true when the entry count reaches iModuleCount and is never cleared
            // afterwards. That slot's tab then gets the styleTabItemRight style. If iModuleCount
            // is larger than the number of filled slots, the flag stays false and no module tab
            // gets that style.
            bool bLoadModuleSelected = false;   // last module selected
            
            // display methods
            dmCmd = new DisplayClass.displayMethods();

            // timer definition
            // query timer
            measurementTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Render);
            // Render priority makes the measurement ticks run ahead of input handling on the UI
            // thread's dispatcher. The timer is started only at the very end, after collections,
            // graphs and grids exist, so its handler never runs before they are built.
            measurementTimer.Tick += new EventHandler(measurementTimer_Tick);

            // "NULL" means no description. It is also reset per slot below. If no slot holds a
            // model, or an unsupported model ends the loop, the value is still "NULL" afterwards,
            // and the whole layout, chart and timer-start block is skipped.
            globalVar.sModuleDesc = "NULL";

            // the timer connecting to the event handler
            measurementTimer.Interval = new TimeSpan(0, 0, 1); // 1 second

            // Four macro-loop timers, one per slot, built the same way: Render priority, a Tick
            // handler and a 5000 ms interval. None is started here.
            loopCommandMacroTimer1 = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Render);
            loopCommandMacroTimer1.Tick += new EventHandler(loopCommandMacroTimer1_Tick);
            loopCommandMacroTimer1.Interval = TimeSpan.FromMilliseconds(5000); // 5 seconds

            loopCommandMacroTimer2 = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Render);
            loopCommandMacroTimer2.Tick += new EventHandler(loopCommandMacroTimer2_Tick);
            loopCommandMacroTimer2.Interval = TimeSpan.FromMilliseconds(5000); // 5 seconds

            loopCommandMacroTimer3 = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Render);
            loopCommandMacroTimer3.Tick += new EventHandler(loopCommandMacroTimer3_Tick);
            loopCommandMacroTimer3.Interval = TimeSpan.FromMilliseconds(5000); // 5 seconds

            loopCommandMacroTimer4 = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Render);
            loopCommandMacroTimer4.Tick += new EventHandler(loopCommandMacroTimer4_Tick);
            loopCommandMacroTimer4.Interval = TimeSpan.FromMilliseconds(5000); // 5 seconds

            // data logging timer
            logToFile1 = new System.Windows.Threading.DispatcherTimer();
            // Logging timers for slots 1 to 4. Only the Tick handlers are attached, and no
            // interval or start happens in this method.
            logToFile1.Tick += new EventHandler(logToFile1_Tick);
            logToFile2 = new System.Windows.Threading.DispatcherTimer();
            logToFile2.Tick += new EventHandler(logToFile2_Tick);
            logToFile3 = new System.Windows.Threading.DispatcherTimer();
            logToFile3.Tick += new EventHandler(logToFile3_Tick);
            logToFile4 = new System.Windows.Threading.DispatcherTimer();
            logToFile4.Tick += new EventHandler(logToFile4_Tick);

            // A/B logging timers for each slot, wired the same way as the four above: a handler,
            // no interval and not started.
            logToFile1A = new System.Windows.Threading.DispatcherTimer();
            logToFile1A.Tick += new EventHandler(logToFile1A_Tick);
            logToFile1B = new System.Windows.Threading.DispatcherTimer();
            logToFile1B.Tick += new EventHandler(logToFile1B_Tick);
            logToFile2A = new System.Windows.Threading.DispatcherTimer();
            logToFile2A.Tick += new EventHandler(logToFile2A_Tick);
            logToFile2B = new System.Windows.Threading.DispatcherTimer();
            logToFile2B.Tick += new EventHandler(logToFile2B_Tick);
            logToFile3A = new System.Windows.Threading.DispatcherTimer();
            logToFile3A.Tick += new EventHandler(logToFile3A_Tick);
            logToFile3B = new System.Windows.Threading.DispatcherTimer();
            logToFile3B.Tick += new EventHandler(logToFile3B_Tick);
            logToFile4A = new System.Windows.Threading.DispatcherTimer();
            logToFile4A.Tick += new EventHandler(logToFile4A_Tick);
            logToFile4B = new System.Windows.Threading.DispatcherTimer();
            logToFile4B.Tick += new EventHandler(logToFile4B_Tick);

            // for simulation panel
            blinkingDisplay1 = new System.Windows.Threading.DispatcherTimer();
            // Four 250 ms blink timers for the simulation panel, one per slot. They are created
            // for every bus type, simulated or not, and none is started here.
            blinkingDisplay1.Tick += new EventHandler(blinkingDisplay1_Tick);
            blinkingDisplay1.Interval = TimeSpan.FromMilliseconds(250); // 250ms
            blinkingDisplay2 = new System.Windows.Threading.DispatcherTimer();
            blinkingDisplay2.Tick += new EventHandler(blinkingDisplay2_Tick);
            blinkingDisplay2.Interval = TimeSpan.FromMilliseconds(250); // 250ms
            blinkingDisplay3 = new System.Windows.Threading.DispatcherTimer();
            blinkingDisplay3.Tick += new EventHandler(blinkingDisplay3_Tick);
            blinkingDisplay3.Interval = TimeSpan.FromMilliseconds(250); // 250ms
            blinkingDisplay4 = new System.Windows.Threading.DispatcherTimer();
            blinkingDisplay4.Tick += new EventHandler(blinkingDisplay4_Tick);
            blinkingDisplay4.Interval = TimeSpan.FromMilliseconds(250); // 250ms

            // Simulation or remote communications
            if (globalVar.iInterfaceBus == 0)
            {
                // This timer is created only in simulation mode (iInterfaceBus 0). For any other
                // bus the blinkSimLabel field stays null, so code that stops or restarts it has to
                // be limited to simulation mode.
                blinkSimLabel = new System.Windows.Threading.DispatcherTimer();
                blinkSimLabel.Tick += new EventHandler(blinkSimLabel_Tick);
                blinkSimLabel.Interval = TimeSpan.FromMilliseconds(400); // 400ms
                // This is the only timer started before the slot loop. The simulation label
                // therefore blinks at 400 ms even if no module loads and measurementTimer never
                // starts.
                blinkSimLabel.Start();
                // Simulation mode alone also changes the font size, weight and family. The USB,
                // GPIB and LAN branches set only the text and colour. A bus value outside 0 to 3
                // leaves txtInterface as it was.
                txtInterface.Text = "Simulation Mode";
                txtInterface.FontSize = 20;
                txtInterface.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                txtInterface.FontWeight = System.Windows.FontWeights.Bold;
                txtInterface.FontFamily = new System.Windows.Media.FontFamily("Arial");
            }
            else if (globalVar.iInterfaceBus == 1)
            {
                // iInterfaceBus 1 labels the interface as USB. Like GPIB and LAN, it only sets
                // text and a white foreground.
                txtInterface.Text = "USB Connection";
                txtInterface.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            }
            else if (globalVar.iInterfaceBus == 2)
            {
                txtInterface.Text = "GPIB Connection"; // remote control via GPIB
                txtInterface.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            }
            else if (globalVar.iInterfaceBus == 3)
            {
                txtInterface.Text = "LAN Connection"; // remote control via LAN
                txtInterface.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            }

            // Receives the number format string that dmCmd.QueryNumberFormat returns through its
            // out parameter. It is reused for every simulated value, and each call overwrites it
            // just before the matching ToString.
            string sVolt;
            
            // Slots run from 1 to 4, so index 0 of each globalVar per-slot array is never read or
            // written here. The loop is the only place slots are decoded. The datagrid stage below
            // scans the slots again instead of remembering results from this pass.
            for (int j=1; j<5; j++)
            {                 
                // A slot counts as filled unless its model string is "NULL", "NONE" or empty. A
                // null string passes this test and reaches the lookup, where it matches no branch
                // and triggers the unsupported-model warning.
                if (globalVar.sModelStr[j] != "NULL" && globalVar.sModelStr[j] != "NONE" && globalVar.sModelStr[j] != "")
                {
                    // The entry count rises only for filled slots, before the lookup. An
                    // unsupported model is therefore counted even though the loop then ends at the
                    // break below.
                    iModuleEntry ++;    
                    // Clearing the description here stops an unmatched model from inheriting the
                    // previous slot's text. Without this, the "NULL" check after the lookup would
                    // not catch the second of two modules if it were unsupported.
                    globalVar.sModuleDesc = "NULL";     // each module's own description, or the warning below
                    // Example: iModuleCount 3 with slots 1, 2 and 4 filled sets the flag at slot
                    // 4, so only tab 4 gets the right-edge style.
                    if (iModuleEntry == globalVar.iModuleCount) bLoadModuleSelected = true; // last module 
                    // assume if query not done here, it is done at MyView constructor previously
                    if (globalVar.iModelSeries == 4)  // 41L, query model description 
                    {
                        // INIT is enabled for series 4 and disabled for every other series. The
                        // value depends only on iModelSeries, so repeating it for each slot always
                        // gives the same final state.
                        this.INIT.IsEnabled = true;
                        // Series-4 lookup table. Single-channel models write the non-suffixed
                        // limit arrays, and the five two-channel models write the A and B arrays
                        // instead. Any dVoltMaxLimit, dCurrMaxLimit and dPowerMaxLimit written in
                        // these branches, and both CR setting strings, are reassigned by the
                        // decode step after the table. The description text is therefore what
                        // actually sets those values.
                        if (globalVar.sModelStr[j] == "41L0630")
                        {
                            globalVar.sModuleDesc = "60V/30A-150W";
                            globalVar.dVoltMaxLimit[j] = 66.0;
                            globalVar.dCurrMaxLimit[j] = 30.0;
                            globalVar.dPowerMaxLimit[j] = 150.0;
                            globalVar.sSimCRSetOhmsLr[j] = "120000";
                            globalVar.sSimCRSetOhmsHr[j] = "120000";
                        }
                        else if (globalVar.sModelStr[j] == "41L0660")
                        {
                            globalVar.sModuleDesc = "60V/60A-300W";
                            globalVar.dVoltMaxLimit[j] = 66.0;
                            globalVar.dCurrMaxLimit[j] = 60.0;
                            globalVar.dPowerMaxLimit[j] = 300.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                        }
                        else if (globalVar.sModelStr[j] == "41L0615")
                        {
                            globalVar.sModuleDesc = "60V/15A-75W";
                            globalVar.dVoltMaxLimit[j] = 66.0;
                            globalVar.dCurrMaxLimit[j] = 15.0;
                            globalVar.dPowerMaxLimit[j] = 75.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                        }
                        else if (globalVar.sModelStr[j] == "41L2512")
                        {
                            // After the table, the decode step turns "250" from this description
                            // into 275 and also sets 12 and 300. These match the values written
                            // here, so the branch and the decoder agree for this model.
                            globalVar.sModuleDesc = "250V/12A-300W";
                            globalVar.dVoltMaxLimit[j] = 275.0;
                            globalVar.dCurrMaxLimit[j] = 12.0;
                            globalVar.dPowerMaxLimit[j] = 300.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                        }
                        else if (globalVar.sModelStr[j] == "41L5012")
                        {
                            globalVar.sModuleDesc = "500V/12A-300W";
                            globalVar.dVoltMaxLimit[j] = 550.0;
                            globalVar.dCurrMaxLimit[j] = 12.0;
                            globalVar.dPowerMaxLimit[j] = 300.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                        }
                        else if (globalVar.sModelStr[j] == "41D3002")
                        {
                            // Decoding "300V/2A-150W" gives a voltage limit of 330, a current
                            // limit of 2 and a power limit of 150. These equal the values set in
                            // this branch.
                            globalVar.sModuleDesc = "300V/2A-150W";
                            globalVar.dVoltMaxLimit[j] = 330.0;
                            globalVar.dCurrMaxLimit[j] = 2.0;
                            globalVar.dPowerMaxLimit[j] = 150.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                        }
                        else if (globalVar.sModelStr[j] == "41D1020")
                        {
                            globalVar.sModuleDesc = "100V/20A-300W";
                            // 100.0 * 1.1 applies the same +10% rule that the decoder uses, giving
                            // about 110. The decoder later recomputes the same figure from the
                            // "100V" in the description.
                            globalVar.dVoltMaxLimit[j] = 100.0 * 1.1;
                            globalVar.dCurrMaxLimit[j] = 20.0;
                            globalVar.dPowerMaxLimit[j] = 300.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                        }
                        else if (globalVar.sModelStr[j] == "41D5002")
                        {
                            globalVar.sModuleDesc = "500V/2A-300W";
                            globalVar.dVoltMaxLimit[j] = 550.0;
                            globalVar.dCurrMaxLimit[j] = 2.0;
                            globalVar.dPowerMaxLimit[j] = 300.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                        }
                        else if (globalVar.sModelStr[j] == "42D5003")
                        {
                            // Two-channel model whose description holds two ratings separated by a
                            // comma. The decode step reads only the first rating (500 V, 0.6 A,
                            // 240 W) into the non-suffixed arrays. The per-channel A and B limits
                            // set here are not touched by the decoder.
                            globalVar.sModuleDesc = "500V/0.6A-240W, 500V/2.4-240W";
                            globalVar.dVoltMaxLimitA[j] = 550.0;
                            globalVar.dCurrMaxLimitA[j] = 0.6;
                            globalVar.dPowerMaxLimitA[j] = 240.0;
                            globalVar.dVoltMaxLimitB[j] = 550.0;
                            globalVar.dCurrMaxLimitB[j] = 2.4;
                            globalVar.dPowerMaxLimitB[j] = 240.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                            globalVar.sSimCRSetOhmsLrA[j] = "60000";
                            globalVar.sSimCRSetOhmsHrA[j] = "60000";
                            globalVar.sSimCRSetOhmsLrB[j] = "60000";
                            globalVar.sSimCRSetOhmsHrB[j] = "60000";
                            // The A and B CV strings keep "500.0". The decoder later resets only
                            // the non-suffixed Lr and Hr CV strings, to the parsed "500".
                            globalVar.sSimCVSetVoltLr[j] = "500.0";
                            globalVar.sSimCVSetVoltHr[j] = "500.0";
                            globalVar.sSimCVSetVoltLrA[j] = "500.0";
                            globalVar.sSimCVSetVoltHrA[j] = "500.0";
                            globalVar.sSimCVSetVoltLrB[j] = "500.0";
                            globalVar.sSimCVSetVoltHrB[j] = "500.0";
                        }
                        else if (globalVar.sModelStr[j] == "41D3024")
                        {
                            globalVar.sModuleDesc = "300V/24A-300W";
                            globalVar.dVoltMaxLimit[j] = 330.0;
                            globalVar.dCurrMaxLimit[j] = 24.0;
                            globalVar.dPowerMaxLimit[j] = 300.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                        }
                        else if (globalVar.sModelStr[j] == "41D5012")
                        {
                            globalVar.sModuleDesc = "500V/12A-300W";
                            globalVar.dVoltMaxLimit[j] = 550.0;
                            globalVar.dCurrMaxLimit[j] = 12.0;
                            globalVar.dPowerMaxLimit[j] = 300.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                        }
                        else if (globalVar.sModelStr[j] == "41D5024")
                        {
                            globalVar.sModuleDesc = "500V/24A-300W";
                            globalVar.dVoltMaxLimit[j] = 550.0;
                            globalVar.dCurrMaxLimit[j] = 24.0;
                            globalVar.dPowerMaxLimit[j] = 300.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                        }
                        else if (globalVar.sModelStr[j] == "42D5006")
                        {
                            // Both channels have the same rating, so the non-suffixed limits
                            // decoded from the first rating (about 550 V, 6 A, 150 W) match the A
                            // and B limits set below.
                            globalVar.sModuleDesc = "500V/6.0A-150W, 500V/6.0-150W";
                            globalVar.dVoltMaxLimitA[j] = 550.0;
                            globalVar.dCurrMaxLimitA[j] = 6.0;
                            globalVar.dPowerMaxLimitA[j] = 150.0;
                            globalVar.dVoltMaxLimitB[j] = 550.0;
                            globalVar.dCurrMaxLimitB[j] = 6.0;
                            globalVar.dPowerMaxLimitB[j] = 150.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                            globalVar.sSimCRSetOhmsLrA[j] = "60000";
                            globalVar.sSimCRSetOhmsHrA[j] = "60000";
                            globalVar.sSimCRSetOhmsLrB[j] = "60000";
                            globalVar.sSimCRSetOhmsHrB[j] = "60000";
                            globalVar.sSimCVSetVoltLr[j] = "500.0";
                            globalVar.sSimCVSetVoltHr[j] = "500.0";
                            globalVar.sSimCVSetVoltLrA[j] = "500.0";
                            globalVar.sSimCVSetVoltHrA[j] = "500.0";
                            globalVar.sSimCVSetVoltLrB[j] = "500.0";
                            globalVar.sSimCVSetVoltHrB[j] = "500.0";
                        }
                        else if ((globalVar.sModelStr[j] == "42L0860"))
                        {
                            // Channels differ here: A is 60 A / 250 W and B is 6 A / 50 W. Because
                            // the decoder reads only the first rating, dCurrMaxLimit becomes 60
                            // and dPowerMaxLimit 250, which are channel A's figures.
                            globalVar.sModuleDesc = "80V/60A-250W, 80V/6A-50W";
                            globalVar.dVoltMaxLimitA[j] = 88.0;
                            globalVar.dCurrMaxLimitA[j] = 60.0;
                            globalVar.dPowerMaxLimitA[j] = 250.0;
                            globalVar.dVoltMaxLimitB[j] = 88.0;
                            globalVar.dCurrMaxLimitB[j] = 6.0;
                            globalVar.dPowerMaxLimitB[j] = 50.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                            globalVar.sSimCRSetOhmsLrA[j] = "60000";
                            globalVar.sSimCRSetOhmsHrA[j] = "60000";
                            globalVar.sSimCRSetOhmsLrB[j] = "60000";
                            globalVar.sSimCRSetOhmsHrB[j] = "60000";
                            globalVar.sSimCVSetVoltLr[j] = "80.0";
                            globalVar.sSimCVSetVoltHr[j] = "80.0";
                            globalVar.sSimCVSetVoltLrA[j] = "80.0";
                            globalVar.sSimCVSetVoltHrA[j] = "80.0";
                            globalVar.sSimCVSetVoltLrB[j] = "80.0";
                            globalVar.sSimCVSetVoltHrB[j] = "80.0";
                        }
                        else if ((globalVar.sModelStr[j] == "42L0824"))
                        {
                            globalVar.sModuleDesc = "80V/24A-120W, 80/24A-120W";
                            globalVar.dVoltMaxLimitA[j] = 88.0;
                            globalVar.dCurrMaxLimitA[j] = 24.0;
                            globalVar.dPowerMaxLimitA[j] = 120.0;
                            globalVar.dVoltMaxLimitB[j] = 88.0;
                            globalVar.dCurrMaxLimitB[j] = 24.0;
                            globalVar.dPowerMaxLimitB[j] = 120.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                            globalVar.sSimCRSetOhmsLrA[j] = "60000";
                            globalVar.sSimCRSetOhmsHrA[j] = "60000";
                            globalVar.sSimCRSetOhmsLrB[j] = "60000";
                            globalVar.sSimCRSetOhmsHrB[j] = "60000";
                            globalVar.sSimCVSetVoltLr[j] = "80.0";
                            globalVar.sSimCVSetVoltHr[j] = "80.0";
                            globalVar.sSimCVSetVoltLrA[j] = "80.0";
                            globalVar.sSimCVSetVoltHrA[j] = "80.0";
                            globalVar.sSimCVSetVoltLrB[j] = "80.0";
                            globalVar.sSimCVSetVoltHrB[j] = "80.0";
                        }
                        else if ((globalVar.sModelStr[j] == "42L0803"))
                        {
                            globalVar.sModuleDesc = "80V/3A-40W, 80V/3A-40W";
                            globalVar.dVoltMaxLimitA[j] = 88.0;
                            globalVar.dCurrMaxLimitA[j] = 3.0;
                            globalVar.dPowerMaxLimitA[j] = 40.0;
                            globalVar.dVoltMaxLimitB[j] = 88.0;
                            globalVar.dCurrMaxLimitB[j] = 3.0;
                            globalVar.dPowerMaxLimitB[j] = 40.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                            globalVar.sSimCRSetOhmsLrA[j] = "60000";
                            globalVar.sSimCRSetOhmsHrA[j] = "60000";
                            globalVar.sSimCRSetOhmsLrB[j] = "60000";
                            globalVar.sSimCRSetOhmsHrB[j] = "60000";
                            globalVar.sSimCVSetVoltLr[j] = "80.0";
                            globalVar.sSimCVSetVoltHr[j] = "80.0";
                            globalVar.sSimCVSetVoltLrA[j] = "80.0";
                            globalVar.sSimCVSetVoltHrA[j] = "80.0";
                            globalVar.sSimCVSetVoltLrB[j] = "80.0";
                            globalVar.sSimCVSetVoltHrB[j] = "80.0";
                        }
                    }
                    else   // model selection for dc electronic loads
                    {
                        // Every series other than 4 uses this load table. The first six branches
                        // also write limits and CR strings. The remaining branches set only the
                        // description and leave limits and simulated setpoints entirely to the
                        // decode step. Any model string that is missing here ends loading with the
                        // warning below.
                        this.INIT.IsEnabled = false;

                        // Each branch compares the exact model string, so a trailing space or
                        // different case matches nothing and is reported as unsupported.
                        if (globalVar.sModelStr[j] == "5L06-12")
                        {
                            globalVar.sModuleDesc = "60V/120A-600W";
                            globalVar.dVoltMaxLimit[j] = 66.0; // (+10%)
                            globalVar.dCurrMaxLimit[j] = 120.0;
                            globalVar.dPowerMaxLimit[j] = 600.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                        }
                        else if (globalVar.sModelStr[j] == "5L12-12")
                        {
                            globalVar.sModuleDesc = "60V/120A-1200W";
                            globalVar.dVoltMaxLimit[j] = 66.0;
                            globalVar.dCurrMaxLimit[j] = 120.0;
                            globalVar.dPowerMaxLimit[j] = 1200.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                        }
                        else if (globalVar.sModelStr[j] == "5L12-24")
                        {
                            globalVar.sModuleDesc = "60V/240A-1200W";
                            globalVar.dVoltMaxLimit[j] = 66.0;
                            globalVar.dCurrMaxLimit[j] = 240.0;
                            globalVar.dPowerMaxLimit[j] = 1200.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                        }
                        else if (globalVar.sModelStr[j] == "5L18-12")
                        {
                            globalVar.sModuleDesc = "60V/120A-1800W";
                            globalVar.dVoltMaxLimit[j] = 66.0;
                            globalVar.dCurrMaxLimit[j] = 120.0;
                            globalVar.dPowerMaxLimit[j] = 1800.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                        }
                        else if (globalVar.sModelStr[j] == "5L18-24")
                        {
                            globalVar.sModuleDesc = "60V/240A-1800W";
                            globalVar.dVoltMaxLimit[j] = 66.0;
                            globalVar.dCurrMaxLimit[j] = 240.0;
                            globalVar.dPowerMaxLimit[j] = 1800.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                        }
                        else if (globalVar.sModelStr[j] == "5L18-36")
                        {
                            globalVar.sModuleDesc = "60V/360A-1800W";
                            globalVar.dVoltMaxLimit[j] = 66.0;
                            globalVar.dCurrMaxLimit[j] = 360.0;
                            globalVar.dPowerMaxLimit[j] = 1800.0;
                            globalVar.sSimCRSetOhmsLr[j] = "60000";
                            globalVar.sSimCRSetOhmsHr[j] = "60000";
                        }
                        else if (globalVar.sModelStr[j] == "5P024-24")
                            globalVar.sModuleDesc = "60V/240A-2400W";
                        else if (globalVar.sModelStr[j] == "5P024-48")
                            globalVar.sModuleDesc = "60V/480A-2400W";
                        else if (globalVar.sModelStr[j] == "5P036-24")
                            globalVar.sModuleDesc = "60V/240A-3600W";
                        else if (globalVar.sModelStr[j] == "5P036-48")
                            globalVar.sModuleDesc = "60V/480A-3600W";
                        else if (globalVar.sModelStr[j] == "5P036-72")
                            globalVar.sModuleDesc = "60V/720A-3600W";
                        else if (globalVar.sModelStr[j] == "5P054-36")
                            globalVar.sModuleDesc = "60V/360A-5400W";
                        else if (globalVar.sModelStr[j] == "5P054-72")
                            globalVar.sModuleDesc = "60V/720A-5400W";
                        else if (globalVar.sModelStr[j] == "5P054-99")
                            globalVar.sModuleDesc = "60V/1000A-5400W";
                        else if (globalVar.sModelStr[j] == "5P072-48")
                            globalVar.sModuleDesc = "60V/480A-7200W";
                        else if (globalVar.sModelStr[j] == "5P072-96")
                            globalVar.sModuleDesc = "60V/960A-7200W";
                        else if (globalVar.sModelStr[j] == "5P090-60")
                            globalVar.sModuleDesc = "60V/600A-9000W";
                        else if (globalVar.sModelStr[j] == "5P108-72")
                            globalVar.sModuleDesc = "60V/720A-10800W";
                        else if (globalVar.sModelStr[j] == "5P126-84")
                            globalVar.sModuleDesc = "60V/840A-12600W";
                        else if (globalVar.sModelStr[j] == "5P144-96")
                            globalVar.sModuleDesc = "60V/960A-14400W";
                        else if (globalVar.sModelStr[j] == "5V006-02")
                            globalVar.sModuleDesc = "500V/20A-600W";
                        else if (globalVar.sModelStr[j] == "5V012-04")
                            globalVar.sModuleDesc = "500V/40A-1200W";
                        else if (globalVar.sModelStr[j] == "5V018-01")
                            globalVar.sModuleDesc = "500V/12A-1800W";
                        else if (globalVar.sModelStr[j] == "5V018-06")
                            globalVar.sModuleDesc = "500V/60A-1800W";
                        else if (globalVar.sModelStr[j] == "5V024-08")
                            globalVar.sModuleDesc = "500V/80A-2400W";
                        else if (globalVar.sModelStr[j] == "5V036-12")
                            globalVar.sModuleDesc = "500V/120A-3600W";
                        else if (globalVar.sModelStr[j] == "5V036-02")
                            globalVar.sModuleDesc = "500V/24A-3600W";
                        else if (globalVar.sModelStr[j] == "5V054-04")
                            globalVar.sModuleDesc = "500V/36A-5400W";
                        else if (globalVar.sModelStr[j] == "5V054-18")
                            globalVar.sModuleDesc = "500V/180A-5400W";
                        else if (globalVar.sModelStr[j] == "5V072-05")
                            globalVar.sModuleDesc = "500V/48A-7200W";
                        else if (globalVar.sModelStr[j] == "5V072-24")
                            globalVar.sModuleDesc = "500V/240A-7200W";
                        else if (globalVar.sModelStr[j] == "5V090-06")
                            globalVar.sModuleDesc = "500V/60A-9000W";
                        else if (globalVar.sModelStr[j] == "5V090-30")
                            globalVar.sModuleDesc = "500V/300A-9000W";
                        else if (globalVar.sModelStr[j] == "5V108-36")
                            globalVar.sModuleDesc = "500V/360A-10800W";
                        else if (globalVar.sModelStr[j] == "5V108-07")
                            globalVar.sModuleDesc = "500V/72A-10800W";
                        else if (globalVar.sModelStr[j] == "5V126-42")
                            globalVar.sModuleDesc = "500V/420A-12600W";
                        else if (globalVar.sModelStr[j] == "5V144-50")
                            globalVar.sModuleDesc = "500V/500A-14400W";
                        else if (globalVar.sModelStr[j] == "5VP05-100")
                            globalVar.sModuleDesc = "60V/1000A-5000W";
                        else if (globalVar.sModelStr[j] == "5VP10-100")
                            globalVar.sModuleDesc = "60V/1000A-10000W";
                        else if (globalVar.sModelStr[j] == "5VP15-100")
                            globalVar.sModuleDesc = "60V/1000A-15000W";
                        else if (globalVar.sModelStr[j] == "5VP20-100")
                            globalVar.sModuleDesc = "60V/1000A-20000W";
                        else if (globalVar.sModelStr[j] == "5VP20-100-01")
                            globalVar.sModuleDesc = "120V/1000A-20000W";
                        else if (globalVar.sModelStr[j] == "5VP25-100")
                            globalVar.sModuleDesc = "60V/1000A-25000W";
                        else if (globalVar.sModelStr[j] == "5VP30-100")
                            globalVar.sModuleDesc = "60V/1000A-30000W";
                        else if (globalVar.sModelStr[j] == "5VP05-16")
                            globalVar.sModuleDesc = "60V/160A-5000W";
                        else if (globalVar.sModelStr[j] == "5VP10-32")
                            globalVar.sModuleDesc = "60V/320A-10000W";
                        else if (globalVar.sModelStr[j] == "5VP15-48")
                            globalVar.sModuleDesc = "600V/480A-15000W";
                        else if (globalVar.sModelStr[j] == "5VP20-64")
                            globalVar.sModuleDesc = "600V/640A-20000W";
                        else if (globalVar.sModelStr[j] == "5VP25-80")
                            globalVar.sModuleDesc = "600V/800A-25000W";
                        else if (globalVar.sModelStr[j] == "5VP30-96")
                            globalVar.sModuleDesc = "600V/960A-30000W";
                        else if (globalVar.sModelStr[j] == "5VP05-05")
                            globalVar.sModuleDesc = "1000V/50A-5000W";
                        else if (globalVar.sModelStr[j] == "5VP10-10")
                            globalVar.sModuleDesc = "1000V/100A-10000W";
                        else if (globalVar.sModelStr[j] == "5VP15-15")
                            globalVar.sModuleDesc = "1000V/150A-15000W";
                        else if (globalVar.sModelStr[j] == "5VP20-20")
                            globalVar.sModuleDesc = "1000V/200A-20000W";
                        else if (globalVar.sModelStr[j] == "5VP25-25")
                            globalVar.sModuleDesc = "1000V/250A-25000W";
                        else if (globalVar.sModelStr[j] == "5VP30-30")
                            globalVar.sModuleDesc = "1000V/300A-30000W";
                        else if (globalVar.sModelStr[j] == "5VP35-35")
                            globalVar.sModuleDesc = "1000V/350A-35000W";
                        else if (globalVar.sModelStr[j] == "5VP40-40")
                            globalVar.sModuleDesc = "1000V/400A-40000W";
                        else if (globalVar.sModelStr[j] == "5VP50-21")
                            globalVar.sModuleDesc = "600V/210A-50000W";
                        else if (globalVar.sModelStr[j] == "5VP60-24")
                            globalVar.sModuleDesc = "600V/240A-60000W";
                        else if (globalVar.sModelStr[j] == "5VP50-50")
                            globalVar.sModuleDesc = "600V/500A-50000W";
                        else if (globalVar.sModelStr[j] == "5VP60-60")
                            globalVar.sModuleDesc = "600V/600A-60000W";
                    }

                    // Still "NULL" when no branch of the selected table matched. This includes a
                    // series-4 model string looked up while iModelSeries is not 4, and the
                    // reverse, because only one table is searched per series.
                    if (globalVar.sModuleDesc == "NULL" )
                    {
                        MessageBox.Show("Model name is not supported, please verify model selection", "Querying Error", MessageBoxButton.OK, MessageBoxImage.Warning);                                         
                        // The break exits the slot loop entirely. Later slots are not decoded,
                        // shown or queried, and QueryInitState is not called for this slot.
                        // Because sModuleDesc stays "NULL", the layout, chart and
                        // measurement-timer block after the loop is also skipped, even when
                        // earlier slots loaded without trouble.
                        break;
                    }
                    // decoding
                    string[] sArrayDesc = globalVar.sModuleDesc.Split('V');
                    // Decoding splits the description on unit letters. For "60V/120A-600W",
                    // splitting on 'V' gives "60" and "/120A-600W". Dropping the '/' and splitting
                    // on 'A' gives "120" and "-600W". Dropping the '-' and splitting on 'W' gives
                    // "600". Every description must follow this
                    // digits-V-slash-digits-A-dash-digits-W pattern, otherwise an index or
                    // double.Parse fails and throws.
                    string sArrayVolt = sArrayDesc[0];
                    // Two-rating text such as "500V/0.6A-240W, 500V/2.4-240W" splits on 'V' into
                    // three parts, and only the first two are read. The second part, "/0.6A-240W,
                    // 500", yields current "0.6" and then "240W, 500", so power is "240". The text
                    // after the comma never reaches a limit.
                    string[] sArrayCurrDesc = sArrayDesc[1].Substring(1).Split('A');
                    string sArrayCurr = sArrayCurrDesc[0];
                    string[] sArrayPowrDesc = sArrayCurrDesc[1].Substring(1).Split('W');
                    string sArrayPowr = sArrayPowrDesc[0];
                    // The voltage limit is the rated voltage plus 10%: "60" gives 66, "500" gives
                    // about 550 and "1000" gives 1100. Current and power limits are the rated
                    // figures unchanged, for example 120 and 600 for "60V/120A-600W".
                    globalVar.dVoltMaxLimit[j] = double.Parse(sArrayVolt) * 1.1; // rated voltage +10%
                    globalVar.dCurrMaxLimit[j] = double.Parse(sArrayCurr);
                    globalVar.dPowerMaxLimit[j] = double.Parse(sArrayPowr);
                    // The simulated CV setpoints take the rated voltage text exactly as parsed,
                    // without the 10% margin. For example, "500" replaces the "500.0" that the
                    // two-channel branches wrote to these two arrays.
                    globalVar.sSimCVSetVoltLr[j] = sArrayVolt;
                    globalVar.sSimCVSetVoltHr[j] = sArrayVolt;
                    // Every supported model ends with both CR simulation strings set to "60000",
                    // whatever its table branch assigned.
                    globalVar.sSimCRSetOhmsLr[j] = "60000";
                    globalVar.sSimCRSetOhmsHr[j] = "60000";     
                    
                    // Resetting the size per slot stops a 12 left by a 42D5003 or 42D5006 in one
                    // slot from carrying into the next slot's label.
                    iLabelSize = 13;
                    // Slots 2 to 4 repeat slot 1's steps with their own numbered controls. Slot 1
                    // differs in two ways: outside series 4 it uses the chassis tab instead of
                    // tabModule1, and it alone also fills scomboCmdLine1.
                    if (j == 1)
                    {
                        // Series 4 shows slot 1 on its own module grid and tab, with the model
                        // string as the tab header.
                        if (globalVar.iModelSeries == 4)   // 41L only
                        {
                            grdModule1.Visibility = Visibility.Visible;
                            tabModule1.Header = globalVar.sModelStr[j];
                            tabModule1.Visibility = Visibility.Visible;
                        }
                        else    // others
                        {
                            // Other series show slot 1 on the chassis tab. The label combines
                            // fixed text, the description and the model string. grdModule1 and
                            // tabModule1 are left as they were, so the later right-edge style on
                            // tabModule1 applies to a tab this branch did not make visible.
                            wTabChassis1.Header = globalVar.sModelStr[j];
                            wTabChassis1.Visibility = Visibility.Visible;
                            chassisModel1.Content = "DC ELECTRONIC LOAD  " + globalVar.sModuleDesc + "   " + globalVar.sModelStr[j];
                        }

                        //------------ dual module of 41L DC MODULE not tested yet ------------//

                        // dual channel model selected (42D5003, 42D5006, 42L0860, 42L0824, 42L0803)
                        if ((globalVar.sModelStr[j] == "42L0860") || (globalVar.sModelStr[j] == "42L0824") || (globalVar.sModelStr[j] == "42L0803") || (globalVar.sModelStr[j] == "42D5003") || (globalVar.sModelStr[j] == "42D5006"))
                        {
                            grdDisplayD1.Visibility = Visibility.Visible;
                            // Only these five model strings get the two-channel layout. Every
                            // other model, including all non-series-4 loads, takes the
                            // single-channel branch. iDisplayModule records 2 or 1 here, and the
                            // datagrid stage after the loop reads it to choose the A/B grids or
                            // the single grid.
                            globalVar.iDisplayModule[j] = 2;

                            // Only these two models get the 12-point label. The 42L two-channel
                            // models keep 13.
                            if (globalVar.sModelStr[j] == "42D5003" || globalVar.sModelStr[j] == "42D5006")
                                iLabelSize = 12;
                            else
                                iLabelSize = 13;

                            lblModelD1.FontSize = iLabelSize; // size can not adapt into textblock
                            lblModelD1.Content = globalVar.sModuleDesc + "  " + globalVar.sModelStr[j];

                            // The dual-measurement button and channel radio buttons are shown for
                            // two-channel modules here. In simulation mode all four btnSetDualMeas
                            // buttons are collapsed again after the loop, so the button stays
                            // visible only on a real bus.
                            btnSetDualMeas1.Visibility = Visibility.Visible;
                            rBtnChanA1.Visibility = Visibility.Visible;
                            rBtnChanB1.Visibility = Visibility.Visible;

                            // power supply grid
                            PsgrdDisplayD1.Visibility = Visibility.Visible;
                            // Exactly one of PsgrdDisplayS1 and PsgrdDisplayD1 ends up visible:
                            // this branch collapses the single grid, and the single-channel branch
                            // below collapses the dual grid.
                            PsgrdDisplayS1.Visibility = Visibility.Collapsed;

                            PsModuleD1A.Visibility = Visibility.Visible;
                            PsModuleD1B.Visibility = Visibility.Visible;

                            // sensor grid
                            SgrdDisplayD1.Visibility = Visibility.Visible;

                            // Simulation or remote communications
                            if (globalVar.iInterfaceBus == 0)
                            {
                                // Simulation only. The preset supply voltages and currents for
                                // channels A and B are stored as text. QueryNumberFormat chooses a
                                // format for each value, and the value is then parsed and
                                // reprinted with that format. A string that does not parse as a
                                // double throws and stops loading partway. On a real bus these
                                // text boxes are not written here.
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsVoltA[j], out sVolt);
                                pStxtVoltD1A.Text = double.Parse(globalVar.sSimSetPsVoltA[j]).ToString(sVolt);
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsCurrA[j], out sVolt);
                                pStxtCurrD1A.Text = double.Parse(globalVar.sSimSetPsCurrA[j]).ToString(sVolt);
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsVoltB[j], out sVolt);
                                pStxtVoltD1B.Text = double.Parse(globalVar.sSimSetPsVoltB[j]).ToString(sVolt);
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsCurrB[j], out sVolt);
                                pStxtCurrD1B.Text = double.Parse(globalVar.sSimSetPsCurrB[j]).ToString(sVolt);
                            }

                            // The DIM boxes appear in the two-channel branch only for the two 42D
                            // models, and in the single-channel branch only for the six 41D
                            // models. The 42L two-channel models and all load models leave these
                            // boxes as they were.
                            if (globalVar.sModelStr[j] == "42D5003" || globalVar.sModelStr[j] == "42D5006")
                            {
                                vBoxDIM1.Visibility = Visibility.Visible;
                                vBoxDIMSETTING1.Visibility = Visibility.Visible;
                                SvBoxDIM1.Visibility = Visibility.Visible;
                                SvBoxDIMSETTING1.Visibility = Visibility.Visible;
                            }
                        }
                        else // single channel model selected
                        {
                            grdDisplayS1.Visibility = Visibility.Visible;
                            // Single-channel slot: iDisplayModule 1 makes the datagrid stage show
                            // the S grid, and the label uses the size reset above, which is always
                            // 13 here.
                            globalVar.iDisplayModule[j] = 1;
                            lblModelS1.FontSize = iLabelSize;
                            lblModelS1.Content = globalVar.sModuleDesc + "  " + globalVar.sModelStr[j];

                            // Single-channel slots get no dual-measurement button or channel
                            // choice, so these controls are collapsed rather than left in whatever
                            // state they had.
                            btnSetDualMeas1.Visibility = Visibility.Collapsed;
                            rBtnChanA1.Visibility = Visibility.Collapsed;
                            rBtnChanB1.Visibility = Visibility.Collapsed;

                            // power supply grid
                            PsgrdDisplayS1.Visibility = Visibility.Visible;
                            PsgrdDisplayD1.Visibility = Visibility.Collapsed;

                            PsModuleS1.Visibility = Visibility.Visible;

                            // sensor grid
                            SgrdDisplayS1.Visibility = Visibility.Visible;

                            // Simulation or remote communications
                            if (globalVar.iInterfaceBus == 0)
                            {
                                // Simulation only. The single channel's preset voltage and current
                                // strings are formatted the same way as the two-channel ones, and
                                // a value that cannot be parsed throws here too.
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsVolt[j], out sVolt);
                                pStxtVoltS1.Text = double.Parse(globalVar.sSimSetPsVolt[j]).ToString(sVolt);
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsCurr[j], out sVolt);
                                pStxtCurrS1.Text = double.Parse(globalVar.sSimSetPsCurr[j]).ToString(sVolt);
                            }
                            
                            //------------ dual module of DC powersupply not tested yet ------------//
                            if ((globalVar.sModelStr[j] == "41D3024") || (globalVar.sModelStr[j] == "41D5012") || (globalVar.sModelStr[j] == "41D5024") || (globalVar.sModelStr[j] == "41D3002") || (globalVar.sModelStr[j] == "41D5002") || (globalVar.sModelStr[j] == "41D1020"))
                            {
                                // Six 41D model strings get the DIM boxes, although they use the
                                // single-channel layout. Every other single-channel model skips
                                // this.
                                vBoxDIM1.Visibility = Visibility.Visible;
                                vBoxDIMSETTING1.Visibility = Visibility.Visible;
                                SvBoxDIM1.Visibility = Visibility.Visible;
                                SvBoxDIMSETTING1.Visibility = Visibility.Visible;
                            }
                        }

                        // Shown for every loaded slot, whatever its channel layout.
                        PsgrdModule1.Visibility = Visibility.Visible;

                        // chartDisplay1 is made visible for any module in slot 1. The datagrid
                        // stage later shows the o- or t-prefixed chart for one- and two-module
                        // setups, but it never collapses this one.
                        chartDisplay1.Visibility = Visibility.Visible;
                        // for future if more than one module selected (mini)
                        if (bLoadModuleSelected)
                            tabModule1.Style = this.Resources["styleTabItemRight"] as Style;

                       
                        // Command strings offered on slot 1's command line. Items are appended to
                        // the existing list, so calling LoadModules again would list each command
                        // twice.
                        comboCmdLine1.Items.Add("*IDN?"); // Returns the instrument ID string
                        comboCmdLine1.Items.Add("NAME?"); // Returns the product name based on the setting of MODULE ID switch
                        comboCmdLine1.Items.Add("CHAN?"); // Returns the channel number of this module based on CHAN setting
                        comboCmdLine1.Items.Add("ERR?"); // Returns the next error message in the error queue
                        comboCmdLine1.Items.Add("MODE?");// Returns the operation mode reg for the channel
                        comboCmdLine1.Items.Add("CLR"); // Clears the error queue and resets the mode and Questionable
                        comboCmdLine1.Items.Add("*RST"); // Resets the module to factory defined setting

                        // The second slot-1 combo gets the same commands except CHAN?.
                        scomboCmdLine1.Items.Add("*IDN?");
                        scomboCmdLine1.Items.Add("NAME?");
                        scomboCmdLine1.Items.Add("ERR?");
                        scomboCmdLine1.Items.Add("MODE?");
                        scomboCmdLine1.Items.Add("CLR");
                        scomboCmdLine1.Items.Add("*RST");

                    } else if(j == 2)
                    {
                        // Slots 2 to 4 always use their module grid and tab, whatever the series.
                        // Only slot 1 has the chassis alternative.
                        grdModule2.Visibility = Visibility.Visible;
                        tabModule2.Header = globalVar.sModelStr[j];
                        tabModule2.Visibility = Visibility.Visible;

                        //------------ dual module of 41L DC MODULE not tested yet ------------//

                        // dual channel model selected (42D5003, 42D5006, 42L0860, 42L0824, 42L0803)
                        if ((globalVar.sModelStr[j] == "42L0860") || (globalVar.sModelStr[j] == "42L0824") || (globalVar.sModelStr[j] == "42L0803") || (globalVar.sModelStr[j] == "42D5003") || (globalVar.sModelStr[j] == "42D5006"))
                        {
                            // Same two-channel setup as slot 1, applied to slot 2's D2 panels,
                            // label and supply grids.
                            grdDisplayD2.Visibility = Visibility.Visible;
                            globalVar.iDisplayModule[j] = 2;

                            if (globalVar.sModelStr[j] == "42D5003" || globalVar.sModelStr[j] == "42D5006")
                                iLabelSize = 12;
                            else
                                iLabelSize = 13;

                            lblModelD2.FontSize = iLabelSize; // size can not adapt into textblock
                            lblModelD2.Content = globalVar.sModuleDesc + "  " + globalVar.sModelStr[j];

                            if (globalVar.iMeasOptSelected[j] == 1)
                                btnSetDualMeas2.Visibility = Visibility.Collapsed;
                            else
                                btnSetDualMeas2.Visibility = Visibility.Visible;

                            btnSetDualMeas2.Visibility = Visibility.Visible;
                            rBtnChanA2.Visibility = Visibility.Visible;
                            rBtnChanB2.Visibility = Visibility.Visible;

                            // power supply grid
                            PsgrdDisplayD2.Visibility = Visibility.Visible;
                            PsgrdDisplayS2.Visibility = Visibility.Collapsed;

                            PsModuleD2A.Visibility = Visibility.Visible;
                            PsModuleD2B.Visibility = Visibility.Visible;

                            // sensor grid
                            SgrdDisplayD2.Visibility = Visibility.Visible;

                            // Simulation or remote communications
                            if (globalVar.iInterfaceBus == 0)
                            {
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsVoltA[j], out sVolt);
                                pStxtVoltD2A.Text = double.Parse(globalVar.sSimSetPsVoltA[j]).ToString(sVolt);
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsCurrA[j], out sVolt);
                                pStxtCurrD2A.Text = double.Parse(globalVar.sSimSetPsCurrA[j]).ToString(sVolt);
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsVoltB[j], out sVolt);
                                pStxtVoltD2B.Text = double.Parse(globalVar.sSimSetPsVoltB[j]).ToString(sVolt);
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsCurrB[j], out sVolt);
                                pStxtCurrD2B.Text = double.Parse(globalVar.sSimSetPsCurrB[j]).ToString(sVolt);
                            }

                            if (globalVar.sModelStr[j] == "42D5003" || globalVar.sModelStr[j] == "42D5006")
                            {
                                vBoxDIM2.Visibility = Visibility.Visible;
                                vBoxDIMSETTING2.Visibility = Visibility.Visible;
                                SvBoxDIM2.Visibility = Visibility.Visible;
                                SvBoxDIMSETTING2.Visibility = Visibility.Visible;
                            }
                        }
                        else // single channel model selected
                        {
                            // Single-channel setup for slot 2, mirroring slot 1's single branch
                            // with the S2 controls.
                            grdDisplayS2.Visibility = Visibility.Visible;
                            globalVar.iDisplayModule[j] = 1;
                            lblModelS2.FontSize = iLabelSize;
                            lblModelS2.Content = globalVar.sModuleDesc + "  " + globalVar.sModelStr[j];

                            btnSetDualMeas2.Visibility = Visibility.Collapsed;
                            rBtnChanA2.Visibility = Visibility.Collapsed;
                            rBtnChanB2.Visibility = Visibility.Collapsed;

                            // power supply grid
                            PsgrdDisplayS2.Visibility = Visibility.Visible;
                            PsgrdDisplayD2.Visibility = Visibility.Collapsed;

                            PsModuleS2.Visibility = Visibility.Visible;

                            // sensor grid
                            SgrdDisplayS2.Visibility = Visibility.Visible;

                            // Simulation or remote communications
                            if (globalVar.iInterfaceBus == 0)
                            {
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsVolt[j], out sVolt);
                                pStxtVoltS2.Text = double.Parse(globalVar.sSimSetPsVolt[j]).ToString(sVolt);
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsCurr[j], out sVolt);
                                pStxtCurrS2.Text = double.Parse(globalVar.sSimSetPsCurr[j]).ToString(sVolt);
                            }

                            //------------ dual module of DC powersupply not tested yet ------------//
                            if ((globalVar.sModelStr[j] == "41D3024") || (globalVar.sModelStr[j] == "41D5012") || (globalVar.sModelStr[j] == "41D5024") || (globalVar.sModelStr[j] == "41D3002") || (globalVar.sModelStr[j] == "41D5002") || (globalVar.sModelStr[j] == "41D1020"))
                            {
                                vBoxDIM2.Visibility = Visibility.Visible;
                                vBoxDIMSETTING2.Visibility = Visibility.Visible;
                                SvBoxDIM2.Visibility = Visibility.Visible;
                                SvBoxDIMSETTING2.Visibility = Visibility.Visible;
                            }
                        }

                        PsgrdModule2.Visibility = Visibility.Visible;

                        chartDisplay2.Visibility = Visibility.Visible;
                        // for future if more than two modules selected
                        if (bLoadModuleSelected)
                            tabModule2.Style = this.Resources["styleTabItemRight"] as Style;

                        // Same command list as slot 1. Slots 2 to 4 have no second command combo.
                        comboCmdLine2.Items.Add("*IDN?"); // Returns the instrument ID string
                        comboCmdLine2.Items.Add("NAME?"); // Returns the product name based on the setting of MODULE ID switch
                        comboCmdLine2.Items.Add("CHAN?"); // Returns the channel number of this module based on CHAN setting
                        comboCmdLine2.Items.Add("ERR?"); // Returns the next error message in the error queue
                        comboCmdLine2.Items.Add("MODE?");// Returns the operation mode reg for the channel
                        comboCmdLine2.Items.Add("CLR"); // Clears the error queue and resets the mode and Questionable
                        comboCmdLine2.Items.Add("*RST"); // Resets the module to factory defined setting
                    }
                    else if (j == 3)
                    {
                        // Slot 3 repeats slot 2's steps with its own numbered controls.
                        grdModule3.Visibility = Visibility.Visible;
                        tabModule3.Header = globalVar.sModelStr[j];
                        tabModule3.Visibility = Visibility.Visible;

                        //------------ dual module of 41L DC MODULE not tested yet ------------//

                        // dual channel model selected (42D5003, 42D5006, 42L0860, 42L0824, 42L0803)
                        if ((globalVar.sModelStr[j] == "42L0860") || (globalVar.sModelStr[j] == "42L0824") || (globalVar.sModelStr[j] == "42L0803") || (globalVar.sModelStr[j] == "42D5003") || (globalVar.sModelStr[j] == "42D5006"))
                        {
                            grdDisplayD3.Visibility = Visibility.Visible;
                            globalVar.iDisplayModule[j] = 2;

                            if (globalVar.sModelStr[j] == "42D5003" || globalVar.sModelStr[j] == "42D5006")
                                iLabelSize = 12;
                            else
                                iLabelSize = 13;

                            lblModelD3.FontSize = iLabelSize; // size can not adapt into textblock
                            lblModelD3.Content = globalVar.sModuleDesc + "  " + globalVar.sModelStr[j];

                            btnSetDualMeas3.Visibility = Visibility.Visible;
                            rBtnChanA3.Visibility = Visibility.Visible;
                            rBtnChanB3.Visibility = Visibility.Visible;

                            // power supply grid
                            PsgrdDisplayD3.Visibility = Visibility.Visible;
                            PsgrdDisplayS3.Visibility = Visibility.Collapsed;

                            PsModuleD3A.Visibility = Visibility.Visible;
                            PsModuleD3B.Visibility = Visibility.Visible;

                            // sensor grid
                            SgrdDisplayD3.Visibility = Visibility.Visible;

                            // Simulation or remote communications
                            if (globalVar.iInterfaceBus == 0)
                            {
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsVoltA[j], out sVolt);
                                pStxtVoltD3A.Text = double.Parse(globalVar.sSimSetPsVoltA[j]).ToString(sVolt);
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsCurrA[j], out sVolt);
                                pStxtCurrD3A.Text = double.Parse(globalVar.sSimSetPsCurrA[j]).ToString(sVolt);
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsVoltB[j], out sVolt);
                                pStxtVoltD3B.Text = double.Parse(globalVar.sSimSetPsVoltB[j]).ToString(sVolt);
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsCurrB[j], out sVolt);
                                pStxtCurrD3B.Text = double.Parse(globalVar.sSimSetPsCurrB[j]).ToString(sVolt);
                            }

                            if (globalVar.sModelStr[j] == "42D5003" || globalVar.sModelStr[j] == "42D5006")
                            {
                                vBoxDIM3.Visibility = Visibility.Visible;
                                vBoxDIMSETTING3.Visibility = Visibility.Visible;
                                SvBoxDIM3.Visibility = Visibility.Visible;
                                SvBoxDIMSETTING3.Visibility = Visibility.Visible;
                            }
                        }
                        else // single channel model selected
                        {
                            grdDisplayS3.Visibility = Visibility.Visible;
                            globalVar.iDisplayModule[j] = 1;
                            lblModelS3.FontSize = iLabelSize;
                            lblModelS3.Content = globalVar.sModuleDesc + "  " + globalVar.sModelStr[j];

                            btnSetDualMeas3.Visibility = Visibility.Collapsed;
                            rBtnChanA3.Visibility = Visibility.Collapsed;
                            rBtnChanB3.Visibility = Visibility.Collapsed;

                            // power supply grid
                            PsgrdDisplayS3.Visibility = Visibility.Visible;
                            PsgrdDisplayD3.Visibility = Visibility.Collapsed;

                            PsModuleS3.Visibility = Visibility.Visible;

                            // sensor grid
                            SgrdDisplayS3.Visibility = Visibility.Visible;

                            // Simulation or remote communications
                            if (globalVar.iInterfaceBus == 0)
                            {
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsVolt[j], out sVolt);
                                pStxtVoltS3.Text = double.Parse(globalVar.sSimSetPsVolt[j]).ToString(sVolt);
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsCurr[j], out sVolt);
                                pStxtCurrS3.Text = double.Parse(globalVar.sSimSetPsCurr[j]).ToString(sVolt);
                            }

                            //------------ dual module of DC powersupply not tested yet ------------//
                            if ((globalVar.sModelStr[j] == "41D3024") || (globalVar.sModelStr[j] == "41D5012") || (globalVar.sModelStr[j] == "41D5024") || (globalVar.sModelStr[j] == "41D3002") || (globalVar.sModelStr[j] == "41D5002") || (globalVar.sModelStr[j] == "41D1020"))
                            {
                                vBoxDIM3.Visibility = Visibility.Visible;
                                vBoxDIMSETTING3.Visibility = Visibility.Visible;
                                SvBoxDIM3.Visibility = Visibility.Visible;
                                SvBoxDIMSETTING3.Visibility = Visibility.Visible;
                            }
                        }

                        PsgrdModule3.Visibility = Visibility.Visible;

                        chartDisplay3.Visibility = Visibility.Visible;
                        // for future if more than two modules selected
                        if (bLoadModuleSelected)
                            tabModule3.Style = this.Resources["styleTabItemRight"] as Style;

                        comboCmdLine3.Items.Add("*IDN?"); // Returns the instrument ID string
                        comboCmdLine3.Items.Add("NAME?"); // Returns the product name based on the setting of MODULE ID switch
                        comboCmdLine3.Items.Add("CHAN?"); // Returns the channel number of this module based on CHAN setting
                        comboCmdLine3.Items.Add("ERR?"); // Returns the next error message in the error queue
                        comboCmdLine3.Items.Add("MODE?");// Returns the operation mode reg for the channel
                        comboCmdLine3.Items.Add("CLR"); // Clears the error queue and resets the mode and Questionable
                        comboCmdLine3.Items.Add("*RST"); // Resets the module to factory defined setting
                    }
                    else if (j == 4)  // activate load module tab
                    {
                        // Slot 4 repeats slot 2's steps with its own numbered controls.
                        grdModule4.Visibility = Visibility.Visible;
                        tabModule4.Header = globalVar.sModelStr[j];
                        tabModule4.Visibility = Visibility.Visible;

                        //------------ dual module of 41L DC MODULE not tested yet ------------//

                        // dual channel model selected (42D5003, 42D5006, 42L0860, 42L0824, 42L0803)
                        if ((globalVar.sModelStr[j] == "42L0860") || (globalVar.sModelStr[j] == "42L0824") || (globalVar.sModelStr[j] == "42L0803") || (globalVar.sModelStr[j] == "42D5003") || (globalVar.sModelStr[j] == "42D5006"))
                        {
                            grdDisplayD4.Visibility = Visibility.Visible;
                            globalVar.iDisplayModule[j] = 2;

                            if (globalVar.sModelStr[j] == "42D5003" || globalVar.sModelStr[j] == "42D5006")
                                iLabelSize = 12;
                            else
                                iLabelSize = 13;

                            lblModelD4.FontSize = iLabelSize; // size can not adapt into textblock
                            lblModelD4.Content = globalVar.sModuleDesc + "  " + globalVar.sModelStr[j];

                            btnSetDualMeas4.Visibility = Visibility.Visible;
                            rBtnChanA4.Visibility = Visibility.Visible;
                            rBtnChanB4.Visibility = Visibility.Visible;

                            // power supply grid
                            PsgrdDisplayD4.Visibility = Visibility.Visible;
                            PsgrdDisplayS4.Visibility = Visibility.Collapsed;

                            PsModuleD4A.Visibility = Visibility.Visible;
                            PsModuleD4B.Visibility = Visibility.Visible;

                            // sensor grid
                            SgrdDisplayD4.Visibility = Visibility.Visible;

                            // Simulation or remote communications
                            if (globalVar.iInterfaceBus == 0)
                            {
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsVoltA[j], out sVolt);
                                pStxtVoltD4A.Text = double.Parse(globalVar.sSimSetPsVoltA[j]).ToString(sVolt);
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsCurrA[j], out sVolt);
                                pStxtCurrD4A.Text = double.Parse(globalVar.sSimSetPsCurrA[j]).ToString(sVolt);
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsVoltB[j], out sVolt);
                                pStxtVoltD4B.Text = double.Parse(globalVar.sSimSetPsVoltB[j]).ToString(sVolt);
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsCurrB[j], out sVolt);
                                pStxtCurrD4B.Text = double.Parse(globalVar.sSimSetPsCurrB[j]).ToString(sVolt);
                            }

                            if (globalVar.sModelStr[j] == "42D5003" || globalVar.sModelStr[j] == "42D5006")
                            {
                                vBoxDIM4.Visibility = Visibility.Visible;
                                vBoxDIMSETTING4.Visibility = Visibility.Visible;
                                SvBoxDIM4.Visibility = Visibility.Visible;
                                SvBoxDIMSETTING4.Visibility = Visibility.Visible;
                            }
                        }
                        else // single channel model selected
                        {
                            grdDisplayS4.Visibility = Visibility.Visible;
                            globalVar.iDisplayModule[j] = 1;
                            lblModelS4.FontSize = iLabelSize;
                            lblModelS4.Content = globalVar.sModuleDesc + "  " + globalVar.sModelStr[j];

                            btnSetDualMeas4.Visibility = Visibility.Collapsed;
                            rBtnChanA4.Visibility = Visibility.Collapsed;
                            rBtnChanB4.Visibility = Visibility.Collapsed;

                            // power supply grid
                            PsgrdDisplayS4.Visibility = Visibility.Visible;
                            PsgrdDisplayD4.Visibility = Visibility.Collapsed;

                            PsModuleS4.Visibility = Visibility.Visible;

                            // sensor grid
                            SgrdDisplayS4.Visibility = Visibility.Visible;

                            // Simulation or remote communications
                            if (globalVar.iInterfaceBus == 0)
                            {
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsVolt[j], out sVolt);
                                pStxtVoltS4.Text = double.Parse(globalVar.sSimSetPsVolt[j]).ToString(sVolt);
                                dmCmd.QueryNumberFormat(globalVar.sSimSetPsCurr[j], out sVolt);
                                pStxtCurrS4.Text = double.Parse(globalVar.sSimSetPsCurr[j]).ToString(sVolt);
                            }

                            //------------ dual module of DC powersupply not tested yet ------------//
                            if ((globalVar.sModelStr[j] == "41D3024") || (globalVar.sModelStr[j] == "41D5012") || (globalVar.sModelStr[j] == "41D5024") || (globalVar.sModelStr[j] == "41D3002") || (globalVar.sModelStr[j] == "41D5002") || (globalVar.sModelStr[j] == "41D1020"))
                            {
                                vBoxDIM4.Visibility = Visibility.Visible;
                                vBoxDIMSETTING4.Visibility = Visibility.Visible;
                                SvBoxDIM4.Visibility = Visibility.Visible;
                                SvBoxDIMSETTING4.Visibility = Visibility.Visible;
                            }
                        }

                        PsgrdModule4.Visibility = Visibility.Visible;

                        chartDisplay4.Visibility = Visibility.Visible;
                        // for future if more than four modules selected
                        if (bLoadModuleSelected)
                            tabModule4.Style = this.Resources["styleTabItemRight"] as Style;

                        comboCmdLine4.Items.Add("*IDN?"); // Returns the instrument ID string
                        comboCmdLine4.Items.Add("NAME?"); // Returns the product name based on the setting of MODULE ID switch
                        comboCmdLine4.Items.Add("CHAN?"); // Returns the channel number of this module based on CHAN setting
                        comboCmdLine4.Items.Add("ERR?"); // Returns the next error message in the error queue
                        comboCmdLine4.Items.Add("MODE?");// Returns the operation mode reg for the channel
                        comboCmdLine4.Items.Add("CLR"); // Clears the error queue and resets the mode and Questionable
                        comboCmdLine4.Items.Add("*RST"); // Resets the module to factory defined setting
                    }

                    // Simulation or GPIB-USB query state
                    QueryInitState(j);  // Initial module state query        
                }
            }

            // datagrid
            if (globalVar.sModuleDesc != "NULL")
            {
                // The surrounding check passes only when at least one slot loaded and the loop
                // finished without the unsupported-model break. iModuleCount then picks one of
                // three tab layouts. A count of 1 uses tabMeasData1 with o-prefixed charts and
                // grids, 2 uses tabMeasData2 with t-prefixed ones, and any other value, 0
                // included, uses tabMeasData4 with unprefixed ones.
                if (globalVar.iModuleCount == 1)    // Channel 1
                {
                    // default display in tabitem list
                    tabMeasData1.Visibility = Visibility.Visible;
                    // Collapsing the other two measurement tabs matters later. The chart binding
                    // below tests tab visibility in the order 1, 2, 4 and attaches traces to the
                    // first visible tab's plotters.
                    tabMeasData2.Visibility = Visibility.Collapsed;
                    tabMeasData4.Visibility = Visibility.Collapsed;
                    // Scans the slots again instead of assuming slot 1, so a single module may sit
                    // in any slot. Its chart is shown with one grid: S for single-channel, A when
                    // iChannelSelected is 1, and otherwise B.
                    for (int j = 1; j < 5; j++)
                    {
                        if (globalVar.sModelStr[j] != "NULL" && globalVar.sModelStr[j] != "NONE" && globalVar.sModelStr[j] != "")
                        {
                            if (j == 1)
                            {                              
                                ochartDisplay1.Visibility = Visibility.Visible;
                                if (globalVar.iDisplayModule[j] == 1) odataLogGridS1.Visibility = Visibility.Visible;
                                else
                                {
                                    // iChannelSelected comes from globalVar as it stood before
                                    // LoadModules. Any value other than 1, including 0, shows
                                    // channel B's grid.
                                    if (globalVar.iChannelSelected[j] == 1) odataLogGridD1A.Visibility = Visibility.Visible;
                                    else odataLogGridD1B.Visibility = Visibility.Visible;
                                }
                            }
                            else if (j == 2)
                            {                                
                                ochartDisplay2.Visibility = Visibility.Visible;
                                if (globalVar.iDisplayModule[j] == 1) odataLogGridS2.Visibility = Visibility.Visible;
                                else
                                {
                                    if (globalVar.iChannelSelected[j] == 1) odataLogGridD2A.Visibility = Visibility.Visible;
                                    else odataLogGridD2B.Visibility = Visibility.Visible;
                                }
                            }
                            else if (j == 3)
                            {                                
                                ochartDisplay3.Visibility = Visibility.Visible;
                                if (globalVar.iDisplayModule[j] == 1) odataLogGridS3.Visibility = Visibility.Visible;
                                else
                                {
                                    if (globalVar.iChannelSelected[j] == 1) odataLogGridD3A.Visibility = Visibility.Visible;
                                    else odataLogGridD3B.Visibility = Visibility.Visible;
                                }
                            }
                            else if (j == 4)
                            {                                
                                ochartDisplay4.Visibility = Visibility.Visible;
                                if (globalVar.iDisplayModule[j] == 1) odataLogGridS4.Visibility = Visibility.Visible;
                                else
                                {
                                    if (globalVar.iChannelSelected[j] == 1) odataLogGridD4A.Visibility = Visibility.Visible;
                                    else odataLogGridD4B.Visibility = Visibility.Visible;
                                }
                            }
                        }
                    }
                }
                else if (globalVar.iModuleCount == 2) // 2 channels
                {
                    // default display in tabitem list
                    tabMeasData2.Visibility = Visibility.Visible;
                    // Two modules use tabMeasData2, which stacks two chart-and-grid pairs in one
                    // grid.
                    tabMeasData1.Visibility = Visibility.Collapsed;
                    tabMeasData4.Visibility = Visibility.Collapsed;                  
                    // The first module present takes rows 0 and 1, and a later module moves to
                    // rows 2 and 3 if an earlier slot's t-chart is already visible.
                    for (int j = 1; j < 5; j++)
                    {
                        if (globalVar.sModelStr[j] != "NULL" && globalVar.sModelStr[j] != "NONE" && globalVar.sModelStr[j] != "")
                        {
                            if (j == 1)
                            {                                
                                tchartDisplay1.Visibility = Visibility.Visible;
                                if (globalVar.iDisplayModule[j] == 1) tdataLogGridS1.Visibility = Visibility.Visible;
                                else
                                {
                                    if (globalVar.iChannelSelected[j] == 1) tdataLogGridD1A.Visibility = Visibility.Visible;
                                    else tdataLogGridD1B.Visibility = Visibility.Visible;
                                }
                            }
                            else if (j == 2)
                            {                                
                                tchartDisplay2.Visibility = Visibility.Visible;
                                if (globalVar.iDisplayModule[j] == 1)
                                {
                                    tdataLogGridS2.Visibility = Visibility.Visible;
                                    // Slot 2 drops to rows 2/3 only when slot 1's chart is
                                    // visible. Example: modules in slots 2 and 3 put slot 2 in
                                    // rows 0/1 and slot 3 in rows 2/3. Modules in slots 1 and 2
                                    // put slot 2 in rows 2/3.
                                    if (tchartDisplay1.Visibility == Visibility.Visible)
                                    {
                                        tchartDisplay2.SetValue(Grid.RowProperty, 2);
                                        tdataLogGridS2.SetValue(Grid.RowProperty, 3);
                                    }
                                    else
                                    {
                                        tchartDisplay2.SetValue(Grid.RowProperty, 0);
                                        tdataLogGridS2.SetValue(Grid.RowProperty, 1);
                                    }
                                }
                                else
                                {
                                    if (globalVar.iChannelSelected[j] == 1)
                                    {
                                        // The shown grid follows iChannelSelected as in the
                                        // one-module case. The row placement below is the same for
                                        // channel A and channel B.
                                        tdataLogGridD2A.Visibility = Visibility.Visible;
                                        if (tchartDisplay1.Visibility == Visibility.Visible)
                                        {
                                            tchartDisplay2.SetValue(Grid.RowProperty, 2);
                                            tdataLogGridD2A.SetValue(Grid.RowProperty, 3);
                                            // Both the A and B grids get the row, although only
                                            // one of them is shown. Either grid then sits directly
                                            // under this slot's chart.
                                            tdataLogGridD2B.SetValue(Grid.RowProperty, 3);
                                        }
                                        else
                                        {
                                            tchartDisplay2.SetValue(Grid.RowProperty, 0);
                                            tdataLogGridD2A.SetValue(Grid.RowProperty, 1);
                                            tdataLogGridD2B.SetValue(Grid.RowProperty, 1);
                                        }
                                    }
                                    else
                                    {
                                        tdataLogGridD2B.Visibility = Visibility.Visible;
                                        if (tchartDisplay1.Visibility == Visibility.Visible)
                                        {
                                            tchartDisplay2.SetValue(Grid.RowProperty, 2);
                                            tdataLogGridD2A.SetValue(Grid.RowProperty, 3);
                                            tdataLogGridD2B.SetValue(Grid.RowProperty, 3);
                                        }
                                        else
                                        {
                                            tchartDisplay2.SetValue(Grid.RowProperty, 0);
                                            tdataLogGridD2A.SetValue(Grid.RowProperty, 1);
                                            tdataLogGridD2B.SetValue(Grid.RowProperty, 1);
                                        }
                                    }
                                }
                            }
                            else if (j == 3)
                            {
                                // Slot 3 follows the same row rule as slot 2, but checks both
                                // earlier slots.
                                tchartDisplay3.Visibility = Visibility.Visible;
                                if (globalVar.iDisplayModule[j] == 1)
                                {
                                    tdataLogGridS3.Visibility = Visibility.Visible;
                                    // Slot 3 moves down if slot 1 or slot 2 already shows its
                                    // chart. With modules in slots 3 and 4, slot 3 takes rows 0/1.
                                    if (tchartDisplay1.Visibility == Visibility.Visible || tchartDisplay2.Visibility == Visibility.Visible)
                                    {
                                        tchartDisplay3.SetValue(Grid.RowProperty, 2);
                                        tdataLogGridS3.SetValue(Grid.RowProperty,3);
                                    }
                                    else
                                    {
                                        tchartDisplay3.SetValue(Grid.RowProperty, 0);
                                        tdataLogGridS3.SetValue(Grid.RowProperty, 1);
                                    }
                                }
                                else
                                {
                                    if (globalVar.iChannelSelected[j] == 1)
                                    {
                                        tdataLogGridD3A.Visibility = Visibility.Visible;
                                        if (tchartDisplay1.Visibility == Visibility.Visible || tchartDisplay2.Visibility == Visibility.Visible)
                                        {
                                            tchartDisplay3.SetValue(Grid.RowProperty, 2);
                                            tdataLogGridD3A.SetValue(Grid.RowProperty, 3);
                                            tdataLogGridD3B.SetValue(Grid.RowProperty, 3);
                                        }
                                        else
                                        {
                                            tchartDisplay3.SetValue(Grid.RowProperty, 0);
                                            tdataLogGridD3A.SetValue(Grid.RowProperty, 1);
                                            tdataLogGridD3B.SetValue(Grid.RowProperty, 1);
                                        }
                                    }
                                    else
                                    {
                                        tdataLogGridD3B.Visibility = Visibility.Visible;
                                        if (tchartDisplay1.Visibility == Visibility.Visible || tchartDisplay2.Visibility == Visibility.Visible)
                                        {
                                            tchartDisplay3.SetValue(Grid.RowProperty, 2);
                                            tdataLogGridD3A.SetValue(Grid.RowProperty, 3);
                                            tdataLogGridD3B.SetValue(Grid.RowProperty, 3);
                                        }
                                        else
                                        {
                                            tchartDisplay3.SetValue(Grid.RowProperty, 0);
                                            tdataLogGridD3A.SetValue(Grid.RowProperty, 1);
                                            tdataLogGridD3B.SetValue(Grid.RowProperty, 1);
                                        }
                                    }
                                }
                            }
                            else if (j == 4)
                            {
                                // Slot 4 gets no row assignment here, so its chart and grid keep
                                // whatever rows they already have. With two modules, slot 4 is
                                // always the second one, for example in slots 1 and 4.
                                tchartDisplay4.Visibility = Visibility.Visible;
                                if (globalVar.iDisplayModule[j] == 1) tdataLogGridS4.Visibility = Visibility.Visible;
                                else
                                {
                                    if (globalVar.iChannelSelected[j] == 1) tdataLogGridD4A.Visibility = Visibility.Visible;
                                    else tdataLogGridD4B.Visibility = Visibility.Visible;
                                }
                            }
                        }
                    }
                }
                else // 3 or 4 channels
                {
                    // default display in tabitem list
                    tabMeasData4.Visibility = Visibility.Visible;
                    // Three or four modules use tabMeasData4 with the unprefixed charts and grids,
                    // and the other two tabs are collapsed.
                    tabMeasData2.Visibility = Visibility.Collapsed;
                    tabMeasData1.Visibility = Visibility.Collapsed;
                    for (int j = 1; j < 5; j++)
                    {
                        if (globalVar.sModelStr[j] != "NULL" && globalVar.sModelStr[j] != "NONE" && globalVar.sModelStr[j] != "")
                        {
                            if (j == 1)
                            {
                                // The unprefixed chart was already shown during the slot loop, so
                                // setting it again here has no further effect. The grid choice
                                // follows the same S, A or B rule as the other layouts.
                                chartDisplay1.Visibility = Visibility.Visible;
                                if (globalVar.iDisplayModule[j] == 1) dataLogGridS1.Visibility = Visibility.Visible;
                                else
                                {
                                    if (globalVar.iChannelSelected[j] == 1) dataLogGridD1A.Visibility = Visibility.Visible;
                                    else dataLogGridD1B.Visibility = Visibility.Visible;
                                }
                            }
                            else if (j == 2)
                            {
                                chartDisplay2.Visibility = Visibility.Visible;
                                if (globalVar.iDisplayModule[j] == 1) dataLogGridS2.Visibility = Visibility.Visible;
                                else
                                {
                                    if (globalVar.iChannelSelected[j] == 1) dataLogGridD2A.Visibility = Visibility.Visible;
                                    else dataLogGridD2B.Visibility = Visibility.Visible;
                                }
                            }
                            else if (j == 3)
                            {
                                chartDisplay3.Visibility = Visibility.Visible;
                                if (globalVar.iDisplayModule[j] == 1) dataLogGridS3.Visibility = Visibility.Visible;
                                else
                                {
                                    if (globalVar.iChannelSelected[j] == 1) dataLogGridD3A.Visibility = Visibility.Visible;
                                    else dataLogGridD3B.Visibility = Visibility.Visible;
                                }
                            }
                            else if (j == 4)
                            {
                                chartDisplay4.Visibility = Visibility.Visible;
                                if (globalVar.iDisplayModule[j] == 1) dataLogGridS4.Visibility = Visibility.Visible;
                                else
                                {
                                    if (globalVar.iChannelSelected[j] == 1) dataLogGridD4A.Visibility = Visibility.Visible;
                                    else dataLogGridD4B.Visibility = Visibility.Visible;
                                }
                            }
                        }
                    }
                }

                if (globalVar.iModuleCount > 0)
                {
                    // Picks the starting tab. Series 4 shows tabMainFrame and selects index 0.
                    // Other series select index 1. On a real bus tabMeasData1 also gets the
                    // right-edge style. In simulation, tabMainFrame is hidden and dcPowerSupply
                    // gets that style instead.
                    if (globalVar.iModelSeries == 4)   // if 41L, then show messages
                    {
                        // show simulation tab
                        tabMainFrame.Visibility = Visibility.Visible;                        
                        MainTabControl.SelectedIndex = 0; // simulation tab visible
                    }
                    else
                    {
                        // Any bus value above 0 counts as a real connection here, so USB, GPIB and
                        // LAN are handled the same way.
                        if (globalVar.iInterfaceBus > 0)    // Communication via all other channels other than Simulation
                            tabMeasData1.Style = this.Resources["styleTabItemRight"] as Style;
                        else    // simulation with other channel
                        {
                            tabMainFrame.Visibility = Visibility.Collapsed;
                            dcPowerSupply.Style = this.Resources["styleTabItemRight"] as Style;
                        }

                        // Selected after the tab visibility and styles above are set, so index 1
                        // refers to the tab layout just arranged.
                        MainTabControl.SelectedIndex = 1; // dc load module tab visible
                    }

                }

                //-------------------- Channel 1 ----------------//
                voltagePointCollection1 = new VoltagePointCollection();
                // Channel 1's chart objects are built whether or not slot 1 holds a module, and
                // the same holds for channels 2 to 4. Once loading succeeds, all twelve
                // collections, update timers and graphs exist, even for empty slots.
                updateVoltCollectionTimer1 = new System.Windows.Threading.DispatcherTimer();
                // The 50 ms update timers are created and wired here but not started, so the
                // collections stay empty until other code starts them.
                updateVoltCollectionTimer1.Interval = TimeSpan.FromMilliseconds(50);
                updateVoltCollectionTimer1.Tick += new EventHandler(updateVoltCollectionTimer1_Tick);

                // The plotter reads points from this EnumerableDataSource. X is each point's Date
                // converted to a number through dateAxis1, and Y is its Voltage. Slot 1's
                // collection is therefore always drawn against slot 1's date axis, in whichever
                // tab is active.
                EnumerableDataSource<VoltagePoint> voltBindingSource = new EnumerableDataSource<VoltagePoint>(voltagePointCollection1);
                // The mapping lambdas run each time the plotter reads the source, so they use the
                // axis conversion in effect at drawing time, not at binding time.
                voltBindingSource.SetXMapping(x => dateAxis1.ConvertToDouble(x.Date));
                voltBindingSource.SetYMapping(y => y.Voltage);
                // The trace goes to the plotter of the first visible measurement tab, tested in
                // the order 1, 2, 4. Exactly one of these tabs was made visible just above, so one
                // branch always runs. Voltage is drawn in cyan, current in magenta and power in
                // yellow, each with a thickness of 2.
                if(tabMeasData1.Visibility == Visibility.Visible)
                    voltGraph[1] = oplotter1.AddLineGraph(voltBindingSource, Colors.Cyan, 2, "Voltage");
                else if(tabMeasData2.Visibility == Visibility.Visible)
                    voltGraph[1] = tplotter1.AddLineGraph(voltBindingSource, Colors.Cyan, 2, "Voltage");
                else if (tabMeasData4.Visibility == Visibility.Visible)
                    voltGraph[1] = plotter1.AddLineGraph(voltBindingSource, Colors.Cyan, 2, "Voltage");

                // The current collection follows the same pattern: a collection, an idle 50 ms
                // timer, a Date-to-axis X mapping, and a graph on the active tab's plotter.
                currentPointCollection1 = new CurrentPointCollection();
                updateCurrCollectionTimer1 = new System.Windows.Threading.DispatcherTimer();
                updateCurrCollectionTimer1.Interval = TimeSpan.FromMilliseconds(50);
                updateCurrCollectionTimer1.Tick += new EventHandler(updateCurrCollectionTimer1_Tick);

                EnumerableDataSource<CurrentPoint> currBindingSource = new EnumerableDataSource<CurrentPoint>(currentPointCollection1);
                currBindingSource.SetXMapping(x => dateAxis1.ConvertToDouble(x.Date));
                currBindingSource.SetYMapping(y => y.Current);
                if (tabMeasData1.Visibility == Visibility.Visible)
                    currGraph[1] = oplotter1.AddLineGraph(currBindingSource, Colors.Magenta, 2, "Current");
                else if (tabMeasData2.Visibility == Visibility.Visible)
                    currGraph[1] = tplotter1.AddLineGraph(currBindingSource, Colors.Magenta, 2, "Current");
                else if (tabMeasData4.Visibility == Visibility.Visible)
                    currGraph[1] = plotter1.AddLineGraph(currBindingSource, Colors.Magenta, 2, "Current");

                // The power collection follows the same pattern, with Y mapped to the point's
                // Power.
                powerPointCollection1 = new PowerPointCollection();
                updatePowerCollectionTimer1 = new System.Windows.Threading.DispatcherTimer();
                updatePowerCollectionTimer1.Interval = TimeSpan.FromMilliseconds(50);
                updatePowerCollectionTimer1.Tick += new EventHandler(updatePowerCollectionTimer1_Tick);

                EnumerableDataSource<PowerPoint> powerBindingSource = new EnumerableDataSource<PowerPoint>(powerPointCollection1);
                powerBindingSource.SetXMapping(x => dateAxis1.ConvertToDouble(x.Date));
                powerBindingSource.SetYMapping(y => y.Power);
                if (tabMeasData1.Visibility == Visibility.Visible)
                    powerGraph[1] = oplotter1.AddLineGraph(powerBindingSource, Colors.Yellow, 2, "Power");
                else if (tabMeasData2.Visibility == Visibility.Visible)
                    powerGraph[1] = tplotter1.AddLineGraph(powerBindingSource, Colors.Yellow, 2, "Power");
                else if (tabMeasData4.Visibility == Visibility.Visible)
                    powerGraph[1] = plotter1.AddLineGraph(powerBindingSource, Colors.Yellow, 2, "Power");
             

                //-------------------- Channel 2 ----------------//
                voltagePointCollection2 = new VoltagePointCollection();
                // Channel 2 mirrors channel 1, using dateAxis2 and the slot-2 plotter of the
                // chosen tab, and storing its graphs at index 2.
                updateVoltCollectionTimer2 = new System.Windows.Threading.DispatcherTimer();
                updateVoltCollectionTimer2.Interval = TimeSpan.FromMilliseconds(50);
                updateVoltCollectionTimer2.Tick += new EventHandler(updateVoltCollectionTimer2_Tick);

                // As for channel 1, the binding uses only this slot's collection and date axis, so
                // the four channels' timelines are converted independently.
                EnumerableDataSource<VoltagePoint> voltBindingSource2 = new EnumerableDataSource<VoltagePoint>(voltagePointCollection2);
                voltBindingSource2.SetXMapping(x => dateAxis2.ConvertToDouble(x.Date));
                voltBindingSource2.SetYMapping(y => y.Voltage);
                if (tabMeasData1.Visibility == Visibility.Visible)
                    voltGraph[2] = oplotter2.AddLineGraph(voltBindingSource2, Colors.Cyan, 2, "Voltage");
                else if (tabMeasData2.Visibility == Visibility.Visible)
                    voltGraph[2] = tplotter2.AddLineGraph(voltBindingSource2, Colors.Cyan, 2, "Voltage");
                else if (tabMeasData4.Visibility == Visibility.Visible)
                    voltGraph[2] = plotter2.AddLineGraph(voltBindingSource2, Colors.Cyan, 2, "Voltage");

                currentPointCollection2 = new CurrentPointCollection();
                updateCurrCollectionTimer2 = new System.Windows.Threading.DispatcherTimer();
                updateCurrCollectionTimer2.Interval = TimeSpan.FromMilliseconds(50);
                updateCurrCollectionTimer2.Tick += new EventHandler(updateCurrCollectionTimer2_Tick);

                EnumerableDataSource<CurrentPoint> currBindingSource2 = new EnumerableDataSource<CurrentPoint>(currentPointCollection2);
                currBindingSource2.SetXMapping(x => dateAxis2.ConvertToDouble(x.Date));
                currBindingSource2.SetYMapping(y => y.Current);
                if (tabMeasData1.Visibility == Visibility.Visible)
                    currGraph[2] = oplotter2.AddLineGraph(currBindingSource2, Colors.Magenta, 2, "Current");
                else if (tabMeasData2.Visibility == Visibility.Visible)
                    currGraph[2] = tplotter2.AddLineGraph(currBindingSource2, Colors.Magenta, 2, "Current");
                else if (tabMeasData4.Visibility == Visibility.Visible)
                    currGraph[2] = plotter2.AddLineGraph(currBindingSource2, Colors.Magenta, 2, "Current");

                powerPointCollection2 = new PowerPointCollection();
                updatePowerCollectionTimer2 = new System.Windows.Threading.DispatcherTimer();
                updatePowerCollectionTimer2.Interval = TimeSpan.FromMilliseconds(50);
                updatePowerCollectionTimer2.Tick += new EventHandler(updatePowerCollectionTimer2_Tick);

                EnumerableDataSource<PowerPoint> powerBindingSource2 = new EnumerableDataSource<PowerPoint>(powerPointCollection2);
                powerBindingSource2.SetXMapping(x => dateAxis2.ConvertToDouble(x.Date));
                powerBindingSource2.SetYMapping(y => y.Power);
                if (tabMeasData1.Visibility == Visibility.Visible)
                    powerGraph[2] = oplotter2.AddLineGraph(powerBindingSource2, Colors.Yellow, 2, "Power");
                else if (tabMeasData2.Visibility == Visibility.Visible)
                    powerGraph[2] = tplotter2.AddLineGraph(powerBindingSource2, Colors.Yellow, 2, "Power");
                else if (tabMeasData4.Visibility == Visibility.Visible)
                    powerGraph[2] = plotter2.AddLineGraph(powerBindingSource2, Colors.Yellow, 2, "Power");

                //-------------------- Channel 3 -------------//
                voltagePointCollection3 = new VoltagePointCollection();
                // Channel 3 mirrors channel 1 with dateAxis3, the slot-3 plotters and index 3.
                updateVoltCollectionTimer3 = new System.Windows.Threading.DispatcherTimer();
                updateVoltCollectionTimer3.Interval = TimeSpan.FromMilliseconds(50);
                updateVoltCollectionTimer3.Tick += new EventHandler(updateVoltCollectionTimer3_Tick);

                EnumerableDataSource<VoltagePoint> voltBindingSource3 = new EnumerableDataSource<VoltagePoint>(voltagePointCollection3);
                voltBindingSource3.SetXMapping(x => dateAxis3.ConvertToDouble(x.Date));
                voltBindingSource3.SetYMapping(y => y.Voltage);
                if (tabMeasData1.Visibility == Visibility.Visible)
                    voltGraph[3] = oplotter3.AddLineGraph(voltBindingSource3, Colors.Cyan, 2, "Voltage");
                else if (tabMeasData2.Visibility == Visibility.Visible)
                    voltGraph[3] = tplotter3.AddLineGraph(voltBindingSource3, Colors.Cyan, 2, "Voltage");
                else if (tabMeasData4.Visibility == Visibility.Visible)
                    voltGraph[3] = plotter3.AddLineGraph(voltBindingSource3, Colors.Cyan, 2, "Voltage");

                currentPointCollection3 = new CurrentPointCollection();
                updateCurrCollectionTimer3 = new System.Windows.Threading.DispatcherTimer();
                updateCurrCollectionTimer3.Interval = TimeSpan.FromMilliseconds(50);
                updateCurrCollectionTimer3.Tick += new EventHandler(updateCurrCollectionTimer3_Tick);

                EnumerableDataSource<CurrentPoint> currBindingSource3 = new EnumerableDataSource<CurrentPoint>(currentPointCollection3);
                currBindingSource3.SetXMapping(x => dateAxis3.ConvertToDouble(x.Date));
                currBindingSource3.SetYMapping(y => y.Current);
                if (tabMeasData1.Visibility == Visibility.Visible)
                    currGraph[3] = oplotter3.AddLineGraph(currBindingSource3, Colors.Magenta, 2, "Current");
                else if (tabMeasData2.Visibility == Visibility.Visible)
                    currGraph[3] = tplotter3.AddLineGraph(currBindingSource3, Colors.Magenta, 2, "Current");
                else if (tabMeasData4.Visibility == Visibility.Visible)
                    currGraph[3] = plotter3.AddLineGraph(currBindingSource3, Colors.Magenta, 2, "Current");

                powerPointCollection3 = new PowerPointCollection();
                updatePowerCollectionTimer3 = new System.Windows.Threading.DispatcherTimer();
                updatePowerCollectionTimer3.Interval = TimeSpan.FromMilliseconds(50);
                updatePowerCollectionTimer3.Tick += new EventHandler(updatePowerCollectionTimer3_Tick);

                EnumerableDataSource<PowerPoint> powerBindingSource3 = new EnumerableDataSource<PowerPoint>(powerPointCollection3);
                powerBindingSource3.SetXMapping(x => dateAxis3.ConvertToDouble(x.Date));
                powerBindingSource3.SetYMapping(y => y.Power);
                if (tabMeasData1.Visibility == Visibility.Visible)
                    powerGraph[3] = oplotter3.AddLineGraph(powerBindingSource3, Colors.Yellow, 2, "Power");
                else if (tabMeasData2.Visibility == Visibility.Visible)
                    powerGraph[3] = tplotter3.AddLineGraph(powerBindingSource3, Colors.Yellow, 2, "Power");
                else if (tabMeasData4.Visibility == Visibility.Visible)
                    powerGraph[3] = plotter3.AddLineGraph(powerBindingSource3, Colors.Yellow, 2, "Power");

                //-------------------- Channel 4 -------------//
                voltagePointCollection4 = new VoltagePointCollection();
                // Channel 4 mirrors channel 1 with dateAxis4, the slot-4 plotters and index 4.
                updateVoltCollectionTimer4 = new System.Windows.Threading.DispatcherTimer();
                updateVoltCollectionTimer4.Interval = TimeSpan.FromMilliseconds(50);
                updateVoltCollectionTimer4.Tick += new EventHandler(updateVoltCollectionTimer4_Tick);

                EnumerableDataSource<VoltagePoint> voltBindingSource4 = new EnumerableDataSource<VoltagePoint>(voltagePointCollection4);
                voltBindingSource4.SetXMapping(x => dateAxis4.ConvertToDouble(x.Date));
                voltBindingSource4.SetYMapping(y => y.Voltage);
                if (tabMeasData1.Visibility == Visibility.Visible)
                    voltGraph[4] = oplotter4.AddLineGraph(voltBindingSource4, Colors.Cyan, 2, "Voltage");
                else if (tabMeasData2.Visibility == Visibility.Visible)
                    voltGraph[4] = tplotter4.AddLineGraph(voltBindingSource4, Colors.Cyan, 2, "Voltage");
                else if (tabMeasData4.Visibility == Visibility.Visible)
                    voltGraph[4] = plotter4.AddLineGraph(voltBindingSource4, Colors.Cyan, 2, "Voltage");

                currentPointCollection4 = new CurrentPointCollection();
                updateCurrCollectionTimer4 = new System.Windows.Threading.DispatcherTimer();
                updateCurrCollectionTimer4.Interval = TimeSpan.FromMilliseconds(50);
                updateCurrCollectionTimer4.Tick += new EventHandler(updateCurrCollectionTimer4_Tick);

                EnumerableDataSource<CurrentPoint> currBindingSource4 = new EnumerableDataSource<CurrentPoint>(currentPointCollection4);
                currBindingSource4.SetXMapping(x => dateAxis4.ConvertToDouble(x.Date));
                currBindingSource4.SetYMapping(y => y.Current);
                if (tabMeasData1.Visibility == Visibility.Visible)
                    currGraph[4] = oplotter4.AddLineGraph(currBindingSource4, Colors.Magenta, 2, "Current");
                else if (tabMeasData2.Visibility == Visibility.Visible)
                    currGraph[4] = tplotter4.AddLineGraph(currBindingSource4, Colors.Magenta, 2, "Current");
                else if (tabMeasData4.Visibility == Visibility.Visible)
                    currGraph[4] = plotter4.AddLineGraph(currBindingSource4, Colors.Magenta, 2, "Current");

                powerPointCollection4 = new PowerPointCollection();
                updatePowerCollectionTimer4 = new System.Windows.Threading.DispatcherTimer();
                updatePowerCollectionTimer4.Interval = TimeSpan.FromMilliseconds(50);
                updatePowerCollectionTimer4.Tick += new EventHandler(updatePowerCollectionTimer4_Tick);

                EnumerableDataSource<PowerPoint> powerBindingSource4 = new EnumerableDataSource<PowerPoint>(powerPointCollection4);
                powerBindingSource4.SetXMapping(x => dateAxis4.ConvertToDouble(x.Date));
                powerBindingSource4.SetYMapping(y => y.Power);
                if (tabMeasData1.Visibility == Visibility.Visible)
                    powerGraph[4] = oplotter4.AddLineGraph(powerBindingSource4, Colors.Yellow, 2, "Power");
                else if (tabMeasData2.Visibility == Visibility.Visible)
                    powerGraph[4] = tplotter4.AddLineGraph(powerBindingSource4, Colors.Yellow, 2, "Power");
                else if (tabMeasData4.Visibility == Visibility.Visible)
                    powerGraph[4] = plotter4.AddLineGraph(powerBindingSource4, Colors.Yellow, 2, "Power");
               
                // The combo loaders run only on successful loading, after all twelve graphs exist
                // and the measurement tab has been chosen.
                LoadAllComboChans();
                LoadAllComboColors();
                oLoadAllComboColors();
                tLoadAllComboColors();

                // Simulation or remote communications

                if (globalVar.iInterfaceBus == 0)
                {
                    // In simulation, all four dual-measurement buttons are collapsed, which
                    // overrides the visibility the slot loop gave two-channel modules. On a real
                    // bus, the dcPowerSupply tab is hidden instead.
                    btnSetDualMeas1.Visibility = Visibility.Collapsed;
                    btnSetDualMeas2.Visibility = Visibility.Collapsed;
                    btnSetDualMeas3.Visibility = Visibility.Collapsed;
                    btnSetDualMeas4.Visibility = Visibility.Collapsed;
                }
                else
                {
                    dcPowerSupply.Visibility = Visibility.Collapsed;
                }

                // Started last, once collections, graphs and layout are in place, so the first
                // tick one second later finds them built. It is not started when no module loaded
                // or the slot loop ended at an unsupported model.
                measurementTimer.Start();
            }                                  
        }
    }
}
