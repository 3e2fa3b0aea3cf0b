namespace RecordingViewer.ModalRevised
{
    /// <summary>
    /// Helper class for counting triggers from a buffer in real-time.
    /// Designed to be paired with a CircularBuffer.
    /// </summary>
    internal class TachProcessor
    {
        /// <summary>
        /// Starts at positive infinity so the first sample can never count as a rising edge; the
        /// previous sample carries over between calls, so an edge that spans two buffers is counted
        /// once.
        /// </summary>
        private double _prevSample;

        /// <summary>
        /// Logic threshold of 1.5 for TTL-level pulses.
        /// </summary>
        readonly double threshold = 1.5; // TTL

        public TachProcessor()
        {
            _prevSample = double.PositiveInfinity;
        }

        /// <summary>
        /// Finds the number of rising edge crossings.
        /// </summary>
        /// <param name="input">Input series.</param>
        /// <returns>Number of tach stripes.</returns>
        /// <seealso cref="RecordingViewer.ModalRevised.TachStripes.TriggerCrossings(double[])"/>
        public uint CountTachs(double[] input)
        {
            uint _tachCount = 0;
            foreach (double sample in input)
            {
                // Counts only the step from below the threshold to at or above it; a level that
                // stays high is not counted again.
                if (_prevSample < threshold && sample >= threshold)
                {
                    _tachCount++;
                }
                _prevSample = sample;
            }
            return _tachCount;
        }

        /// <summary>
        /// Counts the number of fractional stripes in the tach capture.
        /// </summary>
        /// <param name="tachData">Input buffer.</param>
        /// <param name="samples">Number of samples.</param>
        /// <returns>Number of tach stripes.</returns>
        /// <seealso cref="RecordingViewer.ModalRevised.TachStripes.FractionsOfStripes(ref uint[], uint)"/>
        public uint CountTachStripes(uint[] tachData, uint samples = 0)
        {
            // Zero samples means the whole array; a nonzero value larger than the array overruns
            // it.
            uint _count = 0;
            uint sampleCount;
            sampleCount = samples == 0 ? (uint)tachData.Length : samples;

            for (int i = 0; i < sampleCount; i++)
            {
                uint sample = tachData[i];
                // A value counts only when its top bit (bit 31) is clear.
                if ((sample & (1U << 31)) == 0)
                {
                    _count++;
                }
            }
            return _count;
        }
    }

}
