/*
 * Checks that a value saved with registryCall.SaveSetting is read back by GetSetting, and that a
 * key never saved returns the given default.
 */
using RegClass;
using Xunit;

namespace WelsaLix.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedSettingIsReadBackAndMissingKeyGivesDefault()
        {
            registryCall.SaveSetting("WelsaLixTests", "sModelStr1", "44M01");

            Assert.Equal("44M01", registryCall.GetSetting("WelsaLixTests", "sModelStr1", "none"));
            Assert.Equal("none", registryCall.GetSetting("WelsaLixTests", "NoSuchKey", "none"));
        }
    }
}
