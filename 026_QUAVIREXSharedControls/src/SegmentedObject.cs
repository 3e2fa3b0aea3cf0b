using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using QUAVIREX.AutoAssetAlarm;
using QUAVIREX.Segmentation;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// An object found in a recording's image (by the segmentation model or drawn by the user):
    /// its mask predictions with the include/exclude points that made them, its distance from the
    /// camera, its asset description and its alarm limits. SegmentedObjectManager holds the list
    /// and stores it with the recording.
    /// </summary>
    public class SegmentedObject
    {
        #region Constructors

        public SegmentedObject() { }

        public SegmentedObject(int id, string name, float distance, Color objectColor, bool isCalculated,
            List<SegmentationResult> predictions, List<PointF> includePoints, List<PointF> excludePoints)
        {
            ID = (uint)id;
            Name = name;
            Distance = distance;
            ObjectColor = objectColor;
            IsCalculated = isCalculated;
            Predictions = predictions;
            IncludePoints = includePoints;
            ExcludePoints = excludePoints;
        }

        #endregion

        #region Properties

        public uint ID { get; set; }

        public string Name { get; set; } = "";

        /// <summary>
        /// Distance from the camera in the recording's distance units; 0 when not given, so the
        /// recording's distance applies.
        /// </summary>
        public double Distance { get; set; }

        public Color ObjectColor { get; set; } = Color.Blue;

        public bool IsCalculated { get; set; }

        public List<SegmentationResult> Predictions { get; set; } = new List<SegmentationResult>();

        public List<PointF> IncludePoints { get; set; } = new List<PointF>();

        public List<PointF> ExcludePoints { get; set; } = new List<PointF>();

        public bool UsedInAmpMask { get; set; } = true;

        public bool UsedInMapMask { get; set; } = true;

        public bool UsedInMapMaskUncal { get; set; } = true;

        public bool ShowBoundingBox { get; set; }

        /// <summary>
        /// The first prediction's bounding box, or an empty rectangle.
        /// </summary>
        public Rectangle BoundingBox
        {
            get { return Predictions.FirstOrDefault()?.BoundingBox ?? Rectangle.Empty; }
        }

        /// <summary>
        /// The coloured mask that SegmentedObjectManager.DrawMask builds once and caches.
        /// </summary>
        public Bitmap VisibleMask { get; set; }

        public SegmentedObjectAlarmLimits AlarmLimits_SpecDisp { get; set; } = new SegmentedObjectAlarmLimits();
        public SegmentedObjectAlarmLimits AlarmLimits_SpecVel { get; set; } = new SegmentedObjectAlarmLimits();
        public SegmentedObjectAlarmLimits AlarmLimits_WfrmDisp { get; set; } = new SegmentedObjectAlarmLimits();
        public SegmentedObjectAlarmLimits AlarmLimits_WfrmVel { get; set; } = new SegmentedObjectAlarmLimits();

        public enAlarmThresholdSuggestionState AlarmThresholdSuggestionState { get; set; }

        public float AssetSpeed { get; set; }

        public enAssetType AssetType { get; set; }

        public enBearingType BearingType { get; set; }

        public enVibrationCategory VibrationCategory { get; set; }

        public enObjectCreationType ObjectCreationType { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Drops the predictions and the points that made them.
        /// </summary>
        public void ClearData()
        {
            Predictions.Clear();
            IncludePoints.Clear();
            ExcludePoints.Clear();
            ResetBufferedMask();
        }

        /// <summary>
        /// Drops the cached coloured mask so that the next draw builds it again.
        /// </summary>
        public void ResetBufferedMask()
        {
            VisibleMask?.Dispose();
            VisibleMask = null;
        }

        /// <summary>
        /// A width x height single-channel float image of distances: distance everywhere, and an
        /// object's own distance (when it has one) where its first mask, scaled to the image, is set.
        /// </summary>
        public static Mat CalculateDistanceImage(List<SegmentedObject> objects, float distance, int width, int height)
        {
            Mat distMat = new Mat(height, width, DepthType.Cv32F, 1);
            distMat.SetTo(new MCvScalar(distance));
            foreach (SegmentedObject obj in objects)
            {
                Bitmap mask = obj.Predictions.FirstOrDefault()?.Mask;
                if (mask == null || obj.Distance <= 0)
                {
                    continue;
                }
                using (Image<Gray, byte> maskImage = mask.ToImage<Gray, byte>())
                using (Mat scaled = new Mat())
                {
                    CvInvoke.Resize(maskImage, scaled, new Size(width, height), 0, 0, Inter.Nearest);
                    distMat.SetTo(new MCvScalar(obj.Distance), scaled);
                }
            }
            return distMat;
        }

        #endregion
    }
}
