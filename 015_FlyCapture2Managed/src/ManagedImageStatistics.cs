/*
 * Wraps a native FlyCapture2.ImageStatistics pointer and offers GetStatistics, which gathers one
 * channel's range, pixel value range, count, mean and histogram through separate per-quantity
 * calls. Explicit disposal calls Destroy; Dispose(false) does nothing here.
 */
using System;

namespace FlyCapture2Managed
{
   // Wrapper around FlyCapture2::ImageStatistics
   public partial class ManagedImageStatistics : IDisposable
   {
      /// <summary>
      /// Results come back through the ref parameters; histogram is passed straight to
      /// GetHistogram, so the caller must supply an array of the size that call fills.
      /// </summary>
      public void GetStatistics( StatisticsChannel channel,
                                 ref uint rangeMin,
                                 ref uint rangeMax,
                                 ref uint pixelValueMin,
                                 ref uint pixelValueMax,
                                 ref uint numPixelValues,
                                 ref float mean,
                                 int[] histogram )
      {
         // If one of these calls throws, the ref values already written by the earlier calls stay
         // set.
         GetRange( channel,
                   ref rangeMin,
                   ref rangeMax );
         GetPixelValueRange( channel,
                             ref pixelValueMin,
                             ref pixelValueMax );
         GetNumPixelValues( channel,
                            ref numPixelValues );
         GetMean( channel,
                  ref mean );
         GetHistogram( channel,
                       histogram );
      }

      unsafe internal FlyCapture2.ImageStatistics* GetNativeImageStatistics()
      {
         FlyCapture2.ImageStatistics* pNewImageStatistics = m_pImageStats;
         return pNewImageStatistics;
      }
      
      #region IDisposable Members

      protected virtual void 
      Dispose(Boolean bDisposing)
      {
         if (bDisposing)
         {
            Destroy();
         }
      }
      public void Dispose()
      {
         // Dispose
         Dispose(true );
         GC.SuppressFinalize( this );
      }

      #endregion    

      unsafe FlyCapture2.ImageStatistics* m_pImageStats;
   }

}
// End of FlyCapture2
