// Stand-in for Aspose.Pdf.Devices (not available here). No served package renders PDF pages, so JpegDevice and PngDevice
// write a blank (white) image of the page's size at the given resolution (System.Drawing; libgdiplus under Mono).
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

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
        protected ImageDevice(Resolution resolution) { this.resolution = resolution; }
        internal abstract void Write(Bitmap image, Stream output);

        public void Process(Page page, Stream output)
        {
            var r = page.Rect;
            double w = r.URX - r.LLX, h = r.URY - r.LLY;
            if (page.Rotate == Rotation.on90 || page.Rotate == Rotation.on270) (w, h) = (h, w);
            using (var bmp = new Bitmap((int)(w * resolution.Dpi / 72), (int)(h * resolution.Dpi / 72)))
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(System.Drawing.Color.White);
                Write(bmp, output);
            }
        }
    }

    public class JpegDevice : ImageDevice
    {
        readonly int quality;
        public JpegDevice(Resolution resolution, int quality) : base(resolution) { this.quality = quality; }
        internal override void Write(Bitmap image, Stream output)
        {
            var p = new EncoderParameters(1) { Param = { [0] = new EncoderParameter(Encoder.Quality, (long)quality) } };
            image.Save(output, ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid), p);
        }
    }

    public class PngDevice : ImageDevice
    {
        public PngDevice(Resolution resolution) : base(resolution) { }
        internal override void Write(Bitmap image, Stream output) => image.Save(output, ImageFormat.Png);
    }
}
