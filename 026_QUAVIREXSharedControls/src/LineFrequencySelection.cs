namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// The mains frequency that a default line-frequency setting stands for.
    /// </summary>
    public static class LineFrequencySelection
    {
        /// <summary>
        /// 50 for Fifty, 60 for Sixty (and its aliases).
        /// </summary>
        public static int GetLineFreq(enDefaultLineFreq lineFreq)
        {
            return lineFreq == enDefaultLineFreq.Fifty ? 50 : 60;
        }
    }
}
