/*
 * Crops uniform near-black or near-white borders off bitmaps, and saves images as JPEG at a chosen
 * quality.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Alvotor.Utilities
{
    public static class ImageTool
    {
        /// <summary>Cuts away the near-black rows and columns around the picture.</summary>
        public static Image TrimBlackEdges(Bitmap bitmap)
        {
            // A pixel counts as border when all three channels are below 24; alpha is ignored.
            return Trim(bitmap, c => c.R < 24 && c.G < 24 && c.B < 24);
        }

        /// <summary>Cuts away the near-white rows and columns around the picture.</summary>
        public static Image TrimWhiteEdges(Bitmap bitmap)
        {
            return Trim(bitmap, c => c.R > 231 && c.G > 231 && c.B > 231);
        }

        static Image Trim(Bitmap bitmap, System.Func<Color, bool> isEdge)
        {
            int w = bitmap.Width, h = bitmap.Height;
            // Each test reads pixels one at a time through GetPixel. Columns are tested only
            // between the rows already kept.
            System.Func<int, bool> rowEdge = y => Enumerable.Range(0, w).All(x => isEdge(bitmap.GetPixel(x, y)));
            System.Func<int, int, int, bool> colEdge = (x, y0, y1) => Enumerable.Range(y0, y1 - y0 + 1).All(y => isEdge(bitmap.GetPixel(x, y)));
            int top = 0, bottom = h - 1, left = 0, right = w - 1;
            while (top <= bottom && rowEdge(top)) top++;
            // If every row is border, an uncropped copy is returned. Otherwise row top holds a
            // non-border pixel, so the bottom, left and right scans each stop before crossing it.
            if (top > bottom) return new Bitmap(bitmap);
            while (rowEdge(bottom)) bottom--;
            while (colEdge(left, top, bottom)) left++;
            while (colEdge(right, top, bottom)) right--;
            // Example: a 100x80 bitmap with a 10-pixel border on every side crops to Rectangle(10,
            // 10, 80, 60).
            return bitmap.Clone(new Rectangle(left, top, right - left + 1, bottom - top + 1), bitmap.PixelFormat);
        }

        /// <summary>Writes the image to the stream as a JPEG of the given quality (0-100).</summary>
        public static void WriteJpeg(Stream stream, Image image, long quality)
        {
            // First throws when no JPEG encoder is installed.
            ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
            using (EncoderParameters parameters = new EncoderParameters(1))
            {
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);
                image.Save(stream, codec, parameters);
            }
        }
    }
}
