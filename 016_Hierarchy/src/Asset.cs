/*
 * Represents an asset node in a hierarchy stored in SQLite, and loads, creates, updates, moves,
 * copies and deletes rows of the Assets table. Each database operation opens its own connection
 * from HierarchyAccess.GetConnectionString using a database ID, so no connection is shared between
 * calls. Children (jobs, measurement locations, modal containers) load lazily into the cached
 * _children list, which Refresh clears and rebuilds. Sibling order is kept as a zero-based
 * sequence with no gaps: new assets go at the end, Move closes the gap left at the old parent, and
 * VerifyOrder renumbers lists that drift. A NULL ParentFolderID means the asset sits directly
 * under the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data.SQLite;

namespace Hierarchy
{
	public class Asset : HierarchyBase
	{
		//1> Constructor that receives parent folder
		public Asset(string name, string description, int id,
					 System.Guid guid, IItem parent, int orderOnParent) : base(name, description, id, guid, parent, orderOnParent, parent.DatabaseID)
		{
			// The base call reads parent.DatabaseID, so this overload needs a non-null parent; use
			// the dbID overload when no parent object is available.
			_type = enItemType.Asset;
		}

		//2> Constructor without parent
		public Asset(string name, string description, int id,
					 System.Guid guid, int orderOnParent, int dbID) : base(name, description, id, guid, null, orderOnParent, dbID)
		{
			_type = enItemType.Asset;
		}

		//3> Copy constructor
		public Asset(Asset a, int orderOnParent) : base(a._name, a._description,
			a._id, a._guid, null, orderOnParent, a._dbID)
		{
			// Takes the row identity (table id, guid, database) from the source but leaves the
			// parent null; only the order position comes from the argument.
			_type = enItemType.Asset;
		}

		public override int ImageIndex
		{
			get
			{
				return 2;
			}
		}

		#region Get Children
		public override List<IItem> GetChildren()
		{
			// Children are cached after the first load; callers that need fresh data go through
			// Refresh, which clears the cache first.
			if (_children != null)
			{
				return _children;
			}

			_children = new List<IItem>();
			// Children are concatenated by kind, jobs first, then measurement locations, then
			// modal containers, so the list is grouped by type rather than by one shared order.
			_children.AddRange(Job.GetJobs(this));
			_children.AddRange(MeasurementLocation.GetMeasurementLocations(this));
			_children.AddRange(ModalContainer.GetModalContainers(this));

			return _children;
		}
		#endregion Get Children

		#region Static methods...
		public static List<Asset> GetAssets(IItem parent)
		{
			List<Asset> retVal = new List<Asset>();
			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
				{
					conn.Open();

					string qCmd;
					// Root-level assets have a NULL ParentFolderId, which an equality test against
					// a parameter cannot match, hence the separate query.
					if (parent.Type == enItemType.Root)
					{
						qCmd = "SELECT * FROM Assets WHERE ParentFolderId IS NULL ORDER BY OrderOnParent";
					}
					else
					{
						qCmd = "SELECT * FROM Assets WHERE ParentFolderId = @ParentId ORDER BY OrderOnParent";
					}

					using (SQLiteCommand cmd = new SQLiteCommand(qCmd, conn))
					{
						if (parent.Type != enItemType.Root)
						{
							// Any parent that is not the root must be a Folder here, because the
							// cast yields null for any other type.
							cmd.Parameters.AddWithValue("@ParentId", (parent as Folder).TableId);
						}

						using (SQLiteDataReader reader = cmd.ExecuteReader())
						{
							while (reader.Read())
							{
								string name = reader["Name"].ToString();
								string desc = reader["Description"].ToString();
								int id = int.Parse(reader["AssetID"].ToString());
								System.Guid guid = new System.Guid(reader["Guid"].ToString());
								int orderOnParent = int.Parse(reader["OrderOnParent"].ToString());
								Asset newItem = new Asset(name, desc, id, guid, parent, orderOnParent);
								retVal.Add(newItem);
							}

						}//end using SQLite Datareader

					}//end using sqlcommand

					conn.Close();
				}//end using SQLite Connection
			}
			catch (SQLiteException se)
			{
				// A database error is caught, and the method goes on with whatever rows were read
				// before it.
				string n = se.ToString();
			}
			// Rows arrive sorted by OrderOnParent, so VerifyOrder rewrites positions into 0..n-1;
			// for example, stored orders 0, 2, 5 become 0, 1, 2 with two Update calls.
			VerifyOrder(retVal);
			return retVal;
		}

		/// <summary>
		/// Loads every asset in the database without a parent; the order check then runs separately
		/// for the assets of each parent.
		/// </summary>
		public static List<Asset> GetAssets(int dbID)
		{
			List<Asset> retVal = new List<Asset>();
			// Groups assets by the raw ParentFolderID text; every root-level row has a NULL column
			// and so shares the same key.
			Dictionary<string, List<Asset>> byParent = new Dictionary<string, List<Asset>>();
			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbID), true))
				{
					conn.Open();
					string qCmd = "SELECT * FROM Assets";

					using (SQLiteCommand cmd = new SQLiteCommand(qCmd, conn))
					{
						using (SQLiteDataReader reader = cmd.ExecuteReader())
						{
							while (reader.Read())
							{
								string name = reader["Name"].ToString();
								string desc = reader["Description"].ToString();
								int id = int.Parse(reader["AssetID"].ToString());
								System.Guid guid = new System.Guid(reader["Guid"].ToString());
								int orderOnParent = int.Parse(reader["OrderOnParent"].ToString());
								// Built without a parent object, so every asset returned here has
								// a null parent.
								Asset newItem = new Asset(name, desc, id, guid, orderOnParent, dbID);
								retVal.Add(newItem);
								string parentKey = reader["ParentFolderID"].ToString();
								if (!byParent.ContainsKey(parentKey))
								{
									byParent[parentKey] = new List<Asset>();
								}
								byParent[parentKey].Add(newItem);
							}

						}//end using SQLite Datareader

					}//end using sqlcommand

					conn.Close();
				}//end using SQLite Connection
			}
			catch (SQLiteException se)
			{
				string n = se.ToString();
			}
			foreach (List<Asset> group in byParent.Values)
			{
				// The query has no ORDER BY, so each group is sorted in memory before renumbering.
				VerifyOrder(group.OrderBy(a => a.OrderOnParent).ToList());
			}

			return retVal;
		}
		#endregion static methods

		public override void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
		{
			// Dependants are handled before the asset row: child items are deleted with the same
			// remove type and confirmation callback, then cameras and triggers are unlinked.
			foreach (Job j in Job.GetJobs(this))
			{
				j.Delete(removeType, dcd);
			}
			foreach (MeasurementLocation m in MeasurementLocation.GetMeasurementLocations(this))
			{
				m.Delete(removeType, dcd);
			}
			foreach (ModalContainer mc in ModalContainer.GetModalContainers(this))
			{
				mc.Delete(removeType, dcd);
			}

			// Every camera under each monitoring device of this database's device root that points
			// at this asset's guid is detached.
			foreach (MonitoringDevice md in MonitoringDevice.GetMonitoringDevices(DeviceRoot.GetRoot(this.DatabaseID), false))
			{
				foreach (MonitoringCamera mc in MonitoringCamera.GetCameras(md))
				{
					if (mc.ParentAsset != null && mc.ParentAsset.Id == _guid)
					{
						mc.AssociateWithAsset(null);
					}
				}
			}

			// Simple and complex triggers tied to this asset keep existing but lose their
			// association.
			foreach (Trigger t in Trigger.GetAllTriggers(DatabaseID))
			{
				if (t.ParentAsset != null)
				{
					if (t.ParentAsset.Id.Equals(_guid))
					{
						t.RemoveAssociation();
					}
				}
			}

			foreach (ComplexTrigger ct in ComplexTrigger.GetAllComplexTriggers(DatabaseID))
			{
				if (ct.ParentAsset != null)
				{
					if (ct.ParentAsset.Id.Equals(_guid))
					{
						ct.RemoveAssociation();
					}
				}
			}

			using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
			{
				conn.Open();
				using (var query = new SQLiteCommand(conn))
				{
					query.CommandText = "DELETE FROM Assets WHERE AssetId = @Id";
					query.Prepare();
					query.Parameters.AddWithValue("@Id", _id);

					try
					{
						// A failed row delete is caught here; the child deletions and unlinking
						// done above stay in effect.
						query.ExecuteNonQuery();
					}
					catch (SQLiteException se)
					{
						string n = se.ToString();
					}
				}
				conn.Close();
			}
		}

		public override void Update()
		{
			using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
			{
				conn.Open();
				using (var query = new SQLiteCommand(conn))
				{
					// Writes name, description and order only; the parent column is changed only
					// by Move.
					query.CommandText = "UPDATE Assets SET Name = @Name, Description = @Desc, OrderOnParent = @Order WHERE AssetId = @Id";
					query.Prepare();
					query.Parameters.AddWithValue("@Name", _name);
					query.Parameters.AddWithValue("@Desc", _description);
					query.Parameters.AddWithValue("@Order", _orderOnParent);
					query.Parameters.AddWithValue("@Id", _id);

					try
					{
						query.ExecuteNonQuery();
					}
					catch (SQLiteException se)
					{
						string n = se.ToString();
					}
				}
				conn.Close();
			}
		}

		public override void Refresh()
		{
			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
				{
					conn.Open();

					using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM Assets WHERE AssetID = @Id", conn))
					{
						cmd.Parameters.AddWithValue("@Id", _id);

						using (SQLiteDataReader data = cmd.ExecuteReader())
						{
							// Read runs before HasRows, so a missing row leaves the in-memory name
							// and description unchanged.
							data.Read();
							if (data.HasRows)
							{
								string name, desc;
								int liveId, parentFolderID, orderOnParent;
								System.Guid guid;

								// Only name and description are taken from the row; the order and
								// parent read here are not applied.
								ReadAssetProperties(data, out name, out desc, out liveId, out guid, out parentFolderID, out orderOnParent);

								_name = name;
								_description = desc;

							}

						}//end using SQLite data
					}//end using SQLite command

					conn.Close();
				}//end using SQLite connection
			}
			catch (SQLiteException se)
			{
				string n = se.ToString();
			}
			// The child cache is dropped and reloaded even when the row read failed.
			_children = null;
			GetChildren();
		}

		public static Asset CreateAsset(IItem parent, string assetName, string assetDesc)
		{
			System.Guid assetGuid = System.Guid.NewGuid();
			return CreateAsset(parent, assetName, assetDesc, assetGuid);
		}

		public static Asset CreateAsset(IItem parent, string assetName, string assetDesc, System.Guid assetGuid)
		{
			// An asset may only sit under the root or a folder; any other parent returns null
			// without touching the database.
			if (parent.Type != enItemType.Root && parent.Type != enItemType.Folder)
			{
				return null;
			}

			Asset newAsset = null;
			using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
			{
				conn.Open();

				int parFolderID;
				string qCmd;

				if (parent.Type == enItemType.Root)
				{
					// -1 marks a root parent; the insert below checks parFolderID >= 0 to decide
					// whether to write ParentFolderID.
					parFolderID = -1;
					qCmd = "SELECT * FROM Assets WHERE ParentFolderID IS NULL";
				}
				else
				{
					parFolderID = Folder.FindParentFolderID(conn, parent);
					// In SQLite, IS acts as equality for a non-null value, so this matches
					// siblings in the given folder.
					qCmd = "SELECT * FROM Assets WHERE ParentFolderID IS @Parent";
				}

				List<string> siblingNames = new List<string>();
				using (SQLiteCommand cmd = new SQLiteCommand(qCmd, conn))
				{
					if (parent.Type != enItemType.Root)
					{
						cmd.Parameters.AddWithValue("@Parent", parFolderID);
					}

					using (SQLiteDataReader reader = cmd.ExecuteReader())
					{
						while (reader.Read())
						{
							string n = reader["Name"].ToString();
							siblingNames.Add(n);
						}
					}//end using SQLite Datareader
				}//end using sqlcommand

				// The requested name is made unique against the names of every existing sibling
				// asset under the same parent.
				string uniqueName = FindUniqueNameUnderParent(assetName, 0, siblingNames);
				// The new asset goes last: with three siblings at 0, 1, 2 it gets order 3, which
				// relies on the sibling orders having no gaps.
				int orderOnparent = siblingNames.Count;

				using (SQLiteCommand insertCmd = new SQLiteCommand(conn))
				{
					if (parFolderID >= 0)
					{
						insertCmd.CommandText = "INSERT INTO Assets(Name, Description, Guid, ParentFolderID, OrderOnParent) VALUES (@Name, @Desc, @Guid, @Parent, @Order)";
						insertCmd.Prepare();
						insertCmd.Parameters.AddWithValue("@Parent", parFolderID);
					}
					else
					{
						insertCmd.CommandText = "INSERT INTO Assets(Name, Description, Guid, OrderOnParent) VALUES (@Name, @Desc, @Guid, @Order)";
						insertCmd.Prepare();
					}

					insertCmd.Parameters.AddWithValue("@Name", uniqueName);
					insertCmd.Parameters.AddWithValue("@Desc", assetDesc);
					insertCmd.Parameters.AddWithValue("@Guid", assetGuid.ToString());
					insertCmd.Parameters.AddWithValue("@Order", orderOnparent);

					try
					{
						insertCmd.ExecuteNonQuery();
						// The table id is the connection's last inserted row id, read right after
						// the insert on the same connection.
						long rId = conn.LastInsertRowId;
						newAsset = new Asset(uniqueName, assetDesc, (int)rId, assetGuid, parent, orderOnparent);
					}
					catch (SQLiteException se)
					{
						string n = se.ToString();
					}
				}
				conn.Close();
			}//end using SQLite connection
			// Null when the insert failed or the parent type was rejected.
			return newAsset;
		}

		public override IItem Paste(IItem destination, enCutCopyType type)
		{
			// Cut moves this same object and returns it; copy returns a new asset, or null if
			// creating it failed.
			if (type == enCutCopyType.Cut)
			{
				Move(destination);
				return this;
			}
			//else
			return Copy(destination);
		}

		internal void Move(IItem destination)
		{
			using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
			{
				conn.Open();

				// The old position is saved before it is overwritten, so that the siblings behind
				// it can be shifted down afterwards.
				int oldOrderOnParent = _orderOnParent;

				IItem oldParent = _parent;
				List<Asset> siblings = new List<Asset>();
				// The loop at the end indexes this list by order position, so the old parent's
				// asset children are expected in OrderOnParent order with no gaps.
				foreach (IItem i in oldParent.Children)
				{
					if (i.Type == enItemType.Asset)
					{
						siblings.Add(i as Asset);
					}
				}

				//Find new parent folder id...
				List<Asset> destSiblings = new List<Asset>();
				List<string> siblingNames = new List<string>();

				// Destination children are loaded if not yet cached, so that name clashes and the
				// end position can be found.
				if (destination.Children == null)
				{
					destination.GetChildren();
				}
				foreach (IItem i in destination.Children)
				{
					if (i.Type == enItemType.Asset)
					{
						destSiblings.Add(i as Asset);
						siblingNames.Add(i.Name);
					}
				}
				string newName = FindUniqueNameUnderParent(_name, 0, siblingNames);
				// Appended after the destination's existing assets; with two there, this asset
				// gets order 2.
				_orderOnParent = destSiblings.Count;
				_name = newName;

				// The destination is looked up by guid in Folders; when no folder matches, it is
				// treated as the root and ParentFolderID is written as NULL.
				string qCmd = "SELECT * FROM Folders WHERE Guid = @Guid";
				using (SQLiteCommand cmd = new SQLiteCommand(qCmd, conn))
				{
					cmd.Parameters.AddWithValue("@Guid", destination.Id.ToString());

					using (SQLiteDataReader reader = cmd.ExecuteReader())
					{
						using (SQLiteCommand updateCmd = new SQLiteCommand(conn))
						{
							reader.Read();
							if (reader.HasRows)
							{
								int folderID = int.Parse(reader["FolderID"].ToString());
								updateCmd.CommandText = "UPDATE Assets SET Name = @Name, ParentFolderID = @ParentID, OrderOnParent = @Order WHERE AssetId = @Id";
								updateCmd.Prepare();
								updateCmd.Parameters.AddWithValue("@ParentID", folderID);
							}
							else
							{
								updateCmd.CommandText = "UPDATE Assets SET Name = @Name, ParentFolderID = NULL, OrderOnParent = @Order WHERE AssetId = @Id";
								updateCmd.Prepare();
							}
							updateCmd.Parameters.AddWithValue("@Name", _name);
							updateCmd.Parameters.AddWithValue("@Order", _orderOnParent);
							updateCmd.Parameters.AddWithValue("@Id", _id);

							try
							{
								updateCmd.ExecuteNonQuery();
							}
							catch (SQLiteException se)
							{
								string n = se.ToString();
							}
						}
					}//end using SQLite Datareader
				}//end using sqlcommand

				// Closes the gap at the old parent: with siblings at 0..4 and the moved asset at
				// 1, the siblings at 2, 3 and 4 become 1, 2 and 3, and the moved asset at index 1
				// is skipped.
				for (int i = oldOrderOnParent + 1; i < siblings.Count; i++)
				{
					Asset j = siblings[i];
					j.OrderOnParent = i - 1;
					j.Update();
				}
				// The in-memory parent changes only after the database row has been written.
				_parent = destination;

				conn.Close();

			}
		}

		internal IItem Copy(IItem destination)
		{
			// The copy gets a new guid and a unique name under the destination, and goes after the
			// destination's existing assets.
			Asset newAsset = CreateAsset(destination, Name, Description);
			if (newAsset == null)
			{
				return null;
			}


			if (_children == null)
			{
				GetChildren();
			}

			if (_children != null)
			{
				foreach (IItem i in _children)
				{
					// Each matched child copies itself under the new asset; children of other
					// types, such as modal containers, are not copied.
					if (i.Type == enItemType.Job)
					{
						(i as Job).Copy(newAsset);
					}
					else if (i.Type == enItemType.MovieProject)
					{
						(i as MovieProject).Copy(newAsset);
					}
					else if (i.Type == enItemType.MeasurementLocation)
					{
						(i as MeasurementLocation).Copy(newAsset);
					}
				}
			}
			// The new asset's child cache is filled after the copies, so it includes them.
			newAsset.GetChildren();
			return newAsset;
		}

		#region Find Something

		public static Asset FindFromTableId(int id, int databaseID)
		{
			Asset retVal = null;
			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(databaseID), true))
				{
					conn.Open();

					using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM Assets WHERE AssetID = @Id", conn))
					{
						cmd.Parameters.AddWithValue("@Id", id);

						using (SQLiteDataReader data = cmd.ExecuteReader())
						{
							data.Read();
							if (data.HasRows)
							{
								string name, desc;
								int liveId, parentFolderID, orderOnParent;
								System.Guid guid;

								ReadAssetProperties(data, out name, out desc, out liveId, out guid, out parentFolderID, out orderOnParent);

								IItem parent;
								// -1 from ReadAssetProperties stands for a NULL ParentFolderID, so
								// the parent is the database's root.
								if (parentFolderID >= 0)
								{
									parent = Folder.FindFromTableId(parentFolderID, databaseID);
								}
								else
								{
									parent = Root.GetRoot(databaseID);
								}
								retVal = new Asset(name, desc, id, guid, parent, orderOnParent);
							}

						}//end using SQLite data
					}//end using SQLite command

					conn.Close();
				}//end using SQLite connection
			}
			catch (SQLiteException se)
			{
				string n = se.ToString();
			}

			return retVal;
		}



		/// <summary>
		/// Shared row parser for a reader already positioned on an Assets row; it parses the
		/// numeric columns from their text form.
		/// </summary>
		private static void ReadAssetProperties(SQLiteDataReader reader, out string name, out string desc, out int assetId, out System.Guid guid, out int parentFolderID, out int orderOnParent)
		{
			name = reader["Name"].ToString();
			desc = reader["Description"].ToString();
			assetId = int.Parse(reader["AssetID"].ToString());
			guid = new System.Guid(reader["Guid"].ToString());
			// A NULL column reads as an empty string, which maps to -1.
			string pfID = reader["ParentFolderID"].ToString();
			if (!string.IsNullOrEmpty(pfID))
			{
				parentFolderID = int.Parse(pfID);
			}
			else
			{
				parentFolderID = -1;
			}
			orderOnParent = int.Parse(reader["OrderOnParent"].ToString());
		}
		#endregion Find Something

		/// <summary>
		/// Only the order of child jobs is checked; other child kinds keep their stored order.
		/// </summary>
		public override void VerifyChildOrder()
		{
			Job.VerifyOrder(Job.GetJobs(this));
		}

		/// <summary>
		/// Renumbers in list order, so callers pass assets already sorted by intended position;
		/// only assets whose order changes get an Update.
		/// </summary>
		public static void VerifyOrder(List<Asset> assets)
		{
			for (int i = 0; i < assets.Count; i++)
			{
				if (assets[i].OrderOnParent != i)
				{
					assets[i].OrderOnParent = i;
					assets[i].Update();
				}
			}
		}

		public List<Job> GetChildJobs()
		{
			List<Job> jobs = new List<Job>();

			// Goes through GetChildren, so the first call loads and caches all children of every
			// kind.
			foreach (IItem i in GetChildren())
			{
				if (i is Job)
				{
					jobs.Add(i as Job);
				}
			}

			return jobs;
		}

		public List<MeasurementLocation> GetChildMeasurementLocations()
		{
			List<MeasurementLocation> measurementLocations = new List<MeasurementLocation>();

			foreach (IItem i in GetChildren())
			{
				if (i is MeasurementLocation)
				{
					measurementLocations.Add(i as MeasurementLocation);
				}
			}

			return measurementLocations;
		}

		/// <summary>
		/// Looks up an asset by guid in the given item's database and builds its parent, either a
		/// Folder made from the Folders row or the root when ParentFolderID is NULL.
		/// </summary>
		public static Asset FindFromId(Guid key, IItem company)
		{
			Asset retVal = null;
			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(company.DatabaseID), true))
				{
					conn.Open();

					int parFolderID;


					using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM Assets WHERE Guid = @Guid", conn))
					{
						cmd.Parameters.AddWithValue("@Guid", key.ToString());

						using (SQLiteDataReader data = cmd.ExecuteReader())
						{
							data.Read();
							if (data.HasRows)
							{
								string name, desc;
								int assetId, orderOnParent;
								System.Guid guid;
								ReadAssetProperties(data, out name, out desc, out assetId, out guid, out parFolderID, out orderOnParent);
								Folder parFolder = null;

								string p = data["ParentFolderID"].ToString();
								if (!string.IsNullOrEmpty(p))
								{
									parFolderID = int.Parse(p);

									using (SQLiteCommand folderCmd = new SQLiteCommand("SELECT * FROM Folders WHERE FolderID = @FolderId", conn))
									{
										folderCmd.Parameters.AddWithValue("@FolderId", parFolderID);

										using (SQLiteDataReader folderData = folderCmd.ExecuteReader())
										{
											folderData.Read();
											if (folderData.HasRows)
											{
												string folderName = folderData["Name"].ToString();
												string folderDesc = folderData["Description"].ToString();
												int folderId = int.Parse(folderData["FolderID"].ToString());
												System.Guid folderGuid = new System.Guid(folderData["Guid"].ToString());
												int folderOrderOnParent = int.Parse(data["OrderOnParent"].ToString());
												// The parent folder is created without a parent of
												// its own.
												parFolder = new Folder(folderName, folderDesc, folderId, folderGuid, folderOrderOnParent, company.DatabaseID);
											}
										}//end using SQLite data
									}//end using SQLite command
								}
								else
								{
									parFolder = Root.GetRoot(company.DatabaseID);
								}
								retVal = new Asset(name, desc, assetId, guid, parFolder, orderOnParent);
							}

						}//end using SQLite data
					}//end using SQLite command

					conn.Close();
				}//end using SQLite connection
			}
			catch (SQLiteException se)
			{
				string n = se.ToString();
			}


			// Null when no row has the guid or a database error occurred.
			return retVal;
		}
	}
}
