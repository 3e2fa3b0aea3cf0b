/*
 * Two XmlSerializer-friendly data holders for triggers: TriggerInfo names a trigger and its detail
 * type and marks it auxiliary or not. TriggerWaveform carries sampled trigger data with its time
 * step and amplitude units. Each class has a static Serialize/Deserialize pair that turns one
 * instance into an XML string and back. This relies on the public parameterless constructors and
 * public get/set properties.
 */
using QUAVIREX.Common;
using System.IO;
using System.Xml.Serialization;

namespace QUAVIREX.Calculations
{
    [System.Serializable]
    public class TriggerInfo
    {
        #region MemberData
        /// <summary>
        /// XmlSerializer reads and writes these fields through the public properties below, not
        /// directly.
        /// </summary>
        private enTriggerTypeDetail _type;
        private string _name;
        private bool _auxiliary;
        #endregion // MemberData

        #region CTOR/DTOR
        public TriggerInfo(enTriggerTypeDetail type, string name, bool auxiliary)
        {
            _type = type;
            _name = name;
            _auxiliary = auxiliary;
        }
        /// <summary>
        /// Required by XmlSerializer, which builds the object empty and then sets each property.
        /// </summary>
        public TriggerInfo()
        { }
        #endregion

        #region Properties
        public enTriggerTypeDetail TriggerType
        {
            set { _type = value; }
            get { return _type; }
        }
        public string TriggerName
        {
            set { _name = value; }
            get { return _name; }
        }
        public bool IsAux
        {
            set { _auxiliary = value; }
            get { return _auxiliary; }
        }
        #endregion

        #region Xml
        public static string Serialize(TriggerInfo ti)
        {
            // Mapping the empty prefix to the empty namespace keeps the xsi and xsd declarations
            // off the root element.
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");

            XmlSerializer s = new XmlSerializer(typeof(TriggerInfo));
            using (StringWriter w = new StringWriter())
            {
                // StringWriter reports UTF-16, so the XML declaration in the returned string
                // states utf-16.
                s.Serialize(w, ti, ns);

                return w.ToString();
            }
        }
        /// <summary>
        /// Malformed XML or an unexpected root element throws InvalidOperationException.
        /// </summary>
        public static TriggerInfo Deserialize(string xml)
        {
            XmlSerializer s = new XmlSerializer(typeof(TriggerInfo));
            using (StringReader r = new StringReader(xml))
            {
                return (TriggerInfo)s.Deserialize(r);
            }
        }
        #endregion
    }

    /// <summary>
    /// used in converting data between envelope and waveform modes
    /// </summary>
    [System.Serializable]
    public class TriggerWaveform
    {
        public TriggerWaveform(string sensorName, enTriggerTypeDetail triggerType, float[] triggerData, float deltaTime, enAmplitudeUnits ampUnits, string unitString)
        {
            SensorName = sensorName;
            TriggerType = triggerType;
            TriggerData = triggerData;
            DeltaTime = deltaTime;
            AmpUnits = ampUnits;
            UnitString = unitString;
        }

        /// <summary>
        /// Leaves SensorName null and TriggerType at its default enum value.
        /// </summary>
        public TriggerWaveform(float[] triggerData, float deltaTime, enAmplitudeUnits ampUnits, string unitString)
        {
            TriggerData = triggerData;
            DeltaTime = deltaTime;
            AmpUnits = ampUnits;
            UnitString = unitString;
        }
        public TriggerWaveform()
        { }

        public string SensorName { get; set; }

        public enTriggerTypeDetail TriggerType { get; set; }

        /// <summary>
        /// Serialized as one child element per sample; a null array is simply omitted.
        /// </summary>
        public float[] TriggerData { get; set; }

        /// <summary>
        /// Time between consecutive samples in TriggerData.
        /// </summary>
        public float DeltaTime { get; set; }

        public enAmplitudeUnits AmpUnits { get; set; }

        public string UnitString { get; set; }

        #region Xml
        public static string Serialize(TriggerWaveform tw)
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");

            XmlSerializer s = new XmlSerializer(typeof(TriggerWaveform));
            using (StringWriter w = new StringWriter())
            {
                s.Serialize(w, tw, ns);

                return w.ToString();
            }
        }
        /// <summary>
        /// Returns a new instance whose properties are set only from the elements present in the
        /// XML.
        /// </summary>
        public static TriggerWaveform Deserialize(string xml)
        {
            XmlSerializer s = new XmlSerializer(typeof(TriggerWaveform));
            using (StringReader r = new StringReader(xml))
            {
                return (TriggerWaveform)s.Deserialize(r);
            }
        }
        #endregion
    }
}
