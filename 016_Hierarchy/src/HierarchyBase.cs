/*
 * Holds the state shared by every tree node: table id and Guid, text, item type, parent, cached
 * children, order among siblings and database id. Subclasses supply loading, saving and pasting.
 * The reordering methods here move a node among siblings of its own type by adjusting
 * OrderOnParent values and saving each change through the subclass Update. Children stay null
 * until a subclass loads them. Sibling lists come from the parent's GetChildren, so reordering
 * needs a non-null parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hierarchy
{
    public abstract class HierarchyBase : IItem, IReorderable
    {
        /// <summary>
        /// Row id in the node's table, exposed as TableId; the Guid below is the public Id.
        /// </summary>
        protected int _id;
        protected string _name;
        protected string _description;
        protected Guid _guid;
        protected enItemType _type;
        /// <summary>
        /// Null means not loaded yet; subclasses fill it on demand.
        /// </summary>
        protected List<IItem> _children;
        protected IItem _parent;
        /// <summary>
        /// Position among same-type siblings, expected to run 0..n-1.
        /// </summary>
        protected int _orderOnParent;
        protected int _dbID;
        protected bool _exporting;

        public HierarchyBase(string name, string description, int id, Guid guid, IItem parent, int orderOnParent, int dbID)
        {
            _name = name;
            _description = description;
            _id = id;
            _guid = guid;
            _parent = parent;
            _orderOnParent = orderOnParent;
            _dbID = dbID;
            _children = null;
        }

        public Guid Id
        {
            get { return _guid; }
            set { _guid = value; }
        }

        internal int TableId
        {
            get { return _id; }
            set { _id = value; }
        }

        public virtual string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public enItemType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public int DatabaseID
        {
            get { return _dbID; }
        }

        public List<IItem> Children
        {
            get { return _children; }
            set { _children = value; }
        }

        public IItem Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        public int OrderOnParent
        {
            get { return _orderOnParent; }
            set { _orderOnParent = value; }
        }


        protected bool _visibleInHierarchy = true;

        public bool VisibleInHierarchy
        {
            get { return _visibleInHierarchy; }
            set { _visibleInHierarchy = value; }
        }

        public abstract int ImageIndex { get; }

        public abstract void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd);

        public abstract void Update();

        public abstract void Refresh();

        public virtual void VerifyChildOrder()
        {
            // Can be overridden for folders/companies which contain children
        }

        public abstract IItem Paste(IItem destination, enCutCopyType type);

        public abstract List<IItem> GetChildren();

        /// <summary>
        /// Moves this node one place earlier, or to the first place, among siblings of its own
        /// type; a node at order 0 is left as is. Each sibling's list index is taken as its order.
        /// Example: moving the node at order 2 to first raises siblings 0 and 1 to 1 and 2 and sets
        /// this node to 0. A single step instead swaps orders with the sibling at index 1.
        /// </summary>
        public void MoveUp(bool moveToFirst)
        {
            List<HierarchyBase> objects = new List<HierarchyBase>();

            // Get our parent's children which are the same type as us
            foreach (IItem item in _parent.GetChildren())
            {
                if (item.Type == _type)
                {
                    objects.Add((HierarchyBase)item);
                }
            }

            if (_orderOnParent > 0)
            {
                if (moveToFirst)
                {
                    // increment all previous siblings
                    for (int i = 0; i < _orderOnParent; i++)
                    {
                        // Stops early if this node's order runs past the sibling list.
                        if (i >= objects.Count)
                        {
                            break;
                        }

                        HierarchyBase base1 = objects[i];
                        base1.OrderOnParent++;
                        base1.Update();
                    }

                    // set our own order to 0
                    _orderOnParent = 0;
                    Update();
                }
                else
                {
                    // decrement us and increment the guy we're switching with
                    _orderOnParent--;
                    Update();
                    HierarchyBase base2 = objects[_orderOnParent];
                    base2.OrderOnParent++;
                    base2.Update();
                }
            }
        }

        /// <summary>
        /// Mirrors MoveUp toward the end; a node that is already last is left as is. For moveToLast
        /// the loop starts at this node's own index, so it decrements itself too before its order
        /// is overwritten. Example: moving the node at 1 of 4 to last gives the siblings at 2 and 3
        /// the orders 1 and 2, and itself 3.
        /// </summary>
        public void MoveDown(bool moveToLast)
        {
            List<HierarchyBase> objects = new List<HierarchyBase>();

            // Get our parent's children which are the same type as us
            foreach (IItem item in _parent.GetChildren())
            {
                if (item.Type == _type)
                {
                    objects.Add((HierarchyBase)item);
                }
            }

            if (_orderOnParent < (objects.Count - 1))
            {
                if (moveToLast)
                {
                    // decrement all following siblings
                    for (int i = _orderOnParent; i < objects.Count; i++)
                    {
                        HierarchyBase base1 = objects[i];
                        base1.OrderOnParent--;
                        base1.Update();
                    }

                    _orderOnParent = (objects.Count - 1);
                    Update();
                }
                else
                {
                    // increment us and decrement the guy we're switching with
                    _orderOnParent++;
                    Update();

                    HierarchyBase base2 = objects[_orderOnParent];
                    base2.OrderOnParent--;
                    base2.Update();
                }
            }
        }

        /// <summary>
        /// Recursively tries baseName, then baseName (2), (3) and so on, comparing
        /// case-insensitively, and returns the first candidate not in listNames. Indexes 0 and 1
        /// both test the bare name, so the first suffix is (2). Example: with Report and report (2)
        /// present, starting at 0 returns Report (3).
        /// </summary>
        public static string FindUniqueNameUnderParent(string baseName, int index, List<string> listNames)
        {
            string nameToCheck = baseName;
            if (index > 1)
            {
                nameToCheck = baseName + " (" + index + ")";
            }

            bool isUnique = true;

            foreach (string name in listNames)
            {
                if (nameToCheck.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    isUnique = false;
                    break;
                }
            }

            if (isUnique)
            {
                return nameToCheck;
            }

            ++index;
            return FindUniqueNameUnderParent(baseName, index, listNames);
        }

        /// <summary>
        /// Returns -1 for every node.
        /// </summary>
        public long SizeOnDisk { get { return -1L; } }

        /// <summary>
        /// Searches jobs first, then measurement locations, for the Guid within the company. type
        /// reports which one matched, and is null together with a null result.
        /// </summary>
        public static IItem FindRecordingParentFromId(Guid id, IItem company, out enItemType? type)
        {
            IItem ret = Job.FindFromId(id, company);
            if (ret != null)
            {
                type = enItemType.Job;
                return ret;
            }
            
            ret = MeasurementLocation.FindFromId(id, company);
            if (ret != null)
            {
                type = enItemType.MeasurementLocation;
                return ret;
            }

            type = null;
            return null;
        }

        /// <summary>
        /// Returns the parent's children of the given type as IReorderable; each must implement
        /// that interface, or the cast throws. A DeviceRoot request returns an empty list, so
        /// nothing of that type is reordered.
        /// </summary>
        public List<IReorderable> GetSiblings(enItemType enItemType)
        {
            if (enItemType == Hierarchy.enItemType.DeviceRoot)
            {
                return new List<IReorderable>();
            }

            return _parent.GetChildren()
                .Where(x => x.Type == enItemType)
                .Select(x => (IReorderable)x)
                .ToList();
        }

        /// <summary>
        /// Sorts same-type siblings by their current order and renumbers them 0..n-1, saving only
        /// the changed ones. Example: orders 0, 3, 7 become 0, 1, 2. Equal orders keep their list
        /// order because OrderBy is stable.
        /// </summary>
        public void ResetOrderValuesBasedOnCurrentOrder()
        {
            var siblings = GetSiblings(Type)
                .OrderBy(x => x.OrderOnParent)
                .ToList();

            for (int i = 0; i < siblings.Count; i++)
            {
                if (siblings[i].OrderOnParent != i)
                {
                    siblings[i].OrderOnParent = i;
                    siblings[i].Update();
                }
            }
        }
    }
 }
