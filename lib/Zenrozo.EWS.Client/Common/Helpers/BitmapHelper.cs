using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Zenrozo.EWS.Client.Common.Helpers
{
    public static class BitmapHelper
    {
        /// <summary>The element as laid out, at 96 dpi, as PNG bytes. Runs on the UI thread.</summary>
        public static byte[] ElementToBytes(FrameworkElement element)
        {
            var bitmap = new RenderTargetBitmap((int)element.ActualWidth, (int)element.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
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
