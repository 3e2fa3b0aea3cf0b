using System;
using System.Linq;
using System.Data.SQLite;

namespace Hierarchy
{
    /// <summary>
    /// Represents the root file folder for the IRIS project hierarchy.  Creates
    /// the Folder instance representing the Root file folder, identifies the 
    /// corresponding image index to be used to identify the Root folder in 
    /// the hierarchy control.
    /// </summary>
    public class Root
    {
        /// <summary>
        /// Creates the root file folder from the input database;
        /// </summary>
        /// <param name="dbID">
        /// Database ID associated with the database containing the root file folder.
        /// </param>
        /// <returns>
        /// Folder refering to the root file folder.
        /// </returns>
        public static Folder GetRoot(int dbID)
        {
            // Stays null when the table is empty or the query fails, so callers must handle a null
            // root.
            Folder root = null;

            // Only SQLite errors are caught; a malformed Guid column throws a FormatException,
            // which escapes to the caller.
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbID), true))
                {
                    conn.Open();

                    // Read all entries from the CompanyInfo table
                    using (SQLiteCommand query = new SQLiteCommand("SELECT * FROM CompanyInfo", conn))
                    {
                        // Holds query results
                        using (SQLiteDataReader reader = query.ExecuteReader())
                        {
                            // There should only be one entry in the CompanyInfo table
                            while (reader.Read() == true)
                            {
                                string name = reader["Name"].ToString();

                                string description = reader["Description"].ToString();

                                Guid guid = new Guid(reader["Guid"].ToString());

                                // Each row overwrites the previous one, so if the table holds
                                // several rows the last one read becomes the root.
                                root = new Folder(name, description, guid, dbID, enItemType.Root);
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (System.Data.SQLite.SQLiteException ex)
            {
                // The exception text is captured but not reported, so a failed read only shows up
                // as a null return.
                string test = ex.ToString();
            }

            return root;
        }

        /// <summary>
        /// Integer image index of the image used to identify the root folder in the
        /// hierarchy control.
        /// </summary>
        public int ImageIndex
        {
            get
            {
                return 0;
            }
        }

    }
}
