using System;
using System.Collections.Generic;
using QUAVIREX.Common;

namespace Hierarchy {
    /// <summary>
    /// The IItem operations of a parameter collection that the database does not need.
    /// </summary>
    public partial class ParameterCollection {
        /// <summary>
        /// A collection stays with the measurement it was taken for; nothing changes and null is returned.
        /// </summary>
        public IItem Paste(IItem destination, enCutCopyType type) { return null; }

        /// <summary>
        /// The values are ordered by their time stamps, not by a child order, so there is nothing to check.
        /// </summary>
        public void VerifyChildOrder() { }
    }
}
