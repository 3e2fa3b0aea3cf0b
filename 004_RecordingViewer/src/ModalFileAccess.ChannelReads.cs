using System;

namespace RecordingViewer
{
    public partial class ModalFileAccess
    {
        /// <summary>
        /// Reads the tach channel back. The length comes from the header, as the file was opened or
        /// as the last write left it.
        /// </summary>
        public unsafe UInt32[] ReadTachData()
        {
            UInt32[] tachData = new UInt32[_hdr.tachWaveformSamples];
            fixed (UInt32* pD = tachData)
                Z_ReadTachChannel(_filePtr, out int* numSamples, pD);

            return tachData;
        }

        public unsafe double[] ReadDaqData(int chIdx)
        {
            double[] daqData = new double[_hdr.daqWaveformSamples[chIdx]];
            fixed (double* pD = daqData)
                Z_ReadDaqChannel(_filePtr, chIdx, out int* numSamples, pD);

            return daqData;
        }

        public unsafe double[] ReadRoiData(int chIdx)
        {
            double[] roiData = new double[_hdr.roiWaveformSamples[chIdx]];
            fixed (double* pD = roiData)
                Z_ReadRoiChannel(_filePtr, chIdx, out int* numSamples, pD);

            return roiData;
        }
    }
}
