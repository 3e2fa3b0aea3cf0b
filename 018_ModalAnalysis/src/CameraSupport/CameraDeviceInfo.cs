/*
 * Holds descriptive details read from a camera, such as driver, firmware, model, sensor and serial
 * number, as public fields with no validation. The parameterless constructor leaves every string
 * null and the IIDC version zero, and the other constructor copies each argument into its matching
 * field.
 */
namespace ModalAnalysis.CameraSupport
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

        public CameraDeviceInfo()
        {
        }

        public CameraDeviceInfo(
            string driverName, string firmwareBuildTime, string firmwareVersion,
            uint iidcVersion, string modelName, string sensorInfo, 
            string sensorResolution, string serialNumber)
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
