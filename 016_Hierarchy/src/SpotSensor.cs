/*
 * Loads, creates and saves spot-type sensors kept as Sensors table rows under a monitoring camera.
 * The static readers select spot rows, map each one through ReadSensorProperties and build a
 * SpotSensor bound to its camera, looking up the X and Y data-storage locations by Guid.
 * GetUnassignedSensors also drops sensors already referenced by a spot trigger of the camera's
 * monitoring device. CreateSpotSensor inserts a row and returns the sensor with the new row id.
 * The instance methods write association and ROI image changes back, and Update stores the image
 * as base64 after the base save.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using QUAVIREX_Common = QUAVIREX.Common;

namespace Hierarchy
{
  /// <summary>
  /// Unlike EdgeSensor, this class has no finalizer, so it never disposes the ROI bitmap. Its
  /// display name is also not taken from a trigger.
  /// </summary>
  public class SpotSensor : SensorBase
  {
    #region Constructors

    /// <summary>
    /// Manual constructor.
    /// </summary>
    /// <param name="name">A qualified Itemd in the HIERARCHY.Item.</param>
    /// <param name="description">A qualified Itemd in the HIERARCHY.Item.</param>
    /// <param name="id">A qualified Itemd in the HIERARCHY.Item.</param>
    /// <param name="parent">A qualified HIERARCHY.Item.</param>
    public SpotSensor(string name, string description, int id, Guid guid,
      IItem parent, int orderOnParent, string serialNumber, Bitmap roiImage) : base(name, description, id, guid, parent, orderOnParent, QUAVIREX_Common.enSensorType.Spot)
    {
      _type = enItemType.SpotSensor;

      SerialNumber = serialNumber;
     
      // The parent is the camera.
      MonitoringCamera monCam = parent as MonitoringCamera;
      // Unlike EdgeSensor, a null or non-camera parent throws NullReferenceException here.
      // GetAllSpotSensors skips rows whose camera id is not found.
      SensorConnected = monCam.CameraConnected;
      SensorMonitoring = monCam.CameraMonitoring;

      // Stored by reference. ReadSensorProperties supplies a fresh copy, and CreateSpotSensor
      // passes null.
      ROIImage = roiImage;
    }

    #endregion Constructors

    #region Overrides

    public override int ImageIndex
    {
      get
      {
        // Parent is used without a check, so a parent that is not a MonitoringCamera throws
        // NullReferenceException. Each branch that can be reached returns 59.
        MonitoringCamera monCam = Parent as MonitoringCamera;
        if (monCam.CameraConnected)
        {
          if (monCam.CameraMonitoring)
          {
            return 59;
          }
          else
          {
            return 59;
          }
        }
        else
        {
          return 59;
        }
      }
    }

    #endregion Overrides

    #region Public Properties

    public Bitmap ROIImage { get; set; }

    #endregion Public Properties

    #region Public Methods

    /// <summary>
    /// Find parent id for sensor.
    /// </summary>
    /// <param name="conn">database connection.</param>
    /// <param name="destination">Target sensor.</param>
    /// <returns>The parent id.</returns>
    public static int FindParentID(SQLiteConnection conn, IItem destination)
    {
      // Stays -1 when no MonitoringCameras row has a Guid equal to destination.Id.
      // CreateSpotSensor writes that value as ParentID as it is.
      int parentID = -1;
      string commandText = "SELECT * FROM MonitoringCameras WHERE Guid = '" + destination.Id + "'";
      using (SQLiteCommand command = new SQLiteCommand(commandText, conn))
      {
        using (SQLiteDataReader reader = command.ExecuteReader())
        {
          // Only the first matching row is read. HasRows guards the column read when nothing
          // matched.
          reader.Read();
          if (reader.HasRows)
          {
            parentID = int.Parse(reader["CameraID"].ToString());
          }
        }
      }
      return parentID;
    }

    /// <summary>
    /// Get list of spot sensors.
    /// </summary>
    /// <param name="parent">MonitoringCamera that is parent of spot sensors.</param>
    /// <returns>List of spot sensors.</returns>
    public static List<SpotSensor> GetSpotSensors(IItem parent)
    {
      List<SpotSensor> spotSensors = new List<SpotSensor>();
      MonitoringCamera monCam = null;

      if (parent is MonitoringCamera)
      {
        monCam = parent as MonitoringCamera;
      }

      // A null parent or one that is not a camera returns an empty list with no database access.
      if (monCam == null)
      {
        return spotSensors;
      }

      try
      {
        using (SQLiteConnection databaseConnection = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
        {
          databaseConnection.Open();
          int sensorType = (int)QUAVIREX_Common.enSensorType.Spot;
          // Reads only this camera's spot rows, keyed by TableId and sorted by OrderOnParent.
          string commandText2 = string.Format("SELECT * FROM Sensors WHERE ParentID = {0} AND SensorType = {1} ORDER BY OrderOnParent", monCam.TableId, sensorType);
          using (SQLiteCommand command = new SQLiteCommand(commandText2, databaseConnection))
          {
            using (SQLiteDataReader dataReader = command.ExecuteReader())
            {
              while (dataReader.Read())
              {
                // FormatException from a malformed row, or ArgumentException from an undecodable
                // ROI image, is not caught here and leaves the method.
                SpotSensorProperties props = ReadSensorProperties(dataReader);
                SpotSensor sensor = new SpotSensor(props.Name, props.Desc, props.SensorID, props.Guid, parent, props.OrderOnParent, props.SerialNumber, props.ROIImage);
                sensor.ReferenceSensorID = props.ReferenceSensorID;
                sensor.ReferenceSensor = props.ReferenceSensor;
                sensor.Measurements = props.Measurements;
                sensor.MeasurementLocationForDataStorageX = MeasurementLocation.FindFromId(props.DataStorageX, parent.DatabaseID);
                sensor.MeasurementLocationForDataStorageY = MeasurementLocation.FindFromId(props.DataStorageY, parent.DatabaseID);
                spotSensors.Add(sensor);
              }
            }
          }
        }
      }
      catch (SQLiteException)
      {
      }
      // After an SQLiteException the sensors already read are returned, so the list may be
      // partial.
      return spotSensors;
    }

    public static List<SpotSensor> GetAllSpotSensors(int databaseId)
    {
      List<SpotSensor> spotSensors = new List<SpotSensor>();
      try
      {
        using (SQLiteConnection databaseConnection = new SQLiteConnection(HierarchyAccess.GetConnectionString(databaseId), true))
        {
          databaseConnection.Open();
          int sensorType = (int)QUAVIREX_Common.enSensorType.Spot;
          // Reads every spot row in the database, across cameras. OrderOnParent is sorted
          // globally, so sensors of different cameras interleave.
          string commandText2 = string.Format("SELECT * FROM Sensors WHERE SensorType = {0} ORDER BY OrderOnParent", sensorType);
          using (SQLiteCommand command = new SQLiteCommand(commandText2, databaseConnection))
          {
            using (SQLiteDataReader dataReader = command.ExecuteReader())
            {
              while (dataReader.Read())
              {
                SpotSensorProperties props = ReadSensorProperties(dataReader);
                // A missing camera gives null here, and such a row is skipped.
                MonitoringCamera monCam = MonitoringCamera.FindFromCameraId(props.ParentID, databaseId);
                if (monCam == null)
                {
                  continue;
                }
                // Each sensor is bound to the camera found from its ParentID. The constructor
                // needs that camera to be non-null, which the check above ensures.
                SpotSensor sensor = new SpotSensor(props.Name, props.Desc, props.SensorID, props.Guid, monCam, props.OrderOnParent, props.SerialNumber, props.ROIImage);
                sensor.ReferenceSensorID = props.ReferenceSensorID;
                sensor.ReferenceSensor = props.ReferenceSensor;
                sensor.Measurements = props.Measurements;
                sensor.MeasurementLocationForDataStorageX = MeasurementLocation.FindFromId(props.DataStorageX, databaseId);
                sensor.MeasurementLocationForDataStorageY = MeasurementLocation.FindFromId(props.DataStorageY, databaseId);
                spotSensors.Add(sensor);
              }
            }
          }
        }
      }
      catch (SQLiteException)
      {
      }
      return spotSensors;
    }

    /// <summary>
    /// Reads the camera's spot sensors the same way as GetSpotSensors, then keeps only those whose
    /// SensorID no spot trigger of the camera's monitoring device references. For example, sensors
    /// A, B and C with one trigger referencing B give A and C.
    /// </summary>
    public static List<SpotSensor> GetUnassignedSensors(IItem parent)
    {
      // Returns list of unassigned spot sensors for the given parent.
      // This may be an empty list.
      List<SpotSensor> spotSensors = new List<SpotSensor>();
      MonitoringCamera monCam = null;

      if (parent is MonitoringCamera)
      {
        monCam = parent as MonitoringCamera;
      }

      if (monCam == null)
      {
        return spotSensors;
      }

      try
      {
        using (SQLiteConnection databaseConnection = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
        {
          databaseConnection.Open();
          int sensorType = (int)QUAVIREX_Common.enSensorType.Spot;
          // Same query as GetSpotSensors. Every sensor, with both location lookups, is built
          // before filtering, so excluded ones are built and then dropped.
          string commandText2 = string.Format("SELECT * FROM Sensors WHERE ParentID = {0} AND SensorType = {1} ORDER BY OrderOnParent", monCam.TableId, sensorType);
          using (SQLiteCommand command = new SQLiteCommand(commandText2, databaseConnection))
          {
            using (SQLiteDataReader dataReader = command.ExecuteReader())
            {
              while (dataReader.Read())
              {
                SpotSensorProperties props = ReadSensorProperties(dataReader);
                SpotSensor sensor = new SpotSensor(props.Name, props.Desc, props.SensorID, props.Guid, parent, props.OrderOnParent, props.SerialNumber, props.ROIImage);
                sensor.ReferenceSensorID = props.ReferenceSensorID;
                sensor.ReferenceSensor = props.ReferenceSensor;
                sensor.Measurements = props.Measurements;
                sensor.MeasurementLocationForDataStorageX = MeasurementLocation.FindFromId(props.DataStorageX, parent.DatabaseID);
                sensor.MeasurementLocationForDataStorageY = MeasurementLocation.FindFromId(props.DataStorageY, parent.DatabaseID);
                spotSensors.Add(sensor);
              }
            }
          }

          // Generate list of sensor IDs which are assigned to spot triggers for this camera's
          // parent monitoring device.
          var spotTriggerIds = Trigger.GetSpotTriggers(monCam.ParentMonitoringDevice).
            ConvertAll(x => x.ReferenceSensorID);

          // Filter the list down to only those which are not in the list of spot trigger reference
          // sensor IDs from above. This is the list of unassigned sensors.
          spotSensors = spotSensors.Where(x => !spotTriggerIds.Contains(x.SensorID)).ToList();
        }
      }
      catch (SQLiteException)
      {
      }

      // If an SQLiteException escapes the read loop, the filter step is skipped and the sensors
      // read so far come back unfiltered. Exceptions of other types from Trigger.GetSpotTriggers
      // propagate to the caller.
      return spotSensors;
    }

    public static SpotSensor CreateSpotSensor(IItem parent, string sensorName, string sensorDesc, Guid sensorGuid, string serialNumber,
      Guid referenceSensorGuid, byte[] referenceSensor, string measurements)
    {
      // Only MonitoringCamera parents are accepted; the constructor below would throw for anything
      // else.
      if (parent == null || parent.Type != enItemType.MonitoringCamera)
      {
        return null;
      }

      SpotSensor newSensor = null;
      using (SQLiteConnection databaseConnection = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
      {
        databaseConnection.Open();
        // Opening the connection and this lookup sit outside any try, so their exceptions reach
        // the caller.
        int parentId = FindParentID(databaseConnection, parent);

        int sensorType = (int)QUAVIREX_Common.enSensorType.Spot;
        // Names are gathered from every spot sensor in the database, so uniqueness and the order
        // number are database-wide rather than per camera.
        string commandText = string.Format("SELECT * FROM Sensors WHERE SensorType IS {0}", sensorType);
        List<string> currentNames = new List<string>();
        using (SQLiteCommand command = new SQLiteCommand(commandText, databaseConnection))
        {
          using (SQLiteDataReader dataReader = command.ExecuteReader())
          {
            while (dataReader.Read())
            {
              string existingName = dataReader["Name"].ToString();
              currentNames.Add(existingName);
            }
          }
        }

        string qualifiedName = HierarchyBase.FindUniqueNameUnderParent(sensorName, 0, currentNames);
        // The new row's order is the count of existing spot rows. For example, with five spot rows
        // in the database, the new one gets 5.
        int orderOnParent = currentNames.Count;
        using (SQLiteCommand editCommand = new SQLiteCommand(databaseConnection))
        {
          // Guids go into the text in D format (hyphenated, no braces) and ids go in as numbers.
          // The strings and the reference blob are parameters. ROIImage and the data-storage
          // columns are not written.
          string commandText2 = "INSERT INTO Sensors(Name, Description, SensorType, SerialNumber, ManufacturerID, Guid, ParentID, ReferenceSensorID, ReferenceSensor, Measurements, OrderOnParent)" +
            string.Format("VALUES (@Name, @Description, {0}, @SerialNumber, @ManufacturerID, '{1:D}', {2}, '{3:D}', @ReferenceSensor, @Measurements, {4})",
            sensorType, sensorGuid, parentId, referenceSensorGuid, orderOnParent);

          editCommand.CommandText = commandText2;
          editCommand.Prepare();
          // Nulls are stored as empty strings, but the returned sensor keeps the raw arguments.
          // Description, serial number and measurements may therefore be null in memory and empty
          // in the table.
          editCommand.Parameters.AddWithValue("@Name", qualifiedName ?? string.Empty);
          editCommand.Parameters.AddWithValue("@Description", sensorDesc ?? string.Empty);
          editCommand.Parameters.AddWithValue("@SerialNumber", serialNumber ?? string.Empty);
          editCommand.Parameters.AddWithValue("@ManufacturerID", string.Empty);
          editCommand.Parameters.AddWithValue("@ReferenceSensor", referenceSensor);
          editCommand.Parameters.AddWithValue("@Measurements", measurements ?? string.Empty);

          try
          {
            editCommand.ExecuteNonQuery();
            // This is the rowid of this insert, narrowed to int for the sensor id.
            long newIndex = databaseConnection.LastInsertRowId;
            newSensor = new SpotSensor(qualifiedName, sensorDesc, (int)newIndex, sensorGuid, parent, orderOnParent, serialNumber, null);
            newSensor.ReferenceSensorID = referenceSensorGuid;
            newSensor.ReferenceSensor = referenceSensor;
            newSensor.Measurements = measurements;
          }
          catch (SQLiteException exd)
          {
            // The exception is discarded, so a failed insert returns null.
            exd.ToString();
          }
        }
      }

      return newSensor;
    }

    /// <summary>
    /// Maps one Sensors row to properties. Null or invalid ids and Guids throw FormatException, and
    /// a NULL ReferenceSensor maps to null.
    /// </summary>
    public static SpotSensorProperties ReadSensorProperties(SQLiteDataReader reader)
    {
      SpotSensorProperties props = new SpotSensorProperties();
      // Formatting with "{0}" gives an empty string for DBNull instead of throwing.
      props.Name = string.Format("{0}", reader["Name"]);
      props.Desc = string.Format("{0}", reader["Description"]);
      props.SensorID = int.Parse(string.Format("{0}", reader["SensorID"]));
      props.Guid = Guid.Parse(string.Format("{0}", reader["Guid"]));
      props.OrderOnParent = int.Parse(reader["OrderOnParent"].ToString());
      props.SerialNumber = string.Format("{0}", reader["SerialNumber"]);
      props.ReferenceSensorID = Guid.Parse(string.Format("{0}", reader["ReferenceSensorID"]));
      props.ReferenceSensor = reader["ReferenceSensor"] as byte[];
      props.Measurements = string.Format("{0}", reader["Measurements"]);

      // Empty or NULL becomes Guid.Empty. Any other text must be a Guid, or FormatException is
      // thrown.
      props.DataStorageX = string.IsNullOrEmpty(string.Format("{0}", reader["DataStorageX"])) ?
        Guid.Empty : Guid.Parse(string.Format("{0}", reader["DataStorageX"]));
      props.DataStorageY = string.IsNullOrEmpty(string.Format("{0}", reader["DataStorageY"])) ?
        Guid.Empty : Guid.Parse(string.Format("{0}", reader["DataStorageY"]));

      // The column holds base64 text of an encoded image, as Update writes it. Invalid base64
      // throws FormatException, and bytes that are not an image make Bitmap throw
      // ArgumentException.
      string roiImage = reader["ROIImage"].ToString();
      if (!string.IsNullOrEmpty(roiImage))
      {
        // The Bitmap is copied so it does not depend on the disposed source stream. Update copies
        // the bitmap before saving it.
        using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(roiImage)))
        {
          using (Bitmap loaded = new Bitmap(ms))
          {
            props.ROIImage = new Bitmap(loaded);
          }
        }
      }
      else
      {
        props.ROIImage = null;
      }

      props.ParentID = int.Parse(reader["ParentID"].ToString());

      return props;
    }

    /// <summary>
    /// Horizontal sets the X location and any other orientation sets the Y one; the location on the
    /// other axis is refreshed. base.Update is called directly, so the ROI image column stays as
    /// stored.
    /// </summary>
    public void AssociateWithMeasLoc(MeasurementLocation assocMeasLoc, QUAVIREX_Common.enOrientation orient)
    {
      if (orient == QUAVIREX_Common.enOrientation.Horizontal)
      {
        MeasurementLocationForDataStorageX = assocMeasLoc;
        MeasurementLocationForDataStorageY?.Refresh();
      }
      else
      {
        MeasurementLocationForDataStorageY = assocMeasLoc;
        MeasurementLocationForDataStorageX?.Refresh();
      }

      base.Update();
    }

    /// <summary>
    /// Writes NULL to one data-storage column, which reads back as Guid.Empty. The in-memory
    /// property and base.Update change only after the UPDATE succeeds. Any exception is discarded
    /// and the old location stays.
    /// </summary>
    public void RemoveAssociation(QUAVIREX_Common.enOrientation orient)
    {
      using (SQLiteConnection databaseConnection = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
      {
        databaseConnection.Open();
        using (SQLiteCommand editCommand = new SQLiteCommand(databaseConnection))
        {
          if (orient == QUAVIREX_Common.enOrientation.Horizontal)
          {
            editCommand.CommandText = "UPDATE Sensors SET DataStorageX = @DataStorage WHERE SensorId = @Id";
          }
          else
          {
            editCommand.CommandText = "UPDATE Sensors SET DataStorageY = @DataStorage WHERE SensorId = @Id";
          }

          editCommand.Prepare();
          editCommand.Parameters.AddWithValue("@DataStorage", DBNull.Value);
          editCommand.Parameters.AddWithValue("@Id", Id);

          try
          {
            editCommand.ExecuteNonQuery();
            if (orient == QUAVIREX_Common.enOrientation.Horizontal)
            {
              MeasurementLocationForDataStorageX = null;
            }
            else
            {
              MeasurementLocationForDataStorageY = null;
            }

            base.Update();
          }
          catch (SQLiteException)
          {
          }
          catch (Exception)
          {
          }
        }
      }
    }

    /// <summary>
    /// Saves the base fields first, then ROIImage as base64 of a BMP encoding. A null image writes
    /// an empty string, which ReadSensorProperties reads back as a null image.
    /// </summary>
    public override void Update()
    {
      base.Update();

      string imageString = string.Empty;
      if (ROIImage != null)
      {
        // A copy of the bitmap is saved rather than the original.
        using (Bitmap temp = new Bitmap(ROIImage))
        {
          using (MemoryStream memstream = new MemoryStream())
          {
            temp.Save(memstream, ImageFormat.Bmp);
            imageString = Convert.ToBase64String(memstream.ToArray());
          }
        }
      }

      using (SQLiteConnection databaseConnection = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
      {
        databaseConnection.Open();
        using (SQLiteCommand editCommand = new SQLiteCommand(databaseConnection))
        {

          editCommand.CommandText = "UPDATE Sensors SET ROIImage = @ROIImage WHERE SensorId = @Id";
          editCommand.Prepare();
          // Only the ROIImage column is written here, in the row picked by _id in database _dbID.
          editCommand.Parameters.AddWithValue("@ROIImage", imageString);
          editCommand.Parameters.AddWithValue("@Id", _id);

          try
          {
            editCommand.ExecuteNonQuery();
          }
          catch (SQLiteException exd)
          {
            // The exception is discarded, so the image write can fail after the base save has
            // already succeeded.
            exd.ToString();
          }
        }
      }
    }

    #endregion Public Methods
  }
}
