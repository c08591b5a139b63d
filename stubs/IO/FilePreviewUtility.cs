// Replaces Seagull.IO.FilePreviewUtility (working replacement): a preview of a local file, made for
// the image files the framework can read.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Seagull.IO
{
    public static class FilePreviewUtility
    {
        private const int PreviewSize = 128;

        /// <summary>
        /// A PNG thumbnail, at most 128 pixels on its longer side, of an image file; null for any
        /// other file.
        /// </summary>
        public static byte[] GetPreviewFromFile(string localFile)
        {
            try
            {
                using (Image image = Image.FromFile(localFile))
                {
                    double scale = Math.Min(1.0, (double)PreviewSize / Math.Max(image.Width, image.Height));
                    using (Image thumbnail = new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale))))
                    using (MemoryStream stream = new MemoryStream())
                    {
                        thumbnail.Save(stream, ImageFormat.Png);
                        return stream.ToArray();
                    }
                }
            }
            catch (Exception)
            {
                // Not an image the framework reads.
                return null;
            }
        }
    }
}
