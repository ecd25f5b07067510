// Stand-in for Aspose.Pdf.Devices (not available here): JpegDevice and PngDevice render a page as shown (turned by its
// rotation) at the given resolution with PDFtoImage (PDFium and SkiaSharp), and encode the image with SkiaSharp.
using System.IO;
using SkiaSharp;

namespace Aspose.Pdf.Devices
{
    public class Resolution
    {
        internal readonly int Dpi;
        public Resolution(int dpi) { Dpi = dpi; }
    }

    public abstract class ImageDevice
    {
        readonly Resolution resolution;
        readonly SKEncodedImageFormat format;
        readonly int quality;
        protected ImageDevice(Resolution resolution, SKEncodedImageFormat format, int quality) { this.resolution = resolution; this.format = format; this.quality = quality; }

        public void Process(Page page, Stream output)
        {
            using (var image = page.Render(resolution.Dpi)) image.Encode(output, format, quality);
        }
    }

    public class JpegDevice : ImageDevice
    {
        public JpegDevice(Resolution resolution, int quality) : base(resolution, SKEncodedImageFormat.Jpeg, quality) { }
    }

    public class PngDevice : ImageDevice
    {
        public PngDevice(Resolution resolution) : base(resolution, SKEncodedImageFormat.Png, 100) { }
    }
}
