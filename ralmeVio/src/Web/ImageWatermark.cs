/*
 * Draws semi-transparent text along an image's top-left to bottom-right diagonal on a copy of the
 * image. The constructor stores the text, the font settings and a color carrying the given alpha.
 * Apply measures the text at shrinking font sizes until its rotated box fits, then draws it
 * rotated about the image center. The Image overload converts to a Bitmap first.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ralmeVio.Web
{
  /// <summary>
  /// Draws a semi transparent text diagonally across an image
  /// </summary>
  public class ImageWatermark
  {
    private string waterMarkText;
    private string fontName;
    private FontStyle fontStyle;
    private Color color;
    private int maxFontSize;

    public ImageWatermark(string waterMarkText, string fontName, int maxFontSize, FontStyle fontStyle, Color color, byte alpha)
    {
      this.waterMarkText = waterMarkText;
      this.fontName = fontName;
      this.fontStyle = fontStyle;
      // The alpha argument replaces whatever alpha the passed color had.
      this.color = Color.FromArgb(alpha, color);
      this.maxFontSize = maxFontSize;
    }

    public Image Apply(Image image)
    {
      Bitmap bitmap = new Bitmap(image);
      return Apply(bitmap);
    }

    public Bitmap Apply(Bitmap bitmap)
    {
      // Drawing on a copy leaves the caller's bitmap unchanged.
      Bitmap result = new Bitmap(bitmap);
      Graphics graphics = Graphics.FromImage(result);

      // angle of the diagonal in degrees
      double ratio = (double)result.Height / (double)result.Width;
      double angle = Math.Atan(ratio) * (180 / Math.PI);
      // Example: a 400x300 image gives angle ≈ 36.87° and halfDiagonal 250. In rotated
      // coordinates, (250,0) maps back to (200,150), the image center.
      double halfDiagonal = Math.Sqrt(result.Height * result.Height + result.Width * result.Width) / 2d;

      StringFormat format = new StringFormat();
      format.Alignment = StringAlignment.Center;
      format.LineAlignment = StringAlignment.Center;

      // find the largest font whose rotated text still fits in the image
      Font font = new Font(fontName, maxFontSize, fontStyle);
      // If no size fits, the loop ends with the size-1 font.
      for (int size = maxFontSize; size > 0; size--)
      {
        font = new Font(fontName, size, fontStyle);
        SizeF textSize = graphics.MeasureString(waterMarkText, font, int.MaxValue);
        double sin = Math.Sin(angle * (Math.PI / 180));
        double cos = Math.Cos(angle * (Math.PI / 180));
        // These are the width and height of the axis-aligned box around the rotated text.
        double rotatedHeight = sin * textSize.Width + cos * textSize.Height;
        double rotatedWidth = sin * textSize.Height + cos * textSize.Width;
        if (rotatedHeight < result.Height && rotatedWidth < result.Width)
          break;
      }

      graphics.SmoothingMode = SmoothingMode.AntiAlias;
      graphics.RotateTransform((float)angle);
      graphics.DrawString(waterMarkText, font, new SolidBrush(color), new Point((int)halfDiagonal, 0), format);
      return result;
    }
  }
}
