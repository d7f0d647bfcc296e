/*
 * Builds the entire window in code. InitializeComponent sets up the window and runs builders that
 * create each control, attach its event handlers and nest it into the tabs and the bottom pane.
 * Controls live in fields whose names follow a fixed pattern of prefix, role, module number and
 * channel letter. The layout helpers, the default texts, the starting visibility and the twin
 * bindings all find controls by composing or matching those names through reflection. After
 * layout, NameControls registers every control field under its name, and BindTwins binds the
 * module-tab and chassis-tab copies one-way to the main-frame controls.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace WelsaLix {
    public partial class MainTab : Window {

        // main frame
        internal TabControl MainTabControl;
        /// <summary>
        /// Of these tab items only tabMainFrame and dcPowerSupply start visible. NameControls
        /// collapses wTabChassis1, each tabMeasData item and each tabModule item by name pattern,
        /// and a collapsed TabItem shows no header in MainTabControl until other code makes it
        /// visible.
        /// </summary>
        internal TabItem tabMainFrame, wTabChassis1, tabMeasData1, tabMeasData2, tabMeasData4, dcPowerSupply;
        /// <summary>
        /// The digit in tabModule1 to tabModule4 is the module number, as it is in every name
        /// below. LayoutModuleTab fills these tabs from the S-prefixed twin controls declared
        /// further down.
        /// </summary>
        internal TabItem tabModule1, tabModule2, tabModule3, tabModule4;
        /// <summary>
        /// These are the middle entries of the chassis and module tabs' Help menus, and all of them
        /// run SelectHelpFile_Click. The main frame's corresponding item is a local in
        /// BuildMainFrame, so it has no field here.
        /// </summary>
        internal MenuItem chassisHelp1, moduleHelp1, moduleHelp2, moduleHelp3, moduleHelp4;

        // load module panels of the main frame
        internal Grid grdModule1, grdModule2, grdModule3, grdModule4;
        /// <summary>
        /// grdDisplaySn is module n's single-channel read-out, stacked in one column. grdDisplayDn
        /// is the dual-channel read-out in two columns, channel A on the left and channel B on the
        /// right. Both start collapsed because of the S?grdDisplay part of the NameControls
        /// pattern.
        /// </summary>
        internal UniformGrid grdDisplayS1, grdDisplayS2, grdDisplayS3, grdDisplayS4;
        internal UniformGrid grdDisplayD1, grdDisplayD2, grdDisplayD3, grdDisplayD4;
        /// <summary>
        /// An S or s before the module digit marks the single channel, and D with A or B marks a
        /// dual channel. DefaultText gives lblPower* the text W, lblMode* CC and lblREM* REM, while
        /// main-frame lblModel* labels start empty. lblREM* labels start Hidden rather than
        /// Collapsed.
        /// </summary>
        internal Label lblModelS1, lblPowerS1, lblModeS1, lblREMs1, lblModelD1, lblPowerD1A, lblPowerD1B, lblModeD1A, lblREMd1A, lblModeD1B, lblREMd1B;
        internal Label lblModelS2, lblPowerS2, lblModeS2, lblREMs2, lblModelD2, lblPowerD2A, lblPowerD2B, lblModeD2A, lblREMd2A, lblModeD2B, lblREMd2B;
        internal Label lblModelS3, lblPowerS3, lblModeS3, lblREMs3, lblModelD3, lblPowerD3A, lblPowerD3B, lblModeD3A, lblREMd3A, lblModeD3B, lblREMd3B;
        internal Label lblModelS4, lblPowerS4, lblModeS4, lblREMs4, lblModelD4, lblPowerD4A, lblPowerD4B, lblModeD4A, lblREMd4A, lblModeD4B, lblREMd4B;
        /// <summary>
        /// Only the txtPower* boxes come from factories with key and double-click handlers; the
        /// volt and current boxes are plain TextBoxes. NameControls gives every TextBox field a
        /// minimum width of 70.
        /// </summary>
        internal TextBox txtVoltS1, txtCurrS1, txtPowerS1, txtVoltD1A, txtVoltD1B, txtCurrD1A, txtCurrD1B, txtPowerD1A, txtPowerD1B;
        internal TextBox txtVoltS2, txtCurrS2, txtPowerS2, txtVoltD2A, txtVoltD2B, txtCurrD2A, txtCurrD2B, txtPowerD2A, txtPowerD2B;
        internal TextBox txtVoltS3, txtCurrS3, txtPowerS3, txtVoltD3A, txtVoltD3B, txtCurrD3A, txtCurrD3B, txtPowerD3A, txtPowerD3B;
        internal TextBox txtVoltS4, txtCurrS4, txtPowerS4, txtVoltD4A, txtVoltD4B, txtCurrD4A, txtCurrD4B, txtPowerD4A, txtPowerD4B;
        /// <summary>
        /// Each button's caption comes from ControlTexts through DefaultText, except
        /// btnSetDualMeas, whose content is the txtBlkDualMeas TextBlock. One handler serves the
        /// matching button of every module and of the S and w copies, so a handler cannot assume
        /// which module or tab raised it.
        /// </summary>
        internal Button btnMODE1, btnPreset1, btnSStop1, btnLOAD1, btnLimit1, btnShort1, btnDYN1, btnDYNsetting1, btnOPP1, btnRange1, btnLEVEL1, btnOCP1, btnConfig1, btnSetDualMeas1, btnIncrement1, btnDIM1, btnDIMSETTING1, btnDecrement1;
        internal Button btnMODE2, btnPreset2, btnSStop2, btnLOAD2, btnLimit2, btnShort2, btnDYN2, btnDYNsetting2, btnOPP2, btnRange2, btnLEVEL2, btnOCP2, btnConfig2, btnSetDualMeas2, btnIncrement2, btnDIM2, btnDIMSETTING2, btnDecrement2;
        internal Button btnMODE3, btnPreset3, btnSStop3, btnLOAD3, btnLimit3, btnShort3, btnDYN3, btnDYNsetting3, btnOPP3, btnRange3, btnLEVEL3, btnOCP3, btnConfig3, btnSetDualMeas3, btnIncrement3, btnDIM3, btnDIMSETTING3, btnDecrement3;
        internal Button btnMODE4, btnPreset4, btnSStop4, btnLOAD4, btnLimit4, btnShort4, btnDYN4, btnDYNsetting4, btnOPP4, btnRange4, btnLEVEL4, btnOCP4, btnConfig4, btnSetDualMeas4, btnIncrement4, btnDIM4, btnDIMSETTING4, btnDecrement4;
        /// <summary>
        /// NameControls draws every LED as a 12 by 12 circle filled with ColorBrush("#c3c3c3").
        /// Their Fill is the property BindTwins copies to the Sled* and wled* twins.
        /// </summary>
        internal Ellipse ledDYN1, ledRng1, ledLVL1, ledDYN2, ledRng2, ledLVL2, ledDYN3, ledRng3, ledLVL3, ledDYN4, ledRng4, ledLVL4;
        /// <summary>
        /// LayoutModule sets each of these to the text DUAL MEAS and makes it the content of
        /// btnSetDualMeas. Because that Content is then non-null, NameControls leaves it in place.
        /// </summary>
        internal TextBlock txtBlkDualMeas1, txtBlkDualMeas2, txtBlkDualMeas3, txtBlkDualMeas4;
        /// <summary>
        /// DefaultText takes the character before the module digit as the caption, so rBtnChanA1
        /// shows A. The S twins follow only their Visibility, never their checked state.
        /// </summary>
        internal RadioButton rBtnChanA1, rBtnChanB1, rBtnChanA2, rBtnChanB2, rBtnChanA3, rBtnChanB3, rBtnChanA4, rBtnChanB4;
        /// <summary>
        /// Each Viewbox holds one DIM button and scales it. NameControls collapses all of these
        /// boxes, so the DIM and DIM SET buttons start hidden.
        /// </summary>
        internal Viewbox vBoxDIM1, vBoxDIMSETTING1, vBoxDIM2, vBoxDIMSETTING2, vBoxDIM3, vBoxDIMSETTING3, vBoxDIM4, vBoxDIMSETTING4;

        // chassis tab
        internal Grid gridChassis1;
        /// <summary>
        /// wlblModeS1 and wlblREMs1 take their Content and Visibility from module 1's lblModeS1 and
        /// lblREMs1. chassisModel1 and lblautoSeqResult have no twin and no default text, so they
        /// start empty.
        /// </summary>
        internal Label wlblModeS1, chassisModel1, lblautoSeqResult, wlblREMs1;
        /// <summary>
        /// BindTwins skips TextBoxes, so these chassis read-outs do not follow txtVoltS1, txtCurrS1
        /// or txtPowerS1 and must be written on their own. wtxtPowerS1 shares the single-channel
        /// power handlers.
        /// </summary>
        internal TextBox wtxtVoltS1, wtxtCurrS1, wtxtPowerS1;
        /// <summary>
        /// Every w-prefixed button copies Visibility, Background and Foreground from its main-frame
        /// counterpart, for example wbtnMODE1 from btnMODE1, and keeps its own caption.
        /// sWriteReadCommands1 starts with a lower-case s, so the case-sensitive ^[Sw] test in
        /// BindTwins skips it.
        /// </summary>
        internal Button wbtnMODE1, wbtnPreset1, wbtnSStop1, wbtnShort1, wbtnOPP1, wbtnOCP1, wbtnLOAD1, wbtnLimit1, wbtnDYN1, wbtnDYNsetting1, wbtnIncrement1, wbtnRange1, wbtnLEVEL1, wbtnConfig1, wbtnDecrement1, sWriteReadCommands1;
        internal Ellipse wledDYN1, wledRng1, wledLVL1;
        /// <summary>
        /// The lower-case s also keeps the chassis command line and its reply block out of
        /// BindTwins, even though comboCmdLine1 and txtBlockReceive1 exist.
        /// </summary>
        internal ComboBox scomboCmdLine1;
        internal TextBlock stxtBlockReceive1;

        // chart tab (o)
        internal Grid ochartDisplay1, ochartDisplay2, ochartDisplay3, ochartDisplay4;
        /// <summary>
        /// The o, t and unprefixed chart groups are three parallel sets, one per Measurement tab.
        /// LayoutChart composes names from the prefix, so a member added to one set needs matching
        /// names in all three.
        /// </summary>
        internal ChartPlotter oplotter1, oplotter2, oplotter3, oplotter4;
        /// <summary>
        /// LayoutChart installs each of these as its plotter's horizontal axis, so the charts plot
        /// against time.
        /// </summary>
        internal HorizontalDateTimeAxis odateAxis1, odateAxis2, odateAxis3, odateAxis4;
        internal Header oheaderTitle1, oheaderTitle2, oheaderTitle3, oheaderTitle4;
        /// <summary>
        /// LayoutChart gives these the texts Voltage (V), Current (A) and Power (W), and all three
        /// titles are added to the same plotter.
        /// </summary>
        internal VerticalAxisTitle opowerLegend1, ocurrentLegend1, ovoltageLegend1, opowerLegend2, ocurrentLegend2, ovoltageLegend2;
        internal VerticalAxisTitle opowerLegend3, ocurrentLegend3, ovoltageLegend3, opowerLegend4, ocurrentLegend4, ovoltageLegend4;
        internal HorizontalAxisTitle ohAxisContent1, ohAxisContent2, ohAxisContent3, ohAxisContent4;
        /// <summary>
        /// Each chart has three log grids: S for the single channel and D with A or B for the dual
        /// channels. LayoutChart puts all three in one grid cell below the chart, so only
        /// Visibility decides which one is seen, and all start collapsed.
        /// </summary>
        internal Grid odataLogGridS1, odataLogGridD1A, odataLogGridD1B, odataLogGridS2, odataLogGridD2A, odataLogGridD2B;
        internal Grid odataLogGridS3, odataLogGridD3A, odataLogGridD3B, odataLogGridS4, odataLogGridD4A, odataLogGridD4B;
        /// <summary>
        /// Every log check box runs logDataToFile_Click and gets the caption Log to file from
        /// DefaultText's last rule.
        /// </summary>
        internal CheckBox ochkLogDataFile1, ochkLogDataFile1A, ochkLogDataFile1B, ochkLogDataFile2, ochkLogDataFile2A, ochkLogDataFile2B;
        internal CheckBox ochkLogDataFile3, ochkLogDataFile3A, ochkLogDataFile3B, ochkLogDataFile4, ochkLogDataFile4A, ochkLogDataFile4B;
        /// <summary>
        /// Interval and path boxes are built with NewCurrSetTextBox. They therefore share
        /// txtCurrSet_PreviewKeyDown and txtSimPsCurrClear_PreviewMouseDoubleClick with the power
        /// supply current set-points.
        /// </summary>
        internal TextBox otxtInterval1, otxtInterval1A, otxtInterval1B, otxtInterval2, otxtInterval2A, otxtInterval2B;
        internal TextBox otxtInterval3, otxtInterval3A, otxtInterval3B, otxtInterval4, otxtInterval4A, otxtInterval4B;
        internal TextBox otxtPathFileName1, otxtPathFileName1A, otxtPathFileName1B, otxtPathFileName2, otxtPathFileName2A, otxtPathFileName2B;
        internal TextBox otxtPathFileName3, otxtPathFileName3A, otxtPathFileName3B, otxtPathFileName4, otxtPathFileName4A, otxtPathFileName4B;
        /// <summary>
        /// The colour combos raise ComboSelectColor_SelectionChanged.
        /// </summary>
        internal ComboBox ocomboChartColor1, ocomboChartColor1A, ocomboChartColor1B, ocomboChartColor2, ocomboChartColor2A, ocomboChartColor2B;
        internal ComboBox ocomboChartColor3, ocomboChartColor3A, ocomboChartColor3B, ocomboChartColor4, ocomboChartColor4A, ocomboChartColor4B;
        /// <summary>
        /// Toggle-channel combos exist only for the dual channels, and they react to DropDownClosed
        /// instead of a selection change.
        /// </summary>
        internal ComboBox ocomboToggleChan1A, ocomboToggleChan1B, ocomboToggleChan2A, ocomboToggleChan2B;
        internal ComboBox ocomboToggleChan3A, ocomboToggleChan3B, ocomboToggleChan4A, ocomboToggleChan4B;
        /// <summary>
        /// Every file-open button runs dataFileBrowse_Click and shows ... as its caption.
        /// </summary>
        internal Button obtnFileOpen1, obtnFileOpen1A, obtnFileOpen1B, obtnFileOpen2, obtnFileOpen2A, obtnFileOpen2B;
        internal Button obtnFileOpen3, obtnFileOpen3A, obtnFileOpen3B, obtnFileOpen4, obtnFileOpen4A, obtnFileOpen4B;

        // chart tab (t)
        internal Grid tchartDisplay1, tchartDisplay2, tchartDisplay3, tchartDisplay4;
        /// <summary>
        /// These controls are the same as the o group. BuildChartTabT places them differently:
        /// chart 1 in row 0 and charts 2 to 4 together in row 2 of a four-row grid.
        /// </summary>
        internal ChartPlotter tplotter1, tplotter2, tplotter3, tplotter4;
        internal HorizontalDateTimeAxis tdateAxis1, tdateAxis2, tdateAxis3, tdateAxis4;
        internal Header theaderTitle1, theaderTitle2, theaderTitle3, theaderTitle4;
        internal VerticalAxisTitle tpowerLegend1, tcurrentLegend1, tvoltageLegend1, tpowerLegend2, tcurrentLegend2, tvoltageLegend2;
        internal VerticalAxisTitle tpowerLegend3, tcurrentLegend3, tvoltageLegend3, tpowerLegend4, tcurrentLegend4, tvoltageLegend4;
        internal HorizontalAxisTitle thAxisContent1, thAxisContent2, thAxisContent3, thAxisContent4;
        internal Grid tdataLogGridS1, tdataLogGridD1A, tdataLogGridD1B, tdataLogGridS2, tdataLogGridD2A, tdataLogGridD2B;
        internal Grid tdataLogGridS3, tdataLogGridD3A, tdataLogGridD3B, tdataLogGridS4, tdataLogGridD4A, tdataLogGridD4B;
        internal CheckBox tchkLogDataFile1, tchkLogDataFile1A, tchkLogDataFile1B, tchkLogDataFile2, tchkLogDataFile2A, tchkLogDataFile2B;
        internal CheckBox tchkLogDataFile3, tchkLogDataFile3A, tchkLogDataFile3B, tchkLogDataFile4, tchkLogDataFile4A, tchkLogDataFile4B;
        internal TextBox ttxtInterval1, ttxtInterval1A, ttxtInterval1B, ttxtInterval2, ttxtInterval2A, ttxtInterval2B;
        internal TextBox ttxtInterval3, ttxtInterval3A, ttxtInterval3B, ttxtInterval4, ttxtInterval4A, ttxtInterval4B;
        internal TextBox ttxtPathFileName1, ttxtPathFileName1A, ttxtPathFileName1B, ttxtPathFileName2, ttxtPathFileName2A, ttxtPathFileName2B;
        internal TextBox ttxtPathFileName3, ttxtPathFileName3A, ttxtPathFileName3B, ttxtPathFileName4, ttxtPathFileName4A, ttxtPathFileName4B;
        internal ComboBox tcomboChartColor1, tcomboChartColor1A, tcomboChartColor1B, tcomboChartColor2, tcomboChartColor2A, tcomboChartColor2B;
        internal ComboBox tcomboChartColor3, tcomboChartColor3A, tcomboChartColor3B, tcomboChartColor4, tcomboChartColor4A, tcomboChartColor4B;
        internal ComboBox tcomboToggleChan1A, tcomboToggleChan1B, tcomboToggleChan2A, tcomboToggleChan2B;
        internal ComboBox tcomboToggleChan3A, tcomboToggleChan3B, tcomboToggleChan4A, tcomboToggleChan4B;
        internal Button tbtnFileOpen1, tbtnFileOpen1A, tbtnFileOpen1B, tbtnFileOpen2, tbtnFileOpen2A, tbtnFileOpen2B;
        internal Button tbtnFileOpen3, tbtnFileOpen3A, tbtnFileOpen3B, tbtnFileOpen4, tbtnFileOpen4A, tbtnFileOpen4B;

        // measurement tab
        internal Grid measMainGrid, measSecGrid;
        /// <summary>
        /// The unprefixed set belongs to the third Measurement tab. Charts 1 and 3 go in
        /// measMainGrid's left column, and charts 2 and 4 in measSecGrid, which fills the right
        /// column.
        /// </summary>
        internal Grid chartDisplay1, chartDisplay2, chartDisplay3, chartDisplay4;
        internal ChartPlotter plotter1, plotter2, plotter3, plotter4;
        internal HorizontalDateTimeAxis dateAxis1, dateAxis2, dateAxis3, dateAxis4;
        internal Header headerTitle1, headerTitle2, headerTitle3, headerTitle4;
        internal VerticalAxisTitle powerLegend1, currentLegend1, voltageLegend1, powerLegend2, currentLegend2, voltageLegend2;
        internal VerticalAxisTitle powerLegend3, currentLegend3, voltageLegend3, powerLegend4, currentLegend4, voltageLegend4;
        internal HorizontalAxisTitle hAxisContent1, hAxisContent2, hAxisContent3, hAxisContent4;
        internal Grid dataLogGridS1, dataLogGridD1A, dataLogGridD1B, dataLogGridS2, dataLogGridD2A, dataLogGridD2B;
        internal Grid dataLogGridS3, dataLogGridD3A, dataLogGridD3B, dataLogGridS4, dataLogGridD4A, dataLogGridD4B;
        internal CheckBox chkLogDataFile1, chkLogDataFile1A, chkLogDataFile1B, chkLogDataFile2, chkLogDataFile2A, chkLogDataFile2B;
        internal CheckBox chkLogDataFile3, chkLogDataFile3A, chkLogDataFile3B, chkLogDataFile4, chkLogDataFile4A, chkLogDataFile4B;
        internal TextBox txtInterval1, txtInterval1A, txtInterval1B, txtInterval2, txtInterval2A, txtInterval2B;
        internal TextBox txtInterval3, txtInterval3A, txtInterval3B, txtInterval4, txtInterval4A, txtInterval4B;
        internal TextBox txtPathFileName1, txtPathFileName1A, txtPathFileName1B, txtPathFileName2, txtPathFileName2A, txtPathFileName2B;
        internal TextBox txtPathFileName3, txtPathFileName3A, txtPathFileName3B, txtPathFileName4, txtPathFileName4A, txtPathFileName4B;
        internal ComboBox comboChartColor1, comboChartColor1A, comboChartColor1B, comboChartColor2, comboChartColor2A, comboChartColor2B;
        internal ComboBox comboChartColor3, comboChartColor3A, comboChartColor3B, comboChartColor4, comboChartColor4A, comboChartColor4B;
        internal ComboBox comboToggleChan1A, comboToggleChan1B, comboToggleChan2A, comboToggleChan2B;
        internal ComboBox comboToggleChan3A, comboToggleChan3B, comboToggleChan4A, comboToggleChan4B;
        internal Button btnFileOpen1, btnFileOpen1A, btnFileOpen1B, btnFileOpen2, btnFileOpen2A, btnFileOpen2B;
        internal Button btnFileOpen3, btnFileOpen3A, btnFileOpen3B, btnFileOpen4, btnFileOpen4A, btnFileOpen4B;

        // power supply tab
        internal Grid PsgrdModule1, PsModuleS1, PsModuleD1A, PsModuleD1B, PsgrdModule2, PsModuleS2, PsModuleD2A, PsModuleD2B;
        internal Grid PsgrdModule3, PsModuleS3, PsModuleD3A, PsModuleD3B, PsgrdModule4, PsModuleS4, PsModuleD4A, PsModuleD4B;
        /// <summary>
        /// PsgrdDisplay grids do not match the collapse pattern, because the leading P fits neither
        /// S? nor grdDisplay, but they sit inside collapsed module grids. LayoutDisplay lays them
        /// out with p = "Ps".
        /// </summary>
        internal UniformGrid PsgrdDisplayS1, PsgrdDisplayD1, PsgrdDisplayS2, PsgrdDisplayD2, PsgrdDisplayS3, PsgrdDisplayD3, PsgrdDisplayS4, PsgrdDisplayD4;
        /// <summary>
        /// PslblModel* labels get the caption Module plus the name's last character, so
        /// PslblModelD3 shows Module 3, and PslblPower* labels show W. None of them are twins,
        /// because BindTwins only pairs names starting with S or w.
        /// </summary>
        internal Label PslblModelS1, PslblPowerS1, PslblModelD1, PslblPowerD1A, PslblPowerD1B;
        internal Label PslblModelS2, PslblPowerS2, PslblModelD2, PslblPowerD2A, PslblPowerD2B;
        internal Label PslblModelS3, PslblPowerS3, PslblModelD3, PslblPowerD3A, PslblPowerD3B;
        internal Label PslblModelS4, PslblPowerS4, PslblModelD4, PslblPowerD4A, PslblPowerD4B;
        /// <summary>
        /// These Pstxt* boxes are read-outs. The pStxt* boxes that follow are the set-point inputs,
        /// and their names differ only in letter case, so composed names must keep the exact case.
        /// </summary>
        internal TextBox PstxtVoltS1, PstxtCurrS1, PstxtPowerS1, PstxtVoltD1A, PstxtVoltD1B, PstxtCurrD1A, PstxtCurrD1B, PstxtPowerD1A, PstxtPowerD1B;
        internal TextBox PstxtVoltS2, PstxtCurrS2, PstxtPowerS2, PstxtVoltD2A, PstxtVoltD2B, PstxtCurrD2A, PstxtCurrD2B, PstxtPowerD2A, PstxtPowerD2B;
        internal TextBox PstxtVoltS3, PstxtCurrS3, PstxtPowerS3, PstxtVoltD3A, PstxtVoltD3B, PstxtCurrD3A, PstxtCurrD3B, PstxtPowerD3A, PstxtPowerD3B;
        internal TextBox PstxtVoltS4, PstxtCurrS4, PstxtPowerS4, PstxtVoltD4A, PstxtVoltD4B, PstxtCurrD4A, PstxtCurrD4B, PstxtPowerD4A, PstxtPowerD4B;
        /// <summary>
        /// Voltage set-points use txtVoltSet_PreviewKeyDown with
        /// txtSimPsVoltClear_PreviewMouseDoubleClick. Current set-points use
        /// txtCurrSet_PreviewKeyDown with txtSimPsCurrClear_PreviewMouseDoubleClick.
        /// </summary>
        internal TextBox pStxtVoltS1, pStxtCurrS1, pStxtVoltD1A, pStxtCurrD1A, pStxtVoltD1B, pStxtCurrD1B;
        internal TextBox pStxtVoltS2, pStxtCurrS2, pStxtVoltD2A, pStxtCurrD2A, pStxtVoltD2B, pStxtCurrD2B;
        internal TextBox pStxtVoltS3, pStxtCurrS3, pStxtVoltD3A, pStxtCurrD3A, pStxtVoltD3B, pStxtCurrD3B;
        internal TextBox pStxtVoltS4, pStxtCurrS4, pStxtVoltD4A, pStxtCurrD4A, pStxtVoltD4B, pStxtCurrD4B;
        /// <summary>
        /// Dual-channel set buttons carry D plus the channel letter, as in pSbtnVoltSetD1A.
        /// DefaultText strips pSbtn and the trailing 1A, leaving VoltSetD, which maps to SET V.
        /// </summary>
        internal Button pSbtnVoltSet1, pSbtnCurrSet1, pSbtnVoltSetD1A, pSbtnCurrSetD1A, pSbtnVoltSetD1B, pSbtnCurrSetD1B;
        internal Button pSbtnVoltSet2, pSbtnCurrSet2, pSbtnVoltSetD2A, pSbtnCurrSetD2A, pSbtnVoltSetD2B, pSbtnCurrSetD2B;
        internal Button pSbtnVoltSet3, pSbtnCurrSet3, pSbtnVoltSetD3A, pSbtnCurrSetD3A, pSbtnVoltSetD3B, pSbtnCurrSetD3B;
        internal Button pSbtnVoltSet4, pSbtnCurrSet4, pSbtnVoltSetD4A, pSbtnCurrSetD4A, pSbtnVoltSetD4B, pSbtnCurrSetD4B;

        // load module tabs
        internal Grid SgrdModule1, SgrdModule2, SgrdModule3, SgrdModule4;
        /// <summary>
        /// These are the module tabs' twins. BindTwins pairs each one with the field named without
        /// the leading S, but only for Labels, Ellipses, Buttons and RadioButtons. The S display
        /// grids are collapsed by S?grdDisplay, while SgrdModule matches no collapse pattern and
        /// starts visible.
        /// </summary>
        internal UniformGrid SgrdDisplayS1, SgrdDisplayS2, SgrdDisplayS3, SgrdDisplayS4;
        internal UniformGrid SgrdDisplayD1, SgrdDisplayD2, SgrdDisplayD3, SgrdDisplayD4;
        /// <summary>
        /// SlblModeS1's Content is bound to lblModeS1, so text written to the main-frame label
        /// appears here. Assigning SlblModeS1.Content directly would replace the binding and break
        /// that link.
        /// </summary>
        internal Label SlblModelS1, SlblPowerS1, SlblModeS1, SlblREMs1, SlblModelD1, SlblPowerD1A, SlblPowerD1B, SlblModeD1A, SlblREMd1A, SlblModeD1B, SlblREMd1B;
        internal Label SlblModelS2, SlblPowerS2, SlblModeS2, SlblREMs2, SlblModelD2, SlblPowerD2A, SlblPowerD2B, SlblModeD2A, SlblREMd2A, SlblModeD2B, SlblREMd2B;
        internal Label SlblModelS3, SlblPowerS3, SlblModeS3, SlblREMs3, SlblModelD3, SlblPowerD3A, SlblPowerD3B, SlblModeD3A, SlblREMd3A, SlblModeD3B, SlblREMd3B;
        internal Label SlblModelS4, SlblPowerS4, SlblModeS4, SlblREMs4, SlblModelD4, SlblPowerD4A, SlblPowerD4B, SlblModeD4A, SlblREMd4A, SlblModeD4B, SlblREMd4B;
        /// <summary>
        /// The S read-out boxes are not bound to anything, because BindTwins skips TextBoxes.
        /// </summary>
        internal TextBox StxtVoltS1, StxtCurrS1, StxtPowerS1, StxtVoltD1A, StxtVoltD1B, StxtCurrD1A, StxtCurrD1B, StxtPowerD1A, StxtPowerD1B;
        internal TextBox StxtVoltS2, StxtCurrS2, StxtPowerS2, StxtVoltD2A, StxtVoltD2B, StxtCurrD2A, StxtCurrD2B, StxtPowerD2A, StxtPowerD2B;
        internal TextBox StxtVoltS3, StxtCurrS3, StxtPowerS3, StxtVoltD3A, StxtVoltD3B, StxtCurrD3A, StxtCurrD3B, StxtPowerD3A, StxtPowerD3B;
        internal TextBox StxtVoltS4, StxtCurrS4, StxtPowerS4, StxtVoltD4A, StxtVoltD4B, StxtCurrD4A, StxtCurrD4B, StxtPowerD4A, StxtPowerD4B;
        /// <summary>
        /// S buttons mirror the main-frame button's Visibility, Background and Foreground. Their
        /// captions come from DefaultText, which strips the S before btn, so SbtnMODE1 shows MODE.
        /// </summary>
        internal Button SbtnMODE1, SbtnPreset1, SbtnSStop1, SbtnLOAD1, SbtnLimit1, SbtnShort1, SbtnDYN1, SbtnDYNsetting1, SbtnOPP1, SbtnRange1, SbtnLEVEL1, SbtnOCP1, SbtnConfig1, SbtnSetDualMeas1, SbtnIncrement1, SbtnDIM1, SbtnDIMSETTING1, SbtnDecrement1;
        internal Button SbtnMODE2, SbtnPreset2, SbtnSStop2, SbtnLOAD2, SbtnLimit2, SbtnShort2, SbtnDYN2, SbtnDYNsetting2, SbtnOPP2, SbtnRange2, SbtnLEVEL2, SbtnOCP2, SbtnConfig2, SbtnSetDualMeas2, SbtnIncrement2, SbtnDIM2, SbtnDIMSETTING2, SbtnDecrement2;
        internal Button SbtnMODE3, SbtnPreset3, SbtnSStop3, SbtnLOAD3, SbtnLimit3, SbtnShort3, SbtnDYN3, SbtnDYNsetting3, SbtnOPP3, SbtnRange3, SbtnLEVEL3, SbtnOCP3, SbtnConfig3, SbtnSetDualMeas3, SbtnIncrement3, SbtnDIM3, SbtnDIMSETTING3, SbtnDecrement3;
        internal Button SbtnMODE4, SbtnPreset4, SbtnSStop4, SbtnLOAD4, SbtnLimit4, SbtnShort4, SbtnDYN4, SbtnDYNsetting4, SbtnOPP4, SbtnRange4, SbtnLEVEL4, SbtnOCP4, SbtnConfig4, SbtnSetDualMeas4, SbtnIncrement4, SbtnDIM4, SbtnDIMSETTING4, SbtnDecrement4;
        /// <summary>
        /// Sled* LEDs mirror the Fill and Visibility of the main-frame led* of the same name
        /// without the S.
        /// </summary>
        internal Ellipse SledDYN1, SledRng1, SledLVL1, SledDYN2, SledRng2, SledLVL2, SledDYN3, SledRng3, SledLVL3, SledDYN4, SledRng4, SledLVL4;
        internal TextBlock StxtBlkDualMeas1, StxtBlkDualMeas2, StxtBlkDualMeas3, StxtBlkDualMeas4;
        /// <summary>
        /// A RadioButton is not a Button, so these twins get only the Visibility binding, and
        /// IsChecked is not shared with rBtnChanA or rBtnChanB.
        /// </summary>
        internal RadioButton SrBtnChanA1, SrBtnChanB1, SrBtnChanA2, SrBtnChanB2, SrBtnChanA3, SrBtnChanB3, SrBtnChanA4, SrBtnChanB4;
        /// <summary>
        /// BindTwins skips Viewboxes, so these stay collapsed independently of vBoxDIM and
        /// vBoxDIMSETTING.
        /// </summary>
        internal Viewbox SvBoxDIM1, SvBoxDIMSETTING1, SvBoxDIM2, SvBoxDIMSETTING2, SvBoxDIM3, SvBoxDIMSETTING3, SvBoxDIM4, SvBoxDIMSETTING4;
        /// <summary>
        /// Each of these becomes the command panel to the right of the module panel on a module
        /// tab; LayoutModuleTab fills it.
        /// </summary>
        internal Grid interActive1, interActive2, interActive3, interActive4;
        /// <summary>
        /// The test-file boxes get only a double-click handler, because they are created with a
        /// null keyDown.
        /// </summary>
        internal TextBox txtTestFile1, txtTestFile2, txtTestFile3, txtTestFile4;
        /// <summary>
        /// Each module tab has buttons to open a test file, run a macro, stop its loop and send one
        /// command line. The EDIT button beside them is a local, not a field.
        /// </summary>
        internal Button btnOpenTestFile1, btnCmdMacro1, btnStopLoop1, WriteReadCommands1;
        internal Button btnOpenTestFile2, btnCmdMacro2, btnStopLoop2, WriteReadCommands2;
        internal Button btnOpenTestFile3, btnCmdMacro3, btnStopLoop3, WriteReadCommands3;
        internal Button btnOpenTestFile4, btnCmdMacro4, btnStopLoop4, WriteReadCommands4;
        /// <summary>
        /// LayoutModuleTab makes these combos editable. They raise comboCmdLine_SelectionChanged
        /// and comboCmdLine_PreviewKeyDown.
        /// </summary>
        internal ComboBox comboCmdLine1, comboCmdLine2, comboCmdLine3, comboCmdLine4;
        internal TextBlock txtBlockReceive1, txtBlockReceive2, txtBlockReceive3, txtBlockReceive4;

        // bottom pane
        internal Grid BottomPane;
        /// <summary>
        /// BuildBottomPane makes txtInterface read-only with a transparent background. txtBank and
        /// txtState stay editable next to their + and - buttons.
        /// </summary>
        internal TextBox txtInterface, txtBank, txtState;
        internal Label lblBank, lblState;
        /// <summary>
        /// LOCAL and INIT have no btn prefix, and DefaultText looks them up unchanged. The STORE
        /// and CLOSE buttons are locals in BuildBottomPane, and their text is set there.
        /// </summary>
        internal Button btnBankInc, btnBankDec, btnStateInc, btnStateDec, btnLaunchAutoSeq, btnSystem, LOCAL, btnAllLOAD, INIT;
        internal RadioButton rBtnState1, rBtnState2, rBtnState3, rBtnState4, rBtnState5;
        internal RadioButton rBtnState6, rBtnState7, rBtnState8, rBtnState9, rBtnState10;

        /// <summary>
        /// Builds the window. The NameScope must come first because NameControls registers every
        /// name into it. BuildMainFrame must run before the other builders, because it creates
        /// MainTabControl and each builder appends its tab to it; the call order is therefore the
        /// tab order. BottomPane is added before MainTabControl so that the tab control, as the
        /// DockPanel's last child, fills the space the docked pane leaves. NameControls needs every
        /// field assigned, and BindTwins needs NameControls' registrations.
        /// </summary>
        public void InitializeComponent() {
            NameScope.SetNameScope(this, new NameScope());
            Resources["styleTabItemRight"] = new Style(typeof(TabItem));
            Title = "GARMENIX DC Load Gui"; Width = 1620; Height = 900; WindowStartupLocation = WindowStartupLocation.CenterScreen;
            WindowStyle = WindowStyle.None; ResizeMode = ResizeMode.NoResize;
            this.MouseLeftButtonDown += Window_MouseLeftButtonDown;

            BuildMainFrame();
            BuildLoadModules();
            BuildChassisTab();
            BuildChartTabO();
            BuildChartTabT();
            BuildMeasurementTab();
            BuildPowerSupplyTab();
            BuildModuleTabs();
            BuildBottomPane();

            DockPanel root = new DockPanel();
            DockPanel.SetDock(BottomPane, Dock.Bottom);
            root.Children.Add(BottomPane); root.Children.Add(MainTabControl);
            Content = root;
            NameControls();
            BindTwins();
        }

        // every control field gets its field name, is registered, and gets its first text and visibility
        void NameControls() {
            // This reads every non-public instance field declared on MainTab, from any of its
            // partial files; internal fields count as non-public to reflection. GetFields returns
            // fields in no guaranteed order, and nothing in this loop depends on that order.
            foreach (FieldInfo field in typeof(MainTab).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                // Fields that hold no FrameworkElement, or are still null, drop out through the
                // as-cast and the null test.
                FrameworkElement element = field.GetValue(this) as FrameworkElement;
                // Names beginning with < belong to auto-property backing fields and cannot serve
                // as element names, so they are skipped.
                if (element == null || field.Name.StartsWith("<")) continue;
                // Setting Name alone does not make the element findable. RegisterName adds it to
                // the window's NameScope, which FindName in BindTwins searches.
                element.Name = field.Name; RegisterName(field.Name, element);
                ContentControl control = element as ContentControl;
                // Only empty content is filled, so contents set during layout survive, such as
                // btnSetDualMeas's TextBlock and the tabs' panels. When DefaultText returns null,
                // the content stays null.
                if (control != null && control.Content == null) control.Content = DefaultText(field.Name);
                Ellipse led = element as Ellipse;
                // The twins' LEDs get this fill too, but BindTwins later replaces their Fill with
                // a binding to the main-frame LED.
                if (led != null) { led.Width = 12; led.Height = 12; led.Fill = ColorBrush("#c3c3c3"); }
                // This gives every TextBox a usable width even when it is empty, since the
                // horizontal Rows size their children to content.
                if (element is TextBox) element.MinWidth = 70;
                // The pattern is anchored at the start of the name. grdDisplayS1 and SgrdDisplayS1
                // match, but PsgrdDisplayS1 and SgrdModule1 do not. S?vBoxDIM also covers the
                // DIMSETTING boxes, and [ot]? covers all three chart sets.
                if (Regex.IsMatch(field.Name, "^(S?grdDisplay|grdModule|PsgrdModule|PsModule|S?vBoxDIM|[ot]?chartDisplay|[ot]?dataLogGrid|tabModule|wTabChassis|tabMeasData)")) element.Visibility = Visibility.Collapsed;
                // Hidden keeps the REM label's space in its row, so showing it later does not move
                // the other controls in that row.
                if (field.Name.Contains("lblREM")) element.Visibility = Visibility.Hidden;
            }
        }

        // the module tabs' ("S...") and the chassis tab's ("w...") labels, LEDs and buttons show what their main-frame control shows
        void BindTwins() {
            // This loop must run after NameControls, because FindName only finds names that were
            // registered.
            foreach (FieldInfo field in typeof(MainTab).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                FrameworkElement twin = field.GetValue(this) as FrameworkElement;
                // Twin names start with a capital S or a lower-case w; dropping that first
                // character gives the main-frame name, so wbtnMODE1 gives btnMODE1 and SledRng3
                // gives ledRng3. wTabChassis1 gives TabChassis1, which is not registered, so main
                // is null and the field is skipped.
                FrameworkElement main = Regex.IsMatch(field.Name, "^[Sw]") ? FindName(field.Name.Substring(1)) as FrameworkElement : null;
                // Only Labels, Ellipses, Buttons and RadioButtons are bound. TextBoxes, grids and
                // Viewboxes whose names also have a main-frame counterpart, such as SgrdModule1
                // and StxtVoltS1, stay independent.
                if (main == null || !(twin is Label || twin is Ellipse || twin is Button || twin is RadioButton)) continue;
                // The binding replaces any Visibility that NameControls set on the twin.
                // SlblREMs1, for example, now takes Hidden from lblREMs1 rather than from its own
                // local value.
                Follow(twin, main, VisibilityProperty);
                // Text written to lblModeS1 therefore shows on both SlblModeS1 and wlblModeS1.
                if (twin is Label) Follow(twin, main, Label.ContentProperty);
                if (twin is Ellipse) Follow(twin, main, Shape.FillProperty);
                // Buttons mirror only their colours. Content is not bound, so changing a
                // main-frame button's caption does not reach its twins.
                if (twin is Button) { Follow(twin, main, Control.BackgroundProperty); Follow(twin, main, Control.ForegroundProperty); }
            }
        }

        /// <summary>
        /// This binds the twin's property to the same property on main, one way from main to twin.
        /// Assigning that property on the twin replaces the binding, so shared state should be
        /// written to the main-frame control.
        /// </summary>
        static void Follow(FrameworkElement twin, FrameworkElement main, DependencyProperty property) {
            twin.SetBinding(property, new Binding { Path = new PropertyPath(property), Source = main, Mode = BindingMode.OneWay });
        }

        /// <summary>
        /// The keys are control names after DefaultText strips the prefix and the trailing module
        /// and channel suffix. VoltSetD and CurrSetD are needed because pSbtnVoltSetD1A strips only
        /// to VoltSetD. sWriteReadCommands is needed because that name has no btn to strip. lblBank
        /// and lblState match unchanged, since they contain neither btn nor digits.
        /// </summary>
        static readonly Dictionary<string, string> ControlTexts = new Dictionary<string, string> {
            { "MODE", "MODE" }, { "Preset", "PRESET" }, { "SStop", "START/STOP" }, { "LOAD", "LOAD" }, { "Limit", "LIMIT" },
            { "Short", "SHORT" }, { "DYN", "DYN" }, { "DYNsetting", "DYN SET" }, { "OPP", "OPP" }, { "Range", "RANGE" },
            { "LEVEL", "LEVEL" }, { "OCP", "OCP" }, { "Config", "CONFIG" }, { "Increment", "\u25B2" },
            { "Decrement", "\u25BC" }, { "DIM", "DIM" }, { "DIMSETTING", "DIM SET" }, { "FileOpen", "..." }, { "OpenTestFile", "OPEN FILE" },
            { "CmdMacro", "RUN MACRO" }, { "StopLoop", "STOP LOOP" }, { "WriteReadCommands", "SEND" }, { "sWriteReadCommands", "SEND" },
            { "VoltSet", "SET V" }, { "VoltSetD", "SET V" }, { "CurrSet", "SET A" }, { "CurrSetD", "SET A" },
            { "BankInc", "+" }, { "BankDec", "-" }, { "StateInc", "+" }, { "StateDec", "-" }, { "LaunchAutoSeq", "AUTO SEQ" },
            { "System", "SYSTEM" }, { "AllLOAD", "ALL LOAD" }, { "LOCAL", "LOCAL" }, { "INIT", "INIT" }, { "lblBank", "Bank" }, { "lblState", "State" }
        };

        /// <summary>
        /// This returns a control's starting caption, derived from its field name, or null for
        /// none. The ControlTexts lookup is tried first, then substring rules in a fixed order.
        /// </summary>
        static string DefaultText(string name) {
            string text;
            // The first regex removes an optional S, w, o, t, pS or s prefix together with btn,
            // and the second removes trailing digits and an optional A or B. For example,
            // SbtnDYNsetting2 becomes DYNsetting2, then DYNsetting, which maps to DYN SET. Both
            // regexes are case-sensitive, so the Btn in rBtnState is not stripped.
            if (ControlTexts.TryGetValue(Regex.Replace(Regex.Replace(name, "^(S|w|o|t|pS|s)?btn", ""), "[0-9]+[AB]?$", ""), out text)) return text;
            // This test must stay ahead of the lblMode test, because every lblModel name also
            // contains lblMode and would otherwise get CC. Only power supply model labels get a
            // caption, such as PslblModelD4 giving Module 4; the rest return null.
            if (name.Contains("lblModel")) return name.StartsWith("PslblModel") ? "Module " + name[name.Length - 1] : null;
            // This covers the main-frame mode labels and their S and w twins. For the twins,
            // BindTwins later replaces the text with a binding anyway.
            if (name.Contains("lblMode")) return "CC";
            if (name.Contains("lblPower")) return "W";
            if (name.Contains("lblREM")) return "REM";
            // rBtnState is nine characters long, so Substring(9) is the number: rBtnState7 gives 7
            // and rBtnState10 gives 10.
            if (name.StartsWith("rBtnState")) return name.Substring(9);
            // The channel letter sits just before the module digit, so rBtnChanB3 gives B and
            // SrBtnChanA2 gives A. This holds only while module numbers have one digit.
            if (name.Contains("rBtnChan")) return name.Substring(name.Length - 2, 1);
            // Log check boxes of all three chart sets and all channels end up here, because their
            // names fail the ControlTexts lookup.
            if (name.Contains("chkLogDataFile")) return "Log to file";
            // chassisModel1, lblautoSeqResult and the main-frame model labels fall through to here
            // and start empty.
            return null;
        }

        #region element factories
        /// <summary>
        /// Every button is created through this factory, so its Click handler is attached at
        /// creation. The caller assigns the field and places the button.
        /// </summary>
        static Button NewButton(RoutedEventHandler click) {
            Button button = new Button();
            button.Click += click;
            return button;
        }

        /// <summary>
        /// This adds a right-button handler on top of Click. It is used for SHORT, OPP, OCP and the
        /// increment and decrement buttons.
        /// </summary>
        static Button NewButton(RoutedEventHandler click, MouseButtonEventHandler rightButtonDown) {
            Button button = NewButton(click);
            button.MouseRightButtonDown += rightButtonDown;
            return button;
        }

        /// <summary>
        /// A null keyDown is simply not attached. doubleClick is always attached, so every caller
        /// passes a handler for it. Both are preview events, so they run before the TextBox's own
        /// key and mouse handling.
        /// </summary>
        static TextBox NewTextBox(KeyEventHandler keyDown, MouseButtonEventHandler doubleClick) {
            TextBox box = new TextBox();
            if (keyDown != null) box.PreviewKeyDown += keyDown;
            box.PreviewMouseDoubleClick += doubleClick;
            return box;
        }

        /// <summary>
        /// No GroupName is set, so radio buttons group by parent panel. The A and B buttons of one
        /// module share a Wrap and form one group, and so do the ten rBtnState buttons in the
        /// bottom pane.
        /// </summary>
        static RadioButton NewRadioButton(RoutedEventHandler click) {
            RadioButton button = new RadioButton();
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Every field CheckBox comes from NewLogCheckBox, so all of them run logDataToFile_Click.
        /// </summary>
        static CheckBox NewCheckBox(RoutedEventHandler click) {
            CheckBox box = new CheckBox();
            box.Click += click;
            return box;
        }

        /// <summary>
        /// selectionChanged is always attached. keyDown is optional and skipped when null, as it is
        /// for the colour combos.
        /// </summary>
        static ComboBox NewComboBox(SelectionChangedEventHandler selectionChanged, KeyEventHandler keyDown) {
            ComboBox box = new ComboBox();
            box.SelectionChanged += selectionChanged;
            if (keyDown != null) box.PreviewKeyDown += keyDown;
            return box;
        }

        /// <summary>
        /// HelpDock sets the header later, so callers only supply the click handler.
        /// </summary>
        static MenuItem NewMenuItem(RoutedEventHandler click) {
            MenuItem item = new MenuItem();
            item.Click += click;
            return item;
        }

        /// <summary>
        /// The three power-box factories pick the single, channel A or channel B handlers. The main
        /// frame, module tabs, chassis tab and power supply tab all use them, so one handler serves
        /// every copy.
        /// </summary>
        TextBox NewPowerSTextBox() {
            return NewTextBox(txtPowerS_PreviewKeyDown, txtPowerS_PreviewMouseDoubleClick);
        }

        TextBox NewPowerDATextBox() {
            return NewTextBox(txtPowerDA_PreviewKeyDown, txtPowerDA_PreviewMouseDoubleClick);
        }

        TextBox NewPowerDBTextBox() {
            return NewTextBox(txtPowerDB_PreviewKeyDown, txtPowerDB_PreviewMouseDoubleClick);
        }

        /// <summary>
        /// This is used for the power supply current set-points and also for every chart interval
        /// and path box.
        /// </summary>
        TextBox NewCurrSetTextBox() {
            return NewTextBox(txtCurrSet_PreviewKeyDown, txtSimPsCurrClear_PreviewMouseDoubleClick);
        }

        /// <summary>
        /// Only the power supply voltage set-points use this factory.
        /// </summary>
        TextBox NewVoltSetTextBox() {
            return NewTextBox(txtVoltSet_PreviewKeyDown, txtSimPsVoltClear_PreviewMouseDoubleClick);
        }

        CheckBox NewLogCheckBox() {
            return NewCheckBox(logDataToFile_Click);
        }

        /// <summary>
        /// Colour combos have no key handler.
        /// </summary>
        ComboBox NewChartColorComboBox() {
            return NewComboBox(ComboSelectColor_SelectionChanged, null);
        }

        /// <summary>
        /// This combo is built directly because it listens only to DropDownClosed, not to
        /// SelectionChanged.
        /// </summary>
        ComboBox NewToggleChanComboBox() {
            ComboBox box = new ComboBox();
            box.DropDownClosed += ComboToggleChan_DropDownClosed;
            return box;
        }

        /// <summary>
        /// This factory serves the module tabs' and the chassis tab's command lines. Callers then
        /// set IsEditable themselves.
        /// </summary>
        ComboBox NewCmdLineComboBox() {
            return NewComboBox(comboCmdLine_SelectionChanged, comboCmdLine_PreviewKeyDown);
        }

        /// <summary>
        /// All file-open buttons of the three chart sets come from here.
        /// </summary>
        Button NewFileOpenButton() {
            return NewButton(dataFileBrowse_Click);
        }
        #endregion element factories

        #region layout helpers
        /// <summary>
        /// This is a horizontal StackPanel whose children keep the given order. A WPF element can
        /// have only one parent, so each control may be passed to Row, Column, Wrap, Place or a
        /// Viewbox only once; a second placement throws.
        /// </summary>
        static StackPanel Row(params UIElement[] items) {
            StackPanel panel = new StackPanel(); panel.Orientation = Orientation.Horizontal;
            Fill(panel, items); return panel;
        }

        /// <summary>
        /// StackPanel is vertical by default, so Column sets no orientation.
        /// </summary>
        static StackPanel Column(params UIElement[] items) {
            StackPanel panel = new StackPanel();
            Fill(panel, items); return panel;
        }

        /// <summary>
        /// The WrapPanel lets the module button block fold into lines within the module grid's
        /// fixed width of 400.
        /// </summary>
        static WrapPanel Wrap(params UIElement[] items) {
            WrapPanel panel = new WrapPanel();
            Fill(panel, items); return panel;
        }

        /// <summary>
        /// Items are appended in order. An empty array leaves the panel empty, as with
        /// BuildMainFrame's Row() until BuildLoadModules fills it.
        /// </summary>
        static void Fill(Panel panel, params UIElement[] items) {
            foreach (UIElement item in items) panel.Children.Add(item);
        }

        /// <summary>
        /// The attached row and column are set before the item is added. Indices beyond the grid's
        /// definitions put the item in the grid's last row or column.
        /// </summary>
        static void Place(Grid parent, UIElement item, int row, int column) {
            Grid.SetRow(item, row); Grid.SetColumn(item, column); parent.Children.Add(item);
        }

        // rows *, Auto, *, Auto ...: a chart above its log grids
        static void AddChartRows(Grid grid, int count) {
            // Even indices take the free space and odd ones size to their content. With count 4
            // the rows are star, Auto, star, Auto: charts go in rows 0 and 2, and their log grids
            // in rows 1 and 3.
            for (int i = 0; i < count; i++) grid.RowDefinitions.Add(new RowDefinition { Height = i % 2 == 0 ? new GridLength(1, GridUnitType.Star) : GridLength.Auto });
        }

        // a Help menu above the tab's content
        static DockPanel HelpDock(MenuItem helpContents, MenuItem help, string helpText, MenuItem aboutGui, UIElement content) {
            // The three headers are set here, so callers only create the items with their click
            // handlers. Each tab needs its own three items, because a MenuItem can sit in only one
            // menu.
            helpContents.Header = "Help Contents"; help.Header = helpText; aboutGui.Header = "About";
            MenuItem helpMenu = new MenuItem(); helpMenu.Header = "Help";
            helpMenu.Items.Add(helpContents); helpMenu.Items.Add(help); helpMenu.Items.Add(aboutGui);
            Menu menu = new Menu(); menu.Items.Add(helpMenu);
            // The menu is added first and docked to the top. The content is added last and, as the
            // DockPanel's last child, fills the rest. BuildLoadModules relies on that content
            // being Children[1].
            DockPanel dock = new DockPanel(); DockPanel.SetDock(menu, Dock.Top);
            dock.Children.Add(menu); dock.Children.Add(content);
            return dock;
        }

        /// <summary>
        /// This reads an instance field by exact, case-sensitive name. An unknown name makes
        /// GetField return null, and GetValue then throws a NullReferenceException at startup. A
        /// field of another type, or one still null, yields null, which fails later where the value
        /// is used.
        /// </summary>
        T Field<T>(string name) where T : class {
            return typeof(MainTab).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this) as T;
        }

        /// <summary>
        /// This shorthand is for layout, where any UIElement will do.
        /// </summary>
        UIElement E(string name) { return Field<UIElement>(name); }

        // read-outs of a module: p = "" main frame, "S" module tab, "Ps" power supply tab
        void LayoutDisplay(string p, int n) {
            // With p = "S" and n = 2 this reads SgrdDisplayS2 and SgrdDisplayD2. Every name
            // composed below must exist as a field for the prefix given.
            UniformGrid displayS = Field<UniformGrid>(p + "grdDisplayS" + n), displayD = Field<UniformGrid>(p + "grdDisplayD" + n);
            // One column stacks the single-channel values. Two columns pair channel A on the left
            // with channel B on the right.
            displayS.Columns = 1; displayD.Columns = 2;
            Fill(displayS, E(p + "lblModelS" + n), E(p + "txtVoltS" + n), E(p + "txtCurrS" + n), Row(E(p + "txtPowerS" + n), E(p + "lblPowerS" + n)));
            // The blank Label fills the second cell of the first row, so the model label sits
            // alone and the values line up as A and B pairs. The rows read model and blank, voltA
            // and voltB, currA and currB, then powerA and powerB.
            Fill(displayD, E(p + "lblModelD" + n), new Label(), E(p + "txtVoltD" + n + "A"), E(p + "txtVoltD" + n + "B"), E(p + "txtCurrD" + n + "A"), E(p + "txtCurrD" + n + "B"),
                 Row(E(p + "txtPowerD" + n + "A"), E(p + "lblPowerD" + n + "A")), Row(E(p + "txtPowerD" + n + "B"), E(p + "lblPowerD" + n + "B")));
            // Power supply displays stop here. No Ps mode or REM labels are declared, so
            // continuing would throw inside Field.
            if (p == "Ps") return;
            // The single display gains a fifth row with mode and REM, and the dual display a fifth
            // row pair, one per channel.
            displayS.Children.Add(Row(E(p + "lblModeS" + n), E(p + "lblREMs" + n)));
            Fill(displayD, Row(E(p + "lblModeD" + n + "A"), E(p + "lblREMd" + n + "A")), Row(E(p + "lblModeD" + n + "B"), E(p + "lblREMd" + n + "B")));
        }

        // a load module's panel: p = "" main frame, "S" module tab
        void LayoutModule(string p, int n) {
            LayoutDisplay(p, n);
            // The TextBlock becomes the button's Content, so NameControls, which fills only null
            // content, keeps DUAL MEAS.
            TextBlock dualMeas = Field<TextBlock>(p + "txtBlkDualMeas" + n); dualMeas.Text = "DUAL MEAS";
            Field<Button>(p + "btnSetDualMeas" + n).Content = dualMeas;
            // Setting the Viewbox's Child parents the DIM buttons there, so they must not be
            // placed anywhere else.
            Field<Viewbox>(p + "vBoxDIM" + n).Child = E(p + "btnDIM" + n); Field<Viewbox>(p + "vBoxDIMSETTING" + n).Child = E(p + "btnDIMSETTING" + n);
            // The fixed width of 400 makes the Wrap fold the buttons into lines.
            Grid module = Field<Grid>(p + "grdModule" + n); module.Width = 400;
            // Wrap order is the on-screen order. The LEDs sit in a Row to the right of DYN, RANGE
            // and LEVEL.
            module.Children.Add(Column(E(p + "grdDisplayS" + n), E(p + "grdDisplayD" + n),
                Wrap(E(p + "btnMODE" + n), E(p + "btnPreset" + n), E(p + "btnSStop" + n), E(p + "btnLOAD" + n), E(p + "btnLimit" + n), E(p + "btnShort" + n),
                     Row(E(p + "btnDYN" + n), E(p + "ledDYN" + n)), E(p + "btnDYNsetting" + n), E(p + "btnOPP" + n), Row(E(p + "btnRange" + n), E(p + "ledRng" + n)),
                     Row(E(p + "btnLEVEL" + n), E(p + "ledLVL" + n)), E(p + "btnOCP" + n), E(p + "btnConfig" + n), E(p + "btnSetDualMeas" + n),
                     E(p + "rBtnChanA" + n), E(p + "rBtnChanB" + n), E(p + "btnIncrement" + n), E(p + "btnDecrement" + n), E(p + "vBoxDIM" + n), E(p + "vBoxDIMSETTING" + n))));
        }

        // a chart and its log grids (p = "", "o", "t") as direct children of the tab's grid
        void LayoutChart(string p, int n, Grid parent, int row, int column) {
            // One method serves all three chart tabs: p selects the field set and n the module.
            Grid chart = Field<Grid>(p + "chartDisplay" + n);
            ChartPlotter plotter = Field<ChartPlotter>(p + "plotter" + n);
            chart.Children.Add(plotter);
            // The date-time axis becomes the plotter's horizontal axis.
            plotter.HorizontalAxis = Field<HorizontalDateTimeAxis>(p + "dateAxis" + n);
            Field<Header>(p + "headerTitle" + n).Content = "Module " + n; Field<HorizontalAxisTitle>(p + "hAxisContent" + n).Content = "Time";
            Field<VerticalAxisTitle>(p + "voltageLegend" + n).Content = "Voltage (V)"; Field<VerticalAxisTitle>(p + "currentLegend" + n).Content = "Current (A)";
            Field<VerticalAxisTitle>(p + "powerLegend" + n).Content = "Power (W)";
            // The titles and legends join the plotter's children after their texts are set. They
            // can be added to only one plotter, once.
            foreach (string part in new[] { "headerTitle", "voltageLegend", "currentLegend", "powerLegend", "hAxisContent" }) plotter.Children.Add(E(p + part + n));
            // Callers that pass the same cell for several modules stack those charts in that cell.
            Place(parent, chart, row, column);
            // The keys are the single channel n and the dual channels nA and nB; for n = 2 they
            // are 2, 2A and 2B.
            foreach (string key in new[] { n.ToString(), n + "A", n + "B" }) {
                // A one-character key means the single channel, such as dataLogGridS2, and a
                // two-character key a dual channel, such as dataLogGridD2A. This length test holds
                // only while n is a single digit.
                Grid log = Field<Grid>(p + "dataLogGrid" + (key.Length == 1 ? "S" : "D") + key);
                StackPanel line = Row(E(p + "chkLogDataFile" + key), E(p + "txtInterval" + key), E(p + "comboChartColor" + key), E(p + "txtPathFileName" + key), E(p + "btnFileOpen" + key));
                // Only the dual channels get the toggle-channel combo, appended at the end of the
                // log row.
                if (key.Length == 2) line.Children.Add(E(p + "comboToggleChan" + key));
                log.Children.Add(line);
                // All three log grids go into the same cell below the chart and overlap;
                // Visibility decides which one is seen.
                Place(parent, log, row + 1, column);
            }
        }

        /// <summary>
        /// This lays out module n's tab from its S twins and command controls, then appends the tab
        /// to MainTabControl. Every field of module n and moduleHelp n must be assigned before the
        /// call.
        /// </summary>
        void LayoutModuleTab(int n, TabItem tab, MenuItem helpContents, MenuItem aboutGui, Button notepad) {
            LayoutModule("S", n);
            // notepad is not a field, so it gets its name and caption here. NameControls never
            // sees it, and its name is not registered in the window's NameScope.
            notepad.Name = "notepad" + n; notepad.Content = "EDIT";
            // The combo is made editable so a command can be typed as well as picked.
            Field<ComboBox>("comboCmdLine" + n).IsEditable = true;
            Field<Grid>("interActive" + n).Children.Add(Column(Row(E("txtTestFile" + n), E("btnOpenTestFile" + n), notepad), Row(E("btnCmdMacro" + n), E("btnStopLoop" + n)),
                Row(E("comboCmdLine" + n), E("WriteReadCommands" + n)), E("txtBlockReceive" + n)));
            // The module panel sits on the left and the command panel on the right. The moduleHelp
            // field for module n becomes the middle Help entry.
            tab.Content = HelpDock(helpContents, Field<MenuItem>("moduleHelp" + n), "Module Help", aboutGui, Row(E("SgrdModule" + n), E("interActive" + n)));
            MainTabControl.Items.Add(tab);
        }
        #endregion layout helpers

        /// <summary>
        /// This must run first: it creates MainTabControl, which every later builder appends to,
        /// and the main frame tab whose empty content Row BuildLoadModules fills.
        /// </summary>
        void BuildMainFrame() {
            MainTabControl = new TabControl();
            // Selection changes among all tabs go through this one handler.
            MainTabControl.SelectionChanged += MainTabControl_SelectionChanged;
            tabMainFrame = new TabItem();
            MenuItem helpContents = NewMenuItem(HelpContents_Click);
            MenuItem mainFrameHelp = NewMenuItem(MainFrameHelp_Click);
            MenuItem aboutGui = NewMenuItem(AboutGui_Click);
            tabMainFrame.Header = "Main Frame";
            MainTabControl.Items.Add(tabMainFrame);
            // Row() is an empty horizontal StackPanel. It becomes DockPanel child 1, which
            // BuildLoadModules casts and fills.
            tabMainFrame.Content = HelpDock(helpContents, mainFrameHelp, "Main Frame Help", aboutGui, Row());
        }

        /// <summary>
        /// This creates the main-frame controls for modules 1 to 4 and their handlers, then lays
        /// them out on the main frame tab. Modules 2 to 4 repeat module 1 with only the digit
        /// changed, and the layout finds controls only through that naming.
        /// </summary>
        void BuildLoadModules() {
            // module 1
            grdModule1 = new Grid(); grdDisplayS1 = new UniformGrid(); lblModelS1 = new Label();
            // Only the power boxes come from factories with handlers; the volt and current boxes
            // are plain display boxes.
            txtVoltS1 = new TextBox(); txtCurrS1 = new TextBox(); txtPowerS1 = NewPowerSTextBox();
            lblPowerS1 = new Label(); lblModeS1 = new Label(); lblREMs1 = new Label();
            grdDisplayD1 = new UniformGrid(); lblModelD1 = new Label();
            txtVoltD1A = new TextBox(); txtVoltD1B = new TextBox(); txtCurrD1A = new TextBox(); txtCurrD1B = new TextBox();
            txtPowerD1A = NewPowerDATextBox(); lblPowerD1A = new Label();
            txtPowerD1B = NewPowerDBTextBox(); lblPowerD1B = new Label();
            lblModeD1A = new Label(); lblREMd1A = new Label(); lblModeD1B = new Label(); lblREMd1B = new Label();
            btnMODE1 = NewButton(btnMODE_Click); btnPreset1 = NewButton(btnPreset_Click); btnSStop1 = NewButton(btnStartStop_Click);
            btnLOAD1 = NewButton(btnLOAD_Click); btnLimit1 = NewButton(btnLimit_Click);
            // SHORT, OPP and OCP also react to right-clicks, each with its own handler.
            btnShort1 = NewButton(btnShort_Click, btnShort_MouseRightButtonDown);
            btnDYN1 = NewButton(btnDYN_Click); ledDYN1 = new Ellipse(); btnDYNsetting1 = NewButton(btnDYNsetting_Click);
            btnOPP1 = NewButton(btnOPP_Click, btnOPP_MouseRightButtonDown);
            btnRange1 = NewButton(btnRange_Click); ledRng1 = new Ellipse();
            btnLEVEL1 = NewButton(btnLEVEL_Click); ledLVL1 = new Ellipse();
            btnOCP1 = NewButton(btnOCP_Click, btnOCP_MouseRightButtonDown);
            // txtBlkDualMeas1 is only created here; LayoutModule gives it text and places it
            // inside btnSetDualMeas1.
            btnConfig1 = NewButton(btnConfig_Click); btnSetDualMeas1 = NewButton(btnSetDualMeas_Click); txtBlkDualMeas1 = new TextBlock();
            rBtnChanA1 = NewRadioButton(SelectChan_Click);
            // Increment and decrement share btnIncDec_MouseRightButtonDown for right-clicks.
            btnIncrement1 = NewButton(btnIncrement_Click, btnIncDec_MouseRightButtonDown);
            vBoxDIM1 = new Viewbox(); btnDIM1 = NewButton(btnDIM_Click);
            vBoxDIMSETTING1 = new Viewbox(); btnDIMSETTING1 = NewButton(btnDIMsettings_Click);
            rBtnChanB1 = NewRadioButton(SelectChan_Click);
            btnDecrement1 = NewButton(btnDecrement_Click, btnIncDec_MouseRightButtonDown);

            // module 2
            grdModule2 = new Grid(); grdDisplayS2 = new UniformGrid(); lblModelS2 = new Label();
            txtVoltS2 = new TextBox(); txtCurrS2 = new TextBox(); txtPowerS2 = NewPowerSTextBox();
            lblPowerS2 = new Label(); lblModeS2 = new Label(); lblREMs2 = new Label();
            grdDisplayD2 = new UniformGrid(); lblModelD2 = new Label();
            txtVoltD2A = new TextBox(); txtVoltD2B = new TextBox(); txtCurrD2A = new TextBox(); txtCurrD2B = new TextBox();
            txtPowerD2A = NewPowerDATextBox(); lblPowerD2A = new Label();
            txtPowerD2B = NewPowerDBTextBox(); lblPowerD2B = new Label();
            lblModeD2A = new Label(); lblREMd2A = new Label(); lblModeD2B = new Label(); lblREMd2B = new Label();
            btnMODE2 = NewButton(btnMODE_Click); btnPreset2 = NewButton(btnPreset_Click); btnSStop2 = NewButton(btnStartStop_Click);
            btnLOAD2 = NewButton(btnLOAD_Click); btnLimit2 = NewButton(btnLimit_Click);
            btnShort2 = NewButton(btnShort_Click, btnShort_MouseRightButtonDown);
            btnDYN2 = NewButton(btnDYN_Click); ledDYN2 = new Ellipse(); btnDYNsetting2 = NewButton(btnDYNsetting_Click);
            btnOPP2 = NewButton(btnOPP_Click, btnOPP_MouseRightButtonDown);
            btnRange2 = NewButton(btnRange_Click); ledRng2 = new Ellipse();
            btnLEVEL2 = NewButton(btnLEVEL_Click); ledLVL2 = new Ellipse();
            btnOCP2 = NewButton(btnOCP_Click, btnOCP_MouseRightButtonDown);
            btnConfig2 = NewButton(btnConfig_Click); btnSetDualMeas2 = NewButton(btnSetDualMeas_Click); txtBlkDualMeas2 = new TextBlock();
            rBtnChanA2 = NewRadioButton(SelectChan_Click);
            btnIncrement2 = NewButton(btnIncrement_Click, btnIncDec_MouseRightButtonDown);
            vBoxDIM2 = new Viewbox(); btnDIM2 = NewButton(btnDIM_Click);
            vBoxDIMSETTING2 = new Viewbox(); btnDIMSETTING2 = NewButton(btnDIMsettings_Click);
            rBtnChanB2 = NewRadioButton(SelectChan_Click);
            btnDecrement2 = NewButton(btnDecrement_Click, btnIncDec_MouseRightButtonDown);

            // module 3
            grdModule3 = new Grid(); grdDisplayS3 = new UniformGrid(); lblModelS3 = new Label();
            txtVoltS3 = new TextBox(); txtCurrS3 = new TextBox(); txtPowerS3 = NewPowerSTextBox();
            lblPowerS3 = new Label(); lblModeS3 = new Label(); lblREMs3 = new Label();
            grdDisplayD3 = new UniformGrid(); lblModelD3 = new Label();
            txtVoltD3A = new TextBox(); txtVoltD3B = new TextBox(); txtCurrD3A = new TextBox(); txtCurrD3B = new TextBox();
            txtPowerD3A = NewPowerDATextBox(); lblPowerD3A = new Label();
            txtPowerD3B = NewPowerDBTextBox(); lblPowerD3B = new Label();
            lblModeD3A = new Label(); lblREMd3A = new Label(); lblModeD3B = new Label(); lblREMd3B = new Label();
            btnMODE3 = NewButton(btnMODE_Click); btnPreset3 = NewButton(btnPreset_Click); btnSStop3 = NewButton(btnStartStop_Click);
            btnLOAD3 = NewButton(btnLOAD_Click); btnLimit3 = NewButton(btnLimit_Click);
            btnShort3 = NewButton(btnShort_Click, btnShort_MouseRightButtonDown);
            btnDYN3 = NewButton(btnDYN_Click); ledDYN3 = new Ellipse(); btnDYNsetting3 = NewButton(btnDYNsetting_Click);
            btnOPP3 = NewButton(btnOPP_Click, btnOPP_MouseRightButtonDown);
            btnRange3 = NewButton(btnRange_Click); ledRng3 = new Ellipse();
            btnLEVEL3 = NewButton(btnLEVEL_Click); ledLVL3 = new Ellipse();
            btnOCP3 = NewButton(btnOCP_Click, btnOCP_MouseRightButtonDown);
            btnConfig3 = NewButton(btnConfig_Click); btnSetDualMeas3 = NewButton(btnSetDualMeas_Click); txtBlkDualMeas3 = new TextBlock();
            rBtnChanA3 = NewRadioButton(SelectChan_Click);
            btnIncrement3 = NewButton(btnIncrement_Click, btnIncDec_MouseRightButtonDown);
            vBoxDIM3 = new Viewbox(); btnDIM3 = NewButton(btnDIM_Click);
            vBoxDIMSETTING3 = new Viewbox(); btnDIMSETTING3 = NewButton(btnDIMsettings_Click);
            rBtnChanB3 = NewRadioButton(SelectChan_Click);
            btnDecrement3 = NewButton(btnDecrement_Click, btnIncDec_MouseRightButtonDown);

            // module 4
            grdModule4 = new Grid(); grdDisplayS4 = new UniformGrid(); lblModelS4 = new Label();
            txtVoltS4 = new TextBox(); txtCurrS4 = new TextBox(); txtPowerS4 = NewPowerSTextBox();
            lblPowerS4 = new Label(); lblModeS4 = new Label(); lblREMs4 = new Label();
            grdDisplayD4 = new UniformGrid(); lblModelD4 = new Label();
            txtVoltD4A = new TextBox(); txtVoltD4B = new TextBox(); txtCurrD4A = new TextBox(); txtCurrD4B = new TextBox();
            txtPowerD4A = NewPowerDATextBox(); lblPowerD4A = new Label();
            txtPowerD4B = NewPowerDBTextBox(); lblPowerD4B = new Label();
            lblModeD4A = new Label(); lblREMd4A = new Label(); lblModeD4B = new Label(); lblREMd4B = new Label();
            btnMODE4 = NewButton(btnMODE_Click); btnPreset4 = NewButton(btnPreset_Click); btnSStop4 = NewButton(btnStartStop_Click);
            btnLOAD4 = NewButton(btnLOAD_Click); btnLimit4 = NewButton(btnLimit_Click);
            btnShort4 = NewButton(btnShort_Click, btnShort_MouseRightButtonDown);
            btnDYN4 = NewButton(btnDYN_Click); ledDYN4 = new Ellipse(); btnDYNsetting4 = NewButton(btnDYNsetting_Click);
            btnOPP4 = NewButton(btnOPP_Click, btnOPP_MouseRightButtonDown);
            btnRange4 = NewButton(btnRange_Click); ledRng4 = new Ellipse();
            btnLEVEL4 = NewButton(btnLEVEL_Click); ledLVL4 = new Ellipse();
            btnOCP4 = NewButton(btnOCP_Click, btnOCP_MouseRightButtonDown);
            btnConfig4 = NewButton(btnConfig_Click); btnSetDualMeas4 = NewButton(btnSetDualMeas_Click); txtBlkDualMeas4 = new TextBlock();
            rBtnChanA4 = NewRadioButton(SelectChan_Click);
            btnIncrement4 = NewButton(btnIncrement_Click, btnIncDec_MouseRightButtonDown);
            vBoxDIM4 = new Viewbox(); btnDIM4 = NewButton(btnDIM_Click);
            vBoxDIMSETTING4 = new Viewbox(); btnDIMSETTING4 = NewButton(btnDIMsettings_Click);
            rBtnChanB4 = NewRadioButton(SelectChan_Click);
            btnDecrement4 = NewButton(btnDecrement_Click, btnIncDec_MouseRightButtonDown);

            // p = "" resolves to the unprefixed fields just created, so this loop must follow the
            // creation of all four modules.
            for (int n = 1; n < 5; n++) LayoutModule("", n);
            // Children[1] is the Row that BuildMainFrame passed to HelpDock; both casts depend on
            // HelpDock's child order and on that Row. The modules appear left to right in number
            // order.
            Fill((Panel)((DockPanel)tabMainFrame.Content).Children[1], grdModule1, grdModule2, grdModule3, grdModule4);
        }

        /// <summary>
        /// This builds a one-module control panel from w-prefixed copies of module 1's controls,
        /// plus its own command line. BindTwins later ties the copies' labels, LEDs and buttons to
        /// module 1's main-frame controls.
        /// </summary>
        void BuildChassisTab() {
            wTabChassis1 = new TabItem();
            MenuItem helpContents = NewMenuItem(HelpContents_Click);
            // The chassis Help entry opens a help file through SelectHelpFile_Click, like the
            // module tabs' entries.
            chassisHelp1 = NewMenuItem(SelectHelpFile_Click);
            MenuItem aboutGui = NewMenuItem(AboutGui_Click);

            gridChassis1 = new Grid(); wlblModeS1 = new Label(); wtxtVoltS1 = new TextBox();
            chassisModel1 = new Label(); lblautoSeqResult = new Label();
            wtxtCurrS1 = new TextBox(); wlblREMs1 = new Label(); wtxtPowerS1 = NewPowerSTextBox();
            wbtnMODE1 = NewButton(btnMODE_Click); wbtnPreset1 = NewButton(btnPreset_Click); wbtnSStop1 = NewButton(btnStartStop_Click);
            wbtnShort1 = NewButton(btnShort_Click, btnShort_MouseRightButtonDown);
            wbtnOPP1 = NewButton(btnOPP_Click, btnOPP_MouseRightButtonDown);
            wbtnOCP1 = NewButton(btnOCP_Click, btnOCP_MouseRightButtonDown);
            wbtnLOAD1 = NewButton(btnLOAD_Click); wbtnLimit1 = NewButton(btnLimit_Click);
            wbtnDYN1 = NewButton(btnDYN_Click); wledDYN1 = new Ellipse(); wbtnDYNsetting1 = NewButton(btnDYNsetting_Click);
            wbtnIncrement1 = NewButton(btnIncrement_Click, btnIncDec_MouseRightButtonDown);
            wbtnRange1 = NewButton(btnRange_Click); wledRng1 = new Ellipse();
            wbtnLEVEL1 = NewButton(btnLEVEL_Click); wledLVL1 = new Ellipse();
            wbtnConfig1 = NewButton(btnConfig_Click);
            wbtnDecrement1 = NewButton(btnDecrement_Click, btnIncDec_MouseRightButtonDown);
            // The combo uses the same command-line handlers as the module tabs, and the send
            // button uses the same WriteReadCommands_Click.
            scomboCmdLine1 = NewCmdLineComboBox();
            sWriteReadCommands1 = NewButton(WriteReadCommands_Click);
            stxtBlockReceive1 = new TextBlock();

            // The combo is made editable so a command can be typed.
            scomboCmdLine1.IsEditable = true;
            // From top to bottom the tab shows the model label, a row of read-outs with mode and
            // REM, the button block, the command line, the reply text and the auto sequence
            // result.
            gridChassis1.Children.Add(Column(chassisModel1, Row(wtxtVoltS1, wtxtCurrS1, wtxtPowerS1, wlblModeS1, wlblREMs1),
                Wrap(wbtnMODE1, wbtnPreset1, wbtnSStop1, wbtnLOAD1, wbtnLimit1, wbtnShort1, Row(wbtnDYN1, wledDYN1), wbtnDYNsetting1, wbtnOPP1,
                     Row(wbtnRange1, wledRng1), Row(wbtnLEVEL1, wledLVL1), wbtnOCP1, wbtnConfig1, wbtnIncrement1, wbtnDecrement1),
                Row(scomboCmdLine1, sWriteReadCommands1), stxtBlockReceive1, lblautoSeqResult));
            // The Help entry's text reads Module Help, as on the module tabs.
            wTabChassis1.Content = HelpDock(helpContents, chassisHelp1, "Module Help", aboutGui, gridChassis1);
            MainTabControl.Items.Add(wTabChassis1);
        }

        /// <summary>
        /// This builds the first Measurement tab. It creates the o-prefixed chart and log controls
        /// for modules 1 to 4 and lays all of them into a two-row grid.
        /// </summary>
        void BuildChartTabO() {
            tabMeasData1 = new TabItem();

            // chart 1
            ochartDisplay1 = new Grid(); oplotter1 = new ChartPlotter(); odateAxis1 = new HorizontalDateTimeAxis(); oheaderTitle1 = new Header();
            opowerLegend1 = new VerticalAxisTitle(); ocurrentLegend1 = new VerticalAxisTitle(); ovoltageLegend1 = new VerticalAxisTitle(); ohAxisContent1 = new HorizontalAxisTitle();
            // Interval and path boxes use the current set-point factory and therefore its
            // handlers.
            odataLogGridS1 = new Grid(); ochkLogDataFile1 = NewLogCheckBox(); otxtInterval1 = NewCurrSetTextBox();
            ocomboChartColor1 = NewChartColorComboBox(); otxtPathFileName1 = NewCurrSetTextBox(); obtnFileOpen1 = NewFileOpenButton();
            odataLogGridD1A = new Grid(); ochkLogDataFile1A = NewLogCheckBox(); otxtInterval1A = NewCurrSetTextBox();
            ocomboChartColor1A = NewChartColorComboBox(); otxtPathFileName1A = NewCurrSetTextBox(); obtnFileOpen1A = NewFileOpenButton();
            // Only the dual channels have a toggle-channel combo.
            ocomboToggleChan1A = NewToggleChanComboBox();
            odataLogGridD1B = new Grid(); ochkLogDataFile1B = NewLogCheckBox(); otxtInterval1B = NewCurrSetTextBox();
            ocomboChartColor1B = NewChartColorComboBox(); otxtPathFileName1B = NewCurrSetTextBox(); obtnFileOpen1B = NewFileOpenButton();
            ocomboToggleChan1B = NewToggleChanComboBox();

            // chart 2
            ochartDisplay2 = new Grid(); oplotter2 = new ChartPlotter(); odateAxis2 = new HorizontalDateTimeAxis(); oheaderTitle2 = new Header();
            opowerLegend2 = new VerticalAxisTitle(); ocurrentLegend2 = new VerticalAxisTitle(); ovoltageLegend2 = new VerticalAxisTitle(); ohAxisContent2 = new HorizontalAxisTitle();
            odataLogGridS2 = new Grid(); ochkLogDataFile2 = NewLogCheckBox(); otxtInterval2 = NewCurrSetTextBox();
            ocomboChartColor2 = NewChartColorComboBox(); otxtPathFileName2 = NewCurrSetTextBox(); obtnFileOpen2 = NewFileOpenButton();
            odataLogGridD2A = new Grid(); ochkLogDataFile2A = NewLogCheckBox(); otxtInterval2A = NewCurrSetTextBox();
            ocomboChartColor2A = NewChartColorComboBox(); otxtPathFileName2A = NewCurrSetTextBox(); obtnFileOpen2A = NewFileOpenButton();
            ocomboToggleChan2A = NewToggleChanComboBox();
            odataLogGridD2B = new Grid(); ochkLogDataFile2B = NewLogCheckBox(); otxtInterval2B = NewCurrSetTextBox();
            ocomboChartColor2B = NewChartColorComboBox(); otxtPathFileName2B = NewCurrSetTextBox(); obtnFileOpen2B = NewFileOpenButton();
            ocomboToggleChan2B = NewToggleChanComboBox();

            // chart 3
            ochartDisplay3 = new Grid(); oplotter3 = new ChartPlotter(); odateAxis3 = new HorizontalDateTimeAxis(); oheaderTitle3 = new Header();
            opowerLegend3 = new VerticalAxisTitle(); ocurrentLegend3 = new VerticalAxisTitle(); ovoltageLegend3 = new VerticalAxisTitle(); ohAxisContent3 = new HorizontalAxisTitle();
            odataLogGridS3 = new Grid(); ochkLogDataFile3 = NewLogCheckBox(); otxtInterval3 = NewCurrSetTextBox();
            ocomboChartColor3 = NewChartColorComboBox(); otxtPathFileName3 = NewCurrSetTextBox(); obtnFileOpen3 = NewFileOpenButton();
            odataLogGridD3A = new Grid(); ochkLogDataFile3A = NewLogCheckBox(); otxtInterval3A = NewCurrSetTextBox();
            ocomboChartColor3A = NewChartColorComboBox(); otxtPathFileName3A = NewCurrSetTextBox(); obtnFileOpen3A = NewFileOpenButton();
            ocomboToggleChan3A = NewToggleChanComboBox();
            odataLogGridD3B = new Grid(); ochkLogDataFile3B = NewLogCheckBox(); otxtInterval3B = NewCurrSetTextBox();
            ocomboChartColor3B = NewChartColorComboBox(); otxtPathFileName3B = NewCurrSetTextBox(); obtnFileOpen3B = NewFileOpenButton();
            ocomboToggleChan3B = NewToggleChanComboBox();

            // chart 4
            ochartDisplay4 = new Grid(); oplotter4 = new ChartPlotter(); odateAxis4 = new HorizontalDateTimeAxis(); oheaderTitle4 = new Header();
            opowerLegend4 = new VerticalAxisTitle(); ocurrentLegend4 = new VerticalAxisTitle(); ovoltageLegend4 = new VerticalAxisTitle(); ohAxisContent4 = new HorizontalAxisTitle();
            odataLogGridS4 = new Grid(); ochkLogDataFile4 = NewLogCheckBox(); otxtInterval4 = NewCurrSetTextBox();
            ocomboChartColor4 = NewChartColorComboBox(); otxtPathFileName4 = NewCurrSetTextBox(); obtnFileOpen4 = NewFileOpenButton();
            odataLogGridD4A = new Grid(); ochkLogDataFile4A = NewLogCheckBox(); otxtInterval4A = NewCurrSetTextBox();
            ocomboChartColor4A = NewChartColorComboBox(); otxtPathFileName4A = NewCurrSetTextBox(); obtnFileOpen4A = NewFileOpenButton();
            ocomboToggleChan4A = NewToggleChanComboBox();
            odataLogGridD4B = new Grid(); ochkLogDataFile4B = NewLogCheckBox(); otxtInterval4B = NewCurrSetTextBox();
            ocomboChartColor4B = NewChartColorComboBox(); otxtPathFileName4B = NewCurrSetTextBox(); obtnFileOpen4B = NewFileOpenButton();
            ocomboToggleChan4B = NewToggleChanComboBox();

            // The grid has two rows: a star row for the charts and an Auto row for the log grids.
            Grid chartGrid = new Grid(); AddChartRows(chartGrid, 2);
            // All four charts go to row 0, column 0 and overlap, and all twelve log grids go to
            // row 1. All of them start collapsed, so Visibility alone decides what shows.
            for (int n = 1; n < 5; n++) LayoutChart("o", n, chartGrid, 0, 0);
            tabMeasData1.Header = "Measurement"; tabMeasData1.Content = chartGrid;
            MainTabControl.Items.Add(tabMeasData1);
        }

        /// <summary>
        /// This builds the second Measurement tab from the t-prefixed set. The controls match
        /// BuildChartTabO, but the row layout differs.
        /// </summary>
        void BuildChartTabT() {
            tabMeasData2 = new TabItem();

            // chart 1
            tchartDisplay1 = new Grid(); tplotter1 = new ChartPlotter(); tdateAxis1 = new HorizontalDateTimeAxis(); theaderTitle1 = new Header();
            tpowerLegend1 = new VerticalAxisTitle(); tcurrentLegend1 = new VerticalAxisTitle(); tvoltageLegend1 = new VerticalAxisTitle(); thAxisContent1 = new HorizontalAxisTitle();
            tdataLogGridS1 = new Grid(); tchkLogDataFile1 = NewLogCheckBox(); ttxtInterval1 = NewCurrSetTextBox();
            tcomboChartColor1 = NewChartColorComboBox(); ttxtPathFileName1 = NewCurrSetTextBox(); tbtnFileOpen1 = NewFileOpenButton();
            tdataLogGridD1A = new Grid(); tchkLogDataFile1A = NewLogCheckBox(); ttxtInterval1A = NewCurrSetTextBox();
            tcomboChartColor1A = NewChartColorComboBox(); ttxtPathFileName1A = NewCurrSetTextBox(); tbtnFileOpen1A = NewFileOpenButton();
            tcomboToggleChan1A = NewToggleChanComboBox();
            tdataLogGridD1B = new Grid(); tchkLogDataFile1B = NewLogCheckBox(); ttxtInterval1B = NewCurrSetTextBox();
            tcomboChartColor1B = NewChartColorComboBox(); ttxtPathFileName1B = NewCurrSetTextBox(); tbtnFileOpen1B = NewFileOpenButton();
            tcomboToggleChan1B = NewToggleChanComboBox();

            // chart 2
            tchartDisplay2 = new Grid(); tplotter2 = new ChartPlotter(); tdateAxis2 = new HorizontalDateTimeAxis(); theaderTitle2 = new Header();
            tpowerLegend2 = new VerticalAxisTitle(); tcurrentLegend2 = new VerticalAxisTitle(); tvoltageLegend2 = new VerticalAxisTitle(); thAxisContent2 = new HorizontalAxisTitle();
            tdataLogGridS2 = new Grid(); tchkLogDataFile2 = NewLogCheckBox(); ttxtInterval2 = NewCurrSetTextBox();
            tcomboChartColor2 = NewChartColorComboBox(); ttxtPathFileName2 = NewCurrSetTextBox(); tbtnFileOpen2 = NewFileOpenButton();
            tdataLogGridD2A = new Grid(); tchkLogDataFile2A = NewLogCheckBox(); ttxtInterval2A = NewCurrSetTextBox();
            tcomboChartColor2A = NewChartColorComboBox(); ttxtPathFileName2A = NewCurrSetTextBox(); tbtnFileOpen2A = NewFileOpenButton();
            tcomboToggleChan2A = NewToggleChanComboBox();
            tdataLogGridD2B = new Grid(); tchkLogDataFile2B = NewLogCheckBox(); ttxtInterval2B = NewCurrSetTextBox();
            tcomboChartColor2B = NewChartColorComboBox(); ttxtPathFileName2B = NewCurrSetTextBox(); tbtnFileOpen2B = NewFileOpenButton();
            tcomboToggleChan2B = NewToggleChanComboBox();

            // chart 3
            tchartDisplay3 = new Grid(); tplotter3 = new ChartPlotter(); tdateAxis3 = new HorizontalDateTimeAxis(); theaderTitle3 = new Header();
            tpowerLegend3 = new VerticalAxisTitle(); tcurrentLegend3 = new VerticalAxisTitle(); tvoltageLegend3 = new VerticalAxisTitle(); thAxisContent3 = new HorizontalAxisTitle();
            tdataLogGridS3 = new Grid(); tchkLogDataFile3 = NewLogCheckBox(); ttxtInterval3 = NewCurrSetTextBox();
            tcomboChartColor3 = NewChartColorComboBox(); ttxtPathFileName3 = NewCurrSetTextBox(); tbtnFileOpen3 = NewFileOpenButton();
            tdataLogGridD3A = new Grid(); tchkLogDataFile3A = NewLogCheckBox(); ttxtInterval3A = NewCurrSetTextBox();
            tcomboChartColor3A = NewChartColorComboBox(); ttxtPathFileName3A = NewCurrSetTextBox(); tbtnFileOpen3A = NewFileOpenButton();
            tcomboToggleChan3A = NewToggleChanComboBox();
            tdataLogGridD3B = new Grid(); tchkLogDataFile3B = NewLogCheckBox(); ttxtInterval3B = NewCurrSetTextBox();
            tcomboChartColor3B = NewChartColorComboBox(); ttxtPathFileName3B = NewCurrSetTextBox(); tbtnFileOpen3B = NewFileOpenButton();
            tcomboToggleChan3B = NewToggleChanComboBox();

            // chart 4
            tchartDisplay4 = new Grid(); tplotter4 = new ChartPlotter(); tdateAxis4 = new HorizontalDateTimeAxis(); theaderTitle4 = new Header();
            tpowerLegend4 = new VerticalAxisTitle(); tcurrentLegend4 = new VerticalAxisTitle(); tvoltageLegend4 = new VerticalAxisTitle(); thAxisContent4 = new HorizontalAxisTitle();
            tdataLogGridS4 = new Grid(); tchkLogDataFile4 = NewLogCheckBox(); ttxtInterval4 = NewCurrSetTextBox();
            tcomboChartColor4 = NewChartColorComboBox(); ttxtPathFileName4 = NewCurrSetTextBox(); tbtnFileOpen4 = NewFileOpenButton();
            tdataLogGridD4A = new Grid(); tchkLogDataFile4A = NewLogCheckBox(); ttxtInterval4A = NewCurrSetTextBox();
            tcomboChartColor4A = NewChartColorComboBox(); ttxtPathFileName4A = NewCurrSetTextBox(); tbtnFileOpen4A = NewFileOpenButton();
            tcomboToggleChan4A = NewToggleChanComboBox();
            tdataLogGridD4B = new Grid(); tchkLogDataFile4B = NewLogCheckBox(); ttxtInterval4B = NewCurrSetTextBox();
            tcomboChartColor4B = NewChartColorComboBox(); ttxtPathFileName4B = NewCurrSetTextBox(); tbtnFileOpen4B = NewFileOpenButton();
            tcomboToggleChan4B = NewToggleChanComboBox();

            // Four rows hold charts in rows 0 and 2 and log grids in rows 1 and 3.
            Grid chartGrid = new Grid(); AddChartRows(chartGrid, 4);
            // Chart 1 gets row 0; charts 2 to 4 share row 2 and their log grids share row 3.
            for (int n = 1; n < 5; n++) LayoutChart("t", n, chartGrid, n == 1 ? 0 : 2, 0);
            tabMeasData2.Header = "Measurement"; tabMeasData2.Content = chartGrid;
            MainTabControl.Items.Add(tabMeasData2);
        }

        /// <summary>
        /// This builds the third Measurement tab from the unprefixed chart set, two by two over two
        /// grids. The charts are created in the order 1, 3, 2, 4, but the placement below is
        /// explicit, so creation order does not affect the layout.
        /// </summary>
        void BuildMeasurementTab() {
            tabMeasData4 = new TabItem();
            measMainGrid = new Grid();
            measSecGrid = new Grid();

            // chart 1
            chartDisplay1 = new Grid(); plotter1 = new ChartPlotter(); dateAxis1 = new HorizontalDateTimeAxis(); headerTitle1 = new Header();
            powerLegend1 = new VerticalAxisTitle(); currentLegend1 = new VerticalAxisTitle(); voltageLegend1 = new VerticalAxisTitle(); hAxisContent1 = new HorizontalAxisTitle();
            dataLogGridS1 = new Grid(); chkLogDataFile1 = NewLogCheckBox(); txtInterval1 = NewCurrSetTextBox();
            comboChartColor1 = NewChartColorComboBox(); txtPathFileName1 = NewCurrSetTextBox(); btnFileOpen1 = NewFileOpenButton();
            dataLogGridD1A = new Grid(); chkLogDataFile1A = NewLogCheckBox(); txtInterval1A = NewCurrSetTextBox();
            comboChartColor1A = NewChartColorComboBox(); txtPathFileName1A = NewCurrSetTextBox(); btnFileOpen1A = NewFileOpenButton();
            comboToggleChan1A = NewToggleChanComboBox();
            dataLogGridD1B = new Grid(); chkLogDataFile1B = NewLogCheckBox(); txtInterval1B = NewCurrSetTextBox();
            comboChartColor1B = NewChartColorComboBox(); txtPathFileName1B = NewCurrSetTextBox(); btnFileOpen1B = NewFileOpenButton();
            comboToggleChan1B = NewToggleChanComboBox();

            // chart 3
            chartDisplay3 = new Grid(); plotter3 = new ChartPlotter(); dateAxis3 = new HorizontalDateTimeAxis(); headerTitle3 = new Header();
            powerLegend3 = new VerticalAxisTitle(); currentLegend3 = new VerticalAxisTitle(); voltageLegend3 = new VerticalAxisTitle(); hAxisContent3 = new HorizontalAxisTitle();
            dataLogGridS3 = new Grid(); chkLogDataFile3 = NewLogCheckBox(); txtInterval3 = NewCurrSetTextBox();
            comboChartColor3 = NewChartColorComboBox(); txtPathFileName3 = NewCurrSetTextBox(); btnFileOpen3 = NewFileOpenButton();
            dataLogGridD3A = new Grid(); chkLogDataFile3A = NewLogCheckBox(); txtInterval3A = NewCurrSetTextBox();
            comboChartColor3A = NewChartColorComboBox(); txtPathFileName3A = NewCurrSetTextBox(); btnFileOpen3A = NewFileOpenButton();
            comboToggleChan3A = NewToggleChanComboBox();
            dataLogGridD3B = new Grid(); chkLogDataFile3B = NewLogCheckBox(); txtInterval3B = NewCurrSetTextBox();
            comboChartColor3B = NewChartColorComboBox(); txtPathFileName3B = NewCurrSetTextBox(); btnFileOpen3B = NewFileOpenButton();
            comboToggleChan3B = NewToggleChanComboBox();

            // chart 2
            chartDisplay2 = new Grid(); plotter2 = new ChartPlotter(); dateAxis2 = new HorizontalDateTimeAxis(); headerTitle2 = new Header();
            powerLegend2 = new VerticalAxisTitle(); currentLegend2 = new VerticalAxisTitle(); voltageLegend2 = new VerticalAxisTitle(); hAxisContent2 = new HorizontalAxisTitle();
            dataLogGridS2 = new Grid(); chkLogDataFile2 = NewLogCheckBox(); txtInterval2 = NewCurrSetTextBox();
            comboChartColor2 = NewChartColorComboBox(); txtPathFileName2 = NewCurrSetTextBox(); btnFileOpen2 = NewFileOpenButton();
            dataLogGridD2A = new Grid(); chkLogDataFile2A = NewLogCheckBox(); txtInterval2A = NewCurrSetTextBox();
            comboChartColor2A = NewChartColorComboBox(); txtPathFileName2A = NewCurrSetTextBox(); btnFileOpen2A = NewFileOpenButton();
            comboToggleChan2A = NewToggleChanComboBox();
            dataLogGridD2B = new Grid(); chkLogDataFile2B = NewLogCheckBox(); txtInterval2B = NewCurrSetTextBox();
            comboChartColor2B = NewChartColorComboBox(); txtPathFileName2B = NewCurrSetTextBox(); btnFileOpen2B = NewFileOpenButton();
            comboToggleChan2B = NewToggleChanComboBox();

            // chart 4
            chartDisplay4 = new Grid(); plotter4 = new ChartPlotter(); dateAxis4 = new HorizontalDateTimeAxis(); headerTitle4 = new Header();
            powerLegend4 = new VerticalAxisTitle(); currentLegend4 = new VerticalAxisTitle(); voltageLegend4 = new VerticalAxisTitle(); hAxisContent4 = new HorizontalAxisTitle();
            dataLogGridS4 = new Grid(); chkLogDataFile4 = NewLogCheckBox(); txtInterval4 = NewCurrSetTextBox();
            comboChartColor4 = NewChartColorComboBox(); txtPathFileName4 = NewCurrSetTextBox(); btnFileOpen4 = NewFileOpenButton();
            dataLogGridD4A = new Grid(); chkLogDataFile4A = NewLogCheckBox(); txtInterval4A = NewCurrSetTextBox();
            comboChartColor4A = NewChartColorComboBox(); txtPathFileName4A = NewCurrSetTextBox(); btnFileOpen4A = NewFileOpenButton();
            comboToggleChan4A = NewToggleChanComboBox();
            dataLogGridD4B = new Grid(); chkLogDataFile4B = NewLogCheckBox(); txtInterval4B = NewCurrSetTextBox();
            comboChartColor4B = NewChartColorComboBox(); txtPathFileName4B = NewCurrSetTextBox(); btnFileOpen4B = NewFileOpenButton();
            comboToggleChan4B = NewToggleChanComboBox();

            // Both grids get star, Auto, star, Auto rows; only the main grid gets two columns.
            AddChartRows(measMainGrid, 4); AddChartRows(measSecGrid, 4);
            measMainGrid.ColumnDefinitions.Add(new ColumnDefinition()); measMainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            // In the main grid's left column, chart 1 sits on top and chart 3 below, each with its
            // log grids in the row that follows.
            LayoutChart("", 1, measMainGrid, 0, 0); LayoutChart("", 3, measMainGrid, 2, 0);
            // Charts 2 and 4 go into the nested grid in the same rows, which puts them in the
            // right column.
            LayoutChart("", 2, measSecGrid, 0, 0); LayoutChart("", 4, measSecGrid, 2, 0);
            // A RowSpan of 4 lets the nested grid fill the whole right column of measMainGrid.
            Grid.SetRowSpan(measSecGrid, 4); Place(measMainGrid, measSecGrid, 0, 1);
            tabMeasData4.Header = "Measurement"; tabMeasData4.Content = measMainGrid;
            MainTabControl.Items.Add(tabMeasData4);
        }

        /// <summary>
        /// This builds the power supply tab. Each module gets a read-out display and three
        /// set-point rows, for the single channel and for channels A and B, and the modules stand
        /// as four columns.
        /// </summary>
        void BuildPowerSupplyTab() {
            dcPowerSupply = new TabItem();

            // module 1
            PsgrdModule1 = new Grid(); PsgrdDisplayS1 = new UniformGrid(); PslblModelS1 = new Label();
            PstxtVoltS1 = new TextBox(); PstxtCurrS1 = new TextBox(); PstxtPowerS1 = NewPowerSTextBox(); PslblPowerS1 = new Label();
            PsgrdDisplayD1 = new UniformGrid(); PslblModelD1 = new Label();
            PstxtVoltD1A = new TextBox(); PstxtVoltD1B = new TextBox(); PstxtCurrD1A = new TextBox(); PstxtCurrD1B = new TextBox();
            PstxtPowerD1A = NewPowerDATextBox(); PslblPowerD1A = new Label();
            PstxtPowerD1B = NewPowerDBTextBox(); PslblPowerD1B = new Label();
            // PsModuleS1 holds the single-channel set-point row; PsModuleD1A and PsModuleD1B hold
            // the dual-channel rows.
            PsModuleS1 = new Grid();
            // Each set-point box sits next to its SET button. All voltage SET buttons share
            // pSbtnVoltSet_Click and all current ones pSbtnCurrSet_Click.
            pStxtVoltS1 = NewVoltSetTextBox(); pSbtnVoltSet1 = NewButton(pSbtnVoltSet_Click);
            pStxtCurrS1 = NewCurrSetTextBox(); pSbtnCurrSet1 = NewButton(pSbtnCurrSet_Click);
            PsModuleD1A = new Grid();
            pStxtVoltD1A = NewVoltSetTextBox(); pSbtnVoltSetD1A = NewButton(pSbtnVoltSet_Click);
            pStxtCurrD1A = NewCurrSetTextBox(); pSbtnCurrSetD1A = NewButton(pSbtnCurrSet_Click);
            PsModuleD1B = new Grid();
            pStxtVoltD1B = NewVoltSetTextBox(); pSbtnVoltSetD1B = NewButton(pSbtnVoltSet_Click);
            pStxtCurrD1B = NewCurrSetTextBox(); pSbtnCurrSetD1B = NewButton(pSbtnCurrSet_Click);

            // module 2
            PsgrdModule2 = new Grid(); PsgrdDisplayS2 = new UniformGrid(); PslblModelS2 = new Label();
            PstxtVoltS2 = new TextBox(); PstxtCurrS2 = new TextBox(); PstxtPowerS2 = NewPowerSTextBox(); PslblPowerS2 = new Label();
            PsgrdDisplayD2 = new UniformGrid(); PslblModelD2 = new Label();
            PstxtVoltD2A = new TextBox(); PstxtVoltD2B = new TextBox(); PstxtCurrD2A = new TextBox(); PstxtCurrD2B = new TextBox();
            PstxtPowerD2A = NewPowerDATextBox(); PslblPowerD2A = new Label();
            PstxtPowerD2B = NewPowerDBTextBox(); PslblPowerD2B = new Label();
            PsModuleS2 = new Grid();
            pStxtVoltS2 = NewVoltSetTextBox(); pSbtnVoltSet2 = NewButton(pSbtnVoltSet_Click);
            pStxtCurrS2 = NewCurrSetTextBox(); pSbtnCurrSet2 = NewButton(pSbtnCurrSet_Click);
            PsModuleD2A = new Grid();
            pStxtVoltD2A = NewVoltSetTextBox(); pSbtnVoltSetD2A = NewButton(pSbtnVoltSet_Click);
            pStxtCurrD2A = NewCurrSetTextBox(); pSbtnCurrSetD2A = NewButton(pSbtnCurrSet_Click);
            PsModuleD2B = new Grid();
            pStxtVoltD2B = NewVoltSetTextBox(); pSbtnVoltSetD2B = NewButton(pSbtnVoltSet_Click);
            pStxtCurrD2B = NewCurrSetTextBox(); pSbtnCurrSetD2B = NewButton(pSbtnCurrSet_Click);

            // module 3
            PsgrdModule3 = new Grid(); PsgrdDisplayS3 = new UniformGrid(); PslblModelS3 = new Label();
            PstxtVoltS3 = new TextBox(); PstxtCurrS3 = new TextBox(); PstxtPowerS3 = NewPowerSTextBox(); PslblPowerS3 = new Label();
            PsgrdDisplayD3 = new UniformGrid(); PslblModelD3 = new Label();
            PstxtVoltD3A = new TextBox(); PstxtVoltD3B = new TextBox(); PstxtCurrD3A = new TextBox(); PstxtCurrD3B = new TextBox();
            PstxtPowerD3A = NewPowerDATextBox(); PslblPowerD3A = new Label();
            PstxtPowerD3B = NewPowerDBTextBox(); PslblPowerD3B = new Label();
            PsModuleS3 = new Grid();
            pStxtVoltS3 = NewVoltSetTextBox(); pSbtnVoltSet3 = NewButton(pSbtnVoltSet_Click);
            pStxtCurrS3 = NewCurrSetTextBox(); pSbtnCurrSet3 = NewButton(pSbtnCurrSet_Click);
            PsModuleD3A = new Grid();
            pStxtVoltD3A = NewVoltSetTextBox(); pSbtnVoltSetD3A = NewButton(pSbtnVoltSet_Click);
            pStxtCurrD3A = NewCurrSetTextBox(); pSbtnCurrSetD3A = NewButton(pSbtnCurrSet_Click);
            PsModuleD3B = new Grid();
            pStxtVoltD3B = NewVoltSetTextBox(); pSbtnVoltSetD3B = NewButton(pSbtnVoltSet_Click);
            pStxtCurrD3B = NewCurrSetTextBox(); pSbtnCurrSetD3B = NewButton(pSbtnCurrSet_Click);

            // module 4
            PsgrdModule4 = new Grid(); PsgrdDisplayS4 = new UniformGrid(); PslblModelS4 = new Label();
            PstxtVoltS4 = new TextBox(); PstxtCurrS4 = new TextBox(); PstxtPowerS4 = NewPowerSTextBox(); PslblPowerS4 = new Label();
            PsgrdDisplayD4 = new UniformGrid(); PslblModelD4 = new Label();
            PstxtVoltD4A = new TextBox(); PstxtVoltD4B = new TextBox(); PstxtCurrD4A = new TextBox(); PstxtCurrD4B = new TextBox();
            PstxtPowerD4A = NewPowerDATextBox(); PslblPowerD4A = new Label();
            PstxtPowerD4B = NewPowerDBTextBox(); PslblPowerD4B = new Label();
            PsModuleS4 = new Grid();
            pStxtVoltS4 = NewVoltSetTextBox(); pSbtnVoltSet4 = NewButton(pSbtnVoltSet_Click);
            pStxtCurrS4 = NewCurrSetTextBox(); pSbtnCurrSet4 = NewButton(pSbtnCurrSet_Click);
            PsModuleD4A = new Grid();
            pStxtVoltD4A = NewVoltSetTextBox(); pSbtnVoltSetD4A = NewButton(pSbtnVoltSet_Click);
            pStxtCurrD4A = NewCurrSetTextBox(); pSbtnCurrSetD4A = NewButton(pSbtnCurrSet_Click);
            PsModuleD4B = new Grid();
            pStxtVoltD4B = NewVoltSetTextBox(); pSbtnVoltSetD4B = NewButton(pSbtnVoltSet_Click);
            pStxtCurrD4B = NewCurrSetTextBox(); pSbtnCurrSetD4B = NewButton(pSbtnCurrSet_Click);

            // This loop runs after all four modules' fields exist and composes every name from n.
            for (int n = 1; n < 5; n++) {
                // With p = "Ps", LayoutDisplay fills only the read-outs and returns before mode
                // and REM.
                LayoutDisplay("Ps", n);
                Grid supplyS = Field<Grid>("PsModuleS" + n), supplyA = Field<Grid>("PsModuleD" + n + "A"), supplyB = Field<Grid>("PsModuleD" + n + "B");
                supplyS.Children.Add(Row(E("pStxtVoltS" + n), E("pSbtnVoltSet" + n), E("pStxtCurrS" + n), E("pSbtnCurrSet" + n)));
                supplyA.Children.Add(Row(E("pStxtVoltD" + n + "A"), E("pSbtnVoltSetD" + n + "A"), E("pStxtCurrD" + n + "A"), E("pSbtnCurrSetD" + n + "A")));
                supplyB.Children.Add(Row(E("pStxtVoltD" + n + "B"), E("pSbtnVoltSetD" + n + "B"), E("pStxtCurrD" + n + "B"), E("pSbtnCurrSetD" + n + "B")));
                // Each module column holds the single display, the dual display, then the S, A and
                // B set-point rows.
                Field<Grid>("PsgrdModule" + n).Children.Add(Column(E("PsgrdDisplayS" + n), E("PsgrdDisplayD" + n), supplyS, supplyA, supplyB));
            }
            // The four modules sit side by side. They start collapsed, so the tab appears empty
            // until other code shows them.
            dcPowerSupply.Header = "Power Supply"; dcPowerSupply.Content = Row(PsgrdModule1, PsgrdModule2, PsgrdModule3, PsgrdModule4);
            MainTabControl.Items.Add(dcPowerSupply);
        }

        /// <summary>
        /// This builds one tab per module from S-prefixed twins of the main-frame controls plus a
        /// command panel, and hands each tab to LayoutModuleTab. The tabs are appended in module
        /// order after the power supply tab.
        /// </summary>
        void BuildModuleTabs() {
            // module tab 1
            tabModule1 = new TabItem();
            // Each tab gets its own Help items, because an element can have only one parent.
            MenuItem helpContents1 = NewMenuItem(HelpContents_Click);
            moduleHelp1 = NewMenuItem(SelectHelpFile_Click);
            MenuItem aboutGui1 = NewMenuItem(AboutGui_Click);
            SgrdModule1 = new Grid(); SgrdDisplayS1 = new UniformGrid(); SlblModelS1 = new Label();
            StxtVoltS1 = new TextBox(); StxtCurrS1 = new TextBox(); StxtPowerS1 = NewPowerSTextBox();
            SlblPowerS1 = new Label(); SlblModeS1 = new Label(); SlblREMs1 = new Label();
            SgrdDisplayD1 = new UniformGrid(); SlblModelD1 = new Label();
            StxtVoltD1A = new TextBox(); StxtVoltD1B = new TextBox(); StxtCurrD1A = new TextBox(); StxtCurrD1B = new TextBox();
            StxtPowerD1A = NewPowerDATextBox(); SlblPowerD1A = new Label();
            StxtPowerD1B = NewPowerDBTextBox(); SlblPowerD1B = new Label();
            SlblModeD1A = new Label(); SlblREMd1A = new Label(); SlblModeD1B = new Label(); SlblREMd1B = new Label();
            SbtnMODE1 = NewButton(btnMODE_Click); SbtnPreset1 = NewButton(btnPreset_Click); SbtnSStop1 = NewButton(btnStartStop_Click);
            SbtnLOAD1 = NewButton(btnLOAD_Click); SbtnLimit1 = NewButton(btnLimit_Click);
            SbtnShort1 = NewButton(btnShort_Click, btnShort_MouseRightButtonDown);
            SbtnDYN1 = NewButton(btnDYN_Click); SledDYN1 = new Ellipse(); SbtnDYNsetting1 = NewButton(btnDYNsetting_Click);
            SbtnOPP1 = NewButton(btnOPP_Click, btnOPP_MouseRightButtonDown);
            SbtnRange1 = NewButton(btnRange_Click); SledRng1 = new Ellipse();
            SbtnLEVEL1 = NewButton(btnLEVEL_Click); SledLVL1 = new Ellipse();
            SbtnOCP1 = NewButton(btnOCP_Click, btnOCP_MouseRightButtonDown);
            SbtnConfig1 = NewButton(btnConfig_Click); SbtnSetDualMeas1 = NewButton(btnSetDualMeas_Click); StxtBlkDualMeas1 = new TextBlock();
            SrBtnChanA1 = NewRadioButton(SelectChan_Click);
            SbtnIncrement1 = NewButton(btnIncrement_Click, btnIncDec_MouseRightButtonDown);
            SvBoxDIM1 = new Viewbox(); SbtnDIM1 = NewButton(btnDIM_Click);
            SvBoxDIMSETTING1 = new Viewbox(); SbtnDIMSETTING1 = NewButton(btnDIMsettings_Click);
            SrBtnChanB1 = NewRadioButton(SelectChan_Click);
            SbtnDecrement1 = NewButton(btnDecrement_Click, btnIncDec_MouseRightButtonDown);
            // interActive1 holds the command panel that LayoutModuleTab fills.
            interActive1 = new Grid();
            // This box gets only a double-click handler; keyDown is null.
            txtTestFile1 = NewTextBox(null, txtSimPsCurrClear_PreviewMouseDoubleClick);
            btnOpenTestFile1 = NewButton(OpenTestFile_Click);
            // The EDIT button stays a local; LayoutModuleTab names it notepad1 and gives it its
            // caption.
            Button notepad1 = NewButton(LaunchNotepad_Click);
            btnCmdMacro1 = NewButton(RunCommandMacro_Click);
            btnStopLoop1 = NewButton(btnAbortLoop_Click);
            comboCmdLine1 = NewCmdLineComboBox();
            WriteReadCommands1 = NewButton(WriteReadCommands_Click);
            txtBlockReceive1 = new TextBlock();
            // Every module 1 field must be assigned before this call, because LayoutModuleTab
            // reads them by composed name.
            LayoutModuleTab(1, tabModule1, helpContents1, aboutGui1, notepad1);

            // module tab 2
            tabModule2 = new TabItem();
            MenuItem helpContents2 = NewMenuItem(HelpContents_Click);
            moduleHelp2 = NewMenuItem(SelectHelpFile_Click);
            MenuItem aboutGui2 = NewMenuItem(AboutGui_Click);
            SgrdModule2 = new Grid(); SgrdDisplayS2 = new UniformGrid(); SlblModelS2 = new Label();
            StxtVoltS2 = new TextBox(); StxtCurrS2 = new TextBox(); StxtPowerS2 = NewPowerSTextBox();
            SlblPowerS2 = new Label(); SlblModeS2 = new Label(); SlblREMs2 = new Label();
            SgrdDisplayD2 = new UniformGrid(); SlblModelD2 = new Label();
            StxtVoltD2A = new TextBox(); StxtVoltD2B = new TextBox(); StxtCurrD2A = new TextBox(); StxtCurrD2B = new TextBox();
            StxtPowerD2A = NewPowerDATextBox(); SlblPowerD2A = new Label();
            StxtPowerD2B = NewPowerDBTextBox(); SlblPowerD2B = new Label();
            SlblModeD2A = new Label(); SlblREMd2A = new Label(); SlblModeD2B = new Label(); SlblREMd2B = new Label();
            SbtnMODE2 = NewButton(btnMODE_Click); SbtnPreset2 = NewButton(btnPreset_Click); SbtnSStop2 = NewButton(btnStartStop_Click);
            SbtnLOAD2 = NewButton(btnLOAD_Click); SbtnLimit2 = NewButton(btnLimit_Click);
            SbtnShort2 = NewButton(btnShort_Click, btnShort_MouseRightButtonDown);
            SbtnDYN2 = NewButton(btnDYN_Click); SledDYN2 = new Ellipse(); SbtnDYNsetting2 = NewButton(btnDYNsetting_Click);
            SbtnOPP2 = NewButton(btnOPP_Click, btnOPP_MouseRightButtonDown);
            SbtnRange2 = NewButton(btnRange_Click); SledRng2 = new Ellipse();
            SbtnLEVEL2 = NewButton(btnLEVEL_Click); SledLVL2 = new Ellipse();
            SbtnOCP2 = NewButton(btnOCP_Click, btnOCP_MouseRightButtonDown);
            SbtnConfig2 = NewButton(btnConfig_Click); SbtnSetDualMeas2 = NewButton(btnSetDualMeas_Click); StxtBlkDualMeas2 = new TextBlock();
            SrBtnChanA2 = NewRadioButton(SelectChan_Click);
            SbtnIncrement2 = NewButton(btnIncrement_Click, btnIncDec_MouseRightButtonDown);
            SvBoxDIM2 = new Viewbox(); SbtnDIM2 = NewButton(btnDIM_Click);
            SvBoxDIMSETTING2 = new Viewbox(); SbtnDIMSETTING2 = NewButton(btnDIMsettings_Click);
            SrBtnChanB2 = NewRadioButton(SelectChan_Click);
            SbtnDecrement2 = NewButton(btnDecrement_Click, btnIncDec_MouseRightButtonDown);
            interActive2 = new Grid();
            txtTestFile2 = NewTextBox(null, txtSimPsCurrClear_PreviewMouseDoubleClick);
            btnOpenTestFile2 = NewButton(OpenTestFile_Click);
            Button notepad2 = NewButton(LaunchNotepad_Click);
            btnCmdMacro2 = NewButton(RunCommandMacro_Click);
            btnStopLoop2 = NewButton(btnAbortLoop_Click);
            comboCmdLine2 = NewCmdLineComboBox();
            WriteReadCommands2 = NewButton(WriteReadCommands_Click);
            txtBlockReceive2 = new TextBlock();
            // Module 2's fields, including moduleHelp2, are all assigned by this point, as
            // LayoutModuleTab requires.
            LayoutModuleTab(2, tabModule2, helpContents2, aboutGui2, notepad2);

            // module tab 3
            tabModule3 = new TabItem();
            MenuItem helpContents3 = NewMenuItem(HelpContents_Click);
            moduleHelp3 = NewMenuItem(SelectHelpFile_Click);
            MenuItem aboutGui3 = NewMenuItem(AboutGui_Click);
            SgrdModule3 = new Grid(); SgrdDisplayS3 = new UniformGrid(); SlblModelS3 = new Label();
            StxtVoltS3 = new TextBox(); StxtCurrS3 = new TextBox(); StxtPowerS3 = NewPowerSTextBox();
            SlblPowerS3 = new Label(); SlblModeS3 = new Label(); SlblREMs3 = new Label();
            SgrdDisplayD3 = new UniformGrid(); SlblModelD3 = new Label();
            StxtVoltD3A = new TextBox(); StxtVoltD3B = new TextBox(); StxtCurrD3A = new TextBox(); StxtCurrD3B = new TextBox();
            StxtPowerD3A = NewPowerDATextBox(); SlblPowerD3A = new Label();
            StxtPowerD3B = NewPowerDBTextBox(); SlblPowerD3B = new Label();
            SlblModeD3A = new Label(); SlblREMd3A = new Label(); SlblModeD3B = new Label(); SlblREMd3B = new Label();
            SbtnMODE3 = NewButton(btnMODE_Click); SbtnPreset3 = NewButton(btnPreset_Click); SbtnSStop3 = NewButton(btnStartStop_Click);
            SbtnLOAD3 = NewButton(btnLOAD_Click); SbtnLimit3 = NewButton(btnLimit_Click);
            SbtnShort3 = NewButton(btnShort_Click, btnShort_MouseRightButtonDown);
            SbtnDYN3 = NewButton(btnDYN_Click); SledDYN3 = new Ellipse(); SbtnDYNsetting3 = NewButton(btnDYNsetting_Click);
            SbtnOPP3 = NewButton(btnOPP_Click, btnOPP_MouseRightButtonDown);
            SbtnRange3 = NewButton(btnRange_Click); SledRng3 = new Ellipse();
            SbtnLEVEL3 = NewButton(btnLEVEL_Click); SledLVL3 = new Ellipse();
            SbtnOCP3 = NewButton(btnOCP_Click, btnOCP_MouseRightButtonDown);
            SbtnConfig3 = NewButton(btnConfig_Click); SbtnSetDualMeas3 = NewButton(btnSetDualMeas_Click); StxtBlkDualMeas3 = new TextBlock();
            SrBtnChanA3 = NewRadioButton(SelectChan_Click);
            SbtnIncrement3 = NewButton(btnIncrement_Click, btnIncDec_MouseRightButtonDown);
            SvBoxDIM3 = new Viewbox(); SbtnDIM3 = NewButton(btnDIM_Click);
            SvBoxDIMSETTING3 = new Viewbox(); SbtnDIMSETTING3 = NewButton(btnDIMsettings_Click);
            SrBtnChanB3 = NewRadioButton(SelectChan_Click);
            SbtnDecrement3 = NewButton(btnDecrement_Click, btnIncDec_MouseRightButtonDown);
            interActive3 = new Grid();
            txtTestFile3 = NewTextBox(null, txtSimPsCurrClear_PreviewMouseDoubleClick);
            btnOpenTestFile3 = NewButton(OpenTestFile_Click);
            Button notepad3 = NewButton(LaunchNotepad_Click);
            btnCmdMacro3 = NewButton(RunCommandMacro_Click);
            btnStopLoop3 = NewButton(btnAbortLoop_Click);
            comboCmdLine3 = NewCmdLineComboBox();
            WriteReadCommands3 = NewButton(WriteReadCommands_Click);
            txtBlockReceive3 = new TextBlock();
            LayoutModuleTab(3, tabModule3, helpContents3, aboutGui3, notepad3);

            // module tab 4
            tabModule4 = new TabItem();
            MenuItem helpContents4 = NewMenuItem(HelpContents_Click);
            moduleHelp4 = NewMenuItem(SelectHelpFile_Click);
            MenuItem aboutGui4 = NewMenuItem(AboutGui_Click);
            SgrdModule4 = new Grid(); SgrdDisplayS4 = new UniformGrid(); SlblModelS4 = new Label();
            StxtVoltS4 = new TextBox(); StxtCurrS4 = new TextBox(); StxtPowerS4 = NewPowerSTextBox();
            SlblPowerS4 = new Label(); SlblModeS4 = new Label(); SlblREMs4 = new Label();
            SgrdDisplayD4 = new UniformGrid(); SlblModelD4 = new Label();
            StxtVoltD4A = new TextBox(); StxtVoltD4B = new TextBox(); StxtCurrD4A = new TextBox(); StxtCurrD4B = new TextBox();
            StxtPowerD4A = NewPowerDATextBox(); SlblPowerD4A = new Label();
            StxtPowerD4B = NewPowerDBTextBox(); SlblPowerD4B = new Label();
            SlblModeD4A = new Label(); SlblREMd4A = new Label(); SlblModeD4B = new Label(); SlblREMd4B = new Label();
            SbtnMODE4 = NewButton(btnMODE_Click); SbtnPreset4 = NewButton(btnPreset_Click); SbtnSStop4 = NewButton(btnStartStop_Click);
            SbtnLOAD4 = NewButton(btnLOAD_Click); SbtnLimit4 = NewButton(btnLimit_Click);
            SbtnShort4 = NewButton(btnShort_Click, btnShort_MouseRightButtonDown);
            SbtnDYN4 = NewButton(btnDYN_Click); SledDYN4 = new Ellipse(); SbtnDYNsetting4 = NewButton(btnDYNsetting_Click);
            SbtnOPP4 = NewButton(btnOPP_Click, btnOPP_MouseRightButtonDown);
            SbtnRange4 = NewButton(btnRange_Click); SledRng4 = new Ellipse();
            SbtnLEVEL4 = NewButton(btnLEVEL_Click); SledLVL4 = new Ellipse();
            SbtnOCP4 = NewButton(btnOCP_Click, btnOCP_MouseRightButtonDown);
            SbtnConfig4 = NewButton(btnConfig_Click); SbtnSetDualMeas4 = NewButton(btnSetDualMeas_Click); StxtBlkDualMeas4 = new TextBlock();
            SrBtnChanA4 = NewRadioButton(SelectChan_Click);
            SbtnIncrement4 = NewButton(btnIncrement_Click, btnIncDec_MouseRightButtonDown);
            SvBoxDIM4 = new Viewbox(); SbtnDIM4 = NewButton(btnDIM_Click);
            SvBoxDIMSETTING4 = new Viewbox(); SbtnDIMSETTING4 = NewButton(btnDIMsettings_Click);
            SrBtnChanB4 = NewRadioButton(SelectChan_Click);
            SbtnDecrement4 = NewButton(btnDecrement_Click, btnIncDec_MouseRightButtonDown);
            interActive4 = new Grid();
            txtTestFile4 = NewTextBox(null, txtSimPsCurrClear_PreviewMouseDoubleClick);
            btnOpenTestFile4 = NewButton(OpenTestFile_Click);
            Button notepad4 = NewButton(LaunchNotepad_Click);
            btnCmdMacro4 = NewButton(RunCommandMacro_Click);
            btnStopLoop4 = NewButton(btnAbortLoop_Click);
            comboCmdLine4 = NewCmdLineComboBox();
            WriteReadCommands4 = NewButton(WriteReadCommands_Click);
            txtBlockReceive4 = new TextBlock();
            LayoutModuleTab(4, tabModule4, helpContents4, aboutGui4, notepad4);
        }

        /// <summary>
        /// This builds the strip docked at the bottom of the window. It holds the interface
        /// read-out, the bank and state counters with their + and - buttons, ten state radio
        /// buttons and the system buttons, ending with CLOSE.
        /// </summary>
        void BuildBottomPane() {
            BottomPane = new Grid();
            txtInterface = new TextBox();
            lblBank = new Label(); txtBank = new TextBox();
            lblState = new Label(); txtState = new TextBox();
            btnBankInc = NewButton(btnBankInc_Click);
            btnBankDec = NewButton(btnBankDec_Click);
            btnStateInc = NewButton(btnStateInc_Click);
            btnStateDec = NewButton(btnStateDec_Click);
            btnLaunchAutoSeq = NewButton(LaunchAutoSeq_Click);
            // All ten state buttons go into one Wrap, so they form one radio group and share
            // rBtnState_Click.
            rBtnState1 = NewRadioButton(rBtnState_Click); rBtnState2 = NewRadioButton(rBtnState_Click);
            rBtnState3 = NewRadioButton(rBtnState_Click); rBtnState4 = NewRadioButton(rBtnState_Click);
            rBtnState5 = NewRadioButton(rBtnState_Click); rBtnState6 = NewRadioButton(rBtnState_Click);
            rBtnState7 = NewRadioButton(rBtnState_Click); rBtnState8 = NewRadioButton(rBtnState_Click);
            rBtnState9 = NewRadioButton(rBtnState_Click); rBtnState10 = NewRadioButton(rBtnState_Click);
            btnSystem = NewButton(btnSystem_Click);
            LOCAL = NewButton(LOCAL_Click);
            // STORE is a local, so NameControls never sees it and its caption is set here.
            Button storeBankState = NewButton(btnStoreBankState_Click);
            btnAllLOAD = NewButton(btnAllLOAD_Click);
            INIT = NewButton(INIT_Click);

            storeBankState.Content = "STORE";
            // CLOSE also handles PreviewKeyDown, so a key pressed while it has focus reaches
            // btn_closeWindow_PreviewKeyDown before the button's own key handling.
            Button closeWindow = NewButton(btn_closeWindow_Click); closeWindow.Content = "CLOSE";
            closeWindow.PreviewKeyDown += btn_closeWindow_PreviewKeyDown;
            // The transparent background lets the pane's colour show through the read-out.
            txtInterface.IsReadOnly = true; txtInterface.Background = Brushes.Transparent;
            BottomPane.Background = ColorBrush("#2f2f6d");
            // TextElement.Foreground is inherited, so text inside the pane shows white unless a
            // control sets its own foreground.
            TextElement.SetForeground(BottomPane, Brushes.White);
            // Wrap order is the on-screen order, and the Wrap moves controls to a new line when
            // the pane is too narrow for them.
            BottomPane.Children.Add(Wrap(txtInterface, lblBank, txtBank, btnBankInc, btnBankDec, lblState, txtState, btnStateInc, btnStateDec,
                rBtnState1, rBtnState2, rBtnState3, rBtnState4, rBtnState5, rBtnState6, rBtnState7, rBtnState8, rBtnState9, rBtnState10,
                storeBankState, btnLaunchAutoSeq, btnSystem, LOCAL, btnAllLOAD, INIT, closeWindow));
        }
    }
}
