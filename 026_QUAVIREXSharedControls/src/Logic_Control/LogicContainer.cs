/*
 * Owns the root of a logic tree and edits it in place. Each new condition becomes a LogicElement
 * leaf: it is appended to a block, wrapped in a new one-element sub-block, or combined with the
 * whole current tree under a new root. Removal first finds the target's parent by a depth-first
 * reference search from the root. Removing a block can collapse a parent that would be left with
 * one child. A target that is not found under the root is ignored.
 */
namespace QUAVIREX.Shared.Controls.Logic_Control {
    using QUAVIREX.Common.ComplexTriggers;
    using System.Collections.Generic;

    public class LogicContainer {
        #region Constructor

        public LogicContainer() {
            ContainerLogicBlock = new LogicBlock();
        }

        #endregion Constructor

        #region Properties

        public LogicBlock ContainerLogicBlock { get; set; }

        #endregion Properties

        #region Functions

        public void ClearLogic() {
            ContainerLogicBlock = new LogicBlock();
        }

        /// <summary>
        /// Grows the tree upward: the current root and the new element become the two children of a
        /// fresh root with the default And operator. Example: root R=[a, b] plus new element c
        /// gives [R, c], so the existing conditions stay grouped as one entity.
        /// </summary>
        public void OutermostAdd(LogicMeasurement measurement, enSimpleTriggerMathOperator mathOperator, double value) {
            LogicBlock lbNew = new LogicBlock();
            lbNew.AddEntity(ContainerLogicBlock);

            LogicElement le = new LogicElement(measurement, mathOperator, value);
            lbNew.AddEntity(le);

            ContainerLogicBlock = lbNew;
        }

        public void AddToExistingBlock(LogicBlock logicBlock, LogicMeasurement measurement, enSimpleTriggerMathOperator mathOperator, double value) {
            LogicElement le = new LogicElement(measurement, mathOperator, value);
            logicBlock.AddEntity(le);
        }

        /// <summary>
        /// Wraps the element in its own new block before appending it. The group starts with one
        /// child and its own And operator, which can later be changed apart from logicBlock's.
        /// </summary>
        public void AddGroup(LogicBlock logicBlock, LogicMeasurement measurement, enSimpleTriggerMathOperator mathOperator, double value) {
            LogicElement le = new LogicElement(measurement, mathOperator, value);
            LogicBlock lb = new LogicBlock();
            lb.AddEntity(le);
            logicBlock.AddEntity(lb);
        }

        /// <summary>
        /// The element must sit in the tree under ContainerLogicBlock; if no parent is found
        /// nothing happens. Removal may leave the parent block empty.
        /// </summary>
        public void RemoveLogicElement(LogicElement le) {
            var lbParent = FindParentLogicBlock(le, ContainerLogicBlock);
            if (lbParent != null) {
                lbParent.GetListEntities().Remove(le as ILogicEntity);
            }
        }

        public void RemoveLogicBlock(LogicBlock lb) {
            LogicBlock lbParent = FindParentLogicBlock(lb, ContainerLogicBlock);
            if (lbParent != null) {
                var list = lbParent.GetListEntities();

                // With three or more children the block still has at least two after removal, so
                // no restructuring is needed.
                if (list.Count > 2) {
                    list.Remove(lb);
                }
                else if (list.Count == 2)   // will need to move the remaining child up a level
                {
                    list.Remove(lb);
                    // The parent now has one child, so that child replaces the parent in the
                    // grandparent's list at the same position. Example: root [e1, G] with G=[e2,
                    // H]; removing H leaves G=[e2], and the root becomes [e1, e2].
                    var lbGrandparent = FindParentLogicBlock(lbParent, ContainerLogicBlock);
                    if (lbGrandparent != null) {
                        var grandparentEntities = lbGrandparent.GetListEntities();

                        // The index is found by reference comparison. If the parent is not a
                        // direct child, i stays -1 and nothing is replaced.
                        int i = -1;
                        for (int j = 0; j < grandparentEntities.Count; j++) {
                            if (grandparentEntities[j] == lbParent) {
                                i = j;
                                break;
                            }
                        }
                        if (i >= 0) {
                            grandparentEntities[i] = list[0];
                        }
                    }
                    else {
                        // A null grandparent here means the parent is the root itself, whose list
                        // is the same list just shortened. If the lone survivor is a block it
                        // becomes the new root; a lone element stays inside the existing root.
                        var ms = this.ContainerLogicBlock.GetListEntities();
                        if (ms.Count == 1) {
                            if (list[0] is LogicBlock) {
                                this.ContainerLogicBlock = list[0] as LogicBlock;
                            }
                        }
                        else {
                            int i = -1;
                            for (int j = 0; j < ms.Count; j++) {
                                if (ms[j] == lbParent) {
                                    i = j;
                                    break;
                                }
                            }
                            if (i >= 0) {
                                ms[i] = list[0];
                            }
                        }
                    }
                }
                else {
                    // A parent with one child or none just loses it, which can leave an empty
                    // block in the tree.
                    list.Remove(lb);
                }
            }
        }

        #endregion Functions

        #region Private Functions

        /// <summary>
        /// Depth-first search for the block whose direct children include logicEntity, compared by
        /// reference; the first match in list order wins. Returns null when the entity is not under
        /// parentLogicBlock, including when it is parentLogicBlock itself.
        /// </summary>
        private LogicBlock FindParentLogicBlock(ILogicEntity logicEntity, LogicBlock parentLogicBlock) {
            foreach (ILogicEntity le in parentLogicBlock.GetListEntities()) {
                if (le == logicEntity) {
                    return parentLogicBlock;
                }

                if (le is LogicBlock) {
                    var lb = FindParentLogicBlock(logicEntity, le as LogicBlock);
                    if (lb != null) {
                        return lb;
                    }
                }
            }

            return null;
        }

        #endregion Private Functions
    }
}
