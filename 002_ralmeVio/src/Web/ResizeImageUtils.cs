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

            // If either side already fits, the original image is returned as it is, not a copy.
            if (sourceWidth <= Width)
                return imgPhoto;
            else if (sourceHeight <= Height)
                return imgPhoto;
            else
            {

                // A wide box fixes the width, and a tall or square one fixes the height. Resizing
                // 2000x1500 into 800x600 scales by 0.4, giving 800x600.
                if (Width > Height)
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
