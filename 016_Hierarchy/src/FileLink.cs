using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.IO;
using QUAVIREX.Common;

namespace Hierarchy
{
    /// <summary>
    /// Represents a link to a file, residing on the local hard drive.
    /// </summary>
    public class FileLink : IItem, IFileItem
    {
        /// <summary>
        /// string representing an mp4 file name extension.
        /// </summary>
        public const string EXT_MP4 = ".mp4";

        /// <summary>
        /// string representing a pdf file name extension.
        /// </summary>
        public const string EXT_PDF = ".pdf";

        /// <summary>
        /// string representing a png file name extension.
        /// </summary>
        public const string EXT_PNG = ".png";

        /// <summary>
        /// string representing a jpg file name extension.
        /// </summary>
        public const string EXT_JPG = ".jpg";

        /// <summary>
        /// string representing a jpeg file name extension.
        /// </summary>
        public const string EXT_JPEG = ".jpeg";

        /// <summary>
        /// string representing a bitmap file name extension.
        /// </summary>
        public const string EXT_BMP = ".bmp";

        /// <summary>
        /// string representing a gif file name extension.
        /// </summary>
        public const string EXT_GIF = ".gif";

        #region Private Fields
        private string _path;
        private string _description;
        private int _id;
        private enItemType _type;
        private enFileLinkType _linkType;
        private Guid _guid;
        private IItem _parent;
        private int _dbID;
        private bool _fileExists;
        #endregion //Private Fields

        /// <summary>
        /// Initializes a FileLink object.
        /// </summary>
        /// <param name="path">Path to the file represented by the FileLink.</param>
        /// <param name="description">Description of the file represented by the FileLink.</param>
        /// <param name="id">Id of the file represented by the FileLink.  Id in this context represents
        /// the database integer identifying the file.</param>
        /// <param name="guid">Guid of the FileLink, identifing in the hierarchy structure it is a member of.</param>
        /// <param name="parent">The hierarchy 'parent' object (i.e. the object ot which the file link is assigned).</param>
        public FileLink(string path, string description, int id, Guid guid, IItem parent)
        {
            // The path is stored as given; existence and link type below are derived from it once,
            // at construction.
            _path = path;
            _id = id;
            _guid = guid;
            _description = description;
            _type = enItemType.FileLink;

            // With no parent the database index stays 0, so later Update, Delete and Refresh calls
            // use database 0.
            if (parent != null)
            {
                _dbID = parent.DatabaseID;
            }

            _parent = parent;
            // This is a snapshot taken now; ImageIndex and DoesFileExist re-check the disk and
            // overwrite it.
            _fileExists = File.Exists(_path);
            _linkType = DetermineFileType();
        }

        /// <summary>
        /// Initializes a FileLink object.
        /// </summary>
        /// <param name="fl">FileLink object to create a new FileLink from.</param>
        public FileLink(FileLink fl)
        {
            // The parent is not copied, so the copy has a null Parent and GetTableString treats it
            // as living in Files.
            _path = fl._path;
            _id = fl._id;
            _guid = fl._guid;
            _description = fl._description;
            _type = fl._type;
            _dbID = fl._dbID;
            // Existence is re-checked rather than copied, so the copy reflects the disk at the
            // moment of copying.
            _fileExists = File.Exists(_path);
            _linkType = fl._linkType;
        }

        /// <summary>
        /// Gets or sets the file link guid.
        /// </summary>
        public Guid Id
        {
            get { return _guid; }
            set { _guid = value; }
        }

        /// <summary>
        /// Gets or sets the file link database identifier.
        /// </summary>
        internal int TableId
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Gets or sets the file link name, which is the file name, without  
        /// the remainder of the path.
        /// </summary>
        public string Name
        {
            // For "C:\\a\\b.png" this returns "b.png".
            get { return Path.GetFileName(_path); }
            set
            {
                // Preserve the folder path, replace the file name.
                string folder = Path.GetDirectoryName(_path);
                // The directory is rejoined with a backslash, so for "C:\\a\\b.png" and value
                // "c.pdf" the path becomes "C:\\a\\c.pdf". Link type and existence are not
                // recomputed; call UpdateLinkType afterwards.
                _path = folder + "\\" + value;
            }
        }

        /// <summary>
        /// Gets or sets the file link path.
        /// </summary>
        public string LinkPath
        {
            get { return _path; }
            set { _path = value; }
        }

        /// <summary>
        /// Gets or sets the file link description.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Identifies the item type of the file link.
        /// </summary>
        public enItemType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Identifies the type of FileLink - i.e. Image, Video, PDF or Other.
        /// </summary>
        public enFileLinkType LinkType
        {
            get { return _linkType; }
            set { _linkType = value; }
        }

        /// <summary>
        /// Identifies whether the file referenced by the file link exists.
        /// </summary>
        public bool FileExists
        {
            get { return _fileExists; }
        }

        /// <summary>
        /// Gets an index integer for the FileLink image for display in the Hierarchy control.
        /// </summary>
        public int ImageIndex
        {
            get
            {
                // Reading this property refreshes the cached existence flag as a side effect.
                _fileExists = File.Exists(_path);

                // Each type has a pair of indices, and the missing-file index is the present-file
                // index plus 6, for example Image gives 7 when present and 13 when missing.
                if (_linkType == enFileLinkType.Other)
                {
                    return _fileExists
                        ? 6
                        : 12;
                }
                else if (_linkType == enFileLinkType.Image)
                {
                    return _fileExists
                        ? 7
                        : 13;
                }
                else if (_linkType == enFileLinkType.PDF)
                {
                    return _fileExists
                        ? 8
                        : 14;
                }
                // else - file of type Video
                return _fileExists
                    ? 9
                    : 15;
            }
        }

        /// <summary>
        /// Gets the index of the database where the FileLink resides in the hierarchy.
        /// </summary>
        public int DatabaseID
        {
            get { return _dbID; }
        }

        /// <summary>
        /// Gets the list of the FileLink children.  FileLinks have no children, so this
        /// property will return null.
        /// </summary>
        public List<IItem> Children
        {
            // Returns null, not an empty list, so callers must null-check before iterating; the
            // setter ignores its value.
            get { return null; }
            set { }
        }

        /// <summary>
        /// Gets or sets the parent of the FileLink.
        /// </summary>
        public IItem Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// Retrieves all FileLink objects assigned to the input parent, 
        /// and returns them in a list.
        /// </summary>
        /// <param name="parent">Job or measurement location whose FileLinks are requested.</param>
        /// <returns>Collection of FileLink objects assigned to the input parent.</returns>
        internal static List<FileLink> GetFilelinks(IItem parent)
        {
            // Comes back empty when the parent is neither a Job nor a MeasurementLocation, or when
            // the query fails.
            List<FileLink> links = new List<FileLink>();

            try
            {
                // parent is dereferenced here before any type check, so a null parent throws a
                // NullReferenceException, which is not an SQLiteException and is not caught.
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();
                    string query = string.Empty;
                    if (parent is Job)
                    {
                        // Only the Files table is read, so files stored in ModalFiles are never
                        // returned here.
                        query = "SELECT * FROM Files WHERE ParentJobId = " + (parent as Job).TableId.ToString();
                    }
                    if (parent is MeasurementLocation)
                    {
                        query = "SELECT * FROM Files WHERE ParentMeasLocId = " + (parent as MeasurementLocation).TableId.ToString();
                    }

                    // Validate that the 'parent' item type is a monitoring job or location
                    if (query != string.Empty)
                    {
                        // Read all file entries from the Files table
                        using (SQLiteCommand files = new SQLiteCommand(query, conn))
                        {
                            // Holds query results
                            using (SQLiteDataReader reader = files.ExecuteReader())
                            {
                                // Loop while files exist, for each file
                                // read properties and add the FileLink to the list of links
                                while (reader.Read() == true)
                                {
                                    string path = reader["FilePath"].ToString();

                                    string desc = reader["Description"].ToString();

                                    // int.Parse throws a FormatException on an empty or
                                    // non-numeric FileID, which escapes the SQLiteException
                                    // handler.
                                    int fileId = int.Parse(reader["FileID"].ToString());

                                    Guid guid = new Guid(reader["Guid"].ToString());

                                    // The thumbnail XML is read but never used.
                                    string xml = reader["ThumbnailXML"].ToString();

                                    FileLink fl = new FileLink(path, desc, fileId, guid, parent);

                                    links.Add(fl);
                                }
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (System.Data.SQLite.SQLiteException ex)
            {
                // On an SQLite failure the links read so far are still returned, so the list may
                // be partial.
                string test = ex.ToString();
            }

            return links;
        }

        /// <summary>
        /// Deletes the FileLink from the database
        /// </summary>
        /// <param name="removeType">Identifies how to remove the link. When files are
        /// to be removed as well, the linked file is deleted from disk first.</param>
        /// <param name="dcd">Called when the file could not be deleted, to decide whether
        /// the link is to be removed anyway.</param>
        public void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
        {
            // The file is deleted from disk before the database row is removed, so a cancelled
            // confirmation leaves both the file and the row in place.
            if (removeType == enRemoveType.LinksAndFiles)
            {
                if (File.Exists(_path))
                {
                    try
                    {
                        File.Delete(_path);
                    }
                    // File may be read only or in use.
                    catch (Exception ex)
                    {
                        string test = ex.ToString();

                        // if a delegate is provided, call it and determine whether to proceed.
                        if (dcd != null)
                        {
                            // The delegate is called with false to report that the file could not
                            // be deleted; returning false keeps the row. With no delegate, the row
                            // is removed even though the file remains.
                            if (!dcd(this, false))
                            {
                                return;
                            }
                        }
                    }
                }
            }

            // Opening the connection is outside any try, so failing to open throws to the caller,
            // unlike the failing statement below.
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();


                using (SQLiteCommand comm = new SQLiteCommand(conn))
                {
                    // delete the file from the database.
                    comm.CommandText = "DELETE FROM " + GetTableString(Parent) + " WHERE FileId = @Id";

                    comm.Prepare();

                    // The parameter is added after Prepare; the value is bound when the command
                    // executes.
                    comm.Parameters.AddWithValue("@Id", _id);

                    // attempt to execute
                    try
                    {
                        comm.ExecuteNonQuery();
                    }
                    catch (System.Data.SQLite.SQLiteException ex)
                    {
                        string test = ex.ToString();
                    }
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Updates the database with current property values, from the FileLink instance in 
        /// memory.
        /// </summary>
        public void Update()
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                using (SQLiteCommand comm = new SQLiteCommand(conn))
                {
                    // Only path and description are written; the Guid and parent columns are left
                    // unchanged.
                    comm.CommandText = "UPDATE " + GetTableString(Parent) + " SET FilePath = @Path, Description = @Desc WHERE FileId = @Id";

                    comm.Prepare();

                    comm.Parameters.AddWithValue("@Path", _path);
                    comm.Parameters.AddWithValue("@Desc", _description);
                    comm.Parameters.AddWithValue("@Id", _id);

                    // attempt to execute
                    try
                    {
                        comm.ExecuteNonQuery();
                    }
                    catch (System.Data.SQLite.SQLiteException ex)
                    {
                        string test = ex.ToString();
                    }
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Synchronizes the in memory FileLink object with the data currently stored
        /// in the database.  This does not save memory changes to the database, but 
        /// is useful in the event that changes in the database have occurred since the 
        /// last time the FileLink object was updated.
        /// </summary>
        public void Refresh()
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
                {
                    conn.Open();

                    // Read the file entry from the files table
                    using (SQLiteCommand query = new SQLiteCommand("SELECT * FROM " + GetTableString(Parent) + " WHERE FileID = " + _id.ToString(), conn))
                    {
                        // Holds query results
                        using (SQLiteDataReader reader = query.ExecuteReader())
                        {
                            // The result of Read is ignored; HasRows decides whether fields are
                            // read, so a missing row leaves the in-memory values unchanged.
                            reader.Read();

                            if (reader.HasRows == true)
                            {
                                _path = reader["FilePath"].ToString();
                                _description = reader["Description"].ToString();
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (System.Data.SQLite.SQLiteException ex)
            {
                string test = ex.ToString();
            }

            // Existence is re-checked even when the query failed, using whatever path is now held.
            _fileExists = File.Exists(_path);
        }

        /// <summary>
        /// Gets a string value indicating the database table containing the file
        /// objects based on input file parent.
        /// </summary>
        /// <param name="parent">The parent of the file whose table is requested.</param>
        /// <returns>Table name corresponding to the input parent type.</returns>
        private static string GetTableString(IItem parent)
        {
            string table = string.Empty;

            // A null parent, or any non-modal parent, maps to the Files table.
            if (parent != null && parent.Type == enItemType.Modal_Project)
            {
                table = "ModalFiles";
            }
            else
            {
                table = "Files";
            }
            return table;
        }

        /// <summary>
        /// Interrogates the default database to locate the FileLink object identified
        /// by the input path.
        /// </summary>
        /// <param name="path">Path of the file link object being located.</param>
        /// <returns>FileLink object whose path was specified, or a new FileLink for the
        /// path if none was found.</returns>
        public static FileLink FindFileFromPath(string path)
        {
            FileLink fl = null;

            // Quote the path as an SQL string literal.
            string pathLiteral = "'" + (path ?? string.Empty).Replace("'", "''") + "'";

            // Start a search in the default database for the file link record.
            fl = FindFileLink(@"SELECT * FROM Files WHERE FilePath = " + pathLiteral, HierarchyAccess.DEFAULT_DB_KEY);

            // Start a search in the modal project for the file link record.
            if (fl == null)
            {
                // Searched only when the file is not in the Files table, so a row in Files takes
                // precedence.
                fl = ModalProject.FindModalFile(@"SELECT * FROM ModalFiles WHERE FilePath = " + pathLiteral, HierarchyAccess.DEFAULT_DB_KEY);
            }
            
            // The FileLink Was Not Found, Create A New FileLink
            // Item From The Input Parameters.
            if (fl == null)
            {
                // The fallback link has TableId -1, an empty Guid and no parent, so it is never
                // null. Update or Delete on it targets FileId -1 in database 0.
                fl = new FileLink(path, string.Empty, -1, Guid.Empty, null);
            }
            return fl;
        }


        /// <summary>
        /// Interrogates the indicated database to locate the FileLink object identified
        /// by the input guid.
        /// </summary>
        /// <param name="guid">Guid of the file link objetc being located.</param>
        /// <param name="company">The company the file link lives within.</param>
        /// <returns>FileLink object whose guid was specified.</returns>
        public static FileLink FindFileFromId(Guid guid, IItem company)
        {
            // Start a search in the indicated database for the file link record.
            FileLink fl = FindFileLink(@"SELECT * FROM Files WHERE Guid = '" + guid.ToString() + "'", company.DatabaseID);

            // Start a search in the modal project for the file link record.
            if (fl == null)
            {
                fl = ModalProject.FindModalFile(@"SELECT * FROM ModalFiles WHERE Guid = '" + guid.ToString() + "'", company.DatabaseID);
            }
            return fl;
        }

        /// <summary>
        /// Queries a database provided a sql string, and creates and returns a 
        /// file link object based on information held within the appropriate database
        /// record.
        /// </summary>
        /// <param name="sql">String representing the db query selecting the file link record.</param>
        /// <param name="dbID">Index representing the database in which to search for the
        /// file link.</param>
        /// <returns>File, if successful, or null, if unsuccessful.</returns>
        private static FileLink FindFileLink(string sql, int dbID)
        {
            FileLink fl = null;
            
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbID), true))
                {
                    conn.Open();

                    // Read the file entry selected by the sql string
                    using (SQLiteCommand query = new SQLiteCommand(sql, conn))
                    {
                        // Holds query results
                        using (SQLiteDataReader reader = query.ExecuteReader())
                        {
                            // Read the first matching file record, if any
                            reader.Read();
                            if (reader.HasRows == true)
                            {
                                string path = reader["FilePath"].ToString();

                                string desc = reader["Description"].ToString();

                                // int.Parse throws on an empty or non-numeric FileID; the general
                                // catch below turns that into a null return.
                                int fileId = int.Parse(reader["FileID"].ToString());

                                Guid guid = new Guid(reader["Guid"].ToString());

                                string xml = reader["ThumbnailXML"].ToString();

                                // Determine if the file link is parented to a job or location
                                string jobID = reader["ParentJobID"].ToString();
                                string locID = reader["ParentMeasLocID"].ToString();
                                // A non-empty ParentJobID means the parent is a job; otherwise the
                                // location column is used even when it is also empty.
                                bool isParentJob = jobID.Length > 0;

                                // Clear the query string.
                                string subQuery = string.Empty;
                                if (isParentJob == true)
                                {
                                    subQuery = "SELECT * FROM Jobs WHERE JobID = " + jobID;
                                }
                                else
                                {
                                    // If locID is empty the SQL is malformed, and the resulting
                                    // SQLiteException is caught, so the whole lookup returns null.
                                    subQuery = "SELECT * FROM MeasurementLocations WHERE MeasLocID = " + locID;
                                }

                                // Validate that the Jobs|Locations table was included within the sql string.
                                IItem parent = null;
                                // Always true, because both branches above assign a query.
                                if (subQuery != string.Empty)
                                {
                                    // create an sql query for reading job properties using the
                                    // sql string indicated.
                                    using (SQLiteCommand subComm = new SQLiteCommand(subQuery, conn))
                                    {
                                        // read the for Job Properties
                                        using (SQLiteDataReader subReader = subComm.ExecuteReader())
                                        {
                                            // Both readers are on the same connection; the outer
                                            // reader stays open while this one runs.
                                            subReader.Read();
                                            if (subReader.HasRows == true)
                                            {
                                                // Initialize job properties to empty or bad values, then 
                                                // read the properties from the query result.
                                                string name = string.Empty;
                                                string description = string.Empty;
                                                int index = -1;
                                                DateTime dateCreated = DateTime.Now;
                                                DateTime dateChanged = DateTime.Now;
                                                Guid providedParentId = Guid.Empty;
                                                int jobParentID = 0;
                                                int locParentID = 0;

                                                // Read job properties from the provided sql reader.
                                                if (isParentJob == true)
                                                {
                                                    // Only the parent Guid is used; the other out values
                                                    // are read and discarded.
                                                    Job.ReadJobProperties(subReader, out name, out description, out index, 
                                                        out dateCreated, out dateChanged, out providedParentId, out jobParentID);

                                                    // Generate a job instance from the job data read from the
                                                    // sql reader.

                                                    parent = Job.FindFromId(providedParentId, dbID);
                                                }
                                                else
                                                {
                                                    MeasurementLocation.ReadMeasLocProperties(subReader, out name, out description, out index, 
                                                        out providedParentId, out jobParentID, out locParentID);
                                                    parent = MeasurementLocation.FindFromId(providedParentId, dbID);
                                                }
                                            }
                                        }
                                    }
                                }
                                // Created even when the parent row is missing, in which case the
                                // parent is null and the database index falls back to 0.
                                fl = new FileLink(path, desc, fileId, guid, parent);
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (System.Data.SQLite.SQLiteException ex)
            {
                string test = ex.ToString();
            }
            catch (System.Exception ex)
            {
                // Any other failure, such as a bad Guid or number, also ends in a null return.
                string test = ex.ToString();
            }

            return fl;

        }

        /// <summary>
        /// Cut or copies the FileLink to the destination provided by the input destination argument.
        /// </summary>
        /// <param name="destination">Location where the FileLink is to be placed after the copy or paste
        /// operation.</param>
        /// <param name="type">Specifies whether the item is to be cut or copied from its source.</param>
        /// <returns>Reference to the cut|copied item, occupying the destination location, if 
        /// successfull.  Returns null if unsuccessful.</returns>
        public IItem Paste(IItem destination, enCutCopyType type)
        {
            // Only a cut moves the link; a copy does nothing and returns null.
            if (type == enCutCopyType.Cut)
            {
                // Move records the new parent in memory even when no database row changed, so this
                // returns the link as pasted either way.
                Move(destination);
                return this;
            }
            return null;
        }

        internal void Move(IItem destination)
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                // Get the id associated with the new destination.
                string sql = string.Empty;
                string idHeader = string.Empty;

                // In the case where the destination is a recording parent (e.g. job, measurmenet location)
                // then we need to switch which id is populated.
                string parentIDCol = string.Empty;
                string oppParentIdCol = string.Empty;

                // Only a Job or MeasurementLocation sets the query. Any other recording-parent
                // type leaves sql empty, and running an empty command is not shown to be handled.
                if (destination is IRecordingParent)
                {
                    if (destination is Job)
                    {
                        sql = @"SELECT * FROM Jobs WHERE Guid = '" + destination.Id.ToString() + "'";
                        idHeader = "JobID";
                        parentIDCol = "ParentJobID";
                        // A file has at most one parent column set: moving to a job clears the
                        // location column, and moving to a location clears the job column.
                        oppParentIdCol = "ParentMeasLocId";
                    }
                    else if (destination is MeasurementLocation)
                    {
                        sql = @"SELECT * FROM MeasurementLocations WHERE Guid = '" + destination.Id.ToString() + "'";
                        idHeader = "MeasLocID";
                        parentIDCol = "ParentMeasLocId";
                        oppParentIdCol = "ParentJobID";
                    }

                    // Get the Table Row Id for the indicated item.  The table row Id in this case            
                    // is the value of JobID or MeasLocID dependent on the destination type, obtained from 
                    // the query sql within the preceding command section.
                    using (SQLiteCommand subComm = new SQLiteCommand(sql, conn))
                    {
                        using (SQLiteDataReader subReader = subComm.ExecuteReader())
                        {
                            subReader.Read();
                            if (subReader.HasRows == true)
                            {
                                // Get the Id of the destination.
                                int destinationID = int.Parse(subReader[idHeader].ToString());

                                // Update the Parent Identifier Column With The Destination Identifier And
                                // Set The Id Of Opposite Parent Null, Except In The Case Where 
                                // The Destination ID Is Null.
                                using (SQLiteCommand comm = new SQLiteCommand(conn))
                                {
                                    using (SQLiteCommand comm2 = new SQLiteCommand(conn))
                                    {
                                        // Both commands get their text only inside this branch. If
                                        // the id is negative they run with no text, so whether
                                        // they execute at all depends on the library.
                                        if (destinationID >= 0)
                                        {
                                            comm.CommandText = "UPDATE Files SET " + parentIDCol + " = @ParentID WHERE FileId = @Id";

                                            comm.Prepare();

                                            comm.Parameters.AddWithValue("@ParentID", destinationID);
                                            comm.Parameters.AddWithValue("@Id", _id);

                                            comm2.CommandText = "UPDATE Files SET " + oppParentIdCol + " = @ParentID WHERE FileId = @Id";

                                            comm2.Prepare();

                                            comm2.Parameters.AddWithValue("@ParentID", DBNull.Value);
                                            comm2.Parameters.AddWithValue("@Id", _id);
                                        }

                                        // attempt to execute
                                        try
                                        {
                                            comm.ExecuteNonQuery();
                                            // The two updates share no transaction, so if the
                                            // second fails the row may hold both a job and a
                                            // location parent.
                                            comm2.ExecuteNonQuery();
                                        }
                                        catch(System.Data.SQLite.SQLiteException ex)
                                        {
                                            string test = ex.ToString();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (destination is ModalProject)
                {
                    // Get the destination parent Id for this item.  The table row Id in this case            
                    // is the value of column ProjectID from the ModalProjects table, obtained from 
                    // the query sql below.
                    sql = @"SELECT * FROM ModalProjects WHERE Guid = @Guid";
                    idHeader = "ProjectID";
                    using (SQLiteCommand subComm = new SQLiteCommand(sql, conn))
                    {
                        subComm.Parameters.AddWithValue("@Guid", destination.Id.ToString());
                        using (SQLiteDataReader subReader = subComm.ExecuteReader())
                        {
                            subReader.Read();
                            if (subReader.HasRows == true)
                            {
                                // Get the Id of the destination.
                                int destinationID = int.Parse(subReader[idHeader].ToString());

                                // Update the Parent Identifier Column With The Destination Identifier
                                using (SQLiteCommand comm = new SQLiteCommand(conn))
                                {
                                    if (destinationID >= 0)
                                    {
                                        comm.CommandText = "UPDATE ModalFiles SET ParentID = @ParentID WHERE FileId = @Id";

                                        comm.Prepare();

                                        comm.Parameters.AddWithValue("@ParentID", destinationID);
                                        comm.Parameters.AddWithValue("@Id", _id);

                                    }

                                    // attempt to execute
                                    try
                                    {
                                        comm.ExecuteNonQuery();
                                    }
                                    catch(System.Data.SQLite.SQLiteException ex)
                                    {
                                        string test = ex.ToString();
                                    }
                                }
                            }
                        }
                    }
                }

                // Set unconditionally, even when no row was found or updated, so the in-memory
                // parent can diverge from the database.
                _parent = destination;

                conn.Close();
            }
        }


        /// <summary>
        /// Returns null to indicate that FileLinks cannot have children.
        /// </summary>
        /// <returns>Returns null to indicate that FileLinks cannot have children.</returns>
        public List<IItem> GetChildren()
        {
            return null;
        }

        /// <summary>
        /// Determines the link type from the file name extension.
        /// </summary>
        internal enFileLinkType DetermineFileType()
        {
            // Only the final extension counts; a name such as "a.png.txt" yields ".txt" and is
            // classed as Other.
            string ext = Path.GetExtension(_path);

            enFileLinkType fileType = enFileLinkType.Other;

            // Is it a movie file
            if (string.Equals(ext, EXT_MP4, StringComparison.OrdinalIgnoreCase))
            {
                fileType = enFileLinkType.Video;
            }
            // Is it an image file
            else if (string.Equals(ext, EXT_PNG, StringComparison.OrdinalIgnoreCase)
            || string.Equals(ext, EXT_JPG, StringComparison.OrdinalIgnoreCase)
            || string.Equals(ext, EXT_JPEG, StringComparison.OrdinalIgnoreCase)
            || string.Equals(ext, EXT_BMP, StringComparison.OrdinalIgnoreCase)
            || string.Equals(ext, EXT_GIF, StringComparison.OrdinalIgnoreCase))
            {
                fileType = enFileLinkType.Image;
            }
            // Is it a pdf link
            else if (string.Equals(ext, EXT_PDF, StringComparison.OrdinalIgnoreCase))
            {
                fileType = enFileLinkType.PDF;
            }
            return fileType;
        }

        /// <summary>
        /// Returns the Guid of the job or location that owns the file with the given Guid. Returns
        /// Guid.Empty when there is no such file or parent, or when the query fails.
        /// </summary>
        public static Guid FindParentId(Guid recordingId, IItem company)
        {
            Guid parentGuid = Guid.Empty;
            
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(company.DatabaseID), true))
                {
                    conn.Open();

                    // Read the file entry from the Files table
                    using (SQLiteCommand query = new SQLiteCommand("SELECT * FROM Files WHERE Guid IS '" + recordingId.ToString() + "'", conn))
                    {
                        // Holds query results
                        using (SQLiteDataReader reader = query.ExecuteReader())
                        {
                            reader.Read();
                            if (reader.HasRows == true)
                            {
                                int? parentId = null;

                                string sql = string.Empty;
                                if (reader["ParentJobID"].ToString() != string.Empty)
                                {
                                    parentId = int.Parse(reader["ParentJobID"].ToString());
                                    sql = "SELECT * FROM Jobs WHERE JobID = " + parentId;
                                }
                                // Checked after the job column, so when both columns are set the
                                // location wins.
                                if (reader["ParentMeasLocID"].ToString() != string.Empty)
                                {
                                    parentId = int.Parse(reader["ParentMeasLocID"].ToString());
                                    sql = "SELECT * FROM MeasurementLocations WHERE MeasLocID = " + parentId;
                                }
                                if (sql != string.Empty)
                                {
                                    using (SQLiteCommand jobComm = new SQLiteCommand(sql, conn))
                                    {
                                        using (SQLiteDataReader jobReader = jobComm.ExecuteReader())
                                        {
                                            jobReader.Read();
                                            if (jobReader.HasRows == true)
                                            { 
                                                // A malformed Guid throws a FormatException, which
                                                // is not caught here.
                                                parentGuid = new Guid(jobReader["Guid"].ToString());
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
            catch (System.Data.SQLite.SQLiteException ex)
            {
                string test = ex.ToString();
            }
            return parentGuid;
        }

        /// <summary>
        /// Returns 0 for a missing file as well as for an empty one, so 0 alone does not show that
        /// the file exists.
        /// </summary>
        public long GetFileSize()
        {
            FileInfo fi = new FileInfo(_path);
            if (fi.Exists == true)
            {
                return fi.Length;
            }
            return 0;
        }

        /// <summary>
        /// Reads the disk on every access, with no caching.
        /// </summary>
        public long SizeOnDisk { get { return GetFileSize(); } }

        public bool DoesFileExist()
        {
            _fileExists = File.Exists(_path);

            return _fileExists;
        }

        /// <summary>
        /// Forces the file link type to be recomputed.
        /// </summary>
        public void UpdateLinkType()
        {
            // Needed after Name or LinkPath changes, because those setters do not recompute the
            // type.
            _linkType = DetermineFileType();
        }

        /// <summary>
        /// FileLinks have no children, so there is no child order to verify.
        /// </summary>
        public void VerifyChildOrder()
        {
        }


        /// <summary>
        /// Always visible; assignments are ignored.
        /// </summary>
        public bool VisibleInHierarchy
        {
            get { return true; }
            set {  }
        }

    }
}
