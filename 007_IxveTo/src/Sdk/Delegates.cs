/*
 * Delegate signatures for SDK callbacks: received frames, recording and transfer progress,
 * single-value changes, errors, register notifications and autosave storage status. ImageData and
 * AutosaveStorageStatus come from the IxveTo.grpc namespace.
 */
using IxveTo.grpc;

namespace IxveTo.Sdk;

public delegate void OnFrameReceivedDelegate(ImageData imageData);

public delegate void OnRecordingProgressDelegate(int currentFrame, int totalFrames, int triggerFrame);

public delegate void OnIntProgressDelegate(int current, int total);

/// <summary>
/// This has the same shape as OnIntProgressDelegate, but with long counts for totals that can
/// exceed int range.
/// </summary>
public delegate void OnLongProgressDelegate(long current, long total);

public delegate void OnEventDelegate();

public delegate void OnSingleFloatChangeDelegate(float newFloat);

public delegate void OnBoolChangeDelegate(bool newBool);

public delegate void OnSetMinMaxFloatChangeDelegate(float newFloat, float newMinFloat, float newMaxFloat);

public delegate void OnErrorDelegate(string errorMessage);

public delegate void OnSingleIntDelegate(int value);

public delegate void OnGeneralNotificationDelegate(uint register, string message);

public delegate void OnAutosaveStorageStatusDelegate(AutosaveStorageStatus status);
