/*
 * Maps rows of the Acquisitions table in a per-item SQLite database to AcquisitionPreset objects,
 * and writes them back. GetAcqPresets reads every row into a new preset, and Create inserts a
 * preset and records the new row key on it. Update and Delete then use that key together with the
 * database ID the object was built with. The preset keeps its values only in memory until Create
 * or Update runs. UpdateFromRecordingProperties fills the fields from a recording setup, and
 * Create or Update must follow to store them.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using ImageAccess;
using QUAVIREX.Common;

namespace Hierarchy
{
    /// <summary>
    /// The base acquisitionPreset class. Contains data about a single acquisitionPreset in the database.
    /// Note: Since this class does not contain information about acquisitionPresets directly (The database does)
    /// this class should be compatible with all applicable database versions.
    /// </summary>
    public class AcquisitionPreset : System.Object
    {

        #region FIELDS

        /// <summary>
        /// Row key in the Acquisitions table, used as the AcquisitionID match in Update and Delete.
        /// GetAcqPresets sets it from the AcquisitionID column and Create sets it from the inserted
        /// row's id. An object made only by a constructor keeps the default 0.
        /// </summary>
        protected int _tableId;
        /// <summary>
        /// Selects which database Update and Delete open, by passing it to
        /// HierarchyAccess.GetConnectionString. It is set once by either constructor, and no other
        /// shown code changes it.
        /// </summary>
        protected int _dbID;

        #endregion

        #region PROPERTIES

        protected string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        protected float _distance;
        public float Distance
        {
            get { return _distance; }
            set { _distance = value; }
        }

        protected enDistanceUnits _distanceUnits;
        public enDistanceUnits DistanceUnits
        {
            get { return _distanceUnits; }
            set { _distanceUnits = value; }
        }

        protected float _focalLength;
        public float FocalLength
        {
            get { return _focalLength; }
            set { _focalLength = value; }
        }

        /// <summary>
        /// Stored in and read from the DurationType column, not a column named after this property.
        /// </summary>
        protected enAcquisitionType _acquisitionType;
        public enAcquisitionType AcquisitionType
        {
            get { return _acquisitionType; }
            set { _acquisitionType = value; }
        }

        /// <summary>
        /// GetAcqPresets turns an empty DurationFrames value into 0 here.
        /// UpdateFromRecordingProperties fills it from the recording's total image count.
        /// </summary>
        protected int _duration_frames;
        public int Duration_frames
        {
            get { return _duration_frames; }
            set { _duration_frames = value; }
        }

        /// <summary>
        /// Seconds derived from frames and framerate by UpdateFromRecordingProperties.
        /// GetAcqPresets turns an empty DurationTime value into 0.
        /// </summary>
        protected float _duration_time;
        public float Duration_time
        {
            get { return _duration_time; }
            set { _duration_time = value; }
        }

        protected enAcquisitionMode _acqMode;
        public enAcquisitionMode AcqMode
        {
            get { return _acqMode; }
            set { _acqMode = value; }
        }

        protected enLightingType _lightingType;
        public enLightingType LightingType
        {
            get { return _lightingType; }
            set { _lightingType = value; }
        }

        protected float _framerate;
        public float Framerate
        {
            get { return _framerate; }
            set { _framerate = value; }
        }

        protected float _fmax;
        public float Fmax
        {
            get { return _fmax; }
            set { _fmax = value; }
        }

        protected float _brightness;
        public float Brightness
        {
            get { return _brightness; }
            set { _brightness = value; }
        }

        protected float _gain;
        public float Gain
        {
            get { return _gain; }
            set { _gain = value; }
        }

        /// <summary>
        /// Kept in the ImageRotation column in every SQL statement in this class.
        /// </summary>
        protected enFrameOrientation _frameOrientation;
        public enFrameOrientation FrameOrientation
        {
            get { return _frameOrientation; }
            set { _frameOrientation = value; }
        }

        protected int _width;
        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }

        protected int _height;
        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }

        protected int _left;
        public int Left
        {
            get { return _left; }
            set { _left = value; }
        }

        protected int _top;
        public int Top
        {
            get { return _top; }
            set { _top = value; }
        }

        protected enImageFormat _imageFormat;
        public enImageFormat ImageFormat
        {
            get { return _imageFormat; }
            set { _imageFormat = value; }
        }
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Default Constructor
        /// </summary>
        public AcquisitionPreset(IItem relatedItem)
        {
            // Use the database ID of the related item.
            this._dbID = relatedItem.DatabaseID;
        }

        /// <summary>
        /// Alternative Constructor
        /// </summary>
        /// <param name="dbID"></param>
        public AcquisitionPreset(int dbID)
        {
            // This is the Registered to Database ID Only
            this._dbID = dbID;
        }
        #endregion
        
        #region STATIC METHODS

        /// <summary>
        /// Gets the acquisition presets from a given item's database
        /// </summary>
        /// <param name="company"></param>
        public static List<AcquisitionPreset> GetAcqPresets(IItem company)
        {
            // Returned as is if a SQLiteException occurs, so callers get an empty or partly filled
            // list rather than an exception.
            List<AcquisitionPreset> acqs = new List<AcquisitionPreset>();

            // Build the connection string
            try
            {
                // The company's DatabaseID chooses the database file. Each preset built below is
                // also tied to that same ID through the IItem constructor, so later Update and
                // Delete calls reach this database.
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(company.DatabaseID), true))
                {
                    conn.Open();

                    // This command returns all available AcquisitionPresets from the database.
                    using (SQLiteCommand getAll = new SQLiteCommand("SELECT * FROM Acquisitions", conn))
                    {
                        using (SQLiteDataReader adapter = getAll.ExecuteReader())
                        {
                            // Each Read advances to the next row and builds exactly one preset. An
                            // empty table leaves the loop at once and yields an empty list.
                            while (adapter.Read())
                            {
                                AcquisitionPreset newAcq = new AcquisitionPreset(company);
                                // Every column is turned into text with ToString and then parsed.
                                // This works whether SQLite hands back a long, a double or a
                                // string for the column.
                                newAcq._tableId = Int32.Parse(adapter["AcquisitionID"].ToString());
                                newAcq.Name = adapter["AcqName"].ToString();
                                newAcq.Distance = float.Parse(adapter["Distance"].ToString());
                                newAcq.FocalLength = float.Parse(adapter["FocalLength"].ToString());
                                // Casting an int to an enum does no range check, so any stored
                                // integer becomes an enum value, even one with no named member.
                                newAcq.DistanceUnits = (enDistanceUnits)Int32.Parse(adapter["DistanceUnits"].ToString());
                                newAcq.AcquisitionType = (enAcquisitionType)Int32.Parse(adapter["DurationType"].ToString());

                                // DBNull.ToString returns an empty string, so a NULL in
                                // DurationFrames takes this branch and becomes 0. The same pattern
                                // covers DurationTime, Framerate and Fmax below.
                                string durFrames = adapter["DurationFrames"].ToString();
                                if (durFrames == string.Empty)
                                {
                                    newAcq.Duration_frames = 0;
                                }
                                else
                                {
                                    newAcq.Duration_frames = Int32.Parse(durFrames);
                                }

                                string durTime = adapter["DurationTime"].ToString();
                                if (durTime == string.Empty)
                                {
                                    newAcq.Duration_time = 0;
                                }
                                else
                                {
                                    newAcq.Duration_time = float.Parse(durTime);
                                }

                                newAcq.AcqMode = (enAcquisitionMode)Int32.Parse(adapter["AcquisitionMode"].ToString());
                                newAcq.LightingType = (enLightingType)Int32.Parse(adapter["LightingType"].ToString());

                                string framerate = adapter["Framerate"].ToString();
                                if (framerate == string.Empty)
                                {
                                    newAcq.Framerate = 0;
                                }
                                else
                                {
                                    newAcq.Framerate = float.Parse(framerate);
                                }

                                string fmax = adapter["Fmax"].ToString();
                                if (fmax == string.Empty)
                                {
                                    newAcq.Fmax = 0;
                                }
                                else
                                {
                                    newAcq.Fmax = float.Parse(fmax);
                                }

                                // Columns read without the empty check go straight to Parse. An
                                // empty value there throws FormatException, which the
                                // SQLiteException handler does not catch, so it leaves this
                                // method.
                                newAcq.Brightness = float.Parse(adapter["Brightness"].ToString());
                                newAcq.Gain = float.Parse(adapter["Gain"].ToString());
                                newAcq.FrameOrientation = (enFrameOrientation)Int32.Parse(adapter["ImageRotation"].ToString());
                                newAcq.Width = Int32.Parse(adapter["Width"].ToString());
                                newAcq.Height = Int32.Parse(adapter["Height"].ToString());
                                newAcq.Left = Int32.Parse(adapter["Left"].ToString());
                                newAcq.Top = Int32.Parse(adapter["Top"].ToString());

                                // The preset is added only after all its columns parse, so no
                                // half-filled preset enters the list.
                                acqs.Add(newAcq);
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch(SQLiteException ex)
            {
                // Any presets added before the failure stay in the list that is returned.
                ex.ToString();
            }

            return acqs;
        }
        
        /// <summary>
        /// Writes a new AcquisitionPreset for company "company" to the database
        /// and stores the new table ID in the given preset.
        /// </summary>
        /// <param name="company">The company whose database is used.</param>
        /// <returns>True on success.</returns>
        public static bool Create(IItem company, AcquisitionPreset acqProps)
        {
            // For the given company, open the correct database and write the command and all associated data.
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(company.DatabaseID), true))
            {
                // Open sits outside the try below, so a failure to open throws to the caller
                // instead of returning false.
                conn.Open();

                using (SQLiteCommand writeCmd = new SQLiteCommand(conn))
                {
                    // We must now write all the data so as to get an autoincremented key back.
                    writeCmd.CommandText = "INSERT INTO Acquisitions" +
                        "(AcqName, Distance, DistanceUnits, FocalLength, DurationType, DurationFrames, DurationTime, AcquisitionMode" +
                        ", LightingType, Framerate, Fmax, Brightness, Gain, ImageRotation, Width, Height, Left, Top) VALUES " +
                        "(@Name, @Dist, @DistUnit, @Focal, @DurType, @DurFrames, @DurTime, @AcqMode, @Lighting, @Framerate, @Fmax, @Brightness, @Gain, @ImageRotation, @Width, @Height, @Left, @Top)";

                    // Insulate ourselves against SQL-Injection attacks.
                    writeCmd.Prepare();
                    // Each parameter name must match a placeholder in CommandText. Enum values are
                    // bound as they are, and GetAcqPresets reads them back as integers.
                    writeCmd.Parameters.AddWithValue("@Name", acqProps.Name);
                    writeCmd.Parameters.AddWithValue("@Dist", acqProps.Distance);
                    writeCmd.Parameters.AddWithValue("@DistUnit", acqProps.DistanceUnits);
                    writeCmd.Parameters.AddWithValue("@Focal", acqProps.FocalLength);
                    writeCmd.Parameters.AddWithValue("@DurType", acqProps.AcquisitionType);
                    writeCmd.Parameters.AddWithValue("@DurFrames", acqProps.Duration_frames);
                    writeCmd.Parameters.AddWithValue("@DurTime", acqProps.Duration_time);
                    writeCmd.Parameters.AddWithValue("@AcqMode", acqProps.AcqMode);
                    writeCmd.Parameters.AddWithValue("@Lighting", acqProps.LightingType);
                    writeCmd.Parameters.AddWithValue("@Framerate", acqProps.Framerate);
                    writeCmd.Parameters.AddWithValue("@Fmax", acqProps.Fmax);
                    writeCmd.Parameters.AddWithValue("@Brightness", acqProps.Brightness);
                    writeCmd.Parameters.AddWithValue("@Gain", acqProps.Gain);
                    writeCmd.Parameters.AddWithValue("@ImageRotation", acqProps.FrameOrientation);
                    writeCmd.Parameters.AddWithValue("@Width", acqProps.Width);
                    writeCmd.Parameters.AddWithValue("@Height", acqProps.Height);
                    writeCmd.Parameters.AddWithValue("@Left", acqProps.Left);
                    writeCmd.Parameters.AddWithValue("@Top", acqProps.Top);

                    try
                    {
                        // If this throws SQLiteException, _tableId on acqProps is left unchanged.
                        writeCmd.ExecuteNonQuery();

                        // Store our new database ID if this succeeded.
                        acqProps._tableId = (int)conn.LastInsertRowId;
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                        // A failed insert reports false instead of throwing. Any other exception
                        // type still propagates.
                        return false;
                    }
                }

                conn.Close();
            }

            // Reached only after a successful insert, at which point acqProps._tableId holds the
            // new key.
            return true;
        }
        #endregion

        #region NON-STATIC METHODS
        /// <summary>
        /// Writes every stored field over the row whose AcquisitionID equals _tableId in the
        /// database chosen by _dbID. If no row has that key, the statement changes nothing and
        /// raises no error. SQLite errors are passed on to the caller after the catch.
        /// </summary>
        public virtual void Update()
        {
            // Decide where we save depending on who the data belongs to.
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(this._dbID), true))
            {
                // The connection is per call. No connection or transaction is shared with
                // GetAcqPresets, Create or Delete.
                conn.Open();

                using (SQLiteCommand writeCmd = new SQLiteCommand(conn))
                {
                    // We must now write all the data so as to update the item
                    writeCmd.CommandText = "UPDATE Acquisitions SET AcqName = @Name, Distance = @Dist, DistanceUnits = @DistUnit, " +
                        "FocalLength = @Focal, DurationType = @DurType, DurationFrames = @DurFrames, DurationTime = @DurTime, AcquisitionMode = @AcqMode, " +
                        "LightingType = @Lighting, Framerate = @Framerate, Fmax = @Fmax, Brightness = @Brightness, Gain = @Gain, ImageRotation = @ImageRotation, " +
                        "Width = @Width, Height = @Height, Left = @Left, Top = @Top WHERE AcquisitionID = @Id";

                    // Insulate ourselves against SQL-Injection attacks.
                    writeCmd.Prepare();
                    writeCmd.Parameters.AddWithValue("@Name", this._name);
                    writeCmd.Parameters.AddWithValue("@Dist", this._distance);
                    writeCmd.Parameters.AddWithValue("@DistUnit", this._distanceUnits);
                    writeCmd.Parameters.AddWithValue("@Focal", this._focalLength);
                    writeCmd.Parameters.AddWithValue("@DurType", this._acquisitionType);
                    writeCmd.Parameters.AddWithValue("@DurFrames", this._duration_frames);
                    writeCmd.Parameters.AddWithValue("@DurTime", this._duration_time);
                    writeCmd.Parameters.AddWithValue("@AcqMode", this._acqMode);
                    writeCmd.Parameters.AddWithValue("@Lighting", this._lightingType);
                    writeCmd.Parameters.AddWithValue("@Framerate", this._framerate);
                    writeCmd.Parameters.AddWithValue("@Fmax", this._fmax);
                    writeCmd.Parameters.AddWithValue("@Brightness", this._brightness);
                    writeCmd.Parameters.AddWithValue("@Gain", this._gain);
                    writeCmd.Parameters.AddWithValue("@ImageRotation", this._frameOrientation);
                    writeCmd.Parameters.AddWithValue("@Width", this._width);
                    writeCmd.Parameters.AddWithValue("@Height", this._height);
                    writeCmd.Parameters.AddWithValue("@Left", this._left);
                    writeCmd.Parameters.AddWithValue("@Top", this._top);
                    // @Id ties this UPDATE to a single row. A preset that was never loaded or
                    // created still carries 0 here.
                    writeCmd.Parameters.AddWithValue("@Id", this._tableId);

                    try
                    {
                        writeCmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                        // Rethrowing keeps the original stack trace, so callers see the
                        // SQLiteException itself.
                        throw;
                    }
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Removes the row keyed by _tableId from the database chosen by _dbID. The object itself
        /// keeps all its field values afterwards.
        /// </summary>
        public virtual void Delete()
        {
            // Decide where we delete depending on who the data belongs to.
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(this._dbID), true))
            {
                conn.Open();

                // SQLite matches column names without regard to case, so AcquisitionId in this
                // statement names the same column as AcquisitionID in the others.
                using (SQLiteCommand writeCmd = new SQLiteCommand(conn))
                {
                    // Remove the item's row
                    writeCmd.CommandText = "DELETE FROM Acquisitions WHERE AcquisitionId = @Id";

                    // Insulate ourselves against SQL-Injection attacks.
                    writeCmd.Prepare();
                    // Only the key is bound here. The other fields play no part in a delete.
                    writeCmd.Parameters.AddWithValue("@Id", this._tableId);

                    try
                    {
                        writeCmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        // SQLite errors end here, so a failed delete returns normally. Deleting a
                        // key that has no row also affects nothing and raises no error.
                        ex.ToString();
                    }
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Copies a recording setup into this preset's fields without touching the database. Call
        /// Update for a preset that already has a row, or pass it to Create for a new one. _tableId
        /// and _dbID are not changed, so the row and database targeted later stay the same.
        /// </summary>
        public virtual void UpdateFromRecordingProperties(string name, RecordingProperties rp)
        {
            _name = name;
            // The casts to float and int narrow whatever numeric types RecordingProperties
            // exposes. Values beyond the target range lose precision or wrap according to C#
            // conversion rules.
            _distance = (float) rp.Distance;
            _distanceUnits = rp.DistanceUnits;
            _focalLength = (float) rp.FocalLength;
            _acquisitionType = rp.AcquisitionType;
            _duration_frames = (int) rp.TotalNumImages;
            // Both operands are cast to float before dividing. For example, 300 images at 30
            // frames per second gives 300 / 30 = 10 seconds. A framerate of 0 yields a float
            // infinity, or NaN if the image count is also 0, rather than an exception.
            _duration_time = (float) rp.TotalNumImages / (float) rp.Framerate;
            _acqMode = rp.AcquisitionMode;
            _lightingType = rp.LightingType;
            // Stored separately from Duration_time, so the saved framerate and duration stay
            // consistent only when both come from this method.
            _framerate = (float) rp.Framerate;
            _fmax = (float) rp.Fmax;
            _brightness = (float) rp.Brightness;
            _gain = (float) rp.Gain;
            // The requested orientation is taken here, and it is what Create and Update write to
            // the ImageRotation column.
            _frameOrientation = rp.FrameOrientationRequested;
            _width = rp.Width;
            _height = rp.Height;
            _left = rp.Left;
            // Left, Top, Width and Height are copied as given, with no check that the region fits
            // within any frame size.
            _top = rp.Top;
        }
        #endregion
    }
}
