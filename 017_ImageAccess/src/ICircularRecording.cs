using System;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.Structure;
using QUAVIREX.Common;

namespace ImageAccess
{
    /// <summary>
    /// Interface definition for accessing data placed into a circular file (On-board memory).
    /// </summary>
    public interface ICircularRecording
    {
        /// <summary>
        /// Set the properties of the recording from the header.
        /// </summary>
        /// <param name="cameraSerialNumber">The serial number of the camera.</param>
        /// <param name="cameraModel">The camera model.</param>
        /// <param name="fileSystemLocation">The network name into the local file system of the data that is represented by this object.</param>
        /// <param name="segmentGranularity">The size of the memory segment that the circular data was allocated.</param>
        void SetProperties(string cameraSerialNumber, string cameraModel, string fileSystemLocation,
                           uint segmentGranularity);

        /// <summary>
        /// Create the circular file.
        /// </summary>
        /// <param name="imgWidth">The image width.</param>
        /// <param name="imgHeight">The image height.</param>
        /// <param name="maxFileSize">The maximum file size in bytes of the circular partition.</param>
        /// <param name="imgFormat">The image format format.</param>
        /// <param name="framerate">The framerate of the recorded data.</param>
        /// <returns>True if successful, false if not.</returns>
        bool Create(uint imgWidth, uint imgHeight, ulong maxFileSize, enImageFormat imgFormat,
                    double framerate);

        /// <summary>
        /// Does the file exist.
        /// </summary>
        /// <returns></returns>
        bool Exists();

        /// <summary>
        /// Deletes the circular file.
        /// </summary>
        void Delete();

        /// <summary>
        /// Opens the circular file.
        /// </summary>
        /// <param name="filename">File to open.</param>
        /// <returns></returns>
        bool Open(string filename);

        /// <summary>
        /// Closes the circular file.
        /// </summary>
        void Close();

        /// <summary>
        /// Gets the Phantom serial number.
        /// </summary>
        string CameraSerialNumber { get; }

        /// <summary>
        /// Adds a frame to the circular file.
        /// </summary>
        /// <param name="array">The array the frame is in.</param>
        /// <param name="timestamp">The timestamp of the frame.</param>
        void AddFrame(byte[] array, DateTime timestamp);

        /// <summary>
        /// Gets the total number of frames in the circular file.
        /// </summary>
        uint TotalFramesStored { get; }

        /// <summary>
        /// Gets the timestamp and index of the first frame in the circular file.
        /// </summary>
        /// <param name="start">Out timestamp of the first frame of the circular file.</param>
        /// <param name="startIdx">Out index of the first frame of the circular file.</param>
        /// <returns></returns>
        bool GetStart(out DateTime start, out ulong startIdx);

        /// <summary>
        /// Gets the timestamp and index of the last frame in the circular file.
        /// </summary>
        /// <param name="end">Out timestamp of the last frame of the circular file.</param>
        /// <param name="endIdx">Out index of the last frame of the circular file.</param>
        /// <returns></returns>
        bool GetEnd(out DateTime end, out ulong endIdx);

        /// <summary>
        /// Gets a frame from the circular file.
        /// </summary>
        /// <param name="frameIndex">Index of the frame to retrieve.</param>
        /// <param name="imgBytes">Out returned bytes with frame data.</param>
        /// <param name="timestamp">Out returned timestamp of frame.</param>
        /// <returns></returns>
        bool ReadFrame(ulong frameIndex, out byte[] imgBytes, out DateTime timestamp);

        /// <summary>
        /// Reads a frame directly into a byte array.
        /// </summary>
        /// <param name="frameIndex">Index of the frame to retrieve.</param>
        /// <param name="imgBytes">byte array to capture frame data.</param>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        bool ReadFrameIntoExistingByteArray(ulong frameIndex, byte[] imgBytes, out DateTime timestamp);

        /// <summary>
        /// Reads a frame Region of Interest.
        /// </summary>
        /// <param name="frameIndex">Index of the frame to retrieve.</param>
        /// <param name="roiPoint">Left top point of ROI.</param>
        /// <param name="roiSize">Size of retrieve ROI.</param>
        /// <param name="imgDate">Out date of the frame.</param>
        /// <param name="imageOut">Out new Image of the frame.</param>
        /// <returns></returns>
        bool ReadFrameROI(ulong frameIndex, Point roiPoint, Size roiSize, out DateTime imgDate, out Image<Gray, byte> imageOut);

        /// <summary>
        /// Gets the current index based upon the date, that the data is approximately located at.
        /// </summary>
        /// <param name="reqDate">The requested timestamp.</param>
        /// <param name="index">The index that lands on or close to the timestamp requested.</param>
        /// <returns></returns>
        bool GetIndexForDateTime(DateTime reqDate, out ulong index);

        /// <summary>
        /// Pause the writing of new frames to the circular buffer.
        /// </summary>
        void Pause();

        /// <summary>
        /// Resume adding frames to the circular buffer.
        /// </summary>
        void Resume();
    }
}
