using System;
using System.Drawing;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// A rectangle that a project file can store: the float corners of an ROI in image pixels,
    /// converted to and from the RectangleF of the ROI annotations.
    /// </summary>
    [Serializable]
    public struct RectSurrogate
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        public RectSurrogate(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public static implicit operator RectSurrogate(RectangleF rect)
        {
            return new RectSurrogate(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static implicit operator RectangleF(RectSurrogate rect)
        {
            return new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
        }
    }
}
