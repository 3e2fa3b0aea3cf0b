/*
 * Stores a camera's frames as a rolling set of FileSegment files in one folder per camera serial
 * number. It keeps at most _segmentGranularity segments and deletes the oldest when a new one is
 * needed. Frames get consecutive global indices and each segment covers a fixed count of them, so
 * reads find a segment by dividing the offset from the oldest segment's start. The object's own
 * fields are saved with BinaryFormatter to a .cdf file on Create and Close, and Open rebuilds the
 * segment queue from that file. Reads, Open, Close and segment creation in AddFrame run under
 * _lockObj.
 */
using Emgu.CV;
using Emgu.CV.Structure;
using ImageAccess;
using QUAVIREX.Common;
using LorraRex;
using LorraRex.Convert;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ImageAccess
{
    /// <summary>
    /// Only fields without NonSerialized are written by Serialize. Constructors do not run on
    /// deserialization, so a deserialized copy has a null queue, and Open only reads its fields.
    /// </summary>
    [Serializable]
    public class CircularRecording : ICircularRecording
    {
        #region Fields
        /// <summary>
        /// The oldest segment is at the head and the one being written is at the tail; ElementAt(0)
        /// and the last element are used throughout for those two roles.
        /// </summary>
        [NonSerializedAttribute]
        private ConcurrentQueue<FileSegment> _segmentQueue;     // Thread-Safe FIFO Data Structure
        /// <summary>
        /// Maximum number of segments kept on disk, and the divisor that splits maxFileSize among
        /// them in Create.
        /// </summary>
        private uint _segmentGranularity = 0;
        /// <summary>
        /// Global index the next added frame receives; it also becomes the start index of each new
        /// segment.
        /// </summary>
        private UInt64 _currentImageIndex = 0;
        /// <summary>
        /// Segment number of the oldest kept segment; it rises by one each time AddSegment evicts a
        /// segment.
        /// </summary>
        private uint _firstSegmentIndex = 0;
        /// <summary>
        /// Number the next created segment gets; Open reloads segments from the first number
        /// through this value minus one.
        /// </summary>
        private uint _nextSegmentIndex = 0;
        private uint _imgWidth = 0;
        private uint _imgHeight = 0;
        private double _frameRate = 0;
        private string _strBaseDir;
        private string _strSegmentDir;
        private string _cameraSerialNum;
        private string _cameraModel;
        private enImageFormat _imageFormat;
        private uint _imagesPerSegment = 0;
        /// <summary>
        /// Serialized like the other fields, so the binder must accept System.Object for the state
        /// file to load.
        /// </summary>
        private object _lockObj;

        private bool _fileOpen = false;
        private DateTime _overall_date_start;
        private UInt64 _overall_idx_start;
        private DateTime _overall_date_end;
        private UInt64 _overall_idx_end;
        /// <summary>
        /// Set by AddFrame so Close knows to call UpdateSegment on the newest segment.
        /// </summary>
        private bool _updateRequired = false;

        /// <summary>
        /// ReadFrame's one-frame cache: the index, bytes and date of the last frame it read.
        /// </summary>
        private UInt64 _last_frameIndex = 0;
        private byte[] _last_imgBytes = null;
        private DateTime _last_imgDate = DateTime.MinValue;

        /// <summary>
        /// Last ROI image, kept as a private copy; Close disposes it.
        /// </summary>
        private Image<Gray, Byte> _last_imageOut = null;
        [NonSerializedAttribute]
        private UInt64 _last_roiFrameIndex = 0;
        [NonSerializedAttribute]
        private Point _last_roiPoint;
        [NonSerializedAttribute]
        private Size _last_roiSize;
        [NonSerializedAttribute]
        private DateTime _last_roiDate = DateTime.MinValue;

        /// <summary>
        /// Segment receiving new frames; reads from it need no reopening.
        /// </summary>
        [NonSerializedAttribute]
        private FileSegment _segmentOpenForAdd;
        /// <summary>
        /// The one other segment kept open for reads; switching to another segment closes it first.
        /// </summary>
        [NonSerializedAttribute]
        private FileSegment _segmentOpenForRead;
        #endregion

        #region CTOR
        public CircularRecording()
        {
            _segmentQueue = new ConcurrentQueue<FileSegment>();
            _nextSegmentIndex = 0;
            _firstSegmentIndex = 0;
            _lockObj = new object();
            _overall_date_start = DateTime.MinValue;
            _overall_idx_start = 0;
            _overall_date_end = DateTime.MinValue;
            _overall_idx_end = 0;
            _updateRequired = false;
            _last_frameIndex = 0;
            _last_imgBytes = null;
            _last_imgDate = DateTime.MinValue;
            _last_imageOut = null;
            _segmentOpenForRead = null;
            _segmentOpenForAdd = null;
        }
        #endregion

        #region Properties


        #endregion

        #region ICircularRecording Members
        /// <summary>
        /// Must be called before Create, Exists, Delete or Serialize use the paths. The base
        /// directory needs a trailing separator because the segment path is plain concatenation:
        /// "/data/" with serial "123" gives "/data/123/".
        /// </summary>
        public void SetProperties(string cameraSerialNumber,
                                string cameraModel,
                                string fileSystemLocation,
                                uint segmentGranularity)
        {
            _cameraSerialNum = cameraSerialNumber;
            _cameraModel = cameraModel;
            _strBaseDir = fileSystemLocation;
            _strSegmentDir = _strBaseDir + cameraSerialNumber + Path.DirectorySeparatorChar;
            _segmentGranularity = segmentGranularity;
        }

        /// <summary>
        /// Discards any existing recording for this serial number, sizes the segments, marks the
        /// recording open and saves the state file; it always returns true.
        /// </summary>
        public bool Create(uint imgWidth,
                           uint imgHeight,
                           UInt64 maxFileSize,
                           enImageFormat imgFormat,
                           double framerate)
        {
            //Create the base directory if it does not already exist
            if (!Directory.Exists(_strBaseDir))
            {
                Directory.CreateDirectory(_strBaseDir);
            }
            // does serial number dir exist already?
            if (Directory.Exists(_strSegmentDir))
            {
                Directory.Delete(_strSegmentDir, true);
            }
            Directory.CreateDirectory(_strSegmentDir);

            _imgWidth = imgWidth;
            _imgHeight = imgHeight;
            _imageFormat = imgFormat;
            // 640 × 480 gives 307200 bytes; GRAYSCALE_210 takes 1.5 times that, 460800.
            uint bytes_per_image = (uint)(_imgWidth * _imgHeight);
            if (_imageFormat == enImageFormat.GRAYSCALE_210)
            {
                bytes_per_image = (uint)(bytes_per_image * 1.5);
            }

            // Splits the byte budget into frames, then across segments: 3,072,000,000 / 307200 =
            // 10000 frames, and a granularity of 10 makes that 1000 per segment. A granularity of
            // 0 throws DivideByZeroException here.
            _imagesPerSegment = (uint)(maxFileSize / bytes_per_image) / _segmentGranularity;
            // When one segment's share of the budget is smaller than a frame, the count is forced
            // to 2 frames per segment.
            if (_imagesPerSegment == 0)
            {
                _imagesPerSegment = 2;
            }
            _frameRate = framerate;
            _fileOpen = true;
            // The state file goes into the base directory, beside the per-camera folder, named as
            // the serial number plus ".cdf".
            Serialize(_strBaseDir, _cameraSerialNum);
            return true;
        }

        /// <summary>
        /// True only when the per-camera folder holds at least one file or subfolder; an empty
        /// folder counts as absent.
        /// </summary>
        public bool Exists()
        {
            if (!Directory.Exists(_strBaseDir))
            {
                return false;
            }
            if (!Directory.Exists(_strSegmentDir))
            {
                return false;
            }
            // check for files or dirs in dir
            if (Directory.GetFiles(_strSegmentDir).Length > 0)
            {
                return true;
            }
            if (Directory.GetDirectories(_strSegmentDir).Length > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes only the per-camera folder and its segments; the .cdf state file in the base
        /// directory remains.
        /// </summary>
        public void Delete()
        {
            if (!Directory.Exists(_strSegmentDir))
            {
                return;
            }
            Directory.Delete(_strSegmentDir, true);
        }

        /// <summary>
        /// filename is the full path of a state file written by Serialize. Open expects a freshly
        /// constructed object, since segments are appended to its queue, and it returns true even
        /// when some segments fail to load.
        /// </summary>
        public bool Open(string filename)
        {
            lock (_lockObj)
            {
                CircularRecording target = Deserialize(filename);
                _cameraSerialNum = target._cameraSerialNum;
                _cameraModel = target._cameraModel;
                _segmentGranularity = target._segmentGranularity;
                _currentImageIndex = target._currentImageIndex;
                _firstSegmentIndex = target._firstSegmentIndex;
                _nextSegmentIndex = target._nextSegmentIndex;
                _imgWidth = target._imgWidth;
                _imgHeight = target._imgHeight;

                _strBaseDir = target._strBaseDir;
                _strSegmentDir = target._strSegmentDir;
                _imagesPerSegment = target._imagesPerSegment;
                _imageFormat = target._imageFormat;

                // Every segment but the newest holds _imagesPerSegment frames, so the first one on
                // disk starts at its segment number times that count.
                UInt64 start_index_this_segment = (UInt64)_firstSegmentIndex * _imagesPerSegment;
                // Set by each FileSegment constructor to the number of frames that segment holds,
                // then added on to get the next segment's start.
                uint images_so_far_this_segment = 0;
                for (int idx = (int)_firstSegmentIndex; idx < _nextSegmentIndex; ++idx)
                {
                    try
                    {
                        // Start indices are rebuilt from the first segment's start by adding up
                        // the image counts, not from the saved global frame numbers.
                        FileSegment segment = new FileSegment(idx,
                                                              start_index_this_segment,
                                                              _strSegmentDir,
                                                              out images_so_far_this_segment);

                        _segmentQueue.Enqueue(segment);
                        // With a single segment, this first branch sets both the overall start and
                        // the overall end from it.
                        if (idx == _firstSegmentIndex)
                        {
                            segment.GetFrameIndices(out _overall_idx_start, out _overall_idx_end);
                            segment.GetSpan(out _overall_date_start, out _overall_date_end);
                        }
                        else if (idx == (_nextSegmentIndex - 1))
                        {
                            UInt64 start_idx_temp;
                            segment.GetFrameIndices(out start_idx_temp, out _overall_idx_end);
                            DateTime start_date_temp;
                            segment.GetSpan(out start_date_temp, out _overall_date_end);
                        }
                        
                        //keep the first segment in queue open for reading
                        if (idx == _firstSegmentIndex)
                        {
                            _segmentOpenForRead = segment;
                        }
                        else
                        {
                            segment.CloseSegment();
                        }
                        // For example, a segment starting at 5000 that holds 1000 frames makes the
                        // next start 6000.
                        start_index_this_segment = start_index_this_segment + images_so_far_this_segment;
                    }
                    catch (Exception ex)
                    {
                        // A segment that fails to load is traced and left out of the queue, and
                        // the start index is not advanced for it.
                        Trace.TraceError("CircularRecording.Open(" + filename + ") threw an exception '" + ex.Message + "'");
                    }
                }
            }
            _fileOpen = true;
            return true;
        }

        /// <summary>
        /// Returns at once when already closed; this flag test is made outside the lock.
        /// </summary>
        public void Close()
        {
            if (!_fileOpen)
            {
                return;
            }
            lock (_lockObj)
            {
                // Cleared first, so reads blocked on the lock see a closed recording once they get
                // in.
                _fileOpen = false;
                for (int idx = 0; idx < _segmentQueue.Count; ++idx)
                {
                    FileSegment segment = _segmentQueue.ElementAt(idx);
                    //Update the last file
                    if (_updateRequired && idx == _segmentQueue.Count - 1)
                    {
                        // Only the newest segment, the one frames were added to, is updated, and
                        // only once AddFrame has run on this object.
                        segment.UpdateSegment();
                    }
                    segment.CloseSegment();
                }
                _segmentOpenForRead = null;
                _segmentOpenForAdd = null;
                // State is saved after every segment is closed; the open-segment references are
                // NonSerialized, so nothing about them is stored.
                Serialize(_strBaseDir, _cameraSerialNum);
                // The cached image is disposed and the field is cleared.
                if (_last_imageOut != null)
                {
                    _last_imageOut.Dispose();
                    _last_imageOut = null;
                }
            }
        }

        public string CameraSerialNumber
        {
            get { return _cameraSerialNum; }
        }

        /// <summary>
        /// Appends one frame, opening a new segment on the first frame or when the newest segment
        /// is full. On a new recording indices run from 0: after three frames _overall_idx_end is 2
        /// and _currentImageIndex is 3.
        /// </summary>
        public void AddFrame(byte[] imgBytes, DateTime timestamp)
        {
            FileSegment addSeg = null;
            //If first image, then add a new segment for writing
            if (_segmentQueue.Count == 0)
            {
                // The empty-queue check is made before taking the lock; inside it, the first
                // segment also becomes the read segment if none is set.
                lock (_lockObj)
                {
                    addSeg = AddSegment(_nextSegmentIndex);
                    _nextSegmentIndex++;
                    _overall_date_start = timestamp;
                    _overall_idx_start = 0;
                    _segmentOpenForAdd = addSeg;
                    //if this is the first one also open for read
                    if (_segmentOpenForRead == null)
                    {
                        _segmentOpenForRead = addSeg;
                    }
                }
            }
            else  //otherwise check last queued segment to see if full, and if so add another segment
            {
                FileSegment lastSegment = _segmentQueue.ElementAt(_segmentQueue.Count - 1);
                if (lastSegment != null)
                {
                    // Start new file if we reached the size limit
                    if (lastSegment.NumImages == _imagesPerSegment)
                    {
                        lock (_lockObj)
                        {
                            // A segment counts as full at exactly _imagesPerSegment frames.
                            // UpdateSegment is called on it before the next segment is created,
                            // and if it is the read segment it is reopened.
                            lastSegment.UpdateSegment();
                            if (lastSegment == _segmentOpenForRead)
                            {
                                lastSegment.OpenSegment();
                            }
                            addSeg = AddSegment(_nextSegmentIndex);
                            _nextSegmentIndex++;
                            _segmentOpenForAdd = addSeg;
                        }
                    }
                    else
                    {
                        addSeg = lastSegment;
                    }
                }
            }

            // addSeg stays null only when the tail of the queue is null; the frame is then dropped
            // without advancing the index.
            if (addSeg != null)
            {
                addSeg.AddImage(imgBytes, timestamp);

                _overall_date_end = timestamp;
                _overall_idx_end = _currentImageIndex;
                _currentImageIndex++;
            }
            _updateRequired = true;
        }

        public uint TotalFramesStored
        {
            get { return 0; }
        }

        /// <summary>
        /// GetStart and GetEnd both report false, with MinValue and 0, when the recording is closed
        /// or holds no segment.
        /// </summary>
        public bool GetStart(out DateTime startDate, out UInt64 startIdx)
        {
            if ((_segmentQueue.Count == 0) || !_fileOpen)
            {
                startDate = DateTime.MinValue;
                startIdx = 0;
                return false;
            }
            startDate = _overall_date_start;
            startIdx = _overall_idx_start;
            return true;
        }

        public bool GetEnd(out DateTime endDate, out UInt64 endIdx)
        {
            if ((_segmentQueue.Count == 0) || !_fileOpen)
            {
                endDate = DateTime.MinValue;
                endIdx = 0;
                return false;
            }
            endDate = _overall_date_end;
            endIdx = _overall_idx_end;
            return true;
        }

        /// <summary>
        /// Finds the segment holding frameIndex, makes it the read segment if it is neither open
        /// segment, and reads the frame under the lock. The queue must hold at least one segment,
        /// and frameIndex must lie within the stored range.
        /// </summary>
        public bool ReadFrame(UInt64 frameIndex, out byte[] imgBytes, out DateTime imgDate)
        {
            lock (_lockObj)
            {    //Cover cases where we are looping over self too, make sure it is not open before other code runs
                if (!_fileOpen)
                {
                    imgBytes = null;
                    imgDate = DateTime.MinValue;
                    return false;
                }

                // A repeated request returns the same array object as before, not a copy. Because
                // _last_imgBytes starts null, index 0 is not served from the cache before a real
                // read.
                if (frameIndex == _last_frameIndex && (_last_imgBytes != null))
                {
                    imgBytes = _last_imgBytes;
                    imgDate = _last_imgDate;
                    return true;
                }

                FileSegment seg = _segmentQueue.ElementAt((int)0);
                UInt64 firstIdx, endIdx;
                seg.GetFrameIndices(out firstIdx, out endIdx);

                // Frames map to segments by equal size: with the oldest segment starting at 2000
                // and 1000 frames per segment, frame 3500 gives (3500 - 2000) / 1000 = 1, the
                // second queued segment.
                int idx = (int)((frameIndex - firstIdx) / _imagesPerSegment);
                if (_segmentQueue.Count > 0)
                {
                    seg = _segmentQueue.ElementAt(idx);
                }
                // Only one extra segment is open at a time: the previous read segment is closed
                // before another is opened.
                if (seg != _segmentOpenForRead && seg != _segmentOpenForAdd)
                {
                    if (_segmentOpenForRead != null)
                    {
                        _segmentOpenForRead.CloseSegment();
                    }
                    seg.OpenSegment();
                    _segmentOpenForRead = seg;
                }
                seg.ReadImage(frameIndex, out imgBytes, out imgDate);
                _last_frameIndex = frameIndex;
                _last_imgBytes = imgBytes;
                _last_imgDate = imgDate;
            }
            return true;
        }

        public bool ReadFrameROI(UInt64 frameIndex, Point roiPoint, Size roiSize, out DateTime imgDate, out Image<Gray, byte> imageOut)
        {
            lock (_lockObj)
            {    //Cover cases where we are looping over self too, make sure it is not open before other code runs
                if (!_fileOpen)
                {
                    imgDate = DateTime.MinValue;
                    imageOut = null;
                    return false;
                }

                // This cache matches the frame and region of the last ROI request.
                if ((frameIndex == _last_roiFrameIndex) && (roiPoint == _last_roiPoint) && (roiSize == _last_roiSize) && (_last_imageOut != null))
                {
                    imgDate = _last_roiDate;
                    // The caller gets its own copy, so disposing it leaves the cached image
                    // intact.
                    imageOut = _last_imageOut.Copy();
                    return true;
                }

                FileSegment seg = _segmentQueue.ElementAt((int)0);
                UInt64 firstIdx, endIdx;
                seg.GetFrameIndices(out firstIdx, out endIdx);

                int idx = (int)((frameIndex - firstIdx) / _imagesPerSegment);
                if (_segmentQueue.Count > 0)
                {
                    seg = _segmentQueue.ElementAt(idx);
                }
                if (seg != _segmentOpenForRead && seg != _segmentOpenForAdd)
                {
                    if (_segmentOpenForRead != null)
                    {
                        _segmentOpenForRead.CloseSegment();
                    }
                    seg.OpenSegment();
                    _segmentOpenForRead = seg;
                }
                seg.ReadImageROI(frameIndex, roiPoint, roiSize, out imgDate, out imageOut);
                // The cache keeps a copy separate from the one returned, and it is independent of
                // ReadFrame's byte cache.
                _last_imageOut = imageOut.Copy();
                _last_roiFrameIndex = frameIndex;
                _last_roiPoint = roiPoint;
                _last_roiSize = roiSize;
                _last_roiDate = imgDate;
            }
            return true;
        }
        
        /// <summary>
        /// Reads into the caller's array with the same segment lookup as ReadFrame, but neither
        /// uses nor updates either cache; a null array throws ArgumentNullException.
        /// </summary>
        public bool ReadFrameIntoExistingByteArray(UInt64 frameIndex, byte[] imgBytes, out DateTime imgDate)
        {
            if (imgBytes == null)
            {
                throw new ArgumentNullException("imgBytes");
            }

            lock (_lockObj)
            {    //Cover cases where we are looping over self too, make sure it is not open before other code runs
                if (!_fileOpen)
                {
                    imgDate = DateTime.MinValue;
                    return false;
                }



                FileSegment seg = _segmentQueue.ElementAt((int)0);
                UInt64 firstIdx, endIdx;
                seg.GetFrameIndices(out firstIdx, out endIdx);

                int idx = (int)((frameIndex - firstIdx) / _imagesPerSegment);
                if (_segmentQueue.Count > 0)
                {
                    seg = _segmentQueue.ElementAt(idx);
                }
                if (seg != _segmentOpenForRead && seg != _segmentOpenForAdd)
                {
                    if (_segmentOpenForRead != null)
                    {
                        _segmentOpenForRead.CloseSegment();
                    }
                    seg.OpenSegment();
                    _segmentOpenForRead = seg;
                }
                seg.ReadImageIntoExistingByteArray(frameIndex, imgBytes, out imgDate);
            }
            return true;
        }
        #endregion

        #region Private
        /// <summary>
        /// Called from AddFrame while it holds _lockObj. When the queue is at its limit, the oldest
        /// segment is removed and its files deleted before the new segment is added.
        /// </summary>
        private FileSegment AddSegment(uint segmentIndex)
        {
            bool result = false;
            do
            {
                if (_segmentQueue.Count == _segmentGranularity)
                {
                    FileSegment oldestSegment;
                    // If TryDequeue fails, result stays false and the loop tries again.
                    result = _segmentQueue.TryDequeue(out oldestSegment);
                    if (result)
                    {
                        oldestSegment.DeleteSegment();
                        ++_firstSegmentIndex;
                        // The evicted segment can no longer serve reads, so the read slot is
                        // cleared and the next read opens a segment afresh.
                        if (oldestSegment == _segmentOpenForRead)
                        {
                            _segmentOpenForRead = null;
                        }
                        // the new first segment gives the start of the recording
                        if (_segmentQueue.Count > 0)
                        {
                            FileSegment firstSegment = _segmentQueue.ElementAt(0);
                            if (firstSegment != _segmentOpenForRead)
                            {
                                // The new oldest segment is opened only long enough to read its
                                // first frame index and date, unless it is already the read
                                // segment.
                                firstSegment.OpenSegment();
                            }
                            UInt64 end_idx_temp;
                            firstSegment.GetFrameIndices(out _overall_idx_start, out end_idx_temp);
                            DateTime end_date_temp;
                            firstSegment.GetSpan(out _overall_date_start, out end_date_temp);
                            if (firstSegment != _segmentOpenForRead)
                            {
                                firstSegment.CloseSegment();
                            }
                        }
                    }
                }
                else
                {
                    result = true;
                }
            }
            while (!result);
            // The new segment's first frame is the next global index, so indices stay continuous
            // across segments.
            FileSegment newSegment = new FileSegment(segmentIndex, _currentImageIndex, _imgWidth, _imgHeight, _imageFormat, _cameraModel, _strSegmentDir);
            _segmentQueue.Enqueue(newSegment);
            return newSegment;
        }

        /// <summary>
        /// FileMode.Create overwrites any earlier state file of the same name.
        /// </summary>
        private void Serialize(string strSegmentDir, string cameraSerialNum)
        {
            string strFilename = strSegmentDir + cameraSerialNum + ".cdf";
            FileStream fs = new FileStream(strFilename, FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(fs, this);
            fs.Close();
        }

        /// <summary>
        /// RecordingBinder limits which types the stream may create; the as cast gives null if the
        /// root object is not a CircularRecording.
        /// </summary>
        private CircularRecording Deserialize(string filename)
        {
            string strFilename = filename;
            FileStream fs = new FileStream(strFilename, FileMode.Open, FileAccess.Read, FileShare.None);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new RecordingBinder();
            CircularRecording target;
            target = formatter.Deserialize(fs) as CircularRecording;
            fs.Close();
            return target;
        }
        #endregion

        /// <summary>
        /// Maps a date to a frame index by scanning segments oldest first. With segments in time
        /// order, it returns false when the recording is closed or the date falls before the first
        /// segment's start or after the last segment's end. Otherwise it returns true with an
        /// index.
        /// </summary>
        public bool GetIndexForDateTime(DateTime reqDate, out ulong index)
        {
            bool result = false;
            lock (_lockObj)
            {
                index = 0;
                if (!_fileOpen)
                {
                    return false;
                }

                FileSegment viaSeg = null;
                DateTime fStartDate = DateTime.MinValue;
                DateTime fEndDate = DateTime.MinValue;
                DateTime fPrevEndDate = DateTime.MinValue;
                bool bIsBerweenFiles = false;
                UInt64 st_idx_temp = 0, end_idx_temp = 0;
                for (int idx = 0; idx < _segmentQueue.Count; ++idx)
                {
                    FileSegment seg = _segmentQueue.ElementAt(idx);
                    bool wasOpen = false;
                    // Segments that are not already open are opened only long enough to read their
                    // frame range and dates.
                    if (seg != _segmentOpenForRead && seg != _segmentOpenForAdd)
                    {
                        seg.OpenSegment();
                        wasOpen = true;
                    }
                    seg.GetFrameIndices(out st_idx_temp, out end_idx_temp);
                    seg.GetSpan(out fStartDate, out fEndDate);
                    if (wasOpen)
                    {
                        seg.CloseSegment();
                    }

                    // A segment matches if the date falls inside it or in the gap after the
                    // previous segment's end. With segments spanning 10:00–10:05 and 10:06–10:10,
                    // a request for 10:05:30 selects the second segment.
                    if (reqDate <= fEndDate)
                    {
                        bIsBerweenFiles = fPrevEndDate != DateTime.MinValue && (reqDate > fPrevEndDate) && (reqDate < fStartDate);
                        if (reqDate >= fStartDate || bIsBerweenFiles)
                        {
                            viaSeg = seg;
                            break;
                        }
                    }

                    fPrevEndDate = fEndDate; // precaching this, this would be the start of the next file in queue
                }

                if (viaSeg != null)
                {
                    // A date in a gap between segments maps to the first frame of the following
                    // segment.
                    if (bIsBerweenFiles)
                    {
                        index = st_idx_temp;
                    }
                    else
                    {
                        uint frames = viaSeg.NumImages;
                        TimeSpan fileLen = new TimeSpan(fEndDate.Ticks - fStartDate.Ticks);
                        // Assumes frames are evenly spaced in time. For example, a span of 10 s
                        // over 101 frames gives 0.1 s per frame, so a date 2.55 s in maps to
                        // offset 26 (rounded).
                        double frTime = (frames > 1) ? (double)fileLen.Ticks / (double)(frames - 1) : 0;
                        TimeSpan idxInfile = new TimeSpan(reqDate.Ticks - fStartDate.Ticks);
                        // If a segment has one frame or zero duration, frTime is 0 and the
                        // segment's first frame is used.
                        index = (frTime > 0) ? (ulong)Math.Round((double)(idxInfile.Ticks / frTime)) + st_idx_temp : st_idx_temp;
                    }
                    result = true;
                }
            }

            return result;
        }

        public void Pause()
        {
            throw new NotSupportedException();
        }

        public void Resume()
        {
            throw new NotSupportedException();
        }
    }

    // Only lets the types stored in a recording file be created when it is read back
    internal sealed class RecordingBinder : SerializationBinder
    {
        /// <summary>
        /// Resolves the name, then checks the type, or an array's element type, against the allowed
        /// set; a name that cannot be resolved throws.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null)
            {
                throw new SerializationException("Unknown type: " + typeName);
            }
            Type check = type;
            // Arrays are judged by their element type, so byte[] passes because byte is primitive.
            while (check.IsArray)
            {
                check = check.GetElementType();
            }
            if (check == typeof(CircularRecording) ||
                check == typeof(enImageFormat) ||
                check == typeof(Image<Gray, byte>))
            {
                return type;
            }
            // Non-generic value types from the Emgu or System.Drawing assemblies, such as Point
            // and Size, are allowed.
            Assembly asm = check.Assembly;
            if (check.IsValueType && !check.IsGenericType &&
                (asm == typeof(Image<Gray, byte>).Assembly ||
                 asm == typeof(Point).Assembly))
            {
                return type;
            }
            // Primitives, string, DateTime and object cover the plain fields, including the lock
            // object.
            if (check.IsPrimitive || check == typeof(string) || check == typeof(DateTime) || check == typeof(object))
            {
                return type;
            }
            // Any other type stops deserialization with a SerializationException.
            throw new SerializationException("Type not allowed: " + typeName);
        }
    }
}
