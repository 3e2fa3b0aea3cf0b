/*
 * Maps rows of the NotificationTargets table in an SQLite database to NotificationTarget objects
 * and writes them back. Each object keeps a database id, taken from a parent IItem or passed in
 * directly, which HierarchyAccess.GetConnectionString turns into a connection string for later
 * Delete or Update calls. The static methods read all rows or a single row; the single-row lookups
 * build objects through BuildFolderFromReader. CreateNotificationTarget inserts a row whose order
 * is the current row count. Each call opens and closes its own connection, and SQLite exceptions
 * are caught, so failures show up as null or a shorter list rather than a throw.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace Hierarchy
{
    public class NotificationTarget
    {
        /// <summary>
        /// Round-trip format with seven fractional digits; K adds Z for a UTC DateTime, an offset
        /// for a Local one and nothing for Unspecified, so the stored text depends on the value's
        /// Kind.
        /// </summary>
        const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fffffffK";

        string _name;
        string _description;
        /// <summary>
        /// Integer row key in the table, used by Delete; set to -1 by the constructor that has no
        /// row id.
        /// </summary>
        int _id;
        /// <summary>
        /// Identifies the row for Update and FindFromId; exposed through the Id property.
        /// </summary>
        Guid _guid;
        string _email;
        TimeSpan _interval;
        int _orderOnParent;
        DateTime _utcTimestamp;
        /// <summary>
        /// Database id handed to HierarchyAccess.GetConnectionString; set only at construction,
        /// with no setter.
        /// </summary>
        int _dbID;

        #region Constructors.

        /// <summary>
        /// Used when the row id is known; only parent.DatabaseID is kept from parent, so parent
        /// must not be null.
        /// </summary>
        public NotificationTarget(string name, string description, int id, Guid guid,
            IItem parent, int orderOnParent, string email, TimeSpan interval, DateTime utcTimestamp)
        {
            _name = name;
            _description = description;
            _id = id;
            _guid = guid;
            _email = email;
            _interval = interval;
            _orderOnParent = orderOnParent;
            _utcTimestamp = utcTimestamp;
            _dbID = parent.DatabaseID;
        }

        /// <summary>
        /// Takes the database id directly and has no row id, so _id is set to -1.
        /// </summary>
        public NotificationTarget(string name, string description, Guid guid, int dbID,
            int orderOnParent, string email, TimeSpan interval, DateTime utcTimestamp)
        {
            _name = name;
            _description = description;
            _id = -1;
            _guid = guid;
            _email = email;
            _interval = interval;
            _orderOnParent = orderOnParent;
            _utcTimestamp = utcTimestamp;
            _dbID = dbID;
        }
        #endregion

        #region Properties.
        public string Name { get { return _name; } set { _name = value; } }
        public string Email { get { return _email; } set { _email = value; } }
        public TimeSpan Interval { get { return _interval; } set { _interval = value; } }
        /// <summary>
        /// Id returns the Guid, not the integer row id, which has no public accessor.
        /// </summary>
        public Guid Id { get { return _guid; } set { _guid = value; } }
        public DateTime UtcTimestamp { get { return _utcTimestamp; } set { _utcTimestamp = value; } }
        public int OrderOnParent { get { return _orderOnParent; } set { _orderOnParent = value; } }
        #endregion

        #region Static.
        /// <summary>
        /// Reads every row of the table in the parent's database, sorted by OrderOnParent; the
        /// parent only chooses the database and does not filter rows. A SQLiteException ends the
        /// read and returns the rows collected so far, while parse errors from int.Parse, the Guid
        /// constructor or TimeSpan.Parse are not caught and propagate.
        /// </summary>
        public static List<NotificationTarget> GetNotificationTargets(IItem parent)
        {
            var folders = new List<NotificationTarget>();

            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();
                    using (var command = new SQLiteCommand("SELECT * FROM NotificationTargets ORDER BY OrderOnParent", conn))
                    {
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                string name = reader["Name"].ToString();
                                string description = reader["Description"].ToString();
                                int notifId = int.Parse(reader["NotificationTargetID"].ToString());
                                Guid id = new Guid(reader["Guid"].ToString());
                                string email = reader["EmailAddress"].ToString();
                                TimeSpan interval = TimeSpan.Parse(reader["Interval"].ToString());
                                int orderOnParent = int.Parse(reader["OrderOnParent"].ToString());
                                // Parsing honours a stored Z or offset suffix, and ToUniversalTime
                                // then yields UTC; text with no suffix is read as local time
                                // before conversion.
                                DateTime timestamp = DateTime.Parse(reader["UtcTimestamp"].ToString()).ToUniversalTime();

                                NotificationTarget newNot
                                    = new NotificationTarget(name, description, notifId, id, parent, orderOnParent, email, interval, timestamp);
                                folders.Add(newNot);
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

            return folders;
        }


        /// <summary>
        /// Deletes by the integer row id, so it depends on _id having come from a database row.
        /// </summary>
        public void Delete()
        {
            using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();
                using (var command = new SQLiteCommand(conn))
                {
                    command.CommandText = "DELETE FROM NotificationTargets WHERE NotificationTargetId = @Id";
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
        /// Matches the row by Guid, so it works for objects from either constructor. Every editable
        /// column is overwritten from the fields, including OrderOnParent, so reordering is done by
        /// setting OrderOnParent and calling Update.
        /// </summary>
        public void Update()
        {
            using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();
                using (var command = new SQLiteCommand(conn))
                {
                    command.CommandText = "UPDATE NotificationTargets SET Name = @Name, Description = @Desc, EmailAddress = @Email, Interval = @Interval, OrderOnParent = @Order, UtcTimestamp = @UtcTimestamp WHERE Guid = @Guid";
                    command.Prepare();

                    command.Parameters.AddWithValue("@Name", _name);
                    command.Parameters.AddWithValue("@Desc", _description);
                    command.Parameters.AddWithValue("@Email", _email);
                    command.Parameters.AddWithValue("@Interval", _interval);
                    command.Parameters.AddWithValue("@Order", _orderOnParent);
                    command.Parameters.AddWithValue("@Guid", _guid.ToString());
                    // Unlike the insert, the timestamp is formatted without ToUniversalTime, so a
                    // Local value is stored with its offset rather than with Z.
                    command.Parameters.AddWithValue("@UtcTimestamp", _utcTimestamp.ToString(DateTimeFormat));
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
        /// Overload that generates a fresh Guid for the new row.
        /// </summary>
        public static NotificationTarget CreateNotificationTarget(IItem parent, string name, string desc, string email, TimeSpan interval, DateTime utcTimestamp)
        {
            var id = Guid.NewGuid();
            return CreateNotificationTarget(parent, name, desc, id, email, interval, utcTimestamp);
        }

        public static NotificationTarget CreateNotificationTarget(IItem parent, string name,
            string desc, Guid guid, string email, TimeSpan interval, DateTime utcTimestamp)
        {
            NotificationTarget retVal = null;
            using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
            {
                conn.Open();
                // New targets go at the end: with three rows ordered 0, 1 and 2, the count 3
                // becomes the new OrderOnParent. The count covers the whole table and is taken
                // through a separate connection opened inside GetNotificationTargets.
                int order = GetNotificationTargets(parent).Count;
                using (var command = new SQLiteCommand(conn))
                {
                    command.CommandText = "INSERT INTO NotificationTargets(Name, Description, Guid, EmailAddress, Interval, OrderOnParent, UtcTimestamp) VALUES (@Name, @Desc, @Guid, @Email, @Interval, @Order, @UtcTimestamp)";
                    command.Prepare();

                    command.Parameters.AddWithValue("@Name", name);
                    command.Parameters.AddWithValue("@Desc", desc);
                    command.Parameters.AddWithValue("@Guid", guid.ToString());
                    command.Parameters.AddWithValue("@Email", email);
                    command.Parameters.AddWithValue("@Interval", interval);
                    command.Parameters.AddWithValue("@Order", order);
                    command.Parameters.AddWithValue("@UtcTimestamp", utcTimestamp.ToUniversalTime().ToString(DateTimeFormat));
                    try
                    {
                        command.ExecuteNonQuery();
                        // Row id of the insert just made on this connection, cast to int for the
                        // returned object.
                        var lastID = conn.LastInsertRowId;
                        // The object keeps utcTimestamp as passed, while the stored text was
                        // converted to UTC first.
                        retVal = new NotificationTarget(name, desc, (int)lastID, guid, parent, order, email, interval, utcTimestamp);
                    }
                    catch (SQLiteException e)
                    {
                        e.ToString();
                    }
                }
                conn.Close();
            }

            // Null when the insert raised a SQLiteException.
            return retVal;
        }


        /// <summary>
        /// Looks up one target by Guid within the given item's database; returns null if none
        /// matches or a SQLiteException occurs.
        /// </summary>
        public static NotificationTarget FindFromId(Guid key, IItem company)
        {
            NotificationTarget retVal = null;
            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(company.DatabaseID), true))
                {
                    conn.Open();
                    using (var command = new SQLiteCommand("SELECT * FROM NotificationTargets WHERE Guid = @Guid", conn))
                    {
                        command.Parameters.AddWithValue("@Guid", key.ToString());
                        using (var reader = command.ExecuteReader())
                        {
                            // Read moves to the first match; HasRows then tells whether any row
                            // matched, otherwise retVal stays null.
                            reader.Read();
                            if (reader.HasRows)
                            {
                                retVal = BuildFolderFromReader(reader, conn, company.DatabaseID);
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

            return retVal;
        }


        /// <summary>
        /// Same lookup as FindFromId but keyed on the integer row id and a database id instead of
        /// an IItem.
        /// </summary>
        public static NotificationTarget FindFromTableId(int id, int databaseID)
        {
            NotificationTarget retVal = null;
            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(databaseID), true))
                {
                    conn.Open();
                    using (var command = new SQLiteCommand("SELECT * FROM NotificationTargets WHERE NotificationTargetID = @Id", conn))
                    {
                        command.Parameters.AddWithValue("@Id", id.ToString());
                        using (var reader = command.ExecuteReader())
                        {
                            reader.Read();
                            if (reader.HasRows)
                            {
                                retVal = BuildFolderFromReader(reader, conn, databaseID);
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

            return retVal;
        }
        #endregion

        #region Helpers.
        /// <summary>
        /// Builds an object from the reader's current row; the caller must already have called Read
        /// and checked HasRows.
        /// </summary>
        private static NotificationTarget BuildFolderFromReader(SQLiteDataReader reader, SQLiteConnection conn, int dbId)
        {
            string name = reader["Name"].ToString();
            string description = reader["Description"].ToString();
            Guid id = new Guid(reader["Guid"].ToString());
            int orderOnParent = int.Parse(reader["OrderOnParent"].ToString());
            int notifId = int.Parse(reader["NotificationTargetID"].ToString());
            string email = reader["EmailAddress"].ToString();
            TimeSpan interval = TimeSpan.Parse(reader["Interval"].ToString());
            // As in GetNotificationTargets, the value is converted with ToUniversalTime, so a
            // stored "Z" timestamp comes back as UTC.
            DateTime timestamp = DateTime.Parse(reader["UtcTimestamp"].ToString()).ToUniversalTime();

            // The rebuilt object's parent is the root folder of this database; the constructor
            // reads only its DatabaseID, so the effect is to keep dbId.
            Folder company = Root.GetRoot(dbId);

            return new NotificationTarget(name, description, notifId, id, company, orderOnParent, email, interval, timestamp);
        }
        #endregion
    }
}
