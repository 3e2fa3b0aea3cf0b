/*
 * Manages the on-disk file set for one recording's motion basis: a header file, mean, variance and
 * region arrays, and numbered magnitude and phase chunk files reached through native calls. All
 * paths sit in a subdirectory named after the recording. Writing starts with InitializeBasisFile,
 * then AddPixFreq calls open a new chunk pair each time the per-file count wraps, and
 * UpdateAndCloseFiles stores the final count in the header. Reading starts with OpenBasisFile,
 * which opens every chunk pair and its mutex; UpdatePixFreq and the read methods then split a
 * global index into a chunk key and a slot. The two handle dictionaries and the mutex list share
 * the same 0-based chunk key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;


namespace ImageAccess
{
    public class MotionBasisAccess
    {
        #region Instance Constants

        /// <summary>
        /// Equal to int.MaxValue. InitializeBasisFile divides it by the bytes one entry takes to
        /// cap how many entries go into each chunk file.
        /// </summary>
        private const uint MAX_FILE_BYTES = 0x7fffffff;
        /// <summary>
        /// Default wait in milliseconds, handed to every native call that takes a chunk mutex.
        /// RestoreMutexTimeout returns to this value.
        /// </summary>
        private const uint DEFAULT_CHUNK_MUTEX_TIMEOUT = 1000; // 1000 ms = 1 sec

        #endregion Instance Constants

        #region Instance Variables

        /// <summary>
        /// Static, so every instance shares one logger. Each constructor call replaces it for all
        /// instances, including what the Logger property of earlier instances returns.
        /// </summary>
        private static LorraRex.QUAVIREX_log _logger = null;

        /// <summary>
        /// Header held in memory. It is null until InitializeBasisFile or OpenBasisFile succeeds
        /// and again after UpdateAndCloseFiles. Every data method reads its sizes from it.
        /// </summary>
        private MotionBasisFileHeader _mbfh;
        /// <summary>
        /// Slot of the next entry within the current chunk during writing. AddPixFreq wraps it to 0
        /// at PixFreqPerFile, which makes GetFilePtrs open a fresh chunk pair.
        /// </summary>
        private uint _pixFreqInCurrentFile;
        /// <summary>
        /// Count of chunk pairs created while writing. It is the 1-based file number of the newest
        /// chunk, whose dictionary key is one less.
        /// </summary>
        private UInt16 _totalFiles;
        private uint _chunkMutexTimeout = DEFAULT_CHUNK_MUTEX_TIMEOUT;
        private RecordingProperties _recProps;
        private string _directoryName;
        private string _subDirectoryName;
        private string _recordingPath;
        private string _recordingName;
        private ArrayFileAccess _afa;

        private static string BASIS_FILE_EXTENSION = ".mbf";
        private static string BASIS_MEAN_EXTENSION = ".mbm";
        private static string BASIS_VARIANCE_EXTENSION = ".mbv";
        private static string BASIS_REGION_EXTENSION = ".mbr";
        private static string PIXFREQ_MAGNITUDE_EXTENSION = ".bfm";
        private static string PIXFREQ_PHASE_EXTENSION = ".bfp";
        private static string BASIS_CALIB_EXTENSION = ".cmm";

        /// <summary>
        /// One native mutex handle per chunk. The list index equals the chunk key used in both
        /// handle dictionaries, so all three must grow and be reset together.
        /// </summary>
        private List<IntPtr> _chunkMutexList;
        private Dictionary<int, IntPtr> _pixFreqMChunkDictionary;
        private Dictionary<int, IntPtr> _pixFreqPChunkDictionary;

        /// <summary>
        /// Added to the magnitude bytes of one entry when sizing chunk files, so each entry's size
        /// includes this header.
        /// </summary>
        private const int PIXFREQ_HEADER_LENGTH = 8; // same as 2 * sizeof(unsigned int)

        #endregion Instance Variables

        #region Native Routines

        /// <summary>
        /// Callers size the array to numFiles and keep the entries it fills in as the chunk
        /// mutexes.
        /// </summary>
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern byte PreparePixFreqChunkFiles(UInt16 numFiles, IntPtr[] chunkMutexArray);

        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr CreatePixFreqChunk(StringBuilder filename);

        /// <summary>
        /// OpenBasisFile treats a returned IntPtr.Zero as a chunk that could not be opened.
        /// </summary>
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr OpenPixFreqChunk(StringBuilder filename, UInt16 index);

        /// <summary>
        /// Unlike the update and read calls, this takes no mutex or timeout. file_index is the
        /// entry's slot within the chunk.
        /// </summary>
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern unsafe byte AddPixFreq(IntPtr pFileM, IntPtr pFileP, UInt32 file_index, float* mag_data, UInt32 mag_length,
            sbyte* phs_data, UInt32 phs_length, UInt32 freq_index, float frequency);

        // Need to make sure that arrays (noise and phase) are non-null prior to calling!
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern unsafe byte UpdatePixFreq(IntPtr pFileM, IntPtr pFileP, IntPtr chunkMutex, UInt32 timeout,
            float* mag_data, UInt32 mag_length, sbyte* phs_data, UInt32 phs_length, UInt32 file_index);

        // Need to make sure that arrays (noise and phase) are non-null prior to calling!
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern unsafe byte ReadPixFreq(IntPtr pFileM, IntPtr pFileP, IntPtr chunkMutex, UInt32 timeout, UInt32 file_index,
            float* mag_data, UInt32 mag_length, sbyte* phs_data, UInt32 phs_length, float* frequency);

        // Need to make sure that arrays (noise magnitude) are non-null prior to calling!
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern unsafe byte ReadPixFreqMagnitude(IntPtr pFileM, IntPtr chunkMutex, UInt32 timeout, UInt32 file_index,
            float* mag_data, UInt32 mag_length, float* frequency);

        /// <summary>
        /// Called once per handle, so each chunk index is closed twice: once for its magnitude file
        /// and once for its phase file.
        /// </summary>
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern byte ClosePixFreqChunk(IntPtr pFile, UInt16 index, IntPtr chunkMutex, UInt32 timeout);

        #endregion Native Routines

        #region Getter/Setter Methods

        public LorraRex.QUAVIREX_log Logger
        {
            get
            {
                return _logger;
            }
        }

        /// <summary>
        /// The new wait applies to all later native calls from this instance until
        /// RestoreMutexTimeout is called.
        /// </summary>
        public void SetMutextTimeout(UInt32 timeoutMs)
        {
            _chunkMutexTimeout = timeoutMs;
        }

        public void RestoreMutexTimeout()
        {
            _chunkMutexTimeout = DEFAULT_CHUNK_MUTEX_TIMEOUT;
        }

        #endregion Getter/Setter Methods

        #region Ctor/Dtor

        /// <summary>
        /// Derives every path from fileStr: for dir\run1.raw the subdirectory is dir\run1 and the
        /// header is dir\run1\run1.mbf. No file is touched here, and the mutex list stays null
        /// until InitializeBasisFile or OpenBasisFile runs.
        /// </summary>
        public MotionBasisAccess(LorraRex.QUAVIREX_log logger, string fileStr, RecordingProperties recProps)
        {
            _logger = logger;
            _mbfh = null;
            _recordingPath = fileStr;
            _recordingName = Path.GetFileNameWithoutExtension(_recordingPath);
            _directoryName = Path.GetDirectoryName(_recordingPath);

            _subDirectoryName = Path.Combine(_directoryName, _recordingName);

            _recProps = recProps;

            _pixFreqMChunkDictionary = new Dictionary<int, IntPtr>();
            _pixFreqPChunkDictionary = new Dictionary<int, IntPtr>();
        }

        #endregion Ctor/Dtor

        #region Public Routines

        /// <summary>
        /// Computes header sizes from the recording properties and writes the header. It then
        /// resets the write counters, dictionaries and mutex list so the first AddPixFreq creates
        /// chunk 1. If the header cannot be written it returns false before any of that reset
        /// happens.
        /// </summary>
        public bool InitializeBasisFile()
        {
            // Frame rate divided by image count, for example 100 / 1000 gives 0.1.
            var freqHz = (float)_recProps.EffectiveFramerate / _recProps.TotalNumImages;

            var bytesMag = 4 * _recProps.Width * _recProps.Height;
            var pixelFreq = (uint)_recProps.Width * (uint)_recProps.Height;
            // For 640 by 480 pixels one entry is 4 * 307200 = 1228800 bytes plus 8. Then
            // 2147483647 / 1228808 gives 1747 entries per chunk file.
            var pixFreqPerFile = (int)(MAX_FILE_BYTES / (bytesMag + PIXFREQ_HEADER_LENGTH));

            _mbfh = new MotionBasisFileHeader((int)_recProps.Width, (int)_recProps.Height, (int)_recProps.TotalNumImages, (int)bytesMag,
                (int)pixelFreq, pixFreqPerFile, (float)freqHz, (float)0.0);

            // Write the header
            if (!MotionBasisFileHeader.Serialize(BasisFilename, _mbfh))
            {
                return false;
            }
            _totalFiles = 0;
            _pixFreqInCurrentFile = 0;

            _pixFreqMChunkDictionary.Clear();
            _pixFreqPChunkDictionary.Clear();
            _chunkMutexList = new List<IntPtr>();

            return true;
        }

        /// <summary>
        /// Reads the header and opens every chunk pair it describes. A deprecated source version
        /// deletes the whole file set and reports integrityFail, and a missing header gives
        /// failure. A chunk that cannot be opened gives openFailure, with the handles opened so far
        /// left in the dictionaries for CloseBasisFiles.
        /// </summary>
        public byte OpenBasisFile(out MotionBasisFileHeader mbfh)
        {
            _mbfh = MotionBasisFileHeader.Deserialize(BasisFilename);
            if (_mbfh != null && _mbfh.SourceVersion == (int)MotionBasisFileHeader.ArtemisaVersion.deprecated)
            {
                // Source is no longer valid so remove the entire files set
                DeleteMotionBasisFiles();
                _mbfh = null; // No longer valid
                mbfh = null;
                return (byte)MotionBasisFileHeader.ReadReturnCodes.integrityFail;
            }

            mbfh = _mbfh;
            if (mbfh == null)
            {
                return (byte)MotionBasisFileHeader.ReadReturnCodes.failure;
            }

            // Closing first releases handles from an earlier session while the old mutex list is
            // still in place, since CloseBasisFiles looks mutexes up in that list.
            CloseBasisFiles();

            // Ceiling division: 3500 entries at 1747 per file gives 3499 / 1747 + 1 = 3 chunk
            // files.
            var totalFiles = (UInt16)((mbfh.TotalPixFreq - 1) / mbfh.PixFreqPerFile + 1);
            var chunkMutexArray = new IntPtr[totalFiles];
            PreparePixFreqChunkFiles(totalFiles, chunkMutexArray);
            _chunkMutexList = chunkMutexArray.ToList();

            _pixFreqMChunkDictionary.Clear();
            _pixFreqPChunkDictionary.Clear();

            for (UInt16 idx = 0; idx < totalFiles; idx++)
            {
                // Files are numbered from 1 on disk but keyed from 0 in the dictionaries and the
                // mutex list.
                var fileM = OpenPixFreqChunk(PixFreqMagnitudeFilename((UInt16)(idx + 1)), idx);
                var fileP = OpenPixFreqChunk(PixFreqPhaseFilename((UInt16)(idx + 1)), idx);
                if (fileM == IntPtr.Zero || fileP == IntPtr.Zero)
                {
                    return (byte)MotionBasisFileHeader.ReadReturnCodes.openFailure;
                }
                _pixFreqMChunkDictionary.Add(idx, fileM);
                _pixFreqPChunkDictionary.Add(idx, fileP);
            }

            return (byte)MotionBasisFileHeader.ReadReturnCodes.success;
        }

        /// <summary>
        /// Appends one entry in write order after InitializeBasisFile. freqIdx and frequency go to
        /// the native call but do not pick the slot; the slot comes from _pixFreqInCurrentFile.
        /// Both arrays must hold exactly PixFreqLength elements, otherwise it throws before any
        /// file is touched.
        /// </summary>
        public unsafe byte AddPixFreq(float[] mag, sbyte[] phs, uint freqIdx, float frequency)
        {
            if (mag == null || phs == null || mag.Length != _mbfh.PixFreqLength || phs.Length != _mbfh.PixFreqLength)
            {
                throw new Exception("MotionBasisAccess.AddPixFreq - Invalid pixFreq data specified");
            }

            if (!GetFilePtrs(out IntPtr pFileM, out IntPtr pFileP))
            {
                throw new Exception("MotionBasisAccess.AddPicFreq - File pointer inconsistency");
            }

            byte result;
            // The arrays stay pinned only for the duration of the native call, so the pointers are
            // valid only inside it.
            fixed (float* pMag = mag)
            {
                fixed (sbyte* pPhs = phs)
                {
                    result = AddPixFreq(pFileM, pFileP, _pixFreqInCurrentFile, pMag, _mbfh.PixFreqBytesMag,
                        pPhs, _mbfh.PixFreqBytesPhs, freqIdx, frequency);
                }
            }

            // With PixFreqPerFile of 2, successive calls go to slot 0 of chunk 1, slot 1 of chunk
            // 1, then slot 0 of chunk 2.
            _pixFreqInCurrentFile++;
            if (_pixFreqInCurrentFile == _mbfh.PixFreqPerFile)
            {
                _pixFreqInCurrentFile = 0;
            }

            return result;
        }

        /// <summary>
        /// At slot 0 it creates the next magnitude and phase chunk files and stores them under key
        /// _totalFiles - 1. It also adds one new mutex so the list index lines up with that key.
        /// Otherwise it looks up the current chunk's handles. Returns false if either handle is
        /// zero.
        /// </summary>
        private bool GetFilePtrs(out IntPtr pFileM, out IntPtr pFileP)
        {
            pFileM = IntPtr.Zero;
            pFileP = IntPtr.Zero;

            if (_pixFreqInCurrentFile == 0)
            {
                _totalFiles += 1;
                pFileM = CreatePixFreqChunk(PixFreqMagnitudeFilename(_totalFiles));
                pFileP = CreatePixFreqChunk(PixFreqPhaseFilename(_totalFiles));
                _pixFreqMChunkDictionary.Add(_totalFiles - 1, pFileM);
                _pixFreqPChunkDictionary.Add(_totalFiles - 1, pFileP);

                var ptrArr = new IntPtr[1];
                PreparePixFreqChunkFiles(1, ptrArr);
                _chunkMutexList.Add(ptrArr[0]);
            }
            else
            {
                _pixFreqMChunkDictionary.TryGetValue(_totalFiles - 1, out pFileM);
                _pixFreqPChunkDictionary.TryGetValue(_totalFiles - 1, out pFileP);
            }

            return pFileM != IntPtr.Zero && pFileP != IntPtr.Zero;
        }

        /// <summary>
        /// Overwrites an existing entry in place. The global index is split into a chunk key and a
        /// slot, so 2000 with 1747 per file gives chunk 1, slot 253. A chunk key past the end of
        /// the mutex list throws ArgumentOutOfRangeException.
        /// </summary>
        public unsafe byte UpdatePixFreq(uint freqIdx, float[] mag, sbyte[] phs)
        {
            if (mag == null || phs == null || mag.Length != _mbfh.PixFreqLength || phs.Length != _mbfh.PixFreqLength)
            {
                throw new Exception("MotionBasisAccess.UpdatePixFreq - Invalid pixFreq data specified");
            }

            var iChunk = (UInt16)((long)freqIdx / _mbfh.PixFreqPerFile);
            IntPtr pFileM = IntPtr.Zero;
            IntPtr pFileP = IntPtr.Zero;
            _pixFreqMChunkDictionary.TryGetValue(iChunk, out pFileM);
            _pixFreqPChunkDictionary.TryGetValue(iChunk, out pFileP);

            var iFrequency = (UInt32)(freqIdx % _mbfh.PixFreqPerFile);

            byte result;
            fixed (float* pMag = mag)
            {
                fixed (sbyte* pPhs = phs)
                {
                    result = UpdatePixFreq(pFileM, pFileP, _chunkMutexList[iChunk], _chunkMutexTimeout, pMag, (UInt32)_mbfh.PixFreqBytesMag,
                        pPhs, (UInt32)_mbfh.PixFreqBytesPhs, iFrequency);
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the same chunk and slot mapping as UpdatePixFreq. A nonzero native result is
        /// reported to the caller only through frequency being set to -1.
        /// </summary>
        public unsafe void ReadPixFreq(uint freqIdx, float[] mag, sbyte[] phs, out float frequency)
        {
            if (mag == null || phs == null || mag.Length != _mbfh.PixFreqLength || phs.Length != _mbfh.PixFreqLength)
            {
                throw new Exception("MotionBasisAccess.ReadPixFreq - Invalid pixFreq data buffer specified");
            }

            var iChunk = (UInt16)((long)freqIdx / _mbfh.PixFreqPerFile);
            IntPtr pFileM = IntPtr.Zero;
            IntPtr pFileP = IntPtr.Zero;
            _pixFreqMChunkDictionary.TryGetValue(iChunk, out pFileM);
            _pixFreqPChunkDictionary.TryGetValue(iChunk, out pFileP);

            var iFrequency = (UInt32)(freqIdx % _mbfh.PixFreqPerFile);

            float temp;
            byte result;
            fixed (float* pMag = mag)
            {
                fixed (sbyte* pPhs = phs)
                {
                    result = ReadPixFreq(pFileM, pFileP, _chunkMutexList[iChunk], _chunkMutexTimeout, iFrequency, pMag, (UInt32)_mbfh.PixFreqBytesMag,
                        pPhs, (UInt32)_mbfh.PixFreqBytesPhs, &temp);
                }
            }

            if (result != 0)
            {
                mag = null;
                phs = null;
                frequency = -1;
            }
            else
            {
                frequency = temp;
            }
        }

        /// <summary>
        /// Magnitude-only read with the same chunk and slot mapping. Failure is reported through
        /// frequency being set to -1.
        /// </summary>
        public unsafe void ReadPixFreqMagnitude(uint freqIdx, float[] mag, out float frequency)
        {
            if (mag == null || mag.Length != _mbfh.PixFreqLength)
            {
                throw new Exception("MotionBasisAccess.ReadPixFreqMagnitude - Invalid pixFreq data buffer specified");
            }

            var iChunk = (UInt16)((long)freqIdx / _mbfh.PixFreqPerFile);
            IntPtr pFileM = IntPtr.Zero;
            _pixFreqMChunkDictionary.TryGetValue(iChunk, out pFileM);

            var iFrequency = (UInt32)(freqIdx % _mbfh.PixFreqPerFile);

            float temp;
            byte result;
            fixed (float* pMag = mag)
            {
                result = ReadPixFreqMagnitude(pFileM, _chunkMutexList[iChunk], _chunkMutexTimeout, iFrequency, pMag, (UInt32)_mbfh.PixFreqBytesMag, &temp);
            }

            if (result != 0)
            {
                mag = null;
                frequency = -1;
            }
            else
            {
                frequency = temp;
            }
        }

        /// <summary>
        /// Adds the square of each pwr2 value into power1 in place and returns power1. Followed by
        /// NoisePower this gives a root-sum-square: 3 and 4 accumulate to 25 and become 5. pwr2
        /// must be at least as long as power1.
        /// </summary>
        public float[] SumNoisePower(float[] power1, float[] pwr2)
        {
            for (int iFreq = 0; iFreq < power1.Length; iFreq++)
            {
                power1[iFreq] += pwr2[iFreq] * pwr2[iFreq];
            }
            return power1;
        }

        /// <summary>
        /// Element-wise sum into noise1 in place; noise1 is returned so the result can be
        /// reassigned or chained.
        /// </summary>
        public float[] AddNoise(float[] noise1, float[] noise2)
        {
            for (int iFreq = 0; iFreq < noise1.Length; iFreq++)
            {
                noise1[iFreq] += noise2[iFreq];
            }
            return noise1;
        }

        /// <summary>
        /// Replaces each value with its square root in place.
        /// </summary>
        public float[] NoisePower(float[] power)
        {
            for (int iFreq = 0; iFreq < power.Length; iFreq++)
            {
                power[iFreq] = (float)Math.Sqrt(power[iFreq]);
            }
            return power;
        }

        /// <summary>
        /// Float division in place, so avgs of 0 yields infinity or NaN rather than an exception.
        /// </summary>
        public float[] DivideNoise(float[] noise, UInt32 avgs)
        {
            for (int iFreq = 0; iFreq < noise.Length; iFreq++)
            {
                noise[iFreq] = noise[iFreq] / avgs;
            }
            return noise;
        }

        /// <summary>
        /// Index 0 fills the buffer from the variance file and sets frequency to 0. For stereo
        /// recordings with a peak spectrum, the magnitudes at every low spectrum index are averaged
        /// as a floor and subtracted from the requested entry, with results clamped at 0. In all
        /// other cases the entry's magnitude is read unchanged.
        /// </summary>
        public void ReadMotionMapContour(uint contourIdx, out float frequency, float[] contourData)
        {
            if (contourData == null || contourData.Length != _mbfh.PixFreqLength)
            {
                throw new Exception("MotionBasisAccess.ReadMotionMapContour - Invalid contour data buffer specified");
            }
            else if (contourIdx == 0)
            {
                frequency = 0;
                GetVariance(contourData);
            }
            else if (_recProps.IsStereo && _mbfh.PkSpec != null)
            {
                float[] spec = _mbfh.PkSpec;
                var maxV = spec.Max();
                var minV = spec.Min();
                var range = maxV - minV;
                var pctRng = 0.008f;
                // The cut-off lies 0.8% of the spectrum range above its minimum: min 2 and max 102
                // give 2.8. The minimum's own index always passes, so the later division never
                // sees a count of 0.
                var testV = minV + (range * pctRng);
                List<UInt32> resIdcs = new List<UInt32>();
                for (UInt32 i = 0; i < spec.Length; i++)
                {
                    if (spec[i] <= testV)
                    {
                        resIdcs.Add(i);
                    }
                }
                float[] noise = new float[contourData.Length];
                float[] sumNoise = new float[contourData.Length];
                for (int i = 0; i < resIdcs.Count; i++)
                {
                    // Spectrum positions are used directly as entry indexes into the chunk files.
                    ReadPixFreqMagnitude(resIdcs[i], noise, out frequency);
                    sumNoise = AddNoise(sumNoise, noise);
                }
                var cnt = (UInt32)resIdcs.Count;
                sumNoise = DivideNoise(sumNoise, cnt);
                // This last read sets the frequency returned to the caller, replacing the values
                // from the averaging loop.
                ReadPixFreqMagnitude(contourIdx, contourData, out frequency);
                for (int i = 0; i < contourData.Length; i++)
                {
                    contourData[i] -= sumNoise[i];
                    if (contourData[i] < 0)
                    {
                        contourData[i] = 0;
                    }
                }
            }
            else
            {
                ReadPixFreqMagnitude(contourIdx, contourData, out frequency);
            }
        }

        /// <summary>
        /// Writes the final entry count into the header before closing. Afterwards _mbfh is null,
        /// so data methods need InitializeBasisFile or OpenBasisFile again.
        /// </summary>
        public void UpdateAndCloseFiles(Int32 totalPixFreq)
        {
            if (_mbfh != null)
            {
                _mbfh.TotalPixFreq = totalPixFreq;
                MotionBasisFileHeader.Serialize(BasisFilename, _mbfh);
            }

            CloseBasisFiles();
            _mbfh = null; // no longer valid until new files are opened
        }

        /// <summary>
        /// Rewrites the header from what is held in memory, and does nothing when no header is
        /// loaded.
        /// </summary>
        public void UpdateSettings()
        {
            if (_mbfh != null)
            {
                MotionBasisFileHeader.Serialize(BasisFilename, _mbfh);
            }
        }

        /// <summary>
        /// Each handle is closed with the mutex at its key, or with a zero mutex when there is no
        /// mutex list. Both dictionaries end empty, but the mutex list itself is kept.
        /// </summary>
        public void CloseBasisFiles()
        {
            foreach (var pairing in _pixFreqMChunkDictionary)
            {
                var mutex = IntPtr.Zero;
                if (_chunkMutexList != null)
                {
                    mutex = _chunkMutexList[pairing.Key];
                }
                ClosePixFreqChunk(pairing.Value, (UInt16)pairing.Key, mutex, _chunkMutexTimeout);
            }
            _pixFreqMChunkDictionary.Clear();
            foreach (var pairing in _pixFreqPChunkDictionary)
            {
                var mutex = IntPtr.Zero;
                if (_chunkMutexList != null)
                {
                    mutex = _chunkMutexList[pairing.Key];
                }
                ClosePixFreqChunk(pairing.Value, (UInt16)pairing.Key, mutex, _chunkMutexTimeout);
            }
            _pixFreqPChunkDictionary.Clear();
        }

        private StringBuilder PixFreqMagnitudeFilename(UInt16 fileNum)
        {
            // D4 pads the number to four digits, so chunk 7 of run1 is run1_0007.bfm inside the
            // recording subdirectory.
            return new StringBuilder(Path.Combine(_subDirectoryName, _recordingName + "_" + fileNum.ToString("D4") + PIXFREQ_MAGNITUDE_EXTENSION));
        }

        private StringBuilder PixFreqPhaseFilename(UInt16 fileNum)
        {
            return new StringBuilder(Path.Combine(_subDirectoryName, _recordingName + "_" + fileNum.ToString("D4") + PIXFREQ_PHASE_EXTENSION));
        }

        /// <summary>
        /// Static form of the same layout for callers without an instance:
        /// dir\baseFile\baseFile_NNNN plus the extension.
        /// </summary>
        private static StringBuilder GeneratePixFreqMagnitudeFilename(string dir, string baseFile, UInt16 fileNum)
        {
            return new StringBuilder(Path.Combine(Path.Combine(dir, baseFile), baseFile + "_" + fileNum.ToString("D4") + PIXFREQ_MAGNITUDE_EXTENSION));
        }

        private static StringBuilder GeneratePixFreqPhaseFilename(string dir, string baseFile, UInt16 fileNum)
        {
            return new StringBuilder(Path.Combine(Path.Combine(dir, baseFile), baseFile + "_" + fileNum.ToString("D4") + PIXFREQ_PHASE_EXTENSION));
        }

        public string BasisFilename
        {
            get { return Path.Combine(_subDirectoryName, _recordingName + BASIS_FILE_EXTENSION); }
        }

        public string RegionFilename
        {
            get { return Path.Combine(_subDirectoryName, _recordingName + BASIS_REGION_EXTENSION); }
        }

        /// <summary>
        /// The region, mean and variance accessors create the ArrayFileAccess on first use. They
        /// report true only when it returns the header's success code.
        /// </summary>
        public bool SaveRegion(byte[] mask)
        {
            if (_afa == null)
            {
                _afa = new ArrayFileAccess(_logger);
            }
            return (_afa.WriteByteArray(RegionFilename, mask) == (byte)MotionBasisFileHeader.ReadReturnCodes.success);
        }

        public bool GetRegion(byte[] mask)
        {
            if (_afa == null)
            {
                _afa = new ArrayFileAccess(_logger);
            }
            return (_afa.ReadByteArray(RegionFilename, mask) == (byte)MotionBasisFileHeader.ReadReturnCodes.success);
        }

        public string MeanFilename
        {
            get { return Path.Combine(_subDirectoryName, _recordingName + BASIS_MEAN_EXTENSION); }
        }

        public bool SaveMean(float[] mean)
        {
            if (_afa == null)
            {
                _afa = new ArrayFileAccess(_logger);
            }
            return (_afa.WriteFloatArray(MeanFilename, mean) == (byte)MotionBasisFileHeader.ReadReturnCodes.success);
        }

        public bool GetMean(float[] mean)
        {
            if (_afa == null)
            {
                _afa = new ArrayFileAccess(_logger);
            }
            return (_afa.ReadFloatArray(MeanFilename, mean) == (byte)MotionBasisFileHeader.ReadReturnCodes.success);
        }

        public string VarianceFilename
        {
            get { return Path.Combine(_subDirectoryName, _recordingName + BASIS_VARIANCE_EXTENSION); }
        }

        public bool SaveVariance(float[] var)
        {
            if (_afa == null)
            {
                _afa = new ArrayFileAccess(_logger);
            }
            return (_afa.WriteFloatArray(VarianceFilename, var) == (byte)MotionBasisFileHeader.ReadReturnCodes.success);
        }

        public bool GetVariance(float[] var)
        {
            if (_afa == null)
            {
                _afa = new ArrayFileAccess(_logger);
            }
            return (_afa.ReadFloatArray(VarianceFilename, var) == (byte)MotionBasisFileHeader.ReadReturnCodes.success);
        }

        /// <summary>
        /// Null or empty input returns null. Otherwise the result has the same layout as
        /// BasisFilename, dir\name\name.mbf.
        /// </summary>
        public static string GetMotionBasisFilename(string recordingPath)
        {
            if (recordingPath == null || recordingPath.Length <= 0)
            {
                return null;
            }

            var fileName = (string)Path.GetFileNameWithoutExtension(recordingPath);
            return Path.Combine(Path.Combine(Path.GetDirectoryName(recordingPath), fileName), fileName + BASIS_FILE_EXTENSION);
        }

        /// <summary>
        /// Unlike the instance paths, these paths sit directly in oldDir and newDir with no
        /// recording subdirectory added. Header, mean, variance and calibration files move only if
        /// present. File.Move throws if a target already exists, leaving earlier moves in place.
        /// </summary>
        public static void RenameMotionBasisFiles(string oldDir, string oldBaseName, string newDir, string newBaseName)
        {
            string oldPath = Path.Combine(oldDir, oldBaseName + BASIS_FILE_EXTENSION);
            string newPath;
            if (File.Exists(oldPath))
            {
                newPath = Path.Combine(newDir, newBaseName + BASIS_FILE_EXTENSION);
                File.Move(oldPath, newPath);
            }

            oldPath = Path.Combine(oldDir, oldBaseName + BASIS_MEAN_EXTENSION);
            if (File.Exists(oldPath))
            {
                newPath = Path.Combine(newDir, newBaseName + BASIS_MEAN_EXTENSION);
                File.Move(oldPath, newPath);
            }

            oldPath = Path.Combine(oldDir, oldBaseName + BASIS_VARIANCE_EXTENSION);
            if (File.Exists(oldPath))
            {
                newPath = Path.Combine(newDir, newBaseName + BASIS_VARIANCE_EXTENSION);
                File.Move(oldPath, newPath);
            }

            oldPath = Path.Combine(oldDir, oldBaseName + BASIS_CALIB_EXTENSION);
            if (File.Exists(oldPath))
            {
                newPath = Path.Combine(newDir, newBaseName + BASIS_CALIB_EXTENSION);
                File.Move(oldPath, newPath);
            }

            var doCheck = true;
            UInt16 idx = 1;
            // Numbered chunks move from 0001 upward. The loop ends after the first number where
            // either file is missing, though the other file of that number is still moved.
            while (doCheck)
            {
                oldPath = Path.Combine(oldDir, oldBaseName + "_" + idx.ToString("D4") + PIXFREQ_MAGNITUDE_EXTENSION);
                if (File.Exists(oldPath))
                {
                    newPath = Path.Combine(newDir, newBaseName + "_" + idx.ToString("D4") + PIXFREQ_MAGNITUDE_EXTENSION);
                    File.Move(oldPath, newPath);
                }
                else
                {
                    doCheck = false;
                }

                oldPath = Path.Combine(oldDir, oldBaseName + "_" + idx.ToString("D4") + PIXFREQ_PHASE_EXTENSION);
                if (File.Exists(oldPath))
                {
                    newPath = Path.Combine(newDir, newBaseName + "_" + idx.ToString("D4") + PIXFREQ_PHASE_EXTENSION);
                    File.Move(oldPath, newPath);
                }
                else
                {
                    doCheck = false;
                }
                ++idx;
            }
        }

        public bool RegionDefined
        {
            get
            {
                return File.Exists(RegionFilename);
            }
        }

        public void DeleteRegionFile()
        {
            if (File.Exists(RegionFilename))
            {
                File.Delete(RegionFilename);
            }
        }

        public bool BasisFileExists
        {
            get
            {
                return File.Exists(BasisFilename);
            }
        }

        /// <summary>
        /// Only the chunk pair numbered 1 is checked.
        /// </summary>
        public bool ContourFilesExist
        {
            get
            {
                var filePathM = PixFreqMagnitudeFilename(1).ToString();
                var filePathP = PixFreqPhaseFilename(1).ToString();
                return File.Exists(filePathM) && File.Exists(filePathP);
            }
        }

        /// <summary>
        /// Deletes the mean, variance and all numbered chunk files, the region mask when asked, and
        /// the header unless keepBasis is set. Any exception ends the deletion quietly and leaves
        /// the remaining files.
        /// </summary>
        public void DeleteMotionBasisFiles(bool keepBasis = false, bool deleteRegionMask = false)
        {
            try
            {
                if (deleteRegionMask)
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

                UInt16 fileNum = 1;
                do
                {
                    var filePathM = PixFreqMagnitudeFilename(fileNum).ToString();
                    var filePathP = PixFreqPhaseFilename(fileNum).ToString();

                    // Scanning stops at the first number with neither file, so chunks after a gap
                    // in the numbering are not reached.
                    if (!File.Exists(filePathM) && !File.Exists(filePathP)) // We've finally found them all
                    {
                        break;
                    }

                    if (File.Exists(filePathM))
                    {
                        File.Delete(filePathM);
                    }
                    if (File.Exists(filePathP))
                    {
                        File.Delete(filePathP);
                    }
                    fileNum += 1;

                } while (true);

                if (!keepBasis && File.Exists(BasisFilename))
                {
                    File.Delete(BasisFilename);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deletes the .mmp and .mmc files and the numbered .ctr files from 0001 upward in the
        /// recording subdirectory, stopping at the first missing number.
        /// </summary>
        public void DeleteOldMotionMapFiles()
        {
            string filePath = Path.Combine(_subDirectoryName, _recordingName + ".mmp");
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            filePath = Path.Combine(_subDirectoryName, _recordingName + ".mmc");
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            bool doCheck = true;
            UInt16 fileNum = 1;
            while (doCheck)
            {
                filePath = Path.Combine(_subDirectoryName, _recordingName + "_" + fileNum.ToString("D4") + ".ctr");
                doCheck = File.Exists(filePath);
                if (doCheck)
                {
                    File.Delete(filePath);
                    ++fileNum;
                }
            }
        }

        /// <summary>
        /// Same deletion for a given subdirectory and recording name, usable without an instance.
        /// </summary>
        public static void DeleteOldMotionMapFiles(string subDirectoryName, string recordingName)
        {
            string filePath = Path.Combine(subDirectoryName, recordingName + ".mmp");
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            filePath = Path.Combine(subDirectoryName, recordingName + ".mmc");
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            bool doCheck = true;
            UInt16 fileNum = 1;
            while (doCheck)
            {
                filePath = Path.Combine(subDirectoryName, recordingName + "_" + fileNum.ToString("D4") + ".ctr");
                doCheck = File.Exists(filePath);
                if (doCheck)
                {
                    File.Delete(filePath);
                    ++fileNum;
                }
            }
        }

        #endregion Public Routines
    }
}
