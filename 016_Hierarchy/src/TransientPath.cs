/*
 * Represents one stored transient path as a leaf node in the hierarchy, backed by a row of the
 * SQLite TransientPath table that hangs under either a measurement location or a job. Instances
 * are first built with header fields only, by GetTransientPaths, FindTransientPathFromId or
 * AddTransientPath. The XML data struct and the two images are loaded lazily by Hydrate on the
 * first getter that needs them, and Dehydrate releases them again. Apart from the private
 * FindParentID helper, each method that talks to the database opens its own connection from a
 * database ID. Most of these methods catch SQLiteException and return a default value instead of
 * throwing. A row is addressed either by its integer TransientPathID, held in _id, or by its Guid,
 * held in _guid.
 */
using QUAVIREX.Common;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;

namespace Hierarchy
{
    public class TransientPath : IItem, IBlockDataItem
    {
        #region Private Fields

        /// <summary>
        /// Integer row key from the TransientPathID column. Delete, Update, Refresh and Move match
        /// rows by it, while Hydrate looks the row up by _guid instead.
        /// </summary>
        int _id;
        enItemType _type;
        Guid _guid;
        /// <summary>
        /// Database ID taken from the parent at construction and passed to
        /// HierarchyAccess.GetConnectionString. It stays 0 when the parent is null, and Move does
        /// not change it.
        /// </summary>
        int _dbID;
        Guid _datasetId;
        IItem _parent;
        /// <summary>
        /// When read from the table this date is already Local, because ReadTransientPathProperties
        /// converts it. When created by AddTransientPath it keeps whatever kind the caller passed.
        /// </summary>
        DateTime _transientPathDate;
        /// <summary>
        /// Raw XML read by Hydrate and turned into _tpds. Dehydrate clears it.
        /// </summary>
        string _transientPathXML;
        Bitmap _plotImage;
        Bitmap _roiImage;
        float _rpm;
        string _name;
        string _description;
        Guid _recordingID;
        /// <summary>
        /// True once Hydrate has found the row, or for a copy. While it is false, each lazy getter
        /// calls Hydrate before reading _tpds or the images.
        /// </summary>
        bool _hydrated;
        /// <summary>
        /// Deserialized sample data and settings. It is null until Hydrate runs and becomes null
        /// again after Dehydrate, so it is read only through the lazy getters.
        /// </summary>
        TransientPathDataStruct _tpds;

        #endregion Private Fields

        #region ctor

        /// <summary>
        /// Copy constructor. The source is hydrated first so the copy gets its data struct and
        /// images; the bitmaps are cloned, and the data struct is copied
        /// through its own constructor.
        /// </summary>
        public TransientPath(TransientPath path)
        {
            // make sure we have everything we need for the copy
            path.Hydrate();

            // Make a copy of everything
            _id = path._id;
            _type = path._type;
            _guid = path._guid;
            _dbID = path._dbID;
            _datasetId = path._datasetId;
            // The parent is shared by reference with the source, not duplicated.
            _parent = path._parent;
            _transientPathDate = path._transientPathDate;
            _transientPathDate = path._transientPathDate;
            // Cloning the bitmaps gives the copy its own images, so calling Dehydrate on either
            // path disposes only that path's images.
            _roiImage = path._roiImage != null ? new Bitmap(path._roiImage) : null;
            _plotImage = path._plotImage != null ? new Bitmap(path._plotImage) : null;
            _rpm = path._rpm;
            _name = path._name;
            _description = path._description;
            _recordingID = path._recordingID;
            // The copy is marked hydrated, so its getters use the copied data and images without
            // querying the database.
            _hydrated = true;
            _tpds = new TransientPathDataStruct(path._tpds);
        }

        /// <summary>
        /// Builds a header-only path: no sample data or images are loaded here, and setting
        /// _hydrated to false makes the first data getter fetch them. The database ID comes from
        /// the parent, so a null parent leaves _dbID at 0, and later database calls use that ID.
        /// </summary>
        public TransientPath(int id, Guid guid, Guid datasetId, IItem parent, DateTime transientPathDate, float rpm, string name, string desc, Guid recordingID)
        {
            _id = id;
            _type = enItemType.TransientPath;
            _guid = guid;
            if (parent != null)
            {
                _dbID = parent.DatabaseID;
            }

            _datasetId = datasetId;
            _parent = parent;
            _transientPathDate = transientPathDate;
            _rpm = rpm;
            _name = name;
            _description = desc;
            _recordingID = recordingID;
            _hydrated = false;
        }

        #endregion ctor

        #region Public Properties
        /// <summary>
        /// The unique ID associated with this transient path
        /// </summary>
        public Guid Id
        {
            // This is the Guid key. Hydrate, FindTransientPathFromId and FindParentId search the
            // Guid column using its string form.
            get { return _guid; }
            set { _guid = value; }
        }

        /// <summary>
        /// The Database ID associated with this transient path
        /// </summary>
        internal int TableId
        {
            // This is the TransientPathID row key, set from the reader or from LastInsertRowId. It
            // is not the database ID that DatabaseID returns.
            get { return _id; }
            set { _id = value; }
        }
        
        /// <summary>
        /// The ID for dataset containing this transient path
        /// </summary>
        public Guid DatasetId
        {
            // Read from the DatasetId column at load time. No method here writes a changed value
            // back to the table.
            get { return _datasetId; }
            set { _datasetId = value; }
        }
        
        public enItemType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public Int32 ImageIndex
        {
            get { return 66; } 
        }
        
        /// <summary>
        /// Image of the region of interest of this transient path
        /// </summary>
        public Bitmap ROIImage
        {
            get
            {
                // Lazy load: while _hydrated is false, the getter calls Hydrate, which fills both
                // images and _tpds in one query. If no row matches, the image stays null and the
                // next access queries again.
                if (_hydrated)
                {
                    return _roiImage;
                }
                else
                {
                    Hydrate();
                    return _roiImage;
                }
            }
        }

        /// <summary>
        /// Follows the same lazy pattern as ROIImage. The image is decoded from the PlotImage
        /// column in Hydrate.
        /// </summary>
        public Bitmap PlotImage
        {
            get
            {
                if (_hydrated)
                {
                    return _plotImage;
                }
                else
                {
                    Hydrate();
                    return _plotImage;
                }
            }
        }

        public Single RPM { get { return _rpm;} }
        public int DatabaseID
        {
            get { return _dbID; }              
        }

        /// <summary>
        /// A transient path is a leaf, so Children is always null and assignments are ignored.
        /// </summary>
        public List<IItem> Children
        {
            get
            { 
                return null;
            }
            set { ; }
        }

        public IItem Parent
        {
            get { return _parent; }
            // Setting Parent changes only the in-memory link. Move is what rewrites the parent
            // columns in the table.
            set { _parent = value; }
        }

        public virtual string Name
        {
            get 
            {
                // When no name is stored, the display name falls back to the path's date in local
                // time, formatted with the current culture's short date and long time patterns.
                // Dates read by ReadTransientPathProperties are already Local, and ToLocalTime
                // leaves such values unchanged.
                if (string.IsNullOrEmpty(_name))
                {
                    DateTime dt = _transientPathDate.ToLocalTime();
                    return dt.ToShortDateString() + " " + dt.ToLongTimeString();
                }              
                return _name;
            }
            // Setting the name changes only memory. Update writes the raw _name to the database.
            set { _name = value; }
        }

        public string Description
        {
            get { return _description; }
            // Like Name, the description is persisted only when Update is called.
            set { _description = value; }
        }

        /// <summary>
        /// This getter and the data getters below all read from _tpds, calling Hydrate first when
        /// the path is not loaded yet. One query therefore serves every property until Dehydrate is
        /// called.
        /// </summary>
        public enAmplitudeUnits Units
        {
            get
            {
                if (_hydrated)
                {
                    return _tpds.Units;
                }
                else
                {
                    Hydrate();
                    return _tpds.Units;
                }
            }
        }

        public double DeltaTime
        {
            get
            {
                if (_hydrated)
                {
                    return _tpds.DeltaTime;
                }
                else
                {
                    Hydrate();
                    return _tpds.DeltaTime;
                }
            }
        }
        
        /// <summary>
        /// DataX and DataY are the arrays that the data struct exposes after the lazy load. They
        /// come from the serialized XML, not from separate table columns.
        /// </summary>
        public Single[] DataX
        {
            get
            {
                if (_hydrated)
                {
                    return _tpds.DataX;
                }
                else
                {
                    Hydrate();
                    return _tpds.DataX;
                }
            }
        }

        public Single[] DataY
        {
            get
            {
                if (_hydrated)
                {
                    return _tpds.DataY;
                }
                else
                {
                    Hydrate();
                    return _tpds.DataY;
                }
            }
        }

        /// <summary>
        /// StartIdx and EndIdx live only in the serialized data struct. The insert in
        /// AddTransientPath writes no column for them.
        /// </summary>
        public int StartIdx
        {
            get
            {
                if (_hydrated)
                {
                    return _tpds.StartIdx;
                }
                else
                {
                    Hydrate();
                    return _tpds.StartIdx;
                }
            }
        }
        
        public int EndIdx
        {
            get
            {
                if (_hydrated)
                {
                    return _tpds.EndIdx;
                }
                else
                {
                    Hydrate();
                    return _tpds.EndIdx;
                }
            }
        }

        /// <summary>
        /// UnitString and Units are stored side by side in the data struct. AddTransientPath fills
        /// them from separate arguments, strUnits and ampUnits.
        /// </summary>
        public string UnitString
        {
            get
            {
                if (_hydrated)
                {
                    return _tpds.UnitString;
                }
                else
                {
                    Hydrate();
                    return _tpds.UnitString;
                }
            }
        }

        /// <summary>
        /// Returned straight from the header field, without hydrating.
        /// </summary>
        public DateTime Date { get { return _transientPathDate; } }

        /// <summary>
        /// AddTransientPath also writes the orientation to its own Orientation column as an
        /// integer, but this getter reads only the value held in the data struct.
        /// </summary>
        public ROIOrientation Orientation
        {
            get
            {
                if (_hydrated)
                {
                    return _tpds.Orientation;
                }
                else
                {
                    Hydrate();
                    return _tpds.Orientation;
                }
            }
        }

        /// <summary>
        /// IsLongTerm has no column in the insert, so it exists only inside the serialized data
        /// struct.
        /// </summary>
        public bool IsLongTerm
        {
            get
            {
                if (_hydrated)
                {
                    return _tpds.IsLongTerm;
                }
                else
                {
                    Hydrate();
                    return _tpds.IsLongTerm;
                }
            }
        }

        /// <summary>
        /// Always -1 for a transient path.
        /// </summary>
        public Int64 SizeOnDisk { get { return -1; } }

        public Guid RecordingID
        {
            get { return _recordingID; }
            set { _recordingID = value; }
        }  
        
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Fetch all transient paths
        /// </summary>
        /// <returns></returns>
        internal static List<TransientPath> GetTransientPaths(IItem parent)
        {
            // Loads header rows for every transient path under the given parent without hydrating
            // any of them. If a SQLiteException occurs, the paths read before it are still
            // returned and the error is dropped.
            List<TransientPath> paths = new List<TransientPath>();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();
                    int id;
                    string sql;
                    // A MeasurementLocation parent is matched on ParentMeasLocId. Any other parent
                    // is cast to Job and matched on ParentJobId using that job's TableId.
                    if (parent is MeasurementLocation)
                    {
                        id = (parent as MeasurementLocation).TableId;
                        sql = "SELECT * FROM TransientPath WHERE ParentMeasLocId = @ParentId";
                    }
                    else
                    {
                        id = (parent as Job).TableId;
                        sql = "SELECT * FROM TransientPath WHERE ParentJobId = @ParentId";
                    }

                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    {
                        cmd.Parameters.AddWithValue("@ParentId", id.ToString());
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                int _id;
                                Guid _guid;
                                Guid _datasetId;

                                int parentMeasLocId;
                                int parentJobId;
                                DateTime _transientPathDate;
                                float rpm;
                                string name;
                                string desc;
                                Guid recordingID;

                                // Both parent ids are read here but not used, because the caller's
                                // parent object is attached to every path.
                                ReadTransientPathProperties(reader, out _id, out _datasetId, out parentMeasLocId, out parentJobId, out _transientPathDate,
                                    out _guid, out rpm, out name, out desc, out recordingID);
                                // Each path receives the passed parent, so its _dbID is that
                                // parent's DatabaseID and its later queries use the same database.
                                TransientPath tp = new TransientPath(_id, _guid, _datasetId, parent, _transientPathDate, rpm, name, desc, recordingID);
                                paths.Add(tp);
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (SQLiteException ex)
            {
                ex.ToString();
            }

            return paths;
        }

        /// <summary>
        /// Delete transient path
        /// </summary> 
        /// <returns></returns>
        public void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
        {
            // Removes only the TransientPath row whose TransientPathId equals _id. The in-memory
            // object, its parent link and any loaded data stay as they are.
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    //delete transient path
                    cmd.CommandText = "DELETE FROM TransientPath WHERE TransientPathId = @Id";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@Id", _id);

                    // Update database
                    try
                    {
                        // A SQLiteException from the delete is caught and dropped, and Delete
                        // returns normally either way.
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                    }
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Update transient path name and description
        /// </summary>
        public void Update()
        {
            // Writes only Name and Description, using the raw _name field rather than the
            // date-based fallback that the Name getter shows.
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "UPDATE TransientPath SET Name = @Name, Description = @Desc WHERE TransientPathId = @Id";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@Name", _name);
                    cmd.Parameters.AddWithValue("@Desc", _description);
                    cmd.Parameters.AddWithValue("@Id", _id);

                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                    }
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Fetch the trans path info again
        /// </summary>
        public void Refresh()
        {
            // Reloads only the name from the row matched by _id; the description, date and data
            // keep their in-memory values. HasRows reports whether the query returned any row, so
            // a missing row leaves _name unchanged.
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM TransientPath WHERE TransientPathID = @Id", conn))
                    {
                        cmd.Parameters.AddWithValue("@Id", _id.ToString());
                        using (SQLiteDataReader rdr = cmd.ExecuteReader())
                        {
                            rdr.Read();
                            if (rdr.HasRows)
                            {
                                _name = rdr["Name"].ToString();
                            }
                        }
                    }

                    conn.Close();
                }
            }
            catch (SQLiteException ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Find transient data from the given id and company
        /// </summary>
        /// <param name="transientPathId"></param>
        /// <param name="company"></param>
        /// <returns></returns>
        public static TransientPath FindTransientPathFromId(Guid transientPathId, IItem company)
        {
            // Make sql string
            string sql = "SELECT * FROM TransientPath WHERE Guid = @Guid";

            // Return trans path
            TransientPath tp = null;

            // Open connection
            try
            {
                // Open connection
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(company.DatabaseID), true))
                {
                    // Looks the row up by Guid in the company's database. Returns null when no row
                    // matches or a SQLiteException occurs.
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    {
                        cmd.Parameters.AddWithValue("@Guid", transientPathId.ToString());
                        using (SQLiteDataReader rdr = cmd.ExecuteReader())
                        {
                            rdr.Read();
                            if (rdr.HasRows)
                            {
                                int _id;
                                Guid _guid;
                                Guid _datasetId;
                                int parentMeasLocId;
                                int parentJobId;
                                DateTime _transientPathDate;
                                string name;
                                string desc;
                                float rpm;
                                Guid recordingID;

                                // Read in transient path properties
                                ReadTransientPathProperties(rdr, out _id, out _datasetId, out parentMeasLocId, out parentJobId, out _transientPathDate, 
                                    out _guid, out rpm, out name, out desc, out recordingID);
                                // Unlike GetTransientPaths, this rebuilds the parent object from
                                // the row's two parent ids, where -1 marks an empty column.
                                // HierarchyHelper.DataParentBuilder does this on the same open
                                // connection.
                                IItem parentItem = HierarchyHelper.DataParentBuilder(parentMeasLocId, parentJobId, conn, company);

                                // Make trans path
                                tp = new TransientPath(_id, _guid, _datasetId, parentItem, _transientPathDate, rpm, name, desc, recordingID);
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (SQLiteException ex)
            {
                ex.ToString();
            }
            
            return tp;
        }

        /// <summary>
        /// Fetch relevant data from DB
        /// </summary>
        private void Hydrate()
        {
            // Make sql string
            string sql = "SELECT * FROM TransientPath WHERE Guid = @Guid";
            // Fetches the full row by Guid and loads the XML data struct and both images. The
            // header fields (name, date, parent) are not reread.
            try
            {
                // Open connection
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(this.DatabaseID), true))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    {
                        // this.Id is the Guid key, and this.DatabaseID is the database ID captured
                        // from the parent at construction.
                        cmd.Parameters.AddWithValue("@Guid", this.Id.ToString());
                        using (SQLiteDataReader rdr = cmd.ExecuteReader())
                        {
                            rdr.Read();
                            if (rdr.HasRows)
                            {
                                // Set before the XML and images are read, so the path counts as
                                // loaded as soon as its row exists.
                                _hydrated = true;

                                _transientPathXML = rdr["TransientPathXML"].ToString();
                                _tpds = TransientPathDataStruct.Deserialize(_transientPathXML);

                                // Pull out _roiImage
                                byte[] imageData;

                                // Get image from ROIImage blob
                                try
                                {
                                    // A NULL blob comes back from the reader as DBNull.Value, and
                                    // casting that to byte[] throws InvalidCastException. The
                                    // catch turns this into a null ROI image.
                                    imageData = (byte[])rdr["ROIImage"];
                                    if (imageData != null)
                                    {
                                        _roiImage = SerializationHelper.ByteArrayToImage(imageData);
                                    }
                                    else
                                    {
                                        _roiImage = null;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ex.ToString();
                                    _roiImage = null;
                                }

                                // Pull out _plotImage
                                try
                                {
                                    // The plot image is decoded the same way in its own try block,
                                    // so a failure with one image does not affect the other.
                                    imageData = (byte[])rdr["PlotImage"];
                                    if (imageData != null)
                                    {
                                        _plotImage = SerializationHelper.ByteArrayToImage(imageData);
                                    }
                                    else
                                    {
                                        _plotImage = null;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ex.ToString();
                                    _plotImage = null;
                                }
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (SQLiteException ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Free up database intensive data while keeping header info
        /// </summary>
        public void Dehydrate()
        {
            // Disposes both bitmaps and drops the data struct and XML while keeping the header
            // fields, so the next lazy getter reloads everything through Hydrate. Any Bitmap
            // obtained earlier from ROIImage or PlotImage is disposed here, so callers must not
            // use it afterwards.
            try
            {
                if (_plotImage != null)
                {
                    _plotImage.Dispose();
                    _plotImage = null;
                }

                if (_roiImage != null)
                {
                    _roiImage.Dispose();
                    _roiImage = null;
                }

                _tpds = null;
                _transientPathXML = null;

                _hydrated = false;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Cut and paste for transient path
        /// </summary>
        /// <param name="destination"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public IItem Paste(IItem destination, enCutCopyType type)
        {
            // Only a cut is handled: it moves this same object under the destination and returns
            // it. Every other cut/copy type returns null and changes nothing.
            if (type == enCutCopyType.CutItem)
            {
                Move(destination);
                return this;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Move transient path does not recalc _index based on parent completely replace
        /// </summary>
        /// <param name="destination"></param>
        internal void Move(IItem destination)
        {
            // Make sql string
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                // Resolves the destination's integer row id from its Guid, then rewrites this
                // path's parent columns on the connection for _dbID. After the lookup, _parent is
                // set to the destination.
                conn.Open();
                string sql;
                string idColumn;
                // A MeasurementLocation destination is looked up in MeasurementLocations. Any
                // other destination is treated as a Job and looked up in Jobs.
                if (destination is MeasurementLocation)
                {
                    sql = "SELECT * FROM MeasurementLocations WHERE Guid = @Guid";
                    idColumn = "MeasLocID";
                }
                else
                {
                    sql = "SELECT * FROM Jobs WHERE Guid = @Guid";
                    idColumn = "JobID";
                }

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    // The destination is matched by the string form of its Guid, the same form
                    // used when rows are inserted.
                    cmd.Parameters.AddWithValue("@Guid", destination.Id.ToString());
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        rdr.Read();
                        if (rdr.HasRows)
                        {
                            // The ID is written into the parent column matching the destination
                            // type, and the other parent column is cleared.
                            int parentID = int.Parse(rdr[idColumn].ToString());

                            // Update database
                            using (SQLiteCommand updater = new SQLiteCommand(conn))
                            {
                                if (parentID >= 0)
                                {
                                    if (destination is MeasurementLocation)
                                        updater.CommandText = "UPDATE TransientPath SET ParentMeasLocID = @ParentID, ParentJobID = NULL WHERE TransientPathId = @Id";
                                    else
                                        updater.CommandText = "UPDATE TransientPath SET ParentJobID = @ParentID, ParentMeasLocID = NULL WHERE TransientPathId = @Id";
                                    updater.Prepare();
                                    updater.Parameters.AddWithValue("@ParentID", parentID);
                                    updater.Parameters.AddWithValue("@Id", _id);
                                }

                                // Update database
                                try
                                {
                                    // A SQLiteException from the update is caught and dropped.
                                    updater.ExecuteNonQuery();
                                }
                                catch (SQLiteException ex)
                                {
                                    ex.ToString();
                                }
                            }
                        }
                    }
                }

                // Set _parent
                _parent = destination;
                conn.Close();
            }
        }

        /// <summary>
        /// Get default sorted children data
        /// </summary>
        /// <returns></returns>
        public List<IItem> GetChildren()
        {
            // As a leaf, this always returns null, like Children.
            return null;
        }

        /// <summary>
        /// Find parent ID of the transient path in the data tree
        /// </summary>
        /// <param name="transientPathId"></param>
        /// <param name="company"></param>
        /// <returns></returns>
        public static Guid FindParentId(Guid transientPathId, IItem company)
        {
            // Returns the Guid of the path's parent row. It returns Guid.Empty when the path row
            // or the parent row is missing, or when a SQLiteException occurs.
            Guid parentID = new Guid();
            try
            {
                // Open connection
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(company.DatabaseID), true))
                {
                    conn.Open();

                    // In SQL, IS compares like = but also treats two NULLs as equal. The Guid is
                    // bound as its string form.
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM TransientPath WHERE Guid IS @Guid", conn))
                    {
                        cmd.Parameters.AddWithValue("@Guid", transientPathId.ToString());
                        using (SQLiteDataReader rdr = cmd.ExecuteReader())
                        {
                            rdr.Read();
                            if (rdr.HasRows)
                            {
                                // Determine parent type MeasLocation vs. Job
                                string ss = rdr["ParentMeasLocID"].ToString();
                                string sql;
                                int parentTableId;
                                // A non-empty ParentMeasLocID means the parent is a measurement
                                // location. Otherwise ParentJobID is parsed and the parent is
                                // looked up in Jobs.
                                if (!string.IsNullOrEmpty(ss))
                                {
                                    parentTableId = int.Parse(ss);
                                    sql = "SELECT * FROM MeasurementLocations WHERE MeasLocID = @ParentId";
                                }
                                else
                                {
                                    parentTableId = int.Parse(rdr["ParentJobID"].ToString());
                                    sql = "SELECT * FROM Jobs WHERE JobID = @ParentId";
                                }

                                // This second query runs on the same connection while the first
                                // reader is still open.
                                using (SQLiteCommand cmd2 = new SQLiteCommand(sql, conn))
                                {
                                    cmd2.Parameters.AddWithValue("@ParentId", parentTableId.ToString());
                                    using (SQLiteDataReader rdr2 = cmd2.ExecuteReader())
                                    {
                                        rdr2.Read();
                                        if (rdr2.HasRows)
                                        {
                                            // The parent's Guid column is read as text and parsed
                                            // into a Guid.
                                            parentID = new Guid(rdr2["Guid"].ToString());
                                        }
                                    }
                                }
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (SQLiteException ex)
            {
                ex.ToString();
            }
            return parentID;
        }

        public void VerifyChildOrder()
        {
            // Leaf node no child order to verify
        }


        /// <summary>
        /// Utility routine to read transient path specific reader accessors
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="id"></param>
        /// <param name="datasetId"></param>
        /// <param name="parentMeasLocId"></param>
        /// <param name="parentJobId"></param>
        /// <param name="transientPathDate"></param>
        /// <param name="guid"></param>
        /// <param name="rpm"></param>
        /// <param name="name"></param>
        /// <param name="desc"></param>
        /// <param name="recordingID"></param>
        public static void ReadTransientPathProperties(SQLiteDataReader reader, out int id, out Guid datasetId, out int parentMeasLocId,
            out int parentJobId, out DateTime transientPathDate, out Guid guid, out float rpm, out string name, out string desc, out Guid recordingID)
        {
            // Parses the current reader row into the header fields that the constructor takes. The
            // reader must already be positioned on a row, and the Guid, DatasetId and RecordingID
            // columns must hold parseable Guid strings.
            id = int.Parse(reader["TransientPathID"].ToString());
            guid = new Guid(reader["Guid"].ToString());
            datasetId = new Guid(reader["DatasetId"].ToString());
            name = reader["Name"].ToString();
            desc = reader["Description"].ToString();

            string p;
            string c;
            p = reader["ParentMeasLocID"].ToString();
            c = reader["ParentJobID"].ToString();

            // -1 marks a parent column that was NULL or empty. For example, ParentMeasLocID "7"
            // with an empty ParentJobID gives parentMeasLocId 7 and parentJobId -1.
            parentMeasLocId = -1;
            parentJobId = -1;
            if (!string.IsNullOrEmpty(p))
            {
                parentMeasLocId = int.Parse(p);
            }

            if (!string.IsNullOrEmpty(c))
            {
                parentJobId = int.Parse(c);
            }

            // The column holds DateTime ticks, as AddTransientPath writes them from date.Ticks.
            // new DateTime(long) always has Kind Unspecified, so this branch always runs: the
            // ticks are taken as UTC and converted to local time. For example, 12:00 in ticks read
            // on a UTC+2 machine gives 14:00 Local.
            transientPathDate = new DateTime((long.Parse(reader["TransientPathDateTime"].ToString())));
            if (transientPathDate.Kind == DateTimeKind.Unspecified)
            {
                transientPathDate = DateTime.SpecifyKind(transientPathDate, DateTimeKind.Utc);
                transientPathDate = transientPathDate.ToLocalTime();
            }            
            
            // RPM goes through its string form and Convert.ToSingle, which parses using the
            // current culture.
            rpm = Convert.ToSingle(reader["RPM"].ToString());
            recordingID = new Guid(reader["RecordingID"].ToString());

        }

        /// <summary>
        /// Insert transient path record
        /// </summary>
        /// <returns></returns>
        public static TransientPath AddTransientPath(Guid datasetId, DateTime date, Single[] dataX, Single[] dataY, int startIdx, int endIdx, double deltaTime, enAmplitudeUnits ampUnits,
            string strUnits, IItem parent, Bitmap plotImage, Bitmap roiImage, Single rpm, string name, Guid recordingID, ROIOrientation orientation, bool isLongTerm)
        {
            // Inserts a new row under the parent with a freshly generated Guid and returns a
            // header-only path for it. Returns null if the insert raises SQLiteException.
            Guid guid = Guid.NewGuid();
            // Return transient path
            TransientPath tp = null;

            // Make transient path
            TransientPathDataStruct tpds = new TransientPathDataStruct(dataX, dataY, startIdx, endIdx, deltaTime, ampUnits, strUnits, orientation, isLongTerm);

            // Serialize TransientPathXML
            string pathXML = tpds.Serialize();

            // Turn Images into byte array
            byte[] roiData = null;
            // Here the ROI image is stored at enImageSize.Small, while the overload that takes a
            // Guid stores it at enImageSize.Medium; the plot image is Medium in both. A null image
            // leaves its parameter null.
            if (roiImage != null)
                roiData = SerializationHelper.BitmapToByteArray(roiImage, enImageSize.Small);
            byte[] plotData = null;
            if (plotImage != null)
                plotData = SerializationHelper.BitmapToByteArray(plotImage, enImageSize.Medium);

            // Open connection for trans path data
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
            {
                conn.Open();
                // FindParentID resolves the parent's row id by Guid on this same connection. If no
                // parent row matches, -1 is bound as the parent id.
                int parentID = FindParentID(conn, parent);

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    string parentIdString;
                    // The parent id goes into the column that matches the parent's type. The other
                    // parent column is not named in the insert.
                    if (parent is MeasurementLocation)
                        parentIdString = "ParentMeasLocID";
                    else
                        parentIdString = "ParentJobID";

                    cmd.CommandText = "INSERT INTO TransientPath(Guid, DatasetId, " + parentIdString +
                        ", TransientPathDateTime, TRansientPathXML, PlotImage, ROIImage, RPM, Orientation, Name, Description, RecordingID) " +
                        "VALUES (@Guid, @Dataset, @Parent, @Date, @XML, @Plot, @ROI, @Speed, @Orient, @Name, @Desc, @RecID)";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@Guid", guid.ToString());
                    cmd.Parameters.AddWithValue("@Dataset", datasetId.ToString());
                    cmd.Parameters.AddWithValue("@Parent", parentID);
                    // Stored as raw ticks, whatever the date's kind; ReadTransientPathProperties
                    // later treats them as UTC.
                    cmd.Parameters.AddWithValue("@Date", date.Ticks);
                    cmd.Parameters.AddWithValue("@XML", pathXML);
                    cmd.Parameters.AddWithValue("@Plot", plotData);
                    cmd.Parameters.AddWithValue("@ROI", roiData);
                    cmd.Parameters.AddWithValue("@Speed", rpm);
                    cmd.Parameters.AddWithValue("@Orient", (int)orientation);
                    cmd.Parameters.AddWithValue("@Name", name);
                    // Description always starts empty; Update can change it later.
                    cmd.Parameters.AddWithValue("@Desc", string.Empty);
                    cmd.Parameters.AddWithValue("@RecID", recordingID.ToString());

                    // Update database
                    try
                    {
                        // LastInsertRowId is this row's TransientPathID. It is cast from long to
                        // int and becomes TableId of the returned path.
                        cmd.ExecuteNonQuery();
                        // Create transient path object
                        tp = new TransientPath((int)conn.LastInsertRowId, guid, datasetId, parent, date, rpm, name, string.Empty, recordingID);
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                    }
                }

                conn.Close();
            }
            return tp;
        }

        /// <summary>
        /// Version that forces a guid on the created transient path.
        /// </summary>
        /// <param name="datasetId"></param>
        /// <param name="date"></param>
        /// <param name="dataX"></param>
        /// <param name="dataY"></param>
        /// <param name="startIdx"></param>
        /// <param name="endIdx"></param>
        /// <param name="deltaTime"></param>
        /// <param name="ampUnits"></param>
        /// <param name="strUnits"></param>
        /// <param name="parent"></param>
        /// <param name="plotImage"></param>
        /// <param name="roiImage"></param>
        /// <param name="rpm"></param>
        /// <param name="name"></param>
        /// <param name="recordingID"></param>
        /// <param name="guid"></param>
        /// <param name="orientation"></param>
        /// <param name="isLongTerm"></param>
        /// <returns></returns>
        public static TransientPath AddTransientPath(Guid datasetId, DateTime date, Single[] dataX, Single[] dataY, int startIdx, int endIdx, double deltaTime, enAmplitudeUnits ampUnits,
                        string strUnits, IItem parent, Bitmap plotImage, Bitmap roiImage, Single rpm, string name, Guid recordingID, Guid guid, ROIOrientation orientation, bool isLongTerm)
        {
            // Return transient path
            TransientPath tp = null;

            // Make transient path
            TransientPathDataStruct tpds = new TransientPathDataStruct(dataX, dataY, startIdx, endIdx, deltaTime, ampUnits, strUnits, orientation, isLongTerm);

            // Serialize TransientPathXML
            string pathXML = tpds.Serialize();

            // Turn Images into byte array
            byte[] roiData = null;
            if (roiImage != null)
                roiData = SerializationHelper.BitmapToByteArray(roiImage, enImageSize.Medium);
            byte[] plotData = null;
            if (plotImage != null)
                plotData = SerializationHelper.BitmapToByteArray(plotImage, enImageSize.Medium);

            // Follows the same steps as the other overload, except that the caller's guid is
            // stored and given to the returned path instead of a new one.
            Guid temp = guid;
            // Open connection for trans path data
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
            {
                conn.Open();
                int parentID = FindParentID(conn, parent);

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    string parentIdString;
                    if (parent is MeasurementLocation)
                        parentIdString = "ParentMeasLocID";
                    else
                        parentIdString = "ParentJobID";
                    cmd.CommandText = "INSERT INTO TransientPath(Guid, DatasetId, " + parentIdString +
                        ", TransientPathDateTime, TransientPathXML, PlotImage, ROIImage, RPM, Orientation, Name, Description, RecordingID) " +
                        "VALUES (@Guid, @Dataset, @Parent, @Date, @XML, @Plot, @ROI, @Speed, @Orient, @Name, @Desc, @RecID)";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@Guid", temp.ToString());
                    cmd.Parameters.AddWithValue("@Dataset", datasetId.ToString());
                    cmd.Parameters.AddWithValue("@Parent", parentID);
                    cmd.Parameters.AddWithValue("@Date", date.Ticks);
                    cmd.Parameters.AddWithValue("@XML", pathXML);
                    cmd.Parameters.AddWithValue("@Plot", plotData);
                    cmd.Parameters.AddWithValue("@ROI", roiData);
                    cmd.Parameters.AddWithValue("@Speed", rpm);
                    cmd.Parameters.AddWithValue("@Orient", (int)orientation);
                    cmd.Parameters.AddWithValue("@Name", name);
                    cmd.Parameters.AddWithValue("@Desc", string.Empty);
                    cmd.Parameters.AddWithValue("@RecID", recordingID.ToString());

                    // Update database
                    try
                    {
                        cmd.ExecuteNonQuery();
                        // Create transient path object
                        tp = new TransientPath((int)conn.LastInsertRowId, guid, datasetId, parent, date, rpm, name, string.Empty, recordingID);
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                    }
                }

                conn.Close();
            }
            return tp;
        }

        /// <summary>
        /// Find the db ID of the parent of this transient path
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        static int FindParentID(SQLiteConnection conn, IItem parent)
        {
            // Starts at -1 and keeps that value when no row matches the parent's Guid. Parents
            // that are not a MeasurementLocation are looked up in Jobs.
            int id = -1;
            if (parent is MeasurementLocation)
            {
                // Translate Guid to string to conform to SQLite intricacies
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM MeasurementLocations WHERE Guid = @Guid", conn))
                {
                    cmd.Parameters.AddWithValue("@Guid", parent.Id.ToString());
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        rdr.Read();
                        if (rdr.HasRows)
                        {
                            id = int.Parse(rdr["MeasLocID"].ToString());
                        }
                    }
                }
            }
            else 
            {
                // Translate Guid to string to conform to SQLite intricacies
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM Jobs WHERE Guid = @Guid", conn))
                {
                    cmd.Parameters.AddWithValue("@Guid", parent.Id.ToString());
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        rdr.Read();
                        if (rdr.HasRows)
                        {
                            id = int.Parse(rdr["JobID"].ToString());
                        }
                    }
                }
            }
            return id;
        }



        #endregion Public Methods

        #region UniformItem IItem implementation
        public bool VisibleInHierarchy
        {
            get
            {
                // Transient paths are always shown in the hierarchy, and the setter ignores
                // assignments.
                return true;
            }
            set { ; }
        }
        #endregion


    }
}
