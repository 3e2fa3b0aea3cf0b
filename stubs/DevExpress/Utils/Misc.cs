// Stand-in for small DevExpress.Utils types (KeyShortcut, SuperToolTip, ToolTipAnchor, DXMouseEventArgs,
// ImageCollection, ImageLayoutMode): a key shortcut, tool-tip text holder, mouse arguments that can be marked handled,
// and an image list.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    /// <summary>A keyboard shortcut of a button.</summary>
    public class KeyShortcut
    {
        public KeyShortcut() { }
    }

    /// <summary>Rich tool-tip (the designer only casts resources to it).</summary>
    public class SuperToolTip
    {
    }

    /// <summary>Where a tool-tip is anchored.</summary>
    public enum ToolTipAnchor { Default, Cursor, Object }

    /// <summary>Mouse arguments that a handler can mark handled, so the control skips its own processing.</summary>
    public class DXMouseEventArgs : MouseEventArgs
    {
        internal DXMouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta) : base(button, clicks, x, y, delta) { }

        public bool Handled { get; set; }

        /// <summary>The same arguments as DXMouseEventArgs (itself when it already is one).</summary>
        public static DXMouseEventArgs GetMouseArgs(MouseEventArgs e)
        {
            return e as DXMouseEventArgs ?? new DXMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
        }
    }

    /// <summary>A list of images that editors pick by index.</summary>
    public class ImageCollection : Component
    {
        internal List<Image> Images { get; } = new List<Image>();

        public void AddImage(Image image) { Images.Add(image); }
    }

    /// <summary>Looks an image up by index in an ImageList, ImageCollection or image list.</summary>
    internal static class ImageSource
    {
        public static Image Get(object images, int index)
        {
            if (index < 0) return null;
            if (images is ImageList il) return index < il.Images.Count ? il.Images[index] : null;
            if (images is ImageCollection ic) return index < ic.Images.Count ? ic.Images[index] : null;
            if (images is IList<Image> list) return index < list.Count ? list[index] : null;
            return null;
        }
    }
}

namespace DevExpress.Utils.Drawing
{
    /// <summary>How an image is fitted into a box.</summary>
    public enum ImageLayoutMode { Default, Stretch, ZoomInside, BestFit, Squeeze, MiddleCenter }
}

namespace DevExpress.Utils.Controls
{
    // Namespace named by a using in 026; nothing in it is called.
    internal static class NamespaceAnchor { }
}
