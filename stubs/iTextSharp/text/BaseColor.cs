// Stands in for iTextSharp.text.BaseColor (iTextSharp's API as called is not served by any registry).
namespace iTextSharp.text
{
    /// <summary>
    /// An RGB colour.
    /// </summary>
    public class BaseColor
    {
        public static readonly BaseColor BLACK = new BaseColor(0, 0, 0);
        public static readonly BaseColor WHITE = new BaseColor(255, 255, 255);
        public static readonly BaseColor GRAY = new BaseColor(128, 128, 128);

        public BaseColor(int red, int green, int blue)
        {
            R = red;
            G = green;
            B = blue;
        }

        public int R { get; private set; }

        public int G { get; private set; }

        public int B { get; private set; }
    }
}
