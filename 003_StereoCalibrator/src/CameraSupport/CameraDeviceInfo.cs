/*
 * Holds a camera's identifying details as public fields, filled all at once by the eight-argument
 * constructor or left at defaults by the empty one.
 */
namespace StereoCalibrator.CameraSupport
{
    public class CameraDeviceInfo
    {
        public string _driverName;
        public string _firmwareBuildTime;
        public string _firmwareVersion;
        public uint _iidcVersion;
        public string _modelName;
        public string _sensorInfo;
        public string _sensorResolution;
        public string _serialNumber;

        /// <summary>
        /// Leaves every string null and _iidcVersion at zero.
        /// </summary>
        public CameraDeviceInfo()
        {
        }

        public CameraDeviceInfo(string driverName, string firmwareBuildTime, string firmwareVersion, uint iidcVersion,
            string modelName, string sensorInfo, string sensorResolution, string serialNumber)
        {
            _driverName = driverName;
            _firmwareBuildTime = firmwareBuildTime;
            _firmwareVersion = firmwareVersion;
            _iidcVersion = iidcVersion;
            _modelName = modelName;
            _sensorInfo = sensorInfo;
            _sensorResolution = sensorResolution;
            _serialNumber = serialNumber;
        }
    }
}
