namespace QUAVIREX.Segmentation
{
    public enum SegmentationPredictionType
    {
        /// <summary>
        /// Numeric values are explicit, so kinds keep their values if members are reordered.
        /// </summary>
        ZeroShot = 0,
        MaskRCNN = 1,
        MaskRCNNPipes = 2,
        // Names other parts use for the same networks: planar assets (pipes) and the general
        // asset network (020 AutoAssetAlarm), the interactive Segment Anything network (004, 026).
        Planar = MaskRCNNPipes,
        Person = MaskRCNN,
        SAM = ZeroShot,
        Interactive = ZeroShot,
    }
}
