/*
 * Turns WPF visuals into PNG bytes. ElementToBytes copies the element's look through a VisualBrush
 * into a fresh DrawingVisual and renders that into a bitmap. ConvertToBytes then encodes any
 * bitmap source as a single PNG frame.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Zenrozo.EWS.Client.Common.Helpers
{
    public static class BitmapHelper
    {
        /// <summary>The element as laid out, drawn from its own origin at 96 dpi, as PNG bytes; no element gives a
        /// blank picture. Runs on the UI thread.</summary>
        public static byte[] ElementToBytes(FrameworkElement element)
        {
            if (element == null)
                return ConvertToBytes(BitmapSource.Create(1, 1, 96, 96, PixelFormats.Pbgra32, null, new byte[4], 4));
            // ActualWidth and ActualHeight are cut to whole pixels, so the element must be laid
            // out at least one pixel wide and high.
            var area = new Rect(0, 0, (int)element.ActualWidth, (int)element.ActualHeight);
            var visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
                dc.DrawRectangle(new VisualBrush(element) { Viewbox = area, ViewboxUnits = BrushMappingMode.Absolute }, null, area);
            var bitmap = new RenderTargetBitmap((int)area.Width, (int)area.Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return ConvertToBytes(bitmap);
        }

        public static byte[] ConvertToBytes(BitmapSource bitmap)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }
    }
}
