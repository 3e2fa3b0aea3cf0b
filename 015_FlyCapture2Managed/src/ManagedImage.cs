/*
 * Wraps a native FlyCapture2.Image pointer together with a Bitmap, and exposes static helpers that
 * translate pixel formats and colour algorithms between managed and native enums through
 * Translate.translate. Disposing explicitly calls Destroy; Dispose(false) calls ReleaseUnmanaged.
 */
using System;
using System.Drawing;

namespace FlyCapture2Managed
{
   // Wrapper around FlyCapture2::Image
   public partial class ManagedImage : IDisposable
   {
      public static UInt32 DetermineBitsPerPixel( PixelFormat format )
      {
         // The managed format is translated to the native enum first, so the bit count is computed
         // on the native side.
         return FlyCapture2.Image.DetermineBitsPerPixel( Translate.translate( format ) );   
      }

      public static ColorProcessingAlgorithm defaultColorProcessingAlgorithm
      {
          get
          {
              // The native default is read and translated on every get, so a change to it shows up
              // here.
              ColorProcessingAlgorithm managedDefaultAlgorithm = Translate.translate( FlyCapture2.Image.defaultColorProcessingAlgorithm );
              return managedDefaultAlgorithm;
          }
      }

      public static PixelFormat defaultOutputPixelFormat
      {
          get
          {
              PixelFormat managedDefaultPixelFormat = Translate.translate( FlyCapture2.Image.defaultOutputPixelFormat );
              return managedDefaultPixelFormat;
          }
      }

      public Bitmap bitmap
      {
         // Get-only property
         get
         {
            Bitmap returnBitmap = m_bitmap;
            return returnBitmap;
         }
      }

      unsafe public void* GetRawNativeImagePointer()
      {
         // Returns the pointer as is; it is null whenever IsNativeImageValid returns false.
         return ( void* )m_pImage;
      }

      unsafe internal bool IsNativeImageValid()
      {
         return m_pImage != null ? true : false;
      }

      unsafe internal FlyCapture2.Image* GetNativeImage()
      {
         FlyCapture2.Image* pNewImage = m_pImage;
         return pNewImage;
      }

      #region IDisposable Members

      protected virtual void 
      Dispose(Boolean bDisposing)
      {
         if (bDisposing)
         {
            Destroy();
         }
         else
         {
            ReleaseUnmanaged();
         }
      }
      public void Dispose()
      {
         // Dispose
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      #endregion    

      /// <summary>
      /// Null means there is no native image; GetNativeImage and GetRawNativeImagePointer hand out
      /// this same pointer without copying it.
      /// </summary>
      unsafe FlyCapture2.Image* m_pImage;
      Bitmap m_bitmap;
   }

}
// End of FlyCapture2
