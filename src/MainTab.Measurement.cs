/*
 * Runs one round of readings for modules 1 to 4 on each measurement timer tick, then shows the
 * readings on screen and on charts. When the interface bus setting is 0, it simulates each loaded
 * channel. It takes voltage, current and power from the stored PS, CC, CR, CV, CP and LED settings
 * of the channel's mode ("0" to "4"), adds a small random offset, and stores formatted strings in
 * the shared globalVar simulated-reading arrays. In DYN operation, the code alternates between Hr
 * and Lr settings using per-channel track counters that persist in globalVar across ticks. After
 * that, every module with a model set goes through bmCmd.MeasureData, UpdateMeasDisplay and
 * UpdateMainFrame, and its three chart timers are switched on or off from its Ld flags. The chart
 * timers then call AddChartPoint on their own ticks, which parses the latest reading back into a
 * number and appends a time-stamped point.
 */
using System;
using System.Windows;
using System.Windows.Interop;

using System.Management;

using DisplayClass;
using BusClass;

namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for MainTab.xaml
    /// </summary>
    public partial class MainTab : Window
    {
        /// <summary>
        /// Runs one pass over modules 1 to 4 in index order. For each module with a model set, it
        /// first writes the simulated strings (in simulation only), then calls MeasureData, the
        /// display update, the chart-timer switch and UpdateMainFrame. So the display and chart
        /// decisions for a module always see values from the same pass. Settings are read with
        /// double.Parse in the current culture. Text that does not parse throws and ends the pass,
        /// so later modules are not updated until the next tick.
        /// </summary>
        private void PerformMeasurement()
        {
            // rnd.Next(1, 5) yields 1 to 4 because the upper bound is exclusive. So every "*
            // rnd.Next(1, 5) / 1000.0" term adds 0.1 % to 0.4 % of a setting; for example, 12 V
            // with a draw of 3 gives 12 + 0.036 = 12.036. Each term makes its own draw, so the
            // voltage and current of one reading vary independently of each other.
            Random rnd = new Random();  //to emulate slight differences
            // Text form of the module index ("1" to "4"); MeasureData and UpdateMeasDisplay take
            // the module in this form.
            string strChan;

            // A new busMethods object is assigned to the bmCmd field on every pass; in this method
            // it is used only for the MeasureData call at the end of each module's pass.
            bmCmd = new BusClass.busMethods();
            // Scratch values shared by all modules and branches. Every branch below assigns a
            // value before reading it, so a value left from an earlier module never enters a
            // reading. The A and B sets keep the two halves of a dual module apart within one
            // pass.
            double setVoltage=0.0, setCurrent=0.0, measCurrent=0.0, measPower=0.0;
            double setVoltageA=0.0, measCurrentA=0.0, measPowerA=0.0;
            double setVoltageB=0.0, measCurrentB=0.0, measPowerB=0.0;
            // Receives a format string from QueryNumberFormat before each ToString. It is
            // refreshed for every single value, so voltage, current and power of one reading can
            // each get a different format.
            string strFormat;

            // dmCmd is replaced on every pass. ForDisplay reads the same field when
            // UpdateMeasDisplay runs later in this pass, so this assignment has to stay ahead of
            // the module loop.
            dmCmd = new DisplayClass.displayMethods();

            // Module indices run 1 to 4 and index 0 of the per-module globalVar arrays is never
            // touched here, so those arrays need at least five entries.
            for (int iChanNumber = 1; iChanNumber < 5; iChanNumber++)
            {
                strChan = iChanNumber.ToString();

                // Modules whose model text is "NULL" or "NONE" are skipped entirely: no simulated
                // reading, no MeasureData, no display update, no chart-timer change and no
                // UpdateMainFrame, so their boxes keep what they last showed.
                if (globalVar.sModelStr[iChanNumber] != "NULL" && globalVar.sModelStr[iChanNumber] != "NONE")
                {
                    // Interface bus 0 selects simulation. For any other value, no simulated
                    // strings are written and the module goes straight to MeasureData and the
                    // display. In that case MeasString reads the non-simulated sMeas arrays.
                    if (globalVar.iInterfaceBus == 0)
                    {
                        // Display module 1 is a single channel whose values live in the unsuffixed
                        // arrays. Any other value is treated as a dual module: halves A and B use
                        // the A and B arrays and are simulated one after the other in the same
                        // pass.
                        if (globalVar.iDisplayModule[iChanNumber] == 1)
                        {
                            //measure */
                            if (globalVar.bLdIsButtonPressed[iChanNumber])
                            {
                                // Reached only while the module's Ld flag is set; otherwise the
                                // final else gives the PS voltage with zero current and power.
                                // Only modes "0", "1" and "3" have a DYN branch. With DYN set and
                                // mode "2" or "4", none of these tests match and control falls
                                // through to the static calculation. DYN with mode "0" alternates
                                // between the CC Hr and Lr currents.
                                if (globalVar.bDYNIsButtonPressed[iChanNumber] && globalVar.sMode[iChanNumber] == "0")
                                {
                                    // Clearing the CR and CP tracks means a later switch to DYN
                                    // mode "1" or "3" begins with a fresh high phase instead of
                                    // resuming an old count. The CC tracks are kept because they
                                    // drive this branch.
                                    globalVar.dDYNcrTHTrack[iChanNumber] = 0.0;
                                    globalVar.dDYNcrTLTrack[iChanNumber] = 0.0;
                                    globalVar.dDYNcpTHTrack[iChanNumber] = 0.0;
                                    globalVar.dDYNcpTLTrack[iChanNumber] = 0.0;

                                    // Simulated voltage is the PS voltage plus 0.1 % to 0.4 %,
                                    // times the polarity factor. Example: 12 V, draw 2, polarity 1
                                    // gives 12 + 0.024 = 12.024. It is set before the phase test,
                                    // so the voltage string is refreshed even on a pass that only
                                    // resets the tracks.
                                    setVoltage = globalVar.dSimPolarity[iChanNumber] * (double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) + double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                    // QueryNumberFormat gets the raw ToString text and returns the
                                    // format for the stored string. The stored text is written in
                                    // the current culture, which MeasValue relies on when it
                                    // parses simulated readings back for the charts.
                                    dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                    globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                    // High phase: while the CC high track is below dDYNtimeHighOn,
                                    // the Hr current is used and the track grows by 1300 per pass.
                                    // Example: with a high time of 3000, the passes with track 0,
                                    // 1300 and 2600 are high (three passes). The track ends at
                                    // 3900, and the next pass turns to the low phase.
                                    if (globalVar.dDYNtimeHighOn[iChanNumber] > globalVar.dDYNccTHTrack[iChanNumber])
                                    {
                                        // Current from the CC Hr setting with the random offset;
                                        // for example, 2 A with a draw of 4 at polarity 1 gives
                                        // 2.008 A.
                                        measCurrent = globalVar.dSimPolarity[iChanNumber] * double.Parse(globalVar.sSimCCSetCurrHr[iChanNumber]) + double.Parse(globalVar.sSimCCSetCurrHr[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                        dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                        globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);

                                        // Power is the product of the two simulated values of this
                                        // pass, so it carries both offsets: 12.024 V × 2.008 A ≈
                                        // 24.144 W.
                                        measPower = setVoltage * measCurrent;
                                        dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                        globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);

                                        // The track advances after the values are written, so the
                                        // pass that pushes it past the high time still shows a
                                        // high reading.
                                        globalVar.dDYNccTHTrack[iChanNumber] = globalVar.dDYNccTHTrack[iChanNumber] + 1300.0;
                                    }
                                    else
                                    {
                                        // Low phase: the same counting, against dDYNtimeLowOn with
                                        // the CC low track. Example: with a low time of 2000, the
                                        // passes at track 0 and 1300 are low. The track then
                                        // reaches 2600 and the next pass resets both tracks.
                                        if (globalVar.dDYNtimeLowOn[iChanNumber] > globalVar.dDYNccTLTrack[iChanNumber])
                                        {
                                            // Current from the CC Lr setting with the same offset;
                                            // the voltage of this pass is the one set before the
                                            // phase test.
                                            measCurrent = globalVar.dSimPolarity[iChanNumber] * double.Parse(globalVar.sSimCCSetCurrLr[iChanNumber]) + double.Parse(globalVar.sSimCCSetCurrLr[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                            dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                            globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);

                                            measPower = setVoltage * measCurrent;
                                            dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                            globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);

                                            // Low-phase counting, 1300 per pass, mirroring the
                                            // high phase.
                                            globalVar.dDYNccTLTrack[iChanNumber] = globalVar.dDYNccTLTrack[iChanNumber] + 1300.0;
                                        }
                                        else
                                        {
                                            // Both phases are spent, so the tracks return to 0. No
                                            // current or power is written on this pass, so the
                                            // last low reading stays while only the voltage is
                                            // refreshed; the next pass starts a new high phase. A
                                            // high time of 0 or less skips the high phase
                                            // entirely, because 0 > 0 is false.
                                            globalVar.dDYNccTHTrack[iChanNumber] = 0.0;
                                            globalVar.dDYNccTLTrack[iChanNumber] = 0.0;
                                        }
                                    }
                                }
                                else if (globalVar.bDYNIsButtonPressed[iChanNumber] && globalVar.sMode[iChanNumber] == "1")
                                {                                
                                    // DYN with mode "1" alternates between the CR Hr and Lr
                                    // resistances. The voltage is the PS voltage with offset and
                                    // polarity, written before any phase test, as in the CC
                                    // branch.
                                    setVoltage = globalVar.dSimPolarity[iChanNumber] * (double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) + double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                    dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                    globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                    // The CC and CP tracks are cleared so that switching to
                                    // another DYN mode starts that mode with its high phase.
                                    globalVar.dDYNccTHTrack[iChanNumber] = 0.0;
                                    globalVar.dDYNccTLTrack[iChanNumber] = 0.0;
                                    globalVar.dDYNcpTHTrack[iChanNumber] = 0.0;
                                    globalVar.dDYNcpTLTrack[iChanNumber] = 0.0;

                                    // Same high/low counting as the CC branch, using the CR
                                    // tracks; each counted pass adds 1300.
                                    if (globalVar.dDYNtimeHighOn[iChanNumber] > globalVar.dDYNcrTHTrack[iChanNumber])
                                    {
                                        // Current is voltage divided by a resistance raised 0.1 %
                                        // to 0.4 %. Example: 12.024 V across 10 Ω with draw 1
                                        // (10.01 Ω) gives about 1.2012 A. Dividing by a zero
                                        // resistance does not throw for doubles; it yields
                                        // infinity, or NaN when the voltage is also 0.
                                        measCurrent = setVoltage / (double.Parse(globalVar.sSimCRSetOhmsHr[iChanNumber]) + double.Parse(globalVar.sSimCRSetOhmsHr[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                        dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                        globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);

                                        // Power from the same voltage and the derived current:
                                        // 12.024 × 1.2012 ≈ 14.44 W.
                                        measPower = setVoltage * measCurrent;
                                        dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                        globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);

                                        // The high track is advanced after writing, as in the CC
                                        // branch, so the last high pass still shows Hr values.
                                        globalVar.dDYNcrTHTrack[iChanNumber] = globalVar.dDYNcrTHTrack[iChanNumber] + 1300.0;
                                    }
                                    else
                                    {
                                        // Low phase with the CR Lr resistance, counted on the CR
                                        // low track against dDYNtimeLowOn.
                                        if (globalVar.dDYNtimeLowOn[iChanNumber] > globalVar.dDYNcrTLTrack[iChanNumber])
                                        {
                                            measCurrent = setVoltage / (double.Parse(globalVar.sSimCRSetOhmsLr[iChanNumber]) + double.Parse(globalVar.sSimCRSetOhmsLr[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                            dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                            globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);

                                            measPower = setVoltage * measCurrent;
                                            dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                            globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);

                                            globalVar.dDYNcrTLTrack[iChanNumber] = globalVar.dDYNcrTLTrack[iChanNumber] + 1300.0;
                                        }
                                        else
                                        {
                                            // Both CR phases are spent: the tracks reset, and only
                                            // the voltage string changed on this pass.
                                            globalVar.dDYNcrTHTrack[iChanNumber] = 0.0;
                                            globalVar.dDYNcrTLTrack[iChanNumber] = 0.0;
                                        }
                                    }
                                }
                                else if (globalVar.bDYNIsButtonPressed[iChanNumber] && globalVar.sMode[iChanNumber] == "3")
                                {
                                    // DYN with mode "3" (the CP settings) clears the CC and CR
                                    // tracks, then alternates between CP Hr and Lr power. Unlike
                                    // the other DYN branches, the voltage is set inside each
                                    // phase, so a reset pass writes no new values at all.
                                    globalVar.dDYNccTHTrack[iChanNumber] = 0.0;
                                    globalVar.dDYNccTLTrack[iChanNumber] = 0.0;
                                    globalVar.dDYNcrTHTrack[iChanNumber] = 0.0;
                                    globalVar.dDYNcrTLTrack[iChanNumber] = 0.0;

                                    // High phase for CP, counted on the CP high track against
                                    // dDYNtimeHighOn.
                                    if (globalVar.dDYNtimeHighOn[iChanNumber] > globalVar.dDYNcpTHTrack[iChanNumber])
                                    {
                                        // The requested power is compared with what the PS
                                        // settings allow (PS voltage × PS current). Example: 12 V
                                        // × 2 A = 24 W, so a CP Hr of 30 W takes the branch below
                                        // and 18 W does not. The comparison uses raw settings,
                                        // with no offset or polarity, and an equal value counts as
                                        // within the limit.
                                        if (double.Parse(globalVar.sSimCPSetPowerHr[iChanNumber]) > double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) * double.Parse(globalVar.sSimSetPsCurr[iChanNumber]))
                                        {
                                            // Over the limit: a fixed 0.05 power and 0.01 voltage,
                                            // each raised 0.1 % to 0.4 %, written in that order
                                            // with power first.
                                            measPower = 0.05 + 0.05 * rnd.Next(1, 5) / 1000.0;
                                            dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                            globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);

                                            setVoltage = globalVar.dSimPolarity[iChanNumber] * (0.01 + 0.01 * rnd.Next(1, 5) / 1000.0);
                                            dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                            globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                            // Current is the PS current setting times the polarity
                                            // factor, with no random offset and without being
                                            // derived from the power and voltage above.
                                            measCurrent = globalVar.dSimPolarity[iChanNumber] * double.Parse(globalVar.sSimSetPsCurr[iChanNumber]);
                                            dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                            globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);
                                        }
                                        else
                                        {
                                            // Within the limit: power is the CP Hr setting with
                                            // offset, voltage is the PS voltage with offset, and
                                            // current is their quotient. Example: 18 W with draw 2
                                            // gives 18.036; 12 V with draw 3 gives 12.036; current
                                            // ≈ 1.4985 A.
                                            measPower = double.Parse(globalVar.sSimCPSetPowerHr[iChanNumber]) + double.Parse(globalVar.sSimCPSetPowerHr[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                            dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                            globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);

                                            setVoltage = globalVar.dSimPolarity[iChanNumber] * (double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) + double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                            dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                            globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                            // Current is derived from power over voltage, so the
                                            // stored power stays the set value plus its offset. A
                                            // PS voltage of 0 gives infinity or NaN rather than an
                                            // exception.
                                            measCurrent = measPower / setVoltage;
                                            dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                            globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);
                                        }
                                        // The CP high track advances once per high pass, whichever
                                        // of the two cases ran.
                                        globalVar.dDYNcpTHTrack[iChanNumber] = globalVar.dDYNcpTHTrack[iChanNumber] + 1300.0;
                                    }
                                    else
                                    {
                                        // Low phase for CP with the Lr power setting and the CP
                                        // low track; the same limit test against PS voltage × PS
                                        // current applies.
                                        if (globalVar.dDYNtimeLowOn[iChanNumber] > globalVar.dDYNcpTLTrack[iChanNumber])
                                        {
                                            if (double.Parse(globalVar.sSimCPSetPowerLr[iChanNumber]) > double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) * double.Parse(globalVar.sSimSetPsCurr[iChanNumber]))
                                            {
                                                measPower = 0.05 + 0.05 * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                                globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);

                                                setVoltage = globalVar.dSimPolarity[iChanNumber] * (0.01 + 0.01 * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                                globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                                measCurrent = globalVar.dSimPolarity[iChanNumber] * double.Parse(globalVar.sSimSetPsCurr[iChanNumber]);
                                                dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                                globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);
                                            }
                                            else
                                            {
                                                // Within the limit: CP Lr power with offset, PS
                                                // voltage with offset, and their quotient as
                                                // current, as in the high phase.
                                                measPower = double.Parse(globalVar.sSimCPSetPowerLr[iChanNumber]) + double.Parse(globalVar.sSimCPSetPowerLr[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                                globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);

                                                setVoltage = globalVar.dSimPolarity[iChanNumber] * (double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) + double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                                globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                                measCurrent = measPower / setVoltage;
                                                dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                                globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);
                                            }
                                            globalVar.dDYNcpTLTrack[iChanNumber] = globalVar.dDYNcpTLTrack[iChanNumber] + 1300.0;
                                        }
                                        else
                                        {
                                            // Both CP phases are spent: the tracks reset only, and
                                            // power, voltage and current keep their last strings
                                            // for this pass.
                                            globalVar.dDYNcpTHTrack[iChanNumber] = 0.0;
                                            globalVar.dDYNcpTLTrack[iChanNumber] = 0.0;
                                        }
                                    }
                                }
                                else
                                {
                                    // Static calculation, reached with DYN off or with DYN on in a
                                    // mode that has no DYN branch. The mode text selects the
                                    // calculation and bLVLIsButtonPressed picks Hr settings over
                                    // Lr ones. A mode text other than "0" to "4" writes nothing
                                    // and leaves the previous strings. Mode "0" uses the CC
                                    // current settings.
                                    if (globalVar.sMode[iChanNumber] == "0")
                                    {
                                        // The voltage is written first and may be overwritten
                                        // below when the CC current exceeds the PS current
                                        // setting.
                                        setVoltage = globalVar.dSimPolarity[iChanNumber] * (double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) + double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                        dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                        globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                        // The LVL flag selects the CC Hr current; otherwise the CC
                                        // Lr current is used.
                                        if (globalVar.bLVLIsButtonPressed[iChanNumber])
                                        {
                                            // The current string is stored at once and replaced
                                            // below if the PS limit test sends the channel to its
                                            // low-voltage reading.
                                            measCurrent = globalVar.dSimPolarity[iChanNumber] * double.Parse(globalVar.sSimCCSetCurrHr[iChanNumber]) + double.Parse(globalVar.sSimCCSetCurrHr[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                            dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                            globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);

                                            // When the CC setting asks for more than the PS
                                            // current setting, the reading drops to about 0.1 V
                                            // (0.1001 to 0.1004 at polarity 1) with the PS current
                                            // plus offset. Example: CC 3 A against PS 2 A gives
                                            // ≈0.1002 V, ≈2.006 A and ≈0.201 W. The test uses raw
                                            // settings, so an equal value stays on the normal
                                            // path.
                                            if (double.Parse(globalVar.sSimCCSetCurrHr[iChanNumber]) > double.Parse(globalVar.sSimSetPsCurr[iChanNumber]))
                                            {
                                                setVoltage = globalVar.dSimPolarity[iChanNumber] * (0.1 + 0.1 * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                                globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                                measCurrent = globalVar.dSimPolarity[iChanNumber] * double.Parse(globalVar.sSimSetPsCurr[iChanNumber]) + double.Parse(globalVar.sSimSetPsCurr[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                                globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);

                                                measPower = setVoltage * measCurrent;
                                            }
                                            else measPower = setVoltage * measCurrent;

                                            // The power string is written once after both paths
                                            // and is always the product of the voltage and current
                                            // just stored.
                                            dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                            globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);
                                        }
                                        else
                                        {
                                             // Lr path: the CC Lr current is used both for the
                                             // reading and in the limit test against the PS
                                             // current; everything else matches the Hr path.
                                             measCurrent = globalVar.dSimPolarity[iChanNumber] * double.Parse(globalVar.sSimCCSetCurrLr[iChanNumber]) + double.Parse(globalVar.sSimCCSetCurrLr[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                             dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                             globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);

                                             // The same limit rule as the Hr path: above the PS
                                             // current setting, the reading falls to ≈0.1 V with
                                             // the PS current.
                                             if (double.Parse(globalVar.sSimCCSetCurrLr[iChanNumber]) > double.Parse(globalVar.sSimSetPsCurr[iChanNumber]))
                                             {
                                                 setVoltage = globalVar.dSimPolarity[iChanNumber] * (0.1 + 0.1 * rnd.Next(1, 5) / 1000.0);
                                                 dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                                 globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                                 measCurrent = globalVar.dSimPolarity[iChanNumber] * double.Parse(globalVar.sSimSetPsCurr[iChanNumber]) + double.Parse(globalVar.sSimSetPsCurr[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                 dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                                 globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);

                                                 measPower = setVoltage * measCurrent;
                                             }
                                             else measPower = setVoltage * measCurrent;

                                             dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                             globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);
                                        }
                                    }
                                    else if (globalVar.sMode[iChanNumber] == "1")
                                    {
                                        // Mode "1": the voltage comes from the PS setting. The
                                        // current is that voltage divided by the CR Hr or Lr
                                        // resistance raised by 0.1 % to 0.4 %, and the power is
                                        // their product. The current is not compared with the PS
                                        // current setting here.
                                        setVoltage = globalVar.dSimPolarity[iChanNumber] * (double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) + double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                        dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                        globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);
                                        
                                        if (globalVar.bLVLIsButtonPressed[iChanNumber])
                                        {
                                            // Example: 24.048 V (24 V, draw 2) over 8 Ω with draw
                                            // 4 (8.032 Ω) gives ≈2.9940 A and ≈72.0 W.
                                            measCurrent = setVoltage / (double.Parse(globalVar.sSimCRSetOhmsHr[iChanNumber]) + double.Parse(globalVar.sSimCRSetOhmsHr[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                            dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                            globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);
                                            // Power is computed inside each path and its string is
                                            // stored once after both.
                                            measPower = setVoltage * measCurrent;
                                        }
                                        else
                                        {
                                            // Lr path with the CR Lr resistance; a zero resistance
                                            // gives infinity or NaN rather than an exception.
                                            measCurrent = setVoltage / (double.Parse(globalVar.sSimCRSetOhmsLr[iChanNumber]) + double.Parse(globalVar.sSimCRSetOhmsLr[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                            dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                            globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);
                                            measPower = setVoltage * measCurrent;
                                        }
                                        dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                        globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);
                                    }
                                    else if (globalVar.sMode[iChanNumber] == "2")
                                    {
                                        // Mode "2" (the CV settings): when the CV voltage is above
                                        // the PS voltage, the channel reads the PS voltage with
                                        // zero current and zero power. Otherwise it reads the CV
                                        // voltage with the PS current. LVL chooses the Hr CV
                                        // voltage over the Lr one.
                                        if (globalVar.bLVLIsButtonPressed[iChanNumber])
                                        {
                                            // Example: PS 12 V with CV Hr 15 V takes this path and
                                            // shows ≈12.0 V, 0 A and 0 W. A CV Hr of 5 V shows
                                            // ≈5.005 V and the PS current. An equal value takes
                                            // the second path.
                                            if (double.Parse(globalVar.sSimCVSetVoltHr[iChanNumber]) > double.Parse(globalVar.sSimSetPsVolt[iChanNumber]))
                                            {
                                                setVoltage = globalVar.dSimPolarity[iChanNumber] * (double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) + double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                                globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                                // Zero current is still passed through
                                                // QueryNumberFormat, so the box shows 0 in the
                                                // display format.
                                                measCurrent = 0.0;
                                                dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                                globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);

                                                measPower = 0.0;
                                            }
                                            else
                                            {
                                                 // The reading follows the CV Hr voltage with offset
                                                 // and polarity instead of the PS voltage.
                                                 setVoltage = globalVar.dSimPolarity[iChanNumber] * (double.Parse(globalVar.sSimCVSetVoltHr[iChanNumber]) + double.Parse(globalVar.sSimCVSetVoltHr[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                                 dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                                 globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                                 // Current is the PS current setting with offset,
                                                 // independent of the CV voltage.
                                                 measCurrent = globalVar.dSimPolarity[iChanNumber] * double.Parse(globalVar.sSimSetPsCurr[iChanNumber]) + double.Parse(globalVar.sSimSetPsCurr[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                 dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                                 globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);

                                                 measPower = setVoltage * measCurrent;
                                            }

                                            dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                            globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);
                                        }
                                        else
                                        {
                                            // Lr path with the CV Lr voltage compared against the
                                            // PS voltage; otherwise identical to the Hr path.
                                            if (double.Parse(globalVar.sSimCVSetVoltLr[iChanNumber]) > double.Parse(globalVar.sSimSetPsVolt[iChanNumber]))
                                            {
                                                setVoltage = globalVar.dSimPolarity[iChanNumber] * (double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) + double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                                globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                                measCurrent = 0.0;
                                                dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                                globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);

                                                measPower = 0.0;
                                            }
                                            else
                                            {
                                                setVoltage = globalVar.dSimPolarity[iChanNumber] * (double.Parse(globalVar.sSimCVSetVoltLr[iChanNumber]) + double.Parse(globalVar.sSimCVSetVoltLr[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                                globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                                measCurrent = globalVar.dSimPolarity[iChanNumber] * double.Parse(globalVar.sSimSetPsCurr[iChanNumber]) + double.Parse(globalVar.sSimSetPsCurr[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                                globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);

                                                measPower = setVoltage * measCurrent;
                                            }

                                            dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                            globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);
                                        }
                                    }
                                    else if (globalVar.sMode[iChanNumber] == "3")
                                    {
                                        // Static mode "3" (the CP settings) repeats the DYN CP
                                        // calculation without phase counting. Power above PS
                                        // voltage × PS current gives the fixed 0.05 / 0.01 reading
                                        // with the PS current. Otherwise it uses the CP power, the
                                        // PS voltage and their quotient as current. Each value is
                                        // written right after it is computed.
                                        if (globalVar.bLVLIsButtonPressed[iChanNumber])
                                        {
                                            if (double.Parse(globalVar.sSimCPSetPowerHr[iChanNumber]) > double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) * double.Parse(globalVar.sSimSetPsCurr[iChanNumber]))
                                            {
                                                measPower = 0.05 + 0.05 * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                                globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);

                                                setVoltage = globalVar.dSimPolarity[iChanNumber] * (0.01 + 0.01 * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                                globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                                measCurrent = globalVar.dSimPolarity[iChanNumber] * double.Parse(globalVar.sSimSetPsCurr[iChanNumber]);
                                                dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                                globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);
                                            }
                                            else
                                            {
                                                // Example: CP Hr 18 W with draw 1 gives 18.018 W; 12
                                                // V with draw 1 gives 12.012 V; current 18.018 /
                                                // 12.012 = 1.5 A.
                                                measPower = double.Parse(globalVar.sSimCPSetPowerHr[iChanNumber]) + double.Parse(globalVar.sSimCPSetPowerHr[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                                globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);

                                                setVoltage = globalVar.dSimPolarity[iChanNumber] * (double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) + double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                                globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                                measCurrent = measPower / setVoltage;
                                                dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                                globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);
                                            }
                                        }
                                        else
                                        {
                                            // Lr path with the CP Lr power, under the same limit
                                            // test and the same fallback constants.
                                            if (double.Parse(globalVar.sSimCPSetPowerLr[iChanNumber]) > double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) * double.Parse(globalVar.sSimSetPsCurr[iChanNumber]))
                                            {
                                                measPower = 0.05 + 0.05 * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                                globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);

                                                setVoltage = globalVar.dSimPolarity[iChanNumber] * (0.01 + 0.01 * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                                globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                                measCurrent = globalVar.dSimPolarity[iChanNumber] * double.Parse(globalVar.sSimSetPsCurr[iChanNumber]);
                                                dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                                globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);
                                            }
                                            else
                                            {
                                                measPower = double.Parse(globalVar.sSimCPSetPowerLr[iChanNumber]) + double.Parse(globalVar.sSimCPSetPowerLr[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                                globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);

                                                setVoltage = globalVar.dSimPolarity[iChanNumber] * (double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) + double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                                globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                                measCurrent = measPower / setVoltage;
                                                dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                                globalVar.sSimMeasCurr[iChanNumber] =  measCurrent.ToString(strFormat);
                                            }
                                        }
                                    }
                                    else if (globalVar.sMode[iChanNumber] == "4")
                                    {
                                        // Mode "4" (the LED settings): the supply voltage with
                                        // offset is stored as the voltage reading before polarity
                                        // is applied. The voltage left after the LED drops drives
                                        // the current through the LED resistances. Example: 24 V
                                        // with draw 1 stores 24.024.
                                        setVoltage = double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) + double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                        dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                        globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                        // Remaining voltage = reading − sSimLEDvd × sSimLEDno,
                                        // then times the polarity factor. Example: 6 LEDs of 3.0
                                        // give 24.024 − 18 = 6.024. The count goes through
                                        // int.Parse, so a count written as "6.0" throws a
                                        // FormatException.
                                        setVoltage = setVoltage - double.Parse(globalVar.sSimLEDvd[iChanNumber])*int.Parse(globalVar.sSimLEDno[iChanNumber]);
                                        setVoltage = globalVar.dSimPolarity[iChanNumber] * setVoltage;

                                        // Current = remaining voltage / (sSimLEDrd × count): 6.024
                                        // / (2.0 × 6) = 0.502. A zero count or resistance gives
                                        // infinity or NaN without an exception. At polarity 1,
                                        // drops larger than the supply make the remaining voltage
                                        // and the current negative.
                                        setCurrent = setVoltage / (double.Parse(globalVar.sSimLEDrd[iChanNumber]) * int.Parse(globalVar.sSimLEDno[iChanNumber]));

                                        // A current above the PS current setting is replaced by
                                        // that setting times the square of the polarity factor.
                                        // Example: with a 0.4 A setting, 0.502 becomes 0.4 at
                                        // polarity 1. A positive infinity from a zero divisor is
                                        // also replaced; NaN is not, because NaN > x is false.
                                        if (setCurrent > double.Parse(globalVar.sSimSetPsCurr[iChanNumber]))
                                            setCurrent = globalVar.dSimPolarity[iChanNumber] * globalVar.dSimPolarity[iChanNumber] * double.Parse(globalVar.sSimSetPsCurr[iChanNumber]);

                                        // This current string carries no random offset of its own;
                                        // only the voltage drew one.
                                        dmCmd.QueryNumberFormat(setCurrent.ToString(), out strFormat);
                                        globalVar.sSimMeasCurr[iChanNumber] = setCurrent.ToString(strFormat);

                                        // Power uses the PS voltage setting without offset, not
                                        // the stored reading: 24 × 0.502 = 12.048.
                                        measPower = double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) * setCurrent;
                                        dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                        globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);
                                    }
                                }
                            }
                            else
                            {
                                // Ld flag off: the channel reads the PS voltage with offset and
                                // exactly zero current and power, whatever the mode or DYN state.
                                // The DYN tracks are left as they are, so switching the load back
                                // on resumes the old count.
                                setVoltage = globalVar.dSimPolarity[iChanNumber] * (double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) + double.Parse(globalVar.sSimSetPsVolt[iChanNumber]) * rnd.Next(1, 5) / 1000.0); ;
                                dmCmd.QueryNumberFormat(setVoltage.ToString(), out strFormat);
                                globalVar.sSimMeasVolt[iChanNumber] = setVoltage.ToString(strFormat);

                                measCurrent = 0.0;
                                dmCmd.QueryNumberFormat(measCurrent.ToString(), out strFormat);
                                globalVar.sSimMeasCurr[iChanNumber] = measCurrent.ToString(strFormat);

                                measPower = 0.0;
                                dmCmd.QueryNumberFormat(measPower.ToString(), out strFormat);
                                globalVar.sSimMeasPower[iChanNumber] = measPower.ToString(strFormat);
                            }
                        }
                        else
                        {
                            //A
                            if (globalVar.bLdIsButtonPressedA[iChanNumber])
                            {
                                // Dual module, half A, computed from the A arrays and the A flags
                                // (LdA, DYNA, LVLA, PsA) with the same mode numbers and phase
                                // counting as a single channel. DYN mode "0" clears the CR and CP
                                // A tracks and counts on the CC A tracks.
                                if (globalVar.bDYNIsButtonPressedA[iChanNumber] && globalVar.sModeA[iChanNumber] == "0")
                                {
                                    globalVar.dDYNcrTHTrackA[iChanNumber] = 0.0;
                                    globalVar.dDYNcrTLTrackA[iChanNumber] = 0.0;
                                    globalVar.dDYNcpTHTrackA[iChanNumber] = 0.0;
                                    globalVar.dDYNcpTLTrackA[iChanNumber] = 0.0;

                                    // Voltage A from the PS A voltage with the 0.1 % to 0.4 %
                                    // offset; with polarity 1, 5 V and a draw of 4 give 5.02 V. It
                                    // is written before the phase test, so a reset pass still
                                    // refreshes it.
                                    setVoltageA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                    dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                    globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                    // High phase on the CC A high track against dDYNtimeHighOnA,
                                    // 1300 per pass.
                                    if (globalVar.dDYNtimeHighOnA[iChanNumber] > globalVar.dDYNccTHTrackA[iChanNumber])
                                    {
                                        measCurrentA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimCCSetCurrHrA[iChanNumber]) + double.Parse(globalVar.sSimCCSetCurrHrA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                        dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                        globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);

                                        // Power A is the product of this pass's voltage A and
                                        // current A: 5.02 × 1.002 ≈ 5.03 W for a 1 A setting with
                                        // draw 2.
                                        measPowerA = setVoltageA * measCurrentA;
                                        dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                        globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);

                                        globalVar.dDYNccTHTrackA[iChanNumber] = globalVar.dDYNccTHTrackA[iChanNumber] + 1300.0;
                                    }
                                    else
                                    {
                                        // Low phase on the CC A low track against dDYNtimeLowOnA.
                                        // When both phases are spent, the else resets the tracks
                                        // without writing current or power.
                                        if (globalVar.dDYNtimeLowOnA[iChanNumber] > globalVar.dDYNccTLTrackA[iChanNumber])
                                        {
                                            measCurrentA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimCCSetCurrLrA[iChanNumber]) + double.Parse(globalVar.sSimCCSetCurrLrA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                            dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                            globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);

                                            measPowerA = setVoltageA * measCurrentA;
                                            dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                            globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);

                                            globalVar.dDYNccTLTrackA[iChanNumber] = globalVar.dDYNccTLTrackA[iChanNumber] + 1300.0;
                                        }
                                        else
                                        {
                                            // Reset pass: only the voltage A string changed on
                                            // this pass.
                                            globalVar.dDYNccTHTrackA[iChanNumber] = 0.0;
                                            globalVar.dDYNccTLTrackA[iChanNumber] = 0.0;
                                        }
                                    }
                                }
                                else if (globalVar.bDYNIsButtonPressedA[iChanNumber] && globalVar.sModeA[iChanNumber] == "1")
                                {
                                    // DYN mode "1" for A clears the CC and CP A tracks, then
                                    // alternates between the CR Hr A and Lr A resistances.
                                    globalVar.dDYNccTHTrackA[iChanNumber] = 0.0;
                                    globalVar.dDYNccTLTrackA[iChanNumber] = 0.0;
                                    globalVar.dDYNcpTHTrackA[iChanNumber] = 0.0;
                                    globalVar.dDYNcpTLTrackA[iChanNumber] = 0.0;

                                    setVoltageA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                    dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                    globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                    // High phase on the CR A high track.
                                    if (globalVar.dDYNtimeHighOnA[iChanNumber] > globalVar.dDYNcrTHTrackA[iChanNumber])
                                    {
                                        // Example: 5.02 V over 2 Ω with draw 1 (2.002 Ω) gives
                                        // ≈2.5075 A and ≈12.59 W.
                                        measCurrentA = setVoltageA / (double.Parse(globalVar.sSimCRSetOhmsHrA[iChanNumber]) + double.Parse(globalVar.sSimCRSetOhmsHrA[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                        dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                        globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);

                                        measPowerA = setVoltageA * measCurrentA;
                                        // The power value is computed on every high pass, but its
                                        // string is updated only while the PsA flag is off; with
                                        // PsA on, the previous power string stays shown. The low
                                        // phase below writes power without this condition.
                                        if (!globalVar.bPsIsButtonPressedA[iChanNumber])
                                        {
                                            dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                            globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);
                                        }
                                        // Counted once per high pass whether or not power was
                                        // written.
                                        globalVar.dDYNcrTHTrackA[iChanNumber] = globalVar.dDYNcrTHTrackA[iChanNumber] + 1300.0;
                                    }
                                    else
                                    {
                                        // Low phase on the CR A low track; here the power string
                                        // is written regardless of the PsA flag.
                                        if (globalVar.dDYNtimeLowOnA[iChanNumber] > globalVar.dDYNcrTLTrackA[iChanNumber])
                                        {
                                            measCurrentA = setVoltageA / (double.Parse(globalVar.sSimCRSetOhmsLrA[iChanNumber]) + double.Parse(globalVar.sSimCRSetOhmsLrA[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                            dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                            globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);

                                            measPowerA = setVoltageA * measCurrentA;
                                            dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                            globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);

                                            globalVar.dDYNcrTLTrackA[iChanNumber] = globalVar.dDYNcrTLTrackA[iChanNumber] + 1300.0;
                                        }
                                        else
                                        {
                                            // Both CR A phases are spent: reset only, with the
                                            // voltage A string refreshed.
                                            globalVar.dDYNcrTHTrackA[iChanNumber] = 0.0;
                                            globalVar.dDYNcrTLTrackA[iChanNumber] = 0.0;
                                        }
                                    }
                                }
                                else if (globalVar.bDYNIsButtonPressedA[iChanNumber] && globalVar.sModeA[iChanNumber] == "3")
                                {
                                    // DYN mode "3" for A clears the CC and CR A tracks and
                                    // alternates between CP Hr A and Lr A power, each limited by
                                    // PS voltage A × PS current A. Only voltage, current and power
                                    // strings inside a counted phase change.
                                    globalVar.dDYNccTHTrackA[iChanNumber] = 0.0;
                                    globalVar.dDYNccTLTrackA[iChanNumber] = 0.0;
                                    globalVar.dDYNcrTHTrackA[iChanNumber] = 0.0;
                                    globalVar.dDYNcrTLTrackA[iChanNumber] = 0.0;

                                    if (globalVar.dDYNtimeHighOnA[iChanNumber] > globalVar.dDYNcpTHTrackA[iChanNumber])
                                    {
                                        // Example: PS A 5 V × 1 A = 5 W, so a CP Hr A of 6 W takes
                                        // the fixed reading and 4 W does not.
                                        if (double.Parse(globalVar.sSimCPSetPowerHrA[iChanNumber]) > double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) * double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]))
                                        {
                                            // Over the limit: 0.05 power and 0.01 voltage, each
                                            // raised 0.1 % to 0.4 %, with the PS current A times
                                            // polarity as current.
                                            measPowerA = 0.05 + 0.05 * rnd.Next(1, 5) / 1000.0;
                                            dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                            globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);

                                            setVoltageA = globalVar.dSimPolarityA[iChanNumber] * (0.01 + 0.01 * rnd.Next(1, 5) / 1000.0);
                                            dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                            globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                            measCurrentA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]);
                                            dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                            globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);
                                        }
                                        else
                                        {
                                            // Within the limit: CP power, PS voltage and current =
                                            // power / voltage. Example: 4 W with draw 1 gives
                                            // 4.004, 5 V with draw 1 gives 5.005, and the current
                                            // is 0.8 A.
                                            measPowerA = double.Parse(globalVar.sSimCPSetPowerHrA[iChanNumber]) + double.Parse(globalVar.sSimCPSetPowerHrA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                            dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                            globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);

                                            setVoltageA = globalVar.dSimPolarityA[iChanNumber] * (double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                            dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                            globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                            measCurrentA = measPowerA / setVoltageA;
                                            dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                            globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);
                                        }
                                        // The CP A high track advances once per high pass in
                                        // either case.
                                        globalVar.dDYNcpTHTrackA[iChanNumber] = globalVar.dDYNcpTHTrackA[iChanNumber] + 1300.0;
                                    }
                                    else
                                    {
                                        // Low phase on the CP A low track against dDYNtimeLowOnA.
                                        if (globalVar.dDYNtimeLowOnA[iChanNumber] > globalVar.dDYNcpTLTrackA[iChanNumber])
                                        {
                                            
                                            if (double.Parse(globalVar.sSimCPSetPowerLrA[iChanNumber]) > double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) * double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]))
                                            {
                                                // In this low-phase fallback the constants are
                                                // 0.0499 for power and 0.0123 for voltage, and
                                                // rnd.Next(2, 5) draws 2 to 4, so the offset is 0.2
                                                // % to 0.4 %. At polarity 1, power lies between
                                                // 0.0499998 and 0.0500996, and voltage between
                                                // ≈0.012325 and ≈0.012349.
                                                measPowerA = 0.0499 + 0.0499 * rnd.Next(2, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);

                                                setVoltageA = globalVar.dSimPolarityA[iChanNumber] * (0.0123 + 0.0123 * rnd.Next(2, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                                measCurrentA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]);
                                                dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);
                                            }
                                            else
                                            {
                                                // Within the limit: CP Lr A power with offset, PS
                                                // voltage A with offset, and their quotient as
                                                // current A.
                                                measPowerA = double.Parse(globalVar.sSimCPSetPowerLrA[iChanNumber]) + double.Parse(globalVar.sSimCPSetPowerLrA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);

                                                setVoltageA = globalVar.dSimPolarityA[iChanNumber] * (double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                                measCurrentA = measPowerA / setVoltageA;
                                                dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);
                                            }
                                            globalVar.dDYNcpTLTrackA[iChanNumber] = globalVar.dDYNcpTLTrackA[iChanNumber] + 1300.0;
                                        }
                                        else
                                        {
                                            // Both CP A phases are spent: reset only, and nothing
                                            // is written on this pass.
                                            globalVar.dDYNcpTHTrackA[iChanNumber] = 0.0;
                                            globalVar.dDYNcpTLTrackA[iChanNumber] = 0.0;
                                        }
                                    }
                                }
                                else
                                {
                                    // Static half A, selected by sModeA, with LVLA picking Hr over
                                    // Lr. Mode "0" uses the CC A currents with the same PS current
                                    // limit test as a single channel.
                                    if (globalVar.sModeA[iChanNumber] == "0")
                                    {
                                        // Voltage A may be replaced below by the ≈0.1 V reading
                                        // when the CC A current exceeds the PS current A setting.
                                        setVoltageA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                        dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                        globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                        if (globalVar.bLVLIsButtonPressedA[iChanNumber])
                                        {
                                            measCurrentA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimCCSetCurrHrA[iChanNumber]) + double.Parse(globalVar.sSimCCSetCurrHrA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                            dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                            globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);

                                            // Example: CC Hr A 1.5 A against a PS A of 1 A gives
                                            // ≈0.1002 V, ≈1.002 A and ≈0.1004 W.
                                            if (double.Parse(globalVar.sSimCCSetCurrHrA[iChanNumber]) > double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]))
                                            {
                                                setVoltageA = globalVar.dSimPolarityA[iChanNumber] * (0.1 + 0.1 * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                                measCurrentA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]) + double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);

                                                measPowerA = setVoltageA * measCurrentA;
                                            }
                                            else measPowerA = setVoltageA * measCurrentA;

                                            // One power string for both paths, from the voltage A
                                            // and current A stored just before.
                                            dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                            globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);
                                        }
                                        else
                                        {
                                            // Lr path with the CC Lr A current in both the reading
                                            // and the limit test.
                                            measCurrentA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimCCSetCurrLrA[iChanNumber]) + double.Parse(globalVar.sSimCCSetCurrLrA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                            dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                            globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);

                                            if (double.Parse(globalVar.sSimCCSetCurrLrA[iChanNumber]) > double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]))
                                            {
                                                setVoltageA = globalVar.dSimPolarityA[iChanNumber] * (0.1 + 0.1 * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                                measCurrentA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]) + double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);

                                                measPowerA = setVoltageA * measCurrentA;
                                            }
                                            else measPowerA = setVoltageA * measCurrentA;

                                            dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                            globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);
                                        }
                                    }
                                    else if (globalVar.sModeA[iChanNumber] == "1")
                                    {
                                        // Mode "1" for A: current = voltage A divided by the CR A
                                        // resistance raised 0.1 % to 0.4 %.
                                        setVoltageA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                        dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                        globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                        if (globalVar.bLVLIsButtonPressedA[iChanNumber])
                                        {
                                            measCurrentA = setVoltageA / (double.Parse(globalVar.sSimCRSetOhmsHrA[iChanNumber]) + double.Parse(globalVar.sSimCRSetOhmsHrA[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                            dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                            globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);
                                            
                                             measPowerA = setVoltageA * measCurrentA;
                                             // As in the DYN high phase, the Hr path stores the
                                             // power string only while PsA is off; the Lr path
                                             // below stores it unconditionally.
                                             if (!globalVar.bPsIsButtonPressedA[iChanNumber])
                                             {
                                                 dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                                 globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);
                                             }
                                        }
                                        else
                                        {
                                            // Lr path with the CR Lr A resistance; its power
                                            // string is always written.
                                            measCurrentA = setVoltageA / (double.Parse(globalVar.sSimCRSetOhmsLrA[iChanNumber]) + double.Parse(globalVar.sSimCRSetOhmsLrA[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                            dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                            globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);
                                            measPowerA = setVoltageA * measCurrentA;
                                            dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                            globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);
                                        }
                                    }
                                    else if (globalVar.sModeA[iChanNumber] == "2")
                                    {
                                        // Mode "2" for A: if the CV A voltage is above the PS A
                                        // voltage, it reads the PS voltage with zero current and
                                        // power. Otherwise it reads the CV A voltage with the PS A
                                        // current. Each path writes its own power string.
                                        if (globalVar.bLVLIsButtonPressedA[iChanNumber])
                                        {
                                            if (double.Parse(globalVar.sSimCVSetVoltHrA[iChanNumber]) > double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]))
                                            {
                                                setVoltageA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                                measCurrentA = 0.0;
                                                dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);

                                                measPowerA = 0.0;
                                                dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);
                                            }
                                            else
                                            {
                                                // Example: CV Hr A 3 V with draw 3 gives 3.009 V;
                                                // with a PS A current of 1 A, draw 1, current is
                                                // 1.001 A and power ≈3.012 W.
                                                setVoltageA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimCVSetVoltHrA[iChanNumber]) + double.Parse(globalVar.sSimCVSetVoltHrA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                                measCurrentA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]) + double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);

                                                measPowerA = setVoltageA * measCurrentA;
                                                dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);
                                            }
                                        }
                                        else
                                        {
                                            // Lr path with the CV Lr A voltage compared against
                                            // the PS A voltage.
                                            if (double.Parse(globalVar.sSimCVSetVoltLrA[iChanNumber]) > double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]))
                                            {
                                                setVoltageA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                                measCurrentA = 0.0;
                                                dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);

                                                measPowerA = 0.0;
                                                dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);
                                            }
                                            else
                                            {
                                                setVoltageA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimCVSetVoltLrA[iChanNumber]) + double.Parse(globalVar.sSimCVSetVoltLrA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                                measCurrentA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]) + double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);

                                                measPowerA = setVoltageA * measCurrentA;
                                                dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);
                                            }
                                        }
                                    }
                                    else if (globalVar.sModeA[iChanNumber] == "3")
                                    {
                                        // Mode "3" for A: CP A power is checked against PS voltage
                                        // A × PS current A. The Hr path's fallback uses 0.05 /
                                        // 0.01 with a 0.1 % to 0.4 % offset.
                                        if (globalVar.bLVLIsButtonPressedA[iChanNumber])
                                        {
                                            if (double.Parse(globalVar.sSimCPSetPowerHrA[iChanNumber]) > double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) * double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]))
                                            {
                                                measPowerA = 0.05 + 0.05 * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);

                                                setVoltageA = globalVar.dSimPolarityA[iChanNumber] * (0.01 + 0.01 * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                                measCurrentA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]);
                                                dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);
                                            }
                                            else
                                            {
                                                measPowerA = double.Parse(globalVar.sSimCPSetPowerHrA[iChanNumber]) + double.Parse(globalVar.sSimCPSetPowerHrA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);

                                                setVoltageA = globalVar.dSimPolarityA[iChanNumber] * (double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                                measCurrentA = measPowerA / setVoltageA;
                                                dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);
                                            }
                                        }
                                        else
                                        {
                                            // The Lr path's fallback uses the 0.0499 / 0.0123
                                            // constants with an offset of 0.2 % to 0.4 %, like the
                                            // DYN low phase of half A.
                                            if (double.Parse(globalVar.sSimCPSetPowerLrA[iChanNumber]) > double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) * double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]))
                                            {
                                                measPowerA = 0.0499 + 0.0499 * rnd.Next(2, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);

                                                setVoltageA = globalVar.dSimPolarityA[iChanNumber] * (0.0123 + 0.0123 * rnd.Next(2, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                                measCurrentA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]);
                                                dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);
                                            }
                                            else
                                            {
                                                measPowerA = double.Parse(globalVar.sSimCPSetPowerLrA[iChanNumber]) + double.Parse(globalVar.sSimCPSetPowerLrA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);

                                                setVoltageA = globalVar.dSimPolarityA[iChanNumber] * (double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                                measCurrentA = measPowerA / setVoltageA;
                                                dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);
                                            }
                                        }
                                    }
                                    else if (globalVar.sModeA[iChanNumber] == "4")
                                    {
                                        // Mode "4" for A (the LED A settings): the supply reading
                                        // with offset is stored before the LED drops are
                                        // subtracted and polarity applied. Example: 12 V with draw
                                        // 2 stores 12.024; 3 LEDs × 3.2 leave 12.024 − 9.6 =
                                        // 2.424.
                                        setVoltageA = double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                        dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                        globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                        setVoltageA = setVoltageA - double.Parse(globalVar.sSimLEDvdA[iChanNumber]) * int.Parse(globalVar.sSimLEDnoA[iChanNumber]);
                                        setVoltageA = globalVar.dSimPolarityA[iChanNumber] * setVoltageA;

                                        // Current A = remaining / (rd A × count A): 2.424 / (1.5 ×
                                        // 3) ≈ 0.5387. A zero count or resistance gives infinity
                                        // or NaN.
                                        measCurrentA = setVoltageA / (double.Parse(globalVar.sSimLEDrdA[iChanNumber]) * int.Parse(globalVar.sSimLEDnoA[iChanNumber]));

                                        // A current above the PS current A setting becomes that
                                        // setting times the polarity factor A.
                                        if (measCurrentA > double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]))
                                            measCurrentA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimSetPsCurrA[iChanNumber]);

                                        dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                        globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);

                                        // Power from the PS voltage A setting without offset: 12 ×
                                        // 0.5387 ≈ 6.464 W.
                                        measPowerA = double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) * measCurrentA;
                                        dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                        globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);
                                    }
                                }
                            }
                            else
                            {
                                // LdA off: half A reads the PS A voltage with zero current and
                                // power. Half B is handled next on its own flags, so one half can
                                // be loaded while the other is not.
                                setVoltageA = globalVar.dSimPolarityA[iChanNumber] * double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltA[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                dmCmd.QueryNumberFormat(setVoltageA.ToString(), out strFormat);
                                globalVar.sSimMeasVoltA[iChanNumber] = setVoltageA.ToString(strFormat);

                                measCurrentA = 0.0;
                                dmCmd.QueryNumberFormat(measCurrentA.ToString(), out strFormat);
                                globalVar.sSimMeasCurrA[iChanNumber] = measCurrentA.ToString(strFormat);

                                measPowerA = 0.0;
                                dmCmd.QueryNumberFormat(measPowerA.ToString(), out strFormat);
                                globalVar.sSimMeasPowerA[iChanNumber] = measPowerA.ToString(strFormat);
                            }

                            //B
                            if (globalVar.bLdIsButtonPressedB[iChanNumber])
                            {
                                // Half B is computed after half A in the same pass from the B
                                // arrays and flags. DYN mode "0" clears the CR and CP B tracks and
                                // counts on the CC B tracks.
                                if (globalVar.bDYNIsButtonPressedB[iChanNumber] && globalVar.sModeB[iChanNumber] == "0")
                                {
                                    globalVar.dDYNcrTHTrackB[iChanNumber] = 0.0;
                                    globalVar.dDYNcrTLTrackB[iChanNumber] = 0.0;
                                    globalVar.dDYNcpTHTrackB[iChanNumber] = 0.0;
                                    globalVar.dDYNcpTLTrackB[iChanNumber] = 0.0;

                                    setVoltageB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                    dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                    globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                    // High phase on the CC B high track against dDYNtimeHighOnB,
                                    // 1300 per pass.
                                    if (globalVar.dDYNtimeHighOnB[iChanNumber] > globalVar.dDYNccTHTrackB[iChanNumber])
                                    {
                                        measCurrentB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimCCSetCurrHrB[iChanNumber]) + double.Parse(globalVar.sSimCCSetCurrHrB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                        dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                        globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);

                                        measPowerB = setVoltageB * measCurrentB;
                                        dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                        globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);

                                        globalVar.dDYNccTHTrackB[iChanNumber] = globalVar.dDYNccTHTrackB[iChanNumber] + 1300.0;
                                    }
                                    else
                                    {
                                        // Low phase on the CC B low track; the else resets both
                                        // when spent, writing no current or power.
                                        if (globalVar.dDYNtimeLowOnB[iChanNumber] > globalVar.dDYNccTLTrackB[iChanNumber])
                                        {
                                            measCurrentB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimCCSetCurrLrB[iChanNumber]) + double.Parse(globalVar.sSimCCSetCurrLrB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                            dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                            globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);

                                            measPowerB = setVoltageB * measCurrentB;
                                            dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                            globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);

                                            globalVar.dDYNccTLTrackB[iChanNumber] = globalVar.dDYNccTLTrackB[iChanNumber] + 1300.0;
                                        }
                                        else
                                        {
                                            globalVar.dDYNccTHTrackB[iChanNumber] = 0.0;
                                            globalVar.dDYNccTLTrackB[iChanNumber] = 0.0;
                                        }
                                    }
                                }
                                else if (globalVar.bDYNIsButtonPressedB[iChanNumber] && globalVar.sModeB[iChanNumber] == "1")
                                {
                                    // DYN mode "1" for B clears the CC and CP B tracks and
                                    // alternates between CR Hr B and Lr B. The power string here
                                    // is written on every counted pass without any Ps flag
                                    // condition.
                                    globalVar.dDYNccTHTrackB[iChanNumber] = 0.0;
                                    globalVar.dDYNccTLTrackB[iChanNumber] = 0.0;
                                    globalVar.dDYNcpTHTrackB[iChanNumber] = 0.0;
                                    globalVar.dDYNcpTLTrackB[iChanNumber] = 0.0;

                                    setVoltageB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                    dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                    globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                    if (globalVar.dDYNtimeHighOnB[iChanNumber] > globalVar.dDYNcrTHTrackB[iChanNumber])
                                    {
                                        // Example: 10 V with draw 2 (10.02) over 5 Ω with draw 3
                                        // (5.015 Ω) gives ≈1.998 A and ≈20.02 W.
                                        measCurrentB = setVoltageB / (double.Parse(globalVar.sSimCRSetOhmsHrB[iChanNumber]) + double.Parse(globalVar.sSimCRSetOhmsHrB[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                        dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                        globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);

                                        measPowerB = setVoltageB * measCurrentB;
                                        dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                        globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);

                                        globalVar.dDYNcrTHTrackB[iChanNumber] = globalVar.dDYNcrTHTrackB[iChanNumber] + 1300.0;
                                    }
                                    else
                                    {
                                        if (globalVar.dDYNtimeLowOnB[iChanNumber] > globalVar.dDYNcrTLTrackB[iChanNumber])
                                        {
                                            measCurrentB = setVoltageB / (double.Parse(globalVar.sSimCRSetOhmsLrB[iChanNumber]) + double.Parse(globalVar.sSimCRSetOhmsLrB[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                            dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                            globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);

                                            measPowerB = setVoltageB * measCurrentB;
                                            dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                            globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);

                                            globalVar.dDYNcrTLTrackB[iChanNumber] = globalVar.dDYNcrTLTrackB[iChanNumber] + 1300.0;
                                        }
                                        else
                                        {
                                            globalVar.dDYNcrTHTrackB[iChanNumber] = 0.0;
                                            globalVar.dDYNcrTLTrackB[iChanNumber] = 0.0;
                                        }
                                    }
                                }
                                else if (globalVar.bDYNIsButtonPressedB[iChanNumber] && globalVar.sModeB[iChanNumber] == "3")
                                {
                                    // DYN mode "3" for B clears the CC and CR B tracks and limits
                                    // CP Hr B / Lr B power by PS voltage B × PS current B. Both
                                    // phases use the 0.05 / 0.01 fallback with a 0.1 % to 0.4 %
                                    // offset.
                                    globalVar.dDYNccTHTrackB[iChanNumber] = 0.0;
                                    globalVar.dDYNccTLTrackB[iChanNumber] = 0.0;
                                    globalVar.dDYNcrTHTrackB[iChanNumber] = 0.0;
                                    globalVar.dDYNcrTLTrackB[iChanNumber] = 0.0;

                                    if (globalVar.dDYNtimeHighOnB[iChanNumber] > globalVar.dDYNcpTHTrackB[iChanNumber])
                                    {
                                        if (double.Parse(globalVar.sSimCPSetPowerHrB[iChanNumber]) > double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) * double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]))
                                        {
                                            measPowerB = 0.05 + 0.05 * rnd.Next(1, 5) / 1000.0;
                                            dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                            globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);

                                            setVoltageB = globalVar.dSimPolarityB[iChanNumber] * (0.01 + 0.01 * rnd.Next(1, 5) / 1000.0);
                                            dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                            globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                            measCurrentB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]);
                                            dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                            globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);
                                        }
                                        else
                                        {
                                            measPowerB = double.Parse(globalVar.sSimCPSetPowerHrB[iChanNumber]) + double.Parse(globalVar.sSimCPSetPowerHrB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                            dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                            globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);

                                            setVoltageB = globalVar.dSimPolarityB[iChanNumber] * (double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                            dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                            globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                            measCurrentB = measPowerB / setVoltageB;
                                            dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                            globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);
                                        }
                                        globalVar.dDYNcpTHTrackB[iChanNumber] = globalVar.dDYNcpTHTrackB[iChanNumber] + 1300.0;
                                    }
                                    else
                                    {
                                        // Low phase on the CP B low track against dDYNtimeLowOnB;
                                        // a reset pass writes nothing.
                                        if (globalVar.dDYNtimeLowOnB[iChanNumber] > globalVar.dDYNcpTLTrackB[iChanNumber])
                                        {
                                            if (double.Parse(globalVar.sSimCPSetPowerLrB[iChanNumber]) > double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) * double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]))
                                            {
                                                measPowerB = 0.05 + 0.05 * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);

                                                setVoltageB = globalVar.dSimPolarityB[iChanNumber] * (0.01 + 0.01 * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                                measCurrentB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]);
                                                dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);
                                            }
                                            else
                                            {
                                                measPowerB = double.Parse(globalVar.sSimCPSetPowerLrB[iChanNumber]) + double.Parse(globalVar.sSimCPSetPowerLrB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);

                                                setVoltageB = globalVar.dSimPolarityB[iChanNumber] * (double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                                measCurrentB = measPowerB / setVoltageB;
                                                dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);
                                            }
                                            globalVar.dDYNcpTLTrackB[iChanNumber] = globalVar.dDYNcpTLTrackB[iChanNumber] + 1300.0;
                                        }
                                        else
                                        {
                                            globalVar.dDYNcpTHTrackB[iChanNumber] = 0.0;
                                            globalVar.dDYNcpTLTrackB[iChanNumber] = 0.0;
                                        }
                                    }
                                }
                                else
                                {
                                    // Static half B, selected by sModeB, with LVLB picking Hr over
                                    // Lr. Mode "0" applies the CC B current with the PS current B
                                    // limit test.
                                    if (globalVar.sModeB[iChanNumber] == "0")
                                    {
                                        setVoltageB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                        dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                        globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                        if (globalVar.bLVLIsButtonPressedB[iChanNumber])
                                        {
                                            measCurrentB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimCCSetCurrHrB[iChanNumber]) + double.Parse(globalVar.sSimCCSetCurrHrB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                            dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                            globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);

                                            // A CC Hr B above PS current B drops voltage B to ≈0.1
                                            // and sets current B to the PS current B with offset.
                                            if (double.Parse(globalVar.sSimCCSetCurrHrB[iChanNumber]) > double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]))
                                            {
                                                setVoltageB = globalVar.dSimPolarityB[iChanNumber] * (0.1 + 0.1 * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                                measCurrentB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]) + double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);

                                                measPowerB = setVoltageB * measCurrentB;
                                            }
                                            else measPowerB = setVoltageB * measCurrentB;

                                            dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                            globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);
                                        }
                                        else
                                        {
                                            measCurrentB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimCCSetCurrLrB[iChanNumber]) + double.Parse(globalVar.sSimCCSetCurrLrB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                            dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                            globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);

                                            if (double.Parse(globalVar.sSimCCSetCurrLrB[iChanNumber]) > double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]))
                                            {
                                                setVoltageB = globalVar.dSimPolarityB[iChanNumber] * (0.1 + 0.1 * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                                measCurrentB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]) + double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);

                                                measPowerB = setVoltageB * measCurrentB;
                                            }
                                            else measPowerB = setVoltageB * measCurrentB;

                                            dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                            globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);
                                        }
                                    }
                                    else if (globalVar.sModeB[iChanNumber] == "1")
                                    {
                                        // Mode "1" for B uses the CR B resistances, and both paths
                                        // write the power string without a Ps flag condition.
                                        setVoltageB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                        dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                        globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                        if (globalVar.bLVLIsButtonPressedB[iChanNumber])
                                        {
                                            measCurrentB = setVoltageB / (double.Parse(globalVar.sSimCRSetOhmsHrB[iChanNumber]) + double.Parse(globalVar.sSimCRSetOhmsHrB[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                            dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                            globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);

                                            measPowerB = setVoltageB * measCurrentB;
                                            dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                            globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);
                                        }
                                        else
                                        {
                                            measCurrentB = setVoltageB / (double.Parse(globalVar.sSimCRSetOhmsLrB[iChanNumber]) + double.Parse(globalVar.sSimCRSetOhmsLrB[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                            dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                            globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);
                                            measPowerB = setVoltageB * measCurrentB;
                                            dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                            globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);
                                        }
                                    }
                                    else if (globalVar.sModeB[iChanNumber] == "2")
                                    {
                                        // Mode "2" for B compares the CV B voltage with the PS
                                        // voltage B. Above it, the reading shows zero current and
                                        // power; otherwise the CV voltage with the PS current B.
                                        if (globalVar.bLVLIsButtonPressedB[iChanNumber])
                                        {
                                            if (double.Parse(globalVar.sSimCVSetVoltHrB[iChanNumber]) > double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]))
                                            {
                                                setVoltageB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                                measCurrentB = 0.0;
                                                dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);

                                                measPowerB = 0.0;
                                                dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);
                                            }
                                            else
                                            {
                                                setVoltageB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimCVSetVoltHrB[iChanNumber]) + double.Parse(globalVar.sSimCVSetVoltHrB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                                measCurrentB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]) + double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);

                                                measPowerB = setVoltageB * measCurrentB;
                                                dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);
                                            }
                                        }
                                        else
                                        {
                                            if (double.Parse(globalVar.sSimCVSetVoltLrB[iChanNumber]) > double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]))
                                            {
                                                setVoltageB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                                measCurrentB = 0.0;
                                                dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);

                                                measPowerB = 0.0;
                                                dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);
                                            }
                                            else
                                            {
                                                setVoltageB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimCVSetVoltLrB[iChanNumber]) + double.Parse(globalVar.sSimCVSetVoltLrB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                                measCurrentB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]) + double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);

                                                measPowerB = setVoltageB * measCurrentB;
                                                dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);
                                            }
                                        }
                                    }
                                    else if (globalVar.sModeB[iChanNumber] == "3")
                                    {
                                        // Mode "3" for B compares CP B power with PS voltage B ×
                                        // PS current B. Both fallbacks use 0.05 / 0.01 with a 0.1
                                        // % to 0.4 % offset.
                                        if (globalVar.bLVLIsButtonPressedB[iChanNumber])
                                        {
                                            if (double.Parse(globalVar.sSimCPSetPowerHrB[iChanNumber]) > double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) * double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]))
                                            {
                                                measPowerB = 0.05 + 0.05 * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);

                                                setVoltageB = globalVar.dSimPolarityB[iChanNumber] * (0.01 + 0.01 * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                                measCurrentB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]);
                                                dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);
                                            }
                                            else
                                            {
                                                measPowerB = double.Parse(globalVar.sSimCPSetPowerHrB[iChanNumber]) + double.Parse(globalVar.sSimCPSetPowerHrB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);

                                                setVoltageB = globalVar.dSimPolarityB[iChanNumber] * (double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                                measCurrentB = measPowerB / setVoltageB;
                                                dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);
                                            }
                                        }
                                        else
                                        {
                                            if (double.Parse(globalVar.sSimCPSetPowerLrB[iChanNumber]) > double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) * double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]))
                                            {
                                                measPowerB = 0.05 + 0.05 * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);

                                                setVoltageB = globalVar.dSimPolarityB[iChanNumber] * (0.01 + 0.01 * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                                measCurrentB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]);
                                                dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);
                                            }
                                            else
                                            {
                                                measPowerB = double.Parse(globalVar.sSimCPSetPowerLrB[iChanNumber]) + double.Parse(globalVar.sSimCPSetPowerLrB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                                dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                                globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);

                                                setVoltageB = globalVar.dSimPolarityB[iChanNumber] * (double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) * rnd.Next(1, 5) / 1000.0);
                                                dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                                globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                                measCurrentB = measPowerB / setVoltageB;
                                                dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                                globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);
                                            }
                                        }
                                    }
                                    else if (globalVar.sModeB[iChanNumber] == "4")
                                    {
                                        // Mode "4" for B (the LED B settings): the supply reading
                                        // with offset is stored first, then the drops are
                                        // subtracted and polarity applied.
                                        setVoltageB = double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                        dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                        globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                        setVoltageB = setVoltageB - double.Parse(globalVar.sSimLEDvdB[iChanNumber]) * int.Parse(globalVar.sSimLEDnoB[iChanNumber]);
                                        setVoltageB = globalVar.dSimPolarityB[iChanNumber] * setVoltageB;

                                        // Current B = remaining / (rd B × count B); the count goes
                                        // through int.Parse, as for the other channels.
                                        measCurrentB = setVoltageB / (double.Parse(globalVar.sSimLEDrdB[iChanNumber]) * int.Parse(globalVar.sSimLEDnoB[iChanNumber]));

                                        // A current above the PS current B setting becomes that
                                        // setting as it is, with no polarity factor.
                                        if (measCurrentB > double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]))
                                            measCurrentB = double.Parse(globalVar.sSimSetPsCurrB[iChanNumber]);

                                        dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                        globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);

                                        // Power from the PS voltage B setting without offset,
                                        // times the possibly clamped current B.
                                        measPowerB = double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) * measCurrentB;
                                        dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                        globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);
                                    }

                                }
                            }
                            else
                            {
                                // LdB off: half B reads the PS voltage B with zero current and
                                // power.
                                setVoltageB = globalVar.dSimPolarityB[iChanNumber] * double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) + double.Parse(globalVar.sSimSetPsVoltB[iChanNumber]) * rnd.Next(1, 5) / 1000.0;
                                dmCmd.QueryNumberFormat(setVoltageB.ToString(), out strFormat);
                                globalVar.sSimMeasVoltB[iChanNumber] = setVoltageB.ToString(strFormat);

                                measCurrentB = 0.0;
                                dmCmd.QueryNumberFormat(measCurrentB.ToString(), out strFormat);
                                globalVar.sSimMeasCurrB[iChanNumber] = measCurrentB.ToString(strFormat);

                                measPowerB = 0.0;
                                dmCmd.QueryNumberFormat(measPowerB.ToString(), out strFormat);
                                globalVar.sSimMeasPowerB[iChanNumber] = measPowerB.ToString(strFormat);
                            }
                        }
                    }

                    // Runs for every module with a model set, after any simulation step and in bus
                    // mode alike, with the module index as text.
                    bmCmd.MeasureData(strChan);
                    // Copies the module's newest readings into its text boxes. It runs right after
                    // the simulated strings are written in the same pass, so simulated values
                    // appear on the tick they are produced.
                    UpdateMeasDisplay(strChan);

                    // The module's chart timers follow its Ld flags. A single module switches them
                    // on with Ld and off without it. A dual module switches them on if either half
                    // is loaded and stops them only when both halves are unloaded.
                    if (globalVar.iDisplayModule[iChanNumber] == 1)
                    { 
                        if (globalVar.bLdIsButtonPressed[iChanNumber]) SetChartingState(iChanNumber, true); else SetChartingState(iChanNumber, false);
                    }
                    else
                    {
                        // With both halves loaded, the timers are enabled twice, which only
                        // repeats the same state.
                        if (globalVar.bLdIsButtonPressedA[iChanNumber]) SetChartingState(iChanNumber, true);
                        if (globalVar.bLdIsButtonPressedB[iChanNumber]) SetChartingState(iChanNumber, true);
                        if (!globalVar.bLdIsButtonPressedA[iChanNumber] && !globalVar.bLdIsButtonPressedB[iChanNumber]) SetChartingState(iChanNumber, false);
                    }

                    // Runs last for each module, after readings, display and chart state have been
                    // updated.
                    UpdateMainFrame(iChanNumber);
                }
            }
        }

        /// <summary>
        /// Every tick of the measurement timer runs a full pass over all four modules. A parse
        /// exception thrown inside the pass is not caught here.
        /// </summary>
        private void measurementTimer_Tick(object sender, EventArgs e)
        {
            PerformMeasurement();
        }

        // the newest readings of a module into its read-out boxes on every tab; a power box whose
        // PRESET value is being typed is left alone
        private void UpdateMeasDisplay(string chan)
        {
            // iChan indexes the per-module arrays, while chan is kept as text for control names
            // and the edit-flag key.
            int iChan = int.Parse(chan);
            // A single module has one channel with no suffix. Any other display-module value
            // yields halves "A" and "B", matching the split in PerformMeasurement.
            string[] sChannels = (globalVar.iDisplayModule[iChan] == 1) ? new[] { "" } : new[] { "A", "B" };

            foreach (string ch in sChannels)
            {
                // Control-name suffix: single module 2 gives "S2", and half B of module 3 gives
                // "D3B".
                string sPanel = (ch == "") ? "S" + chan : "D" + chan + ch;
                // Readings come from MeasString, which picks simulated or instrument arrays by the
                // interface bus setting. They then pass through ForDisplay, which reformats only
                // instrument text.
                string sVolt = ForDisplay(MeasString(iChan, ch, 'V'));
                string sCurr = ForDisplay(MeasString(iChan, ch, 'I'));
                string sPower = ForDisplay(MeasString(iChan, ch, 'P'));
                // PresetEditFlags is keyed by module plus suffix ("2", "3A") and indexed by module
                // number; the flag decides whether power boxes may be overwritten.
                bool bEditing = PresetEditFlags(chan + ch)[iChan];

                // Each panel exists on three tabs whose control names carry the prefixes "", "S"
                // and "Ps", for example "StxtVoltD3B". FindName returns null for an unknown name,
                // and setting Text on null throws, so every one of these controls has to exist.
                foreach (string sTab in new[] { "", "S", "Ps" })
                {
                    ((System.Windows.Controls.TextBox)this.FindName(sTab + "txtVolt" + sPanel)).Text = sVolt;
                    ((System.Windows.Controls.TextBox)this.FindName(sTab + "txtCurr" + sPanel)).Text = sCurr;
                    // Power boxes on the "" and "S" tabs keep their text while the edit flag is
                    // set; the "Ps" tab's power box is always refreshed.
                    if (sTab == "Ps" || !bEditing)
                        ((System.Windows.Controls.TextBox)this.FindName(sTab + "txtPower" + sPanel)).Text = sPower;
                }

                // Module 1 as a single channel also feeds the wtxt boxes, with the same edit rule
                // for power.
                if (iChan == 1 && ch == "")
                {
                    wtxtVoltS1.Text = sVolt;
                    wtxtCurrS1.Text = sCurr;
                    if (!bEditing) wtxtPowerS1.Text = sPower;
                }
            }
        }

        // latest reading of a channel ("", "A" or "B"): q = 'V', 'I' or 'P'; simulated or measured
        private string MeasString(int iChan, string ch, char q)
        {
            // Same test as the simulation switch in PerformMeasurement: bus 0 reads the sSimMeas
            // arrays, and any other value reads the sMeas arrays.
            bool bSim = globalVar.iInterfaceBus == 0;
            string[] sValues;

            // q 'V' and 'I' select voltage and current, and any other character selects power. ch
            // "" selects the single-channel array, "A" selects half A, and any other text selects
            // half B.
            if (q == 'V')
                sValues = (ch == "") ? (bSim ? globalVar.sSimMeasVolt : globalVar.sMeasVolt) : (ch == "A") ? (bSim ? globalVar.sSimMeasVoltA : globalVar.sMeasVoltA) : (bSim ? globalVar.sSimMeasVoltB : globalVar.sMeasVoltB);
            else if (q == 'I')
                sValues = (ch == "") ? (bSim ? globalVar.sSimMeasCurr : globalVar.sMeasCurr) : (ch == "A") ? (bSim ? globalVar.sSimMeasCurrA : globalVar.sMeasCurrA) : (bSim ? globalVar.sSimMeasCurrB : globalVar.sMeasCurrB);
            else
                sValues = (ch == "") ? (bSim ? globalVar.sSimMeasPower : globalVar.sMeasPower) : (ch == "A") ? (bSim ? globalVar.sSimMeasPowerA : globalVar.sMeasPowerA) : (bSim ? globalVar.sSimMeasPowerB : globalVar.sMeasPowerB);

            // Returns the stored string without change; an index outside the array throws
            // IndexOutOfRangeException.
            return sValues[iChan];
        }

        // the reading as a number (NaN when it is none): simulated readings are written in the current culture,
        // the instrument answers with a decimal point
        private double MeasValue(int iChan, string ch, char q)
        {
            double dValue;
            // Simulated strings were produced by ToString in the current culture, so they are
            // parsed the same way; instrument strings are parsed with the invariant culture.
            // Example: under a comma-decimal culture, "12,036" reads as 12.036 in simulation and
            // "12.036" reads as 12.036 in bus mode.
            System.Globalization.CultureInfo culture = (globalVar.iInterfaceBus == 0) ? System.Globalization.CultureInfo.CurrentCulture : System.Globalization.CultureInfo.InvariantCulture;
            // TryParse returns false for null or non-numeric text, giving NaN, which AddChartPoint
            // uses to skip the point.
            if (double.TryParse(MeasString(iChan, ch, q), System.Globalization.NumberStyles.Float, culture, out dValue)) return dValue;
            return double.NaN;
        }

        // an instrument reading in the display's format (simulated readings come formatted)
        private string ForDisplay(string sValue)
        {
            double dValue;
            string strFormat;
            // Simulated strings are returned unchanged because PerformMeasurement already
            // formatted them, and null passes through as well.
            if (globalVar.iInterfaceBus == 0 || sValue == null) return sValue;
            // Text that is not a number under the invariant culture is shown exactly as received.
            if (!double.TryParse(sValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dValue)) return sValue;
            // The format is chosen from the raw instrument text, and the parsed value is written
            // with it in the current culture. So "12.036" appears with a comma under a
            // comma-decimal culture.
            dmCmd.QueryNumberFormat(sValue, out strFormat);
            return dValue.ToString(strFormat);
        }

        // starts or stops the three chart timers of a module
        private void SetChartingState(int chan, bool state)
        {
            // Timers per module, in the order voltage, current, power. Slot 0 is null so module
            // numbers index directly; calling with 0 throws when the loop enumerates null, and any
            // index above 4 throws IndexOutOfRangeException.
            System.Windows.Threading.DispatcherTimer[][] timers =
            {
                null,
                new[] { updateVoltCollectionTimer1, updateCurrCollectionTimer1, updatePowerCollectionTimer1 },
                new[] { updateVoltCollectionTimer2, updateCurrCollectionTimer2, updatePowerCollectionTimer2 },
                new[] { updateVoltCollectionTimer3, updateCurrCollectionTimer3, updatePowerCollectionTimer3 },
                new[] { updateVoltCollectionTimer4, updateCurrCollectionTimer4, updatePowerCollectionTimer4 }
            };

            // Setting IsEnabled starts or stops each DispatcherTimer; PerformMeasurement calls
            // this on every pass with the state derived from the Ld flags.
            foreach (System.Windows.Threading.DispatcherTimer timer in timers[chan])
                timer.IsEnabled = state;
        }

        // the newest reading of the module's selected channel into its chart
        private void AddChartPoint(int iChan, char q)
        {
            // The first character of SelectedChannel's result is dropped, and the rest goes to
            // MeasString as the channel suffix. An empty remainder reads the single-channel
            // values, "A" reads half A, and anything else reads half B. An empty result would make
            // Substring throw.
            double dValue = MeasValue(iChan, SelectedChannel(iChan).Substring(1), q);
            // Readings that do not parse add no point, so the chart skips that tick rather than
            // plotting a zero.
            if (double.IsNaN(dValue)) return;
            // The timestamp is taken when the chart timer fires, not when PerformMeasurement
            // produced the reading.
            DateTime now = DateTime.Now;

            // Point collections are indexed by module number with null in slot 0. The point type
            // matches the quantity (VoltagePoint, CurrentPoint or PowerPoint) and is built from
            // the value and the timestamp.
            if (q == 'V')
                new[] { null, voltagePointCollection1, voltagePointCollection2, voltagePointCollection3, voltagePointCollection4 }[iChan].Add(new WelsaLix.DataViewModel.VoltagePoint(dValue, now));
            else if (q == 'I')
                new[] { null, currentPointCollection1, currentPointCollection2, currentPointCollection3, currentPointCollection4 }[iChan].Add(new WelsaLix.DataViewModel.CurrentPoint(dValue, now));
            else
                new[] { null, powerPointCollection1, powerPointCollection2, powerPointCollection3, powerPointCollection4 }[iChan].Add(new WelsaLix.DataViewModel.PowerPoint(dValue, now));
        }

        /// <summary>
        /// Each of these twelve handlers ties one chart timer to a module (1 to 4) and a quantity:
        /// Volt → 'V', Curr → 'I', Power → 'P'. SetChartingState enables and disables the same
        /// timers in the same grouping.
        /// </summary>
        private void updateVoltCollectionTimer1_Tick(object sender, EventArgs e) { AddChartPoint(1, 'V'); }
        private void updateVoltCollectionTimer2_Tick(object sender, EventArgs e) { AddChartPoint(2, 'V'); }
        private void updateVoltCollectionTimer3_Tick(object sender, EventArgs e) { AddChartPoint(3, 'V'); }
        private void updateVoltCollectionTimer4_Tick(object sender, EventArgs e) { AddChartPoint(4, 'V'); }
        private void updateCurrCollectionTimer1_Tick(object sender, EventArgs e) { AddChartPoint(1, 'I'); }
        private void updateCurrCollectionTimer2_Tick(object sender, EventArgs e) { AddChartPoint(2, 'I'); }
        private void updateCurrCollectionTimer3_Tick(object sender, EventArgs e) { AddChartPoint(3, 'I'); }
        private void updateCurrCollectionTimer4_Tick(object sender, EventArgs e) { AddChartPoint(4, 'I'); }
        private void updatePowerCollectionTimer1_Tick(object sender, EventArgs e) { AddChartPoint(1, 'P'); }
        private void updatePowerCollectionTimer2_Tick(object sender, EventArgs e) { AddChartPoint(2, 'P'); }
        private void updatePowerCollectionTimer3_Tick(object sender, EventArgs e) { AddChartPoint(3, 'P'); }
        private void updatePowerCollectionTimer4_Tick(object sender, EventArgs e) { AddChartPoint(4, 'P'); }
    }
}
