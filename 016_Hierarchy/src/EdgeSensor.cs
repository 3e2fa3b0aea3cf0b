/*
 * Loads, creates and saves edge-type sensors that sit under a monitoring camera, each stored as a
 * row of the Sensors table in a per-database SQLite file. The static readers select edge rows and
 * map each one through ReadSensorProperties. They then build an EdgeSensor bound to its camera and
 * look up the X and Y data-storage measurement locations by Guid. CreateEdgeSensor inserts a row
 * and returns the in-memory sensor carrying the new row id. The instance methods write association
 * and ROI image changes back, and Update adds the base64 ROI image column after the base save. The
 * constructor names the sensor after a matching edge trigger.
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
  /// The instance owns its ROI bitmap. The finalizer disposes it, so a bitmap handed to the
  /// constructor or to the ROIImage setter should not also be disposed or shared elsewhere.
  /// </summary>
  public class EdgeSensor : SensorBase, IStatusViewItem
  {
    #region Constructors

    /// <summary>
    /// Manual constructor.
    /// </summary>
    /// <param name="name">A qualified Itemd in the HIERARCHY.Item.</param>
    /// <param name="description">A qualified Itemd in the HIERARCHY.Item.</param>
    /// <param name="id">A qualified Itemd in the HIERARCHY.Item.</param>
    /// <param name="parent">A qualified HIERARCHY.Item.</param>
    public EdgeSensor(string name, string description, int id, Guid guid,
      IItem parent, int orderOnParent, string serialNumber, Bitmap roiImage) : base(name, description, id, guid, parent, orderOnParent, QUAVIREX_Common.enSensorType.Edge)
    {
      _type = enItemType.EdgeSensor;

      SerialNumber = serialNumber;

      // The parent may not be a camera. In that case the connection and monitoring flags keep
      // their base defaults and no display name is set.
      MonitoringCamera monCam = parent as MonitoringCamera;
      if (monCam != null)
      {
        SensorConnected = monCam.CameraConnected;
        SensorMonitoring = monCam.CameraMonitoring;

        // This runs after the base constructor has finished, and GetAssociatedEdgeTrigger compares
        // against this sensor's SensorID. If no edge trigger on the camera's monitoring device
        // references it, _displayName stays null.
        Trigger associatedTrigger = GetAssociatedEdgeTrigger(monCam.ParentMonitoringDevice);
        if (associatedTrigger != null)
        {
          _displayName = associatedTrigger.Name;
        }
      }

      // The bitmap is stored by reference, not copied. ReadSensorProperties already hands over a
      // fresh copy, and CreateEdgeSensor passes null.
      ROIImage = roiImage;
    }

    #endregion Constructors

    #region Destructors

    /// <summary>
    /// Frees the ROI bitmap's GDI+ resources when the sensor is collected. This class has no other
    /// place that disposes it.
    /// </summary>
    ~EdgeSensor()
    {
      ROIImage?.Dispose();
    }

    #endregion Destructors

    #region Overrides

    public override int ImageIndex
    {
      get
      {
        // The null-conditional check sends a parent that is not a camera to the last branch
        // instead of throwing. Every branch returns 59, so connection and monitoring state do not
        // change the result.
        MonitoringCamera monCam = Parent as MonitoringCamera;
        if (monCam?.CameraConnected == true)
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
    public static int FindParentId(SQLiteConnection conn, IItem destination)
    {
      // Stays -1 when no MonitoringCameras row has a Guid equal to destination.Id.
      // CreateEdgeSensor writes that value as ParentID as it is.
      int parentId = -1;
      string commandText = "SELECT * FROM MonitoringCameras WHERE Guid = '" + destination.Id + "'";
      using (SQLiteCommand command = new SQLiteCommand(commandText, conn))
      {
        using (SQLiteDataReader reader = command.ExecuteReader())
        {
          // Read is called once, so only the first matching row counts. HasRows is true only when
          // the query matched, which keeps the column read off an empty reader.
          reader.Read();
          if (reader.HasRows)
          {
            // The CameraID found here becomes the new row's ParentID, which GetAllEdgeSensors
            // later resolves through MonitoringCamera.FindFromCameraId.
            parentId = int.Parse(reader["CameraID"].ToString());
          }
        }
      }
      return parentId;
    }

    /// <summary>
    /// Get list of sensors.
    /// </summary>
    /// <param name="parent">MonitoringCamera that is parent of Edge sensors.</param>
    /// <returns>List of sensors.</returns>
    public static List<EdgeSensor> GetEdgeSensors(IItem parent)
    {
      MonitoringCamera monCam = null;
      List<EdgeSensor> edgeSensors = new List<EdgeSensor>();

      if (parent is MonitoringCamera)
      {
        monCam = parent as MonitoringCamera;
      }

      // A null parent or one that is not a MonitoringCamera yields an empty list without touching
      // the database.
      if (monCam == null)
      {
        return edgeSensors;
      }

      try
      {
        using (SQLiteConnection databaseConnection = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
        {
          databaseConnection.Open();
          int sensorType = (int)QUAVIREX_Common.enSensorType.Edge;
          // Only this camera's edge rows are read, keyed by its TableId and sorted by
          // OrderOnParent, so the list follows the stored order.
          string commandText2 = string.Format("SELECT * FROM Sensors WHERE ParentID = {0} AND SensorType = {1} ORDER BY OrderOnParent", monCam.TableId, sensorType);
          using (SQLiteCommand command = new SQLiteCommand(commandText2, databaseConnection))
          {
            using (SQLiteDataReader dataReader = command.ExecuteReader())
            {
              while (dataReader.Read())
              {
                // A malformed row throws FormatException, or ArgumentException for an undecodable
                // ROI image. Neither is caught by the SQLiteException handler, so both leave this
                // method.
                EdgeSensorProperties props = ReadSensorProperties(dataReader);
                EdgeSensor sensor = new EdgeSensor(props.Name, props.Desc, props.SensorId, props.Guid, parent, props.OrderOnParent, props.SerialNumber, props.ROIImage);
                sensor.ReferenceSensorID = props.ReferenceSensorId;
                sensor.ReferenceSensor = props.ReferenceSensor;
                sensor.Measurements = props.Measurements;
                sensor.MeasurementLocationForDataStorageX = MeasurementLocation.FindFromId(props.DataStorageX, parent.DatabaseID);
                sensor.MeasurementLocationForDataStorageY = MeasurementLocation.FindFromId(props.DataStorageY, parent.DatabaseID);
                edgeSensors.Add(sensor);
              }
            }
          }
        }
      }
      catch (SQLiteException)
      {
      }
      // After an SQLiteException the sensors read before the failure are still returned, so
      // callers may get a partial list and cannot tell it from a complete one.
      return edgeSensors;
    }

    public static List<EdgeSensor> GetAllEdgeSensors(int databaseId)
    {
      List<EdgeSensor> edgeSensors = new List<EdgeSensor>();
      try
      {
        using (SQLiteConnection databaseConnection = new SQLiteConnection(HierarchyAccess.GetConnectionString(databaseId), true))
        {
          databaseConnection.Open();
          int sensorType = (int)QUAVIREX_Common.enSensorType.Edge;
          // Unlike GetEdgeSensors, this reads the edge rows of every camera. OrderOnParent is
          // sorted across all cameras together, so sensors of different cameras interleave by
          // their order numbers.
          string commandText2 = string.Format("SELECT * FROM Sensors WHERE SensorType = {0} ORDER BY OrderOnParent", sensorType);
          using (SQLiteCommand command = new SQLiteCommand(commandText2, databaseConnection))
          {
            using (SQLiteDataReader dataReader = command.ExecuteReader())
            {
              while (dataReader.Read())
              {
                EdgeSensorProperties props = ReadSensorProperties(dataReader);
                // A camera id with no match gives null here, and such a row is skipped.
                MonitoringCamera monCam = MonitoringCamera.FindFromCameraId(props.ParentId, databaseId);
                if (monCam == null)
                {
                  continue;
                }
                // The sensor is attached to the camera found from its ParentID. The constructor's
                // connection flags and trigger lookup therefore use that camera.
                EdgeSensor sensor = new EdgeSensor(props.Name, props.Desc, props.SensorId, props.Guid, monCam, props.OrderOnParent, props.SerialNumber, props.ROIImage);
                sensor.ReferenceSensorID = props.ReferenceSensorId;
                sensor.ReferenceSensor = props.ReferenceSensor;
                sensor.Measurements = props.Measurements;
                sensor.MeasurementLocationForDataStorageX = MeasurementLocation.FindFromId(props.DataStorageX, databaseId);
                sensor.MeasurementLocationForDataStorageY = MeasurementLocation.FindFromId(props.DataStorageY, databaseId);
                edgeSensors.Add(sensor);
              }
            }
          }
        }
      }
      catch (SQLiteException)
      {
      }
      return edgeSensors;
    }

    public static EdgeSensor CreateEdgeSensor(IItem parent, string sensorName, string sensorDesc, Guid sensorGuid, string serialNumber,
      Guid referenceSensorGuid, byte[] referenceSensor, string measurements)
    {
      // Only a parent whose Type is MonitoringCamera is accepted. Anything else returns null
      // before the database is opened.
      if (parent == null || parent.Type != enItemType.MonitoringCamera)
      {
        return null;
      }

      EdgeSensor newSensor = null;
      using (SQLiteConnection databaseConnection = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
      {
        databaseConnection.Open();
        // Opening the connection and this lookup sit outside any try, so their exceptions reach
        // the caller.
        int parentId = FindParentId(databaseConnection, parent);

        int sensorType = (int)QUAVIREX_Common.enSensorType.Edge;
        // The name list covers every edge sensor in the database, not only this camera's, so both
        // the unique name and the order number are database-wide.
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

        // The name returned here is the one stored in the row and given to the returned sensor.
        string qualifiedName = HierarchyBase.FindUniqueNameUnderParent(sensorName, 0, currentNames);
        // The new row's order is the count of existing edge rows. For example, with three edge
        // rows in the database, the new one gets 3.
        int orderOnParent = currentNames.Count;
        using (SQLiteCommand editCommand = new SQLiteCommand(databaseConnection))
        {
          // Guids go into the SQL text in D format (hyphenated, no braces) and ids go in as
          // numbers. Free text and the reference blob are parameters. ROIImage, DataStorageX and
          // DataStorageY are not written by this insert.
          string commandText2 = "INSERT INTO Sensors(Name, Description, SensorType, SerialNumber, ManufacturerID, Guid, ParentID, ReferenceSensorID, ReferenceSensor, Measurements, OrderOnParent)" +
            string.Format("VALUES (@Name, @Description, {0}, @SerialNumber, @ManufacturerID, '{1:D}', {2}, '{3:D}', @ReferenceSensor, @Measurements, {4})",
            sensorType, sensorGuid, parentId, referenceSensorGuid, orderOnParent);

          editCommand.CommandText = commandText2;
          editCommand.Prepare();
          // Null strings are stored as empty strings. The returned sensor keeps sensorDesc,
          // serialNumber and measurements as passed, so they may be null in memory but empty in
          // the table.
          editCommand.Parameters.AddWithValue("@Name", qualifiedName ?? string.Empty);
          editCommand.Parameters.AddWithValue("@Description", sensorDesc ?? string.Empty);
          editCommand.Parameters.AddWithValue("@SerialNumber", serialNumber ?? string.Empty);
          editCommand.Parameters.AddWithValue("@ManufacturerID", string.Empty);
          editCommand.Parameters.AddWithValue("@ReferenceSensor", referenceSensor);
          editCommand.Parameters.AddWithValue("@Measurements", measurements ?? string.Empty);

          try
          {
            editCommand.ExecuteNonQuery();
            // This is the rowid of this insert on this connection, narrowed to int for the sensor
            // id.
            long newIndex = databaseConnection.LastInsertRowId;
            // The new sensor has no ROI image. One is stored only after ROIImage is set and Update
            // runs.
            newSensor = new EdgeSensor(qualifiedName, sensorDesc, (int)newIndex, sensorGuid, parent, orderOnParent, serialNumber, null);
            newSensor.ReferenceSensorID = referenceSensorGuid;
            newSensor.ReferenceSensor = referenceSensor;
            newSensor.Measurements = measurements;
          }
          catch (SQLiteException exd)
          {
            // The exception is discarded, so a failed insert shows up only as a null return.
            exd.ToString();
          }
        }
      }

      return newSensor;
    }

    /// <summary>
    /// Maps one Sensors row to properties. A null or malformed SensorID, Guid, ReferenceSensorID,
    /// OrderOnParent or ParentID throws FormatException. A NULL ReferenceSensor maps to null.
    /// </summary>
    public static EdgeSensorProperties ReadSensorProperties(SQLiteDataReader reader)
    {
      EdgeSensorProperties props = new EdgeSensorProperties();
      // Formatting through "{0}" turns a DBNull into an empty string instead of throwing.
      props.Name = string.Format("{0}", reader["Name"]);
      props.Desc = string.Format("{0}", reader["Description"]);
      props.SensorId = int.Parse(string.Format("{0}", reader["SensorID"]));
      props.Guid = Guid.Parse(string.Format("{0}", reader["Guid"]));
      props.OrderOnParent = int.Parse(reader["OrderOnParent"].ToString());
      props.SerialNumber = string.Format("{0}", reader["SerialNumber"]);
      props.ReferenceSensorId = Guid.Parse(string.Format("{0}", reader["ReferenceSensorID"]));
      props.ReferenceSensor = reader["ReferenceSensor"] as byte[];
      props.Measurements = string.Format("{0}", reader["Measurements"]);

      // An empty or NULL column maps to Guid.Empty. Any other text must parse as a Guid, or
      // FormatException is thrown.
      props.DataStorageX = string.IsNullOrEmpty(string.Format("{0}", reader["DataStorageX"])) ?
        Guid.Empty : Guid.Parse(string.Format("{0}", reader["DataStorageX"]));
      props.DataStorageY = string.IsNullOrEmpty(string.Format("{0}", reader["DataStorageY"])) ?
        Guid.Empty : Guid.Parse(string.Format("{0}", reader["DataStorageY"]));

      // The column holds base64 text of an encoded image, as Update writes it, and an empty value
      // means no image. Invalid base64 throws FormatException, and bytes that are not an image
      // make Bitmap throw ArgumentException.
      string roiImage = reader["ROIImage"].ToString();
      if (!string.IsNullOrEmpty(roiImage))
      {
        // The stream is disposed right after the image is read. The stored bitmap is a copy, so it
        // does not depend on the stream.
        using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(roiImage)))
        using (Bitmap streamBitmap = new Bitmap(ms))
        {
          props.ROIImage = new Bitmap(streamBitmap);
        }
      }
      else
      {
        props.ROIImage = null;
      }

      props.ParentId = int.Parse(reader["ParentID"].ToString());

      return props;
    }

    /// <summary>
    /// Horizontal sets the X location and any other orientation sets the Y one; the location on the
    /// other axis is refreshed. base.Update is called directly, so the ROI image column is not
    /// rewritten.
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

    public void RemoveAssociation(QUAVIREX_Common.enOrientation orient)
    {
      // Writes NULL to one data-storage column, which ReadSensorProperties later reads as
      // Guid.Empty. The in-memory property is cleared and base.Update runs only after the UPDATE
      // succeeds. On any exception both steps are skipped and the sensor keeps its old location.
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
    /// Saves the base fields first, then the ROI image as base64 of a BMP encoding. A null ROIImage
    /// writes an empty string, which ReadSensorProperties reads back as a null image, so an absent
    /// image survives the round trip.
    /// </summary>
    public override void Update()
    {
      base.Update();

      string imageString = string.Empty;
      if (ROIImage != null)
      {
        // Saving a copy leaves the ROIImage bitmap itself untouched.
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

          // Only this one column is written here, in the row picked by _id in database _dbID.
          editCommand.CommandText = "UPDATE Sensors SET ROIImage = @ROIImage WHERE SensorId = @Id";
          editCommand.Prepare();
          editCommand.Parameters.AddWithValue("@ROIImage", imageString);
          editCommand.Parameters.AddWithValue("@Id", _id);

          try
          {
            // An SQLiteException is discarded, so the image write can fail after the base save has
            // already succeeded.
            editCommand.ExecuteNonQuery();
          }
          catch (SQLiteException exd)
          {
            exd.ToString();
          }
        }
      }
    }

    /// <summary>
    /// These are constant answers, the same for every EdgeSensor.
    /// </summary>
    public bool SupportsParameters => true;

    public int SupportsBlockData => 2;

    public bool SupportsMP4 => false;

    /// <summary>
    /// Returns the first trigger from Trigger.GetEdgeTriggers(md) whose ReferenceSensorID equals
    /// this SensorID and whose Type is Trigger_Edge, or null if none matches. When several match,
    /// the order of that list decides.
    /// </summary>
    public Trigger GetAssociatedEdgeTrigger(MonitoringDevice md)
    {
      var associativeTriggers = Trigger.GetEdgeTriggers(md);
      foreach (var t in associativeTriggers)
      {
        // Link via the trigger's reference sensor and the trigger type.
        if (t.ReferenceSensorID == SensorID && t.Type == enItemType.Trigger_Edge)
        {
          return t;
        }
      }
      // not found
      return null;
    }
    /// <summary>
    /// Set only in the constructor from the matching trigger's name at that moment, so it does not
    /// follow later renames or trigger changes.
    /// </summary>
    private string _displayName;
    public string DisplayName => _displayName;
    #endregion Public Methods
  }

  /// <summary>
  /// Holds one Sensors row as filled by ReadSensorProperties. The static readers use it to build an
  /// EdgeSensor and set its reference, measurement and data-storage members.
  /// </summary>
  public class EdgeSensorProperties
  {
    public string Name { get; set; }
    public string Desc { get; set; }

    public int SensorId { get; set; }

    public Guid Guid { get; set; }

    public int OrderOnParent { get; set; }

    public string SerialNumber { get; set; }

    public Guid ReferenceSensorId { get; set; }

    public byte[] ReferenceSensor { get; set; }

    public string Measurements { get; set; }

    // Optional properties; these may be empty.

    public Guid DataStorageX { get; set; }
    /// <summary>
    /// Guid.Empty when the row's column was empty or NULL.
    /// </summary>
    public Guid DataStorageY { get; set; }
    /// <summary>
    /// A fresh bitmap decoded from the row, or null. The EdgeSensor built from it takes ownership.
    /// </summary>
    public Bitmap ROIImage { get; set; }

    /// <summary>
    /// The camera id from the row, which GetAllEdgeSensors resolves with
    /// MonitoringCamera.FindFromCameraId.
    /// </summary>
    public int ParentId { get; set; }
  }
}
