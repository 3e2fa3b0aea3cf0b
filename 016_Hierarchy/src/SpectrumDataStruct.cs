/*
 * Holds a spectrum's sample array with its frequency spacing, units and orientation. It turns
 * itself into XML text with XmlSerializer and back again, which is how Spectrum stores it in a
 * single database column.
 */
using QUAVIREX.Common;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Hierarchy
{
	[Serializable]
	public class SpectrumDataStruct
	{
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to rebuild instances in
		/// Deserialize.
		/// </summary>
		public SpectrumDataStruct()
		{
		}
		/// <summary>
		/// The array is kept by reference, not copied, so later changes to the caller's array show
		/// through here.
		/// </summary>
		public SpectrumDataStruct(float[] data, double deltaFreq, enAmplitudeUnits ampUnits, string strUnits, ROIOrientation orientation)
		{
			_data = data;
			_deltaFreq = deltaFreq;
			_ampUnits = ampUnits;
			_strUnits = strUnits;
			_orientation = orientation;
		}
		/// <summary>
		/// Copy ctor
		/// </summary>
		/// <param name="sds"></param>
		public SpectrumDataStruct(SpectrumDataStruct sds)
		{
			// Deep copy for data -- otherwise, values will be shared
			_data = new float[sds._data.Length];
			// A null source array makes the Length read above throw NullReferenceException.
			Array.Copy(sds._data, _data, _data.Length);
			// Shallow copy the rest
			_deltaFreq = sds._deltaFreq;
			_ampUnits = sds._ampUnits;
			_strUnits = sds._strUnits;
			_orientation = sds._orientation;
		}
		/// <summary>
		/// XmlSerializer writes only public read/write members, so these properties decide what is
		/// stored; the private fields are saved and restored only through them.
		/// </summary>
		public float[] Data { get { return _data; } set { _data = value; } }
		public double DeltaFreq { get { return _deltaFreq; } set { _deltaFreq = value; } }
		public enAmplitudeUnits AmpUnits { get { return _ampUnits; } set { _ampUnits = value; } }
		public string UnitString { get { return _strUnits; } set { _strUnits = value; } }
		public ROIOrientation Orientation { get { return _orientation; } set { _orientation = value; } }
		public string Serialize()
		{
			XmlSerializer xmlizer = new XmlSerializer(this.GetType());
			using (StringWriter writer = new StringWriter())
			{
				xmlizer.Serialize(writer, this);
				return writer.ToString();
			}
		}
		public static SpectrumDataStruct Deserialize(string xml)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(SpectrumDataStruct));
			using (StringReader reader = new StringReader(xml))
			{
				// 'as' yields null only if the XML produces another type; malformed XML makes
				// Deserialize throw InvalidOperationException instead.
				return serializer.Deserialize(reader) as SpectrumDataStruct;
			}
		}
        #region Data
        double _deltaFreq;
		enAmplitudeUnits _ampUnits;
		string _strUnits;
		float[] _data;
		ROIOrientation _orientation;  // This is part of the serialization, but is published as first-class data.
        #endregion
    }
}
