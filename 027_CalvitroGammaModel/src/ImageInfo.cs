using System.Drawing;

namespace Calvitro.Gamma
{
    /// <summary>
    /// An image of an OTDR trace together with its file name and remark.
    /// </summary>
    public class ImageInfo
    {
        public ImageInfo(Image image, string fileName)
        {
            Image = image;
            FileName = fileName;
        }

        public Image Image { get; set; }

        public string FileName { get; set; }

        public string Bemerkung { get; set; }
    }
}
