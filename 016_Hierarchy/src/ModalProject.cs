using ImageAccess;
using QUAVIREX.Common;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;

namespace Hierarchy
{
    /// <summary>
    /// This class represents a Modal Project
    /// </summary>
    public class ModalProject : HierarchyBase, IItem, IFileItem
    {
        private string _projectFile;
        private bool _isReference, _projectFileExists, _directoryExists;
        private const string MODAL_PROCESS = "Modal Amplified";
        public const int MAX_DESC_LENGTH = 150;


        /// <summary>
        /// This Constructor reads the modal project from the data.
        /// </summary>
        /// <param name="projectFile">This parameter is used to validate the modal project exists.</param>
        /// <param name="description">This parameter gets the description of the modal project.</param>
        /// <param name="id">This parameter gets the modal project ID.</param>
        /// <param name="guid">This parameter gets the modal project unique ID.</param>
        /// <param name="parent">This parameter gets the modal project parent.</param>
        /// <param name="isReference">This parameter gets if the modal project is a reference.</param>
        public ModalProject(string projectFile, string description, int id, Guid guid, IItem parent, bool isReference = false) : base(Path.GetFileNameWithoutExtension(projectFile), description, id, guid, parent, 0, parent != null ? parent.DatabaseID : 0)
        {
            this._projectFile = projectFile;
            this._id = id;
            this._guid = guid;
            this._description = description;
            this._type = enItemType.Modal_Project;

            if (parent != null)
            {
                this._dbID = parent.DatabaseID;
            }
            this._parent = parent;

            _isReference = isReference;

            DoesFileExist();
        }       
        

        /// <summary>
        /// This Constructor reads the modal project from another modal project.
        /// </summary>
        /// <param name="mp">This parameter gets the parent modal project.</param>
        public ModalProject(ModalProject mp) : base(Path.GetFileNameWithoutExtension(mp.LinkPath), mp.Description, mp._id, mp._guid, mp._parent, 0, mp._dbID)
        {
            _projectFile = mp._projectFile;
            _id = mp._id;
            _guid = mp._guid;
            _description = mp._description;
            _type = mp._type;
            _dbID = mp._dbID;
            this.DoesFileExist();
            _isReference = mp._isReference;
        }


        /// <summary>
        /// This constructor for a readonly modal project 
        /// </summary>
        /// <param name="projectPath">This parameter gets the path to the modal project.</param>
        /// <param name="dbID">This parameter gets the readonly database of the project.</param>
        public ModalProject(string projectPath, int dbID) : base(Path.GetFileNameWithoutExtension(projectPath), string.Empty, -1, Guid.Empty, null, -1, dbID)
        {
            this._projectFile = projectPath;
            this.DoesFileExist();

            _type = enItemType.Modal_Project;
        }
        

        /// <summary>
        /// This Function locates the project file.
        /// </summary>
        /// <returns>This function returns true if the project location is in the "projectFile" or false</returns>
        public bool DoesFileExist()
        {
            _projectFileExists = File.Exists(_projectFile);

            return _projectFileExists;
        }
        

        /// <summary>
        /// This Function validates the modal project directory.
        /// </summary>
        /// <returns>This parameter returns true if the modal directory exists else false.</returns>
        public bool DoesDirectoryExist()
        {
            return Directory.Exists(this.RecordingDirectory);
        }


        /// <summary>
        /// This property gets the recording Directory.  It is in the project directory.
        /// </summary>
        public string RecordingDirectory
        {
            get
            {
                string extension = Path.GetExtension(_projectFile);
                // Every occurrence of the extension text in the full path is removed, not only the
                // one at the end. For "C:\a.mdl\p.mdl" both occurrences are removed and the result
                // is "C:\a\p".
                string projectDirectory = Path.GetFullPath(this._projectFile).Replace(extension, string.Empty);

                return projectDirectory;
            }
        }
        

        /// <summary>
        /// This Property returns the Project Link Path
        /// </summary>
        public string LinkPath
        {
            get
            {
                return _projectFile;
            }
            set
            {
                _projectFile = value;
            }
        }
        
        
        /// <summary>
        /// This Property returns if the file exists
        /// </summary>
        public bool FileExists
        {
            get
            {
                return _projectFileExists;
            }
        }


        /// <summary>
        /// This Property gets the modal project name.
        /// </summary>
        public override string Name
        {
            get
            {
                return Path.GetFileNameWithoutExtension(_projectFile);
            }
            set
            {
                base.Name = value;
            }
        }
        

        /// <summary>
        /// This Property returns the Image Index
        /// </summary>
        public override int ImageIndex
        {
            get
            {
                // The file is checked again on each read, so the icon follows the disk state. 79
                // is used when the file is present and 85 when it is missing.
                DoesFileExist();
                if (_projectFileExists == true)
                {
                    return 79;
                }
                else
                {
                    return 85;
                }
            }
        }
        
        
        /// <summary>
        /// This Property returns or sets if the project is a Reference
        /// </summary>
        public bool IsReference
        {
            get
            {
                return _isReference;
            }

            set
            {
                _isReference = value;
                // Every assignment writes the row to the database at once, even when the value
                // does not change.
                Update();
            }
        }


        /// <summary>
        /// This function gets the children of the modal project
        /// </summary>
        /// <returns>This function returns all the children to the modal project.</returns>
        public override List<IItem> GetChildren()
        {
            if (_children != null)
                return _children;

            _children = new List<IItem>();
            _children.AddRange(this.GetSamples());
            _children.AddRange(this.GetModalFiles());

            return _children;
        }


        /// <summary>
        /// This Function searches for a modal project from the path to the modal project
        /// </summary>
        /// <param name="path">This parameter is the file path for the modal project.</param>
        /// <returns>This function returns a instance of a Modal Project else null</returns>
        public static ModalProject FindModalProjectFromPath(String path)
        {
            // The comparison is done in lower case so that paths that differ only in letter case
            // are treated as the same project.
            ModalProject mp = FindModalProject("SELECT * FROM ModalProjects WHERE LOWER(FilePath) = LOWER(@Path)", HierarchyAccess.DEFAULT_DB_KEY, path);
            if (mp == null)
            {
                // When no row matches, a read-only project is built that has no id or Guid and is
                // tied to the default database; callers get a non-null object whether or not the
                // path is stored.
                mp = new ModalProject(path, HierarchyAccess.DEFAULT_DB_KEY);
            }
            return mp;
        }
        
        
        /// <summary>
        /// This Function finds the modal project from a specific Unique ID.
        /// </summary>
        /// <param name="guid">This parameter gets the modal project unique ID.</param>
        /// <param name="company">This parameter is the compayn in which to search.</param>
        /// <returns>This Function returns an instance of a Modal Project else null.</returns>
        public static ModalProject FindModalProjectFromGuid(Guid guid, IItem company)
        {
            if (company == null)
            {
                return null;
            }

            return FindModalProject("SELECT * FROM ModalProjects WHERE Guid = '" + guid.ToString() + "'", company.DatabaseID);
        }


        /// <summary>
        /// This Function searches for a modal project based on the table id found in the database.
        /// </summary>
        /// <param name="projectId">This parameter gives the table position for the modal project within the database.</param>
        /// <param name="company">This parameter is used to find the database.</param>
        /// <returns>This function returns an instance of a modal project else null.</returns>
        public static ModalProject FindModalProjectFromTableId(int projectId, IItem company)
        {
            if(company == null)
            {
                return null;
            }
            return FindModalProject("SELECT * FROM ModalProjects WHERE ProjectID = '" + projectId.ToString() + "'", company.DatabaseID);
        }


        /// <summary>
        /// This Function finds a modal project using a specific SQL query.
        /// </summary>
        /// <param name="sql">This parameter handles the query to be made to the database.</param>
        /// <param name="dbID">This parameter gets the database.</param>
        /// <param name="path">This parameter is for queries that need a Path to the project.</param>
        /// <returns>This function returns an instance of a Modal Project else null.</returns>
        private static ModalProject FindModalProject(String sql, int dbID, String path = null)
        {
            ModalProject mproject = null;
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbID), true))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    {
                        if (path != null)
                        {
                            // The parameter is added after Prepare; this works only because the
                            // command is not run until ExecuteReader.
                            cmd.Prepare();
                            cmd.Parameters.AddWithValue("@Path", path);
                        }

                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            // A single Read is made and only the first matching row is used. An
                            // empty result leaves the project null.
                            reader.Read();

                            if (reader.HasRows)
                            {
                                mproject = ReadModalProjectProperties(reader, conn, dbID);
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
            return mproject;
        }
        
        
        /// <summary>
        /// This Function searches for all modal projects in the company or modal container.
        /// </summary>
        /// <param name="dbID">This parmeter represents the database in which to search.</param>
        /// <param name="parent">This parameter is the container in which to start the search.</param>
        /// <returns>This Function returns all the modal project in a generic List.</returns>
        internal static List<ModalProject> GetProjects(int dbID, IItem parent)
        {
            List<ModalProject> projects = new List<ModalProject>();

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbID)))
                {
                    conn.Open();

                    string cmdQuery = string.Empty;

                    // The parent's own parent type decides the query. Under an Unknown grandparent,
                    // or the company (whose projects are added with no container), the projects
                    // with no container are listed; otherwise the parent is cast to ModalContainer
                    // and must be one, or the query text becomes empty.
                    if (parent.Parent.Type != enItemType.Unknown && parent.Parent.Type != enItemType.Company)
                    {
                        cmdQuery = $"SELECT * FROM ModalProjects WHERE ParentModalContainerId = {(parent as ModalContainer).TableId}";
                    }
                    else
                    {
                        cmdQuery = $"SELECT * FROM ModalProjects WHERE ParentModalContainerId IS NULL";
                    }

                    if (cmdQuery != string.Empty)
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(cmdQuery, conn))
                        {
                            using (SQLiteDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    string projectFile = reader["FilePath"].ToString();
                                    string description = reader["Description"].ToString();
                                    int id = int.Parse(reader["ProjectID"].ToString());
                                    Guid guid = new Guid(reader["Guid"].ToString());
                                    bool isReference = false;
                                    try
                                    {
                                        // A Reference column that is missing or null throws on the
                                        // cast, and the project is then treated as not being a
                                        // reference.
                                        isReference = (bool)reader["Reference"];
                                    }
                                    catch (Exception) { }

                                    ModalProject newProject = new ModalProject(projectFile, description, id, guid, parent, isReference);
                                    projects.Add(newProject);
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
            catch (Exception e)
            {
                e.ToString();
            }

            return projects;
        }


        /// <summary>
        /// This Function adds a Modal Project to the database based on the companies unique id.
        /// </summary>
        /// <param name="company">This parameter is the company in which to add the modal project to.</param>
        /// <param name="path">This parameter gets the path to the modal project file.</param>
        /// <param name="fileGuid">This parameter gets the unique id for the added modal project.</param>
        /// <returns>This function returns an instance of a Modal Project else null.</returns>
        public static ModalProject AddModalProject(IItem company, string path, Guid fileGuid)
        {
            ModalProject mproject = null;

            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString((int)company.DatabaseID), true))
            {
                conn.Open();

                //Query the database for the Modal Project's name and description   
                string projectFile = path;
                // The description is stored as one space, not as empty text.
                string desc = " ";

                //Insert the Modal Project to the database.    
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "INSERT INTO ModalProjects(FilePath, Description, Guid) VALUES (@Path, @Desc, @Guid)";
                    cmd.Prepare();

                    cmd.Parameters.AddWithValue("@Path", projectFile);
                    cmd.Parameters.AddWithValue("@Desc", desc);
                    cmd.Parameters.AddWithValue("@Guid", fileGuid.ToString());

                    try
                    {
                        cmd.ExecuteNonQuery();

                        long id = conn.LastInsertRowId;

                        // The new project is created with a null parent, so its database id is
                        // set to the company's database. PullSamples and any later writes then
                        // use that id.
                        mproject = new ModalProject(projectFile, desc, (int)id, fileGuid, null);
                        mproject._dbID = company.DatabaseID;
                        if (mproject != null)
                        {
                            mproject.PullSamples();
                        }
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                    }
                }

                conn.Close();
            }

            return mproject;
        }
        
        
        /// <summary>
        /// This Function finds a sample based on the Sample unique ID.
        /// </summary>
        /// <param name="guid">This parameter gets the unique id of the sample.</param>
        /// <param name="company">This parameter gets the company in which to work within.</param>
        /// <returns>This function returns an instance of a sample else null.</returns>
        public static Recording FindSampleFromGuid(Guid guid, IItem company)
        {
            if(company == null)
            {
                return null;
            }

            return FindSample("SELECT * FROM ModalSamples WHERE Guid = '" + guid.ToString() + "'", company.DatabaseID);
        }

        /// <summary>
        /// This Function finds a sample based on the Sample unique ID.
        /// </summary>
        /// <param name="guid">This parameter gets the unique id of the sample.</param>
        /// <param name="dbId">This is the database ID</param>
        /// <returns>This function returns an instance of a sample else null.</returns>
        public static Recording FindSampleFromGuid(Guid guid, int dbId)
        {
            return FindSample("SELECT * FROM ModalSamples WHERE Guid = '" + guid.ToString() + "'", dbId);
        }


        /// <summary>
        /// This Function find samples from the database.
        /// </summary>
        /// <param name="sql">This parameter handles the query to be made to the database.</param>
        /// <param name="dbID">This parameter gets the database.</param>
        /// <param name="path">This parameter is for queries that need a Path to the project.</param>
        /// <returns>This function returns an instance of a Sample else null.</returns>
        private static Recording FindSample(string sql, int dbID, string path = null)
        {
            Recording sample = null;
            try
            {
                // Connect to Database
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString((int)dbID), true))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    {
                        if (path != null)
                        {
                            cmd.Prepare();
                            cmd.Parameters.AddWithValue("@Path", path);
                        }

                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            reader.Read();

                            if (reader.HasRows)
                            {
                                string pathToSample = reader["FilePath"].ToString();
                                string description = reader["Description"].ToString();
                                int id = int.Parse(reader["RecordingID"].ToString());
                                Guid guid = new Guid(reader["Guid"].ToString());
                                string parentStr = reader["ParentID"].ToString();

                                // Deserialize distance container
                                string str = reader["DistanceContainer"].ToString();
                                RecordingDistanceContainer dc = null;
                                if (str != null && str != string.Empty)
                                {
                                    dc = RecordingDistanceContainer.Deserialize(str);
                                }

                                string distMarkerContXMl = string.Empty;
                                try
                                {
                                    distMarkerContXMl = reader["DistanceMarkerContainerXML"].ToString();
                                }
                                catch (Exception) { }

                                string segmentedObjectsXML = string.Empty;
                                try
                                {
                                    segmentedObjectsXML = reader["SegmentedObjectsXML"].ToString();
                                }
                                catch (Exception) { }

                                string ampRegionXML = string.Empty;
                                try
                                {
                                    ampRegionXML = reader["AmpRegionXML"].ToString();
                                }
                                catch (Exception) { }

                                string mapRegionXML = string.Empty;
                                try
                                {
                                    mapRegionXML = reader["MapRegionXML"].ToString();
                                }
                                catch (Exception) { }

                                string mapRegionUncalXML = string.Empty;
                                try
                                {
                                    mapRegionUncalXML = reader["MapRegionUncalXML"].ToString();
                                }
                                catch (Exception) { }

                                string annotationsXML = string.Empty;
                                try
                                {
                                    annotationsXML = reader["AnnotationsXML"].ToString();
                                }
                                catch (Exception) { }

                                string roiXML = reader["RoiXML"].ToString();
                                string analysisSettingsXML = reader["AnalysisSettingsXML"].ToString();
                             
                                // Trigger Data
                                DateTime triggerDateTime = new DateTime();
                                string triggerInfo;
                                string triggerDataXML;
                                enRecordingSource recordingSource;
                                FilterInfo filterInfo;

                                try
                                {
                                    // Trigger time is stored as DateTime ticks; if the column is
                                    // missing or unreadable the time falls back to
                                    // DateTime.MinValue.
                                    long ticks = Convert.ToInt64(reader["TriggerDateTime"].ToString());
                                    triggerDateTime = new DateTime(ticks);
                                }
                                catch (Exception) { }

                                triggerInfo = string.Empty;
                                try
                                {
                                    triggerInfo = reader["TriggerInfo"].ToString();
                                }
                                catch (Exception) { }

                                triggerDataXML = string.Empty;
                                try
                                {
                                    triggerDataXML = reader["TriggerDataXML"].ToString();
                                }
                                catch (Exception) { }

                                // RecordingSource is parsed without a guard, so a null or
                                // non-numeric value makes the sample fail to load. The exception
                                // is not a SQLiteException, so the caller receives it.
                                recordingSource = (enRecordingSource)int.Parse(reader["RecordingSource"].ToString());
                                filterInfo = null;
                                try
                                {
                                    string xml = reader["FilterInfoXML"].ToString();
                                    if (!string.IsNullOrEmpty(xml))
                                    {
                                        filterInfo = FilterInfo.Deserialize(xml);
                                    }
                                }
                                catch (Exception) { }

                                bool isReference = false;
                                try
                                {
                                    isReference = (bool)reader["Reference"];
                                }
                                catch (Exception) { }

                                // The parent project is looked up on a second connection while
                                // this reader is still open. Because the id is pasted in as text,
                                // an empty ParentID makes a query that does not parse and gives no
                                // parent.
                                IItem parent = FindModalProject("SELECT * FROM ModalProjects WHERE ProjectID = " + parentStr, dbID);

                                sample = new Recording(pathToSample, description, id, guid, parent, dc, distMarkerContXMl, ampRegionXML, mapRegionXML, mapRegionUncalXML, annotationsXML, roiXML, analysisSettingsXML, triggerDateTime, triggerInfo, triggerDataXML, recordingSource, filterInfo, isReference, enItemType.Modal_Sample, segmentedObjectsXML);

                                if (sample != null)
                                {
                                    sample.FilterInformation = filterInfo;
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

            return sample;
        }


        /// <summary>
        /// This function validates if the Sample is in the path provided.
        /// </summary>
        /// <param name="strPath">This parameter is the path in which to verify against.</param>
        /// <param name="dbID">This parameter is the database where the modal project is stored.</param>
        /// <returns>This function returns a Recording if found else null.</returns>
        public static Recording IsModalSample(string strPath, int dbID)
        {

            return ModalProject.FindSample("SELECT * FROM ModalSamples WHERE FilePath = @Path", dbID, strPath);
        }


        /// <summary>
        /// This Function retrieves all the Modal Samples in a Modal Project.
        /// </summary>
        public void PullSamples()
        {
            // The samples from the database are read before the folder is scanned. Any stored
            // sample whose id does not match a recording found in the folder is deleted below.
            if (Children != null)
            {
                Children.Clear();
            }
            if (Children == null)
            {
                Children = new List<IItem>();
            }
           
            List<IItem> localSamples = this.GetSamples();

            if (DoesFileExist() == true)
            {
                if(DoesDirectoryExist() == true)
                {
                    string[] objFileList = Directory.GetFiles(RecordingDirectory);

                    foreach (string path in objFileList)
                    {
                        if (Path.GetExtension(path).Equals(".quavirex", StringComparison.OrdinalIgnoreCase))
                        {
                            RecordingProperties recP = GetRecProps(path);

                            // Only .quavirex files from the three listed acquisition devices that were
                            // taken with an impact hammer modal acquisition become samples. A file
                            // whose properties cannot be read gives null and is skipped.
                            if (recP != null && recP.AcquisitionDevice == enAcquisitionDevice.DT9847_DE_ZEMIC ||
                                recP != null && recP.AcquisitionDevice == enAcquisitionDevice.NI_9230_4CH_DE_ZEMIC || recP != null && recP.AcquisitionDevice == enAcquisitionDevice.NI_9234_PLATE_ZEMIC)
                            {
                                if (recP != null && recP.AcquisitionType == enAcquisitionType.ImpactHammer_MODAL)
                                {
                                    // This guid gets the recording Guid
                                    Recording recording = null;
                                    Guid guid = recP.RecordingId;

                                    // The recording id stored in the file is used as the sample
                                    // Guid, so the same file is matched to its existing row and is
                                    // not inserted a second time.
                                    recording = FindSampleFromGuid(guid, this._dbID);

                                    // This Adds a new recording to the Database.
                                    if (recording == null)
                                    {
                                        recording = AddSample(path, recP.RecordingId, this.Name + " Sample");
                                    }

                                    if (recording != null)
                                    {
                                        // Once validated, The recording gets added to the list.
                                        Children.Add(recording);
                                    }
                                }
                            }
                        }
                    }

                    foreach (Recording recording in localSamples)
                    {
                        bool isInList = false;

                        // Matching uses Id, which is the Guid; recordings added from the folder
                        // and recordings read from the database therefore compare equal when the
                        // file keeps the same recording id.
                        foreach (Recording newRecording in Children)
                        {
                            if (recording.Id == newRecording.Id)
                            {
                                isInList = true;
                                break;
                            }
                        }

                        // This will remove the recording from Modal Project. 
                        if (isInList == false)
                        {
                            this.DeleteSample(recording.TableId);
                        }
                    }
                }
                else
                {
                    // If the project file exists but its recording folder does not, every stored
                    // sample row is removed.
                    foreach (Recording rec in localSamples)
                    {
                        this.DeleteSample(rec.TableId);
                    }
                }
            }
            else
            {
                // If the project file is missing, the project row itself is removed, links only.
                // Its samples were read before this point, so they can still be deleted
                // afterwards.
                this.Delete(enRemoveType.LinksOnly, null);

                foreach (Recording rec in localSamples)
                {
                    this.DeleteSample(rec.TableId);
                }
            }
        }


        /// <summary>
        /// This Function adds a Sample to a Modal Project.
        /// </summary>
        /// <param name="path">This parameter gets the path to the sample to be added.</param>
        /// <param name="fileGuid">This parameter gets the unique ID that will be added to the database.</param>
        /// <param name="desc">This parameter gets the description of the sample.</param>
        /// <returns>This function returns a Recording if added successfully else null.</returns>
        public Recording AddSample(string path, Guid fileGuid, string desc)
        {
            Recording sample = null;

            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString((int)this._dbID), true))
            {
                conn.Open();

                //Retrieve sample properties   
                string pathToFile = path;
                string description = desc;

                //Insert the Modal Project to the database.    
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "INSERT INTO ModalSamples(FilePath, Description, Guid, ParentID, RecordingSource) VALUES (@Path, @Desc, @Guid, @Parent, @Source)";
                    cmd.Prepare();

                    cmd.Parameters.AddWithValue("@Path", pathToFile);
                    cmd.Parameters.AddWithValue("@Desc", description);
                    cmd.Parameters.AddWithValue("@Guid", fileGuid.ToString());
                    cmd.Parameters.AddWithValue("@Parent", this._id);
                    // Samples added from the folder scan always get source 0.
                    cmd.Parameters.AddWithValue("@Source", 0);

                    try
                    {
                        cmd.ExecuteNonQuery();

                        long id = conn.LastInsertRowId;

                        sample = new Recording(pathToFile, description, (int)id, fileGuid, this);
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                    }
                }

                conn.Close();
            }
            
            return sample;
        }
        
        
        /// <summary>
        /// This function adds a sample Recording to the Modal Project.
        /// </summary>
        /// <param name="path">This parameter gets the sample file path.</param>
        /// <param name="dc">This parameter gets the recording distance.</param>
        /// <param name="distMarkerContXMl">This parameter gets the distance marker container.</param>
        /// <param name="ampRegionXMl">This parameter gets the amp region.</param>
        /// <param name="mapRegionXMl">This parameter gets the map amp region.</param>
        /// <param name="mapRegionUncalXMl">This parameter gets the map amp region uncal.</param>
        /// <param name="annotationsXML">This parameter gets the ANNotationsXML.</param>
        /// <param name="roiXML">This parameter gets the ROI list.</param>
        /// <param name="analysisSettingsXML">This parameter gets the analysis settings</param>
        /// <param name="triggerDateTime">This parameter gets the trigger DateTime</param>
        /// <param name="triggerInfo">This parameter gets the trigger information.</param>
        /// <param name="triggerDataXML">This parameter gets the trigger data</param>
        /// <param name="source">This parameter represents if the recording is imported or it is from the scan.</param>
        /// <returns>This function returns a Recording if added successfully else null.</returns>
        public Recording AddSample(string path, RecordingDistanceContainer dc, string distMarkerContXMl, string ampRegionXMl, string mapRegionXMl, string mapRegionUncalXMl, string annotationsXML, string roiXML, string analysisSettingsXML, DateTime triggerDateTime, string triggerInfo, string triggerDataXML, enRecordingSource source, FilterInfo filterInfo)
        {
            Guid fileGuid = Guid.NewGuid();

            return AddSample(path, fileGuid, dc, distMarkerContXMl, ampRegionXMl, mapRegionXMl, mapRegionUncalXMl, annotationsXML, roiXML, analysisSettingsXML, triggerDateTime, triggerInfo, triggerDataXML, source, filterInfo);
        }
        
        
        /// <summary>
        /// This function add a sample Recording to the Modal Project.
        /// </summary>
        /// <param name="path">This parameter gets the sample file path.</param>
        /// <param name="fileGuid">This parameter gets the recording unique id</param>
        /// <param name="dc">This parameter gets the recording distance.</param>
        /// <param name="distMarkerContXMl">This parameter gets the distance marker container.</param>
        /// <param name="ampRegionXML">This parameter gets the amp region.</param>
        /// <param name="mapRegionXML">This parameter gets the map amp region.</param>
        /// <param name="mapRegionUncalXML">This parameter gets the map amp region uncal.</param>
        /// <param name="annotationsXML">This parameter gets the ANNotationsXML.</param>
        /// <param name="roiXML">This parameter gets the ROI list.</param>
        /// <param name="analysisSettingsXML">This parameter gets the analysis settings</param>
        /// <param name="triggerDateTime">This parameter gets the trigger DateTime</param>
        /// <param name="triggerInfo">This parameter gets the trigger information.</param>
        /// <param name="triggerDataXML">This parameter gets the trigger data</param>
        /// <param name="recordingSource">This parameter represents if the recording is imported or it is from the scan.</param>
        /// <returns>This function returns a Recording if added successfully else null.</returns>
        public Recording AddSample(string path, Guid fileGuid, RecordingDistanceContainer dc, string distMarkerContXMl, string ampRegionXML, string mapRegionXML, string mapRegionUncalXML, string annotationsXML, string roiXML, string analysisSettingsXML, DateTime triggerDateTime, string triggerInfo, string triggerDataXML, enRecordingSource recordingSource, FilterInfo filterInfo)
        {

            Recording sample = null;

            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString((int)_dbID), true))
            {
                conn.Open();

                //Retrieve sample properties   
                string pathToFile = path;
                string description = " ";
                string distance = string.Empty;
                if (dc != null)
                {
                    distance = dc.Serialize();
                }

                string filterInfoXmlStr = string.Empty;
                if (filterInfo != null)
                {
                    filterInfoXmlStr = filterInfo.Serialize();
                }

                //Insert the Modal Project to the database.    
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "INSERT INTO ModalSamples(FilePath, Description, DistanceContainer, DistanceMarkerContainerXML, Guid, ParentID, AmpRegionXML, MapRegionXML, MapRegionUncalXML, AnnotationsXML, RoiXML, AnalysisSettingsXML, TriggerDateTime, TriggerInfo, TriggerDataXML, RecordingSource, FilterInfoXML) VALUES (@Path, @Desc, @Distance, @DistMarkCont, @Guid, @Parent, @AmpRegion, @MapRegion, @MapRegionUncal, @Annotations, @ROIs, @AnalysisSettings, @Time, @Info, @TriggerData, @Source, @FilterInfo)";
                    cmd.Prepare();

                    cmd.Parameters.AddWithValue("@Path", pathToFile);
                    cmd.Parameters.AddWithValue("@Desc", description);
                    cmd.Parameters.AddWithValue("@Distance", distance);
                    cmd.Parameters.AddWithValue("@DistMarkCont", distMarkerContXMl);
                    cmd.Parameters.AddWithValue("@Guid", fileGuid.ToString());
                    cmd.Parameters.AddWithValue("@Parent", this._id);
                    cmd.Parameters.AddWithValue("@AmpRegion", ampRegionXML);
                    cmd.Parameters.AddWithValue("@MapRegion", mapRegionXML);
                    cmd.Parameters.AddWithValue("@MapRegionUncal", mapRegionUncalXML);
                    cmd.Parameters.AddWithValue("@Annotations", annotationsXML);
                    cmd.Parameters.AddWithValue("@ROIs", roiXML);
                    cmd.Parameters.AddWithValue("@AnalysisSettings", analysisSettingsXML);
                    cmd.Parameters.AddWithValue("@Time", triggerDateTime.Ticks);
                    cmd.Parameters.AddWithValue("@Info", triggerInfo);
                    cmd.Parameters.AddWithValue("@TriggerData", triggerDataXML);
                    cmd.Parameters.AddWithValue("@Source", (int)recordingSource);
                    cmd.Parameters.AddWithValue("@FilterInfo", filterInfoXmlStr);

                    try
                    {
                        cmd.ExecuteNonQuery();

                        long id = conn.LastInsertRowId;

                        sample = new Recording(pathToFile, description, (int)id, fileGuid, this, dc, distMarkerContXMl, ampRegionXML, mapRegionXML, mapRegionUncalXML, annotationsXML, roiXML, analysisSettingsXML, triggerDateTime, triggerInfo, triggerDataXML, recordingSource, filterInfo, false, enItemType.Recording, null);

                        // The cached children are cleared so the next GetChildren reads the
                        // database again and includes this sample.
                        this.Children = null; // Setting the Children to null will reVisit the Database connection to update the children with the ability to add the new sample.
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                    }
                }

                conn.Close();
            }

            // Update runs after the connection is closed and opens its own connection.
            Update();

            return sample;
        }


        /// <summary>
        /// This function gets all the samples from a Modal Project.
        /// </summary>
        /// <returns>This function returns a generic list of IItems for all the samples.</returns>
        public List<IItem> GetSamples()
        {
            List<IItem> samples = new List<IItem>();

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString((int)this.DatabaseID), true))
                {
                    conn.Open();
                    string cmdQuery = string.Empty;

                    // Find all modal samples from Modal project ID.
                    cmdQuery = "SELECT * FROM ModalSamples WHERE ParentId = " + this.TableId.ToString();

                    if (cmdQuery != string.Empty)
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(cmdQuery, conn))
                        {
                            using (SQLiteDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    string pathToSample = reader["FilePath"].ToString();
                                    string description = reader["Description"].ToString();
                                    int id = int.Parse(reader["RecordingID"].ToString());
                                    Guid guid = new Guid(reader["Guid"].ToString());
                                    string str = reader["DistanceContainer"].ToString();
                                    RecordingDistanceContainer dc = null;
                                    if (str != null && str != string.Empty)
                                    {
                                        dc = RecordingDistanceContainer.Deserialize(str);
                                    }

                                    // Distance Marker Container string.
                                    string distMarkerContXMl = string.Empty;
                                    try
                                    {
                                        distMarkerContXMl = reader["DistanceMarkerContainerXML"].ToString();
                                    }
                                    catch (Exception) { }

                                    string ampRegionXML = string.Empty;
                                    try
                                    {
                                        ampRegionXML = reader["AmpRegionXML"].ToString();
                                    }
                                    catch (Exception) { }

                                    string mapRegionXML = string.Empty;
                                    try
                                    {
                                        mapRegionXML = reader["MapRegionXML"].ToString();
                                    }
                                    catch (Exception) { }

                                    string mapRegionUncalXML = string.Empty;
                                    try
                                    {
                                        mapRegionUncalXML = reader["MapRegionUncalXML"].ToString();
                                    }
                                    catch (Exception) { }

                                    string annotationsXML = string.Empty;
                                    try
                                    {
                                        annotationsXML = reader["AnnotationsXML"].ToString();
                                    }
                                    catch (Exception) { }

                                    string roisXML = string.Empty;
                                    try
                                    {
                                        roisXML = reader["RoiXML"].ToString();
                                    }
                                    catch (Exception) { }

                                    string analysisSettingsXML = string.Empty;
                                    try
                                    {
                                        analysisSettingsXML = reader["AnalysisSettingsXML"].ToString();
                                    }
                                    catch (Exception) { }

                                    DateTime triggerDateTime = new DateTime();
                                    string triggerInfo;
                                    string triggerDataXML;
                                    enRecordingSource recordingSource;
                                    FilterInfo filterInfo;

                                    try
                                    {
                                        long ticks = Convert.ToInt64(reader["TriggerDateTime"].ToString());
                                        triggerDateTime = new DateTime(ticks);
                                    }
                                    catch (Exception) { }

                                    triggerInfo = string.Empty;
                                    try
                                    {
                                        triggerInfo = reader["TriggerInfo"].ToString();
                                    }
                                    catch (Exception) { }

                                    triggerDataXML = string.Empty;
                                    try
                                    {
                                        triggerDataXML = reader["TriggerDataXML"].ToString();
                                    }
                                    catch (Exception) { }

                                    // As in FindSample, a bad RecordingSource value is caught by
                                    // the general handler, and the samples already read are
                                    // returned.
                                    recordingSource = (enRecordingSource)int.Parse(reader["RecordingSource"].ToString());

                                    filterInfo = null;
                                    try
                                    {
                                        string xml = reader["FilterInfoXML"].ToString();
                                        if (!string.IsNullOrEmpty(xml))
                                        {
                                            filterInfo = FilterInfo.Deserialize(xml);
                                        }
                                    }
                                    catch (Exception) { }

                                    bool isReference = default;
                                    try
                                    {
                                        isReference = (bool)reader["Reference"];
                                    }
                                    catch (Exception) { }

                                    Recording recording = new Recording(pathToSample, description, id, guid, this, dc, distMarkerContXMl, ampRegionXML, mapRegionXML, mapRegionUncalXML, annotationsXML, roisXML, analysisSettingsXML, triggerDateTime, triggerInfo, triggerDataXML, recordingSource, filterInfo, isReference, enItemType.Modal_Sample, null);
                                    samples.Add(recording);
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
            catch (Exception e)
            {
                e.ToString();
            }

            return samples;
        }


        /// <summary>
        /// This function Deletes a sample from a modal project.
        /// </summary>
        /// <param name="recordingID">This parameter gets the table Id to be removed.</param>
        private void DeleteSample(int recordingID)
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString((int)_dbID), true))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "DELETE FROM ModalSamples WHERE RecordingID = @Id";
                    cmd.Prepare();

                    cmd.Parameters.AddWithValue("@Id", recordingID);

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
        /// This function gets the modal recording properties.
        /// </summary>
        /// <param name="path">This parameter gets the path to the modal recording properties.</param>
        /// <returns>This function returns a instance of RecordingProperites from the Image access library.</returns>
        private RecordingProperties GetRecProps(string path)
        {
            ImageFileAccess imAcc = new ImageFileAccess();
            try
            {
                imAcc.OpenImageFile(path, out RecordingProperties properties);

                return properties;
            }
            catch (Exception e)
            {
                string str = e.Message;
                return null;
            }
            finally
            {
                imAcc.CloseImageFile();
            }
        }


        /// <summary>
        /// This function adds a Modal file to a Modal project.
        /// </summary>
        /// <param name="path">This parameter gets the path to the modal file.</param>
        /// <returns>This function returns a FileLink.</returns>
        public FileLink AddModalFile(string path)
        {
            // A project with no parent cannot take files; null is returned without inserting
            // anything.
            if (_parent == null)
            {
                return null;
            }

            Guid fileGuid = Guid.NewGuid();
            return AddModalFile(path, fileGuid);
        }


        /// <summary>
        /// This function adds a Modal file to a Modal project.
        /// </summary>
        /// <param name="path">This parameter gets the path to the Modal file.</param>
        /// <param name="fileGuid">This parameter gets the modalfile unique Id.</param>
        /// <returns>This function returns a FileLink.</returns>
        public FileLink AddModalFile(string path, Guid fileGuid)
        {
            FileLink mlink = null;

            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString((int)_dbID), true))
            {
                conn.Open();

                //Insert the modal file to the ModalFiles in ParentID     
                string pathToFile = path;
                string description = " ";

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "INSERT INTO ModalFiles(FilePath, Description, Guid, ParentID) VALUES (@Path, @Desc, @Guid, @Parent)";
                    cmd.Prepare();

                    cmd.Parameters.AddWithValue("@Path", pathToFile);
                    cmd.Parameters.AddWithValue("@Desc", description);
                    cmd.Parameters.AddWithValue("@Guid", fileGuid.ToString());
                    cmd.Parameters.AddWithValue("@Parent", this._id);

                    try
                    {
                        cmd.ExecuteNonQuery();

                        long id = conn.LastInsertRowId;

                        mlink = new FileLink(pathToFile, description, (int)id, fileGuid, this);
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                    }
                }

                conn.Close();
            }

            return mlink;
        }


        /// <summary>
        /// This Function gets all the Modal Files from a Modal Project.
        /// </summary>
        /// <returns>This function returns a generic list of IITems for all the modal files.</returns>
        public List<IItem> GetModalFiles()
        {
            List<IItem> fileLinks = new List<IItem>();

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString((int)_dbID), true))
                {
                    conn.Open();

                    string sql = String.Format("SELECT * FROM ModalFiles WHERE ParentId = {0}", this._id);

                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            // Gets all the modal files in the directory.
                            while (reader.Read())
                            {
                                string path = reader["FilePath"].ToString();
                                string description = reader["Description"].ToString();
                                int id = int.Parse(reader["FileID"].ToString());
                                Guid guid = new Guid(reader["Guid"].ToString());

                                String xmlStr = reader["ThumbnailXML"].ToString();

                                FileLink link = new FileLink(path, description, id, guid, this);
                                fileLinks.Add(link);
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

            return fileLinks;
        }


        /// <summary>
        /// This function finds a modal file and validates it exists.
        /// </summary>
        /// <param name="sql">This parameter handles the query to be made to the database.</param>
        /// <param name="dbID">This parameter gets the database.</param>
        /// <returns>This function returns a instance of a FileLink else null.</returns>
        internal static FileLink FindModalFile(string sql, int dbID)
        {
            FileLink link = null;
            try
            {
                // Connect to Database
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString((int)dbID), true))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            reader.Read();

                            if (reader.HasRows)
                            {
                                String path = reader["FilePath"].ToString();
                                String description = reader["Description"].ToString();
                                int id = int.Parse(reader["FileID"].ToString());
                                Guid guid = new Guid(reader["Guid"].ToString());

                                String xmlStr = reader["ThumbnailXML"].ToString();
                                string parentStr = reader["ParentID"].ToString();

                                IItem parent = FindModalProject("SELECT * FROM ModalProjects WHERE ProjectID = " + parentStr, dbID);

                                link = new FileLink(path, description, id, guid, parent);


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
            catch (Exception e)
            {
                e.ToString();
            }
            return link;
        }


        /// <summary>
        /// This function Sets a Modal Project As a Reference.
        /// </summary>
        public void SetAsReference()
        {
            // First Clear old references
            if (this._parent is MeasurementLocation)
            {
                List<IItem> children = (this._parent as MeasurementLocation).GetChildren();
                // Only children of type Recording are cleared. Modal projects under the same
                // location keep their reference flag.
                List<IItem> recordings = children.FindAll(x => x.Type == enItemType.Recording);

                foreach (Recording rec in recordings)
                {
                    if (rec.IsReference == true)
                    {
                        rec.IsReference = false;
                        rec.Update();
                    }
                }
            }

            // The flag is written straight to the field and then saved once, rather than going
            // through the IsReference setter, which would also save.
            this._isReference = true;
            this.Update();
        }


        /// <summary>
        /// This Function Clears if the recording was referenced.
        /// </summary>
        public void ClearReference()
        {
            this._isReference = false;
            this.Update();
        }
        

        /// <summary>
        /// This Function removes a Modal Project from the hierarchy.
        /// </summary>
        public override void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
        {
            bool confirmationResult = false;

            // When files are removed too, the project file and its directory need to be deleted
            if (removeType == enRemoveType.LinksAndFiles)
            {
                bool shouldUnloadDevice = false;
                if (File.Exists(_projectFile))
                {
                    bool open = false;
                    Process[] processes = Process.GetProcessesByName(MODAL_PROCESS);
                    if (processes.Length > 0)
                    {
                        // The main window title is expected to hold the open project after " - "
                        // and ending in ".mdl"; only the first process found is checked, and if
                        // either marker is missing the project counts as not open.
                        int startIndex = processes[0].MainWindowTitle.IndexOf(" - ");
                        int endIndex = processes[0].MainWindowTitle.IndexOf(".mdl");

                        if (startIndex >= 0 && endIndex >= 0)
                        {
                            // The start moves past the three characters of " - " and the end moves
                            // past the four characters of ".mdl" so the extension is kept. For a
                            // title "X - Beam.mdl" this gives "Beam.mdl", which is compared with
                            // the file name of the project file.
                            startIndex += 3;
                            endIndex += 4;
                            string projectName = processes[0].MainWindowTitle.Substring(startIndex, endIndex - startIndex);
                            string fileName = Path.GetFileName(_projectFile);
                            open = string.Compare(projectName, fileName, StringComparison.CurrentCultureIgnoreCase) == 0;
                        }
                    }

                    // If open, leave the files for the user to handle later
                    if (open == true)
                    {
                        if (dcd != null)
                        {
                            confirmationResult = dcd(this, open);
                            if (confirmationResult == false)
                            {
                                return;
                            }
                        }
                        // When the project is open in the modal process and the delegate allows it
                        // (or none is given), the project file and its directory are kept on disk,
                        // but the database rows below are still removed.
                        shouldUnloadDevice = true;
                    }
                    else
                    {
                        try
                        {
                            File.Delete(_projectFile);
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                            if (dcd != null)
                            {
                                confirmationResult = dcd(this, false);
                                if (confirmationResult == false)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }

                // Try to delete the directory 
                if (shouldUnloadDevice == false)
                {
                    // This drops the last four characters, which assumes a three-letter extension
                    // such as ".mdl"; a project file with a different extension length gives a
                    // wrong directory name.
                    string directoryName = _projectFile.Substring(0, _projectFile.Length - 4);
                    if (Directory.Exists(directoryName) == true)
                    {
                        try
                        {
                            Directory.Delete(directoryName, true);
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                            if (dcd != null)
                            {
                                // A confirmation already given for the project file is reused, so
                                // the delegate is asked at most once per delete.
                                if (confirmationResult == false)
                                {
                                    confirmationResult = dcd(this, false);
                                }
                                if (confirmationResult == false)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
            }


            // Samples and modal files are read before any row is deleted because both queries use
            // this project's id; reading them after the project row is gone would find the
            // children but nothing would remove them.
            List<IItem> localSamples = this.GetSamples();
            List<IItem> localModalFiles = this.GetModalFiles();

            foreach (Recording rec in localSamples)
            {
                this.DeleteSample(rec.TableId);
            }


            foreach (FileLink file in localModalFiles)
            {
                file.Delete(removeType, dcd);
            }

            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString((int)_dbID), true))
            {
                conn.Open();

                //Remove the ModalProject from ModalProject table
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "DELETE FROM ModalProjects WHERE ProjectID = @Id";
                    cmd.Prepare();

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
        /// This function pushes the Modal Project to the database.
        /// </summary>
        public override void Update()
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString((int)_dbID), true))
            {
                conn.Open();

                using (SQLiteCommand comm = new SQLiteCommand(conn))
                {
                    comm.CommandText = "UPDATE ModalProjects SET FilePath = @Path, Description = @Desc, Reference = @Ref WHERE ProjectId = @Id";
                    comm.Prepare();

                    comm.Parameters.AddWithValue("@Path", _projectFile);
                    comm.Parameters.AddWithValue("@Desc", _description);
                    comm.Parameters.AddWithValue("@Ref", _isReference);
                    comm.Parameters.AddWithValue("@Id", _id);

                    try
                    {
                        comm.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                    }
                    catch (Exception ex2)
                    {
                        ex2.ToString();
                    }
                }
                conn.Close();
            }
        }


        /// <summary>
        /// This Function Refreshs the Modal project from the database.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString((int)_dbID), true))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM ModalProjects WHERE ProjectID = " + _id.ToString(), conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            reader.Read();

                            if (reader.HasRows)
                            {
                                _projectFile = reader["FilePath"].ToString();
                                _description = reader["Description"].ToString();
                                _isReference = false;
                                try
                                {
                                    _isReference = (bool)reader["Reference"];
                                }
                                catch (Exception) { }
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

            // The existence flag is refreshed even when the query fails, using whatever path is
            // held.
            this.DoesFileExist();
        }


        /// <summary>
        /// This Function pastes Modal Project in a Cut or Copy.
        /// </summary>
        /// <param name="destination">This parameter is where the Modal Project will be Pasted.</param>
        /// <param name="type">This Parameter will determine if the Modal Project is copied or cut.</param>
        /// <returns>This function returns a Instance of Modal Project.</returns>
        public override IItem Paste(IItem destination, enCutCopyType type)
        {
            if (type == enCutCopyType.Cut)
            {
                this.Move(destination);
                return this;
            }
            else
            {
                // Copy is not supported; only a cut moves the project.
                return null;
            }
        }


        /// <summary>
        /// This Function Moves the Modal Project from the parent to the destination parent.
        /// </summary>
        /// <param name="destination">This parameter is the destination where the modal project will be moved.</param>
        public void Move(IItem destination)
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString((int)_dbID), true))
            {
                conn.Open();

                int parentId = -1;

                // Only a ModalContainer destination is looked up. Any other destination, or a
                // container that is not found, stores NULL, which puts the project in the
                // unassigned list.
                if (destination.Type == enItemType.ModalContainer)
                {
                    string destinationQuery = "SELECT * FROM ModalContainers WHERE Guid = '" + destination.Id.ToString() + "'";
                    using (SQLiteCommand cmd = new SQLiteCommand(destinationQuery, conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            reader.Read();

                            if (reader.HasRows)
                            {
                                parentId = int.Parse(reader["ModalContainerID"].ToString());
                            }
                        }
                    }
                }

                using (SQLiteCommand comm = new SQLiteCommand(conn))
                {
                    comm.CommandText = "UPDATE ModalProjects SET ParentModalContainerId = @ParentID, Reference = @Ref WHERE ProjectId = @Id";
                    comm.Prepare();

                    if (parentId >= 0)
                    {
                        comm.Parameters.AddWithValue("@ParentID", parentId);
                    }
                    else
                    {
                        comm.Parameters.AddWithValue("@ParentID", DBNull.Value);
                    }

                    // Moving a project always clears its reference flag in the database, but the
                    // _isReference field in memory keeps its old value.
                    comm.Parameters.AddWithValue("@Ref", false);
                    comm.Parameters.AddWithValue("@Id", _id);

                    try
                    {
                        comm.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                    }
                }

                // The parent in memory changes even if the update failed.
                this._parent = destination;

                conn.Close();
            }
        }


        /// <summary>
        /// This function finds modal project based on the recording ID.
        /// </summary>
        /// <param name="recordingId">This parameter gets the unique recording id.</param>
        /// <param name="company">This parameter gets the company in which the recording is stored within.</param>
        public static Guid FindParentId(Guid recordingId, IItem company)
        {
            Guid parentId = Guid.Empty;

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString((int)company.DatabaseID), true))
                {
                    conn.Open();

                    // Recordings, not ModalProjects, are queried. An empty ParentModalContainerID
                    // returns Guid.Empty.
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM Recordings WHERE Guid IS '" + recordingId.ToString() + "'", conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            reader.Read();

                            if (reader.HasRows)
                            {
                                int? modalContainerId = null;
                                string cmdStr = string.Empty;
                                if (reader["ParentModalContainerID"].ToString() != string.Empty)
                                {
                                    modalContainerId = int.Parse(reader["ParentModalContainerID"].ToString());
                                    cmdStr = "SELECT * FROM ModalContainers WHERE ModalContainerID = " + modalContainerId;
                                }

                                if (cmdStr != string.Empty)
                                {
                                    using (SQLiteCommand cmd2 = new SQLiteCommand(cmdStr, conn))
                                    {
                                        using (SQLiteDataReader reader2 = cmd2.ExecuteReader())
                                        {
                                            reader2.Read();

                                            if (reader2.HasRows)
                                            {

                                                parentId = new Guid(reader2["Guid"].ToString());


                                            }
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

            return parentId;
        }


        /// <summary>
        /// This function calculates the size of the modal project recording in mega bytes.
        /// </summary>
        /// <returns>This function returns the long size of the recording.</returns>
        public long GetTotalRecordingSize()
        {
            long totalSize = 0;
            FileInfo fileInfo = new FileInfo(_projectFile);
            if (fileInfo.Exists)
            {
                totalSize += fileInfo.Length;
            }

            // includes file extension in this string.
            string dataFilePath = this._projectFile;
            // Replacing the extension with a blank will give us the directory path.
            string directoryStr = dataFilePath.Substring(0, dataFilePath.Length - 4);

            // Checks to see if the directory exists.
            if (Directory.Exists(directoryStr) == true)
            {
                // Looping the open modal project recording directory to gather the file sizes.
                foreach (string path in Directory.GetFiles(directoryStr))
                {
                    fileInfo = new FileInfo(path);
                    if (fileInfo.Exists)
                    {
                        totalSize += fileInfo.Length;
                    }
                }
            }
            return totalSize;
        }


        /// <summary>
        /// This function can vertify a modal project is valid.
        /// </summary>
        public override void VerifyChildOrder() { }


        /// <summary>
        /// This function pushes the modal project file to the database.
        /// </summary>
        public void Compact()
        {
            this.Update();
        }


        /// <summary>
        /// This function finds all the modal projects in the database and pushes them to a list.
        /// </summary>
        /// <param name="parent">This parameter gets the parent to find the modal projects of.</param>
        /// <returns>This function returns a list of modal projects.</returns>
        public static List<ModalProject> GetModalProjects(IItem parent)
        {
            List<ModalProject> mProjects = new List<ModalProject>();

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString((int)parent.DatabaseID), true))
                {
                    conn.Open();

                    string cmdQuery;

                    // The parent is cast to ModalContainer without a check. A parent whose parent
                    // is not an Asset gets the projects with no container.
                    if (!((parent as ModalContainer).Parent is Asset))
                    {
                        cmdQuery = "SELECT * FROM ModalProjects WHERE ParentModalContainerId IS NULL";
                    }
                    else
                    {
                        cmdQuery = "SELECT * FROM ModalProjects WHERE ParentModalContainerId = " + (parent as ModalContainer).TableId.ToString();
                    }


                    using (SQLiteCommand cmd = new SQLiteCommand(cmdQuery, conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                ModalProject mProject = ReadModalProjectProperties(reader, conn, (int)parent.DatabaseID);

                                mProjects.Add(mProject);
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

            return mProjects;
        }

        public static void Rename(string newBaseName)
        {
        }


        public static void RenameSamples(List<string> currentQUAVIREXFiles, List<string> newQUAVIREXFiles)
        {
            // The two lists are paired by index, so newQUAVIREXFiles must be at least as long as
            // currentQUAVIREXFiles.
            for(int i = 0; i < currentQUAVIREXFiles.Count; i++)
            {               
               Recording recording = IsModalSample(currentQUAVIREXFiles[i], HierarchyAccess.DEFAULT_DB_KEY);
                if ((recording is Recording) && (recording.Type == enItemType.Modal_Sample))
                {
                    recording.LinkPath = newQUAVIREXFiles[i];
                    recording.Update();
                }               
            }
        }


        /// <summary>
        /// This function finds the modal project parent then finally appends the project based on available information.
        /// </summary>
        /// <param name="reader">This parameter is the database definition.</param>
        /// <param name="conn">This parameter sets the selected database.</param>
        /// <param name="dbID">This parameter gets the database id.</param>
        /// <returns>This function returns the modal project from the database.</returns>
        private static ModalProject ReadModalProjectProperties(SQLiteDataReader reader, SQLiteConnection conn, int dbID)
        {
            string projectFile = reader["FilePath"].ToString();
            string description = reader["Description"].ToString();
            int id = int.Parse(reader["ProjectID"].ToString());
            Guid guid = new Guid(reader["Guid"].ToString());
            string parentStr = reader["ParentModalContainerID"].ToString();
            bool isReference = false;
            try
            {
                isReference = (bool)reader["Reference"];
            }
            catch (Exception) { }

            IItem parent = null;
            // An empty container id means the project belongs to the unassigned container of this
            // database's root.
            if (parentStr != string.Empty)
            {
                // This second command runs on the same connection while the caller's reader is
                // still open.
                using (SQLiteCommand cmd2 = new SQLiteCommand("SELECT * FROM ModalContainers WHERE ModalContainerID = " + parentStr, conn))
                {
                    using (SQLiteDataReader reader2 = cmd2.ExecuteReader())
                    {
                        reader2.Read();

                        if (reader2.HasRows)
                        {
                            string descriptionMC, ipAddress;
                            int mcid, asdid, port;
                            Guid guidMC;

                            ModalContainer.ReadModalContProperties(reader2, out descriptionMC, out ipAddress, out mcid, out guidMC, out asdid, out port);

                            parent = ModalContainer.FindFromId(guidMC, dbID);
                        }
                    }
                }
            }
            else
            {
                parent = UnassignedModalContainer.GetContainer(Root.GetRoot(dbID));
            }

            ModalProject newProject = new ModalProject(projectFile, description, id, guid, parent, isReference);

            return newProject;
        }
    }
}
