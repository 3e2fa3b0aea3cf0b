using System;
using System.Collections.Generic;
using System.Linq;
using Emgu.CV;
using Emgu.CV.Structure;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using Emgu.CV.CvEnum;
using Emgu.CV.Util;
using Emgu.CV.ML;
using System.Drawing;

namespace LorraRex.ConvertImage
{
    /// <summary>
    /// Converts raw single-channel colour-filter mosaic frames into System.Drawing images or 8-bit
    /// byte buffers. Every method takes width and height in pixels and expects the input array to
    /// hold at least width*height samples in row order.
    /// </summary>
    public static class ConvertBayerImageData
    {
      
        // process rgb, convert 16 bits, there is not a way to convert directly from 8- to 16-bit -- 5/20/2022 --
        private static ColorConversion IntRotationToColorConv( int iRot)
        {
          // intRotation: 0->CV_BayerRG2BGR_EA,1->CV_BayerGR2BGR_EA,2->CV_BayerBG2BGR_EA,3->CV_BayerGB2BGR_EA
          switch (iRot)
          {
            case 0:
              return ColorConversion.BayerRg2BgrEa;

            case 1:
              return ColorConversion.BayerGr2BgrEa;

            case 2:
              return ColorConversion.BayerBg2BgrEa;

            case 3:
              return ColorConversion.BayerGb2BgrEa;
            default:
              throw ( new ArgumentException("Unrecognized (int)enFrameOrientation"));
          }
        }// end of IntRotationToColorConv(iRot)

        // process grayscale, convert 16 bit, there is not a way to convert directly from 8- to 16-bit -- 5/20/2022 --
        private static ColorConversion IntRotationToGrayConv(int iRot)
        {
          // intRotation: 0->CV_BayerBG2GRAY,1->CV_BayerGB2GRAY,2->CV_BayerRG2GRAY,3->CV_BayerGR2GRAY
          switch (iRot)
          {
            case 0:
              return ColorConversion.BayerBg2Gray;

            case 1:
              return ColorConversion.BayerGb2Gray;

            case 2:
              return ColorConversion.BayerRg2Gray;

            case 3:
              return ColorConversion.BayerGr2Gray;
            default:
              throw (new ArgumentException("Unrecognized (int)enFrameOrientation"));
          }
        }// end of IntRotationToGrayConv(iRot)

        // will create 16-bit color image -- 5/20/2022 --
        public static System.Drawing.Image ConvertBayerWordsSixteenToColorImage(UInt16 width, UInt16 height, int iRot, UInt16[] words16)
        {
          // An iRot outside 0..3 throws ArgumentException here, before any Mat is allocated.
          ColorConversion convRawToColor = IntRotationToColorConv(iRot);
          using (Mat matWords16 = new Mat(height, width, DepthType.Cv16U, 1))
          { // place words16 into our Mat
            // SetTo copies the managed array into the Mat's own buffer, so words16 may change or
            // be reused once this returns.
            matWords16.SetTo(words16);

            using (Mat matRgb16Bit = new Mat(height, width, DepthType.Cv16U, 3))
            {
              // The demosaic keeps 16-bit depth. The last argument asks for three destination
              // channels.
              CvInvoke.CvtColor(matWords16, matRgb16Bit, convRawToColor, 3);
              // convert to 8 bit
              using (Mat matRgb8Bit = new Mat(height, width, DepthType.Cv8U, 3))
              {
                // Scaling by 1/16 maps 12-bit data into 8 bits, for example 4095 * 1/16 = 255.9,
                // which saturates to 255. Samples that really use all 16 bits saturate at 255 for
                // any value of 4096 and above.
                matRgb16Bit.ConvertTo(matRgb8Bit, DepthType.Cv8U, 1.0 / (1 << 4));
              
                using (Image<Rgb, byte> imageRgb = matRgb8Bit.ToImage<Rgb, byte>())
                {     // work with the Bitmap, convert from BGR to RGB
                  // The bitmap is copied so the returned image owns its pixels after imageRgb and
                  // the Mats are disposed at the end of the using blocks.
                  System.Drawing.Image imageRetVal = new System.Drawing.Bitmap(imageRgb.AsBitmap());

                  return imageRetVal;
                }
              }// end of  using (Mat matRgb8Bit = new Mat(height, width, DepthType.Cv8U, 3))....(*/
            } // end of using (Mat matRgb16Bit coded in managed c# code...

          }// end of using (Mat matWords16)....(*/

        }// end of ConvertBayerWordsSixteenToColorImage(.....)

        /// <summary>
        /// Fills grayscaleVals with a full-depth 16-bit gray frame and also returns an 8-bit colour
        /// image, both produced from a single demosaic pass.
        /// </summary>
        public unsafe static Image ConvertBayerWordsSixteenToGrayscaleSixteenWithImage(UInt16 width, UInt16 height, int iRot, UInt16[] words16, UInt16[] grayscaleVals)
        {
          ColorConversion convRawToColor = IntRotationToColorConv(iRot);
          // Pinning words16 lets the Mat wrap the caller's array without copying. The array must
          // stay pinned for as long as matWords16 is in use, which is why the Mat is created and
          // disposed inside this block.
          fixed (ushort* words16Ptr = words16)
          {
            var intPtr = (IntPtr)words16Ptr;
            // The row step is 2*width bytes because each sample is two bytes and rows have no
            // padding. For example, width 640 gives a step of 1280.
            using (Mat matWords16 = new Mat(height, width, DepthType.Cv16U, 1, intPtr, 2*width))
            {
              using (Mat matRgb16Bit = new Mat(height, width, DepthType.Cv16U, 3))
              {
                CvInvoke.CvtColor(matWords16, matRgb16Bit, convRawToColor, 0);// fourth argument 0 - to scale full range
                using (Mat matRgb8Bit = new Mat(height, width, DepthType.Cv8U, 3))
                {
                  // The 8-bit copy is only for the returned image. The grayscale below is taken
                  // from the 16-bit colour Mat, so it keeps full precision.
                  matRgb16Bit.ConvertTo(matRgb8Bit, DepthType.Cv8U, 1.0 / (1 << 4));
                  using (Mat matGrayscale16Bit = new Mat(height, width, DepthType.Cv16U, 1))
                  {
                    // For every iRot the colour table names the gray table's pattern with red and blue
                    // swapped (BayerRg2Bgr is BayerBg2Rgb), so the demosaic gives RGB order here.
                    CvInvoke.CvtColor(matRgb16Bit, matGrayscale16Bit, ColorConversion.Rgb2Gray, 0);// fourth argument 0 - to scale full range
                    // final step copy to grayvals
                    matGrayscale16Bit.CopyTo(grayscaleVals);
                    // image
                    using (Image<Rgb, byte> imageRgb = matRgb8Bit.ToImage<Rgb, byte>())
                    {     // work with the Bitmap, convert from BGR to RGB
                      System.Drawing.Image imageRetVal = new System.Drawing.Bitmap(imageRgb.AsBitmap());

                      return imageRetVal;
                    }
                  }
                }// end of  using (Mat matRgb8Bit = new Mat(height, width, DepthType.Cv8U, 3))....(*/
              } // end of using (Mat matRgb16Bit coded in managed c# code...

            }// end of using (Mat matWords16)....(*/
          } // end of fixed()

        }// end of ConvertBayerWordsSixteenToGrayscaleSixteenWithImage(.....)

        /// <summary>
        /// 8-bit mosaic input is first widened to 16 bits so it can share the 16-bit demosaic and
        /// scaling path used by the other methods.
        /// </summary>
        public static Image ConvertBayerBytesEightToColorImage(UInt16 width, UInt16 height, int iRot, byte[] bytes8)
        {
          ColorConversion convRawToColor = IntRotationToColorConv(iRot);
          using (Mat matBytes8 = new Mat(height, width, DepthType.Cv8U, 1))
          { // place bytes8 into our Mat
            matBytes8.SetTo(bytes8);
            // convert to 16 bit
            using (Mat matBytes16 = new Mat(height, width, DepthType.Cv16U, 1))
            {
              // Multiplying by 16 undoes the later division by 16, so an input of 200 becomes 3200
              // and comes back out as 200.
              matBytes8.ConvertTo(matBytes16, DepthType.Cv16U, 1 << 4);

              using (Mat matRgb16Bit = new Mat(height, width, DepthType.Cv16U, 3))
              {
                CvInvoke.CvtColor(matBytes16, matRgb16Bit, convRawToColor, 3);
                // convert to 8 bit
                using (Mat matRgb8Bit = new Mat(height, width, DepthType.Cv8U, 3))
                {
                  matRgb16Bit.ConvertTo(matRgb8Bit, DepthType.Cv8U, 1.0 / (1 << 4));

                  using (Image<Rgb, byte> imageRgb = matRgb8Bit.ToImage<Rgb, byte>())
                  {     // work with the Bitmap, convert from BGR to RGB
                    System.Drawing.Image imageRetVal = new System.Drawing.Bitmap(imageRgb.AsBitmap());

                    return imageRetVal;
                  }
                }// end of  using (Mat matRgb8Bit = new Mat(height, width, DepthType.Cv8U, 3))....(*/
              } // end of using (Mat matRgb16Bit coded in managed c# code...
            }
          }// end of using (Mat matBytes8)....(*/

        }// end of ConvertBayerBytesEightToColorImage(.....)

        // will return byte array already converted to color -- 5/30/2022 --
        public static byte[] ConvertBayerWordsSixteenToColorImageBytes(UInt16 width, UInt16 height, int iRot, UInt16[] words16)
        {
          // Returns the demosaiced colour pixels as a new byte array. Its length comes from the
          // Emgu image buffer, which can include row padding beyond width*3 bytes.
          ColorConversion convRawToColor = IntRotationToColorConv(iRot);
          using (Mat matWords16 = new Mat(height, width, DepthType.Cv16U, 1))
          { // place words16 into our Mat
            matWords16.SetTo(words16);

            using (Mat matRgb16Bit = new Mat(height, width, DepthType.Cv16U, 3))
            {
              CvInvoke.CvtColor(matWords16, matRgb16Bit, convRawToColor, 3);
              // convert to 8 bit
              using (Mat matRgb8Bit = new Mat(height, width, DepthType.Cv8U, 3))
              {
                matRgb16Bit.ConvertTo(matRgb8Bit, DepthType.Cv8U, 1.0 / (1 << 4));

                using (Image<Rgb, byte> imageRgb = matRgb8Bit.ToImage<Rgb, byte>())
                {     // work with the Bitmap
                  // return the bytes, with room for a possible pad pixel -- 6/3/2022 --
                  byte[] bytes8 = new byte[imageRgb.Bytes.Length];
                  // The bytes are copied because imageRgb.Bytes belongs to an image that is
                  // disposed when this block exits.
                  imageRgb.Bytes.CopyTo(bytes8, 0);
                  return bytes8;
                }
              }// end of  using (Mat matRgb8Bit = new Mat(height, width, DepthType.Cv8U, 3))....(*/
            } // end of using (Mat matRgb16Bit coded in managed c# code...

          }// end of using (Mat matWords16)....(*/

        }// end of ConvertBayerWordsSixteenToColorImageBytes(.....)

        //-- 2023-Oct-16  :  New Pooled Version -- //
        public static byte[] ConvertBayerWordsSixteenToColorImageBytesPooled(UInt16 width, UInt16 height, int iRot, UInt16[] words16)
        {
          // Same output as ConvertBayerWordsSixteenToColorImageBytes, but the result array is
          // taken from BufferPool under the key "cid_16_8".
          ColorConversion convRawToColor = IntRotationToColorConv(iRot);
          using (Mat matWords16 = new Mat(height, width, DepthType.Cv16U, 1))
          { // place words16 into our Mat
            matWords16.SetTo(words16);

            using (Mat matRgb16Bit = new Mat(height, width, DepthType.Cv16U, 3))
            {
              CvInvoke.CvtColor(matWords16, matRgb16Bit, convRawToColor, 3);
              // convert to 8 bit
              using (Mat matRgb8Bit = new Mat(height, width, DepthType.Cv8U, 3))
              {
                matRgb16Bit.ConvertTo(matRgb8Bit, DepthType.Cv8U, 1.0 / (1 << 4));

                using (Image<Rgb, byte> imageRgb = matRgb8Bit.ToImage<Rgb, byte>())
                {     // work with the Bitmap
                  // return the bytes, with room for a possible pad pixel -- 6/3/2022 --
                  byte[] bytes8 = BufferPool.Instance.GetU8Buffer("cid_16_8", imageRgb.Bytes.Length);

                  // The copy fills only the first Bytes.Length elements. If the pool hands back a
                  // larger array, the elements past that point keep whatever they held before.
                  imageRgb.Bytes.CopyTo(bytes8, 0);
                  return bytes8;
                } // using (Image<Rgb, byte> imageRgb = matRgb8Bit.ToImage<Rgb, byte>())
              }// end of  using (Mat matRgb8Bit = new Mat(height, width, DepthType.Cv8U, 3))....(*/
            } // end of using (Mat matRgb16Bit coded in managed c# code...

          }// end of using (Mat matWords16)....(*/

        }// end of ConvertBayerWordsSixteenToColorImageBytesPooled(.....)


        /// <summary>
        /// Writes a 16-bit gray frame into grayscaleVals without producing any 8-bit image.
        /// grayscaleVals must hold at least width*height values.
        /// </summary>
        public unsafe static void ConvertBayerWordsSixteenToGrayscaleSixteen(UInt16 width, UInt16 height, int iRot, UInt16[] words16, UInt16[] grayscaleVals)
        {
          ColorConversion convRawToColor = IntRotationToColorConv(iRot);
          fixed (ushort* words16Ptr = words16)
          {
            var intPtr = (IntPtr)words16Ptr;
            // Wraps the pinned caller buffer with a step of width*2 bytes, one ushort per pixel
            // and no row padding.
            using (Mat matWords16 = new Mat((int)height, (int)width, DepthType.Cv16U, 1, intPtr, width * 2))
            {
              using (Mat matRgb16Bit = new Mat((int)height, (int)width, DepthType.Cv16U, 3))
              {
                CvInvoke.CvtColor(matWords16, matRgb16Bit, convRawToColor, 0);// fourth argument 0 - to scale full range
                using (Mat matGrayscale16Bit = new Mat((int)height, (int)width, DepthType.Cv16U, 1))
                {
                  CvInvoke.CvtColor(matRgb16Bit, matGrayscale16Bit, ColorConversion.Rgb2Gray, 0);// fourth argument 0 - to scale full range
                  // final step copy to grayvals
                  matGrayscale16Bit.CopyTo(grayscaleVals);
                } // end of using (Mat matGrayscale16Bit
              } // end of using (Mat matRgb16Bit coded in managed c# code...
            }// end of using (Mat matWords16)....(*/
          } // end of fixed()
        }// end of ConvertBayerWordsSixteenToGrayscaleSixteen(.....)

        /// <summary>
        /// This path goes straight from the mosaic to gray, with no colour stage. It uses the gray
        /// pattern table, whose iRot mapping differs from the colour table.
        /// </summary>
        public static Image ConvertBayerWordsSixteenToGrayscaleImage(UInt16 width, UInt16 height, int iRot, UInt16[] words16)
        {
          ColorConversion convRawToGray = IntRotationToGrayConv(iRot);
          using (Mat matWords16 = new Mat(height, width, DepthType.Cv16U, 1))
          { // place words16 into our Mat
            matWords16.SetTo(words16);

            using (Mat matGray16Bit = new Mat(height, width, DepthType.Cv16U, 1))
            {
              CvInvoke.CvtColor(matWords16, matGray16Bit, convRawToGray, 0);
              // convert to 8 bit
              using (Mat matGray8Bit = new Mat(height, width, DepthType.Cv8U, 1))
              {
                // As in the colour paths, dividing by 16 fits 12-bit values into 8 bits.
                matGray16Bit.ConvertTo(matGray8Bit, DepthType.Cv8U, 1.0 / (1 << 4));

                using (Image<Gray, byte> imageGray = matGray8Bit.ToImage<Gray, byte>())
                {     // work with the Bitmap
                  System.Drawing.Image imageRetVal = new System.Drawing.Bitmap(imageGray.AsBitmap());

                  return imageRetVal;
                }
              }// end of  using (Mat matGray8Bit = new Mat(height, width, DepthType.Cv8U, 3))....(*/
            } // end of using (Mat matGray16Bit coded in managed c# code...

          }// end of using (Mat matWords16)....(*/

        }// end of ConvertBayerWordsSixteenToGrayscaleImage(.....)

        // will return byte array already converted to grayscale -- 5/30/2022 --
        public static byte[] ConvertBayerWordsSixteenToGrayscaleImageBytes(UInt16 width, UInt16 height, int iRot, UInt16[] words16)
        {
          // Returns a new 8-bit gray byte array sized from the Emgu buffer.
          ColorConversion convRawToGray = IntRotationToGrayConv(iRot);
          using (Mat matWords16 = new Mat(height, width, DepthType.Cv16U, 1))
          { // place words16 into our Mat
            matWords16.SetTo(words16);

            using (Mat matGray16Bit = new Mat(height, width, DepthType.Cv16U, 1))
            {
              CvInvoke.CvtColor(matWords16, matGray16Bit, convRawToGray, 0);
              // convert to 8 bit
              using (Mat matGray8Bit = new Mat(height, width, DepthType.Cv8U, 1))
              {
                matGray16Bit.ConvertTo(matGray8Bit, DepthType.Cv8U, 1.0 / (1 << 4));

                using (Image<Gray, byte> imageGray = matGray8Bit.ToImage<Gray, byte>())
                {     // work with the Bitmap
                  // return the bytes, with room for a possible pad pixel -- 6/3/2022 --
                  byte[] bytes8 = new byte[imageGray.Bytes.Length];
                  imageGray.Bytes.CopyTo(bytes8, 0);
                  return bytes8;
                }
              }// end of  using (Mat matGray8Bit = new Mat(height, width, DepthType.Cv8U, 3))....(*/
            } // end of using (Mat matGray16Bit coded in managed c# code...

          }// end of using (Mat matWords16)....(*/

        }// end of ConvertBayerWordsSixteenToGrayscaleImageBytes(.....)

        // output bytes8 into pBytes8, size of that will be width*height -- 20 Aug 2022 --
        // ASSUMES that the incoming pBytes8 is correctly dimensioned --20 Aug 2022 --
        public static void ConvertBayerWordsSixteenToGrayscaleBytesEight(ushort width, ushort height, int iRot, ushort[] words16, IntPtr pBytes8)
        {
          // pBytes8 must point to unmanaged or pinned memory large enough for
          // imageGray.Bytes.Length bytes. Nothing checks that size before the copy.
          ColorConversion convRawToGray = IntRotationToGrayConv(iRot);
          using (Mat matWords16 = new Mat(height, width, DepthType.Cv16U, 1))
          { // place words16 into our Mat
            matWords16.SetTo(words16);

            using (Mat matGray16Bit = new Mat(height, width, DepthType.Cv16U, 1))
            {
              CvInvoke.CvtColor(matWords16, matGray16Bit, convRawToGray, 0);
              // convert to 8 bit
              using (Mat matGray8Bit = new Mat(height, width, DepthType.Cv8U, 1))
              {
                matGray16Bit.ConvertTo(matGray8Bit, DepthType.Cv8U, 1.0 / (1 << 4));

                using (Image<Gray, byte> imageGray = matGray8Bit.ToImage<Gray, byte>())
                {     // work with the Bitmap
                  // return the bytes, with room for a possible pad pixel -- 6/3/2022 --
                  Marshal.Copy(imageGray.Bytes, 0, pBytes8, imageGray.Bytes.Length);
                } // using (Image<Gray, byte> imageGray....
              }// end of  using (Mat matGray8Bit = new Mat(height, width, DepthType.Cv8U, 3))....(*/
            } // end of using (Mat matGray16Bit coded in managed c# code...

          }// end of using (Mat matWords16)....(*/


        }// end of ConvertBayerWordsSixteenToGrayscaleBytesEight(.....)

        // Pooled Version -- 2023-10-16 --
        public static byte[] ConvertBayerWordsSixteenToGrayscaleImageBytesPooled(UInt16 width, UInt16 height, int iRot, UInt16[] words16)
        {
          // Same as ConvertBayerWordsSixteenToGrayscaleImageBytes, but the result comes from
          // BufferPool and shares the key "cid_16_8" with the pooled colour method.
          ColorConversion convRawToGray = IntRotationToGrayConv(iRot);
          using (Mat matWords16 = new Mat(height, width, DepthType.Cv16U, 1))
          { // place words16 into our Mat
            matWords16.SetTo(words16);

            using (Mat matGray16Bit = new Mat(height, width, DepthType.Cv16U, 1))
            {
              CvInvoke.CvtColor(matWords16, matGray16Bit, convRawToGray, 0);
              // convert to 8 bit
              using (Mat matGray8Bit = new Mat(height, width, DepthType.Cv8U, 1))
              {
                matGray16Bit.ConvertTo(matGray8Bit, DepthType.Cv8U, 1.0 / (1 << 4));

                using (Image<Gray, byte> imageGray = matGray8Bit.ToImage<Gray, byte>())
                {     // work with the Bitmap
                  // return the bytes, with room for a possible pad pixel -- 6/3/2022 --
                  byte[] bytes8 = BufferPool.Instance.GetU8Buffer("cid_16_8", imageGray.Bytes.Length);

                  // Only the first Bytes.Length elements of the pooled array are written.
                  imageGray.Bytes.CopyTo(bytes8, 0);
                  return bytes8;
                } // using (Image<Gray, byte> imageGray = matGray8Bit.ToImage<Gray, byte>())
              }// end of  using (Mat matGray8Bit = new Mat(height, width, DepthType.Cv8U, 3))....(*/
            } // end of using (Mat matGray16Bit coded in managed c# code...

          }// end of using (Mat matWords16)....(*/

        }// end of ConvertBayerWordsSixteenToGrayscaleImageBytesPooled(.....)

        /// <summary>
        /// Converts the 16-bit samples to an 8-bit single-channel image by dividing by 16, with no
        /// demosaic. An iRot outside 0..3 still throws.
        /// </summary>
        public unsafe static System.Drawing.Image WordsSixteenToImage(UInt16 width, UInt16 height, int iRot, UInt16[] words16)
        {
          // The mapped conversion is never used. The call's only effect is to reject an iRot
          // outside 0..3.
          ColorConversion convRawToGray = IntRotationToColorConv(iRot);
          fixed (ushort* words16Ptr = words16)
          {
            var intPtr = (IntPtr)words16Ptr;
            // Wraps the pinned words16 directly, so the Mat is valid only inside the fixed block.
            using (Mat matWords16 = new Mat((int)height, (int)width, DepthType.Cv16U, 1, intPtr, width * 2))
            {
              using (Mat matGray8Bit = new Mat((int)height, (int)width, DepthType.Cv8U, 1))
              { // place words16 into our Mat
                matWords16.ConvertTo(matGray8Bit, DepthType.Cv8U, 1.0 / (1 << 4));

                using (Image<Gray, byte> imageGray = matGray8Bit.ToImage<Gray, byte>())
                {     // work with the Bitmap
                  System.Drawing.Image imageRetVal = new System.Drawing.Bitmap(imageGray.AsBitmap());
                  return imageRetVal;
                } // using (Image<Gray, byte> imageGray = matGray8Bit.ToImage<Gray, byte>())
              } // end of using (Mat matGray8Bit = new Mat
            } // end of using (Mat matWords16 = new Mat((int)height, (int)width, DepthType.Cv16U, 1, intPtr
          } // end of fixed()
        } // end of WordsSixteenToImage(.....)


    } // end of class ConvertBayerImageData

} // end of namespace LorraRex.ConvertImage
