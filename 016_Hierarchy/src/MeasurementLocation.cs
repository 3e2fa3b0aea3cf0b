/*
 * Stores one measurement location row in a SQLite hierarchy database: a node that sits under an
 * Asset and owns recordings, file links, movie and modal projects, waveforms, spectra, parameter
 * collections and transient paths. Static readers build instances from the MeasurementLocations
 * table, and they all decode rows through ReadMeasLocProperties. Instance methods open a new
 * connection on each call, choosing the database by _dbID. The Add methods insert a child row
 * keyed to _id and then clear the cached _children list, so the next GetChildren rebuilds it from
 * the database. OrderOnParent numbers siblings 0..n-1: creation appends at the end, reads renumber
 * gaps through VerifyOrder, and Move closes the gap it leaves behind. SQLiteExceptions caught in
 * these methods are discarded, so failures show up only as null results or short lists.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;
using QUAVIREX.Common;

namespace Hierarchy
{
    /// <summary>
    /// Queries use _id as the MeasurementLocations row id, _guid for lookups by Guid, and _dbID to
    /// pick the connection string.
    /// </summary>
    public class MeasurementLocation : HierarchyBase, IRecordingParent
    {

        /// <summary>
        /// parent must be of type Asset
        /// </summary>
        public MeasurementLocation(string name, string description, int id, Guid guid, IItem parent, int orderOnParent) :
            base(name, description, id, guid, parent, orderOnParent, parent.DatabaseID)
        {
            // The base call reads parent.DatabaseID, so parent must not be null. The static
            // readers use this constructor when the owning Asset has been resolved.
            _type = enItemType.MeasurementLocation;
        }


        /// <summary>
        /// Builds a location with no parent object and takes the database id directly. FindFromId
        /// and FindFromTableId fall back to this constructor when the parent Asset cannot be
        /// resolved.
        /// </summary>
        public MeasurementLocation(string name, string description, int id, Guid guid, int orderOnParent, int dbID) :
            base(name, description, id, guid, null, orderOnParent, dbID)
        {
            _type = enItemType.MeasurementLocation;
        }

        /// <summary>
        /// Copies the name, description, row id, guid and database id of another instance but takes
        /// a new order and a null parent, so the copy refers to the same database row.
        /// </summary>
        public MeasurementLocation(MeasurementLocation measLoc, int orderOnParent) :
            base(measLoc._name, measLoc._description, measLoc._id, measLoc._guid, null, orderOnParent, measLoc._dbID)
        {
            _type = enItemType.MeasurementLocation;
        }

        public override int ImageIndex
        {
            // Returns the same fixed image index for every measurement location.
            get { return 21; }
        }

        /// <summary>
        /// Will collect all children objects of this measurement location.
        /// </summary>
        /// <returns>returns list of all the items located under this measurement location</returns>
        public override List<IItem> GetChildren()
        {

            // Children are loaded once and then cached. Code that changes the child set sets
            // _children to null first so that this method rebuilds the list. The cached list
            // itself is returned, not a copy, so any change a caller makes to it shows up in later
            // calls.
            if (_children != null)
            {
                return _children;
            }

            // Child kinds are added in this order: recordings, file links, movie projects,
            // waveforms, spectra, parameter collections, then transient paths. Modal projects from
            // GetModalProjects are not included.
            _children = new List<IItem>();

            // adding recordings
            var recordings = GetRecordings();
            _children.AddRange(recordings);

            // adding file links
            var links = FileLink.GetFilelinks(this);
            _children.AddRange(links);

            // adding movie projects
            var modalProjects = MovieProject.GetMovieProjects(this);
            _children.AddRange(modalProjects);

            // adding Waveforms
            var waveforms = GetWaveforms();
            _children.AddRange(waveforms);

            // adding Spectra
            var spectra = GetSpectra();
            _children.AddRange(spectra);

            // adding ParameterCollections
            var paramColls = GetParameterCollections();
            _children.AddRange(paramColls);

            var transientPaths = GetTransientPaths();
            _children.AddRange(transientPaths);

            return _children;
        }

        /// <summary>
        /// This function will return all the children recordings of this measurement location.
        /// </summary>
        /// <returns>returns list of all all the recordings located under this measurement location</returns>
        public List<Recording> GetRecordings()
        {
            List<Recording> recordings = new List<Recording>();

            // Reads recordings from the database on every call and never touches the _children
            // cache.
            return Recording.GetRecordings(this);
        }

        /// <summary>
        /// This function will return all the children modal projects of this measurement location.
        /// </summary>
        /// <returns>returns list of all the modal projects located under this measurement location</returns>
        public List<ModalProject> GetModalProjects()
        {
            // Passes the database id and this location to ModalProject's reader. These projects
            // are not part of GetChildren.
            return ModalProject.GetProjects(_dbID,this); 
        }

        /// <summary>
        /// This function will return all the children waveforms of this measurement location.
        /// </summary>
        /// <returns>returns list of all all the waveforms located under this measurement location</returns>
        public List<Waveform> GetWaveforms()
        {
            List<Waveform> recordings = new List<Waveform>();

            // Reads the waveforms under this location from the database on every call, bypassing
            // the _children cache.
            return Waveform.GetWaveforms(this);
        }

        /// <summary>
        /// This function will return all the children transient paths of this measurement location.
        /// </summary>
        /// <returns>returns list of all all the transient paths located under this measurement location</returns>
        public List<TransientPath> GetTransientPaths()
        {
            List<TransientPath> paths = new List<TransientPath>();

            // Reads transient paths from the database on every call, bypassing the _children
            // cache.
            return TransientPath.GetTransientPaths(this);
        }

        public List<Spectrum> GetSpectra()
        {
            List<Spectrum> recordings = new List<Spectrum>();

            // Reads spectra from the database on every call, bypassing the _children cache.
            return Spectrum.GetSpectra(this);
        }

        public List<ParameterCollection> GetParameterCollections()
        {
            List<ParameterCollection> recordings = new List<ParameterCollection>();

            // Reads parameter collections from the database on every call; AddParameter uses this
            // to search for an existing collection.
            return ParameterCollection.GetParameterCollection(this);
        }

        /// <summary>
        /// Scans the whole MeasurementLocations table across every parent, with no ORDER BY, and
        /// returns one tuple per row built from the values ReadMeasLocProperties decodes.
        /// </summary>
        public static List<(string name, int id, Guid guid)> GetMeasurementLocations(int dbID)
        {
            List<(string name, int id, Guid guid)> measLocs = new List<(string name, int id, Guid guid)>();
            try
            {
                // The second argument is SQLiteConnection's parseViaFramework flag; every
                // connection in this class passes true.
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbID), true))
                {
                    conn.Open();

                    using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM MeasurementLocations", conn))
                    {
                        using (SQLiteDataReader read = command.ExecuteReader())
                        {
                            while (read.Read())
                            {
                                ReadMeasLocProperties(read, out string name, out string desc, out int measLocId,
                                    out Guid guid, out int parentAssetId, out int orderOnParent);
                                measLocs.Add((name, parentAssetId, guid));
                            }
                        }
                    }

                    conn.Close();
                }
            }
            catch (SQLiteException e)
            {
                // A caught SQLiteException ends the scan, and the tuples read up to that point are
                // still returned.
                e.ToString();
            }

            return measLocs;
        }

        /// <summary>
        /// parent must be an Asset. For any other type the as-cast yields null, reading TableId
        /// then throws NullReferenceException, and the SQLiteException handler does not catch it.
        /// </summary>
        public static List<MeasurementLocation> GetMeasurementLocations(IItem parent)
        {
            List<MeasurementLocation> measLocs = new List<MeasurementLocation>();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();

                    // Rows come back sorted by OrderOnParent, which VerifyOrder depends on because
                    // it renumbers by list position.
                    using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM MeasurementLocations WHERE ParentAssetId = " + (parent as Asset).TableId.ToString() + " ORDER BY OrderOnParent", conn))
                    {
                        using (SQLiteDataReader read = command.ExecuteReader())
                        {
                            while (read.Read())
                            {
                                string name, desc;
                                Guid guid;
                                int measLocId, parentAssetId, orderOnParent;
                                ReadMeasLocProperties(read, out name, out desc, out measLocId, out guid, out parentAssetId, out orderOnParent);
                                // Each instance gets the passed parent object, so its database id
                                // comes from parent.DatabaseID.
                                MeasurementLocation measLoc = new MeasurementLocation(name, desc, measLocId, guid, parent, orderOnParent);
                                measLocs.Add(measLoc);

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


            // Runs even after a caught SQLiteException and renumbers whatever was read, so a plain
            // read can write changed orders back through Update.
            VerifyOrder(measLocs);

            return measLocs;
        }

        /// <summary>
        /// Loads the asset's locations, which also renumbers them through VerifyOrder, then keeps
        /// only those whose Type reports ModalContainer.
        /// </summary>
        public static List<MeasurementLocation> GetModalNodes(IItem parent)
        {
            List<MeasurementLocation> measLocs = GetMeasurementLocations(parent);
            List<MeasurementLocation> modalNodes = new List<MeasurementLocation>();
            foreach (MeasurementLocation measLoc in measLocs)
            {
                if (measLoc.Type == enItemType.ModalContainer)
                {
                    modalNodes.Add(measLoc);
                }
            }
            return modalNodes;
        }


        /// <summary>
        /// Sets each OrderOnParent to its list position 0..n-1 and saves only the items that
        /// changed, through Update. For example, stored orders 0, 2, 5 become 0, 1, 2, with Update
        /// called for the second and third items. The list is not sorted here, so it must already
        /// be in the intended order.
        /// </summary>
        public static void VerifyOrder(List<MeasurementLocation> measLocs)
        {
            for (int i = 0; i < measLocs.Count; i++)
            {
                if (measLocs[i].OrderOnParent != i)
                {
                    measLocs[i].OrderOnParent = i;
                    measLocs[i].Update();
                }
            }
        }

        /// <summary>
        /// Deletes dependents before the location row: file links, recordings, movie projects,
        /// waveforms, spectra, parameter collections, then transient paths. Each kind is read fresh
        /// from the database and each child gets the same removeType and delegate. Only the final
        /// ExecuteNonQuery is wrapped in a catch, so an exception from a child's Delete or from
        /// opening the connection propagates before the row is deleted.
        /// </summary>
        public override void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
        {
            // removing file links
            List<FileLink> links = FileLink.GetFilelinks(this);
            foreach (FileLink str in links)
            {
                str.Delete( removeType, dcd);
            }

            // removing recordings
            List<Recording> recordings = Recording.GetRecordings(this);
            foreach (Recording rec in recordings)
            {
                rec.Delete( removeType, dcd);
            }

            // removing movie projects
            List<MovieProject> modalProjects = MovieProject.GetMovieProjects(this);
            foreach (MovieProject pro in modalProjects)
            {
                pro.Delete( removeType, dcd);
            }

            // removing Waveforms
            List<Waveform> waveforms = Waveform.GetWaveforms(this);
            foreach (Waveform wav in waveforms)
            {
                wav.Delete( removeType, dcd);
            }

            // removing Spectra
            List<Spectrum> spectra = Spectrum.GetSpectra(this);
            foreach (Spectrum wav in spectra)
            {
                wav.Delete( removeType, dcd);
            }

            // removing ParameterCollections
            List<ParameterCollection> paramColls = ParameterCollection.GetParameterCollection(this);
            foreach (ParameterCollection wav in paramColls)
            {
                wav.Delete( removeType, dcd);
            }

            // removing TransientPaths
            List<TransientPath> transientPaths = TransientPath.GetTransientPaths(this);
            foreach (TransientPath wav in transientPaths)
            {
                wav.Delete( removeType, dcd);
            }

            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    // The row is removed by its table id _id, not by Guid.
                    command.CommandText = "DELETE FROM MeasurementLocations WHERE MeasLocId = @Id";

                    command.Prepare();
                    command.Parameters.AddWithValue("@Id", _id);
                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (SQLiteException e)
                    {
                        e.ToString();
                    }
                }

                conn.Close();
            }
        }
        
        /// <summary>
        /// Writes only Name, Description and OrderOnParent for row _id; only Move changes the
        /// parent link. VerifyOrder and Move call this on siblings after changing their order, and
        /// the Add methods call it after inserting.
        /// </summary>
        public override void Update()
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.CommandText = "UPDATE MeasurementLocations SET Name = @Name, Description = @Desc, " +
                        "OrderOnParent = @Order WHERE MeasLocId = @Id";

                    command.Prepare();
                    command.Parameters.AddWithValue("@Name", _name);
                    command.Parameters.AddWithValue("@Desc", _description);
                    command.Parameters.AddWithValue("@Order", _orderOnParent);
                    command.Parameters.AddWithValue("@Id", _id);

                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (SQLiteException e)
                    {
                        e.ToString();
                    }
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Reloads the name, description and parent by Guid, then drops and rebuilds the children
        /// cache. OrderOnParent is not reloaded from the row.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
                {
                    conn.Open();

                    using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM MeasurementLocations WHERE Guid = '" + _guid.ToString() + "'", conn))
                    {
                        using (SQLiteDataReader read = command.ExecuteReader())
                        {
                            // Read is called once and HasRows then decides whether a row exists,
                            // so only the first row with this Guid is used.
                            read.Read();
                            if (read.HasRows)
                            {
                                string name, desc;
                                Guid guid;
                                int measLocId, parentAssetId, orderOnParent;
                                ReadMeasLocProperties(read, out name, out desc, out measLocId, out guid, out parentAssetId, out orderOnParent);

                                _name = name;

                                _description = desc;

                                IItem parent = null;
                                // Only a non-negative id is looked up. Move and
                                // CreateMeasurementLocation can store -1 from FindParentID. With
                                // -1, or when the asset cannot be found, the current _parent is
                                // kept.
                                if (parentAssetId >= 0)
                                {
                                    parent = Asset.FindFromTableId(parentAssetId, _dbID);
                                    if (parent != null)
                                    {
                                        _parent = parent;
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

            // Runs even when the row was not found or the query failed, so the child list is
            // always rebuilt from the database.
            _children = null;
            GetChildren();
        }

        public MovieProject AddMovieProject(string name)
        {
            // Generates a new Guid and passes an empty content string.
            Guid projGuid = Guid.NewGuid();

            return AddMovieProject(name, projGuid, string.Empty);
        }

        public MovieProject AddMovieProject(string name, string projectContentXML)
        {
            // Generates a new Guid and stores the given content string.
            Guid projGuid = Guid.NewGuid();

            return AddMovieProject(name, projGuid, projectContentXML);
        }

        /// <summary>
        /// Inserts a MovieProjects row keyed to _id. Returns the new project built from
        /// LastInsertRowId, or null if the insert throws a SQLiteException.
        /// </summary>
        public MovieProject AddMovieProject(string name, Guid projGuid, string projectContentXML)
        {
            MovieProject movieProject = null;
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                // default name and description
                string modalName = name;
                // The stored description is a single space rather than an empty string; the other
                // Add methods use the same value.
                string description = " ";

                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.CommandText = "INSERT INTO MovieProjects(Name, Description, ProjectContentXML, " +
                        "Guid, ParentMeasLocID) VALUES (@Name, @Desc, @Content, @Guid, @Parent)";

                    command.Prepare();
                    command.Parameters.AddWithValue("@Name", modalName);
                    command.Parameters.AddWithValue("@Desc", description);
                    command.Parameters.AddWithValue("@Content", projectContentXML);
                    command.Parameters.AddWithValue("@Guid", projGuid.ToString());
                    command.Parameters.AddWithValue("@Parent", _id);
                    try
                    {
                        command.ExecuteNonQuery();
                        // LastInsertRowId is read on the same open connection right after the
                        // insert, so it is the new row's id. It is narrowed to int for the
                        // constructor.
                        long id = conn.LastInsertRowId;
                        movieProject = new MovieProject(modalName, description, (int)id, projGuid, this);

                        // Clears the cache only after a successful insert, so the rebuilt list
                        // includes the new project.
                        _children = null;
                        GetChildren();
                    }
                    catch (SQLiteException e)
                    {
                        e.ToString();
                    }
                }

                conn.Close();
            }
            // Runs after the connection is disposed and rewrites this location's name, description
            // and order in a separate connection.
            Update();
            return movieProject;
        }

        public FileLink AddFileLink(string path)
        {
            // Generates a new Guid for the file link.
            Guid recGuid = Guid.NewGuid();

            return AddFileLink(path, recGuid);
        }

        /// <summary>
        /// Returns null without inserting when this location already has a Files row with the same
        /// path; otherwise it returns the new link, or null if the insert throws.
        /// </summary>
        public FileLink AddFileLink(string path, Guid fileGuid)
        {
            FileLink fileLink = null;
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();


                // Returning here disposes the connection through the using block and skips the
                // trailing Update.
                if (CheckIfFileAlreadyInMeasLoc(conn, path)) // only add a particular file once,
                    return null;

                // default name and description
                string filePath = path;
                string description = " ";

                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.CommandText = "INSERT INTO Files(FilePath, Description, Guid, ParentMeasLocID) " +
                        "VALUES (@Path, @Desc, @Guid, @Parent)";

                    command.Prepare();
                    command.Parameters.AddWithValue("@Path", filePath);
                    command.Parameters.AddWithValue("@Desc", description);
                    command.Parameters.AddWithValue("@Guid", fileGuid.ToString());
                    command.Parameters.AddWithValue("@Parent", _id);
                    try
                    {
                        command.ExecuteNonQuery();
                        long id = conn.LastInsertRowId;
                        // The link is built with this location as parent and the new row id.
                        fileLink = new FileLink(filePath, description, (int)id, fileGuid, this);
                    }
                    catch (SQLiteException e)
                    {
                        e.ToString();
                    }
                }

                conn.Close();
            }
            Update();
            return fileLink;
        }

        /// <summary>
        /// Shortest overload: a new Guid, no distance container or filter info, empty strings for
        /// every XML and trigger text field, and a default DateTime, which is stored as 0 ticks.
        /// </summary>
        public Recording AddRecording(string path, enRecordingSource source)
        {
            Guid recGuid = Guid.NewGuid();

            return AddRecording(path, recGuid, null, string.Empty,string.Empty, string.Empty,
                string.Empty, string.Empty, string.Empty, string.Empty, new DateTime(), string.Empty, string.Empty, source, null, null);
        }

        /// <summary>
        /// Same as the full overload, with a newly generated Guid.
        /// </summary>
        public Recording AddRecording(string path, RecordingDistanceContainer dc, string distMarkerContXMl, string ampRegionXMl, 
                                         string mapRegionXMl, string mapRegionUncalXMl, string annotationsXML,
                                         string roiXML, string analysisSettingsXML, DateTime triggerDateTime, 
                                         string triggerInfo, string triggerDataXML, enRecordingSource source, FilterInfo filterInfo, string segmentedObjects)
        {
            Guid recGuid = Guid.NewGuid();

            return AddRecording(path, recGuid, dc,  distMarkerContXMl, ampRegionXMl, mapRegionXMl, mapRegionUncalXMl, annotationsXML,
                                         roiXML, analysisSettingsXML, triggerDateTime, triggerInfo, triggerDataXML, source,filterInfo, segmentedObjects);
        }

        /// <summary>
        /// Duplicate check looks at the Files and Recordings tables, so a path already held by this
        /// location is not inserted again.
        /// </summary>
        public Recording AddRecording(string path, Guid fileGuid, RecordingDistanceContainer dc, string distMarkerContXMl, string ampRegionXML,
                                    string mapRegionXML, string mapRegionUncalXML, string annotationsXML,
                                    string roiXML, string analysisSettingsXML, DateTime triggerDateTime, 
                                    string triggerInfo, string triggerDataXML, enRecordingSource recordingSource, FilterInfo filterInfo, string segmentedObjectsXML)
        {
            Recording recording = null;
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();


                // Checks Files first, then Recordings. Because || stops at the first hit, only one
                // message box appears. A match in either table returns null before any insert and
                // before Update.
                if (CheckIfFileAlreadyInMeasLoc(conn,path) || CheckIfRecordingAlreadyInMeasLoc(conn, path)) // only add a particular file once,
                    return null;

                // default name and description
                string filePath = path;
                string description = " ";

                // A null container or null filter info is stored as an empty string, not as NULL.
                string dcString = string.Empty;
                if (dc != null)
                {
                    dcString = dc.Serialize();
                }

                string filterInfoString = string.Empty;
                if (filterInfo != null)
                {
                    filterInfoString = filterInfo.Serialize();
                }

                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.CommandText = "INSERT INTO Recordings(FilePath, Description, DistanceContainer, DistanceMarkerContainerXML, " +
                        "Guid, ParentMeasLocID, AmpRegionXML, MapRegionXML, MapRegionUncalXML, AnnotationsXML, RoiXML, AnalysisSettingsXML, " +
                        "TriggerDateTime, TriggerInfo, TriggerDataXML, RecordingSource, FilterInfoXML, SegmentedObjectsXML) VALUES (@Path, @Desc, @Distance, @DistMarkCont, " +
                        "@Guid, @Parent, @AmpRegion, @MapRegion, @MapRegionUncal, @Annotations, @ROIs, @AnalysisSettings, @Time, @Info, @TriggerData, @Source, @FilterInfo, "+
                        "@SegmentedObjects)";

                    command.Prepare();
                    command.Parameters.AddWithValue("@Path", filePath);
                    command.Parameters.AddWithValue("@Desc", description);
                    command.Parameters.AddWithValue("@Distance", dcString);
                    command.Parameters.AddWithValue("@DistMarkCont", distMarkerContXMl);
                    command.Parameters.AddWithValue("@Guid", fileGuid.ToString());
                    command.Parameters.AddWithValue("@Parent", _id);
                    command.Parameters.AddWithValue("@AmpRegion", ampRegionXML);
                    command.Parameters.AddWithValue("@MapRegion", mapRegionXML);
                    command.Parameters.AddWithValue("@MapRegionUncal", mapRegionUncalXML);
                    command.Parameters.AddWithValue("@Annotations", annotationsXML);
                    command.Parameters.AddWithValue("@ROIs", roiXML);
                    command.Parameters.AddWithValue("@AnalysisSettings", analysisSettingsXML);
                    // The trigger time is stored as DateTime.Ticks, the count of 100-nanosecond
                    // intervals since DateTime.MinValue, so a default DateTime is stored as 0.
                    command.Parameters.AddWithValue("@Time", triggerDateTime.Ticks);
                    command.Parameters.AddWithValue("@Info", triggerInfo);
                    command.Parameters.AddWithValue("@TriggerData", triggerDataXML);
                    // The source enum is stored as its int value.
                    command.Parameters.AddWithValue("@Source", (int)recordingSource);
                    command.Parameters.AddWithValue("@FilterInfo", filterInfoString);
                    command.Parameters.AddWithValue("@SegmentedObjects", segmentedObjectsXML);
                    try
                    {
                        command.ExecuteNonQuery();
                        long id = conn.LastInsertRowId;
                        // The new Recording receives the dc and filterInfo objects themselves, not
                        // their serialized strings.
                        recording = new Recording(filePath, description, (int)id, fileGuid, this, dc, distMarkerContXMl, ampRegionXML, mapRegionXML, mapRegionUncalXML, 
                                                annotationsXML, roiXML, analysisSettingsXML, triggerDateTime, triggerInfo, triggerDataXML, recordingSource, filterInfo, false, enItemType.Recording, segmentedObjectsXML);

                        // Clears the cache after a successful insert so the rebuilt list contains
                        // the new recording.
                        _children = null;
                        GetChildren();
                    }
                    catch (SQLiteException e)
                    {
                        e.ToString();
                    }
                }

                conn.Close();
            }
            Update();
            return recording;
        }

        /// <summary>
        /// Inserts a ModalProjects row after checking only the Files table; Recordings is not
        /// checked. When refresh is true, PullSamples is called on the new project. Unlike the
        /// other Add methods, it neither clears the children cache nor calls Update.
        /// </summary>
        public ModalProject AddModalProject(string path, Guid fileGuid, bool refresh = true)
        {
            ModalProject modalProject = null;
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();


                // Returning here disposes the connection and leaves the ModalProjects table
                // untouched.
                if (CheckIfFileAlreadyInMeasLoc(conn, path)) // only add a particular file once,
                    return null;

                // default name and description
                string filePath = path;
                string description = " ";

                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.CommandText = "INSERT INTO ModalProjects(FilePath, Description, Guid, ParentMeasLocID) " +
                        "VALUES (@Path, @Desc, @Guid, @Parent)";

                    command.Prepare();
                    command.Parameters.AddWithValue("@Path", filePath);
                    command.Parameters.AddWithValue("@Desc", description);
                    command.Parameters.AddWithValue("@Guid", fileGuid.ToString());
                    command.Parameters.AddWithValue("@Parent", _id);
                    try
                    {
                        command.ExecuteNonQuery();
                        long id = conn.LastInsertRowId;
                        modalProject = new ModalProject(filePath, description, (int)id, fileGuid, this, false);
                        if (refresh)
                            modalProject?.PullSamples();
                    }
                    catch (SQLiteException e)
                    {
                        e.ToString();
                    }
                }

                conn.Close();
            }
            return modalProject;
        }

        public Waveform AddWaveform(Guid datasetId, DateTime date, float[] arData, double deltaTime, enAmplitudeUnits ampUnits, string strUnits, System.Drawing.Bitmap plotImage, System.Drawing.Bitmap roiImage, float rpm, string name, Guid recordingID, ROIOrientation orientation = ROIOrientation.Undefined)
        {
            // Waveform.AddWaveform stores the waveform with this location as owner. The cache is
            // then cleared and rebuilt so the waveform appears in GetChildren.
            Waveform waveform = Waveform.AddWaveform( datasetId, date, arData, deltaTime, ampUnits, strUnits, this, plotImage, roiImage, rpm, name, recordingID, orientation);

            _children = null;
            GetChildren();

            return waveform;
        }

        public TransientPath AddTransientPath(Guid datasetId, DateTime date, float[] dataX, float[] dataY, int startIdx, int endIdx, double deltaTime, enAmplitudeUnits ampUnits, string strUnits, System.Drawing.Bitmap plotImage, System.Drawing.Bitmap roiImage, float rpm, string name, Guid recordingID, ROIOrientation orientation, bool isLongTerm)
        {
            // Storage is done by TransientPath.AddTransientPath with this location as owner, and
            // the cache is rebuilt afterwards.
            TransientPath path = TransientPath.AddTransientPath(datasetId, date, dataX,dataY, startIdx, endIdx, deltaTime, ampUnits, strUnits, this, plotImage, roiImage, rpm, name, recordingID, orientation, isLongTerm);

            _children = null;
            GetChildren();

            return path;
        }

        public Spectrum AddSpectrum(Guid datasetId, DateTime date, float[] arData, double deltaFreq, enAmplitudeUnits ampUnits, string strUnits, System.Drawing.Bitmap plotImage, System.Drawing.Bitmap roiImage, float rpm, string name, Guid recordingID, ROIOrientation orientation = ROIOrientation.Undefined)
        {
            // Storage is done by Spectrum.AddSpectrum with this location as owner, and the cache
            // is rebuilt afterwards.
            Spectrum spectrum = Spectrum.AddSpectrum(datasetId, date, arData, deltaFreq, ampUnits, strUnits, this, plotImage, roiImage, rpm, name, recordingID, orientation);

            _children = null;
            GetChildren();

            return spectrum;
        }

        /// <summary>
        /// Appends one value to the parameter collection that matches sensorId, measurementId and
        /// orientation, and creates that collection first if none exists. The id, name, date and
        /// value go into the value struct. parameterType, units and recordingID are used when
        /// creating a collection; for an existing one only the unit rule below applies.
        /// </summary>
        public ParameterCollection AddParameter(Guid id, int sensorId, Guid measurementId, enCalculationType parameterType, string name, ROIOrientation orientation, DateTime date, float parameterValue, enAmplitudeUnits ampUnits, string unitString, Guid recordingID)
        {
            ParameterCollection retParamCollection = null;

            ParameterValueStruct valStruct = new ParameterValueStruct { Id = id, Name = name, Timestamp = date, Value = parameterValue };

            // Loads every collection for this location from the database and takes the first
            // match. measurementId is compared with Guid.Equals.
            ParameterCollection paramCollection = ParameterCollection.GetParameterCollection(this).
                Find(x=>x.SensorID == sensorId && x.MeasurementId.Equals(measurementId) && x.Orientation == orientation);

            // Only a new collection changes the child set, so the cache is cleared only on this
            // branch.
            if (paramCollection == null)
            {
                ParameterCollection newCollection = ParameterCollection.CreateParameterCollection(Guid.NewGuid(), name, this, sensorId, measurementId, parameterType, null, 
                    ampUnits, unitString, recordingID, orientation);
                newCollection.AddParameterValue(valStruct);
                retParamCollection = newCollection;

                _children = null;
                GetChildren();
            }
            else
            {
                // For OverAll values the stored unit string is replaced when both strings are
                // non-null and differ when case is ignored. For example, a stored "mm/s" with an
                // incoming "MM/S" keeps the old string, while an incoming "in/s" replaces it.
                if (parameterType == enCalculationType.OverAll && paramCollection.UnitString != null && unitString != null && !String.Equals(paramCollection.UnitString, unitString, StringComparison.OrdinalIgnoreCase))
                    paramCollection.UpdateUnitString(unitString);

                paramCollection.AddParameterValue(valStruct);
                retParamCollection = paramCollection;
            }

            return retParamCollection;
        }

        /// <summary>
        /// Reads every FilePath in Files under this location and compares with List.Contains, an
        /// exact ordinal and case-sensitive match, so "C:\a.wav" and "c:\A.wav" count as different.
        /// On a match it shows a modal message box and returns true. It uses the caller's open
        /// connection and does not close it.
        /// </summary>
        private bool CheckIfFileAlreadyInMeasLoc(SQLiteConnection conn, string path)
        {
            string command = "SELECT * FROM Files WHERE ParentMeasLocID IS " + _id.ToString();

            List<string> paths = new List<string>();
            using (SQLiteCommand query = new SQLiteCommand(command, conn))
            {
                using (SQLiteDataReader reader = query.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string p = reader["FilePath"].ToString();
                        
                        paths.Add(p);
                    }
                }
            }

            if (paths.Contains(path))
            {
                MessageBox.Show("File already present in current measurement location.", "File Already Present",
                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return true;
            }

            return false;
        }

        private bool CheckIfRecordingAlreadyInMeasLoc(SQLiteConnection conn, string path)
        {
            // Counts Recordings rows with this parent and exactly this path, using bound
            // parameters. Any count above zero shows the same message box and returns true.
            using (SQLiteCommand query = new SQLiteCommand("SELECT COUNT(*) FROM Recordings WHERE ParentMeasLocID = @Parent AND FilePath = @Path", conn))
            {
                query.Parameters.AddWithValue("@Parent", _id);
                query.Parameters.AddWithValue("@Path", path);
                if (Convert.ToInt64(query.ExecuteScalar()) > 0)
                {
                    MessageBox.Show("File already present in current measurement location.", "File Already Present",
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return true;
                }
            }

            return false;
        }

        public static MeasurementLocation CreateMeasurementLocation(IItem parent, string measLocName, string measLocDesc)
        {
            // Generates a new Guid for the location.
            Guid measLocGuid = Guid.NewGuid();

            return CreateMeasurementLocation(parent, measLocName, measLocDesc, measLocGuid);
        }

        /// <summary>
        /// Returns null unless parent is a non-null Asset. The new row goes last among the asset's
        /// locations: its order is the current sibling count, so with siblings at 0, 1 and 2 it
        /// receives 3. The name is first passed through FindUniqueNameUnderParent together with the
        /// sibling names.
        /// </summary>
        public static MeasurementLocation CreateMeasurementLocation(IItem parent, string measLocName, string measLocDesc, Guid measLocGuid)
        {
            if (parent == null || parent.Type != enItemType.Asset)
            {
                return null;
            }

            MeasurementLocation retMeasLoc = null;
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
            {
                conn.Open();

                // Gets the asset's row id from its Guid; the result is -1 when no Assets row
                // matches.
                int parentId = FindParentID(conn, parent);

                string command = "SELECT * FROM MeasurementLocations WHERE ParentAssetID IS " + parentId.ToString();

                List<string> names = new List<string>();
                using (SQLiteCommand query = new SQLiteCommand(command, conn))
                {
                    using (SQLiteDataReader reader = query.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string name = reader["Name"].ToString();

                            names.Add(name);
                        }
                    }
                }

                string measLocUniqueName = HierarchyBase.FindUniqueNameUnderParent(measLocName, 0, names);

                // Using the row count as the order gives the next free slot only while siblings
                // are numbered 0..n-1.
                int order = names.Count;

                using (SQLiteCommand command2 = new SQLiteCommand(conn))
                {
                    command2.CommandText = "INSERT INTO MeasurementLocations(Name, Description, Guid, ParentAssetID, OrderOnParent) " +
                        "VALUES (@Name, @Desc, @Guid, @Parent, @Order)";

                    command2.Prepare();
                    command2.Parameters.AddWithValue("@Parent", parentId);
                    command2.Parameters.AddWithValue("@Name", measLocUniqueName);
                    command2.Parameters.AddWithValue("@Desc", measLocDesc);
                    command2.Parameters.AddWithValue("@Guid", measLocGuid.ToString());
                    command2.Parameters.AddWithValue("@Order", order);
                    try
                    {
                        command2.ExecuteNonQuery();
                        long id = conn.LastInsertRowId;
                        // The returned object carries the name actually stored, which may differ
                        // from measLocName.
                        retMeasLoc = new MeasurementLocation(measLocUniqueName, measLocDesc, (int)id, measLocGuid, parent, order);
                    }
                    catch (SQLiteException e)
                    {
                        e.ToString();
                    }
                }

                conn.Close();
            }

            return retMeasLoc;
        }

        public static MeasurementLocation FindFromId(Guid key, IItem company)
        {
            // The item is used only for its DatabaseID, so it must not be null.
            return FindFromId(key, company.DatabaseID);
        }

        /// <summary>
        /// Looks up by Guid and resolves the parent through Asset.FindFromTableId; when the asset
        /// row is missing, the location is built without a parent, from the database id
        /// alone.
        /// </summary>
        public static MeasurementLocation FindFromId(Guid key, int dbId)
        {
            MeasurementLocation foundItem = null;

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbId), true))
                {
                    conn.Open();

                    using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM MeasurementLocations WHERE Guid = '" + key.ToString() + "'", conn))
                    {
                        using (SQLiteDataReader measLocNameReader = command.ExecuteReader())
                        {
                            measLocNameReader.Read();
                            if (measLocNameReader.HasRows)
                            {
                                string name, desc;
                                Guid guid;
                                int measLocId, parentAssetRowId, orderOnParent;
                                ReadMeasLocProperties(measLocNameReader, out name, out desc, out measLocId, out guid, out parentAssetRowId, out orderOnParent);

                                string assetIdString = measLocNameReader["ParentAssetID"].ToString();
                                // Parses the same column as parentAssetRowId again and uses it to
                                // look up the Assets row directly.
                                int assetId = Int32.Parse(measLocNameReader["ParentAssetID"].ToString());

                                IItem parent = null;
                                using (SQLiteCommand parentCommand = new SQLiteCommand("SELECT * FROM Assets WHERE AssetID = " + assetId.ToString(), conn))
                                {
                                    using (SQLiteDataReader parentReader = parentCommand.ExecuteReader())
                                    {
                                        parentReader.Read();
                                        if (parentReader.HasRows)
                                        {
                                            string parentName = parentReader["Name"].ToString();
                                            string parentDesc = parentReader["Description"].ToString();
                                            int parentID = Int32.Parse(parentReader["AssetID"].ToString());
                                            Guid parentGuid = new Guid(parentReader["Guid"].ToString());
                                            int parentOrder = Int32.Parse(measLocNameReader["OrderOnParent"].ToString());

                                            // Only a matching Assets row leads to
                                            // Asset.FindFromTableId. If the row is missing or that
                                            // lookup returns null, parent stays null.
                                            parent = Asset.FindFromTableId(parentID, dbId);
                                        }
                                    }
                                }
                                // Without a parent the location is built from the database id
                                // alone, since the parent-based constructor reads
                                // parent.DatabaseID.
                                foundItem = parent != null
                                    ? new MeasurementLocation(name, desc, measLocId, guid, parent, orderOnParent)
                                    : new MeasurementLocation(name, desc, measLocId, guid, orderOnParent, dbId);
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

            return foundItem;
        }

        /// <summary>
        /// A cut moves this same object and returns it. Any other type returns a new location under
        /// destination with no children, or null when destination is not an Asset.
        /// </summary>
        public override IItem Paste(IItem destination, enCutCopyType type)
        {
            if (type == enCutCopyType.Cut)
            {
                // update previous parent
                Move(destination);

                return this;
            }

            return Copy(destination);
        }

        /// <summary>
        /// Appends this location at the end of destination's locations, under a name made unique
        /// among them. It rewrites Name, ParentAssetID and OrderOnParent in one UPDATE, then shifts
        /// down the siblings left behind at the old parent.
        /// </summary>
        private void Move(IItem destination)
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();
                int prevOrder = _orderOnParent;
                IItem prevParent = _parent;

                List<MeasurementLocation> prevParentMeasLocs = new List<MeasurementLocation>();
                // Collects the old parent's locations in the order GetChildren returns them. The
                // shift loop below treats each list index as that sibling's OrderOnParent.
                foreach(IItem item in prevParent.GetChildren())
                {
                    if(item.Type == enItemType.MeasurementLocation)
                    {
                        prevParentMeasLocs.Add((item as MeasurementLocation));
                    }
                }

                List<MeasurementLocation> parentMeasLocs = new List<MeasurementLocation>();
                List<string> names = new List<string>();
                foreach (IItem item in destination.GetChildren())
                {
                    if (item.Type == enItemType.MeasurementLocation)
                    {
                        parentMeasLocs.Add((item as MeasurementLocation));
                        names.Add(item.Name);
                    }
                }

                string uniqueName = HierarchyBase.FindUniqueNameUnderParent(_name, 0, names);

                // The destination's location count becomes the new order, which places this
                // location last: with three locations already there it gets order 3.
                _orderOnParent = parentMeasLocs.Count;
                _name = uniqueName;

                // A destination of type UnassignedJobContainer, or one with no matching Assets
                // row, gives -1 as the parent id.
                int parentId = FindParentID(conn, destination);

                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.CommandText = "UPDATE MeasurementLocations SET Name = @Name, ParentAssetID = @ParentID, OrderOnParent = @Order" +
                        " WHERE MeasLocId = @Id";

                    command.Prepare();
                    command.Parameters.AddWithValue("@ParentID", parentId);
                    command.Parameters.AddWithValue("@Name", _name);
                    command.Parameters.AddWithValue("@Order", _orderOnParent);
                    command.Parameters.AddWithValue("@Id", _id);

                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (SQLiteException e)
                    {
                        e.ToString();
                    }
                }

                // update the previous parents remaining measurement locs

                for (int i = prevOrder + 1; i < prevParentMeasLocs.Count; i++)
                {
                    // Each sibling after the vacated slot moves up one place. For example, with
                    // old orders 0..3 and this location at 1, indices 2 and 3 become orders 1 and
                    // 2, each saved through Update.
                    MeasurementLocation measLoc = prevParentMeasLocs[i];
                    measLoc.OrderOnParent = i - 1;
                    measLoc.Update();
                }

                // Brings the in-memory parent in line with the ParentAssetID just written.
                _parent = destination;

                conn.Close();
            }
        }

        public IItem Copy(IItem destination)
        {
            // Copies only the name and description into a new location under destination, with a
            // new Guid. Children are not copied.
            MeasurementLocation newMeasLoc = CreateMeasurementLocation(destination, Name, Description);
            
            return newMeasLoc;
        }

        /// <summary>
        /// Finds the Assets row whose Guid matches destination.Id and returns its AssetID. Returns
        /// -1 for an UnassignedJobContainer or when no row matches. It uses the caller's open
        /// connection.
        /// </summary>
        private static int FindParentID(SQLiteConnection conn, IItem destination)
        {
            int parentId = -1;
            if (destination.Type != enItemType.UnassignedJobContainer)
            {
                using (SQLiteCommand parentCommand = new SQLiteCommand("SELECT * FROM Assets WHERE Guid = '" + destination.Id.ToString() + "'", conn))
                {
                    using (SQLiteDataReader parentReader = parentCommand.ExecuteReader())
                    {
                        parentReader.Read();
                        if (parentReader.HasRows)
                        {
                            parentId = Int32.Parse(parentReader["AssetID"].ToString());
                        }
                    }
                }

            }

            return parentId;
        }

        /// <summary>
        /// Decodes the current row of a reader that Read has already positioned; the columns Name,
        /// Description, Guid, MeasLocID, ParentAssetID and OrderOnParent must exist. A NULL column
        /// gives an empty string here, on which Int32.Parse and the Guid constructor throw
        /// FormatException. The callers' SQLiteException handlers do not catch that exception.
        /// </summary>
        public static void ReadMeasLocProperties(SQLiteDataReader reader, out string name, out string desc, out int measLocId, out Guid guid, out int parentAssetId, out int orderOnParent)
        {
            name = reader["Name"].ToString();
            desc = reader["Description"].ToString();

            guid = new Guid(reader["Guid"].ToString());

            measLocId = Int32.Parse(reader["MeasLocID"].ToString());
            parentAssetId = Int32.Parse(reader["ParentAssetID"].ToString());
            orderOnParent = Int32.Parse(reader["OrderOnParent"].ToString());
        }

        /// <summary>
        /// Looks up one row by MeasLocID. The parent Asset is attached when ParentAssetID is zero
        /// or more and Asset.FindFromTableId finds it; otherwise the parentless constructor with
        /// databaseID is used. Returns null when no row matches or a SQLiteException is caught.
        /// </summary>
        public static MeasurementLocation FindFromTableId(int id, int databaseID)
        {
            MeasurementLocation foundItem = null;

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(databaseID), true))
                {
                    conn.Open();

                    using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM MeasurementLocations WHERE MeasLocID = '" + id.ToString() + "'", conn))
                    {
                        using (SQLiteDataReader measLocNameReader = command.ExecuteReader())
                        {
                            measLocNameReader.Read();
                            if (measLocNameReader.HasRows)
                            {
                                string name, desc;
                                Guid guid;
                                int measLocId, orderOnParent, parentAssetId;
                                ReadMeasLocProperties(measLocNameReader, out name, out desc, out measLocId, out guid, out parentAssetId, out orderOnParent);
                                IItem parent = null;
                                if (parentAssetId >= 0)
                                {
                                    parent = Asset.FindFromTableId(parentAssetId, databaseID);
                                }
                                // The id argument, not the parsed measLocId, becomes the row id of
                                // the result.
                                foundItem = parent != null
                                    ? new MeasurementLocation(name, desc, id, guid, parent, orderOnParent)
                                    : new MeasurementLocation(name, desc, id, guid, orderOnParent, databaseID);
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

            return foundItem;
        }
    
        /// <summary>
        /// Reads the recordings from the database and returns the first one whose IsReference is
        /// true, or null if none is marked.
        /// </summary>
        public Recording FindReferenceRecording()
        {
            return GetRecordings().Find(x => x.IsReference == true);
        }
    }
}
