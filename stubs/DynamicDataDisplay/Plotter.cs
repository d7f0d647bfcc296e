// Stand-in for DynamicDataDisplay's plotter, titles and line graph (Microsoft Research's chart library,
// not served by any package registry). A plain stand-in for the renderer: the controls draw nothing,
// the line graph only keeps what it is given. Only the members that WelsaLix calls are here.
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class Plotter2D : Control
    {
    }

    public class ChartPlotter : Plotter2D
    {
    }

    public class Header : ContentControl
    {
    }

    public class VerticalAxisTitle : ContentControl
    {
    }

    public class HorizontalAxisTitle : ContentControl
    {
    }

    public class LineGraph
    {
        public LineGraph(IPointDataSource dataSource, Pen linePen, string description)
        {
            DataSource = dataSource;
            LinePen = linePen;
            Description = description;
        }

        public IPointDataSource DataSource { get; private set; }

        public Pen LinePen { get; set; }

        public string Description { get; private set; }
    }

    public static class Plotter2DExtensions
    {
        public static LineGraph AddLineGraph(this Plotter2D plotter, IPointDataSource pointSource, Color lineColor, double lineThickness, string description)
        {
            return new LineGraph(pointSource, new Pen(new SolidColorBrush(lineColor), lineThickness), description);
        }
    }
}
