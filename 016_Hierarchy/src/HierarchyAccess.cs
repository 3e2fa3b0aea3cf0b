/*
 * Creates, version-checks and upgrades the SQLite database files that store a company hierarchy:
 * company info, folders, assets, jobs, recordings, monitoring hardware, triggers and measurement
 * results. All state is static and shared by every caller: a map from the small integer keys to
 * connection strings, plus the default and export file paths. SetupDefaultDBConnectionString must
 * run first, because it creates that map; the export and import entries are added to it
 * afterwards. The version checks read the DatabaseVersion text from CompanyInfo and compare it
 * with the application's Version. CreateDatabase builds a full schema in a new file, and
 * UpdateDatabase runs version-gated steps on an older file and then stamps the new version. Both
 * paths share the private Add*Table helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace Hierarchy
{
    public static class HierarchyAccess
    {
        /// <summary>
        /// These keys index _listConnectionStrings. GetDBVersion, CreateDatabase and UpdateDatabase
        /// also compare dbID against DEFAULT_DB_KEY and EXPORT_DB_KEY to pick the file path they
        /// work on.
        /// </summary>
        public static int DEFAULT_DB_KEY = 0;
        public static int EXPORT_DB_KEY = 1;
        public static int IMPORT_DB_KEY = 2;

        /// <summary>
        /// Maps the *_DB_KEY values to SQLite connection strings. It stays null until
        /// SetupDefaultDBConnectionString runs, so calling GetConnectionString or either
        /// Add*ConnectionString method before that throws NullReferenceException.
        /// </summary>
        private static Dictionary<int, string> _listConnectionStrings;
        /// <summary>
        /// Set by AddExportConnectionString. GetDBVersion uses it for its file-existence check, and
        /// CreateDatabase and UpdateDatabase use it as the target file for every key other than
        /// DEFAULT_DB_KEY. No matching field is kept for the import path.
        /// </summary>
        private static string _exportDatabasePath;
        /// <summary>
        /// Stays null until the first call to SetupDefaultDBConnectionString, which fills it. That
        /// method tests this null state so that its setup runs only once.
        /// </summary>
        private static string _defaultDatabasePath;

        /// <summary>
        /// A key with no entry gives an empty string rather than an exception. For example,
        /// IMPORT_DB_KEY gives an empty string before AddImportConnectionString has run. Callers
        /// pass the result straight to SQLiteConnection, so an empty value surfaces there as a
        /// failure to open.
        /// </summary>
        internal static string GetConnectionString(int dbId)
        {
            string connStr;
            if (!_listConnectionStrings.TryGetValue(dbId, out connStr))
            {
                return string.Empty;
            }
            return connStr;
        }

        public static void AddExportConnectionString(string path)
        {
            // Stored so that GetDBVersion can check that the file exists and so that
            // CreateDatabase and UpdateDatabase know which file to create or upgrade.
            _exportDatabasePath = path;
            // Removing the entry first lets a repeated call replace it. Dictionary.Add on its own
            // would throw ArgumentException for a duplicate key. Remove on a key that is absent
            // just returns false.
            _listConnectionStrings.Remove(EXPORT_DB_KEY);
            // FailIfMissing=True makes Open throw when the file is absent instead of creating an
            // empty database, so a new file must first be made with SQLiteConnection.CreateFile.
            // Foreign Keys=True turns on enforcement of the REFERENCES clauses for every
            // connection opened with this string.
            string connetionString = "Data Source=" + path + "; Version=3; FailIfMissing=True; Foreign Keys=True;";
            _listConnectionStrings.Add(EXPORT_DB_KEY, connetionString);
        }
        
        public static void AddImportConnectionString(string path)
        {
            // Works like the export registration, but the path itself is not kept. GetDBVersion
            // therefore cannot check the import file beforehand and relies on Open failing because
            // of FailIfMissing.
            _listConnectionStrings.Remove(IMPORT_DB_KEY);
            string connetionString = "Data Source=" + path + "; Version=3; FailIfMissing=True; Foreign Keys=True;";
            _listConnectionStrings.Add(IMPORT_DB_KEY, connetionString);
        }

        /// <summary>
        /// Goes from the company's DatabaseID to its root, then to the unassigned-job container
        /// under that root, and returns the first job Job.GetJobs lists there. When the container
        /// lists none, it creates one through Job.AddUnassignedJob. Once a job exists, repeated
        /// calls return that same first entry. If the first entry is not a Job, the as cast yields
        /// null.
        /// </summary>
        public static Job GetDefaultUnassignedJob(IItem company)
        {
            List<IItem> jobs = new List<IItem>(Job.GetJobs(UnassignedJobContainer.GetContainer(Root.GetRoot(company.DatabaseID))));
            Job retJob = null;
            if ((jobs != null) && (jobs.Count > 0))
                retJob = jobs[0] as Job;
            else
                retJob = Job.AddUnassignedJob(company);

            return retJob;
        }

        public static ModalContainer GetDefaultUnassignedModalContainer(IItem company)
        {
            // Uses the same root lookup as GetDefaultUnassignedJob and returns whatever
            // UnassignedModalContainer.GetContainer returns for that root.
            return UnassignedModalContainer.GetContainer(Root.GetRoot(company.DatabaseID));
        }

        /// <summary>
        /// Only builds the path; it checks and creates nothing. The result is &lt;user
        /// profile&gt;\Documents\&lt;two fixed subfolders&gt;\hierarchy.db. If the userprofile
        /// variable is not defined, ExpandEnvironmentVariables leaves the %userprofile% text in
        /// place, giving a relative path.
        /// </summary>
        public static void GetDefaultDatabaseName(out string file)
        {
            string dir;
            string documentsFolderPath = System.Environment.ExpandEnvironmentVariables("%userprofile%");
            documentsFolderPath = Path.Combine(documentsFolderPath, "Documents");
            dir = Path.Combine(documentsFolderPath, "Tessaron", "Hierarchy");
            file = Path.Combine(dir, "hierarchy.db");
        }

        public static enDatabaseState IsDefaultDatabaseCurrent(Version currentVersion)
        {
            // This call must come first, because the checks below read _defaultDatabasePath, and
            // GetDBVersion needs the map with the default entry.
            SetupDefaultDBConnectionString();
            // A missing folder or file is reported as NeedsUpdate, not as a separate state, so a
            // caller that acts on NeedsUpdate has to decide between CreateDatabase and
            // UpdateDatabase itself.
            if (!(Directory.Exists(Path.GetDirectoryName(_defaultDatabasePath))))
                return enDatabaseState.NeedsUpdate;

            if (!File.Exists(_defaultDatabasePath))
                return enDatabaseState.NeedsUpdate;

            Version dbVersion = new Version(GetDBVersion(DEFAULT_DB_KEY));
            if (dbVersion < currentVersion)
                return enDatabaseState.NeedsUpdate;

            if (dbVersion > currentVersion)
                return enDatabaseState.NewerVersion;

            return enDatabaseState.OK;
        }

        /// <summary>
        /// This method is used to initialize _listConnectionStrings with a default database connection string
        /// </summary>
        public static void SetupDefaultDBConnectionString()
        {
            // The body runs only while the path is still null, so only the first call creates the
            // dictionary. Later calls leave it alone and keep any export or import entries
            // registered since.
            if (_defaultDatabasePath == null)
            {
                GetDefaultDatabaseName(out _defaultDatabasePath);
                string connetionString = "Data Source=" + _defaultDatabasePath + "; Version=3; FailIfMissing=True; Foreign Keys=True;";
                _listConnectionStrings = new Dictionary<int, string>();
                _listConnectionStrings.Add(DEFAULT_DB_KEY, connetionString);
            }
        }

        /// <summary>
        /// Does not call SetupDefaultDBConnectionString, so the map must already exist and hold an
        /// import entry. If the import file is missing, Open throws because of FailIfMissing, and
        /// the exception reaches the caller.
        /// </summary>
        public static enDatabaseState IsImportDatabaseCurrent(Version currentVersion)
        {
            Version dbVersion = new Version(GetDBVersion(IMPORT_DB_KEY));
            if (dbVersion < currentVersion)
                return enDatabaseState.NeedsUpdate;

            if (dbVersion.Major > currentVersion.Major || (dbVersion.Major == currentVersion.Major && dbVersion.Minor > currentVersion.Minor))
                return enDatabaseState.NewerVersion;

            return enDatabaseState.OK;
        }

        /// <summary>
        /// Returns an empty string, without opening anything, when the default or export file is
        /// missing. Any other key goes straight to Open. Otherwise it returns the DatabaseVersion
        /// text of the first CompanyInfo row. A missing CompanyInfo table raises SQLiteException to
        /// the caller.
        /// </summary>
        public static string GetDBVersion(int dbID)
        {
            string version = string.Empty;
            if (dbID == DEFAULT_DB_KEY)
            {
                if (!File.Exists(_defaultDatabasePath))
                    return version;
            }
            else if (dbID == EXPORT_DB_KEY)
            {
                if (!File.Exists(_exportDatabasePath))
                    return version;
            }

            using (SQLiteConnection sqlite_conn = new SQLiteConnection(GetConnectionString(dbID), true))
            {
                sqlite_conn.Open();

                using (SQLiteCommand sqlite_cmd = new SQLiteCommand("SELECT DatabaseVersion FROM CompanyInfo", sqlite_conn))
                using (SQLiteDataReader r = sqlite_cmd.ExecuteReader())
                {
                    // Read moves to the first row, and HasRows is true whenever the query returned
                    // any row, so an empty CompanyInfo leaves the empty string. Only the first row
                    // is read even if there are several.
                    r.Read();
                    if (r.HasRows)
                    {
                        version = r["DatabaseVersion"].ToString();
                    }
                }

                sqlite_conn.Close();
            }
            return version;
        }

        /// <summary>
        /// Returns false without touching a file that already exists, and also returns false for
        /// any exception inside the try. It returns true once every table has been created. The
        /// key's connection string must already be registered, and worker must be non-null with
        /// WorkerReportsProgress set, because BackgroundWorker.ReportProgress throws
        /// InvalidOperationException otherwise. Any such failure inside the try turns into a false
        /// return.
        /// </summary>
        public static bool CreateDatabase(BackgroundWorker worker, int dbID, Version currentVersion)
        {
            string file;

            // Any key other than DEFAULT_DB_KEY takes the export path here, while the connection
            // opened below comes from GetConnectionString(dbID). Only the DEFAULT and EXPORT keys
            // pair a path with its own connection string.
            if (dbID == DEFAULT_DB_KEY)
                file = _defaultDatabasePath;
            else
                file = _exportDatabasePath;

            string dir = Path.GetDirectoryName(file);
            // CreateDirectory creates every missing folder in the chain. It sits outside the try,
            // so an I/O error here reaches the caller as an exception rather than a false return.
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // This check comes after the folder is created. A file left behind by an earlier
            // failed run also makes later calls return false.
            if (File.Exists(file))
            {
                return false;
            }

            try
            {
                // Creates the empty file first, because FailIfMissing=True in the connection
                // string would otherwise make Open fail.
                SQLiteConnection.CreateFile(file);

                using (SQLiteConnection sqlite_conn = new SQLiteConnection(GetConnectionString(dbID), true))
                {
                    sqlite_conn.Open();
                    //// Create the tables

                    // Create CompanyInfo table
                    SQLiteCommand sqlite_cmd = new SQLiteCommand("CREATE TABLE CompanyInfo (Name nvarchar NOT NULL, Description nvarchar NOT NULL, Guid varchar NOT NULL, DatabaseVersion nvarchar NOT NULL)", sqlite_conn);
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();

                    // Populate the Company table with default values
                    using (var newCmd = new SQLiteCommand(sqlite_conn))
                    {
                        // Parameters are added after Prepare and bound when ExecuteNonQuery runs.
                        // This is the single CompanyInfo row that GetDBVersion reads and
                        // UpdateDatabase later rewrites. Stamping it with currentVersion makes the
                        // new file count as current straight away, and each new database gets a
                        // fresh Guid.
                        newCmd.CommandText = "INSERT INTO CompanyInfo(Name, Description, Guid, DatabaseVersion) VALUES (@Name, @Desc, @Guid, @Version)";
                        newCmd.Prepare();
                        newCmd.Parameters.AddWithValue("@Name", "Company Name");
                        newCmd.Parameters.AddWithValue("@Desc", "Company Description");
                        newCmd.Parameters.AddWithValue("@Guid", Guid.NewGuid().ToString());
                        newCmd.Parameters.AddWithValue("@Version", currentVersion.ToString());
                        newCmd.ExecuteNonQuery();
                        newCmd.Dispose();
                    }
                    // Progress goes up in steps of 4, one for roughly each table or table group,
                    // so the 4 to 100 range matches the number of creation steps.
                    worker.ReportProgress(4);

                    // Create Acquisitions table
                    sqlite_cmd = new SQLiteCommand(@"CREATE TABLE Acquisitions (
AcquisitionID integer PRIMARY KEY, 
AcqName nvarchar NOT NULL, 
Distance float NOT NULL, 
DistanceUnits integer NOT NULL, 
FocalLength float NOT NULL, 
DurationType integer NOT NULL, 
DurationFrames integer, 
DurationTime float, 
AcquisitionMode integer NOT NULL, 
LightingType integer NOT NULL, 
Framerate float, 
Fmax float, 
Brightness float NOT NULL, 
Gain float NOT NULL, 
ImageRotation integer NOT NULL, 
Width integer NOT NULL, 
Height integer NOT NULL, 
Left integer NOT NULL, 
Top integer NOT NULL)", sqlite_conn);
                    // Each "integer PRIMARY KEY" column in this schema is an alias for SQLite's
                    // rowid, so an insert that leaves it null or out gets the next id
                    // automatically. Columns without NOT NULL, such as DurationFrames or
                    // Framerate, may be null.
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();
                    worker.ReportProgress(8);

                    // Create Folders table
                    sqlite_cmd = new SQLiteCommand(@"CREATE TABLE Folders (
FolderID integer PRIMARY KEY, 
Name nvarchar NOT NULL, 
Description nvarchar, 
Guid varchar NOT NULL, 
ParentFolderID integer REFERENCES Folders(FolderID), 
OrderOnParent integer NOT NULL)", sqlite_conn);
                    // ParentFolderID refers back to Folders itself, so folders can nest. The
                    // column may be null, and OrderOnParent is required on every row.
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();

                    // Create indexes
                    sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX idx_folders_guid ON Folders(Guid)", sqlite_conn);
                    // The unique index makes the database reject a second folder with the same
                    // Guid. The plain index on ParentFolderID serves lookups by parent.
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();
                    sqlite_cmd = new SQLiteCommand("CREATE INDEX idx_folders_parentFolderID ON Folders(ParentFolderID)", sqlite_conn);
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();
                    worker.ReportProgress(12);

                    // Create Assets table
                    sqlite_cmd = new SQLiteCommand(@"CREATE TABLE Assets (
AssetID integer PRIMARY KEY, 
Name nvarchar NOT NULL, 
Description nvarchar, 
Guid varchar NOT NULL, 
ParentFolderID     integer REFERENCES Folders(FolderID), 
OrderOnParent integer NOT NULL)", sqlite_conn);
                    // Assets hang under folders through ParentFolderID, which is checked against
                    // Folders while foreign keys are on. The Guid and parent indexes below mirror
                    // the ones on Folders.
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();

                    // Create indexes
                    sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX idx_assets_guid ON Assets(Guid)", sqlite_conn);
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();
                    sqlite_cmd = new SQLiteCommand("CREATE INDEX idx_assets_parentFolderID ON Assets(ParentFolderID)", sqlite_conn);
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();
                    worker.ReportProgress(16);

                    // Create Jobs table
                    sqlite_cmd = new SQLiteCommand(@"CREATE TABLE Jobs (
JobID integer PRIMARY KEY, 
Name nvarchar NOT NULL, 
Description nvarchar, 
CreateDate nvarchar NOT NULL, 
ExportDate nvarchar NOT NULL, 
Guid varchar NOT NULL, 
ParentAssetID integer REFERENCES Assets(AssetID), 
OrderOnParent integer NOT NULL)", sqlite_conn);
                    // Jobs sit under assets through ParentAssetID. CreateDate and ExportDate are
                    // stored as required text columns.
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();

                    // Create indexes
                    sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX idx_jobs_guid ON Jobs(Guid)", sqlite_conn);
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();
                    sqlite_cmd = new SQLiteCommand("CREATE INDEX idx_assets_parentAssetID ON Jobs(ParentAssetID)", sqlite_conn);
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();
                    worker.ReportProgress(20);

                    // Create Files table
                    sqlite_cmd = new SQLiteCommand(@"CREATE TABLE Files (
FileID integer PRIMARY KEY, 
FilePath nvarchar NOT NULL, 
Description nvarchar, 
Guid varchar NOT NULL, 
ParentJobID integer REFERENCES Jobs(JobID),
ParentMeasLocID integer REFERENCES MeasurementLocations(MeasLocID),
ThumbnailXML nvarchar)", sqlite_conn);
                    // The REFERENCES clause names MeasurementLocations, which is created later.
                    // SQLite accepts a reference to a table that does not exist yet and checks the
                    // constraint only when rows are written. Either parent column may be null.
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();

                    // Create indexes
                    sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX idx_files_guid ON Files(Guid)", sqlite_conn);
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();
                    sqlite_cmd = new SQLiteCommand("CREATE INDEX idx_files_parentJobID ON Files(ParentJobID)", sqlite_conn);
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();
                    sqlite_cmd = new SQLiteCommand("CREATE INDEX idx_files_parentMeasLocID ON Files(ParentMeasLocID)", sqlite_conn);
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();
                    worker.ReportProgress(24);

                    // Create Recordings table
                    sqlite_cmd = new SQLiteCommand(@"CREATE TABLE Recordings (
RecordingID integer PRIMARY KEY, 
FilePath nvarchar NOT NULL, 
Description nvarchar, 
DistanceContainer nvarchar, 
DistanceMarkerContainerXML nvarchar,
AmpRegionXML nvarchar, 
MapRegionXML nvarchar, 
AnnotationsXML nvarchar, 
RoiXML nvarchar, 
Guid varchar NOT NULL, 
ParentJobID integer REFERENCES Jobs(JobID), 
ParentMeasLocID integer REFERENCES MeasurementLocations(MeasLocID), 
TriggerDateTime integer, 
TriggerInfo nvarchar, 
TriggerDataXML nvarchar, 
RecordingSource integer NOT NULL, 
AnalysisSettingsXML nvarchar, 
FilterInfoXML nvarchar,
Reference BIT DEFAULT 0 NOT NULL, 
SegmentedObjectsXML nvarchar, 
MapRegionUncalXML nvarchar 
)", sqlite_conn);
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();

                    // Create indexes
                    sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX idx_recordings_guid ON Recordings(Guid)", sqlite_conn);
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();
                    sqlite_cmd = new SQLiteCommand("CREATE INDEX idx_recordings_parentJobID ON Recordings(ParentJobID)", sqlite_conn);
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();
                    sqlite_cmd = new SQLiteCommand("CREATE INDEX idx_recordings_parentMeasLocID ON Recordings(ParentMeasLocID)", sqlite_conn);
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.Dispose();
                    worker.ReportProgress(28);

                    // From here on, every table is built by the same Add*Table helpers that
                    // UpdateDatabase calls, so a change in a helper reaches both new and upgraded
                    // files. ModalProjects refers to ModalContainers before that table exists,
                    // which SQLite accepts. The three modal helpers catch their own exceptions, so
                    // a failure there does not turn into a false return.
                    AddModalProjectsTable(sqlite_conn);
                    worker.ReportProgress(32);
                    AddModalSamplesTable(sqlite_conn);
                    worker.ReportProgress(36);
                    AddModalFilesTable(sqlite_conn);
                    worker.ReportProgress(40);
                    AddModalContainerTable(sqlite_conn);
                    worker.ReportProgress(44);

                    // Create Movie Projects table
                    AddMovieProjectsTable(sqlite_conn);  
                    worker.ReportProgress(48);

                    // Create MonitoringDevices table
                    AddMonitoringDevicesTable(sqlite_conn);
                    worker.ReportProgress(52);

                    // Create MonitoringCamera table
                    AddMonitoringCamerasTable(sqlite_conn);
                    worker.ReportProgress(56);

                    // Create MonitoringLights table
                    AddMonitoringLightsTable(sqlite_conn);
                    worker.ReportProgress(60);

                    // Create Sensors table
                    AddSensorsTable(sqlite_conn);
                    worker.ReportProgress(64);

                    // Create Triggers table
                    AddTriggersTable(sqlite_conn);
                    worker.ReportProgress(68);
                    AddComplexTriggersTable(sqlite_conn);
                    worker.ReportProgress(72);

                    // Create NotificationTargets table
                    AddNotificationTargetTable(sqlite_conn);
                    worker.ReportProgress(76);

                    // Create MeasurementLocations table
                    AddMeasurementLocationsTable(sqlite_conn);
                    worker.ReportProgress(80);

                    // Create Waveform table
                    AddWaveformTable(sqlite_conn);
                    worker.ReportProgress(84);

                    // Create Spectrum table
                    AddSpectrumTable(sqlite_conn);  
                    worker.ReportProgress(88);

                    // Create Parameter table
                    AddParameterTable(sqlite_conn);
                    worker.ReportProgress(92);

                    // Create Missions table
                    AddMissionsTable(sqlite_conn);
                    worker.ReportProgress(96);

                    // Create TransientPath table
                    AddTransientPathTable(sqlite_conn);
                    worker.ReportProgress(100);
                    
                    // Create Variable Duration Triggers table
                    AddVariableDurationTriggersTable(sqlite_conn);
                    worker.ReportProgress(100);
                }
            }
            catch (Exception e)
            {
                // Any exception is turned into false, and the using block disposes the connection.
                // A partly built file stays on disk, and the exception text is not passed on.
                string message = e.ToString();
                return false;
            }
            return true;
        }
               
        public static bool UpdateDatabase(BackgroundWorker worker, int dbID, Version currentVersion)
        {
            string file;

            if (dbID == DEFAULT_DB_KEY)
                file = _defaultDatabasePath;
            else
                file = _exportDatabasePath;

            // This parse sits outside the try. A missing default or export file makes GetDBVersion
            // return an empty string, and new Version("") throws ArgumentException to the caller
            // instead of the method returning false.
            Version dbVersion = new Version(GetDBVersion(dbID));

            try
            {
                using (SQLiteConnection sqlite_conn = new SQLiteConnection(GetConnectionString(dbID), true))
                {
                    sqlite_conn.Open();

                    // Local helper that drops a table by name. IF EXISTS makes an absent table no
                    // error, but any other error is not caught here and goes to the outer catch.
                    void DropTable(string tableName)
                    {
                        var cmd = new SQLiteCommand("DROP TABLE IF EXISTS " + tableName, sqlite_conn);
                        cmd.ExecuteNonQuery();
                    }

                    // Every threshold below is compared with the version read at the start, not
                    // with a running value, so an old file passes through each later block in
                    // turn. Statements run one at a time with no enclosing transaction: if a step
                    // throws, the steps before it stay applied while CompanyInfo keeps the old
                    // version, and the outer catch returns false.
                    if (dbVersion < currentVersion)
                    {
                        // Matches only a stored version of exactly 2.1.0.0.
                        if (dbVersion == new Version("2.1.0.0"))
                        {
                            // Change Recordings table
                            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"ALTER TABLE Recordings ADD COLUMN AmpRegionXML nvarchar", sqlite_conn);
                            // SQLite raises SQLiteException when the column already exists.
                            // Catching it lets the step pass on files that already have the
                            // column; any other SQLite error from this statement is discarded in
                            // the same way.
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }

                            sqlite_cmd.Dispose();
                        }

                        if (dbVersion < new Version("2.3.0.0"))
                        {
                            // Change Recordings table
                            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"ALTER TABLE Recordings ADD COLUMN AnnotationsXML nvarchar", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }

                            sqlite_cmd.Dispose();

                            // Change Recordings table
                            sqlite_cmd = new SQLiteCommand(@"ALTER TABLE Recordings ADD COLUMN RoiXML nvarchar", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }

                            sqlite_cmd.Dispose();

                            // Create Movie Projects table
                            AddMovieProjectsTable(sqlite_conn);
                        }

                        if (dbVersion < new Version("2.3.0.1"))
                        {
                            // Change Files table
                            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"ALTER TABLE Files ADD COLUMN ThumbnailXML nvarchar", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }

                            sqlite_cmd.Dispose();
                        }

                        if (dbVersion < new Version("2.5.0.0"))
                        {
                            // Create MonitoringDevices table
                            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"DROP TABLE IF EXISTS MonitoringDevices", sqlite_conn);
                            sqlite_cmd.ExecuteNonQuery();
                            AddMonitoringDevicesTable(sqlite_conn);

                            // Create MonitoringCameras table
                            sqlite_cmd = new SQLiteCommand(@"DROP TABLE IF EXISTS MonitoringCameras", sqlite_conn);
                            sqlite_cmd.ExecuteNonQuery();
                            AddMonitoringCamerasTable(sqlite_conn);

                            // Change Recordings table
                            sqlite_cmd = new SQLiteCommand(@"ALTER TABLE Recordings ADD COLUMN TriggerDateTime integer", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }
                            // Change Recordings table
                            sqlite_cmd = new SQLiteCommand(@"ALTER TABLE Recordings ADD COLUMN TriggerInfo nvarchar", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }
                        }

                        if (dbVersion < new Version("2.6.0.0"))
                        {
                            // SQLite only allows ADD COLUMN with NOT NULL when the column has a
                            // non-null default. DEFAULT 0 satisfies that and fills the column in
                            // existing rows.
                            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"ALTER TABLE Recordings ADD COLUMN RecordingSource integer NOT NULL DEFAULT 0", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }

                            sqlite_cmd = new SQLiteCommand(@"ALTER TABLE MonitoringDevices ADD COLUMN UseExternalStorage integer NOT NULL DEFAULT 0", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }

                            sqlite_cmd = new SQLiteCommand(@"ALTER TABLE MonitoringDevices ADD COLUMN ExternalStoragePath nvarchar", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }
                        }
                        
                        if (dbVersion < new Version("3.0.0.0"))
                        {
                            // Change Recordings table
                            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"ALTER TABLE Recordings ADD COLUMN AnalysisSettingsXML nvarchar", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }

                            sqlite_cmd.Dispose();
                        }

                        if (dbVersion < new Version("3.1.0.0"))
                        {
                            // Change Recordings table
                            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"ALTER TABLE Recordings ADD COLUMN TriggerDataXML nvarchar", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }

                            // Change Recordings table
                            sqlite_cmd = new SQLiteCommand(@"ALTER TABLE Recordings ADD COLUMN FilterInfoXML nvarchar", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }


                            // The drop has to come first, because AddNotificationTargetTable has
                            // no IF NOT EXISTS and would fail on a file that still has the table.
                            sqlite_cmd = new SQLiteCommand(@"DROP TABLE IF EXISTS NotificationTargets", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }
                            sqlite_cmd.Dispose();

                            // Add NotificationTargets table
                            AddNotificationTargetTable(sqlite_conn);
                        }

                        // The new tables below are created with IF NOT EXISTS, so a table already
                        // present keeps its schema. The Triggers, MonitoringLights and
                        // ComplexTriggers tables made here already contain SpotRouteMeasLocID,
                        // SpotRouteMode, TriggerID and IsVariableDurationTriggerComponent, so the
                        // later ALTERs adding them fail as duplicates and are absorbed.
                        if (dbVersion < new Version("3.3.0.0"))
                        {
                            // Change MonitoringCameras table
                            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"ALTER TABLE MonitoringCameras ADD COLUMN AcquisitionType integer NOT NULL DEFAULT 0", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }

                            // These four tables are removed outright. A failure here is not caught
                            // locally and makes the method return false.
                            DropTable("ExternalTriggers");
                            DropTable("ROIBasedTriggers");
                            DropTable("TimeBasedTriggers");
                            DropTable("ExternalSensors");

                            AddMonitoringLightsTable(sqlite_conn);

                            AddSensorsTable(sqlite_conn);

                            AddTriggersTable(sqlite_conn);

                            AddComplexTriggersTable(sqlite_conn);

                            AddMeasurementLocationsTable(sqlite_conn);

                            AddSpectrumTable(sqlite_conn);

                            AddWaveformTable(sqlite_conn);

                            AddTransientPathTable(sqlite_conn);

                            AddParameterTable(sqlite_conn);
                        }

                        // AddMissionsTable uses IF NOT EXISTS, so a file that already has Missions
                        // is left unchanged.
                        if (dbVersion < new Version("3.4.0.0"))
                        {
                            AddMissionsTable(sqlite_conn);
                        }

                        if (dbVersion < new Version("3.5.0.0"))
                        {
                            // Change Recordings table
                            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"ALTER TABLE Recordings ADD COLUMN MapRegionXML nvarchar", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }

                            sqlite_cmd.Dispose();

                            // Change Recordings table
                            sqlite_cmd = new SQLiteCommand(@"ALTER TABLE Recordings ADD COLUMN DistanceMarkerContainerXML nvarchar", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }

                            sqlite_cmd.Dispose();

                            // Change MonitoringDevices table
                            sqlite_cmd = new SQLiteCommand(@"ALTER TABLE MonitoringDevices ADD COLUMN HardwareType integer NOT NULL DEFAULT 0", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }

                            sqlite_cmd.Dispose();
                        }

                        // Rebuilds Recordings, Files and MovieProjects by copying their rows into
                        // new tables. These rebuild helpers do not catch errors, so any failure in
                        // them ends the update with false.
                        if (dbVersion < new Version("3.7.0.0"))
                        {
                            // Add Transient path table
                            AddTransientPathTable(sqlite_conn);

                            UpdateRecordingsTable_3_7_0_0(sqlite_conn);

                            UpdateFilesTable_3_7_0_0(sqlite_conn);

                            UpdateMovieProjectsTable_3_7_0_0(sqlite_conn);

                            UpdateTriggerTable_3_7_0_0(sqlite_conn);
                        }

                        if (dbVersion < new Version("3.8.0.0"))
                        {
                            // The NOT NULL DEFAULT 0 pair lets both EdgePT columns be added to a
                            // table that already has device rows.
                            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"ALTER TABLE MonitoringDevices ADD COLUMN EdgePTMode integer NOT NULL DEFAULT 0", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }

                            sqlite_cmd.Dispose();

                            sqlite_cmd = new SQLiteCommand(@"ALTER TABLE MonitoringDevices ADD COLUMN EdgePTMonitoringInterval integer NOT NULL DEFAULT 0", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }

                            sqlite_cmd.Dispose();

                            sqlite_cmd = new SQLiteCommand(@"ALTER TABLE MonitoringLights ADD COLUMN TriggerID varchar", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }

                            sqlite_cmd.Dispose();
                        }

                        if (dbVersion < new Version("3.9.0.0"))
                        {
                            // Add modal tables
                            AddModalProjectsTable(sqlite_conn);
                            AddModalSamplesTable(sqlite_conn);
                            AddModalFilesTable(sqlite_conn);

                            AddVariableDurationTriggersTable(sqlite_conn);

                            // Add measurement locatons: type
                            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"ALTER TABLE MeasurementLocations ADD COLUMN Type integer NOT NULL DEFAULT " + ((int)MeasLocationType.GENERAL).ToString(), sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }

                            // Add recording: SegmentedObjectsXML, MapRegionUncalXML 
                            sqlite_cmd = new SQLiteCommand(@"ALTER TABLE Recordings ADD COLUMN SegmentedObjectsXML nvarchar", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }

                            // Add recording: SegmentedObjectsXML, MapRegionUncalXML 
                            sqlite_cmd = new SQLiteCommand(@"ALTER TABLE Recordings ADD COLUMN MapRegionUncalXML nvarchar", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }
                            sqlite_cmd.Dispose();

                            // Add complex trigger: IsVariableDurationTriggerComponent
                            sqlite_cmd = new SQLiteCommand(@"ALTER TABLE ComplexTriggers ADD COLUMN IsVariableDurationTriggerComponent integer NOT NULL DEFAULT 0", sqlite_conn);
                            try
                            {
                                sqlite_cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }
                        }

                        if (dbVersion < new Version("3.9.1.0"))
                        {
                            // Drop old modal tables
                            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"DROP TABLE ModalSamples", sqlite_conn);
                            sqlite_cmd.ExecuteNonQuery();
                            sqlite_cmd.Dispose();

                            sqlite_cmd = new SQLiteCommand(@"DROP TABLE ModalFiles", sqlite_conn);
                            sqlite_cmd.ExecuteNonQuery();
                            sqlite_cmd.Dispose();

                            sqlite_cmd = new SQLiteCommand(@"DROP TABLE ModalProjects", sqlite_conn);
                            sqlite_cmd.ExecuteNonQuery();
                            sqlite_cmd.Dispose();

                            // Add new modal tables with updated schemas
                            AddModalProjectsTable(sqlite_conn);
                            AddModalFilesTable(sqlite_conn);
                            AddModalSamplesTable(sqlite_conn);
                            AddModalContainerTable(sqlite_conn);
                        }

                        using (var newCmd = new SQLiteCommand(sqlite_conn))
                        {
                            // Runs only after the steps above and only when the stored version was
                            // lower. It has no WHERE clause, so it updates every CompanyInfo row,
                            // which is the single row that CreateDatabase inserts.
                            newCmd.CommandText = "UPDATE CompanyInfo SET DatabaseVersion = @DbVersion";
                            newCmd.Prepare();
                            newCmd.Parameters.AddWithValue("@DbVersion", currentVersion.ToString());
                            try
                            {
                                newCmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }
                        }

                    }

                    sqlite_conn.Close();
                    sqlite_conn.Dispose();
                }
            }
            catch (Exception e)
            {
                // Any exception not absorbed by a step's own catch ends here and is turned into
                // false. The message text is not passed on.
                string message = e.ToString();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Has no IF NOT EXISTS, but each of the four statements has its own catch. On a file that
        /// already has the table or indexes, the errors are absorbed and the existing table is kept
        /// as it is.
        /// </summary>
        private static void AddMovieProjectsTable(SQLiteConnection conn)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE MovieProjects (
MovieProjectID integer PRIMARY KEY, 
Name nvarchar, 
Description nvarchar, 
ProjectContentXML nvarchar, 
Guid varchar NOT NULL, 
ParentJobID integer REFERENCES Jobs(JobID),
ParentMeasLocID integer REFERENCES MeasurementLocations(MeasLocID))", conn);

            try { sqlite_cmd.ExecuteNonQuery(); }
            catch (SQLiteException e) { e.ToString(); }
            
            sqlite_cmd.Dispose();
            sqlite_cmd = new SQLiteCommand(@"CREATE UNIQUE INDEX idx_movieprojects_guid ON MovieProjects(Guid)", conn);

            try { sqlite_cmd.ExecuteNonQuery(); }
            catch (SQLiteException e) { e.ToString(); }
            
            sqlite_cmd.Dispose();
            sqlite_cmd = new SQLiteCommand(@"CREATE INDEX idx_movieprojects_parentJobID ON MovieProjects(ParentJobID)", conn);
            
            try { sqlite_cmd.ExecuteNonQuery(); }
            catch (SQLiteException e) { e.ToString(); }

            sqlite_cmd.Dispose();
            sqlite_cmd = new SQLiteCommand(@"CREATE INDEX idx_movieprojects_parentMeasLocID ON MovieProjects(ParentMeasLocID)", conn);

            try { sqlite_cmd.ExecuteNonQuery(); }
            catch (SQLiteException e) { e.ToString(); }

            sqlite_cmd.Dispose();
        }

        private static void AddMonitoringDevicesTable(SQLiteConnection conn)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE MonitoringDevices (
DeviceID integer PRIMARY KEY, 
Name nvarchar, 
Description nvarchar, 
Guid varchar NOT NULL, 
Uri nvarchar, 
MachineName nvarchar, 
OrderOnParent integer NOT NULL, 
UseExternalStorage integer NOT NULL,
ExternalStoragePath nvarchar, 
HardwareType integer NOT NULL DEFAULT 0, 
EdgePTMode integer NOT NULL DEFAULT 0,
EdgePTMonitoringInterval integer NOT NULL DEFAULT 0)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            // Create indexes
            sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX idx_monitoringdevices_guid ON MonitoringDevices(Guid)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
        }

        private static void AddMonitoringCamerasTable(SQLiteConnection conn)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE MonitoringCameras (
CameraID integer PRIMARY KEY, 
Name nvarchar, 
Description nvarchar, 
Guid varchar NOT NULL, 
SerialNumber nvarchar, 
ModelName nvarchar, 
ParentDeviceID integer REFERENCES MonitoringDevices(DeviceID) NOT NULL, 
ParentAssetID integer REFERENCES Assets(AssetID),
Orientation integer NOT NULL, 
DefaultDistance float NOT NULL, 
DistanceUnits integer NOT NULL, 
FocalLength float NOT NULL, 
AcquisitionType integer NOT NULL DEFAULT 0, 
OrderOnParent integer NOT NULL)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            // Create indexes
            sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX idx_monitoringcameras_guid ON MonitoringCameras(Guid)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX idx_monitoringcameras_parentDeviceID ON MonitoringCameras(ParentDeviceID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
        }

        private static void AddMonitoringLightsTable(SQLiteConnection conn)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE IF NOT EXISTS MonitoringLights (
`LightID` integer, 
`Name` nvarchar, 
`Description` nvarchar, 
`Guid` varchar NOT NULL,
`IPAddress` nvarchar, 
`Universe` integer NOT NULL DEFAULT 0,
`Group` INTEGER NOT NULL DEFAULT 1, 
`Enabled` integer NOT NULL DEFAULT 1,
`LightingMode` integer NOT NULL DEFAULT 0, 
`NominalLevel` integer NOT NULL DEFAULT 0,
`Intensity` integer NOT NULL DEFAULT 0, `AboveIntensity` integer NOT NULL DEFAULT 0, `BelowIntensity` integer NOT NULL DEFAULT 0,
`ManufacturerID` integer NOT NULL,
`CameraID` integer NOT NULL, 
`ParentDeviceID` integer NOT NULL, 
`OrderOnParent` integer NOT NULL,
`TriggerID` varchar,
PRIMARY KEY(`LightID`),FOREIGN KEY(`ParentDeviceID`) REFERENCES `MonitoringDevices`(`DeviceID`),
FOREIGN KEY(`CameraID`) REFERENCES `MonitoringCameras`(`CameraID`)
)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            // Create indexes
            sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX IF NOT EXISTS idx_lights_guid ON MonitoringLights(Guid)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
        }

        private static void AddNotificationTargetTable(SQLiteConnection conn)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE NotificationTargets (
NotificationTargetID integer PRIMARY KEY, 
Name nvarchar, 
Description nvarchar, 
Guid varchar NOT NULL,
EmailAddress nvarchar NOT NULL, 
Interval TimeSpan, 
OrderOnParent integer NOT NULL, 
UtcTimestamp nvarchar NOT NULL)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
        }

        private static void AddSensorsTable(SQLiteConnection conn)
        {
            // ParentID has no REFERENCES clause, so the foreign-key setting does not check it.
            // ReferenceSensorID is required text here, while Triggers holds an integer
            // ReferenceSensorID that points at Sensors.
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE IF NOT EXISTS Sensors (
SensorID integer PRIMARY KEY,
Name nvarchar,
Description nvarchar,
SensorType integer NOT NULL DEFAULT 0,
SerialNumber nvarchar,
ManufacturerID nvarchar,
Guid varchar NOT NULL,
ParentID integer NOT NULL,
ReferenceSensorID varchar NOT NULL,
ReferenceSensor blob,
Measurements nvarchar,
DataStorage varchar,
DataStorageX varchar,
DataStorageY varchar,
ROIImage nvarchar, 
OrderOnParent integer NOT NULL)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            // Create indexes
            sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX IF NOT EXISTS idx_sensors_guid ON Sensors(Guid)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
        }

        private static void AddTriggersTable(SQLiteConnection conn)
        {
            // While foreign keys are on, each trigger row needs existing device, camera and sensor
            // rows, because those three references are NOT NULL. SpotRouteMeasLocID and
            // SpotRouteMode are part of the table from the start; UpdateTriggerTable_3_7_0_0 adds
            // them to Triggers tables that lack them.
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE IF NOT EXISTS Triggers (
TriggerID integer PRIMARY KEY,
Name nvarchar,
Description nvarchar,
ItemType integer NOT NULL,
TriggerTypeDetail integer NOT NULL,
Enabled integer NOT NULL,
Complex integer NOT NULL,
Guid varchar NOT NULL, 
ParentDeviceID integer REFERENCES MonitoringDevices(DeviceID) NOT NULL, 
ParentAssetID integer REFERENCES Assets(AssetID),
CameraID integer REFERENCES MonitoringCameras(CameraID) NOT NULL,
ReferenceSensorID integer REFERENCES Sensors(SensorID) NOT NULL,
ReferenceTriggerID varchar NOT NULL,
TriggerOperator integer NOT NULL,
TriggerLevel float NOT NULL,
Trigger blob,
OrderOnParent integer NOT NULL,
SpotRouteMeasLocID integer REFERENCES MeasurementLocations(MeasLocID),
SpotRouteMode BIT DEFAULT 0 NOT NULL)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            // Create indexes
            sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX IF NOT EXISTS idx_trigger_guid ON Triggers(Guid)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_trigger_parentDeviceID ON Triggers(ParentDeviceID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_trigger_cameraID ON Triggers(CameraID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
        }

        private static void AddComplexTriggersTable(SQLiteConnection conn)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE IF NOT EXISTS ComplexTriggers (
ComplexTriggerID integer PRIMARY KEY,
Name nvarchar,
Description nvarchar,
Enabled integer NOT NULL,
Guid varchar NOT NULL, 
ParentDeviceID integer REFERENCES MonitoringDevices(DeviceID) NOT NULL, 
ParentAssetID integer REFERENCES Assets(AssetID),
CameraID integer REFERENCES MonitoringCameras(CameraID) NOT NULL,
ExpressionContainer blob,
TriggerMetadata blob,
OrderOnParent integer NOT NULL,
IsVariableDurationTriggerComponent integer NOT NULL)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            // Create indexes
            sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX IF NOT EXISTS idx_complex_trigger_guid ON ComplexTriggers(Guid)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_complex_trigger_parentDeviceID ON ComplexTriggers(ParentDeviceID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_complex_trigger_cameraID ON ComplexTriggers(CameraID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
        }

        private static void AddMeasurementLocationsTable(SQLiteConnection conn)
        {
            // ParentAssetID is NOT NULL and refers to Assets, so every location must belong to an
            // existing asset while foreign keys are on.
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE IF NOT EXISTS MeasurementLocations (
MeasLocID integer PRIMARY KEY, 
Name nvarchar, 
Description nvarchar, 
Guid varchar NOT NULL, 
ParentAssetID integer REFERENCES Assets(AssetID) NOT NULL, 
OrderOnParent integer NOT NULL)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            // Create indexes
            sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX IF NOT EXISTS idx_measloc_guid ON MeasurementLocations(Guid)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_measloc_parentAssetID ON MeasurementLocations(ParentAssetID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
        }

        private static void AddModalContainerTable(SQLiteConnection conn)
        {
            // ModalContainers may hang under an asset through ParentAssetID, which can be null.
            // The indexes below mirror the ones on MeasurementLocations.
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE IF NOT EXISTS ModalContainers (
ModalContainerID integer PRIMARY KEY, 
Name nvarchar, 
Description nvarchar, 
Guid varchar NOT NULL, 
ParentAssetID integer REFERENCES Assets(AssetID), 
OrderOnParent integer NOT NULL)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            // Create indexes
            sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX IF NOT EXISTS idx_modalcont_guid ON ModalContainers(Guid)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_modalcont_parentAssetID ON ModalContainers(ParentAssetID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
        }

        private static void AddWaveformTable(SQLiteConnection conn)
        {
            // The unique index on DatasetId allows at most one waveform row per dataset id.
            // RecordingID is required text with an index but no REFERENCES clause, so it is not
            // checked against Recordings.
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE IF NOT EXISTS Waveform (
WaveformID integer PRIMARY KEY, 
Guid varchar NOT NULL,
DatasetId varchar NOT NULL,
ParentMeasLocID integer REFERENCES MeasurementLocations(MeasLocID),
ParentJobID integer REFERENCES Jobs(JobID), 
WfrmDateTime integer,
WfrmXML nvarchar,
PlotImage blob, 
ROIImage blob, 
RPM float NOT NULL,
Orientation integer NOT NULL DEFAULT 0,
Name nvarchar,
Description nvarchar,
RecordingID varchar NOT NULL)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            // Create indexes
            sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX IF NOT EXISTS idx_waveform_guid ON Waveform(Guid)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX IF NOT EXISTS idx_waveform_datasetid ON Waveform(DatasetId)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_waveform_parentMeasLocID ON Waveform(ParentMeasLocID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_waveform_parentJobID ON Waveform(ParentJobID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_waveform_recordingID ON Waveform(RecordingID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
        }

        private static void AddTransientPathTable(SQLiteConnection conn)
        {
            // Same layout as Waveform, with TransientPath-prefixed date and XML columns. The same
            // unique Guid and DatasetId indexes apply.
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE IF NOT EXISTS TransientPath (
TransientPathID integer PRIMARY KEY, 
Guid varchar NOT NULL,
DatasetId varchar NOT NULL,
ParentMeasLocID integer REFERENCES MeasurementLocations(MeasLocID),
ParentJobID integer REFERENCES Jobs(JobID), 
TransientPathDateTime integer,
TransientPathXML nvarchar,
PlotImage blob, 
ROIImage blob,
RPM float NOT NULL,
Orientation integer NOT NULL DEFAULT 0,
Name nvarchar,
Description nvarchar,
RecordingID varchar NOT NULL)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            // Create indexes
            sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX IF NOT EXISTS idx_transientPath_guid ON TransientPath(Guid)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX IF NOT EXISTS idx_transientPath_datasetid ON TransientPath(DatasetId)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_transientPath_parentMeasLocID ON TransientPath(ParentMeasLocID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_transientPath_parentJobID ON TransientPath(ParentJobID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_transientPath_recordingID ON TransientPath(RecordingID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
        }

        private static void AddSpectrumTable(SQLiteConnection conn)
        {
            // Same layout as Waveform, with Spec-prefixed date and XML columns. The same unique
            // Guid and DatasetId rules apply.
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE IF NOT EXISTS Spectrum (
SpectrumID integer PRIMARY KEY, 
Guid varchar NOT NULL,
DatasetId varchar NOT NULL, 
ParentMeasLocID integer REFERENCES MeasurementLocations(MeasLocID), 
ParentJobID integer REFERENCES Jobs(JobID), 
SpecDateTime integer,
SpecXML nvarchar,
PlotImage blob, 
ROIImage blob, 
RPM float NOT NULL,
Orientation integer NOT NULL DEFAULT 0,
Name nvarchar,
Description nvarchar,
RecordingID varchar NOT NULL)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            // Create indexes
            sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX IF NOT EXISTS idx_spectrum_guid ON Spectrum(Guid)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX IF NOT EXISTS idx_spectrum_datasetid ON Spectrum(DatasetId)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_spectrum_parentMeasLocID ON Spectrum(ParentMeasLocID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_spectrum_parentJobID ON Spectrum(ParentJobID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_spectrum_recordingID ON Spectrum(RecordingID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
        }

        private static void AddParameterTable(SQLiteConnection conn)
        {
            // Unlike its sibling tables, Parameter gets no unique index on Guid, so the database
            // does not reject duplicate Guids here. SensorID has no REFERENCES clause.
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE IF NOT EXISTS Parameter (
ParameterID integer PRIMARY KEY, 
Name nvarchar,
Description nvarchar, 
Guid varchar NOT NULL,
ParentMeasLocID integer REFERENCES MeasurementLocations(MeasLocID), 
ParentJobID integer REFERENCES Jobs(JobID), 
SensorID integer,
MeasurementId varchar NOT NULL,
ParameterType integer, 
ParameterXML nvarchar,
AmpUnits integer NOT NULL DEFAULT 0,
UnitString nvarchar,
Orientation integer NOT NULL DEFAULT 0,
RecordingID varchar NOT NULL)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            // Create indexes
            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_parameter_parentMeasLocID ON Parameter(ParentMeasLocID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_parameter_parentJobID ON Parameter(ParentJobID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_parameter_recordingID ON Parameter(RecordingID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
        }

        public static void AddMissionsTable(SQLiteConnection conn)
        {
            // No indexes are created, so Guid uniqueness is not enforced by the database. Actions
            // and Callbacks are stored as blobs.
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE IF NOT EXISTS Missions (
MissionID integer PRIMARY KEY, 
Name nvarchar,
Description nvarchar, 
Guid varchar NOT NULL,
Actions blob,
Callbacks blob)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
        }

        public static void AddModalProjectsTable(SQLiteConnection conn)
        {
            string cmd = @"CREATE TABLE IF NOT EXISTS ModalProjects (
ProjectID integer PRIMARY KEY, 
FilePath nvarchar NOT NULL, 
Description nvarchar, 
Guid varchar NOT NULL, 
ParentModalContainerID integer REFERENCES ModalContainers(ModalContainerID),
Reference BIT DEFAULT 0 NOT NULL)";

            try
            {
                new SQLiteCommand(cmd, conn);

                SQLiteCommand sqlite_cmd = new SQLiteCommand(cmd, conn);
                sqlite_cmd.ExecuteNonQuery();
                sqlite_cmd.Dispose();

                // Create indexes
                cmd = "CREATE UNIQUE INDEX IF NOT EXISTS idx_modalprojects_guid ON ModalProjects(Guid)";
                sqlite_cmd = new SQLiteCommand(cmd, conn);
                sqlite_cmd.ExecuteNonQuery();
                sqlite_cmd.Dispose();

                cmd = "CREATE INDEX IF NOT EXISTS idx_modalprojects_parentModalContainerID ON ModalProjects(ParentModalContainerID)";
                sqlite_cmd = new SQLiteCommand(cmd, conn);
                sqlite_cmd.ExecuteNonQuery();
                sqlite_cmd.Dispose();
            }
            catch (Exception e)
            {
                string msg = e.Message;
                return;
            }
        }

        public static void AddModalSamplesTable(SQLiteConnection conn)
        {
            // Uses the same column set as Recordings, but the single ParentID points at
            // ModalProjects in place of the job and location parents. Like the other modal
            // helpers, it catches every exception and returns quietly.
            string cmd = @"CREATE TABLE IF NOT EXISTS ModalSamples (
RecordingID integer PRIMARY KEY, 
FilePath nvarchar NOT NULL, 
Description nvarchar, 
DistanceContainer nvarchar, 
DistanceMarkerContainerXML nvarchar,
AmpRegionXML nvarchar, 
MapRegionXML nvarchar, 
AnnotationsXML nvarchar, 
RoiXML nvarchar, 
Guid varchar NOT NULL, 
ParentID integer REFERENCES ModalProjects(ProjectID), 
TriggerDateTime integer, 
TriggerInfo nvarchar, 
TriggerDataXML nvarchar, 
RecordingSource integer NOT NULL, 
AnalysisSettingsXML nvarchar, 
FilterInfoXML nvarchar, 
Reference BIT DEFAULT 0 NOT NULL, 
SegmentedObjectsXML nvarchar, 
MapRegionUncalXML nvarchar )";

            try
            {
                new SQLiteCommand(cmd, conn);

                SQLiteCommand sqlite_cmd = new SQLiteCommand(cmd, conn);
                sqlite_cmd.ExecuteNonQuery();
                sqlite_cmd.Dispose();

                // Create indexes
                cmd = "CREATE UNIQUE INDEX IF NOT EXISTS idx_modalsamples_guid ON ModalSamples(Guid)";
                sqlite_cmd = new SQLiteCommand(cmd, conn);
                sqlite_cmd.ExecuteNonQuery();
                sqlite_cmd.Dispose();

                cmd = "CREATE INDEX IF NOT EXISTS idx_modalsamples_parentID ON ModalSamples(ParentID)";
                sqlite_cmd = new SQLiteCommand(cmd, conn);
                sqlite_cmd.ExecuteNonQuery();
                sqlite_cmd.Dispose();
            }
            catch (Exception e)
            {
                string msg = e.Message;
                return;
            }
        }

        public static void AddModalFilesTable(SQLiteConnection conn)
        {
            // Uses the same column set as Files, with ParentID pointing at ModalProjects. Errors
            // are caught and dropped as in the other modal helpers.
            string cmd = @"CREATE TABLE IF NOT EXISTS ModalFiles (
FileID integer PRIMARY KEY, 
FilePath nvarchar NOT NULL, 
Description nvarchar, 
Guid varchar NOT NULL, 
ParentID integer REFERENCES ModalProjects(ProjectID), 
ThumbnailXML nvarchar)";

            try
            {
                new SQLiteCommand(cmd, conn);

                SQLiteCommand sqlite_cmd = new SQLiteCommand(cmd, conn);
                sqlite_cmd.ExecuteNonQuery();
                sqlite_cmd.Dispose();

                // Create indexes
                cmd = "CREATE UNIQUE INDEX IF NOT EXISTS idx_modalfiles_guid ON ModalFiles(Guid)";
                sqlite_cmd = new SQLiteCommand(cmd, conn);
                sqlite_cmd.ExecuteNonQuery();
                sqlite_cmd.Dispose();

                cmd = "CREATE INDEX IF NOT EXISTS idx_modalfiles_parentID ON ModalFiles(ParentID)";
                sqlite_cmd = new SQLiteCommand(cmd, conn);
                sqlite_cmd.ExecuteNonQuery();
                sqlite_cmd.Dispose();
            }
            catch (Exception e)
            {
                string msg = e.Message;
                return;
            }
        }

        private static void AddVariableDurationTriggersTable(SQLiteConnection conn)
        {
            // StartTriggerID and StopTriggerID are both NOT NULL references to ComplexTriggers, so
            // while foreign keys are on, both complex triggers must exist before a row is
            // inserted. Device and camera are required in the same way.
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE IF NOT EXISTS VariableDurationTriggers (
VariableDurationTriggerID integer PRIMARY KEY,
Name nvarchar,
Description nvarchar,
Enabled integer NOT NULL,
Guid varchar NOT NULL, 
ParentDeviceID integer REFERENCES MonitoringDevices(DeviceID) NOT NULL, 
ParentAssetID integer REFERENCES Assets(AssetID),
CameraID integer REFERENCES MonitoringCameras(CameraID) NOT NULL,
StartTriggerID integer REFERENCES ComplexTriggers(ComplexTriggerID) NOT NULL,
StopTriggerID integer REFERENCES ComplexTriggers(ComplexTriggerID) NOT NULL,
MaximumDuration float NOT NULL,
OrderOnParent integer NOT NULL)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            // Create indexes
            sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX IF NOT EXISTS idx_variable_duration_trigger_guid ON VariableDurationTriggers(Guid)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_variable_duration_trigger_parentDeviceID ON VariableDurationTriggers(ParentDeviceID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE INDEX IF NOT EXISTS idx_variable_duration_trigger_cameraID ON VariableDurationTriggers(CameraID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
        }

        private static void UpdateRecordingsTable_3_7_0_0(SQLiteConnection conn)
        {
            // Rebuilds Recordings by creating a new table, copying the rows, dropping the old
            // table, renaming the new one and recreating the indexes. Dropping the old table also
            // removes its indexes, which frees their names for the CREATE INDEX statements at the
            // end.
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE Recordings_NEW (
RecordingID integer PRIMARY KEY, 
FilePath nvarchar NOT NULL, 
Description nvarchar, 
DistanceContainer nvarchar, 
DistanceMarkerContainerXML nvarchar,
AmpRegionXML nvarchar, 
MapRegionXML nvarchar, 
AnnotationsXML nvarchar, 
RoiXML nvarchar, 
Guid varchar NOT NULL, 
ParentJobID integer REFERENCES Jobs(JobID), 
ParentMeasLocID integer REFERENCES MeasurementLocations(MeasLocID), 
TriggerDateTime integer, 
TriggerInfo nvarchar,
TriggerDataXML nvarchar, 
RecordingSource integer NOT NULL, 
AnalysisSettingsXML nvarchar, 
FilterInfoXML nvarchar,
Reference BIT DEFAULT 0 NOT NULL)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            // Columns are copied by name, so the old table's column order does not matter.
            // ParentMeasLocID is not in the list, so every copied row gets NULL there, and
            // Reference takes its default of 0.
            sqlite_cmd = new SQLiteCommand(@"INSERT INTO Recordings_NEW(RecordingID,FilePath,Description,DistanceContainer,DistanceMarkerContainerXML,AmpRegionXML,MapRegionXML,AnnotationsXML,RoiXML,Guid,ParentJobID,TriggerDateTime,TriggerInfo,TriggerDataXML,RecordingSource,AnalysisSettingsXML,FilterInfoXML) SELECT RecordingID,FilePath,Description,DistanceContainer,DistanceMarkerContainerXML,AmpRegionXML,MapRegionXML,AnnotationsXML,RoiXML,Guid,ParentJobID,TriggerDateTime,TriggerInfo,TriggerDataXML,RecordingSource,AnalysisSettingsXML,FilterInfoXML FROM Recordings", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand(@"DROP TABLE Recordings", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand(@"ALTER TABLE Recordings_NEW RENAME TO Recordings", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX idx_recordings_guid ON Recordings(Guid)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
            sqlite_cmd = new SQLiteCommand("CREATE INDEX idx_recordings_parentJobID ON Recordings(ParentJobID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
            sqlite_cmd = new SQLiteCommand("CREATE INDEX idx_recordings_parentMeasLocID ON Recordings(ParentMeasLocID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
        }

        private static void UpdateFilesTable_3_7_0_0(SQLiteConnection conn)
        {
            // Rebuilds Files with the same create, copy, drop, rename and re-index sequence as the
            // Recordings rebuild.
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE Files_NEW (
FileID integer PRIMARY KEY, 
FilePath nvarchar NOT NULL, 
Description nvarchar, 
Guid varchar NOT NULL, 
ParentJobID integer REFERENCES Jobs(JobID),
ParentMeasLocID integer REFERENCES MeasurementLocations(MeasLocID),
ThumbnailXML nvarchar)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            // ParentMeasLocID is not copied, so it is NULL in every migrated row.
            sqlite_cmd = new SQLiteCommand(@"INSERT INTO Files_NEW(FileID,FilePath,Description,Guid,ParentJobID,ThumbnailXML) SELECT FileID,FilePath,Description,Guid,ParentJobID,ThumbnailXML FROM Files", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand(@"DROP TABLE Files", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand(@"ALTER TABLE Files_NEW RENAME TO Files", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand("CREATE UNIQUE INDEX idx_files_guid ON Files(Guid)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
            sqlite_cmd = new SQLiteCommand("CREATE INDEX idx_files_parentJobID ON Files(ParentJobID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
            sqlite_cmd = new SQLiteCommand("CREATE INDEX idx_files_parentMeasLocID ON Files(ParentMeasLocID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
        }

        private static void UpdateMovieProjectsTable_3_7_0_0(SQLiteConnection conn)
        {
            // Rebuilds MovieProjects with the same sequence. Unlike AddMovieProjectsTable, none of
            // these statements catches its errors, so a failure propagates to UpdateDatabase.
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"CREATE TABLE MovieProjects_NEW (
MovieProjectID integer PRIMARY KEY, 
Name nvarchar, 
Description nvarchar, 
ProjectContentXML nvarchar, 
Guid varchar NOT NULL, 
ParentJobID integer REFERENCES Jobs(JobID),
ParentMeasLocID integer REFERENCES MeasurementLocations(MeasLocID))", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            // ParentMeasLocID is left out of the copy, so migrated rows get NULL there.
            sqlite_cmd = new SQLiteCommand(@"INSERT INTO MovieProjects_NEW(MovieProjectID,Name,Description,ProjectContentXML,Guid,ParentJobID) SELECT MovieProjectID,Name,Description,ProjectContentXML,Guid,ParentJobID FROM MovieProjects", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand(@"DROP TABLE MovieProjects", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand(@"ALTER TABLE MovieProjects_NEW RENAME TO MovieProjects", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();

            sqlite_cmd = new SQLiteCommand(@"CREATE UNIQUE INDEX idx_movieprojects_guid ON MovieProjects(Guid)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
            sqlite_cmd = new SQLiteCommand(@"CREATE INDEX idx_movieprojects_parentJobID ON MovieProjects(ParentJobID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
            sqlite_cmd = new SQLiteCommand(@"CREATE INDEX idx_movieprojects_parentMeasLocID ON MovieProjects(ParentMeasLocID)", conn);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
        }

        private static void UpdateTriggerTable_3_7_0_0(SQLiteConnection conn)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand(@"ALTER TABLE Triggers ADD COLUMN SpotRouteMeasLocID integer REFERENCES MeasurementLocations(MeasLocID)", conn);
            try
            {
                sqlite_cmd.ExecuteNonQuery();
            }
            catch (SQLiteException e)
            {
                e.ToString();
            }
            sqlite_cmd.Dispose();

            // DEFAULT 0 is what lets a NOT NULL column be added to a table that already has rows.
            sqlite_cmd = new SQLiteCommand(@"ALTER TABLE Triggers ADD COLUMN SpotRouteMode BIT DEFAULT 0 NOT NULL", conn);
            try
            {
                sqlite_cmd.ExecuteNonQuery();
            }
            catch (SQLiteException e)
            {
                e.ToString();
            }
            sqlite_cmd.Dispose();
        }
    }
        
}
