using System;
using System.Drawing;

namespace ResizePhoto.Library
{
	/// <summary>
	/// Static helpers that rewrite a photo file in place as a JPEG at quality 80. The public
	/// file-based methods return Constants codes instead of throwing.
	/// </summary>
	public class ImageProcessing
	{
        /// <summary>
        /// Save the image to JPEG
        /// </summary>
        /// <param name="imgPath"></param>
        /// <returns>0 = success, -1 = error</returns>
        public static int SaveToJPEG(string imgPath)
        {
            int retCode = Constants.SUCCES_CODE;

            try
            {
                //Open the image
                System.Drawing.Image toSaveImage = System.Drawing.Image.FromFile(imgPath);

                // The pixels are copied into a new bitmap so the source can be disposed before
                // saving. GDI+ keeps the file from FromFile locked, so saving over the same path
                // would fail while it is open.
                Bitmap tempBitmap = new Bitmap(toSaveImage.Width, toSaveImage.Height, DrawablePixelFormat(toSaveImage));

                using (System.Drawing.Graphics graphic = System.Drawing.Graphics.FromImage(tempBitmap))
                {
                    graphic.DrawImage(toSaveImage, new System.Drawing.Rectangle(0, 0, toSaveImage.Width, toSaveImage.Height));
                    // Dispose must happen before Save below, because it releases the lock on
                    // imgPath.
                    toSaveImage.Dispose();
                    toSaveImage = null;
                }

                //Save the image
                System.Drawing.Imaging.ImageCodecInfo jpgEncoder = GetEncoderInfo("image/jpeg");
                System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
                System.Drawing.Imaging.EncoderParameters myEncoderParameters = new System.Drawing.Imaging.EncoderParameters(1);
                myEncoderParameters.Param[0] = new System.Drawing.Imaging.EncoderParameter(myEncoder, 80L);
                // This overwrites the original file. If GetEncoderInfo returns null, Save throws
                // and the caller gets ERROR_CODE.
                tempBitmap.Save(imgPath, jpgEncoder, myEncoderParameters);
                tempBitmap.Dispose();
            }
            catch { retCode = Constants.ERROR_CODE; }

            return retCode;
        }

        /// <summary>
        /// Resize an image
        /// </summary>
        /// <param name="imgPath"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns>0 = success, -1 = error</returns>
        public static int ResizeImage(string imgPath, int width, int height)
        {
            int retCode = Constants.SUCCES_CODE;

            try
            {
                //Open the image
                System.Drawing.Image originalImg = System.Drawing.Image.FromFile(imgPath);

                // Scales to exactly width x height with no aspect-ratio preservation. For example,
                // 4000x3000 to 800x800 distorts the image.
                System.Drawing.Image toSaveImage = ResizeImage(originalImg, new Size(width, height));

                // The copy uses the resized image's pixel format, which comes from the new
                // Bitmap(w, h) in the private overload, not the source file's format.
                Bitmap tempBitmap = new Bitmap(width, height, toSaveImage.PixelFormat);

                using (System.Drawing.Graphics graphic = System.Drawing.Graphics.FromImage(tempBitmap))
                {
                    graphic.DrawImage(toSaveImage, new System.Drawing.Rectangle(0, 0, toSaveImage.Width, toSaveImage.Height));
                    // Releases the file lock on imgPath before it is overwritten. The resized copy
                    // is not tied to the file.
                    originalImg.Dispose();
                    originalImg = null;
                    toSaveImage.Dispose();
                }

                //Save the image
                System.Drawing.Imaging.ImageCodecInfo jpgEncoder = GetEncoderInfo("image/jpeg");
                System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
                System.Drawing.Imaging.EncoderParameters myEncoderParameters = new System.Drawing.Imaging.EncoderParameters(1);
                myEncoderParameters.Param[0] = new System.Drawing.Imaging.EncoderParameter(myEncoder, 80L);
                tempBitmap.Save(imgPath, jpgEncoder, myEncoderParameters);
                tempBitmap.Dispose();
            }
            catch { retCode = Constants.ERROR_CODE; }

            return retCode;
        }

        /// <summary>
        /// Change the photo resolution
        /// </summary>
        /// <param name="imgPath"></param>
        /// <param name="xDpi"></param>
        /// <param name="yDpi"></param>
        /// <returns>0 = success, -1 = error</returns>
        public static int ChangeResolution(string imgPath, float xDpi, float yDpi)
        {
            int retCode = Constants.SUCCES_CODE;

            try
            {
                //Open the image
                System.Drawing.Image toSaveImage = System.Drawing.Image.FromFile(imgPath);

                Bitmap tempBitmap = new Bitmap(toSaveImage.Width, toSaveImage.Height, DrawablePixelFormat(toSaveImage));

                using (System.Drawing.Graphics graphic = System.Drawing.Graphics.FromImage(tempBitmap))
                {
                    // The resolution is set on the target before drawing. Only the DPI metadata
                    // changes; the pixel dimensions stay the same. An axis given as 0 keeps the
                    // photo's own resolution.
                    tempBitmap.SetResolution(xDpi > 0 ? xDpi : toSaveImage.HorizontalResolution, yDpi > 0 ? yDpi : toSaveImage.VerticalResolution);
                    // Drawn into the bitmap's own rectangle, so the source's DPI does not scale it.
                    graphic.DrawImage(toSaveImage, new System.Drawing.Rectangle(0, 0, toSaveImage.Width, toSaveImage.Height));
                    toSaveImage.Dispose();
                    toSaveImage = null;
                }

                //Save the image
                System.Drawing.Imaging.ImageCodecInfo jpgEncoder = GetEncoderInfo("image/jpeg");
                System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
                System.Drawing.Imaging.EncoderParameters myEncoderParameters = new System.Drawing.Imaging.EncoderParameters(1);
                myEncoderParameters.Param[0] = new System.Drawing.Imaging.EncoderParameter(myEncoder, 80L);
                tempBitmap.Save(imgPath, jpgEncoder, myEncoderParameters);
                tempBitmap.Dispose();
            }
            catch { retCode = Constants.ERROR_CODE; }

            return retCode;
        }

        /// <summary>
        /// Resize image to the new size
        /// </summary>
        /// <param name="originalImg"></param>
        /// <param name="newSize"></param>
        /// <returns></returns>
        private static System.Drawing.Image ResizeImage(System.Drawing.Image originalImg, System.Drawing.Size newSize)
        {
            // This overload does not dispose originalImg; the caller owns both images.
            Bitmap theImage = new Bitmap(newSize.Width, newSize.Height);
            Graphics graphic = Graphics.FromImage(theImage);
            //HighQualityBicubic bicubic mode for resize image
            graphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            //DrawImage  resized image
            graphic.DrawImage(originalImg, 0, 0, newSize.Width, newSize.Height);
            graphic.Dispose();
            return theImage;
        }

        /// <summary>
        /// Resize image with width
        /// </summary>
        /// <param name="toResizeImage"></param>
        /// <param name="imageWidth"></param>
        /// <returns></returns>
        public static System.Drawing.Image ResizeImageByWidth(System.Drawing.Image toResizeImage, int imageWidth)
        {
            //Calculate the new height
            float imageRatio = (float)imageWidth / toResizeImage.Width;
            // Height keeps the aspect ratio and is truncated. For example, 1000x750 at width 400
            // gives a ratio of 0.4 and a height of 300.
            int imageHeight = (int)(toResizeImage.Height * imageRatio);

            //Resize the image
            return ResizeImage(toResizeImage, new Size(imageWidth, imageHeight));
        }

        /// <summary>
        /// Pixel format of the copy that a photo is drawn into: its own, or 32 bpp for an indexed
        /// photo (an 8-bit GIF or PNG), because Graphics.FromImage cannot draw on an indexed one.
        /// </summary>
        private static System.Drawing.Imaging.PixelFormat DrawablePixelFormat(System.Drawing.Image image)
        {
            return (image.PixelFormat & System.Drawing.Imaging.PixelFormat.Indexed) != 0 ? System.Drawing.Imaging.PixelFormat.Format32bppArgb : image.PixelFormat;
        }

        /// <summary>
        /// Get encoders to change image format
        /// </summary>
        /// <param name="mimeType"></param>
        /// <returns></returns>
        private static System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            System.Drawing.Imaging.ImageCodecInfo[] encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            for (int j = 0; j < encoders.Length; ++j)
            {
                // Exact, case-sensitive comparison with the MIME type. The first matching encoder
                // wins.
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            // null when no encoder matches, which makes the later Save throw.
            return null;
        }
        
        /// <summary>
        /// Display a image resolution
        /// </summary>
        /// <param name="imgPath"></param>
        public static void DisplayImageResolution(string imgPath)
        {
            //Create the Bitmap
            Image image = Image.FromFile(imgPath);

            Console.WriteLine("Horizontal resolution = {0} dpi", image.HorizontalResolution);
            Console.WriteLine("Vertical resolution = {0} dpi", image.VerticalResolution);

            //Dispose the bytmap
            image.Dispose();
        }
    }
}
