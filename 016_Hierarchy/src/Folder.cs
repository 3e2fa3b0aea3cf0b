/*
 * Represents a node of a tree stored in an SQLite Folders table. The same class also serves for
 * company, device-root and unassigned-job nodes, which differ only by item type and icon index.
 * Children are loaded lazily by GetChildren and cached in the inherited _children list until
 * Refresh clears it. Static helpers read rows into Folder objects, insert new rows with a name
 * made unique among siblings, and keep OrderOnParent a 0-based sequence through VerifyOrder. Paste
 * either moves the row under a new parent and closes the gap among its old siblings, or copies it
 * with its folders and assets. Many database calls catch SQLiteException and discard it, so a
 * failed query yields null, an empty or partial list, or unchanged state instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Reflection;

namespace Hierarchy
{
    public class Folder : HierarchyBase
    {
        /// <summary>
        /// Builds a child folder under a known parent. The parent must be non-null because its
        /// DatabaseID is read for the base constructor. The node always gets the Folder type and
        /// icon index 1.
        /// </summary>
        public Folder(string name, string description, int id, Guid guid, IItem parent, int orderOnParent)
            : base(name, description, id, guid, parent, orderOnParent, parent.DatabaseID)
        {
            _type = enItemType.Folder;
            _imgIdx = 1;
        }

        /// <summary>
        /// Builds a folder with no parent object, taking the database id directly.
        /// BuildFolderFromReader uses it for a looked-up parent whose own parent is not loaded.
        /// </summary>
        public Folder(string name, string description, int id, Guid guid, int orderOnParent, int dbId)
            : base(name, description, id, guid, null, orderOnParent, dbId)
        {
            _type = enItemType.Folder;
            _imgIdx = 1;
        }

        /// <summary>
        /// Builds a top-level node of the given type with table id -1, order 0 and no parent.
        /// Company gets icon 0, DeviceRoot gets icon 32, and any other type keeps the default 0.
        /// </summary>
        public Folder(string name, string description, Guid guid, int dbID, enItemType type) :
            base(name, description, -1, guid, null, 0, dbID)
        {
            _type = type;
            if (type == enItemType.Company)
            {
                _imgIdx = 0;
            }
            else if (type == enItemType.DeviceRoot)
            {
                _imgIdx = 32;
            }
        }

        /// <summary>
        /// Builds a typed child node with an empty Guid and order 0 under a non-null parent. Only
        /// UnassignedJobContainer sets icon 4; any other type keeps 0.
        /// </summary>
        public Folder(string name, string description, int id, IItem parent, enItemType type)
            : base(name, description, id, Guid.Empty, parent, 0, parent.DatabaseID)
        {
            _type = type;
            if (_type == enItemType.UnassignedJobContainer)
            {
                _imgIdx = 4;
            }
        }

        /// <summary>
        /// Takes the identity, text, database id and icon index of another folder, but gives it a
        /// new order and no parent. The type is forced to Folder even when the source had another
        /// type.
        /// </summary>
        public Folder(Folder f, int orderOnParent)
            : base(f._name, f._description, f._id, f._guid, null, orderOnParent, f._dbID)
        {
            _type = enItemType.Folder;
            _imgIdx = f._imgIdx;
        }

        public override int ImageIndex { get { return _imgIdx; } }

        /// <summary>
        /// Returns the cached child list when it is loaded, and otherwise fills it once according
        /// to type. Folder and Company get subfolders, then assets; a Company then appends its two
        /// unassigned containers. UnassignedJobContainer gets jobs and DeviceRoot gets devices. Any
        /// other type gets an empty list, which is still cached.
        /// </summary>
        public override List<IItem> GetChildren()
        {
            // A non-null list, even an empty one, counts as loaded; Refresh sets it to null to
            // force a reload.
            if (_children != null)
            {
                return _children;
            }

            _children = new List<IItem>();
            if (_type == enItemType.Folder || _type == enItemType.Company)
            {
                var folders = GetFolders(this);
                _children.AddRange(folders);
                var assets = Asset.GetAssets(this);
                _children.AddRange(assets);

                if (_type == enItemType.Company)
                {
                    _children.Add(UnassignedJobContainer.GetContainer(this));
                    _children.Add(UnassignedModalContainer.GetContainer(this));
                }
            }
            else if (_type == enItemType.UnassignedJobContainer)
            {
                _children.AddRange(Job.GetJobs(this));
            }
            else if (_type == enItemType.DeviceRoot)
            {
                // GetEntryAssembly can return null. The null-conditional then leaves the name
                // null, and the else branch loads filtered monitoring devices.
                var entryAssemblyExecutableName =  Assembly.GetEntryAssembly()?.GetName().Name;
                // The device list depends on the hosting executable: a name starting with
                // MissionExplorer gets spot devices, and anything else gets the filtered
                // monitoring devices.
                if (entryAssemblyExecutableName != null 
                    && entryAssemblyExecutableName.StartsWith("MissionExplorer"))
                {
                    _children.AddRange(MonitoringDevice.GetSpotDevices(this));
                }
                else
                {
                    _children.AddRange(MonitoringDevice.GetMonitoringDevices(this, filter: true));
                }
            }
            return _children;
        }

        /// <summary>
        /// Reads the direct subfolders of parent ordered by OrderOnParent, building each one with
        /// parent as its parent object, then renumbers them so their orders run 0..n-1. A Company
        /// parent selects root rows, where ParentFolderId is NULL. Any other parent must be a
        /// Folder, because it is cast to read its TableId.
        /// </summary>
        public static List<Folder> GetFolders(IItem parent)
        {
            List<Folder> ret = new List<Folder>();

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();
                    string idSelect;
                    if (parent.Type == enItemType.Company)
                    {
                        idSelect = "SELECT * FROM Folders WHERE ParentFolderId IS NULL ORDER BY OrderOnParent";
                    }
                    else
                    {
                        idSelect = "SELECT * FROM Folders WHERE ParentFolderId = @ParentId ORDER BY OrderOnParent";
                    }

                    using (SQLiteCommand query = new SQLiteCommand(idSelect, conn))
                    {
                        if (parent.Type != enItemType.Company)
                        {
                            // The cast throws InvalidCastException for a parent that is neither a
                            // Company-typed node nor a Folder instance.
                            query.Parameters.AddWithValue("@ParentId", ((Folder)parent).TableId);
                        }

                        using (SQLiteDataReader reader = query.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                string name = reader["Name"].ToString();
                                string desc = reader["Description"].ToString();
                                // Columns are read through ToString and parsed, so a NULL or
                                // malformed value throws FormatException. The SQLiteException
                                // handler below does not catch that.
                                int id = int.Parse(reader["FolderID"].ToString());
                                Guid guid = new Guid(reader["Guid"].ToString());
                                int orderOnParent = int.Parse(reader["OrderOnParent"].ToString());
                                Folder folder = new Folder(name, desc, id, guid, parent, orderOnParent);
                                ret.Add(folder);
                            }
                        }
                    }

                    conn.Close();
                }
            }
            catch (SQLiteException x)
            {
                x.ToString();
            }

            // Runs even after a swallowed error. Example: stored orders 0, 2, 5 become 0, 1, 2,
            // and the second and third folders are written back through Update.
            VerifyOrder(ret);

            return ret;
        }

        /// <summary>
        /// Deletes bottom-up: each subfolder recursively, then each asset, and only then this
        /// folder's own row, so children go before their parent row. The lists come from fresh
        /// queries rather than the cached _children, and the same confirmation delegate is passed
        /// to every child.
        /// </summary>
        public override void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
        {
            var children = GetFolders(this);
            foreach (var f in children)
            {
                f.Delete(removeType, dcd);
            }

            var assets = Asset.GetAssets(this);
            foreach (var asset in assets)
            {
                asset.Delete(removeType, dcd);
            }
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "DELETE FROM Folders WHERE FolderId = @Id";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@Id", _id);
                    try
                    {
                        // A failed delete is swallowed. The row stays in place even though its
                        // children may already have been removed.
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException x)
                    {
                        x.ToString();
                    }
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Writes the in-memory name, description and order back to the database. A Folder-typed
        /// node updates its own Folders row by table id. Any other type, such as a Company node,
        /// updates CompanyInfo name and description with no WHERE clause, so every row of that
        /// table gets the values and no order is stored.
        /// </summary>
        public override void Update()
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    if (_type == enItemType.Folder)
                    {
                        cmd.CommandText = "UPDATE Folders SET Name = @Name, Description = @Desc, OrderOnParent = @Order WHERE FolderId = @Id";
                        cmd.Prepare();
                        cmd.Parameters.AddWithValue("@Name", _name);
                        cmd.Parameters.AddWithValue("@Desc", _description);
                        cmd.Parameters.AddWithValue("@Order", _orderOnParent);
                        cmd.Parameters.AddWithValue("@Id", _id);
                    }
                    else
                    {
                        cmd.CommandText = "UPDATE CompanyInfo SET Name = @Name, Description = @Desc";
                        cmd.Prepare();
                        cmd.Parameters.AddWithValue("@Name", _name);
                        cmd.Parameters.AddWithValue("@Desc", _description);
                    }

                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException x)
                    {
                        x.ToString();
                    }
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Drops and reloads the child cache, then rereads name and description from the Folders
        /// row matching this node's Guid. When no row matches, the current values stay.
        /// </summary>
        public override void Refresh()
        {
            _children = null;  // empty list will be created when call GetChildren
            GetChildren();   // refreshing assets and jobs

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
                {
                    conn.Open();
                    using (SQLiteCommand query = new SQLiteCommand("SELECT * FROM Folders WHERE Guid = @Guid", conn))
                    {
                        query.Parameters.AddWithValue("@Guid", _guid.ToString());
                        using (SQLiteDataReader reader = query.ExecuteReader())
                        {
                            // HasRows reflects whether the result set had any row, so a missing
                            // row just skips the assignment.
                            reader.Read();
                            if (reader.HasRows)
                            {
                                string name = reader["Name"].ToString();
                                string desc = reader["Description"].ToString();
                                _name = name;
                                _description = desc;
                            }
                        }
                    }

                    conn.Close();
                }
            }
            catch (SQLiteException x)
            {
                x.ToString();
            }
        }

        #region Paste/Copy

        /// <summary>
        /// Creates a folder with a fresh random Guid; the overload below chooses the name and
        /// order.
        /// </summary>
        public static Folder CreateFolder(IItem parent, string folderName, string folderDesc)
        {
            Guid folderGuid = Guid.NewGuid();
            return CreateFolder(parent, folderName, folderDesc, folderGuid);
        }

        /// <summary>
        /// Inserts a new Folders row under parent and returns it as a Folder. It returns null when
        /// parent is neither Folder nor Company, or when the insert fails. The name is made unique,
        /// case-insensitively, among the parent's existing subfolders, and the order equals their
        /// count so the folder lands last. Example: with siblings Data and Logs, folderName data
        /// becomes data (2) with order 2.
        /// </summary>
        public static Folder CreateFolder(IItem parent, string folderName, string folderDesc, Guid folderGuid)
        {
            if (parent.Type != enItemType.Folder && parent.Type != enItemType.Company)
            {
                return null;
            }

            Folder ret = null;
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
            {
                conn.Open();

                int parentId;
                string parentSelect;
                if (parent.Type == enItemType.Company)
                {
                    // Company children are root rows, so no parent id is looked up. The -1 is
                    // never written, because the Company insert leaves out ParentFolderID.
                    parentId = -1;
                    parentSelect = "SELECT * FROM Folders WHERE ParentFolderID IS NULL";
                }
                else
                {
                    // Resolves the parent's table id from its Guid; -1 means that Guid has no
                    // Folders row.
                    parentId = FindParentFolderID(conn, parent);

                    // In SQLite, IS compares like = but also treats two NULLs as equal.
                    parentSelect = "SELECT * FROM Folders WHERE ParentFolderID IS @Parent";
                }

                List<string> listNames = new List<string>();
                using (SQLiteCommand listSqCmd = new SQLiteCommand(parentSelect, conn))
                {
                    if (parent.Type != enItemType.Company)
                    {
                        listSqCmd.Parameters.AddWithValue("@Parent", parentId);
                    }

                    using (SQLiteDataReader reader = listSqCmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string name = reader["Name"].ToString();
                            listNames.Add(name);
                        }
                    }
                }

                var uniqueFolderName = FindUniqueNameUnderParent(folderName, 0, listNames);
                // Using the sibling count as the new order assumes the existing orders already run
                // 0..n-1.
                var orderOnParent = listNames.Count;

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    if (parent.Type == enItemType.Folder)
                    {
                        cmd.CommandText = "INSERT INTO Folders(Name, Description, Guid, ParentFolderID, OrderOnParent) VALUES (@Name, @Desc, @Guid, @Parent, @Order)";
                        cmd.Prepare();
                        cmd.Parameters.AddWithValue("@Parent", parentId);
                    }
                    else
                    {
                        cmd.CommandText = "INSERT INTO Folders(Name, Description, Guid, OrderOnParent) VALUES (@Name, @Desc, @Guid, @Order)";
                        cmd.Prepare();
                    }

                    cmd.Parameters.AddWithValue("@Name", uniqueFolderName);
                    cmd.Parameters.AddWithValue("@Desc", folderDesc);
                    cmd.Parameters.AddWithValue("@Guid", folderGuid.ToString());
                    cmd.Parameters.AddWithValue("@Order", orderOnParent);

                    try
                    {
                        cmd.ExecuteNonQuery();
                        // LastInsertRowId is read on the same connection right after the insert,
                        // which gives the new FolderID; it is narrowed to int.
                        long lastId = conn.LastInsertRowId;
                        ret = new Folder(uniqueFolderName, folderDesc, (int)lastId, folderGuid, parent, orderOnParent);
                    }
                    catch (SQLiteException x)
                    {
                        // On failure ret stays null, and Copy treats that as a failed copy.
                        x.ToString();
                    }
                }

                conn.Close();
            }

            return ret;
        }

        /// <summary>
        /// Cut moves this same folder and returns it. Any other type makes a recursive copy and
        /// returns the new folder, or null if creation failed.
        /// </summary>
        public override IItem Paste(IItem destination, enCutCopyType type)
        {
            if (type == enCutCopyType.Cut)
            {
                Move(destination);
                return this;
            }

            return Copy(destination);
        }

        /// <summary>
        /// Reparents this folder under destination. It gives the folder a name unique among
        /// destination's subfolders and places it last there. One UPDATE then writes the name,
        /// parent and order, the old siblings after it shift up one place, and only then is _parent
        /// replaced. Both sibling lists come from the parents' cached children.
        /// </summary>
        private void Move(IItem destination)
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                // Keeping track of original order on parent before moved the folder
                var orderOnParent = _orderOnParent;

                var originalParent = _parent;

                // Finding siblings with greater order on parent before moving folder
                var siblingsFromParent = new List<Folder>();
                // The old parent's children are collected before the row changes. The renumbering
                // loop below treats each folder's index in this list as its OrderOnParent.
                foreach (var child in originalParent.GetChildren())
                {
                    if (child.Type == enItemType.Folder)
                    {
                        siblingsFromParent.Add(child as Folder);
                    }
                }

                // Preparing names for move
                var subchildren = new List<Folder>();
                var subchildrenNames = new List<string>();
                // Children is only the cache, so it is loaded when null; otherwise the subfolder
                // names would be missing.
                if (destination.Children == null)
                {
                    destination.GetChildren();
                }
                foreach (var child in destination.Children)
                {
                    if (child.Type == enItemType.Folder)
                    {
                        subchildren.Add(child as Folder);
                        subchildrenNames.Add(child.Name);
                    }
                }

                var moveName = FindUniqueNameUnderParent(_name, 0, subchildrenNames);
                // Places the folder after destination's existing subfolders; for example, three
                // subfolders there give order 3.
                _orderOnParent = subchildren.Count;
 

                // Moving folder
                _name = moveName;

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    var parentID = FindParentFolderID(conn, destination);
                    // A destination whose Guid has no Folders row yields -1, and this folder
                    // becomes a root row with ParentFolderID NULL.
                    if (parentID >= 0)
                    {
                        cmd.CommandText = "UPDATE Folders SET Name = @Name, ParentFolderID = @ParentID, OrderOnParent = @Order WHERE FolderId = @Id";
                        cmd.Prepare();
                        cmd.Parameters.AddWithValue("@ParentID", parentID);
                    }
                    else
                    {
                        cmd.CommandText = "UPDATE Folders SET Name = @Name, ParentFolderID = NULL, OrderOnParent = @Order WHERE FolderId = @Id";
                        cmd.Prepare();
                    }

                    cmd.Parameters.AddWithValue("@Name", _name);
                    cmd.Parameters.AddWithValue("@Order", _orderOnParent);
                    cmd.Parameters.AddWithValue("@Id", _id);

                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException x)
                    {
                        x.ToString();
                    }
                }

                // Updating siblings
                for (var i = orderOnParent + 1; i < siblingsFromParent.Count; i++)
                {
                    // Each later old sibling moves up one place. Example: moving the folder at
                    // order 1 of four gives the siblings at 2 and 3 the orders 1 and 2, each saved
                    // by Update.
                    var sibling = siblingsFromParent[i];
                    sibling.OrderOnParent = i - 1;
                    sibling.Update();
                }

                // _parent changes last, after the old parent's children were read and renumbered.
                _parent = destination;

                conn.Close();
            }
        }

        /// <returns>Returns the new Folder.</returns>
        private IItem Copy(IItem destination)
        {
            // Creates the copy under destination first so that child copies have a parent to go
            // under; the name may gain a numbered suffix there.
            Folder newFolder = Folder.CreateFolder(destination, Name, Description);
            if (newFolder == null)
            {
                return null;
            }

            // The source's children load here if they are not cached, so the copy walks the
            // current subfolders and assets.
            if (_children == null)
            {
                GetChildren();
            }

            if (_children != null)
            {
                // Only Folder and Asset children are copied, and folders recursively; other child
                // types are skipped.
                foreach (IItem child in _children)
                {
                    if (child.Type == enItemType.Folder)
                    {
                        ((Folder)child).Copy(newFolder);
                    }
                    else if (child.Type == enItemType.Asset)
                    {
                        ((Asset)child).Copy(newFolder);
                    }
                }
            }

            newFolder.GetChildren();  // Need to refresh to create the childrens

            return newFolder;
        }

        #endregion Paste/Copy

        /// <summary>
        /// Returns the FolderID of the row whose Guid equals destination.Id, or -1 when no such row
        /// exists. It uses the caller's open connection and does not catch errors.
        /// </summary>
        internal static int FindParentFolderID(SQLiteConnection conn, IItem destination)
        {
            int parentId = -1;

            // Get parent table IDs
            using (SQLiteCommand queryParent = new SQLiteCommand("SELECT * FROM Folders WHERE Guid = @Guid", conn))
            {
                queryParent.Parameters.AddWithValue("@Guid", destination.Id.ToString());
                using (SQLiteDataReader readerParent = queryParent.ExecuteReader())
                {
                    readerParent.Read();
                    if (readerParent.HasRows)
                    {
                        parentId = int.Parse(readerParent["FolderID"].ToString());
                    }
                }
            }

            return parentId;
        }

        /// <summary>
        /// Renumbers this node's subfolders and its assets separately, so each type keeps its own
        /// 0-based order sequence.
        /// </summary>
        public override void VerifyChildOrder()
        {
            // Folders
            var folders = GetFolders(this);
            VerifyOrder(folders);

            // Assets
            var assets = Asset.GetAssets(this);
            Asset.VerifyOrder(assets);
        }

        /// <summary>
        /// Sets each folder's OrderOnParent to its list index and saves only the ones that differ,
        /// so the list order defines the result.
        /// </summary>
        public static void VerifyOrder(List<Folder> folders)
        {
            for (int i = 0; i < folders.Count; i++)
            {
                if (folders[i].OrderOnParent != i)
                {
                    folders[i].OrderOnParent = i;
                    folders[i].Update();
                }
            }
        }

        /// <summary>
        /// Looks up a single folder by Guid in the company's database and returns it with a rebuilt
        /// parent. It returns null when no row matches or the query fails.
        /// </summary>
        public static Folder FindFromId(Guid key, IItem company)
        {
            Folder returnFolder = null;

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(company.DatabaseID), true))
                {
                    conn.Open();
                    using (SQLiteCommand query = new SQLiteCommand("SELECT * FROM Folders WHERE Guid = @Guid", conn))
                    {
                        query.Parameters.AddWithValue("@Guid", key.ToString());
                        using (SQLiteDataReader reader = query.ExecuteReader())
                        {
                            reader.Read();

                            if (reader.HasRows)
                            {
                                returnFolder = BuildFolderFromReader(reader, conn, company.DatabaseID);
                            }
                        }
                    }

                    conn.Close();
                }
            }
            catch (SQLiteException x)
            {
                x.ToString();
            }

            return returnFolder;
        }

        /// <summary>
        /// Works like FindFromId, but is keyed by FolderID in the given database.
        /// </summary>
        public static Folder FindFromTableId(int id, int databaseID)
        {
            Folder returnFolder = null;

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(databaseID), true))
                {
                    conn.Open();
                    using (SQLiteCommand query = new SQLiteCommand("SELECT * FROM Folders WHERE FolderID = @Id", conn))
                    {
                        query.Parameters.AddWithValue("@Id", id);
                        using (SQLiteDataReader reader = query.ExecuteReader())
                        {
                            reader.Read();

                            if (reader.HasRows)
                            {
                                returnFolder = BuildFolderFromReader(reader, conn, databaseID);
                            }
                        }
                    }

                    conn.Close();
                }
            }
            catch (SQLiteException x)
            {
                x.ToString();
            }

            return returnFolder;
        }

        /// <summary>
        /// Turns the current row into a Folder whose parent is rebuilt one level only. A second
        /// query on the same connection loads the parent row as a parentless Folder. A row whose
        /// ParentFolderID is NULL or unreadable gets the database root as parent instead.
        /// </summary>
        private static Folder BuildFolderFromReader(SQLiteDataReader reader, SQLiteConnection conn, int dbId)
        {
            // Folder
            string name = reader["Name"].ToString();
            string desc = reader["Description"].ToString();
            Guid guid = new Guid(reader["Guid"].ToString());
            int orderOnParent = int.Parse(reader["OrderOnParent"].ToString());
            int id = int.Parse(reader["FolderID"].ToString());

            // Parent - need to get parent guid
            int parentFolderId = -1;
            try
            {
                // A NULL column reads as an empty string and maps to -1. A parse error is
                // swallowed and also leaves -1, so the root becomes the parent.
                parentFolderId = string.IsNullOrEmpty(reader["ParentFolderID"].ToString()) ? -1 : int.Parse(reader["ParentFolderID"].ToString());
            }
            catch (Exception)
            {
            }

            Folder parent = null;
            if (parentFolderId >= 0)
            {
                using (SQLiteCommand query2 = new SQLiteCommand("SELECT * FROM Folders WHERE FolderID = @Id", conn))
                {
                    query2.Parameters.AddWithValue("@Id", parentFolderId);
                    using (SQLiteDataReader reader2 = query2.ExecuteReader())
                    {
                        reader2.Read();

                        if (reader2.HasRows)
                        {
                            string nameParent = reader2["Name"].ToString();
                            string descParent = reader2["Description"].ToString();
                            Guid guidParent = new Guid(reader2["Guid"].ToString());
                            int orderOnParentParent = int.Parse(reader["OrderOnParent"].ToString());

                            int id2 = -1;
                            try
                            {
                                // The parent's own FolderID is its table id; the root is used
                                // as parent only if that value cannot be read.
                                id2 = int.Parse(reader2["FolderID"].ToString());
                                parent = new Folder(nameParent, descParent, id2, guidParent, orderOnParentParent, dbId);
                            }
                            catch (Exception)
                            {
                                parent = Root.GetRoot(dbId);
                            }
                        }
                    }
                }
            }
            else
            {
                parent = Root.GetRoot(dbId);
            }

            return new Folder(name, desc, id, guid, parent, orderOnParent);
        }

        /// <summary>
        /// Icon index chosen by the constructors; it stays 0 when a constructor sets none.
        /// </summary>
        private int _imgIdx;
    }
}
