using Hierarchy;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hierarchy
{
	/// <summary>
	/// Base for tree nodes that stand for one trigger on a monitoring device; a trigger is always a
	/// leaf, so it has no children.
	/// </summary>
	public abstract class TriggerBase : IItem, IReorderable
	{
		#region Class Members

		protected Asset _parentAsset;
		protected int _orderOnParent;

		#endregion

		#region Abstract Methods

		public abstract void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd);
		public abstract IItem Paste(IItem destination, enCutCopyType type);
		public abstract void Refresh();
		public abstract void Update();
		public abstract void AssociateWithAsset(Asset asset);
		public abstract void RemoveAssociation();

		#endregion

		#region Constructors

		/// <summary>
		/// The order on parent is kept as given and is not checked against the sibling list until a
		/// move or a reset runs.
		/// </summary>
		public TriggerBase(string name, string description, enItemType itemType,
			QUAVIREX.Common.enTriggerTypeDetail triggerTypeDetail,
			bool enabled, bool complex, Guid guid, IItem parentDevice, Asset parentAsset,
			IItem camera, int orderOnParent)
		{
			this.Id = guid;
			this.Name = name;
			this.Description = description;
			this.Type = itemType;
			this.TriggerTypeDetail = triggerTypeDetail;
			this.Enabled = enabled;
			this.Complex = complex;
			this.Parent = parentDevice;
			_parentAsset = parentAsset;
			this.Camera = camera;
			_orderOnParent = orderOnParent;
		}

		#endregion

		#region IItem Implementation

		public Guid Id { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public enItemType Type { get; set; }

		public List<IItem> Children
		{
			get { return null; }
			set { }
		}

		public IItem Parent { get; set; }

		public Asset ParentAsset
		{
			get { return _parentAsset; }
		}

		public IItem Camera { get; set; }

		/// <summary>
		/// A trigger has no row id of its own here; it reports its parent device's id, or -1 when
		/// it has no parent.
		/// </summary>
		public int DatabaseID
		{
			get
			{
				if (Parent == null)
					return -1;

				return Parent.DatabaseID;
			}
		}

		public int ImageIndex
		{
			get
			{
				// Each kind maps to an image list slot for its enabled and disabled state; Sensor
				// and Active share slots, and a kind with no entry throws instead of showing a
				// blank icon.
				switch (TriggerTypeDetail)
				{
					case QUAVIREX.Common.enTriggerTypeDetail.Presence:
						return (Enabled) ? 33 : 39;
					case QUAVIREX.Common.enTriggerTypeDetail.PresenceBeam:
						return Enabled ? 66 : 66;
					case QUAVIREX.Common.enTriggerTypeDetail.PresenceBeamFilled:
						return Enabled ? 76 : 77;
					case QUAVIREX.Common.enTriggerTypeDetail.Laser:
						return (Enabled) ? 34 : 40;
					case QUAVIREX.Common.enTriggerTypeDetail.Sensor:
					case QUAVIREX.Common.enTriggerTypeDetail.Active:
						return (Enabled) ? 35 : 41;
					case QUAVIREX.Common.enTriggerTypeDetail.Timer:
						return (Enabled) ? 52 : 53;
					case QUAVIREX.Common.enTriggerTypeDetail.Edge:
						return (Enabled) ? 61 : 62;
					case QUAVIREX.Common.enTriggerTypeDetail.VariableDuration:
						return (Enabled) ? 81 : 82;
					case QUAVIREX.Common.enTriggerTypeDetail.Complex:
						return (Enabled) ? 83 : 84;
					default:
						throw new InvalidOperationException(string.Format("No specified image index for {0}", TriggerTypeDetail));
				}
			}
		}

		public int TriggerID { get; set; }

		public QUAVIREX.Common.enTriggerTypeDetail TriggerTypeDetail { get; set; }

		public int OrderOnParent
		{
			get { return _orderOnParent; }
			set { _orderOnParent = value; }
		}

		public bool Enabled { get; set; }

		public bool Complex { get; set; }

		public bool Deleted { get; set; }

		public List<IItem> GetChildren()
		{
			return new List<IItem>();
		}

		/// <summary>
		/// A trigger is a leaf, so there is no child order to check.
		/// </summary>
		public void VerifyChildOrder()
		{
		}

		public long SizeOnDisk
		{
			get { return -1; }
		}

		/// <summary>
		/// Plain triggers are searched before complex ones, so a plain trigger wins if both share
		/// an id; null means neither matched.
		/// </summary>
		public static TriggerBase FindTriggerFromId(Guid id, IItem company)
		{
			TriggerBase trigger = Trigger.FindTrigger(id, company);
			if (trigger == null)
				trigger = ComplexTrigger.FindComplexTrigger(id, company);

			return trigger;
		}

		#endregion

		#region IReorderable Implementation

		/// <summary>
		/// Siblings are always taken from the group of this trigger's own type and sorted by order, so orders are
		/// assumed to run 0..n-1 with no gaps.
		/// </summary>
		public void MoveUp(bool moveToFirst)
		{
			List<IReorderable> theSiblings = GetSiblings(Type).OrderBy(x => x.OrderOnParent).ToList();

			if (_orderOnParent <= 0)
				return;

			if (moveToFirst)
			{
				//We want to move this task to the very first item so loop through the siblings on the desired destination and update their order
				for (int i = 0; i < _orderOnParent; i++)
				{
					if (i >= theSiblings.Count)
						break;

					IReorderable sib = theSiblings[i];
					sib.OrderOnParent++;
					sib.Update();
				}
				_orderOnParent = 0;
				Update();
			}
			else
			{
				// Swap with the neighbour above: after the decrement the neighbour sits at the new
				// index, e.g. moving from 3 takes 2 and pushes that sibling to 3.
				_orderOnParent--;
				Update();

				//Show its new parent who's the boss
				IReorderable conflict = theSiblings[_orderOnParent]; //This is the new sibling that needs to have its order updated
				conflict.OrderOnParent++;
				conflict.Update();
			}
		}

		public void MoveDown(bool moveToLast)
		{
			List<IReorderable> theSiblings = GetSiblings(Type).OrderBy(x => x.OrderOnParent).ToList();

			// Nothing happens when this is already last, e.g. at 4 of 5 siblings.
			if (_orderOnParent >= theSiblings.Count - 1) //Is this object already the last item so cant be moved down?
				return;

			if (moveToLast)
			{
				//We want to move this task to the very last item so loop through the siblings on the desired destination and update their order to move them up
				for (int i = _orderOnParent; i < theSiblings.Count; i++)
				{
					IReorderable sib = theSiblings[i];
					sib.OrderOnParent--;
					sib.Update();
				}
				_orderOnParent = (theSiblings.Count - 1);
				Update();
			}
			else
			{
				_orderOnParent++;
				Update();

				//Show its new parent who's the boss
				IReorderable conflict = theSiblings[_orderOnParent]; //This is the new sibling that needs to have its order updated
				conflict.OrderOnParent--;
				conflict.Update();
			}
		}

		/// <summary>
		/// Returns null when the parent gives no children or has no trigger container, so the
		/// callers' sorting will throw in that case.
		/// </summary>
		public List<IReorderable> GetSiblings(enItemType enItemType)
		{
			List<IItem> parentsChildren = Parent.GetChildren();
			if (parentsChildren == null)
				return null;

			IItem triggerContainer = parentsChildren.Find(x => x is TriggerContainer);
			if (triggerContainer == null)
				return null;

			return triggerContainer.Children.Where(y => y.Type == enItemType).Select(x => (IReorderable)x).ToList();
		}

		/// <summary>
		/// Closes gaps left by deletes by renumbering siblings of the same type 0..n-1, saving only
		/// the ones whose value changed.
		/// </summary>
		public void ResetOrderValuesBasedOnCurrentOrder()
		{
			List<IReorderable> theSiblings = GetSiblings(Type).OrderBy(x => x.OrderOnParent).ToList();
			for (int i = 0; i < theSiblings.Count; i++)
			{
				if (theSiblings[i].OrderOnParent != i)
				{
					theSiblings[i].OrderOnParent = i;
					theSiblings[i].Update();
				}
			}
		}

		#endregion

		#region Common Functions

		/// <summary>
		/// Returns -1 when no device row has this Guid; only the first matching row is read.
		/// </summary>
		protected static int FindParentID(System.Data.SQLite.SQLiteConnection conn, IItem destination)
		{
			int ret = -1;

			using (System.Data.SQLite.SQLiteCommand findCommand = new System.Data.SQLite.SQLiteCommand("SELECT * FROM MonitoringDevices WHERE Guid = @guid", conn))
			{
				findCommand.Parameters.AddWithValue("@guid", destination.Id.ToString());
				using (System.Data.SQLite.SQLiteDataReader reader = findCommand.ExecuteReader())
				{
					// Read is called before HasRows, so the column is read from the first row
					// whenever one exists.
					reader.Read();
					if (reader.HasRows)
						ret = int.Parse(reader["DeviceID"].ToString());
				}
			}

			return ret;
		}

		protected static int FindCameraID(System.Data.SQLite.SQLiteConnection conn, IItem destination)
		{
			int ret = -1;

			using (System.Data.SQLite.SQLiteCommand findCommand = new System.Data.SQLite.SQLiteCommand("SELECT * FROM MonitoringCameras WHERE Guid = @guid", conn))
			{
				findCommand.Parameters.AddWithValue("@guid", destination.Id.ToString());
				using (System.Data.SQLite.SQLiteDataReader reader = findCommand.ExecuteReader())
				{
					reader.Read();
					if (reader.HasRows)
						ret = int.Parse(reader["CameraID"].ToString());
				}
			}

			return ret;
		}

		#endregion

		#region Legacy

		public bool VisibleInHierarchy
		{
			get { return true; }
			set { }
		}

		#endregion
	}
}
