/*
 * Holds header data for a set of per-pixel frequency data: image size, frame count, bytes per
 * magnitude and phase value, the frequency axis, average and peak spectra, a list of discrete
 * peaks, and display settings. It saves all of this to XML and loads it back. One lock guards the
 * spectrum and peak fields. UpdateSpectra and UpdateAdvPkInfo replace those fields and clear two
 * cached arrays, which GetAdvPkSpec and GetAdvPkOccPctSpec rebuild on demand by placing the peak
 * list onto frequency bins. Serialize writes through ToXml and Deserialize reads through FromXml,
 * which must see elements in the exact order ToXml writes them. Older header versions skip the
 * fields they lack.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using QUAVIREX.Common;

namespace ImageAccess
{
    public class MotionBasisFileHeader_Uncal 
    {
        // This class contains a numeric version that
        // records the latest header version.
        static int version                       = 4;

        /// <summary>
        /// These defaults are used by the sizing constructor and by FromXml for headers older than
        /// version 3.
        /// </summary>
        private static readonly int _defaultThreshold = 85;
        private static readonly int _defaultTransparency = 50;

        private int _frames;
        private int _width;
        private int _height;
        private int _pixFreqLen;
        private int _bytePerPixFreqMag;
        private int _bytePerPixFreqPhs;
        private int _numPixFreq;
        private int _pixFreqPerFile;
        private float _firstFreq;
        private float _deltaFreq;
        private float[] _avgSpec;
        private float[] _pkSpec;
        private float _kPkFloor;
        private float[] _kPkAmpl;
        private float[] _kPkFreq;
        private float[] _kPkOccPct;
        private int _amplThreshold;
        private int _transparency;
        private bool _useRegion;
        private float[] _advPkSpect;
        private float[] _advPkOccSpect;

        private object _specLock = new object();

        /// <summary>
        /// Version read by FromXml and exposed as SourceVersion; it stays -1 for headers built in
        /// code.
        /// </summary>
        private int _fromXmlVer = -1;  // uninitialized

        #region constructors

        // default parameterless ctor
        public MotionBasisFileHeader_Uncal()
        {

        }

        /// <summary>
        /// _numPixFreq is half the frame count by integer division, so 101 frames give 50 bins.
        /// _pixFreqLen is the pixel count, so 640 by 480 gives 307200. The spectra and peak arrays
        /// stay null until UpdateSpectra or UpdateAdvPkInfo supplies them.
        /// </summary>
        public MotionBasisFileHeader_Uncal(int width, int height, int frames, int bytePerPixFreqMag, int bytePerPixFreqPhs, 
                                           int pixFreqPerFile, float deltaFreq, float firstFreq)
        {
            _frames = frames;
            _width = width;
            _height = height;
            _numPixFreq = frames / 2;
            _pixFreqLen = _width * _height;
            _bytePerPixFreqMag = bytePerPixFreqMag;
            _bytePerPixFreqPhs = bytePerPixFreqPhs;
            _pixFreqPerFile = pixFreqPerFile;
            _deltaFreq = deltaFreq;
            _firstFreq = firstFreq;
            _amplThreshold = _defaultThreshold;
            _transparency = _defaultTransparency;
            _useRegion = false;
        }
        #endregion
        #region properties

        public static int DefaultThreshold 
        {
            get { return _defaultThreshold; }
        }

        public static int DefaultTransparency
        {
            get { return _defaultTransparency; }
        }
       
        /// <summary>
        /// This is the only writable one of the three properties backed by _numPixFreq, so setting
        /// it also changes SpectrumLength and TotalNumContours.
        /// </summary>
        public int TotalPixFreq
        {
            get {return _numPixFreq;}
            set {_numPixFreq = value;}
        }
        public int SpectrumLength    // synonym property
        {
            get { return _numPixFreq; }
        }

        public int TotalNumContours    // synonym property
        {
            get { return _numPixFreq; }
        }

        public int PixFreqPerFile 
        {
            get { return _pixFreqPerFile; }
            set { _pixFreqPerFile = value; }
        }

        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }

        public int PixFreqLength
        {
            get { return _pixFreqLen; }
        }

        public uint PixFreqBytesMag
        {
            get { return (uint)_bytePerPixFreqMag; }
        }

        public uint PixFreqBytesPhs
        {
            get { return (uint) _bytePerPixFreqPhs; }
        }
        
        public float FirstBinFreq
        {
            get { return _firstFreq; }
            set { _firstFreq = value; }
        }

        public float DeltaFreq
        {
            get { return _deltaFreq; }
            set { _deltaFreq = value; }
        }

        public int Threshold
        {
            get { return _amplThreshold; }
            set { _amplThreshold = value; }
        }

        public int Transparency
        {
            get { return _transparency; }
            set { _transparency = value; }
        }

        public bool UseRegion
        {
            get { return _useRegion; }
            set { _useRegion = value; }
        }

        /// <summary>
        /// These getters return the stored array itself rather than a copy. The setters only swap
        /// the reference under the lock and do not clear the cached peak arrays; only UpdateSpectra
        /// and UpdateAdvPkInfo clear them.
        /// </summary>
        public float[] AvgSpec
        {
            get { lock (_specLock) { return _avgSpec; } }
            set { lock (_specLock) { _avgSpec = value; } }
        }

        public float[] PkSpec
        {
            get { lock (_specLock) { return _pkSpec; } }
            set { lock (_specLock) { _pkSpec = value; } }
        }

        public float AdvPkFloor
        {
            get { lock (_specLock) { return _kPkFloor; } }
            set { lock (_specLock) { _kPkFloor = value; } }
        }

        public float[] AdvPkAmpl
        {
            get { lock (_specLock) { return _kPkAmpl; } }
            set { lock (_specLock) { _kPkAmpl = value; } }
        }

        public float[] AdvPkFreq
        {
            get { lock (_specLock) { return _kPkFreq; } }
            set { lock (_specLock) { _kPkFreq = value; } }
        }

        public float[] AdvPkOccPct
        {
            get { lock (_specLock) { return _kPkOccPct; } }
            set { lock (_specLock) { _kPkOccPct = value; } }
        }

        /// <summary>
        /// Under the lock, builds an array as long as the average spectrum and fills it with the
        /// peak floor. It then writes each peak amplitude into the bin nearest that peak's
        /// frequency: with deltaFreq 0.5, a peak at 2.3 goes to bin round(4.6) = 5. The index is
        /// the frequency divided by deltaFreq, with no offset for FirstBinFreq. Returns null while
        /// the average spectrum or either peak array is null.
        /// </summary>
        public float[] GetAdvPkSpec()
        {
            lock (_specLock)
            {
                // The cache is cleared whenever the spectra or peak data are updated.
                if (_advPkSpect == null)
                {
                    if (_avgSpec != null && _kPkAmpl != null && _kPkFreq != null)
                    {
                        _advPkSpect = new float[_avgSpec.Length];
                        for (int j = 0; j < _advPkSpect.Length; j++)
                            _advPkSpect[j] = _kPkFloor;
                        for (int j = 0; j < _kPkFreq.Length; j++)
                        {
                            int index = (int)(Math.Round(_kPkFreq[j] / _deltaFreq));
                            _advPkSpect[index] = _kPkAmpl[j];
                        }
                    }
               }

                return _advPkSpect;
            }
        }

        /// <summary>
        /// Uses the same bin mapping as GetAdvPkSpec, but unset bins stay zero and each peak bin
        /// receives its occurrence percentage. Returns null unless the average spectrum and the
        /// peak frequencies are both non-empty and there are no more peaks than bins.
        /// </summary>
        public float[] GetAdvPkOccPctSpec()
        {
            lock (_specLock)
            {
                // Uses its own cache field, separate from the one GetAdvPkSpec uses.
                if (_advPkOccSpect == null)
                {
                    if (_avgSpec != null && _avgSpec.Length > 0 &&
                        _kPkFreq != null && _kPkFreq.Length > 0 &&
                        _kPkFreq.Length <= _avgSpec.Length)
                    {
                        _advPkOccSpect = new float[_avgSpec.Length];
                        for (int j = 0; j < _kPkFreq.Length; j++)
                        {
                            int index = (int)(Math.Round(_kPkFreq[j] / _deltaFreq));
                            _advPkOccSpect[index] = _kPkOccPct[j];
                        }
                    }
                }

                return _advPkOccSpect;
            }
        }

        /// <summary>
        /// Returns a copy of the chosen spectrum. It returns null when that spectrum is not set,
        /// when the type is none of the three handled here, or when any exception occurs. For the
        /// advanced peak type it first calls GetAdvPkSpec so the cache is built, then copies the
        /// cache under a second lock.
        /// </summary>
        public float[] GetActiveSpec(enMotMapSpecType specType)
        {
            float[] spectrum = null;
            try
            {
                if (specType == enMotMapSpecType.avgSpectrum)
                {
                    lock (_specLock)
                    {
                        if (_avgSpec != null)
                            spectrum = (float[])_avgSpec.Clone();
                    }
                }
                else if (specType == enMotMapSpecType.peakSpectrum)
                {
                    lock (_specLock)
                    {
                        if (_pkSpec != null)
                            spectrum = (float[])_pkSpec.Clone();
                    }
                }
                else if (specType == enMotMapSpecType.advPeakSpectrum)
                {
                    GetAdvPkSpec();
                    lock (_specLock)
                    {
                        if (_advPkSpect != null)
                            spectrum = (float[])_advPkSpect.Clone();
                    }
                }
            }
            catch
            { }

            return spectrum;
        }
        #endregion
        #region methods

        /// <summary>
        /// Replaces both spectra and the frequency axis in one locked step and clears both cached
        /// peak arrays, so the next cache read rebuilds them against the new axis. The arrays are
        /// stored by reference.
        /// </summary>
        public void UpdateSpectra(float[] avgSpectrum, float[] pkSpectrum, float firstBinFreq, float deltaFreq)
        {
            lock (_specLock) 
            {
                _avgSpec = avgSpectrum;
                _pkSpec = pkSpectrum;
                _firstFreq = firstBinFreq;
                _deltaFreq = deltaFreq;
                _advPkSpect = null;
                _advPkOccSpect = null;
            }
        }

        /// <summary>
        /// Same pattern for the peak list. The cache builders read freq, ampl and occPct by the
        /// same index, so the three arrays should have equal length.
        /// </summary>
        public void UpdateAdvPkInfo(float floor, float[] ampl, float[] freq, float[] occPct)
        {
            lock (_specLock)
            {
                _kPkFloor  = floor;
                _kPkAmpl   = ampl;
                _kPkFreq   = freq;
                _kPkOccPct = occPct;
                _advPkSpect = null;
                _advPkOccSpect = null;
            }
        }

        /// <summary>
        /// Returns true only after the document has been written and flushed. Any exception is
        /// swallowed and the method returns false.
        /// </summary>
        public static bool Serialize(string fileName, MotionBasisFileHeader_Uncal mbfh)
        {
            bool retCode = false;
            try
            {
                using (XmlTextWriter xw = new XmlTextWriter(fileName, Encoding.UTF8))
                {
                    xw.WriteStartDocument();
                    mbfh.ToXml(xw);
                    xw.WriteEndDocument();
                    xw.Flush();
                    retCode = true;
                }
            }
            catch(Exception ex)
            {
                ex.ToString();
            }
            return retCode;
        }
 
        /// <summary>
        /// FromXml reads elements back in this exact order, so a new field belongs at the end, with
        /// a version increase and a matching version check in FromXml. Floats are written in the
        /// current culture, and the culture's name is stored so the reader can parse them the same
        /// way.
        /// </summary>
        public virtual void ToXml(XmlTextWriter xw)
        {
            xw.WriteStartElement("MotionBasisFileHeader");
            xw.WriteElementString("version", version.ToString());
            xw.WriteElementString("cultureName",CultureInfo.CurrentCulture.Name);
            xw.WriteElementString("width", _width.ToString());
            xw.WriteElementString("height", _height.ToString());
            xw.WriteElementString("frames", _frames.ToString());
            xw.WriteElementString("bytePerPixFreqMag", _bytePerPixFreqMag.ToString());
            xw.WriteElementString("bytePerPixFreqPhs", _bytePerPixFreqPhs.ToString());
            xw.WriteElementString("pixFreqLen", _pixFreqLen.ToString());
            xw.WriteElementString("firstFreq", _firstFreq.ToString());
            xw.WriteElementString("deltaFreq", _deltaFreq.ToString());
            xw.WriteElementString("numPixFreq", _numPixFreq.ToString());
            xw.WriteElementString("pixFreqPerFile", _pixFreqPerFile.ToString());
            FloatArrayToXml(_avgSpec, "avgSpec", xw);
            FloatArrayToXml(_pkSpec, "pkSpec", xw);
            xw.WriteElementString("kPkFloor", _kPkFloor.ToString());
            FloatArrayToXml(_kPkAmpl, "kPkAmpl", xw);
            FloatArrayToXml(_kPkFreq, "kPkFreq", xw);
            FloatArrayToXml(_kPkOccPct, "kPkOccPct", xw);
            xw.WriteElementString("amplThreshold", _amplThreshold.ToString());
            xw.WriteElementString("transparency", _transparency.ToString());
            xw.WriteElementString("useRegion", _useRegion.ToString());
            xw.WriteEndElement();
        }

        /// <summary>
        /// Returns null for an empty name, a missing file, a wrong root element or any read error.
        /// On a read error it also deletes the file before returning.
        /// </summary>
        public static MotionBasisFileHeader_Uncal Deserialize(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;
            if (!File.Exists(fileName))
                return null;
            MotionBasisFileHeader_Uncal mbfh = null;
            try
            {
                using (XmlTextReader xr = new XmlTextReader(fileName))
                {
                    // With no resolver set, the reader does not fetch external resources
                    // referenced by the document.
                    xr.XmlResolver = null;
                    // The first Read lands on the XML declaration written by WriteStartDocument;
                    // IsStartElement then moves past it to the root element.
                    xr.Read();
                    if (!xr.IsStartElement("MotionBasisFileHeader"))
                        throw new Exception("Invalid MotionBasisFileHeader file");
                    mbfh = new MotionBasisFileHeader_Uncal();
                    mbfh.FromXml(xr);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                if (File.Exists(fileName))
                    File.Delete(fileName);
                return null;
            }
            return mbfh;
        }

        public int SourceVersion
        {
            get { return _fromXmlVer; }
        }

        /// <summary>
        /// Each ReadElementString expects the named element next, so elements are read strictly in
        /// ToXml order. A version newer than the class constant is rejected, and every failure is
        /// rethrown wrapped in a single exception.
        /// </summary>
        public void FromXml(XmlTextReader xr)
        {
            try
            {
                xr.ReadStartElement("MotionBasisFileHeader");
                int ver = int.Parse(xr.ReadElementString("version"));
                if (ver > version)
                    throw new Exception("Invalid MotionBasisFileHeader version");
                _fromXmlVer = ver;
                // Floats are parsed with the culture saved in the file, so a decimal comma written
                // on one machine reads back correctly on another. Integers are parsed with the
                // current culture.
                CultureInfo currentCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
                string cultureName = xr.ReadElementString("cultureName");
                if (cultureName != currentCulture.Name)
                    currentCulture = new CultureInfo(cultureName);
                _width = int.Parse(xr.ReadElementString("width"));
                _height = int.Parse(xr.ReadElementString("height"));
                _frames = int.Parse(xr.ReadElementString("frames"));
                // Version 1 files have a single byte count, which is used for both magnitude and
                // phase.
                if (_fromXmlVer < 2)
                {
                    _bytePerPixFreqMag = int.Parse(xr.ReadElementString("bytePerPixFreq"));
                    _bytePerPixFreqPhs = _bytePerPixFreqMag;
                }
                else
                {
                    _bytePerPixFreqMag = int.Parse(xr.ReadElementString("bytePerPixFreqMag"));
                    _bytePerPixFreqPhs = int.Parse(xr.ReadElementString("bytePerPixFreqPhs"));
                }
                _pixFreqLen = int.Parse(xr.ReadElementString("pixFreqLen"));
                _firstFreq = float.Parse(xr.ReadElementString("firstFreq"), NumberStyles.Any, currentCulture);
                _deltaFreq = float.Parse(xr.ReadElementString("deltaFreq"), NumberStyles.Any, currentCulture);
                _numPixFreq = int.Parse(xr.ReadElementString("numPixFreq"));
                _pixFreqPerFile = int.Parse(xr.ReadElementString("pixFreqPerFile"));
                _avgSpec = FloatArrayFromXml("avgSpec", xr);
                _pkSpec = FloatArrayFromXml("pkSpec", xr);
                _kPkFloor = float.Parse(xr.ReadElementString("kPkFloor"), NumberStyles.Any, currentCulture);
                _kPkAmpl = FloatArrayFromXml("kPkAmpl", xr);
                _kPkFreq = FloatArrayFromXml("kPkFreq", xr);
                _kPkOccPct = FloatArrayFromXml("kPkOccPct", xr);
                // Headers before version 3 have no display settings, so they get the defaults.
                if (_fromXmlVer >= 3)
                {
                    _amplThreshold = int.Parse(xr.ReadElementString("amplThreshold"));
                    _transparency = int.Parse(xr.ReadElementString("transparency"));
                }
                else
                {
                    _amplThreshold = MotionBasisFileHeader_Uncal.DefaultThreshold;
                    _transparency = MotionBasisFileHeader_Uncal.DefaultTransparency;
                }

                // Before version 4 useRegion is not stored, so the field keeps its existing value,
                // which is false for an object from the parameterless constructor.
                if (_fromXmlVer >= 4)
                {
                    _useRegion = bool.Parse(xr.ReadElementString("useRegion"));
                }

                xr.ReadEndElement();
            }
            catch (Exception ex)
            {
                throw new Exception("MotionBasisFileHeader deserialize exception",ex);

            }
        }

        /// <summary>
        /// Writes a key element holding True or False for null. For a non-null array it then writes
        /// a wrapper with the element count, the byte count at four per float, and the raw bytes,
        /// which XmlSerializer writes as base64. For example, three floats give length 3 and bytes
        /// 12.
        /// </summary>
        public static void FloatArrayToXml(float[] arr, string key, XmlTextWriter xw)
        {
            bool nullArr = (arr == null);
            xw.WriteElementString(key, nullArr.ToString());
            if (!nullArr)
            {
                xw.WriteStartElement(key + "_floatArray");
                xw.WriteElementString("length", arr.Length.ToString());
                byte[] bytes = new byte[arr.Length * 4];
                Buffer.BlockCopy(arr, 0, bytes, 0, bytes.Length);
                xw.WriteElementString("bytes", bytes.Length.ToString());
                XmlSerializer xs = new XmlSerializer(typeof(byte[]));
                xs.Serialize(xw, bytes);
                xw.WriteEndElement();
            }
        }

        /// <summary>
        /// Mirror of FloatArrayToXml. The result is sized from the stored element count and filled
        /// from the deserialized bytes, so those bytes must not exceed four times that count or
        /// BlockCopy throws.
        /// </summary>
        public static float[] FloatArrayFromXml(string key, XmlTextReader xr)
        {
            float[] arr = null;
            bool nullArr = bool.Parse(xr.ReadElementString(key));
            if (!nullArr)
            {
                xr.ReadStartElement(key + "_floatArray");
                int arrLen = int.Parse(xr.ReadElementString("length"));
                byte[] bytes = new byte[int.Parse(xr.ReadElementString("bytes"))];
                XmlSerializer xs = new XmlSerializer(typeof(byte[]));
                bytes = (byte[])xs.Deserialize(xr);
                arr = new float[arrLen];
                Buffer.BlockCopy(bytes, 0, arr, 0, bytes.Length);
                xr.ReadEndElement();
            }
            return arr;
        }

        /// <summary>
        /// Same layout as FloatArrayToXml, with one byte per bool.
        /// </summary>
        public static void BoolArrayToXml(bool[] arr, string key, XmlTextWriter xw)
        {
            bool nullArr = (arr == null);
            xw.WriteElementString(key, nullArr.ToString());
            if (!nullArr)
            {
                xw.WriteStartElement(key + "_boolArray");
                xw.WriteElementString("length", arr.Length.ToString());
                byte[] bytes = new byte[arr.Length];
                Buffer.BlockCopy(arr, 0, bytes, 0, bytes.Length);
                xw.WriteElementString("bytes", bytes.Length.ToString());
                XmlSerializer xs = new XmlSerializer(typeof(byte[]));
                xs.Serialize(xw, bytes);
                xw.WriteEndElement();
            }
        }

        /// <summary>
        /// Mirror of BoolArrayToXml. The bool array is sized from the stored count, so the byte
        /// count must not exceed it.
        /// </summary>
        public static bool[] BoolArrayFromXml(string key, XmlTextReader xr)
        {
            bool[] arr = null;
            bool nullArr = bool.Parse(xr.ReadElementString(key));
            if (!nullArr)
            {
                xr.ReadStartElement(key + "_boolArray");
                int arrLen = int.Parse(xr.ReadElementString("length"));
                byte[] bytes = new byte[int.Parse(xr.ReadElementString("bytes"))];
                XmlSerializer xs = new XmlSerializer(typeof(byte[]));
                bytes = (byte[])xs.Deserialize(xr);
                arr = new bool[arrLen];
                Buffer.BlockCopy(bytes, 0, arr, 0, bytes.Length);
                xr.ReadEndElement();
            }
            return arr;
        }
        #endregion
    }
}
