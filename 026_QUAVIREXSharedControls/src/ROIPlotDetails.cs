/*
 * Stores how one ROI's plots are set up, keeping one optional settings object for each plot type
 * and axis plus overlay trace lists, and saves them as a versioned XML block. The Set methods
 * create a slot on first use and afterwards hand new values to that slot's UpdateDetails. When
 * something changed and notify is true, they call the owning Roi's NotifyPlotDetailsChanged.
 * GetPlotDetails and GetPlotOverlayDetails pick a slot from a PlotType and orientation, and the
 * overlay lists are created the first time they are asked for. CoreToXml writes a "have" flag for
 * each slot, followed by the slot's content when the flag is true. CoreFromXml reads them back in
 * the same order and skips the groups that older versions did not write. PlotOverlayDetails keeps
 * the trace list, replaces duplicates when a trace is added, and writes only traces that are not
 * historical.
 */
using System;
using System.Diagnostics;
using System.IO;

using System.Xml;

using QUAVIREX.Common;
using System.Globalization;

using QUAVIREX.Common.HA;
using System.Collections.Generic;

using LorraRex;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// For storing settings about how to plot an ROI
	/// </summary>
	public class ROIPlotDetails
    {
        #region Data Members

        /// <summary>
        /// The ROI these settings belong to. Every notifying path calls its
        /// NotifyPlotDetailsChanged, so it must be set before any of them runs. The parameterless
        /// constructor leaves it null until the Roi property is assigned.
        /// </summary>
        private Roi _roi;

        /// <summary>
        /// Machine rpm at time of data gathering
        /// </summary>
        private double _rpm;

        /// <summary>
        /// Spectrum plotting details
        /// </summary>
        private SpectrumPlotDetails _specDetailsX = null; // NULL= do not create
        /// <summary>
        /// A null slot means no settings exist for that axis. The getter then returns null and
        /// CoreToXml writes the matching "have" flag as False.
        /// </summary>
        private SpectrumPlotDetails _specDetailsY = null;
        private SpectrumPlotDetails _specDetailsZ = null;

        /// <summary>
        /// Waveform plotting details
        /// </summary>
        private WaveformPlotDetails _wfrmDetailsX = null;
        private WaveformPlotDetails _wfrmDetailsY = null;
        private WaveformPlotDetails _wfrmDetailsZ = null;

        /// <summary>
        /// Orbit plotting details
        /// </summary>
        private OrbitPlotDetails _orbitDetails = null;

        /// <summary>
        /// Transient waveform plotting details
        /// </summary>
        private TransientPlotDetails _transDetailsX = null;
        /// <summary>
        /// Transient plots have only X and Y slots. A Z orientation gets null from the transient
        /// getters, and SetTransientDetails ignores it.
        /// </summary>
        private TransientPlotDetails _transDetailsY = null;

        /// <summary>
        /// Path plotting details
        /// </summary>
        private PathPlotDetails _pathDetails = null;

        /// <summary>
        /// ovelays
        /// </summary>
        private PlotOverlayDetails _specOvlysX = null;
        /// <summary>
        /// These overlay lists stay null until one of the overlay getters or an overlay add or
        /// remove first asks for them. RemoveOverlaysForRoi never creates them.
        /// </summary>
        private PlotOverlayDetails _specOvlysY = null;
        private PlotOverlayDetails _specOvlysZ = null;
        private PlotOverlayDetails _wfrmOvlysX = null;
        private PlotOverlayDetails _wfrmOvlysY = null;
        private PlotOverlayDetails _wfrmOvlysZ = null;
        private PlotOverlayDetails _orbitOvlys = null;
        private PlotOverlayDetails _transOvlysX = null;
        private PlotOverlayDetails _transOvlysY = null;
        private PlotOverlayDetails _pathOvlys = null;

        /// <summary>
        /// Filled only by CoreFromXml. RoiName returns it only while no Roi is attached.
        /// </summary>
        protected string _roiName;
        /// <summary>
        /// The format number that CoreToXml writes. CoreFromXml rejects any higher number and reads
        /// each later group only when the file version is high enough: 2 adds the transient slots,
        /// 3 the overlays, 4 the path slot and its overlays, and 5 the Z spectrum and Z waveform
        /// slots and their overlays.
        /// </summary>
        protected int version = 5;

        #endregion

        #region Construction/Destruction

        /// <summary>
        /// Every plot slot starts empty, so each getter returns null until the matching Set method
        /// runs.
        /// </summary>
        public ROIPlotDetails( Roi roi, double rpm)
        {
            _roi = roi ;
            _rpm = rpm;

            _specDetailsX = null;
            _specDetailsY = null;
            _specDetailsZ = null;

            _wfrmDetailsX = null;
            _wfrmDetailsY = null;
            _wfrmDetailsZ = null;

            _orbitDetails = null;

            _transDetailsX = null;
            _transDetailsY = null;


            _pathDetails = null;
        }
        /// <summary>
        /// Used by FromXml. The Roi stays null, so the Rpm setter (when the value differs), a Set
        /// call that notifies, overlay add or remove, and CoreToXml all throw until the Roi
        /// property is given a value.
        /// </summary>
        public ROIPlotDetails()
        {
        }
        #endregion

        #region Properties
        public Roi Roi
        {
            get {return _roi; }
            // Replacing the Roi sends no notification, and only a later change reaches the new
            // Roi's listeners.
            set { _roi = value; }
        }

        public double Rpm
        {
            get{return _rpm;}
            // Notifies only when the value differs by exact double comparison, so going from 1800
            // to 1800.0001 counts as a change. Setting the same value again does nothing.
            set {
                if (_rpm != value)
                {
                    _rpm = value;
                    _roi.NotifyPlotDetailsChanged();
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Orbit and RevPath have one slot each and ignore orientation. An unknown type, or a slot
        /// that was never set, gives null.
        /// </summary>
        public BasePlotDetails GetPlotDetails(PlotType type, PlotOrientation orientation)
        {
            if(type == PlotType.Spectrum)
                return this.GetSpectrumDetails(orientation);
            if(type == PlotType.Waveform)
                return this.GetWaveformDetails(orientation);
            if(type == PlotType.Orbit)
                return this.GetOrbitDetails();
            if(type == PlotType.Transient)
                return this.GetTransientDetails(orientation);
            if(type == PlotType.RevPath)
                return this.GetPathDetails();
            return null;
        }

        /// <summary>
        /// Unlike GetPlotDetails, this creates an empty overlay list the first time a valid type
        /// and orientation are requested. Null comes back only for an unknown type or an
        /// unsupported orientation, for example Transient with Z.
        /// </summary>
        public PlotOverlayDetails GetPlotOverlayDetails(PlotType type, PlotOrientation orientation)
        {
            if(type == PlotType.Spectrum)
                return this.GetSpectrumOverlayDetails(orientation);
            if(type == PlotType.Waveform)
                return this.GetWaveformOverlayDetails(orientation);
            if(type == PlotType.Orbit)
                return this.GetOrbitOverlayDetails();
            if(type == PlotType.Transient)
                return this.GetTransientOverlayDetails(orientation);
            if(type == PlotType.RevPath)
                return this.GetPathOverlayDetails();
            return null;
        }

        /// <summary>
        /// The first call for an axis stores a new object and always counts as a change. Later
        /// calls let UpdateDetails decide through the bool it returns. An orientation other than X,
        /// Y or Z stores nothing and sends no notification. Passing notify false changes the
        /// settings without the Roi callback.
        /// </summary>
        public void SetSpectrumDetails(PlotOrientation orientation,
                                        FrequencyAxis.FrequencyUnits xUnits,
                                        bool yLog, bool useExtLim, double extMin, double extMax, AmpDisplayUnit extUnit,
                                        bool showLegend,// want display of legend to be company wide option
                                        bool notify = true)
        {
            bool changed = false;
            if (orientation == PlotOrientation.X)
            {
                if (_specDetailsX == null)
                {
                    _specDetailsX = new SpectrumPlotDetails(xUnits, yLog, useExtLim, extMin, extMax, extUnit, showLegend);
                    changed = true;
                }
                else
                    changed = _specDetailsX.UpdateDetails(xUnits, yLog, useExtLim, extMin, extMax, extUnit, showLegend);
            }
            else if (orientation == PlotOrientation.Y)
            {
                if (_specDetailsY == null)
                {
                    _specDetailsY = new SpectrumPlotDetails(xUnits, yLog, useExtLim, extMin, extMax, extUnit, showLegend);
                    changed = true;
                }
                else
                    changed = _specDetailsY.UpdateDetails(xUnits, yLog, useExtLim, extMin, extMax, extUnit, showLegend);
            }
            else if (orientation == PlotOrientation.Z)
            {
                if (_specDetailsZ == null)
                {
                    _specDetailsZ = new SpectrumPlotDetails(xUnits, yLog, useExtLim, extMin, extMax, extUnit, showLegend);
                    changed = true;
                }
                else
                    changed = _specDetailsZ.UpdateDetails(xUnits, yLog, useExtLim, extMin, extMax, extUnit, showLegend);

            }

            // Runs after the slot holds the new values. Skipped when the values were unchanged or
            // the caller passed notify false.
            if(changed && notify)
            {
                this._roi.NotifyPlotDetailsChanged();
            }
        }

        /// <summary>
        /// Returns the stored object itself, not a copy, and null until SetSpectrumDetails has run
        /// for that axis.
        /// </summary>
        public SpectrumPlotDetails GetSpectrumDetails(PlotOrientation orientation)
        {
            if (orientation == PlotOrientation.X)
                return _specDetailsX;
            else if (orientation == PlotOrientation.Y)
                return _specDetailsY;
            else if (orientation == PlotOrientation.Z)
                return _specDetailsZ;

            return null;
        }

        /// <summary>
        /// Creates an empty list on first access, so repeated calls for the same axis return the
        /// same instance.
        /// </summary>
        public PlotOverlayDetails GetSpectrumOverlayDetails(PlotOrientation orientation)
        {
            if (orientation == PlotOrientation.X)
            {
                if(this._specOvlysX == null)
                {
                    this._specOvlysX = new PlotOverlayDetails();
                }
                return this._specOvlysX;
            }
            else if (orientation == PlotOrientation.Y)
            {
                if(this._specOvlysY == null)
                {
                    this._specOvlysY = new PlotOverlayDetails();
                }
                return this._specOvlysY;
            }
            else if (orientation == PlotOrientation.Z)
            {
                if(this._specOvlysZ == null)
                {
                    this._specOvlysZ = new PlotOverlayDetails();
                }
                return this._specOvlysZ;
            }

            return null;
        }

        /// <summary>
        /// Same create-or-update pattern as SetSpectrumDetails, but without the logarithmic-axis
        /// flag.
        /// </summary>
        public void SetWaveformDetails(PlotOrientation orientation,
                                        TimeAxis.TimeUnits xUnits,
                                        bool useExtLim, double extMin, double extMax, AmpDisplayUnit extUnit,
                                        bool showLegend,// want display of legend to be company wide option
                                        bool notify = true)
        {
            bool changed = false;
            if (orientation == PlotOrientation.X)
            {
                if (_wfrmDetailsX == null)
                {
                    _wfrmDetailsX = new WaveformPlotDetails(xUnits, useExtLim, extMin, extMax, extUnit, showLegend);
                    changed = true;
                }
                else
                    changed = _wfrmDetailsX.UpdateDetails(xUnits, useExtLim, extMin, extMax, extUnit, showLegend);
            }
            else if (orientation == PlotOrientation.Y)
            {
                if (_wfrmDetailsY == null)
                {
                    _wfrmDetailsY = new WaveformPlotDetails(xUnits, useExtLim, extMin, extMax, extUnit, showLegend);
                    changed = true;
                }
                else
                    changed = _wfrmDetailsY.UpdateDetails(xUnits, useExtLim, extMin, extMax, extUnit, showLegend);
            }
            else if (orientation == PlotOrientation.Z)
            {
                if (_wfrmDetailsZ == null)
                {
                    _wfrmDetailsZ = new WaveformPlotDetails(xUnits, useExtLim, extMin, extMax, extUnit, showLegend);
                    changed = true;
                }
                else
                    changed = _wfrmDetailsZ.UpdateDetails(xUnits, useExtLim, extMin, extMax, extUnit, showLegend);
            }
            if(changed && notify)
            {
                this._roi.NotifyPlotDetailsChanged();
            }
        }

        public WaveformPlotDetails GetWaveformDetails(PlotOrientation orientation)
        {
            if (orientation == PlotOrientation.X)
                return _wfrmDetailsX;
            else if (orientation == PlotOrientation.Y)
                return _wfrmDetailsY;
            else if (orientation == PlotOrientation.Z)
                return _wfrmDetailsZ;
            return null;
        }

        /// <summary>
        /// Creates an empty list on first access for X, Y or Z and returns null for any other
        /// orientation.
        /// </summary>
        public PlotOverlayDetails GetWaveformOverlayDetails(PlotOrientation orientation)
        {
            if (orientation == PlotOrientation.X)
            {
                if(this._wfrmOvlysX == null)
                {
                    this._wfrmOvlysX = new PlotOverlayDetails();
                }
                return this._wfrmOvlysX;
            }
            else if (orientation == PlotOrientation.Y)
            {
                if(this._wfrmOvlysY == null)
                {
                    this._wfrmOvlysY = new PlotOverlayDetails();
                }
                return this._wfrmOvlysY;
            }
            else if (orientation == PlotOrientation.Z)
            {
                if(this._wfrmOvlysZ == null)
                {
                    this._wfrmOvlysZ = new PlotOverlayDetails();
                }
                return this._wfrmOvlysZ;
            }
            return null;
        }

        /// <summary>
        /// Only X and Y are handled, so a Z call does nothing and sends no notification. dcAdjust
        /// defaults to false, so an update that leaves it out passes false to UpdateDetails rather
        /// than keeping the earlier value.
        /// </summary>
        public void SetTransientDetails(PlotOrientation orientation, TimeAxis.TimeUnits xUnits,
                                        bool useExtLim, double extMin, double extMax, AmpDisplayUnit extUnit, 
                                        bool showLegend,// want display of legend to be company wide option
                                        bool dcAdjust = false,
                                        bool notify = true)
        {
            bool changed = false;
            if (orientation == PlotOrientation.X)
            {
                if (_transDetailsX == null)
                {
                    _transDetailsX = new TransientPlotDetails(xUnits, useExtLim, extMin, extMax, extUnit, showLegend, dcAdjust);
                    changed = true;
                }
                else
                    changed = _transDetailsX.UpdateDetails(xUnits, useExtLim, extMin, extMax, extUnit, showLegend, dcAdjust);
            }
            else if (orientation == PlotOrientation.Y)
            {
                if (_transDetailsY == null)
                {
                    _transDetailsY = new TransientPlotDetails(xUnits, useExtLim, extMin, extMax, extUnit, showLegend, dcAdjust);
                    changed = true;
                }
                else
                    changed = _transDetailsY.UpdateDetails(xUnits, useExtLim, extMin, extMax, extUnit, showLegend, dcAdjust);
            }
            if(changed && notify)
            {
                this._roi.NotifyPlotDetailsChanged();
            }
        }

        /// <summary>
        /// Z and any other orientation return null here even when X and Y are set.
        /// </summary>
        public TransientPlotDetails GetTransientDetails(PlotOrientation orientation)
        {
            if (orientation == PlotOrientation.X)
                return _transDetailsX;
            else if (orientation == PlotOrientation.Y)
                return _transDetailsY;
            return null;
        }

        /// <summary>
        /// Creates an empty list on first access for X or Y and returns null for Z.
        /// </summary>
        public PlotOverlayDetails GetTransientOverlayDetails(PlotOrientation orientation)
        {
            if (orientation == PlotOrientation.X)
            {
                if(this._transOvlysX == null)
                {
                    this._transOvlysX = new PlotOverlayDetails();
                }
                return this._transOvlysX;
            }
            else if (orientation == PlotOrientation.Y)
            {
                if(this._transOvlysY == null)
                {
                    this._transOvlysY = new PlotOverlayDetails();
                }
                return this._transOvlysY;
            }
            return null;
        }


        /// <summary>
        /// The orbit has a single slot with no orientation, and the axis combination is kept inside
        /// the OrbitPlotDetails itself.
        /// </summary>
        public void SetOrbitDetails(OrbitRevLimits orl, bool limitToSpec,
                                    bool useExtLim, double extMin, double extMax, AmpDisplayUnit extUnit, 
                                    bool showLegend, 
                                    enDirectionCombination axisOrientation,
                                    bool notify = true)
        {
            bool changed = false;
            if (_orbitDetails == null)
            {
                _orbitDetails = new OrbitPlotDetails(orl, limitToSpec, useExtLim, extMin, extMax, extUnit, showLegend, axisOrientation);
                changed = true;
            }
            else
                changed = _orbitDetails.UpdateDetails(orl, limitToSpec, useExtLim, extMin, extMax, extUnit, showLegend, axisOrientation);

            if(changed && notify)
            {
                this._roi.NotifyPlotDetailsChanged();
            }
        }

        public OrbitPlotDetails GetOrbitDetails()
        {
            return _orbitDetails;
        }

        /// <summary>
        /// Creates an empty list on first access, so this never returns null.
        /// </summary>
        public PlotOverlayDetails GetOrbitOverlayDetails()
        {
            if(this._orbitOvlys == null)
            {
                this._orbitOvlys = new PlotOverlayDetails();
            }
            return this._orbitOvlys;
        }

        /// <summary>
        /// The X-axis limits are nullable and default to null, and they are passed on as given.
        /// showLegend and dcAdjust default to false, so a call that passes only the Y limits sends
        /// false for both to UpdateDetails.
        /// </summary>
        public void SetPathDetails(
                                    bool limitToSpec,
                                    bool useExtLim, 
                                    double extMinY, double extMaxY, AmpDisplayUnit extUnitY,
                                    double? extMinX = null, double? extMaxX = null, AmpDisplayUnit? extUnitX = null,
                                    bool showLegend = false, // want display of legend to be company wide option
                                    bool dcAdjust = false,
                                    bool notify = true)
        {
            bool changed = false;
            if (_pathDetails == null)
            {
                _pathDetails = new PathPlotDetails(
                                                    limitToSpec,
                                                    useExtLim, 
                                                    extMinY, extMaxY, extUnitY,
                                                    extMinX, extMaxX, extUnitX,
                                                    showLegend, dcAdjust);
                changed = true;
            }
            else
                changed = _pathDetails.UpdateDetails(
                                                    limitToSpec,
                                                    useExtLim, 
                                                    extMinY, extMaxY, extUnitY,
                                                    extMinX, extMaxX, extUnitX,
                                                    showLegend, dcAdjust);

            if(changed && notify)
            {
                this._roi.NotifyPlotDetailsChanged();
            }
        }

        public PathPlotDetails GetPathDetails()
        {
            return this._pathDetails;
        }

        public PlotOverlayDetails GetPathOverlayDetails()
        {
            if(this._pathOvlys == null)
            {
                this._pathOvlys = new PlotOverlayDetails();
            }
            return this._pathOvlys;
        }

        /// <summary>
        /// Routes the trace by its DataType and DestinationDirection, creating the list when
        /// needed. The list itself drops any duplicate before appending. The Roi is notified even
        /// when no list matched and null is returned.
        /// </summary>
        public PlotOverlayDetails AddOverlayTrace(OverlayTraceDetails otd)
        {
            PlotOverlayDetails pod = this.GetPlotOverlayDetails(otd.DataType, otd.DestinationDirection);
            if(pod != null)
            {
                pod.AddOverlayTrace(otd);
            }
            this._roi.NotifyPlotDetailsChanged();
            return pod;
        }

        /// <summary>
        /// Finding the target list can create an empty one just to remove from it. Notification is
        /// unconditional, as in AddOverlayTrace.
        /// </summary>
        public PlotOverlayDetails RemoveOverlayTrace(OverlayTraceDetails otd)
        {
            PlotOverlayDetails pod = this.GetPlotOverlayDetails(otd.DataType, otd.DestinationDirection);
            if(pod != null)
            {
                pod.RemoveOverlayTrace(otd);
            }
            this._roi.NotifyPlotDetailsChanged();
            return pod;
        }


		#endregion

		#region Public Properties
		/// <summary>
		/// Prefers the attached Roi's current name and falls back to the name read from XML when no
		/// Roi is attached.
		/// </summary>
		public string RoiName
		{
			get
			{
                if(this._roi != null)
                    return this._roi.Name;
				return this._roiName;
			}
		}

		#endregion

		#region Serialization
		/// <summary>
		/// Writes the whole block as one "RoiPlotDetails" element. Any exception is traced and
		/// then rethrown, so the caller learns that the element may be only partly written.
		/// </summary>
		public virtual void ToXml( System.Xml.XmlTextWriter xw)
		{
			try
			{
				// Everything CoreToXml writes goes inside this one element, and FromXml reads its
				// start and end tags around CoreFromXml.
				xw.WriteStartElement("RoiPlotDetails");
				CoreToXml(xw);
				xw.WriteEndElement();
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex.ToString());
				throw;
			}
		}
		/// <summary>
		/// CoreFromXml reads these elements strictly in sequence with ReadElementString, so the
		/// order written here must match it exactly. Each slot is a "have" flag written with
		/// bool.ToString ("True" or "False"), which bool.Parse reads back, followed by the slot's
		/// own elements only when the flag is true.
		/// </summary>
		protected virtual void CoreToXml( System.Xml.XmlTextWriter xw)
		{
			// Always writes the current version, even for an object that was loaded from an older
			// file.
			xw.WriteElementString("version",version.ToString());
            // Needs an attached Roi. An instance built with the parameterless constructor and
            // never given one throws here, and ToXml traces and rethrows that exception.
            xw.WriteElementString("roiName", _roi.Name);

            // Formatted with the current thread culture, while CoreFromXml parses it with the
            // CultureInfo it is given. The two cultures must agree for the value to round-trip.
            xw.WriteElementString("rpm", this._rpm.ToString());

            // Spectrum slots are written X, Y, Z. Waveforms, orbit and transients follow, and
            // CoreFromXml reads them in that order.
            bool bSex = (this._specDetailsX != null);
            xw.WriteElementString("haveSpecX", bSex.ToString());
            if (bSex)
                this._specDetailsX.ToXml(xw);

 
            bool bSey = (this._specDetailsY != null);
            xw.WriteElementString("haveSpecY", bSey.ToString());
            if (bSey)
                this._specDetailsY.ToXml(xw);

            bool bSez = (this._specDetailsZ != null);
            xw.WriteElementString("haveSpecZ", bSez.ToString());
            if (bSez)
                this._specDetailsZ.ToXml(xw);


            bool bWFx = (this._wfrmDetailsX != null);
            xw.WriteElementString("haveWfrmX", bWFx.ToString());
            if (bWFx)
                this._wfrmDetailsX.ToXml(xw);

            bool bWFy = (this._wfrmDetailsY != null);
            xw.WriteElementString("haveWfrmY", bWFy.ToString());
            if (bWFy)
                this._wfrmDetailsY.ToXml(xw);

            bool bWFz = (this._wfrmDetailsZ != null);
            xw.WriteElementString("haveWfrmZ", bWFz.ToString());
            if (bWFz)
                this._wfrmDetailsZ.ToXml(xw);


            bool bOrbit = (this._orbitDetails != null);
            xw.WriteElementString("haveOrbit", bOrbit.ToString());
            if(bOrbit)
                this._orbitDetails.ToXml(xw);

            bool bTx = (this._transDetailsX != null);
            xw.WriteElementString("haveTransX", bTx.ToString());
            if (bTx)
                this._transDetailsX.ToXml(xw);

            bool bTy = (this._transDetailsY != null);
            xw.WriteElementString("haveTransY", bTy.ToString());
            if (bTy)
                this._transDetailsY.ToXml(xw);

            // For spectrum and waveform overlays the flag is true only when at least one trace is
            // not historical. A list holding only historical traces is written as False and comes
            // back as a null slot. For example, one saved trace among three historical ones gives
            // True, and the list then writes a count of 1.
            bool bSOx = false;
            if(this._specOvlysX != null)
            {
                foreach(OverlayTraceDetails tod in this._specOvlysX.OverlayTraces)
                {
                    if(!tod.IsHistorical)
                        bSOx = true; // dont' have to save historical ones, they self generate
                }
            }
            xw.WriteElementString("haveSpecOvlysX", bSOx.ToString());
            if (bSOx)
                this._specOvlysX.ToXml(xw);

            bool bSOy = false;
            if(this._specOvlysY != null)
            {
                foreach(OverlayTraceDetails tod in this._specOvlysY.OverlayTraces)
                {
                    if(!tod.IsHistorical)
                        bSOy = true; // dont' have to save historical ones, they self generate
                }
            }
            xw.WriteElementString("haveSpecOvlysY", bSOy.ToString());
            if (bSOy)
                this._specOvlysY.ToXml(xw);

            bool bSOz = false;
            if(this._specOvlysZ != null)
            {
                foreach(OverlayTraceDetails tod in this._specOvlysZ.OverlayTraces)
                {
                    if(!tod.IsHistorical)
                        bSOz = true; // dont' have to save historical ones, they self generate
                }
            }
            xw.WriteElementString("haveSpecOvlysZ", bSOz.ToString());
            if (bSOz)
                this._specOvlysZ.ToXml(xw);

            bool bWOx = false;
            if(this._wfrmOvlysX != null)
            {
                foreach(OverlayTraceDetails tod in this._wfrmOvlysX.OverlayTraces)
                {
                    if(!tod.IsHistorical)
                        bWOx = true; // dont' have to save historical ones, they self generate
                }
            }
            xw.WriteElementString("haveWfrmOvlysX", bWOx.ToString());
            if (bWOx)
                this._wfrmOvlysX.ToXml(xw);

            bool bWOy = false;
            if(this._wfrmOvlysY != null)
            {
                foreach(OverlayTraceDetails tod in this._wfrmOvlysY.OverlayTraces)
                {
                    if(!tod.IsHistorical)
                        bWOy = true; // dont' have to save historical ones, they self generate
                }
            }
            xw.WriteElementString("haveWfrmOvlysY", bWOy.ToString());
            if (bWOy)
                this._wfrmOvlysY.ToXml(xw);

            bool bWOz = false;
            if(this._wfrmOvlysZ != null)
            {
                foreach(OverlayTraceDetails tod in this._wfrmOvlysZ.OverlayTraces)
                {
                    if(!tod.IsHistorical)
                        bWOz = true; // dont' have to save historical ones, they self generate
                }
            }
            xw.WriteElementString("haveWfrmOvlysZ", bWOz.ToString());
            if (bWOz)
                this._wfrmOvlysZ.ToXml(xw);

            // Orbit, transient and path overlays are tested with OverlayCount instead. A list
            // holding only historical traces is written as True with a count of 0 and loads back
            // as an empty list.
            bool bOO = (this._orbitOvlys != null && this._orbitOvlys.OverlayCount > 0);
            xw.WriteElementString("haveOrbitOvlys", bOO.ToString());
            if (bOO)
                this._orbitOvlys.ToXml(xw);


            bool bTOx = (this._transOvlysX != null && this._transOvlysX.OverlayCount > 0);
            xw.WriteElementString("haveTransOvlysX", bTOx.ToString());
            if (bTOx)
                this._transOvlysX.ToXml(xw);

            bool bTOy = (this._transOvlysY != null && this._transOvlysY.OverlayCount > 0);
            xw.WriteElementString("haveTransOvlysY", bTOy.ToString());
            if (bTOy)
                this._transOvlysY.ToXml(xw);

         
            // The path slot follows all overlay blocks except path overlays, matching the reader,
            // which takes it in the version 4 group after the version 3 overlays.
            bool bPath = (this._pathDetails != null);
            xw.WriteElementString("havePath", bPath.ToString());
            if (bPath)
                this._pathDetails.ToXml(xw);

            bool bPOs = (this._pathOvlys != null && this._pathOvlys.OverlayCount > 0);
            xw.WriteElementString("havePathOvlys", bPOs.ToString());
            if (bPOs)
                this._pathOvlys.ToXml(xw);



		}
		/// <summary>
		/// Builds the object without a Roi and restores only the name, rpm and slots. The caller
		/// must assign Roi before anything that notifies or writes runs.
		/// </summary>
		public static ROIPlotDetails FromXml(XmlTextReader xr, System.Globalization.CultureInfo ci)
		{
			ROIPlotDetails rpd = null;
			try
			{
				xr.ReadStartElement("RoiPlotDetails");
				rpd = new ROIPlotDetails();
				rpd.CoreFromXml( xr, ci);
				xr.ReadEndElement();
			}
			catch(System.Exception ex)
			{
			    // Any parse or reader failure, including the version check, is wrapped here with
			    // the original exception kept as the inner exception.
			    throw new Exception("RoiPlotDetails deserialize exception",ex);
			}
			return rpd;
		}
		protected virtual void CoreFromXml(XmlTextReader xr, CultureInfo ci)
		{
			// A file newer than this class is rejected. Older ones go on, and their missing groups
			// are skipped below.
			int verRead = int.Parse( xr.ReadElementString("version") );
			if(verRead> this.version)
				throw new Exception("Invalid version");

			// Kept as text only, since no Roi object exists yet to attach it to.
			this._roiName = xr.ReadElementString("roiName");

            // NumberStyles.Any together with ci decides which decimal and group separators are
            // accepted.
            this._rpm = double.Parse(xr.ReadElementString("rpm"), NumberStyles.Any, ci);

            bool brsx = bool.Parse(xr.ReadElementString("haveSpecX"));
            if(brsx)
            {
                this._specDetailsX = new SpectrumPlotDetails();
                this._specDetailsX.FromXml(xr, ci);
            }
            else
                this._specDetailsX = null;

            bool brsy = bool.Parse(xr.ReadElementString("haveSpecY"));
            if(brsy)
            {
                this._specDetailsY = new SpectrumPlotDetails();
                this._specDetailsY.FromXml(xr, ci);
            }
            else
                this._specDetailsY = null;

            // Files before version 5 have no Z slot here, so the Z spectrum field keeps the null
            // it got at construction.
            if(verRead >= 5)
            {
                bool brsz = bool.Parse(xr.ReadElementString("haveSpecZ"));
                if(brsz)
                {
                    this._specDetailsZ = new SpectrumPlotDetails();
                    this._specDetailsZ.FromXml(xr, ci);
                }
                else
                    this._specDetailsZ = null;
            }

            bool brwx = bool.Parse(xr.ReadElementString("haveWfrmX"));
            if(brwx)
            {
                this._wfrmDetailsX = new WaveformPlotDetails();
                this._wfrmDetailsX.FromXml(xr, ci);
            }
            else
                this._wfrmDetailsX = null;

            bool brwy = bool.Parse(xr.ReadElementString("haveWfrmY"));
            if(brwy)
            {
                this._wfrmDetailsY = new WaveformPlotDetails();
                this._wfrmDetailsY.FromXml(xr, ci);
            }
            else
                this._wfrmDetailsY = null;

            if(verRead >= 5)
            {
                bool brwz = bool.Parse(xr.ReadElementString("haveWfrmZ"));
                if(brwz)
                {
                    this._wfrmDetailsZ = new WaveformPlotDetails();
                    this._wfrmDetailsZ.FromXml(xr, ci);
                }
                else
                    this._wfrmDetailsZ = null;
            }


            bool bOrb = bool.Parse(xr.ReadElementString("haveOrbit"));
            if(bOrb)
            {
                this._orbitDetails = new OrbitPlotDetails();
                this._orbitDetails.FromXml(xr, ci);
            }
            else
                this._orbitDetails = null;

            // Version 1 files have no transient slots, and both stay null.
            if(verRead >= 2)
            {
                bool btx = bool.Parse(xr.ReadElementString("haveTransX"));
                if(btx)
                {
                    this._transDetailsX = new TransientPlotDetails();
                    this._transDetailsX.FromXml(xr, ci);
                }
                else
                    this._transDetailsX = null;

                bool bty = bool.Parse(xr.ReadElementString("haveTransY"));
                if(bty)
                {
                    this._transDetailsY = new TransientPlotDetails();
                    this._transDetailsY.FromXml(xr, ci);
                }
                else
                    this._transDetailsY = null;
            }

            // Overlays start at version 3. The Z entries for version 5 sit inside this block
            // because the writer puts them between the Y and the next overlay kind.
            if(verRead >= 3)
            {
                bool bsox = bool.Parse(xr.ReadElementString("haveSpecOvlysX"));
                if(bsox)
                {
                    this._specOvlysX = new PlotOverlayDetails();
                    this._specOvlysX.FromXml(xr, ci);
                }
                else
                    this._specOvlysX = null;

                bool bsoy = bool.Parse(xr.ReadElementString("haveSpecOvlysY"));
                if(bsoy)
                {
                    this._specOvlysY = new PlotOverlayDetails();
                    this._specOvlysY.FromXml(xr, ci);
                }
                else
                    this._specOvlysY = null;
                
                // Must be read between Y spectrum and X waveform overlays, in the same place
                // CoreToXml writes it.
                if(verRead >= 5)
                {
                    bool bsoz = bool.Parse(xr.ReadElementString("haveSpecOvlysZ"));
                    if(bsoz)
                    {
                        this._specOvlysZ = new PlotOverlayDetails();
                        this._specOvlysZ.FromXml(xr, ci);
                    }
                    else
                        this._specOvlysZ = null;
                }

                bool bwox = bool.Parse(xr.ReadElementString("haveWfrmOvlysX"));
                if(bwox)
                {
                    this._wfrmOvlysX = new PlotOverlayDetails();
                    this._wfrmOvlysX.FromXml(xr, ci);
                }
                else
                    this._wfrmOvlysX = null;

                bool bwoy = bool.Parse(xr.ReadElementString("haveWfrmOvlysY"));
                if(bwoy)
                {
                    this._wfrmOvlysY = new PlotOverlayDetails();
                    this._wfrmOvlysY.FromXml(xr, ci);
                }
                else
                    this._wfrmOvlysY = null;

                if(verRead >= 5)
                {
                    bool bwoz = bool.Parse(xr.ReadElementString("haveWfrmOvlysZ"));
                    if(bwoz)
                    {
                        this._wfrmOvlysZ = new PlotOverlayDetails();
                        this._wfrmOvlysZ.FromXml(xr, ci);
                    }
                    else
                        this._wfrmOvlysZ = null;
                }

                 bool boo = bool.Parse(xr.ReadElementString("haveOrbitOvlys"));
                if(boo)
                {
                     this._orbitOvlys = new PlotOverlayDetails();
                    this._orbitOvlys.FromXml(xr, ci);
                }
                else
                    this._orbitOvlys = null;

                bool btox = bool.Parse(xr.ReadElementString("haveTransOvlysX"));
                if(btox)
                {
                    this._transOvlysX = new PlotOverlayDetails();
                    this._transOvlysX.FromXml(xr, ci);
                }
                else
                    this._transOvlysX = null;

                bool btoy = bool.Parse(xr.ReadElementString("haveTransOvlysY"));
                if(btoy)
                {
                    this._transOvlysY = new PlotOverlayDetails();
                    this._transOvlysY.FromXml(xr, ci);
                }
                else
                    this._transOvlysY = null;
            }

            // Path settings and path overlays exist only from version 4 on and are read last, as
            // they are written last.
            if(verRead >= 4)
            {
                bool bpath = bool.Parse(xr.ReadElementString("havePath"));
                if(bpath)
                {
                    this._pathDetails = new PathPlotDetails();
                    this._pathDetails.FromXml(xr, ci);
                }
                else
                    this._pathDetails = null;


                bool bpos = bool.Parse(xr.ReadElementString("havePathOvlys"));
                if(bpos)
                {
                    this._pathOvlys = new PlotOverlayDetails();
                    this._pathOvlys.FromXml(xr, ci);
                }
                else
                    this._pathOvlys = null;
            }

		}
		#endregion


        /// <summary>
        /// Remove all overlay traces from the specified roi.  Will also remove
        /// the the overlay(s) if it becomes empty
        /// </summary>
        /// <param name="roi"></param>
        public void RemoveOverlaysForRoi(Roi roi)
        {
            // Each overlay list that already exists loses the traces whose SourceRoiName equals
            // roi.Name. Lists that were never created are skipped and stay null, and emptied lists
            // remain as empty objects. No notification is sent to the Roi.
            if(this._specOvlysX != null)
                this._specOvlysX.RemoveOverlaysFromRoi(roi);
            if(this._specOvlysY != null)
                this._specOvlysY.RemoveOverlaysFromRoi(roi);
            if(this._specOvlysZ != null)
                this._specOvlysZ.RemoveOverlaysFromRoi(roi);

            if(this._wfrmOvlysX != null)
                this._wfrmOvlysX.RemoveOverlaysFromRoi(roi);
            if(this._wfrmOvlysY != null)
                this._wfrmOvlysY.RemoveOverlaysFromRoi(roi);
            if(this._wfrmOvlysZ != null)
                this._wfrmOvlysZ.RemoveOverlaysFromRoi(roi);

            if(this._orbitOvlys != null)
                this._orbitOvlys.RemoveOverlaysFromRoi(roi);

            if(this._transOvlysX != null)
                this._transOvlysX.RemoveOverlaysFromRoi(roi);
            if(this._transOvlysY != null)
                this._transOvlysY.RemoveOverlaysFromRoi(roi);

            if(this._pathOvlys != null)
                this._pathOvlys.RemoveOverlaysFromRoi(roi);

        }
    }

    /// <summary>
    /// For storing the details about an overlay trace
    /// </summary>
    public class PlotOverlayDetails
    {
        #region Data Members

        /// <summary>
        /// Traces in insertion order. A replaced duplicate moves to the end, because
        /// AddOverlayTrace removes it and then appends the new one.
        /// </summary>
        protected List<OverlayTraceDetails> _overlays;
        protected int version = 1;
        /// <summary>
        /// -1 until FromXml reads a version. It stays -1 if that version is rejected, and otherwise
        /// holds the number that was read.
        /// </summary>
        protected int _fromXmlVer = -1;

        #endregion

        #region Construction/Destruction

        public PlotOverlayDetails()
        {
            // The list exists from construction, so OverlayTraces and the add and remove methods
            // need no null check on it.
            this._overlays = new List<OverlayTraceDetails>();
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="src"></param>
        public PlotOverlayDetails(PlotOverlayDetails src)
        {
            // Creates a new list with the same entries, so adding or removing traces on one object
            // does not change the other's list.
            this._overlays = new List<OverlayTraceDetails>();
            for(int n=0; n<src._overlays.Count; n++)
            {
                this._overlays.Add(src._overlays[n]);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Removing every trace that IsDuplicate matches before appending means re-adding moves the
        /// trace to the end. For example, with [A, B, C], adding B2 that duplicates B gives [A, C,
        /// B2].
        /// </summary>
        public virtual void AddOverlayTrace(OverlayTraceDetails otd)
        {
            this.RemoveOverlayTrace(otd); // remove any duplicates
            this._overlays.Add(otd);
        }

        /// <summary>
        /// Removes overlay details that match the specified details
        /// </summary>
        /// <param name="otd"></param>
        public virtual void RemoveOverlayTrace(OverlayTraceDetails otd)
        {
            // n-- after RemoveAt makes the loop check the element that moved into slot n. With
            // [D1, D2] both matching, D1 is removed, D2 moves to index 0, n goes to -1, and the
            // increment brings it back to 0 so D2 is removed too.
            for(int n=0; n<this._overlays.Count; n++)
            {
                if(this._overlays[n].IsDuplicate(otd))
                {
                    this._overlays.RemoveAt(n);
                    n--;
                }
            }
        }

        /// <summary>
        /// Removes overlay details that come from the specified roi
        /// </summary>
        /// <param name="roi"></param>
        public void RemoveOverlaysFromRoi(Roi roi)
        {
            // Matches by string equality between SourceRoiName and the given ROI's Name, which
            // must not be null. The same n-- step keeps consecutive matches from being skipped.
            for(int n=0; n<this._overlays.Count; n++)
            {
                if(this._overlays[n].SourceRoiName == roi.Name)
                {//match found
                    this._overlays.RemoveAt(n);
                    n--;
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///  number of overlay traces allocated
        /// </summary>
        public int OverlayCount
        {
            get
            {
                // Checks for null and returns 0 then. The constructors and FromXml always set the
                // list.
                if(this._overlays != null)
                    return this._overlays.Count;
                return 0;
            }
        }

        /// <summary>
        /// Returns a new array each time, so callers can loop over it while the list itself is
        /// changed.
        /// </summary>
        public OverlayTraceDetails[] OverlayTraces
        {
            get{return this._overlays.ToArray();}
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Historical traces are left out of both the count and the element names. For example, [H,
        /// A, H, B] writes numOvlys 2, with A as ovly_0 and B as ovly_1, so FromXml finds the names
        /// without gaps.
        /// </summary>
        public virtual void ToXml(System.Xml.XmlTextWriter xw)
        {
            xw.WriteElementString("version", this.version.ToString());

            int saveCount = 0;
            for(int n=0; n<this._overlays.Count; n++)
            {
                if(!this._overlays[n].IsHistorical)
                    saveCount++;
            }
            xw.WriteElementString("numOvlys", saveCount.ToString());

            int saveIndex = 0;
            for(int n=0; n<this._overlays.Count; n++)
            {
                if(!this._overlays[n].IsHistorical)
                {
                    this._overlays[n].ToXml("ovly_" + saveIndex.ToString(), xw);
                    saveIndex++;
                }
            }
        }

        public virtual void FromXml(System.Xml.XmlTextReader xr, System.Globalization.CultureInfo ci)
        {
            // Reset first, so a rejected version leaves -1 rather than the previous load's value.
            this._fromXmlVer = -1;
            int ver = int.Parse(xr.ReadElementString("version"));
            if(ver> this.version)
                throw new Exception("Invalid version");

            this._fromXmlVer = ver;
            
            // Clears any existing traces, so reading replaces the list instead of adding to it.
            if(this._overlays == null)
                this._overlays = new List<OverlayTraceDetails>();
            else
                this._overlays.Clear();
            
            // The count drives the names ovly_0 up to count minus 1, which matches ToXml's
            // numbering of the saved traces.
            int count = int.Parse(xr.ReadElementString("numOvlys"));

            for(int n=0; n<count; n++)
            {
                OverlayTraceDetails ovly = new OverlayTraceDetails();
                ovly.FromXml("ovly_" + n.ToString(), xr, ci);
                this._overlays.Add(ovly);
            }
        }

        #endregion
    }
}
