/*
 * Runs a Windows Forms window that discovers cameras on the network, connects to one, shows its
 * live frames and sends it commands picked from a drop-down list. The connected camera lives in
 * the static ActiveCamera field, which the connect, disconnect, command and close paths all read
 * and replace, and the Execute button is enabled only after a connection completes. Picking an
 * action relabels four parameter inputs and pre-fills values read from the camera; Execute copies
 * those inputs on the UI thread and runs the command on the thread pool. Camera events are
 * attached after connecting and detached before disconnecting, and closing with a camera attached
 * waits for a bounded disconnect first.
 */
using IxveTo.grpc;
using IxveTo.Sdk;
using Google.Protobuf;
using LorraRex;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;

namespace RecordingViewer
{
    public class IrisHSDialog : Form
    {
        /// <summary>
        /// Shared by every instance of the form because it is static, and null means no camera is
        /// connected. ConnectAndStartStreamingImages assigns it before ConnectAsync so a failed
        /// connect can reset it. The disconnect button and the close path set it back to null after
        /// detaching the event handlers.
        /// </summary>
        private static IrisMA? ActiveCamera = null;
        /// <summary>
        /// Created when the type is first used, it calls CalcFPS at once and then every 1000 ms on
        /// a thread-pool thread for as long as the process runs, whether or not a camera is
        /// connected.
        /// </summary>
        private static readonly System.Threading.Timer fpsTimer = new System.Threading.Timer(CalcFPS, null, 0, 1000);
        /// <summary>
        /// Frames counted since the last timer tick: OnFrameReceived adds one for each frame it
        /// accepts, and CalcFPS sets it back to zero each second.
        /// </summary>
        private static int frameCount = 0;
        /// <summary>
        /// One logger for the whole type, constructed with the file name IrisHSClient.log when the
        /// type is first used.
        /// </summary>
        private static readonly QUAVIREX_log _logger = new QUAVIREX_log("IrisHSClient.log", true);


        /// <summary>
        /// Set on the first pass through OnFormClosing. While it is true, OnFrameReceived drops
        /// frames and its queued UI updates skip the picture swap. The deferred close sets it back
        /// to false just before calling Close, so the second pass runs the normal close path
        /// instead of returning at the guard.
        /// </summary>
        private bool _isClosing = false;

        private IContainer components;
        private Button findCamerasButton;
        private Button disconnectCameraButton;
        private Panel bottomPanel;
        private Panel picturePanel;
        private PictureBox pictureBox;
        /// <summary>
        /// The selected index is the command number. ActionSelector_SelectedIndexChanged,
        /// ExecuteActionButton_Click and PictureBox_MouseClick all switch on it, so it must match
        /// the order of the strings added in IrisHSDialog_Load.
        /// </summary>
        private ComboBox actionSelector;
        private Button executeActionButton;
        private NumericUpDown parameter1Input;
        private NumericUpDown parameter2Input;
        /// <summary>
        /// The only free-text input. It carries ROI strings in x,y,w,h form, the Long Record time
        /// unit and the LiveMA factor, while the three NumericUpDown inputs carry numbers.
        /// </summary>
        private TextBox parameter3Input;
        private NumericUpDown parameter4Input;
        private Label parameter1Label;
        private Label parameter2Label;
        private Label parameter3Label;
        private Label parameter4Label;
        private Label actionSelectorLabel;


        /// <summary>
        /// Timer callback for fpsTimer. It leaves a zero count alone and otherwise resets
        /// frameCount, so each tick starts a new one-second window.
        /// </summary>
        private static void CalcFPS(object? a)
        {
            if (frameCount == 0)
            {
                return;
            }
            frameCount = 0;
        }

        /// <summary>
        /// Only builds the controls. The action list and the first layout come from
        /// IrisHSDialog_Load, which InitializeComponent hooks to the Load event.
        /// </summary>
        public IrisHSDialog()
        {
            InitializeComponent();
        }
        private void IrisHSDialog_Load(object sender, EventArgs e)
        {
            // Calls the resize handler directly so the picture panel fits above the auto-sized
            // bottom panel before any Resize event has fired.
            IrisHSDialog_Resize(this, EventArgs.Empty);
            // The position of each string is its case number in the three switch statements that
            // read actionSelector.SelectedIndex; for example, "Set ROI" is index 6 and "Pyramid
            // Amplification" is 30. Inserting or reordering an entry shifts every later case, so
            // those switches must change with it.
            actionSelector.Items.AddRange(
                [
                    "Long Record",
                    "Speed Detection",
                    "Set LiveMA",
                    "Set Live",
                    "Set Gain",
                    "Set Brightness",
                    "Set ROI",
                    "Set FPS",
                    "Set Lowlight Mode",
                    "Get Something",
                    "Shut Down",
                    "Start Standard Capture",
                    "Set Fan",
                    "Start Triggered Capture",
                    "Trigger Capture",
                    "Set BitDepth",
                    "Stop Recording",
                    "Set LiveMA Span",
                    "Set LiveMA Factor",
                    "Set LiveMA Playback",
                    "LiveMA GO Live",
                    "Start Live Displacement",
                    "Stop Live Displacement",
                    "Set SyncIn",
                    "Start FrameCount Capture",
                    "Set Binning",
                    "Set Lowlight Brightness",
                    "Force Update",
                    "Start Server Logs",
                    "Stop Server Logs",
                    "Pyramid Amplification"
                ]);
            // Setting the index raises SelectedIndexChanged, which labels the inputs for Long
            // Record. With no camera connected, that handler sends nothing to a camera.
            actionSelector.SelectedIndex = 0;
        }

        /// <summary>
        /// Relabels the four parameter inputs for the chosen action. Where the camera can report
        /// the current value, it is read back and pre-filled, so Execute without edits re-applies
        /// the current setting. Without a connected camera the inputs keep their values.
        /// </summary>
        private async void ActionSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The handler is async void and runs on the UI thread. Awaits without
            // ConfigureAwait(false) resume there, so in those cases the direct branches of the
            // InvokeRequired checks below are the ones taken. Cases that read from the camera wait
            // for the read before writing the inputs, which keeps the window usable while a slow
            // read is in flight.
            switch (actionSelector.SelectedIndex)
            {
                case 0: // Long Record
                    parameter1Label.Text = "Duration (mins):";
                    parameter2Label.Text = "Time Per Frame:";
                    parameter3Label.Text = "Time Unit:";
                    parameter4Label.Text = "Not Used:";
                    // Selecting Long Record, not only executing it, sends a frame rate of 10 and a
                    // brightness of 100 to a connected camera. Both calls run on the thread pool
                    // and their results are discarded, so this case does not wait for them.
                    if (ActiveCamera != null)
                    {
                        _ = Task.Run(async () => await ActiveCamera.SetFrameRateAsync(10).ConfigureAwait(false));
                        _ = Task.Run(async () => await ActiveCamera.SetBrightnessAsync(100).ConfigureAwait(false));
                    }
                    break;
                case 1: // Speed Detection
                    parameter1Label.Text = "CalcType (0,1,2):";
                    parameter2Label.Text = "User Estimate:";
                    parameter3Label.Text = "ROI (x,y,w,h):";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 2: // Set LiveMA
                    // With no camera the && short-circuits, so no call is made and the input is
                    // set to 0, which shows OFF.
                    bool liveMaOn = ActiveCamera != null && await ActiveCamera.GetLiveMAOnAsync();
                    parameter1Label.Text = "(0,1)=(OFF,ON):";
                    if (parameter1Input.InvokeRequired)
                    {
                        parameter1Input.Invoke(new Action(() => parameter1Input.Value = liveMaOn ? 1 : 0));
                    }
                    else
                    {
                        parameter1Input.Value = liveMaOn ? 1 : 0;
                    }
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 3: // Set Live
                    parameter1Label.Text = "(0,1)=(OFF,ON):";
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 4: // Set Gain
                    parameter1Label.Text = "Gain(1,2,3):";
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 5: // Set Brightness
                    parameter1Label.Text = "Brightness %:";
                    // The brightness read is awaited, so the UI thread is not blocked.
                    decimal bp = ActiveCamera != null ? (decimal)await ActiveCamera.GetBrightnessAsync() : parameter1Input.Value;
                    if (parameter1Input.InvokeRequired)
                    {
                        parameter1Input.Invoke(new Action(() => parameter1Input.Value = bp));
                    }
                    else
                    {
                        parameter1Input.Value = bp;
                    }
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 6: // Set ROI
                    parameter1Label.Text = "Not Used:";
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "ROI (x,y,w,h):";
                    // With no camera, the ROI text already typed is kept, so a hand-entered ROI
                    // survives switching actions.
                    if (ActiveCamera == null)
                    {
                        parameter4Label.Text = "Not Used:";
                        break;
                    }
                    var roiTask = ActiveCamera!.GetImageROIAsync();
                    var roi = await roiTask;
                    if (parameter3Input.InvokeRequired)
                    {
                        parameter3Input.Invoke(new Action(() => parameter3Input.Text = roi.ToString()));
                    }
                    else
                    {
                        // The text is written without spaces or parentheses, the form
                        // SplitRoiString accepts on Execute. For example, a region at X 100, Y 50,
                        // 25 by 25 becomes 100,50,25,25.
                        parameter3Input.Text = (string)$"{roi.X},{roi.Y},{roi.Width},{roi.Height}";
                    }
                    parameter4Label.Text = "Not Used:";
                    break;
                case 7: // Set FPS
                    parameter1Label.Text = "FPS:";
                    // The null-conditional call leaves fpsTask null without a camera, which
                    // selects the fallback of keeping the input's value.
                    var fpsTask = ActiveCamera?.GetFrameRateAsync();
                    decimal fps = fpsTask != null ? (decimal)await fpsTask : parameter1Input.Value;
                    if (parameter1Input.InvokeRequired)
                    {
                        parameter1Input.Invoke(new Action(() => parameter1Input.Value = (decimal)fps));
                    }
                    else
                    {
                        parameter1Input.Value = (decimal)fps;
                    }
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 8: // Set LowLight Mode
                    parameter1Label.Text = "LowLight (0,1):";
                    // No camera gives false here, so the input shows 0.
                    bool lowlight = ActiveCamera != null && await ActiveCamera.GetLowLightOnAsync();
                    int value = lowlight ? 1 : 0;
                    parameter1Input.Value = value;
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 9: // Get Something
                    parameter1Label.Text = "Getters(0,1,2...):";
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 10: // Shut Down
                    parameter1Label.Text = "Reboot=1:";
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 11: // Start Standard Capture
                    parameter1Label.Text = "Duration (Seconds):";
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 12: // Set Fan
                    parameter1Label.Text = "(1=ON,0=OFF):";
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 13: // Pre-Trigger
                    parameter1Label.Text = "Pre-Seconds";
                    parameter2Label.Text = "Post-Seconds:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 14: // Manual Trigger
                    parameter1Label.Text = "Not Used:";
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 15: // Set BitDepth
                    parameter1Label.Text = "(8,12):";
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 16: // Stop Recording
                    parameter1Label.Text = "Not Used:";
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 17: // Set LiveMA Span
                    parameter1Label.Text = "Not Used:";
                    parameter2Label.Text = "Span:";
                    // The fallback truncates the input to an int, so 12.5 is written back as 12.
                    // Span lives in parameter2Input, range 0 to 10000, and Execute case 17 reads
                    // it from there.
                    int span = ActiveCamera != null ? await ActiveCamera.GetLiveMASpanAsync() : (int)parameter2Input.Value;
                    if (parameter2Input.InvokeRequired)
                    {
                        parameter2Input.Invoke(new Action(() => parameter2Input.Value = span));
                    }
                    else
                    {
                        parameter2Input.Value = span;
                    }
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 18: // Set Factor
                    parameter1Label.Text = "Not Used:";
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Factor:";
                    var factorTask = ActiveCamera?.GetLiveMAFactorAsync();
                    // The factor is carried as text because parameter3Input is a TextBox. This
                    // ToString and the float.Parse in Execute case 18 both use the current
                    // culture, so the decimal separator shown here is the one Execute expects.
                    var factor = factorTask != null ? (await factorTask).ToString() : parameter3Input.Text;
                    if (parameter3Input.InvokeRequired)
                    {
                        parameter3Input.Invoke(new Action(() => parameter3Input.Text = factor.ToString()));
                    }
                    else
                    {
                        parameter3Input.Text = factor.ToString();
                    }
                    parameter4Label.Text = "Not Used:";
                    break;
                case 19: // Set PlayBack
                    parameter1Label.Text = "Not Used:";
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    var playBackRate = ActiveCamera?.GetLiveMAPlaybackRateAsync();
                    // The playback rate goes into parameter4Input. This is the only case that uses
                    // the fourth input, and Execute case 19 reads it from there.
                    int pb = playBackRate != null ? await playBackRate : (int)parameter4Input.Value;
                    parameter4Label.Text = "Playback:";
                    if (parameter4Input.InvokeRequired)
                    {
                        parameter4Input.Invoke(new Action(() => parameter4Input.Value = pb));
                    }
                    else
                    {
                        parameter4Input.Value = pb;
                    }
                    break;
                case 20: // Live MA Go Live
                    parameter1Label.Text = "Not Used:";
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 21: // Start Live Displacement
                    parameter1Label.Text = "Duration (Seconds):";
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "ROI (x,y,w,h):";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 22: // Stop Live Displacement
                    parameter1Label.Text = "Not Used:";
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 23: // Set SyncIn
                    parameter1Label.Text = "(1=ON,0=OFF):";
                    // Only the on/off state is shown. Without a camera it is false and the input
                    // becomes 0.
                    bool syncInOn = ActiveCamera != null && await ActiveCamera.GetSyncInOnAsync();
                    if (ActiveCamera != null)
                    {
                        await ActiveCamera.GetSyncInRateAsync();
                    }
                    parameter1Input.Value = syncInOn ? 1 : 0;
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 24: // Start FrameCount Capture
                    parameter1Label.Text = "FrameCount:";
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 25: // Set Binning
                    parameter1Label.Text = "Bin (1,2,4):";
                    // Without a camera, BinningX1 is assumed. The switch maps BinningX1 to 1,
                    // BinningX2 to 2 and any other value to 4, matching the 1, 2 and 4 choices
                    // Execute case 25 accepts.
                    var binning = ActiveCamera != null ? await ActiveCamera.GetBinningAsync() : IxveToEnumBinning.BinningX1;
                    int binningValue = binning switch
                    {
                        IxveToEnumBinning.BinningX1 => 1,
                        IxveToEnumBinning.BinningX2 => 2,
                        _ => 4
                    };
                    parameter1Input.Value = binningValue;
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 26: // Set LowLight Brightness
                    parameter1Label.Text = "Percent:";
                    // Same pattern as brightness: the camera's value when connected, otherwise the
                    // input's current value, which is left unchanged.
                    decimal lowlightBrightness = ActiveCamera != null ? (decimal)await ActiveCamera.GetLowLightBrightnessAsync() : parameter1Input.Value;
                    parameter1Input.Value = lowlightBrightness;
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 27: // Force Firmware Update
                    parameter1Label.Text = "Not Used:";
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 28: // Start Logging
                    // Each time Start Server Logs is chosen, the Continuous flag is reset to 0.
                    // Execute therefore starts non-continuous logging unless the user enters 1.
                    // The line count comes from parameter2Input.
                    if (parameter1Input.InvokeRequired)
                    {
                        parameter1Input.Invoke(new Action(() => parameter1Input.Value = 0));
                    }
                    else
                    {
                        parameter1Input.Value = 0;
                    }

                    parameter1Label.Text = "(1)=(Continuous):";
                    parameter2Label.Text = "Num Lines:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 29: // Stop Logging
                    parameter1Label.Text = "Not Used:";
                    parameter2Label.Text = "Not Used:";
                    parameter3Label.Text = "Not Used:";
                    parameter4Label.Text = "Not Used:";
                    break;
                case 30: // Set Pyramid Amplification
                    // ConfigureAwait(false) lets the rest of this case continue on a thread-pool
                    // thread when the read completes asynchronously, which is why the label and
                    // input updates are marshalled with Invoke below. With no camera nothing is
                    // awaited, and the code stays on the UI thread.
                    bool pyr_enabled = ActiveCamera != null && await ActiveCamera.GetLiveMAPyramidEnabledAsync().ConfigureAwait(false);
                    int pyr_enabled_int = pyr_enabled ? 1 : 0;
                    if (this.InvokeRequired)
                    {
                        this.Invoke(new Action(() =>
                            {
                                parameter1Label.Text = "(1)=(Enabled):";
                                parameter1Input.Value = pyr_enabled_int;
                                parameter2Label.Text = "Not Used:";
                                parameter3Label.Text = "Not Used:";
                                parameter4Label.Text = "Not Used:";
                            }));
                    }
                    else
                    {
                        parameter1Input.Value = pyr_enabled_int;
                        parameter2Label.Text = "Not Used:";
                        parameter3Label.Text = "Not Used:";
                        parameter4Label.Text = "Not Used:";
                    }
                    break;


            }
            // Repaints the four labels and inputs after the switch. The Invoke branch is reached
            // when case 30 resumed off the UI thread, because controls may only be touched from
            // the thread that created them.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                    {
                        parameter1Label.Invalidate();
                        parameter2Label.Invalidate();
                        parameter3Label.Invalidate();
                        parameter4Label.Invalidate();

                        parameter1Input.Invalidate();
                        parameter2Input.Invalidate();
                        parameter3Input.Invalidate();
                        parameter4Input.Invalidate();
                    }));
            }
            else
            {
                parameter1Label.Invalidate();
                parameter2Label.Invalidate();
                parameter3Label.Invalidate();
                parameter4Label.Invalidate();

                parameter1Input.Invalidate();
                parameter2Input.Invalidate();
                parameter3Input.Invalidate();
                parameter4Input.Invalidate();
            }
        }

        /// <summary>
        /// Sends the selected command with the current parameter values. The index and the values
        /// are captured on the UI thread. The work runs on the thread pool so slow camera calls do
        /// not freeze the window. Dialogs raised from there go through ShowModalMessage and
        /// ShowYesNoModal, which marshal to the UI thread.
        /// </summary>
        private void ExecuteActionButton_Click(object sender, EventArgs e)
        {
            // The index and the input values are copied here, on the UI thread, because WinForms
            // controls must not be read from the pool thread that runs the command. Edits made
            // later do not affect a command already started.
            int actionIndex = actionSelector.SelectedIndex;
            decimal value1 = parameter1Input.Value, value2 = parameter2Input.Value, value4 = parameter4Input.Value;
            string text3 = parameter3Input.Text;

            // Commands run inside an async lambda on the thread pool. Most camera calls are
            // started with _ = and not awaited, so their failures do not reach the OnlyOnFaulted
            // continuation. Exceptions from awaited calls, int.Parse, float.Parse or a null
            // ActiveCamera do reach it, and it shows the innermost exception's message through
            // ShowModalMessage. Cases that end early with return skip the rest without an error
            // dialog of their own.
            _ = Task.Run(async () =>
            {
                // Shared by the three ROI cases 1, 6 and 21, each of which refills it from text3.
                List<string> parts = [];
                switch (actionIndex)
                {
                    case 0: // Long Record
                        var timeUnit = TimeUnit.Seconds;
                        // Matching uses the lowercased text and singular words only. "Minute"
                        // gives Minutes, while "minutes", an empty box or any other text gives
                        // Seconds.
                        switch (text3.ToLower())
                        {
                            case "second":
                                timeUnit = TimeUnit.Seconds;
                                break;
                            case "minute":
                                timeUnit = TimeUnit.Minutes;
                                break;
                            case "hour":
                                timeUnit = TimeUnit.Hours;
                                break;
                            default:
                                timeUnit = TimeUnit.Seconds;
                                break;
                        }

                        // The duration is passed as a float, and the time per frame is truncated
                        // to an int, so 2.9 becomes 2.
                        _ = ActiveCamera!.StartLongRecordAsync((float)value1, (int)value2, timeUnit).ConfigureAwait(false);
                        break;
                    case 1: //SpeedDetection
                        // SplitRoiString returns an empty list for anything that is not four
                        // integers, so the Count check rejects bad input before int.Parse. Each
                        // int.Parse below then sees text that has already passed int.TryParse.
                        parts = SplitRoiString(text3);
                        if (parts.Count == 0 || parts.Count != 4)
                        {
                            ShowModalMessage("Invalid ROI format. Use (x,y,w,h).", "Error", MessageBoxIcon.Error);
                            return;
                        }
                        // The shaft-speed request is cancelled after 60000 ms. value1 is converted
                        // to SpeedCalcType with truncation, so 1.7 becomes 1, and value2 is passed
                        // as the user estimate in float form. The awaited result is shown in a
                        // dialog.
                        var cts = new CancellationTokenSource(60000);
                        var (resSpeed, resPressure) = await ActiveCamera!.GetShaftSpeedAsync(new Rectangle(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3])), (SpeedCalcType)value1, (float)value2, cts.Token).ConfigureAwait(false);
                        ShowModalMessage($"Speed was {resSpeed}. Status: {resPressure}", "Speed Detected", MessageBoxIcon.Information);
                        break;
                    case 2: // Set LiveMA 
                        _ = ActiveCamera!.SetLiveMAOnAsync((int)value1 == 1).ConfigureAwait(false);
                        break;
                    case 3: // Set Live 
                        _ = ActiveCamera!.SetLiveStreamOnAsync((int)value1 == 1);
                        break;
                    case 4: // Set Gain
                        {
                            decimal gain = value1;
                            // A gain of 0 or below, or above 3, ends the command without a
                            // message.
                            if (gain <= 0 || gain > 3)
                            {
                                return;
                            }

                            // 1 maps to X1 and 2 maps to X2. Any other accepted value, such as 1.5
                            // or 3, maps to X4.
                            IxveToEnumAnalogGain gainValue = gain == 1 ? IxveToEnumAnalogGain.X1 : gain == 2 ? IxveToEnumAnalogGain.X2 : IxveToEnumAnalogGain.X4;
                            _ = ActiveCamera!.SetGainAsync(gainValue);
                        }
                        break;
                    case 5: // Set Brightness
                        _ = ActiveCamera!.SetBrightnessAsync((float)value1).ConfigureAwait(false);
                        break;
                    case 6: // Set ROI
                        parts = SplitRoiString(text3);
                        if (parts.Count == 0 || parts.Count != 4)
                        {
                            ShowModalMessage("Invalid ROI format. Use (x,y,w,h).", "Error", MessageBoxIcon.Error);
                            return;
                        }
                        await ActiveCamera!.SetImageROIAsync(new Rectangle(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]))).ConfigureAwait(false);
                        break;
                    case 7: // Set FPS
                        _ = ActiveCamera!.SetFrameRateAsync((float)value1).ConfigureAwait(false);
                        break;
                    case 8: // Set LowLight
                        // Any positive value turns low-light on, so 0.5 counts as on. Only 0 turns
                        // it off.
                        _ = ActiveCamera!.SetLowLightOnAsync(value1 > 0).ConfigureAwait(false);
                        break;
                    case 9: // Get Something
                        // GetSomething is async void and is not awaited, so this case returns at
                        // once. It checks ActiveCamera itself and shows its own result or error
                        // dialogs.
                        GetSomething((int)value1);
                        break;
                    case 10: // Shut Down Or Restart
                        // value1 is truncated, so 1.9 also asks for a reboot. Every other value,
                        // including 0, powers the camera down without a confirmation.
                        if ((int)value1 == 1)
                        {
                            if (ShowYesNoModal("Rebooting the camera may take a minute or two.\nAre you sure you want to reboot?", "Rebooting") == DialogResult.Yes)
                            {
                                // The reboot wait is cancelled after 120000 ms. The result dialog
                                // is raised afterwards on the pool thread through
                                // ShowModalMessage.
                                var cancellationToken = new CancellationTokenSource(120000).Token;
                                var result = await ActiveCamera!.RebootCameraAsync(cancellationToken).ConfigureAwait(false);
                                ShowModalMessage(result ? "Reboot complete." : "Reboot failed.", "Reboot Result", MessageBoxIcon.Information);
                            }
                        }
                        else
                        {
                            _ = ActiveCamera!.PowerDownCameraAsync().ConfigureAwait(false);
                        }
                        break;
                    case 11: // Start Standard Capture
                        _ = ActiveCamera!.StartStandardCaptureAsync((float)value1).ConfigureAwait(false);
                        break;
                    case 12: // Set Fan
                        {
                            // The fan check is read even when turning the fans on, but it only
                            // blocks value 0. Any nonzero value then turns the fans on.
                            var okayToStopFans = await ActiveCamera!.GetOkayToStopFansAsync().ConfigureAwait(false);
                            if (!okayToStopFans && (int)value1 == 0)
                            {
                                ShowModalMessage("Camera temperature too high to turn fans off.", "Error", MessageBoxIcon.Error);
                                return;
                            }
                        }
                        _ = ActiveCamera!.SetFansAsync((int)value1 != 0).ConfigureAwait(false);
                        break;
                    case 13: // Start Triggered Capture
                        _ = ActiveCamera!.StartPreTriggerAsync((float)value1, (float)value2, true).ConfigureAwait(false);
                        break;
                    case 14: // Trigger Capture
                        _ = ActiveCamera!.StartPostTriggerAsync().ConfigureAwait(false);
                        break;
                    case 15: // Set BitDepth
                        // Exactly 8 selects Mono8. Every other value, 12 included, selects Mono12.
                        _ = ActiveCamera!.SetBitDepthAsync((int)value1 == 8 ? IxveToEnumImageFormat.Mono8 : IxveToEnumImageFormat.Mono12).ConfigureAwait(false);
                        break;
                    case 16: // Stop Recording
                        _ = ActiveCamera!.StopRecordingAsync().ConfigureAwait(false);
                        break;
                    case 17: // Set Span
                        // Span, factor and playback each come from the input that their
                        // SelectedIndexChanged case labels: parameter2, the parameter3 text and
                        // parameter4.
                        _ = ActiveCamera!.SetLiveMASpanAsync((int)value2).ConfigureAwait(false);
                        break;
                    case 18: // Set Factor
                        // float.Parse throws FormatException on text that is not a number, and
                        // that exception reaches the error continuation.
                        _ = ActiveCamera!.SetLiveMAFactorAsync(float.Parse(text3)).ConfigureAwait(false);
                        break;
                    case 19: // Set playback
                        _ = ActiveCamera!.SetLiveMAPlaybackRateAsync((int)value4).ConfigureAwait(false);
                        break;
                    case 20: // LiveMA Go Live
                        _ = ActiveCamera!.LiveMAGoLiveAsync().ConfigureAwait(false);
                        break;
                    case 21: // Start Live Displacement

                        parts = SplitRoiString(text3);
                        if (parts.Count == 0 || parts.Count != 4)
                        {
                            ShowModalMessage("Invalid ROI format. Use (x,y,w,h).", "Error", MessageBoxIcon.Error);
                            return;
                        }
                        var sendRoi = new Rectangle(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]));
                        // On success, the region reported by GetAdjustedLiveDispROI is written
                        // back into parameter3Input, so a later Execute sends those values. This
                        // code runs on a pool thread, so the write goes through Invoke.
                        if (await ActiveCamera!.StartLiveDisplacementAsync(sendRoi, (float)value1).ConfigureAwait(false))
                        {
                            var adjRoi = ActiveCamera.GetAdjustedLiveDispROI();
                            if (parameter3Input.InvokeRequired)
                            {
                                parameter3Input.Invoke(new Action(() => parameter3Input.Text = (string)$"{adjRoi.X},{adjRoi.Y},{adjRoi.Width},{adjRoi.Height}"));
                            }
                            else
                            {
                                parameter3Input.Text = (string)$"{adjRoi.X},{adjRoi.Y},{adjRoi.Width},{adjRoi.Height}";
                            }
                            LogString($"Sent ROI: {sendRoi.X}, {sendRoi.Y}, {sendRoi.Width}, {sendRoi.Height}");
                            LogString($"Adjusted ROI: {adjRoi.X}, {adjRoi.Y}, {adjRoi.Width}, {adjRoi.Height}");
                        }
                        break;
                    case 22: // Stop Live Displacement
                        _ = ActiveCamera!.StopLiveDisplacementAsync().ConfigureAwait(false);
                        break;
                    case 23: // Set SyncIn
                        _ = ActiveCamera!.SetSyncInOnAsync((int)value1 == 1).ConfigureAwait(false);
                        break;
                    case 24: // Start FrameCount Capture
                        _ = ActiveCamera!.StartFrameCountCaptureAsync((int)value1).ConfigureAwait(false);
                        break;
                    case 25: // Set Binning
                        var binning = IxveToEnumBinning.BinningX1;
                        // Values other than 1, 2 or 4 keep the BinningX1 default, so 3 sends
                        // BinningX1.
                        switch ((int)value1)
                        {
                            case 1:
                                binning = IxveToEnumBinning.BinningX1;
                                break;
                            case 2:
                                binning = IxveToEnumBinning.BinningX2;
                                break;
                            case 4:
                                binning = IxveToEnumBinning.BinningX4;
                                break;
                        }
                        _ = ActiveCamera!.SetBinningAsync(binning).ConfigureAwait(false);
                        break;
                    case 26: // Set LowLight Brightness
                        _ = ActiveCamera!.SetLowLightBrightnessAsync((float)value1).ConfigureAwait(false);
                        break;
                    case 27: // Force Firmware Update
                        // ShowYesNoModal marshals to the UI thread with Invoke, so this pool
                        // thread waits until the user answers. The update runs only on Yes, and
                        // its message is shown afterwards.
                        var dr = ShowYesNoModal("Are you sure you want to force a firmware update? This may take several minutes and should not be interrupted.", "Confirm Firmware Update");
                        if (dr == DialogResult.Yes)
                        {
                            var (updateResult, message) = await ActiveCamera!.UpdateFwAsync().ConfigureAwait(false);
                            ShowModalMessage(message, updateResult ? "Update succeeded" : "Update failed", MessageBoxIcon.Information);
                        }
                        break;
                    case 28: // Start Logging
                        // value2 is the line count cast to uint, and the continuous flag is true
                        // when value1 truncates to 1.
                        ActiveCamera!.StartSystemLogging((uint)value2, (int)value1 == 1);
                        break;
                    case 29: // Stop Logging
                        ActiveCamera!.StopSystemLogging();
                        break;
                    case 30: // Set Pyramid Amplification
                        _ = ActiveCamera!.SetLiveMAPyramidEnabledAsync((int)value1 == 1).ConfigureAwait(false);
                        break;
                    default:
                        break;
                }
            }).ContinueWith(t => ShowModalMessage("Error: " + t.Exception!.GetBaseException().Message, "Error", MessageBoxIcon.Error), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Calls the getIndex-th method of IIxveTo whose name starts with "Get", counted in name
        /// order, and shows the result. For example, index 0 is the alphabetically first getter.
        /// Adding or renaming a getter in the interface renumbers the later ones.
        /// </summary>
        private async void GetSomething(int getIndex)
        {
            // Reports only through dialogs and returns nothing to its caller, which does not await
            // it.
            if (ActiveCamera == null)
            {
                ShowModalMessage("No active camera.", "Info", MessageBoxIcon.Information);
                return;
            }

            // GetMethods on an interface type lists the methods that interface declares, not those
            // of interfaces it extends. IsSpecialName drops accessor methods, and StartsWith is
            // case-sensitive, so a method named getX is not counted.
            var methods = typeof(IIxveTo).GetMethods()
                .Where(m => !m.IsSpecialName && m.Name.StartsWith("Get"))
                .OrderBy(m => m.Name)
                .ToList();

            if (getIndex < 0 || getIndex >= methods.Count)
            {
                ShowModalMessage("Invalid method index.", "Error", MessageBoxIcon.Error);
                return;
            }

            MethodInfo method = methods[getIndex];
            // Each argument gets the parameter's declared default, otherwise the zero value of a
            // value type, otherwise null. A CancellationToken parameter without a default
            // therefore gets default(CancellationToken), and a string parameter gets null.
            object[] parameters = [.. method.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)];
            string messageTitle = $"{method.Name} - {getIndex}";
            try
            {
                // An exception thrown synchronously by the target arrives wrapped in
                // TargetInvocationException, so the catch shows the wrapper's message. An
                // exception stored in a returned Task is rethrown unwrapped by the await below.
                object? result = method.Invoke(ActiveCamera, parameters);

                // A returned Task is awaited with ConfigureAwait(false), so the rest may run on a
                // pool thread, and the dialogs below marshal through ShowModalMessage. A generic
                // task exposes Result by reflection; any other task is reported as having no
                // return value.
                if (result is Task task)
                {
                    await task.ConfigureAwait(false);

                    Type taskType = task.GetType();
                    if (taskType.IsGenericType && taskType.GetProperty("Result") != null)
                    {
                        result = taskType.GetProperty("Result")!.GetValue(task);
                    }
                    else
                    {
                        ShowModalMessage("Method executed (no return value).", messageTitle, MessageBoxIcon.Information);
                        return;
                    }
                }

                // The exact-type check lets only List<string> through and joins its first ten
                // entries with CRLF, so 25 entries show 10 lines. Other types are shown through
                // ToString in the message. A null result makes GetType throw
                // NullReferenceException, which the catch reports.
                if (result!.GetType() == typeof(List<string>))
                {
                    List<string> results = (List<string>)result;
                    result = string.Join("\r\n", results.Take(10));
                }

                ShowModalMessage($"Result: {result}", messageTitle, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ShowModalMessage("Error invoking method: " + ex.Message, messageTitle, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Validates an ROI string and returns its four fields as text. It returns an empty list
        /// when the string is not exactly four comma-separated integers.
        /// </summary>
        private List<string> SplitRoiString(string roiString)
        {
            List<string> result = [];
            // Empty, whitespace-only or comma-free text is rejected before splitting.
            if (string.IsNullOrWhiteSpace(roiString) || !roiString.Contains(','))
            {
                return result;
            }
            // Only parentheses at the two ends are trimmed. int.TryParse accepts surrounding
            // whitespace, so "(10, 20, 30, 40)" passes with fields such as " 20", and negative
            // values such as -2 are accepted.
            result = [.. roiString.Trim(['(', ')']).Split(',')];
            // The parsed numbers are discarded, and callers re-parse the returned strings with
            // int.Parse. Five fields, or a field such as 1.5, produce an empty list.
            if (result.Count != 4 || !int.TryParse(result[0], out int x) || !int.TryParse(result[1], out int y) || !int.TryParse(result[2], out int w) || !int.TryParse(result[3], out int h))
            {
                return [];
            }
            return result;
        }

        private void IrisHSDialog_Resize(object? sender, EventArgs e)
        {
            // The bottom panel is auto-sized to its controls, so the picture panel takes the
            // remaining height. For example, a 900-pixel client area with a 210-pixel bottom panel
            // leaves 690.
            picturePanel.Height = ClientSize.Height - bottomPanel.Height;
        }

        private void PictureBox_MouseClick(object? sender, MouseEventArgs e)
        {
            // There is nothing to map before the first frame arrives or after a disconnect clears
            // the image.
            if (pictureBox.Image == null)
            {
                return;
            }

            Image img = pictureBox.Image;
            PictureBox picBox = pictureBox;

            // Compute the actual displayed size & offset (Zoom mode)
            float imgAspect = (float)img.Width / img.Height;
            // Zoom mode scales the image to fit and centres it, leaving bars on two sides. For
            // example, a 1920x1080 image (aspect 1.778) in a 1600x720 box (aspect 2.222) takes the
            // else branch: drawWidth = 720 x 1.778 = 1280, offsetX = (1600 - 1280) / 2 = 160 and
            // offsetY = 0.
            float boxAspect = (float)picBox.Width / picBox.Height;

            int drawWidth, drawHeight, offsetX, offsetY;
            // A relatively wider image fills the box width and leaves bars above and below.
            // Otherwise the image fills the height and leaves bars left and right.
            if (imgAspect > boxAspect)
            {
                // Image is wider than box
                drawWidth = picBox.Width;
                drawHeight = (int)(picBox.Width / imgAspect);
                offsetX = 0;
                offsetY = (picBox.Height - drawHeight) / 2;
            }
            else
            {
                // Image is taller than box
                drawWidth = (int)(picBox.Height * imgAspect);
                drawHeight = picBox.Height;
                offsetX = (picBox.Width - drawWidth) / 2;
                offsetY = 0;
            }

            // Check if click is inside the image
            if (e.X < offsetX || e.X > offsetX + drawWidth || e.Y < offsetY || e.Y > offsetY + drawHeight)
            {
                // Clicks in the bars map to no pixel and are ignored.
                return; // Click was on letterbox/pillarbox
            }

            // Adjust coordinates to actual image pixel space
            float scaleX = (float)img.Width / drawWidth;
            // Continuing the example, the scale is 1920 / 1280 = 1.5 on both axes. A click at
            // (800, 360) therefore becomes ((800 - 160) x 1.5, 360 x 1.5) = (960, 540).
            float scaleY = (float)img.Height / drawHeight;

            int imageX = (int)((e.X - offsetX) * scaleX);
            int imageY = (int)((e.Y - offsetY) * scaleY);

            // For the ROI-taking actions, the mapped point fills parameter3Input. The index values
            // match the order of the action list.
            switch (actionSelector.SelectedIndex)
            {
                case 1: // SpeedDetection
                case 6: // Set ROI
                    // A 25-pixel square placed 12 pixels up and left of the point, so (960, 540)
                    // gives 948,528,25,25. Near the image edge, x or y can go negative, which
                    // SplitRoiString still accepts.
                    parameter3Input.Text = $"{imageX - 12},{imageY - 12},25,25";
                    break;
                case 21: // Start Live Displacement
                    // A 100-pixel square placed 50 pixels up and left of the point, so (960, 540)
                    // gives 910,490,100,100.
                    parameter3Input.Text = $"{imageX - 50},{imageY - 50},100,100";
                    break;
                default:
                    // For other actions, the point is only reported.
                    ShowModalMessage($"Image coordinates: ({imageX}, {imageY})", "Info", MessageBoxIcon.Information);
                    break;
            }
        }

        public void FindCamerasButton_Click(object? sender, EventArgs e)
        {
            // Holds the cameras found during this dialog in the same order as the list box
            // entries, so the selected list index picks the matching camera.
            var discoveredCameras = new List<IrisMA>();
            using (var selectionForm = new Form())
            {
                selectionForm.Text = "Select Camera";
                selectionForm.Width = 400;
                selectionForm.Height = 300;

                var listBox = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.One };
                selectionForm.Controls.Add(listBox);

                // Discovery can raise this from another thread. Both adds happen together on the
                // list box's thread, which keeps the two lists in step.
                void OnCameraDiscovered(IrisMA camera)
                {
                    var itemName = camera.CameraInfo.UserDefinedName + " - " + camera.CameraInfo.IpCurrent;
                    if (listBox.InvokeRequired)
                    {
                        listBox.Invoke(new Action(() =>
                        {
                            discoveredCameras.Add(camera);
                            listBox.Items.Add(itemName);
                        }));
                        return;
                    }
                    discoveredCameras.Add(camera);
                    listBox.Items.Add(itemName);
                }

                CancellationTokenSource discoveryToken = new CancellationTokenSource();
                try
                {
                    // CameraDiscovered is static, so the handler is removed in finally. Otherwise
                    // later discoveries would still call into this disposed list box.
                    IrisMA.CameraDiscovered += OnCameraDiscovered;
                    // The discovery task is not awaited. It runs while the dialog is open, and its
                    // token is cancelled in finally once the dialog closes.
                    _ = IrisMA.StartDiscoveryTask(discoveryToken.Token);


                    var okButton = new Button { Text = "Connect", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                    var cancelButton = new Button { Text = "Cancel", Dock = DockStyle.Bottom, DialogResult = DialogResult.Cancel };
                    selectionForm.Controls.Add(okButton);
                    selectionForm.Controls.Add(cancelButton);
                    selectionForm.AcceptButton = okButton;
                    selectionForm.CancelButton = cancelButton;

                    // ShowDialog blocks here until Connect or Cancel closes the window. Cameras
                    // keep arriving in the list in the meantime.
                    if (selectionForm.ShowDialog(this) == DialogResult.OK)
                    {
                        // Pressing Connect with nothing selected returns early, and finally still
                        // cancels discovery and removes the handler.
                        if (listBox.SelectedIndex < 0)
                        {
                            ShowModalMessage("No camera selected", "Warning", MessageBoxIcon.Warning);
                            return;
                        }
                        var irisMA = discoveredCameras[listBox.SelectedIndex];

                        // Connecting runs on the thread pool, so the selection window can close
                        // and the main window stays responsive.
                        _ = Task.Run(async () => await ConnectAndStartStreamingImages(irisMA));
                    }
                }
                finally
                {
                    // Runs on every exit path, including Cancel and the early return.
                    discoveryToken.Cancel();
                    IrisMA.CameraDiscovered -= OnCameraDiscovered;
                }
            }
        }

        public async void DisconnectCameraButton_Click(object? sender, EventArgs e)
        {
            // Leaves everything unchanged when nothing is connected.
            if (ActiveCamera == null)
            {
                ShowModalMessage("No camera connected.", "Warning", MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // Handlers are detached first, while ActiveCamera is still set, because
                // DisconnectDelegates does nothing once it is null. This also stops new frames
                // from reaching the picture box during teardown.
                DisconnectDelegates();
                var disconnectTask = ActiveCamera.DisconnectAsync();
                // Waits at most 5000 ms. After a timeout the warning is shown and the state below
                // is still cleared, with the disconnect task left running.
                if (await Task.WhenAny(disconnectTask, Task.Delay(5000)) != disconnectTask)
                {
                    ShowModalMessage("Failed to disconnect from the camera in time.", "Warning", MessageBoxIcon.Warning);
                }

                // Clearing the static field and disabling Execute returns the window to its
                // unconnected state. This runs on the UI thread because the await above resumes
                // there.
                ActiveCamera = null;
                executeActionButton.Enabled = false;
                pictureBox.Image = null;
                Text = "IrisHS Camera Client";
            }
            catch (Exception ex)
            {
                LogString("Error during disconnect: " + ex.Message);
                ShowModalMessage("Error during disconnect: " + ex.Message, "Error", MessageBoxIcon.Error);
            }
        }

        private void LogString(string message)
        {
        }

        private async Task ConnectAndStartStreamingImages(IrisMA irisHS)
        {
            // Yield hands the Task back to the caller before any camera work begins.
            await Task.Yield();
            // Choosing the camera already connected, matched by IP address, does nothing. A
            // different camera replaces it after the old one is disconnected.
            if (ActiveCamera != null)
            {
                if (ActiveCamera.CameraInfo.IpCurrent == irisHS.CameraInfo.IpCurrent)
                {
                    return;
                }
                await ActiveCamera.DisconnectAsync();
            }

            // Assigned before ConnectAsync so the failure branch can report the name and reset the
            // field.
            ActiveCamera = irisHS;
            if (!await ActiveCamera.ConnectAsync().ConfigureAwait(false))
            {
                ShowModalMessage($"Failed to connect to {ActiveCamera.CameraInfo.UserDefinedName}.", "Error", MessageBoxIcon.Warning);
                ActiveCamera = null;
                return;
            }

            // After ConfigureAwait(false) this code runs off the UI thread, so the title is set
            // with Invoke.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => Text = $"IrisHS Camera Client - {ActiveCamera.CameraInfo.UserDefinedName} - {ActiveCamera.IPEndPoint.Address}"));
            }
            else
            {
                Text = $"IrisHS Camera Client - {ActiveCamera.CameraInfo.UserDefinedName} - {ActiveCamera.IPEndPoint.Address}";
            }

            // The firmware check is cancelled after 3000 ms. If an update is offered, the Yes/No
            // dialog blocks this pool thread, and a chosen update is awaited before streaming is
            // switched on.
            CancellationTokenSource fwStatusToken = new CancellationTokenSource(3000);
            var fwStatus = await ActiveCamera.GetFwStatusAsync(fwStatusToken.Token);
            if (fwStatus.FwAvailable)
            {
                var dr = ShowYesNoModal($"Camera firmware update is available.\nVersion: {fwStatus.ServerVersion}\nBuild Date: {fwStatus.ServerBuildDate}\n\nUpdate now?", "Firmware Update");
                if (dr == DialogResult.Yes)
                {
                    _ = await ActiveCamera.UpdateFwAsync();
                }
            }
            // Streaming is requested without waiting, Execute is enabled, and only then are the
            // event handlers attached. Frames that arrive before ConnectDelegates runs are not
            // shown.
            _ = ActiveCamera.SetLiveStreamOnAsync(true);
            if (executeActionButton.InvokeRequired.Equals(true))
            {
                executeActionButton.Invoke(new Action(() => executeActionButton.Enabled = true));
            }
            else
            {
                executeActionButton.Enabled = true;
            }
            LogString($"Connected to {ActiveCamera.CameraInfo.UserDefinedName} with version {ActiveCamera.CameraInfo.DeviceVersion}.");
            ConnectDelegates();
        }

        /// <summary>
        /// Attaches the camera events listed here to this form's handlers. It must list the same
        /// events as DisconnectDelegates, and running it twice would attach each handler twice. In
        /// this form it is called once per successful connection.
        /// </summary>
        private void ConnectDelegates()
        {
            if (ActiveCamera == null)
            {
                return;
            }
            ActiveCamera.OnFrameReceived += OnFrameReceived;
            ActiveCamera.OnFramerateChange += OnFramerateChange;
            ActiveCamera.OnBrightnessChange += OnBrightnessChange;
            ActiveCamera.OnMaxDurationChange += OnMaxDurationChange;
            ActiveCamera.OnRecordingProgress += OnRecordingProgress;
            ActiveCamera.OnSavingProgress += OnSavingProgress;
            ActiveCamera.OnAllowFanOff += OnAllowFanOff;
            ActiveCamera.OnBatteryLow += OnBatteryLow;
            ActiveCamera.OnBatteryCritical += OnBatteryCritical;
            ActiveCamera.OnServerConnectionError += OnServerConectionError;
            ActiveCamera.OnSharedDriveConnectionError += OnSharedDriveConnectionError;
            ActiveCamera.OnConfigurationError += OnConfigurationError;
            ActiveCamera.OnImageStreamingError += OnImageStreamingError;
            ActiveCamera.OnNotificationStreamingError += OnNotificationStreamingError;
            ActiveCamera.OnRecordingError += OnRecordingError;
            ActiveCamera.OnServerError += OnServerError;
            ActiveCamera.OnRPCError += OnRPCError;
            ActiveCamera.OnUnknownError += OnUnknownError;
            ActiveCamera.OnGeneralNotification += OnGeneralNotification;
            ActiveCamera.OnCameraWillRestart += OnCameraWillRestart;
            ActiveCamera.OnCameraWillShutdown += OnCameraWillShutdown;
        }

        /// <summary>
        /// Removes what ConnectDelegates added; method-group delegates for the same instance method
        /// compare equal, so each -= undoes the matching +=. Like ConnectDelegates, it does nothing
        /// when ActiveCamera is null, so it must run before the field is cleared.
        /// </summary>
        private void DisconnectDelegates()
        {
            if (ActiveCamera == null)
            {
                return;
            }
            ActiveCamera.OnFrameReceived -= OnFrameReceived;
            ActiveCamera.OnFramerateChange -= OnFramerateChange;
            ActiveCamera.OnBrightnessChange -= OnBrightnessChange;
            ActiveCamera.OnMaxDurationChange -= OnMaxDurationChange;
            ActiveCamera.OnRecordingProgress -= OnRecordingProgress;
            ActiveCamera.OnAllowFanOff -= OnAllowFanOff;
            ActiveCamera.OnBatteryLow -= OnBatteryLow;
            ActiveCamera.OnSavingProgress -= OnSavingProgress;
            ActiveCamera.OnBatteryCritical -= OnBatteryCritical;
            ActiveCamera.OnServerConnectionError -= OnServerConectionError;
            ActiveCamera.OnSharedDriveConnectionError -= OnSharedDriveConnectionError;
            ActiveCamera.OnConfigurationError -= OnConfigurationError;
            ActiveCamera.OnImageStreamingError -= OnImageStreamingError;
            ActiveCamera.OnNotificationStreamingError -= OnNotificationStreamingError;
            ActiveCamera.OnRecordingError -= OnRecordingError;
            ActiveCamera.OnServerError -= OnServerError;
            ActiveCamera.OnRPCError -= OnRPCError;
            ActiveCamera.OnUnknownError -= OnUnknownError;
            ActiveCamera.OnGeneralNotification -= OnGeneralNotification;
            ActiveCamera.OnCameraWillRestart -= OnCameraWillRestart;
            ActiveCamera.OnCameraWillShutdown -= OnCameraWillShutdown;
        }

        private void OnFramerateChange(float currentFps, float newMinFps, float newMaxFps)
        {
            LogString($"NewFps: {currentFps}, NewMinFps = {newMinFps}, NewMaxFps = {newMaxFps}");
        }

        private void OnBrightnessChange(float newBrightnessPercentage)
        {
            LogString($"NewBrightnessPercentage: {newBrightnessPercentage}");
        }

        private void OnMaxDurationChange(float newMaxDurationSeconds)
        {
            LogString($"NewMaxDurationSeconds: {newMaxDurationSeconds}");
        }

        private void OnRecordingProgress(int currentFrame, int totalFrames, int triggerFrame)
        {
            LogString($"Recording progress: {currentFrame}/{totalFrames} frames. Trigger: {triggerFrame}");
        }

        private void OnSavingProgress(int currentFrame, int totalFrames)
        {
            LogString($"Saving progress: {currentFrame}/{totalFrames} chunks. ");
        }

        /// <summary>
        /// This handler and the other handlers that call ShowModalMessage hold the thread that
        /// raised the event until the dialog is dismissed, because the dialog is shown through
        /// Invoke.
        /// </summary>
        private void OnAllowFanOff(bool allowed)
        {
            string message = "Fan " + (allowed ? "allowed." : "NOT ALLOWED!");
            LogString(message);
            ShowModalMessage(message, "Warning", MessageBoxIcon.Warning);
        }

        private void OnBatteryLow()
        {
            LogString("Battery is low!");
            ShowModalMessage("Battery is low! Consider wrapping up.", "Warning", MessageBoxIcon.Warning);
        }

        private void OnBatteryCritical()
        {
            LogString("Battery is critically low!");
            ShowModalMessage("Battery is critically low! Please charge the battery.", "Warning", MessageBoxIcon.Warning);
        }

        private void OnServerConectionError(string errorMessage)
        {
            LogString("ServerConectionError error: " + errorMessage);
            ShowModalMessage("ServerConectionError error: " + errorMessage, "Error", MessageBoxIcon.Error);
        }

        private void OnSharedDriveConnectionError(string errorMessage)
        {
            LogString("SharedDriveConnection error: " + errorMessage);
            ShowModalMessage("OnSharedDriveConnectionError error: " + errorMessage, "Error", MessageBoxIcon.Error);
        }

        private void OnConfigurationError(string errorMessage)
        {
            LogString("Configuration error: " + errorMessage);
            ShowModalMessage("Configuration error: " + errorMessage, "Error", MessageBoxIcon.Error);
        }

        /// <summary>
        /// Streaming errors only go to LogString. Unlike the other error handlers, they show no
        /// dialog.
        /// </summary>
        private void OnImageStreamingError(string errorMessage)
        {
            LogString("Image streaming error: " + errorMessage);
        }

        private void OnNotificationStreamingError(string errorMessage)
        {
            LogString("Notification streaming error: " + errorMessage);
        }

        private void OnRecordingError(string errorMessage)
        {
            LogString("Recording error: " + errorMessage);
            ShowModalMessage("Recording error: " + errorMessage, "Error", MessageBoxIcon.Error);
        }

        private void OnServerError(string errorMessage)
        {
            LogString("ServerError error: " + errorMessage);
            ShowModalMessage("ServerError error: " + errorMessage, "Error", MessageBoxIcon.Error);
        }

        private void OnRPCError(string errorMessage)
        {
            LogString("RPCError error: " + errorMessage);
            ShowModalMessage("RPCError error: " + errorMessage, "Error", MessageBoxIcon.Error);
        }

        private void OnUnknownError(string errorMessage)
        {
            LogString("Unknown error: " + errorMessage);
            ShowModalMessage("Unknown error: " + errorMessage, "Error", MessageBoxIcon.Error);
        }

        private void OnGeneralNotification(uint register, string message)
        {
            LogString($"GeneralNotification - Register: {register}, Message: {message}");
        }

        /// <summary>
        /// Restart and shutdown notices show a dialog without calling LogString.
        /// </summary>
        private void OnCameraWillRestart(string errorMessage)
        {
            ShowModalMessage("The camera sent a notification indicating it will restart with the following message:\n" + errorMessage, "CRITICAL FAULT", MessageBoxIcon.Error);
        }

        private void OnCameraWillShutdown(string errorMessage)
        {
            ShowModalMessage("The camera sent a notification indicating it will shutdown with the following message:\n" + errorMessage, "CRITICAL FAULT", MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows an OK dialog owned by this form from any thread. From a background thread it uses
        /// Invoke, which waits, so the calling thread is held until the user closes the dialog.
        /// </summary>
        private void ShowModalMessage(string message, string title, MessageBoxIcon icon)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                    {
                        MessageBox.Show(this, message, title, MessageBoxButtons.OK, icon);
                    }));
                return;
            }
            MessageBox.Show(this, message, title, MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// Uses the same marshalling as ShowModalMessage but returns the button pressed. Invoke
        /// returns the MessageBox result as object, hence the cast.
        /// </summary>
        private DialogResult ShowYesNoModal(string message, string title)
        {
            if (this.InvokeRequired)
            {
                return (DialogResult)this.Invoke(() => MessageBox.Show(this, message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question));
            }
            return MessageBox.Show(this, message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        /// <summary>
        /// Raised by the camera, possibly off the UI thread. It counts the frame, then queues the
        /// decode and image swap on the UI thread with BeginInvoke, which returns at once so the
        /// raising thread is not held.
        /// </summary>
        private void OnFrameReceived(ImageData imageData)
        {
            // If we're closing, ignore frames
            if (_isClosing || IsDisposed)
            {
                return;
            }

            // Counted before the UI swap, so frames still waiting in the BeginInvoke queue are
            // already included.
            frameCount++;

            // Because OnFrameReceived may be on a background thread,
            // we invoke the UI update onto the main thread
            if (pictureBox.InvokeRequired)
            {
                // BeginInvoke can throw ObjectDisposedException or InvalidOperationException when
                // the form is closing or its handle is gone. Both are ignored, so a late frame
                // does not throw back into the thread that raised the event.
                try
                {
                    // The frame is decoded inside the queued action, on the UI thread.
                    pictureBox.BeginInvoke(new Action(() =>
                    {
                        // Check again inside UI thread in case we're closing
                        if (!_isClosing && !IsDisposed)
                        {
                            // The new bitmap is installed before the old one is disposed, so the
                            // picture box never paints a disposed image.
                            var previousImage = pictureBox.Image;
                            pictureBox.Image = ByteStringToImage(imageData.ImageData_);
                            previousImage?.Dispose();
                        }
                    }));
                }
                catch (ObjectDisposedException)
                {
                    // Ignore if disposed during invoke
                }
                catch (InvalidOperationException)
                {
                    // Ignore if handle released
                }
            }
            else
            {
                // Reached only when the event is raised on the UI thread, and the same
                // swap-then-dispose order applies.
                var previousImage = pictureBox.Image;
                pictureBox.Image = ByteStringToImage(imageData.ImageData_);
                previousImage?.Dispose();
            }
        }

        /// <summary>
        /// Returns null for missing or empty data, which clears the picture box.
        /// </summary>
        private static Image? ByteStringToImage(ByteString byteString)
        {
            if (byteString == null || byteString.IsEmpty)
            {
                return null;
            }

            // ToByteArray makes a copy for the MemoryStream. The decoded image is copied into a
            // new Bitmap because an Image from FromStream needs its stream kept open for its whole
            // lifetime. The copy lets both the stream and the decoded image be disposed here.
            using var ms = new MemoryStream(byteString.ToByteArray());
            // FromStream throws ArgumentException when the bytes are not an image format GDI+ can
            // read.
            using var decoded = Image.FromStream(ms);
            return new Bitmap(decoded);
        }

        /// <summary>
        /// Closing runs in two passes when a camera is attached. The first pass cancels the close
        /// and disconnects on the thread pool, and that task then calls Close again on the UI
        /// thread. The second pass finds ActiveCamera null and lets the base class close.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // If we're already in the final close stage, allow it.
            if (_isClosing)
            {
                // A close request that arrives while the first pass is still disconnecting returns
                // here.
                return;
            }

            // Mark that we're handling close
            _isClosing = true;

            // For Windows shutdown, Task Manager or Application.Exit, the close goes ahead at once
            // with no disconnect. _isClosing stays true, so late frames are dropped.
            if (e.CloseReason == CloseReason.WindowsShutDown ||
                e.CloseReason == CloseReason.TaskManagerClosing ||
                e.CloseReason == CloseReason.ApplicationExitCall)
            {
                // Don't block, just proceed
                base.OnFormClosing(e);
                return;
            }

            // If there's an active camera connection, cancel this close 
            // so we can do async disconnect first.
            if (ActiveCamera != null)
            {
                // Cancel the close temporarily
                e.Cancel = true;

                // Not awaited. The form stays open, with frames dropped, until this task asks for
                // the final close.
                Task.Run(async () =>
                {
                    try
                    {
                        // Handlers are removed first, while ActiveCamera is still set, so no
                        // further frames or dialogs arrive.
                        DisconnectDelegates();
                        // Disconnect from camera with a timeout
                        await Task.WhenAny(ActiveCamera.DisconnectAsync(), Task.Delay(2000));
                        // Set to null whether DisconnectAsync finished or the 2000 ms wait ran
                        // out. The second OnFormClosing pass relies on this to reach
                        // base.OnFormClosing.
                        ActiveCamera = null;
                        // BeginInvoke needs a live handle, so nothing is queued once the form is
                        // disposed.
                        if (!IsDisposed)
                        {
                            // Final close on UI thread
                            BeginInvoke(new Action(() =>
                            {
                                executeActionButton.Enabled = false;
                                pictureBox.Image = null;

                                // Reset closing flag so we can truly close now
                                _isClosing = false;
                                // This Close raises OnFormClosing again. With _isClosing false and
                                // ActiveCamera null, it takes the no-camera branch and the form
                                // closes.
                                Close();
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        // If the disconnect throws, Close is still queued on the UI thread so the
                        // window does not stay open.
                        LogString("Error during form close: " + ex.Message);
                        // If something goes wrong, still close
                        if (!IsDisposed)
                        {
                            BeginInvoke(new Action(() =>
                            {
                                _isClosing = false;
                                Close();
                            }));
                        }
                    }
                });
            }
            else
            {
                // No camera to disconnect, proceed
                base.OnFormClosing(e);
            }
        }

        /// <summary>
        /// The components container is disposed only when disposing is true. Then the base class
        /// disposes the form and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout in code with automatic scaling turned off. A picture panel with a Zoom
        /// picture box is docked at the top, and an auto-sized bottom panel holds the buttons, the
        /// action list and four labelled inputs at fixed pixel positions. The NumericUpDown ranges
        /// bound every value written into them: 0 to 30000 for parameter1, and 0 to 10000 for
        /// parameters 2 and 4, each with three decimals. Execute starts disabled, and the Load,
        /// Resize, click, mouse and selection handlers are hooked here.
        /// </summary>
        private void InitializeComponent()
        {
            picturePanel = new Panel();
            pictureBox = new PictureBox();
            bottomPanel = new Panel();
            findCamerasButton = new Button();
            disconnectCameraButton = new Button();
            actionSelector = new ComboBox();
            executeActionButton = new Button();
            parameter1Input = new NumericUpDown();
            parameter2Input = new NumericUpDown();
            parameter3Input = new TextBox();
            parameter4Input = new NumericUpDown();
            parameter1Label = new Label();
            parameter2Label = new Label();
            parameter3Label = new Label();
            parameter4Label = new Label();
            actionSelectorLabel = new Label();
            ((System.ComponentModel.ISupportInitialize)parameter1Input).BeginInit();
            ((System.ComponentModel.ISupportInitialize)parameter2Input).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox).BeginInit();
            SuspendLayout();
            // 
            // picturePanel
            // 
            picturePanel.Dock = DockStyle.Top;
            picturePanel.Location = new Point(0, 0);
            picturePanel.Name = "picturePanel";
            picturePanel.Size = new Size(1600, 720);
            picturePanel.TabIndex = 2;
            // 
            // pictureBox
            // 
            pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox.Dock = DockStyle.Fill;
            pictureBox.Location = new Point(0, 0);
            pictureBox.Margin = new Padding(4);
            pictureBox.Name = "pictureBox";
            pictureBox.MouseClick += PictureBox_MouseClick;
            pictureBox.TabIndex = 0;
            picturePanel.Controls.Add(pictureBox);
            // 
            // bottomPanel
            // 
            bottomPanel.Dock = DockStyle.Bottom;
            bottomPanel.Name = "bottomPanel";
            bottomPanel.TabIndex = 1;
            bottomPanel.AutoSize = true;
            bottomPanel.Padding = new Padding(4);
            // 
            // findCamerasButton
            // 
            findCamerasButton.Location = new Point(20, 20);
            findCamerasButton.Name = "findCamerasButton";
            findCamerasButton.Size = new Size(150, 40);
            findCamerasButton.TabIndex = 0;
            findCamerasButton.Text = "Find Cameras";
            findCamerasButton.UseVisualStyleBackColor = true;
            findCamerasButton.Click += FindCamerasButton_Click;
            bottomPanel.Controls.Add(findCamerasButton);
            //
            // disconnectCameraButton
            //
            disconnectCameraButton.Location = new Point(20, 70);
            disconnectCameraButton.Name = "disconnectCameraButton";
            disconnectCameraButton.Size = new Size(150, 40);
            disconnectCameraButton.TabIndex = 0;
            disconnectCameraButton.Text = "Disconnect";
            disconnectCameraButton.UseVisualStyleBackColor = true;
            disconnectCameraButton.Click += DisconnectCameraButton_Click;
            bottomPanel.Controls.Add(disconnectCameraButton);
            //
            // actionSelectorLabel
            //
            actionSelectorLabel.AutoSize = true;
            actionSelectorLabel.Location = new Point(200, 30);
            actionSelectorLabel.Name = "actionSelectorLabel";
            actionSelectorLabel.Size = new Size(65, 20);
            actionSelectorLabel.Text = "Action:";
            bottomPanel.Controls.Add(actionSelectorLabel);
            // 
            // actionSelector
            // 
            actionSelector.DropDownStyle = ComboBoxStyle.DropDownList;
            actionSelector.FormattingEnabled = true;
            actionSelector.Location = new Point(270, 20);
            actionSelector.Name = "actionSelector";
            actionSelector.Size = new Size(250, 40);
            actionSelector.TabIndex = 4;
            actionSelector.SelectedIndexChanged += ActionSelector_SelectedIndexChanged;
            bottomPanel.Controls.Add(actionSelector);
            // 
            // executeActionButton
            // 
            executeActionButton.Location = new Point(530, 20);
            executeActionButton.Name = "executeActionButton";
            executeActionButton.Size = new Size(100, 40);
            executeActionButton.TabIndex = 5;
            executeActionButton.Text = "Execute";
            executeActionButton.UseVisualStyleBackColor = true;
            executeActionButton.Enabled = false;
            executeActionButton.Click += ExecuteActionButton_Click;
            bottomPanel.Controls.Add(executeActionButton);
            // 
            // parameter1Label
            // 
            parameter1Label.AutoSize = true;
            parameter1Label.Location = new Point(200, 70);
            parameter1Label.Name = "parameter1Label";
            parameter1Label.Size = new Size(100, 20);
            parameter1Label.Text = "Parameter 1:";
            bottomPanel.Controls.Add(parameter1Label);
            // 
            // parameter1Input
            // 
            parameter1Input.Location = new Point(370, 70);
            parameter1Input.Name = "parameter1Input";
            parameter1Input.Size = new Size(150, 26);
            parameter1Input.TabIndex = 6;
            parameter1Input.Minimum = 0;
            parameter1Input.Maximum = 30000;
            parameter1Input.Value = 1;
            parameter1Input.DecimalPlaces = 3;
            parameter1Input.Increment = 0.1M;
            parameter1Input.TextAlign = HorizontalAlignment.Center;
            bottomPanel.Controls.Add(parameter1Input);
            // 
            // parameter2Label
            // 
            parameter2Label.AutoSize = true;
            parameter2Label.Location = new Point(200, 105);
            parameter2Label.Name = "parameter2Label";
            parameter2Label.Size = new Size(100, 20);
            parameter2Label.Text = "Parameter 2:";
            bottomPanel.Controls.Add(parameter2Label);
            // 
            // parameter2Input
            // 
            parameter2Input.Location = new Point(370, 105);
            parameter2Input.Name = "parameter2Input";
            parameter2Input.Size = new Size(150, 26);
            parameter2Input.TabIndex = 7;
            parameter2Input.Minimum = 0;
            parameter2Input.Maximum = 10000;
            parameter2Input.Value = 1;
            parameter2Input.DecimalPlaces = 3;
            parameter2Input.Increment = 0.1M;
            parameter2Input.TextAlign = HorizontalAlignment.Center;
            bottomPanel.Controls.Add(parameter2Input);
            // 
            // parameter3Label
            // 
            parameter3Label.AutoSize = true;
            parameter3Label.Location = new Point(200, 140);
            parameter3Label.Name = "parameter3Label";
            parameter3Label.Size = new Size(100, 20);
            parameter3Label.Text = "Parameter 3:";
            bottomPanel.Controls.Add(parameter3Label);
            // 
            // parameter3Input
            // 
            parameter3Input.Location = new Point(370, 140);
            parameter3Input.Name = "parameter3Input";
            parameter3Input.Size = new Size(150, 26);
            parameter3Input.TabIndex = 8;
            parameter3Input.Text = "";
            parameter3Input.TextAlign = HorizontalAlignment.Center;
            bottomPanel.Controls.Add(parameter3Input);
            // 
            // parameter4Label
            // 
            parameter4Label.AutoSize = true;
            parameter4Label.Location = new Point(200, 175);
            parameter4Label.Name = "parameter4Label";
            parameter4Label.Size = new Size(100, 20);
            parameter4Label.Text = "Parameter 4:";
            bottomPanel.Controls.Add(parameter4Label);
            // 
            // parameter4Input
            // 
            parameter4Input.Location = new Point(370, 175);
            parameter4Input.Name = "parameter4Input";
            parameter4Input.Size = new Size(150, 26);
            parameter4Input.TabIndex = 7;
            parameter4Input.Minimum = 0;
            parameter4Input.Maximum = 10000;
            parameter4Input.Value = 1;
            parameter4Input.DecimalPlaces = 3;
            parameter4Input.Increment = 0.1M;
            parameter4Input.TextAlign = HorizontalAlignment.Center;
            bottomPanel.Controls.Add(parameter4Input);

            
            // 
            // IrisHSClient
            // 
            AutoScaleDimensions = new SizeF(9F, 20F);
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(1600, 900);
            Controls.Add(picturePanel);
            Controls.Add(bottomPanel);
            Name = "IrisHSClient";
            Text = "IrisHSClient";
            Resize += IrisHSDialog_Resize;
            Load += IrisHSDialog_Load;
            ((System.ComponentModel.ISupportInitialize)parameter1Input).EndInit();
            ((System.ComponentModel.ISupportInitialize)parameter2Input).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
