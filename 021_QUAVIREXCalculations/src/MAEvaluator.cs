using Emgu.CV;
using Emgu.CV.Cuda;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace QUAVIREX.Calculations
{
    /// <summary>
    /// This class transforms a list of frames from state representation to a
    /// pseudo-time-variant representation by subtracting the average of the
    /// frames to filter out constant color.
    /// </summary>
    public class MAEvaluator
    {

        private ILogger _logger;

        /// <summary>
        /// _bufferSize is the number of frames that are averaged
        /// </summary>
        private int _bufferSize;
        // current index of frame being collected.
        private Int64 _currentIdx;
        private int _width;
        private int _height;
        private double _factor;
        private List<byte[]> _listFrameBytes;
        private List<DateTime?> _listFrameTimestamps; // Used only when Multimedia time is sent out with AddFrame


        private object _lockObj;

        private bool _useCuda;
        private GpuMat _cudaSum_32;
        private GpuMat _cudaRef_16;
        private GpuMat _cudaSum_8;

        private Mat _sum_32;
        private Mat _tmp_32;
        private Mat _tmpArray;
        private Image<Gray, Byte> _removeImage;
        private Image<Gray, Byte> _currentAddImage;
        private const int NUM_CYCLES_REQD = 3; // This is the number of data cycles required (where _bufferSize is one cycle)
        private FrameAvailableCallBack _frameAvailableCallBack;
        private bool _isCallBackExecuted;
        private Mat _ref_8;
        private Mat _ref_16;

        private byte[] _refFrameData;

        /// <summary>
        /// Use this signature of constructor when ILogger is needed, this will set CallerMemberName logger to that of the overriden object
        /// </summary>
        /// <param name="logger">If specified, this will set all Logger statements to that of the overriden object, this is typically used only GUI wraps which needs to log MAEvaluator's information</param>
        public MAEvaluator(
            ILogger logger = null)
        {
            try
            {
                _logger = logger;
                _logger?.LogTrace("MAEvaluator constructor entered.");

                _listFrameBytes = new List<byte[]>();
                _listFrameTimestamps = new List<DateTime?>();

                _lockObj = new Object();
            }
            finally
            {
                _logger?.LogTrace("MAEvaluator constructor exited.");
            }
        }

        /// <summary>
        /// Sets the parameters of the evaluator and resets it.
        /// When CUDA is requested, it will check for GPU resource and see if it exists;
        /// if not, the GPU will not be used in calculation.
        /// </summary>
        /// <param name="framerate"></param>
        /// <param name="minFreqOfInterest"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void SetParameters(
            double framerate,
            double minFreqOfInterest,
            int width,
            int height,
            double factor,
            bool tryUseCuda)
        {
            _width = width;
            _height = height;
            // CUDA is used only when it is both requested and available. Reset chooses which sum
            // buffers to allocate from this flag, so the flag has to be set before Reset runs.
            _useCuda = tryUseCuda && CudaInvoke.HasCuda;
            _factor = factor;
            var tempBufferSize = (int)(framerate / minFreqOfInterest);
            // Each "cycle" is framerate / minFreqOfInterest frames, and the window holds
            // NUM_CYCLES_REQD cycles. Example: 30 fps and 0.5 Hz give 60 frames per cycle, so 180
            // frames in the window. When the quotient truncates to 0 (framerate below
            // minFreqOfInterest), the window is a single frame and is not multiplied by the cycle
            // count.
            _bufferSize = tempBufferSize == 0 ? 1 : tempBufferSize * NUM_CYCLES_REQD;
            // This is a matrix of ones. It only exists so that CvInvoke.Multiply can scale a
            // difference by _factor, since Multiply computes src1 * src2 * scale.
            _tmpArray = new Mat(height, width, DepthType.Cv16S, 1);
            _tmpArray.SetTo(new MCvScalar(1));

            _refFrameData = new byte[width * height];
            _ref_16 = new Mat(height, width, DepthType.Cv16S, 1);
            _ref_8 = new Mat(height, width, DepthType.Cv8U, 1);
            Reset();
        }

        public void SetAmplificationFactor(double factor)
        {
            _factor = factor;

        }

        public void SetFrameAvailableCallBack(FrameAvailableCallBack frameAvailableCallBack)
        {
            _frameAvailableCallBack = frameAvailableCallBack;
        }

        /// <summary>
        /// Resets the MAEvaluator.
        /// </summary>
        public void Reset()
        {
            // Reset the current index since we are going to reset
            // all internal buffers.
            _currentIdx = 0;
            _isCallBackExecuted = false;

            _listFrameBytes.Clear();
            _listFrameTimestamps.Clear();

            // GPU buffers are recreated only when CUDA is in use. Cleanup also disposes them only
            // under the same flag.
            if (_useCuda)
            {
                lock (_lockObj)
                {
                    _cudaSum_32?.Dispose();
                    _cudaRef_16?.Dispose();
                    _cudaSum_8?.Dispose();

                    _cudaSum_32 = new GpuMat(_height, _width, DepthType.Cv32S, 1);
                    _cudaRef_16 = new GpuMat(_height, _width, DepthType.Cv16S, 1, false);
                    _cudaSum_8 = new GpuMat(_height, _width, DepthType.Cv8U, 1);
                }
            }

            _sum_32?.Dispose();
            _sum_32 = new Mat(_height, _width, DepthType.Cv16S, 1);
            // This replaces the Mat allocated on the line above without disposing it. The running
            // sum starts at zero, so the first frames are added to a clean accumulator.
            _sum_32 = Mat.Zeros(_height, _width, DepthType.Cv32S, 1); // Setting is effectively the same as setting it explicitly to zero
            _removeImage?.Dispose();
            _removeImage = new Image<Gray, Byte>(_width, _height);
            _currentAddImage?.Dispose();
            _currentAddImage = new Image<Gray, Byte>(_width, _height);
            _tmp_32?.Dispose();
            _tmp_32 = new Mat(_height, _width, DepthType.Cv32S, 1);
        }

        /// <summary>
        /// Calling this method will call the AddFrame_Core method which adds the frame to the buffer
        /// </summary>
        /// <param name="frameBytes"></param>
        public void AddFrame(
            byte[] frameBytes)
        {
            AddFrame_Core(frameBytes, false, null);
        }

        /// <summary>
        /// Calling this method will call the AddFrame_Core method which adds the frame to the buffer
        /// </summary>
        /// <param name="frameBytes"></param>
        /// <param name="timestamp"></param>
        public void AddFrame(
            byte[] frameBytes,
            DateTime timestamp)
        {
            AddFrame_Core(frameBytes, true, timestamp);
        }

        /// <summary>
        /// This method manages adding frames to the buffer for Magnification processing. When _currentIdx
        /// is over _bufferSize, it will remove the first element from the buffer/list and
        /// add the new frame. This resulting change is added/subtracted to the sum of all the frames
        /// </summary>
        /// <param name="frameBytes"></param>
        /// <param name="includeTimeStamps"></param>
        /// <param name="timestamp"></param>
        public void AddFrame_Core(
            byte[] frameBytes,
            bool includeTimeStamps,
            DateTime? timestamp)
        {
            if (_removeImage == null)
            {
                throw new NullReferenceException("_removeImage cannot be NULL");
            }

            if (_currentAddImage == null)
            {
                throw new NullReferenceException("_currentAddImage cannot be NULL");
            }

            lock (_lockObj)
            {
                // Once the window is full, the oldest frame is subtracted from the running sum
                // before the new one is added. This keeps the sum covering at most _bufferSize
                // frames without summing the whole list each time. The sum is 32-bit signed, so it
                // does not saturate for practical window sizes.
                if (_currentIdx >= _bufferSize)
                {
                    // This assumes the bytes stored for the oldest frame are exactly _width *
                    // _height long. The same assumption holds for every frame passed to AddFrame.
                    _removeImage.Bytes = _listFrameBytes[0]; // The first image represents the oldest image

                    if (_useCuda)
                    {
                        using (var image_device = new GpuMat(_removeImage))
                        {
                            using (var tmp_device = new GpuMat())
                            {
                                image_device.ConvertTo(tmp_device, DepthType.Cv32S, 1.0);
                                CudaInvoke.Subtract(_cudaSum_32, tmp_device, _cudaSum_32);
                            }
                        }
                    }
                    else
                    {
                        _removeImage.Mat.ConvertTo(_tmp_32, DepthType.Cv32S);
                        CvInvoke.Subtract(_sum_32, _tmp_32, _sum_32);
                    }

                    _listFrameBytes.RemoveAt(0);
                    // Timestamps are removed only when this call carries one. Mixing the two
                    // AddFrame overloads lets the timestamp list drift out of step with the frame
                    // list.
                    if (includeTimeStamps)
                    {
                        _listFrameTimestamps.RemoveAt(0);
                    }
                }

                // The caller's array is stored by reference, not copied. Changing it afterwards
                // changes both the buffered frame and the later subtraction of that frame.
                _listFrameBytes.Add(frameBytes);
                if (includeTimeStamps)
                {
                    _listFrameTimestamps.Add(timestamp);
                }

                _currentAddImage.Bytes = frameBytes;

                if (_useCuda)
                {
                    using (var image_device = new GpuMat(_currentAddImage))
                    {
                        using (var tmp_device = new GpuMat())
                        {
                            image_device.ConvertTo(tmp_device, DepthType.Cv32S, 1.0);
                            CudaInvoke.Add(tmp_device, _cudaSum_32, _cudaSum_32);
                        }
                    }
                }
                else
                {
                    _currentAddImage.Mat.ConvertTo(_tmp_32, DepthType.Cv32S);
                    CvInvoke.Add(_tmp_32, _sum_32, _sum_32); // Sum of all the frames, in 32-bit format
                }

                // _currentIdx keeps counting after the window fills. Only the comparison with
                // _bufferSize matters, so it never wraps in practice.
                _currentIdx++;
            }

            // We want to check for available frames in a lock free place, so we check outside
            // of the lock object. We use the _isCallBackExecuted flag to indicate we only want
            // to call it once. We wait until the buffer is full so that we don't overflow our
            // receiver.
            if (_currentIdx >= _bufferSize && !_isCallBackExecuted)
            {
                _frameAvailableCallBack?.Invoke();
                _isCallBackExecuted = true;
            }
        }

        public Bitmap GetAmplifiedFrame()
        {
            // This passes through the null result returned before the window fills, so it throws
            // until _bufferSize frames have been added.
            using var output = GetAmplifiedFrame_Core(false, out _, false, out _);
            return output.ToBitmap();
        }

        public byte[] GetAmplifiedFrameBytes(
            out DateTime? timestamp,
            out bool isBlackFrame)
        {
            using var output = GetAmplifiedFrame_Core(true, out isBlackFrame, true, out timestamp);
            // A null result (window not yet full) becomes a null byte array here instead of
            // throwing.
            using var image = output?.ToImage<Gray, Byte>();
            return image?.ToJpegData(100);
        }

        public Bitmap GetAmplifiedFrame(
            out DateTime? timestamp,
            out bool isBlackFrame)
        {
            using var output = GetAmplifiedFrame_Core(true, out isBlackFrame, true, out timestamp);
            return output.ToBitmap();
        }

        /// <summary>
        /// Performs a Magnification function on the data in the buffer. The newest frame in the
        /// buffer is amplified by its difference from the average of all frames in the buffer.
        /// Nothing is returned until _bufferSize frames have been collected.
        /// The arguments are whether we want to know if the output produced contains all zeroes
        /// (isBlackFrame) and whether the timestamp of the newest frame is wanted (timestamp).
        /// </summary>
        /// <param name="testForBlackFrame"></param>
        /// <param name="isBlackFrame"></param>
        /// <param name="includeTimeStamp"></param>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        private Mat GetAmplifiedFrame_Core(
            bool testForBlackFrame,
            out bool isBlackFrame,
            bool includeTimeStamp,
            out DateTime? timestamp)
        {
            // The timestamp defaults to DateTime.MinValue rather than null when none is recorded
            // for the newest frame.
            timestamp = DateTime.MinValue;
            isBlackFrame = false;

            lock (_lockObj)
            {
                // No output is produced until the window is full, so every average covers a whole
                // window.
                if (_currentIdx < _bufferSize)
                {
                    return null; // This is the time where we do not have the required number of frames yet.
                }

                // Check for potential invalid operation: Get the last element of a vector<T>
                if (_listFrameBytes.Count == 0)
                {
                    return null;
                }

                using (var image = new Image<Gray, byte>(_width, _height))
                {
                    image.Bytes = _listFrameBytes[_listFrameBytes.Count - 1];

                    if (includeTimeStamp && _listFrameTimestamps.Count > 0)
                    {
                        if (_listFrameTimestamps[_listFrameTimestamps.Count - 1] != null)
                        {
                            timestamp = _listFrameTimestamps[_listFrameTimestamps.Count - 1];
                        }
                    }

                    using (var dst = new Mat(_height, _width, DepthType.Cv16S, 1))
                    {
                        if (_useCuda)
                        {
                            // The average is sum / count, rounded into 16-bit signed. It uses the
                            // actual list length, which equals _bufferSize once the window is
                            // full.
                            _cudaSum_32?.ConvertTo(_cudaRef_16, DepthType.Cv16S, 1.0 / _listFrameBytes.Count);
                            _cudaRef_16?.Download(dst);
                        }
                        else
                        {
                            _sum_32?.ConvertTo(dst, DepthType.Cv16S, 1.0 / _listFrameBytes.Count);
                        }

                        using (var im = new Mat(image.Mat, new Rectangle(0, 0, image.Width, image.Height)))
                        using (var im16 = new Mat())
                        using (var res16 = new Mat())
                        using (var tmp16 = new Mat())
                        using (var sum16 = new Mat())
                        {
                            // res8 is not in a using block because it is returned. The caller owns
                            // it and must dispose it.
                            var res8 = new Mat();
                            im.ConvertTo(im16, DepthType.Cv16S);
                            CvInvoke.Subtract(im16, dst, res16);
                            // output = im + (im - avg) * _factor. Example: with im 110, avg 100
                            // and factor 5, the result is 110 + 50 = 160. The 16-bit intermediates
                            // keep negative differences, and converting to 8U clamps the result to
                            // 0 to 255.
                            CvInvoke.Multiply(res16, _tmpArray, tmp16, _factor);
                            CvInvoke.Add(im16, tmp16, sum16);
                            sum16.ConvertTo(res8, DepthType.Cv8U);

                            // A black frame means every output pixel is 0 after clamping.
                            if (testForBlackFrame)
                            {
                                var res = CvInvoke.CountNonZero(res8);
                                if (res == 0)
                                {
                                    isBlackFrame = true;
                                    _logger?.LogTrace($"Black Amplified Frame {res}");
                                }
                            }

                            return res8;
                        }
                    }
                }
            }
        }

        public byte[] GetReferenceFrame()
        {
            lock (_lockObj)
            {
                if (_useCuda)
                {
                    // With no frames added, the count is 0 and the scale becomes infinity. The
                    // result is then only meaningful after at least one AddFrame.
                    _cudaSum_32?.ConvertTo(_cudaRef_16, DepthType.Cv16S, 1.0 / _listFrameBytes.Count);
                    _cudaRef_16?.Download(_ref_16);
                }
                else
                {
                    _sum_32?.ConvertTo(_ref_16, DepthType.Cv16S, 1.0 / _listFrameBytes.Count);
                }

                _ref_16?.ConvertTo(_ref_8, DepthType.Cv8U, 1);
                // The same array is returned on every call and overwritten by the next call.
                _ref_8?.CopyTo(_refFrameData);
            }

            return _refFrameData;
        }

        public Bitmap GetAmplifiedFrame_Reference(
            byte[] refFrameData,
            byte[] currentFrameData,
            out bool isBlackFrame)
        {
            // The reference form does not use the running window. It exaggerates
            // currentFrameData's difference from the given refFrameData using the same formula,
            // output = im + (im - ref) * _factor.
            using var output = GetAmplifiedFrame_Reference_Core(refFrameData, currentFrameData, true, out isBlackFrame);
            return output.ToBitmap();
        }

        public Bitmap GetAmplifiedFrame_Reference(
            byte[] refFrameData,
            byte[] currentFrameData)
        {
            using var output = GetAmplifiedFrame_Reference_Core(refFrameData, currentFrameData, false, out var _);
            return output.ToBitmap();
        }

        private Mat GetAmplifiedFrame_Reference_Core(
            byte[] refFrameData,
            byte[] currentFrameData,
            bool testForBlackFrame,
            out bool isBlackFrame)
        {
            isBlackFrame = false;

            // Create Emgu.CV.Image<Gray, Byte> objects out of bytes array since they are both Gray
            var mataRef0 = new Image<Gray, Byte>(_width, _height);
            mataRef0.Bytes = refFrameData;

            using var mataRef = mataRef0;

            var image0 = new Image<Gray, Byte>(_width, _height);
            image0.Bytes = currentFrameData;

            using var image = image0;

            if (_useCuda)
            {
                using (var image_device = new GpuMat(image))
                {
                    using (var image16 = new GpuMat())
                    {
                        using (var mataRef_device = new GpuMat(mataRef))
                        {
                            using (var mataRef16 = new GpuMat())
                            {
                                using (var im16 = new GpuMat())
                                {
                                    using (var tmp16 = new GpuMat())
                                    {
                                        using (var res8 = new GpuMat())
                                        {
                                            // res16 is copied out through ToMat before it is
                                            // disposed.
                                            using var res16 = new GpuMat();

                                            // convert image from 8U to 16S
                                            image_device.ConvertTo(image16, DepthType.Cv16S, 1);
                                            mataRef_device.ConvertTo(mataRef16, DepthType.Cv16S, 1);

                                            // res = (im - ref)
                                            CudaInvoke.Subtract(image16, mataRef16, im16);

                                            // tmp = (()im-ref) * factor)
                                            CudaInvoke.Multiply(im16, _tmpArray, tmp16, _factor);

                                            // res = im + tmp * factor
                                            CudaInvoke.Add(image16, tmp16, res8);
                                            // Despite the names, res8 holds the 16-bit sum and
                                            // res16 holds the clamped 8-bit result.
                                            res8.ConvertTo(res16, DepthType.Cv8U);

                                            if (testForBlackFrame)
                                            {
                                                var csa = CudaInvoke.CountNonZero(res16);
                                                if (csa == 0)
                                                {
                                                    isBlackFrame = true;
                                                }
                                            }

                                            return res16.ToMat();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                using Mat im = new Mat(image.Mat, new Rectangle(0, 0, image.Width, image.Height));
                using Mat im16 = new Mat();

                using Mat matRef = new Mat(mataRef.Mat, new Rectangle(0, 0, mataRef.Width, mataRef.Height));
                using Mat ref16 = new Mat();
                using Mat tmp16 = new Mat();
                using Mat res8 = new Mat();
                // res16 is returned to the caller, who must dispose it.
                Mat res16 = new Mat();

                // convert image from 8U to 16S
                im.ConvertTo(im16, DepthType.Cv16S);
                matRef.ConvertTo(ref16, DepthType.Cv16S);

                // res = (im - ref)
                CvInvoke.Subtract(im16, ref16, tmp16);

                // tmp = (()im-ref) * factor)
                CvInvoke.Multiply(tmp16, _tmpArray, res8, _factor);

                // res = im + tmp * factor
                CvInvoke.Add(im16, res8, res16);

                // convert back from 16S to 8U
                res16.ConvertTo(res16, DepthType.Cv8U);

                if (testForBlackFrame)
                {
                    var csa = CvInvoke.CountNonZero(res16)
                        ;
                    if (csa == 0)
                    {
                        isBlackFrame = true;
                        _logger?.LogTrace($"GetAmplifiedFrame_Reference: CvInvoke.CountNonZero is '{csa}'");
                    }
                }

                return res16;
            }
        }

        public void Cleanup()
        {
            // Cleanup leaves _removeImage and _currentAddImage undisposed.
            if (_useCuda)
            {
                _cudaSum_32?.Dispose();
                _cudaRef_16?.Dispose();
                _cudaSum_8?.Dispose();
            }

            _ref_8?.Dispose();
            _ref_16?.Dispose();
            _sum_32?.Dispose();
            _tmp_32?.Dispose();
            _tmpArray?.Dispose();
        }
    }
}
