/*
 * Wraps a sensor and one of its measurements for the logic editor. Id, calculation type, frequency
 * band and units are read straight from the wrapped Measurement on every access, while Sensor can
 * be replaced. ToString gives the sensor name and the measurement name separated by a space.
 */
namespace QUAVIREX.Shared.Controls.Logic_Control
{
    using Hierarchy;
    using QUAVIREX.Common;

    public class LogicMeasurement
    {
        #region Member Variables

        private Measurement _measurement;

        #endregion Member Variables

        #region Constructor

        /// <summary>
        /// Neither argument is checked. A null measurement makes the forwarding getters throw, and
        /// a null Sensor makes ToString throw.
        /// </summary>
        public LogicMeasurement(SensorBase sensor, Measurement measurement)
        {
            Sensor = sensor;
            _measurement = measurement;
        }

        #endregion Constructor

        #region Public properties

        public System.Guid Id
        {
            get { return _measurement.Id; }
        }

        public SensorBase Sensor { get; set; }

        public enCalculationType WaveformCalculationType
        {
            get { return _measurement.MeasurementType; }
        }

        public double FrequencyLow
        {
            get
            {
                return _measurement.FrequencyLow;
            }
        }

        public double FrequencyHigh
        {
            get
            {
                return _measurement.FrequencyHigh;
            }
        }

        public string Units
        {
            get
            {
                return _measurement.Units;
            }
        }

        #endregion Public properties

        public override string ToString()
        {
            return Sensor.Name + " " + _measurement.Name;
        }
    }
}
