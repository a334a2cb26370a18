using System;
using System.Drawing;
using System.Drawing.Imaging;


namespace ralmeVio.Web
{
    /// <summary>
    /// Scales photos down to fit a maximum box.
    /// </summary>
    public class ResizeImageUtils
    {
        public static System.Drawing.Image ResizeImage(int MaxWidth, int MaxHeight, System.Drawing.Image stream)
        {
            System.Drawing.Image imgOutput = FixedSize(stream, MaxWidth, MaxHeight);
            return imgOutput;
        }

        private static System.Drawing.Image FixedSize(System.Drawing.Image imgPhoto, int Width, int Height)
        {
            int sourceWidth = imgPhoto.Width;
            int sourceHeight = imgPhoto.Height;
            int destX = 0;
            int destY = 0;
            float nPercentW = 0;
            float nPercentH = 0;

            // If both sides already fit, the original image is returned as it is, not a copy. A side of
            // 0 is not set, and any length fits it.
            if ((Width == 0 || sourceWidth <= Width) && (Height == 0 || sourceHeight <= Height))
                return imgPhoto;
            else
            {

                // The side needing the smaller scale factor is fixed to the box, so the other side
                // also fits. Resizing 2000x1500 into 800x600 scales by 0.4, giving 800x600.
                if (Height == 0 || (Width != 0 && (float)Width / (float)sourceWidth <= (float)Height / (float)sourceHeight))
                {
                    destX = Width;
                    nPercentW = ((float)Width / (float)sourceWidth);
                    destY = Convert.ToInt32(sourceHeight * nPercentW);
                }
                else
                {
                    destY = Height;
                    nPercentH = ((float)Height / (float)sourceHeight);
                    destX = Convert.ToInt32(sourceWidth * nPercentH);
                }
            }

            // A 24-bit RGB bitmap has no alpha channel, so transparency is dropped. The source DPI
            // is kept; where the decoder reports none (Mono's libgdiplus gives 0 for a JPEG whose
            // header has only an aspect ratio), it is 96, as GDI+ reports.
            Bitmap newImage = new Bitmap(destX, destY, PixelFormat.Format24bppRgb);
            newImage.SetResolution(imgPhoto.HorizontalResolution > 0 ? imgPhoto.HorizontalResolution : 96, imgPhoto.VerticalResolution > 0 ? imgPhoto.VerticalResolution : 96);


            Graphics grPhoto = Graphics.FromImage(newImage);
            grPhoto.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            grPhoto.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            grPhoto.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            grPhoto.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            grPhoto.DrawImage(imgPhoto,
                new Rectangle(0, 0, destX, destY));

            return newImage;
        }
    }
}
