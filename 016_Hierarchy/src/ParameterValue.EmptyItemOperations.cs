using System;
using System.Collections.Generic;
using QUAVIREX.Common;


namespace Hierarchy {
    /// <summary>
    /// The IItem operations of a parameter value. A value lives inside its collection's XML blob
    /// and has no table row of its own, so these change nothing in the database.
    /// </summary>
    public partial class ParameterValue {
        /// <summary>
        /// There is no row to remove; values go with their collection.
        /// </summary>
        public void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd) { }

        /// <summary>
        /// Values are not pasted on their own; returns null.
        /// </summary>
        public IItem Paste(IItem destination, enCutCopyType type) { return null; }

        /// <summary>
        /// There is no row to read again; the value is rebuilt when its collection lists its children.
        /// </summary>
        public void Refresh() { }

        /// <summary>
        /// There is no row to write; the collection writes the blob.
        /// </summary>
        public void Update() { }

        /// <summary>
        /// A value has no children.
        /// </summary>
        public void VerifyChildOrder() { }
    }
}
