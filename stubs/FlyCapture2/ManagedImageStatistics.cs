// Stand-in for the statistics getters of the camera maker's wrapper (the other half of 015's
// partial ManagedImageStatistics): per-channel values kept in the object; nothing in this
// assembly computes them, so they read as empty (zero) statistics.
using System;

namespace FlyCapture2Managed
{
    public partial class ManagedImageStatistics
    {
        private readonly uint[,] m_values = new uint[(int)StatisticsChannel.NumberOfStatisticsChannels, 5];
        private readonly float[] m_means = new float[(int)StatisticsChannel.NumberOfStatisticsChannels];

        public void GetRange(StatisticsChannel channel, ref uint rangeMin, ref uint rangeMax)
        {
            rangeMin = m_values[(int)channel, 0];
            rangeMax = m_values[(int)channel, 1];
        }

        public void GetPixelValueRange(StatisticsChannel channel, ref uint pixelValueMin, ref uint pixelValueMax)
        {
            pixelValueMin = m_values[(int)channel, 2];
            pixelValueMax = m_values[(int)channel, 3];
        }

        public void GetNumPixelValues(StatisticsChannel channel, ref uint numPixelValues)
        {
            numPixelValues = m_values[(int)channel, 4];
        }

        public void GetMean(StatisticsChannel channel, ref float mean)
        {
            mean = m_means[(int)channel];
        }

        public void GetHistogram(StatisticsChannel channel, int[] histogram)
        {
            Array.Clear(histogram, 0, histogram.Length);
        }

        private void Destroy()
        {
        }
    }
}
