using ImageAccess;
using QUAVIREX.Common;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Runtime.InteropServices;


namespace Hierarchy
{
    /// <summary>
    /// This class holds information about an NDE recording, which is in .img or .dat format
    /// </summary>
    public class Recording : IItem, IFileItem
    {
        private string _path;
        private string _description;
        private int _id;
        private enItemType _type;
        private Guid _guid;
        private IItem _parent;
        private int _dbID;
        private DateTime _triggerTime;
        private string _triggerInfo;
        private string _triggerDataXML;
        private enRecordingSource _recordingSource;
        private FilterInfo _filterInfo;
        private bool _isReference;
        private RecordingChangedDelegate _rcd;
        private bool _fileExists;
        private bool _amplified;
        private enAcquisitionType _acqType;

        private RecordingDistanceContainer _distanceContainer;
        private string _distMarkerContXML;
        private string _segmentedObjectsXML;
        private string _ampRegionXML;
        private string _mapRegionXML;
        private string _mapRegionUncalXML;
        private string _annotationsXML;
        private string _roiXML;
        private string _analysisSettingsXML;

        // List of file extensions to check for when determining size on disk
        const string EXT_AMP = ".amp";
        const string EXT_MBF = ".mbf";
        const string EXT_MBM = ".mbm";
        const string EXT_MBV = ".mbv";
        const string EXT_BFM = ".bfm";
        const string EXT_BFP = ".bfp";
        const string EXT_CMM = ".cmm";
        const string EXT_MBR = ".mbr";
        const string EXT_SFL = ".sfl";
        const string EXT_SMM = ".smm";

        public const int MAX_DESC_LENGTH = 150;

        /// <summary>
        /// Creates a Recording object with the given path, description and rowID.
        /// This constructor is useful when a Recording object needs to be created
        /// from a row in the database.
        /// </summary>
        /// <param name="path">Physical media file path of the .img file</param>
        /// <param name="description">Description associated with the recording</param>
        /// <param name="id">RecordingID column contents from the database</param>
        public Recording(string path, string description, int id, Guid guid, IItem parent,
            RecordingDistanceContainer dc, string distMarkerContXML, string ampRegionXML, string mapRegionXML, string mapRegionUncalXML, string annotationsXML, string roiXML, string analysisSettingsXML,
            DateTime triggerTime, string triggerInfo, string triggerDataXML, enRecordingSource recordingSource, FilterInfo filterInfo, bool isReference = false,
            enItemType type = enItemType.Recording, string segmentedObjectsXML = null)
        {
            _path = path;
            _id = id;
            _guid = guid;
            _description = description;
            _type = type;
            if (parent != null)
            {
                // Without a parent the database id stays 0, and Update, Delete and Refresh then
                // use that database.
                _dbID = parent.DatabaseID;
            }
            _parent = parent;
            _distanceContainer = dc;
            _distMarkerContXML = distMarkerContXML;
            _segmentedObjectsXML = segmentedObjectsXML;
            _ampRegionXML = ampRegionXML;
            _mapRegionXML = mapRegionXML;
            _mapRegionUncalXML = mapRegionUncalXML;
            _annotationsXML = annotationsXML;
            _roiXML = roiXML;
            _analysisSettingsXML = analysisSettingsXML;
            _triggerTime = triggerTime;
            _triggerInfo = triggerInfo;
            _triggerDataXML = triggerDataXML;
            _recordingSource = recordingSource;
            _filterInfo = filterInfo;
            _isReference = isReference;

            // The acquisition type can only be read from an existing file; for a missing recording
            // it stays at the enum default.
            DoesFileExist();

            if (_fileExists)
            {
                _acqType = ImageFileAccess.GetRecordingType(_path);
            }

            // Same value assigned again.
            _isReference = isReference;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="rec">Recording object to copy</param>
        public Recording(Recording rec)
        {
            _path = rec._path;
            _id = rec._id;
            _guid = rec._guid;
            _description = rec._description;
            _type = rec._type;
            _dbID = rec._dbID;
            _triggerTime = rec._triggerTime;
            _recordingSource = rec._recordingSource;
            // File existence is checked again rather than copied, so the copy reflects the disk at
            // copy time.
            DoesFileExist();
            _acqType = rec._acqType;

            // Distances are copied one by one so changes to the copy do not reach the source's
            // container; the XML strings and filter info are shared.
            _distanceContainer = new RecordingDistanceContainer();
            if (rec.DistanceContainer != null)
            {
                foreach (RecordingDistance distance in rec.DistanceContainer.Distances)
                {
                    _distanceContainer.AddDistance(new RecordingDistance(distance));
                }
            }

            _distMarkerContXML = rec.DistanceMarkerContainerXML;
            _segmentedObjectsXML = rec.SegmentedObjectsXML;
            _ampRegionXML = rec.AmpRegionXML;
            _mapRegionXML = rec.MapRegionXML;
            _mapRegionUncalXML = rec.MapRegionUncalXML;
            _annotationsXML = rec.AnnotationsXML;
            _roiXML = rec.RoiXML;
            _triggerInfo = rec.TriggerInfo;
            _triggerDataXML = rec.TriggerDataXML;
            _analysisSettingsXML = rec.AnalysisSettingsXML;
            // The change handler and parent are not copied, so the copy raises no change events.
            _filterInfo = rec.FilterInformation;
            _isReference = rec._isReference;
        }

        /// <summary>
        /// Creates a Recording object with the given path, description, rowID and guid.
        /// This constructor is useful when a Recording object needs to be created
        /// from a row in the database.
        /// </summary>
        /// <param name="path">Physical media file path of the .img file</param>
        /// <param name="description">Description associated with the recording</param>
        /// <param name="rowID">RowID column contents from the database</param>
        /// <param name="recID">RecordingID column contents from the database</param>
        /// <param name="parent">Parent item of this object (i.e. Job or MeasurementLocation)</param>
        public Recording(string path, string desc, int rowID, Guid recID, IItem parent)
        {
            _path = path;
            _description = desc;
            _id = rowID;
            _guid = recID;
            _parent = parent;
            // This constructor always makes a modal sample, so StrTable sends its updates to the
            // ModalSamples table; the database id stays 0 because no parent id is taken.
            _type = enItemType.Modal_Sample;
        }

        /// <summary>
        /// Verifies that the .img file and its companion folder exist on disk
        /// </summary>
        /// <returns>Whether or not the img file and folder exist</returns>
        public bool DoesFileExist()
        {
            bool fileExists = File.Exists(_path);
            // The companion folder sits next to the .img file and shares its name without the
            // extension: "C:\data\run1.img" checks "C:\data\run1".
            string folderPath = Path.Combine(Path.GetDirectoryName(_path), Path.GetFileNameWithoutExtension(_path));
            bool folderExists = Directory.Exists(folderPath);
            // Only count the recording as existing if both .img file and folder exist
            _fileExists = fileExists && folderExists;

            return _fileExists;
        }

        /// <summary>
        /// Determines whether or not the recording has been amplified. It looks for the presence of the .amp file in the folder.
        /// </summary>
        /// <returns>Flag for whether recording has been amplified</returns>
        public bool IsAmplified()
        {
            // These acquisition types always count as amplified; the others depend on a .amp or
            // .amq file in the companion folder.
            if (_acqType == enAcquisitionType.ledeV2 ||
                _acqType == enAcquisitionType.pulser_receiver_v2 ||
                _acqType == enAcquisitionType.tofd)
            {
                // V2 systems automatically amplify the signal
                return true;
            }

            _amplified = IsFilenameAmplified(_path);

            return _amplified;
        }

        /// <summary>
        /// Determines if the file/path passed in is for an amplified recording
        /// </summary>
        /// <param name="path">Path fo the .img file</param>
        /// <returns>True if the recording is amplified, otherwise false</returns>
        public static bool IsFilenameAmplified(string path)
        {
            // First look for the amp extension
            bool ampPresent = File.Exists(Path.Combine(Path.GetDirectoryName(path),
                                    Path.GetFileNameWithoutExtension(path),
                                    Path.GetFileNameWithoutExtension(path) + EXT_AMP));
            // Then look for the amq extension
            bool ampPresent2 = File.Exists(Path.Combine(Path.GetDirectoryName(path),
                                   Path.GetFileNameWithoutExtension(path),
                                   Path.GetFileNameWithoutExtension(path) + ".amq"));

            return ampPresent || ampPresent2;
        }

        /// <summary>
        /// Guid for the  recording.
        /// </summary>
        public Guid Id
        {
            get { return _guid; }
            set { _guid = value; }
        }

        /// <summary>
        /// Contents of the RecordingID column from the database.
        /// </summary>
        internal int TableId
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Name of this object, which is the file name of the .img file.
        /// </summary>
        public string Name
        {
            // We are going to return the .img file name rather than the description
            get { return Path.GetFileName(_path); }
            set
            {
                // Use the same folder as the current path, but change the filename
                string folderPath = Path.GetDirectoryName(_path);
                // Only the file name changes; nothing is renamed on disk and nothing is written
                // until Update runs.
                if (!folderPath.EndsWith("\\"))
                {
                    _path = folderPath + "\\" + value;
                }
                else
                {
                    _path = folderPath + value;
                }
            }
        }

        /// <summary>
        /// Path of the .img file that exists in the database. It will
        /// be a full path.
        /// </summary>
        public string LinkPath
        {
            get { return _path; }
            set { _path = value; }
        }

        /// <summary>
        /// Description of the recording.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Flag for the type of object that this is (of type enItemType, not the extension of the .img file that is pointed to by _path)
        /// </summary>
        public enItemType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Gets flag for whether or not the .img file and its folder exist
        /// </summary>
        public bool FileExists
        {
            get { return _fileExists; }
        }

        /// <summary>
        /// Return image index for the object - used by winforms controls.
        /// </summary>
        /// <returns>Index of the icon in the HierarchyTreeviewControl to use for this object</returns>
        public int ImageIndex
        {
            get
            {
                // If the .img file is missing for the recording, return the missing bitmap
                DoesFileExist();

                if (_fileExists)
                {
                    // The reference icon comes before the acquisition-type icons, so a reference
                    // recording always shows 69.
                    if (_isReference)
                    {
                        // Active (Reference)
                        return 69;
                    }
                    else if (_acqType == enAcquisitionType.ledeV2 ||
                        _acqType == enAcquisitionType.pulser_receiver_v2 ||
                        _acqType == enAcquisitionType.tofd)
                    {
                        // V2 systems use the active recording icon
                        return 5;
                    }
                    else if (_acqType == enAcquisitionType.array)
                    {
                        // Active (Partial Array)
                        return 11;
                    }
                    else if (Type == enItemType.Recording)
                    {
                        return 5;
                    }
                    else
                    {
                        return 80;
                    }
                }
                // Shown when the .img file or its companion folder is missing.
                return 10;
            }
        }

        /// <summary>
        /// Trigger (acquisition) timestamp, in local system time.
        /// </summary>
        public DateTime TriggerDateTime
        {
            get { return _triggerTime; }
            set { _triggerTime = value; }
        }

        /// <summary>
        /// Summary trigger information about the recording.
        /// </summary>
        public string TriggerInfo
        {
            get { return _triggerInfo; }
            set { _triggerInfo = value; }
        }

        /// <summary>
        /// Trigger settings XML that contains flags on whether or not the data is changed/final.
        /// </summary>
        public string TriggerDataXML
        {
            get { return _triggerDataXML; }
            set { _triggerDataXML = value; }
        }

        /// <summary>
        /// The acq or import source of the current recording.
        /// </summary>
        public enRecordingSource RecordingSource
        {
            get { return _recordingSource; }
            set { _recordingSource = value; }
        }

        /// <summary>
        /// The filter information for the recording.
        /// </summary>
        public FilterInfo FilterInformation
        {
            get { return _filterInfo; }
            set { _filterInfo = value; }
        }

        /// <summary>
        /// The database that the object has come from.
        /// </summary>
        public int DatabaseID
        {
            get { return _dbID; }
        }

        /// <summary>
        /// An object's children, if any.
        /// </summary>
        public List<IItem> Children { get { return null; } set { } }

        /// <summary>
        /// An object's parent, if any.
        /// </summary>
        public IItem Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// A collection of distances associated with the recording
        /// </summary>
        public RecordingDistanceContainer DistanceContainer
        {
            get { return _distanceContainer; }
            set { _distanceContainer = value; }
        }

        /// <summary>
        /// XML that describes the distance markers associated with the recording
        /// </summary>
        public string DistanceMarkerContainerXML
        {
            get { return _distMarkerContXML; }
            set { _distMarkerContXML = value; }
        }

        /// <summary>
        /// XML that describes the segmented objects associated with the recording
        /// </summary>
        public string SegmentedObjectsXML
        {
            get { return _segmentedObjectsXML; }
            set { _segmentedObjectsXML = value; }
        }

        /// <summary>
        /// XML that describes the amplitude threshold regions associated with the recording
        /// </summary>
        public string AmpRegionXML
        {
            get { return _ampRegionXML; }
            set { _ampRegionXML = value; }
        }

        /// <summary>
        /// XML that describes the map uncalibrated threshold regions associated with the recording
        /// </summary>
        public string MapRegionUncalXML
        {
            get { return _mapRegionUncalXML; }
            set { _mapRegionUncalXML = value; }
        }

        /// <summary>
        /// XML that describes the map threshold regions associated with the recording
        /// </summary>
        public string MapRegionXML
        {
            get { return _mapRegionXML; }
            set { _mapRegionXML = value; }
        }

        /// <summary>
        /// XML that describes the annotations associated with the recording
        /// </summary>
        public string AnnotationsXML
        {
            get { return _annotationsXML; }
            set { _annotationsXML = value; }
        }

        /// <summary>
        /// XML that describes the ROIs associated with the recording
        /// </summary>
        public string RoiXML
        {
            get { return _roiXML; }
            set { _roiXML = value; }
        }


        /// <summary>
        /// XML that describes the analysis settings associated with the recording.
        /// </summary>
        public string AnalysisSettingsXML
        {
            get { return _analysisSettingsXML; }
            set { _analysisSettingsXML = value; }
        }

        /// <summary>
        /// Reference flag
        /// </summary>
        public bool IsReference
        {
            get { return _isReference; }
            set
            {
                _isReference = value;

                // Let the file system know of the change as well
                Update();
            }
        }
        /// <summary>
        /// Sets the IsReference flag for this recording and clears the flags of other recordings under the same measurement location.
        /// This is the preferred method over the public setter, which only changes this recording.
        /// </summary>
        public void SetAsReference()
        {
            // Only one recording for each parent measurement location should have the reference flag set at any one time.
            // If this recording has a measurement location, go through and clear any other references at this level.
            if (_parent is MeasurementLocation)
            {
                // Siblings include this recording, so it may be cleared and written once before
                // being set again below.
                List<IItem> siblings = (_parent as MeasurementLocation).GetChildren().FindAll(x => x.Type == enItemType.Recording);

                foreach (Recording rec in siblings)
                {
                    if (rec.IsReference)
                    {
                        // The setter already calls Update, so the next line writes the same row a
                        // second time.
                        rec.IsReference = false;
                        rec.Update();
                    }
                }
            }

            // Now set the IsReference for this recording
            _isReference = true;
            // Let the file system know of the change as well
            Update();
        }

        /// <summary>
        /// Clears the IsReference flag for this recording
        /// </summary>
        public void ClearReference()
        {
            _isReference = false;

            // Let the file system know of the change as well
            Update();
        }

        /// <summary>
        /// Reads all recordings from the database that belong to the given parent.
        /// </summary>
        /// <param name="parent">Object to search underneath, it can be one of: Job, MeasurementLocation</param>
        /// <returns>List of recordings contained in the given parent</returns>
        internal static List<Recording> GetRecordings(IItem parent)
        {
            List<Recording> returnList = new List<Recording>();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();
                    string strSQL = string.Empty;
                    if (parent is Job)
                    {
                        // The parent key is put straight into the SQL text; a parent that is
                        // neither Job nor MeasurementLocation leaves the query empty and returns
                        // an empty list.
                        strSQL = "SELECT * FROM Recordings WHERE ParentJobId = " + (parent as Job).TableId;
                    }
                    if (parent is MeasurementLocation)
                    {
                        strSQL = "SELECT * FROM Recordings WHERE ParentMeasLocId = " + (parent as MeasurementLocation).TableId;
                    }

                    if (strSQL != string.Empty)
                    {
                        using (SQLiteCommand command = new SQLiteCommand(strSQL, conn))
                        {
                            using (SQLiteDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    string path = reader["FilePath"].ToString();
                                    string desc = reader["Description"].ToString();
                                    // RecordingID, Guid and RecordingSource are read without a
                                    // guard, so a bad value in any of them throws and ends the
                                    // whole read.
                                    int recID = int.Parse(reader["RecordingID"].ToString());
                                    Guid guid = new Guid(reader["Guid"].ToString());

                                    string distCont = reader["DistanceContainer"].ToString();
                                    RecordingDistanceContainer dc = null;
                                    if (distCont != null && distCont != string.Empty)
                                    {
                                        dc = RecordingDistanceContainer.Deserialize(distCont);
                                    }

                                    // Each optional column is read in its own try so a column
                                    // missing from an older database only leaves that value empty.
                                    string distMarkerCont = string.Empty;
                                    try
                                    {
                                        // Don't read the distance marker container if it doesn't exist
                                        distMarkerCont = reader["DistanceMarkerContainerXML"].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    string segmentedObjectsListXML = string.Empty;
                                    try
                                    {
                                        // Don't read the segmented objects if it doesn't exist
                                        segmentedObjectsListXML = reader["SegmentedObjectsXML"].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    string ampRegProps = string.Empty;
                                    try
                                    {
                                        // Don't read the amp threshold regions if the column doesn't exist
                                        ampRegProps = reader["AmpRegionXML"].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    string mapRegProps = string.Empty;
                                    try
                                    {
                                        // Don't read the map threshold regions if the column doesn't exist
                                        mapRegProps = reader["MapRegionXML"].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    string mapRegUncalProps = string.Empty;
                                    try
                                    {
                                        // Don't read the map uncal threshold regions if the column doesn't exist
                                        mapRegUncalProps = reader["MapRegionUncalXML"].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    string annotationsProps = string.Empty;
                                    try
                                    {
                                        // Don't read the annotations if the column doesn't exist
                                        annotationsProps = reader["AnnotationsXML"].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    string roiProps = string.Empty;
                                    try
                                    {
                                        // Don't read the ROIs if the column doesn't exist
                                        roiProps = reader["RoiXML"].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    string settingsXML = string.Empty;

                                    try
                                    {
                                        // Don't read the settings if the column doesn't exist
                                        settingsXML = reader["AnalysisSettingsXML"].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    // Trigger time is stored as DateTime ticks; a missing or
                                    // unparsable value leaves new DateTime(), which
                                    // GetDurationUntilTrigger treats as unset.
                                    DateTime triggerTime = new DateTime();
                                    try
                                    {
                                        // Don't read the trigger time if the column doesn't exist
                                        long ticks = Convert.ToInt64(reader["TriggerDateTime"].ToString());
                                        triggerTime = new DateTime(ticks);
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    string triggerInfo = string.Empty;
                                    try
                                    {
                                        // Don't read the trigger info if the column doesn't exist
                                        triggerInfo = reader["TriggerInfo"].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    string triggerData = string.Empty;
                                    try
                                    {
                                        // Don't read the trigger data if the column doesn't exist
                                        triggerData = reader["TriggerDataXML"].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    enRecordingSource recordingSource = (enRecordingSource)int.Parse(reader["RecordingSource"].ToString());

                                    FilterInfo filt = null;
                                    try
                                    {
                                        // Don't read the filter info if the column doesn't exist
                                        string filtXml = reader["FilterInfoXML"].ToString();
                                        if (!string.IsNullOrEmpty(filtXml))
                                        {
                                            filt = FilterInfo.Deserialize(filtXml);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    var flag = false;
                                    // Some old files may not have the flag, so guard against it
                                    try
                                    {
                                        // The cast needs the column to come back as a bool; any
                                        // other value type leaves the flag false.
                                        flag = (bool)reader["Reference"];
                                    }
                                    catch (Exception e) { }

                                    Recording rec = new Recording(path, desc, recID, guid, parent, dc, distMarkerCont, ampRegProps,
                                        mapRegProps, mapRegUncalProps, annotationsProps, roiProps, settingsXML, triggerTime, triggerInfo, triggerData, 
                                        recordingSource, filt, flag, enItemType.Recording, segmentedObjectsListXML);
                                    returnList.Add(rec);
                                }
                            }
                        }
                    }

                    conn.Close();
                }
            }
            catch (SQLiteException ex)
            {
                // Errors are dropped, so a failure part way through returns only the recordings
                // read up to that point.
                ex.ToString();
            }
            catch (Exception e)
            {
                e.ToString();
            }

            return returnList;
        }

        /// <summary>
        /// Reads all recordings from the database
        /// </summary>
        /// <param name="dbID">Database to read the recordings from</param>
        /// <returns>List of recordings in the database</returns>
        public static List<Recording> GetAllRecordings(int dbID)
        {
            List<Recording> returnList = new List<Recording>();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbID), true))
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM Recordings", conn))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                string path = reader["FilePath"].ToString();
                                string desc = reader["Description"].ToString();
                                int recID = int.Parse(reader["RecordingID"].ToString());
                                Guid guid = new Guid(reader["Guid"].ToString());

                                string distCont = reader["DistanceContainer"].ToString();
                                RecordingDistanceContainer dc = null;
                                if (distCont != null && distCont != string.Empty)
                                {
                                    dc = RecordingDistanceContainer.Deserialize(distCont);
                                }

                                string distMarkerCont = string.Empty;
                                try
                                {
                                    // Don't read the distance marker container if it doesn't exist
                                    distMarkerCont = reader["DistanceMarkerContainerXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                string segmentedObjectsListXML = string.Empty;
                                try
                                {
                                    // Don't read the segmented objects if it doesn't exist
                                    segmentedObjectsListXML = reader["SegmentedObjectsXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                string ampRegProps = string.Empty;
                                try
                                {
                                    // Don't read the amp threshold regions if the column doesn't exist
                                    ampRegProps = reader["AmpRegionXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                string mapRegProps = string.Empty;
                                try
                                {
                                    // Don't read the map threshold regions if the column doesn't exist
                                    mapRegProps = reader["MapRegionXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                string mapRegUncalProps = string.Empty;
                                try
                                {
                                    // Don't read the map uncal threshold regions if the column doesn't exist
                                    mapRegUncalProps = reader["MapRegionUncalXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                string annotationsProps = string.Empty;
                                try
                                {
                                    // Don't read the annotations if the column doesn't exist
                                    annotationsProps = reader["AnnotationsXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                string roiProps = string.Empty;
                                try
                                {
                                    // Don't read the ROIs if the column doesn't exist
                                    roiProps = reader["RoiXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                string settingsXML = string.Empty;

                                try
                                {
                                    // Don't read the settings if the column doesn't exist
                                    settingsXML = reader["AnalysisSettingsXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                DateTime triggerTime = new DateTime();
                                try
                                {
                                    // Don't read the trigger time if the column doesn't exist
                                    long ticks = Convert.ToInt64(reader["TriggerDateTime"].ToString());
                                    triggerTime = new DateTime(ticks);
                                }
                                catch (Exception)
                                {
                                }

                                string triggerInfo = string.Empty;
                                try
                                {
                                    // Don't read the trigger info if the column doesn't exist
                                    triggerInfo = reader["TriggerInfo"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                string triggerData = string.Empty;
                                try
                                {
                                    // Don't read the trigger data if the column doesn't exist
                                    triggerData = reader["TriggerDataXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                enRecordingSource recordingSource = (enRecordingSource)int.Parse(reader["RecordingSource"].ToString());

                                FilterInfo filt = null;
                                try
                                {
                                    // Don't read the filter info if the column doesn't exist
                                    string filtXml = reader["FilterInfoXML"].ToString();
                                    if (!string.IsNullOrEmpty(filtXml))
                                    {
                                        filt = FilterInfo.Deserialize(filtXml);
                                    }
                                }
                                catch (Exception)
                                {
                                }

                                var flag = false;
                                // Some old files may not have the flag, so guard against it
                                try
                                {
                                    flag = (bool)reader["Reference"];
                                }
                                catch (Exception e) { }

                                // These recordings have no parent, so their DatabaseID is set
                                // from the dbID they were read from.
                                Recording rec = new Recording(path, desc, recID, guid, null, dc, distMarkerCont, ampRegProps,
                                    mapRegProps, mapRegUncalProps, annotationsProps, roiProps, settingsXML, triggerTime, triggerInfo, triggerData,
                                    recordingSource, filt, flag, enItemType.Recording, segmentedObjectsListXML);
                                rec._dbID = dbID;

                                returnList.Add(rec);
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
            catch (Exception e)
            {
                e.ToString();
            }

            return returnList;
        }

        /// <summary>
        /// Delete a recording from the database and delete the recording file from disk. First there will be an attempt to close and
        /// dispose of the recording.
        /// </summary>
        /// <param name="removeType">enum value where LinksAndFiles will attempt to delete the recording file from disk, removing both
        /// the link and the file content</param>
        public void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
        {
            bool continueWithDelete = false;

            // Delete the .img file from disk if the file type was LinksAndFiles
            if (removeType == enRemoveType.LinksAndFiles)
            {
                bool inUse = false;

                // Check if file exists - if it doesn't then we don't need to do anything
                if (File.Exists(_path))
                {
                    // Check if the file is in use
                    if (ImageFileAccess.IsRecordingInUse(_path))
                    {
                        if (dcd != null)
                        {
                            // The delegate decides whether to go on; returning false leaves the
                            // file, the folder and the database row all untouched.
                            continueWithDelete = dcd(this, false);

                            // If the caller passed in a delegate, check if they indicated it's ok to delete the file
                            if (!continueWithDelete)
                            {
                                return;
                            }
                        }

                        // If we got here, the user indicates it's ok to delete the image file
                        inUse = true;
                    }
                    else
                    {
                        // Delete img file
                        try
                        {
                            File.Delete(_path);
                        }
                        catch (Exception e)
                        {
                            e.ToString();

                            if (dcd != null)
                            {
                                // Let user know there was a problem
                                continueWithDelete = dcd(this, false);

                                if (!continueWithDelete)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }

                // When the .img file is in use and the caller agreed to go on, the file and its
                // folder stay on disk but the database row below is still deleted.
                if (!inUse)
                {
                    // Delete companion folder
                    string folderPath = _path.Substring(0, _path.Length - 4);

                    if (Directory.Exists(folderPath))
                    {
                        try
                        {
                            Directory.Delete(folderPath, true);
                        }
                        catch (Exception e)
                        {
                            e.ToString();

                            if (dcd != null)
                            {
                                // If the caller already confirmed once for this recording, a
                                // folder delete failure does not prompt again and the row is still
                                // removed.
                                if (!continueWithDelete)
                                {
                                    // Let user know there was a problem
                                    continueWithDelete = dcd(this, false);
                                }

                                if (!continueWithDelete)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
            }

            // The row is deleted for every remove type, and also when file deletion failed with no
            // delegate given, because without a delegate nothing can stop it.
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.CommandText = "DELETE FROM Recordings WHERE RecordingId = @Id";
                    // Prepare runs before the parameter is added; the value is still bound when
                    // ExecuteNonQuery runs.
                    command.Prepare();
                    command.Parameters.AddWithValue("@Id", _id);

                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                    }
                }
                conn.Close();
            }
        }

        // Decides which table to write to based on type.
        private String StrTable
        {
            get
            {
                // Modal samples live in a separate table; Update and Refresh pick the table from
                // Type, while every other query here reads Recordings only.
                return (Type == enItemType.Modal_Sample) ? "ModalSamples" : "Recordings";
            }
        }

        /// <summary>
        /// Updates the attributes of the recording inside the database.
        /// </summary>
        public void Update()
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                string strDistances = string.Empty;
                if (_distanceContainer != null)
                {
                    strDistances = _distanceContainer.Serialize();
                }

                string strFilterInfo = string.Empty;
                if (_filterInfo != null)
                {
                    strFilterInfo = _filterInfo.Serialize();
                }

                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    // Every column is written on each call, so a field left null or empty in
                    // memory overwrites what is stored.
                    command.CommandText = "UPDATE " + StrTable + " SET " +
                            "FilePath = @Path, " +
                            "Description = @Desc, " +
                            "DistanceContainer = @Distances, " +
                            "DistanceMarkerContainerXML = @DistContMarker, " +
                            "SegmentedObjectsXML = @SegmentedObjects, " +
                            "AmpRegionXML = @AmpRegions, " +
                            "MapRegionXML = @MapRegions, " +
                            "MapRegionUncalXML = @MapRegionsUncal, " +
                            "AnnotationsXML = @Annotations, " +
                            "RoiXML = @ROIs, " +
                            "AnalysisSettingsXML = @AnalysisSettings, " +
                            "TriggerDateTime = @Time, " +
                            "TriggerInfo = @Info, " +
                            "TriggerDataXML = @TriggerData, " +
                            "RecordingSource = @Source, " +
                            "FilterInfoXML = @FilterInfo, " +
                            "Reference = @Ref " +
                            "WHERE RecordingId = @Id";
                    command.Prepare();
                    command.Parameters.AddWithValue("@Path", _path);
                    command.Parameters.AddWithValue("@Desc", _description);
                    command.Parameters.AddWithValue("@Distances", strDistances);
                    command.Parameters.AddWithValue("@DistContMarker", _distMarkerContXML);
                    command.Parameters.AddWithValue("@SegmentedObjects", _segmentedObjectsXML);
                    command.Parameters.AddWithValue("@AmpRegions", _ampRegionXML);
                    command.Parameters.AddWithValue("@MapRegions", _mapRegionXML);
                    command.Parameters.AddWithValue("@MapRegionsUncal", _mapRegionUncalXML);
                    command.Parameters.AddWithValue("@Annotations", _annotationsXML);
                    command.Parameters.AddWithValue("@ROIs", _roiXML);
                    command.Parameters.AddWithValue("@AnalysisSettings", _analysisSettingsXML);
                    command.Parameters.AddWithValue("@Id", _id);
                    // Trigger time is stored as ticks, matching how the readers rebuild it with
                    // new DateTime(ticks).
                    command.Parameters.AddWithValue("@Time", _triggerTime.Ticks);
                    command.Parameters.AddWithValue("@Info", _triggerInfo);
                    command.Parameters.AddWithValue("@TriggerData", _triggerDataXML);
                    command.Parameters.AddWithValue("@Source", (int)_recordingSource);
                    command.Parameters.AddWithValue("@FilterInfo", strFilterInfo);
                    command.Parameters.AddWithValue("@Ref", _isReference);

                    try
                    {
                        // A failed write is swallowed and the change handler below still runs.
                        command.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                    }
                    catch (Exception e)
                    {
                        e.ToString();
                    }
                }
                conn.Close();
            }

            // Call handler when we are done
            if (_rcd != null)
            {
                _rcd(this);
            }
        }

        /// <summary>
        /// Refreshes this objects values from the database.
        /// </summary>
        public void Refresh()
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM " + StrTable + " WHERE RecordingID = " + _id, conn))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            // Read is called once; HasRows then tells whether the RecordingID
                            // matched a row, and nothing changes when it did not.
                            reader.Read();
                            // The catch below only handles SQLiteException; any other exception
                            // from this block goes to the caller.
                            if (reader.HasRows)
                            {
                                _path = reader["FilePath"].ToString();
                                _description = reader["Description"].ToString();

                                _distMarkerContXML = string.Empty;
                                try
                                {
                                    _distMarkerContXML = reader["DistanceMarkerContainerXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                _segmentedObjectsXML = string.Empty;
                                try
                                {
                                    _segmentedObjectsXML = reader["SegmentedObjectsXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                _ampRegionXML = string.Empty;
                                try
                                {
                                    _ampRegionXML = reader["AmpRegionXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                _mapRegionXML = string.Empty;
                                try
                                {
                                    _mapRegionXML = reader["MapRegionXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                _mapRegionUncalXML = string.Empty;
                                try
                                {
                                    _mapRegionUncalXML = reader["MapRegionUncalXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                _annotationsXML = string.Empty;
                                try
                                {
                                    _annotationsXML = reader["AnnotationsXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                // RoiXML and AnalysisSettingsXML are read without a guard, so a
                                // database lacking those columns makes the whole refresh fail from
                                // this point.
                                _roiXML = reader["RoiXML"].ToString();

                                _analysisSettingsXML = reader["AnalysisSettingsXML"].ToString();

                                string distCont = reader["DistanceContainer"].ToString();
                                // An empty DistanceContainer column keeps the current container
                                // instead of clearing it.
                                if (distCont != null && distCont != string.Empty)
                                {
                                    _distanceContainer = RecordingDistanceContainer.Deserialize(distCont);
                                }

                                _triggerTime = new DateTime();
                                try
                                {
                                    // Don't read the trigger time if it doesn't exist
                                    long ticks = Convert.ToInt64(reader["TriggerDateTime"].ToString());
                                    _triggerTime = new DateTime(ticks);
                                }
                                catch (Exception)
                                {
                                }

                                _triggerInfo = string.Empty;
                                try
                                {
                                    // Don't read the trigger info if the column doesn't exist
                                    _triggerInfo = reader["TriggerInfo"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                _triggerDataXML = string.Empty;
                                try
                                {
                                    // Don't read the trigger data if the column doesn't exist
                                    _triggerDataXML = reader["TriggerDataXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                _recordingSource = (enRecordingSource)int.Parse(reader["RecordingSource"].ToString());

                                try
                                {
                                    // Don't read the filter info if the column doesn't exist
                                    string filtXml = reader["FilterInfoXML"].ToString();
                                    // An empty FilterInfoXML column keeps the current filter info
                                    // instead of clearing it.
                                    if (!string.IsNullOrEmpty(filtXml))
                                    {
                                        _filterInfo = FilterInfo.Deserialize(filtXml);
                                    }
                                }
                                catch (Exception)
                                {
                                }

                                // The flag is reset first so a database without the Reference
                                // column reads as not a reference.
                                _isReference = false;
                                // Some old files may not have the flag, so guard against it
                                try
                                {
                                    _isReference = (bool)reader["Reference"];
                                }
                                catch (Exception e) { }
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

            // After the DB is updated determine whether or not the recording file exists, and whether or not it is amplified, because both of
            // these properties require the path to be set
            DoesFileExist();
            IsAmplified();
        }

        /// <summary>
        /// Finds the recording object in the database with the given path.
        /// </summary>
        /// <param name="path">Path of the .img file</param>
        /// <returns>Recording found that contains 'path'</returns>
        public static Recording FindRecordingFromPath(string path)
        {
            // Make case insensitive comparison since there are a lot of Windows file paths from users with differing cases
            Recording rec = FindRecording("SELECT * FROM Recordings WHERE LOWER(FilePath) = LOWER(@Path)",
                HierarchyAccess.DEFAULT_DB_KEY, path);

            if (rec == null)
            {
                // A path not in the database still gives a Recording, with id -1, an empty Guid
                // and no parent, so callers get no null back.
                rec = new Recording(path, string.Empty, -1, Guid.Empty, null, null, string.Empty, string.Empty, string.Empty,
                    string.Empty, string.Empty, string.Empty, string.Empty, new DateTime(), string.Empty, string.Empty, enRecordingSource.Unknown, null);
            }

            return rec;
        }

        /// <summary>
        /// Finds the recording object in the database with the given recording id.
        /// </summary>
        /// <param name="recordingId">Guid of the recording</param>
        /// <param name="company">Object whose database is searched</param>
        /// <returns>Recording found with 'recordingId', or null</returns>
        public static Recording FindRecordingFromId(Guid recordingId, IItem company)
        {
            if (company == null)
            {
                return null;
            }

            return FindRecording("SELECT * FROM Recordings WHERE Guid = '" + recordingId.ToString() + "'", company.DatabaseID);
        }

        /// <summary>
        /// Finds the recording object in the database given the query and path.
        /// </summary>
        /// <param name="sql">SQL query to find the recording</param>
        /// <param name="dbID">Kind of database to use for making the query</param>
        /// <param name="path">Path (optional param) of the recording, which can be passed by name in the SQL statement as @Path</param>
        /// <returns>Recording found that contains 'sql' query (and optional 'path')</returns>
        private static Recording FindRecording(string sql, int dbID, string path = null)
        {
            Recording rec = null;
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbID), true))
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand(sql, conn))
                    {
                        if (path != null)
                        {
                            // Only queries that carry a path use the @Path parameter; the Guid
                            // query has its value built into the SQL text.
                            command.Prepare();
                            command.Parameters.AddWithValue("@Path", path);
                        }
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            reader.Read();
                            if (reader.HasRows)
                            {
                                string rowPath = reader["FilePath"].ToString();
                                string desc = reader["Description"].ToString();
                                int id = int.Parse(reader["RecordingID"].ToString());
                                Guid guid = new Guid(reader["Guid"].ToString());

                                string parentJobId = reader["ParentJobID"].ToString();
                                string parentMeasLocId = reader["ParentMeasLocID"].ToString();

                                // We can determine whether this recording belongs to a job or measurement location based on whether or not
                                // the parent job id field exists
                                bool hasJobParent = parentJobId.Length > 0 ? true : false;

                                string distCont = reader["DistanceContainer"].ToString();
                                RecordingDistanceContainer dc = null;
                                if (distCont != null && distCont != string.Empty)
                                {
                                    dc = RecordingDistanceContainer.Deserialize(distCont);
                                }

                                string distMarkerCont = string.Empty;
                                try
                                {
                                    // Don't read the distance marker container if it doesn't exist
                                    distMarkerCont = reader["DistanceMarkerContainerXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                string segmentedObjectsListXML = string.Empty;
                                try
                                {
                                    // Don't read the segmented objects if the column doesn't exist
                                    segmentedObjectsListXML = reader["SegmentedObjectsXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                string ampRegProps = string.Empty;
                                try
                                {
                                    // Don't read the amp threshold regions if the column doesn't exist
                                    ampRegProps = reader["AmpRegionXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                string mapRegProps = string.Empty;
                                try
                                {
                                    // Don't read the map threshold regions if the column doesn't exist
                                    mapRegProps = reader["MapRegionXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                string mapRegUncalProps = string.Empty;
                                try
                                {
                                    // Don't read the map uncal threshold regions if the column doesn't exist
                                    mapRegUncalProps = reader["MapRegionUncalXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                string annotationsProps = string.Empty;
                                try
                                {
                                    // Don't read the annotations if the column doesn't exist
                                    annotationsProps = reader["AnnotationsXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                string roiProps = reader["RoiXML"].ToString();

                                string settingsXML = reader["AnalysisSettingsXML"].ToString();

                                DateTime triggerTime = new DateTime();
                                try
                                {
                                    // Don't read the trigger time if the column doesn't exist
                                    long ticks = Convert.ToInt64(reader["TriggerDateTime"].ToString());
                                    triggerTime = new DateTime(ticks);
                                }
                                catch (Exception)
                                {
                                }

                                string triggerInfo = string.Empty;
                                try
                                {
                                    // Don't read the trigger info if the column doesn't exist
                                    triggerInfo = reader["TriggerInfo"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                string triggerData = string.Empty;
                                try
                                {
                                    // Don't read the trigger data if the column doesn't exist
                                    triggerData = reader["TriggerDataXML"].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                enRecordingSource recordingSource = (enRecordingSource)int.Parse(reader["RecordingSource"].ToString());

                                FilterInfo filt = null;
                                try
                                {
                                    // Don't read the filter info if the column doesn't exist
                                    string filtXml = reader["FilterInfoXML"].ToString();
                                    if (!string.IsNullOrEmpty(filtXml))
                                    {
                                        filt = FilterInfo.Deserialize(filtXml);
                                    }
                                }
                                catch (Exception)
                                {
                                }

                                var flag = false;
                                // Some old files may not have the flag, so guard against it
                                try
                                {
                                    flag = (bool)reader["Reference"];
                                }
                                catch (Exception e) { }

                                string parentSql = string.Empty;
                                string parentIdValue;
                                if (hasJobParent)
                                {
                                    parentSql = "SELECT * FROM Jobs WHERE JobID = @ParentId";
                                    parentIdValue = parentJobId;
                                }
                                else
                                {
                                    parentSql = "SELECT * FROM MeasurementLocations WHERE MeasLocID = @ParentId";
                                    parentIdValue = parentMeasLocId;
                                }

                                IItem parent = null;

                                if (parentSql != string.Empty)
                                {
                                    using (SQLiteCommand parentCommand = new SQLiteCommand(parentSql, conn))
                                    {
                                        parentCommand.Parameters.AddWithValue("@ParentId", parentIdValue);
                                        using (SQLiteDataReader parentReader = parentCommand.ExecuteReader())
                                        {
                                            parentReader.Read();
                                            if (parentReader.HasRows)
                                            {
                                                string jobNum, comment;
                                                int measLocNum, parentJobID;
                                                Guid parentGuid;

                                                if (hasJobParent)
                                                {
                                                    DateTime reportTime, sourceTime;
                                                    Job.ReadJobProperties(parentReader, out jobNum, out comment, out measLocNum, out reportTime, out sourceTime, out parentGuid, out parentJobID);
                                                    // The parent row is read only to get its Guid; the
                                                    // parent object itself is then loaded by Guid
                                                    // through FindFromId.
                                                    parent = Job.FindFromId(parentGuid, dbID);
                                                }
                                                else
                                                {
                                                    int measChannel;
                                                    MeasurementLocation.ReadMeasLocProperties(parentReader, out jobNum, out comment, out measLocNum, out parentGuid, out measChannel, out parentJobID);
                                                    parent = MeasurementLocation.FindFromId(parentGuid, dbID);
                                                }
                                            }
                                        }
                                    }
                                }

                                rec = new Recording(rowPath, desc, id, guid, parent, dc, distMarkerCont, ampRegProps, mapRegProps, mapRegUncalProps,
                                    annotationsProps, roiProps, settingsXML, triggerTime, triggerInfo, triggerData, recordingSource, filt, flag,
                                    enItemType.Recording, segmentedObjectsListXML);

                                // The constructor already stores filt; this assignment sets the
                                // same value again.
                                rec.FilterInformation = filt;
                            }
                            else
                            {
                                // This recording does not exist in Recordings table. See if it's a modal sample.
                                rec = ModalProject.IsModalSample(path, dbID);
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

            return rec;
        }

        /// <summary>
        /// Gets a list of filenames in the database.
        /// </summary>
        /// <returns>File paths of all recordings in the database</returns>
        public static List<string> GetRecordingList(int dbID)
        {
            List<string> recordingList = new List<string>();

            string sql = "SELECT * FROM Recordings";

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbID), true))
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand(sql, conn))
                    {

                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                string rowPath = reader["FilePath"].ToString();

                                recordingList.Add(rowPath);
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

            return recordingList;
        }

        /// <summary>
        /// This method is overridden from the IItem interface
        /// and provides instructions on how to move and copy recordings
        /// </summary>
        /// <param name="destination">Job or MeasurementLocation where the recording is being copied/moved to</param>
        /// <param name="type">Description of whether to perform a cut or copy operation</param>
        /// <returns>IItem which is representative of the item that was copied to the new destination</returns>
        public IItem Paste(IItem destination, enCutCopyType type)
        {
            switch (type)
            {
                case enCutCopyType.cut:
                    {
                        // Reassign "parent" portion of database record from existing parent to new parent
                        Move(destination);
                        return this;
                    }
            }
            // Only a cut (move) is supported
            return null;
        }

        /// <summary>
        /// Moves the item
        /// </summary>
        /// <param name="destination">Job or MeasurementLocation where the recording is being moved to</param>
        internal void Move(IItem destination)
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                string parentSql = string.Empty;
                string jobIDStr = string.Empty;
                string recordingParent = string.Empty;
                string recordingComplimentaryParentID = string.Empty;

                if (destination is Job)
                {
                    // The destination Guid is put straight into the SQL text; the Jobs or
                    // MeasurementLocations row is found by Guid and its integer key becomes the
                    // new parent id.
                    parentSql = "SELECT * FROM Jobs WHERE Guid = '" + destination.Id + "'";
                    jobIDStr = "JobID";
                    recordingParent = "ParentJobID";
                    recordingComplimentaryParentID = "ParentMeasLocId";
                }
                else
                {
                    parentSql = "SELECT * FROM MeasurementLocations WHERE Guid = '" + destination.Id + "'";
                    jobIDStr = "MeasLocID";
                    recordingParent = "ParentMeasLocId";
                    recordingComplimentaryParentID = "ParentJobID";
                }

                using (SQLiteCommand parentCommand = new SQLiteCommand(parentSql, conn))
                {
                    using (SQLiteDataReader parentReader = parentCommand.ExecuteReader())
                    {
                        parentReader.Read();
                        if (parentReader.HasRows)
                        {
                            int parentID = int.Parse(parentReader[jobIDStr].ToString());

                            using (SQLiteCommand command = new SQLiteCommand(conn))
                            {
                                using (SQLiteCommand innerCommand = new SQLiteCommand(conn))
                                {
                                    // A parent key found below zero leaves both commands with no
                                    // text, so neither update changes the row.
                                    if (parentID >= 0)
                                    {
                                        // Moving always clears the reference flag, because at most
                                        // one recording under a measurement location should be the
                                        // reference.
                                        command.CommandText = "UPDATE Recordings SET " + recordingParent + " = @ParentID, Reference = @Ref" +
                                            " WHERE RecordingId = @Id";
                                        command.Prepare();
                                        command.Parameters.AddWithValue("@ParentID", parentID);
                                        command.Parameters.AddWithValue("@Ref", false);
                                        command.Parameters.AddWithValue("@Id", _id);

                                        // The other parent column is set to NULL so the recording
                                        // belongs to exactly one parent, a job or a measurement
                                        // location.
                                        innerCommand.CommandText = "UPDATE Recordings SET " + recordingComplimentaryParentID + " = @ParentID" +
                                            " WHERE RecordingId = @Id";
                                        innerCommand.Prepare();
                                        innerCommand.Parameters.AddWithValue("@ParentID", DBNull.Value);
                                        innerCommand.Parameters.AddWithValue("@Id", _id);
                                    }

                                    try
                                    {
                                        // The two updates run one after the other with no
                                        // transaction, so a failure in the second can leave both
                                        // parent columns set.
                                        command.ExecuteNonQuery();
                                        innerCommand.ExecuteNonQuery();
                                    }
                                    catch (SQLiteException ex)
                                    {
                                        ex.ToString();
                                    }
                                }

                            }
                        }
                    }
                }
                // The in-memory parent changes even when the destination was not found or the
                // update failed, so it can differ from the database.
                _parent = destination;
                conn.Close();
            }
        }

        /// <summary>
        /// Gets a list of the object's children.
        /// </summary>
        /// <returns>Always null, since a recording has no children</returns>
        public List<IItem> GetChildren()
        {
            return null;
        }

        /// <summary>
        /// Finds the parent id (i.e. MeasurementLocation, Job) of the recording with the given recording id
        /// </summary>
        /// <param name="recordingId">Recording Guid to search for</param>
        /// <param name="company">Company object to search underneath</param>
        /// <returns>Guid of the parent, or Guid.Empty if not found</returns>
        public static Guid FindParentId(Guid recordingId, IItem company)
        {
            Guid parentId = Guid.Empty;
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(company.DatabaseID), true))
                {
                    conn.Open();
                    // The query uses IS, which matches like = here since the Guid is never NULL.
                    using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM Recordings WHERE Guid IS '" + recordingId.ToString() +
                        "'", conn))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            reader.Read();
                            if (reader.HasRows)
                            {
                                int? parentId1 = null;
                                string strSQL = string.Empty;
                                // When both parent columns are filled, the measurement location
                                // check runs second and wins.
                                if (reader["ParentJobID"].ToString() != string.Empty)
                                {
                                    parentId1 = int.Parse(reader["ParentJobID"].ToString());
                                    strSQL = "SELECT * FROM Jobs WHERE JobID = " + parentId1;
                                }
                                if (reader["ParentMeasLocID"].ToString() != string.Empty)
                                {
                                    parentId1 = int.Parse(reader["ParentMeasLocID"].ToString());
                                    strSQL = "SELECT * FROM MeasurementLocations WHERE MeasLocID = " + parentId1;
                                }

                                if (strSQL != string.Empty)
                                {
                                    using (SQLiteCommand parentCommand = new SQLiteCommand(strSQL, conn))
                                    {
                                        using (SQLiteDataReader parentReader = parentCommand.ExecuteReader())
                                        {
                                            parentReader.Read();
                                            if (parentReader.HasRows)
                                            {
                                                parentId = new Guid(parentReader["Guid"].ToString());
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
        /// Returns the filter info or pass value of the current recording. Looks through the image access properties if information not explicitly stored. Null if unknown.
        /// </summary>
        public FilterInfo GetFilterInfo()
        {
            if (_filterInfo != null)
            {
                return _filterInfo;
            }

            if (_fileExists)
            {
                ImageFileAccess imgAccess = new ImageFileAccess();
                RecordingProperties recProps;
                // The file is opened only to read its properties and is closed before they are
                // used.
                imgAccess.OpenImageFile(_path, out recProps);
                imgAccess.CloseImageFile();

                if (recProps != null)
                {
                    // The result is not stored in _filterInfo, so each call without stored filter
                    // info opens the file again.
                    return new FilterInfo { ListFilters = recProps.AppliedFilters };
                }
            }

            return null;
        }

        /// <summary>
        /// Delegate that gets executed when the recordings's attributes are modified.
        /// </summary>
        public RecordingChangedDelegate RecordingChangedHandler
        {
            get { return _rcd; }
            set { _rcd = value; }
        }   

        

        /// <summary>
        /// Gets the overall recording/ modal sample size on disk
        /// </summary>
        public long GetTotalRecordingSize()
        {
            long size = 0;
            FileInfo fileInfo = new FileInfo(_path);

            // Get img file
            if (fileInfo.Exists)
            {
                // The .img file size is added first, then each file in the companion folder.
                size += fileInfo.Length;
            }

            // Calculate the size of the files in the folder
            string folderPath = _path.Substring(0, _path.Length - 4);

            if (Directory.Exists(folderPath))
            {
                // Only top-level files in the companion folder are counted; files in subfolders
                // are not added to the size.
                string[] recordingFiles = Directory.GetFiles(folderPath);

                foreach (string filePath in recordingFiles)
                {
                    fileInfo = new FileInfo(filePath);

                    if (fileInfo.Exists)
                    {
                        size += fileInfo.Length;
                    }
                }
            }
            return size;
        }

        /// <summary>
        /// Determines whether or not the assets under this object should be displayed in the hierarchy - always returns true
        /// </summary>
        public bool VisibleInHierarchy { get { return true; } set { } }

        /// <summary>
        /// Verifies the order of the child objects.
        /// </summary>
        public void VerifyChildOrder()
        {
            // This object doesn't have any child objects. No implementation is required.
        }


        public enAcquisitionType AcqType
        {
            get
            {
                return _acqType;
            }
        }

        public long SizeOnDisk
        {
            get
            {
                // -1 means the .img file or its companion folder was missing at the last existence
                // check, not an empty recording.
                if (_fileExists)
                {
                    return GetTotalRecordingSize();
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Compacts a recording by deleting the .amp file, etc
        /// </summary>
        public void Compact()
        {
            // Remove unnecessary files
            string folderPath = _path.Substring(0, _path.Length - 4);

            if (Directory.Exists(folderPath))
            {
                string[] recordingFiles = Directory.GetFiles(folderPath);

                foreach (string filePath in recordingFiles)
                {
                    FileInfo fileInfo = new FileInfo(filePath);

                    if (fileInfo.Exists)
                    {
                        // Get the file extension
                        string fileExt = Path.GetExtension(filePath);
                        // EXT_MBR is not in this list, so .mbr files are kept while every other
                        // listed extension is deleted, compared without regard to case.
                        if (String.Equals(fileExt, EXT_AMP, StringComparison.OrdinalIgnoreCase) ||
                            String.Equals(fileExt, EXT_MBF, StringComparison.OrdinalIgnoreCase) ||
                            String.Equals(fileExt, EXT_MBM, StringComparison.OrdinalIgnoreCase) ||
                            String.Equals(fileExt, EXT_MBV, StringComparison.OrdinalIgnoreCase) ||
                            String.Equals(fileExt, EXT_BFM, StringComparison.OrdinalIgnoreCase) ||
                            String.Equals(fileExt, EXT_BFP, StringComparison.OrdinalIgnoreCase) ||
                            String.Equals(fileExt, EXT_CMM, StringComparison.OrdinalIgnoreCase) ||
                            String.Equals(fileExt, EXT_SFL, StringComparison.OrdinalIgnoreCase) ||
                            String.Equals(fileExt, EXT_SMM, StringComparison.OrdinalIgnoreCase))
                        {
                            fileInfo.Delete();
                        }
                    }
                }
            }

            // Clear xml
            _mapRegionXML = "";
            _mapRegionUncalXML = "";

            Update();
        }

        /// <summary>
        /// Gets the duration from dateTime to TriggerDateTime
        /// </summary>
        /// <param name="dateTime">datetime.</param>
        /// <returns>Time span between the two, or TimeSpan.MinValue if either is not set</returns>
        public TimeSpan GetDurationUntilTrigger(DateTime dateTime)
        {
            // DateTime.MinValue is what new DateTime() gives, which the readers use when the
            // trigger time column is missing, so an unread time yields TimeSpan.MinValue.
            if (TriggerDateTime == DateTime.MinValue || dateTime == DateTime.MinValue)
            {
                return TimeSpan.MinValue;
            }

            // Both values go through ToLocalTime, so a Utc input is converted before the ticks are
            // subtracted; a value already marked Local is left as it is.
            var t2 = (TriggerDateTime.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(TriggerDateTime, DateTimeKind.Local) : TriggerDateTime).ToLocalTime().Ticks;
            var t1 = dateTime.ToLocalTime().Ticks;
            // The result is positive when the trigger comes after dateTime; for example a trigger
            // 90 seconds later gives a span of +00:01:30.
            var tSpan = new TimeSpan(t2 - t1);

            return tSpan;
        }
    }
}
