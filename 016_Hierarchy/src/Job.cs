/*
 * Loads, creates, edits and deletes job rows in a SQLite hierarchy database. A job hangs under an
 * asset or under the unassigned-job container, and it owns recordings, file links, movie projects,
 * waveforms, spectra, parameter collections and transient paths. Static methods read job rows,
 * create them and look them up by guid, while instance methods save edits, add or delete children
 * and move or copy the job. Each database operation opens its own connection from the connection
 * string for the job's database id. Children are cached in _children after the first GetChildren
 * call, and most Add methods clear and rebuild that cache. Adding a file link, recording or movie
 * project also resets the export date to DateTime.MinValue and rewrites the job row.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data.SQLite;
using QUAVIREX.Common;
using ImageAccess;

namespace Hierarchy
{
    /// <summary>
    /// OrderOnParent holds a job's position among its sibling jobs. GetJobs, CreateJob and Move
    /// keep it as a run 0, 1, 2, ... with no gaps.
    /// </summary>
    public class Job : HierarchyBase, IRecordingParent
    {
        /// <summary>
        /// This date is written with ToShortDateString and read back with Convert.ToDateTime, so
        /// only the date part survives a save and reload. A blank or unparsable column reads as
        /// DateTime.MinValue.
        /// </summary>
        private DateTime _createDate ; //created in the asset

        /// <summary>
        /// DateTime.MinValue means the job has not been exported. CreateJob stores it, and the file
        /// link, recording and movie project add paths reset to it whenever content is added.
        /// </summary>
        private DateTime _exportDate; //when it was last exported

        /// <summary>
        /// Takes the database id from parent, so parent must not be null. GetJobs, CreateJob and
        /// FindFromId use this form.
        /// </summary>
        public Job(string name, string description, int id, Guid guid, Hierarchy.IItem parent, int orderOnParent, DateTime createDate, DateTime exportDate)
            : base(name, description, id, guid, parent, orderOnParent, parent.DatabaseID)
        {
            _type = enItemType.Job;
            _createDate = createDate;
            _exportDate = exportDate;
        }

        /// <summary>
        /// Builds a job with no parent object and an explicit database id. FindFromId falls back to
        /// this when the job's parent asset row cannot be read.
        /// </summary>
        public Job(string name, string description, int id, Guid guid, int orderOnParent, int dbID, DateTime createDate, DateTime exportDate)
            : base(name, description, id, guid, null, orderOnParent, dbID)
        {
            _type = enItemType.Job;
            _createDate = createDate;
            _exportDate = exportDate;
        }

        /// <summary>
        /// Copies name, description, id, guid, dates and database id from another job. The parent
        /// is left null and the order position comes from the caller.
        /// </summary>
        public Job(Job j, int orderOnParent)
            : base(j._name, j._description, j._id, j._guid, null, orderOnParent, j._dbID)
        {
            _type = enItemType.Job;
            _createDate = j._createDate;
            _exportDate = j._exportDate;
        }

        public override int ImageIndex
        {
            get
            {
                return (int)enSmallHierarchyImageIndexes.Job;
            }
        }

        public DateTime CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; }
        }

        public DateTime ExportDate
        {
            get { return _exportDate; }
            set { _exportDate = value; }
        }

        /// <summary>
        /// Returns the cached list when there is one. Otherwise it queries each child kind in a
        /// fixed order, so the list holds recordings first, then file links, movie projects,
        /// waveforms, spectra, parameter collections and transient paths. Code that adds children
        /// sets _children to null before calling this, so the next read goes back to the database.
        /// The same list instance is returned on every cached call, so all callers share it.
        /// </summary>
        public override List<IItem> GetChildren()
        {//the children might get used on their own so cache them
            if (_children != null)
            {
                return _children;
            }

            _children = new List<IItem>();

            //get recordings
            _children.AddRange(Recording.GetRecordings(this));

            //get file links to raw high speed data
            _children.AddRange(FileLink.GetFilelinks(this));

            //get movie projects
            _children.AddRange(MovieProject.GetMovieProjects(this));

            //get the dataset children (waveforms and spectra)
            _children.AddRange(GetWaveforms());
            _children.AddRange(GetSpectra());

            //get children paramater compilations
            _children.AddRange(GetParameterCollections());

            //transient plots with path
            _children.AddRange(GetTransientPaths());
            
            return _children;
        }

        /// <summary>
        /// These four helpers fetch one child kind straight from the database on each call and skip
        /// the _children cache.
        /// </summary>
        public List<Waveform> GetWaveforms()
        {
            return Waveform.GetWaveforms(this);
        }

        public List<TransientPath> GetTransientPaths()
        {
            return TransientPath.GetTransientPaths(this);
        }

        public List<Spectrum> GetSpectra()
        {
            return Spectrum.GetSpectra(this);
        }

        public List<ParameterCollection> GetParameterCollections()
        {
            return ParameterCollection.GetParameterCollection(this);
        }

        /// <summary>
        /// Loads every job row under an asset, sorted by OrderOnParent. When parent is the
        /// unassigned container, it loads the rows whose ParentAssetId is NULL instead. Any other
        /// parent type fails the cast to Asset. A SQLiteException ends the read, and the jobs read
        /// up to that point are still renumbered by VerifyOrder and returned.
        /// </summary>
        public static List<Job> GetJobs(IItem parent)
        {
            IItem jobParent = parent;
            List<Job> jobs = new List<Job>();
            try
            {
                // The connection is chosen by the parent's database id, and each job built below
                // takes that id from the same parent.
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(jobParent.DatabaseID), true))
                {
                    conn.Open();
                    string sqlStatement;
                    // The unassigned container has no asset row, so its jobs are the ones with no
                    // parent asset id.
                    if (jobParent.Type != enItemType.UnassignedJobContainer)
                    {
                        sqlStatement = "SELECT * FROM Jobs WHERE ParentAssetId = " + ((Asset)jobParent).TableId.ToString() + " ORDER BY OrderOnParent";
                    }
                    else
                    {
                        sqlStatement = "SELECT * FROM Jobs WHERE ParentAssetId IS NULL ORDER BY OrderOnParent";
                    }

                    using (SQLiteCommand command = new SQLiteCommand(sqlStatement, conn))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                //instantiate the job and fill
                                string name;
                                string desc;
                                int jobId;
                                DateTime createDate;
                                DateTime exportDate;
                                Guid guid;
                                int orderOnParent;
                                ReadJobProperties(reader, out name, out desc, out jobId, out createDate, out exportDate, out guid, out orderOnParent);

                                // Every job read here gets jobParent as its parent object.
                                Job job = new Job(name, desc, jobId, guid, jobParent, orderOnParent, createDate, exportDate);
                                jobs.Add(job);
                            }
                        }
                    }

                    conn.Close();
                }
            }
            catch (SQLiteException ex)
            {
                string str = ex.ToString();
            }

            //make sure the order on parent assignments are correct
            VerifyOrder(jobs);

            return jobs;
        }

        /// <summary>
        /// Rewrites OrderOnParent so that it equals the list index, and saves only the jobs whose
        /// value changes. Example: stored orders 0, 2, 5 become 0, 1, 2, with Update called for the
        /// second and third jobs only. The list must already be sorted in the intended order, as
        /// GetJobs supplies it.
        /// </summary>
        public static void VerifyOrder(List<Job> jobs)
        {
            //verify the order on parent
            for (int ii = 0; ii < jobs.Count; ii++)
            {
                if (jobs[ii].OrderOnParent != ii)
                {
                    jobs[ii].OrderOnParent = ii;
                    jobs[ii].Update();
                }
            }
        }

        /// <summary>
        /// Deletes every child kind first, each through its own Delete with the same removeType and
        /// confirmation delegate, and removes the Jobs row last. The children are read again from
        /// the database here rather than taken from _children, so rows added since the cache was
        /// built are included.
        /// </summary>
        public override void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
        {
            //delete the filelinks
            List<FileLink> filelinks = FileLink.GetFilelinks(this);
            foreach (FileLink fl in filelinks)
            {
                fl.Delete(removeType, dcd);
            }

            //get rid of recordings
            List<Recording> recordings = Recording.GetRecordings(this);
            foreach (Recording record in recordings)
            {
                record.Delete(removeType, dcd);
            }

            //get rid of movie projects
            List<MovieProject> movieprojects = MovieProject.GetMovieProjects(this);
            foreach (MovieProject movie in movieprojects)
            {
                movie.Delete(removeType, dcd);
            }

            //get rid of the children datasets
            List<Waveform> waveforms = Waveform.GetWaveforms(this);
            foreach (Waveform waveform in waveforms)
            {
                waveform.Delete(removeType, dcd);
            }

            List<Spectrum> spectra = Spectrum.GetSpectra(this);
            foreach (Spectrum spectrum in spectra)
            {
                spectrum.Delete(removeType, dcd);
            }

            List<ParameterCollection> paramCollections = ParameterCollection.GetParameterCollection(this);
            foreach (ParameterCollection paramCollect in paramCollections)
            {
                paramCollect.Delete(removeType, dcd);
            }

            List<TransientPath> transientPaths = TransientPath.GetTransientPaths(this);
            foreach (TransientPath path in transientPaths)
            {
                path.Delete(removeType, dcd);
            }

            //delete the records from the database
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                // The Jobs row is removed only after every child kind has been processed. A
                // SQLiteException on this delete is caught, and the method returns normally.
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "DELETE FROM Jobs WHERE JobId = @Id";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@Id", _id);

                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        string str = ex.ToString();
                    }
                }

                conn.Close();
            }

        }
        /// <summary>
        /// Writes name, description, both dates and order back to the row keyed by _id. Guid and
        /// ParentAssetID are not touched, so Move writes the parent change itself. Dates are stored
        /// as short date strings: a create time in the afternoon is saved as that day only, and
        /// ReadJobProperties later reads it back as midnight.
        /// </summary>
        public override void Update()
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "UPDATE Jobs SET Name = @Name, Description = @Desc, CreateDate = @Create, ExportDate = @Export, OrderOnParent = @Order WHERE JobId = @Id";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@Name", _name);
                    cmd.Parameters.AddWithValue("@Desc", _description);
                    cmd.Parameters.AddWithValue("@Create", _createDate.ToShortDateString());
                    cmd.Parameters.AddWithValue("@Export", _exportDate.ToShortDateString());
                    cmd.Parameters.AddWithValue("@Order", _orderOnParent);
                    cmd.Parameters.AddWithValue("@Id", _id);

                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        string str = ex.ToString();
                    }
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Saves only _exportDate and leaves the other columns as stored. Set ExportDate before
        /// calling this, because the value is taken from the field.
        /// </summary>
        public void UpdateExportDate()
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "UPDATE Jobs SET ExportDate = @Export WHERE JobId = @Id";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@Export", _exportDate.ToShortDateString());
                    cmd.Parameters.AddWithValue("@Id", _id);

                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        string str = ex.ToString();
                    }
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Reads the row matching this job's guid again and copies back the name, description and
        /// export date. The create date, order and id are read but not applied. If no row matches,
        /// the fields keep their current values. The child cache is cleared and rebuilt from the
        /// database whether or not the read succeeded.
        /// </summary>
        public override void Refresh()
        {
            //read the data out of the database and verify the data stored on this job
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM Jobs WHERE Guid = '" + _guid.ToString() + "'", conn))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            // Read is called once before HasRows is checked. With no matching row,
                            // HasRows is false and the block is skipped.
                            reader.Read();
                            if (reader.HasRows)
                            {
                                //read the job row and update my properties
                                string name;
                                string desc;
                                int jobId;
                                DateTime createDate;
                                DateTime exportDate;
                                Guid guid;
                                int orderOnParent;
                                ReadJobProperties(reader, out name, out desc, out jobId, out createDate, out exportDate, out guid, out orderOnParent);

                                _name = name;
                                _description = desc;
                                _exportDate = exportDate;
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (SQLiteException ex)
            {
                string err = ex.ToString();
            }

            //reload the children
            _children = null;
            GetChildren();
        }

        /// <summary>
        /// Gives the new file link a freshly generated guid.
        /// </summary>
        public FileLink AddFileLink(string path)
        {
            Guid filelinkGuid = Guid.NewGuid();
            return AddFileLink(path, filelinkGuid);
        }

        /// <summary>
        /// Inserts a Files row under this job unless the same path string is already linked to it.
        /// In that case CheckIfFileAlreadyInJob shows a message box and null is returned, with the
        /// job left unchanged. After the duplicate check passes, the export date is reset and the
        /// job row rewritten even if the insert itself throws, in which case null is returned.
        /// </summary>
        public FileLink AddFileLink(string path, Guid fileGuid)
        {
            FileLink returnfl = null;
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                string name = path;

                if (CheckIfFileAlreadyInJob(conn, path))
                {
                    // Returning from inside the using block still disposes the connection.
                    return returnfl;
                }

                // The description is a single space, the same as for the recordings and movie
                // projects created below.
                string desc = " ";

                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.CommandText = "INSERT INTO Files(FilePath, Description, Guid, ParentJobID) VALUES (@Path, @Desc, @Guid, @Parent)";
                    command.Prepare();  //don't really need to because each record is such a small numbrer of insertions

                    command.Parameters.AddWithValue("@Path", name);
                    command.Parameters.AddWithValue("@Desc", desc);
                    command.Parameters.AddWithValue("@Guid", fileGuid.ToString());
                    command.Parameters.AddWithValue("@Parent", _id);

                    try
                    {
                        //execute the command
                        command.ExecuteNonQuery();

                        //get the row ID from the database
                        Int64 rowID = conn.LastInsertRowId;

                        // LastInsertRowId is read on the same connection right after the insert,
                        // so it belongs to this row. It is narrowed from Int64 to int for the
                        // FileLink id.
                        returnfl = new FileLink(name, desc, (int)rowID, fileGuid, this);
                    }
                    catch (SQLiteException ex)
                    {
                        string str = ex.ToString();
                    }
                }

                conn.Close();
            }

            // New content makes any earlier export out of date. MinValue marks the job as not
            // exported, and Update saves it together with the other fields.
            _exportDate = DateTime.MinValue;

            //update the job in the database
            Update();

            return returnfl;
        }

        /// <summary>
        /// Short form with a new guid and no distance data, filter or segmentation. Every XML and
        /// trigger text argument is an empty string, and the trigger time is DateTime.MinValue,
        /// which is stored as 0 ticks.
        /// </summary>
        public Recording AddRecording(string path, enRecordingSource source)
        {
            Guid filelinkGuid = Guid.NewGuid();
            return AddRecording(path, filelinkGuid, null, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, DateTime.MinValue, string.Empty, string.Empty, source, null, null);
        }

        /// <summary>
        /// Same as the full overload, but with a freshly generated guid.
        /// </summary>
        public Recording AddRecording(string path, RecordingDistanceContainer dc, string distMarkerContXMl, string ampRegionXMl, string mapRegionXMl, string mapRegionUncalXMl, string annotationsXML, string roiXML, string analysisSettingsXML, DateTime triggerDateTime, string triggerInfo, string triggerDataXML, enRecordingSource source, FilterInfo filterInfo, string segmentedObjectsXML)
        {
            Guid filelinkGuid = Guid.NewGuid();
            return AddRecording(path, filelinkGuid, dc, distMarkerContXMl, ampRegionXMl, mapRegionXMl, mapRegionUncalXMl, annotationsXML, roiXML, analysisSettingsXML, triggerDateTime, triggerInfo, triggerDataXML, source, filterInfo, segmentedObjectsXML);
        }

        /// <summary>
        /// Rejects a path that is already in this job as either a file link or a recording; the
        /// same path may still be added to other jobs. Optional objects are serialized to strings,
        /// and null gives an empty string. After a successful insert, the Recording is built from
        /// the arguments and the new rowid, and the child cache is rebuilt. After that, the export
        /// date is reset and the job row rewritten.
        /// </summary>
        public Recording AddRecording(
            string path, 
            Guid fileGuid, 
            RecordingDistanceContainer dc, 
            string distMarkerContXMl, 
            string ampRegionXML, 
            string mapRegionXML, 
            string mapRegionUncalXML,
            string annotationsXML, 
            string roiXML, 
            string analysisSettingsXML,
            DateTime triggerDateTime,
            string triggerInfo,
            string triggerDataXML,
            enRecordingSource recordingSource,
            FilterInfo filterInfo,
            string segmentedObjectsXML
            )
        {
            Recording returnRecording = null;
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                //check to see if the file is already in the current JOB (can be in multiple jobs, but not the same one)
                if (CheckIfFileAlreadyInJob(conn, path) || CheckIfRecordingAlreadyInJob(conn, path))
                {
                    // The || short-circuits, so the recording check and its message run only when
                    // no file link matches. At most one message box is shown.
                    return returnRecording;
                }

                string name = path;
                string desc = " ";

                string distContString = string.Empty;
                // A null distance container is stored as an empty string rather than NULL.
                if (dc != null)
                {
                    distContString = dc.Serialize();
                }

                //if filter info is set to anything then seralized it, else just do an empty string
                string filterInfoString = string.Empty;
                if (filterInfo != null)
                {
                    filterInfoString = filterInfo.Serialize();
                }

                //put the record into the database
                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    // The statement has eighteen columns, and each placeholder gets exactly one
                    // AddWithValue below.
                    command.CommandText = "INSERT INTO Recordings(FilePath, Description, DistanceContainer, DistanceMarkerContainerXML, Guid, ParentJobID, AmpRegionXML, MapRegionXML, MapRegionUncalXML, AnnotationsXML, RoiXML, AnalysisSettingsXML, TriggerDateTime, TriggerInfo, TriggerDataXML, RecordingSource, FilterInfoXML, SegmentedObjectsXML) VALUES (@Path, @Desc, @Distance, @DistMarkCont, @Guid, @Parent, @AmpRegion, @MapRegion, @MapRegionUncal, @Annotations, @ROIs, @AnalysisSettings, @Time, @Info, @TriggerData, @Source, @FilterInfo, @SegmentedObjects)";
                    command.Prepare();  //don't really need to because each record is such a small numbrer of insertions
                    command.Parameters.AddWithValue("@Path", name);
                    command.Parameters.AddWithValue("@Desc", desc);
                    command.Parameters.AddWithValue("@Distance", distContString);
                    command.Parameters.AddWithValue("@DistMarkCont", distMarkerContXMl);
                    command.Parameters.AddWithValue("@Guid", fileGuid.ToString());
                    command.Parameters.AddWithValue("@Parent", _id);
                    command.Parameters.AddWithValue("@AmpRegion", ampRegionXML);
                    command.Parameters.AddWithValue("@MapRegion", mapRegionXML);
                    command.Parameters.AddWithValue("@MapRegionUncal", mapRegionUncalXML);
                    command.Parameters.AddWithValue("@Annotations", annotationsXML);
                    command.Parameters.AddWithValue("@ROIs", roiXML);
                    command.Parameters.AddWithValue("@AnalysisSettings", analysisSettingsXML);
                    // The trigger time is stored as its Ticks count, not as a date string like the
                    // job dates, so DateTime.MinValue is stored as 0.
                    command.Parameters.AddWithValue("@Time", triggerDateTime.Ticks);
                    command.Parameters.AddWithValue("@Info", triggerInfo);
                    command.Parameters.AddWithValue("@TriggerData", triggerDataXML);
                    // The enum is stored as its integer value, so renumbering enRecordingSource
                    // would change the meaning of rows already stored.
                    command.Parameters.AddWithValue("@Source", (int)recordingSource);
                    command.Parameters.AddWithValue("@FilterInfo", filterInfoString);
                    command.Parameters.AddWithValue("@SegmentedObjects", segmentedObjectsXML);


                    try
                    {
                        //execute the command
                        command.ExecuteNonQuery();

                        //get the row ID from the database
                        Int64 rowID = conn.LastInsertRowId;

                        returnRecording = new Recording(name, desc, (int)rowID, fileGuid, this, dc, distMarkerContXMl, ampRegionXML, mapRegionXML, mapRegionUncalXML, annotationsXML, roiXML, analysisSettingsXML, triggerDateTime, triggerInfo, triggerDataXML, recordingSource, filterInfo, false, enItemType.Recording, segmentedObjectsXML);
                        // Clearing the cache before GetChildren makes the new recording get read
                        // back from the database into the cached list.
                        _children = null;
                        GetChildren();
                    }
                    catch (SQLiteException ex)
                    {
                        string str = ex.ToString();
                    }
                }

                conn.Close();
            }

            _exportDate = DateTime.MinValue;

            //update the job in the database
            Update();

            return returnRecording;
        }

        public ModalProject AddModalProject(string projectName, Guid fileGuid, bool refresh = true)
        {
            ModalProject returnModalProject = null;

            return returnModalProject;
        }

        /// <summary>
        /// Creates a movie project with a new guid and empty content XML.
        /// </summary>
        public MovieProject AddMovieProject(string name)
        {
            Guid movieGuid = Guid.NewGuid();
            return AddMovieProject(name, movieGuid, string.Empty);
        }

        public MovieProject AddMovieProject(string name, string projectContentXML)
        {
            Guid movieGuid = Guid.NewGuid();
            return AddMovieProject(name, movieGuid, projectContentXML);
        }

        /// <summary>
        /// No duplicate check is made here, unlike the file and recording paths, so several movie
        /// projects may share a name. A successful insert builds the MovieProject from the new
        /// rowid and rebuilds the child cache. The export date is reset and the job saved even if
        /// the insert fails.
        /// </summary>
        public MovieProject AddMovieProject(string name, Guid projGuid, string projectContentXML)
        {
            MovieProject returnmp = null;
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                string projName = name;
                string desc = " ";

                //put the record into the database
                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.CommandText = "INSERT INTO MovieProjects(Name, Description, ProjectContentXML, Guid, ParentJobID) VALUES (@Name, @Desc, @Content, @Guid, @Parent)";
                    command.Prepare();  //don't really need to because each record is such a small numbrer of insertions

                    command.Parameters.AddWithValue("@Name", projName);
                    command.Parameters.AddWithValue("@Desc", desc);
                    command.Parameters.AddWithValue("@Content", projectContentXML);
                    command.Parameters.AddWithValue("@Guid", projGuid.ToString());
                    command.Parameters.AddWithValue("@Parent", _id);

                    try
                    {
                        //execute the command
                        command.ExecuteNonQuery();

                        //get the row ID from the database
                        Int64 rowID = conn.LastInsertRowId;

                        returnmp = new MovieProject(projName, desc, (int)rowID, projGuid, this);
                        _children = null;
                        GetChildren();
                    }
                    catch (SQLiteException ex)
                    {
                        string str = ex.ToString();
                    }
                }

                conn.Close();
            }

            _exportDate = DateTime.MinValue;

            //update the job in the database
            Update();

            return returnmp;
        }

        /// <summary>
        /// Reads every FilePath under this job through the caller's open connection and compares
        /// them with exact, case-sensitive string equality. The same file spelled with different
        /// case or separators therefore counts as new. On a match it shows an error box and returns
        /// true.
        /// </summary>
        private bool CheckIfFileAlreadyInJob(SQLiteConnection conn, string path)
        {
            //check the current job jobID to the jobIDs of the files
            string query = string.Format("SELECT * FROM Files WHERE ParentJobID IS {0}", _id);

            List<string> filePaths = new List<string>();

            //get the list of files
            using (SQLiteCommand command = new SQLiteCommand(query, conn))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string val = reader["FilePath"].ToString();
                        filePaths.Add(val);
                    }
                }
            }

            if (filePaths.Contains(path))
            {
                MessageBox.Show("File already present in current job.", "File Already Present", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return true;
            }


            return false;
        }

        /// <summary>
        /// Counts Recordings rows with this parent and this exact path. Any count above zero shows
        /// the same error box as the file check and returns true. Convert.ToInt64 unwraps the boxed
        /// count returned by ExecuteScalar.
        /// </summary>
        private bool CheckIfRecordingAlreadyInJob(SQLiteConnection conn, string path)
        {
            using (SQLiteCommand command = new SQLiteCommand("SELECT COUNT(*) FROM Recordings WHERE ParentJobID = @Parent AND FilePath = @Path", conn))
            {
                command.Parameters.AddWithValue("@Parent", _id);
                command.Parameters.AddWithValue("@Path", path);
                if (Convert.ToInt64(command.ExecuteScalar()) > 0)
                {
                    MessageBox.Show("File already present in current job.", "File Already Present", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates a job named Unassigned under the company's unassigned container. The final name
        /// comes from the uniqueness step in CreateJob.
        /// </summary>
        public static Job AddUnassignedJob(IItem company)
        {
            string name = "Unassigned";

            return CreateJob(UnassignedJobContainer.GetContainer(company), name, string.Empty);
        }

        /// <summary>
        /// Generates the new job's guid.
        /// </summary>
        public static Job CreateJob(IItem parent, string jobName, string jobDesc)
        {
            Guid jobGuid = Guid.NewGuid();
            return CreateJob(parent, jobName, jobDesc, jobGuid);
        }

        /// <summary>
        /// Only an Asset or the unassigned container can hold jobs, so any other parent, or null,
        /// returns null without touching the database. The sibling names under that parent are read
        /// to choose a final name. The new job is appended with an order equal to the sibling
        /// count: three existing jobs give order 3. Null is returned if the insert throws.
        /// </summary>
        public static Job CreateJob(IItem parent, string jobName, string jobDesc, Guid jobGuid)
        {
            if (parent == null || (parent.Type != enItemType.Asset && parent.Type != enItemType.UnassignedJobContainer))
            {
                return null;
            }

            Job job = null;

            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
            {
                conn.Open();

                int parentId = 0;
                string query;
                // parent is known to be non-null here from the guard above, so this branch picks
                // out the asset case.
                if (parent != null && parent.Type != enItemType.UnassignedJobContainer)
                {
                    // FindParentID looks the asset up by guid to get its integer AssetID.
                    parentId = FindParentID(conn, parent);
                    query = string.Format("SELECT * FROM Jobs WHERE ParentAssetID IS {0}", parentId);
                }
                else
                {
                    query = "SELECT * FROM Jobs WHERE ParentAssetID IS NULL";
                }

                List<string> jobNames = new List<string>();
                using (SQLiteCommand command = new SQLiteCommand(query, conn))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string val = reader["Name"].ToString();
                            jobNames.Add(val);
                        }
                    }
                }

                string finalJobName = FindUniqueNameUnderParent(jobName, 0, jobNames);

                int order = jobNames.Count;

                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    if (parent != null && parent.Type != enItemType.UnassignedJobContainer)
                    {
                        command.CommandText = "INSERT INTO Jobs(Name, Description, Guid, CreateDate, ExportDate, ParentAssetID, OrderOnParent) VALUES (@Name, @Desc, @Guid, @Create, @Export, @Parent, @Order)";
                        command.Prepare();  //don't really need to because each record is such a small numbrer of insertions
                        command.Parameters.AddWithValue("@Parent", parentId);
                    }
                    else
                    {
                        // For the unassigned container, ParentAssetID is left out of the insert,
                        // so the job is found later by the IS NULL queries.
                        command.CommandText = "INSERT INTO Jobs(Name, Description, Guid, CreateDate, ExportDate, OrderOnParent) VALUES (@Name, @Desc, @Guid, @Create, @Export, @Order)";
                        command.Prepare();
                    }

                    // Only the date part of create reaches the row. The returned Job keeps the
                    // full DateTime.Now until it is reloaded.
                    DateTime create = DateTime.Now;
                    DateTime export = DateTime.MinValue;

                    command.Parameters.AddWithValue("@Name", finalJobName);
                    command.Parameters.AddWithValue("@Desc", jobDesc);
                    command.Parameters.AddWithValue("@Guid", jobGuid.ToString());
                    command.Parameters.AddWithValue("@Create", create.ToShortDateString());
                    command.Parameters.AddWithValue("@Export", export.ToShortDateString());
                    command.Parameters.AddWithValue("@Order", order);

                    try
                    {
                        //execute the command
                        command.ExecuteNonQuery();

                        //get the row ID from the database
                        Int64 rowID = conn.LastInsertRowId;

                        //make a new job to be returned
                        job = new Job(finalJobName, jobDesc, (int)rowID, jobGuid, parent, order, create, export);
                    }
                    catch (SQLiteException ex)
                    {
                        string str = ex.ToString();
                    }
                }

                conn.Close();
            }

            return job;
        }

        /// <summary>
        /// The company item is used only for its database id.
        /// </summary>
        public static Job FindFromId(Guid key, IItem company)
        {
            return FindFromId(key, company.DatabaseID);
        }

        /// <summary>
        /// Looks a job up by guid and rebuilds its parent. When ParentAssetID is set, the parent is
        /// an Asset built from its Assets row; when it is NULL, the parent is the unassigned
        /// container of the database root. If the asset row is missing, the job is built without a
        /// parent. Returns null when no row matches or a SQLiteException occurs.
        /// </summary>
        public static Job FindFromId(Guid key, int dbId)
        {
            Job job = null;
            try
            {
               
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbId),true))
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM Jobs WHERE Guid = '" + key.ToString() + "'", conn))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            reader.Read();
                            if (reader.HasRows)
                            {
                                //instantiate the job and its parent
                                string name;
                                string desc;
                                int jobId;
                                DateTime createDate;
                                DateTime exportDate;
                                Guid guid;
                                int orderOnParent;
                                ReadJobProperties(reader, out name, out desc, out jobId, out createDate, out exportDate, out guid, out orderOnParent);

                                //get the parent id
                                string val = reader["ParentAssetID"].ToString();
                                int id;
                                IItem parentAsset = null;
                                // A NULL column reads back as an empty string through ToString,
                                // which is how the unassigned case is detected.
                                if (!string.IsNullOrEmpty(val))
                                {
                                    id = int.Parse(reader["ParentAssetID"].ToString());
                                    using (SQLiteCommand jobReader = new SQLiteCommand("SELECT * FROM Assets WHERE AssetID = " + id.ToString(), conn))
                                    {
                                        using (SQLiteDataReader parentReader = jobReader.ExecuteReader())
                                        {
                                            parentReader.Read();
                                            if (parentReader.HasRows)
                                            {
                                                string assetName = parentReader["Name"].ToString();
                                                string assetDesc = parentReader["Description"].ToString();
                                                int assetId = int.Parse(parentReader["AssetID"].ToString());
                                                Guid assetGuid = new Guid(parentReader["Guid"].ToString());

                                                int orderOnParent2 = int.Parse(reader["OrderOnParent"].ToString());

                                                parentAsset = new Asset(assetName, assetDesc, assetId, assetGuid, orderOnParent2,dbId);
                                            }
                                        }
                                    }
                                }
                                else //go to the unassigned job on the company ID
                                {
                                    parentAsset = UnassignedJobContainer.GetContainer(Root.GetRoot(dbId));
                                }

                                // The parentless constructor is needed when parentAsset is null,
                                // because the other constructor reads the database id from the
                                // parent.
                                job = parentAsset != null
                                    ? new Job(name, desc, jobId, guid, parentAsset, orderOnParent, createDate, exportDate)
                                    : new Job(name, desc, jobId, guid, orderOnParent, dbId, createDate, exportDate);
                            }
                        }
                    }

                    conn.Close();
                }
            }
            catch (SQLiteException ex)
            {
                string str = ex.ToString();
            }

            return job;
        }

        /// <summary>
        /// A cut moves this job and returns it. Any other type makes a copy, which returns a new
        /// job under destination, or null when CreateJob rejects the destination.
        /// </summary>
        public override IItem Paste(IItem destination, enCutCopyType type)
        {
            if (type == enCutCopyType.Cut)
            {
                Move(destination);
                return this;
            }
            else
            {
                return Copy(destination);
            }
        }

        /// <summary>
        /// Renames the job if needed so it is unique among the destination's jobs, puts it at the
        /// end of the destination's order and sets ParentAssetID to the destination asset, or NULL
        /// for the unassigned container. The old siblings are read before the move, and those after
        /// the old position shift down by one to close the gap. Example: old siblings at orders 0,
        /// 1, 2, 3 with this job at 1 means the jobs at 2 and 3 become 1 and 2.
        /// </summary>
        private void Move(IItem destination)
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                //take note of the current properties
                int oldOrder = _orderOnParent;
                IItem oldParent = _parent;

                //get the parent's children prior to the IParent pointer change
                List<Job> oldParentjobs = new List<Job>();
                // The old parent must be known, because its children are read here before _parent
                // is replaced.
                foreach (IItem oldChild in oldParent.GetChildren())
                {
                    if (oldChild.Type == enItemType.Job)
                    {
                        oldParentjobs.Add(oldChild as Job);
                    }
                }

                //get the new parent's children & add to order 
                List<Job> newChildren = new List<Job>();
                List<string> destNames = new List<string>();
                foreach (IItem newChild in destination.GetChildren())
                {
                    if (newChild.Type == enItemType.Job)
                    {
                        newChildren.Add(newChild as Job);
                        destNames.Add(newChild.Name);
                    }
                }

                string finalName = FindUniqueNameUnderParent(_name, 0, destNames);
                
                // The new order is the destination's current job count. Example: a destination
                // holding two jobs puts this one at order 2.
                _orderOnParent = newChildren.Count;
                _name = finalName;

                //find the new parent id
                int parentId = FindParentID(conn, destination);

                //update the reoord in the database
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    // FindParentID returns -1 for the unassigned container, or when no asset row
                    // has the destination's guid, and both cases write a NULL parent.
                    if (parentId >= 0)
                    {
                        cmd.CommandText = "UPDATE Jobs SET Name = @Name, ParentAssetID = @ParentID, OrderOnParent = @Order WHERE JobId = @Id";
                        cmd.Prepare();
                        cmd.Parameters.AddWithValue("@ParentID", parentId);
                    }
                    else
                    {
                        cmd.CommandText = "UPDATE Jobs SET Name = @Name, ParentAssetID = NULL, OrderOnParent = @Order WHERE JobId = @Id";
                        cmd.Prepare();
                    }

                    cmd.Parameters.AddWithValue("@Name", _name);
                    cmd.Parameters.AddWithValue("@Order", _orderOnParent);
                    cmd.Parameters.AddWithValue("@Id", _id);
                    
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        string str = ex.ToString();
                    }
                }

                //update the other jobs on the old parent to fill the gap
                for (int ii = oldOrder + 1; ii < oldParentjobs.Count; ii++)
                {
                    // The loop treats each list index as that job's current order. It therefore
                    // relies on the old parent's jobs being listed in OrderOnParent order, with
                    // this job at oldOrder.
                    Job job = oldParentjobs[ii];
                    job.OrderOnParent = ii - 1;
                    job.Update();
                }

                // The in-memory parent changes only after the row and the old siblings have been
                // written.
                _parent = destination;

                conn.Close();
            }
        }

        /// <summary>
        /// Creates a new job under destination with this job's name and description only. Children,
        /// dates and order are not carried over, and the new job gets its own guid and today's
        /// create date.
        /// </summary>
        public IItem Copy(IItem destination)
        {
            return Job.CreateJob(destination, this.Name, this.Description);
        }

        /// <summary>
        /// Maps a destination item to its integer AssetID by matching destination.Id against the
        /// Guid column of Assets. A result of -1 means there is no asset, either because the
        /// destination is the unassigned container or because no row matched.
        /// </summary>
        private static int FindParentID(SQLiteConnection conn, IItem destination)
        {
            int parentId = -1;

            if (destination.Type != enItemType.UnassignedJobContainer)
            {
                string query = "SELECT * FROM Assets WHERE Guid = '" + destination.Id.ToString() + "'";

                using (SQLiteCommand command = new SQLiteCommand(query, conn))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        reader.Read();
                        if (reader.HasRows)
                        {
                            parentId = int.Parse(reader["AssetID"].ToString());
                        }
                    }
                }
            }

            return parentId;
        }

        /// <summary>
        /// Reads one Jobs row from a reader that is already positioned on it. Name, description,
        /// id, guid and order must be present and well formed, or the parse calls throw. The two
        /// date columns are forgiving: they give DateTime.MinValue when empty or when
        /// Convert.ToDateTime cannot parse them under the current culture.
        /// </summary>
        public static void ReadJobProperties(SQLiteDataReader reader, out string name, out string desc, out int jobId, out DateTime createDate, out DateTime exportDate, out Guid guid, out int orderOnParent)
        {
            name = reader["Name"].ToString();
            desc = reader["Description"].ToString();
            jobId = int.Parse(reader["JobID"].ToString());
            string create = reader["CreateDate"].ToString();
            string export = reader["ExportDate"].ToString();
            guid = new Guid(reader["Guid"].ToString());
            orderOnParent = int.Parse(reader["OrderOnParent"].ToString());

            createDate = DateTime.MinValue;
            // A NULL date column also becomes an empty string through ToString, so it lands on
            // MinValue too.
            if (create != null && create != string.Empty)
            {
                try
                {
                    createDate = Convert.ToDateTime(create);
                }
                catch (System.Exception ex)
                {
                    ex.ToString();
                }
            }

            exportDate = DateTime.MinValue;
            if (export != null && export != string.Empty)
            {
                try
                {
                    exportDate = Convert.ToDateTime(export);
                }
                catch (System.Exception ex)
                {
                    ex.ToString();
                }
            }
        }

        /// <summary>
        /// Passes storage on to Waveform.AddWaveform with this job as parent, then rebuilds the
        /// child cache so the new waveform appears in it. Unlike the recording and file link paths,
        /// the export date is left unchanged.
        /// </summary>
        public Waveform AddWaveform(
            Guid datasetId,
            DateTime date,
            float[] arData,
            double deltaTime,
            enAmplitudeUnits ampUnits,
            string strUnits,
            Bitmap plotImage,
            Bitmap roiImage,
            float rpm,
            string name,
            Guid recordingID,
            ROIOrientation orientation = ROIOrientation.Horizontal)
        {

            Waveform wav = Waveform.AddWaveform(datasetId, date, arData, deltaTime, ampUnits, strUnits, this, plotImage, roiImage, rpm, name, recordingID, orientation);

            //update the children for the job so the waveform is retrievable in the tree
            _children = null;
            GetChildren();

            return wav;
        }

        /// <summary>
        /// Same pattern as AddWaveform, for a transient path. startIdx, endIdx and isLongTerm are
        /// passed through unchanged.
        /// </summary>
        public TransientPath AddTransientPath(
            Guid datasetId,
            DateTime date,
            float[] dataX,
            float[] dataY,
            int startIdx,
            int endIdx,
            double deltaTime,
            enAmplitudeUnits ampUnits,
            string strUnits,
            Bitmap plotImage,
            Bitmap roiImage,
            float rpm,
            string name,
            Guid recordingID,
            ROIOrientation orientation,
            bool isLongTerm)
        {
            TransientPath path = TransientPath.AddTransientPath(datasetId, date, dataX, dataY, startIdx, endIdx, deltaTime, ampUnits, strUnits, this, plotImage, roiImage, rpm, name, recordingID, orientation, isLongTerm);

            //update the children for the job so the path is retrievable in the tree
            _children = null;
            GetChildren();

            return path;
        }
                
        /// <summary>
        /// Same pattern as AddWaveform, for a spectrum, with deltaFreq in place of the waveform's
        /// deltaTime.
        /// </summary>
        public Spectrum AddSpectrum(
            Guid datasetId,
            DateTime date,
            float[] arData,
            double deltaFreq, 
            enAmplitudeUnits ampUnits,
            string strUnits,
            Bitmap plotImage,
            Bitmap roiImage,
            float rpm,
            string name,
            Guid recordingID,
            ROIOrientation orientation = ROIOrientation.Horizontal)
        {
            Spectrum spec = Spectrum.AddSpectrum(datasetId, date, arData, deltaFreq, ampUnits, strUnits, this, plotImage, roiImage, rpm, name, recordingID, orientation);

            //update the children for the job so the spectra is retrievable in the tree
            _children = null;
            GetChildren();

            return spec;
        }

        /// <summary>
        /// Appends a value to the collection matching sensorId, measurementId and orientation,
        /// creating that collection first if none exists. The value struct carries only id, name,
        /// date and value; the other arguments matter only when a new collection is made. Example:
        /// a second call with the same sensor, measurement and orientation adds its value to the
        /// collection from the first call and returns that collection.
        /// </summary>
        public ParameterCollection AddParameter(Guid id, int sensorId, Guid measurementId, enCalculationType parameterType, string name, ROIOrientation orientation, DateTime date, float parameterValue, enAmplitudeUnits ampUnits, string unitString, Guid recordingID)
        {
            ParameterCollection returnPC = null;

            ParameterValueStruct pvs = new ParameterValueStruct()
            {
                Id = id,
                Name = name,
                Timestamp = date,
                Value = parameterValue
            };

            List<ParameterCollection> children = ParameterCollection.GetParameterCollection(this);
            // Collections are read again from the database rather than taken from _children. Find
            // returns the first match, so any later duplicate is never reached.
            ParameterCollection existingPC = children.Find(x => (x.SensorID == sensorId && x.MeasurementId.Equals(measurementId) && x.Orientation == orientation));

            if (existingPC == null)
            {
                //make a new parameter collection
                ParameterCollection newPC = ParameterCollection.CreateParameterCollection(Guid.NewGuid(), name, this, sensorId, measurementId, parameterType, null, ampUnits, unitString, recordingID, orientation);
                newPC.AddParameterValue(pvs);
                
                returnPC = newPC;
                // Only a new collection changes the child list, so only this branch rebuilds the
                // cache.
                _children = null;
                GetChildren();
            }
            else
            {
                existingPC.AddParameterValue(pvs);

                returnPC = existingPC;
            }

            return returnPC;
        }



    }
}
