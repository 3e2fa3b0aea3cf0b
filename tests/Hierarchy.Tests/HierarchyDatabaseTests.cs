using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using QUAVIREX.Common;
using QUAVIREX.Common.ComplexTriggers;
using Xunit;

namespace Hierarchy.Tests
{
    /// <summary>
    /// Each test works on its own temporary database, opened through the export connection.
    /// </summary>
    public class HierarchyDatabaseTests : IDisposable
    {
        private static readonly Version Current = new Version(3, 9, 1, 0);
        private readonly int _db = HierarchyAccess.EXPORT_DB_KEY;
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "hierarchy_tests_" + Guid.NewGuid().ToString("N"));
        private readonly string _file;

        public HierarchyDatabaseTests()
        {
            _file = Path.Combine(_dir, "hierarchy.db");
            HierarchyAccess.SetupDefaultDBConnectionString();
            HierarchyAccess.AddExportConnectionString(_file);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private bool Create(Version version)
        {
            return HierarchyAccess.CreateDatabase(new BackgroundWorker { WorkerReportsProgress = true }, _db, version);
        }

        private long Scalar(string sql)
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + _file))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    return Convert.ToInt64(cmd.ExecuteScalar());
                }
            }
        }

        [Fact]
        public void NewDatabase_AndAnOlderOneIsMigrated()
        {
            Assert.True(Create(new Version(3, 8, 0, 0)));
            Assert.NotNull(Root.GetRoot(_db));

            // Take the database back to what 3.8 had: no variable duration triggers, no modal containers.
            Scalar("DROP TABLE VariableDurationTriggers; DROP TABLE ModalContainers");

            Assert.True(HierarchyAccess.UpdateDatabase(new BackgroundWorker { WorkerReportsProgress = true }, _db, Current));
            Assert.Equal("3.9.1.0", HierarchyAccess.GetDBVersion(_db));
            Assert.Equal(2, Scalar("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name IN ('VariableDurationTriggers', 'ModalContainers')"));
        }

        [Fact]
        public void TreeItems_AddRenameMoveCopyDelete_AndListBack()
        {
            Assert.True(Create(Current));
            Folder root = Root.GetRoot(_db);

            Folder plant = Folder.CreateFolder(root, "Plant", "");
            Folder store = Folder.CreateFolder(root, "Plant", "");
            Assert.Equal("Plant (2)", store.Name);
            Asset pump = Asset.CreateAsset(plant, "Pump", "");
            Job survey = Job.CreateJob(pump, "Survey", "");
            Job repeat = Job.CreateJob(pump, "Repeat", "");
            Recording run = survey.AddRecording(Path.Combine(_dir, "run.quavirex"), enRecordingSource.Unknown);

            store.Name = "Store";
            store.Update();
            run.Name = "First run";
            run.Update();
            run.Paste(repeat, enCutCopyType.Cut);
            plant.GetChildren();   // the tree has listed the folder before one of its assets is cut
            pump.Paste(store, enCutCopyType.Cut);
            store.Refresh();       // and shows the destination again after the paste
            store.Paste(plant, enCutCopyType.Copy);
            survey.Delete(enRemoveType.LinksOnly, null);

            Folder[] folders = Root.GetRoot(_db).GetChildren().OfType<Folder>().Where(f => f.Type == enItemType.Folder).ToArray();
            Assert.Equal(new[] { "Plant", "Store" }, folders.Select(f => f.Name));

            Asset movedPump = folders[1].GetChildren().OfType<Asset>().Single();
            Assert.Equal(new[] { "Repeat" }, movedPump.GetChildren().OfType<Job>().Select(j => j.Name));
            Recording movedRun = movedPump.GetChildren().OfType<Job>().Single().GetChildren().OfType<Recording>().Single();
            Assert.Equal("First run", movedRun.Name);

            Folder copied = folders[0].GetChildren().OfType<Folder>().Single();
            Assert.Equal("Store", copied.Name);
            Assert.Equal("Pump", copied.GetChildren().OfType<Asset>().Single().Name);
        }

        [Fact]
        public void MonitoringDevices_AndSensors_AreStoredAndReadBack()
        {
            Assert.True(Create(Current));
            Folder devices = DeviceRoot.GetRoot(_db);

            MonitoringDevice device = MonitoringDevice.CreateMonitoringDevice(devices, "Line 1", "", "http://localhost:8080", "host", HardwareType.Edge);
            MonitoringCamera camera = MonitoringCamera.CreateCamera(device, "Camera", "", Guid.NewGuid(), "1234", "IrisM", enFrameOrientation.Standard, 0, enDistanceUnits.ft, 0, AcquisitionType.Standard);
            SpotSensor spot = SpotSensor.CreateSpotSensor(camera, "Spot", "", Guid.NewGuid(), "S1", Guid.Empty, new byte[] { 1, 2, 3 }, "");
            spot.ROIImage = new Bitmap(8, 6);
            spot.Update();
            MonitoringLight light = MonitoringLight.CreateLight("Light", "", Guid.NewGuid(), "localhost", 1, true, LightingMode.Manual, 10, 20, 30, 5, LightManufacturer.Aputure, device, camera, Guid.Empty);
            Trigger trigger = Trigger.CreateTrigger(device, camera, spot, "Hot spot", "", true, false, Guid.NewGuid(), Guid.Empty, default(enSimpleTriggerMathOperator), 40.0, new byte[] { 9 });

            MonitoringDevice readDevice = MonitoringDevice.GetMonitoringDevices(devices).Single();
            MonitoringCamera readCamera = MonitoringCamera.GetCameras(readDevice).Single();
            Assert.Equal("1234", readCamera.SerialNumber);
            SpotSensor readSpot = SpotSensor.GetSpotSensors(readCamera).Single();
            Assert.Equal(new Size(8, 6), readSpot.ROIImage.Size);
            Assert.Equal(new byte[] { 1, 2, 3 }, readSpot.ReferenceSensor);

            MonitoringLight readLight = MonitoringLight.GetLights(readDevice).Single();
            light.Intensity = 77;
            light.Update();
            readLight.Refresh();
            Assert.Equal(77, readLight.Intensity);

            Trigger copy = (Trigger)trigger.Paste(readDevice, enCutCopyType.Copy);
            Assert.Equal(new[] { "Hot spot", "Hot spot (2)" }, Trigger.GetSpotTriggers(readDevice).Select(t => t.Name));
            Assert.Equal(40.0, copy.TriggerLevel);
        }

        [Fact]
        public void EdgeSensor_WithoutAReferenceArray_IsListedUnderItsCamera()
        {
            Assert.True(Create(Current));
            MonitoringDevice device = MonitoringDevice.CreateMonitoringDevice(DeviceRoot.GetRoot(_db), "Line 1", "", "http://localhost:8080", "host", HardwareType.Edge);
            MonitoringCamera camera = MonitoringCamera.CreateCamera(device, "Camera", "", Guid.NewGuid(), "1234", "IrisM", enFrameOrientation.Standard, 0, enDistanceUnits.ft, 0, AcquisitionType.Standard);
            EdgeSensor.CreateEdgeSensor(camera, "Edge", "", Guid.NewGuid(), "E1", Guid.Empty, null, "");

            EdgeSensor read = EdgeSensor.GetEdgeSensors(camera).Single();
            Assert.Equal("Edge", read.Name);
            Assert.Null(read.ReferenceSensor);
        }

        [Fact]
        public void VariableDurationTrigger_WithAFractionalMaximumDuration_IsReadBack()
        {
            Assert.True(Create(Current));
            MonitoringDevice device = MonitoringDevice.CreateMonitoringDevice(DeviceRoot.GetRoot(_db), "Line 1", "", "http://localhost:8080", "host", HardwareType.Edge);
            MonitoringCamera camera = MonitoringCamera.CreateCamera(device, "Camera", "", Guid.NewGuid(), "1234", "IrisM", enFrameOrientation.Standard, 0, enDistanceUnits.ft, 0, AcquisitionType.Standard);
            ComplexTrigger start = ComplexTrigger.CreateComplexTrigger(device, camera, "Start", "", true, Guid.NewGuid(), new byte[] { 1 }, new byte[] { 2 }, true);
            ComplexTrigger stop = ComplexTrigger.CreateComplexTrigger(device, camera, "Stop", "", true, Guid.NewGuid(), new byte[] { 3 }, new byte[] { 4 }, true);
            VariableDurationTrigger.CreateVariableDurationTrigger(device, camera, "Run", "", true, Guid.NewGuid(), start, stop, 2.5);

            VariableDurationTrigger read = VariableDurationTrigger.GetVariableDurationTriggers(device).Single();
            Assert.Equal("Run", read.Name);
            Assert.Equal(2.5, read.MaximumDuration);
        }

        [Fact]
        public void Triggers_SavedAfterTheirAssetIsDeleted_ReportTheFailedWrite()
        {
            Assert.True(Create(Current));
            Asset pump = Asset.CreateAsset(Root.GetRoot(_db), "Pump", "");
            MonitoringDevice device = MonitoringDevice.CreateMonitoringDevice(DeviceRoot.GetRoot(_db), "Line 1", "", "http://localhost:8080", "host", HardwareType.Edge);
            MonitoringCamera camera = MonitoringCamera.CreateCamera(device, "Camera", "", Guid.NewGuid(), "1234", "IrisM", enFrameOrientation.Standard, 0, enDistanceUnits.ft, 0, AcquisitionType.Standard);
            SpotSensor spot = SpotSensor.CreateSpotSensor(camera, "Spot", "", Guid.NewGuid(), "S1", Guid.Empty, new byte[] { 1 }, "");
            Trigger trigger = Trigger.CreateTrigger(device, camera, spot, "Hot spot", "", true, false, Guid.NewGuid(), Guid.Empty, default(enSimpleTriggerMathOperator), 40.0, new byte[] { 9 });
            ComplexTrigger complex = ComplexTrigger.CreateComplexTrigger(device, camera, "Start", "", true, Guid.NewGuid(), new byte[] { 1 }, new byte[] { 2 }, false);
            trigger.AssociateWithAsset(pump);
            complex.AssociateWithAsset(pump);

            // The open trigger editors still hold the asset when it is deleted elsewhere.
            pump.Delete(enRemoveType.LinksOnly, null);
            trigger.Name = "Renamed";
            complex.Name = "Renamed";

            Assert.Throws<SQLiteException>(() => trigger.Update());
            Assert.Throws<SQLiteException>(() => complex.Update());
        }

        [Fact]
        public void MonitoringDevice_CutOntoTheDeviceRoot_LeavesAssetsAlone()
        {
            Assert.True(Create(Current));
            Folder plant = Folder.CreateFolder(Root.GetRoot(_db), "Plant", "");
            // The first asset and the first device share row id 1.
            Asset.CreateAsset(plant, "Pump", "");
            Folder devices = DeviceRoot.GetRoot(_db);
            MonitoringDevice device = MonitoringDevice.CreateMonitoringDevice(devices, "Line 1", "", "http://localhost:8080", "host", HardwareType.Edge);
            devices.GetChildren();   // the tree has listed the devices before one is cut

            device.Paste(devices, enCutCopyType.Cut);

            Assert.Equal("Pump", Asset.GetAssets(plant).Single().Name);
            Assert.Equal("Line 1", MonitoringDevice.GetMonitoringDevices(devices).Single().Name);
        }

        [Fact]
        public void MonitoringCamera_CutOntoAnotherAsset_MovesThere()
        {
            Assert.True(Create(Current));
            Asset pump = Asset.CreateAsset(Root.GetRoot(_db), "Pump", "");
            Asset fan = Asset.CreateAsset(Root.GetRoot(_db), "Fan", "");
            MonitoringDevice device = MonitoringDevice.CreateMonitoringDevice(DeviceRoot.GetRoot(_db), "Line 1", "", "http://localhost:8080", "host", HardwareType.Edge);
            MonitoringCamera camera = MonitoringCamera.CreateCamera(device, "Camera", "", Guid.NewGuid(), "1234", "IrisM", enFrameOrientation.Standard, 0, enDistanceUnits.ft, 0, AcquisitionType.Standard);
            camera.AssociateWithAsset(pump);
            pump.GetChildren();

            camera.Paste(fan, enCutCopyType.Cut);
            camera.Update();

            Assert.Empty(MonitoringCamera.GetCameras(pump));
            Assert.Equal("Camera", MonitoringCamera.GetCameras(fan).Single().Name);
        }

        [Fact]
        public void MonitoringCamera_CopiesNoLongerUsed_AreCollected_WhileARenameReachesTheOneKept()
        {
            Assert.True(Create(Current));
            MonitoringDevice device = MonitoringDevice.CreateMonitoringDevice(DeviceRoot.GetRoot(_db), "Line 1", "", "http://localhost:8080", "host", HardwareType.Edge);
            MonitoringCamera camera = MonitoringCamera.CreateCamera(device, "Camera", "", Guid.NewGuid(), "1234", "IrisM", enFrameOrientation.Standard, 0, enDistanceUnits.ft, 0, AcquisitionType.Standard);
            MonitoringCamera kept = MonitoringCamera.GetCameras(device).Single();
            WeakReference[] dropped = LookUpCameras(device, 20);

            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            camera.Name = "Renamed";

            Assert.Equal("Renamed", kept.Name);
            Assert.Equal(0, dropped.Count(copy => copy.IsAlive));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakReference[] LookUpCameras(MonitoringDevice device, int times)
        {
            return Enumerable.Range(0, times).Select(i => new WeakReference(MonitoringCamera.GetCameras(device).Single())).ToArray();
        }

        [Fact]
        public void ModalFile_CutOntoAnotherModalProject_MovesThere()
        {
            Assert.True(Create(Current));
            // A project whose file is missing is dropped from the database as it is read.
            File.WriteAllText(Path.Combine(_dir, "first.qmp"), "");
            File.WriteAllText(Path.Combine(_dir, "second.qmp"), "");
            ModalProject first = ModalProject.AddModalProject(Root.GetRoot(_db), Path.Combine(_dir, "first.qmp"), Guid.NewGuid());
            ModalProject second = ModalProject.AddModalProject(Root.GetRoot(_db), Path.Combine(_dir, "second.qmp"), Guid.NewGuid());
            FileLink file = first.AddModalFile(Path.Combine(_dir, "notes.txt"), Guid.NewGuid());

            file.Paste(second, enCutCopyType.Cut);

            Assert.Empty(first.GetModalFiles());
            Assert.Equal(file.Id, Assert.Single(second.GetModalFiles()).Id);
        }

        [Fact]
        public void NewerDatabase_IsRefused()
        {
            Assert.True(Create(new Version(9, 0, 0, 0)));

            // An existing file is not created over, and a database from a newer program is not imported.
            Assert.False(Create(Current));
            HierarchyAccess.AddImportConnectionString(_file);
            Assert.Equal(enDatabaseState.NewerVersion, HierarchyAccess.IsImportDatabaseCurrent(Current));
        }
    }
}
