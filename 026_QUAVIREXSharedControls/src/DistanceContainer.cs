/*
 * Keeps the in-memory list of distance markers for one recording and converts it to and from the
 * RecordingDistance records of a distance store. LoadFromDb and LoadDistances fill the list,
 * converting values into the container's current units. StoreToDb writes the list back and updates
 * the recording. Edits, unit changes, rotation and remapping change the list in place and set the
 * dirty flag, and most of them raise events for observers. Marker locations pass through the
 * rotate helpers against OriginalSize, so OriginalSize and RotateMode must be set before locations
 * are rotated.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;

using Hierarchy;
using QUAVIREX.Common;
using LorraRex;

using DrawingIcon = System.Drawing.Icon;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Holds a list of distances for a single recording.
    /// Also holds the default distance to use when a new distance or rolling distance is added.
    /// </summary>
    public class DistanceContainer
    {
        private QUAVIREX_log _logger;

        private Recording _recording;
        private RecordingDistanceContainer _recDistanceContainer;
        private List<Distance> _listDistances;
        /// <summary>
        /// Set by edits and cleared after a load or store; read through IsDirty.
        /// </summary>
        private bool _dirty;
        private bool _distanceEditActive;
        private double _defaultDistance;
        /// <summary>
        /// The units that every Distance.Value in the list is expressed in. Loading converts into
        /// these units, and StoreToDb tags records with them.
        /// </summary>
        private enDistanceUnits _distanceUnits;

        /// <summary>
        /// The frame size that RotatedPoint and UnrotatedPoint rotate against; it starts empty.
        /// </summary>
        private System.Drawing.Size _originalSize = Size.Empty;
        private RotateFlipType _rotateMode;

        public DistanceContainer(QUAVIREX_log logger)
        {
            _logger = logger;
            _recording = null;
            _recDistanceContainer = null;
            _defaultDistance = 0;
            _distanceUnits = enDistanceUnits.English;

            _listDistances = new List<Distance>();
            _dirty = false;
        }

        public RotateFlipType RotateMode
        {
            get { return _rotateMode; }
            set
            {
                // Setting the same mode does nothing and leaves the dirty flag alone. Otherwise
                // each location is first unrotated with the old mode, then the mode changes, then
                // each location is rotated with the new mode. The order matters because both
                // helpers read _rotateMode.
                if (_rotateMode != value)
                {
                    foreach (Distance d in _listDistances)
                    {
                        d.Location = UnrotatedPoint(d.Location);
                    }

                    _rotateMode = value;

                    foreach (Distance d in _listDistances)
                    {
                        d.Location = RotatedPoint(d.Location);
                    }

                    _dirty = true;
                }
            }
        }

        public System.Drawing.Size OriginalSize
        {
            get => _originalSize;
            set 
            { 
                if(_originalSize != value)
                {
                    _originalSize = value;
                }
            }
        }

        public Recording RecordingStore
        {
            get { return _recording; }
            set
            {
                _recording = value;
            }
        }

        public RecordingDistanceContainer DistanceStore { get { return _recDistanceContainer; } }

        /// <summary>
        /// Replaces the store reference. With load true the in-memory list is also replaced from
        /// the store and the dirty flag is cleared. With load false the current list is kept as it
        /// is.
        /// </summary>
        public void SetDistanceStore(RecordingDistanceContainer ds, bool load = false)
        {
            _recDistanceContainer = ds;
            if (_recDistanceContainer != null && load)
            {
                LoadFromDb();
            }
        }

        public int DistancesInList { get { return _listDistances.Count; } }

        #region Distance Loading
        /// <summary>
        /// Does nothing, and leaves the dirty flag as it is, when no store is set.
        /// </summary>
        public void LoadFromDb()
        {
            if (_recDistanceContainer != null)
            {
                LoadDistances(_recDistanceContainer.Distances);
                _dirty = false;
            }
        }

        public void LoadDistances(List<RecordingDistance> listRecDist)
        {
            #region Convert Distance Units
            // The current list is discarded first, so unsaved edits are lost.
            _listDistances.Clear();

            const double mPerFt = 0.3048d;
            foreach (RecordingDistance rd in listRecDist)
            {
                double val = rd.Distance;
                // Records in the other unit system are converted: an English value is multiplied
                // by 0.3048, so 10 becomes 3.048, and an SI value is divided by 0.3048. Records
                // already in the container's units pass through unchanged.
                if (rd.DistanceUnits != _distanceUnits)
                {
                    switch (rd.DistanceUnits)
                    {
                        case enDistanceUnits.English:
                            val *= mPerFt;
                            break;

                        case enDistanceUnits.SI:
                            val /= mPerFt;
                            break;

                    }
                }
                // Each loaded Distance is bound to this container. The stored position is assigned
                // to Location directly, with no rotation applied.
                Distance newDistance = new Distance(this, rd.LocationName, rd.PinColor, val);
                newDistance.Location = rd.Position;
                if (rd.ActiveDistance)
                {
                    newDistance.Active = true;
                }
                _listDistances.Add(newDistance);
            }
            #endregion

            _dirty = false;
        }

        /// <summary>
        /// Rewrites the store from scratch: its records are cleared and one record per list entry
        /// is added, each tagged with the current units. _recording.Update is then called, so
        /// RecordingStore must be set whenever a distance store is. The dirty flag is cleared even
        /// when no store is set.
        /// </summary>
        public void StoreToDb()
        {
            if (_recDistanceContainer != null)
            {
                _recDistanceContainer.ClearDistances();
                foreach (Distance d in _listDistances)
                {
                    RecordingDistance rd = new RecordingDistance(d.Name, d.Value, _distanceUnits, d.Color, d.Active, d.Location);
                    _recDistanceContainer.AddDistance(rd);
                }
                _recording.Update();
            }
            _dirty = false;
        }
        #endregion

        #region Distance Persistence - Public Methods

        /// <summary>
        /// Adds a Distance to the list to be persisted for later use.
        /// </summary>
        /// <param name="distance">Distance to add</param>
        /// <param name="pnt">Location within the image</param>
        public void AddDistance(Distance distance, Point pnt)
        {
            // A distance at an occupied location is only traced. It is still added, so two
            // distances can share a location.
            foreach (Distance d in _listDistances)
            {
                if (d.Location == pnt)
                {
                    Trace.WriteLine("dupe!");
                }
            }

            // The passed point overwrites whatever Location the distance already had.
            distance.Location = pnt;
            _listDistances.Add(distance);
            _dirty = true;

            // DistanceAdded is raised before DistancesChanged.
            if (DistanceAdded != null)
                DistanceAdded(this, distance);

            if (DistancesChanged != null)
                DistancesChanged(this);
        }

        /// <summary>
        /// Gets or sets the default distance length used when adding a new distance
        /// </summary>
        public double DefaultDistance
        {
            get { return _defaultDistance; }
            set
            {
                // Only a real change raises DefaultDistanceChanged; the dirty flag is not touched.
                if (_defaultDistance != value)
                {
                    _defaultDistance = value;
                    if (DefaultDistanceChanged != null)
                        DefaultDistanceChanged(this);
                }
            }
        }

        public enDistanceUnits DistanceUnits
        {
            get { return _distanceUnits; }
            set
            {
                if (_distanceUnits != value)
                {
                    const double mPerFt = 0.3048d;
                    // The factor is chosen from the old units before they are replaced. Leaving
                    // English multiplies by 0.3048, so 10 becomes 3.048; any other old unit
                    // divides by 0.3048.
                    double factor = (_distanceUnits == enDistanceUnits.English) ? mPerFt : (1 / mPerFt);
                    _distanceUnits = value;
                    foreach (var d in _listDistances)
                    {
                        d.Value *= factor;
                    }

                    _dirty = true;

                    // The handler's sender argument receives the new units value, not this
                    // container.
                    if (DistanceUnitsChanged != null)
                        DistanceUnitsChanged(_distanceUnits);
                }
            }
        }

        /// <summary>
        /// Gets the list of Distance objects for the current Recording.
        /// </summary>
        /// <returns>List of Distance objects</returns>
        public List<Distance> GetDistances()
        {
            // Returns the live list, so changes made through it bypass the dirty flag and the
            // events.
            return _listDistances;
        }

        /// <summary>
        /// Removes all Distance objects for the current Recording.
        /// Note: Does not persist until StoreToDb is called.
        /// </summary>
        /// <param name="clearDb">clear the database distance store</param>
        public void ClearDistances(bool clearDb)
        {
            // With clearDb false only the in-memory list is emptied. With clearDb true the store's
            // records are cleared at once as well, but the recording itself is updated only by
            // StoreToDb.
            _listDistances.Clear();
            _dirty = true;
            if (clearDb && _recDistanceContainer != null)
            {
                _recDistanceContainer.ClearDistances();
            }

            if (DistancesChanged != null)
                DistancesChanged(this);
        }

        public bool DistancesPresent()
        {
            // True only when at least one distance is held.
            if ((_listDistances == null) || (_listDistances.Count <= 0))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Distance Editing - Public Methods

        /// <summary>
        /// Removes a Distance Marker from the list
        /// </summary>
        /// <param name="a">Distance to remove</param>
        public void RemoveDistance(Distance a)
        {
            // Marks the list dirty and raises DistancesChanged even when the distance was not in
            // the list.
            _listDistances.Remove(a);
            _dirty = true;
            if (DistancesChanged != null)
                DistancesChanged(this);
        }

        public Distance GetSelectedDistance()
        {
            // Returns the first selected distance in list order, or null when none is selected.
            foreach (Distance dist in _listDistances)
            {
                if (dist.Selected)
                {
                    return dist;
                }
            }
            return null;
        }

        public bool DistancesEditActive
        {
            get { return _distanceEditActive; }
            set
            {
                // Turning editing off deselects every selected distance. The event is raised on
                // every assignment, even when the value is unchanged.
                _distanceEditActive = value;
                if (!_distanceEditActive)
                {
                    // deselect all
                    foreach (Distance dist in _listDistances)
                    {
                        if (dist.Selected)
                        {
                            dist.Deselect();
                        }
                    }
                }

                if (DistancesEditChanged != null)
                {
                    DistancesEditChanged(this, _distanceEditActive);
                }
            }
        }

        public void SetSelectedDistance(Distance d)
        {
            // Only notifies observers; no distance's Selected state is changed here.
            if (SelectedDistanceChanged != null)
                SelectedDistanceChanged(this, d);
        }

        #region Rotated Image Methods

        #endregion

        #endregion

        #region Observer Event Definitions
        public delegate void DistancesChangedHandler(object sender);
        public delegate void DistanceUnitsChangedHandler(object sender);
        public delegate void DefaultDistanceChangedHandler(object sender);
        public delegate void DistanceAddedHandler(object sender, Distance dist);

        public delegate void DistancesEditChangedHandler(object sender, bool editActive);
        public delegate void SelectedDistanceChangedHandler(object sender, Distance seleDistance);

        public event DistanceUnitsChangedHandler DistanceUnitsChanged;
        public event DefaultDistanceChangedHandler DefaultDistanceChanged;
        public event DistancesChangedHandler DistancesChanged;
        public event DistanceAddedHandler DistanceAdded;

        public event DistancesEditChangedHandler DistancesEditChanged;
        public event SelectedDistanceChangedHandler SelectedDistanceChanged;
        #endregion

        #region ImageActionContainer implementation

        public bool IsDirty
        {
            get { return _dirty; }
            // The setter is internal, so only this assembly can set the flag directly.
            internal set
            {
                if (_dirty != value)
                {
                    _dirty = value;
                }
            }
        }

        /// <summary>
        /// Lets other types in this assembly raise DistancesChanged, since a C# event can be raised
        /// only from inside its own class.
        /// </summary>
        internal void RaiseDistancesChanged()
        {
            if (DistancesChanged != null)
                DistancesChanged(this);
        }

        /// <summary>
        /// Picks the default color used least by the current distances, comparing colors by ARGB
        /// value. Ties go to the earliest entry: with Red, Blue, Green and distances colored Red,
        /// Red, Blue, Green the counts are 2, 1, 1, so Blue is returned. A null or empty list
        /// yields Red.
        /// </summary>
        public Color NextDefaultColor(List<Color> defColors)
        {
            if ((defColors == null) || (defColors.Count <= 0))
                return Color.Red;

            int[] counts = new Int32[defColors.Count];

            for (int i = 0; i < defColors.Count; i++)
            {
                foreach (Distance dist in _listDistances)
                {
                    if (dist.Color.ToArgb().Equals(defColors[i].ToArgb()))
                    {
                        counts[i]++;
                    }
                }
            }

            int minIdx = 0;
            int minVal = counts[0];
            for (int i = 1; i < counts.Length; i++)
            {
                if (counts[i] < minVal)
                {
                    minVal = counts[i];
                    minIdx = i;
                }
            }
            return defColors[minIdx];
        }
        #endregion

        /// <summary>
        /// Returns the first distance whose value is zero or negative. Returns null when every
        /// value is positive or the list is empty.
        /// </summary>
        public Distance LocateInvalidDistance()
        {
            if (_listDistances != null)
            {
                foreach (Distance dist in _listDistances)
                {
                    if (dist.Value <= 0)
                    {
                        return dist;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first distance with an empty name, or null when there is none.
        /// </summary>
        public Distance LocateInvalidName()
        {
            if (_listDistances != null)
            {
                foreach (Distance dist in _listDistances)
                {
                    if (dist.Name.Length <= 0)
                    {
                        return dist;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Will all the distances be in a rectangle if we remap to new rectangles
        /// </summary>
        public bool WillAllDistancesMap(Rectangle orgRect, Rectangle tgtRect, Rectangle stORect)
        {
            // The region of interest is the target rectangle, narrowed to its overlap with stORect
            // when stORect is not empty.
            Rectangle roi = tgtRect;
            if (!stORect.IsEmpty)
            {
                roi.Intersect(stORect);
            }

            if (_listDistances != null)
            {
                foreach (Distance dist in _listDistances)
                {
                    // ImageLocation is taken relative to orgRect and offset by orgRect's origin,
                    // so with orgRect at (10, 20) an ImageLocation of (5, 5) is tested as (15,
                    // 25). Rectangle.Contains excludes the right and bottom edges.
                    int x = dist.ImageLocation.X + orgRect.X;
                    int y = dist.ImageLocation.Y + orgRect.Y;

                    if (!roi.Contains(x, y))
                    {
                        return false;
                    }
                }
            }
            // An empty list always maps.
            return true;
        }
        /// <summary>
        /// Remap distances when our display changes
        /// </summary>
        public void RemapDistances(Rectangle orgRect, Rectangle tgtRect, Rectangle stORect)
        {
            // Runs the same test as WillAllDistancesMap and acts on it. Distances inside the
            // region are moved to target-relative coordinates and rotated against the target size,
            // and every other distance is removed. No event is raised.
            if ((_listDistances == null) ||
                (_listDistances.Count <= 0))
                return;

            Rectangle roi = tgtRect;
            if (!stORect.IsEmpty)
            {
                roi.Intersect(stORect);
            }

            for (int i = 0; i < _listDistances.Count; i++)
            {
                Distance dist = _listDistances[i];
                //locations are now stored as unrotated
                int x = dist.ImageLocation.X + orgRect.X;
                int y = dist.ImageLocation.Y + orgRect.Y;

                if (roi.Contains(x, y))
                {
                    // Subtracting the target origin makes the point relative to tgtRect before it
                    // is rotated: with tgtRect at (100, 50), a tested point (150, 80) becomes (50,
                    // 30).
                    x -= tgtRect.X;
                    y -= tgtRect.Y;
                    dist.Location = RotatedTargetPoint(new Point(x,y), tgtRect.Size);
                }
                else
                {
                    _listDistances.RemoveAt(i);
                    // Stepping back keeps the loop on the element that slid into the removed slot.
                    i--;
                }
            }
            // The list is marked dirty even when nothing moved or was removed.
            _dirty = true;
        }

        /// <summary>
        /// Scales locations by the ratio of two binning factors, where bin__1_2 counts as 1 and any
        /// other value counts as 2. Going from bin__1_2 to another binning gives a ratio of 0.5, so
        /// (101, 40) becomes (50, 20), because Math.Round sends 50.5 to the even 50. The reverse
        /// direction doubles. Equal binnings leave points unchanged but still set the dirty flag.
        /// </summary>
        public void RemapDistances(enBinning orgBinning, enBinning tgtBinning)
        {
            if ((_listDistances == null) ||
                (_listDistances.Count <= 0))
                return;
            
            // to convert to 1:4, distances should be halved
            // to convert to 1:2, distances should be doubled
            
            float orgBin = ((orgBinning == enBinning.bin__1_2) ? 1 : 2);
            float tgtBin = ((tgtBinning == enBinning.bin__1_2) ? 1 : 2);
            float ratio = orgBin/tgtBin;

            for (int i = 0; i < _listDistances.Count; i++)
            {
                Distance dist = _listDistances[i];
                int x = (int)Math.Round(dist.Location.X * ratio);
                int y = (int)Math.Round(dist.Location.Y * ratio);
                dist.Location = new Point(x, y);
                
            }
            _dirty = true;
        }


        /// <summary>
        /// Rotates with the current mode, using OriginalSize as the frame.
        /// </summary>
        public System.Drawing.Point RotatedPoint(System.Drawing.Point p)
        {
            return RotatedPoint(p, _rotateMode);
        }

        public System.Drawing.Point RotatedPoint(System.Drawing.Point p, RotateFlipType rotateMode)
        {
            return Point.Round(QUAVIREX.Common.Helpers.RotatedPoint(p, rotateMode, _originalSize));
        }

        /// <summary>
        /// Uses the same rotation but against a size the caller supplies instead of OriginalSize;
        /// UnrotatedTargetPoint mirrors it. Every helper here rounds its result to whole pixels
        /// with Point.Round.
        /// </summary>
        public System.Drawing.Point RotatedTargetPoint(System.Drawing.Point p, System.Drawing.Size tgtSize)
        {
            return Point.Round(QUAVIREX.Common.Helpers.RotatedPoint(p, _rotateMode, tgtSize));
        }

        public System.Drawing.Point UnrotatedPoint(System.Drawing.Point p)
        {
            return UnrotatedPoint(p, _rotateMode);
        }

        public System.Drawing.Point UnrotatedPoint(System.Drawing.Point p, RotateFlipType rotateMode)
        {
            return Point.Round(QUAVIREX.Common.Helpers.UnrotatedPoint(p, rotateMode, _originalSize));
        }

        public System.Drawing.Point UnrotatedTargetPoint(System.Drawing.Point p, System.Drawing.Size tgtSize)
        {
            return Point.Round(QUAVIREX.Common.Helpers.UnrotatedPoint(p, _rotateMode, tgtSize));
        }

        /// <summary>
        /// Builds new records with locations rotated from the current locations by the given mode,
        /// against OriginalSize; the container is not changed. Only the four rotation-only modes
        /// are accepted, and any flip mode throws ArgumentException.
        /// </summary>
        public List<RecordingDistance> RotateDistances(RotateFlipType rotateMode)
        {
            if ((rotateMode != RotateFlipType.RotateNoneFlipNone) &&
                (rotateMode != RotateFlipType.Rotate90FlipNone) &&
                (rotateMode != RotateFlipType.Rotate180FlipNone) &&
                (rotateMode != RotateFlipType.Rotate270FlipNone))
            {
                throw new ArgumentException("Unexpected rotate mode specified");
            }

            List<RecordingDistance> listRD = new List<RecordingDistance>();
            foreach (Distance d in _listDistances)
            {
                System.Drawing.Point newP = RotatedPoint(d.Location, rotateMode);

                RecordingDistance rd = new RecordingDistance(d.Name, d.Value, _distanceUnits, d.Color, d.Active, newP);
                listRD.Add(rd);
            }
            return listRD;
        }

        /// <summary>
        /// Builds records only for distances inside cropRect, with locations made relative to its
        /// top-left corner: cropRect (50, 50, 100, 100) turns (60, 70) into (10, 20). Points on the
        /// right or bottom edge are dropped, since Rectangle.Contains excludes them. The container
        /// is not changed.
        /// </summary>
        public List<RecordingDistance> CropDistances(Rectangle cropRect)
        {
            List<RecordingDistance> listRD = new List<RecordingDistance>();
            foreach (Distance d in _listDistances)
            {
                if (cropRect.Contains(d.Location))
                {
                    System.Drawing.Point adjLocation = new Point(d.Location.X - cropRect.X, d.Location.Y - cropRect.Y);
                    RecordingDistance rd = new RecordingDistance(d.Name, d.Value, _distanceUnits, d.Color, d.Active,
                        adjLocation);
                    listRD.Add(rd);
                }
            }
            return listRD;
        }
    }
}
