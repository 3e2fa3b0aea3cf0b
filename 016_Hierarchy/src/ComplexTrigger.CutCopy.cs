using System;
using QUAVIREX.Common;

namespace Hierarchy
{
	public partial class ComplexTrigger
	{
		#region Cut/Copy

		/// <summary>
		/// Moves the trigger's row to the destination device and makes that device its parent.
		/// </summary>
		private void Move(IItem destination)
		{
			using (var conn = new System.Data.SQLite.SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
			{
				conn.Open();
				using (var cmd = new System.Data.SQLite.SQLiteCommand("UPDATE ComplexTriggers SET ParentDeviceID = @Parent WHERE ComplexTriggerID = @Id", conn))
				{
					cmd.Parameters.AddWithValue("@Parent", FindParentID(conn, destination));
					cmd.Parameters.AddWithValue("@Id", ComplexTriggerID);
					cmd.ExecuteNonQuery();
				}
			}

			Parent = destination;
		}

		/// <summary>
		/// A copy under the destination device with a new Guid and the same camera, expression and
		/// metadata; null when the destination is not a monitoring device or the insert fails.
		/// </summary>
		private IItem Copy(IItem destination)
		{
			return CreateComplexTrigger(destination, Camera, Name, Description, Enabled, Guid.NewGuid(), ExpressionContainer, TriggerMetadata, IsVariableDurationTriggerComponent);
		}

		#endregion
	}
}
