/*
 * Thin pass-throughs from the image control to its zoom/pan view: frame enable, annotated and
 * current images, screen corner position, form-move notice, maximum zoom, and optional forwarding
 * of image clicks. Clicks are forwarded only while EnableImageClickEvents is true, because the
 * handler is subscribed to the view only then.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using IA = ImageAccess;

namespace QUAVIREX.Shared.Controls
{
   public partial class ImageControl : UserControl
   {
      /// <summary>
      /// Turn display frame on and off
      /// </summary>
      public bool ImageFrameEnabled { get { return imageZoomPan.Enabled; } set { imageZoomPan.Enabled = value; } }
      /// <summary>
      /// roiList defaults to null and is handed to the view unchanged.
      /// </summary>
      public Bitmap GetAnnotatedImage(List<Roi> roiList = null)
      {
         return imageZoomPan.GetAnnotatedImage(roiList);
      }
      public Bitmap GetCurrentImage()
      {
         return imageZoomPan.DisplayedImage;
      }
      /// <summary>
      /// Screen coordinates of the control's top-right corner, recomputed on each read.
      /// </summary>
      public Point TopRightCorner { get { return PointToScreen(new Point(Width, 0)); } }
      public void FormMoved()
      {
         if(imageZoomPan != null)
            imageZoomPan.FormMoved();
      }

      //--------------------------------------------------------------------
      // ImageClicked Functionality
      //--------------------------------------------------------------------
      public event ImageClickedHandler ImageClicked;

      public bool EnableImageClickEvents
      {
         get { return _enableImageClickEvents; }
         set
         {
            // The change check keeps the handler from being attached twice, which would raise
            // ImageClicked twice per click.
            if(value != _enableImageClickEvents)
            {
               _enableImageClickEvents = value;
               if(_enableImageClickEvents)
                  imageZoomPan.ImageClicked += ImageZoomPan_ImageClicked;
               else
                  imageZoomPan.ImageClicked -= ImageZoomPan_ImageClicked;
            }
         }
      }
      private void ImageZoomPan_ImageClicked(Object sender, Point scnPt, PointF imgPt, MouseButtons button)
      {
         ImageClicked?.Invoke(sender, scnPt, imgPt, button);
      }
      public bool DoMaxZoom(Point loc)
      {
         return imageZoomPan.DoMaxZoom(loc);
      }
   }
}
