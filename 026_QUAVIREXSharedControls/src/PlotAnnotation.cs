using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using System.Globalization;
using QUAVIREX.Common;
using QUAVIREX.Calculations;

namespace QUAVIREX.Shared.Controls
{
	[Serializable]
	[System.Reflection.Obfuscation(ApplyToMembers = false, Exclude = true)]
	public class PlotAnnotation : ShapeAnnotation
	{
		public PlotAnnotation()
		{
		}

		public PlotAnnotation(Point pt)
			: base()
		{
			_creating = true;
			_createPtStart = pt;
			_createPtEnd = pt;
		}

		public PlotAnnotation(PlotAnnotation src)
		{
			// base class data
			this._name = src._name;
			this._prevName = src._prevName;
			this._anchorImage = src._anchorImage;
			// Screen-space state, the container and the handles are not copied; the copy belongs
			// to no container until one is assigned.
			this._anchorScreen = new PointF();
			this._bounds = null;
			this._container = null;
			this._parent = null;
			this._handleList = new List<DragHandle>();
			this._activeHandle = -1;
			this._lineList = new List<DragLine>();
			this._activeLine = -1;

			// ShapeAnnotation data
			_sizeImage = src._sizeImage;
			_sizeScreen = new PointF();
			_shadowColor = src._shadowColor;
			_shadowOffset = src._shadowOffset;
			_highlightColor = src._highlightColor;
			_highlightOffset = src._highlightOffset;
			_showShadow = src._showShadow;
			_showHighlight = src._showHighlight;
			_lineColor = src._lineColor;
			_lineWidthImage = src._lineWidthImage;
			_lineWidthDisplay = src._lineWidthDisplay;
			_showLine = src._showLine;
			_widthScreen = src._widthScreen;
			_heightScreen = src._heightScreen;
			_showFill = src._showFill;
			_fillColor = src._fillColor;
			_angle = src._angle;

			// PlotAnnotation data
			this.RegionOfInterest = src._roi;			// route through property to make everything consistent
			_roiName = src._roiName;

			this._plotType = src._plotType;
			this._plotOrientation = src._plotOrientation;
			this._trackPlayback = src._trackPlayback;
			this._showConnector = src._showConnector;
			this._showOvlys = src._showOvlys;
			this._showLegend = src._showLegend;
		}

		~PlotAnnotation()
		{
			// Clearing the container and ROI during finalization detaches this annotation's event
			// handlers from them.
			if (_container != null)
				Container = null;

			if (_roi != null)
				RegionOfInterest = null;
		}

		public override Annotation Replicate()
		{
			// The copy constructor does not build a plot control, so Replicate builds one straight
			// away.
			PlotAnnotation newPlot = new PlotAnnotation(this);
			newPlot.CreatePlot();
			return newPlot;
		}

		public override bool IsReplica(Annotation other)
		{
			if (other == null)
				return false;

			// Comparison uses the exact runtime type, so a subclass never counts as a replica.
			if (other.GetType().FullName != this.GetType().FullName)
				return false;

			PlotAnnotation o = other as PlotAnnotation;

			if (this._name != o._name)
				return false;

			if (this._prevName != o._prevName)
				return false;

			if (!(DrawingTools.ArePointFNullsEqual(this._anchorImage, o._anchorImage)))
				return false;

			if (!(DrawingTools.ArePointFNullsEqual(this._sizeImage, o._sizeImage)))
				return false;

			if (this._shadowColor != o._shadowColor)
				return false;

			if (this._shadowOffset != o._shadowOffset)
				return false;

			if (this._highlightColor != o._highlightColor)
				return false;

			if (this._highlightOffset != o._highlightOffset)
				return false;

			if (this._showShadow != o._showShadow)
				return false;

			if (this._showHighlight != o._showHighlight)
				return false;

			if (this._lineColor != o._lineColor)
				return false;

			if (this._lineWidthImage != o._lineWidthImage)
				return false;

			if (this._showLine != o._showLine)
				return false;

			if (this._widthScreen != o._widthScreen)
				return false;

			if (this._heightScreen != o._heightScreen)
				return false;

			if (this._showFill != o._showFill)
				return false;

			if (this._fillColor != o._fillColor)
				return false;

			if (this._angle != o._angle)
				return false;

			// The ROI is compared by reference, so two plots match only when they are linked to
			// the same Roi object.
			if (this._roi != o._roi)
				return false;

			if (this._plotType != o._plotType)
				return false;

			if (this._plotOrientation != o._plotOrientation)
				return false;

			return true;
		}

		public override bool IsValid(bool prompt)
		{
			if (!base.IsValid(prompt))
				return false;

			if (!IsPlotSpecValid)
			{
				if (prompt == true)
				{
					System.Windows.Forms.DialogResult res = _container.Parent.DisplayMessage(Properties.Resources.BadAnnot_Plot, Properties.Resources.BadAnnot, System.Windows.Forms.MessageBoxButtons.YesNoCancel);


					if (res == System.Windows.Forms.DialogResult.Yes)
						return true;

					// Cancel keeps the invalid annotation, No discards it, and Yes accepts it as
					// valid.
					this._keepInvalidAnnotation = res == System.Windows.Forms.DialogResult.Cancel ? true : false;

					return false;
				}
				else
					return true;			// assume it OK if no UI interaction is allowed
			}
			else
				return true;
		}

		#region  CoreToXml  /  CoreFromXml

		protected override void CoreToXml(XmlTextWriter xw)
		{
			base.CoreToXml(xw);

			xw.WriteElementString("pltVersion", pltVersion.ToString());
			xw.WriteElementString("roiName", this._roiName);
			xw.WriteElementString("plotType", ((int)this._plotType).ToString());
			xw.WriteElementString("plotDirection", ((int)this._plotOrientation).ToString());
			xw.WriteElementString("trackPlayback", this._trackPlayback.ToString());
			xw.WriteElementString("showConnector", this._showConnector.ToString());
			xw.WriteElementString("showOvlys", this._showOvlys.ToString());
			xw.WriteElementString("showLegend", this._showLegend.ToString());
		}

		protected override void CoreFromXml(XmlTextReader xr, CultureInfo ci)
		{
			base.CoreFromXml(xr, ci);

			int ver = 0;
			// The version element is read only when the shared annotation format is newer than 3;
			// older files start directly with roiName and are treated as plot version 0.
			if (_fromXmlVer > 3)			// version is first introduced in version 4
			{
				ver = int.Parse(xr.ReadElementString("pltVersion"));
				// Files written by a newer plot format are rejected rather than read with missing
				// or misordered elements.
				if (ver > pltVersion)
					throw new Exception("Invalid PlotAnnotation version");
			}

			this._roiName = xr.ReadElementString("roiName");

			// Version 0 files carry only the ROI name, so plot type, orientation, tracking and
			// connector keep their field defaults.
			if (ver > 0)
			{
				this._plotType = (PlotType)int.Parse(xr.ReadElementString("plotType"));
				this._plotOrientation = (PlotOrientation)int.Parse(xr.ReadElementString("plotDirection"));

				if (ver > 1)
					this._trackPlayback = bool.Parse(xr.ReadElementString("trackPlayback"));
				else
					this._trackPlayback = false;

				if (ver > 2)
					this._showConnector = bool.Parse(xr.ReadElementString("showConnector"));
				else
					this._showConnector = true;

				// Versions 4 and 5 stored axis settings on the annotation; they are held in the
				// sv_ fields and pushed into the ROI plot details by CreatePlot only when the ROI
				// has no details of its own.
				if (ver >= 4 && ver <= 5)			// prior to version 6, settings lived as part of the annotation. At version 6 and beyond, the settings were migrated to the roi
				{
					this.sv_Available = true;
					if (ver >= 4)
					{
						this.sv_xAxisUnits = int.Parse(xr.ReadElementString("xAxisUnits"));
						this.sv_yAxisLog = bool.Parse(xr.ReadElementString("yAxisLog"));
						this.sv_rpm = double.Parse(xr.ReadElementString("rpm"), NumberStyles.Any, ci);
						if (bool.Parse(xr.ReadElementString("haveOrl")) == true)
						{
							sv_orl = new OrbitRevLimits();
							sv_orl.FromXml(xr, ci);
						}
						else
							this.sv_orl = null;

						if (ver >= 5)
						{
							this.sv_useExtLim = bool.Parse(xr.ReadElementString("useExtLim"));
							this.sv_extMin = DrawingTools.SafeDoubleParse(xr.ReadElementString("extMin"), ci);
							this.sv_extMax = DrawingTools.SafeDoubleParse(xr.ReadElementString("extMax"), ci);
						}
					}
				}			// ver 4 or 5
			}				// if (ver > 0)

			// Overlay and legend flags exist only from version 7; older files keep the field
			// defaults of true.
			if (ver >= 7)
			{
				this._showOvlys = bool.Parse(xr.ReadElementString("showOvlys"));
				this._showLegend = bool.Parse(xr.ReadElementString("showLegend"));
			}
		}

		#endregion

		/// <summary>
		/// Creates the plot controls based on the current settings, or on an empty default if not, and displays the plot on the bitmap image
		/// </summary>
		public void CreatePlot(uint currIdx = 0)
		{
			// clear what was done before
			this._plotControl = null;
			this._curDispUnit = AmpDisplayUnit.Unspecified;
			_xAxisLabel = null;			// non-null value indicates that new plot needs to be created.
			_xAxisLabelShort = null;	// used if space constraints require it
			_yAxisLabel = null;			// non-null value indicates that new plot needs to be created.
			_yAxisLabelShort = null;			// used if space constraints require it
			this._latestIdx = 0;

			_latestGetImageIdx = 0;
			_latestGetImageBmp = null;

			// When the spec is not valid the plot stays null, but the container is still notified
			// at the end.
			if (this.IsPlotSpecValid)
			{
				BasePlotDetails pd = this._roi.PlotDetails.GetPlotDetails(this._plotType, this._plotOrientation);

				// Settings read from version 4 or 5 files seed the ROI plot details only if the
				// ROI has none for this type and orientation.
				if (pd == null && this.sv_Available)
				{
					if (_plotType == PlotType.Spectrum)
						this._roi.PlotDetails.SetSpectrumDetails(this._plotOrientation, (FrequencyAxis.FrequencyUnits)sv_xAxisUnits, sv_yAxisLog, sv_useExtLim, sv_extMin, sv_extMax, AmpDisplayUnit.None, false); // version 4/5 files stored no limit unit and no legend
					else if (_plotType == PlotType.Waveform)
						this._roi.PlotDetails.SetWaveformDetails(this._plotOrientation, (TimeAxis.TimeUnits)sv_xAxisUnits, sv_useExtLim, sv_extMin, sv_extMax, AmpDisplayUnit.None, false);
					else if (_plotType == PlotType.Orbit)
						this._roi.PlotDetails.SetOrbitDetails(sv_orl, false, sv_useExtLim, sv_extMin, sv_extMax, AmpDisplayUnit.None, false, enDirectionCombination.XY);
				}

				if (_plotType == PlotType.Orbit && this._roi.CalculationContainer.WfrmX != null && this._roi.CalculationContainer.WfrmY != null)
				{
					List<ScaledDataSetF> scaledDataSets = new List<ScaledDataSetF>();	// will hold all the datasets to display - including overlays

					// create/setup orbit plotter
					this._plotControl = new QuavirexPlotXY();
					QuavirexPlotSetup.SetupOrbitPlot(this._plotControl, this._roi);

					enDirectionCombination orient = enDirectionCombination.XY;
					OrbitPlotDetails optd = pd as OrbitPlotDetails;
					if (optd != null)
						orient =  optd.AxisOrientation;
					string useUnits = OrbitPlot.GetOrbitUnitLabel(orient);
					this._plotLabelString = RoiDisplayName;
					if (this._plotLabelString.Length > 0)
						this._plotLabelString += " - ";

					this._plotLabelString += useUnits;
					this._plotControl.Name = "pa_O_" + this._roi.Name;

					// figure out the scaling and offsetting for the x and y axes both together
					ScaledDataSetF dX, dY;
					_roi.CalculationContainer.GetScaledWfrmsDisplay(out dX, out dY, this._roi.LineColor, orient, RoiDisplayName);
					this._curDispUnit = dX.DispUnit;

					// add the main annotation traces
					scaledDataSets.Add(dX);
					scaledDataSets.Add(dY);

					// are we to display any overlay traces?
					if (_showOvlys == true)
					{
						if (pd != null)
							this._plotControl.ShowLegend = pd.ShowLegend;

						// Orbit and path overlays are looked up with an unspecified orientation
						// because these plot types have no direction.
						PlotOverlayDetails pot = this._roi.PlotDetails.GetPlotOverlayDetails(_plotType, PlotOrientation.Unspecified);
						if (pot != null)
						{
							foreach (OverlayTraceDetails td in pot.OverlayTraces)
							{
								BaseOverlayTrace baseTrace = BaseOverlayTrace.GetOverlayTraceFromDetails(this._roi, td);
								OrbitOverlayTrace o = baseTrace as OrbitOverlayTrace;
								if (o.DataDisplayX != null)
									scaledDataSets.Add(o.DataDisplayX);
								if (o.DataDisplayY != null)
									scaledDataSets.Add(o.DataDisplayY);
							}
						}
					}

					// we now have all of our traces - calculate the y-axis units being displayed and update settings
					AmpDisplayUnit useUnit;
					if (pd != null && pd.UseExtLimits)
						useUnit = Helpers.NormalizeUnits(scaledDataSets.ToArray(), pd.ExtUnit);
					else
						useUnit = Helpers.NormalizeUnits(scaledDataSets.ToArray(), AmpDisplayUnit.Unspecified);

					_xAxisLabel = _roi.CalculationContainer.WfrmAmplUnitString(false, useUnit);
					_xAxisLabelShort = _roi.CalculationContainer.WfrmAmplUnitString(true, useUnit);
					this._xAxisUnit = useUnit;
					_yAxisLabel = _roi.CalculationContainer.WfrmAmplUnitString(false, useUnit);
					_yAxisLabelShort = _roi.CalculationContainer.WfrmAmplUnitString(true, useUnit);
					this._yAxisUnit = useUnit;

					// With revolution limits and a positive RPM only one block is plotted, e.g.
					// Block 3 and SampPerBlock 256.4 give points 769 to 1026.
					int valptstt = -1, valptend = -1;
					bool setvalidpts = false;

					if (pd != null && ((OrbitPlotDetails)pd).RevolutionLimits != null && ((OrbitPlotDetails)pd).RevolutionLimits.LimitRevs == true && _roi.PlotDetails.Rpm > 0.0)
					{
						setvalidpts = true;
						valptstt = (int)Math.Round(((OrbitPlotDetails)pd).RevolutionLimits.Block * ((OrbitPlotDetails)pd).RevolutionLimits.SampPerBlock);
						valptend = (int)Math.Round((((OrbitPlotDetails)pd).RevolutionLimits.Block + 1) * ((OrbitPlotDetails)pd).RevolutionLimits.SampPerBlock);
					}
					else
						if (pd != null && ((OrbitPlotDetails)pd).LimitToSpecRange == true)
					{
						setvalidpts = true;
						// Limiting to the spectrum range converts its start and end times into
						// sample indices by dividing by DeltaTime.
						valptstt = (int)Math.Round(_roi.CalculationContainer.SpecStart / _roi.CalculationContainer.DeltaTime);
						valptend = (int)Math.Round(_roi.CalculationContainer.SpecEnd / _roi.CalculationContainer.DeltaTime);
					}

					// Datasets are consumed in X/Y pairs, so every overlay must add both an X and
					// a Y set for the pairing to stay aligned.
					for (int setnum = 0; setnum < scaledDataSets.Count; setnum += 2)
					{
						ScaledDataSetF ds1 = scaledDataSets[setnum];
						ScaledDataSetF ds2 = scaledDataSets[(setnum + 1)];

						Data2Num d2n = new Data2Num();
						d2n.Populate(ds1.NumPoints, ds1.Values, ds2.Values);
						if (setvalidpts)
							d2n.SetValidPoints(valptstt, valptend);

						if (setnum == 0)
							this._plotControl.SetData(d2n, null, ds1.Name, ds1.Name2, ds1.IdColor, false);
						else
							this._plotControl.AddData(d2n, null, ds1.Name, ds1.Name2, ds1.IdColor, false);
					}

					// reset the plot to true range (so none of the autoscale margins remain) and include the slave axis values
					this._plotControl.XAxis.TrueRange(false);
					float minimum = float.MaxValue;
					float maximum = float.MinValue;
					for (int setnum = 0; setnum < scaledDataSets.Count; setnum ++)
					{
						ScaledDataSetF ds = scaledDataSets[setnum];
						if (ds.Minimum < minimum) minimum = ds.Minimum;
						if (ds.Maximum > maximum) maximum = ds.Maximum;
					}
					this._plotControl.XAxis.IncludeInRange(minimum, false);
					this._plotControl.XAxis.IncludeInRange(maximum, false);

					// scale the plot box to the values without factoring in the border around it
					this._plotControl.YAxis.TrueRange(false);
					this._plotControl.YAxis.IncludeInRange(minimum, false);
					this._plotControl.YAxis.IncludeInRange(maximum, false);
				}					// if (this._plotType == PlotType.Orbit)

				else if (_plotType == PlotType.Path && this._roi.CalculationContainer.TransSmoothWfrmX != null && this._roi.CalculationContainer.TransSmoothWfrmY != null)
				{
					List<ScaledDataSetF> scaledDataSets = new List<ScaledDataSetF>();	// will hold all the datasets to display - including overlays

					// create/setup path plotter
					this._plotControl = new QuavirexPlotXY();
					QuavirexPlotSetup.SetupPathPlot(this._plotControl, this._roi);
					this._plotControl.AxesScaleTogether = true;

					this._plotLabelString = RoiDisplayName;
					if (this._plotLabelString.Length > 0)
						this._plotLabelString += " - ";

					this._plotLabelString += "X vs Y";
					this._plotControl.Name = "pa_P_" + this._roi.Name;

					// figure out the scaling and offsetting for the x and y axes both together
					float[] wx, wy, sx, sy;
					_roi.CalculationContainer.GetTransientWaveforms(out wx, out wy, out sx, out sy);

					ScaledDataSetF pdX = _roi.CalculationContainer.ScaleTransPathWfrmForDisplay(sx, "primaryX", LabelString, _roi.LineColor);
					ScaledDataSetF pdY = _roi.CalculationContainer.ScaleTransPathWfrmForDisplay(sy, "primaryY", LabelString, _roi.LineColor);

					ScaledDataSetF dX_DcOffset = pdX.RestoreDcOffset(0);
					ScaledDataSetF dY_DcOffset = pdY.RestoreDcOffset(0);

					// store the display amplitudeunits 
					ScaledDataSetF dX = null;
					ScaledDataSetF dY = null;
					if (pd == null || ((PathPlotDetails)pd).DC_Adjust == true)
					{
						dX = pdX;
						dY = pdY;
					}
					else
					{
						dX = dX_DcOffset;
						dY = dY_DcOffset;
					}

					// add the main annotation traces
					scaledDataSets.Add(dX);
					scaledDataSets.Add(dY);

					this._curDispUnit = dX.DispUnit;

					// are we to display any overlay traces?
					if (_showOvlys == true)
					{
						if (pd != null)
							this._plotControl.ShowLegend = pd.ShowLegend;

						PlotOverlayDetails pot = this._roi.PlotDetails.GetPlotOverlayDetails(_plotType, PlotOrientation.Unspecified);
						if (pot != null)
						{
							foreach (OverlayTraceDetails td in pot.OverlayTraces)
							{
								BaseOverlayTrace baseTrace = BaseOverlayTrace.GetOverlayTraceFromDetails(this._roi, td);
								PathOverlayTrace o = baseTrace as PathOverlayTrace;
								if (o.DataDisplayX != null)
									scaledDataSets.Add(o.DataDisplayX);
								if (o.DataDisplayY != null)
									scaledDataSets.Add(o.DataDisplayY);
							}
						}
					}

					// we now have all of our traces - calculate the y-axis units being displayed and update settings
					AmpDisplayUnit useUnit;
					if (pd != null && pd.UseExtLimits)
						useUnit = Helpers.NormalizeUnits(scaledDataSets.ToArray(), pd.ExtUnit);
					else
						useUnit = Helpers.NormalizeUnits(scaledDataSets.ToArray(), AmpDisplayUnit.Unspecified);

					_xAxisLabel = _roi.CalculationContainer.TransPathWfrmAmplUnitString(false, useUnit);
					_xAxisLabelShort = _roi.CalculationContainer.TransPathWfrmAmplUnitString(true, useUnit);
					this._xAxisUnit = useUnit;
					_yAxisLabel = _roi.CalculationContainer.TransPathWfrmAmplUnitString(false, useUnit);
					_yAxisLabelShort = _roi.CalculationContainer.TransPathWfrmAmplUnitString(true, useUnit);
					this._yAxisUnit = useUnit;

					int valptstt = -1, valptend = -1;
					bool setvalidpts = false;

					if (pd != null && ((PathPlotDetails)pd).LimitToSpecRange == true)
					{
						setvalidpts = true;
						valptstt = (int)Math.Round(_roi.CalculationContainer.SpecStart / _roi.CalculationContainer.DeltaTime);
						valptend = (int)Math.Round(_roi.CalculationContainer.SpecEnd / _roi.CalculationContainer.DeltaTime);
					}

					for (int setnum = 0; setnum < scaledDataSets.Count; setnum += 2)
					{
						ScaledDataSetF ds1 = scaledDataSets[setnum];
						ScaledDataSetF ds2 = scaledDataSets[setnum + 1];

						Data2Num d2n = new Data2Num();
						d2n.Populate(ds1.NumPoints, ds1.Values, ds2.Values, ds1.Offset);
						if (setvalidpts)
							d2n.SetValidPoints(valptstt, valptend);

						if (setnum == 0)
							this._plotControl.SetData(d2n, null, ds1.Name, ds1.Name2, ds1.IdColor, false);
						else
							this._plotControl.AddData(d2n, null, ds1.Name, ds1.Name2, ds1.IdColor, false);
					}

					// reset the plot to true range (so none of the autoscale margins remain) and include the slave axis values
					this._plotControl.XAxis.TrueRange(false);
					float minimum = float.MaxValue;
					float maximum = float.MinValue;
					for (int setnum = 0; setnum < scaledDataSets.Count; setnum++)
					{
						ScaledDataSetF ds = scaledDataSets[setnum];
						if (ds.Minimum < minimum) minimum = ds.Minimum;
						if (ds.Maximum > maximum) maximum = ds.Maximum;
					}
					this._plotControl.XAxis.IncludeInRange(minimum, false);
					this._plotControl.XAxis.IncludeInRange(maximum, false);

					// scale the plot box to the values without factoring in the border around it
					this._plotControl.YAxis.TrueRange(false);
					this._plotControl.YAxis.IncludeInRange(minimum, false);
					this._plotControl.YAxis.IncludeInRange(maximum, false);
				}					// if (this._plotType == PlotType.Path)
				else if ((this._plotType == PlotType.Transient && this._plotOrientation == PlotOrientation.X && this._roi.CalculationContainer.TransWfrmX != null && this._roi.CalculationContainer.TransSmoothWfrmX != null) ||
						 (this._plotType == PlotType.Transient && this._plotOrientation == PlotOrientation.Y && this._roi.CalculationContainer.TransWfrmY != null && this._roi.CalculationContainer.TransSmoothWfrmY != null))
				{
					List<ScaledDataSetF> scaledDataSets = new List<ScaledDataSetF>();	// will hold all the datasets to display - including overlays

					// create/setup transient plotter
					this._plotControl = new QuavirexPlotXY();
					float nSamples = this._roi.CalculationContainer.DeltaTime;

					QuavirexPlotSetup.SetupTransientPlot(this._plotControl, this._roi);

					// Each transient contributes a raw and a smoothed trace, shown together under
					// one legend entry.
					this._plotControl.DataSetsPerLegendItem = 2;					// we show both data and smooth traces under one legend item
					this._xAxisLabel = Properties.Resources.Time;

					// these are shown on the plot itself and since we already know the x and y direction, we don't need the extended strings
					_plotLabelString = LabelString;

					if (_plotOrientation == PlotOrientation.X)
						this._plotControl.Name = "pa_TX_" + this._roi.Name;
					else
						this._plotControl.Name = "pa_TY_" + this._roi.Name;

					// figure out the scaling and offsetting for the x and y axes both together
					float[] wxt, wyt, sxt, syt;
					// For Y the out parameters are swapped so the first and third arrays always
					// hold the selected direction.
					if (_plotOrientation == PlotOrientation.X)
						_roi.CalculationContainer.GetTransientWaveforms(out wxt, out wyt, out sxt, out syt);
					else
						_roi.CalculationContainer.GetTransientWaveforms(out wyt, out wxt, out syt, out sxt);
					ScaledDataSetF pdi = _roi.CalculationContainer.ScaleTransPathWfrmForDisplay(wxt, "primary", LabelString, _roi.LineColor);
					ScaledDataSetF pds = _roi.CalculationContainer.ScaleTransPathWfrmForDisplay(sxt, "primary", LabelString, _roi.LineColor);

					ScaledDataSetF pdi_DcOffset = pdi.RestoreDcOffset(0);
					ScaledDataSetF pds_DcOffset = pds.RestoreDcOffset(0);

					TransientPlotDetails tpd = pd as TransientPlotDetails;

					// store the display amplitudeunits 
					ScaledDataSetF dI = null;
					ScaledDataSetF dS = null;
					if (tpd != null && tpd.DC_Adjust == false)
					{
						dI = pdi_DcOffset;
						dS = pds_DcOffset;
					}
					else
					{
						dI = pdi;
						dS = pds;
					}

					// add the main annotation traces
					scaledDataSets.Add(dI);
					scaledDataSets.Add(dS);

					this._curDispUnit = dI.DispUnit;

					// are we to display any overlay traces?
					if (_showOvlys == true)
					{
						if (pd != null)
							this._plotControl.ShowLegend = pd.ShowLegend;

						PlotOverlayDetails pot = this._roi.PlotDetails.GetPlotOverlayDetails(_plotType, _plotOrientation);
						if (pot != null)
						{
							foreach (OverlayTraceDetails td in pot.OverlayTraces)
							{
								BaseOverlayTrace baseTrace = BaseOverlayTrace.GetOverlayTraceFromDetails(this._roi, td);
								TransientOverlayTrace o = baseTrace as TransientOverlayTrace;
								if (o.DataDisplay != null)
									scaledDataSets.Add(o.DataDisplay);
								if (o.DataSmoothDisplay != null)
									scaledDataSets.Add(o.DataSmoothDisplay);
							}
						}
					}

					// we now have all of our traces - calculate the y-axis units being displayed and update settings
					AmpDisplayUnit useUnit;
					if (pd != null && pd.UseExtLimits)
						useUnit = Helpers.NormalizeUnits(scaledDataSets.ToArray(), pd.ExtUnit);
					else
						useUnit = Helpers.NormalizeUnits(scaledDataSets.ToArray(), AmpDisplayUnit.Unspecified);

					this._yAxisLabel = _roi.CalculationContainer.TransientWfrmAmplUnitString(false, useUnit);
					this._yAxisLabelShort = _roi.CalculationContainer.TransientWfrmAmplUnitString(true, useUnit);
					this._yAxisUnit = useUnit;

					for (int setnum = 0; setnum < scaledDataSets.Count; setnum ++)
					{
						ScaledDataSetF ds = scaledDataSets[setnum];

						Data1Num d1n = new Data1Num();
						d1n.Populate(ds.NumPoints, ds.Values, (int)ds.Offset, nSamples, ds.Offset * nSamples);

						if (setnum == 0)
							this._plotControl.SetData(d1n, null, ds.Name, ds.Name2, ds.IdColor, false);
						else
							this._plotControl.AddData(d1n, null, ds.Name, ds.Name2, ds.IdColor, false);
					}
				}
				else if ((this._plotType == PlotType.Waveform && this._plotOrientation == PlotOrientation.X && this._roi.CalculationContainer.WfrmX != null) ||
						 (this._plotType == PlotType.Waveform && this._plotOrientation == PlotOrientation.Y && this._roi.CalculationContainer.WfrmY != null) ||
						 (this._plotType == PlotType.Waveform && this._plotOrientation == PlotOrientation.Z && this._roi.CalculationContainer.WfrmZ != null) ||
						 (this._plotType == PlotType.Spectrum && this._plotOrientation == PlotOrientation.X && this._roi.CalculationContainer.SpecX != null) ||
						 (this._plotType == PlotType.Spectrum && this._plotOrientation == PlotOrientation.Y && this._roi.CalculationContainer.SpecY != null) ||
						 (this._plotType == PlotType.Spectrum && this._plotOrientation == PlotOrientation.Z && this._roi.CalculationContainer.SpecZ != null))
				{
					List<ScaledDataSetF> scaledDataSets = new List<ScaledDataSetF>();	// will hold all the datasets to display - including overlays

					// create/setup waveform or spectrum plotter
					this._plotControl = new QuavirexPlotXY();

					ScaledDataSetF dataWfrm = null;
					ScaledDataSetF dataSpec = null;
					if (this._plotType == PlotType.Waveform)
					{
						QuavirexPlotSetup.SetupWaveformPlot(this._plotControl, this._roi, true);
						this._xAxisLabel = Properties.Resources.Time;

						// these are shown on the plot itself and since we already know the x and y direction, we don't need the extended strings
						_plotLabelString = LabelString;

						if (_plotOrientation == PlotOrientation.X)
							this._plotControl.Name = "pa_WX_" + this._roi.Name;
						else if (_plotOrientation == PlotOrientation.Y)
							this._plotControl.Name = "pa_WY_" + this._roi.Name;
						else
							this._plotControl.Name = "pa_WZ_" + this._roi.Name;

						// figure out the scaling and offsetting for the x and y axes both together
						dataWfrm = _roi.CalculationContainer.GetScaledWfrmDisplay(_plotOrientation, this._roi.LineColor, LabelString);

						// add the main annotation traces
						scaledDataSets.Add(dataWfrm);

						this._curDispUnit = dataWfrm.DispUnit;
					}
					else					// spectrum
					{
						QuavirexPlotSetup.SetupSpectrumPlot(this._plotControl, this._roi);
						this._xAxisLabel = Properties.Resources.Frequency;

						// these are shown on the plot itself and since we already know the x and y direction, we don't need the extended strings
						_plotLabelString = LabelString;

						if (_plotOrientation == PlotOrientation.X)
							this._plotControl.Name = "pa_SX_" + this._roi.Name;
						else if (_plotOrientation == PlotOrientation.Y)
							this._plotControl.Name = "pa_SY_" + this._roi.Name;
						else
							this._plotControl.Name = "pa_SZ_" + this._roi.Name;

						// figure out the scaling and offsetting for the x and y axes both together
						dataSpec = _roi.CalculationContainer.GetScaledSpecDisplay(_plotOrientation, this._roi.LineColor, LabelString);

						// add the main annotation traces
						scaledDataSets.Add(dataSpec);

						this._curDispUnit = dataSpec.DispUnit;
					}

					// are we to display any overlay traces?
					if (_showOvlys == true)
					{
						if (pd != null)
							this._plotControl.ShowLegend = pd.ShowLegend;

						PlotOverlayDetails pot = this._roi.PlotDetails.GetPlotOverlayDetails(_plotType, this._plotOrientation);
						if (pot != null)
						{
							foreach (OverlayTraceDetails td in pot.OverlayTraces)
							{
								if (this._plotType == PlotType.Waveform)
								{
									BaseOverlayTrace baseTrace = BaseOverlayTrace.GetOverlayTraceFromDetails(this._roi, td);
									WaveformOverlayTrace o = baseTrace as WaveformOverlayTrace;
									if (o.DataDisplay != null)
										scaledDataSets.Add(o.DataDisplay);
								}
								else
								{
									BaseOverlayTrace baseTrace = BaseOverlayTrace.GetOverlayTraceFromDetails(this._roi, td);
									SpectrumOverlayTrace o = baseTrace as SpectrumOverlayTrace;
									if (o.DataDisplay != null)
										scaledDataSets.Add(o.DataDisplay);
								}
							}
						}
					}

					// we now have all of our traces - calculate the y-axis units being displayed and update settings
					AmpDisplayUnit useUnit;
					if (pd != null && pd.UseExtLimits)
						useUnit = Helpers.NormalizeUnits(scaledDataSets.ToArray(), pd.ExtUnit);
					else
						useUnit = Helpers.NormalizeUnits(scaledDataSets.ToArray(), AmpDisplayUnit.Unspecified);

					if (this._plotType == PlotType.Waveform)
					{
						_yAxisLabel = _roi.CalculationContainer.WfrmAmplUnitString(false, useUnit);
						_yAxisLabelShort = _roi.CalculationContainer.WfrmAmplUnitString(true, useUnit);
					}
					else			// spectrum
					{
						bool specsqrt = false;
						_yAxisLabel = _roi.CalculationContainer.SpecAmplUnitString(false, useUnit, specsqrt);
						_yAxisLabelShort = _roi.CalculationContainer.SpecAmplUnitString(true, useUnit, specsqrt);
					}
					this._yAxisUnit = useUnit;

					float delta;

					if (this._plotType == PlotType.Waveform)
						delta = _roi.CalculationContainer.DeltaTime;
					else						// spectrum
						delta = _roi.CalculationContainer.DeltaFreq;

					// Spectrum bins 0 and 1 are skipped, so a 1024-point spectrum with DeltaFreq
					// 0.5 plots 1022 points starting at 1.0.
					int startidx = 2;					// we always start the spectrum at 2-hz since the reference, dc, and 1-block buffer have no meaningful bearing in the analysis

					for (int setnum = 0; setnum < scaledDataSets.Count; setnum++)
					{
						ScaledDataSetF ds = scaledDataSets[setnum];

						Data1Num d1n = new Data1Num();

						if (this._plotType == PlotType.Waveform)
							d1n.Populate(ds.NumPoints, ds.Values, 0, delta, ds.Offset * delta);
						else			// spectrum - adjust starting point
							d1n.Populate(ds.NumPoints - startidx, ds.Values, startidx, delta, delta * startidx);

						d1n.RPM = this._roi.PlotDetails.Rpm;

						if (setnum == 0)
							this._plotControl.SetData(d1n, null, ds.Name, ds.Name2, ds.IdColor, false);
						else
							this._plotControl.AddData(d1n, null, ds.Name, ds.Name2, ds.IdColor, false);
					}
				}

				// if the plot was not created, bail out...
				if (this._plotControl == null)
					return;

				this._plotControl.BackColor = QuavirexPlotSetup.ColorBackground;

				TraceAttributes attr0 = this._plotControl.GetAttributeSet(0);
				attr0.LineColor = QuavirexPlotSetup.ColorPrimaryTrace;
				this._plotControl.SetAttributeSet(0, attr0);

				if (this._plotType == PlotType.Transient)
				{
					TraceAttributes attr1 = this._plotControl.GetAttributeSet(1);
					attr1.LineColor = QuavirexPlotSetup.ColorDetailTrace;
					this._plotControl.SetAttributeSet(1, attr1);
				}
				else
				{
					for (int ovlyColorNum = 0; ovlyColorNum < QuavirexPlotSetup.ColorOverlayTraces.Length; ovlyColorNum++)
					{
						TraceAttributes attr1 = this._plotControl.GetAttributeSet(1 + ovlyColorNum);
						attr1.LineColor = QuavirexPlotSetup.ColorOverlayTraces[ovlyColorNum];
						this._plotControl.SetAttributeSet(1 + ovlyColorNum, attr1);
					}
				}

				this._plotControl.CursorColor = QuavirexPlotSetup.ColorCursors;
				this._plotControl.HarmonicCursorColor = QuavirexPlotSetup.ColorCursors;
				this._plotControl.CursorLineWidth = 2;
				this._plotControl.CursorDisplayMode = PlotCursorDisplayMode.None;
				this._plotControl.CursorMode = PlotCursorMode.Off;
				this._plotControl.CursorSnapMode = PlotCursorSnapMode.DropToPoint;
				this._plotControl.SetAxisCursInfoFormat(PlotAxis.X, "0.00");
				this._plotControl.SetAxisCursInfoFormat(PlotAxis.Y, "0.00");

				this._plotControl.HeadRoom = 5;

				// The first valid point of the main dataset becomes the starting crosshair
				// position, unscaled because the overlay scales it again.
				int stindex, edindex;
				this._plotControl.GetData(0).GetValidPoints(out stindex, out edindex);
				object[] ovly = this._plotControl.GetData(0).GetPoint(stindex);
				object xVal = this._plotControl.XAxis.UnscaleValue(ovly[0]);
				object yVal = this._plotControl.YAxis.UnscaleValue(ovly[1]);
				ovly[0] = xVal;
				ovly[1] = yVal;

				// add the playback tracking marker if any
				if (this._plotType == PlotType.Orbit)
				{
					if (pd != null && pd.UseExtLimits)
					{
						// when it comes to orbit plots, we need to convert the extended limits to the display units used - which may change so we need to unscale and scale anew here
						double prev_min, prev_max;

						prev_min = pd.ExtMinimum;
						prev_max = pd.ExtMaximum;

						// Fixed limits are stored in ExtUnit; they are converted when the plot
						// settles on a different display unit.
						if (this._xAxisUnit != AmpDisplayUnit.Unspecified && this._xAxisUnit != pd.ExtUnit)
						{
							// convert our limits to display units used
							prev_min = Helpers.ConvertValue(pd.ExtUnit, prev_min, this._xAxisUnit);
							prev_max = Helpers.ConvertValue(pd.ExtUnit, prev_max, this._xAxisUnit);
						}

						this._plotControl.XAxis.SetFixedScale(prev_min, prev_max, true);
						this._plotControl.YAxis.SetFixedScale(prev_min, prev_max, true);
					}
					else
					{
						this._plotControl.XAxis.SetAutoScale(true);
						this._plotControl.YAxis.SetAutoScale(true);
					}
				}
				else if (this._plotType == PlotType.Path)
				{
					// when it comes to path plots, we need to convert the extended limits to the display units used - which may change so we need to unscale and scale anew here
					PathPlotDetails ppd = pd as PathPlotDetails;

					if (ppd != null && ppd.UseExtLimits)
					{
						double prevX_min, prevX_max;
						double prevY_min, prevY_max;

						prevX_min = ppd.ExtMinimumX.HasValue ? ppd.ExtMinimumX.Value : pd.ExtMinimum;
						prevX_max = ppd.ExtMaximumX.HasValue ? ppd.ExtMaximumX.Value : pd.ExtMaximum;
						AmpDisplayUnit extUnitX = (ppd.ExtMinimumX.HasValue && (ppd.ExtUnitX ?? AmpDisplayUnit.Unspecified) != AmpDisplayUnit.Unspecified) ? ppd.ExtUnitX.Value : pd.ExtUnit;
						prevY_min = (double)ppd.ExtMinimumY;
						prevY_max = (double)ppd.ExtMaximumY;

						if (this._xAxisUnit != AmpDisplayUnit.Unspecified && this._xAxisUnit != extUnitX)
						{
							// convert our limits to display units used
							prevX_min = Helpers.ConvertValue(extUnitX, prevX_min, this._xAxisUnit);
							prevX_max = Helpers.ConvertValue(extUnitX, prevX_max, this._xAxisUnit);
						}

						if (this._yAxisUnit != AmpDisplayUnit.Unspecified && this._yAxisUnit != ppd.ExtUnit)
						{
							// convert our limits to display units used
							prevY_min = Helpers.ConvertValue(pd.ExtUnit, prevY_min, this._xAxisUnit);
							prevY_max = Helpers.ConvertValue(pd.ExtUnit, prevY_max, this._xAxisUnit);
						}

						this._plotControl.XAxis.SetFixedScale(prevX_min, prevX_max, true);
						this._plotControl.YAxis.SetFixedScale(prevY_min, prevY_max, true);
					}
					else
					{
						this._plotControl.XAxis.SetAutoScale(true);
						this._plotControl.YAxis.SetAutoScale(true);
					}
				}
				else
				{
					if (pd != null && pd.UseExtLimits)
					{
						double prev_min, prev_max;

						prev_min = (double)pd.ExtMinimum;
						prev_max = (double)pd.ExtMaximum;

						if (this._yAxisUnit != AmpDisplayUnit.Unspecified && this._yAxisUnit != pd.ExtUnit)
						{
							// convert our limits to display units used
							prev_min = Helpers.ConvertValue(pd.ExtUnit, prev_min, this._yAxisUnit);
							prev_max = Helpers.ConvertValue(pd.ExtUnit, prev_max, this._yAxisUnit);
						}

						this._plotControl.YAxis.SetFixedScale(prev_min, prev_max, true);
					}
					else
						this._plotControl.YAxis.SetAutoScale(true);
				}

				if (this._plotType == PlotType.Orbit || this._plotType == PlotType.Path)
				{
					CrosshairOverlay ovl = (CrosshairOverlay)this._plotControl.GetActiveOverlay("tracker");

					if (this._trackPlayback == true)
					{
						if (ovl == null)
						{
							ovl = new CrosshairOverlay("tracker", 0);
							ovl.CrosshairColor = QuavirexPlotSetup.ColorPlaybackMarker;
							ovl.FlagType = PlotCursorFlagType.Circle_Filled;
							ovl.FlagSize = 10;
							ovl.HorizontalLineLength = this._plotControl.Width / 2 - 5;
							ovl.VerticalLineLength = this._plotControl.Width / 2 - 5;
							ovl.LineWidth = 2;
							ovl.SetCrosshairCoordinate(ovly);
							this._plotControl.AddActiveOverlay(ovl);

							InitExportBitmap();
						}
						else
						{
							ovl.Visible = true;
							ovl.SetCrosshairCoordinate(ovly);
						}
					}
					else
					{
						if (ovl != null)
							this._plotControl.RemoveActiveOverlay("tracker");
					}
				}
				else if (this._plotType == PlotType.Waveform || this._plotType == PlotType.Transient)
				{
					if (pd != null)
					{
						TimeAxis x = this._plotControl.XAxis as TimeAxis;
						if (this._plotType == PlotType.Waveform)
						{
							if (x != null && x.TimeDisplay != ((WaveformPlotDetails)pd).XAxisUnits)
								x.TimeDisplay = ((WaveformPlotDetails)pd).XAxisUnits;
						}
						else
						{
							if (x != null && x.TimeDisplay != ((TransientPlotDetails)pd).XAxisUnits)
								x.TimeDisplay = ((TransientPlotDetails)pd).XAxisUnits;
						}
					}

					CrosshairOverlay ovl = (CrosshairOverlay)this._plotControl.GetActiveOverlay("tracker");
					if (this._trackPlayback == true)
					{
						if (ovl == null)
						{
							ovl = new CrosshairOverlay("tracker", 0);
							ovl.CrosshairColor = QuavirexPlotSetup.ColorPlaybackMarker;
							ovl.FlagType = PlotCursorFlagType.Circle_Filled;
							ovl.FlagSize = 10;
							ovl.HorizontalLineLength = 0;
							ovl.VerticalLineLength = this._plotControl.Height / 2 - 5;
							ovl.LineWidth = 2;
							ovl.SetCrosshairCoordinate(ovly);
							this._plotControl.AddActiveOverlay(ovl);

							InitExportBitmap();
						}
						else
						{
							ovl.Visible = true;
							ovl.SetCrosshairCoordinate(ovly);
						}
					}
					else
					{
						if (ovl != null)
							this._plotControl.RemoveActiveOverlay("tracker");
					}
				}
				else if (this._plotType == PlotType.Spectrum && pd != null)
				{
					this._plotControl.SetDataRPM(0, this._roi.CalculationContainer.RPM);
					FrequencyAxis x = (FrequencyAxis)this._plotControl.XAxis;
					x.SetFrequencyDisplayUnits(((SpectrumPlotDetails)pd).XAxisUnits, true);
					FrequencyAxis xaf = (FrequencyAxis)this._plotControl.XAxis;
					if (xaf != null && xaf.FrequencyDisplay != ((SpectrumPlotDetails)pd).XAxisUnits)
						xaf.FrequencyDisplay = ((SpectrumPlotDetails)pd).XAxisUnits;
					PositiveAxis yaf = (PositiveAxis)this._plotControl.YAxis;
					if (yaf != null && yaf.LogDisplay != ((SpectrumPlotDetails)pd).YAxisLog)
						yaf.LogDisplay = ((SpectrumPlotDetails)pd).YAxisLog;
				}

				// Sizing must come after the labels are set, because AdjustPlotSize chooses
				// between long and short labels and reinitialises the export bitmap.
				this.AdjustPlotSize(true);
				this._plotControl.Opacity = 100;
				this._plotControl.BackColor = Color.FromKnownColor(KnownColor.ControlLightLight);
			}							// if (IsPlotSpecValid)

			if (_container != null)
				_container.AnnotationPropertiesChanged();
		}

		public virtual string RoiDisplayName
		{
			get
			{
				if (_roi != null && _roi.DisplayName != null && _roi.DisplayName.Length > 0)
					return _roi.DisplayName;
				else
					return string.Empty;
			}
		}

		public virtual string LabelString
		{
			get
			{
				// these are shown on the plot itself and since we already know the x and y direction, we don't need the extended strings
				string _plotLblStr = _roi.Container.SharedSettings.ShowRoiNames == true ? RoiDisplayName : string.Empty;
				string orientstr = GetPlotOrientation();
				if (_plotLblStr.Length > 0 && orientstr.Length > 0)
					_plotLblStr += " - ";

				_plotLblStr += orientstr;

				return _plotLblStr;
			}

		}

		public virtual string GetPlotOrientation()
		{
			if (_plotOrientation == PlotOrientation.X)
				return "X";
			else if (_plotOrientation == PlotOrientation.Y)
				return "Y";
			else if (_plotOrientation == PlotOrientation.Z)
				return "Z";
			return string.Empty;
		}

		public bool AdjustPlotSize(bool force)
		{
			// make sure there is an image to show
			if (this.WidthScreen <= 0 || this.HeightScreen <= 0)
				return false;

			// did we already make an image at this size - if so, no need to do it again
			if ((force == false) && (this._imageWidth == (int)Math.Round(this.WidthScreen) && this._imageHeight == (int)Math.Round(this.HeightScreen)))
				return false;

			this._imageWidth = (int)Math.Round(this.WidthScreen);
			this._imageHeight = (int)Math.Round(this.HeightScreen);

			// adjust the plot control size (if the plot is being shown)
			if (this._plotControl == null)
				return false;

			// The plot control gets the annotation height minus the label strip, since
			// GetImageInternal draws the label above the plot.
			int borderheight = this._imageHeight - PlotAnnotation._plotLabelHeight;

			// if the current plot image is smaller than the minimum allowed plot dimension, scale it up to fit the control
			if (this._imageWidth >= QuavirexPlotSetup.MIN_PLOT_DIMENSION && borderheight >= QuavirexPlotSetup.MIN_PLOT_DIMENSION)
				this._plotControl.Size = new Size(this._imageWidth, borderheight);
			else
			{
				// scale to fit the plot control to the graph bitmap
				float scale = Math.Max(((float)QuavirexPlotSetup.MIN_PLOT_DIMENSION / (float)this._imageWidth), ((float)QuavirexPlotSetup.MIN_PLOT_DIMENSION / (float)borderheight));

				int bigWidth = (int)Math.Round(scale * this._imageWidth);
				int bigHeight = (int)Math.Round(scale * borderheight);
				this._plotControl.Size = new Size(bigWidth, bigHeight);
			}

			// set the labels using short variants if its too wide
			if (this._xAxisLabelShort == null || this._plotControl.GetLabelStringWidth(this._xAxisLabel) < this.WidthScreen - 25)
				this._plotControl.XAxisLabel = this._xAxisLabel;
			else
				this._plotControl.XAxisLabel = this._xAxisLabelShort;

			if (this._yAxisLabelShort == null || this._plotControl.GetLabelStringWidth(this._yAxisLabel) < this.HeightScreen - PlotAnnotation._plotLabelHeight - 25)
				this._plotControl.YAxisLabel = this._yAxisLabel;
			else
				this._plotControl.YAxisLabel = this._yAxisLabelShort;

			this.InitExportBitmap();

			return true;
		}

		internal QuavirexPlotXY Plot
		{
			get
			{
				return this._plotControl;
			}
		}

		public static string OrientationString(PlotOrientation dir)
		{
			switch (dir)
			{
				case PlotOrientation.X:
					return "X";

				case PlotOrientation.Y:
					return "Y";

				case PlotOrientation.Z:
					return "Z";
			}

			return string.Empty;
		}

		public string DirectionString(enDirection dir)
		{
			switch (dir)
			{
				case enDirection.X:
					return "X";

				case enDirection.Y:
					return "Y";
			}

			return string.Empty;
		}

		#region  Member Variables

		protected bool _attached = false;			// is this orbital plot attached to an ROI
		protected string _roiName = null;
		protected Roi _roi = null;					// link to ROI
		protected PlotType _plotType;				// type of plots to show - combination drop-down
		protected PlotOrientation _plotOrientation;	// direction of orientation
		protected bool _trackPlayback;				// show playback markers on the current plot
		private uint _latestIdx;
		protected bool _showConnector = true;		// should Roi connector to plots be displayed (true)
		protected bool _showOvlys = true;			// show overlay traces
		protected bool _showLegend = true;			// show legend on plot

		/// <summary>
		/// Plot control
		/// </summary>
		private QuavirexPlotXY _plotControl;
		private int _imageWidth;
		private int _imageHeight;

		/// <summary>
		/// Designates the master version of the PlotAnnotation. Each time the format is changed in a xxxxToXml or xxxxFromXml, this should be incremented appropriately.
		/// </summary>
		protected int pltVersion = 7;

		private bool sv_Available = false;
		protected int sv_xAxisUnits = -1;
		private double sv_rpm = 0;
		protected bool sv_yAxisLog = false;
		private OrbitRevLimits sv_orl = null;

		private bool sv_useExtLim = false;
		private double sv_extMin = 0;
		private double sv_extMax = 1;

		private uint _latestGetImageIdx;
		private Bitmap _latestGetImageBmp;

		protected static Font _fontPlotLbl = new Font(new FontFamily("Segoe UI"), 9, FontStyle.Bold, GraphicsUnit.Pixel);
		protected static SizeF _szPlotLabel = SizeF.Empty;
		protected static readonly int _plotLabelBorder = 2;
		protected static int _plotLabelHeight = -1;			// set to the actual value below

		// the actual units being displayed
		protected AmpDisplayUnit _xAxisUnit = AmpDisplayUnit.Unspecified;
		protected AmpDisplayUnit _yAxisUnit = AmpDisplayUnit.Unspecified;
		protected AmpDisplayUnit _curDispUnit = AmpDisplayUnit.Unspecified;
		protected string _plotLabelString;

		protected string _xAxisLabel = null;			// non-null value indicates that new plot needs to be created.
		protected string _xAxisLabelShort = null;		// used if space constraints require it
		protected string _yAxisLabel = null;			// non-null value indicates that new plot needs to be created.
		protected string _yAxisLabelShort = null;		// used if space constraints require it

		/// <summary>
		/// Runs once per process; the label height is shared by every plot annotation and used by
		/// AdjustPlotSize and GetImageInternal.
		/// </summary>
		static PlotAnnotation()
		{
			// initialize the plot label height member variable
			using (Graphics g = Graphics.FromImage(new Bitmap(30, 100)))
			{
				_szPlotLabel = g.MeasureString("X vs Y", _fontPlotLbl);
				// The label strip height is the measured text height plus a border on each side,
				// e.g. 12 px text gives 2*2+12 = 16 px.
				_plotLabelHeight = (2 * _plotLabelBorder) + (int)Math.Round(_szPlotLabel.Height);
			}
		}

		#endregion Member Variables

		#region properties

		public override string BaseName
		{
			get
			{
				return Controls.Properties.Resources.AnnotationSafeName_Plot;
			}
		}

		public override bool Creating
		{
			get
			{
				return this._creating;
			}

			set
			{
				if (this._creating != value)
				{
					this._creating = value;
					if (this._creating == false)
					{
                        // Leaving creation mode is the point where the plot is first built and the
                        // annotation activated.
                        CreatePlot(); 
						this._container.ActivateAnnotation(this);
					}
				}
			}
		}

		public override bool ShowLine
		{
			get
			{
				// if we have an ROI, then we always display the line
				return _roi != null ? true : false;
			}

			set
			{
				// setting of this property is ignored - you cannot hide this line if there is an ROI
				this._showLine = _roi != null ? true : false;
			}
		}

		public override bool ShowFill
		{
			get
			{
				// always show the fill
				return true;
			}

			set
			{
				this._showFill = true;
			}
		}

		public override Color FillColor
		{
			get
			{
				// get the plot background color directly
				return Color.FromKnownColor(KnownColor.ControlLightLight);
			}

			set
			{
				// set the plot background color directly - and discard any changes to the member variables
				this._fillColor = Color.FromKnownColor(KnownColor.ControlLightLight);
				if (this._plotControl != null)
					this._plotControl.BackColor = this._fillColor;
				_container.AnnotationPropertiesChanged();
			}
		}

		public override int FillTransparency
		{
			get
			{
				// get the plot background color directly
				return 0;
			}

			set
			{
				// set the plot background color directly - and discard any changes to the member variables
				this._fillOpacity = 100;
				if (this._plotControl != null)
					this._plotControl.Opacity = this._fillOpacity;
				_container.AnnotationPropertiesChanged();
			}
		}

		public override double Angle
		{
			get
			{
				return 0;
			}

			set
			{
				// Plot annotations are never rotated, so any angle becomes 0.
				this._angle = 0;
			}
		}

		public override AnnotationContainer Container
		{
			get
			{
				return (this._container);
			}

			set
			{
				// release the various things we link to
				if (this._container != null)
				{
					// do any specialty unlinking first
					if (this._trackPlayback == true)
						this._container.FrameIndexUpdate -= new AnnotationContainer.FrameIndexUpdateHandler(_container_FrameIndexUpdate);

					this._container.RoiDataRescaled -= new AnnotationContainer.RoiDataRescaledHandler(_container_RoiDataRescaled);

					this._container = null;
				}

				// link to the new container
				this._container = value;

				if (this._container != null)
				{
					this._parent = this._container.Parent;

					// handle any specialized linking
					if (this._trackPlayback == true)
						this._container.FrameIndexUpdate += new AnnotationContainer.FrameIndexUpdateHandler(_container_FrameIndexUpdate);

					// unlike base plot, we cannot enable and disable our data rescaled event - we *MUST* always be prepared to respond to data-resalce events
					this._container.RoiDataRescaled += new AnnotationContainer.RoiDataRescaledHandler(_container_RoiDataRescaled);
				}
			}
		}

		internal string RoiName
		{
			get
			{
				return this._roiName;
			}
		}

		public Roi RegionOfInterest
		{
			get
			{
				return (this._roi);
			}

			set
			{
				// if our link has changed, we need to re-link our events here, too
				if (this._roi != value)
				{
					// release our existing event linkages if we have any
					if (this._roi != null)
					{
						this._roi.PropertyChanged -= new Roi.PropertyChangedHandler(_roi_PropertyChanged);
						this._roi.DataChanged -= new Roi.DataChangedHandler(_roi_DataChanged);
						this._roi.UnitsChanged -= new Roi.UnitsChangedHandler(_roi_UnitsChanged);
						this._roi.PlotDetailsChanged -= new Roi.PlotDetailsChangedHandler(_roi_PlotDetailsChanged);

						this._roi = null;
					}

					// attach to the new ROI
					this._roi = value;

					// and attach to events that could cause the link to change
					if (this._roi != null)
					{
						this._roi.PropertyChanged += new Roi.PropertyChangedHandler(_roi_PropertyChanged);
						this._roi.DataChanged += new Roi.DataChangedHandler(_roi_DataChanged);
						this._roi.UnitsChanged += new Roi.UnitsChangedHandler(_roi_UnitsChanged);
						this._roi.PlotDetailsChanged += new Roi.PlotDetailsChangedHandler(_roi_PlotDetailsChanged);

						this._roiName = _roi.Name;			// set the roi name
						// The annotation line color follows the ROI color whenever the ROI is set
						// or changes.
						this._lineColor = _roi.LineColor;	// always keep the line color in sync with the ROI line color
					}
					else
						this._roiName = null;

					CreatePlot();					// create/recreate the plot to include display of any units data
				}
			}
		}

		private void _roi_PlotDetailsChanged(object sender)
		{
			CreatePlot();					// create/recreate the plot to include display of any units data

		}

		private void _roi_UnitsChanged(object sender)
		{
			CreatePlot();					// create/recreate the plot to include display of any units data
		}

		// generic property change of the ROI
		void _roi_PropertyChanged(object sender)
		{
			this._roiName = _roi.Name;						// set the roi name
			this._lineColor = _roi.LineColor;				// always keep the line color in sync with the ROI line color

			this.Container.AnnotationPropertiesChanged();	// this causes the annotation to move itself based on the new location of the Roi
		}

		void _roi_DataChanged(object sender, bool hasData)
		{
			CreatePlot();
		}

		void _container_RoiDataRescaled(object sender)
		{
			CreatePlot();
		}

		public void UseExternalLimits(float ampMin, float ampMax, AmpDisplayUnit ampUnit, float? xMin = null, float? xMax = null, AmpDisplayUnit xUnit = AmpDisplayUnit.Unspecified)
		{
			BasePlotDetails pd = this.RegionOfInterest.PlotDetails.GetPlotDetails(this._plotType, this._plotOrientation);

			if (pd != null)
			{
				if (pd.ExtMinimum != ampMin)
					pd.ExtMinimum = ampMin;
				if (pd.ExtMaximum != ampMax)
					pd.ExtMaximum = ampMax;
				if (pd.ExtUnit != ampUnit)
					pd.ExtUnit = ampUnit;

				// this only applies to path plots - if we have an x specified, setup the units for it here as well
				if (pd is PathPlotDetails)
				{
					PathPlotDetails ppd = pd as PathPlotDetails;
					if (ppd.ExtMinimumX != xMin)
						ppd.ExtMinimumX = xMin;
					if (ppd.ExtMaximumX != xMax)
						ppd.ExtMaximumX = xMax;
					if (ppd.ExtUnitX != xUnit)
						ppd.ExtUnitX = xUnit;
				}

				if (pd.UseExtLimits != true)
					pd.UseExtLimits = true;
			}

			_latestGetImageBmp = null;

			// this will cause the plot to update and use the plot bounds that have been set here
			this.CreatePlot();
		}

		public void UseLocalLimits()
		{
			if (this.RegionOfInterest == null)
				return;

			BasePlotDetails pd = this.RegionOfInterest.PlotDetails.GetPlotDetails(this._plotType, this._plotOrientation);

			if (pd != null && pd.UseExtLimits == true)
				pd.UseExtLimits = false;

			_latestGetImageBmp = null;

			// this will cause the plot to update and use the plot bounds that have been set here
			this.CreatePlot();
		}

		public bool IsPlotSpecValid
		{
			get
			{
				// A plot being drawn out by the user is never valid, so no plot is built until
				// creation ends.
				if (_creating == true)
					return false;

				if (_roi == null || this._roi.CalculationContainer == null)
					return false;

				if (_plotType == PlotType.Unspecified)
					return false;

				// Orbit and path plots are valid without an orientation; all other types need X, Y
				// or Z.
				if (_plotOrientation == PlotOrientation.Unspecified && _plotType != PlotType.Orbit && _plotType != PlotType.Path)
					return false;

				return true;
			}
		}

		public PlotType PlotType
		{
			get
			{
				return _plotType;
			}

			set
			{
				if (_plotType != value)
				{
					_plotType = value;

					// Choosing a type resets tracking: on for time-based and XY types, off for
					// spectrum.
					if (_plotType == PlotType.Waveform || _plotType == PlotType.Orbit || _plotType == PlotType.Transient || _plotType == PlotType.Path)
						TrackPlayback = true;
					if (_plotType == PlotType.Spectrum)
						TrackPlayback = false;

					if (_plotType == PlotType.Transient || _plotType == PlotType.Path)
						ShowRoiConnector = false;

					// Orbit and path plots drop any orientation because they have none.
					if (_plotType == PlotType.Orbit || _plotType == PlotType.Path)
					{		// orbit / Path  plots don't have a direction
						if (_plotOrientation != PlotOrientation.Unspecified)
							_plotOrientation = PlotOrientation.Unspecified;
					}

					PlotManagerEvents.Instance.NotifySetPlotState(_plotType);

					CreatePlot();
				}
			}
		}

		public PlotOrientation PlotDirection
		{
			get
			{
				return _plotOrientation;
			}

			set
			{
				if (_plotOrientation != value)
				{
					_plotOrientation = value;
					CreatePlot();
				}
			}
		}

		public bool TrackPlayback
		{
			get
			{
				return _trackPlayback;
			}

			set
			{
				// if there's a change to make, do it now
				if (this._trackPlayback != value)
				{
					// remove any event linkage if we had tracked the playback prior to this event
					if (_trackPlayback == true && _container != null)
						this._container.FrameIndexUpdate -= new AnnotationContainer.FrameIndexUpdateHandler(_container_FrameIndexUpdate);

					// update the tracking value and do whatever tracking is required
					if (_plotType == PlotType.Orbit || _plotType == PlotType.Waveform || _plotType == PlotType.Transient || _plotType == PlotType.Path)
						this._trackPlayback = value;		// only waveform, orbit, transient, and path plots support (and CAN) track playback
					else
						this._trackPlayback = false;

					// handle any UI-related changes now
					this.CreatePlot();


					// perform any changes now that require the possibly changed tracking state
					if (_trackPlayback == true && _container != null)
						this._container.FrameIndexUpdate += new AnnotationContainer.FrameIndexUpdateHandler(_container_FrameIndexUpdate);
				}
			}
		}

		public bool ShowRoiConnector
		{
			get
			{
				return _showConnector;
			}

			set
			{
				if (this._showConnector != value)
				{
					// Transient and path plots always keep the connector off, whatever value is
					// requested.
					if (this._plotType != PlotType.Transient && this._plotType != PlotType.Path)		// transients and paths can never have a connector
						this._showConnector = value;
					else
						this._showConnector = false;

					if (_container != null)
						_container.AnnotationPropertiesChanged();
				}
			}
		}

		public bool ShowOverlayTraces
		{
			get
			{
				return _showOvlys;
			}

			set
			{
				if (this._showOvlys != value)
				{
					this._showOvlys = value;
					CreatePlot();		// recreate the plot in order to show/hide the traces

					if (_container != null)
						_container.AnnotationPropertiesChanged();
				}
			}
		}

		public bool ShowLegend
		{
			get
			{
				return _showLegend;
			}

			set
			{
				if (this._showLegend != value)
				{
					// Transient plots always keep the legend off, because their traces come in raw
					// and smoothed pairs.
					if (this._plotType != PlotType.Transient)		// transients can never have a legend - can cause bad behavior because it should be in pairs of traces
						this._showLegend = value;
					else
						this._showLegend = false;
					CreatePlot();		// recreate the plot in order to show/hide the traces

					if (_container != null)
						_container.AnnotationPropertiesChanged();
				}
			}
		}



		protected void InitExportBitmap()
		{
			// In transient path mode the export covers only the active segment's index range;
			// otherwise -1 marks the whole range.
			if (this._roi.CalculationMode == enROICalculationMode.TransientPath)
			{
				TransPathSegment seg = this._roi.CalculationContainer.TransPathActiveSegment;
				this._plotControl.InitExportBitmap(_trackPlayback, seg.PathStartIdx, seg.PathEndIdx);
			}
			else
			{
				this._plotControl.InitExportBitmap(_trackPlayback, -1, -1);
			}
		}

		void _container_FrameIndexUpdate(object sender, uint index)
		{
			if ((this._trackPlayback == true && this._plotControl != null && index != this._latestIdx))
			{
				uint useidx = index;

				if (this._roi.CalculationMode == enROICalculationMode.TransientPath)
				{
					TransPathSegment seg = this._roi.CalculationContainer.TransPathActiveSegment;

					// Frames outside the active transient segment hide the tracker but still
					// record the index, so the same frame is not handled twice.
					if (index < seg.PathStartIdx || useidx > seg.PathEndIdx)
					{
						// the crosshair overlay is always going to be there, but we simply hide it
						CrosshairOverlay ovl = (CrosshairOverlay)this._plotControl.GetActiveOverlay("tracker");
						if (ovl != null && ovl.Visible == true)
							ovl.Visible = false;
						this._latestIdx = index;
						return;
					}
					// The frame index becomes an offset into the segment data, e.g. frame 1250
					// with PathStartIdx 1200 shows point 50.
					useidx = index - (uint)seg.PathStartIdx;
				}

				bool hasgoodpoint = false;
				Data data = null;
				if (useidx >= 0 && this._plotControl != null && this._plotControl.DataSets > 0)
				{
					data = this._plotControl.GetData(0);
					// An index past the end of the first dataset leaves the tracker where it was
					// and does not update _latestIdx.
					if (useidx < data.Points)			// can happen if data is removed while plot is being played back
						hasgoodpoint = true;
				}

				if (hasgoodpoint == false)
					return;

				// the first dataset will contain the point to show the tracker for
				// we always have to unscale the string before we send it to the plotter since it gets scaled upon setting
				object[] pnt = data.GetPoint((int)useidx);

				if (pnt == null)
					return;

				object xVal = this._plotControl.XAxis.UnscaleValue(pnt[0]);		// get the scaled value back to the original value
				object yVal = this._plotControl.YAxis.UnscaleValue(pnt[1]);		// get the scaled value back to the original value
				pnt[0] = xVal;
				pnt[1] = yVal;

				if (this._plotType == PlotType.Orbit || this._plotType == PlotType.Path)
				{
					// the crosshair overlay is always going to be there, but we simply hide it
					CrosshairOverlay ovl = (CrosshairOverlay)this._plotControl.GetActiveOverlay("tracker");
					if (_trackPlayback == true)
					{
						if (ovl == null)
						{
							// setup the basic crosshairs
							ovl = new CrosshairOverlay("tracker", 0);
							ovl.CrosshairColor = QuavirexPlotSetup.ColorPlaybackMarker;
							ovl.FlagType = PlotCursorFlagType.Circle_Filled;
							ovl.FlagSize = 10;
							ovl.HorizontalLineLength = this._plotControl.Width / 2 - 5;
							ovl.VerticalLineLength = this._plotControl.Width / 2 - 5;
							ovl.LineWidth = 2;
							ovl.SetCrosshairCoordinate(pnt);		// intial position: set the crosshair to the initial position
							this._plotControl.AddActiveOverlay(ovl);

							InitExportBitmap();
						}
						else
						{
							ovl.Visible = true;
							ovl.SetCrosshairCoordinate(pnt);
						}
					}
					else
					{
						if (ovl != null)
							this._plotControl.RemoveActiveOverlay("tracker");
					}
				}
				else if (this._plotType == PlotType.Waveform || this._plotType == PlotType.Transient)
				{
					CrosshairOverlay ovl = (CrosshairOverlay)this._plotControl.GetActiveOverlay("tracker");
					if (_trackPlayback == true)
					{
						if (ovl == null)
						{
							// setup the basic crosshairs
							ovl = new CrosshairOverlay("tracker", 0);
							ovl.CrosshairColor = QuavirexPlotSetup.ColorPlaybackMarker;
							ovl.FlagType = PlotCursorFlagType.Circle_Filled;
							ovl.FlagSize = 10;
							ovl.HorizontalLineLength = 0;
							ovl.VerticalLineLength = this._plotControl.Height / 2 - 5;
							ovl.LineWidth = 2;
							ovl.SetCrosshairCoordinate(pnt);		// intial position: set the crosshair to the initial position
							this._plotControl.AddActiveOverlay(ovl);

							InitExportBitmap();
						}
						else
						{
							ovl.Visible = true;
							ovl.SetCrosshairCoordinate(pnt);
						}
					}
					else
					{
						if (ovl != null)
							this._plotControl.RemoveActiveOverlay("tracker");
					}
				}

				this._latestIdx = index;
			}
		}

		public Bitmap GetImage(uint idx)
		{
			return GetImageInternal(idx);
		}

		protected Bitmap GetImageInternal(uint idx)
		{
			if (this._plotControl == null || this._plotControl.Width <= 0 || this._plotControl.Height <= 0)
				return null;

			if (AdjustPlotSize(false))
			{
				// new plot, so so clear this stuff
				_latestGetImageIdx = 0;
				_latestGetImageBmp = null;
			}

			// An index of 0 means "use the last playback frame", so frame 0 itself can never be
			// requested explicitly.
			uint indx = idx>0 ? idx : _latestIdx;

			// The composed bitmap is cached per frame index; callers receive the same Bitmap
			// instance until the index or size changes.
			if (indx == _latestGetImageIdx && _latestGetImageBmp != null)
				return _latestGetImageBmp;

			_latestGetImageIdx = indx;

			Bitmap imageBmp = this._plotControl.GetExportPlotBitmap(indx);

			// The image is the label strip of height _plotLabelHeight on top, with the plot bitmap
			// stretched into the remaining height.
			_latestGetImageBmp = new Bitmap(_imageWidth, _imageHeight);

			using (Graphics gr = Graphics.FromImage(_latestGetImageBmp))
			{
				// fill background
				SolidBrush bk = new SolidBrush(QuavirexPlotSetup.ColorPlotOrientBackground);
				Rectangle back = new Rectangle(0, 0, _imageWidth, _plotLabelHeight);
				gr.FillRectangle(bk, back);

				// print the plot label
				SolidBrush fr = new SolidBrush(QuavirexPlotSetup.ColorPlotOrientForeground);
				gr.DrawString(_plotLabelString, _fontPlotLbl, fr, _plotLabelBorder, _plotLabelBorder);

				// draw the plot
				Rectangle plotDrawRect = new Rectangle(0, _plotLabelHeight, _imageWidth, _imageHeight - _plotLabelHeight);
				gr.DrawImage(imageBmp, plotDrawRect);
			}

			return _latestGetImageBmp;
		}
		#endregion properties
	}
}
