/*
 * Holds one waveform's samples, their time step, the amplitude units (as an enum and as a display
 * string) and the ROI orientation, and converts them to and from XML with XmlSerializer.
 * Waveform.AddWaveform stores the output of Serialize in the WfrmXML column, and Waveform.Hydrate
 * rebuilds the object with Deserialize. XmlSerializer needs the parameterless constructor and
 * writes only the public read/write properties, so each private field is saved through its
 * property.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using QUAVIREX.Common;

namespace Hierarchy
{
    [Serializable()]
    public class WaveformDataStruct
    {
        private enAmplitudeUnits _ampUnits;
        private string _strUnits;
        private double _deltaTime;
        private float[] _data;
        private ROIOrientation _orientation;

        public WaveformDataStruct() { }

        /// <summary>
        /// Keeps a reference to the caller's array rather than copying it.
        /// </summary>
        public WaveformDataStruct(float[] data, double deltaTime, enAmplitudeUnits ampUnits, string strUnits, ROIOrientation orientation)
        {
            this._data = data;
            this._deltaTime = deltaTime;
            this._ampUnits = ampUnits;
            this._strUnits = strUnits;
            this._orientation = orientation;
        }

        /// <summary>
        /// Copies the sample array element by element, so the two objects do not share samples. wds
        /// and its Data must be non-null, because the length is read directly. The unit string is
        /// shared, and the other members are value types.
        /// </summary>
        public WaveformDataStruct(WaveformDataStruct wds)
        {
            this._data = new float[wds._data.Length];
            Array.Copy(wds._data, this._data, this._data.Length);
            this._deltaTime = wds._deltaTime;
            this._ampUnits = wds._ampUnits;
            this._strUnits = wds._strUnits;
            this._orientation = wds._orientation;
        }

        public float[] Data
        {
            get
            {
                return this._data;
            }
            set
            {
                this._data = value;
            }
        }

        public double DeltaTime
        {
            get
            {
                return this._deltaTime;
            }
            set
            {
                this._deltaTime = value;
            }
        }

        public enAmplitudeUnits Units
        {
            get
            {
                return this._ampUnits;
            }
            set
            {
                this._ampUnits = value;
            }
        }

        public string UnitString
        {
            get
            {
                return this._strUnits;
            }
            set
            {
                this._strUnits = value;
            }
        }

        public ROIOrientation Orientation
        {
            get
            {
                return this._orientation;
            }
            set
            {
                this._orientation = value;
            }
        }

        public string Serialize()
        {            
            XmlSerializer serializer = new XmlSerializer(this.GetType());
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, this);
                return writer.ToString();
            }
        }

        /// <summary>
        /// XmlSerializer throws an InvalidOperationException when the text is not valid XML for
        /// this type.
        /// </summary>
        public static WaveformDataStruct Deserialize(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(WaveformDataStruct));
            using (StringReader reader = new StringReader(xml))
            {
                return serializer.Deserialize(reader) as WaveformDataStruct;
            }
        }
    }
}
