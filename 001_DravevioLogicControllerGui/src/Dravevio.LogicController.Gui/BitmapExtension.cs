/*
 * Turns a System.Drawing bitmap into a frozen WPF image by encoding it as PNG into memory and
 * decoding it back.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Dravevio.LogicController.Gui
{
    public static class BitmapExtension
    {
        /// <summary>
        /// The bitmap of a resource as an image WPF draws
        /// </summary>
        public static ImageSource ToBitmapSource(this System.Drawing.Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad makes EndInit read the whole stream, so the image outlives the stream's
                // disposal; freezing then makes it read-only and usable from any thread.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
