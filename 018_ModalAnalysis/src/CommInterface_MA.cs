/*
 * Link to the MotionAmplification application, used to open a modal recording there.
 * OpenModalRecordingInAmplification starts a connection through the base InitiateConnection, given
 * the process and executable names, and waits for that process's main window. It then places the
 * given window just below that main window in the Z order and sends the file path as an
 * OPEN_MODAL_FILE request. Incoming traffic is handled only for a client disconnect.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Communications = CommunicationsLibrary;

using QUAVIREX.Shared.Controls;

namespace ModalAnalysis
{
    public class CommInterface_MA : CommunicationsLibrary.BaseCommInterface
    {
        public const string MA_PROCESS = "MotionAmplification";
        public const string MA_APPLICATION = "MotionAmplification.exe";

        /// <summary>
        /// Win32 SetWindowPos flags that keep the current size, keep the current position and show
        /// the window.
        /// </summary>
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_SHOWWINDOW = 0x0040;
        private static readonly IntPtr HWND_TOP = new IntPtr(0);

        public CommInterface_MA(LorraRex.QUAVIREX_log logger) : base("Amplification_to_Modal", "Modal_to_Amplification", null, null)
        {
            _logger = logger;
        }

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        public CommunicationsLibrary.enCommRequestStatus OpenModalRecordingInAmplification(string filePath, IntPtr hWndNewParent)
        {
            int failureCount = 0;
            while(true)
            {
                // Any connection status other than Success is returned to the caller unchanged,
                // before any process lookup.
                CommunicationsLibrary.enCommRequestStatus stat = InitiateConnection(MA_PROCESS, MA_APPLICATION, _logger, null);
                if(stat != CommunicationsLibrary.enCommRequestStatus.Success)
                    return stat;

                Process[] process = Process.GetProcessesByName(MA_PROCESS);
                // Only the first process with that name is used. If none is running, the loop ends
                // and PipeConnectionFailed is returned.
                if (process.Length > 0)
                {
                    CommunicationsLibrary.enWaitForMainWindowStatus stat2 = base.WaitForMainWindowTitle(process[0], _logger, 100);
                    if(stat2 == CommunicationsLibrary.enWaitForMainWindowStatus.Success)
                    {
                        // Passing the other application's main window as hWndInsertAfter puts
                        // hWndNewParent directly below it in the Z order.
                        SetWindowPos(hWndNewParent, process[0].MainWindowHandle, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW);
                        Communications.TransportData td = new Communications.TransportData(filePath, Communications.enRequestType.OPEN_MODAL_FILE, Guid.Empty);
                        if (this.SendMessage(td))
                            return CommunicationsLibrary.enCommRequestStatus.Success;
                        else
                            return CommunicationsLibrary.enCommRequestStatus.MessageTransferError;
                    }
                    else if(stat2 == CommunicationsLibrary.enWaitForMainWindowStatus.InvalidMainWindow)
                    {
                        // The first InvalidMainWindow result repeats the whole connect-and-wait
                        // sequence, and the second ends the loop, so this case allows at most two
                        // tries.
                        if (failureCount++ > 0)
                            break;
                    }
                    else
                        break;
                }
                else
                {
                    break;
                }
            }
            return CommunicationsLibrary.enCommRequestStatus.PipeConnectionFailed;
        }

        public override void AnnounceMessages(Communications.TransportData td)
        {
            switch (td.RequestType)
            {
                case Communications.enRequestType.CLIENT_DISCONNECTED:
                    ClientDisconnected();
                    break;

                default:
                    break;
            }
        }
    }
}
