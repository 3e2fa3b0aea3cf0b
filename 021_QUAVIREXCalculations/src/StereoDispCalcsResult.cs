/*
 * Holds a calculation status together with float waveform arrays for left and right X and Y, a Z
 * waveform and a bool flag array.
 */
using System;

using QUAVIREX.Common;

namespace QUAVIREX.Calculations
{
    public class StereoDispCalcsResult
    {
        public StereoDispCalcsResult()
        {
            // Starts as Result.Error, so an instance that is never filled in reports failure
            // rather than success.
            DisplacementCalculationsResult = Result.Error;
            // Empty arrays instead of null let callers read Length or loop over any waveform
            // without null checks.
            WaveformXLeft = Array.Empty<float>();
            WaveformYLeft = Array.Empty<float>();
            WaveformXRight = Array.Empty<float>();
            WaveformYRight = Array.Empty<float>();
            WaveformZ = Array.Empty<float>();
            Error = Array.Empty<bool>();
        }

        public Result DisplacementCalculationsResult { get; set; }

        public float[] WaveformXLeft { get; set; }

        public float[] WaveformYLeft { get; set; }

        public float[] WaveformXRight { get; set; }

        public float[] WaveformYRight { get; set; }

        public float[] WaveformZ { get; set; }

        public bool[] Error { get; set; }
    }
}
