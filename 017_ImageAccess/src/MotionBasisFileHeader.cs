/*
 * Holds the description of a set of motion basis data files (image size, frame count, bytes per
 * stored value, frequency axis) together with the spectra and peak lists computed from them, and
 * saves or loads it as XML. A caller builds a header with the sizing constructor, fills in spectra
 * through UpdateSpectra and UpdateAdvPkInfo, and writes it with Serialize. Deserialize reads it
 * back through FromXml, which accepts any version up to the current one and supplies defaults for
 * fields that older files lack. All spectrum and peak fields share one lock, and the two expanded
 * peak spectra are cached under that lock and dropped whenever either update method replaces their
 * inputs. Float arrays are written as a null flag, a length and a byte count, then their raw bytes
 * through XmlSerializer, so a reader must consume elements in exactly the order ToXml writes them.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using System.Text;
using QUAVIREX.Common;

namespace ImageAccess
{
    // Contains metadata for each frequency bin. The ImageProc class creates single binary files of
    // contiguous frequency bins with the following sequence of chunk data:
    //   [Motion mag/phs][spec]   Each chunk has length X (w*h) bytes plus Y (spectrumLen * 4) bytes.
    //                              Preceeded by optional header of length Z (header serialized size)
    //   EOF
    //
    public class MotionBasisFileHeader
    {
        /// <summary>
        /// Source versions of a header file that are no longer valid: the file set is removed.
        /// </summary>
        public enum ArtemisaVersion
        {
            deprecated = 0
        }

        /// <summary>
        /// Codes returned by MotionBasisAccess.OpenBasisFile (the same numbers as
        /// MotionBasisAccess_Uncal.OpenBasisFile).
        /// </summary>
        public enum ReadReturnCodes : byte
        {
            /// <summary>
            /// These are byte values, and success is 0, so any nonzero code means the open did not
            /// succeed.
            /// </summary>
            success = 0,
            failure = 1,
            openFailure = 2,
            integrityFail = 3
        }

        /// <summary>
        /// This is the format number written into every file and also the highest one FromXml
        /// accepts. Files below 2 carry a single bytePerPixFreq, files from 3 on carry threshold
        /// and transparency, and files from 4 on carry useRegion.
        /// </summary>
        private static int version = 4;

        // Image data stuff
        // Stride/size stuff
        int _frames;  // Length of each image's timeseries
        int _width;
        int _height;
        /// <summary>
        /// Number of pixels in one bin's image, width times height.
        /// </summary>
        int _pixFreqLen;
        int _bytePerPixFreqMag; // Num bytes required to write m/p stuff
        int _bytePerPixFreqPhs; // Num bytes required to write m/p stuff
        int _numPixFreq;        // Total num bins
        int _pixFreqPerFile;    // Num of motion bins per data file.

        // Frequency constants
        float _firstFreq;       // 2.0/FrameTime;
        float _deltaFreq;       // 1/ totalSeconds
        /// <summary>
        /// The length of the average spectrum sets the length of both expanded peak spectra built
        /// by GetAdvPkSpec and GetAdvPkOccPctSpec.
        /// </summary>
        float[] _avgSpec;

        // Adv Peak related
        float[] _pkSpec; // Simple maximum peak of image spectrum (in contrast to AdvancedPeaks)
        float _kPkFloor;        // Dynamic Detection floor
        /// <summary>
        /// _kPkAmpl, _kPkFreq and _kPkOccPct are parallel arrays: entry i of each describes the
        /// same peak.
        /// </summary>
        float[] _kPkAmpl;       // All peaks above threshold over all pixels
        float[] _kPkFreq;       // All peaks above threshold over all pixels
        float[] _kPkOccPct;     // Occurance frequency in all pixels

        /// <summary>
        /// Every spectrum and peak field and both cached expansions are read and written under this
        /// one lock. Each update method therefore swaps its group of fields in one step relative to
        /// the locked getters.
        /// </summary>
        private object _specLock = new object();

        /// <summary>
        /// The sizing constructor uses these defaults, and so does FromXml for files older than
        /// version 3. The parameterless constructor leaves both values at 0 until FromXml fills
        /// them.
        /// </summary>
        private static readonly int _defaultThreshold = 85;
        int _amplThreshold;
        private static readonly int _defaultTransparency = 50;
        int _transparency;

        /// <summary>
        /// Leaves every field at its default. Deserialize uses this constructor and then fills the
        /// instance through FromXml.
        /// </summary>
        public MotionBasisFileHeader()
        {
        }

        // New header creation
        public MotionBasisFileHeader(int width, int height, int frames,
            int bytePerPixFreqMag, int bytePerPixFreqPhs, int pixFreqPerFile, float deltaFreq, float firstFreq)
        {
            _frames = frames;
            _width = width;
            _height = height;
            // Half the frame count by integer division, so 512 frames and 513 frames both give 256
            // bins.
            _numPixFreq = frames / 2;
            // A 640 by 480 image gives 307200.
            _pixFreqLen = _width * _height;
            _bytePerPixFreqMag = bytePerPixFreqMag;
            _bytePerPixFreqPhs = bytePerPixFreqPhs;
            _pixFreqPerFile = pixFreqPerFile;
            _deltaFreq = deltaFreq;
            _firstFreq = firstFreq;
            _amplThreshold = _defaultThreshold;
            _transparency = _defaultTransparency;
            // FromXml only reads this flag from version 4 files, so a new instance loaded from an
            // older file keeps false.
            _useRegion = false;
        }

        public static int DefaultThreshold
        {
            get { return _defaultThreshold; }
        }
        public static int DefaultTransparency
        {
            get { return _defaultTransparency; }
        }
        /// <summary>
        /// TotalPixFreq, SpectrumLength and TotalNumContours all return _numPixFreq, so setting
        /// TotalPixFreq changes all three.
        /// </summary>
        public int TotalPixFreq
        {
            get { return _numPixFreq; }
            set { _numPixFreq = value; }
        }
        public int SpectrumLength
        {
            get
            {
                return _numPixFreq;
            }
        }
        public int TotalNumContours
        {
            get { return _numPixFreq; }
        }
        public int PixFreqPerFile
        {
            // This value is stored as given and written to XML; nothing in this class derives
            // other sizes from it.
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
            get { return (uint)_bytePerPixFreqPhs; }
        }
        public float FirstBinFreq
        {
            get { return _firstFreq; }
            set { _firstFreq = value; }
        }
        /// <summary>
        /// Setting DeltaFreq or FirstBinFreq here does not clear the cached expansions, while
        /// UpdateSpectra does. A cached GetAdvPkSpec result therefore keeps the old bin spacing
        /// until the next update call.
        /// </summary>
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
        bool _useRegion;
        public bool UseRegion
        {
            get { return _useRegion; }
            set { _useRegion = value; }
        }

        /// <summary>
        /// These getters hold the lock only while reading the reference. The array returned is the
        /// stored one, not a copy, unlike GetActiveSpec.
        /// </summary>
        public float[] AvgSpec
        {
            get { lock(_specLock) { return _avgSpec; } }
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
        /// <summary>
        /// Assigning a peak array through one of these setters keeps the cached expansions; only
        /// UpdateAdvPkInfo and UpdateSpectra clear them.
        /// </summary>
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
        /// Cached expansions of the peak lists onto the full spectrum axis. Null means the array
        /// has not been built yet or was cleared by an update.
        /// </summary>
        float[] _advPkSpect;
        float[] _advPkOccPctSpect;
        public float[] GetAdvPkSpec()
        {
            lock (_specLock)
            {
                // The result is built once and cached. UpdateAdvPkInfo and UpdateSpectra clear
                // the cache, so the next call builds it again.
                if (_advPkSpect == null)
                {
                    // Nothing is built, and null is returned, until the average spectrum and both
                    // the amplitude and frequency lists are set.
                    if (_avgSpec != null && _kPkAmpl != null && _kPkFreq != null)
                    {
                        _advPkSpect = new float[_avgSpec.Length];
                        for (int i = 0; i < _advPkSpect.Length; i++)
                        {
                            // Bins without a peak keep the detection floor, so the result reads as
                            // floor plus peaks.
                            _advPkSpect[i] = _kPkFloor;
                        }
                        for (int i = 0; i < _kPkFreq.Length; i++)
                        {
                            // adv peak spec arrays necessarily delta frq length
                            int idx = (int)Math.Round(_kPkFreq[i] / _deltaFreq);
                            // A later peak that rounds to the same bin overwrites an earlier one.
                            _advPkSpect[idx] = _kPkAmpl[i];
                        }
                    }
                }
                // Returns the cached array itself, so all callers share one instance until the
                // next update.
                return _advPkSpect;
            }
        }

        public float[] GetAdvPkOccPctSpec()
        {
            lock (_specLock)
            {
                if (_advPkOccPctSpect == null)
                {
                    // Requires a non-empty average spectrum and a non-empty list of peak
                    // frequencies that is no longer than that spectrum.
                    if (_avgSpec != null && _avgSpec.Length > 0
                        && _kPkFreq != null && _kPkFreq.Length > 0 && _kPkFreq.Length <= _avgSpec.Length)
                    {
                        // Bins without a peak stay 0 here, whereas GetAdvPkSpec fills them with
                        // the floor.
                        _advPkOccPctSpect = new float[_avgSpec.Length];
                        for (int i = 0; i < _kPkFreq.Length; i++)
                        {
                            // Uses the same rounding as GetAdvPkSpec, so both expansions place a
                            // given peak in the same bin.
                            int idx = (int)Math.Round(_kPkFreq[i] / _deltaFreq);
                            _advPkOccPctSpect[idx] = _kPkOccPct[i];
                        }
                    }
                }
                return _advPkOccPctSpect;
            }
        }

        public float[] GetActiveSpec(enMotMapSpecType specType)
        {
            float[] ret = null;
            try
            {
                // Only AVG_SPEC and MAX_PK are handled; any other type returns null.
                if (specType == enMotMapSpecType.AVG_SPEC)
                {
                    lock (_specLock)
                    {
                        if (_avgSpec != null)
                        {
                            // A clone, so the caller may change it without touching the stored
                            // spectrum.
                            ret = (float[])_avgSpec.Clone();
                        }
                    }
                }
                else if (specType == enMotMapSpecType.MAX_PK)
                {
                    lock (_specLock)
                    {
                        if (_pkSpec != null)
                        {
                            ret = (float[])_pkSpec.Clone();
                        }
                    }
                }
            }
            catch
            { }
            // Null when the chosen spectrum is unset or the type is not handled.
            return ret;
        }

        public void UpdateSpectra(float[] avgSpectrum, float[] pkSpectrum, float firstBinFreq, float deltaFreq)
        {
            // The spectra, the frequency axis and both caches change under one lock, so
            // GetAdvPkSpec cannot build from new spectra with the old spacing.
            lock (_specLock)
            {
                _avgSpec = avgSpectrum;
                _pkSpec = pkSpectrum;
                _firstFreq = firstBinFreq;
                _deltaFreq = deltaFreq;
                // Dropping the caches makes the next GetAdvPkSpec or GetAdvPkOccPctSpec call
                // rebuild from the new spectrum length and spacing.
                _advPkSpect = null;
                _advPkOccPctSpect = null;
            }
        }

        public void UpdateAdvPkInfo(float floor, float[] ampl, float[] freq, float[] occPct)
        {
            lock (_specLock)
            {
                // The peak lists are replaced as one set and stored by reference, not copied.
                _kPkFloor = floor;
                _kPkAmpl = ampl;
                _kPkFreq = freq;
                _kPkOccPct = occPct;
                _advPkSpect = null;
                _advPkOccPctSpect = null;
            }
        }

        public static bool Serialize(string fileName, MotionBasisFileHeader mbfh)
        {
            bool ret = false;
            try
            {
                // XmlTextWriter creates or overwrites the file at fileName, in UTF-8.
                using (XmlTextWriter xw = new XmlTextWriter(fileName, System.Text.Encoding.UTF8))
                {
                    xw.WriteStartDocument();
                    mbfh.ToXml(xw);
                    xw.WriteEndDocument();
                    xw.Flush();

                    // True only when the whole document was written and flushed; any exception
                    // leaves it false.
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            return ret;
        }

        public virtual void ToXml(XmlTextWriter xw)
        {
            xw.WriteStartElement("MotionBasisFileHeader");

            // FromXml reads elements in sequence by name, so the element order here must match its
            // read order exactly.
            xw.WriteElementString("version", version.ToString());
            // Numbers are written with the current culture's formatting. The culture name is
            // stored so that FromXml can parse floats back with the same formatting.
            xw.WriteElementString("cultureName", System.Globalization.CultureInfo.CurrentCulture.Name);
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

            // Each array writes its null flag element even when the array is null, so the reader
            // always finds the key.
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

        // Reads a header from an xml file, or returns null on failure
        public static MotionBasisFileHeader Deserialize(string fileName)
        {
            // A null or empty name and a missing file both return null without touching the disk.
            if (String.IsNullOrEmpty(fileName))
            {
                return null;
            }
            if (!File.Exists(fileName))
            {
                return null;
            }

            MotionBasisFileHeader mbfh = null;
            try
            {
                using (XmlTextReader xr = new XmlTextReader(fileName))
                {
                    // DTDs are refused and no external resources are resolved while the file is
                    // read.
                    xr.DtdProcessing = DtdProcessing.Prohibit;
                    xr.XmlResolver = null;
                    // Read moves to the first node; IsStartElement then skips the declaration and
                    // whitespace to reach the root.
                    xr.Read();
                    if (!xr.IsStartElement("MotionBasisFileHeader"))
                    {
                        throw new Exception("Invalid MotionBasisFileHeader file");
                    }

                    mbfh = new MotionBasisFileHeader();
                    // FromXml reads the root start tag itself, so the reader must be left
                    // positioned on that tag.
                    mbfh.FromXml(xr);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();

                // Delete possibly bad xml, so it is re-written.
                if (File.Exists(fileName))
                {
                    // Failures include a file whose version is newer than this class accepts,
                    // because FromXml throws for that case too.
                    File.Delete(fileName);
                }

                return null;
            }

            return mbfh;
        }

        /// <summary>
        /// -1 until FromXml runs; after that it holds the version number read from the file.
        /// </summary>
        int _fromXmlVer = -1;
        public int SourceVersion
        {
            get { return _fromXmlVer; }
        }

        public void FromXml(XmlTextReader xr)
        {
            try
            {
                xr.ReadStartElement("MotionBasisFileHeader");
                int xmlVer = int.Parse(xr.ReadElementString("version"));
                // Equal and older versions are accepted and newer ones are rejected: with version
                // 4, a file marked 5 throws while files marked 1 to 4 load.
                if (xmlVer > MotionBasisFileHeader.version)
                {
                    throw new Exception("Invalid MotionBasisFileHeader version");
                }
                _fromXmlVer = xmlVer;

                // Parse floats with the culture the file was written in.
                System.Globalization.CultureInfo ci = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
                string cultureName = xr.ReadElementString("cultureName");
                // When the names match, the clone of the current culture is used. Otherwise a
                // culture is built from the stored name; constructing an unknown culture name
                // throws, which fails the whole load.
                if (cultureName != ci.Name)
                {
                    // Just to reduce recreation of new objects
                    ci = new System.Globalization.CultureInfo(cultureName);
                }

                // Integers are parsed with the current culture; only the floats use the stored
                // culture.
                _width = int.Parse(xr.ReadElementString("width"));
                _height = int.Parse(xr.ReadElementString("height"));
                _frames = int.Parse(xr.ReadElementString("frames"));
                // Files before version 2 hold a single byte count, which is used for both
                // magnitude and phase.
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
                // _pixFreqLen and _numPixFreq are taken as stored, not recomputed from width,
                // height or frames.
                _pixFreqLen = int.Parse(xr.ReadElementString("pixFreqLen"));
                _firstFreq = float.Parse(xr.ReadElementString("firstFreq"), System.Globalization.NumberStyles.Any, ci);
                _deltaFreq = float.Parse(xr.ReadElementString("deltaFreq"), System.Globalization.NumberStyles.Any, ci);
                _numPixFreq = int.Parse(xr.ReadElementString("numPixFreq"));
                _pixFreqPerFile = int.Parse(xr.ReadElementString("pixFreqPerFile"));

                // Read Arrays
                _avgSpec = FloatArrayFromXml("avgSpec", xr);
                _pkSpec = FloatArrayFromXml("pkSpec", xr);
                _kPkFloor = float.Parse(xr.ReadElementString("kPkFloor"), System.Globalization.NumberStyles.Any, ci);
                _kPkAmpl = FloatArrayFromXml("kPkAmpl", xr);
                _kPkFreq = FloatArrayFromXml("kPkFreq", xr);
                _kPkOccPct = FloatArrayFromXml("kPkOccPct", xr);

                // Version 1 and 2 files carry no threshold or transparency, so they get the
                // defaults.
                if (_fromXmlVer >= 3)
                {
                    _amplThreshold = int.Parse(xr.ReadElementString("amplThreshold"));
                    _transparency = int.Parse(xr.ReadElementString("transparency"));
                }
                else
                {
                    _amplThreshold = _defaultThreshold;
                    _transparency = _defaultTransparency;
                }

                if (_fromXmlVer >= 4)
                {
                    _useRegion = bool.Parse(xr.ReadElementString("useRegion"));
                }

                // Consumes the closing root tag. An unexpected extra element at this point makes
                // the load fail.
                xr.ReadEndElement();
            }
            catch (Exception ex)
            {
                // Every failure is rethrown as one wrapper exception with the original kept as the
                // inner exception.
                throw new Exception("MotionBasisFileHeader deserialize exception", ex);
            }
        }

        public static void FloatArrayToXml(float[] arr, string key, XmlTextWriter xw)
        {
            bool isNull = (arr == null);
            // The key element holds True when the array is null, and the detail element that
            // follows is written only when it is not.
            xw.WriteElementString(key, isNull.ToString());
            if (!isNull)
            {
                xw.WriteStartElement(key + "_floatArray");
                xw.WriteElementString("length", arr.Length.ToString());

                // Copies the floats' raw bytes in machine byte order, so 3 floats become 12 bytes.
                byte[] bArr = new byte[arr.Length * sizeof(float)];
                Buffer.BlockCopy(arr, 0, bArr, 0, bArr.Length);
                xw.WriteElementString("bytes", bArr.Length.ToString());
                XmlSerializer xmlser = new XmlSerializer(typeof(byte[]));
                // XmlSerializer writes the byte array as a single base64 element inside the detail
                // element.
                xmlser.Serialize(xw, bArr);

                xw.WriteEndElement();
            }
        }

        public static float[] FloatArrayFromXml(string key, XmlTextReader xr)
        {
            float[] retArr = null;
            // The key element must come first; its True or False text decides whether a detail
            // element follows.
            bool isNull = bool.Parse(xr.ReadElementString(key));
            if (!isNull)
            {
                xr.ReadStartElement(key + "_floatArray");

                int length = int.Parse(xr.ReadElementString("length"));
                int byteLength = int.Parse(xr.ReadElementString("bytes"));
                byte[] bArr = new byte[byteLength];
                XmlSerializer xmlser = new XmlSerializer(typeof(byte[]));
                // The array actually used is the one XmlSerializer returns, and its length decides
                // how many bytes are copied below.
                bArr = (byte[])xmlser.Deserialize(xr);
                retArr = new float[length];
                // With length 3 and 12 decoded bytes, all three floats are filled.
                Buffer.BlockCopy(bArr, 0, retArr, 0, bArr.Length);

                xr.ReadEndElement();
            }
            return retArr;
        }

        public static void BoolArrayToXml(bool[] arr, string key, XmlTextWriter xw)
        {
            bool isNull = (arr == null);
            xw.WriteElementString(key, isNull.ToString());
            if (!isNull)
            {
                xw.WriteStartElement(key + "_boolArray");
                xw.WriteElementString("length", arr.Length.ToString());
                // Can't blocK copy bool array, so use byte arr conversion.
                byte[] bArr = new byte[arr.Length];
                // One byte per bool, so a 5-element array gives 5 bytes.
                Buffer.BlockCopy(arr, 0, bArr, 0, bArr.Length);
                xw.WriteElementString("bytes", bArr.Length.ToString());
                XmlSerializer xmlser = new XmlSerializer(typeof(byte[]));
                xmlser.Serialize(xw, bArr);
                xw.WriteEndElement();
            }
        }

        public static bool[] BoolArrayFromXml(string key, XmlTextReader xr)
        {
            bool[] retArr = null;
            bool isNull = bool.Parse(xr.ReadElementString(key));
            if (!isNull)
            {
                // Mirrors FloatArrayFromXml for the _boolArray element, with one byte per bool.
                xr.ReadStartElement(key + "_boolArray");

                int length = int.Parse(xr.ReadElementString("length"));
                int byteLength = int.Parse(xr.ReadElementString("bytes"));
                byte[] bArr = new byte[byteLength];
                XmlSerializer xmlser = new XmlSerializer(typeof(byte[]));
                bArr = (byte[])xmlser.Deserialize(xr);
                retArr = new bool[length];
                Buffer.BlockCopy(bArr, 0, retArr, 0, bArr.Length);

                xr.ReadEndElement();
            }
            return retArr;
        }
    }
}
