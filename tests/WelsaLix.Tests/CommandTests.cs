using System.Globalization;
using System.Threading;
using CommClass;
using Xunit;

namespace WelsaLix.Tests
{
    public class CommandTests
    {
        // a value typed with a decimal comma reaches the instrument with a point
        [Fact]
        public void CommaNumberIsSentWithAPoint()
        {
            CultureInfo previous = Thread.CurrentThread.CurrentCulture;
            // Under de-DE the comma is the decimal separator, so the point must come from the
            // conversion.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("12.5", new procCommands().ConvertCommaToDecimal("12,5"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previous;
            }
        }
    }
}
