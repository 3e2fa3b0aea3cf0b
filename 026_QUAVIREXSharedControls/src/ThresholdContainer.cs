using LorraRex;

namespace QUAVIREX.Shared.Controls {
    /// <summary>
    /// Holds the current low/high thresholds plus one saved snapshot used for undo.
    /// </summary>
    public class ThresholdContainer {
        private bool _thresholdEditActive;
        private int _threshold_low;
        private int _threshold_high;
        /// <summary> Mode that established the current threshold values. Default is Basic. </summary>
        private ThresholdSetMode _threshold_setBy;

        private bool _dirty;
        private int _savedLow;
        private int _savedHigh;
        private ThresholdSetMode _savedSetBy;
        public event ThresholdChangedHandler ThresholdChanged;
        public event ThresholdEditChangedHandler ThresholdEditChanged;
        public ThresholdContainer() {
            _threshold_low  = ThresholdMapping.THRESHOLD_MIN;
            _threshold_high = ThresholdMapping.THRESHOLD_MAX;
            _threshold_setBy = ThresholdSetMode.Basic;
        }

        // -------------------------------------------------------------------------
        // Read-only accessors
        // -------------------------------------------------------------------------

        /// <summary> Lower threshold value. </summary>
        public int ThresholdLow  => _threshold_low;

        /// <summary> Upper threshold value. </summary>
        public int ThresholdHigh => _threshold_high;

        /// <summary> Which mode last established the active threshold values. </summary>
        public ThresholdSetMode ThresholdSetBy => _threshold_setBy;

        // -------------------------------------------------------------------------
        // Mutation
        // -------------------------------------------------------------------------

        /// <summary> Updates thresholds and fires ThresholdChanged. </summary>
        public void UpdateMapping(int low, int high, ThresholdSetMode setBy) {
            // No range or ordering check is made here; low may exceed high or fall outside
            // THRESHOLD_MIN..THRESHOLD_MAX. The container is marked dirty even when the values
            // equal the current ones.
            _threshold_setBy = setBy;
            _threshold_low   = low;
            _threshold_high  = high;
            // Dirty is set before the event fires so handlers already see IsDirty as true.
            _dirty = true;
            ThresholdChanged?.Invoke(this);
        }

        /// <summary>
        /// Restores thresholds to factory defaults.
        /// Fires ThresholdChanged only if values actually changed.
        /// </summary>
        public void Reset() {
            // The check ignores the set mode, so thresholds already at the defaults keep a
            // non-Basic mode, stay clean and raise no event.
            if (_threshold_low != ThresholdMapping.THRESHOLD_MIN ||
                _threshold_high != ThresholdMapping.THRESHOLD_MAX) {
                _threshold_setBy = ThresholdSetMode.Basic;
                _threshold_low   = ThresholdMapping.THRESHOLD_MIN;
                _threshold_high  = ThresholdMapping.THRESHOLD_MAX;
                _dirty = true;
                ThresholdChanged?.Invoke(this);
            }
        }

        public bool ThresholdEditActive {
            get => _thresholdEditActive;
            set
            {
                // The event fires on every set, including when the value does not change.
                _thresholdEditActive = value;
                ThresholdEditChanged?.Invoke(this, _thresholdEditActive);
            }
        }

        public bool IsDirty {
            get => _dirty;
            // Only code in the same assembly can clear or set the flag directly.
            internal set => _dirty = value;
        }

        // -------------------------------------------------------------------------
        // Dirty / undo
        // -------------------------------------------------------------------------

        /// <summary>
        /// Snapshots current threshold values and clears the dirty flag.
        /// </summary>
        public void SaveState() {
            _savedLow    = _threshold_low;
            _savedHigh   = _threshold_high;
            _savedSetBy  = _threshold_setBy;
            // Only the values are snapshotted here; no event fires, and edit-active state is
            // neither saved nor restored.
            _dirty       = false;
        }

        /// <summary>
        /// Restores thresholds to the last committed snapshot and fires ThresholdChanged.
        /// </summary>
        public void RestoreState() {
            _threshold_low   = _savedLow;
            _threshold_high  = _savedHigh;
            _threshold_setBy = _savedSetBy;
            _dirty           = false;
            ThresholdChanged?.Invoke(this);
        }

        /// <summary>Returns true if thresholds are at factory defaults.</summary>
        public bool IsDefault() =>
            _threshold_low  == ThresholdMapping.THRESHOLD_MIN &&
            _threshold_high == ThresholdMapping.THRESHOLD_MAX;

        // -------------------------------------------------------------------------
        // Delegate
        // -------------------------------------------------------------------------

        public delegate void ThresholdChangedHandler(object sender);
        public delegate void ThresholdEditChangedHandler(object sender, bool editActive);
    }
}
