using System;
using System.IO;
using System.Windows.Forms;

namespace Hierarchy
{
	public class BackupDatabaseHelper
	{
		/// <summary>
		/// The number of bytes in one giogabyte = 1024 * 1024 * 1024
		/// </summary>
		private const long BYTES_PER_GB = 1024L * 1024L * 1024L;

		// ************************************************************************
		/// <summary>
		/// Tells if the backup is needed based on the time interval.
		/// </summary>
		/// <param name="daysBetweenBackups">The interval for backup.</param>
		/// <returns>Returns true if backup is needed; otherwise false.</returns>
		public static bool IsBackupNeeded( int daysBetweenBackups )
		{
			String databaseName;
			HierarchyAccess.GetDefaultDatabaseName(out databaseName);

			//when database file doesn't exist
			if (!File.Exists(databaseName))
			{
				// No database file means nothing to copy.
				return false;
			}

			//create the backup folder inside the hierarchy database folder if not exists
			String backupFolder = Path.Combine(Path.GetDirectoryName(databaseName), "Backup");

			// The folder is created even though this method only checks, so later size and file
			// scans find an existing folder.
			if (!Directory.Exists(backupFolder))
				Directory.CreateDirectory(backupFolder);

			// check if there already exists a backup file for today
			String todaysbackupFileName = Path.GetFileNameWithoutExtension(databaseName);

			//add main database name to the  new file name
			DateTime dt = DateTime.Now;

			//Add month day and year to the new backup file name
			todaysbackupFileName += "_" + dt.Month.ToString() + "_" + dt.Day.ToString() + "_" + dt.Year.ToString() + ".db";

			// A copy named for today means at most one backup per day, whatever the interval.
			if (File.Exists(Path.Combine(backupFolder, todaysbackupFileName)))
			{
				return false;
			}

			//get the latest backup date from the backup folder
			DateTime backupDate = GetLatestBackup(backupFolder);

			TimeSpan daysBetweenBackup = new System.TimeSpan(DateTime.Now.Ticks - backupDate.Ticks);

			// Equal counts as not due. With a 7 day interval, a copy 7.5 days old makes a backup
			// due and one exactly 7 days old does not. An empty folder yields DateTime.MinValue,
			// so a backup is always due.
			if (daysBetweenBackup.TotalDays <= daysBetweenBackups)
			{
				return false;
			}

			return true;
		}

		// ************************************************************************
		/// <summary>
		/// Performs a database backup on a regularly scheduled basis.
		/// </summary>
		/// <param name="sizeLimitGb">The backup file size limit in GB.</param>
		public static void OnBackupDatabase( int sizeLimitGb )
		{
			HierarchyAccess.SetupDefaultDBConnectionString();

			String databaseName;
			HierarchyAccess.GetDefaultDatabaseName( out databaseName );

			//the backup folder inside the hierarchy database folder
			string backupFolder = Path.Combine( Path.GetDirectoryName( databaseName ), "Backup" );

			// build the backup file name for today
			String todaysbackupFileName = Path.GetFileNameWithoutExtension( databaseName );

			//add main database name to the  new file name
			DateTime dt = DateTime.Now;

			//Add month day and year to the new backup file name
			todaysbackupFileName +=

			 "_" + dt.Month.ToString() + "_" + dt.Day.ToString() + "_" + dt.Year.ToString() + ".db";

			string backupFileName = Path.Combine( backupFolder, todaysbackupFileName );

			//get data file size in bytes
			FileInfo fileInfo = new FileInfo( databaseName );
			long fileSize = fileInfo.Length;

			long backupFolderSize = GetDirectorySizeInBytes( backupFolder );

			// The limit is widened to long before multiplying, so a 2 GB limit becomes 2147483648
			// bytes with no int overflow. Oldest copies are removed one at a time until the new
			// copy plus the remaining files fit.
			while( (fileSize + backupFolderSize) > (sizeLimitGb * BYTES_PER_GB) )
			{
				//delete files 
				if( !DeleteEarliestFileToMakeSpace( backupFolder ) )
				{
					// Deletion fails only when the folder holds no files, so the database alone
					// exceeds the limit.
					MessageBox.Show( "The hierarchy database is currently larger than the specified database backup size limit.  Please adjust this limit in order to perform the backup.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
					return;
				}

				// The size is measured again after each deletion instead of subtracting, so every
				// file still present counts.
				backupFolderSize = BackupDatabaseHelper.GetDirectorySizeInBytes( backupFolder );
			}

			DriveInfo destinationDrive = new DriveInfo( Path.GetDirectoryName( backupFileName ) );

			// Free space is checked after pruning, so the space freed by deleted copies counts
			// toward the new file.
			if( destinationDrive.AvailableFreeSpace < fileSize )
			{
				MessageBox.Show( "There is not enough free disk space to perform the scheduled hierarchy database backup.\n\n" + backupFolder, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
				return;
			}

			try
			{
				// Without an overwrite flag the copy throws if today's file already exists; the
				// catch below reports that like any other failure.
				File.Copy( databaseName, backupFileName );
			}
			catch( Exception e )
			{
				MessageBox.Show( "Error backing up hierarchy datbase.\n\n" + e.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
				return;
			}
		}

		// ************************************************************************
		/// <summary>
		/// Gets the most recent backup.
		/// </summary>
		/// <param name="p">folder path</param>
		/// <returns>Returns the date stamp for the most recent backup file.</returns>
		private static DateTime GetLatestBackup( string p )
		{
			// Only files directly in the folder are scanned, not subfolders; every file counts,
			// whatever its name.
			string[] files = Directory.GetFiles( p, "*.*" );

			// Stays DateTime.MinValue when the folder has no files.
			DateTime latestDate = DateTime.MinValue;

			foreach( string file in files )
			{
				FileInfo fileinfo = new FileInfo( file );

				if( fileinfo.CreationTime > latestDate )
					latestDate = fileinfo.CreationTime;
			}

			return latestDate;
		}
		// ************************************************************************
		/// <summary>
		/// Compute the total size of files in a directory
		/// </summary>
		/// <param name="p">folder path</param>
		/// <returns>Size of the folder in bytes.</returns>
		private static long GetDirectorySizeInBytes( string p )
		{
			string[] files = Directory.GetFiles( p, "*.*" );

			long total_size = 0;

			foreach( string file in files )
			{
				FileInfo fileinfo = new FileInfo( file );

				total_size += fileinfo.Length;
			}

			return total_size;
		}

		// ************************************************************************
		/// <summary>
		/// Deletes the oldest file to make space for new file.
		/// </summary>
		/// <param name="p">folder path</param>
		/// <returns>Returns false when there is no file to delete and true on success.</returns>
		private static bool DeleteEarliestFileToMakeSpace( string p )
		{
			string[] files = Directory.GetFiles( p, "*.*" );

			string file_to_delete = string.Empty;

			// Starting at the current time means only files created before this moment can be
			// picked.
			DateTime earliest_date = DateTime.Now;

			foreach( string file in files )
			{
				FileInfo fileinfo = new FileInfo( file );

				if( fileinfo.CreationTime < earliest_date )
				{
					earliest_date = fileinfo.CreationTime;
					file_to_delete = file;
				}
			}

			// An empty folder leaves the path empty, and false tells the caller to stop deleting.
			if( !string.IsNullOrEmpty( file_to_delete ) )
			{
				File.Delete( file_to_delete );
				return true;
			}
			else
			{
				//no file to delete
				return false;
			}
		}
	}
}
