using System;
using System.Windows.Forms;

using Hierarchy;

using QUAVIREX.Shared;
using QUAVIREX.Shared.Controls;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// This class wraps the hierarchy database, performing special database handling including
    /// auto installs and updates.
    /// </summary>
    public class DatabaseAccessUI
    {
        #region Methods
        #region Public Methods
        #region Static Methods

        /// <summary>
        /// Setups QUAVIREX default database.
        /// </summary>
        /// <param name="currentVersion">The current version.</param>
        /// <returns></returns>
        public static IItem SetupDefaultDatabase(Version currentVersion)
        {
            // Any state other than Update or MustUpdateSoftware skips the dialog and opens the
            // database as it stands.
            int dbID = HierarchyAccess.DEFAULT_DB_KEY;
            enDatabaseState dbState = HierarchyAccess.IsDefaultDatabaseCurrent(currentVersion);

            if (dbState == enDatabaseState.Update)
            {
                // The dialog is modal and only returns once the background create or update has
                // finished, so GetRoot below sees the prepared database.
                PreparingDatabaseDlg pd = new PreparingDatabaseDlg();
                pd.PrepareDatabase(dbID, currentVersion);
                // A failed create or update (Abort) gives null, so the caller does not continue.
                if (pd.DialogResult != DialogResult.OK)
                    return (null);
            }
            else if (dbState == enDatabaseState.MustUpdateSoftware)
            {
                MessageBox.Show("The current hierarchy database is newer than the current version of software. "
                    + " Please update your software to the latest version in order to proceed.", 
                    "Version Mismatch",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                // A null result means the caller must not continue; the database is left
                // untouched.
                return (null);
            }

            return (Root.GetRoot(dbID));
        }

        /// <summary>
        /// Setups the export database.
        /// </summary>
        /// <param name="currentVersion">The current version.</param>
        /// <returns></returns>
        public static IItem SetupExportDatabase(Version currentVersion)
        {
            int dbID = HierarchyAccess.EXPORT_DB_KEY;
            // The export database is always prepared here, with no version check, unlike the
            // default and import databases.
            PreparingDatabaseDlg pd = new PreparingDatabaseDlg();
            pd.PrepareExportDatabase(dbID, currentVersion);
            if (pd.DialogResult != DialogResult.OK)
                return (null);

            return (Root.GetRoot(dbID));
        }

        /// <summary>
        /// Setups the import database.
        /// </summary>
        /// <param name="currentVersion">The current version.</param>
        /// <returns></returns>
        public static IItem SetupImportDatabase(Version currentVersion)
        {
            int dbID = HierarchyAccess.IMPORT_DB_KEY;
            // Same rules as the default database, but the state is taken from the import database.
            enDatabaseState dbState = HierarchyAccess.IsImportDatabaseCurrent(currentVersion);

            if (dbState == enDatabaseState.Update)
            {
                PreparingDatabaseDlg pd = new PreparingDatabaseDlg();
                pd.PrepareDatabase(dbID, currentVersion);
                // A failed create or update (Abort) gives null, so the caller does not continue.
                if (pd.DialogResult != DialogResult.OK)
                    return (null);
            }
            else if (dbState == enDatabaseState.MustUpdateSoftware)
            {
                MessageBox.Show("The database to be imported is newer than the current version of software. "
                    + " Please update your software to the latest version in order to proceed.",
                    "Version Mismatch",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                // Null tells the caller the import cannot proceed.
                return (null);
            }

            return (Root.GetRoot(dbID));
        }
        #endregion
        #endregion  // Public Methods
        #endregion  // Methods
    }
}
