/*
 * Represents a movie project as a leaf item in the hierarchy, backed by one row of the SQLite
 * MovieProjects table. Each row hangs under either a Job, through ParentJobID, or a
 * MeasurementLocation, through ParentMeasLocID. Every database method opens its own connection
 * from HierarchyAccess.GetConnectionString, keyed by the parent's database id, and most of them
 * swallow SQLiteException and return null, empty or unchanged results. The project's XML content
 * is loaded lazily: objects start unhydrated, and the first read of ProjectContentXML runs
 * Hydrate. Paste sends a cut to Move and anything else to Copy, which creates a new row and then
 * writes the content through Update.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Hierarchy
{
    /// <summary>
    /// Acts as a leaf node: Children always returns null and ignores assignment, GetChildren
    /// returns null, and VerifyChildOrder does nothing.
    /// </summary>
    public class MovieProject : IItem
    {
        /// <summary>
        /// Does not touch the database. The XML content is left unloaded, so the first read of
        /// ProjectContentXML queries it. _dbID is copied from the parent only when one is given,
        /// and stays 0 otherwise.
        /// </summary>
        public MovieProject(string name, string description, int id, Guid guid, IItem parent)
        {
            _id = id;
            _guid = guid;
            _name = name;
            _description = description;
            _type = enItemType.MovieProject;
            if (parent != null) { _dbID = parent.DatabaseID; }
            _parent = parent;
            _hydrated = false;
        }


        // Copy constructor
        public MovieProject(MovieProject mp)
        {
            // Reads mp.ProjectContentXML through the property, so an unhydrated source queries its
            // row here. _parent and the changed handler are not copied. The copy's _hydrated stays
            // false, so its own first content read queries the row with the same _id again.
            _id = mp._id;
            _guid = mp._guid;
            _name = mp._name;
            _description = mp._description;
            _type = mp._type;
            _dbID = mp._dbID;
            _projectContentXML = mp.ProjectContentXML;
        }


        #region Properties

        // Returns the guid
        public Guid Id { get => _guid; set => _guid = value; }
        // The auto incremented value in the table
        internal int TableId { get => _id; set => _id = value; }
        public string Name { get => _name; set => _name = value; }
        public string Description { get => _description; set => _description = value; }
        public enItemType Type { get => _type; set => _type = value; }
        public int ImageIndex => 20;
        public int DatabaseID => _dbID;
        public List<IItem> Children
        {
            get => null;
            set
            {
                ;
            }
        }
        public IItem Parent { get => _parent; set => _parent = value; }

        /// <summary>
        /// The setter marks the object hydrated, so a later read returns the assigned value instead
        /// of reloading from the database. Hydrate sets the flag only when the row is found. If the
        /// row is missing or the query fails, each read retries the query and returns the current
        /// field, which is null on a fresh object.
        /// </summary>
        public string ProjectContentXML
        {
            get
            {
                if (!_hydrated) { Hydrate(); }
                return _projectContentXML;
            }
            set
            {
                _projectContentXML = value;
                _hydrated = true;
            }
        }

        #endregion


        #region Class methods

        /// <summary>
        /// Loads every project row under a Job or MeasurementLocation parent, using the parent's
        /// integer TableId as the key. Any exception, including a null parent, an unparsable id or
        /// a malformed Guid, is caught here. The method then returns the projects collected before
        /// the failure, which can be an empty list.
        /// </summary>
        internal static List<MovieProject> GetMovieProjects(IItem parent)
        {
            List<MovieProject> movieProjects = new List<MovieProject>();
            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();

                    string sql = string.Empty;
                    if (parent is Job)
                    {
                        // The key is concatenated into the SQL text. For a Job with TableId 7 this
                        // reads "... WHERE ParentJobId = 7".
                        sql = "SELECT MovieProjectID, Name, Description, Guid, ParentJobID FROM MovieProjects WHERE ParentJobId = " + (parent as Job).TableId.ToString();
                    }
                    if (parent is MeasurementLocation)
                    {
                        sql = "SELECT MovieProjectID, Name, Description, Guid, ParentMeasLocID FROM MovieProjects WHERE ParentMeasLocId = " + (parent as MeasurementLocation).TableId.ToString();
                    }
                    // Dont' do anything for a company

                    if (sql != null)
                    {
                        using (var cmd = new SQLiteCommand(sql, conn))
                        {
                            using (SQLiteDataReader dr1 = cmd.ExecuteReader())
                            {
                                while (dr1.Read())
                                {
                                    string name = dr1["Name"].ToString();
                                    string desc = dr1["Description"].ToString();
                                    // The id is parsed from its string form, so a non-numeric
                                    // value throws and ends the loop through the outer catch.
                                    int tableId = int.Parse(dr1["MovieProjectID"].ToString());
                                    Guid guid = new Guid(dr1["Guid"].ToString());
                                    // Each result is created unhydrated, so listing projects never
                                    // loads their XML content.
                                    MovieProject m = new MovieProject(name, desc, tableId, guid, parent);
                                    movieProjects.Add(m);
                                }
                            }
                        }
                    }

                    conn.Close();
                }
            }
            catch (SQLiteException se)
            {
                se.ToString();
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return movieProjects;
        }

        /// <summary>
        /// Deletes the files of the project's audio directory and then its database row. The
        /// directory path is the inner text of the first AudioDirectory element in the project XML.
        /// </summary>
        public void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
        {
            string projectAudioDir = string.Empty;

            XmlDocument doc = new XmlDocument();
            // Setting the resolver to null stops the parser from fetching external DTDs or
            // entities referenced by the stored XML.
            doc.XmlResolver = null;
            XmlNodeList nl = null;

            // Reading the property may query the database when the content is not yet loaded. Null
            // or empty content skips the XML parse.
            string content = ProjectContentXML;
            if (!string.IsNullOrEmpty(content))
            {
                doc.LoadXml(content);
                nl = doc.GetElementsByTagName("AudioDirectory");
            }
            if (nl != null && nl.Count > 0)
            {
                projectAudioDir = nl[0].InnerText;
            }

            // projectAudioDir starts as string.Empty, and Directory.Exists returns false for an
            // empty path, so no files are touched when the XML names no directory.
            if (projectAudioDir != null && Directory.Exists(projectAudioDir))
            {
                // Only files directly in the directory are deleted. Directory.Delete without the
                // recursive flag throws IOException if subfolders remain, and the exception then
                // leaves this method before the row is deleted.
                string[] files = Directory.GetFiles(projectAudioDir);
                foreach (string s in files)
                {
                    if (File.Exists(s))
                    {
                        File.Delete(s);
                    }
                }
                Directory.Delete(projectAudioDir);
            }

            // Delete from database
            using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(conn))
                {
                    // The row is removed by its integer key. A SQLiteException from the delete is
                    // swallowed, but a failure opening the connection propagates to the caller.
                    cmd.CommandText = "DELETE FROM MovieProjects WHERE MovieProjectID = @Id";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@Id", _id);
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException se)
                    {
                        se.ToString();
                    }
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Writes the name, description and XML content back to the row, then notifies the changed
        /// handler.
        /// </summary>
        public void Update()
        {
            using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "UPDATE MovieProjects SET Name = @Name, Description = @Desc, ProjectContentXML = @Content WHERE MovieProjectID = @Id";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@Name", _name);
                    cmd.Parameters.AddWithValue("@Desc", _description);
                    // Reading the property hydrates first, so an object whose content was never
                    // loaded writes back the stored XML instead of null.
                    cmd.Parameters.AddWithValue("@Content", ProjectContentXML);
                    cmd.Parameters.AddWithValue("@Id", _id);
                    try
                    {
                        // Both catches rethrow. The handler below therefore runs only after a
                        // successful write.
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException se)
                    {
                        se.ToString();
                        throw;
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();
                        throw;
                    }
                }
                conn.Close();
            }

            // Notify our changed handler
            if (_mpcd != null)
            {
                _mpcd(this);
            }
        }

        /// <summary>
        /// Reloads only the name and description, not the XML content or the parent. If the row no
        /// longer exists, or a SQLiteException occurs, the fields keep their current values.
        /// </summary>
        public void Refresh()
        {
            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
                {
                    conn.Open();
                    using (var cmd = new SQLiteCommand("SELECT * FROM MovieProjects WHERE MovieProjectID = " + _id.ToString(), conn))
                    {
                        using (SQLiteDataReader dr = cmd.ExecuteReader())
                        {
                            // The return value of Read is ignored. HasRows is true when the query
                            // returned at least one row, which guards the column reads.
                            dr.Read();
                            if (dr.HasRows)
                            {
                                _name = dr["Name"].ToString();
                                _description = dr["Description"].ToString();
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch(SQLiteException se)
            {
                se.ToString();
            }
        }

        /// <summary>
        /// The Guid is embedded in its default hyphenated lowercase string form. That matches rows
        /// written by CreateMovieProject, which stores projectGuid.ToString() in the same form.
        /// </summary>
        public static MovieProject FindMovieProjectFromId(Guid projectId, IItem company)
        {
            return MovieProject.FindMovieProject("SELECT * FROM MovieProjects WHERE Guid = '" + projectId.ToString() + "'", company.DatabaseID);
        }

        /// <summary>
        /// Builds a project from the first row returned by the given query and resolves its parent
        /// object. The parent row is read on the same connection to get its Guid, and the parent is
        /// then looked up through Job.FindFromId or MeasurementLocation.FindFromId. Returns null
        /// when no row matches or a SQLiteException occurs.
        /// </summary>
        private static MovieProject FindMovieProject(string sql, int dbId)
        {
            MovieProject m = null;
            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbId), true))
                {
                    conn.Open();
                    using (var cmd = new SQLiteCommand(sql, conn))
                    {
                        using (SQLiteDataReader dr = cmd.ExecuteReader())
                        {
                            dr.Read();
                            if (dr.HasRows)
                            {
                                string m1 = dr["Name"].ToString();
                                string m2 = dr["Description"].ToString();
                                int mid = int.Parse(dr["MovieProjectID"].ToString());
                                Guid mg = new Guid(dr["Guid"].ToString());
                                string jobId = dr["ParentJobID"].ToString();
                                string mlId = dr["ParentMeasLocID"].ToString();
                                // A NULL column converts to an empty string through
                                // DBNull.ToString, so a project with no job parent has jobId of
                                // length 0 and falls through to the measurement location branch.
                                bool jobIsParent = jobId.Length > 0;

                                string parentSql = string.Empty;
                                if (jobIsParent) { parentSql = "SELECT * FROM Jobs WHERE JobID = " + jobId; }
                                else { parentSql = "SELECT * FROM MeasurementLocations WHERE MeasLocID = " + mlId; }

                                IItem item = null;
                                if (parentSql != string.Empty)
                                {
                                    using (var cmd2 = new SQLiteCommand(parentSql, conn))
                                    {
                                        using(SQLiteDataReader dr2 = cmd2.ExecuteReader())
                                        {
                                            dr2.Read();
                                            if (dr2.HasRows)
                                            {
                                                if (jobIsParent)
                                                {
                                                    // Find the parent job
                                                    Job.ReadJobProperties(dr2, out string name, out string desc, out int tId, out DateTime cDate, out DateTime eDate, out Guid g, out int dId);
                                                    item = Job.FindFromId(g, dbId);
                                                } else
                                                {
                                                    // Find the parent meas/loc
                                                    MeasurementLocation.ReadMeasLocProperties(dr2, out string name, out string desc, out int tId, out Guid g, out int iR, out int dId);
                                                    item = MeasurementLocation.FindFromId(g, dbId);
                                                }
                                            }
                                        }
                                    }
                                }
                                // If the parent row is not found, item stays null, and the new
                                // object's DatabaseID is 0 because the constructor takes it only
                                // from a parent.
                                m = new MovieProject(m1, m2, mid, mg, item);
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (SQLiteException se)
            {
                se.ToString();
            }
            return m;
        }

        /// <summary>
        /// Loads the ProjectContentXML column for this row. _hydrated is set only when the row
        /// exists. On a missing row or a swallowed SQLiteException the flag stays false, so the
        /// next property read tries again.
        /// </summary>
        private void Hydrate()
        {
            string sql = "SELECT * FROM MovieProjects WHERE MovieProjectID = " + _id.ToString();
            try
            {                
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
                {
                    conn.Open();
                    using (var cmd = new SQLiteCommand(sql, conn))
                    {
                        using (SQLiteDataReader dr = cmd.ExecuteReader())
                        {
                            dr.Read();
                            if (dr.HasRows)
                            {
                                _projectContentXML = dr["ProjectContentXML"].ToString();
                                _hydrated = true;
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (SQLiteException se)
            {
                se.ToString();
            }
        }

        // Copy and Paste
        public IItem Paste(IItem destination, enCutCopyType type)
        {
            if (type == enCutCopyType.cut)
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
        /// Creates a new row under the destination with a fresh Guid, a unique name and empty
        /// content, then copies this project's XML into it through Update. The new object has no
        /// changed handler, so Update raises no notification for it. Exceptions from Update
        /// propagate to the caller.
        /// </summary>
        public IItem Copy(IItem destination)
        {
            MovieProject m = MovieProject.CreateMovieProject(destination, Name, Description);
            if (m != null)
            {
                m.ProjectContentXML = ProjectContentXML;
                m.Update();
            }
            return m;
        }

        public static MovieProject CreateMovieProject(IItem parent, string projectName, string projectDesc)
        {
            // Each call gets a new random Guid, so copies never share an identity with their
            // source.
            Guid projectGuid = Guid.NewGuid();
            return MovieProject.CreateMovieProject(parent, projectName, projectDesc, projectGuid);
        }

        /// <summary>
        /// Returns null without touching the database when the parent is null or is not an
        /// IRecordingParent. It then collects the names of existing siblings, derives a unique name
        /// from them, and inserts the row with empty content under the parent column that matches
        /// the parent type.
        /// </summary>
        public static MovieProject CreateMovieProject(IItem parent, string projectName, string projectDesc, Guid projectGuid)
        {
            if (parent == null || !(parent is IRecordingParent)) { return null; }
            MovieProject m = null;

            using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
            {
                conn.Open();
                // Get child names
                int parentId = parent.DatabaseID;
                string sql = string.Empty;
                string parentColumn = string.Empty;
                if (parent is Job)
                {
                    parentId = (parent as Job).TableId;
                    // For a Job with TableId 7 this reads "SELECT * FROM MovieProjects WHERE
                    // ParentJobID IS 7", and the insert below targets ParentJobID. For non-null
                    // values, SQLite's IS compares like =.
                    sql = "SELECT * FROM MovieProjects WHERE ParentJobID IS " + parentId.ToString();
                    parentColumn = "ParentJobID";
                }
                if (parent is MeasurementLocation)
                {
                    parentId = (parent as MeasurementLocation).TableId;
                    sql = "SELECT * FROM MovieProjects WHERE ParentMeasLocID IS " + parentId.ToString();
                    parentColumn = "ParentMeasLocID";
                }
                // Dont' do anything for a company

                List<string> names = new List<string>();
                if (sql != string.Empty)
                {
                    using (var cmd = new SQLiteCommand(sql, conn))
                    {
                        using (SQLiteDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                string name = dr["Name"].ToString();
                                names.Add(name);
                            }
                        }
                    }
                }
                // The sibling names read above are passed here so the new project does not reuse a
                // name already under the same parent.
                string mpName = HierarchyBase.FindUniqueNameUnderParent(projectName, 0, names);

                using (var cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "INSERT INTO MovieProjects(Name, Description, ProjectContentXML, Guid, " + parentColumn + ") VALUES (@Name, @Desc, @Content, @Guid, @Parent)";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@Parent", parentId);
                    cmd.Parameters.AddWithValue("@Name", mpName);
                    cmd.Parameters.AddWithValue("@Desc", projectDesc);
                    cmd.Parameters.AddWithValue("@Guid", projectGuid.ToString());
                    cmd.Parameters.AddWithValue("@Content", string.Empty);

                    try
                    {
                        cmd.ExecuteNonQuery();
                        // LastInsertRowId belongs to the connection, so it is read on the same
                        // connection right after the insert to get the new row's key.
                        long tableId = conn.LastInsertRowId;
                        // The returned object starts unhydrated. Its first content read queries
                        // the row and gets the empty string inserted above.
                        m = new MovieProject(mpName, projectDesc, (int)tableId, projectGuid, parent);
                    }
                    catch (SQLiteException se)
                    {
                        se.ToString();
                    }
                }
                conn.Close();
            }
            return m;
        }

        /// <summary>
        /// Re-parents the row under the destination. The destination's integer key is looked up by
        /// its Guid. The matching parent column is set to that key and the other parent column is
        /// set to NULL, so the row keeps a single parent. Any destination that is not a Job is
        /// treated as a MeasurementLocation.
        /// </summary>
        internal void Move(IItem destination)
        {
            using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();
                // Pick the destination table and parent columns for a job or a measurementlocation
                string destSql = string.Empty;
                string destTableIdName = string.Empty;
                string sameLocIdName = string.Empty;
                string diffLocIdName = string.Empty;

                if (destination is Job)
                {
                    // The destination is found by its Guid string and not by a TableId, so only
                    // destination.Id has to be set.
                    destSql = "SELECT * FROM Jobs WHERE Guid = '" + destination.Id.ToString() + "'";
                    destTableIdName = "JobID";
                    sameLocIdName = "ParentJobID";
                    diffLocIdName = "ParentMeasLocId";
                }
                else
                {
                    destSql = "SELECT * FROM MeasurementLocations WHERE Guid = '" + destination.Id.ToString() + "'";
                    destTableIdName = "MeasLocID";
                    sameLocIdName = "ParentMeasLocId";
                    diffLocIdName = "ParentJobID";
                }

                using (var cmd = new SQLiteCommand(destSql, conn))
                {
                    using(SQLiteDataReader dr = cmd.ExecuteReader())
                    {
                        dr.Read();
                        if (dr.HasRows)
                        {
                            int parentId = int.Parse(dr[destTableIdName].ToString());
                            using (var cmd1 = new SQLiteCommand(conn))
                            using (var cmd2 = new SQLiteCommand(conn))
                            {
                                if (parentId >= 0)
                                {
                                    // Moving to a Job with JobID 12 sets ParentJobID to 12 here,
                                    // and the second command clears ParentMeasLocId. SQLite column
                                    // names are case-insensitive, so the mixed spellings refer to
                                    // the same columns.
                                    cmd1.CommandText = "UPDATE MovieProjects SET " + sameLocIdName + " = @ParentID WHERE MovieProjectID = @Id";
                                    cmd1.Prepare();
                                    cmd1.Parameters.AddWithValue("@ParentID", parentId);
                                    cmd1.Parameters.AddWithValue("@Id", _id);

                                    cmd2.CommandText = "UPDATE MovieProjects SET " + diffLocIdName + " = @ParentID WHERE MovieProjectId = @Id";
                                    cmd2.Prepare();
                                    cmd2.Parameters.AddWithValue("@ParentID", DBNull.Value);
                                    cmd2.Parameters.AddWithValue("@Id", _id);
                                }
                                try
                                {
                                    // These run as two separate statements with no transaction. An
                                    // exception from the second leaves the first applied and is
                                    // swallowed.
                                    cmd1.ExecuteNonQuery();
                                    cmd2.ExecuteNonQuery();
                                }
                                catch (SQLiteException se)
                                {
                                    se.ToString();
                                }
                            }
                        }
                    }
                }
                // _parent is updated even when the destination row was not found or an update
                // failed. _dbID is left unchanged.
                _parent = destination;
                conn.Close();
            }
        }

        public List<IItem> GetChildren()
        {
            return null;
        }

        /// <summary>
        /// Returns the Guid of the Job or MeasurementLocation that owns the given project. Returns
        /// Guid.Empty when the project or its parent row is not found, or when a SQLiteException
        /// occurs.
        /// </summary>
        public static Guid FindParentId(Guid movieProjectId, IItem company)
        {
            Guid parentGuid = Guid.Empty;
            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(company.DatabaseID), true))
                {
                    conn.Open();
                    using (var cmd = new SQLiteCommand("SELECT * FROM MovieProjects WHERE Guid IS '" + movieProjectId.ToString() + "'", conn))
                    {
                        using (SQLiteDataReader dr = cmd.ExecuteReader())
                        {
                            dr.Read();
                            if (dr.HasRows)
                            {
                                int? parentParentId = null;
                                string parentParentSql = string.Empty;
                                if (dr["ParentJobID"].ToString() != string.Empty)
                                {
                                    parentParentId = int.Parse(dr["ParentJobID"].ToString());
                                    parentParentSql = "SELECT * FROM Jobs WHERE JobID = " + parentParentId.ToString();
                                }
                                // This check runs after the job check. When both parent columns
                                // hold values, the measurement location's query replaces the job's
                                // and its Guid is returned.
                                if (dr["ParentMeasLocID"].ToString() != string.Empty)
                                {
                                    parentParentId = int.Parse(dr["ParentMeasLocID"].ToString());
                                    parentParentSql = "SELECT * FROM MeasurementLocations WHERE MeasLocID = " + parentParentId.ToString();
                                }

                                if (parentParentSql != string.Empty)
                                {
                                    using (var cmd1 = new SQLiteCommand(parentParentSql, conn))
                                    using (SQLiteDataReader dr1 = cmd1.ExecuteReader())
                                    {
                                        dr1.Read();
                                        if (dr1.HasRows)
                                        {
                                            parentGuid = new Guid(dr1["Guid"].ToString());
                                        }
                                    }
                                }
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch(SQLiteException se)
            {
                se.ToString();
            }
            return parentGuid;
        }
        #endregion


        #region Interface methods

        /// <summary>
        /// Update invokes this handler, passing this object, after each successful write.
        /// </summary>
        public MovieProjectChangedDelegate MovieProjectChangedHandler { get => _mpcd;
            set => _mpcd = value; }

        public void VerifyChildOrder()
        {
            ;
        }

        public long SizeOnDisk => -1;
        /// <summary>
        /// Always reports true, and assignments are ignored.
        /// </summary>
        public bool VisibleInHierarchy { get => true; set {; } }

        #endregion


        #region Member variables

        private string _name;
        private string _description;
        private int _id;            // auto incs in table
        private enItemType _type;
        Guid _guid;
        private IItem _parent;
        /// <summary>
        /// Selects the database for every connection this object opens. It is copied from the
        /// parent at construction and is not changed by Move.
        /// </summary>
        private int _dbID;
        /// <summary>
        /// Set through MovieProjectChangedHandler and called at the end of Update.
        /// </summary>
        MovieProjectChangedDelegate _mpcd;

        // Actual details
        private string _projectContentXML;
        /// <summary>
        /// Whether _projectContentXML holds loaded or assigned content. It stays false until
        /// Hydrate finds the row or the property setter runs.
        /// </summary>
        private bool _hydrated;
        #endregion        
    }
}
