/*
 * Maps monitoring lights, child items of a monitoring device, to rows of the MonitoringLights
 * table in the SQLite database that the item's DatabaseID selects. The static loaders read each
 * row through ReadLightProperties and build instances. Each light's camera is resolved from its
 * stored CameraID, and GetAllLights also resolves the parent device from ParentDeviceID.
 * CreateLight inserts a row whose name is made unique among its siblings and placed after them in
 * order. Update, Refresh and Delete then address that row through TableId, each opening its own
 * connection, while the two private ID lookups run on the caller's open connection.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using QUAVIREX.Common;

namespace Hierarchy
{
	/// <summary>
	/// Settings live in ordinary properties, so edits reach the database only when Update runs and
	/// are overwritten by Refresh with the stored values.
	/// </summary>
	public class MonitoringLight : HierarchyBase
	{
		public override int ImageIndex
		{
			get
			{
				return 63;
			}
		}

		public string IPAddress { get; set; }
		/// <summary>
		/// Persisted in the Group column of the table, not in a column named Number, both on
		/// insert, update and read.
		/// </summary>
		public int Number { get; set; }
		public LightingMode LightingMode { get; set; }
		public int NominalLevel { get; set; }
		public int Intensity { get; set; }
		public int AboveIntensity { get; set; }
		public int BelowIntensity { get; set; }
		/// <summary>
		/// Typed as IItem, but only a MonitoringCamera is written as a camera reference by Update;
		/// any other value is stored the same way as no camera.
		/// </summary>
		public IItem Camera { get; set; }
		public LightManufacturer LightManufacturer { get; set; }
		/// <summary>
		/// Set once in the constructor by casting the parent, so it is null whenever the parent is
		/// not a MonitoringDevice.
		/// </summary>
		public MonitoringDevice ParentMonitoringDevice { get; }
		public Guid ReferenceMeasurementId { get; set; }
		public Guid TriggerId { get; set; }

		/// <summary>
		/// The parent must not be null, because its DatabaseID is read in the base call, and the
		/// light always lives in the same database as that parent.
		/// </summary>
		public MonitoringLight(string name, string description, int id, Guid guid, string ipAddress, int number, LightingMode lightingMode, int nominalLevel, int intensity, int aboveIntensity, int belowIntensity, LightManufacturer lightManufacturer, IItem parent, IItem camera, int orderOnParent, Guid triggerId)
			: base(name, description, id, guid, parent, orderOnParent, parent.DatabaseID)
		{
			Camera = camera;
			IPAddress = ipAddress;
			Number = number;
			LightingMode = lightingMode;
			NominalLevel = nominalLevel;
			Intensity = intensity;
			AboveIntensity = aboveIntensity;
			BelowIntensity = belowIntensity;
			LightManufacturer = lightManufacturer;
			ParentMonitoringDevice = parent as MonitoringDevice;
			Type = enItemType.MonitoringLight;
			TriggerId = triggerId;

			// The parent must be a MonitoringDevice, since its Hardware is read here without a
			// null check. Lights under these two hardware types are still built and returned by
			// the loaders, only hidden from the hierarchy view.
			if (ParentMonitoringDevice.Hardware == HardwareType.HighlandRing || ParentMonitoringDevice.Hardware == HardwareType.HighlandSurgFlex)
			{
				VisibleInHierarchy = false;
			}
		}

		#region CRUD Operations
		/// <summary>
		/// Removes only this light's row, matched on TableId.
		/// </summary>
		public override void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
		{
			using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
			{
				conn.Open();

				using (SQLiteCommand cmd = new SQLiteCommand(conn))
				{
					cmd.CommandText = "DELETE FROM MonitoringLights WHERE LightID = @Id";
					cmd.Prepare();
					cmd.Parameters.AddWithValue("@Id", TableId);

					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (SQLiteException e)
					{
						e.ToString();
						// A bare throw passes the same SQLiteException on to the caller with its
						// original stack trace.
						throw;
					}
				}
			}
		}

		/// <summary>
		/// A light belongs to its device and is not pasted elsewhere; nothing changes.
		/// </summary>
		public override IItem Paste(IItem destination, enCutCopyType type)
		{
			return null;
		}

		/// <summary>
		/// Reads the light's row again by its table id; with no row the properties stay as they are.
		/// </summary>
		public override void Refresh()
		{
			using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
			{
				conn.Open();

				using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM MonitoringLights WHERE LightID = @Id", conn))
				{
					cmd.Parameters.AddWithValue("@Id", TableId);

					using (SQLiteDataReader reader = cmd.ExecuteReader())
					{
						if (reader.Read())
						{
							ReadLightProperties(reader, out string name, out string desc, out int lightId, out int cameraId, out Guid guid, out int orderOnParent, out string ipAddress, out int number,
								out LightingMode lightingMode, out int nominalLevel, out int intensity, out int aboveIntensity, out int belowIntensity, out LightManufacturer lightManufacturer, out int parentDeviceID, out Guid triggerGuid);

							// Only editable fields are copied from the row; the light id, Guid and
							// parent device read back do not change the object.
							Name = name;
							Description = desc;
							OrderOnParent = orderOnParent;
							IPAddress = ipAddress;
							Number = number;
							LightingMode = lightingMode;
							NominalLevel = nominalLevel;
							Intensity = intensity;
							AboveIntensity = aboveIntensity;
							BelowIntensity = belowIntensity;
							LightManufacturer = lightManufacturer;
							TriggerId = triggerGuid;
							// The camera is looked up again from the stored CameraID, so a camera
							// changed or removed in the database is reflected here.
							Camera = MonitoringCamera.FindFromCameraId(cameraId, DatabaseID);
						}
					}
				}
			}
		}

		/// <summary>
		/// A light is a leaf of the hierarchy and reports null rather than an empty list, so
		/// callers must check for null.
		/// </summary>
		public override List<IItem> GetChildren()
		{
			return null;
		}

		/// <summary>
		/// Writes name, description, address, group number, lighting values, camera reference and
		/// order to the row with this TableId.
		/// </summary>
		public override void Update()
		{
			using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
			{
				conn.Open();

				using (SQLiteCommand cmd = new SQLiteCommand(conn))
				{
					cmd.CommandText = "UPDATE MonitoringLights SET Name = @Name, Description = @Desc, IPAddress = @IPAddress, `Group` = @Group, LightingMode = @LightingMode, NominalLevel = @NominalLevel, AboveIntensity = @AboveIntensity, BelowIntensity = @BelowIntensity, Intensity = @Intensity, CameraID = @Camera, OrderOnParent = @Order WHERE LightID = @Id";
					cmd.Prepare();
					cmd.Parameters.AddWithValue("@Name", Name);
					cmd.Parameters.AddWithValue("@Desc", Description);
					cmd.Parameters.AddWithValue("@IPAddress", IPAddress);
					// Group is quoted with backticks because GROUP is an SQL keyword and would
					// otherwise break the statement.
					cmd.Parameters.AddWithValue("@Group", Number);
					cmd.Parameters.AddWithValue("@LightingMode", LightingMode);
					cmd.Parameters.AddWithValue("@NominalLevel", NominalLevel);
					cmd.Parameters.AddWithValue("@AboveIntensity", AboveIntensity);
					cmd.Parameters.AddWithValue("@BelowIntensity", BelowIntensity);
					cmd.Parameters.AddWithValue("@Intensity", Intensity);
					// A light without a camera stores -1, as an unknown camera does.
					cmd.Parameters.AddWithValue("@Camera", Camera is MonitoringCamera cam ? FindCameraID(conn, cam) : -1);
					cmd.Parameters.AddWithValue("@Order", OrderOnParent);
					cmd.Parameters.AddWithValue("@Id", TableId);

					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (SQLiteException e)
					{
						e.ToString();
					}
					catch(Exception e)
					{
						e.ToString();
					}
				}
			}
		}

		/// <summary>
		/// Returns the lights of one device, sorted by OrderOnParent. Any other parent type gives
		/// an empty list, and if a SQLite error occurs the lights read before it are still
		/// returned.
		/// </summary>
		public static List<MonitoringLight> GetLights(IItem parent)
		{
			List<MonitoringLight> lights = new List<MonitoringLight>();

			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
				{
					conn.Open();
					string cmdString;
					MonitoringDevice device = null;

					if (parent.Type == enItemType.MonitoringDevice)
					{
						cmdString = "SELECT * FROM MonitoringLights WHERE ParentDeviceID = @ParentId ORDER BY OrderOnParent";
						device = parent as MonitoringDevice;
					}
					else
					{
						return lights;
					}

					using (SQLiteCommand light = new SQLiteCommand(cmdString, conn))
					{
						// Rows are matched on the device's TableId, the same key that CreateLight
						// stores as ParentDeviceID.
						light.Parameters.AddWithValue("@ParentId", device.TableId);

						using (SQLiteDataReader lightReader = light.ExecuteReader())
						{
							while (lightReader.Read())
							{
								ReadLightProperties(lightReader, out string name, out string desc, out int lightId, out int cameraId, out Guid guid, out int orderOnParent, out string ipAddress, out int number,
									out LightingMode lightingMode, out int nominalLevel, out int intensity, out int aboveIntensity, out int belowIntensity, out LightManufacturer lightManufacturer, out int parentDeviceID, out Guid triggerGuid);

								if (device == null)
								{
									device = MonitoringDevice.FindFromTableId(parentDeviceID, parent.DatabaseID);
								}

								MonitoringCamera camera = MonitoringCamera.FindFromCameraId(cameraId, parent.DatabaseID);

								// The parent passed in becomes the light's parent, so every light
								// returned shares that device and its DatabaseID.
								MonitoringLight l = new MonitoringLight(name, desc, lightId, guid, ipAddress, number, lightingMode, nominalLevel, intensity, aboveIntensity, belowIntensity, lightManufacturer,
									parent, camera, orderOnParent, triggerGuid);
								lights.Add(l);
							}
						}
					}
				}
			}
			catch (SQLiteException e)
			{
				e.ToString();
			}

			return lights;
		}

		/// <summary>
		/// Reads every light in the database of the given item, which is used only for its
		/// DatabaseID. Ordering is by OrderOnParent alone, so lights of different devices
		/// interleave: two devices with two lights each come back with orders 0, 0, 1, 1.
		/// </summary>
		public static List<MonitoringLight> GetAllLights(IItem company)
		{
			List<MonitoringLight> lights = new List<MonitoringLight>();

			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(company.DatabaseID), true))
				{
					conn.Open();

					using (SQLiteCommand light = new SQLiteCommand("SELECT * FROM MonitoringLights ORDER BY OrderOnParent", conn))
					{
						using (SQLiteDataReader lightReader = light.ExecuteReader())
						{
							while (lightReader.Read())
							{
								ReadLightProperties(lightReader, out string name, out string desc, out int lightId, out int cameraId, out Guid guid, out int orderOnParent, out string ipAddress, out int number,
									out LightingMode lightingMode, out int nominalLevel, out int intensity, out int aboveIntensity, out int belowIntensity, out LightManufacturer lightManufacturer, out int parentDeviceID, out Guid triggerGuid);

								// Each row's parent is resolved separately, since lights here can
								// belong to different devices.
								MonitoringDevice device = MonitoringDevice.FindFromTableId(parentDeviceID, company.DatabaseID);
								MonitoringCamera camera = MonitoringCamera.FindFromCameraId(cameraId, company.DatabaseID);

								MonitoringLight l = new MonitoringLight(name, desc, lightId, guid, ipAddress, number, lightingMode, nominalLevel, intensity, aboveIntensity, belowIntensity, lightManufacturer,
									device, camera, orderOnParent, triggerGuid);
								lights.Add(l);
							}
						}
					}
				}
			}
			catch (SQLiteException e)
			{
				e.ToString();
			}

			return lights;
		}

		/// <summary>
		/// Returns null when the parent is missing or not a device, or when the insert fails with a
		/// SQLite error.
		/// </summary>
		public static MonitoringLight CreateLight(string lightName, string lightDesc, Guid lightGuid, string ipAddress, int number, bool enabled, LightingMode lightingMode, int nominalLevel, int intensity, int aboveIntensity, int belowIntensity, LightManufacturer lightManufacturer,
			IItem parent, IItem camera, Guid triggerId)
		{
			if (parent == null || parent.Type != enItemType.MonitoringDevice)
			{
				return null;
			}

			MonitoringLight light = null;

			using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
			{
				conn.Open();
				int parentDeviceId = FindParentID(conn, parent);
				// The camera argument must not be null, because the lookup reads its Id.
				int cameraId = FindCameraID(conn, camera);

				// For an integer parameter, IS behaves like equality here, so only rows of this
				// device are read.
				string cmdString = "SELECT * FROM MonitoringLights WHERE ParentDeviceID IS @Parent";

				List<string> foundNames = new List<string>();

				using (SQLiteCommand cmd = new SQLiteCommand(cmdString, conn))
				{
					cmd.Parameters.AddWithValue("@Parent", parentDeviceId);

					using (SQLiteDataReader reader = cmd.ExecuteReader())
					{
						while (reader.Read())
						{
							string nm = reader["Name"].ToString();
							foundNames.Add(nm);
						}
					}
				}

				// The sibling names collected above are what the requested name must differ from.
				string trimName = HierarchyBase.FindUniqueNameUnderParent(lightName, 0, foundNames); // Check that the trimmed name is a unique name

				// The new light goes after its siblings: with three existing lights, holding
				// orders 0, 1 and 2, it gets order 3.
				int orderOnParent = foundNames.Count;

				using (SQLiteCommand insertCommand = new SQLiteCommand(conn))
				{
					insertCommand.CommandText = "INSERT INTO MonitoringLights(Name, Description, Guid, ParentDeviceID, OrderOnParent, IPAddress, `Group`, Enabled, LightingMode, NominalLevel, Intensity, AboveIntensity, BelowIntensity, ManufacturerID, CameraID, TriggerID) " +

					"VALUES (@Name, @Desc, @Guid, @Parent, @Order, @IPAddress, @Group, @Enabled, @LightingMode, @NominalLevel, @Intensity, @AboveIntensity, @BelowIntensity, @Manufacturer, @Camera, @Trigger)";

					insertCommand.Prepare();
					insertCommand.Parameters.AddWithValue("@Name", trimName);
					insertCommand.Parameters.AddWithValue("@Desc", lightDesc);
					// Stored as text so that ReadLightProperties can parse it back with new Guid.
					insertCommand.Parameters.AddWithValue("@Guid", lightGuid.ToString());
					insertCommand.Parameters.AddWithValue("@IPAddress", ipAddress);
					insertCommand.Parameters.AddWithValue("@Group", number);
					insertCommand.Parameters.AddWithValue("@Enabled", enabled);
					insertCommand.Parameters.AddWithValue("@LightingMode", lightingMode);
					insertCommand.Parameters.AddWithValue("@NominalLevel", nominalLevel);
					insertCommand.Parameters.AddWithValue("@Intensity", intensity);
					insertCommand.Parameters.AddWithValue("@AboveIntensity", aboveIntensity);
					insertCommand.Parameters.AddWithValue("@BelowIntensity", belowIntensity);
					// Stored as its integer value, which ReadLightProperties casts back from the
					// ManufacturerID column.
					insertCommand.Parameters.AddWithValue("@Manufacturer", (int)lightManufacturer);
					insertCommand.Parameters.AddWithValue("@Camera", cameraId);
					insertCommand.Parameters.AddWithValue("@Trigger", triggerId.ToString());
					insertCommand.Parameters.AddWithValue("@Parent", parentDeviceId);
					insertCommand.Parameters.AddWithValue("@Order", orderOnParent);

					try
					{
						insertCommand.ExecuteNonQuery();
						// LastInsertRowId belongs to this connection, so it is the key of the row
						// just inserted, and it becomes the light's table id after narrowing to
						// int.
						long rowId = conn.LastInsertRowId;

						// Built from the arguments rather than reread, with the unique name
						// actually stored instead of the requested one.
						light = new MonitoringLight(trimName, lightDesc, (int)rowId, lightGuid, ipAddress, number, lightingMode, nominalLevel, intensity, aboveIntensity, belowIntensity, lightManufacturer,
							parent as MonitoringDevice, camera as MonitoringCamera, orderOnParent, triggerId);
					}
					catch (SQLiteException e)
					{
						e.ToString();
					}
				}
			}

			return light;
		}

		/// <summary>
		/// Finds a device's row key by matching the item's Id, as text, against the Guid column,
		/// and returns -1 when no row matches.
		/// </summary>
		private static int FindParentID(SQLiteConnection conn, IItem destination)
		{
			int result = -1;

			using (SQLiteCommand parent = new SQLiteCommand("SELECT * FROM MonitoringDevices WHERE Guid = @Guid", conn))
			{
				parent.Parameters.AddWithValue("@Guid", destination.Id.ToString());

				using (SQLiteDataReader reader = parent.ExecuteReader())
				{
					// The result of Read is not needed: HasRows alone decides whether a matching
					// row exists.
					reader.Read();

					if (reader.HasRows)
					{
						result = int.Parse(reader["DeviceID"].ToString());
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Same lookup as FindParentID, against MonitoringCameras, returning CameraID or -1.
		/// </summary>
		private static int FindCameraID(SQLiteConnection conn, IItem destination)
		{
			int result = -1;

			using (SQLiteCommand camera = new SQLiteCommand("SELECT * FROM MonitoringCameras WHERE Guid = @Guid", conn))
			{
				camera.Parameters.AddWithValue("@Guid", destination.Id.ToString());

				using (SQLiteDataReader reader = camera.ExecuteReader())
				{
					reader.Read();

					if (reader.HasRows)
					{
						result = int.Parse(reader["CameraID"].ToString());
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Columns are read by name from the current row, converted through ToString and parsed. A
		/// numeric column that is NULL gives an empty string, and int.Parse then throws a
		/// FormatException, so those columns must hold values.
		/// </summary>
		public static void ReadLightProperties(SQLiteDataReader reader, out string name, out string desc, out int lightId, out int cameraId, out Guid guid, out int orderOnParent, out string ipAddress, out int number,
			out LightingMode lightingMode, out int nominalLevel, out int intensity, out int aboveIntensity, out int belowIntensity, out LightManufacturer lightManufacturer, out int parentDeviceID, out Guid triggerGuid)
		{
			name = reader["Name"].ToString();
			desc = reader["Description"].ToString();
			lightId = int.Parse(reader["LightID"].ToString());
			guid = new Guid(reader["Guid"].ToString());
			orderOnParent = int.Parse(reader["OrderOnParent"].ToString());
			ipAddress = reader["IPAddress"].ToString();
			number = int.Parse(reader["Group"].ToString());
			lightingMode = (LightingMode)int.Parse(reader["LightingMode"].ToString());
			nominalLevel = int.Parse(reader["NominalLevel"].ToString());
			intensity = int.Parse(reader["Intensity"].ToString());
			aboveIntensity = int.Parse(reader["AboveIntensity"].ToString());
			belowIntensity = int.Parse(reader["BelowIntensity"].ToString());
			lightManufacturer = (LightManufacturer)int.Parse(reader["ManufacturerID"].ToString());
			cameraId = int.Parse(reader["CameraID"].ToString());
			parentDeviceID = int.Parse(reader["ParentDeviceID"].ToString());
			try
			{
				// A TriggerId column that is missing, NULL or not a valid Guid makes this throw,
				// and the catch then yields Guid.Empty.
				triggerGuid = new Guid(reader["TriggerId"].ToString());
			}
			catch (Exception)
			{
				triggerGuid = Guid.Empty;
			}
		}
		#endregion

		/// <summary>
		/// No query in this class reads or writes this flag; it exists only in memory.
		/// </summary>
		public bool Currently_On { get; set; }
	}
}
