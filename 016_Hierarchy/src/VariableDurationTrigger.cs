/*
 * Keeps trigger records in a SQLite table, one row per trigger under a monitoring device, where
 * each row pairs a start complex trigger and a stop complex trigger with a maximum duration. The
 * static creation method inserts a row and returns an instance built from the values it wrote. The
 * static loader reads a device's rows and resolves the camera, asset and both complex triggers
 * from their stored ids. Instances then write themselves back with Update, reload with Refresh,
 * delete their row, and set or clear their asset link. Each method that touches the database opens
 * its own connection, and database or parsing errors go to Trace instead of being thrown; the one
 * exception is the loader's argument check.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Linq;
using QUAVIREX.Common;

namespace Hierarchy
{
    /// <summary>
    /// Trigger item whose start and stop conditions come from two complex triggers on the same
    /// device, persisted in the VariableDurationTriggers table.
    /// </summary>
    public class VariableDurationTrigger : TriggerBase
    {
        /// <summary>
        /// Row key in VariableDurationTriggers, used by Delete, Update, Refresh and the asset
        /// methods to address this trigger's row.
        /// </summary>
        public int VariableDurationTriggerId { get; set; }
        public ComplexTrigger StartTrigger { get; set; } = null;
        public ComplexTrigger StopTrigger { get; set; } = null;
        public double MaximumDuration { get; set; } = 0.0;

        /// <summary>
        /// The base constructor is given the variable-duration item type and the duration detail,
        /// so callers only supply the row values.
        /// </summary>
        public VariableDurationTrigger(int id, string name, string description, bool enabled, Guid guid,
            IItem parent, Asset parentAsset, IItem camera, ComplexTrigger startTrigger, ComplexTrigger stopTrigger,
            double maximumDuration, int orderOnParent)
            : base(name, description, enItemType.Trigger_VariableDuration, enTriggerTypeDetail.Duration,
                enabled, true, guid, parent, parentAsset, camera, orderOnParent)
        {
            VariableDurationTriggerId = id;
            StartTrigger = startTrigger;
            StopTrigger = stopTrigger;
            MaximumDuration = maximumDuration;
        }


        #region Create new VariableDurationTrigger

        // create a new VariableDurationTrigger

        /// <summary>
        /// Create a new VariableDurationTrigger item in the Database
        /// NB: assumes all parameters are valid
        /// </summary>
        /// <param name="parent">Parent device of this variable duration trigger</param>
        /// <param name="name">This trigger's name</param>
        /// <param name="desc">Optional description of this trigger</param>
        /// <param name="enabled">Whether this trigger is enabled</param>
        /// <param name="startTrigger">Complex trigger to use to start the timer</param>
        /// <param name="stopTrigger">Complex trigger to use to stop the time</param>
        /// <param name="maximumDuration">Length of current timespan before it should be automatically stopping; 0.0 to disable</param>
        /// <returns>VariableDurationTrigger instance on success, NULL on failure</returns>
        public static VariableDurationTrigger CreateVariableDurationTrigger(IItem parent, IItem camera, string name, string desc, bool enabled, Guid id,
            ComplexTrigger startTrigger, ComplexTrigger stopTrigger, double maximumDuration)
        {
            // Both type checks come before any connection is opened, so a wrong parent or camera
            // type returns null without touching the database.
            var device = parent as MonitoringDevice;
            if (device == null) return null;
            if (!(camera is MonitoringCamera)) return null;
            VariableDurationTrigger trigger;
            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();

                    // The names of the device's existing triggers are gathered so the new name can
                    // be checked against them, and their count becomes the new row's order.
                    var triggerNames = new List<string>();
                    var parentId = FindParentID(conn, parent);
                    // The parent id is written into the SQL text directly, so only sibling rows of
                    // this device are read.
                    string cmd = "SELECT * FROM VariableDurationTriggers WHERE ParentDeviceID IS " + parentId.ToString();
                    using (var check = new SQLiteCommand(cmd, conn))
                    {
                        using (var reader = check.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                triggerNames.Add(string.Format("{0}", reader["Name"]));
                            }
                        }
                    }
                    // New triggers go after their siblings: with three existing rows the new
                    // trigger gets OrderOnParent 3, since existing orders are zero-based if they
                    // were set the same way.
                    var order = triggerNames.Count;

                    var cameraId = FindCameraID(conn, camera);
                    // The requested name, the starting value 0 and the sibling names are passed
                    // in, and the returned name is what gets stored and put on the instance.
                    var uniqueName = HierarchyBase.FindUniqueNameUnderParent(name, 0, triggerNames);
                    using (var insert = new SQLiteCommand(conn))
                    {
                        // ParentAssetID is not in the insert, so a new trigger starts with no
                        // asset link, which matches the null asset passed to the constructor
                        // below.
                        insert.CommandText =
                            "INSERT INTO VariableDurationTriggers(Name, Description, Enabled, Guid, ParentDeviceID, CameraID, StartTriggerID, StopTriggerID, MaximumDuration, OrderOnParent) VALUES (@Name, @Desc, @Enabled, @Guid, @Parent, @CameraId, @StartTriggerId, @StopTriggerId, @MaximumDuration, @Order)";
                        insert.Prepare();
                        insert.Parameters.AddWithValue("@Name", uniqueName);
                        insert.Parameters.AddWithValue("@Desc", desc);
                        // Enabled is stored as an integer, and ReadProperties and Refresh read
                        // back 1 as true.
                        insert.Parameters.AddWithValue("@Enabled", enabled ? 1 : 0);
                        // The Guid is written in the hyphenated "D" form, which new Guid(string)
                        // in ReadProperties can parse back.
                        insert.Parameters.AddWithValue("@Guid", String.Format("{0:D}", id));
                        insert.Parameters.AddWithValue("@Parent", parentId);
                        insert.Parameters.AddWithValue("@CameraId", cameraId);
                        // Both complex triggers must be non-null; a null one raises an exception
                        // here that the general handler below catches, and the method then returns
                        // null.
                        insert.Parameters.AddWithValue("@StartTriggerId", startTrigger.ComplexTriggerID);
                        insert.Parameters.AddWithValue("@StopTriggerId", stopTrigger.ComplexTriggerID);
                        insert.Parameters.AddWithValue("@MaximumDuration", maximumDuration);
                        insert.Parameters.AddWithValue("@Order", order);
                        insert.ExecuteNonQuery();
                        // The row id SQLite assigned to the insert becomes the trigger id, so the
                        // returned instance can update or delete the row it was created from.
                        trigger = new VariableDurationTrigger((int)conn.LastInsertRowId, uniqueName, desc,
                                enabled, id, device, null, camera, startTrigger, stopTrigger, maximumDuration, order);
                    }
                }
            }
            catch (SQLiteException ex)
            {
                // On a database failure the caller gets null, and the only other record of the
                // failure is the Trace output.
                trigger = null;
                Trace.WriteLine(string.Format("CreateComplexTrigger({0}) threw a SQLiteException {1} {2}", parent, ex.Message, ex.StackTrace));
            }
            catch (Exception ex)
            {
                trigger = null;
                Trace.WriteLine(string.Format("CreateComplexTrigger({0}) threw an exception {1} {2}", parent, ex.Message, ex.StackTrace));
            }

            // Holds either the new instance or null from one of the early checks or the catch
            // blocks.
            return trigger;
        }
        #endregion

        #region Properties


        /// <summary>
        /// Return a collection of VariableDurationTrigger for the specified device
        /// </summary>
        /// <param name="parent">Parent item to query</param>
        /// <returns>Collection of VariableDurationTriggers</returns>
        public static List<VariableDurationTrigger> GetVariableDurationTriggers(IItem parent)
        {
            // should have a valid device and not a valid camera.
            if (parent as MonitoringCamera != null)
            {
                // This check is made before the try block, so this argument exception reaches the
                // caller, unlike the database errors below.
                throw new ArgumentException("parent should be MonitoringDevice");
            }
            var complexTriggers = new List<VariableDurationTrigger>();
            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();
                    using (var select = new SQLiteCommand(
                        $"SELECT * FROM VariableDurationTriggers WHERE ParentDeviceID = {(parent as MonitoringDevice)?.TableId}", conn))
                    {
                        using (var reader = select.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // The reader is passed on to the helper so that column parsing for
                                // loaded rows lives in one place.
                                ReadProperties(parent, reader,
                                    out var cam, out var id, out var name, out var desc, out var enabled, out var guid,
                                    out var startTriggerId, out var stopTriggerId, out var maximumDuration,
                                    out var orderOnParent);
                                Asset asset = null;
                                // A NULL ParentAssetID formats as an empty string, which gives -1
                                // and skips the asset lookup; a stored value such as 7 loads
                                // Asset.FindFromTableId(7, database).
                                int ptid = !string.IsNullOrEmpty($"{reader["ParentAssetID"]}")
                                    ? int.Parse($"{reader["ParentAssetID"]}")
                                    : -1;
                                if (ptid >= 0)
                                {
                                    asset = Asset.FindFromTableId(ptid, parent.DatabaseID);
                                }
                                // The device's complex triggers are fetched again for each row and
                                // searched by id for this row's start and stop triggers.
                                var deviceComplexTriggers = ComplexTrigger.GetComplexTriggers(parent, true);
                                var startTrigger =
                                    deviceComplexTriggers.FirstOrDefault(p => p.ComplexTriggerID == startTriggerId);
                                var stopTrigger =
                                    deviceComplexTriggers.FirstOrDefault(p => p.ComplexTriggerID == stopTriggerId);

                                // A row whose start or stop trigger id matches none of the
                                // device's complex triggers is logged and left out of the result,
                                // so the list can be shorter than the table.
                                if (startTrigger == null || stopTrigger == null)
                                {
                                    Trace.WriteLine(
                                        $"GetVariableDurationTriggers({parent}) start and stop complex trigger must be present");
                                    continue;
                                }
                                var trigger =
                                    new VariableDurationTrigger(id, name, desc, enabled, guid, parent as MonitoringDevice,
                                        asset, cam, startTrigger, stopTrigger, maximumDuration, orderOnParent);
                                complexTriggers.Add(trigger);
                            }
                        }
                    }
                }
            }
            catch (SQLiteException ex)
            {
                // After an error the list still holds the triggers added before the failing row,
                // so the caller may get a partial result rather than an empty one.
                Trace.WriteLine(
                    $"GetVariableDurationTriggers({parent}) threw a SQLiteException {ex.Message} {ex.StackTrace}");
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"GetVariableDurationTriggers({parent}) threw an exception {ex.Message} {ex.StackTrace}");
            }

            return complexTriggers;
        }

        /// <summary>
        /// Parses one row into values; any int.Parse or Guid failure throws to the caller's catch
        /// blocks.
        /// </summary>
        private static void ReadProperties(IItem parent, SQLiteDataReader reader, out MonitoringCamera camera, out int id, out string name,
            out string desc, out bool enabled, out Guid guid, out int startTriggerId, out int stopTriggerId,
            out double maximumDuration, out int orderOnParent)
        {
            // The camera is looked up among the device's own cameras by the stored CameraID; it is
            // null if the parent is not a device or no camera has that TableId.
            camera = (parent as MonitoringDevice)?.GetCameras()
                .Find(x => x.TableId == int.Parse(reader["CameraID"].ToString()));
            id = int.Parse(reader["VariableDurationTriggerID"].ToString());
            name = reader["Name"].ToString();
            desc = reader["Description"].ToString();
            // Any stored value other than 1, such as 0 or 2, reads as disabled.
            enabled = int.Parse(reader["Enabled"].ToString()) == 1;
            guid = new Guid(reader["Guid"].ToString());
            startTriggerId = int.Parse(reader["StartTriggerID"].ToString());
            stopTriggerId = int.Parse(reader["StopTriggerID"].ToString());
            maximumDuration = Convert.ToDouble(reader["MaximumDuration"]);
            orderOnParent = int.Parse(reader["OrderOnParent"].ToString());
        }
        #endregion


        #region Support Methods (required)

        /// <summary>
        /// Removes only this trigger's row, matched by its id; the complex triggers it refers to
        /// stay in place.
        /// </summary>
        public override void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
        {
            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
                {
                    conn.Open();
                    using (var cmd = new SQLiteCommand(conn))
                    {
                        // The parameter is added after Prepare, and ExecuteNonQuery binds it when
                        // the command runs.
                        cmd.CommandText = "DELETE FROM VariableDurationTriggers WHERE VariableDurationTriggerID = @Id";
                        cmd.Prepare();
                        cmd.Parameters.AddWithValue("@Id", VariableDurationTriggerId);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (SQLiteException ex)
            {
                // Failures are only logged, so the caller cannot tell whether the row was removed.
                Trace.WriteLine(string.Format("Delete({0}) threw a SQLiteException {1} {2}", VariableDurationTriggerId, ex.Message, ex.StackTrace));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Delete({0}) threw an exception {1} {2}", VariableDurationTriggerId, ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Writes every editable field back to this trigger's row; the Guid and the parent device
        /// are not changed.
        /// </summary>
        public override void Update()
        {
            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
                {
                    conn.Open();
                    using (var cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText =
                            "UPDATE VariableDurationTriggers SET Name = @Name, Description = @Desc, Enabled = @Enabled, CameraID = @CameraId, ParentAssetID = @AssetID, StartTriggerID = @StartTriggerId, StopTriggerID = @StopTriggerId, MaximumDuration = @MaximumDuration, OrderOnParent = @Order WHERE VariableDurationTriggerID = @Id";
                        cmd.Prepare();
                        cmd.Parameters.AddWithValue("@Name", Name);
                        cmd.Parameters.AddWithValue("@Desc", Description);
                        cmd.Parameters.AddWithValue("@Enabled", Enabled);
                        // A camera that is not a MonitoringCamera is stored as -1 instead of a
                        // real camera id.
                        cmd.Parameters.AddWithValue("@CameraId", Camera is MonitoringCamera cam ? FindCameraID(conn, cam) : -1);
                        // Without a parent asset the column is set to NULL, which the loaders read
                        // as no asset.
                        if (ParentAsset != null)
                        {
                            cmd.Parameters.AddWithValue("@AssetID", ParentAsset.TableId);
                        }
                        else
                        {
                            cmd.Parameters.AddWithValue("@AssetID", DBNull.Value);
                        }
                        // StartTrigger and StopTrigger must be set here; Refresh can leave them
                        // null, and then this line throws and the update is only logged.
                        cmd.Parameters.AddWithValue("@StartTriggerId", StartTrigger.ComplexTriggerID);
                        cmd.Parameters.AddWithValue("@StopTriggerId", StopTrigger.ComplexTriggerID);
                        cmd.Parameters.AddWithValue("@MaximumDuration", MaximumDuration);
                        cmd.Parameters.AddWithValue("@Order", OrderOnParent);
                        cmd.Parameters.AddWithValue("@Id", VariableDurationTriggerId);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (SQLiteException ex)
            {
                Trace.WriteLine(string.Format("Update({0}) threw a SQLiteException {1} {2}", VariableDurationTriggerId, ex.Message, ex.StackTrace));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Update({0}) threw an exception {1} {2}", VariableDurationTriggerId, ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// A variable duration trigger is built from its own device's start and stop triggers, so it
        /// is not pasted elsewhere; nothing changes.
        /// </summary>
        public override IItem Paste(IItem destination, enCutCopyType type)
        {
            // Returning null signals that no pasted item was created.
            return null;
        }

        /// <summary>
        /// Reloads this instance's editable fields from its row; Camera, Guid and OrderOnParent are
        /// left as they are.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
                {
                    conn.Open();
                    using (var cmd = new SQLiteCommand(string.Format("SELECT * FROM VariableDurationTriggers WHERE VariableDurationTriggerID = {0}", VariableDurationTriggerId), conn))
                    {
                        using (var reader = cmd.ExecuteReader())
                        {
                            // If the row no longer exists, HasRows is false and every field keeps
                            // its current value.
                            reader.Read();
                            if (reader.HasRows)
                            {
                                Name = reader["Name"].ToString();
                                Description = reader["Description"].ToString();
                                Enabled = int.Parse(reader["Enabled"].ToString()) == 1;
                                MaximumDuration = Convert.ToDouble(reader["MaximumDuration"]);
                                var startTriggerId = int.Parse(reader["StartTriggerID"].ToString());
                                var stopTriggerId = int.Parse(reader["StopTriggerID"].ToString());
                                // The parent's complex triggers are searched by the stored ids; if
                                // an id matches none, that trigger becomes null instead of keeping
                                // its old value.
                                var complexTriggers = ComplexTrigger.GetComplexTriggers(Parent, true);
                                StartTrigger = complexTriggers.FirstOrDefault(p => p.ComplexTriggerID == startTriggerId);
                                StopTrigger = complexTriggers.FirstOrDefault(p => p.ComplexTriggerID == stopTriggerId);
                                int ptid = !string.IsNullOrEmpty($"{reader["ParentAssetID"]}")
                                    ? int.Parse($"{reader["ParentAssetID"]}")
                                    : -1;
                                // A NULL ParentAssetID leaves the current _parentAsset in place
                                // rather than clearing it; only a stored id replaces it.
                                if (ptid >= 0)
                                {
                                    _parentAsset = Asset.FindFromTableId(ptid, DatabaseID);
                                }
                            }
                        }
                    }
                }
            }
            catch (SQLiteException ex)
            {
                Trace.WriteLine(string.Format("Refresh({0}) threw a SQLiteException {1} {2}", VariableDurationTriggerId, ex.Message, ex.StackTrace));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Refresh({0}) threw an exception {1} {2}", VariableDurationTriggerId, ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Links this trigger to an asset both in memory and in its row.
        /// </summary>
        public override void AssociateWithAsset(Asset asset)
        {
            // A null asset is ignored; RemoveAssociation is the way to clear the link.
            if (asset == null) return;
            try
            {
                // The field is set before the write and reset to null in both catch blocks, so
                // after a failure the trigger has no asset in memory, even if it had one before.
                _parentAsset = asset;
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
                {
                    conn.Open();
                    using (var cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText = "UPDATE VariableDurationTriggers SET ParentAssetID = @AssetID WHERE VariableDurationTriggerID = @Id";
                        cmd.Prepare();
                        cmd.Parameters.AddWithValue("@AssetID", _parentAsset.TableId);
                        cmd.Parameters.AddWithValue("@Id", VariableDurationTriggerId);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (SQLiteException ex)
            {
                _parentAsset = null;
                Trace.WriteLine(string.Format("AssociateWithAsset({0}) threw a SQLiteException {1} {2}", VariableDurationTriggerId, ex.Message, ex.StackTrace));
            }
            catch (Exception ex)
            {
                _parentAsset = null;
                Trace.WriteLine(string.Format("AssociateWithAsset({0}) threw an exception {1} {2}", VariableDurationTriggerId, ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Clears the asset link in the row first and in memory only after that write succeeds.
        /// </summary>
        public override void RemoveAssociation()
        {
            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
                {
                    conn.Open();
                    using (var cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText = "UPDATE VariableDurationTriggers SET ParentAssetID = @AssetID WHERE VariableDurationTriggerID = @Id";
                        cmd.Prepare();
                        cmd.Parameters.AddWithValue("@AssetID", DBNull.Value);
                        cmd.Parameters.AddWithValue("@Id", VariableDurationTriggerId);
                        cmd.ExecuteNonQuery();
                        // This runs only after ExecuteNonQuery returns, so a failed write keeps
                        // the in-memory asset.
                        _parentAsset = null;
                    }
                }
            }
            catch (SQLiteException ex)
            {
                Trace.WriteLine(string.Format("RemoveAssociation({0}) threw a SQLiteException {1} {2}", VariableDurationTriggerId, ex.Message, ex.StackTrace));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("RemoveAssociation({0}) threw an exception {1} {2}", VariableDurationTriggerId, ex.Message, ex.StackTrace));
            }
        }
        #endregion
    }
}
