using System.Drawing;

namespace Calvitro.Drawing
{
    /// <summary>
    /// Font description; Size is in points, as with System.Drawing.Font.
    /// </summary>
    public class DFont
    {
        public DFont(string familyName, float size, FontStyle style)
        {
            FamilyName = familyName;
            Size = size;
            Style = style;
        }

        public string FamilyName { get; private set; }

        public float Size { get; private set; }

        public FontStyle Style { get; private set; }
    }
}
