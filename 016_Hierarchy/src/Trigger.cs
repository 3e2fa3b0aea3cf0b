/*
 * Maps rows of the SQLite Triggers table to Trigger objects and back. The static loaders open a
 * connection from HierarchyAccess.GetConnectionString and read each row column by column. They
 * rebuild a Trigger through the constructor and then set TriggerID, because the constructor does
 * not take it. Instance methods such as Update, Refresh, Delete and the association methods write
 * or reread the single row keyed by TriggerID, so TriggerID and DatabaseID must be set before they
 * run. CreateTrigger inserts new rows, deriving the stored item type and detail from the sensor.
 * The Get*Sensor methods resolve ReferenceSensorID back to a sensor object through the owning
 * device or camera.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using QUAVIREX.Common;
using QUAVIREX.Common.ComplexTriggers;

namespace Hierarchy
{
	public partial class Trigger : TriggerBase
	{
		/// <summary>
		/// Default display names for new triggers, one per trigger kind. They are public static and
		/// not readonly, so any code can reassign them at run time.
		/// </summary>
		public static string DEFAULT_NAME_ROI = "New Virtual Sensor Trigger";
		public static string DEFAULT_NAME_SPOT = "New Trigger";
		public static string DEFAULT_NAME_SENSOR = "New Sensor Trigger";
		public static string DEFAULT_NAME_SPEED = "New Speed Trigger";
		public static string DEFAULT_NAME_PRODUCTION_COUNT = "New Production Count Trigger";

		#region Constructor

		/// <summary>
		/// Hands the fields shared by all items to TriggerBase and keeps the trigger-specific
		/// values. TriggerID is not a parameter, so every loader in this class assigns it right
		/// after construction. The last two parameters default to no measurement location and
		/// SpotRouteMode false, which is what loaders that skip those columns get.
		/// </summary>
		public Trigger(string name, string description, enItemType itemType, enTriggerTypeDetail triggerTypeDetail, bool enabled, bool complex, Guid guid, IItem parentDevice, Asset parentAsset, IItem camera, int referenceSensorId, Guid referenceTriggerId, enSimpleTriggerMathOperator mathOperator, double level, byte[] triggerData, int orderOnParent, MeasurementLocation spotRouteMeasLoc = null, bool spotRouteMode = false)
			: base(name, description, itemType, triggerTypeDetail, enabled, complex, guid, parentDevice, parentAsset, camera, orderOnParent)
		{
			ReferenceSensorID = referenceSensorId;
			ReferenceTriggerID = referenceTriggerId;
			Operator = mathOperator;
			TriggerLevel = level;
			TriggerData = triggerData;
			SpotRouteMeasLoc = spotRouteMeasLoc;
			SpotRouteMode = spotRouteMode;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Sensor id this trigger refers to. The Get*Sensor methods match it against SensorID, and
		/// CreateTrigger fills it from the sensor passed in.
		/// </summary>
		public int ReferenceSensorID { get; set; }
		/// <summary>
		/// Stored as text in the hyphenated D format and parsed back with new Guid, so stored text
		/// that cannot be parsed makes the loaders throw FormatException.
		/// </summary>
		public Guid ReferenceTriggerID { get; set; }
		/// <summary>
		/// Written to the TriggerOperator column and read back by casting the stored integer. Its
		/// description appears in ToString.
		/// </summary>
		public enSimpleTriggerMathOperator Operator { get; set; }
		/// <summary>
		/// Numeric level stored in the TriggerLevel column, parsed back with double.Parse and
		/// printed with two decimals by ToString.
		/// </summary>
		public double TriggerLevel { get; set; }
		/// <summary>
		/// Raw bytes of the Trigger blob column. Loaders cast the column straight to byte[], so a
		/// NULL there makes the load throw InvalidCastException.
		/// </summary>
		public byte[] TriggerData { get; set; }

		#endregion

		#region Implementation of IItem

		/// <summary>
		/// Deletes an item from the database
		/// </summary>
		/// <param name="removeType">Item should be deleted or removed</param>
		/// <param name="dcd">Delegate to display different prompts depending on whether items should be deleted or removed </param>
		public override void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
		{
			// Runs a single DELETE keyed by TriggerID on its own connection, which the using block
			// disposes when the method ends.
			using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
			{
				conn.Open();
				using (SQLiteCommand command = new SQLiteCommand(conn))
				{
					command.CommandText = "DELETE FROM Triggers WHERE TriggerID = @Id";
					command.Prepare();
					command.Parameters.AddWithValue("@Id", TriggerID);

					// A SQLiteException is caught here and not rethrown, so Delete returns
					// normally whether or not the row was removed.
					try { command.ExecuteNonQuery(); }
					catch (SQLiteException se)
					{
						var dummy__ = se.ToString();
					}
				}
			}
		}

		/// <summary>
		/// Cut/Copy and then paste an item onto another location in the hierarchy
		/// </summary>
		/// <param name="destination">The target location</param>
		/// <param name="type">Cut/Copy</param>
		/// <returns>The updated item</returns>
		public override IItem Paste(IItem destination, enCutCopyType type)
		{
			// Cut moves this same object under destination and returns it; any other cut/copy type
			// produces a new item through Copy.
			if (type == enCutCopyType.Cut)
			{
				Move(destination);
				return this;
			}

			return Copy(destination);
		}

		/// <summary>
		/// Reloads the item based on the ID
		/// </summary>
		public override void Refresh()
		{
			// Rereads name, description, both flags, operator, level, data, route mode and the two
			// optional links from the row with this TriggerID. Item type, detail, camera, device,
			// reference ids and order are not reread.
			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
				{
					conn.Open();

					using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM Triggers WHERE TriggerID = @Id", conn))
					{
						command.Parameters.AddWithValue("@Id", TriggerID);

						using (SQLiteDataReader reader = command.ExecuteReader())
						{
							// Read advances to the first row, and HasRows then tells whether the
							// query matched at all. When nothing matches, every property keeps its
							// current value.
							reader.Read();

							if (reader.HasRows)
							{
								Name = reader["Name"].ToString();
								Description = reader["Description"].ToString();
								// Only a stored 1 counts as true; 0, 2 or -1 all give false.
								// Non-numeric text throws FormatException, which the
								// SQLiteException handler at the end does not catch.
								Enabled = int.Parse(reader["Enabled"].ToString()) == 1;
								Complex = int.Parse(reader["Complex"].ToString()) == 1;
								Operator = (enSimpleTriggerMathOperator)int.Parse(reader["TriggerOperator"].ToString());
								TriggerLevel = double.Parse(reader["TriggerLevel"].ToString());
								TriggerData = (byte[])reader["Trigger"];
								// The direct bool cast needs the provider to return a Boolean for
								// this column, so a NULL here throws InvalidCastException out of
								// Refresh.
								SpotRouteMode = (bool)reader["SpotRouteMode"];

								// Interpolating a DBNull gives an empty string, so a NULL
								// ParentAssetID becomes -1 and no lookup happens. A stored 7
								// becomes the text 7, then the integer 7, and
								// Asset.FindFromTableId(7, DatabaseID) is called.
								var strParentAsset = $"{reader["ParentAssetID"]}";
								int parentAsset = !String.IsNullOrEmpty(strParentAsset) ? int.Parse(strParentAsset) : -1;
								// A NULL column leaves _parentAsset as it was rather than clearing
								// it.
								if (parentAsset >= 0)
								{
									_parentAsset = Asset.FindFromTableId(parentAsset, DatabaseID);
								}

								var strMeasLoc = $"{reader["SpotRouteMeasLocID"]}";
								int measLoc = !String.IsNullOrEmpty(strMeasLoc) ? int.Parse(strMeasLoc) : -1;
								// Same rule as for the asset: NULL skips the lookup and leaves
								// SpotRouteMeasLoc as it was.
								if (measLoc >= 0)
								{
									SpotRouteMeasLoc = MeasurementLocation.FindFromTableId(measLoc, DatabaseID);
								}
							}
						}
					}
				}
			}
			catch (SQLiteException se) { }
		}

		/// <summary>
		/// Updates a trigger
		/// </summary>
		public override void Update()
		{
			using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
			{
				conn.Open();
				using (SQLiteCommand command = new SQLiteCommand(conn))
				{
					// Writes every persisted column of the row with this TriggerID except Guid and
					// ParentDeviceID, which keep the values they were inserted with.
					command.CommandText =
						"UPDATE Triggers SET " +
						"Name = @Name, " +
						"Description = @Desc, " +
						"ItemType = @ItemType, " +
						"TriggerTypeDetail = @TriggerTypeDetail, " +
						"Enabled = @Enabled, " +
						"Complex = @Complex, " +
						"CameraID = @Camera," +
						"ParentAssetID = @AssetID, " +
						"ReferenceSensorID = @ReferenceSensorID, " +
						"ReferenceTriggerID = @ReferenceTriggerID, " +
						"TriggerOperator = @TriggerOperator, " +
						"TriggerLevel = @TriggerLevel, " +
						"Trigger = @Trigger, " +
						"OrderOnParent = @Order, " +
						"SpotRouteMeasLocID = @MeasLocID, " +
						"SpotRouteMode = @RouteMode " +
						"WHERE TriggerID = @Id";

					command.Prepare();
					command.Parameters.AddWithValue("@Name", Name);
					command.Parameters.AddWithValue("@Desc", Description);
					command.Parameters.AddWithValue("@ItemType", Type);
					command.Parameters.AddWithValue("@TriggerTypeDetail", TriggerTypeDetail);
					command.Parameters.AddWithValue("@Enabled", Enabled);
					command.Parameters.AddWithValue("@Complex", Complex);
					// The camera's table id is looked up by Guid on this same open connection. A
					// Camera that is not a MonitoringCamera is stored as -1, and so is one that
					// FindCameraID does not find.
					command.Parameters.AddWithValue("@Camera", Camera is MonitoringCamera cam ? FindCameraID(conn, cam) : -1);
					// Missing links are written as DBNull, so the loaders' empty-string check
					// turns them back into -1 and skips the lookup.
					if (ParentAsset != null)
					{
						command.Parameters.AddWithValue("@AssetID", ParentAsset.TableId);
					}
					else
					{
						command.Parameters.AddWithValue("@AssetID", DBNull.Value);
					}

					command.Parameters.AddWithValue("@ReferenceSensorID", ReferenceSensorID);
					// The D format gives 32 hex digits in hyphenated groups, the same form
					// CreateTrigger writes.
					command.Parameters.AddWithValue("@ReferenceTriggerID", string.Format("{0:D}", ReferenceTriggerID));
					command.Parameters.AddWithValue("@TriggerOperator", Operator);
					command.Parameters.AddWithValue("@TriggerLevel", TriggerLevel);
					command.Parameters.AddWithValue("@Trigger", TriggerData);
					command.Parameters.AddWithValue("@Order", OrderOnParent);
					command.Parameters.AddWithValue("@Id", TriggerID);

					if (SpotRouteMeasLoc != null)
					{
						command.Parameters.AddWithValue("@MeasLocID", SpotRouteMeasLoc.TableId);
					}
					else
					{
						command.Parameters.AddWithValue("@MeasLocID", DBNull.Value);
					}
					command.Parameters.AddWithValue("@RouteMode", SpotRouteMode);

					// Unlike the other writers in this class, Update lets database and other
					// errors reach the caller.
					try { command.ExecuteNonQuery(); }
					catch (SQLiteException se) { throw; }
					catch (Exception e) { throw; }
				}
			}
		}

		/// <summary>
		/// Links the trigger to an asset and sets SpotRouteMode to false in the row. A null asset
		/// returns at once and changes nothing.
		/// </summary>
		public override void AssociateWithAsset(Asset asset)
		{
			if (asset == null)
			{
				return;
			}

			// The in-memory link is set before the database is touched, so it stays set even if
			// the UPDATEs below fail.
			_parentAsset = asset;

			using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
			{
				conn.Open();
				using (SQLiteCommand command = new SQLiteCommand(conn))
				using (SQLiteCommand command1 = new SQLiteCommand(conn))
				{
					command.CommandText = "UPDATE Triggers SET ParentAssetID = @AssetID WHERE TriggerID = @Id";
					command.Prepare();
					command.Parameters.AddWithValue("@AssetID", _parentAsset.TableId);
					command.Parameters.AddWithValue("@Id", TriggerID);

					// Second statement clears SpotRouteMode. It runs separately from the first and
					// without a transaction, so a failure after the first leaves the asset link
					// written but the mode unchanged.
					command1.CommandText = "UPDATE Triggers SET SpotRouteMode = @RouteMode WHERE TriggerID = @Id";
					command1.Prepare();
					command1.Parameters.AddWithValue("@RouteMode", false);
					command1.Parameters.AddWithValue("@Id", TriggerID);

					// Any exception from either statement is caught and not rethrown, so the
					// method returns normally once the connection has opened.
					try
					{
						command.ExecuteNonQuery();
						command1.ExecuteNonQuery();
					}
					catch (SQLiteException se) { }
					catch (Exception e) { }
				}
			}
		}

		/// <summary>
		/// Counterpart of AssociateWithAsset for the spot-route link. It stores the measurement
		/// location id and sets SpotRouteMode to true in the row; a null argument changes nothing.
		/// </summary>
		public void AssociateWithMeasLoc(MeasurementLocation measLoc)
		{
			if (measLoc == null)
			{
				return;
			}
			 
			// As with the asset, the property changes first and stays changed if the database
			// writes fail.
			SpotRouteMeasLoc = measLoc;

			using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
			{
				conn.Open();
				using (SQLiteCommand command = new SQLiteCommand(conn))
				using (SQLiteCommand command1 = new SQLiteCommand(conn))
				{
					command.CommandText = "UPDATE Triggers SET SpotRouteMeasLocID = @MeasLocID WHERE TriggerID = @Id";
					command.Prepare();
					command.Parameters.AddWithValue("@MeasLocID", SpotRouteMeasLoc.TableId);
					command.Parameters.AddWithValue("@Id", TriggerID);

					command1.CommandText = "UPDATE Triggers SET SpotRouteMode = @RouteMode WHERE TriggerID = @Id";
					command1.Prepare();
					command1.Parameters.AddWithValue("@RouteMode", true);
					command1.Parameters.AddWithValue("@Id", TriggerID);

					try
					{
						// The two statements run one after the other with no transaction, and
						// exceptions from either are caught and dropped.
						command.ExecuteNonQuery();
						command1.ExecuteNonQuery();
					}
					catch (SQLiteException se) { }
					catch (Exception e) { }
				}
			}
		}

		/// <summary>
		/// Clears whichever link the in-memory SpotRouteMode selects: false sets ParentAssetID to
		/// NULL, true sets SpotRouteMeasLocID to NULL. The other link and the mode column are left
		/// alone.
		/// </summary>
		public override void RemoveAssociation()
		{

			using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
			{
				conn.Open();
				using (SQLiteCommand command = new SQLiteCommand(conn))
				{

					if (SpotRouteMode == false)
					{
						command.CommandText = "UPDATE Triggers SET ParentAssetID = @AssetID WHERE TriggerID = @Id";
						command.Prepare();
						command.Parameters.AddWithValue("@AssetID", DBNull.Value);
						command.Parameters.AddWithValue("@Id", TriggerID);
					}
					else
					{
						command.CommandText = "UPDATE Triggers SET SpotRouteMeasLocID = @MeasLocID WHERE TriggerID = @Id";
						command.Prepare();
						command.Parameters.AddWithValue("@MeasLocID", DBNull.Value);
						command.Parameters.AddWithValue("@Id", TriggerID);
					}
					try
					{
						// The matching in-memory link is cleared only after the UPDATE succeeds,
						// so a failed write leaves both object and row unchanged.
						command.ExecuteNonQuery();
						if (SpotRouteMode == false)
						{
							_parentAsset = null;
						}
						else
						{
							SpotRouteMeasLoc = null;
						}
					}
					catch (SQLiteException se) { }
					catch (Exception e) { }
				}
			}
		}

		#endregion

		/// <summary>
		/// Loads one trigger by its Guid from the company's database, with the device, camera,
		/// parent asset and measurement location it points to. Returns null when no row matches or
		/// a SQLiteException occurs.
		/// </summary>
		public static Trigger FindTrigger(Guid id, IItem company)
		{
			Trigger trigger = null;

			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(company.DatabaseID), true))
				{
					conn.Open();

					using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM Triggers WHERE Guid = @Guid", conn))
					{
						// The Guid column holds text, so the id is formatted in D form to match
						// what CreateTrigger stored.
						command.Parameters.AddWithValue("@Guid", string.Format("{0:D}", id));

						using (SQLiteDataReader reader = command.ExecuteReader())
						{
							// Only the first matching row is used. Without ORDER BY, SQLite
							// decides which row comes first if several share a Guid.
							reader.Read();

							if (reader.HasRows)
							{
								String name = reader["Name"].ToString();
								String description = reader["Description"].ToString();
								// Enum.ToObject accepts any integer, so a stored value with no
								// matching enum member still loads as that raw number.
								enItemType itemType = ((enItemType)Enum.ToObject(typeof(enItemType), int.Parse($"{reader["ItemType"]}")));
								enTriggerTypeDetail detail = ((enTriggerTypeDetail)Enum.ToObject(typeof(enTriggerTypeDetail), int.Parse($"{reader["TriggerTypeDetail"]}")));
								bool enabled = int.Parse(reader["Enabled"].ToString()) == 1;
								bool complex = int.Parse(reader["Complex"].ToString()) == 1;
								int triggerId = int.Parse(reader["TriggerID"].ToString());
								Guid guid = new Guid(reader["Guid"].ToString());
								// ParentDeviceID and CameraID are parsed directly, so a NULL in
								// either gives an empty string and int.Parse throws
								// FormatException. That exception escapes, because only
								// SQLiteException is caught.
								int parentDeviceId = int.Parse(reader["ParentDeviceID"].ToString());
								int cameraId = int.Parse(reader["CameraID"].ToString());
								int refSensorId = int.Parse(reader["ReferenceSensorID"].ToString());
								// new Guid throws FormatException for text it cannot parse, and
								// this too escapes the method.
								Guid refTriggerId = new Guid(reader["ReferenceTriggerID"].ToString());
								enSimpleTriggerMathOperator mathOperator = (enSimpleTriggerMathOperator)int.Parse(reader["TriggerOperator"].ToString());
								double triggerLevel = double.Parse(reader["TriggerLevel"].ToString());
								byte[] triggerData = (byte[])reader["Trigger"];
								int order = int.Parse(reader["OrderOnParent"].ToString());
								bool spotMode = (bool)reader["SpotRouteMode"];
								Asset parentAsset = null;
								var strParentAsset = $"{reader["ParentAssetID"]}";
								int parentAssetID = !String.IsNullOrEmpty(strParentAsset) ? int.Parse(strParentAsset) : -1;
								if (parentAssetID >= 0)
								{
									parentAsset = Asset.FindFromTableId(parentAssetID, company.DatabaseID);	
								}

								MeasurementLocation measLoc = null;
								var strMeasLoc = $"{reader["SpotRouteMeasLocID"]}";
								int measLocID = !String.IsNullOrEmpty(strMeasLoc) ? int.Parse(strMeasLoc) : -1;
								if (measLocID >= 0)
								{
									measLoc = MeasurementLocation.FindFromTableId(measLocID, company.DatabaseID);
								}

								// The parent device is resolved by its table id in the same
								// database.
								MonitoringDevice parent = MonitoringDevice.FindFromTableId(parentDeviceId, company.DatabaseID);

								MonitoringCamera camera = null;
								// The camera row is read on the same connection while the outer
								// reader is still open. The camera object is then fetched through
								// MonitoringCamera.FindFromId using the Guid read from that row.
								using (SQLiteCommand command2 = new SQLiteCommand("SELECT * FROM MonitoringCameras WHERE CameraID = @Camera", conn))
								{
									command2.Parameters.AddWithValue("@Camera", cameraId);

									using (SQLiteDataReader reader2 = command2.ExecuteReader())
									{
										reader2.Read();

										if (reader2.HasRows)
										{
											string name2, description2;
											int cameraID, colorSpace;
											Guid id2;
											int parentID;
											string ipAddress, cameraSerial;
											enFrameOrientation frameOrientation;
											double horizFieldOfView;
											enDistanceUnits fovUnits;
											double vertAspectRatio;
											AcquisitionType acquisitionType;
											int order2;
											MonitoringCamera.ReadCameraProperties(reader2, company.DatabaseID, out name2, out description2, out cameraID, out id2, out parentID, out ipAddress, out cameraSerial, out frameOrientation, out horizFieldOfView, out fovUnits, out vertAspectRatio, out acquisitionType, out order2, out colorSpace);
											camera = MonitoringCamera.FindFromId(id2, company.DatabaseID);
										}
									}
								}

								// The constructor has no TriggerID parameter, so the row key is
								// assigned afterwards.
								trigger = new Trigger(name, description, itemType, detail, enabled, complex, guid, parent, parentAsset, camera, refSensorId, refTriggerId, mathOperator, triggerLevel, triggerData, order, measLoc, spotMode);
								trigger.TriggerID = triggerId;
							}
						}
					}
				}
			}
			catch (SQLiteException e) { }
			return trigger;
		}

		/// <summary>
		/// Returns the complex triggers of one monitoring device, built without spot-route data.
		/// Passing a camera throws ArgumentException before any database work.
		/// </summary>
		public static List<Trigger> GetComplexTriggers(IItem parent)
		{
			if (parent is MonitoringCamera)
			{
				throw new ArgumentException("parent should be MonitoringDevice");
			}

			var list = new List<Trigger>();

			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
				{
					conn.Open();

					using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM Triggers WHERE ParentDeviceID = @Parent", conn))
					{
						// For a parent that is not a MonitoringDevice the parameter is null. In
						// SQL, ParentDeviceID = NULL matches no row, so the list comes back empty.
						command.Parameters.AddWithValue("@Parent", (parent as MonitoringDevice)?.TableId);

						using (SQLiteDataReader reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								bool complex = int.Parse(reader["Complex"].ToString()) == 1;

								// Complex is filtered in code rather than in the WHERE clause, so
								// every row of the device is read and the simple ones are skipped.
								if (complex)
								{
									// The camera comes from the device's own camera list, matched
									// on TableId against this row's CameraID. The lambda rereads
									// the column for each candidate camera.
									var camera = (parent as MonitoringDevice)?.GetCameras().Find((MonitoringCamera x) => { return x.TableId == int.Parse(reader["CameraID"].ToString()); });
									string name = reader["Name"].ToString();
									string description = reader["Description"].ToString();
									enItemType itemType = ((enItemType)Enum.ToObject(typeof(enItemType), int.Parse($"{reader["ItemType"]}")));
									enTriggerTypeDetail detail = ((enTriggerTypeDetail)Enum.ToObject(typeof(enTriggerTypeDetail), int.Parse($"{reader["TriggerTypeDetail"]}")));
									bool enabled = int.Parse(reader["Enabled"].ToString()) == 1;
									int triggerId = int.Parse(reader["TriggerID"].ToString());
									Guid guid = new Guid(reader["Guid"].ToString());
									int refSensorId = int.Parse(reader["ReferenceSensorID"].ToString());
									Guid refTriggerId = new Guid(reader["ReferenceTriggerID"].ToString());
									enSimpleTriggerMathOperator mathOperator = (enSimpleTriggerMathOperator)int.Parse(reader["TriggerOperator"].ToString());
									double triggerLevel = double.Parse(reader["TriggerLevel"].ToString());
									byte[] triggerData = (byte[])reader["Trigger"];
									int order = int.Parse(reader["OrderOnParent"].ToString());
									Asset parentAsset = null;
									var strParentAsset = $"{reader["ParentAssetID"]}";
									int parentAssetID = !String.IsNullOrEmpty(strParentAsset) ? int.Parse(strParentAsset) : -1;
									if (parentAssetID >= 0)
									{
										parentAsset = Asset.FindFromTableId(parentAssetID, parent.DatabaseID);
									}

									var trigger = new Trigger(name, description, itemType, detail, enabled, complex, guid, parent as MonitoringDevice, parentAsset, camera, refSensorId, refTriggerId, mathOperator, triggerLevel, triggerData, order);
									trigger.TriggerID = triggerId;
									list.Add(trigger);
								}
							}
						}
					}
				}
			}
			catch (SQLiteException se) { }
			catch (Exception e) { }
			// Any exception, including a parse failure on one row, ends the loop, and the triggers
			// collected up to that point are returned.
			return list;
		}

		/// <summary>
		/// Loads the simple Trigger_ROI triggers of one device. The type value is formatted into
		/// the SQL text as an integer, while the device id is passed as a parameter.
		/// </summary>
		public static List<Trigger> GetROITriggers(IItem parent)
		{
			if (parent is MonitoringCamera)
			{
				throw new ArgumentException("parent should be MonitoringDevice");
			}

			var list = new List<Trigger>();

			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
				{
					conn.Open();

					using (SQLiteCommand command = new SQLiteCommand(string.Format("SELECT * FROM Triggers WHERE ParentDeviceID = @Parent AND ItemType = {0}", (int)enItemType.Trigger_ROI), conn))
					{
						command.Parameters.AddWithValue("@Parent", (parent as MonitoringDevice)?.TableId);

						using (SQLiteDataReader reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								bool complex = int.Parse(reader["Complex"].ToString()) == 1;

								// Rows flagged complex are dropped even when their item type
								// matches.
								if (!complex)
								{
									var camera = (parent as MonitoringDevice)?.GetCameras().Find((MonitoringCamera x) => { return x.TableId == int.Parse(reader["CameraID"].ToString()); });
									string name = reader["Name"].ToString();
									string description = reader["Description"].ToString();
									enItemType itemType = ((enItemType)Enum.ToObject(typeof(enItemType), int.Parse($"{reader["ItemType"]}")));
									enTriggerTypeDetail detail = ((enTriggerTypeDetail)Enum.ToObject(typeof(enTriggerTypeDetail), int.Parse($"{reader["TriggerTypeDetail"]}")));
									bool enabled = int.Parse(reader["Enabled"].ToString()) == 1;
									int triggerId = int.Parse(reader["TriggerID"].ToString());
									Guid guid = new Guid(reader["Guid"].ToString());
									int refSensorId = int.Parse(reader["ReferenceSensorID"].ToString());
									Guid refTriggerId = new Guid(reader["ReferenceTriggerID"].ToString());
									enSimpleTriggerMathOperator mathOperator = (enSimpleTriggerMathOperator)int.Parse(reader["TriggerOperator"].ToString());
									double triggerLevel = double.Parse(reader["TriggerLevel"].ToString());
									byte[] triggerData = (byte[])reader["Trigger"];
									int order = int.Parse(reader["OrderOnParent"].ToString());
									Asset parentAsset = null;
									var strParentAsset = $"{reader["ParentAssetID"]}";
									int parentAssetID = !String.IsNullOrEmpty(strParentAsset) ? int.Parse(strParentAsset) : -1;
									if (parentAssetID >= 0)
									{
										parentAsset = Asset.FindFromTableId(parentAssetID, parent.DatabaseID);
									}

									var trigger = new Trigger(name, description, itemType, detail, enabled, complex, guid, parent as MonitoringDevice, parentAsset, camera, refSensorId, refTriggerId, mathOperator, triggerLevel, triggerData, order);
									trigger.TriggerID = triggerId;
									list.Add(trigger);
								}
							}
						}
					}
				}
			}
			catch (SQLiteException se) { }
			catch (Exception e) { }
			// As in the other per-device loaders, an exception part way through returns the
			// partial list.
			return list;
		}

		/// <summary>
		/// Loads the production-count triggers of one device. Unlike the sibling loaders it keeps
		/// complex rows too, and it builds every trigger with complex set to false.
		/// </summary>
		public static List<Trigger> GetProductionCountTriggers(IItem parent)
		{
			if (parent is MonitoringCamera)
			{
				throw new ArgumentException("parent should be MonitoringDevice");
			}

			var list = new List<Trigger>();

			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
				{
					conn.Open();

					using (SQLiteCommand command = new SQLiteCommand(string.Format("SELECT * FROM Triggers WHERE ParentDeviceID=@Parent AND ItemType={0}", (int)enItemType.Trigger_ProductionCount), conn))
					{
						command.Parameters.AddWithValue("@Parent", (parent as MonitoringDevice)?.TableId);

						using (SQLiteDataReader reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								var camera = (parent as MonitoringDevice)?.GetCameras().Find((MonitoringCamera x) => { return x.TableId == int.Parse(reader["CameraID"].ToString()); });
								string name = reader["Name"].ToString();
								string description = reader["Description"].ToString();
								enItemType itemType = ((enItemType)Enum.ToObject(typeof(enItemType), int.Parse($"{reader["ItemType"]}")));
								enTriggerTypeDetail detail = ((enTriggerTypeDetail)Enum.ToObject(typeof(enTriggerTypeDetail), int.Parse($"{reader["TriggerTypeDetail"]}")));
								bool enabled = int.Parse(reader["Enabled"].ToString()) == 1;
								int triggerId = int.Parse(reader["TriggerID"].ToString());
								Guid guid = new Guid(reader["Guid"].ToString());
								int refSensorId = int.Parse(reader["ReferenceSensorID"].ToString());
								Guid refTriggerId = new Guid(reader["ReferenceTriggerID"].ToString());
								enSimpleTriggerMathOperator mathOperator = (enSimpleTriggerMathOperator)int.Parse(reader["TriggerOperator"].ToString());
								double triggerLevel = double.Parse(reader["TriggerLevel"].ToString());
								byte[] triggerData = (byte[])reader["Trigger"];
								int order = int.Parse(reader["OrderOnParent"].ToString());
								Asset parentAsset = null;
								var strParentAsset = $"{reader["ParentAssetID"]}";
								int parentAssetID = !String.IsNullOrEmpty(strParentAsset) ? int.Parse(strParentAsset) : -1;
								if (parentAssetID >= 0)
								{
									parentAsset = Asset.FindFromTableId(parentAssetID, parent.DatabaseID);
								}

								// The literal false replaces the row's Complex value, so Update on
								// one of these objects writes Complex as false.
								var trigger = new Trigger(name, description, itemType, detail, enabled, false, guid, parent as MonitoringDevice, parentAsset, camera, refSensorId, refTriggerId, mathOperator, triggerLevel, triggerData, order);
								trigger.TriggerID = triggerId;
								list.Add(trigger);
							}
						}
					}
				}
			}
			catch (SQLiteException se) { }
			catch (Exception e) { }
			return list;
		}

		/// <summary>
		/// Loads the simple Trigger_Spot triggers of one device. Among the per-device loaders it is
		/// the only one that also reads SpotRouteMode and the spot-route measurement location.
		/// </summary>
		public static List<Trigger> GetSpotTriggers(IItem parent)
		{
			if (parent is MonitoringCamera)
			{
				throw new ArgumentException("parent should be MonitoringDevice");
			}

			var list = new List<Trigger>();

			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
				{
					conn.Open();

					using (SQLiteCommand command = new SQLiteCommand(string.Format("SELECT * FROM Triggers WHERE ParentDeviceID = @Parent AND ItemType = {0}", (int)enItemType.Trigger_Spot), conn))
					{
						command.Parameters.AddWithValue("@Parent", (parent as MonitoringDevice)?.TableId);

						using (SQLiteDataReader reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								bool complex = int.Parse(reader["Complex"].ToString()) == 1;

								if (!complex)
								{
									var camera = (parent as MonitoringDevice)?.GetCameras().Find((MonitoringCamera x) => { return x.TableId == int.Parse(reader["CameraID"].ToString()); });
									string name = reader["Name"].ToString();
									string description = reader["Description"].ToString();
									enItemType itemType = ((enItemType)Enum.ToObject(typeof(enItemType), int.Parse($"{reader["ItemType"]}")));
									enTriggerTypeDetail detail = ((enTriggerTypeDetail)Enum.ToObject(typeof(enTriggerTypeDetail), int.Parse($"{reader["TriggerTypeDetail"]}")));
									bool enabled = int.Parse(reader["Enabled"].ToString()) == 1;
									int triggerId = int.Parse(reader["TriggerID"].ToString());
									Guid guid = new Guid(reader["Guid"].ToString());
									int refSensorId = int.Parse(reader["ReferenceSensorID"].ToString());
									Guid refTriggerId = new Guid(reader["ReferenceTriggerID"].ToString());
									enSimpleTriggerMathOperator mathOperator = (enSimpleTriggerMathOperator)int.Parse(reader["TriggerOperator"].ToString());
									double triggerLevel = double.Parse(reader["TriggerLevel"].ToString());
									byte[] triggerData = (byte[])reader["Trigger"];
									int order = int.Parse(reader["OrderOnParent"].ToString());
									// Same bool cast as in Refresh: a NULL SpotRouteMode throws,
									// and here the general catch ends the whole load.
									bool spotMode = (bool) reader["SpotRouteMode"];
									Asset parentAsset = null;
									var strParentAsset = $"{reader["ParentAssetID"]}";
									int parentAssetID = !String.IsNullOrEmpty(strParentAsset) ? int.Parse(strParentAsset) : -1;
									if (parentAssetID >= 0)
									{
										parentAsset = Asset.FindFromTableId(parentAssetID, parent.DatabaseID);
									}

									// A NULL column leaves measLoc null; a stored id is resolved
									// through MeasurementLocation.FindFromTableId in the device's
									// database.
									MeasurementLocation measLoc = null;
									var strMeasLoc = $"{reader["SpotRouteMeasLocID"]}";
									int measLocID = !String.IsNullOrEmpty(strMeasLoc) ? int.Parse(strMeasLoc) : -1;
									if (measLocID >= 0)
									{
										measLoc = MeasurementLocation.FindFromTableId(measLocID, parent.DatabaseID);
									}

									var trigger = new Trigger(name, description, itemType, detail, enabled, complex, guid, parent as MonitoringDevice, parentAsset, camera, refSensorId, refTriggerId, mathOperator, triggerLevel, triggerData, order, measLoc, spotMode);
									trigger.TriggerID = triggerId;
									list.Add(trigger);
								}
							}
						}
					}
				}
			}
			catch (SQLiteException se) { }
			catch (Exception e) { }
			return list;
		}

		/// <summary>
		/// Loads the simple Trigger_Edge triggers of one device, mapping each row the same way as
		/// the other per-device loaders.
		/// </summary>
		public static List<Trigger> GetEdgeTriggers(IItem parent)
		{
			if (parent is MonitoringCamera)
			{
				throw new ArgumentException("parent should be MonitoringDevice");
			}

			var list = new List<Trigger>();

			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
				{
					conn.Open();

					// This is the only per-device query with ORDER BY OrderOnParent, so edge
					// triggers come back in their stored order. The other loaders take whatever
					// row order SQLite returns.
					using (SQLiteCommand command = new SQLiteCommand(string.Format("SELECT * FROM Triggers WHERE ParentDeviceID = @Parent AND ItemType = {0} ORDER BY OrderOnParent", (int)enItemType.Trigger_Edge), conn))
					{
						command.Parameters.AddWithValue("@Parent", (parent as MonitoringDevice)?.TableId);

						using (SQLiteDataReader reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								bool complex = int.Parse(reader["Complex"].ToString()) == 1;

								if (!complex)
								{
									var camera = (parent as MonitoringDevice)?.GetCameras().Find((MonitoringCamera x) => { return x.TableId == int.Parse(reader["CameraID"].ToString()); });
									string name = reader["Name"].ToString();
									string description = reader["Description"].ToString();
									enItemType itemType = ((enItemType)Enum.ToObject(typeof(enItemType), int.Parse($"{reader["ItemType"]}")));
									enTriggerTypeDetail detail = ((enTriggerTypeDetail)Enum.ToObject(typeof(enTriggerTypeDetail), int.Parse($"{reader["TriggerTypeDetail"]}")));
									bool enabled = int.Parse(reader["Enabled"].ToString()) == 1;
									int triggerId = int.Parse(reader["TriggerID"].ToString());
									Guid guid = new Guid(reader["Guid"].ToString());
									int refSensorId = int.Parse(reader["ReferenceSensorID"].ToString());
									Guid refTriggerId = new Guid(reader["ReferenceTriggerID"].ToString());
									enSimpleTriggerMathOperator mathOperator = (enSimpleTriggerMathOperator)int.Parse(reader["TriggerOperator"].ToString());
									double triggerLevel = double.Parse(reader["TriggerLevel"].ToString());
									byte[] triggerData = (byte[])reader["Trigger"];
									int order = int.Parse(reader["OrderOnParent"].ToString());

									Asset parentAsset = null;
									var strParentAsset = $"{reader["ParentAssetID"]}";
									int parentAssetID = !String.IsNullOrEmpty(strParentAsset) ? int.Parse(strParentAsset) : -1;
									if (parentAssetID >= 0)
									{
										parentAsset = Asset.FindFromTableId(parentAssetID, parent.DatabaseID);
									}

									var trigger = new Trigger(name, description, itemType, detail, enabled, complex, guid, parent as MonitoringDevice, parentAsset, camera, refSensorId, refTriggerId, mathOperator, triggerLevel, triggerData, order);
									trigger.TriggerID = triggerId;
									list.Add(trigger);
								}
							}
						}
					}
				}
			}
			catch (SQLiteException se) { }
			catch (Exception e) { }
			return list;
		}

		/// <summary>
		/// Loads the simple Trigger_External triggers of one device, mapping rows the same way as
		/// GetROITriggers.
		/// </summary>
		public static List<Trigger> GetExternalSensorTriggers(IItem parent)
		{
			if (parent is MonitoringCamera)
			{
				throw new ArgumentException("parent should be MonitoringDevice");
			}

			var list = new List<Trigger>();

			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
				{
					conn.Open();

					using (SQLiteCommand command = new SQLiteCommand(string.Format("SELECT * FROM Triggers WHERE ParentDeviceID = @Parent AND ItemType = {0}", (int)enItemType.Trigger_External), conn))
					{
						command.Parameters.AddWithValue("@Parent", (parent as MonitoringDevice)?.TableId);

						using (SQLiteDataReader reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								bool complex = int.Parse(reader["Complex"].ToString()) == 1;

								if (!complex)
								{
									var camera = (parent as MonitoringDevice)?.GetCameras().Find((MonitoringCamera x) => { return x.TableId == int.Parse(reader["CameraID"].ToString()); });
									string name = reader["Name"].ToString();
									string description = reader["Description"].ToString();
									enItemType itemType = ((enItemType)Enum.ToObject(typeof(enItemType), int.Parse($"{reader["ItemType"]}")));
									enTriggerTypeDetail detail = ((enTriggerTypeDetail)Enum.ToObject(typeof(enTriggerTypeDetail), int.Parse($"{reader["TriggerTypeDetail"]}")));
									bool enabled = int.Parse(reader["Enabled"].ToString()) == 1;
									int triggerId = int.Parse(reader["TriggerID"].ToString());
									Guid guid = new Guid(reader["Guid"].ToString());
									int refSensorId = int.Parse(reader["ReferenceSensorID"].ToString());
									Guid refTriggerId = new Guid(reader["ReferenceTriggerID"].ToString());
									enSimpleTriggerMathOperator mathOperator = (enSimpleTriggerMathOperator)int.Parse(reader["TriggerOperator"].ToString());
									double triggerLevel = double.Parse(reader["TriggerLevel"].ToString());
									byte[] triggerData = (byte[])reader["Trigger"];
									int order = int.Parse(reader["OrderOnParent"].ToString());
									Asset parentAsset = null;
									var strParentAsset = $"{reader["ParentAssetID"]}";
									int parentAssetID = !String.IsNullOrEmpty(strParentAsset) ? int.Parse(strParentAsset) : -1;
									if (parentAssetID >= 0)
									{
										parentAsset = Asset.FindFromTableId(parentAssetID, parent.DatabaseID);
									}

									var trigger = new Trigger(name, description, itemType, detail, enabled, complex, guid, parent as MonitoringDevice, parentAsset, camera, refSensorId, refTriggerId, mathOperator, triggerLevel, triggerData, order);
									trigger.TriggerID = triggerId;
									list.Add(trigger);
								}
							}
						}
					}
				}
			}
			catch (SQLiteException se) { }
			catch (Exception e) { }
			return list;
		}

		/// <summary>
		/// Loads the simple Trigger_Time triggers of one device, with the same row mapping and
		/// error handling as the other per-device loaders.
		/// </summary>
		public static List<Trigger> GetTimerTriggers(IItem parent)
		{
			if (parent is MonitoringCamera)
			{
				throw new ArgumentException("parent should be MonitoringDevice");
			}

			var list = new List<Trigger>();

			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
				{
					conn.Open();

					using (SQLiteCommand command = new SQLiteCommand(string.Format("SELECT * FROM Triggers WHERE ParentDeviceID = @Parent AND ItemType = {0}", (int)enItemType.Trigger_Time), conn))
					{
						command.Parameters.AddWithValue("@Parent", (parent as MonitoringDevice)?.TableId);

						using (SQLiteDataReader reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								bool complex = int.Parse(reader["Complex"].ToString()) == 1;

								if (!complex)
								{
									var camera = (parent as MonitoringDevice)?.GetCameras().Find((MonitoringCamera x) => { return x.TableId == int.Parse(reader["CameraID"].ToString()); });
									string name = reader["Name"].ToString();
									string description = reader["Description"].ToString();
									enItemType itemType = ((enItemType)Enum.ToObject(typeof(enItemType), int.Parse($"{reader["ItemType"]}")));
									bool enabled = int.Parse(reader["Enabled"].ToString()) == 1;
									enTriggerTypeDetail detail = (enTriggerTypeDetail) Enum.ToObject(typeof(enTriggerTypeDetail), int.Parse($"{reader["TriggerTypeDetail"]}"));
									int triggerId = int.Parse(reader["TriggerID"].ToString());
									Guid guid = new Guid(reader["Guid"].ToString());
									int refSensorId = int.Parse(reader["ReferenceSensorID"].ToString());
									Guid refTriggerId = new Guid(reader["ReferenceTriggerID"].ToString());
									enSimpleTriggerMathOperator mathOperator = (enSimpleTriggerMathOperator)int.Parse(reader["TriggerOperator"].ToString());
									double triggerLevel = double.Parse(reader["TriggerLevel"].ToString());
									byte[] triggerData = (byte[])reader["Trigger"];
									int order = int.Parse(reader["OrderOnParent"].ToString());
									Asset parentAsset = null;
									var strParentAsset = $"{reader["ParentAssetID"]}";
									int parentAssetID = !String.IsNullOrEmpty(strParentAsset) ? int.Parse(strParentAsset) : -1;
									if (parentAssetID >= 0)
									{
										parentAsset = Asset.FindFromTableId(parentAssetID, parent.DatabaseID);
									}

									var trigger = new Trigger(name, description, itemType, detail, enabled, complex, guid, parent as MonitoringDevice, parentAsset, camera, refSensorId, refTriggerId, mathOperator, triggerLevel, triggerData, order);
									trigger.TriggerID = triggerId;
									list.Add(trigger);
								}
							}
						}
					}
				}
			}
			catch (SQLiteException se) { }
			catch (Exception e) { }
			return list;
		}

		/// <summary>
		/// For an external trigger, finds the sensor among all sensors of the parent device whose
		/// SensorID equals ReferenceSensorID. Any other trigger type gets null.
		/// </summary>
		public ExternalSensor GetExternalSensor()
		{
			if (Type == enItemType.Trigger_External)
			{
				// Parent must be a MonitoringDevice; a null or different parent throws
				// NullReferenceException explicitly.
				if (!(Parent is MonitoringDevice))
				{
					throw new NullReferenceException("MonitoringDevice cannot be NULL");
				}

				// SingleOrDefault throws InvalidOperationException if two sensors share the id. It
				// gives null when none does, and the next check turns that into
				// NullReferenceException.
				var sensor = (Parent as MonitoringDevice).GetAllSensors().SingleOrDefault(x => x.SensorID == ReferenceSensorID);
				if (sensor == null)
				{
					throw new NullReferenceException("ExternalSensor cannot be NULL");
				}

				return sensor;
			}

			return null;
		}

		/// <summary>
		/// For an ROI trigger, looks the sensor up among the virtual sensors of the trigger's
		/// camera, so the camera rather than the parent device is required.
		/// </summary>
		public VirtualSensor GetVirtualSensor()
		{
			if (Type == enItemType.Trigger_ROI)
			{
				if (!(Camera is MonitoringCamera))
				{
					throw new NullReferenceException("MonitoringDevice cannot be NULL");
				}

				var device = (Camera as MonitoringCamera).ParentMonitoringDevice;
				// Same SingleOrDefault rule: no match throws NullReferenceException below, and
				// more than one match throws InvalidOperationException.
				var sensor = VirtualSensor.GetVirtualSensors(Camera).SingleOrDefault(x => x.SensorID == ReferenceSensorID);
				if (sensor == null)
				{
					throw new NullReferenceException("VirtualSensor cannot be NULL");
				}

				return sensor;
			}

			return null;
		}

		/// <summary>
		/// For a spot trigger, searches the camera's spot sensors for ReferenceSensorID. The null
		/// and duplicate rules are the same as in GetVirtualSensor.
		/// </summary>
		public SpotSensor GetSpotSensor()
		{
			if (Type == enItemType.Trigger_Spot)
			{
				if (!(Camera is MonitoringCamera))
				{
					throw new NullReferenceException("MonitoringDevice cannot be NULL");
				}

				var sensor = (Camera as MonitoringCamera).GetSpotSensors().SingleOrDefault(x => x.SensorID == ReferenceSensorID);
				if (sensor == null)
				{
					throw new NullReferenceException("SpotSensor cannot be NULL");
				}

				return sensor;
			}
			return null;
		}

		/// <summary>
		/// For a timer trigger, searches the timer sensors of the camera with the same null and
		/// duplicate rules.
		/// </summary>
		public TimerSensor GetTimerSensor()
		{
			if (Type == enItemType.Trigger_Time)
			{
				var camera = Camera as MonitoringCamera;
				if (camera == null)
				{
					throw new NullReferenceException("MonitoringDevice cannot be NULL");
				}

				var sensor = TimerSensor.GetTimerSensors(camera).SingleOrDefault(x => x.SensorID == ReferenceSensorID);
				if (sensor == null)
				{
					throw new NullReferenceException("TimerSensor cannot be NULL");
				}

				return sensor;
			}

			return null;
		}

		/// <summary>
		/// Edge counterpart, written with an early return for other types.
		/// </summary>
		public EdgeSensor GetEdgeSensor()
		{
			if (Type != enItemType.Trigger_Edge)
			{
				return null;
			}

			var camera = Camera as MonitoringCamera;
			if (camera == null)
			{
				throw new NullReferenceException("MonitoringDevice cannot be NULL");
			}

			// The null-coalescing throw turns a missing sensor into NullReferenceException in one
			// expression, while duplicates still throw InvalidOperationException from
			// SingleOrDefault.
			return EdgeSensor.GetEdgeSensors(camera).SingleOrDefault(x => x.SensorID == ReferenceSensorID) ??
				   throw new NullReferenceException("TimerSensor cannot be NULL");
		}

		/// <summary>
		/// Collects the names of every trigger under the device and lets
		/// HierarchyBase.FindUniqueNameUnderParent derive a name from the requested one. Returns
		/// null if anything throws, a null parent included.
		/// </summary>
		public static string GetUniqueName(IItem parent, IItem camera, string name)
		{
			string uniqueName = null;
			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
				{
					conn.Open();

					// A device not found in MonitoringDevices gives -1, and the query then looks
					// for rows whose ParentDeviceID is -1.
					int parentID = FindParentID(conn, parent);
					int cameraID = FindCameraID(conn, camera);

					// IS compares like = for these integer values, and it would also match a NULL
					// parameter against a NULL column.
					string sql = "SELECT * FROM Triggers WHERE ParentDeviceID IS @Parent";

					List<string> names = new List<string>();

					using (SQLiteCommand command = new SQLiteCommand(sql, conn))
					{
						command.Parameters.AddWithValue("@Parent", parentID);

						using (SQLiteDataReader reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								names.Add($"{reader["Name"]}");
							}
						}
					}

					uniqueName = HierarchyBase.FindUniqueNameUnderParent(name, 0, names);
				}
			}
			catch (Exception e)
			{
			}

			return uniqueName;
		}

		/// <summary>
		/// Inserts a trigger row for a sensor on a camera of a monitoring device and returns the
		/// matching object. Returns null when the parent is not a monitoring device, the camera is
		/// not a monitoring camera, the sensor is null, or the insert raises a SQLiteException.
		/// </summary>
		public static Trigger CreateTrigger(IItem parent, IItem camera, SensorBase sensor, string name, string desc, bool enabled, bool complex, Guid id, Guid triggerId, enSimpleTriggerMathOperator mathOperator, double triggerLevel, byte[] triggerByteArray, bool allowUniqueNames = true, bool spotRouteMode = false)
		{
			MonitoringDevice parentDevice = null;
			MonitoringCamera cameraDevice = null;

			if (parent == null || parent.Type != enItemType.MonitoringDevice)
			{
				return null;
			}
			else
			{
				parentDevice = (parent as MonitoringDevice);
			}

			if (camera == null || camera.Type != enItemType.MonitoringCamera)
			{
				return null;
			}
			else
			{
				cameraDevice = (camera as MonitoringCamera);
			}

			if (sensor == null)
			{
				return null;
			}

			Trigger trigger = null;
			using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
			{
				conn.Open();

				// Both ids are looked up by Guid, and a miss stores -1 in the new row.
				int parentID = FindParentID(conn, parent);
				int cameraID = FindCameraID(conn, camera);

				string sql = "SELECT * FROM Triggers WHERE ParentDeviceID IS @Parent";

				List<string> names = new List<string>();

				using (SQLiteCommand command = new SQLiteCommand(sql, conn))
				{
					command.Parameters.AddWithValue("@Parent", parentID);

					using (SQLiteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							names.Add($"{reader["Name"]}");
						}
					}
				}

				// The unique name is computed from all names under the device but is used only
				// when allowUniqueNames is true; otherwise the requested name is stored as given.
				var uniqueName = HierarchyBase.FindUniqueNameUnderParent(name, 0, names);
				// The new trigger goes after all existing rows of the device: with three triggers
				// already under it, order is 3.
				var order = names.Count;

				// Both mappings throw InvalidOperationException for sensor kinds they do not
				// handle. That exception is not caught here, so it reaches the caller before any
				// row is written.
				var itemType = GetItemType(sensor.Type);
				var detail = GetTriggerTypeDetail(sensor.SensorType);

				using (SQLiteCommand command = new SQLiteCommand(conn))
				{
					// ParentAssetID and SpotRouteMeasLocID are not listed, so a new trigger starts
					// with no asset or measurement location link.
					command.CommandText = "INSERT INTO Triggers(Name, Description, ItemType, TriggerTypeDetail, Enabled, Complex, Guid, ParentDeviceID, CameraID, ReferenceSensorID, ReferenceTriggerID, TriggerOperator, TriggerLevel, Trigger, OrderOnParent, SpotRouteMode) VALUES (@Name, @Desc, @ItemType, @TriggerTypeDetail, @Enabled, @Complex, @Guid, @Parent, @Camera, @ReferenceSensorID, @ReferenceTriggerID, @TriggerOperator, @TriggerLevel, @Trigger, @Order, @RouteMode)";
					command.Prepare();
					command.Parameters.AddWithValue("@Name", allowUniqueNames ? uniqueName : name);
					command.Parameters.AddWithValue("@Desc", desc);
					command.Parameters.AddWithValue("@ItemType", (int)itemType);
					command.Parameters.AddWithValue("@TriggerTypeDetail", (int)detail);
					// Flags are written as 1 or 0, which the loaders read back with == 1.
					command.Parameters.AddWithValue("@Enabled", enabled ? 1 : 0);
					command.Parameters.AddWithValue("@Complex", complex ? 1 : 0);
					command.Parameters.AddWithValue("@Guid", string.Format("{0:D}", id));
					command.Parameters.AddWithValue("@Parent", parentID);
					command.Parameters.AddWithValue("@Camera", cameraID);
					command.Parameters.AddWithValue("@ReferenceSensorID", sensor.SensorID);
					command.Parameters.AddWithValue("@ReferenceTriggerID", string.Format("{0:D}", triggerId));
					command.Parameters.AddWithValue("@TriggerOperator", mathOperator);
					command.Parameters.AddWithValue("@TriggerLevel", triggerLevel);

					command.Parameters.AddWithValue("@Trigger", triggerByteArray);
					command.Parameters.AddWithValue("@Order", order);
					command.Parameters.AddWithValue("@RouteMode", spotRouteMode);
					try
					{
						command.ExecuteNonQuery();

						// The object is built only after the insert succeeds, and LastInsertRowId
						// on the same connection supplies its TriggerID. A SQLiteException leaves
						// trigger null.
						trigger = new Trigger(allowUniqueNames ? uniqueName : name, desc, itemType, detail, enabled, complex, id, parentDevice, null, cameraDevice, sensor.SensorID, triggerId, mathOperator, triggerLevel, triggerByteArray, order, null, spotRouteMode);
						trigger.TriggerID = (int)conn.LastInsertRowId;
					}
					catch (SQLiteException e) { }
				}
			}

			return trigger;
		}

		/// <summary>
		/// Loads every row of the Triggers table in the given database, simple and complex, with
		/// device, camera, asset and spot-route data resolved for each row.
		/// </summary>
		public static List<Trigger> GetAllTriggers(int databaseId)
		{
			var list = new List<Trigger>();

			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(databaseId), true))
				{
					conn.Open();

					using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM Triggers", conn))
					{
						using (SQLiteDataReader reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								// Each row gets its own device and camera lookups by table id. The
								// camera is resolved through FindFromCameraId rather than through
								// a device's camera list.
								MonitoringDevice parent = MonitoringDevice.FindFromTableId(int.Parse(reader["ParentDeviceID"].ToString()), databaseId);
								MonitoringCamera camera = MonitoringCamera.FindFromCameraId(int.Parse(reader["CameraID"].ToString()), databaseId);
								string name = reader["Name"].ToString();
								string description = reader["Description"].ToString();
								enItemType itemType = ((enItemType)Enum.ToObject(typeof(enItemType), int.Parse($"{reader["ItemType"]}")));
								enTriggerTypeDetail detail = ((enTriggerTypeDetail)Enum.ToObject(typeof(enTriggerTypeDetail), int.Parse($"{reader["TriggerTypeDetail"]}")));
								bool enabled = int.Parse(reader["Enabled"].ToString()) == 1;
								bool complex = int.Parse(reader["Complex"].ToString()) == 1;
								int triggerId = int.Parse(reader["TriggerID"].ToString());
								Guid guid = new Guid(reader["Guid"].ToString());
								int refSensorId = int.Parse(reader["ReferenceSensorID"].ToString());
								Guid refTriggerId = new Guid(reader["ReferenceTriggerID"].ToString());
								enSimpleTriggerMathOperator mathOperator = (enSimpleTriggerMathOperator)int.Parse(reader["TriggerOperator"].ToString());
								double triggerLevel = double.Parse(reader["TriggerLevel"].ToString());
								byte[] triggerData = (byte[])reader["Trigger"];
								int order = int.Parse(reader["OrderOnParent"].ToString());
								bool spotMode = (bool) reader["SpotRouteMode"];
								Asset parentAsset = null;
								var strParentAsset = $"{reader["ParentAssetID"]}";
								int parentAssetID = !String.IsNullOrEmpty(strParentAsset) ? int.Parse(strParentAsset) : -1;
								if (parentAssetID >= 0)
								{
									// The asset lookup uses parent.DatabaseID, so it depends on
									// the device lookup having returned an object.
									parentAsset = Asset.FindFromTableId(parentAssetID, parent.DatabaseID);
								}

								MeasurementLocation measLoc = null;
								var strMeasLoc = $"{reader["SpotRouteMeasLocID"]}";
								int measLocID = !String.IsNullOrEmpty(strMeasLoc) ? int.Parse(strMeasLoc) : -1;
								if (measLocID >= 0)
								{
									measLoc = MeasurementLocation.FindFromTableId(measLocID, parent.DatabaseID);
								}

								var trigger = new Trigger(name, description, itemType, detail, enabled, complex, guid, parent, parentAsset, camera, refSensorId, refTriggerId, mathOperator, triggerLevel, triggerData, order, measLoc, spotMode);
								trigger.TriggerID = triggerId;
								list.Add(trigger);
							}
						}
					}
				}
			}
			catch (SQLiteException se)
			{
			}

			// Only SQLiteException is caught, so a parse failure on any row propagates instead of
			// returning a partial list.
			return list;
		}

		/// <summary>
		/// Loads every non-complex trigger in this trigger's database, not only those of its own
		/// device.
		/// </summary>
		public List<Trigger> GetSimpleTriggers()
		{
			var list = new List<Trigger>();

			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
				{
					conn.Open();

					using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM Triggers", conn))
					{
						using (SQLiteDataReader reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								bool complex = int.Parse(reader["Complex"].ToString()) == 1;

								if (!complex)
								{
									MonitoringDevice parent = MonitoringDevice.FindFromTableId(int.Parse(reader["ParentDeviceID"].ToString()), DatabaseID);
									MonitoringCamera camera = MonitoringCamera.FindFromCameraId(int.Parse(reader["CameraID"].ToString()), DatabaseID);
									string name = reader["Name"].ToString();
									string description = reader["Description"].ToString();
									enItemType itemType = ((enItemType)Enum.ToObject(typeof(enItemType), int.Parse($"{reader["ItemType"]}")));
									enTriggerTypeDetail detail = ((enTriggerTypeDetail)Enum.ToObject(typeof(enTriggerTypeDetail), int.Parse($"{reader["TriggerTypeDetail"]}")));
									bool enabled = int.Parse(reader["Enabled"].ToString()) == 1;
									int triggerId = int.Parse(reader["TriggerID"].ToString());
									Guid guid = new Guid(reader["Guid"].ToString());
									int refSensorId = int.Parse(reader["ReferenceSensorID"].ToString());
									Guid refTriggerId = new Guid(reader["ReferenceTriggerID"].ToString());
									enSimpleTriggerMathOperator mathOperator = (enSimpleTriggerMathOperator)int.Parse(reader["TriggerOperator"].ToString());
									double triggerLevel = double.Parse(reader["TriggerLevel"].ToString());
									byte[] triggerData = (byte[])reader["Trigger"];
									int order = int.Parse(reader["OrderOnParent"].ToString());
									Asset parentAsset = null;
									var strParentAsset = $"{reader["ParentAssetID"]}";
									// GetParentAsset gives the same result as the inline check in
									// the other loaders: empty becomes -1, and anything else is
									// parsed.
									int parentAssetID = GetParentAsset(strParentAsset);
									if (parentAssetID >= 0)
									{
										parentAsset = Asset.FindFromTableId(parentAssetID, DatabaseID);
									}

									// No measurement location or SpotRouteMode is passed, so these
									// objects carry the constructor defaults.
									var trigger = new Trigger(name, description, itemType, detail, enabled, complex, guid, parent, parentAsset, camera, refSensorId, refTriggerId, mathOperator, triggerLevel, triggerData, order);
									trigger.TriggerID = triggerId;
									list.Add(trigger);
								}
							}
						}
					}
				}
			}
			catch (SQLiteException se)
			{
			}

			return list;
		}

		/// <summary>
		/// Loads all complex triggers across the whole database, resolved the same way as
		/// GetAllTriggers but without spot-route data.
		/// </summary>
		public static List<Trigger> GetComplexTriggers(int databaseId)
		{
			var list = new List<Trigger>();

			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(databaseId), true))
				{
					conn.Open();

					using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM Triggers", conn))
					{
						using (SQLiteDataReader reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								bool complex = int.Parse(reader["Complex"].ToString()) == 1;

								if (complex)
								{
									MonitoringDevice parent = MonitoringDevice.FindFromTableId(int.Parse(reader["ParentDeviceID"].ToString()), databaseId);
									MonitoringCamera camera = MonitoringCamera.FindFromCameraId(int.Parse(reader["CameraID"].ToString()), databaseId);
									string name = reader["Name"].ToString();
									string description = reader["Description"].ToString();
									enItemType itemType = ((enItemType)Enum.ToObject(typeof(enItemType), int.Parse($"{reader["ItemType"]}")));
									enTriggerTypeDetail detail = ((enTriggerTypeDetail)Enum.ToObject(typeof(enTriggerTypeDetail), int.Parse($"{reader["TriggerTypeDetail"]}")));
									bool enabled = int.Parse(reader["Enabled"].ToString()) == 1;
									int triggerId = int.Parse(reader["TriggerID"].ToString());
									Guid guid = new Guid(reader["Guid"].ToString());
									int refSensorId = int.Parse(reader["ReferenceSensorID"].ToString());
									Guid refTriggerId = new Guid(reader["ReferenceTriggerID"].ToString());
									enSimpleTriggerMathOperator mathOperator = (enSimpleTriggerMathOperator)int.Parse(reader["TriggerOperator"].ToString());
									double triggerLevel = double.Parse(reader["TriggerLevel"].ToString());
									byte[] triggerData = (byte[])reader["Trigger"];
									int order = int.Parse(reader["OrderOnParent"].ToString());

									Asset parentAsset = null;
									var strParentAsset = $"{reader["ParentAssetID"]}";
									int parentAssetID = !String.IsNullOrEmpty(strParentAsset) ? int.Parse(strParentAsset) : -1;
									if (parentAssetID >= 0)
									{
										parentAsset = Asset.FindFromTableId(parentAssetID, parent.DatabaseID);
									}

									var trigger = new Trigger(name, description, itemType, detail, enabled, complex, guid, parent, parentAsset, camera, refSensorId, refTriggerId, mathOperator, triggerLevel, triggerData, order);
									trigger.TriggerID = triggerId;
									list.Add(trigger);
								}
							}
						}
					}
				}
			}
			catch (SQLiteException se)
			{
			}

			return list;
		}

		/// <summary>
		/// Reads the separate ComplexTriggers table and builds ComplexTrigger objects. Of this
		/// trigger's own state it uses only DatabaseID.
		/// </summary>
		public List<ComplexTrigger> GetComplexTriggers()
		{
			var list = new List<ComplexTrigger>();

			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
				{
					conn.Open();
					using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM ComplexTriggers", conn))
					using (SQLiteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							MonitoringDevice parent = MonitoringDevice.FindFromTableId(int.Parse(reader["ParentDeviceID"].ToString()), DatabaseID);
							MonitoringCamera camera = MonitoringCamera.FindFromCameraId(int.Parse(reader["CameraID"].ToString()), DatabaseID);
							int complexTriggerID = int.Parse(reader["ComplexTriggerID"].ToString());
							string name = reader["Name"].ToString();
							string description = reader["Description"].ToString();
							bool enabled = int.Parse(reader["Enabled"].ToString()) == 1;
							Guid guid = new Guid(reader["Guid"].ToString());
							int parentID = int.Parse(reader["ParentDeviceID"].ToString());
							int cameraID = int.Parse(reader["CameraID"].ToString());
							// ExpressionContainer and TriggerMetadata are passed on as raw bytes.
							// A NULL in either throws InvalidCastException, and the general catch
							// then returns the list gathered so far.
							byte[] serializationData = (byte[])reader["ExpressionContainer"];
							byte[] metadata = (byte[])reader["TriggerMetadata"];
							int orderOnParent = int.Parse(reader["OrderOnParent"].ToString());
							// Any nonzero value counts as true here, unlike Enabled, which needs
							// exactly 1: a stored 2 gives true for this flag but false for
							// Enabled.
							bool isVariableDurationTriggerComponent = int.Parse(reader["IsVariableDurationTriggerComponent"].ToString()) != 0;

							Asset parentAsset = null;
							var strParentAsset = $"{reader["ParentAssetID"]}";
							int parentAssetID = GetParentAsset(strParentAsset);
							if (parentAssetID >= 0)
							{
								parentAsset = Asset.FindFromTableId(parentAssetID, parent.DatabaseID);
							}

							ComplexTrigger ct = new ComplexTrigger(complexTriggerID, name, description, enabled, guid, parent, parentAsset, camera, serializationData, metadata, orderOnParent, isVariableDurationTriggerComponent);
							list.Add(ct);
						}
					}
				}
			}
			catch (SQLiteException se) { }
			catch (Exception e) { }

			return list;
		}

		/// <summary>
		/// For ROI and external triggers, builds a readable condition from the sensor name, the
		/// operator's description and the level; a level of 3.14159 prints as 3.14. Timer triggers
		/// show their name, and every other type falls back to the base text.
		/// </summary>
		public override string ToString()
		{
			SensorBase sensor = null;
			if (Type == enItemType.Trigger_ROI)
			{
				// These getters throw when the camera, device or sensor cannot be found, so
				// ToString can throw for ROI and external triggers.
				sensor = GetVirtualSensor();
			}

			if (Type == enItemType.Trigger_External)
			{
				sensor = GetExternalSensor();
			}

			if (Type == enItemType.Trigger_Time)
			{
				// Returns early, so a timer trigger never reaches the sensor formatting, and a
				// null Name shows as an empty string.
				return Name??"";
			}

			if (sensor == null)
			{
				return base.ToString();
			}

			return string.Format("{0} {1} {2:0.00}", sensor.Name, Operator.GetDescription(), TriggerLevel);
		}

		/// <summary>
		/// Measurement location tied to the trigger for spot-route use, stored as
		/// SpotRouteMeasLocID.
		/// </summary>
		public MeasurementLocation SpotRouteMeasLoc { get; set; }
		/// <summary>
		/// Selects which link RemoveAssociation clears. AssociateWithAsset writes false to the
		/// column and AssociateWithMeasLoc writes true.
		/// </summary>
		public bool SpotRouteMode { get; set; }

		#region Convert to/from DB types

		/// <summary>
		/// Looks up a device's DeviceID in MonitoringDevices by matching the item's Id, as text,
		/// against the Guid column on an already open connection. Returns -1 when no row matches.
		/// </summary>
		private static int FindParentID(SQLiteConnection conn, IItem destination)
		{
			int parentID = -1;

			string sql = "SELECT * FROM MonitoringDevices WHERE Guid = @Guid";

			using (SQLiteCommand command = new SQLiteCommand(sql, conn))
			{
				command.Parameters.AddWithValue("@Guid", destination.Id.ToString());

				using (SQLiteDataReader reader = command.ExecuteReader())
				{
					reader.Read();

					if (reader.HasRows)
					{
						parentID = int.Parse(reader["DeviceID"].ToString());
					}
				}
			}

			return parentID;
		}

		/// <summary>
		/// Camera counterpart of FindParentID: returns the CameraID for the item's Id, or -1 when
		/// none matches. It runs on the caller's connection, so Update and CreateTrigger need no
		/// second connection.
		/// </summary>
		private static int FindCameraID(SQLiteConnection conn, IItem destination)
		{
			int cameraID = -1;

			string sql = "SELECT * FROM MonitoringCameras WHERE Guid = @Guid";

			using (SQLiteCommand command = new SQLiteCommand(sql, conn))
			{
				command.Parameters.AddWithValue("@Guid", destination.Id.ToString());

				using (SQLiteDataReader reader = command.ExecuteReader())
				{
					reader.Read();

					if (reader.HasRows)
					{
						cameraID = int.Parse(reader["CameraID"].ToString());
					}
				}
			}

			return cameraID;
		}

		/// <summary>
		/// Maps a sensor's item type one to one to the item type stored for its trigger. Any other
		/// sensor type throws InvalidOperationException naming the value.
		/// </summary>
		private static enItemType GetItemType(enItemType sensorType)
		{
			switch (sensorType)
			{
				case enItemType.VirtualSensor:
					return enItemType.Trigger_ROI;
				case enItemType.SpotSensor:
					return enItemType.Trigger_Spot;
				case enItemType.EdgeSensor:
					return enItemType.Trigger_Edge;
				case enItemType.ExternalSensor:
					return enItemType.Trigger_External;
                case enItemType.TimerSensor:
                    return enItemType.Trigger_Time;
				case enItemType.ProductionCountSensor:
					return enItemType.Trigger_ProductionCount;
				default:
					throw new InvalidOperationException(string.Format("Unsupported trigger type for {0}", sensorType));
			}
		}

		/// <summary>
		/// Maps the sensor's kind to the stored trigger detail. Virtual2 and Virtual3 share one
		/// detail, so the stored detail alone cannot tell them apart.
		/// </summary>
		private static enTriggerTypeDetail GetTriggerTypeDetail(enSensorType sensorType)
		{
			switch (sensorType)
			{
				case enSensorType.HotSpot:
					return enTriggerTypeDetail.Trigger_Spot;
				case enSensorType.Produce:
					return enTriggerTypeDetail.Trigger_ProductionCount;
				case enSensorType.Classification:
					return enTriggerTypeDetail.Trigger_Classification;
				case enSensorType.Virtual:
					return enTriggerTypeDetail.Trigger_ROI;
				case enSensorType.Virtual2:
				case enSensorType.Virtual3:
					return enTriggerTypeDetail.Trigger_VirtualSensorAsSpotSensor;
				case enSensorType.Edge:
					return enTriggerTypeDetail.Trigger_Edge;
				case enSensorType.External:
					return enTriggerTypeDetail.Trigger_External;
				case enSensorType.Timer:
					return enTriggerTypeDetail.Trigger_Time;
				default:
					throw new InvalidOperationException(string.Format("No specified enTriggerTypeDetail for {0}", sensorType));
			}
		}

		/// <summary>
		/// Turns the interpolated ParentAssetID text into an id: empty means no asset and gives -1,
		/// the text 12 gives 12, and non-numeric text throws FormatException.
		/// </summary>
		private int GetParentAsset(string parentAsset)
		{
			if (string.IsNullOrEmpty(parentAsset))
			{
				return -1;
			}

			return int.Parse(parentAsset);
		}

		/// <summary>
		/// Applies the same conversion to the SpotRouteMeasLocID column text: empty gives -1,
		/// digits are parsed.
		/// </summary>
		private int GetSpotRouteMeasLoc(string strSpotRouteMeasLoc)
		{
			if (String.IsNullOrEmpty(strSpotRouteMeasLoc))
			{
				return -1;
			}

			return int.Parse(strSpotRouteMeasLoc);
		}

		#endregion

	}
}
