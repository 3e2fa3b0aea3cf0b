/*
 * Wraps native functions from DBAccess.dll that create, open, close and write a modal recording
 * file holding one tach channel, several DAQ channels and several ROI channels. A handle from
 * create or open is kept in _filePtr and passed to each write and to close, so one of those calls
 * must come first. A managed copy of the file header in _hdr is filled by OpenModalFile and then
 * updated by each write with channel sample counts. TestFunctions runs a whole create, open,
 * write, read, close and reopen sequence on ramp data.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace RecordingViewer
{
    public partial class ModalFileAccess
    {
        #region DLLImports 

        /// <summary>
        /// All imports use the cdecl convention, and file names go in as StringBuilder so they are
        /// marshalled as character buffers; create and open return the native file handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr Z_CreateModalFile(StringBuilder filename, double frameRate, double daqRate);

        [System.Runtime.InteropServices.DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr Z_OpenModalFile(StringBuilder filename, IntPtr pHeader);

        [System.Runtime.InteropServices.DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int Z_CloseModalFile(IntPtr pFile);

        [System.Runtime.InteropServices.DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static unsafe extern int Z_WriteTachChannel(IntPtr pFile, int numSamples, UInt32* pData);

        [System.Runtime.InteropServices.DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static unsafe extern int Z_WriteDaqChannel(IntPtr pFile, Int32 chanIdx, Int32 numSamples, double* pData);

        [System.Runtime.InteropServices.DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static unsafe extern int Z_WriteRoiChannel(IntPtr pFile, Int32 chanIdx, Int32 numSamples, double* pData);

        /// <summary>
        /// The read imports return the sample count through an out pointer and fill the pData
        /// buffer passed in by the caller.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static unsafe extern int Z_ReadTachChannel(IntPtr pFile, out int* numSamples, UInt32* pData);

        [System.Runtime.InteropServices.DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static unsafe extern int Z_ReadDaqChannel(IntPtr pFile, Int32 chanIdx, out int* numSamples, double* pData);

        [System.Runtime.InteropServices.DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static unsafe extern int Z_ReadRoiChannel(IntPtr pFile, Int32 chanIdx, out int* numSamples, double* pData);

        #endregion

        /// <summary>
        /// Native file handle; it stays IntPtr.Zero until create or open sets it, and OpenModalFile
        /// treats a zero return as failure.
        /// </summary>
        private IntPtr _filePtr;
        private ModalHeader _hdr;

        public bool CreateModalFile(string filename, double frameRate, double daqRate)
        {
            // The frame and DAQ rates go to the native create call; the handle is stored unchecked
            // and the method returns true in every case.
            _filePtr = Z_CreateModalFile(new StringBuilder(filename), frameRate, daqRate);

            return true;
        }


        /// <summary>
        /// The native call fills a header structure in unmanaged memory, which is then copied back
        /// into _hdr. If the file opens, the memory is freed only after the copy.
        /// </summary>
        public bool OpenModalFile(string filename)
        {
            // Unmanaged block sized to ModalHeader's marshalled layout, which the native open call
            // fills in.
            IntPtr hdrPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ModalHeader)));

            _hdr = new ModalHeader();
            // A default header is copied in first so the native side starts from initialised
            // memory; fDeleteOld is false because the fresh block holds nothing to free.
            Marshal.StructureToPtr(_hdr, hdrPtr, false);

            _filePtr = Z_OpenModalFile(new StringBuilder(filename), hdrPtr);
            // A zero handle means the open failed: the block is freed at once and _hdr keeps its
            // default values.
            if (_filePtr == IntPtr.Zero)
            {
                Marshal.FreeHGlobal(hdrPtr);
                return false;
            }

            // Copies the native-filled header back into managed memory; this must happen before
            // the block is freed.
            _hdr = (ModalHeader)Marshal.PtrToStructure(hdrPtr, typeof(ModalHeader));
            Marshal.FreeHGlobal(hdrPtr);
            hdrPtr = IntPtr.Zero;


            return true;
        }

        public bool CloseModalFile()
        {
            // Close is only attempted when a handle exists; the native return value is ignored and
            // the method returns true.
            if (_filePtr != IntPtr.Zero)
                Z_CloseModalFile(_filePtr);


            return true;
        }

        public unsafe bool WriteTachData(UInt32[] tachData)
        {
            
            // The fixed block pins the array only for the duration of the native call, and the
            // array length is passed as the sample count.
            fixed (UInt32* pD = tachData)            // Temporarily pin the memory so the gc doesn't mess with it
                Z_WriteTachChannel(_filePtr, tachData.Length, pD);
            
            // Keeps the local header's tach sample count in step with what was just written.
            _hdr.tachWaveformSamples = tachData.Length;

            return true;
        }

        public unsafe bool WriteDaqData(double[] daqData, int chIdx)
        {
            fixed (double* pD = daqData)            // Temporarily pin the memory so the gc doesn't mess with it
                Z_WriteDaqChannel(_filePtr, chIdx, daqData.Length, pD);

            // Update our local header
            _hdr.numDaqWaveform++;
             // chIdx selects the header entry, which records the length of the latest write for
             // that channel, while numDaqWaveform counts write calls.
             _hdr.daqWaveformSamples[chIdx] = daqData.Length;

            return true;
        }

        public unsafe bool WriteRoiData(double[] roiData, int chIdx)
        {
            fixed (double* pD = roiData)            // Temporarily pin the memory so the gc doesn't mess with it  
                Z_WriteRoiChannel(_filePtr, chIdx, roiData.Length, pD);

            // Update our local header
            _hdr.numRoiWaveform++;
            // Same bookkeeping as the DAQ write, but in the ROI fields of the header.
            _hdr.roiWaveformSamples[chIdx] = roiData.Length;

            return true;
        }

        /// <summary>
        /// Writes a 1024-sample tach ramp, five 1024-sample DAQ channels where channel k holds
        /// i*(k+1), and four 512-sample ROI channels holding i*6 to i*9, then reads every channel
        /// back.
        /// </summary>
        public void TestFunctions(string filename)
        {
            double frmRate = 120.0;
            double daqRate = 600.0;
            CreateModalFile(filename, frmRate, daqRate);
            OpenModalFile(filename);

            UInt32[] tachData = new UInt32[1024];
            double[] chan0Data = new double[1024];
            double[] chan1Data = new double[1024];
            double[] chan2Data = new double[1024];
            double[] chan3Data = new double[1024];
            double[] chan4Data = new double[1024];
            double[] chroi0Data = new double[512];
            double[] chroi1Data = new double[512];
            double[] chroi2Data = new double[512];
            double[] chroi3Data = new double[512];

            for (int i = 0; i < tachData.Length; i++)
            {
                tachData[i] = (uint)i;
                chan0Data[i] = i * 1;
                chan1Data[i] = i * 2;
                chan2Data[i] = i * 3;
                chan3Data[i] = i * 4;
                chan4Data[i] = i * 5;  
            }

            // tachData.Length/2 is 512, which matches the length of the ROI arrays.
            for (int i = 0; i < tachData.Length/2; i++)
            {

                chroi0Data[i] = i * 6;
                chroi1Data[i] = i * 7;
                chroi2Data[i] = i * 8;
                chroi3Data[i] = i * 9;
            }

            WriteTachData(tachData);
            WriteDaqData(chan0Data, 0);
            WriteDaqData(chan1Data, 1);
            WriteDaqData(chan2Data, 2);
            WriteDaqData(chan3Data, 3);
            WriteDaqData(chan4Data, 4);
            WriteRoiData(chroi0Data, 0);
            WriteRoiData(chroi1Data, 1);
            WriteRoiData(chroi2Data, 2);
            WriteRoiData(chroi3Data, 3);


            ReadTachData();
            ReadDaqData(0);
            ReadDaqData(1);
            ReadDaqData(2);
            ReadDaqData(3);
            ReadDaqData(4);
            ReadRoiData(0);
            ReadRoiData(1);
            ReadRoiData(2);
            ReadRoiData(3);
            CloseModalFile();
            // Reopening after the close leaves the file open when the method returns.
            OpenModalFile(filename);



        }

    }
}
