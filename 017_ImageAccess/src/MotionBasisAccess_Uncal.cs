using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

namespace ImageAccess
{
    /// <summary>
    /// This class provides access to the Motion Basis (.mbf) file, pixFreq data from a Motion Basis file.
    /// </summary>
    public class MotionBasisAccess_Uncal
    {
        #region Member Variables
        private static LorraRex.QUAVIREX_log _logger = null;

        private MotionBasisFileHeader_Uncal _mbfh;                  // reference to the motion basis file header object          

        private const uint MAX_FILE_BYTES = Int32.MaxValue;         // in BMC.DLL, file size must be int
        private uint _pixFreqInCurrentFile = 0;                     // pixFreq counter for the current file pair
        private ushort _totalFiles = 0;                             // total number of bfm and bfp files created 
        private RecordingProperties _recProps;                            // properties for this recording as assigned by owner
        private string _directoryName;                               // base directory for the recording  
        private string _subDirectoryName;                            // sub directory for recording and basis files
        private string _recordingPath;                               // path to recording (ifr) - not sub directory
        private string _recordingName;                                // recording name (without extension)
        private ArrayFileAccess _afa;
        private static string BASIS_FILE_EXTENSION = ".mbf";
        private static string BASIS_MEAN_EXTENSION = ".mbm";
        private static string BASIS_VARIANCE_EXTENSION = ".mbv";
        private static string BASIS_REGION_EXTENSION = ".mbr";
        private static string PIXFREQ_MAGNITUDE_EXTENSION = ".bfm";
        private static string PIXFREQ_PHASE_EXTENSION = ".bfp";

        private const int PIXFREQ_HEADER_LENGTH = 8; // 8 bytes - frequency

        // global chunk files
        private List<IntPtr> _chunkMutexList;  // list of chunk mutex pointers
        private Dictionary<int, IntPtr> _pixFreqMChunkDictionary;   // dictionary of magnitude chunk file pointers
        private Dictionary<int, IntPtr> _pixFreqPChunkDictionary;   // dictionary of phase chunk file pointers
        #endregion

        #region DLL Imports
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern byte PreparePixFreqChunkFiles_Uncal(UInt16 numFiles,
            [Out] IntPtr[] chunkMutexArray);
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CreatePixFreqChunk_Uncal(
            [In] StringBuilder filename);
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr OpenPixFreqChunk_Uncal(
            [In] StringBuilder filename,
            UInt16 index);
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        private unsafe static extern byte AddPixFreq_Uncal(IntPtr pFileM,
            IntPtr pFileP,
            UInt32 file_index,
            [In]float* mag_data,
            UInt32 mag_length,
            [In]sbyte* phs_data,
            UInt32 phs_length,
            UInt32 freq_index,
            float frequency);
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        private static unsafe extern byte UpdatePixFreq_Uncal(
            IntPtr pFileM,
            IntPtr pFileP,
            IntPtr chunkMutex,
            UInt32 timeout,
            [In] float* mag_data,
            UInt32 mag_length,
            [In] sbyte* phs_data,
            UInt32 phs_length,
            UInt32 file_index);
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        private static unsafe extern byte ReadPixFreq_Uncal(
            IntPtr pFileM,
            IntPtr pFileP,
            IntPtr chunkMutex,
            UInt32 timeout,
            UInt32 file_index,
            [In,Out] float* mag_data,
            UInt32 mag_length,
            [In, Out] sbyte* phs_data,
            UInt32 phs_length,
            float* frequency);
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        private static unsafe extern byte ReadPixFreqMagnitude_Uncal(
           IntPtr pFileM,   
           IntPtr chunkMutex,
           UInt32 timeout,
           UInt32 file_index,
           [In, Out] float* mag_data,
           UInt32 mag_length,
           float* frequency);
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern byte ClosePixFreqChunk_Uncal(IntPtr pFile,
            UInt16 index,
            IntPtr chunkMutex,
            UInt32 timeout);

        private static readonly uint DEFAULT_CHUNK_MUTEX_TIMEOUT = 1000;
        private uint _chunkMutexTimeout = DEFAULT_CHUNK_MUTEX_TIMEOUT;
        #endregion // DLL Imports

        #region Constructor
        /// <summary>
        /// This is the constructor for this class. It is assumed .bfm and .bfp files are
        /// named with base names identical to recording name.
        /// </summary>
        public MotionBasisAccess_Uncal(LorraRex.QUAVIREX_log logger,
            string fileStr, RecordingProperties recProps)
        {
            _logger = logger;

            _mbfh = null;

            // parse path to recording
            _recordingPath = fileStr;
            _recordingName = Path.GetFileNameWithoutExtension(_recordingPath);
            _directoryName = Path.GetDirectoryName(_recordingPath);

            // set path for basis files
            _subDirectoryName = Path.Combine(_directoryName, _recordingName);

            // save recording properties
            _recProps = recProps;

            // allocate resources
            _pixFreqMChunkDictionary = new Dictionary<int, IntPtr>();
            _pixFreqPChunkDictionary = new Dictionary<int, IntPtr>();
        }
        #endregion // Constructor

        #region Properties
        public LorraRex.QUAVIREX_log Logger
        {
            get
            {
                return _logger;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// This method sets the timeout used when waiting on a chunk mutex.
        /// </summary>
        /// <param name="timeoutMs">timeout in milliseconds</param>
        public void SetMutextTimeout(uint timeoutMs)
        {
            _chunkMutexTimeout = timeoutMs;
        }

        /// <summary>
        /// This method restores the default chunk mutex timeout.
        /// </summary>
        public void RestoreMutexTimeout()
        {
            _chunkMutexTimeout = DEFAULT_CHUNK_MUTEX_TIMEOUT;
        }

        /// <summary>
        /// This method initializes the underlying motion basis binary file given the
        /// required properties. The recProps object should be already assigned before
        /// this method is called.
        /// </summary>
        /// <returns>true if file is initialized</returns>
        public bool InitializeBasisFile()
        {
            // calculate pixFreq properties 
            float stepFrequency = (float)_recProps.EffectiveFramerate / _recProps.TotalNumImages;
            // Bytes per magnitude map at 4 bytes per float; e.g. 640 x 480 gives 1,228,800 bytes.
            // Width times Height must stay under 2^30 or this uint product wraps.
            uint pixFreqBytesMag = 4u * _recProps.Width * _recProps.Height;
            uint pixFreqLength = (uint)_recProps.Width * (uint)_recProps.Height;

            // set pixFreq file size limit
            int pixFreqPerFile = (int)(MAX_FILE_BYTES / (pixFreqBytesMag + PIXFREQ_HEADER_LENGTH));

            // create the file header
            _mbfh = new MotionBasisFileHeader_Uncal((int)_recProps.Width, (int)_recProps.Height,
                (int)_recProps.TotalNumImages, (int)pixFreqBytesMag, (int)pixFreqLength, 
                pixFreqPerFile, stepFrequency, 0);

            // serialize the object to write it out to the file
            if (!MotionBasisFileHeader_Uncal.Serialize(BasisFilename, _mbfh))
            {
                return false;
            }

            // set new file counter values
            _totalFiles = 0;
            _pixFreqInCurrentFile = 0;
            _pixFreqMChunkDictionary.Clear();
            _pixFreqPChunkDictionary.Clear();
            _chunkMutexList = new List<IntPtr>();

            return true;
        }

        /// <summary>
        /// This method opens the motion basis file and prepares the basis buffer files.
        /// It assigns the motion basis file header object with the header information
        /// from the .mbf file
        /// </summary>
        public byte OpenBasisFile(out MotionBasisFileHeader_Uncal mbfh)
        {
            // deserialize the .mbf file
            _mbfh = MotionBasisFileHeader_Uncal.Deserialize(BasisFilename);
            if (_mbfh != null)
            {
                // bail if old, calibrated basis file found (this is handled elsewhere - don't process as error)
                if( _mbfh.SourceVersion == 1 )
                {
                    DeleteMotionBasisFiles_Uncal();
                    _mbfh = null;
                    mbfh = null;
                    return 3;
                }
            }

            // return result to caller
            mbfh = _mbfh;

            if (mbfh == null)
            {
                return 1;
            }

            // close any existing basis files
            CloseBasisFiles();

            // open existing pixFreq buffer files
            UInt16 pixFreqFiles = (UInt16)(((mbfh.TotalPixFreq - 1) / mbfh.PixFreqPerFile) + 1);

            // create array of chunk mutex pointers
            IntPtr[] chunkMutexArray = new IntPtr[pixFreqFiles];

            // allocate all chunk files
            PreparePixFreqChunkFiles_Uncal(pixFreqFiles, chunkMutexArray);
            _chunkMutexList = chunkMutexArray.ToList();

            // open all chunk files
            _pixFreqMChunkDictionary.Clear();
            _pixFreqPChunkDictionary.Clear();
            // Dictionary keys and the native index are 0-based, while the file names use the
            // 1-based number i + 1.
            for (UInt16 i = 0; i < pixFreqFiles; ++i)
            {
                IntPtr pMagnitudeChunkFile = OpenPixFreqChunk_Uncal(
                    PixFreqMagnitudeFilename((UInt16)(i + 1)), i);
                IntPtr pPhaseChunkFile = OpenPixFreqChunk_Uncal(
                    PixFreqPhaseFilename((UInt16)(i + 1)), i);

                if (pMagnitudeChunkFile == IntPtr.Zero || pPhaseChunkFile == IntPtr.Zero)
                {
                    // On this early return the handles opened in earlier passes stay in the
                    // dictionaries and are released by the next CloseBasisFiles.
                    return 2; // chunk file could not be opened
                }

                _pixFreqMChunkDictionary.Add(i, pMagnitudeChunkFile);
                _pixFreqPChunkDictionary.Add(i, pPhaseChunkFile);
            }
            return 0;
        }

        /// <summary>
        /// This method adds a new pixFreq to the motion basis files. It is assumed that frequency
        /// indices will be assigned sequentially and will be managed by calling code.
        /// It is assumed OpenBasisFile has been called prior to use.
        /// </summary>
        /// <param name="mag">array of floating point motion basis magnitudes</param>
        /// <param name="phs">array of int8 motion basis phases</param>
        /// <param name="freqIdx">index in motion map buffer of pixFreq to add (sequential 1-based)</param>
        /// <param name="frequency">frequency of the motion basis</param>
        /// <returns>0 if success, non-zero otherwise</returns>
        public unsafe byte AddPixFreq_Uncal(float[] mag, sbyte[] phs, uint freqIdx, float frequency)
        {
            if (mag == null || phs == null ||
                mag.Length != _mbfh.PixFreqLength || phs.Length != _mbfh.PixFreqLength)
            {
                throw new Exception("MotionBasisAccess.AddPixFreq - Invalid pixFreq data specified");
            }

            // get pixFreq chunk file pointers (create/open if necessary)
            if (!GetFilePtrs(out IntPtr pFileM, out IntPtr pFileP))
            {
                // Adding without a prior InitializeBasisFile or OpenBasisFile state gives zero
                // pointers here, or a null reference in _mbfh earlier.
                throw new Exception("MotionBasisAccess.AddPicFreq - File pointer inconsistency");
            }

            // add the pixFreq to the files
            byte ret;
            fixed (float* pMag = mag)
            fixed (sbyte* pPhs = phs)
            {
                ret = AddPixFreq_Uncal(pFileM, pFileP, _pixFreqInCurrentFile, pMag,
                _mbfh.PixFreqBytesMag, pPhs, _mbfh.PixFreqBytesPhs, freqIdx, frequency);
            }
            // The slot counter moves forward even when the native add fails, so a failed map still
            // uses up its slot.
            ++_pixFreqInCurrentFile;

            // close out if at limit
            if (_pixFreqInCurrentFile == _mbfh.PixFreqPerFile)
            {
                _pixFreqInCurrentFile = 0;
            }

            return ret;
        }

        /// <summary>
        /// This method gets the file pointers to add a pixFreq. It creates new chunk
        /// files, when necessary. It is assumed that frequency
        /// indices will be assigned sequentially and will be managed by calling code.
        /// It is assumed OpenBasisFile has been called prior to use.
        /// </summary>
        /// <param name="pFileM">magnitude chunk file pointer</param>
        /// <param name="pFileP">phase chunk file pointer</param>
        /// <returns>true if file pointers are not null</returns>
        private bool GetFilePtrs(out IntPtr pFileM, out IntPtr pFileP)
        {
            // set null in case of error
            pFileM = IntPtr.Zero;
            pFileP = IntPtr.Zero;

            if (_pixFreqInCurrentFile == 0)
            {
                ++_totalFiles;
            }

            // make new pixFreq file, if necessary; a chunk that OpenBasisFile already opened is
            // written again through its open file pointers, from its first slot
            if (_pixFreqInCurrentFile == 0 && !_pixFreqMChunkDictionary.ContainsKey(_totalFiles - 1))
            {
                pFileM = CreatePixFreqChunk_Uncal(
                    PixFreqMagnitudeFilename(_totalFiles));
                pFileP = CreatePixFreqChunk_Uncal(
                    PixFreqPhaseFilename(_totalFiles));

                // save the pointers in the dictionaries
                _pixFreqMChunkDictionary.Add((_totalFiles - 1), pFileM);
                _pixFreqPChunkDictionary.Add((_totalFiles - 1), pFileP);

                // allocate chunk mutex
                IntPtr[] chunkMutexArray = new IntPtr[1];
                // Each new chunk adds one mutex, so _chunkMutexList stays indexed in step with the
                // chunk keys. InitializeBasisFile must have created the list first.
                PreparePixFreqChunkFiles_Uncal(1, chunkMutexArray);
                _chunkMutexList.Add(chunkMutexArray[0]);
            }
            else
            {
                // get pointers from the dictionaries
                _pixFreqMChunkDictionary.TryGetValue(_totalFiles - 1, out pFileM);
                _pixFreqPChunkDictionary.TryGetValue(_totalFiles - 1, out pFileP);
            }

            // return true if file pointers are not null, false otherwise
            return (pFileM != IntPtr.Zero && pFileP != IntPtr.Zero);
        }

        /// <summary>
        /// This method updates an existing pixFreq in the buffer files.
        /// It is assumed OpenBasisFile has been called prior to use and pixFreq was
        /// stored previously at the given index. Safe if used after Update occurs, but
        /// verify simultaneous use is valid (i.e. with playback of .ifr).
        /// \param freqIdx frame index for the frequency to update
        /// \param mag array of floating point motion basis magnitudes
        /// \param phs array of int8 motion basis phases
        /// \return 0 if success, nonzero otherwise
        /// </summary>
        public unsafe byte UpdatePixFreq_Uncal(uint freqIdx, float[] mag, sbyte[] phs)
        {
            if (mag == null || phs == null ||
                mag.Length != _mbfh.PixFreqLength || phs.Length != _mbfh.PixFreqLength)
            {
                throw new Exception("MotionBasisAccess.UpdatePixFreq - Invalid pixFreq data specified");
            }

            // The chunk number and the in-file slot both come from a 0-based index; e.g. freqIdx
            // 1750 at 1747 per file is chunk 1, slot 3.
            UInt16 chunkNum = (UInt16)(freqIdx / _mbfh.PixFreqPerFile);

            // get pixFreq chunk file pointers
            IntPtr pFileM = IntPtr.Zero;
            IntPtr pFileP = IntPtr.Zero;
            // A missing chunk leaves the pointer as IntPtr.Zero and passes it to native code, but
            // _chunkMutexList[chunkNum] throws first if the chunk number is past the end of the
            // list.
            _pixFreqMChunkDictionary.TryGetValue(chunkNum, out pFileM);
            _pixFreqPChunkDictionary.TryGetValue(chunkNum, out pFileP);

            // determine index in given file (assumes that FRAMERATE command is issued correctly
            // so that files are closed at end of recording)
            UInt32 fileIndex = (UInt32)(freqIdx % _mbfh.PixFreqPerFile);

            // update the pixFreq in the files
            byte ret;
            fixed (float* pMag = mag)
            fixed (sbyte* pPhs = phs)
            {
                ret = UpdatePixFreq_Uncal(pFileM, pFileP, _chunkMutexList[chunkNum], _chunkMutexTimeout, 
                    pMag, _mbfh.PixFreqBytesMag, pPhs, _mbfh.PixFreqBytesPhs, fileIndex);
            }
            return ret;
        }

        /// <summary>
        /// This method reads an existing pixFreq from the buffer files.
        /// It is assumed OpenBasisFile has been called prior to use and pixFreq was
        /// stored previously at the given index.
        /// </summary>
        /// <param name="freqIdx">index of the pixFreq to read (sequential)</param>
        /// <param name="mag">buffer to place floating point motion basis magnitudes</param>
        /// <param name="phs">buffer to place int8 motion basis phases</param>
        /// <param name="frequency">frequency associated with this motion basis</param>
        public unsafe void ReadPixFreq_Uncal(uint freqIdx, float[] mag, sbyte[] phs, out float frequency)
        {
            if (mag == null || phs == null ||
                mag.Length != _mbfh.PixFreqLength || phs.Length != _mbfh.PixFreqLength)
            {
                throw new Exception("MotionBasisAccess.ReadPixFreq_Uncal - Invalid pixFreq data buffer specified");
            }

            UInt16 chunkNum = (UInt16)(freqIdx / _mbfh.PixFreqPerFile);

            // get pixFreq chunk file pointers
            IntPtr pFileM = IntPtr.Zero;
            IntPtr pFileP = IntPtr.Zero;
            _pixFreqMChunkDictionary.TryGetValue(chunkNum, out pFileM);
            _pixFreqPChunkDictionary.TryGetValue(chunkNum, out pFileP);

            // determine index in given file (assumes that FRAMERATE command is issued correctly
            // so that files are closed at end of recording)
            UInt32 fileIndex = (UInt32)(freqIdx % _mbfh.PixFreqPerFile);

            // read the pixFreq from the files
            float f = 0;
            byte ret;
            fixed (float* pMag = mag)
            fixed (sbyte* pPhs = phs)
            {
                ret = ReadPixFreq_Uncal(pFileM, pFileP, _chunkMutexList[chunkNum], _chunkMutexTimeout, 
                    fileIndex, pMag, _mbfh.PixFreqBytesMag, pPhs, _mbfh.PixFreqBytesPhs, &f);
            }
            // Setting mag and phs to null only changes the local parameters; the caller's buffers
            // may still hold partial data, so callers must check for a frequency of -1.
            if (ret != 0)
            {
                mag = null;
                phs = null;
                frequency = -1;
            }
            else frequency = f;
        }

        /// <summary>
        /// This method reads an existing pixFreq from the buffer files.
        /// It is assumed OpenBasisFile has been called prior to use and pixFreq was
        /// stored previously at the given index.
        /// </summary>
        /// <param name="freqIdx">index of the pixFreq to read (sequential)</param>
        /// <param name="mag">buffer to place floating point motion basis magnitudes</param>
        /// <param name="frequency">frequency associated with this motion basis</param>
        public unsafe void ReadPixFreqMagnitude_Uncal(uint freqIdx, float[] mag, out float frequency)
        {
            if (mag == null || mag.Length != _mbfh.PixFreqLength)
            {
                throw new Exception("MotionBasisAccess.ReadPixFreqMagnitude_Uncal - Invalid pixFreq data buffer specified");
            }

            UInt16 chunkNum = (UInt16)(freqIdx / _mbfh.PixFreqPerFile);

            // get pixFreq chunk file pointer
            IntPtr pFileM = IntPtr.Zero;
            _pixFreqMChunkDictionary.TryGetValue(chunkNum, out pFileM);

            // determine index in given file (assumes that FRAMERATE command is issued correctly
            // so that files are closed at end of recording)
            UInt32 fileIndex = (UInt32)(freqIdx % _mbfh.PixFreqPerFile);

            // get the pixFreq from the files
            float f = 0;
            byte ret;
            fixed (float* pMag = mag)
            {
                ret = ReadPixFreqMagnitude_Uncal(pFileM, _chunkMutexList[chunkNum], _chunkMutexTimeout, 
                    fileIndex, pMag, _mbfh.PixFreqBytesMag, &f);
            }
            // On failure the frequency is -1, and mag keeps whatever the native read left in it.
            if (ret != 0)
            {
                mag = null;
                frequency = -1;
            }
            else frequency = f;
        }

        /// <summary>
        /// This method will add motion power of the noise buffer to the cumulative buffer
        /// </summary>
        /// <param name="a">cumulative motion buffer to add to</param>
        /// <param name="b">noise motion buffer to be added</param>
        public float[] SumNoisePower(float[] a, float[] b)
        {
            // Assumes b is at least as long as a; each element gains the square of the noise,
            // building a sum of powers.
            for (int i = 0; i < a.Length; i++)
            {
                a[i] += (b[i] * b[i]);
            }
            return a;
        }

        /// <summary>
        /// This method adds noise values to a given buffer
        /// </summary>
        /// <param name="a">cumulative noise buffer to add to</param>
        /// <param name="b">noise map buffer to be added</param>
        public float[] AddNoise(float[] a, float[] b)
        {
            for (int i = 0; i < a.Length; i++)
            {
                a[i] += b[i];
            }
            return a;
        }

        /// <summary>
        /// This method converts current noise magntiude buffer from power to magnitude values
        /// </summary>
        /// <param name="a">noise power buffer to take the square root of</param>
        public float[] NoisePower(float[] a)
        {
            for (int i = 0; i < a.Length; i++)
            {
                // Converts summed power back to magnitude; a negative entry would give NaN.
                a[i] = (float)Math.Sqrt(a[i]);
            }
            return a;
        }

        /// <summary>
        /// This method averages noise magntiudes
        /// </summary>
        /// <param name="a">magnitude buffer</param>
        /// <param name="avgs">number of samples being averaged</param>
        public float[] DivideNoise(float[] a, UInt32 avgs)
        {
            for (int i = 0; i < a.Length; i++)
            {
                // An avgs value of 0 turns each entry into infinity or NaN, with no exception,
                // because this is float division.
                a[i] /= avgs;
            }
            return a;
        }

        /// <summary>
        /// This method opens the motion basis files and extracts a motion map contour at the given index.
        /// \param contourIdx frame index for the frequency map desired
        /// \param frequency reference to float variable for frequency of map
        /// \param contourData length-specified array of float for map to be returned
        /// </summary>
        public void ReadMotionMapContourUncal(uint contourIdx, out float frequency, float[] contourData)
        {
            if (contourData == null || contourData.Length != _mbfh.PixFreqLength)
            {
                throw new Exception("MotionBasisAccess.ReadMotionMapContour - Invalid contour data buffer specified");
            }

            // this first case accounts for introduction of noise frame
            // so that noise floor is being set to pixel minimum
            if (contourIdx == 0)
            {
                frequency = 0;
                GetVariance(contourData);
            }
            else if (_recProps.IsStereo && _mbfh.PkSpec != null)
            {
                float[] pkSpec = _mbfh.PkSpec;

                // Determine maximum and minimum
                float max = pkSpec.Max();
                float min = pkSpec.Min();
                float range = max - min;

                // Set threshold based upon range of values
                float contNoiseFrac = .008f;
                // Bins within 0.8% of the range above the minimum count as continuous noise; e.g.
                // min 2 and max 502 gives 2 + 500 * 0.008 = 6.
                float contNoiseThresh = min + (range * contNoiseFrac);

                // List to indicies of continuous noise
                List<uint> contNoiseIdxs = new List<uint>();

                for (uint j = 0; j < pkSpec.Length; j++)
                {
                    if (pkSpec[j] <= contNoiseThresh)
                    {
                        contNoiseIdxs.Add(j);
                    }
                }
                float[] temp = new float[contourData.Length];
                float[] contNoise = new float[contourData.Length];
                // Each bin index is read as a 0-based map index. The temp buffer is reused, which
                // is fine because AddNoise copies the values into contNoise.
                for (int j = 0; j < contNoiseIdxs.Count; j++)
                {
                    ReadPixFreqMagnitude_Uncal(contNoiseIdxs[j], temp, out frequency);
                    contNoise = AddNoise(contNoise, temp);
                }
                // At least one bin always meets the threshold, since the minimum itself does, so
                // the count is at least 1. If every value is NaN, though, the count is 0 and the
                // division gives infinity or NaN.
                uint contNoiseAvgs = (uint)contNoiseIdxs.Count;
                contNoise = DivideNoise(contNoise, contNoiseAvgs);

                // The target map is read after the noise loop, because that loop overwrites the
                // frequency out value.
                ReadPixFreqMagnitude_Uncal(contourIdx, contourData, out frequency);

                for (int j = 0; j < contourData.Length; j++)
                {
                    contourData[j] -= contNoise[j];
                    if (contourData[j] < 0)
                    {
                        contourData[j] = 0;
                    }
                }
            }
            else
            {
                ReadPixFreqMagnitude_Uncal(contourIdx, contourData, out frequency);
            }

        }

        /// <summary>
        /// This is a convenience method to update and close the .mbf and pixFreq files for writing.
        /// It updates the motion basis header with the parameters, then closes existing motion basis files and
        /// releases object reference.
        /// \param totalPixfreq total pixFreq values in the motion basis file.
        /// </summary>
        public void UpdateAndCloseFiles(int totalPixFreq)
        {
            // update the motion basis parameters and close out the files
            if (_mbfh != null)
            {
                _mbfh.TotalPixFreq = totalPixFreq;
                // The header is rewritten before the chunks are closed, so the .mbf file records
                // the final map count that OpenBasisFile later uses to size the chunk set.
                MotionBasisFileHeader_Uncal.Serialize(BasisFilename, _mbfh);
            }
            CloseBasisFiles();
            _mbfh = null;
        }

        /// <summary>
        /// This is a convenience method to update the settings of an open motion basis file.
        /// </summary>
        public void UpdateSettings()
        {
            // update the motion basis parameters 
            if (_mbfh != null)
            {
                MotionBasisFileHeader_Uncal.Serialize(BasisFilename, _mbfh);
            }
        }

        /// <summary>
        /// This method closes all chunk files.
        /// </summary>
        public void CloseBasisFiles()
        {
            // close magnitude files
            foreach (KeyValuePair<int, IntPtr> pair in _pixFreqMChunkDictionary)
            {
                IntPtr pMutex = IntPtr.Zero;
                if (_chunkMutexList != null)
                {
                    // The mutex list and the dictionaries must share keys; a chunk key with no
                    // list entry throws ArgumentOutOfRangeException.
                    pMutex = _chunkMutexList[(UInt16)pair.Key];
                }
                ClosePixFreqChunk_Uncal(pair.Value, (UInt16)pair.Key, pMutex, _chunkMutexTimeout);
            }
            _pixFreqMChunkDictionary.Clear();

            // close phase files
            foreach (KeyValuePair<int, IntPtr> pair in _pixFreqPChunkDictionary)
            {
                IntPtr pMutex = IntPtr.Zero;
                if (_chunkMutexList != null)
                {
                    pMutex = _chunkMutexList[(UInt16)pair.Key];
                }
                ClosePixFreqChunk_Uncal(pair.Value, (UInt16)pair.Key, pMutex, _chunkMutexTimeout);
            }
            _pixFreqPChunkDictionary.Clear();
        }

        /// <summary>
        /// This method generates the appropriate pixFreq filename with index.
        /// </summary>
        /// <returns>path to pixel frequency file</returns>
        private StringBuilder PixFreqMagnitudeFilename(UInt16 fileNum)
        {
            // File numbers are 1-based and padded to four digits, e.g. rec_0003.bfm; numbers above
            // 9999 give longer names.
            return new StringBuilder(
                Path.Combine(_subDirectoryName, _recordingName + "_" +
                fileNum.ToString("D4") + PIXFREQ_MAGNITUDE_EXTENSION));
        }
        private StringBuilder PixFreqPhaseFilename(UInt16 fileNum)
        {
            return new StringBuilder(
                Path.Combine(_subDirectoryName, _recordingName + "_" +
                fileNum.ToString("D4") + PIXFREQ_PHASE_EXTENSION));
        }
        private static StringBuilder GeneratePixFreqMagnitudeFilename(string dir,
            string baseFile, UInt16 fileNum)
        {
            return new StringBuilder(
                Path.Combine(Path.Combine(dir, baseFile),baseFile + "_" +
                fileNum.ToString("D4") + PIXFREQ_MAGNITUDE_EXTENSION));
        }
        private static StringBuilder GeneratePixFreqPhaseFilename(string dir,
            string baseFile, UInt16 fileNum)
        {
            return new StringBuilder(
                Path.Combine(Path.Combine(dir, baseFile), baseFile + "_" +
                fileNum.ToString("D4") + PIXFREQ_PHASE_EXTENSION));
        }

        /// <summary>
        /// This property holds the filename for the motion basis (.mbf) file.
        /// </summary>
        public string BasisFilename
        {
            get
            {
                return Path.Combine(_subDirectoryName, _recordingName + BASIS_FILE_EXTENSION);
            }
        }

        /// <summary>
        /// This property holds the filename for the motion basis region mask (.mbr) file.
        /// </summary>
        public string RegionFilename
        {
            get
            {
                // Only the region file carries the _uncal suffix; the mean, variance and .mbf
                // names do not.
                return Path.Combine(_subDirectoryName, _recordingName + "_uncal" + BASIS_REGION_EXTENSION);
            }
        }

        /// <summary>
        /// This method saves the defined motion basis region..
        /// </summary>
        /// <returns>true if mask written</returns>
        public bool SaveRegion(byte[] mask)
        {
            // The array reader is created lazily and shared by all the save and read helpers.
            if (_afa == null)
            {
                _afa = new ArrayFileAccess(_logger);
            }

            return _afa.WriteByteArray(RegionFilename, mask) == 0;
        }

        /// <summary>
        /// This method retrieves the defined motion basis region for the recording.
        /// </summary>
        /// <returns>true if mask read</returns>
        public bool GetRegion(byte[] mask)
        {
            if (_afa == null)
            {
                _afa = new ArrayFileAccess(_logger);
            }

            return _afa.ReadByteArray(RegionFilename, mask) == 0;
        }

        /// <summary>
        /// This property holds the filename for the motion basis mean (.mbm) file.
        /// </summary>
        public string MeanFilename
        {
            get
            {
                return Path.Combine(_subDirectoryName, _recordingName + BASIS_MEAN_EXTENSION);
            }
        }

        /// <summary>
        /// This method saves the motion basis mean.
        /// </summary>
        /// <returns>true if mean written</returns>
        public bool SaveMean(float[] mean)
        {
            if (_afa == null)
            {
                _afa = new ArrayFileAccess(_logger);
            }

            return _afa.WriteFloatArray(MeanFilename, mean) == 0;
        }

        /// <summary>
        /// This method retrieves the motion basis mean for the recording.
        /// </summary>
        /// <returns>true if mean read</returns>
        public bool GetMean(float[] mean)
        {
            if (_afa == null)
            {
                _afa = new ArrayFileAccess(_logger);
            }

            return _afa.ReadFloatArray(MeanFilename, mean) == 0;
        }

        /// <summary>
        /// This property holds the filename for the motion basis variance (.mbv) file.
        /// </summary>
        public string VarianceFilename
        {
            get
            {
                return Path.Combine(_subDirectoryName, _recordingName + BASIS_VARIANCE_EXTENSION);
            }
        }

        /// <summary>
        /// This method saves the motion basis variance.
        /// </summary>
        /// <returns>true if variance written</returns>
        public bool SaveVariance(float[] var)
        {
            if (_afa == null)
            {
                _afa = new ArrayFileAccess(_logger);
            }

            return _afa.WriteFloatArray(VarianceFilename, var) == 0;
        }

        /// <summary>
        /// This method retrieves the motion basis variance for the recording.
        /// </summary>
        /// <returns>true if variance read</returns>
        public bool GetVariance(float[] var)
        {
            if (_afa == null)
            {
                _afa = new ArrayFileAccess(_logger);
            }

            return _afa.ReadFloatArray(VarianceFilename, var) == 0;
        }

        /// <summary>
        /// This property determines basis filename based upon the recording path.
        /// </summary>
        /// <returns>null if precondition unmet</returns>
        public static string GetMotionBasisFilename(string recordingPath)
        {
            if (recordingPath == null || recordingPath.Length <= 0)
            {
                return null;
            }
            string recordingName = Path.GetFileNameWithoutExtension(recordingPath);
            return Path.Combine(Path.Combine(Path.GetDirectoryName(recordingPath), recordingName), recordingName + BASIS_FILE_EXTENSION);
        }

        /// <summary>
        /// This method renames any basis file (including all pixFreq contour files).
        /// </summary>
        /// <param name="oldDir">directory holding original basis files</param>
        /// <param name="newDir">directory to move basis files to</param>
        /// <param name="oldBaseName">original base name for files (without extension)</param>
        /// <param name="newBaseName">new base name for files (without extension)</param>
        public static void RenameMotionBasisFiles(string oldDir, string oldBaseName,
            string newDir, string newBaseName)
        {
            // move motion basis file
            string filename = Path.Combine(oldDir, oldBaseName + BASIS_FILE_EXTENSION);
            if (File.Exists(filename))
            {
                string copyname = Path.Combine(newDir, newBaseName + BASIS_FILE_EXTENSION);
                File.Move(filename, copyname);
            }

            // the mean and variance file, if they exist
            filename = Path.Combine(oldDir, oldBaseName + BASIS_MEAN_EXTENSION);
            if (File.Exists(filename))
            {
                string copyname = Path.Combine(newDir, newBaseName + BASIS_MEAN_EXTENSION);
                File.Move(filename, copyname);
            }
            filename = Path.Combine(oldDir, oldBaseName + BASIS_VARIANCE_EXTENSION);
            if (File.Exists(filename))
            {
                string copyname = Path.Combine(newDir, newBaseName + BASIS_VARIANCE_EXTENSION);
                File.Move(filename, copyname);
            }

            // Renaming stops at the first number missing either its magnitude or its phase file;
            // the other file of that number may still be moved first.
            bool go = true;
            UInt16 index = 1;
            while (go)
            {
                // get the magnitude file
                filename = Path.Combine(oldDir, oldBaseName + "_" +
                    index.ToString("D4") + PIXFREQ_MAGNITUDE_EXTENSION);

                if (File.Exists(filename))
                {
                    string copyname = Path.Combine(newDir, newBaseName + "_" +
                    index.ToString("D4") + PIXFREQ_MAGNITUDE_EXTENSION);

                    // File.Move throws if the target exists or is in another folder that is
                    // missing; earlier moves are not undone.
                    File.Move(filename, copyname);
                }
                else go = false;

                // get the phase file
                filename = Path.Combine(oldDir, oldBaseName + "_" +
                    index.ToString("D4") + PIXFREQ_PHASE_EXTENSION);

                if (File.Exists(filename))
                {
                    string copyname = Path.Combine(newDir, newBaseName + "_" +
                    index.ToString("D4") + PIXFREQ_PHASE_EXTENSION);

                    File.Move(filename, copyname);
                }
                else go = false;

                ++index;
            }
        }

        /// <summary>
        /// This property returns true if the expected .mbr file exists.
        /// It is dependent on basis file calculations and file management routines
        /// in .NET wrapper. Direct calls to .mbr file read/write not supported.
        /// </summary>
        public bool RegionDefined
        {
            get
            {
                return File.Exists(RegionFilename);
            }
        }

        public void DeleteRegionFile()
        {
            if( File.Exists(RegionFilename) )
            {
                File.Delete(RegionFilename);
            }
        }

        /// <summary>
        /// This property returns true if the expected .mbf file exists.
        /// It is dependent on basis file calculations and file management routines
        /// in .NET wrapper. Direct calls to .mbf file read/write not supported.
        /// </summary>
        public bool BasisFileExists
        {
            get
            {
                return File.Exists(BasisFilename);
            }
        }

        /// <summary>
        /// This property returns true if the first chunk files (magnitude and angle )
        /// for a recordings pixFreq contours exists. This is just as check and does not
        /// test for any or all of the expected files.
        /// </summary>
        public bool ContourFilesExist
        {
            get
            {
                string magName = PixFreqMagnitudeFilename(1).ToString();
                string phaseName = PixFreqPhaseFilename(1).ToString();
                bool ret = (File.Exists(magName) && File.Exists(phaseName));
                return ret;
            }
        }

        /// <summary>
        /// This method deletes any existing motion basis and pixFreq chunk files
        /// based on the name of the file provided at construction.
        /// </summary>
        public void DeleteMotionBasisFiles_Uncal(bool keepBasis = false, bool deleteRegionMask = false)
        {
            // delete uncalibrated motion basis files
            try
            {
                if( deleteRegionMask )
                {
                    DeleteRegionFile();
                }
                if (File.Exists(MeanFilename))
                {
                    File.Delete(MeanFilename);
                }
                if (File.Exists(VarianceFilename))
                {
                    File.Delete(VarianceFilename);
                }

                UInt16 count = 1;
                while (true)
                {
                    string filnamM = PixFreqMagnitudeFilename(count).ToString();
                    string filnamP = PixFreqPhaseFilename(count).ToString();
                    // Deletion continues while either file of a pair exists, so an unpaired
                    // leftover is still removed before the loop stops.
                    if (!File.Exists(filnamM) && !File.Exists(filnamP))
                    {
                        break;
                    }
                    if(File.Exists(filnamM))
                    {
                        File.Delete(filnamM);
                    }
                    if (File.Exists(filnamP))
                    {
                        File.Delete(filnamP);
                    }
                    ++count;
                }

                if (!keepBasis)
                {
                    // delete the appropriate uncalibrated .mbf file
                    if (File.Exists(BasisFilename))
                    {
                        File.Delete(BasisFilename);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This method deletes any existing version 1 (.mmp) and (.mmc) files.
        /// </summary>
        public void DeleteOldMotionMapFiles_Uncal()
        {
            // delete the appropriate uncalibrated .mmp file
            string fileName = Path.Combine(_subDirectoryName, _recordingName + ".mmp");
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            // delete the appropriate uncalibrated .mmc file
            fileName = Path.Combine(_subDirectoryName, _recordingName + ".mmc");
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            // delete contour files, if they exist
            bool go = true;
            ushort index = 1;
            while (go)
            {
                fileName = Path.Combine(_subDirectoryName, _recordingName + "_" +
                    index.ToString("D4") + ".ctr");
                // The loop stops at the first missing number, so files after a gap in the
                // numbering are left in place.
                go = File.Exists(fileName);
                if (go)
                {
                    File.Delete(fileName);
                    ++index;
                }
            }
        }

        /// <summary>
        /// This method deletes any existing version 1 (.mmp) and (.mmc) files.
        /// </summary>
        /// <param name="subDirectoryName">full path to directory holding files</param>
        /// <param name="recordingName">name of recording (as used in building file name)</param>
        public static void DeleteOldMotionMapFiles_Uncal(string subDirectoryName, string recordingName)
        {
            // delete the appropriate uncalibrated .mmp file
            string fileName = Path.Combine(subDirectoryName, recordingName + ".mmp");
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            // delete the appropriate uncalibrated .mmc file
            fileName = Path.Combine(subDirectoryName, recordingName + ".mmc");
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            // delete contour files, if they exist
            bool go = true;
            ushort index = 1;
            while (go)
            {
                fileName = Path.Combine(subDirectoryName, recordingName + "_" +
                    index.ToString("D4") + ".ctr");
                go = File.Exists(fileName);
                if (go)
                {
                    File.Delete(fileName);
                    ++index;
                }
            }
        }
        #endregion // Methods
    }
}
