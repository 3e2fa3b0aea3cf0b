/*
 * Declares the callback signatures for reporting changes to recordings, movie projects, cameras
 * and triggers, for evaluating camera and sensor state, confirming deletes and reporting database
 * preparation progress.
 */
using QUAVIREX.Common;
using System.ComponentModel;

namespace Hierarchy
{
    public delegate void RecordingChangedDelegate(Recording rec);
    public delegate void RecordingChangedDelegate_Guid(System.Guid context);
    /// <summary>
    /// IItem.Delete receives this callback; inUse defaults to false.
    /// </summary>
    public delegate bool DeleteConfirmationDelegate(IItem item, bool inUse = false);
    public delegate void MovieProjectChangedDelegate(MovieProject mp);
    public delegate void DatabasePrepareProgressDelegate(int percentComplete, BackgroundWorker worker);

    public delegate void MonitoringCameraChangedHandler(MonitoringCamera camera, bool updateConnectedMonitoringState);
    public delegate void TriggerChangedHandler(Trigger trigger);
    public delegate void EvaluateCameraStateDelegate(MonitoringCamera camera);
    public delegate void EvaluateSensorStateDelegate(ExternalSensor sensor);
}
