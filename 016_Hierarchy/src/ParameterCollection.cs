using System;
using System.Collections.Generic;
using System.Data.SQLite;
using QUAVIREX.Common;

namespace Hierarchy {
    /// <summary>
    /// This is a collection of Parameter Values. This collection
    /// is parented by a Measurement.
    /// 
    /// NOTE: This collection does not use the ChildOrder column
    /// of the parameter data instance. Instead, it pulls the data
    /// from the database based on the time stamp sort order for the
    /// XML files.
    /// </summary>
    public partial class ParameterCollection:IItem {
        /// <summary>
        /// The name. This is only stored in the database and not in the blob.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// The description. Not used.
        /// </summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// This constructor instantiates this object by copying another instance of this class.
        /// </summary>
        /// <param name="pc">The parameter collection to copy from</param>
        public ParameterCollection(ParameterCollection pc) {
            // The source is hydrated first so the XML blob is loaded before its data struct
            // reference is taken below; the copy shares that struct instance with the source
            // rather than cloning it.
            pc.Hydrate();
            TableId = pc.TableId;
            Id = pc.Id;
            Name = pc.Name;
            Description = pc.Description;

            Type = enItemType.Parameter;
            Parent = pc.Parent;
            // DatabaseID is get-only and is assigned here from the parent; with no parent it keeps
            // its default of zero.
            DatabaseID = Parent!=null?pc.Parent.DatabaseID:DatabaseID;

            SensorID = pc.SensorID;
            MeasurementId = pc.MeasurementId;
            ParameterType = pc.ParameterType;
            Orientation = pc.Orientation;
            AmpUnits = pc.AmpUnits;
            UnitString = pc.UnitString;
            RecordingID = pc.RecordingID;
            // The copy starts out hydrated, so it is marked as such even if the source's Hydrate
            // found no row.
            _hydrated = true;
            _parameterDataStruct = pc._parameterDataStruct;
        }

        /// <summary>
        /// This constructor instantiates the instance from the data contained in the database
        /// </summary>
        /// <param name="id">The database ID</param>
        /// <param name="guid">The guid</param>
        /// <param name="name">The name of the ParameterCollection</param>
        /// <param name="desc">The description</param>
        /// <param name="parent">The parent (measurement) item</param>
        /// <param name="sensorId">The sensor ID</param>
        /// <param name="measurementId">The guid of the measurement</param>
        /// <param name="parameterType">The parameter type</param>
        public ParameterCollection(int id, Guid guid, string name, string desc, IItem parent, int sensorId, Guid measurementId, enCalculationType parameterType, ROIOrientation orientation, 
            enAmplitudeUnits ampUnits, string unitString, Guid recordingID) {
            TableId = id;
            Id = guid;
            Name = name;
            Description = desc;

            Type = enItemType.Parameter;
            Parent = parent;
            DatabaseID = parent!=null?parent.DatabaseID:DatabaseID;

            SensorID = sensorId;
            MeasurementId = measurementId;
            ParameterType = parameterType;
            Orientation = orientation;
            AmpUnits = ampUnits;
            UnitString = unitString;
            RecordingID = recordingID;
            // Values are not read here; the XML blob is loaded lazily by Hydrate on first access.
            _hydrated = false;
        }


        /// <summary>
        /// The database ID of this parameter collection
        /// </summary>
        public int TableId { get; set; } 

        /// <summary>
        /// The guid of the parameter collection
        /// </summary>
        public Guid Id { get; set; } 

        /// <summary>
        /// The item type of this object
        /// </summary>
        public enItemType Type { get; set; }

        /// <summary>
        /// The children (parameter values) of this collection
        /// </summary>
        public List<IItem> Children { get { return GetChildren(); } set {}}

        /// <summary>
        /// The parent
        /// </summary>
        public IItem Parent { get; set; }

        /// <summary>
        /// The company ID indicating which database to open.
        /// </summary>
        public int DatabaseID { get; }

        /// <summary>
        /// The image index for this item
        /// </summary>
        public int ImageIndex => Parent != null && Parent is MeasurementLocation ? 24 : 25;

        /// <summary>
        /// The size on disk, always -1
        /// </summary>
        public long SizeOnDisk => -1;

        /// <summary>
        /// The sensor ID.
        /// </summary>
        public int SensorID { get; }

        /// <summary>
        /// The measurement GUID
        /// </summary>
        public Guid MeasurementId { get; }

        /// <summary>
        /// The parameter type
        /// </summary>
        public enCalculationType ParameterType { get; }

        /// <summary>
        /// The ROI orientation
        /// </summary>
        public ROIOrientation Orientation { get; }

        /// <summary>
        /// The amplitude units.
        /// </summary>
        public enAmplitudeUnits AmpUnits { get; }

        /// <summary>
        /// A unique string used to identify the calibration file 
        /// associated with these amplitude units 
        /// </summary>
        public string UnitString { get; set; }

        /// <summary>
        /// Guid that unites all parameter values that
        /// have been measured in the saved recording.
        /// </summary>
        public Guid RecordingID { get; set; }

        /// <summary>
        /// The list of parameter values. Returns null
        /// if there are no values.
        /// </summary>
        public List<ParameterValueStruct> ParameterValues {
            get {
                // Once hydrated, the cached list is returned as is, without going back to the
                // database.
                if(_hydrated) {
                    return _parameterDataStruct.ParameterValues;
                }
                Hydrate();
                // Hydrate only sets the flag when a row with this Guid exists, so a missing row
                // yields null rather than an empty list.
                return _hydrated?_parameterDataStruct.ParameterValues:null;
            }
        }

        /// <summary>
        /// This adds a parameter value to the collection of
        /// parameter values. It also updates the database.
        /// 
        /// If there is no hydrated items, it gets hydrated,
        /// gets updated, and then it's dehydrate.
        /// </summary>
        /// <param name="parameterValue">The parameter value to add</param>
        public void AddParameterValue(ParameterValueStruct parameterValue) {
            // Get hydrated if necessary
            if(!_hydrated) { Hydrate(); }

            // Ensure that we have a valid parameter data struct
            if(_parameterDataStruct == null || _parameterDataStruct.ParameterValues==null) {
                // Reached when no row exists for this Guid or the stored XML held no value list.
                throw new ArgumentNullException();
            }

            // Fold in the parameter value and update the database
            _parameterDataStruct.ParameterValues.Add(parameterValue);
            // Update writes the whole blob back, so the new value must be added to the list first;
            // Update already dehydrates, so the following call only clears the state again.
            Update();
            Dehydrate();
        }

        /// <summary>
        /// This deletes the parameter value from the database.
        /// </summary>
        /// <param name="removeType">The removal type</param>
        /// <param name="dcd">And optional deletel confirmation method</param>
        public void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd) {
            // The row is removed by its integer key, not by Guid; removeType and dcd are not
            // consulted.
            using(var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true)) {
                conn.Open();
                using(var cmd = new SQLiteCommand(conn)) {
                    cmd.CommandText = "DELETE FROM Parameter WHERE ParameterId = @Id";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@Id", TableId);
                    try {
                        // A failed delete is swallowed, so callers get no signal that the row
                        // remains.
                        cmd.ExecuteNonQuery();
                    } catch(SQLiteException e) {
                        e.ToString();
                    }
                }
                conn.Close();
            }
        }
        

        /// <summary>
        /// This builds and returns a list of the child parameter values. The method
        /// handles the hydration and dehydration of the instances
        /// </summary>
        /// <returns>The children. If no children, this returns an empty list.</returns>
        public List<IItem> GetChildren() {
            if(!_hydrated) {
                Hydrate();
            }

            // Build the child list
            var list = new List<IItem>();
            // Hydrate may leave the struct null when the row is missing, so that case produces an
            // empty list.
            if(_parameterDataStruct != null && _parameterDataStruct.ParameterValues.Count>0) {
                foreach(var pv in _parameterDataStruct.ParameterValues) {
                    // Deserialize has already converted timestamps to local time; the label uses
                    // the local form while the child keeps pv.Timestamp.
                    var localTimeStamp = pv.Timestamp.ToLocalTime();
                    var desc = $"{pv.Name} @ {localTimeStamp.ToShortDateString()} {localTimeStamp.ToShortTimeString()}";
                    // Children are parented by this collection's parent, not by the collection
                    // itself.
                    list.Add(new ParameterValue(pv.Id, desc, Parent, ParameterType, pv.Timestamp, pv.Value));
                }
            }
            // The blob is dropped after building the list, so every call to Children or
            // GetChildren reads the database again.
            Dehydrate();
            return list;
        }

        /// <summary>
        /// This method refreshed the _name_ of the object only. It does not pull
        /// the latest parameter values array. 
        /// </summary>
        public void Refresh() {
            try {
                using(var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true)) {
                    conn.Open();
                    using(var sqc = new SQLiteCommand("SELECT * FROM Parameter WHERE ParameterID = @Id", conn)) {
                        sqc.Parameters.AddWithValue("@Id", TableId);
                        using(var rdr = sqc.ExecuteReader()) {
                            // Read is called once; when no row matches, HasRows is false and Name
                            // is left unchanged.
                            rdr.Read();
                            if(rdr.HasRows) {
                                Name = rdr["Name"].ToString();
                            }
                        }
                    }
                    conn.Close();
                }
            } catch(SQLiteException e) {
                e.ToString();
            }
        }

        /// <summary>
        /// This method instantiates the ParameterCollection
        ///  instances from the database
        /// </summary>
        internal static List<ParameterCollection> GetParameterCollection(IItem parent) {
            var list = new List<ParameterCollection>();
            try {
                using(var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true)) {
                    conn.Open();

                    var parentID = -1;
                    string query;
                    // Any parent that is not a MeasurementLocation is cast to Job, so another
                    // parent type throws InvalidCastException, which is not caught here.
                    if(parent is MeasurementLocation) {
                        parentID = ((MeasurementLocation)parent).TableId;
                        query = "SELECT * FROM Parameter WHERE ParentMeasLocId = @ParentId";
                    } else {
                        parentID = ((Job)parent).TableId;
                        query = "SELECT * FROM Parameter WHERE ParentJobId = @ParentId";
                    }
                    using(var sqc = new SQLiteCommand(query, conn)) {
                        sqc.Parameters.AddWithValue("@ParentId", parentID);
                        using(var rdr = sqc.ExecuteReader()) {
                            while(rdr.Read()) {
                                // Parent ids read from the row are not used; every collection gets
                                // the parent that was passed in.
                                ReadParameterProperties(rdr, out var id, out var name, out var desc, out var guid, out var parentMeasLocId, 
                                    out var parentJobId, out var sensorId, out var measurementId, out var parameterType, out var orientation, 
                                    out var ampUnits, out var unitString, out var recordingID);
                                list.Add(new ParameterCollection(id, guid, name, desc, parent, sensorId, measurementId, parameterType, orientation, ampUnits, unitString, recordingID));
                            }
                        }
                    }
                    conn.Close();
                }
            } catch(SQLiteException e) {
                e.ToString();
            }
            return list;
        }

        /// <summary>
        /// This method creates a new parameter collection, adds it to the database
        /// and returns the object reference. There is no way to insert a new
        /// parameter value into the collection, so when an object is created,
        /// call "AddParameterValue" to insert the value into the database (which
        /// is the XML blob)
        /// </summary>
        /// <param name="name">The name of the parameter collection</param>
        /// <param name="parent">The parent item</param>
        /// <param name="sensorId">The sensor ID which generated the values</param>
        /// <param name="measurementId">The measurement GUID which generated the values</param>
        /// <param name="parameterType">The parameter type</param>
        public static ParameterCollection CreateParameterCollection(Guid id, string name, IItem parent, int sensorId, Guid measurementId, enCalculationType parameterType, ParameterDataStruct pds,
            enAmplitudeUnits ampUnits, string unitString, Guid recordingID, ROIOrientation orientation = default(ROIOrientation)) {

            ParameterCollection recoveredParam = null;
            using(var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true)) {
                conn.Open();

                // Recover the parent ID. We need to know if it's a 
                // measurement location or a job before writing
                var parentId = FindParentID(conn, parent);

                // Insert into the db
                using(var cmd = new SQLiteCommand(conn)) {
                    // With no data given, an empty value list is stored so later hydration yields
                    // a usable list.
                    if(pds == null) {
                        pds = new ParameterDataStruct();
                    }
                    // The parent column name is chosen by parent type and concatenated into the
                    // SQL, which is why it cannot be a bound parameter.
                    var parentString = parent is MeasurementLocation ? "ParentMeasLocID" : "ParentJobID";
                    cmd.CommandText = "INSERT INTO Parameter(Guid, Name, "+parentString+", SensorId, MeasurementId, ParameterType, ParameterXML, Orientation, AmpUnits, UnitString, RecordingID) " +
                        "VALUES (@Guid, @Name, @Parent, @SensorId, @MeasurementId, @ParameterType, @ParameterXML, @Orient, @AmpUnits, @UnitString, @RecID)";
                    cmd.Prepare();
                    // Guids are stored as text in the hyphenated "D" format, for example
                    // 00000000-0000-0000-0000-000000000000, matching the ToString form used in
                    // lookups.
                    cmd.Parameters.AddWithValue("@Guid", string.Format("{0:D}", id));
                    cmd.Parameters.AddWithValue("@Name", name);
                    cmd.Parameters.AddWithValue("@Parent", parentId);
                    cmd.Parameters.AddWithValue("@SensorId", sensorId);
                    cmd.Parameters.AddWithValue("@MeasurementId", string.Format("{0:D}", measurementId));
                    // The enum is bound as-is here, while orientation and amp units are cast to
                    // int explicitly.
                    cmd.Parameters.AddWithValue("@ParameterType", parameterType);
                    cmd.Parameters.AddWithValue("@ParameterXML", pds.Serialize());
                    cmd.Parameters.AddWithValue("@Orient", (int)orientation);
                    cmd.Parameters.AddWithValue("@AmpUnits", (int)ampUnits);
                    cmd.Parameters.AddWithValue("@UnitString", unitString);
                    cmd.Parameters.AddWithValue("@RecID", recordingID.ToString());
                    try {
                        cmd.ExecuteNonQuery();
                        // The new object takes the rowid of this insert; it is only built when the
                        // insert succeeded, otherwise null is returned.
                        recoveredParam = new ParameterCollection((int)conn.LastInsertRowId, id, name, string.Empty, parent, sensorId, 
                            measurementId, parameterType, orientation, ampUnits, unitString, recordingID);
                    } catch(SQLiteException e) {
                        e.ToString();
                    }
                }
            }
            return recoveredParam;
        }

        /// <summary>
        /// This method returns the parent ID of the incoming parent
        /// </summary>
        /// <param name="conn">The database connection</param>
        /// <param name="parent">The parent object</param>
        /// <returns>The parent ID</returns>
        static int FindParentID(SQLiteConnection conn, IItem parent) {
            // Stays -1 when no matching parent row is found, and that -1 is then written as the
            // parent id.
            var parentId = -1;
            if(parent is MeasurementLocation) {
                using(var cmd = new SQLiteCommand("SELECT * FROM MeasurementLocations WHERE Guid = @Guid", conn)) {
                    cmd.Parameters.AddWithValue("@Guid", parent.Id.ToString());
                    using(var rdr1 = cmd.ExecuteReader()) {
                        rdr1.Read();
                        if(rdr1.HasRows) {
                            parentId = int.Parse(rdr1["MeasLocID"].ToString());
                        }
                    }
                }
            } else {
                using(var cmd = new SQLiteCommand("SELECT * FROM Jobs WHERE Guid = @Guid", conn)) {
                    cmd.Parameters.AddWithValue("@Guid", parent.Id.ToString());
                    using(var rdr2 = cmd.ExecuteReader()) {
                        rdr2.Read();
                        if(rdr2.HasRows) {
                            parentId = int.Parse(rdr2["JobID"].ToString());
                        }
                    }
                }
            }
            return parentId;
        }

        /// <summary>
        /// Refreshes the parameter data struct in the database to
        /// account for changes in another process. This does not
        /// add a new parameter value, it simply pulls all existing
        /// structs from the database.
        /// </summary>
        /// <param name="param">The parameter collection instance</param>
        public void RefreshParameterData(IItem param) {
            // Only clears the flag; the next access rereads the blob. The cached struct is left in
            // place until then, and the argument is unused.
            _hydrated = false;
        }

        /// <summary>
        /// This method updates the parameter collection, folding in any new
        /// parameter values.
        /// </summary>
        public void Update() {
            if(!_hydrated) {
                Hydrate();
                // Nothing is written when the row cannot be found, so no blob is created for a
                // missing row.
                if(!_hydrated) { return; }
            }

            using(var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true)) {
                conn.Open();
                using(var cmd = new SQLiteCommand(conn)) { 
                
                    cmd.CommandText = "UPDATE Parameter SET Name = @Name, Description = @Desc, ParameterXML = @ParameterXML WHERE ParameterID = @Id";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@Name", Name);
                    cmd.Parameters.AddWithValue("@Desc", Description);
                    // The whole value list is serialized and replaces the stored blob, so every
                    // value must be in the in-memory list before this call.
                    cmd.Parameters.AddWithValue("@ParameterXML", _parameterDataStruct.Serialize());
                    cmd.Parameters.AddWithValue("@Id", TableId);
                    try {
                        cmd.ExecuteNonQuery();
                    } catch(Exception) { 
                        Dehydrate();
                        throw;
                    }
                }
            }
            // After writing, the cache is dropped so later reads reflect the database, including
            // writes by other processes.
            Dehydrate();
        }

        /// <summary>
        /// This method updates the UnitString column. We do this after the ParameterCollection has been
        /// created, if the amplitude units of the parameter collection data is PascalsPerVolt.
        /// If the amplitude units of the data aren't PascalsPerVolt, the UnitString parameter of
        /// the instance is beginning to the empty string.
        /// </summary>
        /// <param name="unitString">the calibration file unique key that is assigned when a
        /// calibration file is created.</param>
        public void UpdateUnitString(string unitString) {
            using(var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true)) {
                conn.Open();
                using(var cmd = new SQLiteCommand(conn)) {

                    // This update matches by Guid, while Update and Delete match by ParameterID.
                    cmd.CommandText = "UPDATE Parameter SET UnitString = @UnitString WHERE Guid = @Id";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@UnitString", unitString);
                    cmd.Parameters.AddWithValue("@Id", Id.ToString());
                    try {
                        var numRows = cmd.ExecuteNonQuery();
                        // The property changes only when a row was actually updated, keeping it in
                        // step with the database.
                        if(numRows > 0) {
                            UnitString = unitString;
                        }
                    } catch(SQLiteException) { 
                    } catch(Exception) { 
                    }
                }
            }

        }

        /// <summary>
        /// Maps one Parameter row onto constructor arguments. Missing numeric or Guid columns make
        /// int.Parse or new Guid throw.
        /// </summary>
        private static void ReadParameterProperties(SQLiteDataReader reader, out int id, out string name, out string desc, out Guid guid, out int parentMeasLocId,
            out int parentJobId, out int sensorId, out Guid measurementId, out enCalculationType parameterType, out ROIOrientation orientation, 
            out enAmplitudeUnits ampUnits, out string unitString, out Guid recordingID) {
            id = int.Parse(reader["ParameterID"].ToString());
            name = reader["Name"].ToString();
            desc = reader["Description"].ToString();
            guid = new Guid(reader["Guid"].ToString());
            var parentMeasLocStr = reader["ParentMeasLocID"].ToString();
            var parentJobStr = reader["ParentJobID"].ToString();
            // An empty parent column means that parent kind does not apply; -1 marks it.
            parentMeasLocId = -1;
            parentJobId = -1;
            if(!string.IsNullOrEmpty(parentMeasLocStr)) {
                parentMeasLocId = int.Parse(parentMeasLocStr);
            }
            if(!string.IsNullOrEmpty(parentJobStr)) {
                parentJobId = int.Parse(parentJobStr);
            }
            sensorId = int.Parse(reader["SensorId"].ToString());
            measurementId = new Guid(reader["MeasurementId"].ToString());
            parameterType = (enCalculationType)int.Parse(reader["ParameterType"].ToString());
            orientation = (ROIOrientation)int.Parse(reader["Orientation"].ToString());
            ampUnits = (enAmplitudeUnits)int.Parse(reader["AmpUnits"].ToString());
            unitString = reader["UnitString"].ToString();
            recordingID = new Guid(reader["RecordingID"].ToString());
        }

        /// <summary>
        /// This method finds the parameter collection with the given guid
        /// in the database and instantiates it together with its parent.
        /// </summary>
        /// <param name="paramId">The paramter ID</param>
        /// <param name="company">The company</param>
        /// <returns>The parameter collection, or null if not found</returns>
        public static ParameterCollection FindParameterCollectionFromId(Guid paramId, IItem company) {
            var query = "SELECT * FROM Parameter WHERE Guid = @Guid";
            ParameterCollection pc = null;
            try {
                using(var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(company.DatabaseID), true)) {
                    conn.Open();
                    using(var sqc = new SQLiteCommand(query, conn)) {
                        sqc.Parameters.AddWithValue("@Guid", paramId.ToString());
                        using(var rdr = sqc.ExecuteReader()) {
                            // Guid is expected to be unique, so only the first matching row is
                            // read.
                            rdr.Read();
                            if(rdr.HasRows) {
                                ReadParameterProperties(rdr, out var id, out var name, out var desc, out var guid, out var parentMeasLocId, 
                                    out var parentJobId, out var sensorId, out var measurementId, out var parameterType, out var orientation, 
                                    out var ampUnits, out var unitString, out var recordingID);
                                // The parent is rebuilt from whichever parent id is set, on the
                                // same open connection.
                                var parent = HierarchyHelper.DataParentBuilder(parentMeasLocId, parentJobId, conn, company);
                                pc = new ParameterCollection(id, guid, name, desc, parent, sensorId, measurementId, parameterType, orientation, ampUnits, unitString, recordingID);
                            }
                        }
                    }
                    conn.Close();
                }
            } catch(SQLiteException e) {
                e.ToString();
            }
            return pc;
        }


        /// <summary>
        /// This method reads the parameters data from the database
        /// and instantiates the values in this instance.
        /// </summary>
        void Hydrate() {

            var query = "SELECT * FROM Parameter WHERE Guid = @Guid";
            try {
                using(var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true)) {
                    conn.Open();
                    using(var sqc = new SQLiteCommand(query, conn)) {
                        sqc.Parameters.AddWithValue("@Guid", Id.ToString());
                        using(var rdr = sqc.ExecuteReader()) {
                            rdr.Read();
                            if(rdr.HasRows) {
                                // The flag is set before deserializing, so a failure in
                                // Deserialize leaves it true while the struct keeps its previous
                                // value.
                                _hydrated = true;
                                var xml = rdr["ParameterXML"].ToString();
                                _parameterDataStruct = ParameterDataStruct.Deserialize(xml);
                            }
                        }
                    }
                    conn.Close();
                }
            } catch(SQLiteException e) {
                // Only SQLite errors are caught here; XML errors from Deserialize propagate to the
                // caller.
                e.ToString();
            }
        }

        /// <summary>
        /// This method Dehydrates the parameter values.
        /// </summary>
        public void Dehydrate() {
            // Dropping the struct also discards any values not yet written with Update.
            _parameterDataStruct = null;
            _hydrated = false;
        }

        private bool _hydrated;
        private ParameterDataStruct _parameterDataStruct = null;

        public bool VisibleInHierarchy { get => true; set { } }
    }


    /// <summary>
    /// This class holds the basic data struck for a ParameterValue instance, and the XML serialization/deserialization
    /// methods.
    /// </summary>
    [Serializable]
    public class ParameterDataStruct {

        /// <summary>
        /// This class instantiates an instance
        /// </summary>
        public ParameterDataStruct() {
            ParameterValues = new List<ParameterValueStruct>();
        }

        /// <summary>
        /// This class instantiates an instance.
        /// </summary>
        /// <param name="parameterValues"></param>
        public ParameterDataStruct(List<ParameterValueStruct> parameterValues) {
            // The list is stored by reference, not copied.
            ParameterValues = parameterValues;
        }

        /// <summary>
        /// The list of parameter values
        /// </summary>
        public List<ParameterValueStruct> ParameterValues {get; set;}

        /// <summary>
        /// Method to serialize this instance.
        /// </summary>
        /// <returns></returns>
        public string Serialize() {
            // The serializer is built from the runtime type, so a derived instance serializes as
            // that type.
            var xml = new System.Xml.Serialization.XmlSerializer(GetType());
            using(var sw = new System.IO.StringWriter()) {
                xml.Serialize(sw, this);
                return sw.ToString();
            }
        }

        /// <summary>
        /// This method returns an instance of the parameter data struct
        /// from a serialized version of an instance.
        /// </summary>
        /// <param name="xml">The serialized version</param>
        /// <returns></returns>
        public static ParameterDataStruct Deserialize(string xml) {
            var ser = new System.Xml.Serialization.XmlSerializer(typeof(ParameterDataStruct));
            using(var sr = new System.IO.StringReader(xml)) {
                // A root of another type gives null here and the loop then throws
                // NullReferenceException.
                var obj = ser.Deserialize(sr) as ParameterDataStruct;
                foreach(var pvs in obj.ParameterValues) {
                    // Each timestamp is converted to local time on every load; values whose Kind
                    // is already Local are not shifted again.
                    pvs.Timestamp = pvs.Timestamp.ToLocalTime();
                }
                return obj;
            }
        }
    }

    /// <summary>
    /// This class holds an individual parameter value measurement.
    /// </summary>
    [Serializable]
    public class ParameterValueStruct {
        /// <summary>
        /// The guid of this object
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The associated string name to generate the 
        /// tree view node name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The timestamp of the measurement
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// The measurement instance
        /// </summary>
        public float Value { get; set; }

    }

}
