using System.Drawing;
using System.Windows.Forms;

namespace QuariDor.Ribbon
{
    /// <summary>
    /// Turns an image into the IPictureDisp that Office takes from a getImage callback.
    /// </summary>
    internal sealed class PictureDispConverter : AxHost
    {
        private PictureDispConverter() : base(string.Empty)
        {
        }

        /// <summary>
        /// The picture holds its own copy, so the image is disposed here.
        /// </summary>
        public static stdole.IPictureDisp ToPictureDisp(Image image)
        {
            using (image)
                return (stdole.IPictureDisp)GetIPictureDispFromPicture(image);
        }
    }
}
