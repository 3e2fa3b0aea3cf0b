/*
 * Represents one stored spectrum row and keeps its heavy content (the XML data struct and two
 * images) out of memory until it is read. Constructors and the static finders build unhydrated
 * objects from a row's light columns through ReadSpectrumProperties. The first read of any data or
 * image property runs Hydrate, which loads the XML and blobs by Guid, and Dehydrate releases them
 * again. AddSpectrum serializes data and images and inserts a row under a job or measurement
 * location, whose table id FindParentID resolves from its Guid. Every database call opens its own
 * connection, chosen by the database id taken from the parent.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Xml.Serialization;
using System.Linq;
using QUAVIREX.Common;

namespace Hierarchy
{
	/// <summary>
	/// _hydrated becomes true only when Hydrate finds the row or through the copy constructor, and
	/// returns to false in Dehydrate.
	/// </summary>
	public class Spectrum : IItem, IBlockDataItem
	{
		#region Constructors
		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="spec"></param>
		public Spectrum(Spectrum spec)
		{
			// Spectra are hydrated by default because they are not indexed.
			spec.Hydrate();

			// Copy all properties -- not all set in Hydrate()
			_id = spec._id;
			// spec.Hydrate above runs even when the source is already hydrated, re-reading its
			// stored row. If the row is missing and the source was never loaded, its _sds is null
			// and the data-struct copy at the end throws NullReferenceException.
			_type = spec._type;
			_guid = spec._guid;
			_dbID = spec._dbID;
			_datasetId = spec._datasetId;
			_parent = spec._parent;
			_specDate = spec._specDate;
			_spectrumXML = spec._spectrumXML;
			// New Bitmap instances are made so that Dehydrate on either object, which disposes its
			// own images, leaves the other's images usable.
			_roiImage = spec._roiImage == null ? null : new Bitmap(spec._roiImage);
			_plotImage = spec._plotImage == null ? null : new Bitmap(spec._plotImage);
			_rpm = spec._rpm;
			_name = spec._name;
			_description = spec._description;
			_recordingID = spec._recordingID;
			// The copy counts as hydrated from the start, so its lazy properties never query the
			// database.
			_hydrated = true;

			// Make a copy of the data struct -- not set in Hydrate()
			_sds = new SpectrumDataStruct(spec._sds);
		}
		/// <summary>
		/// Minimal constructor without spectrum XML.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="guid"></param>
		/// <param name="parent"></param>
		/// <param name="specDate"></param>
		/// <param name="name"></param>
		/// <param name="desc"></param>
		public Spectrum(int id, Guid guid, Guid datasetId, IItem parent, DateTime specDate, float rpm, string name, string desc, Guid recordingID)
		{
			// Builds an unhydrated spectrum from a row's light columns; nothing is read from the
			// database here.
			_id = id;
			_type = enItemType.Spectrum;
			_guid = guid;
			// Without a parent, _dbID stays 0 and every later database call on this spectrum uses
			// database id 0.
			if (parent != null)
			{
				_dbID = parent.DatabaseID;
			}
			_datasetId = datasetId;
			_parent = parent;
			_specDate = specDate;
			_rpm = rpm;
			_name = name;
			_description = desc;
			_recordingID = recordingID;
			// Left false so the first read of a data or image property triggers Hydrate.
			_hydrated = false;
		}
		#endregion
		#region Properties // Non-IItem related properties
		/// <summary>
		/// Hydrate looks the row up by this Guid, so changing it changes which row is loaded.
		/// </summary>
		public Guid Id
		{
			get { return _guid; }
			set { _guid = value; }
		}
		/// <summary>
		/// Row id (SpectrumID) used by Delete, Update, Refresh and Move, separate from the Guid
		/// used by Hydrate.
		/// </summary>
		internal int TableId
		{
			get { return _id; }
			set { _id = value; }
		}

		public Bitmap ROIImage
		{
			get
			{
				// If Hydrate finds no row, _hydrated stays false and this returns null, and the
				// next read queries the database again.
				if (_hydrated)
				{
					return _roiImage;
				}
				else
				{
					Hydrate();
					return _roiImage;
				}
			}
		}
		public Bitmap PlotImage
		{
			get
			{
				// Same lazy path as ROIImage; a NULL PlotImage column gives null here.
				if (_hydrated)
				{
					return _plotImage;
				}
				else
				{
					Hydrate();
					return _plotImage;
				}
			}
		}
		public float RPM { get { return _rpm; } }
		public Guid DatasetId 
		{ 
			get { return _datasetId; }
			set { _datasetId = value; } 
		}
		#endregion
		#region IItem
		/// <summary>
		/// Base properties
		/// </summary>
		public enItemType Type { get { return _type; } set { _type = value; } }
		public int ImageIndex { get { return 23; } }
		public int DatabaseID { get { return _dbID; } }
		/// <summary>
		/// A spectrum is a leaf: it reports no child list and ignores assignments.
		/// </summary>
		public List<IItem> Children { get { return null; } set {  } }
		public IItem Parent { get { return _parent; } set { _parent = value; } }

		// IBlockDataItem related properties
		public enAmplitudeUnits Units
		{
			get
			{
				// Unlike the images, the struct-backed properties dereference _sds, so reading
				// them when the row cannot be found throws NullReferenceException.
				if (_hydrated)
				{
					return _sds.AmpUnits;
				}
				else
				{
					Hydrate();
					return _sds.AmpUnits;
				}
			}
		}
		public double DeltaFreq
		{
			get
			{
				if (_hydrated)
				{
					return _sds.DeltaFreq;
				}
				else
				{
					Hydrate();
					return _sds.DeltaFreq;
				}
			}
		}
		public float[] Data
		{
			get
			{
				if (_hydrated)
				{
					// Returns the cached array itself, so changes a caller makes alter this
					// object's copy until Dehydrate or a new load replaces it. Nothing in this
					// class writes them back to the database.
					return _sds.Data;
				}
				else
				{
					Hydrate();
					return _sds.Data;
				}
			}
		}
		public string UnitString
		{
			get
			{
				if (_hydrated)
				{
					return _sds.UnitString;
				}
				else
				{
					Hydrate();
					return _sds.UnitString;
				}
			}
		}
		public ROIOrientation Orientation
		{
			get
			{
				if (_hydrated)
				{
					return _sds.Orientation;
				}
				else
				{
					Hydrate();
					return _sds.Orientation;
				}
			}
		}
		public long SizeOnDisk
		{
			get
			{
				// A constant; no size is computed for spectra.
				return -1;
			}
		}

		public virtual string Name
		{
			get
			{
				// An empty stored name falls back to the spectrum date, formatted by the current
				// culture.
				if (string.IsNullOrEmpty(_name))
				{
					// Dates loaded through ReadSpectrumProperties already have Local kind, so
					// ToLocalTime leaves them unchanged. An Unspecified-kind date is treated as
					// UTC and converted.
					var dt = _specDate.ToLocalTime();
					return dt.ToShortDateString() + " " + dt.ToLongTimeString();
				}
				return _name;
			}
			set { _name = value; }
		}
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}
		public Guid RecordingID
		{
			get { return _recordingID; }
			set { _recordingID = value; }
		}
		/// <summary>
		/// Get a list of spectrum objects in the company indicated by the parent dbID.
		/// </summary>
		/// <param name="parent"></param>
		/// <returns></returns>
		internal static List<Spectrum> GetSpectra(IItem parent)
		{
			// Returns whatever was read before a SQLiteException, possibly an empty list; other
			// exceptions propagate.
			List<Spectrum> lstSpectrum = new List<Spectrum>();
			try
			{
				using (var connection = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
				{
					connection.Open();
					int parentId;
					string strSQL;
					// The parent must be a MeasurementLocation or a Job. Any other type makes the
					// 'as Job' cast null, and the TableId read throws NullReferenceException,
					// which is not caught here.
					if (parent is MeasurementLocation) // Get any spectra that are at the ML level
					{
						parentId = (parent as MeasurementLocation).TableId;
						strSQL = string.Format(@"SELECT * FROM Spectrum WHERE ParentMeasLocId = {0}", parentId);
					}
					else // Get any spectra that are at the job level
					{
						parentId = (parent as Job).TableId;
						strSQL = $@"SELECT * FROM Spectrum WHERE ParentJobId = {parentId}";
					}
					using (var command = new SQLiteCommand(strSQL, connection))
					{
						using (var reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								int id, parentMeasLocId, parentJobId;
								Guid datasetId;
								DateTime specDate;
								float rpm;
								string name, desc;
								Guid guid, recordingID;
								ReadSpectrumProperties(reader, out id, out datasetId, out parentMeasLocId, out parentJobId, out specDate, out guid, out rpm, out name, out desc, out recordingID);
								// Each spectrum gets the given parent object and its database id,
								// and stays unhydrated until a data property is read.
								Spectrum spec = new Spectrum(id, guid, datasetId, parent, specDate, rpm, name, desc, recordingID);
								lstSpectrum.Add(spec);
							}
						}
					}
					connection.Close();
				}
			}
			catch (SQLiteException exc) { exc.ToString(); }
			return lstSpectrum;
		} // GetSpectra()
		/// <summary>
		/// Delete this spectrum from the database.
		/// </summary>
		/// <param name="parent"></param>
		public void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
		{
			// Removes only the row with this table id; this object keeps all its fields. A
			// SQLiteException during the delete is discarded.
			using (var connection = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
			{
				connection.Open();
				using (var command = new SQLiteCommand(connection))
				{
					command.CommandText = "DELETE FROM Spectrum WHERE SpectrumId = @Id";
					command.Prepare();
					command.Parameters.AddWithValue("@Id", _id);
					try
					{
						command.ExecuteNonQuery();
					}
					catch (SQLiteException exc) { exc.ToString(); }
				}
				connection.Close();
			}
		}
        #region Stub Functions
        public void Update()
		{
			// Persists only Name and Description. It writes the _name field rather than the Name
			// property, so the date-based fallback name is never stored.
			using (var connection = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
			{
				connection.Open();
				using (var command = new SQLiteCommand(connection))
				{
					command.CommandText = "UPDATE Spectrum SET Name = @Name, Description = @Desc WHERE SpectrumId = @Id";
					command.Prepare();
					command.Parameters.AddWithValue("@Name", _name);
					command.Parameters.AddWithValue("@Desc", Description);
					command.Parameters.AddWithValue("@Id", _id);
					try
					{
						command.ExecuteNonQuery();
					}
					catch (SQLiteException exc) { exc.ToString(); }
				}
				connection.Close();
			}
		}
		public void Refresh()
		{
			try
			{
				using (var connection = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
				{
					connection.Open();
					// Reloads only the name by table id; if the row no longer exists, the current
					// name is kept.
					using (var command = new SQLiteCommand("SELECT * FROM Spectrum WHERE SpectrumID = " + _id.ToString(), connection))
					{
						using (var reader = command.ExecuteReader())
						{
							reader.Read();
							if (reader.HasRows)
							{
								_name = reader["Name"].ToString();
							}
						}
					}
					connection.Close();
				}
			}
			catch (SQLiteException exc) { exc.ToString(); }
        }
		#endregion
		/// <summary>
		/// Find a given Spectrum from the WAW_Id and Company object.  This will fail if the spectrum has been deleted.
		/// USED BY CASE HISTORY.
		/// </summary>
		/// <param name="specId"></param>
		/// <param name="company"></param>
		/// <returns></returns>
		public static Spectrum FindSpectrumFromId(Guid specId, IItem company)
		{
			// Returns null when no row has this Guid or a SQLiteException occurs. A found spectrum
			// is unhydrated.
			string strSQL = $@"SELECT * FROM Spectrum WHERE Guid = '{specId.ToString()}'";
			Spectrum spectrum = null;
			try
			{
				using (var connection = new SQLiteConnection(HierarchyAccess.GetConnectionString(company.DatabaseID), true))
				{
					connection.Open();
					using (var command = new SQLiteCommand(strSQL, connection))
					{
						using (var reader = command.ExecuteReader())
						{
							// Read moves to the first row, and HasRows reports whether the query
							// matched anything.
							reader.Read();
							if (reader.HasRows)
							{
								int id, parentMeasLocId, parentJobId;
								Guid guid, datasetId, recordingID;
								DateTime specDate;
								float rpm;
								string name, desc;
								ReadSpectrumProperties(reader, out id, out datasetId, out parentMeasLocId, out parentJobId, out specDate, out guid, out rpm, out name, out desc, out recordingID);

								// Build a parent item in the hierarchy that matches what is stored in the database.
								IItem parent = HierarchyHelper.DataParentBuilder(parentMeasLocId, parentJobId, connection, company);

								// The parent comes from the builder using the row's parent ids,
								// either of which is -1 when its column is empty.
								spectrum = new Spectrum(id, guid, datasetId, parent, specDate, rpm, name, desc, recordingID);
							}
						}
					}
					connection.Close();
				}
			}
			catch (SQLiteException exc) { exc.ToString(); }
			return spectrum;
		} // FindSpectrumFromId()
		private void Hydrate()
		{
			// Loads the XML data struct and both images for this spectrum's Guid from the database
			// selected by DatabaseID. If no row matches, no field changes and the object stays
			// unhydrated.
			string strSQL = $@"SELECT * FROM Spectrum WHERE Guid = '{Id.ToString()}'";
			try
			{
				using (var connection = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
				{
					connection.Open();
					using (var command = new SQLiteCommand(strSQL, connection))
					{
						using (var reader = command.ExecuteReader())
						{
							reader.Read();
							if (reader.HasRows)
							{
								_hydrated = true;
								_spectrumXML = reader["SpecXML"].ToString();
								// The whole data struct, including the sample array and
								// orientation, comes from this one XML column.
								_sds = SpectrumDataStruct.Deserialize(_spectrumXML);
								try
								{
									// A NULL column comes back as DBNull, so this cast throws and
									// the catch sets _roiImage to null. Bytes that are not a valid
									// image take the same path.
									byte[] blobData = (byte[])reader["ROIImage"];
									if (blobData != null)
									{
										_roiImage = SerializationHelper.ByteArrayToImage(blobData);
									}
									else
									{
										_roiImage = null;
									}
								}
								catch (Exception exc2)
								{
									exc2.ToString();
									_roiImage = null;
								}
								// Here 'as' yields null for DBNull, so a missing plot image takes
								// the null branch without an exception.
								byte[] blobData2 = reader["PlotImage"] as byte[];
								try
								{
									if (blobData2 != null)
									{
										_plotImage = SerializationHelper.ByteArrayToImage(blobData2);
									}
									else
									{
										_plotImage = null;
									}
								}
								catch (Exception exc2)
								{
									exc2.ToString();
									_plotImage = null;
								}
							}
						}
					}
					connection.Close();
				}
			}
			catch (SQLiteException exc) { exc.ToString(); }
		}
		/// <summary>
		/// Disposes both images and drops the data, so the next lazy property read reloads from the
		/// database. Bitmaps handed out earlier by ROIImage or PlotImage are these same objects, so
		/// callers must not use them after this.
		/// </summary>
		public void Dehydrate()
		{
			try
			{
				if (_plotImage != null)
				{
					_plotImage.Dispose();
					_plotImage = null;
				}
				if (_roiImage != null)
				{
					_roiImage.Dispose();
					_roiImage = null;
				}
				_sds = null;
				_spectrumXML = null;
				_hydrated = false;
			}
			catch (Exception exc) { exc.ToString(); }
		} // Dehydrate()
		/// <summary>
		/// Only a cut moves this spectrum and returns it; any other paste type makes no copy and
		/// returns null.
		/// </summary>
		public IItem Paste(IItem destination, enCutCopyType type)
		{
			if (type == enCutCopyType.Cut)
			{
				Move(destination);
				return this;
			}
			return null;
		}
		internal void Move(IItem destination)
		{
			// Resolves the destination's table id by Guid in this spectrum's own database, so the
			// destination is expected to live there too. Any destination that is not a
			// MeasurementLocation is looked up as a Job.
			using (var connection = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
			{
				connection.Open();
				string strSQL;
				string strTable;
				if (destination is MeasurementLocation)
				{
					strSQL = $@"SELECT * FROM MeasurementLocations WHERE Guid = '{destination.Id.ToString()}'";
					strTable = "MeasLocID";
				}
				else
				{
					strSQL = $@"SELECT * FROM Jobs WHERE Guid = '{destination.Id.ToString()}'";
					strTable = "JobID";
				}
				using (var command = new SQLiteCommand(strSQL, connection))
				{
					using (var reader = command.ExecuteReader())
					{
						reader.Read();
						if (reader.HasRows)
						{
							// strTable names the id column of the table queried above: MeasLocID
							// or JobID.
							int destId = int.Parse(reader[strTable].ToString());
							using (var command2 = new SQLiteCommand(connection))
							{
								if (destId >= 0)
								{
									if (destination is MeasurementLocation) // Update the MeasLoc parent id.
									{
										// The other parent column is set to NULL so the row keeps
										// a single parent.
										command2.CommandText = "UPDATE Spectrum SET ParentMeasLocID = @ParentID, ParentJobID = NULL WHERE SpectrumId = @Id";
										command2.Prepare();
										command2.Parameters.AddWithValue("@ParentID", destId);
										command2.Parameters.AddWithValue("@Id", _id);
									}
									else // Update the Job ID.
									{
										command2.CommandText = "UPDATE Spectrum SET ParentJobID = @ParentID, ParentMeasLocID = NULL WHERE SpectrumId = @Id";
										command2.Prepare();
										command2.Parameters.AddWithValue("@ParentID", destId);
										command2.Parameters.AddWithValue("@Id", _id);
									}
								}
								try
								{
									command2.ExecuteNonQuery();
								}
								catch (SQLiteException exc) { exc.ToString(); }
							}
						}
					}
				}
				// The in-memory parent changes even when the destination row was not found and
				// nothing was updated.
				_parent = destination;
				connection.Close();
			}
		}

		/// <summary>
		/// This should never be needed.  It is present to complete IItem interface.
		/// </summary>
		/// <returns></returns>
		public List<IItem> GetChildren()
		{
			return null;
		}
		/// <summary>
		/// Find the Guid of the parent based on the guid of the given spectrum.  The parent
		/// is either a job or a measurement location.
		/// If the select fails, return an empty guid.
		/// </summary>
		/// <param name="spectrumId"></param>
		/// <param name="company"></param>
		/// <returns></returns>
		/// 
		public static Guid FindParentId(Guid spectrumId, IItem company)
		{
			// Stays Guid.Empty when the spectrum or its parent row is missing, or when a
			// SQLiteException occurs.
			Guid parentId = Guid.Empty;
			try
			{
				using (var connection = new SQLiteConnection(HierarchyAccess.GetConnectionString(company.DatabaseID), true))
				{
					connection.Open();
					using (var command = new SQLiteCommand($"SELECT * FROM Spectrum WHERE Guid IS '{spectrumId.ToString()}'", connection))
					{
						using (var reader = command.ExecuteReader())
						{   // Get the single spectrum requested
							reader.Read();
							if (reader.HasRows)
							{
								string strParentId = reader["ParentMeasLocID"].ToString();
								string strTable;
								if (!string.IsNullOrEmpty(strParentId))  // An entry exists in the ParentMeasLocID column.
								{
									var parentLocId = int.Parse(strParentId);
									strTable = $@"SELECT * FROM MeasurementLocations WHERE MeasLocID = {parentLocId}";
								}
								else // An entry exists in the ParentJobId column.
								{
									// If both parent columns are empty, int.Parse of an empty
									// string throws FormatException, which is not caught here.
									var parentJobId = int.Parse(reader["ParentJobID"].ToString());
									strTable = $@"SELECT * FROM Jobs WHERE JobID = {parentJobId}";
								}
								var spectrumGuid = reader["Guid"].ToString();
								using (var command2 = new SQLiteCommand(strTable, connection))
								{
									using (var reader2 = command2.ExecuteReader())
									{
										reader2.Read();
										if (reader2.HasRows)
										{
											parentId = new Guid(reader2["Guid"].ToString());
										}
									}
								}
							}
						}
					}
					connection.Close();
				}
			}
			catch (SQLiteException exc) { exc.ToString(); }
			return parentId;
		}
		/// <summary>
		/// Not all types support this function.
		/// </summary>
		public void VerifyChildOrder()
		{
			return;  // do nothing.
		}
		#endregion
		#region Private Implementation
		/// <summary>
		/// Reads one row's light columns, leaving out the XML and image blobs. Every column is
		/// converted through its text, so a NULL DatasetId or RecordingID makes new Guid throw
		/// FormatException.
		/// </summary>
		public static void ReadSpectrumProperties(SQLiteDataReader reader, out int id, out Guid datasetId, out int parentMeasLocId, out int parentJobId, out DateTime specDate, out Guid guid, out float rpm, out string name, out string desc, out Guid recordingID)
		{
			id = int.Parse(reader["SpectrumID"].ToString());
			guid = new Guid(reader["Guid"].ToString());
			datasetId = new Guid(reader["DatasetId"].ToString());
			name = reader["Name"].ToString();
			desc = reader["Description"].ToString();
			string strParentLoc = reader["ParentMeasLocID"].ToString();
			string strParentJob = reader["ParentJobID"].ToString();
			// -1 marks an empty parent column; a NULL column reads back as an empty string.
			parentMeasLocId = -1; parentJobId = -1;
			if (!string.IsNullOrEmpty(strParentLoc))
			{
				parentMeasLocId = int.Parse(strParentLoc);
			}
			if (!string.IsNullOrEmpty(strParentJob))
			{
				parentJobId = int.Parse(strParentJob);
			}
			// new DateTime(long) always gives Kind Unspecified, so the branch below runs for every
			// row and treats the ticks as UTC. At UTC+2, ticks stored for 10:00 UTC come back as
			// 12:00 local. A date stored by AddSpectrum therefore round-trips only if it was UTC.
			specDate = new DateTime(long.Parse(reader["SpecDateTime"].ToString()));
			if (specDate.Kind == DateTimeKind.Unspecified)	// Old data was stored as unspecified, but really was UTC.
			{
				specDate = DateTime.SpecifyKind(specDate, DateTimeKind.Utc);
				specDate = specDate.ToLocalTime();
			}
			rpm = Convert.ToSingle(reader["RPM"].ToString());
			recordingID = new Guid(reader["RecordingID"].ToString());
		}
		/// <summary>
		/// Add a new roller element diagnostics spectrum to the database.
		/// </summary>
		/// <param name="?"></param>
		public static Spectrum AddSpectrum(Guid datasetId, DateTime date, float[] arData, double deltaFreq, enAmplitudeUnits ampUnits, string strUnits, IItem parent, Bitmap plotImage, Bitmap roiImage, float rpm, string name, Guid recordingID, ROIOrientation orientation = default(ROIOrientation))
		{
			// Inserts a new spectrum with a fresh Guid. The ROI image is stored at half size and
			// the plot image at full size, both as PNG. A null image stores NULL, which Hydrate
			// reads back as a null image.
			Guid guid = Guid.NewGuid();
			Spectrum spec = null;
			SpectrumDataStruct sds = new SpectrumDataStruct(arData, deltaFreq, ampUnits, strUnits, orientation);
			string specXML = sds.Serialize();
			byte[] outArray = null;
			if (roiImage != null)
				outArray = SerializationHelper.BitmapToByteArray(roiImage, enImageSize.Small);
			byte[] outArray2 = null;
			if (plotImage != null)
				outArray2 = SerializationHelper.BitmapToByteArray(plotImage, enImageSize.Medium);
			using (var connection = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
			{
				connection.Open();
				// FindParentID returns -1 when the parent's Guid is not in its table, and that -1
				// is then stored as the parent id.
				int parentID = FindParentID(connection, parent);
				using (var command = new SQLiteCommand(connection))
				{
					string strParentID;
					// Any parent that is not a MeasurementLocation goes into the job column, and
					// only that one parent column is written.
					if (parent is MeasurementLocation)
						strParentID = "ParentMeasLocID";
					else
						strParentID = "ParentJobID";
					command.CommandText = $@"INSERT INTO Spectrum(Guid, DatasetId, {strParentID}, SpecDateTime, SpecXML, PlotImage, ROIImage, RPM, Orientation, Name, Description, RecordingID) " +
								"VALUES (@Guid, @Dataset, @Parent, @Date, @XML, @Plot, @ROI, @Speed, @Orient, @Name, @Desc, @RecID)";
					command.Prepare();
					command.Parameters.AddWithValue("@Guid", guid.ToString());
					command.Parameters.AddWithValue("@Dataset", datasetId.ToString());
					command.Parameters.AddWithValue("@Parent", parentID);
					// Stored as raw ticks regardless of date.Kind; ReadSpectrumProperties reads
					// them back as UTC.
					command.Parameters.AddWithValue("@Date", date.Ticks);
					command.Parameters.AddWithValue("@XML", specXML);
					command.Parameters.AddWithValue("@Plot", outArray2);
					command.Parameters.AddWithValue("@ROI", outArray);
					command.Parameters.AddWithValue("@Speed", rpm);
					// Orientation is also inside the XML; this column holds it again as an int.
					command.Parameters.AddWithValue("@Orient", (int)orientation);
					command.Parameters.AddWithValue("@Name", name);
					command.Parameters.AddWithValue("@Name", name);
					command.Parameters.AddWithValue("@Desc", string.Empty);
					command.Parameters.AddWithValue("@RecID", recordingID.ToString());
					try
					{
						command.ExecuteNonQuery();
						// The new row's SpectrumID becomes the table id. The object is unhydrated,
						// so its data and images are reread from the database on first access
						// rather than kept from the arguments. Its Date is the date as passed in,
						// unlike the local time given to loaded spectra. On a SQLiteException,
						// null is returned.
						spec = new Spectrum((int)connection.LastInsertRowId, guid, datasetId, parent, date, rpm, name, string.Empty, recordingID);
					}
					catch (SQLiteException exc) { exc.ToString(); }
					connection.Close();
				}
			}
			return (spec);
		}  // AddSpectrum()
		public static Spectrum AddSpectrum(Guid datasetId, DateTime date, float[] arData, double deltaFreq, enAmplitudeUnits ampUnits, string strUnits, IItem parent, Bitmap plotImage, Bitmap roiImage, float rpm, string name, Guid recordingID, Guid guid, ROIOrientation orientation = default(ROIOrientation))
		{
			// Same as the other overload, except the caller supplies the Guid and the ROI image is
			// stored at full size rather than halved.
			var newId = guid;
			Spectrum spec = null;
			SpectrumDataStruct sds = new SpectrumDataStruct(arData, deltaFreq, ampUnits, strUnits, orientation);
			string specXML = sds.Serialize();
			byte[] outArray = null;
			if (roiImage != null)
				outArray = SerializationHelper.BitmapToByteArray(roiImage, enImageSize.Medium);
			byte[] outArray2 = null;
			if (plotImage != null)
				outArray2 = SerializationHelper.BitmapToByteArray(plotImage, enImageSize.Medium);
			using (var connection = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
			{
				connection.Open();
				int parentID = FindParentID(connection, parent);
				using (var command = new SQLiteCommand(connection))
				{
					string strParentID;
					if (parent is MeasurementLocation)
						strParentID = "ParentMeasLocID";
					else
						strParentID = "ParentJobID";
					command.CommandText = $@"INSERT INTO Spectrum(Guid, DatasetId, {strParentID}, SpecDateTime, SpecXML, PlotImage, ROIImage, RPM, Orientation, Name, Description, RecordingID) " +
								"VALUES (@Guid, @Dataset, @Parent, @Date, @XML, @Plot, @ROI, @Speed, @Orient, @Name, @Desc, @RecID)";
					command.Prepare();
					command.Parameters.AddWithValue("@Guid", newId.ToString());
					command.Parameters.AddWithValue("@Dataset", datasetId.ToString());
					command.Parameters.AddWithValue("@Parent", parentID);
					command.Parameters.AddWithValue("@Date", date.Ticks);
					command.Parameters.AddWithValue("@XML", specXML);
					command.Parameters.AddWithValue("@Plot", outArray2);
					command.Parameters.AddWithValue("@ROI", outArray);
					command.Parameters.AddWithValue("@Speed", rpm);
					command.Parameters.AddWithValue("@Orient", (int)orientation);
					command.Parameters.AddWithValue("@Name", name);
					command.Parameters.AddWithValue("@Name", name);
					command.Parameters.AddWithValue("@Desc", string.Empty);
					command.Parameters.AddWithValue("@RecID", recordingID.ToString());
					try
					{
						command.ExecuteNonQuery();
						spec = new Spectrum((int)connection.LastInsertRowId, newId, datasetId, parent, date, rpm, name, string.Empty, recordingID);
					}
					catch (SQLiteException exc) { exc.ToString(); }
					connection.Close();
				}
			}
			return (spec);
		}  // AddSpectrum()
		/// <summary>
		/// Looks up the parent's table id by Guid on the caller's open connection and returns -1
		/// when no row matches. Any parent that is not a MeasurementLocation is looked up in Jobs.
		/// </summary>
		private static int FindParentID(SQLiteConnection conn, IItem parent)
		{
			int parentID = -1;
			if (parent is MeasurementLocation)
			{
				using (var command = new SQLiteCommand("SELECT * FROM MeasurementLocations WHERE Guid = '" + parent.Id.ToString() + "'", conn))
				{
					using (var reader = command.ExecuteReader())
					{
						reader.Read();
						if (reader.HasRows)
						{
							parentID = int.Parse(reader["MeasLocID"].ToString());
						}
						return parentID;
					}
				}
			}
			// else the parent is a job
			using (var command = new SQLiteCommand("SELECT * FROM Jobs WHERE Guid = '" + parent.Id.ToString() + "'", conn))
			{
				using (var reader = command.ExecuteReader())
				{
					reader.Read();
					if (reader.HasRows)
					{
						parentID = int.Parse(reader["JobID"].ToString());
					}
					return parentID;
				}
			}
		}
		#endregion
		#region IBlockDataItem
		public bool VisibleInHierarchy 
		{ 
			get { return true; }   // Not strictly needed, but defined as an interface.
			set { }
		}
		public DateTime Date
		{
			// Local time for spectra loaded from rows; for one returned by AddSpectrum, the date
			// as passed in.
			get { return _specDate; }
		}
        #endregion
        #region Data
        private int _id;
		private enItemType _type;
		private Guid _guid;
		/// <summary>
		/// Database id that picks the connection string for every query on this spectrum; copied
		/// from the parent at construction.
		/// </summary>
		private int _dbID;
		private Guid _datasetId;     // Optionally, ties 3 port files together.
		private IItem _parent;
		private DateTime _specDate;
		/// <summary>
		/// XML text of _sds as last loaded, held only while hydrated.
		/// </summary>
		private string _spectrumXML;
		private Bitmap _plotImage;
		private Bitmap _roiImage;
		private float _rpm;
		private string _name;
		private string _description;
		private Guid _recordingID;
		/// <summary>
		/// Guards every lazy property; true only while content is loaded.
		/// </summary>
		private bool _hydrated = false;
		private SpectrumDataStruct _sds;  // Also holds the orientation, because it is part of the data array.
        #endregion
    }
}
