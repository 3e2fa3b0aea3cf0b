/*
 * Maps rows of the SQLite ComplexTriggers table to in-memory trigger items and writes their
 * changes back, with every database method opening its own connection from HierarchyAccess for a
 * database id. Instance methods act on the single row keyed by ComplexTriggerID: Refresh reloads
 * fields, Update and the two asset methods write them, Delete removes the row, and Paste routes a
 * cut to Move and a copy to Copy. Static loaders build triggers by Guid, by parent device or for a
 * whole database, resolving device, camera and optional parent asset for each row.
 * CreateComplexTrigger inserts a row whose name is made unique among its device's triggers and
 * returns the new item. GetSimpleTriggers reads the separate Triggers table instead.
 */
using ImageAccess;
using QUAVIREX.Common;
using QUAVIREX.Common.ComplexTriggers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Hierarchy
{
	public partial class ComplexTrigger : TriggerBase
	{
		public static string DEFAULT_NAME = "New Complex Trigger";

		/// <summary>
		/// Row id of this trigger in ComplexTriggers; every instance query filters on it, and
		/// CreateComplexTrigger fills it from the connection's last inserted row id.
		/// </summary>
		public int ComplexTriggerID { get; set; }
		/// <summary>
		/// Stored to and loaded from the row as a blob; nothing in this class interprets its bytes.
		/// </summary>
		public byte[] ExpressionContainer { get; set; }
		public byte[] TriggerMetadata { get; set; }
		/// <summary>
		/// Marks the trigger as a start or stop part of a VariableDurationTrigger.
		/// FindComplexTrigger uses it to adopt the owner's name, and GetComplexTriggers(parent)
		/// hides such rows unless asked for them.
		/// </summary>
		public bool IsVariableDurationTriggerComponent { get; set; }

		/// <summary>
		/// The base type is fixed to complex and volumetric tripwire here; FindComplexTrigger may
		/// overwrite both afterwards for variable-duration components.
		/// </summary>
		public ComplexTrigger(int tableId, string name, string description, bool enabled, Guid guid, IItem parent, Asset parentAsset, IItem camera, byte[] expressionContainer, byte[] triggerMetadata, int orderOnParent, bool isVariableDurationTriggerComponent)
			: base(name, description, enItemType.Trigger_Complex, enTriggerTypeDetail.TripWire_Volumetric, enabled, true, guid, parent, parentAsset, camera, orderOnParent)
		{
			ComplexTriggerID = tableId;
			this.ExpressionContainer = expressionContainer;
			this.TriggerMetadata = triggerMetadata;
			IsVariableDurationTriggerComponent = isVariableDurationTriggerComponent;
		}

		/// <summary>
		/// Removes only this trigger's row by table id. A failure to open the connection
		/// propagates, but a SQLite error during the delete does not.
		/// </summary>
		public override void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
		{
			using (var conn = new System.Data.SQLite.SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
			{
				conn.Open();

				using (var cmd = new System.Data.SQLite.SQLiteCommand(conn))
				{
					cmd.CommandText = "DELETE FROM ComplexTriggers WHERE ComplexTriggerID = @Id";
					cmd.Prepare();
					cmd.Parameters.AddWithValue("@Id", ComplexTriggerID);

					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (System.Data.SQLite.SQLiteException ex)
					{
						// The caught exception is dropped, so a failed delete returns normally and
						// leaves the row in place; the in-memory item is not changed either way.
						ex.ToString();
					}
				}
			}
		}

		/// <summary>
		/// A cut moves this same item under the destination and returns it, while any other paste
		/// type returns whatever Copy builds.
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
		/// Reloads name, description, flags, blobs and parent asset from the row; camera and order
		/// are not reread. SQLite errors are swallowed, leaving the fields as they were.
		/// </summary>
		public override void Refresh()
		{
			try
			{
				using (var conn = new System.Data.SQLite.SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
				{
					conn.Open();

					using (var cmd = new System.Data.SQLite.SQLiteCommand(string.Format("SELECT * FROM ComplexTriggers WHERE ComplexTriggerID = {0}", ComplexTriggerID), conn))
					{
						using (var reader = cmd.ExecuteReader())
						{
							// Read moves to the first match; when no row has this id, HasRows is
							// false and every property keeps its current value.
							reader.Read();

							if (reader.HasRows)
							{
								Name = reader["Name"].ToString();
								Description = reader["Description"].ToString();
								// Only a stored 1 counts as enabled, whereas the component flag
								// below is true for any nonzero value, so a stored 2 reads as
								// disabled but as a component.
								Enabled = int.Parse(reader["Enabled"].ToString()) == 1 ? true : false;

								ExpressionContainer = (byte[])reader["ExpressionContainer"];
								TriggerMetadata = (byte[])reader["TriggerMetadata"];
								IsVariableDurationTriggerComponent = int.Parse(reader["IsVariableDurationTriggerComponent"].ToString()) == 0 ? false : true;

								// A NULL column formats as an empty string and becomes -1; a
								// stored 7 becomes 7 and is looked up as an asset table id.
								int parentAssetID = !string.IsNullOrEmpty(string.Format("{0}", reader["ParentAssetID"])) ? int.Parse(string.Format("{0}", reader["ParentAssetID"])) : -1;
								// A NULL ParentAssetID leaves _parentAsset untouched rather than
								// clearing it.
								if (parentAssetID >= 0)
								{
									_parentAsset = Asset.FindFromTableId(parentAssetID, DatabaseID);
								}
							}
						}
					}
				}
			}
			catch (System.Data.SQLite.SQLiteException)
			{
			}
		}

		/// <summary>
		/// Writes every editable column back by table id; the Guid, parent device and component
		/// flag are not rewritten, and a failed write is passed on to the caller.
		/// </summary>
		public override void Update()
		{
			using (var conn = new System.Data.SQLite.SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
			{
				conn.Open();

				using (var cmd = new System.Data.SQLite.SQLiteCommand(conn))
				{
					cmd.CommandText = "UPDATE ComplexTriggers " +
						"SET Name = @Name, " +
						"Description = @Desc, " +
						"Enabled = @Enabled, " +
						"CameraID = @Camera, " +
						"ParentAssetID = @AssetID, " +
						"ExpressionContainer = @ExpressionContainer, " +
						"TriggerMetadata = @TriggerMetadata, " +
						"OrderOnParent = @Order " +
						"WHERE ComplexTriggerID = @Id";

					cmd.Prepare();
					cmd.Parameters.AddWithValue("@Name", Name);
					cmd.Parameters.AddWithValue("@Desc", Description);
					cmd.Parameters.AddWithValue("@Enabled", Enabled);
					// A camera that is not a MonitoringCamera, including null, is written as -1;
					// otherwise its id is resolved through the same open connection.
					cmd.Parameters.AddWithValue("@Camera", Camera is MonitoringCamera cam ? FindCameraID(conn, cam) : -1);

					// A missing asset is written as NULL, which the loaders read back as -1 and so
					// give no parent asset.
					if (ParentAsset != null)
					{
						cmd.Parameters.AddWithValue("@AssetID", ParentAsset.TableId);
					}
					else
					{
						cmd.Parameters.AddWithValue("@AssetID", DBNull.Value);
					}

					cmd.Parameters.AddWithValue("@ExpressionContainer", ExpressionContainer);
					cmd.Parameters.AddWithValue("@TriggerMetadata", TriggerMetadata);
					cmd.Parameters.AddWithValue("@Order", OrderOnParent);
					cmd.Parameters.AddWithValue("@Id", ComplexTriggerID);

					// Both handlers rethrow, so any error from the write reaches the caller
					// unchanged.
					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (System.Data.SQLite.SQLiteException)
					{
						throw;
					}
					catch (Exception)
					{
						throw;
					}
				}
			}
		}

		/// <summary>
		/// A null asset returns at once with neither memory nor database touched.
		/// </summary>
		public override void AssociateWithAsset(Asset asset)
		{
			if (asset == null)
			{
				return;
			}

			// The in-memory link is set before the write, so it holds even when the database
			// update fails, since those failures are swallowed below.
			_parentAsset = asset;

			using (var conn = new System.Data.SQLite.SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
			{
				conn.Open();

				using (var cmd = new System.Data.SQLite.SQLiteCommand(conn))
				{
					cmd.CommandText = "UPDATE ComplexTriggers " +
						"SET ParentAssetID = @AssetID " +
						"WHERE ComplexTriggerID = @Id";

					cmd.Prepare();
					cmd.Parameters.AddWithValue("@AssetID", _parentAsset.TableId);
					cmd.Parameters.AddWithValue("@Id", ComplexTriggerID);

					try
					{
						// Errors from the update are caught and dropped; the caller cannot tell
						// whether ParentAssetID was written.
						cmd.ExecuteNonQuery();
					}
					catch (System.Data.SQLite.SQLiteException)
					{
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Clears ParentAssetID for this row, writing NULL so the loaders read back -1.
		/// </summary>
		public override void RemoveAssociation()
		{
			using (var conn = new System.Data.SQLite.SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
			{
				conn.Open();

				using (var cmd = new System.Data.SQLite.SQLiteCommand(conn))
				{
					cmd.CommandText = "UPDATE ComplexTriggers " +
						"SET ParentAssetID = @AssetID " +
						"WHERE ComplexTriggerID = @Id";

					cmd.Prepare();
					cmd.Parameters.AddWithValue("@AssetID", DBNull.Value);
					cmd.Parameters.AddWithValue("@Id", ComplexTriggerID);

					try
					{
						cmd.ExecuteNonQuery();
						// The in-memory asset is cleared only after the update succeeds, so a
						// failed write leaves both memory and row still associated.
						_parentAsset = null;
					}
					catch (System.Data.SQLite.SQLiteException)
					{
					}
					catch (Exception)
					{
					}
				}
			}
		}

		// STATIC METHODS

		public static ComplexTrigger FindComplexTrigger(Guid id, IItem company)
		{
			// Stays null when no row has this Guid or a SQLite error occurs; other exceptions,
			// such as a failed int.Parse on a column, propagate to the caller.
			ComplexTrigger complexTrigger = null;

			try
			{
				using (var conn = new System.Data.SQLite.SQLiteConnection(HierarchyAccess.GetConnectionString(company.DatabaseID), true))
				{
					conn.Open();

					// The Guid is formatted as hyphenated "D" text, the same form
					// CreateComplexTrigger stores, so the text comparison can match.
					using (var cmd = new System.Data.SQLite.SQLiteCommand(string.Format("SELECT * FROM ComplexTriggers WHERE Guid = '{0:D}'", id), conn))
					{
						using (var reader = cmd.ExecuteReader())
						{
							reader.Read();

							if (reader.HasRows)
							{
								var name = reader["Name"].ToString();
								var desc = reader["Description"].ToString();
								var enabled = int.Parse(reader["Enabled"].ToString()) == 1 ? true : false;


								var tableId = int.Parse(reader["ComplexTriggerID"].ToString());
								var guid = new Guid(reader["Guid"].ToString());
								var deviceId = int.Parse(reader["ParentDeviceID"].ToString());
								var cameraId = int.Parse(reader["CameraID"].ToString());
								var orderOnParent = int.Parse(reader["OrderOnParent"].ToString());
								var ecBytes = (byte[])reader["ExpressionContainer"];
								var metadataBytes = (byte[])reader["TriggerMetadata"];
								var isVDTComponent = int.Parse(reader["IsVariableDurationTriggerComponent"].ToString()) == 0 ? false : true;

								// The parent device is resolved from ParentDeviceID before the
								// camera, and its database id is reused for the asset lookup
								// further down.
								var device = MonitoringDevice.FindFromTableId(deviceId, company.DatabaseID);

								MonitoringCamera camera = null;
								// The camera row is queried on the same connection while the outer
								// reader is still open. Only its Guid from ReadCameraProperties is
								// used, to fetch the camera object; the other out values are
								// discarded. With no matching row, camera stays null.
								using (var cameraCmd = new System.Data.SQLite.SQLiteCommand(string.Format("SELECT * FROM MonitoringCameras WHERE CameraID = {0}", cameraId), conn))
								{
									using (var cameraReader = cameraCmd.ExecuteReader())
									{
										cameraReader.Read();

										if (cameraReader.HasRows)
										{
											string cameraName, cameraDescription;
											int cameraTableId;
											Guid cameraGuid;
											int cameraParentId;
											string cameraField1, cameraField2;
											enFrameOrientation orientation;
											double distance;
											enDistanceUnits distanceUnits;
											double cameraValue;
											AcquisitionType acquisitionType;
											int cameraField3, cameraField4;

											MonitoringCamera.ReadCameraProperties(cameraReader, company.DatabaseID, out cameraName, out cameraDescription, out cameraTableId, out cameraGuid, out cameraParentId, out cameraField1, out cameraField2, out orientation, out distance, out distanceUnits, out cameraValue, out acquisitionType, out cameraField3, out cameraField4);
											camera = MonitoringCamera.FindFromId(cameraGuid, company.DatabaseID);
										}
									}
								}

								Asset parentAsset = null;
								var parentAssetId = !string.IsNullOrEmpty(string.Format("{0}", reader["ParentAssetID"])) ? int.Parse(string.Format("{0}", reader["ParentAssetID"])) : -1;
								if (parentAssetId >= 0)
								{
									parentAsset = Asset.FindFromTableId(parentAssetId, device.DatabaseID);
								}

								complexTrigger = new ComplexTrigger(tableId, name, desc, enabled, guid, device, parentAsset, camera, ecBytes, metadataBytes, orderOnParent, isVDTComponent);

								// A component trigger takes on the identity of the
								// variable-duration trigger that uses it, so callers see the
								// owning item rather than the bare component.
								if (complexTrigger.IsVariableDurationTriggerComponent)
								{
									// Searches the device's variable-duration triggers for one
									// whose start or stop trigger has this table id; the
									// null-conditional checks let a missing start or stop trigger
									// simply not match.
									var linkedVDT = VariableDurationTrigger.GetVariableDurationTriggers(complexTrigger.Parent).FirstOrDefault(p => (p.StopTrigger?.ComplexTriggerID == tableId) || (p.StartTrigger?.ComplexTriggerID == tableId));
									if (linkedVDT != null)
									{
										complexTrigger.Name = linkedVDT.Name;
										complexTrigger.Description = linkedVDT.Description;
										// Type and detail are changed only when an owner is found;
										// an orphaned component keeps the complex type set by the
										// constructor.
										complexTrigger.Type = enItemType.Trigger_VariableDuration;
										complexTrigger.TriggerTypeDetail = enTriggerTypeDetail.VariableDurationTrigger;
									}
								}
							}
						}
					}
				}
			}
			catch (System.Data.SQLite.SQLiteException)
			{
			}

			return complexTrigger;
		}

		/// <summary>
		/// Builds every row in the database with device and camera resolved by their stored ids,
		/// including variable-duration components.
		/// </summary>
		public static List<ComplexTrigger> GetComplexTriggers(int databaseID)
		{
			var complexTriggers = new List<ComplexTrigger>();

			try
			{
				using (var conn = new System.Data.SQLite.SQLiteConnection(HierarchyAccess.GetConnectionString(databaseID), true))
				{
					conn.Open();

					using (var cmd = new System.Data.SQLite.SQLiteCommand("SELECT * FROM ComplexTriggers", conn))
					{
						using (var reader = cmd.ExecuteReader())
						{
							// Any exception ends the loop, and the list returned holds only the
							// rows built before the failing one.
							while (reader.Read())
							{
								var deviceId = int.Parse(reader["ParentDeviceID"].ToString());
								var device = MonitoringDevice.FindFromTableId(deviceId, databaseID);

								var cameraId = int.Parse(reader["CameraID"].ToString());
								var camera = MonitoringCamera.FindFromCameraId(cameraId, databaseID);

								var tableId = int.Parse(reader["ComplexTriggerID"].ToString());
								var name = reader["Name"].ToString();
								var desc = reader["Description"].ToString();
								var enabled = int.Parse(reader["Enabled"].ToString()) == 1 ? true : false;
								var guid = new Guid(reader["Guid"].ToString());
								var parentDeviceId = int.Parse(reader["ParentDeviceID"].ToString());
								var parentCameraId = int.Parse(reader["CameraID"].ToString());
								var ecBytes = (byte[])reader["ExpressionContainer"];
								var metadataBytes = (byte[])reader["TriggerMetadata"];
								var orderOnParent = int.Parse(reader["OrderOnParent"].ToString());
								var isVDTComponent = int.Parse(reader["IsVariableDurationTriggerComponent"].ToString()) == 0 ? false : true;

								Asset parentAsset = null;
								var parentAssetId = !string.IsNullOrEmpty(string.Format("{0}", reader["ParentAssetID"])) ? int.Parse(string.Format("{0}", reader["ParentAssetID"])) : -1;
								if (parentAssetId >= 0)
								{
									parentAsset = Asset.FindFromTableId(parentAssetId, device.DatabaseID);
								}

								var complexTrigger = new ComplexTrigger(tableId, name, desc, enabled, guid, device, parentAsset, camera, ecBytes, metadataBytes, orderOnParent, isVDTComponent);

								complexTriggers.Add(complexTrigger);
							}
						}
					}
				}
			}
			catch (System.Data.SQLite.SQLiteException)
			{
			}
			catch (Exception)
			{
			}

			return complexTriggers;
		}

		/// <summary>
		/// Loads the triggers stored under one device, matching its TableId against ParentDeviceID.
		/// </summary>
		public static List<ComplexTrigger> GetComplexTriggers(IItem parent, bool includeVariableDurationTriggerComponents = false)
		{
			// This check runs before the try, so the exception reaches the caller instead of being
			// swallowed like the errors below.
			if (parent is MonitoringCamera)
			{
				throw new ArgumentException("parent should be MonitoringDevice");
			}

			var complexTriggers = new List<ComplexTrigger>();

			try
			{
				using (var conn = new System.Data.SQLite.SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
				{
					conn.Open();

					using (var cmd = new System.Data.SQLite.SQLiteCommand(string.Format("SELECT * FROM ComplexTriggers WHERE ParentDeviceID = {0}", (parent as MonitoringDevice)?.TableId), conn))
					{
						using (var reader = cmd.ExecuteReader())
						{
							while (reader.Read())
							{
								// The camera is looked up among the device's own cameras by
								// TableId; when none matches, Find yields null and the trigger is
								// built without a camera.
								var camera = (parent as MonitoringDevice)?.GetCameras().Find(x => x.TableId == int.Parse(reader["CameraID"].ToString()));

								var tableId = int.Parse(reader["ComplexTriggerID"].ToString());
								var name = reader["Name"].ToString();
								var desc = reader["Description"].ToString();
								var enabled = int.Parse(reader["Enabled"].ToString()) == 1 ? true : false;
								var guid = new Guid(reader["Guid"].ToString());
								var parentDeviceId = int.Parse(reader["ParentDeviceID"].ToString());
								var parentCameraId = int.Parse(reader["CameraID"].ToString());
								var ecBytes = (byte[])reader["ExpressionContainer"];
								var metadataBytes = (byte[])reader["TriggerMetadata"];
								var orderOnParent = int.Parse(reader["OrderOnParent"].ToString());
								var isVDTComponent = int.Parse(reader["IsVariableDurationTriggerComponent"].ToString()) == 0 ? false : true;

								Asset parentAsset = null;
								var parentAssetId = !string.IsNullOrEmpty(string.Format("{0}", reader["ParentAssetID"])) ? int.Parse(string.Format("{0}", reader["ParentAssetID"])) : -1;
								if (parentAssetId >= 0)
								{
									parentAsset = Asset.FindFromTableId(parentAssetId, parent.DatabaseID);
								}

								// Component rows are skipped unless the flag is set, so by default
								// the list holds only standalone complex triggers.
								if (isVDTComponent && !includeVariableDurationTriggerComponents)
								{
									continue;
								}

								var complexTrigger = new ComplexTrigger(tableId, name, desc, enabled, guid, parent as MonitoringDevice, parentAsset, camera, ecBytes, metadataBytes, orderOnParent, isVDTComponent);

								complexTriggers.Add(complexTrigger);
							}
						}
					}
				}
			}
			catch (System.Data.SQLite.SQLiteException)
			{
			}
			catch (Exception)
			{
			}

			return complexTriggers;
		}

		/// <summary>
		/// Loads every row like GetComplexTriggers(int), but takes the parent from camera.Parent
		/// instead of resolving ParentDeviceID, and uses the camera's database id for the asset
		/// lookup.
		/// </summary>
		public static List<ComplexTrigger> GetAllComplexTriggers(int databaseID)
		{
			var complexTriggers = new List<ComplexTrigger>();

			try
			{
				using (var conn = new System.Data.SQLite.SQLiteConnection(HierarchyAccess.GetConnectionString(databaseID), true))
				{
					conn.Open();

					using (var cmd = new System.Data.SQLite.SQLiteCommand("SELECT * FROM ComplexTriggers", conn))
					{
						using (var reader = cmd.ExecuteReader())
						{
							// As in the other loaders, any exception stops reading and returns the
							// triggers built so far.
							while (reader.Read())
							{
								var cameraId = int.Parse(reader["CameraID"].ToString());
								var camera = MonitoringCamera.FindFromCameraId(cameraId, databaseID);

								var tableId = int.Parse(reader["ComplexTriggerID"].ToString());
								var name = reader["Name"].ToString();
								var desc = reader["Description"].ToString();
								var enabled = int.Parse(reader["Enabled"].ToString()) == 1 ? true : false;
								var guid = new Guid(reader["Guid"].ToString());
								var parentDeviceId = int.Parse(reader["ParentDeviceID"].ToString());
								var parentCameraId = int.Parse(reader["CameraID"].ToString());
								var ecBytes = (byte[])reader["ExpressionContainer"];
								var metadataBytes = (byte[])reader["TriggerMetadata"];
								var orderOnParent = int.Parse(reader["OrderOnParent"].ToString());
								var isVDTComponent = int.Parse(reader["IsVariableDurationTriggerComponent"].ToString()) == 0 ? false : true;

								Asset parentAsset = null;
								var parentAssetId = !string.IsNullOrEmpty(string.Format("{0}", reader["ParentAssetID"])) ? int.Parse(string.Format("{0}", reader["ParentAssetID"])) : -1;
								if (parentAssetId >= 0)
								{
									parentAsset = Asset.FindFromTableId(parentAssetId, camera.DatabaseID);
								}

								var complexTrigger = new ComplexTrigger(tableId, name, desc, enabled, guid, camera.Parent, parentAsset, camera, ecBytes, metadataBytes, orderOnParent, isVDTComponent);

								complexTriggers.Add(complexTrigger);
							}
						}
					}
				}
			}
			catch (System.Data.SQLite.SQLiteException)
			{
			}
			catch (Exception)
			{
			}

			return complexTriggers;
		}

		/// <summary>
		/// Reads the Triggers table rather than ComplexTriggers and returns plain Trigger objects.
		/// Only SQLite errors are caught here; other exceptions propagate.
		/// </summary>
		public static List<Trigger> GetSimpleTriggers(int databaseID)
		{
			var simpleTriggers = new List<Trigger>();

			try
			{
				using (var conn = new System.Data.SQLite.SQLiteConnection(HierarchyAccess.GetConnectionString(databaseID), true))
				{
					conn.Open();

					using (var cmd = new System.Data.SQLite.SQLiteCommand("SELECT * FROM Triggers", conn))
					{
						using (var reader = cmd.ExecuteReader())
						{
							while (reader.Read())
							{
								// Rows flagged complex are skipped, so only simple triggers are
								// built.
								var isComplex = int.Parse(reader["Complex"].ToString()) == 1 ? true : false;
								if (isComplex)
								{
									continue;
								}

								var deviceId = int.Parse(reader["ParentDeviceID"].ToString());
								var device = MonitoringDevice.FindFromTableId(deviceId, databaseID);

								var cameraId = int.Parse(reader["CameraID"].ToString());
								var camera = MonitoringCamera.FindFromCameraId(cameraId, databaseID);

								var name = reader["Name"].ToString();
								var desc = reader["Description"].ToString();
								// Stored integers are converted with Enum.ToObject, which also
								// accepts values that name no member of the enum.
								var itemType = (enItemType)Enum.ToObject(typeof(enItemType), int.Parse(string.Format("{0}", reader["ItemType"])));
								var triggerTypeDetail = (enTriggerTypeDetail)Enum.ToObject(typeof(enTriggerTypeDetail), int.Parse(string.Format("{0}", reader["TriggerTypeDetail"])));
								var enabled = int.Parse(reader["Enabled"].ToString()) == 1 ? true : false;
								var tableId = int.Parse(reader["TriggerID"].ToString());
								var guid = new Guid(reader["Guid"].ToString());
								var referenceSensorId = int.Parse(reader["ReferenceSensorID"].ToString());
								// ReferenceTriggerID is stored as Guid text, while
								// ReferenceSensorID above is an integer.
								var referenceTriggerGuid = new Guid(reader["ReferenceTriggerID"].ToString());
								var triggerOperator = (enSimpleTriggerMathOperator)int.Parse(reader["TriggerOperator"].ToString());
								var triggerLevel = double.Parse(reader["TriggerLevel"].ToString());
								var trigger = (byte[])reader["Trigger"];
								var orderOnParent = int.Parse(reader["OrderOnParent"].ToString());

								Asset parentAsset = null;
								var parentAssetId = !string.IsNullOrEmpty(string.Format("{0}", reader["ParentAssetID"])) ? int.Parse(string.Format("{0}", reader["ParentAssetID"])) : -1;
								if (parentAssetId >= 0)
								{
									parentAsset = Asset.FindFromTableId(parentAssetId, device.DatabaseID);
								}

								// isComplex is always false at this point because complex rows
								// were skipped; the table id is assigned after construction since
								// the constructor takes none.
								var variableTrigger = new Trigger(name, desc, itemType, triggerTypeDetail, enabled, isComplex, guid, device, parentAsset, camera, referenceSensorId, referenceTriggerGuid, triggerOperator, triggerLevel, trigger, orderOnParent, null, false);
								variableTrigger.TriggerID = tableId;

								simpleTriggers.Add(variableTrigger);
							}
						}
					}
				}
			}
			catch (System.Data.SQLite.SQLiteException)
			{
			}

			return simpleTriggers;
		}

		/// <summary>
		/// Returns null without touching the database unless parent is a MonitoringDevice item and
		/// camera is a MonitoringCamera item.
		/// </summary>
		public static ComplexTrigger CreateComplexTrigger(IItem parent, IItem camera, string name, string desc, bool enabled, Guid id, byte[] expressionContainer, byte[] triggerMetadata, bool isVariableDurationTriggerComponent)
		{
			if (parent == null || parent.Type != enItemType.MonitoringDevice)
			{
				return null;
			}

			if (camera == null || camera.Type != enItemType.MonitoringCamera)
			{
				return null;
			}

			ComplexTrigger complexTrigger = null;

			// Opening the connection and resolving the ids are outside any try, so their failures
			// reach the caller.
			using (var conn = new System.Data.SQLite.SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
			{
				conn.Open();

				var parentId = FindParentID(conn, parent);
				var cameraId = FindCameraID(conn, camera);

				// Safety against creating 2 with the same name.
				var sql = string.Format("SELECT * FROM ComplexTriggers WHERE ParentDeviceID IS {0}", parentId);
				// Collects the names of all triggers already under this device; IS matches like =
				// but also matches when both sides are NULL.
				var listOfNames = new List<string>();
				using (var cmd = new System.Data.SQLite.SQLiteCommand(sql, conn))
				{
					using (var reader = cmd.ExecuteReader())
					{
						while (reader.Read())
						{
							listOfNames.Add(string.Format("{0}", reader["Name"]));
						}
					}
				}

				// The requested name is passed to FindUniqueNameUnderParent together with the
				// existing names, and the name it returns is what gets stored.
				var uniqueName = HierarchyBase.FindUniqueNameUnderParent(name, 0, listOfNames);

				// The new trigger takes the next order slot after the existing ones; for example,
				// with three triggers already under the device it gets order 3.
				var orderOnParent = listOfNames.Count;

				using (var cmd = new System.Data.SQLite.SQLiteCommand(conn))
				{
					cmd.CommandText = "INSERT INTO ComplexTriggers(Name, Description, Enabled, Guid, ParentDeviceID, CameraID, ExpressionContainer, TriggerMetadata, OrderOnParent, IsVariableDurationTriggerComponent) " +
							"VALUES (@Name, " +
							"@Desc, " +
							"@Enabled, " +
							"@Guid, " +
							"@Parent, " +
							"@Camera, " +
							"@ExpressionContainer, " +
							"@TriggerMetadata, " +
							"@Order, " +
							"@IsVariableDurationTriggerComponent)";
					cmd.Prepare();

					cmd.Parameters.AddWithValue("@Name", uniqueName);
					cmd.Parameters.AddWithValue("@Desc", desc);
					// Enabled is stored as 1 or 0, matching the loaders, which treat only 1 as
					// enabled.
					cmd.Parameters.AddWithValue("@Enabled", enabled ? 1 : 0);
					// Stored as hyphenated "D" text so FindComplexTrigger's Guid query can find
					// the row again.
					cmd.Parameters.AddWithValue("@Guid", string.Format("{0:D}", id));
					cmd.Parameters.AddWithValue("@Parent", parentId);
					cmd.Parameters.AddWithValue("@Camera", cameraId);
					cmd.Parameters.AddWithValue("@ExpressionContainer", expressionContainer);
					cmd.Parameters.AddWithValue("@TriggerMetadata", triggerMetadata);
					cmd.Parameters.AddWithValue("@Order", orderOnParent);
					cmd.Parameters.AddWithValue("@IsVariableDurationTriggerComponent", isVariableDurationTriggerComponent ? 1 : 0);

					try
					{
						cmd.ExecuteNonQuery();


						// create the object in memory
						complexTrigger = new ComplexTrigger((int)conn.LastInsertRowId, uniqueName, desc, enabled, id, parent as MonitoringDevice, null, camera, expressionContainer, triggerMetadata, orderOnParent, isVariableDurationTriggerComponent);
					}
					catch (System.Data.SQLite.SQLiteException)
					{
					}
				}
			}

			// Null here means the insert raised a SQLite error, which was swallowed above.
			return complexTrigger;
		}
	}
}
