/*
 * A single trigger condition in a logic tree: a measurement, a comparison operator, a trigger
 * value and a low/high frequency band. Constructors take the starting band either from the
 * measurement or from the caller. The default band is computed from the sensor's stored reference
 * measurement, read as JSON, and scaled by the shared frequency-unit setting.
 * ResetLowHighBandsToDefault copies that computed pair into the current band.
 */
namespace QUAVIREX.Shared.Controls.Logic_Control
{
    using Hierarchy;
    using QUAVIREX.Common;
    using QUAVIREX.Common.ComplexTriggers;
    using System;
    using System.Text;

    public class LogicElement : ILogicEntity
    {
        /// <summary>
        /// Read only for its FrequencyUnits value when scaling the default band. A new instance is
        /// made for each element.
        /// </summary>
        private AppSettingsShared _appSettingsShared;

        public LogicElement(Guid id, LogicMeasurement measurement, enSimpleTriggerMathOperator mathOperator, double value, double low, double high)
        {
            _appSettingsShared = new AppSettingsShared();

            ParentId = id;
            Measurement = measurement;
            MathOperator = mathOperator;
            TriggerValue = value;

            // Called for its side effect of filling DefaultFrequencyLow and DefaultFrequencyHigh.
            // The caller's low and high, not the computed pair, become the current band.
            CalculateDefaultLowHighBands(out double defLow, out double defHigh);
            FrequencyLow = low;
            FrequencyHigh = high;
        }

        public LogicElement(Guid id, LogicMeasurement measurement, enSimpleTriggerMathOperator mathOperator, double value)
        {
            _appSettingsShared = new AppSettingsShared();

            ParentId = id;
            Measurement = measurement;
            MathOperator = mathOperator;
            TriggerValue = value;

            // The starting band is copied from the measurement, not from the computed defaults.
            // DefaultFrequencyLow and DefaultFrequencyHigh stay 0 until a reset computes them.
            FrequencyLow = measurement.FrequencyLow;
            FrequencyHigh = measurement.FrequencyHigh;
        }

        public LogicElement(LogicMeasurement measurement, enSimpleTriggerMathOperator mathOperator, double value)
        {
            _appSettingsShared = new AppSettingsShared();

            // ParentId is not set here and stays Guid.Empty.
            Measurement = measurement;
            MathOperator = mathOperator;
            TriggerValue = value;

            FrequencyLow = measurement.FrequencyLow;
            FrequencyHigh = measurement.FrequencyHigh;
        }

        #region Properties

        public LogicMeasurement Measurement { get; set; }

        public enSimpleTriggerMathOperator MathOperator { get; set; }

        public double TriggerValue { get; set; }

        /// <summary>
        /// Set only by CalculateDefaultLowHighBands, for virtual sensors and the two listed
        /// external sensor types; otherwise it stays 0.
        /// </summary>
        public double DefaultFrequencyLow { get; private set; }

        public double DefaultFrequencyHigh { get; private set; }

        public double FrequencyLow { get; set; }

        public double FrequencyHigh { get; set; }

        public ROIOrientation Orientation { get; set; }

        public Guid ParentId { get; set; }

        #endregion Properties

        #region Public Functions

        /// <summary>
        /// For sensors outside the two handled branches, or when reading the reference fails, the
        /// band is set to the stored defaults. These are 0 if they were never computed.
        /// </summary>
        public void ResetLowHighBandsToDefault()
        {
            CalculateDefaultLowHighBands(out double defLow, out double defHigh);

            FrequencyLow = defLow;
            FrequencyHigh = defHigh;
        }

        /// <summary>
        /// No check that low is below high; both values are stored as given.
        /// </summary>
        public void SetBands(double low, double high)
        {
            FrequencyLow = low;
            FrequencyHigh = high;
        }

        #endregion Public Functions

        #region Private Functions

        /// <summary>
        /// Derives the band from the sensor's ReferenceSensor bytes, decoded as UTF-8 JSON whose
        /// ReferenceMeasurement object carries SampleRate and NumberOfSamples. Bin width is
        /// SampleRate/NumberOfSamples. The low default skips two bins, and the high default is half
        /// the sample count in bins, which equals SampleRate/2. Example: 25600 and 16384 give
        /// 1.5625 per bin, so low is 3.125 and high is 12800. In non-Hertz units both are
        /// multiplied by 60, giving 187.5 and 768000.
        /// </summary>
        private void CalculateDefaultLowHighBands(out double low, out double high)
        {
            var sensor = Measurement.Sensor;
            try
            {
                if (sensor is VirtualSensor virtualSensor)
                {
                    string referenceMeasurementQualified = Encoding.UTF8.GetString(virtualSensor.ReferenceSensor);
                    // Bad JSON, a missing key or a value that does not cast to int jumps to the
                    // catch, which keeps the previous defaults. A NumberOfSamples of 0 does not
                    // throw, because the division is done in float.
                    var referenceMeasurement = (System.Collections.Generic.Dictionary<string, object>)DeserializeJson<System.Collections.Generic.Dictionary<string, object>>(referenceMeasurementQualified)["ReferenceMeasurement"];
                    int sr = (int)referenceMeasurement["SampleRate"];
                    int n = (int)referenceMeasurement["NumberOfSamples"];
                    float spectrumResolution = (float)sr / n;
                    spectrumResolution = _appSettingsShared.FrequencyUnits == enFreqUnits.Hertz ? spectrumResolution : spectrumResolution * 60;

                    DefaultFrequencyLow = 2 * spectrumResolution;
                    DefaultFrequencyHigh = n / 2f * spectrumResolution;

                    low = DefaultFrequencyLow;
                    high = DefaultFrequencyHigh;
                }
                else if (sensor is ExternalSensor externalSensor &&
                         (externalSensor.SensorType == enSensorType.Wireless_Runtime_Performance_Analyzer ||
                         externalSensor.SensorType == enSensorType.Speed_Tach))
                {
                    // Same calculation as the virtual-sensor branch, for the two external sensor
                    // types whose reference data is read the same way.
                    string referenceMeasurementQualified = Encoding.UTF8.GetString(externalSensor.ReferenceSensor);
                    var referenceMeasurement = (System.Collections.Generic.Dictionary<string, object>)DeserializeJson<System.Collections.Generic.Dictionary<string, object>>(referenceMeasurementQualified)["ReferenceMeasurement"];
                    int sr = (int)referenceMeasurement["SampleRate"];
                    int n = (int)referenceMeasurement["NumberOfSamples"];
                    float spectrumResolution = (float)sr / n;
                    spectrumResolution = _appSettingsShared.FrequencyUnits == enFreqUnits.Hertz ? spectrumResolution : spectrumResolution * 60;

                    DefaultFrequencyLow = 2 * spectrumResolution;
                    DefaultFrequencyHigh = n / 2f * spectrumResolution;

                    low = DefaultFrequencyLow;
                    high = DefaultFrequencyHigh;
                }
                else
                {
                    // Other sensors get no new calculation; the outputs are whatever defaults are
                    // stored, 0 unless set earlier.
                    low = DefaultFrequencyLow;
                    high = DefaultFrequencyHigh;
                }
            }
            catch (Exception)
            {
                low = DefaultFrequencyLow;
                high = DefaultFrequencyHigh;
            }
        }

        /// <summary>
        /// Uses System.Web's JavaScriptSerializer, so JSON objects come back as
        /// Dictionary&lt;string, object&gt;. Nested objects can be cast to the same type, as the
        /// callers do.
        /// </summary>
        private T DeserializeJson<T>(string Json)
        {
            System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            return jsonSerializer.Deserialize<T>(Json);
        }

        #endregion Private Functions
    }
}
