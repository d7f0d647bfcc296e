// Stand-in for DynamicDataDisplay's date-time axis (Microsoft Research's chart library, not served by any
// package registry): it draws nothing, it only maps a date onto the chart's x coordinate.
using System;
using System.Windows.Controls;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public class HorizontalDateTimeAxis : Control
    {
        public double ConvertToDouble(DateTime dateTime)
        {
            return (double)dateTime.Ticks / TimeSpan.TicksPerDay;
        }
    }
}
