using System.IO;
using PdfSharp.Fonts;

namespace ExportAs
{
    /// <summary>
    /// PDFsharp finds no system fonts on macOS or Linux by itself: every face is DejaVu Sans.
    /// </summary>
    public class FontResolver : IFontResolver
    {
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            return new FontResolverInfo("DejaVuSans");
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");
        }
    }
}
