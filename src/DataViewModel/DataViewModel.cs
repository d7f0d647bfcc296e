/*
 * Holds time-stamped voltage, current and power samples, each in its own RingArray-based
 * collection sized to 1024 points, so every quantity keeps a bounded history. Each point type
 * pairs one measured value with the DateTime of its sample.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.Research.DynamicDataDisplay.Common;

namespace WelsaLix.DataViewModel
{
    /// <summary>
    /// Represents points-collection that keeps points of array 
    /// within 1024 elements. 
    /// </summary>
    public class VoltagePointCollection : RingArray<VoltagePoint>
    {
        /// <summary>
        /// Capacity handed to the RingArray base constructor; the current and power collections use
        /// the same value.
        /// </summary>
        private const int TOTAL_POINTS = 1024;

        public VoltagePointCollection()
            : base(TOTAL_POINTS)
        {
        }
    }

    public class VoltagePoint
    {        
        public DateTime Date { get; set; }

        public double Voltage { get; set; }

        /// <summary>
        /// Arguments are the value first and then the timestamp; CurrentPoint and PowerPoint take
        /// theirs in the same order.
        /// </summary>
        public VoltagePoint(double voltage, DateTime date)
        {
            Date = date;
            Voltage = voltage;
        }
    }

    public class CurrentPointCollection : RingArray<CurrentPoint>
    {
        private const int TOTAL_POINTS = 1024;

        public CurrentPointCollection()
            : base(TOTAL_POINTS)
        {
        }
    }

    public class CurrentPoint
    {
        public DateTime Date { get; set; }

        public double Current { get; set; }

        public CurrentPoint(double current, DateTime date)
        {
            Date = date;
            Current = current;
        }
    }

    public class PowerPointCollection : RingArray<PowerPoint>
    {
        private const int TOTAL_POINTS = 1024;

        public PowerPointCollection()
            : base(TOTAL_POINTS)
        {
        }
    }

    public class PowerPoint
    {
        public DateTime Date { get; set; }

        public double Power { get; set; }

        public PowerPoint(double power, DateTime date)
        {
            Date = date;
            Power = power;
        }
    }
}
