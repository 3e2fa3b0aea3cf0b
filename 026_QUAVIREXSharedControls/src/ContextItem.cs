using System;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Pairs a display name with an id; the name can change but the id is fixed at construction.
    /// </summary>
    public class ContextItem
    {
        #region Fields
        private string _name;
        private Guid _id;
        #endregion  // Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextItem"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="id">The id.</param>
        public ContextItem(string name, Guid id)
        {
            _name = name;
            _id = id;
        }
        #endregion  // Constructors

        #region Properties -- Public
        public string Name 
        {
            get { return _name; } 
            set { _name = value; } 
        }

        public Guid Id
        {
            get { return _id; }
        }
        #endregion  // Properties -- Public
    }
}
