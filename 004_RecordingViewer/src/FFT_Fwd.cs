/*
 * Runs one-dimensional complex discrete Fourier transforms through the fftw wrapper, FFT_Fwd
 * forward and FFT_Rev backward. Each constructor allocates the buffers and builds a plan for a
 * fixed length n. Execute may then be called any number of times, and Cleanup must be called once
 * at the end. Data is n complex values stored as interleaved real and imaginary doubles (2n
 * entries). The forward result is divided by n and the backward result is not, so a forward pass
 * followed by a backward pass returns the original values.
 */
using System;
using System.Runtime.InteropServices;

namespace RecordingViewer
{
    /// <summary>
    /// For reference:
    /// http://www.fftw.org/doc/Complex-One_002dDimensional-DFTs.html#Complex-One_002dDimensional-DFTs
    /// http://www.fftw.org/doc/Complex-Numbers.html#Complex-Numbers
    /// http://www.fftw.org/doc/Planner-Flags.html#Planner-Flags
    /// http://www.fftw.org/doc/Data-Alignment.html#Data-Alignment
    /// </summary>
    public class FFT_Fwd
    {
        /// <summary>
        /// Native output buffer that the plan writes into; Execute reads it back with Marshal.Copy.
        /// </summary>
        IntPtr pout;
        double[] din;
        double[] dout;
        GCHandle hdin;
        GCHandle hdout;
        IntPtr plan;
        int _fftLength;

        const double HANNING_CORRECTION = 2.0;

        public FFT_Fwd(int n)
        {
            _fftLength = n;

            // Each complex value is two 8-byte doubles, so n = 1024 needs 16384 bytes, which
            // matches the 2048 doubles in dout.
            pout = fftw.malloc(n * 16);
            din = new double[n * 2];
            dout = new double[n * 2];

            // The plan keeps this pinned address, so Execute must write into din in place and
            // never replace the array.
            hdin = GCHandle.Alloc(din, GCHandleType.Pinned);
            hdout = GCHandle.Alloc(dout, GCHandleType.Pinned);
            try
            {
                plan = fftw.dft(1, new int[] { n },
                hdin.AddrOfPinnedObject(),
                pout,
                fftw_direction.Forward, fftw_flags.Estimate);
            }
            catch (Exception ex)
            {
                var msg = ex.ToString();
            }
        }

        public void Execute(double[] input, out double[] output)
        {
            // input must hold at least 2n doubles, laid out as real and imaginary pairs.
            for (int ii = 0; ii < _fftLength * 2; ii++)
                din[ii] = input[ii];

            fftw.execute(plan);
            Marshal.Copy(pout, dout, 0, dout.Length);
            // The scaling divides both parts by n, so a real input of 1.0 at every point with n =
            // 4 gives bin 0 as 4 before scaling and 1.0 after.
            for (int ii = 0; ii < _fftLength; ii++)
            {
                dout[ii * 2] = dout[ii * 2] / _fftLength;
                dout[ii * 2 + 1] = dout[ii * 2 + 1] / _fftLength;
            }
            
            // output refers to the shared dout array, so the next Execute overwrites the result it
            // returned earlier.
            output = dout;
        }

        /// <summary>
        /// Releases the native buffer, the plan and both pins; do not call Execute after this.
        /// </summary>
        public void Cleanup()
        {
            fftw.free(pout);
            fftw.destroy_plan(plan);
            hdin.Free();
            hdout.Free();
        }

    }

    public class FFT_Rev
    {
        IntPtr pout;
        double[] din;
        double[] dout;
        GCHandle hdin;
        GCHandle hdout;
        IntPtr plan;
        int _fftLength;

        const double HANNING_CORRECTION = 2.0;

        public FFT_Rev(int n)
        {
            _fftLength = n;

            pout = fftw.malloc(n * 16);
            din = new double[n * 2];
            dout = new double[n * 2];

            hdin = GCHandle.Alloc(din, GCHandleType.Pinned);
            hdout = GCHandle.Alloc(dout, GCHandleType.Pinned);
            // The plan matches the forward one but runs backward, and Execute applies no 1/n
            // scaling.
            plan = fftw.dft(1, new int[] { n },
                hdin.AddrOfPinnedObject(),
                pout,
                fftw_direction.Backward, fftw_flags.Estimate);
        }

        public void Execute(double[] input, out double[] output)
        {
            for (int ii = 0; ii < _fftLength * 2; ii++)
                din[ii] = input[ii];

            fftw.execute(plan);
            Marshal.Copy(pout, dout, 0, dout.Length);

            output = dout;
        }

        public void Cleanup()
        {
            fftw.free(pout);
            fftw.destroy_plan(plan);
            hdin.Free();
            hdout.Free();
        }

    }
}
