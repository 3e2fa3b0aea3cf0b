/*
 * Keeps a running per-pixel 32-bit integer sum of camera frames, on the GPU when CUDA is present
 * and requested and otherwise on the CPU, and takes the mean of those frames as a reference.
 * SetParameters must run first: it sizes the buffers and calls Reset, which zeroes the sum and the
 * frame count. AddFrame unpacks each frame to 16-bit words and adds it to the sum.
 * GetReferenceFrame returns the sum divided by the count, and GetAmplifiedFrame pushes a new frame
 * away from that mean by the amplification factor. All three hold one lock around the sum and the
 * count.
 */
using Emgu.CV.CvEnum;
using System;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.Cuda;
using Emgu.CV.Structure;
using QUAVIREX.Common;
using LorraRex.Convert;

namespace QUAVIREX.Calculations
{
    public class MAEvaluator_Average
    {
        /// <summary>
        /// Frames added since the last Reset; it is the divisor for the mean.
        /// </summary>
        private long _currentIdx;
        private Mat _sum_32;
        /// <summary>
        /// Accumulator for the CUDA path only; _sum_32 serves the CPU path.
        /// </summary>
        private GpuMat _cudaSum_32;

        /// <summary>
        /// GPU scratch that receives the scaled sum before it is downloaded.
        /// </summary>
        private GpuMat _cudaRef_32;

        /// <summary>
        /// CPU staging buffer that the unpacked 16-bit frame is written into directly through its
        /// data pointer.
        /// </summary>
        private Mat _frm_16;

        private object _lockObj;

        private Mat _frm_32;
        /// <summary>
        /// All-ones 32-bit image, so the Multiply call in GetAmplifiedFrame reduces to difference
        /// times _factor.
        /// </summary>
        private Mat _tmpArray;

        private int _width;
        private int _height;
        private double _factor;

        private bool _useCuda = false;

        private enImageFormat _imageFormat;

        public MAEvaluator_Average()
        {
            _lockObj = new object();
        }

        public void SetParameters(int width, int height, enImageFormat imageFormat = enImageFormat.CameraTwelveBit, bool useCuda = false)
        {
            _width = width;
            _height = height;
            _imageFormat = imageFormat;
            _useCuda = useCuda;

            // Disposing before reallocating lets SetParameters be called again with a new size.
            _frm_16?.Dispose();

            _frm_16 = new Mat(_height, _width, DepthType.Cv16U, 1);

            _tmpArray = new Mat(height, width, DepthType.Cv32S, 1);
            _tmpArray.SetTo(new MCvScalar(1.0));

            Reset();
        }
        public void SetAmplificationFactor(double factor)
        {
            _factor = factor;
        }

        public void Reset()
        {
            _currentIdx = 0;

            // HasCuda and the flag must both hold; if either is false, the GPU buffers stay
            // unallocated and every method takes the CPU branch.
            if (CudaInvoke.HasCuda && _useCuda)
            {
                lock (_lockObj)
                {
                    _cudaSum_32?.Dispose();
                    _cudaRef_32?.Dispose();

                    // Starts the GPU accumulator at zero; _cudaRef_32 needs no initial value
                    // because it is overwritten before each read.
                    _cudaSum_32 = new GpuMat(Mat.Zeros(_height, _width, DepthType.Cv32S, 1));
                    _cudaRef_32 = new GpuMat(_height, _width, DepthType.Cv32S, 1);
                }
            }

            lock (_lockObj)
            {
                _frm_32?.Dispose();

                _frm_32 = new Mat(_height, _width, DepthType.Cv32S, 1);
                _sum_32 = new Mat(_height, _width, DepthType.Cv32S, 1);

                _sum_32 = Mat.Zeros(_height, _width, DepthType.Cv32S, 1);
            }
        }

        public unsafe void AddFrame(byte[] frameBytes)
        {
            lock (_lockObj)
            {
                if (CudaInvoke.HasCuda && _useCuda)
                {
                    ushort[] frames = null;
                    if (_imageFormat == enImageFormat.CameraTwelveBit)
                    {
                        // The CUDA path converts into a fresh ushort array, which is then pinned
                        // and copied into an image for upload.
                        frames = ConvertImageData.ConvertBytesTwelveToWordsSixteen((ushort)_width, (ushort)_height, frameBytes);
                    }
                    else if (_imageFormat == enImageFormat.CameraEightBit)
                    {
                        frames = ConvertImageData.ConvertBytesEightToWordsSixteen((ushort)_width, (ushort)_height, frameBytes);
                    }

                    Image<Gray, UInt16> im;
                    unsafe
                    {
                        fixed (ushort* pt = frames)
                        {
                            IntPtr ptr = (IntPtr)pt;
                            // The image copies the array while it is pinned (stride _width * 2 bytes), so the
                            // upload below does not read it after it may have moved.
                            im = new Image<Gray, UInt16>(_width, _height, _width * 2, ptr).Copy();
                        }
                    }
                    using (GpuMat m_frm_16 = new GpuMat(im))
                    {
                        using (GpuMat m_frm_32 = new GpuMat())
                        {
                            m_frm_16.ConvertTo(m_frm_32, DepthType.Cv32S);
                            // Adds in 32-bit signed so that summed 16-bit frames do not saturate;
                            // a full-scale 65535 pixel stays within int range for up to 32768
                            // frames.
                            CudaInvoke.Add(m_frm_32, _cudaSum_32, _cudaSum_32, null, DepthType.Cv32S);
                        }
                    }
                }
                else
                {
                    if (_imageFormat == enImageFormat.CameraTwelveBit)
                    {
                        // Unpacks straight into _frm_16's native buffer, with no intermediate
                        // managed array.
                        ConvertImageData.ConvertBytesTwelveToWordsSixteen((UInt16)_width, (UInt16)_height,
                            frameBytes, _frm_16.DataPointer);
                    }
                    else if (_imageFormat == enImageFormat.CameraEightBit)
                    {
                        ConvertImageData.ConvertBytesEightToWordsSixteen((UInt16)_width, (UInt16)_height,
                            frameBytes, _frm_16.DataPointer);
                    }
                    else if (_imageFormat == enImageFormat.SixteenBit)
                    {
                        // Sixteen-bit input is copied unchanged, so frameBytes must hold
                        // width*height*2 bytes.
                        System.Runtime.InteropServices.Marshal.Copy(frameBytes, 0, _frm_16.DataPointer, frameBytes.Length);
                    }
                    _frm_16.ConvertTo(_frm_32, DepthType.Cv32S);
                    CvInvoke.Add(_sum_32, _frm_32, _sum_32, null, DepthType.Cv32S);
                }

                // The count is bumped under the same lock as the sum, so readers never see a sum
                // without its matching count.
                _currentIdx++;
            }
        }

        /// <summary>
        /// Computes frame + _factor * (frame - mean). Example: mean 900, frame 1000, factor 5 gives
        /// difference 100, scaled 500, result 1500.
        /// </summary>
        public unsafe UInt16[] GetAmplifiedFrame(UInt16[] frameBytes)
        {
            UInt16[] res;

            lock (_lockObj)
            {
                Image<Gray, UInt16> im;
                unsafe
                {
                    fixed (ushort* pt = frameBytes)
                    {
                        IntPtr ptr = (IntPtr)pt;
                        im = new Image<Gray, UInt16>(_width, _height, _width * 2, ptr).Copy();
                    }
                }

                using (Mat m_frm_16 = new Mat(_height, _width, DepthType.Cv32S, 1))
                {
                    if (CudaInvoke.HasCuda && _useCuda)
                    {
                        // Scaling during ConvertTo to a 32-bit integer depth rounds the mean; a
                        // sum of 10 over 3 frames gives 3.
                        _cudaSum_32.ConvertTo(_cudaRef_32, DepthType.Cv32S, 1.0 / (double)_currentIdx);
                        _cudaRef_32.Download(m_frm_16);
                    }
                    else
                    {
                        _sum_32.ConvertTo(m_frm_16, DepthType.Cv32S, 1.0 / (double)_currentIdx);
                    }

                    // Wraps the copied input image as a Mat covering its whole area.
                    using (Mat m_frm = new Mat(im.Mat, new Rectangle(0, 0, im.Width, im.Height)))
                    {
                        using (Mat m_tmp_24 = new Mat())
                        using (Mat m_tmp2_24 = new Mat())
                        using (Mat m_tmp3_24 = new Mat())
                        using (Mat m_tmp4_24 = new Mat())

                        using (Mat m_amplifiedFrame = new Mat())
                        {
                            m_frm.ConvertTo(m_tmp_24, DepthType.Cv32S);
                            // Subtracts in 32-bit so pixels below the mean give negative
                            // differences instead of clipping to 0.
                            CvInvoke.Subtract(m_tmp_24, m_frm_16, m_tmp2_24, null, DepthType.Cv32S);
                            CvInvoke.Multiply(m_tmp2_24, _tmpArray, m_tmp3_24, _factor, DepthType.Cv32S);
                            CvInvoke.Add(m_tmp_24, m_tmp3_24, m_tmp4_24, null, DepthType.Cv32S);
                            // Conversion to 16-bit unsigned saturates: results below 0 become 0
                            // and results above 65535 become 65535.
                            m_tmp4_24.ConvertTo(m_amplifiedFrame, DepthType.Cv16U);

                            res = new UInt16[m_amplifiedFrame.Size.Width * m_amplifiedFrame.Size.Height];

                            Image<Gray, UInt16> im1 = m_amplifiedFrame.ToImage<Gray, UInt16>();
                            m_amplifiedFrame.CopyTo(res);
                        }
                    }
                }
            }

            return res;
        }

        public UInt16[] GetReferenceFrame()
        {
            UInt16[] res = null;
            lock (_lockObj)
            {
                // Reciprocal of the count, applied as the ConvertTo scale.
                double factorDivisor = 1.0 / _currentIdx;
                using (Mat m_ref_32 = new Mat(_height, _width, DepthType.Cv32S, 1))
                using (Mat m_ref_16 = new Mat(_height, _width, DepthType.Cv16U, 1))
                {
                    if (CudaInvoke.HasCuda && _useCuda)
                    {
                        _cudaSum_32.ConvertTo(_cudaRef_32, DepthType.Cv32S, factorDivisor);
                        _cudaRef_32.Download(m_ref_32);
                    }
                    else
                    {
                        _sum_32.ConvertTo(m_ref_32, DepthType.Cv32S, factorDivisor);
                    }

                    // The mean never exceeds the largest summed 16-bit value, so this conversion
                    // stays within range.
                    m_ref_32.ConvertTo(m_ref_16, DepthType.Cv16U);

                    res = new UInt16[(m_ref_16.Size.Width) * (m_ref_16.Size.Height)];

                    // Copies the pixels row-major into the flat array of width*height words.
                    m_ref_16.CopyTo(res);
                }
            }

            return res;
        }

        public void Cleanup()
        {
            // Uses the same condition as Reset, so it disposes only GPU buffers that Reset
            // allocated.
            if (CudaInvoke.HasCuda && _useCuda)
            {
                _cudaSum_32.Dispose();
                _cudaRef_32.Dispose();
            }

            _frm_16?.Dispose();
            _frm_32?.Dispose();
            _sum_32?.Dispose();
            _tmpArray?.Dispose();
        }

    }
}
