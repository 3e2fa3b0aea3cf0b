/**
*   @brief FilterDefinition class definition, most often used to define highend/lowpass filters.
*/
using System;

using QUAVIREX.Common;

namespace ImageAccess
{
    /// <summary>
    /// Marked serializable, so under binary serialization the private fields, not the properties,
    /// carry the state.
    /// </summary>
    [Serializable]
    public class FilterDefinition
    {
        private enFilterType _type;

        private float _lowCutoff;
        private float _highCutoff;

        /// <summary>
        /// Leaves the type at its enum's zero value and both cutoffs at 0 until the properties are
        /// set.
        /// </summary>
        public FilterDefinition()
        {
            // Empty Constructor for serialization
        }

        /// <summary>
        /// Stores the cutoffs as given; nothing checks that lowCutoff is below highCutoff or that
        /// either is positive.
        /// </summary>
        public FilterDefinition(enFilterType type, float lowCutoff, float highCutoff)
        {
            this._type = type;
            this._lowCutoff = lowCutoff;
            this._highCutoff = highCutoff;
        }

        public enFilterType Type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
            }
        }

        public float LowCutoff
        {
            get
            {
                return this._lowCutoff;
            }
            set
            {
                this._lowCutoff = value;
            }
        }

        public float HighCutoff
        {
            get
            {
                return this._highCutoff;
            }
            set
            {
                this._highCutoff = value;
            }
        }
    }
}
