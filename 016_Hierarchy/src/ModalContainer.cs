using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SQLite;

namespace Hierarchy
{
    /// <summary>
    /// Tree node holding modal projects under an asset, or under no asset when ParentAssetId is
    /// NULL. Children load lazily from the database and are cached until Refresh clears them.
    /// </summary>
    public class ModalContainer : HierarchyBase
    {
        /// <summary>
        /// Takes the database id from the parent, so parent must not be null here.
        /// </summary>
        public ModalContainer(string name, string description, int id, Guid guid, IItem parent, int orderOnParent) : base(name, description, id, guid, parent, orderOnParent, parent.DatabaseID)
        {
            _type = enItemType.ModalContainer;
        }

        /// <summary>
        /// For callers with no parent object; the database id must be given directly.
        /// </summary>
        public ModalContainer(string name, string description, int id, Guid guid, int orderOnParent, int dbID) : base(name, description, id, guid, null, orderOnParent, dbID)
        {
            _type = enItemType.ModalContainer;
        }

        /// <summary>
        /// Copies identity and database id from another container but drops its parent and takes a
        /// new order.
        /// </summary>
        public ModalContainer(ModalContainer modalCont, int orderOnParent) : base(modalCont._name, modalCont._description, modalCont._id, modalCont._guid, null, orderOnParent, modalCont._dbID)
        {
            _type = enItemType.ModalContainer;
        }

        public override int ImageIndex => 78;
        
        /// <summary>
        /// Returns the cached list once built. Later database changes are not seen until Refresh
        /// resets _children to null.
        /// </summary>
        public override List<IItem> GetChildren()
        {
            if (_children != null)
            {
                return _children;
            }

            _children = new List<IItem>();
            _children.AddRange(GetModalProjects());

            return _children;
        }

        public List<ModalProject> GetModalProjects()
        {
            return ModalProject.GetProjects(_dbID, this);
        }

        /// <summary>
        /// Reads every container in the database, whatever its parent.
        /// </summary>
        public static List<(string Name, int OrderOnParent, Guid Guid)> GetModalContainers(int dbID)
        {
            List<(string Name, int OrderOnParent, Guid Guid)> ret = new List<(string Name, int OrderOnParent, Guid Guid)>();

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbID), true))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM ModalContainers", conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                ReadModalContProperties(reader, out string name, out string description, out int id, out Guid guid, 
                                                        out int parentId, out int orderOnParent); 

                                // The tuple's second field is named OrderOnParent but is filled
                                // with the parent asset id, which is -1 when ParentAssetID is
                                // NULL. Callers get the parent id in that slot.
                                ret.Add((name, parentId, guid));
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

            return ret;
        }

        /// <summary>
        /// A parent that is not an Asset selects the containers whose ParentAssetId is NULL, so all
        /// unassigned containers come back together.
        /// </summary>
        public static List<ModalContainer> GetModalContainers(IItem parent)
        {
            List<ModalContainer> ret = new List<ModalContainer>();

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();

                    string commandText;

                    if (parent is Asset)
                    {
                        commandText = $"SELECT * FROM ModalContainers WHERE ParentAssetId = {(parent as Asset).TableId.ToString()} ORDER BY OrderOnParent";
                    }
                    else
                    {
                        commandText = $"SELECT * FROM ModalContainers WHERE ParentAssetId IS NULL ORDER BY OrderOnParent";
                    }
                    
                    using (SQLiteCommand cmd = new SQLiteCommand(commandText, conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                ReadModalContProperties(reader, out string name, out string description, out int id, out Guid guid, 
                                                        out int parentId, out int orderOnParent);

                                // Each container takes the parent's database id through the
                                // parent-taking constructor.
                                ModalContainer container = new ModalContainer(name, description, id, guid, parent, orderOnParent);
                                ret.Add(container);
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

            // Runs after the connection is closed. A SQLite error caught above leaves the list
            // empty or partial, and this still renumbers whatever was read.
            VerifyOrder(ret);

            return ret;
        }

        /// <summary>
        /// Renumbers the list so that OrderOnParent equals the list index, writing only rows whose
        /// value differs. For example, stored orders 0, 2, 5 become 0, 1, 2, with two rows updated.
        /// The list must already be in display order.
        /// </summary>
        public static void VerifyOrder(List<ModalContainer> modalConts)
        {
            for (int i = 0; i < modalConts.Count; i++)
            {
                if (modalConts[i].OrderOnParent != i)
                {
                    modalConts[i].OrderOnParent = i;
                    modalConts[i].Update();
                }
            }
        }

        /// <summary>
        /// Deletes the child projects first, each with the same remove type and confirmation
        /// callback, then deletes the container row. Siblings are not renumbered here;
        /// GetModalContainers repairs gaps on the next load.
        /// </summary>
        public override void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
        {
            List<ModalProject> projsToDelete = ModalProject.GetProjects(_dbID, this);

            foreach (ModalProject project in projsToDelete)
            {
                project.Delete(removeType, dcd);
            }

            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "DELETE FROM ModalContainers WHERE ModalContainerID = @Id";
                    // Prepare runs before the parameter is added; the value is bound when the
                    // command executes.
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
        /// Writes name, description and order only. The parent asset is changed only by Move.
        /// </summary>
        public override void Update()
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = $"UPDATE ModalContainers SET Name = @Name, Description = @Desc, OrderOnParent = @Order WHERE ModalContainerId = @Id";
                    cmd.Prepare();

                    cmd.Parameters.AddWithValue("@Name", _name);
                    cmd.Parameters.AddWithValue("@Desc", _description);
                    cmd.Parameters.AddWithValue("@Order", _orderOnParent);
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
        /// Reloads name, description and parent from the row with this Guid. OrderOnParent is not
        /// reloaded. If the row is gone, the fields keep their old values.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand($"SELECT * FROM ModalContainers WHERE Guid = '{_guid.ToString()}'", conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            reader.Read();

                            if (reader.HasRows)
                            {
                                ReadModalContProperties(reader, out string name, out string desc, out int id, out Guid guid, 
                                                        out int parentAssetId, out int orderOnParent);

                                _name = name;
                                _description = desc;

                                IItem parent = null;
                                
                                // A NULL parent column reads as -1, and in that case the current
                                // _parent is kept. An asset id that no longer resolves also keeps
                                // the old parent.
                                if (parentAssetId >= 0)
                                {
                                    Asset parentAsset = Asset.FindFromTableId(parentAssetId, _dbID);

                                    if (parentAsset != null)
                                    {
                                        parent = parentAsset;
                                        _parent = parent;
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

            // Runs even after a caught SQLite error, so the child cache always rebuilds from the
            // database.
            _children = null;
            GetChildren();
        }

        /// <summary>
        /// Returns null when the path is already in this container, or when the insert fails. With
        /// refresh set, the new project pulls its samples straight away.
        /// </summary>
        public ModalProject AddModalProject(string path, Guid fileGuid, bool refresh = true)
        {
            ModalProject newProject = null;
            
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                if (CheckIfFileAlreadyInModalCont(conn, path))
                {
                    return null;
                }

                string filePath = path;
                string description = " ";

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    // If the parent is a Company, the row is written with no
                    // ParentModalContainerID, so the project is not linked to this container's id.
                    if (_parent.Type != enItemType.Company)
                    {
                        cmd.CommandText = @"INSERT INTO ModalProjects(FilePath, Description, Guid, ParentModalContainerID) VALUES (@Path, @Desc, @Guid, @Parent)";
                        cmd.Prepare();

                        cmd.Parameters.AddWithValue("@Path", filePath);
                        cmd.Parameters.AddWithValue("@Desc", description);
                        cmd.Parameters.AddWithValue("@Guid", fileGuid.ToString());
                        cmd.Parameters.AddWithValue("@Parent", _id);
                    }
                    else
                    {
                        cmd.CommandText = @"INSERT INTO ModalProjects(FilePath, Description, Guid) VALUES (@Path, @Desc, @Guid)";
                        cmd.Prepare();

                        cmd.Parameters.AddWithValue("@Path", filePath);
                        cmd.Parameters.AddWithValue("@Desc", description);
                        cmd.Parameters.AddWithValue("@Guid", fileGuid.ToString());
                    }

                    try
                    {
                        cmd.ExecuteNonQuery();
                        long lastId = conn.LastInsertRowId;
                        // The row id is narrowed from long to int.
                        newProject = new ModalProject(filePath, description, (int)lastId, fileGuid, this, false);

                        if (refresh)
                        {
                            newProject?.PullSamples();
                        }
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                    }
                }

                conn.Close();
            }

            return newProject;
        }

        /// <summary>
        /// Compares paths by exact string match, so the same file with different case or separators
        /// counts as new. Shows a modal error box on a duplicate, so this must run on the UI
        /// thread.
        /// </summary>
        private bool CheckIfFileAlreadyInModalCont(SQLiteConnection conn, string path)
        {
            // Uses IS rather than =, which gives the same result for an integer id.
            string commandText = $"SELECT * FROM ModalProjects WHERE ParentModalContainerID IS {_id.ToString()}";
            List<string> modalFilePaths = new List<string>();
            
            using (SQLiteCommand cmd = new SQLiteCommand(commandText, conn))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string modPath = reader["FilePath"].ToString();
                        modalFilePaths.Add(modPath);
                    }
                }
            }

            if (modalFilePaths.Contains(path))
            {
                MessageBox.Show("File already present in current modal container.", "File Already Present", 
                                MessageBoxButtons.OK, MessageBoxIcon.Error);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates a container with a fresh Guid.
        /// </summary>
        public static ModalContainer CreateModalContainer(IItem parent, string modalContName, string modalContDesc)
        {
            Guid modalNodeGuid = Guid.NewGuid();
            return CreateModalContainer(parent, modalContName, modalContDesc, modalNodeGuid);
        }

        /// <summary>
        /// Only Asset or Company parents are accepted; anything else returns null. Under a Company,
        /// no row is inserted and the unassigned container is returned instead. The new name is
        /// made unique against sibling names, and the new order is appended after the existing
        /// siblings.
        /// </summary>
        public static ModalContainer CreateModalContainer(IItem parent, string measLocName, string measLocDesc, Guid modalNodeGuid)
        {
            if (parent == null || (parent.Type != enItemType.Asset && parent.Type != enItemType.Company))
            {
                return null;
            }

            ModalContainer newModalContainer = null;

            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
            {
                conn.Open();

                string findNamesCommand = string.Empty;
                int parentID = 0;

                if (parent != null && parent.Type != enItemType.Company)
                {
                    // Returns -1 when no Assets row has the parent's Guid. The sibling query then
                    // matches no rows, and the insert stores -1 as the parent id.
                    parentID = FindParentID(conn, parent);
                    findNamesCommand = "SELECT * FROM ModalContainers WHERE ParentAssetID IS " + parentID.ToString();
                }

                List<string> modalContNames = new List<string>();
                
                if (!string.IsNullOrEmpty(findNamesCommand))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(findNamesCommand, conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                string existingName = reader["Name"].ToString();
                                modalContNames.Add(existingName);
                            }
                        }
                    }
                }

                string newName = FindUniqueNameUnderParent(measLocName, 0, modalContNames);
                // Appending at Count assumes sibling orders are the contiguous range 0..Count-1,
                // which VerifyOrder maintains on load.
                int newOrder = modalContNames.Count;
                
                if (parent != null && parent.Type != enItemType.Company)
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText = @"INSERT INTO ModalContainers(Name, Description, Guid, ParentAssetID, OrderOnParent) VALUES (@Name, @Desc, @Guid, @Parent, @Order)";
                        cmd.Prepare();

                        cmd.Parameters.AddWithValue("@Parent", parentID);
                        cmd.Parameters.AddWithValue("@Name", newName);
                        cmd.Parameters.AddWithValue("@Desc", measLocDesc);
                        cmd.Parameters.AddWithValue("@Guid", modalNodeGuid.ToString());
                        cmd.Parameters.AddWithValue("@Order", newOrder);

                        try
                        {
                            cmd.ExecuteNonQuery();
                            long lastId = conn.LastInsertRowId;
                            newModalContainer = new ModalContainer(newName, measLocDesc, (int)lastId, modalNodeGuid, parent, newOrder);
                        }
                        catch (SQLiteException ex)
                        {
                            ex.ToString();
                        }
                    }

                    conn.Close();
                }
                else
                {
                    newModalContainer = UnassignedModalContainer.GetContainer(parent);
                }
            }

            return newModalContainer;
        }

        /// <summary>
        /// Looks the container up by Guid in the database of the given item.
        /// </summary>
        public static ModalContainer FindFromId(Guid key, IItem company)
        {
            return FindFromId(key, company.DatabaseID);
        }

        public static ModalContainer FindFromId(Guid key, int dbId)
        {
            ModalContainer ret = null;
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbId), true))
                {
                    conn.Open();

                    // Reads only the first row; Guids are expected to be unique.
                    using (SQLiteCommand cmd = new SQLiteCommand($@"SELECT * FROM ModalContainers WHERE Guid = '{key.ToString()}'", conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            reader.Read();

                            if (reader.HasRows)
                            {
                                ReadModalContProperties(reader, out string name, out string desc, out int id, out Guid guid,
                                                        out int parentAssetId, out int orderOnParent);

                                int parentId = parentAssetId;

                                IItem parent = null;
                                
                                // A NULL parent arrives as -1 and matches no asset, so parent
                                // stays null. The container is then built with the database id
                                // given directly.
                                using (SQLiteCommand parentCmd = new SQLiteCommand($@"SELECT * FROM Assets WHERE AssetID = {parentId.ToString()}", conn))
                                {
                                    using (SQLiteDataReader parentReader = parentCmd.ExecuteReader())
                                    {
                                        parentReader.Read();

                                        if (parentReader.HasRows)
                                        {
                                            int parentTableId = int.Parse(parentReader["AssetID"].ToString());

                                            parent = Asset.FindFromTableId(parentTableId, dbId);
                                        }
                                    }
                                }

                                ret = parent != null ? new ModalContainer(name, desc, id, guid, parent, orderOnParent) : new ModalContainer(name, desc, id, guid, orderOnParent, dbId);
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

            return ret;
        }

        /// <summary>
        /// A cut moves this same object and returns it. A copy makes a new empty container with the
        /// same name and description; child projects are not copied.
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
        /// Moves this container to the end of the destination's containers, renames it if the name
        /// clashes there, and closes the gap it leaves among the old siblings. For example, moving
        /// order 1 out of orders 0..3 shifts old orders 2 and 3 to 1 and 2.
        /// </summary>
        private void Move(IItem destination)
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();
                int oldOrder = _orderOnParent;

                IItem oldDestination = _parent;
                List<ModalContainer> oldSiblings = new List<ModalContainer>();
                
                // Sibling lists come from the cached children. The gap shift below indexes this
                // list by order, so it relies on the cache being in order with contiguous values.
                foreach (IItem child in oldDestination.GetChildren())
                {
                    if (child.Type == enItemType.ModalContainer)
                    {
                        oldSiblings.Add(child as ModalContainer);
                    }
                }

                List<ModalContainer> newSiblings = new List<ModalContainer>();
                List<string> newSiblingNames = new List<string>();
                
                // If the destination is the current parent, this object is counted among its own
                // siblings.
                foreach (IItem child in destination.GetChildren())
                {
                    if (child.Type == enItemType.ModalContainer)
                    {
                        newSiblings.Add(child as ModalContainer);
                        newSiblingNames.Add(child.Name);
                    }
                }

                string newName = FindUniqueNameUnderParent(_name, 0, newSiblingNames);

                _orderOnParent = newSiblings.Count;
                _name = newName;

                // An unassigned-container destination gives -1, and is stored as a NULL
                // ParentAssetID.
                int parentID = FindParentID(conn, destination);
                
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "UPDATE ModalContainers SET Name = @Name, ParentAssetID = @ParentID, OrderOnParent = @Order WHERE ModalContainerId = @Id";
                    cmd.Prepare();

                    cmd.Parameters.AddWithValue("@ParentID", destination.Type == enItemType.UnassignedModalContainer ? (object)DBNull.Value : parentID);
                    cmd.Parameters.AddWithValue("@Name", _name);
                    cmd.Parameters.AddWithValue("@Order", _orderOnParent);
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

                for (int i = oldOrder + 1; i < oldSiblings.Count; i++)
                {
                    ModalContainer sibling = oldSiblings[i];
                    sibling.OrderOnParent = i - 1;
                    sibling.Update();
                }

                // The parent reference changes only after the database writes. Neither old nor new
                // parent child caches are reset here.
                _parent = destination;
                conn.Close();
            }
        }

        public IItem Copy(IItem destination)
        {
            ModalContainer newModalCont = CreateModalContainer(destination, Name, Description);
            return newModalCont;
        }

        /// <summary>
        /// Maps an item's Guid to its Assets table id. Returns -1 for an unassigned container or
        /// when no asset has that Guid.
        /// </summary>
        private static int FindParentID(SQLiteConnection conn, IItem destination)
        {
            int parentID = -1;
            
            if (destination.Type != enItemType.UnassignedModalContainer)
            {
                using (SQLiteCommand assCmd = new SQLiteCommand($@"SELECT * FROM Assets WHERE Guid = '{destination.Id.ToString()}'", conn))
                {
                    using (SQLiteDataReader assReader = assCmd.ExecuteReader())
                    {
                        assReader.Read();
                        
                        if (assReader.HasRows)
                        {
                            string assIdStr = assReader["AssetID"].ToString();
                            parentID = int.Parse(assIdStr);
                        }
                    }
                }
            }

            return parentID;
        }

        /// <summary>
        /// Parses a ModalContainers row. A NULL or empty ParentAssetID becomes -1, which every
        /// caller reads as having no asset parent. A non-numeric id or order, or a malformed Guid,
        /// throws FormatException, which the SQLiteException handlers do not catch.
        /// </summary>
        public static void ReadModalContProperties(SQLiteDataReader reader, out string name, out string desc, out int modalContId, out Guid guid, 
                                                   out int parentAssetId, out int orderOnParent)
        {
            name = reader["Name"].ToString();
            desc = reader["Description"].ToString();
            guid = new Guid(reader["Guid"].ToString());

            string modalNodeIdStr = reader["ModalContainerID"].ToString();
            modalContId = int.Parse(modalNodeIdStr);

            string orderStr = reader["OrderOnParent"].ToString();
            orderOnParent = int.Parse(orderStr);

            if (!string.IsNullOrEmpty(reader["ParentAssetID"].ToString()))
            {
                string parentAssetIdStr = reader["ParentAssetID"].ToString();
                parentAssetId = int.Parse(parentAssetIdStr);
            }
            else
            {
                parentAssetId = -1;
            }
        }

        /// <summary>
        /// Looks the container up by row id; an id of -1 or an unknown id returns null.
        /// </summary>
        public static ModalContainer FindFromTableId(int id, int databaseID)
        {
            ModalContainer ret = null;
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(databaseID), true))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand($@"SELECT * FROM ModalContainers WHERE ModalContainerID = '{id.ToString()}'", conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            reader.Read();

                            if (reader.HasRows)
                            {
                                ReadModalContProperties(reader, out string name, out string desc, out int modalNodeId, out Guid guid,
                                                        out int parentId, out int orderOnParent);
                                
                                IItem parent;
                                if (parentId >= 0)
                                {
                                    parent = Asset.FindFromTableId(parentId, databaseID);
                                }
                                else
                                {
                                    parent = null;
                                }

                                // Uses the requested id rather than the one read back; both refer
                                // to the same row.
                                ret = parent != null ? new ModalContainer(name, desc, id, guid, parent, orderOnParent) : new ModalContainer(name, desc, id, guid, orderOnParent, databaseID);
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

            return ret;
        }
    }
}
