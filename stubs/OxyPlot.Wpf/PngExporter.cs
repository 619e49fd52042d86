// Stand-in for OxyPlot.Wpf's PngExporter (the OxyPlot.Wpf package is not served here). It writes
// a PNG of the asked size, resolution and background; the plot itself is not drawn, as no
// renderer is rebuilt.
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OxyPlot.Wpf
{
    public class PngExporter
    {
        public int Width { get; set; } = 700;
        public int Height { get; set; } = 400;
        public double Resolution { get; set; } = 96;
        public OxyColor Background { get; set; } = OxyColors.White;

        public void ExportToFile(IPlotModel model, string fileName)
        {
            var pixels = new byte[Width * Height * 4];
            for (int i = 0; i < pixels.Length; i += 4)
            {
                pixels[i] = Background.B;
                pixels[i + 1] = Background.G;
                pixels[i + 2] = Background.R;
                pixels[i + 3] = Background.A;
            }
            var bitmap = BitmapSource.Create(Width, Height, Resolution, Resolution, PixelFormats.Bgra32, null, pixels, Width * 4);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = File.Create(fileName))
            {
                encoder.Save(stream);
            }
        }
    }
}
