/*
 * Sends each image-conversion call to a native routine chosen for the current operating system.
 * Each public method calls PlatformHelper.IsLinux() and, when it is true, passes its arguments
 * unchanged to the matching method of ConvertImageInvokeLinux. Otherwise it passes them to
 * ConvertImageInvokeWindows. The callee's result comes back as is. The class holds no state, so
 * the methods can be called in any order, and pointers and counts go through without checks or
 * copies.
 */
using LorraRex.ConvertImage;

namespace LorraRex.Convert
{
    /// <summary>
    /// Gives callers one set of names for both platforms, because several Linux entry points use
    /// shorter names, such as Data12BitTo16Bit.
    /// </summary>
    public static class ConvertImageInvoke
    {
        /// <summary>
        /// Only raw addresses are passed on, so the caller owns both buffers and must keep them
        /// fixed in memory until the call returns.
        /// </summary>
        public static unsafe byte ConvertBytes16BitUpperTo12Bit(byte* bytes16, uint nBytes16, byte* bytes12)
        {
            // Nothing here caches the result, so the platform is looked up on every call and
            // follows whatever PlatformHelper reports at that moment.
            if (PlatformHelper.IsLinux())
            {
                return ConvertImageInvokeLinux.ConvertBytes16bitUpperTo12bit(bytes16, nBytes16, bytes12);
            }
            // This branch runs on any platform where IsLinux is false, not only on Windows.
            return ConvertImageInvokeWindows.ConvertBytes16BitUpperTo12Bit(bytes16, nBytes16, bytes12);
        }

        /// <summary>
        /// This layer does not check for null or length, so making sure the words16 buffer is large
        /// enough for nBytes12 of input falls to the caller and the native routine.
        /// </summary>
        public static unsafe byte ConvertImageData12BitTo16Bit(byte* bytes12, uint nBytes12, ushort* words16)
        {
            if (PlatformHelper.IsLinux())
            {
                return ConvertImageInvokeLinux.Data12BitTo16Bit(bytes12, nBytes12, words16);
            }
            return ConvertImageInvokeWindows.ConvertImageData12BitTo16Bit(bytes12, nBytes12, words16);
        }

        public static unsafe byte ConvertImageData12BitTo8Bit(byte* bytes12, uint nBytes12, byte* bytes8)
        {
            if (PlatformHelper.IsLinux())
            {
                return ConvertImageInvokeLinux.Data12BitTo8Bit(bytes12, nBytes12, bytes8);
            }
            return ConvertImageInvokeWindows.ConvertImageData12BitTo8Bit(bytes12, nBytes12, bytes8);
        }

        public static unsafe byte ConvertImageData16BitTo12Bit(ushort* words16, uint nWords16, byte* bytes12)
        {
            if (PlatformHelper.IsLinux())
            {
                return ConvertImageInvokeLinux.Data16BitTo12Bit(words16, nWords16, bytes12);
            }
            return ConvertImageInvokeWindows.ConvertImageData16BitTo12Bit(words16, nWords16, bytes12);
        }

        /// <summary>
        /// Here the 16-bit source is a byte pointer with a byte count, while
        /// ConvertImageData16BitTo12Bit takes a ushort pointer, so callers that hold ushort data
        /// need a pointer cast.
        /// </summary>
        public static unsafe byte ConvertImageData16BitTo8Bit(byte* bytes16, uint nBytes, byte* bytes8)
        {
            if (PlatformHelper.IsLinux())
            {
                return ConvertImageInvokeLinux.Data16BitTo8Bit(bytes16, nBytes, bytes8);
            }
            return ConvertImageInvokeWindows.ConvertImageData16BitTo8Bit(bytes16, nBytes, bytes8);
        }

        public static unsafe byte ConvertImageData8BitTo16Bit(byte* bytes8, uint nBytes, ushort* words16)
        {
            if (PlatformHelper.IsLinux())
            {
                return ConvertImageInvokeLinux.Data8BitTo16Bit(bytes8, nBytes, words16);
            }
            return ConvertImageInvokeWindows.ConvertImageData8BitTo16Bit(bytes8, nBytes, words16);
        }

        /// <summary>
        /// This method and the next one take the same parameters: a source pointer, its byte count
        /// and a destination pointer. They differ only in which native routine runs.
        /// </summary>
        public static unsafe byte ConvertImageDataBasler12BitTo12Bit(byte* bytes12, uint nBytes12, byte* pgBytes12)
        {
            if (PlatformHelper.IsLinux())
            {
                return ConvertImageInvokeLinux.ConvertImageDataBasler12BitTo12Bit(bytes12, nBytes12, pgBytes12);
            }
            return ConvertImageInvokeWindows.ConvertImageDataBasler12BitTo12Bit(bytes12, nBytes12, pgBytes12);
        }

        public static unsafe byte ConvertImageDataPixelink12BitTo12Bit(byte* bytes12, uint nBytes12, byte* pgBytes12)
        {
            if (PlatformHelper.IsLinux())
            {
                return ConvertImageInvokeLinux.ConvertImageDataPixelink12BitTo12Bit(bytes12, nBytes12, pgBytes12);
            }
            return ConvertImageInvokeWindows.ConvertImageDataPixelink12BitTo12Bit(bytes12, nBytes12, pgBytes12);
        }

        /// <summary>
        /// The pointer returned here comes straight from the native side, and this class neither
        /// allocates nor frees the memory behind it.
        /// </summary>
        public static unsafe byte* ConvertPointer16BitTo8Bit(ushort* ptr)
        {
            if (PlatformHelper.IsLinux())
            {
                return ConvertImageInvokeLinux.ConvertPointer16BitTo8Bit(ptr);
            }
            return ConvertImageInvokeWindows.ConvertPointer16BitTo8Bit(ptr);
        }

        /// <summary>
        /// This is the counterpart of the method above. It takes a byte pointer, hands back a
        /// ushort pointer from the native side, and adds no bounds or lifetime handling.
        /// </summary>
        public static unsafe ushort* ConvertPointer8BitTo16Bit(byte* ptr)
        {
            if (PlatformHelper.IsLinux())
            {
                return ConvertImageInvokeLinux.ConvertPointer8BitTo16Bit(ptr);
            }
            return ConvertImageInvokeWindows.ConvertPointer8BitTo16Bit(ptr);
        }

        /// <summary>
        /// Like ConvertImageData16BitTo12Bit, this takes a ushort source and a word count, but it
        /// is sent to a separate TIFF-specific native entry point.
        /// </summary>
        public static unsafe byte ConvertTiffData16BitTo12Bit(ushort* words16, uint nWords16, byte* bytes12)
        {
            if (PlatformHelper.IsLinux())
            {
                return ConvertImageInvokeLinux.ConvertTiffData16BitTo12Bit(words16, nWords16, bytes12);
            }
            return ConvertImageInvokeWindows.ConvertTiffData16BitTo12Bit(words16, nWords16, bytes12);
        }

        public static unsafe byte ConvertTiffData16BitTo8Bit(ushort* words16, uint nWords16, byte* bytes8)
        {
            if (PlatformHelper.IsLinux())
            {
                return ConvertImageInvokeLinux.ConvertTiffData16BitTo8Bit(words16, nWords16, bytes8);
            }
            return ConvertImageInvokeWindows.ConvertTiffData16BitTo8Bit(words16, nWords16, bytes8);
        }

        /// <summary>
        /// All eight arguments keep their order on both paths. This layer does not check that roiX
        /// plus roiW fits within imgW, or that roiY plus roiH fits within imgH.
        /// </summary>
        public static unsafe byte Roi16BitFromImageData12Bit(byte* bytes12, uint imgW, uint imgH,
                                                             uint roiX, uint roiY, uint roiW,
                                                             uint roiH, ushort* words16)
        {
            if (PlatformHelper.IsLinux())
            {
                return ConvertImageInvokeLinux.Roi16BitFromImageData12Bit(bytes12, imgW, imgH,
                                                                          roiX, roiY, roiW, roiH, words16);
            }
            return ConvertImageInvokeWindows.Roi16BitFromImageData12Bit(bytes12, imgW, imgH,
                                                                        roiX, roiY, roiW, roiH, words16);
        }

        /// <summary>
        /// This method matches the one above but reads an 8-bit source, and it likewise leaves all
        /// region checks to the native side.
        /// </summary>
        public static unsafe byte Roi16BitFromImageData8Bit(byte* bytes8, uint imgW, uint imgH,
                                                            uint roiX, uint roiY, uint roiW,
                                                            uint roiH, ushort* words16)
        {
            if (PlatformHelper.IsLinux())
            {
                return ConvertImageInvokeLinux.Roi16BitFromImageData8Bit(bytes8, imgW, imgH,
                                                                         roiX, roiY, roiW, roiH, words16);
            }
            return ConvertImageInvokeWindows.Roi16BitFromImageData8Bit(bytes8, imgW, imgH,
                                                                       roiX, roiY, roiW, roiH, words16);
        }
    }
}
