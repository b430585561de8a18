// Stand-in for OxyPlot.Wpf: the plot view draws its model at its own size through
// OxyPlot.SkiaSharp, again when the model or the size changes.
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using OxyPlot;
using OxyPlot.SkiaSharp;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public class PlotView : Control
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            nameof(Model), typeof(PlotModel), typeof(PlotView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public PlotModel Model { get => (PlotModel)GetValue(ModelProperty); set => SetValue(ModelProperty, value); }

        /// <summary>
        /// Draws a static bitmap only on a new Model or size; OxyPlot.Wpf also redraws on
        /// InvalidatePlot and handles pan and zoom.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            int width = (int)ActualWidth, height = (int)ActualHeight;
            if (Model == null || width == 0 || height == 0) return;
            using (var stream = new MemoryStream())
            {
                new PngExporter { Width = width, Height = height, UseTextShaping = false }.Export(Model, stream);
                stream.Position = 0;
                drawingContext.DrawImage(BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad), new Rect(0, 0, width, height));
            }
        }
    }
}
