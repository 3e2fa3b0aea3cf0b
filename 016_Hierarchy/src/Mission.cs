using ImageAccess;
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace Hierarchy
{
    /// <summary>
    /// A saved mission holds opaque action and callback byte arrays. It lives in the item tree but
    /// supports no children, paste, refresh or image index.
    /// </summary>
    public class Mission : IItem
    {
        /// <summary>
        /// TableId is not set here; only CreateMission assigns it, so missions loaded by
        /// GetMissions or GetMission keep TableId 0.
        /// </summary>
        private Mission(Guid guid, string name, string description, byte[] actions, byte[] callbacks, int databaseId)
        {
            Id = guid;
            Name = name;
            Description = description;
            Actions = actions;
            Callbacks = callbacks;
            Type = enItemType.Mission;
            DatabaseID = databaseId;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public enItemType Type { get; set; }
        public byte[] Actions { get; set; }
        public byte[] Callbacks { get; set; }
        public int TableId { get; set; }
        public int DatabaseID { get; set; }
        public int ImageIndex => throw new NotSupportedException();
        /// <summary>
        /// Children reads as null, and setting it throws.
        /// </summary>
        List<IItem> IItem.Children { get => null; set => throw new NotSupportedException(); }
        public IItem Parent { get; set; }
        public long SizeOnDisk => throw new NotSupportedException();

        public void VerifyChildOrder()
        {
            throw new NotSupportedException();
        }

        public List<IItem> GetChildren()
        {
            return null;
        }

        public IItem Paste(IItem destination, enCutCopyType type)
        {
            throw new NotSupportedException();
        }

        public void Refresh()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Deletes by TableId. A mission from GetMissions or GetMission has TableId 0, so its row
        /// is not matched. Errors are swallowed.
        /// </summary>
        public void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "DELETE FROM Missions WHERE MissionID = @Id";
                    cmd.Prepare();

                    cmd.Parameters.AddWithValue("@Id", TableId);

                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Removes every mission in this object's database, not only this one.
        /// </summary>
        public void DeleteAll()
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "DELETE FROM Missions";
                    cmd.Prepare();

                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null if the insert fails. The Guid is written into the SQL text rather than
        /// bound as a parameter; its standard string form is hex digits and hyphens.
        /// </summary>
        public static Mission CreateMission(Guid id, string name, string description, byte[] actions, byte[] callbacks, int databaseId)
        {
            Mission t = null;
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(databaseId), true))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    // Actions and callbacks are bound as byte arrays and stored as BLOBs.
                    cmd.CommandText = $@"INSERT INTO Missions(Name, Description, Guid, Actions, Callbacks) VALUES (@Name, @Desc, '{id}', @Actions, @Callbacks)";
                    cmd.Prepare();

                    cmd.Parameters.AddWithValue("@Name", name);
                    cmd.Parameters.AddWithValue("@Desc", description);
                    cmd.Parameters.AddWithValue("@Actions", actions);
                    cmd.Parameters.AddWithValue("@Callbacks", callbacks);

                    try
                    {
                        cmd.ExecuteNonQuery();
                        long lastId = conn.LastInsertRowId;
                        t = new Mission(id, name, description, actions, callbacks, databaseId);
                        t.TableId = (int)lastId;
                    }
                    catch (SQLiteException)
                    {

                    }
                }
            }
            return t;
        }

        /// <summary>
        /// Finds the row by Guid rather than TableId, so it also works on loaded missions whose
        /// TableId is 0. It changes nothing if no row has that Guid.
        /// </summary>
        public void Update()
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = $@"UPDATE Missions SET Name = @Name, Description = @Desc, Actions = @Actions, Callbacks = @Callbacks WHERE Guid = '{Id}'";
                    cmd.Prepare();

                    cmd.Parameters.AddWithValue("@Name", Name);
                    cmd.Parameters.AddWithValue("@Desc", Description);
                    cmd.Parameters.AddWithValue("@Actions", Actions);
                    cmd.Parameters.AddWithValue("@Callbacks", Callbacks);

                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty or partial list on a SQLite error. A NULL Actions or Callbacks column
        /// fails the byte[] cast with InvalidCastException, which is not caught.
        /// </summary>
        public static List<Mission> GetMissions(int databaseID)
        {
            List<Mission> ret = new List<Mission>();

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(databaseID), true))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand($"SELECT * FROM Missions", conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                Mission test = new Mission(Guid.Parse($"{reader["Guid"]}"), $"{reader["Name"]}", $"{reader["Description"]}", (byte[])reader["Actions"], (byte[])reader["Callbacks"], databaseID);
                                ret.Add(test);
                            }
                        }
                    }
                }
            }
            catch (SQLiteException)
            {

            }

            return ret;
        }

        /// <summary>
        /// Returns null when no row has this Guid or on a SQLite error.
        /// </summary>
        public static Mission GetMission(int databaseID, Guid id)
        {
            Mission ret = null;

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(databaseID), true))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand($"SELECT * FROM Missions where Guid = '{id}'", conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            reader.Read();

                            if (reader.HasRows)
                            {
                                ret = new Mission(Guid.Parse($"{reader["Guid"]}"), $"{reader["Name"]}", $"{reader["Description"]}", (byte[])reader["Actions"], (byte[])reader["Callbacks"], databaseID);
                            }
                        }
                    }
                }
            }
            catch (SQLiteException)
            {

            }

            return ret;
        }

        /// <summary>
        /// Always visible; assignments are ignored.
        /// </summary>
        public bool VisibleInHierarchy
        {
            get
            {
                return true;
            }
            set
            {

            }
        }
    }
}
