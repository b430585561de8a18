/*
 * A ListBox subclass that adds nothing, and a fixed-size bar that paints GlobalConfig's depth
 * colours as stacked bands and labels the bar with the work area's depth limits.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Zenrozo.EWS.Client.Common;

namespace Zenrozo.Controls
{
    public class myListBox : ListBox { }

    /// <summary>The depth colour scale of GlobalConfig.eventDepthColor, ZMax at the top and ZMin at the bottom, with both values written beside it.</summary>
    public class ColorMapBar : FrameworkElement
    {
        public ColorMapBar()
        {
            Width = 80;
            Height = 300;
        }

        protected override void OnRender(DrawingContext dc)
        {
            var colors = GlobalConfig.eventDepthColor;
            var area = GlobalConfig.ProjectConfig.WorkArea;
            // Bands share the height evenly: with the default 300 px and 10 colours, each band is
            // 30 px high, in a strip 20 px wide.
            double barWidth = 20, step = ActualHeight / colors.Length;
            for (int i = 0; i < colors.Length; i++)
                dc.DrawRectangle(new SolidColorBrush(colors[i]), null, new Rect(0, ActualHeight - (i + 1) * step, barWidth, step + 0.5));
            var typeface = new Typeface("Arial");
            double dpi = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            FormattedText Label(double z) => new FormattedText(z.ToString("0", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, 12, Brushes.Black, dpi);
            dc.DrawText(Label(area.ZMax), new Point(barWidth + 4, 0));
            // The label sits 16 px above the bottom edge, about one line of 12-px text, so it
            // stays inside the element.
            dc.DrawText(Label(area.ZMin), new Point(barWidth + 4, ActualHeight - 16));
        }
    }
}
