using System;
using System.Collections.Generic;

namespace Hierarchy
{
	/// <summary>
	/// Groups all of a device's triggers under one node; it gets a new Guid on every construction,
	/// so its Id is not stable between loads.
	/// </summary>
	public class TriggerContainer : HierarchyBase
	{
		#region Constructors

		public TriggerContainer(string name, string description, int id, IItem parent)
			: base(name, description, id, Guid.NewGuid(), parent, 0, parent.DatabaseID)
		{
			_type = enItemType.Trigger;
			ImageIndex = 58;
		}

		#endregion

		#region Overridden Methods

		public override int ImageIndex { get; }

		/// <summary>
		/// Children are loaded once and cached; later changes in the database only show once the
		/// cache is cleared. The order of kinds added here is the order they appear in the tree.
		/// </summary>
		public override List<IItem> GetChildren()
		{
			if (_children == null)
			{
				_children = new List<IItem>();
				_children.AddRange(Trigger.GetROITriggers(Parent));
				_children.AddRange(Trigger.GetSpotTriggers(Parent));
				_children.AddRange(Trigger.GetExternalSensorTriggers(Parent));
				_children.AddRange(Trigger.GetTimerTriggers(Parent));
				_children.AddRange(Trigger.GetEdgeTriggers(Parent));
				_children.AddRange(Trigger.GetProductionCountTriggers(Parent));
				_children.AddRange(ComplexTrigger.GetComplexTriggers(Parent, false));
				_children.AddRange(VariableDurationTrigger.GetVariableDurationTriggers(Parent));
			}
			return _children;
		}

		/// <summary>
		/// The container has no row of its own: deleting it deletes every trigger it holds.
		/// </summary>
		public override void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
		{
			foreach (IItem trigger in GetChildren())
			{
				trigger.Delete(removeType, dcd);
			}
			_children = null;
		}

		/// <summary>
		/// The container belongs to its device and is not pasted elsewhere; nothing changes.
		/// </summary>
		public override IItem Paste(IItem destination, enCutCopyType type)
		{
			return null;
		}

		/// <summary>
		/// Drops the cached children so the next GetChildren reads them again.
		/// </summary>
		public override void Refresh()
		{
			_children = null;
		}

		/// <summary>
		/// The container has no row of its own, so there is nothing to write.
		/// </summary>
		public override void Update()
		{
		}

		#endregion
	}
}
