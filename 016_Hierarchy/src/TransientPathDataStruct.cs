using QUAVIREX.Common;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Hierarchy
{
    /// <summary>
    /// Data structure that holds transient and long term path data
    /// </summary>
    [Serializable]
    public class TransientPathDataStruct
    {
        private enAmplitudeUnits _ampUnits;
        private string _strUnits;
        private double _deltaTime;
        private float[] _dataX;
        private float[] _dataY;
        private ROIOrientation _orientation;
        /// <summary>
        /// StartIdx and EndIdx are stored as given and are not checked against the array lengths.
        /// </summary>
        private int _startIdx;
        private int _endIdx;
        private bool _isLongTerm;

        /// <summary>
        /// Parameterless constructor is required by XmlSerializer for Deserialize; removing it
        /// breaks reading saved XML back.
        /// </summary>
        public TransientPathDataStruct()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataX">Time x data</param>
        /// <param name="dataY">Amplitude y data</param>
        /// <param name="startIdx">Start time index</param>
        /// <param name="endIdx">End time index</param>
        /// <param name="deltaTime">Delta time</param>
        /// <param name="ampUnits">Amplitude units</param>
        /// <param name="strUnits">String units</param>
        /// <param name="orientation">Orientation</param>
        /// <param name="isLongTerm">Is long term flag</param>
        public TransientPathDataStruct(float[] dataX, float[] dataY, int startIdx, int endIdx, double deltaTime, enAmplitudeUnits ampUnits,
            string strUnits, ROIOrientation orientation, bool isLongTerm )
        {
            _dataX = dataX;
            _dataY = dataY;
            _deltaTime = deltaTime;
            _ampUnits = ampUnits;
            _strUnits = strUnits;
            _orientation = orientation;
            _startIdx = startIdx;
            _endIdx = endIdx;
            _isLongTerm = isLongTerm;
        }

        /// <summary>
        /// Copy constructor 
        /// </summary>
        /// <param name="pds"> TransientPathDataStruct to copy</param>
        public TransientPathDataStruct(TransientPathDataStruct pds)
        {
            // Deep copy: both arrays are cloned so later edits to the source's samples don't reach
            // this copy. Throws NullReferenceException if either source array is null.
            _dataX = new float[ pds._dataX.Length ];
            Array.Copy(pds._dataX, _dataX, _dataX.Length);
            _dataY = new float[pds._dataY.Length];
            Array.Copy(pds._dataY, _dataY, _dataY.Length);
            _startIdx = pds._startIdx;
            _endIdx = pds._endIdx;
            _deltaTime = pds._deltaTime;
            _ampUnits = pds._ampUnits;
            // Only the reference is copied here, which is fine because strings are immutable.
            _strUnits = pds._strUnits;
            _orientation = pds._orientation;
            _isLongTerm = pds._isLongTerm;
        }

        /// <summary>
        /// DataX
        /// </summary>
        public float[ ] DataX
        {
            // Returns the live array, not a copy, so callers can change this struct's samples in
            // place.
            get { return _dataX; }
            set { _dataX = value; }
        }
        /// <summary>
        /// DataY
        /// </summary>
        public float[] DataY
        {
            get { return _dataY; }
            set { _dataY = value; }
        }
        /// <summary>
        /// DeltaTime
        /// </summary>
        public double DeltaTime
        {
            get { return _deltaTime; }
            set { _deltaTime = value; }
        }
        /// <summary>
        /// AmpUnits
        /// </summary>
        public enAmplitudeUnits Units
        {
            get { return _ampUnits; }
            set { _ampUnits = value; }
        }    
        /// <summary>
        /// String units
        /// </summary>
        public string UnitString
        {
            get { return _strUnits; }
            set{ _strUnits = value; }
        }
        /// <summary>
        /// Orientation
        /// </summary>
        public ROIOrientation Orientation
        {
            get { return _orientation; }
            set { _orientation = value; }
        }
        /// <summary>
        /// Start index
        /// </summary>
        public int StartIdx
        {
            get { return _startIdx; }
            set { _startIdx = value; }
        }
        /// <summary>
        /// End index
        /// </summary>
        public int EndIdx
        {
            get { return _endIdx; }
            set { _endIdx = value; }
        }
        /// <summary>
        /// Is long term flag
        /// </summary>
        public bool IsLongTerm
        {
            get { return _isLongTerm; }
            set { _isLongTerm = value; }
        }

        /// <summary>
        /// Serialize a TransientPathDataStruct to an xml string.
        /// </summary>
        /// <returns></returns>
        public string Serialize()
        {
            // Serialize a transient path data struct into an xml string
            XmlSerializer serializer = new XmlSerializer(this.GetType());
            using (StringWriter sw = new StringWriter())
            {
                serializer.Serialize(sw, this);
                return sw.ToString();
            }
        }

        /// <summary>
        /// Deserialize a TransientPathDataStruct from xml.
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static TransientPathDataStruct Deserialize( string xml )
        {
            // Deserialize an xml string into a TransientPathDataStruct 
            XmlSerializer serializer = new XmlSerializer( typeof(TransientPathDataStruct));
            using (StringReader sw = new StringReader( xml ))
            {
                // Returns null if the root element deserializes to another type; malformed XML
                // throws InvalidOperationException rather than returning null.
                return serializer.Deserialize(sw) as TransientPathDataStruct;
            }
        }
    }
}
