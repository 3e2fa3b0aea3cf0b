/*
 * Describes one user-marked segmentation object: include and exclude points, a display style, and
 * an optional segmentation result. Each instance gets a sequential ID from a counter shared by the
 * whole process. ToString supplies its display text, preferring the result's label over Name.
 */
using System.Collections.Generic;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using QUAVIREX.Segmentation;

namespace RecordingViewer
{
    public class SegmentedUIObject
    {
        private static uint _objectCounter = 0;
        public List<PointF> IncludePoints { get; set; } = new();
        public List<PointF> ExcludePoints { get; set; } = new();
        public SegmentationStyle Style { get; set; } = new SegmentationStyle();
        public SegmentationResult Segmentation { get; set; }
        public string Name { get; set; } = "None";
        public int ClassCount { get; set; }
        public uint ID { get; set; }
        public bool BoundingBox { get; set; }

        public SegmentedUIObject()
        {
            // Pre-increment makes the first ID 1. ID has a public setter, so a later assignment
            // can replace it.
            ID = ++_objectCounter;
            // Emgu's Bgr takes blue first, so the default colour is pure blue.
            Style.Color = new Bgr(255, 0, 0);
        }
        
        
        public override string ToString()
        {
            if (Segmentation != null && !string.IsNullOrEmpty(Segmentation.Label))
            {
                // With Label "Cell" and ClassCount 2 this gives "Cell 2", and with ClassCount 0
                // just "Cell". A null result or empty label falls back to Name, which defaults to
                // "None".
                return ClassCount > 0 ? $"{Segmentation.Label} {ClassCount}" : $"{Segmentation.Label}";
            }
            return Name;
        }
    }
}
