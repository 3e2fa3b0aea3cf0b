using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Common.UI;

/// <summary>
/// #### Event delegates
/// </summary>
/// <param name="sender">Object sending the event</param>
public delegate void CameraEventHandler(object sender);
public delegate void CameraEventHandlerBool(object sender, bool value);
public delegate void CameraEventHandlerInt(object sender, int value);
public delegate void CameraEventMessageHandler(object sender, string message);
public delegate void CameraEventSuccessMessageHandler(object sender, bool succeeded, string message);

public delegate void CameraErrorEventHandler(object sender, string errorMessage);
public delegate void CameraProcessingEventHandler(object sender, bool processing);
public delegate void CameraIntProgressUpdateHandler(object sender, int current, int total);
public delegate void CameraLongProgressUpdateHandler(object sender, long current, long total);
public delegate void CameraPropertiesChangedHandler(object sender, bool changesComplete);

public delegate void FeedStateChangedHandler(object sender, CameraFeedState state);

/// <summary>
/// This lets camera code ask the user questions without depending on a particular form; the
/// returned DialogResult decides whether it goes on.
/// </summary>
public delegate DialogResult GetAnswerHandler(string message, string title,
	MessageBoxButtons buttons, MessageBoxIcon icon);
public delegate void ShowVisibleWarningHandler(string message);

#region Event Handlers

// Live mode: Sent the the host when the device has a new frame to display
public delegate void LiveFrameHandler(object sender, Image img);  

// Indicates the Live Mode frame rate is undersampled, pass this value to properties dialog
public delegate void LiveStreamingStateHandler(object sender, bool enabled);

// Playback mode: Status indicating current frame of playback during playback mode.
public delegate void PlaybackStatusHandler(object sender, uint curr_frame_no);

// Playback mode: Sent from device with a frame during playback
public delegate void PlaybackFrameHandler(object sender, uint frame_no, Image img, bool eos);


/// <summary>
/// The total, trigger and current arguments follow the same split as TotalFrames, PreTriggerFrames
/// and the current frame.
/// </summary>
public delegate void RecordingProgressUpdateHandler(object sender, uint total, uint trigger, uint current);

/// <summary>
/// The uint counts cannot go negative, so compute differences such as current minus start only when
/// current is at least start.
/// </summary>
public delegate void DownloadProgressUpdateHandler(object sender, uint max, uint start, uint end, uint current, uint rcvd, uint dropped);

// Device State: msg is "ReadyForRecord",  "RecordInProgress",  "RecordDone",  "DownloadInProgress"
//                   That's all the messages you need to understand. When you get "RecordDone", 
//                   that's your signal to start the download (unless auto-download)
public delegate void StateChangedHandler(object sender, object state);

public delegate void DownloadCompleteHandler(object sender, DownloadCompleteState state, string info, string infoHdr);
public delegate void DownloadCancelledHandler(object sender, DownloadCompleteState state);

// Called when internal camera properties are updated OR something on camera changes that we have to update to the UI
// Pass flag so controller knows if this is the final chunk of properties update or not (not = more to come).
public delegate void PropertiesChangedHandler(object sender, ushort flags, bool changesComplete);

/// <summary>
/// Returns a native handle sized to the platform pointer width.
/// </summary>
public delegate nint SelectCameraHandler(object sender);
#endregion

/// <summary>
/// Common API common to both Legacy and IRIS-S cameras
/// </summary>
public interface ICameraActions
{
	event CameraPropertiesChangedHandler CameraPropertiesChanged;
	event CameraEventHandler CameraUnplugged;  // The camera has physically or logically disconnected from the system
	event CameraEventHandler CameraParameterError;
	event CameraEventHandler CameraReconfiguring;  // Camera is currently reconfiguring
	event CameraEventHandler ReconfigureFinished;  // Camera has finished and is back to normal.
	event FeedStateChangedHandler StateChanged;
	event RecordingProgressUpdateHandler RecordingProgressUpdate;
    event DownloadProgressUpdateHandler DownloadProgressUpdate;
    event LiveFrameHandler LiveFrame;
	event PlaybackFrameHandler PlaybackFrame;
	event DownloadCompleteHandler DownloadComplete;
	event DownloadCancelledHandler DownloadCancelled;
    event CameraEventHandler FatalDownloadFailure;  // download was in progress and aborted due to loss of connection (NOT a user cancel)

    /// <summary>
    /// The camera properties that provide a clean abstraction between the camera API
    /// and the controller.
    /// </summary>
    public ICameraProperties Properties { get; }

	Rectangle ImageToSensorRectangle(Rectangle imageRect);

	public bool FramerateQualitySupported { get; }

	public bool LiveReady { get; }
	public bool LiveStreaming { get; }
	void LiveEnable();
	void LiveDisable();


	void PlaybackReset();
    bool PlaybackLoop { get; set; }

    /// <summary>
    /// Leaving actualFramerate at 0.0f means no measured framerate is supplied. turboDelayOverride
    /// is null unless a caller overrides the delay.
    /// </summary>
    bool DownloadStart(string outputFile, UserRecProps uProps, GetAnswerHandler getAnswer,
		ShowVisibleWarningHandler showWarning, uint? turboDelayOverride, bool amplifyOnDownload = false,
		float actualFramerate = 0.0f, bool isModal = false);

	void DownloadCancel();
}

public interface ICameraProperties
{
    // This provides a "cleaner" API internally to the dvp dll. The Controller attaches/detaches from these events during camera read/write
    event CameraEventHandler CameraDisconnected;
    event CameraEventHandler CameraParameterError;
    event CameraEventHandler CameraReconfiguring;  // Camera is currently reconfiguring
    event CameraEventHandler ReconfigureFinished;  // Camera has finished reconfiguring... needs update.
    /// <summary>
    /// Handlers must check changesComplete (or flags), because one update can arrive in several
    /// chunks and only the last one is complete.
    /// </summary>
    event PropertiesChangedHandler PropertiesChanged;
    /// <summary>
    /// This event passes state as an object. A "RecordDone" state is the point to start a download,
    /// unless downloads start automatically.
    /// </summary>
    event StateChangedHandler StateChanged;
    event RecordingProgressUpdateHandler RecordingProgressUpdate;
    event DownloadProgressUpdateHandler DownloadProgressUpdate;
    event DownloadCompleteHandler DownloadComplete;
    event CameraEventHandler FatalDownloadFailure;  // download was in progress and  aborted due to loss of connection (NOT a user cancel)

    Rectangle ImageToSensorRectangle(Rectangle imageRect);

	// Allow changes of the settings to be stored and applied once. This prevents event cascades during host vs. firmware overlaps
	// No properties should be set between true -> false events. The Accumulate* is a "hold" command until causes a set until it's set back.
	public bool AccumulateCaptureSettingChanges { get; set; }
    public bool Reconfiguring { get; }
    /// <summary>
    /// Should be set before a reconfigure, so that the matching ReconfigureFinished is acted on.
    /// </summary>
    public bool ArmReconfigureFinished { get; set; }
    /// <summary>
    /// Clears the Reconfiguring state when no ReconfigureFinished event arrives.
    /// </summary>
    void ForceReconfiguringClear();

	// LIVE-ONLY
	bool LiveReady { get; }
    bool LiveStreaming { get; }
    void LiveEnable();
    void LiveDisable();

    // PLAYBACK ONLY
    void PlaybackReset();
    bool PlaybackLoop { get; set; }
    uint PlaybackCurrent { get; }    // The currently displayed frame
    /// <summary>
    /// A step of 1 shows every frame, while a step of 2 shows every other frame.
    /// </summary>
    uint PlaybackStep { get; }       // Number of frames to skip (use 1 for no-step)
    uint PlaybackCurrentMax { get; }       // The playback size
    /// <summary>
    /// Pass null for frame_num when the action does not target a particular frame.
    /// </summary>
    void PlaybackControl(PlaybackAction control, uint? frame_num);

	// SET OR GET
	bool AutoSettings { get; set; }
    DateTime RecordingStartTime { get; }

	// FRAME RATE (in fps)
    float Framerate { get; set; }
    float FramerateMin { get; }
    float FramerateMax { get; }

	/// <summary>
	/// FMax is the ceiling for the current width, height and analog gain, so changing any of these
	/// can lower the framerate that is allowed.
	/// </summary>
	float FMax { get; } // Max framerate for current width/height/analog gain (sometimes this is the part)

	// FRAMES

	uint CaptureFrames { get; }      // Burst frames: total - trigger
	/// <summary>
	/// CaptureFrames is TotalFrames minus the trigger frames; for example, with 1000 total and 200
	/// pre-trigger frames, CaptureFrames is 800.
	/// </summary>
	uint TotalFrames { get; }          // Total Ram for recording 	
	/// <summary>
	/// RecordingFrames covers both capture and pre-trigger frames, so PreTriggerFrames must not
	/// exceed it.
	/// </summary>
	uint RecordingFrames { get; set; }       // Capture frames + stimuli
    uint PreTriggerFrames { get; set; }      // stimuli frames only
    /// <summary>
    /// Use this instead of the two setters when both values change together, because it also
    /// recomputes the framerate, frame and pre-trigger ranges.
    /// </summary>
    void InitRecordingFrames(uint frames, uint ptgFrames);      // Updates framerate range, frames range and pre-trigger() ranges.
    uint RecordingFramesMax { get; }
    uint RecordingFramesMin { get; }

    bool EnablePreserveRecordingLength { get; set; }

    // V2012 FPA-only, allow the user to specify preference for [extending duration] OR
	// [higher framerate] when the resolution change cause the FPS to decrease.
	enAcquisitionType DurationPreference { get; set; }


	// SHUTTER	
	float Shutter { get; set; }             // Shutter time in MICROSECONDS
	/// <summary>
	/// Shutter and ShutterPercentage describe the same setting in two ways, so setting one changes
	/// the value read back from the other.
	/// </summary>
	float ShutterPercentage { get; set; }	// Shutter time as a percentage
	float ShutterMin { get; }				// Range 0 -> 1,  1 = totally open
	float ShutterMax { get; }

	// GAIN
	float Gain { get; set; }             // Unit-less Gain (NOT the AnalogGain)
	float GainPercentage { get; set; }	 // Gain as a percentage
	float GainMin { get; }
	float GainMax { get; }
    // This should be 1 to _maxdb. We'll scale to the correct value and measure from DB1 to DB2
    /// "ADI Continuous - High Performansce", ADI, vDec 2010 --> Table 1
	enAnalogGain AnalogGain { get; set; }				// Hardware AnalogGain: 0dB, 6d20    

	// BINNING
	enBinning Binning { get; set; }

	// LOW-LIGHT
	void ActivateLowLight(float initialPercentage);
	void DeactivateLowLight();
	void AdjustLowLight(float percentage);

	// RESOLUTION
	ushort Width { get; set; }
	ushort Height { get; set; }

	ushort Top { get; set; }
	ushort Left { get; set; } 


	ushort MaxWidth { get; }
	ushort MinWidth { get; }
	ushort MaxHeight { get; }
	ushort MinHeight { get; }
	ushort ImageSizeStepX { get; }
	ushort ImageSizeStepY { get; }

	ushort ImageOffsetMinX { get; }
	ushort ImageOffsetMaxX { get; }
	ushort ImageOffsetStepX { get; }
	ushort ImageOffsetMinY { get; }
	ushort ImageOffsetMaxY { get; }
	ushort ImageOffsetStepY { get; }

	ushort BitsPerPixel { get; set; } 
	enImageFormat ImageFormat { get; set; }

    // Recording

    bool DownloadStart(string outputFile, UserRecProps uProps, GetAnswerHandler getAnswer,
        ShowVisibleWarningHandler showWarning, uint? turboDelayOverride, bool amplifyOnDownload = false, float actualFramerate = 0.0f, bool isModal = false);
    /// <summary>
    /// hardError separates a loss of connection from a cancel made by the user.
    /// </summary>
    void DownloadCancel(bool hardError = false);
}

public interface IIrisHSCameraActions
{
    event CameraPropertiesChangedHandler CameraPropertiesChanged;
    event CameraEventHandler CameraUnplugged;
    event CameraEventHandler CameraParameterError;
    event FeedStateChangedHandler StateChanged;
    event LiveFrameHandler LiveFrame;
    event PlaybackFrameHandler PlaybackFrame;
    event DownloadCompleteHandler DownloadComplete;
    event DownloadCancelledHandler DownloadCancelled;
    event CameraEventHandler FatalDownloadFailure;  // download was in progress and aborted due to loss of connection (NOT a user cancel)

    /// <summary>
    /// The camera properties that provide a clean abstraction between the camera API
    /// and the controller.
    /// </summary>
    public IIrisHSCameraProperties Properties { get; }

    Rectangle ImageToSensorRectangle(Rectangle imageRect);

    public bool FramerateQualitySupported { get; }
}

public interface IIrisHSCameraProperties
{
    // This provides a "cleaner" API internally to the dvp dll. The Controller attaches/detaches from these events during camera read/write
    event CameraEventHandler CameraDisconnected;
    event CameraEventHandler CameraParameterError;
    event PropertiesChangedHandler PropertiesChanged;
    event StateChangedHandler StateChanged;

    Rectangle ImageToSensorRectangle(Rectangle imageRect);

    // LIVE-ONLY
    bool LiveReady { get; }
    bool LiveStreaming { get; }
    void LiveEnable();
    void LiveDisable();

    DateTime RecordingStartTime { get; }

    // FRAME RATE (in fps)
    float Framerate { get; } // Note that this should be read-only in CameraProps for HS
    float FramerateMin { get; }
    float FramerateMax { get; }

    float FMax { get; } // Max framerate for current width/height/analog gain (sometimes this is the part)

    // FRAMES

    uint CaptureFrames { get; }      // Burst frames: total - trigger
    uint TotalFrames { get; }          // Total Ram for recording 	
    uint RecordingFrames { get; set; }       // Capture frames + stimuli
    uint PreTriggerFrames { get; set; }      // stimuli frames only
    uint RecordingFramesMax { get; }
    uint RecordingFramesMin { get; }


    // SHUTTER	
    int Shutter { get; }             // Shutter time in MICROSECONDS
    float ShutterPercentage { get; }	// Shutter time as a percentage
    int ShutterMin { get; }				// Range 0 -> 1,  1 = totally open
    int ShutterMax { get; }

    // GAIN   -- HS is LIVE ONLY
    // This should be 1 to _maxdb. We'll scale to the correct value and measure from DB1 to DB2
    /// "ADI Continuous - High Performansce", ADI, vDec 2010 --> Table 1
    enAnalogGain AnalogGain { get; }				// Hardware AnalogGain: 0dB, 6d20    

    // BINNING
    enBinning Binning { get; }

    // RESOLUTION
    ushort Width { get; }
    ushort Height { get; }

    ushort Top { get; }
    ushort Left { get; }


    ushort MaxWidth { get; }
    ushort MinWidth { get; }
    ushort MaxHeight { get; }
    ushort MinHeight { get; }
    ushort ImageSizeStepX { get; }
    ushort ImageSizeStepY { get; }

    ushort ImageOffsetMinX { get; }
    ushort ImageOffsetMaxX { get; }
    ushort ImageOffsetStepX { get; }
    ushort ImageOffsetMinY { get; }
    ushort ImageOffsetMaxY { get; }
    ushort ImageOffsetStepY { get; }

    ushort BitsPerPixel { get; } // Note that this should be read-only in CameraProps for HS
    enImageFormat ImageFormat { get; } // Note that this should be read-only in CameraProps for HS

    // Note that this should be read-only in CameraProps for HS
    bool AutoSettings { get; set; }  // New with IRIS-S - turns it on for you
}

// A copy of UserSettings that has all info needed to properly record (framerate, fspeed, resolution, analoggain, binning)
public class UserRecProps
{
    // V2010 - These are extra props passed by the user, but only stored as a PROP.  DO NOT USE THESE internally!!
    // When you are creating this object properly, make sure to strip out compound prefixes from the string.
    // Call: UserRecProps uProps = new UserRecProps(...); uProps.UserDescription = util.StripPrefix(uProps.UserDescription);
    // Don't use this object until after you do this. THIS IS IMPORTANT!!!
    public double FocalLength;
    public double Distance;
    public enDistanceUnits DistanceUnits;
    public byte DistanceCalculated;
    public enAcquisitionType AcquisitionType;

    // V2013 - enShaftInspRes
    public enShaftInspRes ShaftInspectionResolution;
    public string UserDescription;

    // V2021 - add more data fields captured via metadata 
    public double LineFrequency;
    public enFrameOrientation FrameOrientationRequested;
    public double AssetSpeed;

    // THE SECTION BELOW THIS COMMENT IS FOR INTERNAL USE ONLY!!!
    public int Start;          // -1 = don't care, 0+ rec start to download from
    /// <summary>
    /// The value -1 means unspecified. Zero and above limit how many recorded frames are
    /// downloaded.
    /// </summary>
    public int NumFrames;      // -1 = don't care, 0+ number of rec frames to download
    public double TimerDelay;
    public int ThresholdLow;
    public int ThresholdHigh;
    public int ThresholdSetBy;


    // ======================== CINE File Properties =========================== //
    // The file legacy properties file: Cine apparently uses SecPerFrame to store the FrameRate
    public double SecPerFrame;
    public enTimeUnit FrameTimeUnit;

    // V1384 - Time in minutes for a Long Term Test
    public uint LtmDurationMin;
    // V1384b new version of CINE that tracks effective FPS
    public double LtmEffectiveFramerate;

    // LEGACY Constructor
    public UserRecProps(double focalLength, double distance, enDistanceUnits distanceUnits,
        byte distanceCalculated, enAcquisitionType acquisitionType, enShaftInspRes shaftInspRes,
        string userDesc, double lineFreq, enFrameOrientation frameOrientReq, double assetSpeed,
        int start = -1, int numFrames = -1)
    {
        FocalLength = focalLength;
        Distance = distance;
        DistanceUnits = distanceUnits;
        DistanceCalculated = distanceCalculated;
        AcquisitionType = acquisitionType;
        ShaftInspectionResolution = shaftInspRes;
        UserDescription = userDesc;
        LineFrequency = lineFreq;   // LC Cameras only
        FrameOrientationRequested = frameOrientReq;
        AssetSpeed = assetSpeed;
        Start = start;
        NumFrames = numFrames;

        TimerDelay = 0.0;
        ThresholdLow = 0x0;
        // The default threshold window runs from 0 to 0xFFF, which is 4095, the full range of a
        // 12-bit value.
        ThresholdHigh = 0xFFF;
        ThresholdSetBy = 0x0;
        SecPerFrame = 0.0;
        // An uninitialized time unit marks SecPerFrame as not yet filled in.
        FrameTimeUnit = enTimeUnit.enTU_Uninitialized;
        LtmDurationMin = 0;
        // Zero turns off all long-term-test rate and duration adjustments.
        LtmEffectiveFramerate = 0.0;    // ZERO indicates do NOT use LTM adjusted rates or durations!
    }

    // IRIS-S Constructor
    public UserRecProps(double focalLength, double distance, enDistanceUnits distanceUnits,
        byte distanceCalculated, enAcquisitionType acquisitionType,
        string userDesc, double lineFreq, enFrameOrientation frameOrientReq, double assetSpeed,
        int start = -1, int numFrames = -1)
    {
        FocalLength = focalLength;
        Distance = distance;
        DistanceUnits = distanceUnits;
        DistanceCalculated = distanceCalculated;
        AcquisitionType = acquisitionType;
        // Callers must strip compound prefixes from UserDescription after construction, because
        // neither constructor does it.
        UserDescription = userDesc;
        LineFrequency = lineFreq;
        FrameOrientationRequested = frameOrientReq;
        AssetSpeed = assetSpeed;
        Start = start;
        NumFrames = numFrames;

        TimerDelay = 0.0;
        ThresholdLow = 0x0;
        ThresholdHigh = 0xFFF;
        ThresholdSetBy = 0x0;
        SecPerFrame = 0.0;
        FrameTimeUnit = enTimeUnit.enTU_Uninitialized;
        // LtmEffectiveFramerate is not assigned here, so it keeps the default value 0.0, which
        // also disables the long-term-test adjustments.
        LtmDurationMin = 0;
    }

}
