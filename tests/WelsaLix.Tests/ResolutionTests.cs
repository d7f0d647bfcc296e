/*
 * Saves steps with registryCall.SaveSetting and checks that getRegResolution puts them into
 * globalVar's per-module arrays, for a single module, for each channel of a dual module and under
 * a comma culture.
 */
using System.Globalization;
using System.Threading;
using RegClass;
using Xunit;

namespace WelsaLix.Tests
{
    // getRegResolution loads the inc/dec step of the asked channel into the arrays MainTab.getResolution reads
    public class ResolutionTests
    {
        /// <summary>
        /// Each test gets fresh five-slot arrays, so modules 1 to 4 index directly and no array
        /// value carries over between tests.
        /// </summary>
        public ResolutionTests()
        {
            globalVar.iDisplayModule = new int[5];
            globalVar.iChannelSelected = new int[5];
            globalVar.dCCresolution = new double[5];
            globalVar.dCRresolution = new double[5];
            globalVar.dCVresolution = new double[5];
            globalVar.dCPresolution = new double[5];
        }

        [Fact]
        public void SingleModuleReadsItsOwnKeys()
        {
            // A value of 1 marks module 3 as single, whose section and keys carry only the module
            // number.
            globalVar.iDisplayModule[3] = 1;
            registryCall.SaveSetting("ModuleResolution3", "dCCresolution3", "0.250");
            registryCall.SaveSetting("ModuleResolution3", "dCPresolution3", "2.5");

            new registryCall().getRegResolution("3");

            Assert.Equal(0.25, globalVar.dCCresolution[3]);
            Assert.Equal(2.5, globalVar.dCPresolution[3]);
        }

        [Fact]
        public void DualModuleReadsTheSelectedChannelsKeys()
        {
            // A value of 2 marks module 2 as dual: each channel has its own section, and its keys
            // add the channel letter after the mode name.
            globalVar.iDisplayModule[2] = 2;
            registryCall.SaveSetting("ModuleResolution2A", "dCVresolutionA2A", "0.5");
            registryCall.SaveSetting("ModuleResolution2B", "dCVresolutionB2B", "0.7");

            globalVar.iChannelSelected[2] = 1;
            new registryCall().getRegResolution("2A");
            Assert.Equal(0.5, globalVar.dCVresolution[2]);

            // Both channels load into the same slot, so it holds only the last channel read.
            globalVar.iChannelSelected[2] = 2;
            new registryCall().getRegResolution("2B");
            Assert.Equal(0.7, globalVar.dCVresolution[2]);
        }

        // the steps are kept with a decimal point (as the defaults are written) whatever the user's culture
        [Fact]
        public void StepsAreReadWithADecimalPointUnderACommaCulture()
        {
            CultureInfo previous = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                globalVar.iDisplayModule[4] = 1;
                registryCall.SaveSetting("ModuleResolution4", "dCPresolution4", "2.5");

                new registryCall().getRegResolution("4");

                // dCCresolution4 is not saved here, so 0.1 is its default; 2.5 must not read as 25
                // under de-DE.
                Assert.Equal(0.1, globalVar.dCCresolution[4]);
                Assert.Equal(2.5, globalVar.dCPresolution[4]);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previous;
            }
        }
    }
}
