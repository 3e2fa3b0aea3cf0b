using System;
using System.Collections.Generic;
using System.Data.SQLite;
using QUAVIREX.Common;

namespace Hierarchy
{
	public partial class Trigger
	{
		#region Cut/Copy

		/// <summary>
		/// Moves the trigger's row to the destination device and makes that device its parent.
		/// The camera, sensor and asset links are kept.
		/// </summary>
		private void Move(IItem destination)
		{
			using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
			{
				conn.Open();
				using (SQLiteCommand command = new SQLiteCommand("UPDATE Triggers SET ParentDeviceID = @Parent WHERE TriggerID = @Id", conn))
				{
					command.Parameters.AddWithValue("@Parent", FindParentID(conn, destination));
					command.Parameters.AddWithValue("@Id", TriggerID);
					command.ExecuteNonQuery();
				}
			}

			Parent = destination;
		}

		/// <summary>
		/// Writes a copy of this trigger under the destination device with a new Guid and a name
		/// unique under that device, placed after its triggers. Returns the copy, or null when the
		/// insert fails.
		/// </summary>
		private IItem Copy(IItem destination)
		{
			Trigger copy = null;
			Guid id = Guid.NewGuid();

			using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(destination.DatabaseID), true))
			{
				conn.Open();

				int parentID = FindParentID(conn, destination);
				List<string> names = new List<string>();
				using (SQLiteCommand command = new SQLiteCommand("SELECT Name FROM Triggers WHERE ParentDeviceID IS @Parent", conn))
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

				string name = HierarchyBase.FindUniqueNameUnderParent(Name, 0, names);
				int order = names.Count;

				using (SQLiteCommand command = new SQLiteCommand(conn))
				{
					command.CommandText = "INSERT INTO Triggers(Name, Description, ItemType, TriggerTypeDetail, Enabled, Complex, Guid, ParentDeviceID, CameraID, ReferenceSensorID, ReferenceTriggerID, TriggerOperator, TriggerLevel, Trigger, OrderOnParent, SpotRouteMode) VALUES (@Name, @Desc, @ItemType, @TriggerTypeDetail, @Enabled, @Complex, @Guid, @Parent, @Camera, @ReferenceSensorID, @ReferenceTriggerID, @TriggerOperator, @TriggerLevel, @Trigger, @Order, @RouteMode)";
					command.Parameters.AddWithValue("@Name", name);
					command.Parameters.AddWithValue("@Desc", Description);
					command.Parameters.AddWithValue("@ItemType", (int)Type);
					command.Parameters.AddWithValue("@TriggerTypeDetail", (int)TriggerTypeDetail);
					command.Parameters.AddWithValue("@Enabled", Enabled ? 1 : 0);
					command.Parameters.AddWithValue("@Complex", Complex ? 1 : 0);
					command.Parameters.AddWithValue("@Guid", string.Format("{0:D}", id));
					command.Parameters.AddWithValue("@Parent", parentID);
					command.Parameters.AddWithValue("@Camera", FindCameraID(conn, Camera));
					command.Parameters.AddWithValue("@ReferenceSensorID", ReferenceSensorID);
					command.Parameters.AddWithValue("@ReferenceTriggerID", string.Format("{0:D}", ReferenceTriggerID));
					command.Parameters.AddWithValue("@TriggerOperator", Operator);
					command.Parameters.AddWithValue("@TriggerLevel", TriggerLevel);
					command.Parameters.AddWithValue("@Trigger", TriggerData);
					command.Parameters.AddWithValue("@Order", order);
					command.Parameters.AddWithValue("@RouteMode", SpotRouteMode);
					try
					{
						command.ExecuteNonQuery();

						copy = new Trigger(name, Description, Type, TriggerTypeDetail, Enabled, Complex, id, destination, null, Camera, ReferenceSensorID, ReferenceTriggerID, Operator, TriggerLevel, TriggerData, order, null, SpotRouteMode);
						copy.TriggerID = (int)conn.LastInsertRowId;
					}
					catch (SQLiteException e) { }
				}
			}

			return copy;
		}

		#endregion
	}
}
