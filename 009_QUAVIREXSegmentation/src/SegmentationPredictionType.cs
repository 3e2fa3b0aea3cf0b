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
    }
}
