// Stands in for iTextSharp.text.Rectangle (iTextSharp's API as called is not served by any registry).
namespace iTextSharp.text
{
    /// <summary>
    /// A page size in points (1/72 inch).
    /// </summary>
    public class Rectangle
    {
        public Rectangle(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; private set; }

        public float Height { get; private set; }

        /// <summary>
        /// The same size turned on its side (landscape for a portrait size).
        /// </summary>
        public Rectangle Rotate()
        {
            return new Rectangle(Height, Width);
        }
    }
}
