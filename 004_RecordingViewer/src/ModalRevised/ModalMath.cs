/*
 * Signal-processing helpers for modal testing: window construction, FRF and coherence estimation
 * from averaged FFTs, raw binary loaders and small array utilities. ComputeFRF and FRF window each
 * excitation buffer with force times exponential window and each response buffer with the
 * exponential window alone. Both are transformed through ComputeFFT and converted from the native
 * complex layout to System.Numerics.Complex. Cross and auto spectra are then accumulated before a
 * single division. MakeForceWindow builds its taper from MakePulse, which normalises with
 * GramianSqrt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using static LorraRex.MathFunctions;
using MathNet.Numerics.Statistics;
using LorraRex;
using MathNet.Numerics.LinearAlgebra;
using Complex = System.Numerics.Complex;
using ScottPlot;
using System.Windows.Interop;

#pragma warning disable
namespace RecordingViewer.ModalRevised
{
    partial class ModalMath
    {
        /// <summary>
        /// Sequential layout keeps the real part and then the imaginary part as two adjacent
        /// doubles, so an array of this struct can cross to native code by pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MKL_Complex16
        {
            public double real;
            public double imag;
        }

        [DllImport("CalculationsOptimized.dll", EntryPoint = "FFT", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe int FFT(double* input, int numSamples, ModalMath.MKL_Complex16* output);

        [DllImport("ModalCalculations.dll", EntryPoint = "ComputeStability", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe int ComputeStability(ModalMath.MKL_Complex16* frf, double* w, int numSamples, int startOrder, int endOrder);

        /// <summary>
        /// Reads a protobuf stability chart file from the user's Documents\QUAVIREX folder.
        /// filename is relative to that folder.
        /// </summary>
        public static Rdiproto.stabChartData ReadProtoData(string filename)
        {
            // File.OpenRead throws if the file is missing; the using block closes the stream once
            // parsing is done.
            using (var input = File.OpenRead(Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", filename)))
            {
                return Rdiproto.stabChartData.Parser.ParseFrom(input);
            }
        }
        /// <summary>
        /// Expects the file to hold all real parts followed by all imaginary parts, each an 8-byte
        /// double.
        /// </summary>
        public static System.Numerics.Complex[] LoadComplexData(string fileName)
        {
            using (BinaryReader b = new BinaryReader(File.Open(fileName, FileMode.Open)))
            {
                byte[] bytes = b.ReadBytes((int)b.BaseStream.Length);
                // Each value takes 16 bytes in total. A 32-byte file gives len 2, with the reals
                // taken from bytes 0-15 and the imaginaries from bytes 16-31. The imaginary block
                // always starts at half the file length.
                int len = bytes.Length / 16;
                double[] realPart = new double[len];
                double[] imagPart = new double[len];

                Buffer.BlockCopy(bytes, 0, realPart, 0, len * 8);
                Buffer.BlockCopy(bytes, bytes.Length / 2, imagPart, 0, len * 8);

                System.Numerics.Complex[] result = new System.Numerics.Complex[len];
                for (int i = 0; i < len; i++)
                {
                    result[i] = new System.Numerics.Complex(realPart[i], imagPart[i]);
                }

                return result;
            }
        }

        public static double[] LoadRealData(string fileName)
        {
            using (BinaryReader b = new BinaryReader(File.Open(fileName, FileMode.Open)))
            {
                byte[] bytes = b.ReadBytes((int)b.BaseStream.Length);
                // Any remainder under 8 bytes is ignored, and an empty file gives an empty array.
                int len = bytes.Length / 8;
                double[] realPart = new double[len];

                Buffer.BlockCopy(bytes, 0, realPart, 0, len * 8);

                return realPart;
            }
        }

        /// <summary>
        /// Converts w0 from rad/s to Hz and keeps the bins nearest f_start and f_end, both ends
        /// included.
        /// </summary>
        public static (Vector<double> w, Vector<System.Numerics.Complex> frf) SelectFrf(Vector<double> w0, Vector<System.Numerics.Complex> frf0, double f_start, double f_end)
        {
            Vector<double> freqBins = w0 / (2 * Math.PI);

            Vector<double> temp1 = freqBins - f_start;
            Vector<double> temp2 = freqBins - f_end;

            // AbsoluteMinimumIndex finds the bin closest to each target. With bins at 0, 1, 2, …
            // Hz, an f_start of 2.4 and an f_end of 5.6 give indices 2 and 6 and numBins 5.
            int idx_start = temp1.AbsoluteMinimumIndex();
            int idx_end = temp2.AbsoluteMinimumIndex();
            int numBins = idx_end - idx_start + 1;

            Vector<double> new_w = w0.SubVector(idx_start, numBins);
            Vector<System.Numerics.Complex> new_frf = frf0.SubVector(idx_start, numBins);

            return (new_w, new_frf);
        }

        // For R01 analysis
        // x = excitation signal
        // y = comparison signal
        // fs = sample rate
        public static (Vector<double> bins, Vector<System.Numerics.Complex> frf) FRF(List<double[]> x, List<double[]> y, double fs, double[] fw, double[] ew)
        {
            // Every buffer in x and y, and both windows, must share the first buffer's length;
            // ElementWiseMult returns null on a mismatch.
            int length = x[0].Length;
            // One-sided spectrum size: 1024 samples give 513 bins.
            int bins = length / 2 + 1;
            int numBuffers = x.Count();

            // temporary arrays for windowed data
            double[] tempX = new double[length];
            double[] tempY = new double[length];

            // running sum for Sxy, Sxx
            Vector<System.Numerics.Complex> sumSxy = Vector<System.Numerics.Complex>.Build.Dense(bins);
            Vector<System.Numerics.Complex> sumSxx = Vector<System.Numerics.Complex>.Build.Dense(bins);

            // final calcs
            Vector<double> freqBins = Vector<double>.Build.Dense(bins);

            for (int i = 0; i < numBuffers; i++)
            {
                // apply windows to input data
                tempX = ElementWiseMult(x[i], ElementWiseMult(fw, ew));
                tempY = ElementWiseMult(y[i], ew);

                // do FFT transformation
                Vector<Complex> Xa = Vector<System.Numerics.Complex>.Build.Dense(Mkl16ToComplex(ComputeFFT(tempX)));
                Vector<Complex> Ya = Vector<System.Numerics.Complex>.Build.Dense(Mkl16ToComplex(ComputeFFT(tempY)));


                // This is the H1 estimator. Summing Y·conj(X) and |X|² over all buffers before one
                // division averages out noise on the response. Abs returns real magnitudes stored
                // as Complex, so squaring them gives |X|².
                sumSxy = sumSxy + Ya.PointwiseMultiply(Xa.Conjugate());
                sumSxx = sumSxx + Vector<System.Numerics.Complex>.Abs(Xa).PointwisePower(2);
            }
            // A bin where every buffer has zero excitation energy divides by zero and gives a
            // non-finite value.
            Vector<System.Numerics.Complex> FRF = sumSxy.PointwiseDivide(sumSxx);


            // create frequency bin scale
            double deltaf = (double)fs / length;
            for (int i = 0; i < bins; i++)
            {
                freqBins[i] = (double)i * deltaf;
            }

            return (freqBins, FRF);
        }

        public static double[] MakeExponentialWindow(int winLength, double endPercent)
        {
            double[] Window = new double[winLength];

            // At 100 percent or more, the window is flat ones.
            if (endPercent < 100)
            {
                // The window decays from 1 at the first sample to endPercent/100 at the last. For
                // example, winLength 3 at 5 percent gives end = -ln 0.05 ≈ 3.0 and delta ≈ 1.5, so
                // the window is about 1, 0.224, 0.05.
                double end = -Math.Log(endPercent / 100.0);
                double[] X = new double[winLength];
                double delta = end / (winLength - 1);

                for (int i = 0; i < X.Length; i++)
                {
                    X[i] = i * delta;
                    Window[i] = Math.Exp(-X[i]);
                }
            }
            else
            {
                for (int i = 0; i < winLength; i++)
                {
                    Window[i] = 1;
                }
            }
            return Window;
        }

        public static double[] MakeForceWindow(int winLength, double widthPercent)
        {
            double[] forceWindow = new double[winLength];
            // Widths of 50 percent or more give a flat window of ones.
            if (widthPercent < 50)
            {
                // Example: winLength 100 at 5 percent gives lWidth 5 and halfWidth 4, so samples
                // 0-4 are 1. MakePulse(10, 1, 9) returns a 10-sample Gaussian that peaks at index
                // 4. After dividing by that peak, pulse[4..9] is copied to forceWindow[4..9], a
                // taper from 1 down to exactly 0. Every later sample stays 0.
                int lWidth = (int)Math.Round(widthPercent * winLength / 100);
                int halfWidth = lWidth - 1;

                for (int i = 0; i < lWidth; i++)
                {
                    forceWindow[i] = 1;
                }
                double[] pulse = MakePulse(2 * lWidth, 1, 2 * (lWidth) - 1);
                double max = pulse[halfWidth];
                for (int i = 0; i < pulse.Length; i++)
                {
                    pulse[i] /= max;
                }

                double[] newPulse = new double[pulse.Length - halfWidth];
                for (int i = 0; i < newPulse.Length; i++)
                {
                    newPulse[i] = pulse[halfWidth + i];
                }

                Array.Copy(newPulse, 0, forceWindow, halfWidth, newPulse.Length);
            }
            else
            {
                for (int i = 0; i < winLength; i++)
                {
                    forceWindow[i] = 1;
                }
            }
            return forceWindow;
        }

        /// <summary>
        /// Uses the same averaging as FRF and also accumulates the response autospectrum. It
        /// returns magnitudes only: FRF magnitude, coherence and averaged force spectrum per bin.
        /// </summary>
        public static FRFDataset ComputeFRF(List<double[]> x, List<double[]> y, double fs, double[] fw, double[] ew)
        {
            int N = x[0].Length;

            int bins = N / 2 + 1;
            int numBuffers = x.Count();

            // temporary arrays for windowed data
            double[] tempX = new double[N];
            double[] tempY = new double[N];

            // running sum for Sxy, Sxx
            Vector<System.Numerics.Complex> sumSxy = Vector<System.Numerics.Complex>.Build.Dense(bins);
            Vector<System.Numerics.Complex> sumSxx = Vector<System.Numerics.Complex>.Build.Dense(bins);
            Vector<System.Numerics.Complex> sumSyy = Vector<System.Numerics.Complex>.Build.Dense(bins);

            // return FRFDataset
            FRFDataset rval = new FRFDataset(bins);

            for (int i = 0; i < numBuffers; i++)
            {
                // apply windows to input data
                tempX = ElementWiseMult(x[i], ElementWiseMult(fw, ew));
                tempY = ElementWiseMult(y[i], ew);

                // do FFT transformation
                Vector<Complex> Xa = Vector<System.Numerics.Complex>.Build.Dense(Mkl16ToComplex(ComputeFFT(tempX)));
                Vector<Complex> Ya = Vector<System.Numerics.Complex>.Build.Dense(Mkl16ToComplex(ComputeFFT(tempY)));


                sumSxy = sumSxy + Ya.PointwiseMultiply(Xa.Conjugate());
                sumSxx = sumSxx + Vector<System.Numerics.Complex>.Abs(Xa).PointwisePower(2);
                sumSyy = sumSyy + Vector<System.Numerics.Complex>.Abs(Ya).PointwisePower(2);
            }

            Vector<System.Numerics.Complex> FRF = sumSxy.PointwiseDivide(sumSxx);
            // Coherence |Sxy|²/(Sxx·Syy) lies between 0 and 1. With a single buffer it is exactly
            // 1 in every bin, so it only carries information when several buffers are averaged.
            Vector<System.Numerics.Complex> coherence = Vector<System.Numerics.Complex>.Abs(sumSxy).PointwisePower(2).PointwiseDivide(sumSxx).PointwiseDivide(sumSyy);

            // scale force power by number of averages and sample rate
            sumSxx = sumSxx / (Complex)numBuffers / (Complex)fs;

            // create frequency bin scale
            double deltaf = (double)fs / N;
            for (int i = 0; i < bins; i++)
            {
                rval.FreqBins[i] = (double)i * deltaf;
            }

            // Abs followed by Real keeps the magnitude only, so the FRF phase is dropped here.
            rval.FRF = Vector<System.Numerics.Complex>.Abs(FRF).Real().ToArray();
            rval.Coherence = (coherence).Real().ToArray();
            rval.Force = Vector<System.Numerics.Complex>.Abs(sumSxx).Real().ToArray();

            return rval;
        }

        /// <summary>
        /// Loops over a.Length, so b must be at least as long as a.
        /// </summary>
        private static double[] ElementWiseSum(double[] a, double[] b)
        {
            double[] k = new double[a.Length];

            for (int i = 0; i < a.Length; i++)
            {
                k[i] = a[i] + b[i];
            }

            return k;
        }

        /// <summary>
        /// Builds an N-sample Gaussian bump over the first pw samples, with the rest zero. The bump
        /// is lowered so its smallest sample is 0, then scaled to unit Euclidean norm. pw is
        /// pulseWidthSecs·fs+1 rounded, clipped to N if larger, and otherwise made even.
        /// </summary>
        private static double[] MakePulse(int N, double fs, double pulseWidthSecs)
        {
            double[] window = new double[N];
            double[] temp1 = new double[N];

            for (int i = 0; i < N; i++)
            {
                temp1[i] = i;
            }

            // Example: N 10, fs 1 and width 9 give pw 10, which equals N and is already even, so
            // it stays 10.
            int pw = (int)Math.Round(pulseWidthSecs * fs + 1);

            if (pw > N)
            {
                pw = N;
                Console.WriteLine("Warning: Pulse Width Does not fit in window");
            }
            else if (pw % 2 == 1)
            {
                pw--;
            }

            // Centring at pw/2 - 1 with sigma a third of that puts the first sample 3 sigma left
            // of the peak; for pw 10 the mean is 4 and sigma is about 1.33.
            double mean = temp1[pw / 2 - 1];
            double sigma = mean / 3;
            double val;
            // Tracks the smallest bump sample so the bump can be lowered to end at exactly 0; for
            // pw 10 that is the last sample, 3.75 sigma from the centre.
            double min = Double.MaxValue;
            for (int i = 0; i < pw; i++)
            {
                val = (temp1[i] - mean) / sigma;

                window[i] = Math.Exp(-val * val / 2);

                if (window[i] < min)
                {
                    min = window[i];
                }
            }

            // subtract minimum
            for (int i = 0; i < pw; i++)
            {
                window[i] -= min;
            }

            // fill rest of array with zeros
            for (int i = pw; i < N; i++)
            {
                window[i] = 0;
            }

            // normalize array
            var norm = GramianSqrt(window);
            for (int i = 0; i < window.Length; i++)
            {
                window[i] = window[i] / norm;
            }

            return window;
        }

        /// <summary>
        /// Forms the 1×1 product of the row vector with its transpose, which is the sum of squares,
        /// and takes its square root to get the Euclidean length; [3,4] gives 5.
        /// </summary>
        private static double GramianSqrt(double[] input)
        {
            var temp = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Dense(1, input.Length, input);
            var temp2 = temp.Transpose();

            var sqrt = MathNet.Numerics.LinearAlgebra.Matrix<double>.Sqrt(temp * temp2);

            return sqrt.At(0, 0);
        }

        // Function removes offset from input signal
        private double[] RemoveOffset(double[] input, double offset)
        {
            double[] rval = new double[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                rval[i] = input[i] - offset;
            }
            return rval;
        }


        // Function takes and element-wise multiplies two arrays
        private static double[] ElementWiseMult(double[] a, double[] b)
        {
            // A length mismatch returns null instead of throwing.
            if (a.Length != b.Length)
            {
                return null;
            }

            double[] win = new double[a.Length];
            for (int i = 0; i < a.Length; i++)
            {
                win[i] = a[i] * b[i];
            }

            return win;
        }


        /// <summary>
        /// Copies field by field into a new array; a null input gives null.
        /// </summary>
        private static System.Numerics.Complex[] Mkl16ToComplex(MKL_Complex16[] input)
        {
            if (input == null)
            {
                return null;
            }
            System.Numerics.Complex[] rval = new System.Numerics.Complex[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                rval[i] = new System.Numerics.Complex(input[i].real, input[i].imag);
            }
            return rval;
        }

        /// <summary>
        /// Inverse of Mkl16ToComplex, with the same null rule.
        /// </summary>
        private static MKL_Complex16[] ComplexToMKL16(System.Numerics.Complex[] input)
        {
            if (input == null)
            {
                return null;
            }

            MKL_Complex16[] data = new MKL_Complex16[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                data[i].real = input[i].Real;
                data[i].imag = input[i].Imaginary;
            }
            return data;
        }

        /// <summary>
        /// Returns the first index where the signal rises from below threshold to at or above it;
        /// [0, 1, 2] with 1.5 gives 2. Because last starts at +infinity, index 0 can never be an
        /// edge. A result of 0 therefore means no crossing was found.
        /// </summary>
        public static int FindEdge(double[] input, double threshold = 1.5)
        {
            double last = double.PositiveInfinity;
            double current = 0;

            int edge = 0;

            // find first index exceeding threshold
            for (int i = 0; i < input.Length; i++)
            {
                current = input[i];

                if (last < threshold && current >= threshold)
                {
                    edge = i;
                    break;
                }

                last = current;
            }
            return edge;
        }

        /// <summary>
        /// Works in a single pass. An empty array leaves min at +infinity, max at -infinity and avg
        /// NaN from 0/0.
        /// </summary>
        public static void MinMaxAvg(double[] input, out double min, out double max, out double avg)
        {
            avg = 0.0;
            min = Double.PositiveInfinity;
            max = Double.NegativeInfinity;

            for (int i = 0; i < input.Length; i++)
            {
                double temp = input[i];
                if (temp < min)
                {
                    min = temp;
                }
                if (temp > max)
                {
                    max = temp;
                }
                avg += temp;
            }
            avg /= input.Length;
        }

        /// <summary>
        /// A positive shift moves values toward higher indices and a negative shift toward lower
        /// ones, and the vacated end is filled with zeros. [1,2,3,4] shifted by 1 gives [0,1,2,3],
        /// and by -1 gives [2,3,4,0]. A shift larger in size than the length makes Array.Copy
        /// throw.
        /// </summary>
        public static double[] ShiftArray(double[] input, int shift)
        {
            double[] rval = new double[input.Length];

            Array.Clear(rval, 0, rval.Length);

            int fromIndex = 0;
            int toIndex = 0;
            int length = 0;

            if (shift > 0)
            {
                fromIndex = 0;
                toIndex = shift;
                length = input.Length - shift;
            }
            else
            {
                fromIndex = -shift;
                toIndex = 0;
                length = input.Length + shift;
            }

            Array.Copy(input, fromIndex, rval, toIndex, length);

            return rval;
        }

        /// <summary>
        /// Builds a linear chirp. The phase 2π(f0·t + k·t²/2) gives an instantaneous frequency of
        /// f0 + k·t, sweeping from f0 at t = 0 to f1 at t = duration. The sample count is duration
        /// divided by 1/fs, truncated.
        /// </summary>
        public static double[] MakeChirp(double fs, double duration, double f0, double f1, double phase_offset_rad)
        {
            double deltaT = 1 / fs;
            int numSamples = (int)(duration / deltaT);

            double[] time = new double[numSamples];
            double[] rval = new double[numSamples];

            for (int i = 0; i < numSamples; i++)
            {
                time[i] = i * deltaT;
            }
            double dbg = time[1];

            double T = duration;
            double k = (f1 - f0) / T;

            for (int i = 0; i < numSamples; i++)
            {
                rval[i] = Math.Sin((2 * Math.PI) * ((k / 2) * time[i] + f0) * (time[i]) + phase_offset_rad);
            }

            return rval;
        }


        /// <summary>
        /// Result of ComputeFRF. All four arrays share the bin count, and index i in each refers to
        /// frequency FreqBins[i].
        /// </summary>
        public class FRFDataset
        {
            public double[] FRF;
            public double[] Coherence;
            public double[] Force;
            public double[] FreqBins;

            public FRFDataset(int bins)
            {
                FRF = new double[bins];
                Coherence = new double[bins];
                Force = new double[bins];
                FreqBins = new double[bins];
            }
        }
    }
}
#pragma warning restore
