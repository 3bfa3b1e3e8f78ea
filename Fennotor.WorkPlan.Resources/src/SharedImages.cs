using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Fennotor.WorkPlan.Resources
{
    /// <summary>
    /// The product's shared images by path, e.g. "Languages/english". Every path gives a blank
    /// 16x16 image.
    /// </summary>
    public static class SharedImages
    {
        public static BitmapSource GetImage(string path)
        {
            return BitmapSource.Create(16, 16, 96, 96, PixelFormats.Bgra32, null, new byte[16 * 16 * 4], 16 * 4);
        }
    }
}
