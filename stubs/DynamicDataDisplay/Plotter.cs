// Stand-in for DynamicDataDisplay's plotter, titles and line graph (Microsoft Research's chart library,
// not served by any package registry). A plain stand-in for the renderer: the controls draw nothing,
// the plotter only keeps its axis and titles, the line graph only keeps what it is given. Only the members that WelsaLix calls are here.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class Plotter2D : Control
    {
    }

    // keeps its axis and its titles; it draws nothing
    public class ChartPlotter : Plotter2D
    {
        private readonly Collection<UIElement> children = new Collection<UIElement>();

        public Control HorizontalAxis { get; set; }

        public Collection<UIElement> Children
        {
            get { return children; }
        }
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
        /// <summary>
        /// Unlike DynamicDataDisplay, which adds the new graph to the plotter's Children, this stub
        /// only returns it.
        /// </summary>
        public static LineGraph AddLineGraph(this Plotter2D plotter, IPointDataSource pointSource, Color lineColor, double lineThickness, string description)
        {
            return new LineGraph(pointSource, new Pen(new SolidColorBrush(lineColor), lineThickness), description);
        }
    }
}
