/*
 * Turns a 12-bit frame into a display frame in three steps. Each pixel is moved away from a
 * reference frame by ampFactor times its difference, shifted by a brightness step, and then mapped
 * either linearly or through a low/high threshold window. Short overloads fill in the full
 * threshold range or allocate the output, then call the full versions. When the
 * PyramidAmplification singleton is active, the full versions hand the work to it; otherwise each
 * pixel is processed independently inside Parallel.For. Gray variants write bytes, while color
 * variants keep 12-bit values in a pooled buffer and convert them, by rotation, into an Image plus
 * a 16-bit grayscale copy.
 */
using System.Drawing;
using System.Threading.Tasks;

using LorraRex.ConvertImage;
using QUAVIREX.Common;
using LorraRex;


namespace QUAVIREX.Calculations
{
    public class AmplificationUtility
    {
        /// <summary>
        /// Allocates one byte per input pixel. Returns null instead of false when the input is null
        /// or when the full overload rejects the sizes.
        /// </summary>
        public static byte[] CalculateAmplifiedFrame(ushort width, ushort height, ushort[] frameBytes, ushort[] refFrame, double ampFactor, int brightnessLevel, int threshold_low, int threshold_high, bool inParallel = true)
        {
            if (frameBytes == null) { return null; }
            byte[] amplifiedFrame = new byte[frameBytes.Length];

            if (CalculateAmplifiedFrame(width, height, frameBytes, refFrame, ampFactor, brightnessLevel, threshold_low, threshold_high, amplifiedFrame, inParallel))
                return amplifiedFrame;

            return null;
        }

        public static bool CalculateAmplifiedFrame(ushort width, ushort height, ushort[] frameBytes, ushort[] refFrame, 
            double ampFactor, int brightnessLevel, byte[] adjustedFrame, bool inParallel = true)
        {
            // With the pyramid inactive, passing THRESHOLD_MIN and THRESHOLD_MAX selects the plain
            // shift-to-8-bit loop rather than the thresholding one.
            return CalculateAmplifiedFrame(width, height, frameBytes, refFrame, ampFactor, brightnessLevel, ThresholdMapping.THRESHOLD_MIN, ThresholdMapping.THRESHOLD_MAX, adjustedFrame, inParallel);
        }

        public static bool CalculateAmplifiedFrame(ushort width, ushort height, ushort[] frameBytes, ushort[] refFrame, 
            double ampFactor, int brightnessLevel, int threshold_low, int threshold_high, byte[] adjustedFrame, bool inParallel = true)
        {
            // refFrame may be null, in which case values are only bounded, shifted and mapped.
            // When refFrame is given, it and adjustedFrame must each match frameBytes in length.
            if (frameBytes == null || (refFrame != null && frameBytes.Length != refFrame.Length) || (adjustedFrame == null || adjustedFrame.Length != frameBytes.Length))
                return false;

            if (PyramidAmplification.Instance.Active)
            {
                // Levels are applied again from the singleton's own PyramidLayers before every
                // frame.
                PyramidAmplification.Instance.SetLevels(PyramidAmplification.Instance.PyramidLayers);
                PyramidAmplification.Instance.AmplifyFrame(frameBytes, refFrame, adjustedFrame, null, width, height, ampFactor, brightnessLevel, threshold_low, threshold_high);
            }
            else
            {
                // -1 leaves the degree of parallelism to the scheduler, while 1 still uses
                // Parallel.For but runs one iteration at a time.
                ParallelOptions po = new ParallelOptions() { MaxDegreeOfParallelism = inParallel ? -1 : 1 };

                // Only exact equality with both full-range constants picks the plain loop; any
                // other pair goes through the threshold mapping.
                if (threshold_low == ThresholdMapping.THRESHOLD_MIN && threshold_high == ThresholdMapping.THRESHOLD_MAX)
                {
                    // Each iteration reads and writes only index i, so iterations share no state.
                    // The final >> 4 maps 0..4095 onto 0..255, so for example 2500 becomes 156.
                    Parallel.For(0, frameBytes.Length, po, (int i, ParallelLoopState loopState) =>
                    {

                        int amplifiedVal;
                        // amplify
                        if (refFrame != null)
                        {
                            // The int difference of two 12-bit values stays within ±4095, so the
                            // cast to short keeps it exactly, and a negative delta darkens the
                            // pixel.
                            short delta = (short)(frameBytes[i] - refFrame[i]);
                            // The sum is truncated toward zero. Frame 2000, ref 1900 and factor 3
                            // give 2300, while delta -3 with factor 2.5 gives 1992.5, which
                            // becomes 1992.
                            amplifiedVal = (int)(frameBytes[i] + (delta * ampFactor));
                        }
                        else
                        {
                            amplifiedVal = frameBytes[i];
                        }

                        // floor and bound
                        if (amplifiedVal < 0) amplifiedVal = 0;
                        else if (amplifiedVal > 4095) amplifiedVal = 4095;
                        else
                        {
                            // brightness modification
                            amplifiedVal += 200 * brightnessLevel;
                            // Brightness is added only when the amplified value already lay inside
                            // 0..4095, so a pixel clamped to 4095 stays 4095 even with a negative
                            // level. Each level is 200 counts, so 2300 at level 1 becomes 2500.
                            if (amplifiedVal > 4095) amplifiedVal = 4095;
                            else if (amplifiedVal < 0) amplifiedVal = 0;
                        }

                        // rescale to 8-Bit
                        adjustedFrame[i] = (byte)(amplifiedVal >> 4);

                    });
                }
                else
                {
                    // After the same amplify, clamp and brightness steps, values below
                    // threshold_low go to the 8-bit minimum and those above threshold_high go to
                    // the 8-bit maximum. Values in between are stretched over 0..255 and
                    // truncated: with thresholds 1000 and 3000, a value of 2000 gives 0.5 × 255,
                    // which becomes 127.
                    Parallel.For(0, frameBytes.Length, po, (int i, ParallelLoopState loopState) =>
                    {
                        int amplifiedVal;
                        byte adjustedVal;

                        // amplify
                        if (refFrame != null)
                        {
                            short delta = (short)(frameBytes[i] - refFrame[i]);
                            amplifiedVal = (int)(frameBytes[i] + (delta * ampFactor));
                        }
                        else
                        {
                            amplifiedVal = frameBytes[i];
                        }

                        // floor and bound
                        if (amplifiedVal < 0) amplifiedVal = 0;
                        else if (amplifiedVal > 4095) amplifiedVal = 4095;
                        else
                        {
                            // brightness modification
                            amplifiedVal += 200 * brightnessLevel;
                            // The thresholds are compared against this 12-bit value after
                            // brightness, not against an 8-bit result.
                            if (amplifiedVal > 4095) amplifiedVal = 4095;
                            else if (amplifiedVal < 0) amplifiedVal = 0;
                        }

                        // threshold
                        if (amplifiedVal < threshold_low)
                            adjustedVal = ThresholdMapping.THRESHOLD_MIN_8_BIT;
                        else if (amplifiedVal > threshold_high)
                            adjustedVal = ThresholdMapping.THRESHOLD_MAX_8_BIT;
                        else
                            adjustedVal = (byte)(((double)(amplifiedVal - threshold_low) / (threshold_high - threshold_low)) * 255);

                        // store
                        adjustedFrame[i] = adjustedVal;

                    });
                }
            }
            return true;
        }

        /// <summary>
        /// Region counterpart of the array-returning overload; regionMask needs one entry per
        /// pixel.
        /// </summary>
        public static byte[] CalculateAmplifiedRegionFrame(ushort width, ushort height, ushort[] frameBytes, ushort[] refFrame, 
            byte[] regionMask, double ampFactor, int brightnessLevel, int threshold_low, int threshold_high)
        {
            if (frameBytes == null) { return null; }
            byte[] amplifiedFrame = new byte[frameBytes.Length];

            if (CalculateAmplifiedRegionFrame(width, height, frameBytes, refFrame, regionMask, ampFactor, brightnessLevel, threshold_low, threshold_high, amplifiedFrame))
                return amplifiedFrame;

            return null;
        }

        public static bool CalculateAmplifiedRegionFrame(ushort width, ushort height, ushort[] frameBytes, ushort[] refFrame,
            byte[] regionMask, double ampFactor, int brightnessLevel, byte[] adjustedFrame)
        {
            return CalculateAmplifiedRegionFrame(width, height, frameBytes, refFrame, regionMask, ampFactor, brightnessLevel,
                ThresholdMapping.THRESHOLD_MIN, ThresholdMapping.THRESHOLD_MAX, adjustedFrame);
        }

        public static bool CalculateAmplifiedRegionFrame(ushort width, ushort height, ushort[] frameBytes, ushort[] refFrame, 
            byte[] regionMask, double ampFactor, int brightnessLevel, int threshold_low, int threshold_high, byte[] adjustedFrame)
        {
            // Besides the checks of the full-frame version, a null or wrongly sized mask also
            // returns false.
            if (frameBytes == null || regionMask == null || regionMask.Length != frameBytes.Length ||
                (refFrame != null && refFrame.Length != frameBytes.Length) ||
                (adjustedFrame == null || adjustedFrame.Length != frameBytes.Length))
                return false;

            if (PyramidAmplification.Instance.Active)
            {
                PyramidAmplification.Instance.SetLevels(PyramidAmplification.Instance.PyramidLayers);
                PyramidAmplification.Instance.AmplifyFrame(frameBytes, refFrame, adjustedFrame, regionMask, width, height, ampFactor, brightnessLevel, threshold_low, threshold_high);
            }
            else
            {
                // These loops take no ParallelOptions, so region processing always runs at the
                // default degree of parallelism.
                if (threshold_low == ThresholdMapping.THRESHOLD_MIN && threshold_high == ThresholdMapping.THRESHOLD_MAX)
                {
                    Parallel.For(0, frameBytes.Length, (int i, ParallelLoopState loopState) =>
                    {

                        int amplifiedVal;
                        // amplify
                        if (regionMask[i] != 0 && refFrame != null)
                        {
                            short delta = (short)(frameBytes[i] - refFrame[i]);
                            amplifiedVal = (int)(frameBytes[i] + (delta * ampFactor));
                        }
                        else
                        {
                            // Outside the mask (entry 0) the raw value is kept, yet it still gets
                            // the brightness shift and output mapping. The whole frame is
                            // brightened, but only the masked area is amplified.
                            amplifiedVal = frameBytes[i];
                        }

                        // floor and bound
                        if (amplifiedVal < 0) amplifiedVal = 0;
                        else if (amplifiedVal > 4095) amplifiedVal = 4095;
                        else
                        {
                            // brightness modification
                            amplifiedVal += 200 * brightnessLevel;
                            if (amplifiedVal > 4095) amplifiedVal = 4095;
                            else if (amplifiedVal < 0) amplifiedVal = 0;
                        }

                        // rescale to 8-Bit
                        adjustedFrame[i] = (byte)(amplifiedVal >> 4);

                    });
                }
                else
                {
                    // Uses the same window stretch as the full-frame threshold loop, with the mask
                    // deciding which pixels are amplified first.
                    Parallel.For(0, frameBytes.Length, (int i, ParallelLoopState loopState) =>
                    {
                        int amplifiedVal;
                        byte adjustedVal;

                        // amplify
                        if (regionMask[i] != 0 && refFrame != null)
                        {
                            short delta = (short)(frameBytes[i] - refFrame[i]);
                            amplifiedVal = (int)(frameBytes[i] + (delta * ampFactor));
                        }
                        else
                        {
                            amplifiedVal = frameBytes[i];
                        }

                        // floor and bound
                        if (amplifiedVal < 0) amplifiedVal = 0;
                        else if (amplifiedVal > 4095) amplifiedVal = 4095;
                        else
                        {
                            // brightness modification
                            amplifiedVal += 200 * brightnessLevel;
                            if (amplifiedVal > 4095) amplifiedVal = 4095;
                            else if (amplifiedVal < 0) amplifiedVal = 0;
                        }

                        // threshold
                        if (amplifiedVal < threshold_low)
                            adjustedVal = ThresholdMapping.THRESHOLD_MIN_8_BIT;
                        else if (amplifiedVal > threshold_high)
                            adjustedVal = ThresholdMapping.THRESHOLD_MAX_8_BIT;
                        else
                            adjustedVal = (byte)(((double)(amplifiedVal - threshold_low) / ((double)threshold_high - (double)threshold_low)) * 255);

                        // store
                        adjustedFrame[i] = adjustedVal;

                    });
                }
            }
            return true;
        }

        // CalculateAmplifiedFrameColor
        public static Image CalculateAmplifiedFrameColor(ushort width, ushort height, ushort[] frameBytes, ushort[] refFrame,
            double ampFactor, int brightnessLevel, enFrameOrientation rotation, ushort[] grayscaleVals, bool inParallel = true)
        {
            // With the pyramid inactive, this full-range form stores the clamped 12-bit results
            // unstretched.
            return CalculateAmplifiedFrameColor(width, height, frameBytes, refFrame, ampFactor, brightnessLevel,
                ThresholdMapping.THRESHOLD_MIN, ThresholdMapping.THRESHOLD_MAX, rotation, grayscaleVals, inParallel);
        }

        // new method that returns grayscale
        public static Image CalculateAmplifiedFrameColor(ushort width, ushort height, ushort[] frameBytes, ushort[] refFrame,
            double ampFactor, int brightnessLevel, int threshold_low, int threshold_high, enFrameOrientation rotation,
            ushort[] grayscaleVals, bool inParallel = true)
        {
            // grayscaleVals may be null; when given, like refFrame, it must have one entry per
            // pixel.
            if (frameBytes == null || (refFrame != null && frameBytes.Length != refFrame.Length)) return null;
            if (grayscaleVals != null && grayscaleVals.Length != frameBytes.Length) return null;

            if (PyramidAmplification.Instance.Active)
            {
                PyramidAmplification.Instance.SetLevels(PyramidAmplification.Instance.PyramidLayers);
                // The pyramid fills a 16-bit buffer from the shared pool here instead of bytes,
                // and the buffer is returned as soon as the conversions finish.
                var amplifiedVals = BufferPool.Instance.GetU16Buffer("pyr_16", frameBytes.Length);
                PyramidAmplification.Instance.AmplifyFrame(frameBytes, refFrame, amplifiedVals, null, width, height, ampFactor, brightnessLevel, threshold_low, threshold_high);
                // convert the amplified frame to Color Image data
                Image output = ConvertBayerImageData.ConvertBayerWordsSixteenToColorImage(width, height, (int)rotation, amplifiedVals);
                // The grayscale output is built from the original frameBytes, not from the
                // amplified values, so it shows the unmodified frame.
                ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleSixteen(width, height, (int)rotation, frameBytes, grayscaleVals);
                BufferPool.Instance.ReleaseBuffer(amplifiedVals);
                return output;
            }

            ParallelOptions po = new ParallelOptions() { MaxDegreeOfParallelism = inParallel ? -1 : 1 };
            // This pooled buffer holds the per-pixel 12-bit results. It is returned to the pool
            // once both conversions have run, so it must not be touched after ReleaseBuffer.
            var amplifiedVals0 = BufferPool.Instance.GetU16Buffer("ampCol", frameBytes.Length);

            if (threshold_low == ThresholdMapping.THRESHOLD_MIN && threshold_high == ThresholdMapping.THRESHOLD_MAX)
            {

                // Runs the same amplify, clamp and brightness steps as the gray loop, but stores
                // the value without the shift, so the conversion sees the full 12-bit range.
                Parallel.For(0, frameBytes.Length, po, (int i, ParallelLoopState loopState) =>
                {

                    int amplifiedVal;

                    // amplify
                    if (refFrame != null)
                    {
                        short delta = (short)(frameBytes[i] - refFrame[i]);
                        amplifiedVal = (int)(frameBytes[i] + (delta * ampFactor));
                    }
                    else
                    {
                        amplifiedVal = frameBytes[i];
                    }

                    // floor and bound
                    if (amplifiedVal < 0) amplifiedVal = 0;
                    else if (amplifiedVal > 4095) amplifiedVal = 4095;
                    else
                    {
                        // brightness modification
                        amplifiedVal += 200 * brightnessLevel;
                        if (amplifiedVal > 4095) amplifiedVal = 4095;
                        else if (amplifiedVal < 0) amplifiedVal = 0;
                    }

                    // store
                    amplifiedVals0[i] = (ushort)amplifiedVal;

                });
            }
            else
            {
                // The window is stretched onto 0..4095 using the int THRESHOLD_MIN and
                // THRESHOLD_MAX, not the 8-bit constants. With thresholds 1000 and 3000, a value
                // of 2500 becomes 0.75 × 4095, which is 3071.
                Parallel.For(0, frameBytes.Length, po, (int i, ParallelLoopState loopState) =>
                {

                    int amplifiedVal, adjustedVal;

                    // amplify
                    if (refFrame != null)
                    {
                        short delta = (short)(frameBytes[i] - refFrame[i]);
                        amplifiedVal = (int)(frameBytes[i] + (delta * ampFactor));
                    }
                    else
                    {
                        amplifiedVal = frameBytes[i];
                    }

                    // floor and bound
                    if (amplifiedVal < 0) amplifiedVal = 0;
                    else if (amplifiedVal > 4095) amplifiedVal = 4095;
                    else
                    {
                        // brightness modification
                        amplifiedVal += 200 * brightnessLevel;
                        if (amplifiedVal > 4095) amplifiedVal = 4095;
                        else if (amplifiedVal < 0) amplifiedVal = 0;
                    }


                    // threshold
                    if (amplifiedVal < threshold_low)
                        adjustedVal = ThresholdMapping.THRESHOLD_MIN;
                    else if (amplifiedVal > threshold_high)
                        adjustedVal = ThresholdMapping.THRESHOLD_MAX;
                    else
                        adjustedVal = (int)(((double)(amplifiedVal - threshold_low) / (threshold_high - threshold_low)) * 4095);

                    // store
                    amplifiedVals0[i] = (ushort)adjustedVal;

                });
            }


            // convert the amplified frame to Image data
            Image found = ConvertBayerImageData.ConvertBayerWordsSixteenToColorImage(width, height, (int)rotation, amplifiedVals0);
            ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleSixteen(width, height, (int)rotation, frameBytes, grayscaleVals);
            BufferPool.Instance.ReleaseBuffer(amplifiedVals0);
            return found;
        }

        // region of interest amplification
        public static Image CalculateAmplifiedRegionFrameColor(ushort width, ushort height, ushort[] frameBytes, ushort[] refFrame,
            byte[] regionMask, double ampFactor, int brightnessLevel, enFrameOrientation rotation, ushort[] grayscaleVals)
        {
            return CalculateAmplifiedRegionFrameColor(width, height, frameBytes, refFrame, regionMask, ampFactor, brightnessLevel,
                ThresholdMapping.THRESHOLD_MIN , ThresholdMapping.THRESHOLD_MAX, rotation, grayscaleVals);
        }

        // region of interest amplification
        public static Image CalculateAmplifiedRegionFrameColor(ushort width, ushort height, ushort[] frameBytes, ushort[] refFrame,
            byte[] regionMask, double ampFactor, int brightnessLevel, int threshold_low, int threshold_high, enFrameOrientation rotation, ushort[] grayscaleVals)
        {
            // regionMask is read for every pixel in the loops below, so it must be non-null and
            // hold at least frameBytes.Length entries.
            if (frameBytes == null || (refFrame != null && frameBytes.Length != refFrame.Length)) return null;
            if (grayscaleVals != null && grayscaleVals.Length != frameBytes.Length) return null;

            if (PyramidAmplification.Instance.Active)
            {
                PyramidAmplification.Instance.SetLevels(PyramidAmplification.Instance.PyramidLayers);
                // prepare buffer
                var amplifiedVals1 = new ushort[frameBytes.Length];
                PyramidAmplification.Instance.AmplifyFrame(frameBytes, refFrame, amplifiedVals1, regionMask, width, height, ampFactor, brightnessLevel, threshold_low, threshold_high);
                // convert the amplified frame to Color Image data
                Image output = ConvertBayerImageData.ConvertBayerWordsSixteenToColorImage(width, height, (int)rotation, amplifiedVals1);
                // As in the full-frame color version, the grayscale here comes from the raw frame
                // rather than the amplified values.
                ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleSixteen(width, height, (int)rotation, frameBytes, grayscaleVals);
                BufferPool.Instance.ReleaseBuffer(amplifiedVals1);
                return output;
            }

            var amplifiedVals = BufferPool.Instance.GetU16Buffer("ampCol", frameBytes.Length);


            if (threshold_low == ThresholdMapping.THRESHOLD_MIN && threshold_high == ThresholdMapping.THRESHOLD_MAX)
            {

                // Uses the default parallelism, and amplification applies only where the mask
                // entry is nonzero and a reference exists.
                Parallel.For(0, frameBytes.Length, (int i, ParallelLoopState loopState) =>
                {

                    int amplifiedVal;

                    // amplify
                    if (regionMask[i] != 0 && refFrame != null)
                    {
                        short delta = (short)(frameBytes[i] - refFrame[i]);
                        amplifiedVal = (int)(frameBytes[i] + (delta * ampFactor));
                    }
                    else
                    {
                        amplifiedVal = frameBytes[i];
                    }

                    // floor and bound
                    if (amplifiedVal < 0) amplifiedVal = 0;
                    else if (amplifiedVal > 4095) amplifiedVal = 4095;
                    else
                    {
                        // brightness modification
                        amplifiedVal += 200 * brightnessLevel;
                        if (amplifiedVal > 4095) amplifiedVal = 4095;
                        else if (amplifiedVal < 0) amplifiedVal = 0;
                    }

                    // store
                    amplifiedVals[i] = (ushort)amplifiedVal;

                });
            }
            else
            {
                // Stretches the threshold window onto 0..4095 as in the full-frame color version,
                // with the mask limiting amplification.
                Parallel.For(0, frameBytes.Length, (int i, ParallelLoopState loopState) =>
                {

                    int amplifiedVal, adjustedVal;

                    // amplify
                    if (regionMask[i] != 0 && refFrame != null)
                    {
                        short delta = (short)(frameBytes[i] - refFrame[i]);
                        amplifiedVal = (int)(frameBytes[i] + (delta * ampFactor));
                    }
                    else
                    {
                        amplifiedVal = frameBytes[i];
                    }

                    // floor and bound
                    if (amplifiedVal < 0) amplifiedVal = 0;
                    else if (amplifiedVal > 4095) amplifiedVal = 4095;
                    else
                    {
                        // brightness modification
                        amplifiedVal += 200 * brightnessLevel;
                        if (amplifiedVal > 4095) amplifiedVal = 4095;
                        else if (amplifiedVal < 0) amplifiedVal = 0;
                    }


                    // threshold
                    if (amplifiedVal < threshold_low)
                        adjustedVal = ThresholdMapping.THRESHOLD_MIN;
                    else if (amplifiedVal > threshold_high)
                        adjustedVal = ThresholdMapping.THRESHOLD_MAX;
                    else
                        adjustedVal = (int)(((double)(amplifiedVal - threshold_low) / ((double)threshold_high - (double)threshold_low)) * 4095);

                    // store
                    amplifiedVals[i] = (ushort)adjustedVal;

                });
            }

            // convert the amplified frame to Image data
            Image found = ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleSixteenWithImage(width, height, (int)rotation, amplifiedVals, grayscaleVals);
            // One conversion call receives both the amplified buffer and grayscaleVals, unlike the
            // pyramid branch, which builds the grayscale from the raw frame. The pooled buffer is
            // released only after that call.
            BufferPool.Instance.ReleaseBuffer(amplifiedVals);
            return found;
        }
    }
}
