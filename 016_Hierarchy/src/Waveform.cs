/*
 * Represents one stored waveform as a leaf item of the hierarchy, backed by a row of the SQLite
 * Waveform table. Constructors keep only the light columns (ids, date, RPM, name, description).
 * The sample data, its units and the two images are loaded lazily by Hydrate the first time a
 * getter needs them. Dehydrate drops them again, so the next getter reloads them. Static methods
 * insert rows (AddWaveform), list the rows under a measurement location or job (GetWaveforms) and
 * look a row up by Guid, all parsing columns through ReadWaveformProperties. Where a
 * SQLiteException is caught it is discarded, so failures show only as empty lists, nulls or
 * unchanged rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data.SQLite;
using QUAVIREX.Common;
using ImageAccess;

namespace Hierarchy
{
    public class Waveform : IItem, IBlockDataItem
    {
        /// <summary>
        /// Integer WaveformId key of the row. Delete, Update, Refresh and Move select the row by
        /// this value.
        /// </summary>
        private int _id;
        private enItemType _type;
        /// <summary>
        /// Guid stored as text in the Guid column. Hydrate and the static lookups find the row by
        /// this value, not by _id.
        /// </summary>
        private Guid _guid;
        /// <summary>
        /// Database index passed to HierarchyAccess.GetConnectionString. It is taken from the
        /// parent at construction and never changed afterwards, not even by Move.
        /// </summary>
        private int _dbID;
        private Guid _datasetId;
        private IItem _parent;
        private DateTime _wfrmDate;
        /// <summary>
        /// Raw XML from the WfrmXML column, kept beside its parsed form _wds. Hydrate sets both and
        /// Dehydrate clears both.
        /// </summary>
        private string _waveformXML;
        private Bitmap _plotImage;
        private Bitmap _roiImage;
        private float _rpm;
        private string _name;
        private string _description;
        private Guid _recordingID;
        /// <summary>
        /// True once Hydrate has found the row and filled _wds and the images. The lazy getters
        /// test it to decide whether to query the database.
        /// </summary>
        private bool _hydrated;
        private WaveformDataStruct _wds;

        #region Constructors

        //copy constructor
        public Waveform(Waveform wfrm)
        {
            // The source must hold its samples and images before they are copied, otherwise this
            // copy would read back nulls and mark itself hydrated.
            wfrm.Hydrate();//make sure it's hydrated
            // _id and _guid are copied unchanged, so the copy refers to the same database row.
            // Delete, Update or Move on either object acts on that single row.
            this._id = wfrm._id;
            this._type = wfrm._type;
            this._guid = wfrm._guid;
            this._dbID = wfrm._dbID;
            this._datasetId = wfrm._datasetId;
            // The parent object is shared by reference, so both copies sit under the same parent
            // instance.
            this._parent = wfrm._parent;
            this._wfrmDate = wfrm._wfrmDate;
            this._waveformXML = wfrm._waveformXML;
            // Both images are copied into new bitmaps, so a Dehydrate on either object leaves the
            // other one's bitmaps intact.
            this._roiImage = wfrm._roiImage != null ? new Bitmap(wfrm._roiImage) : null;
            this._plotImage = wfrm._plotImage != null ? new Bitmap(wfrm._plotImage) : null;
            this._rpm = wfrm._rpm;
            this._name = wfrm._name;
            this._description = wfrm._description;
            this._recordingID = wfrm._recordingID;
            // The sample data and images get their own copies here; the rest of the state is
            // copied as plain values or shared references.
            this._hydrated = true;
            this._wds = new WaveformDataStruct(wfrm._wds);
        }

        /// <summary>
        /// Builds an unhydrated waveform from column values already read and does not touch the
        /// database. With a null parent, _dbID keeps its default 0, which the later database calls
        /// then pass to GetConnectionString.
        /// </summary>
        public Waveform(int id, Guid guid, Guid datasetId, IItem parent, DateTime wfrmDate, float rpm, string name, string desc, Guid recordingID)
        {
            this._id = id;
            this._type = enItemType.Waveform;
            this._guid = guid;
            if (parent != null)
                this._dbID = parent.DatabaseID;
            this._datasetId = datasetId;
            this._parent = parent;
            this._wfrmDate = wfrmDate;
            this._rpm = rpm;
            this._name = name;
            this._description = desc;
            this._recordingID = recordingID;
            this._hydrated = false;
        }
        #endregion

        #region IBlockDataItem Members

        /// <summary>
        /// Id is the row's Guid, not its table key. Setting it changes which row Hydrate loads,
        /// while Delete and Update still act on the row given by _id.
        /// </summary>
        public Guid Id
        {
            get
            {
                return _guid;
            }
            set
            {
                _guid = value;
            }
        }

        /// <summary>
        /// Exposes the integer WaveformId key used by the row-level commands below.
        /// </summary>
        internal int TableId
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public Guid DatasetId
        {
            get
            {
                return _datasetId;
            }
            set
            {
                _datasetId = value;
            }
        }        

        public enItemType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public int ImageIndex
        {
            get
            {
                return (int)enSmallHierarchyImageIndexes.Waveform;
            }
        }

        /// <summary>
        /// Loads the row on first access. If no row matches the Guid, _hydrated stays false, null
        /// is returned and the next access queries again. The Bitmap returned is the cached
        /// instance and Dehydrate disposes it, so callers must not keep it past that call.
        /// </summary>
        public Bitmap ROIImage
        {
            get
            {
                if (this._hydrated)
                    return this._roiImage;
                else
                {                    
                    this.Hydrate();                    
                    return this._roiImage;
                }
            }
        }

        /// <summary>
        /// Lazily loaded the same way as ROIImage; the returned Bitmap is also disposed by
        /// Dehydrate.
        /// </summary>
        public Bitmap PlotImage
        {
            get
            {
                if (this._hydrated)
                    return this._plotImage;
                else
                {                    
                    this.Hydrate();                    
                    return this._plotImage;
                }
            }
        }

        /// <summary>
        /// Comes from the RPM column read at construction, not from the hydrated data, so reading
        /// it never queries the database.
        /// </summary>
        public float RPM
        {
            get
            {
                return this._rpm;
            }
        }

        /// <summary>
        /// Taken from the parent when the object was built.
        /// </summary>
        public int DatabaseID
        {
            get
            {
                return _dbID;
            }            
        }

        //You cannot get the children of a waveform
        public List<IItem> Children
        {
            // Returns null rather than an empty list, so callers walking the tree must check for
            // null.
            get
            {
                return null;
            }
            set
            {
                //do nothing - you cannot add children here...
            }
        }

        public IItem Parent
        {
            get
            {
                return this._parent;
            }
            set
            {
                this._parent = value;
            }
        }

        /// <summary>
        /// With no stored name, the date is shown instead as the short date plus the long time in
        /// local time, formatted by the current culture. For example, a row whose Name column is
        /// NULL or empty displays its recording time.
        /// </summary>
        public virtual string Name
        {
            get
            {
                if (string.IsNullOrEmpty(this._name))
                {
                    // ToLocalTime leaves a Local date unchanged and treats an Unspecified one as
                    // UTC. Dates from ReadWaveformProperties are already Local, so only dates of
                    // other kinds, as passed to AddWaveform, are shifted here.
                    DateTime date = this._wfrmDate.ToLocalTime();
                    return date.ToShortDateString() + " " + date.ToLongTimeString();
                }
                else
                    return this._name;
            }
            // Changes only the in-memory name; Update writes it to the database.
            set
            {
                this._name = value;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// This getter and the ones below read from _wds, which is filled only once Hydrate has
        /// found a row with this Guid. They hydrate on demand in the same way as the image getters.
        /// </summary>
        public enAmplitudeUnits Units
        {
            get
            {
                if (this._hydrated)
                    return this._wds.Units;
                else
                {
                    Hydrate();
                    return this._wds.Units;
                }
            }
        }

        public double DeltaTime
        {
            get
            {
                if (this._hydrated)
                {
                    return this._wds.DeltaTime;
                }
                else
                {
                    Hydrate();
                    return this._wds.DeltaTime;
                }
            }
        }

        /// <summary>
        /// Returns the cached array itself, not a copy. Changes made by the caller alter this
        /// object's samples until Dehydrate or a reload, and they are never written back to the
        /// database.
        /// </summary>
        public float[] Data
        {
            get
            {
                if (this._hydrated)
                    return this._wds.Data;
                else
                {
                    Hydrate();
                    return this._wds.Data;
                }
            }
        }

        public string UnitString
        {
            get
            {
                if (this._hydrated)
                    return this._wds.UnitString;
                else
                {
                    Hydrate();
                    return this._wds.UnitString;
                }
            }
        }

        /// <summary>
        /// Kept as read or given at construction; neither Hydrate nor Refresh reloads it.
        /// </summary>
        public DateTime Date
        {
            get
            {
                return this._wfrmDate;
            }
        }

        /// <summary>
        /// Read from the deserialized XML, not from the separate Orientation column that
        /// AddWaveform also writes.
        /// </summary>
        public ROIOrientation Orientation
        {
            get
            {
                if (this._hydrated)
                    return this._wds.Orientation;
                else
                {
                    Hydrate();
                    return this._wds.Orientation;
                }
            }
        }

        public long SizeOnDisk
        {
            get
            {
                return -1;//cannot be calculated
            }
        }

        public Guid RecordingID
        {
            get
            {
                return this._recordingID;
            }
            set
            {
                this._recordingID = value;
            }
        }

        #endregion

        #region IItem Members

        /// <summary>
        /// Lists every Waveform row whose parent column equals the parent's TableId and returns
        /// them as unhydrated objects parented to the given item. A MeasurementLocation parent is
        /// matched on ParentMeasLocId, and any other item is cast to Job, so a parent of another
        /// type raises an InvalidCastException that is not caught. On a SQLiteException, the rows
        /// read so far are returned.
        /// </summary>
        internal static List<Waveform> GetWaveforms(IItem parent)
        {
            List<Waveform> wfrms = new List<Waveform>();

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();
                    string sqlSelect;
                    int parentId;
                    if (parent is MeasurementLocation)
                    {
                        parentId = ((MeasurementLocation)parent).TableId;
                        
                        sqlSelect = "SELECT * FROM Waveform WHERE ParentMeasLocId = @ParentId";
                    }
                    else //job
                    {
                        parentId = ((Job)parent).TableId;                        
                        sqlSelect = "SELECT * FROM Waveform WHERE ParentJobId = @ParentId";
                    }

                    using (SQLiteCommand cmd = new SQLiteCommand(sqlSelect, conn))
                    {
                        cmd.Parameters.AddWithValue("@ParentId", parentId);
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                int id;                                
                                Guid guid;
                                Guid datasetId;
                                int parentMeasLocId;
                                int parentJobId;
                                DateTime wfrmDate;
                                float rpm;
                                string name;
                                string desc;
                                Guid recordingID;
                                // The parent ids read here go unused, because the caller's parent
                                // object is attached directly.
                                ReadWaveformProperties(reader, out id, out datasetId, out parentMeasLocId, out parentJobId, out wfrmDate, out guid, out rpm, out name, out desc, out recordingID);

                                Waveform wfrm = new Waveform(id, guid, datasetId, parent, wfrmDate, rpm, name, desc, recordingID);
                                wfrms.Add(wfrm);
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (SQLiteException e)
            {
                e.ToString();
            }

            return wfrms;
        }

        /// <summary>
        /// Removes this waveform's row by its WaveformId and leaves the in-memory object as it is.
        /// A SQLiteException from the delete is discarded, while errors from opening the connection
        /// propagate to the caller.
        /// </summary>
        public void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(this._dbID), true))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "DELETE FROM Waveform WHERE WaveformId = @Id";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@Id", this._id);
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException e)
                    {
                        e.ToString();
                    }
                }
                conn.Close();
            }
        }

        //This will write the object's name and description to the database
        public void Update()
        {
            // Apart from this method and the parent columns changed by Move, nothing in this class
            // writes to an existing row, so RPM, the date and the sample data stay as they were
            // inserted.
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(this._dbID), true))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "UPDATE Waveform SET Name = @Name, Description = @Desc WHERE WaveformId = @Id";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@Name", this._name);
                    cmd.Parameters.AddWithValue("@Desc", this._description);
                    cmd.Parameters.AddWithValue("@Id", this._id);
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException e)
                    {
                        e.ToString();
                    }
                }
                conn.Close();
            }
        }

        //This does not create any new objects - it just updates the existing objects
        public void Refresh()
        {
            // Only Name is read again. The description, date, RPM and any hydrated data keep their
            // current values, and a missing row leaves the object unchanged.
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(this._dbID), true))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM Waveform WHERE WaveformID = @Id", conn))
                    {
                        cmd.Parameters.AddWithValue("@Id", this._id);
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            reader.Read();
                            if (reader.HasRows)
                            {
                                // A NULL Name becomes an empty string through DBNull.ToString,
                                // which makes the Name getter fall back to the date.
                                this._name = reader["Name"].ToString();
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (SQLiteException e)
            {
                e.ToString();
            }
        }

        //This will find the waveform only
        public static Waveform FindWaveformFromId(Guid wfrmId, IItem company)
        {
            // Looks the row up by its Guid text in the database of the given company item. The
            // parent is built by HierarchyHelper.DataParentBuilder from the two stored parent ids,
            // with -1 standing for a NULL column. Returns null when no row matches or when a
            // SQLiteException occurs.
            string sqlSelect = "SELECT * FROM Waveform WHERE Guid = @Guid";
            Waveform src = null;

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(company.DatabaseID), true))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlSelect, conn))
                    {
                        // Guids are written and compared as Guid.ToString text, so lookups match
                        // only rows stored in that same string form.
                        cmd.Parameters.AddWithValue("@Guid", wfrmId.ToString());
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            reader.Read();
                            if (reader.HasRows)
                            {
                                int src_id, parentMeasLocId, parentJobId;
                                Guid guid;
                                Guid datasetId;
                                DateTime wfrmDate;
                                float rpm;
                                string name;
                                string desc;
                                Guid recId;
                                ReadWaveformProperties(reader, out src_id, out datasetId, out parentMeasLocId, out parentJobId, out wfrmDate, out guid, out rpm, out name, out desc, out recId);

                                // Uses the same open connection while the reader is still
                                // positioned on the waveform row.
                                IItem parent = HierarchyHelper.DataParentBuilder(parentMeasLocId, parentJobId, conn, company);

                                src = new Waveform(src_id, guid, datasetId, parent, wfrmDate, rpm, name, desc, recId);
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (SQLiteException e)
            {
                e.ToString();
            }

            return src;
        }

        /// <summary>
        /// Loads the sample XML and both images for this Guid. _hydrated becomes true only when a
        /// row exists, so with no matching row every lazy getter calls this method again. A failure
        /// decoding one image sets only that image to null and leaves the other image and the
        /// sample data in place.
        /// </summary>
        private void Hydrate()
        {
            string sqlSelect = "SELECT * FROM Waveform WHERE Guid = @Guid";
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(this.DatabaseID), true))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlSelect, conn))
                    {
                        cmd.Parameters.AddWithValue("@Guid", this.Id.ToString());
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            reader.Read();
                            if (reader.HasRows)
                            {
                                this._hydrated = true;
                                
                                this._waveformXML = reader["WfrmXML"].ToString();
                                this._wds = WaveformDataStruct.Deserialize(this._waveformXML);

                                try
                                {
                                    // A NULL column comes back as DBNull, so the cast throws and
                                    // the catch below stores null. The null check covers a null
                                    // reference only.
                                    byte[] imageBytes = (byte[])reader["ROIImage"];
                                    if (imageBytes != null)
                                        this._roiImage = (Bitmap)SerializationHelper.ByteArrayToImage(imageBytes);
                                    else
                                        this._roiImage = null;
                                }
                                catch (Exception e)
                                {
                                    e.ToString();
                                    this._roiImage = null;
                                }

                                try
                                {
                                    byte[] imageBytes = (byte[])reader["PlotImage"];
                                    if (imageBytes != null)
                                        this._plotImage = (Bitmap)SerializationHelper.ByteArrayToImage(imageBytes);
                                    else
                                        this._plotImage = null;
                                }
                                catch (Exception e)
                                {
                                    e.ToString();
                                    this._plotImage = null;
                                }
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (SQLiteException e)
            {
                e.ToString();
            }
        }

        /// <summary>
        /// Returns the object to its unhydrated state by disposing both bitmaps and dropping the
        /// parsed and raw sample data. The next data or image getter calls Hydrate again. Bitmaps
        /// handed out earlier by ROIImage or PlotImage are disposed here, so anyone still holding
        /// them must not use them afterwards.
        /// </summary>
        public void Dehydrate()
        {
            try
            {
                if (this._plotImage != null)
                {
                    this._plotImage.Dispose();
                    this._plotImage = null;
                }
                if (this._roiImage != null)
                {
                    this._roiImage.Dispose();
                    this._roiImage = null;
                }
                this._wds = null;
                this._waveformXML = null;

                this._hydrated = false;
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        /// <summary>
        /// For a cut, the row is re-parented and the same instance is returned. Any other cut or
        /// copy type returns null with no database change.
        /// </summary>
        public IItem Paste(IItem destination, enCutCopyType type)
        {
            //we will not let you copy a waveform - just cut.
            if (type == enCutCopyType.Cut)
            {
                this.Move(destination);
                return this;
            }
            else
                return null;
        }

        /// <summary>
        /// Re-parents this row within its own database. It finds the destination's integer key by
        /// Guid in MeasurementLocations or Jobs, sets the matching parent column and clears the
        /// other, so after the update exactly one parent column is set. The connection comes from
        /// this waveform's _dbID, so the destination must live in the same database.
        /// </summary>
        internal void Move(IItem destination)
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(this._dbID), true))
            {
                conn.Open();
                string sql;                  
                string parentIdStr;
                if (destination is MeasurementLocation)
                {
                    sql = "SELECT * FROM MeasurementLocations WHERE Guid = @Guid";
                    parentIdStr = "MeasLocID";
                }
                else
                {
                    sql = "SELECT * FROM Jobs WHERE Guid = @Guid";
                    parentIdStr = "JobID";
                }

                using (SQLiteCommand findNewParentCmd = new SQLiteCommand(sql, conn))
                {
                    findNewParentCmd.Parameters.AddWithValue("@Guid", destination.Id.ToString());
                    using (SQLiteDataReader reader = findNewParentCmd.ExecuteReader())
                    {
                        reader.Read();
                        if (reader.HasRows)
                        {
                            // The key column is MeasLocID or JobID, chosen above according to the
                            // destination type.
                            int newParentId = int.Parse(reader[parentIdStr].ToString());
                            using (SQLiteCommand cmd = new SQLiteCommand(conn))
                            {
                                if (destination is MeasurementLocation)
                                {
                                    cmd.CommandText = "UPDATE Waveform SET ParentMeasLocID = @ParentID, ParentJobID = NULL WHERE WaveformId = @Id";
                                    cmd.Prepare();
                                    cmd.Parameters.AddWithValue("@ParentID", newParentId);
                                    cmd.Parameters.AddWithValue("@Id", this._id);
                                }
                                else
                                {
                                    cmd.CommandText = "UPDATE Waveform SET ParentJobID = @ParentID, ParentMeasLocID = NULL WHERE WaveformId = @Id";
                                    cmd.Prepare();
                                    cmd.Parameters.AddWithValue("@ParentID", newParentId);
                                    cmd.Parameters.AddWithValue("@Id", this._id);
                                }
                                try
                                {
                                    cmd.ExecuteNonQuery();
                                }
                                catch (SQLiteException e)
                                {
                                    e.ToString();
                                }
                            }
                        }
                    }
                }
                // _parent is assigned whether or not the destination row was found and whether or
                // not the update succeeded.
                _parent = destination;
                conn.Close();
            }
        }

        #endregion

        #region IChildsParent Members

        //do nothing - no children
        public List<IItem> GetChildren()
        {
            // Returns null rather than an empty list, as Children does.
            return null;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Returns the Guid of the row this waveform hangs under: the measurement location when
        /// ParentMeasLocID is set, otherwise the job. For example, ParentMeasLocID NULL and
        /// ParentJobID 4 select the Jobs row with JobID 4 and return its Guid. Guid.Empty means no
        /// waveform row, no parent row or a SQLiteException.
        /// </summary>
        public static Guid FindParentId(Guid waveformId, IItem company)
        {
            Guid id = Guid.Empty;

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(company.DatabaseID), true))
                {
                    conn.Open();
                    // In SQLite, IS compares like = but also matches when both sides are NULL.
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM Waveform WHERE Guid IS @Guid", conn))
                    {
                        cmd.Parameters.AddWithValue("@Guid", waveformId.ToString());
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            reader.Read();
                            if (reader.HasRows)
                            {
                                string parentMeasLocIdStr = reader["ParentMeasLocID"].ToString();
                                string sql;
                                int parentRowId;
                                if (!string.IsNullOrEmpty(parentMeasLocIdStr))
                                {
                                    int parentMeasLocId = int.Parse(parentMeasLocIdStr);
                                    sql = "SELECT * FROM MeasurementLocations WHERE MeasLocID = @ParentId";
                                    parentRowId = parentMeasLocId;
                                }
                                else
                                {
                                    // This branch needs ParentJobID to hold a number whenever
                                    // ParentMeasLocID is NULL, because int.Parse is given the
                                    // column text directly.
                                    int parentJobId = int.Parse(reader["ParentJobID"].ToString());
                                    sql = "SELECT * FROM Jobs WHERE JobID = @ParentId";
                                    parentRowId = parentJobId;
                                }
                                using (SQLiteCommand cmdParent = new SQLiteCommand(sql, conn))
                                {
                                    cmdParent.Parameters.AddWithValue("@ParentId", parentRowId);
                                    using (SQLiteDataReader parentReader = cmdParent.ExecuteReader())
                                    {
                                        parentReader.Read();
                                        if (parentReader.HasRows)
                                        {
                                            id = new Guid(parentReader["Guid"].ToString());
                                        }
                                    }
                                }
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (SQLiteException e)
            {
                e.ToString();
            }

            return id;
        }

        #endregion        

        public void VerifyChildOrder()
        {
            //Waveform has no children to verify - do nothing!
        }

        /// <summary>
        /// Parses the shared columns of one Waveform row from a reader already positioned on it;
        /// the sample XML and images are not read here. Values pass through ToString, so a NULL
        /// column arrives as an empty string. For the parent ids that yields -1: ParentMeasLocID
        /// NULL and ParentJobID 7 give parentMeasLocId -1 and parentJobId 7. The Guid, DatasetId
        /// and RecordingID columns must hold Guid text.
        /// </summary>
        public static void ReadWaveformProperties(SQLiteDataReader reader, out int id, out Guid datasetId, out int parentMeasLocId, out int parentJobId, out DateTime wfrmDate, out Guid guid, out float rpm, out string name, out string desc, out Guid recordingID)
        {
            id = int.Parse(reader["WaveformID"].ToString());
            guid = new Guid(reader["Guid"].ToString());
            datasetId = new Guid(reader["DatasetId"].ToString());
            name = reader["Name"].ToString();
            desc = reader["Description"].ToString();
            string parentMeasLocIdStr = reader["ParentMeasLocID"].ToString();
            string parentJobIdStr = reader["ParentJobID"].ToString();
            parentMeasLocId = -1;
            parentJobId = -1;
            if (!string.IsNullOrEmpty(parentMeasLocIdStr))
            {
                parentMeasLocId = int.Parse(parentMeasLocIdStr);
            }
            if (!string.IsNullOrEmpty(parentJobIdStr))
            {
                parentJobId = int.Parse(parentJobIdStr);
            }
            // WfrmDateTime holds DateTime ticks. new DateTime(long) always yields Kind
            // Unspecified, so the branch below always runs, taking the ticks as UTC and converting
            // them to local time.
            wfrmDate = new DateTime(long.Parse(reader["WfrmDateTime"].ToString()));
            if (wfrmDate.Kind == DateTimeKind.Unspecified)
            {
                wfrmDate = DateTime.SpecifyKind(wfrmDate, DateTimeKind.Utc);
                wfrmDate = wfrmDate.ToLocalTime();
            }
            // Convert.ToSingle(string) parses with the current culture.
            rpm = Convert.ToSingle(reader["RPM"].ToString());
            recordingID = new Guid(reader["RecordingID"].ToString());
        }

        /// <summary>
        /// Inserts a new row under a freshly generated Guid. Returns an unhydrated Waveform whose
        /// TableId is the new rowid, or null when the insert raises a SQLiteException. The samples
        /// are stored as WaveformDataStruct XML, the ROI image at Small size, the plot image at
        /// Medium size, the date as raw ticks and the description as an empty string. The passed
        /// arrays and bitmaps are not kept by the returned object.
        /// </summary>
        public static Waveform AddWaveform(Guid datasetId, DateTime date, float[] arData, double deltaTime, enAmplitudeUnits ampUnits, string strUnits, IItem parent, Bitmap plotImage, Bitmap roiImage, float rpm, string name, Guid recordingID, ROIOrientation orientation = ROIOrientation.Normal )
        {
            Guid guid = Guid.NewGuid();
            Waveform newWfrm = null;
            WaveformDataStruct wds = new WaveformDataStruct(arData, deltaTime, ampUnits, strUnits, orientation);
            string wfrm_xml = wds.Serialize();
            byte[] roiImageBytes = null;
            if (roiImage != null)
                roiImageBytes = SerializationHelper.BitmapToByteArray(roiImage, enImageSize.Small);
            byte[] plotImageBytes = null;
            if (plotImage != null)
                plotImageBytes = SerializationHelper.BitmapToByteArray(plotImage, enImageSize.Medium);

            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
            {
                conn.Open();
                // Returns -1 when the parent row is not found, and that value is then written as
                // the parent id.
                int parentId = FindParentID(conn, parent);
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    string parentType;
                    if (parent is MeasurementLocation)
                        parentType = "ParentMeasLocID";
                    else
                        parentType = "ParentJobID";
                    // Only the parent column that matches the parent's type is named in the
                    // insert; the other parent column is left out.
                    cmd.CommandText = "INSERT INTO Waveform(Guid, DatasetId, " + parentType + ", WfrmDateTime, WfrmXML, PlotImage, ROIImage, RPM, Orientation, Name, Description, RecordingID) VALUES (@Guid, @Dataset, @Parent, @Date, @XML, @Plot, @ROI, @Speed, @Orient, @Name, @Desc, @RecID)";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@Guid", guid.ToString());
                    cmd.Parameters.AddWithValue("@Dataset", datasetId.ToString());
                    cmd.Parameters.AddWithValue("@Parent", parentId);
                    // Ticks are stored without their Kind, and ReadWaveformProperties reads them
                    // back as UTC.
                    cmd.Parameters.AddWithValue("@Date", date.Ticks);
                    cmd.Parameters.AddWithValue("@XML", wfrm_xml);
                    cmd.Parameters.AddWithValue("@Plot", plotImageBytes);
                    cmd.Parameters.AddWithValue("@ROI", roiImageBytes);
                    cmd.Parameters.AddWithValue("@Speed", rpm);
                    cmd.Parameters.AddWithValue("@Orient", (int)orientation);
                    cmd.Parameters.AddWithValue("@Name", name);
                    cmd.Parameters.AddWithValue("@Desc", string.Empty);
                    cmd.Parameters.AddWithValue("@RecID", recordingID.ToString());

                    try
                    {
                        cmd.ExecuteNonQuery();

                        // LastInsertRowId is a 64-bit rowid narrowed to int here, and it becomes
                        // the object's WaveformId key.
                        int id = (int)conn.LastInsertRowId;

                        newWfrm = new Waveform(id, guid, datasetId, parent, date, rpm, name, string.Empty, recordingID);
                    }
                    catch (SQLiteException e)
                    {
                        e.ToString();
                    }
                }
                conn.Close();
            }
            return newWfrm;
        }

        /// <summary>
        /// Works like the overload above, except that the caller supplies the Guid and the ROI
        /// image is encoded at Medium size instead of Small.
        /// </summary>
        public static Waveform AddWaveform(Guid datasetId, DateTime date, float[] arData, double deltaTime, 
            enAmplitudeUnits ampUnits, string strUnits, IItem parent, Bitmap plotImage, Bitmap roiImage, 
            float rpm, string name, Guid recordingID, Guid guid, ROIOrientation orientation = ROIOrientation.Normal)
        {
            Waveform newWfrm = null;
            WaveformDataStruct wds = new WaveformDataStruct(arData, deltaTime, ampUnits, strUnits, orientation);
            string wfrm_xml = wds.Serialize();
            byte[] roiImageBytes = null;
            if (roiImage != null)
                roiImageBytes = SerializationHelper.BitmapToByteArray(roiImage, enImageSize.Medium);
            byte[] plotImageBytes = null;
            if (plotImage != null)
                plotImageBytes = SerializationHelper.BitmapToByteArray(plotImage, enImageSize.Medium);

            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
            {
                conn.Open();
                int parentId = FindParentID(conn, parent);
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    string parentType;
                    if (parent is MeasurementLocation)
                        parentType = "ParentMeasLocID";
                    else
                        parentType = "ParentJobID";
                    cmd.CommandText = "INSERT INTO Waveform(Guid, DatasetId, " + parentType + ", WfrmDateTime, WfrmXML, PlotImage, ROIImage, RPM, Orientation, Name, Description, RecordingID) VALUES (@Guid, @Dataset, @Parent, @Date, @XML, @Plot, @ROI, @Speed, @Orient, @Name, @Desc, @RecID)";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@Guid", guid.ToString());
                    cmd.Parameters.AddWithValue("@Dataset", datasetId.ToString());
                    cmd.Parameters.AddWithValue("@Parent", parentId);
                    cmd.Parameters.AddWithValue("@Date", date.Ticks);
                    cmd.Parameters.AddWithValue("@XML", wfrm_xml);
                    cmd.Parameters.AddWithValue("@Plot", plotImageBytes);
                    cmd.Parameters.AddWithValue("@ROI", roiImageBytes);
                    cmd.Parameters.AddWithValue("@Speed", rpm);
                    cmd.Parameters.AddWithValue("@Orient", (int)orientation);
                    cmd.Parameters.AddWithValue("@Name", name);
                    cmd.Parameters.AddWithValue("@Desc", string.Empty);
                    cmd.Parameters.AddWithValue("@RecID", recordingID.ToString());

                    try
                    {
                        cmd.ExecuteNonQuery();

                        int id = (int)conn.LastInsertRowId;

                        newWfrm = new Waveform(id, guid, datasetId, parent, date, rpm, name, string.Empty, recordingID);
                    }
                    catch (SQLiteException e)
                    {
                        e.ToString();
                    }
                }
                conn.Close();
            }
            return newWfrm;
        }

        /// <summary>
        /// Maps the parent's Guid to its integer key in MeasurementLocations or Jobs, using the
        /// caller's open connection. Returns -1 when no row matches. Any parent that is not a
        /// MeasurementLocation is looked up as a job.
        /// </summary>
        private static int FindParentID(SQLiteConnection conn, IItem parent)
        {
            int parentId = -1;
            if (parent is MeasurementLocation)
            {
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM MeasurementLocations WHERE Guid = @Guid", conn))
                {
                    cmd.Parameters.AddWithValue("@Guid", parent.Id.ToString());
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        reader.Read();
                        if (reader.HasRows)
                        {
                            parentId = int.Parse(reader["MeasLocID"].ToString());
                        }
                    }
                }
            }
            else //job
            {
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM Jobs WHERE Guid = @Guid", conn))
                {
                    cmd.Parameters.AddWithValue("@Guid", parent.Id.ToString());
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        reader.Read();
                        if (reader.HasRows)
                        {
                            parentId = int.Parse(reader["JobID"].ToString());
                        }
                    }
                }
            }

            return parentId;
        }

        /// <summary>
        /// Always reports true, and the setter ignores the value.
        /// </summary>
        public bool VisibleInHierarchy
        {
            get
            {
                return true;
            }
            set
            {
                //do nothing, always visible
            }
        }
    }
}
