// Stands in for iTextSharp.text.pdf.BaseFont (iTextSharp's API as called is not served by any registry): the PDF
// standard fonts, with approximate glyph widths for laying out text.
using System;

namespace iTextSharp.text.pdf
{
    /// <summary>
    /// One of the PDF standard fonts (Times, Helvetica, Courier), in the Windows (cp1252) encoding.
    /// </summary>
    public class BaseFont
    {
        public const string TIMES_ROMAN = "Times-Roman";
        public const string HELVETICA = "Helvetica";
        public const string COURIER = "Courier";
        public const string CP1252 = "Cp1252";

        private BaseFont(string name, string boldName)
        {
            Name = name;
            BoldName = boldName;
        }

        /// <summary>
        /// The standard font's name, as the PDF names it.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The name of its bold face.
        /// </summary>
        public string BoldName { get; private set; }

        /// <summary>
        /// The standard font of that name; these fonts are never embedded, and cp1252 is the only encoding.
        /// </summary>
        public static BaseFont CreateFont(string name, string encoding, bool embedded)
        {
            switch (name)
            {
                case TIMES_ROMAN:
                    return new BaseFont(TIMES_ROMAN, "Times-Bold");
                case HELVETICA:
                    return new BaseFont(HELVETICA, "Helvetica-Bold");
                case COURIER:
                    return new BaseFont(COURIER, "Courier-Bold");
                default:
                    throw new DocumentException("Font '" + name + "' is not a standard font.");
            }
        }

        /// <summary>
        /// Width of the text in points at the size, from average widths per kind of character (a little wide, so
        /// laid-out text stays inside its box).
        /// </summary>
        internal static float WidthOf(string fontName, string text, float size)
        {
            float units = 0;
            bool bold = fontName.EndsWith("-Bold", StringComparison.Ordinal);
            foreach (char c in text)
            {
                if (fontName.StartsWith(COURIER, StringComparison.Ordinal))
                    units += 600;
                else if (c == ' ')
                    units += 278;
                else if ("il.,:;'!|".IndexOf(c) >= 0)
                    units += 300;
                else if ("mwMW@%".IndexOf(c) >= 0)
                    units += 950;
                else if (char.IsUpper(c))
                    units += 722;
                else if (char.IsDigit(c))
                    units += 556;
                else
                    units += 556;
            }
            return units * (bold ? 1.06f : 1f) * size / 1000f;
        }
    }
}
