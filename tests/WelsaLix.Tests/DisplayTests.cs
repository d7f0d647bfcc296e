/*
 * Checks that displayMethods.GetModeUnit gives the unit shown for each load mode, with an empty
 * mode giving an empty unit.
 */
using DisplayClass;
using Xunit;

namespace WelsaLix.Tests
{
    public class DisplayTests
    {
        [Theory]
        [InlineData("CC", "A")]
        [InlineData("CR", "Ω")]
        [InlineData("CV", "V")]
        [InlineData("CP", "W")]
        [InlineData("LED", "W")]
        [InlineData("", "")]
        public void ModeUnitFollowsTheMode(string mode, string unit)
        {
            Assert.Equal(unit, new displayMethods().GetModeUnit(mode));
        }
    }
}
