/**
*   @brief FileSegment class definition. Allows segmentation of recordings by chunking images across multiple files.
*/
using System;
using System.Diagnostics;

using QUAVIREX.Common;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using Emgu.CV.CvEnum;
using System.Drawing;
using System.Drawing.Imaging;

namespace ImageAccess
{
    /// <summary>
    /// Wraps one segment file opened through ImageFileAccess. Indices inside the file start at
    /// zero, while callers use recording-wide indices. _segmentOffset is the recording-wide index
    /// of this file's first image, and reads subtract it: with offset 1000, ReadImage(1005) reads
    /// local image 5.
    /// </summary>
    public class FileSegment
    {
        private ImageFileAccess _ifa;

        /// <summary>
        /// Holds the next local index AddImage will write. Because it starts at zero and rises by
        /// one per image, it is also the image count used by NumImages, UpdateSegment and
        /// GetFrameIndices.
        /// </summary>
        private UInt32 _availableImgIndex;

        private UInt64 _segmentOffset;

        private string _segmentFilename;

        private string QUAVIREX_EXT = ".quavirex";

        private RecordingProperties _recProps;

        /// <summary>
        /// DateTime.MinValue marks a segment with no dated image yet. AddImage replaces the start
        /// only while it still holds that value.
        /// </summary>
        private DateTime _startDateTime;

        private DateTime _endDateTime;

        /// <summary>
        /// Guards UpdateSegment and CloseSegment so each acts only on an open file, and lets
        /// OpenSegment skip a reopen.
        /// </summary>
        private Boolean _segmentOpen;

        /// <summary>
        /// Creates a new, empty segment file named "&lt;directory&gt;&lt;index&gt;.quavirex". The
        /// directory string is concatenated as given, so it must already end with a path separator.
        /// </summary>
        public FileSegment(UInt32 segmentIndex, UInt64 segmentOffset, UInt32 width, UInt32 height, enImageFormat imageFormat, string cameraModel, string strDirectory)
        {
            _ifa = new ImageFileAccess();

            _segmentFilename = strDirectory + segmentIndex.ToString() + QUAVIREX_EXT;

            _segmentOffset = segmentOffset;

            // Only width, height, format and camera model come from the arguments; the rest are
            // zeros, empty strings, nulls or fixed enum values. Width and height are narrowed to
            // UInt16 without a check, so 70000 would be stored as 4464.
            _recProps = new RecordingProperties((UInt16)width,     //uint16_t width
                                                (UInt16)height,    //uint16_t height
                                                0,                 //uint16_t xoffset
                                                0,                 //uint16_t yoffset
                                                0d,                //double framerate
                                                0d,                //double specFramerate
                                                0d,                //double actualFramerate
                                                0d, 
                                                0d,
                                                imageFormat,       //enImageFormat format
                                                string.Empty, 
                                                string.Empty, 
                                                string.Empty,
                                                0, 
                                                cameraModel, 
                                                string.Empty, 
                                                string.Empty, 
                                                string.Empty, 
                                                0.0, 0.0, 
                                                enDistanceUnits.INVALID, 
                                                0, 
                                                enLightingType.UNKNOWN, 
                                                enAcquisitionMode.NORMAL, 
                                                enAcquisitionType.UNKNOWN, 
                                                string.Empty, 
                                                60d, 
                                                0x00, 
                                                enFrameOrientation.NONE, 
                                                enFrameOrientation.NONE, 
                                                0, 
                                                enAnalogGain.UNKNOWN, 
                                                enBinning.UNKNOWN, 
                                                enAcquisitionDevice.UNKNOWN, 
                                                (double)0.0, 
                                                (double)0.0, 
                                                (double)0.0, 
                                                (double)0.0, 
                                                (double)0.0, 
                                                enTimeUnit.US, 
                                                0, 
                                                0, 
                                                0.0, 
                                                0,
                                                0,
                                                null,
                                                0d,
                                                null,
                                                enELensType.MANUAL,
                                                0f,
                                                0f,
                                                0f,
                                                null);

            // A failed initialisation is traced and then thrown, so no segment is built for a
            // file that could not be initialised.
            if (!_ifa.InitializeImageFile(_segmentFilename, _recProps, false))
            {
                Trace.WriteLine("FileSegment - " + strDirectory + ": Constructor - FAILED to InitializeImageFile!!!");

                throw new Exception("Failed to initialise '" + _segmentFilename + "'.");
            }

            // A new file has no images, so local indexing starts at zero and the span stays unset
            // until the first AddImage.
            _availableImgIndex = 0;

            _startDateTime = DateTime.MinValue;
            _endDateTime = DateTime.MinValue;

            _segmentOpen = true;
        }

        /// <summary>
        /// Reopens an existing segment file. Status 0 loads the stored properties and image count,
        /// and statuses 1 to 4 close the file and throw. Any other status throws nothing: the
        /// segment stays closed with zero images and MinValue dates, and OpenSegment can retry
        /// later.
        /// </summary>
        public FileSegment(int segmentIdx, UInt64 segmentOffset, string strDirectory, out UInt32 numImagesInSegment)
        {
            _segmentFilename = strDirectory + segmentIdx.ToString() + QUAVIREX_EXT;

            _segmentOffset = segmentOffset;

            _segmentOpen = false;

            numImagesInSegment = 0;

            _ifa = new ImageFileAccess();
            byte ret = _ifa.OpenImageFile(_segmentFilename, out _recProps);

            if ((ret == 0) /*QUAVIREX_STATUS_SUCCESS*/)
            {
                // The stored total becomes the next write index, so images added after reopening
                // go after the existing ones.
                _availableImgIndex = _recProps.TotalNumImages;
                numImagesInSegment = _recProps.TotalNumImages;
                if (numImagesInSegment > 0)
                {
                    // The span is rebuilt by reading the first and last frames only for their
                    // timestamps, and the pixel bytes are discarded. With 10 images, frames 0 and
                    // 9 are read.
                    Byte[] imgBytes;
                    _ifa.ReadRawImage(0, _recProps, out _startDateTime, out imgBytes);
                    _ifa.ReadRawImage(numImagesInSegment - 1, _recProps, out _endDateTime, out imgBytes);
                }
                else
                {
                    _startDateTime = DateTime.MinValue;
                    _endDateTime = DateTime.MinValue;
                }

                _segmentOpen = true;
            }
            else if (ret == 1 /* QUAVIREX_UNKNOWN_VERSION */)
            {
                // The file is closed before each throw so a failed open does not keep the file
                // handle.
                _ifa.CloseImageFile();

                throw new Exception("'Unknown Version' returned while trying to open '" + _segmentFilename + "'.");
            }
            else if (ret == 2 /* QUAVIREX_UNSUPPORTED_VERSION */)
            {
                _ifa.CloseImageFile();

                throw new Exception("Unsupported Version' returned while trying to open '" + _segmentFilename + "'.");
            }
            else if (ret == 3 /* QUAVIREX_NO_IMAGE_CHUNKS */)
            {
                _ifa.CloseImageFile();

                throw new Exception("Image Chunks Not Available' returned while trying to open '" + _segmentFilename + "'.");
            }
            else if (ret == 4 /* QUAVIREX_RDF_RECORD_NOT_FOUND */)
            {
                _ifa.CloseImageFile();

                throw new Exception("'" + _segmentFilename + "' QUAVIREX file not found.");
            }
        }

        /// <summary>
        /// Reopens only when the segment is closed and reports the resulting state. It reloads
        /// _recProps but keeps the image count and span already known.
        /// </summary>
        public Boolean OpenSegment()
        {
            if (_segmentOpen == false)
            {
                byte ret = _ifa.OpenImageFile(_segmentFilename, out _recProps);

                if ((ret == 0) /*QUAVIREX_STATUS_SUCCESS*/)
                {
                    _segmentOpen = true;
                }
                else
                {
                    _segmentOpen = false;
                }
            }

            return(_segmentOpen);
        }
 
        /// <summary>
        /// Writes at the current next index and then advances it, so successive calls use 0, 1, 2
        /// and so on in call order. The end time always follows the latest image, while the start
        /// is set once.
        /// </summary>
        public void AddImage(byte[] imgBytes, DateTime date)
        {
            _endDateTime = date;

            QUAVIREX_Image img = new QUAVIREX_Image(imgBytes, _availableImgIndex, date);
            _ifa.AddImageConcurrent(img);

            if (_startDateTime == DateTime.MinValue)
            {
                _startDateTime = date;
            }

            _availableImgIndex++;
        }

        public void ReadImage(UInt64 imgIdx, out Byte[] imgBytes, out DateTime imgDate)
        {
            // Converts the recording-wide index to a local one. imgIdx must be at or above the
            // offset, because otherwise the UInt64 subtraction wraps before the UInt32 cast.
            UInt32 offsetIdx = (UInt32)(imgIdx - _segmentOffset);
            _ifa.ReadRawImage(offsetIdx, _recProps, out imgDate, out imgBytes);

            return;
        }

        public void ReadImageROI(UInt64 imgIdx, Point roiPoint, Size roiSize, out DateTime imgDate, out Image<Gray, Byte> imageOut)
        {
            UInt32 offsetIdx = (UInt32)(imgIdx - _segmentOffset);
            // Uses the same index conversion as ReadImage, and the region arrives as an Emgu CV
            // Image<Gray, Byte>.
            _ifa.ReadRawImageROI(offsetIdx, _recProps, roiPoint, roiSize, out imgDate, out imageOut);

            return;
        }

        public void ReadImageIntoExistingByteArray(UInt64 imgIdx, Byte[] imgBytes, out DateTime imgDate)
        {
            // A null buffer throws ArgumentNullException naming imgBytes before the index
            // conversion or any file access. The caller keeps ownership of the array.
            if (imgBytes == null)
            {
                throw new ArgumentNullException("imgBytes");
            }

            UInt32 offsetIdx = (UInt32)(imgIdx - _segmentOffset);
            _ifa.ReadRawImageIntoExistingByteArray(offsetIdx, _recProps, out imgDate, imgBytes);

            return;
        }

        /// <summary>
        /// @brief Getter that returns the number of images currently in the segment file.
        /// </summary>
        public UInt32 NumImages
        {
            get
            {
                return _availableImgIndex;
            }
        }

        /// <summary>
        /// Writes the final image count into the file and closes it in one call, then marks the
        /// segment closed. A second call returns at once.
        /// </summary>
        public void UpdateSegment()
        {
            if (_segmentOpen == false)
            {
                return;
            }

            _ifa.UpdateAndCloseImageFile(_availableImgIndex);
            _segmentOpen = false;
        }

        /// <summary>
        /// Closes and then deletes without reading or changing the open flag.
        /// </summary>
        public void DeleteSegment()
        {
            _ifa.CloseImageFile();
            _ifa.DeleteCurrentRecording(true);
        }

        public void CloseSegment()
        {
            if (_segmentOpen == false)
            {
                return;
            }

            _ifa.CloseImageFile();
            _segmentOpen = false;
        }

        /// <summary>
        /// The end index is inclusive: offset 1000 with 10 images gives 1000 to 1009. With no
        /// images the end is one below the start, and with offset 0 the unsigned arithmetic wraps
        /// to UInt64.MaxValue.
        /// </summary>
        public void GetFrameIndices(out UInt64 startIdx, out UInt64 endIdx)
        {
            startIdx = _segmentOffset;
            endIdx = _segmentOffset + _availableImgIndex - 1;

            return;
        }

        /// <summary>
        /// Both values are DateTime.MinValue while the segment holds no images.
        /// </summary>
        public void GetSpan(out DateTime start, out DateTime end)
        {
            start = _startDateTime;
            end = _endDateTime;

            return;
        }
    }
}
