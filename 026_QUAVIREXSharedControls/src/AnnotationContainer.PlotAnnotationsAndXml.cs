/*
 * Reads ROI sets from XML, checks XML strings for ROI, annotation, region and distance-marker
 * headers, and keeps plot annotations scaled and in step with unit preferences. Loading either
 * returns a detached ROI list or replaces the container's own list. When it replaces the list,
 * each ROI is attached to the container, renamed where needed and given the supplied rpm. The unit
 * preference setters push units into every ROI and then call ScalePlotAnnotations. When
 * autoscaling is on, that method merges the display limits of all ROIs' spectra, waveforms and
 * transient data into shared ranges and hands them to each plot annotation by plot type. RotateROI
 * builds a rotated copy of an ROI for a quarter turn of its image.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls {
	/// <summary>
	/// AnnotationContainer holds the annotations for a given float window view.
	/// </summary>
	public partial class AnnotationContainer {

		#region Static methods
		/// <summary>
		/// Converts the raw XML data into a ROI list without changing/destroying the existing internal ROI list.
		/// </summary>
		/// <param name="xr">XML reader from which to parse.</param>
		/// <param name="showMotVec">Indicator for whether to show motion vectors on the resulting ROI's</param>
		/// <param name="motVecScaling">Motion vector scaling, which gets set in this method.</param>
		/// <returns>A list of new regions of interest.</returns>
		public static List<Roi> ConvertXmlToROIs(XmlTextReader xr, out bool showMotVec, out MotionVectorScaling motVecScaling) {
			// The outputs are set first, so callers see false and null if parsing fails early. Any
			// exception is traced and swallowed, so the result holds only the ROIs read before the
			// failure, possibly none.
			List<Roi> roiList = new List<Roi>();
			showMotVec = false;
			motVecScaling = null;
			try {
				// Read moves to the first node. The elements are then read strictly in order:
				// RoiSet, version, cultureName, numROIs, the ROIs, showMotVects (version 4 and
				// later), and an optional MVScaling.
				xr.Read();
				if (!xr.IsStartElement("RoiSet"))
					throw new Exception("RoiSet StartElement not found");
				xr.ReadStartElement("RoiSet");
				int xmlVersion = Int32.Parse(xr.ReadElementString("version"));
				// Data written in a newer format than this class's version is refused. Older
				// versions are read, and elements added later are skipped by the version checks
				// below.
				if (xmlVersion > version)
					throw new Exception("Invalid RoiSet version");
				// Numbers in each ROI are parsed with the culture the data was written in. The
				// current culture is kept when the names match; otherwise a culture is built from
				// the stored name, which throws for an unknown name and ends the parse.
				CultureInfo roiCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
				string strCulture = xr.ReadElementString("cultureName");
				if (strCulture != roiCulture.Name)
					roiCulture = new CultureInfo(strCulture);
				// The count drives the loop, so a count larger than the number of ROIs present
				// makes Roi.FromXml fail part way, leaving the ROIs read so far.
				int roiNum = Int32.Parse(xr.ReadElementString("numROIs"));
				for (int i = 0; i < roiNum; i++) {
					// ROIs returned from here are not attached to any container and keep their
					// stored names.
					Roi r = (Roi)Roi.FromXml(xr, roiCulture);
					roiList.Add(r);
				}
				if (xmlVersion >= 4) {
					showMotVec = Boolean.Parse(xr.ReadElementString("showMotVects"));
				}
				// MVScaling is optional. An error while reading it is ignored, leaving
				// motVecScaling either null or a partly filled object, and parsing continues to
				// the end element.
				try {
					if (xr.IsStartElement("MVScaling")) {
						motVecScaling = new MotionVectorScaling();
						motVecScaling.FromXml(xr);
					}
				} catch (Exception) { }
				// Consumes the closing RoiSet tag so the reader ends up after the set.
				xr.ReadEndElement();
			}
			catch (Exception ex) {
				Trace.WriteLine("AnnotationContainer.ConvertXMlToROIs - Exception: " + ex.Message);
			}
			return roiList;
		}
		#endregion Static methods

		#region Public methods
		/// <summary>
		/// Builds the ROI list from XML directly into the internal ROI list.
		/// </summary>
		/// <param name="xr">The XML directory reader.</param>
		/// <param name="rpm">The default rpm value if not specified in the ROI data.</param>
		/// <param name="rename">Indicator of whether to rehash the original ROI name.</param>
		public void ROIsFromXml(XmlTextReader xr, double rpm, bool rename = false) {
			// Uses the same layout and checks as ConvertXmlToROIs but fills the container's own
			// list. Errors are traced and swallowed, and the change events below fire whether or
			// not the parse succeeded.
			try {
				xr.Read();
				if (!xr.IsStartElement("RoiSet"))
					throw new Exception("RoiSet StartElement not found");
				xr.ReadStartElement("RoiSet");
				int xmlVersion = Int32.Parse(xr.ReadElementString("version"));
				if (xmlVersion > version)
					throw new Exception("Invalid RoiSet version");
				CultureInfo roiCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
				string strCulture = xr.ReadElementString("cultureName");
				if (strCulture != roiCulture.Name)
					roiCulture = new CultureInfo(strCulture);
				// The list is cleared only after the header has been validated, so a bad or
				// too-new header leaves the existing ROIs in place. A failure inside the loop
				// leaves only the ROIs read so far.
				this._listROIs.Clear();
				int roiNum = Int32.Parse(xr.ReadElementString("numROIs"));
				for (int i = 0; i < roiNum; i++) {
					Roi r = (Roi)Roi.FromXml(xr, roiCulture);
					// The ROI, and the secondary ROI of a stereo pair, point back to this
					// container before they are named.
					r.Container = this;
					if (r is StereoRoi)
						((StereoRoi)r).SecondaryRoi.Container = this;
					
					// A new name comes from SafeAnnotationName on the base name when renaming is
					// requested or when the stored name is null or empty.
					if (rename || r.Name == null || r.Name.Length <= 0)
						r.Name = SafeAnnotationName(r.BaseName);


					r.PlotDetails.Rpm = rpm;
					if (r.CalculationContainer != null) {
						// Only calculation data read from a version before 15, the first to store the rpm,
						// takes the default rpm; newer data keeps its stored value. Plot details
						// always take the supplied rpm.
						if (r.CalculationContainer.FromXmlVersion < 15)
							r.CalculationContainer.RPM = rpm;
					}
					this._listROIs.Add(r);
				}
				if (xmlVersion >= 4) {
					// Stored directly in the field; listeners learn of the new value through
					// MotionVectorPrefsChanged below.
					this._showMotionVectors = Boolean.Parse(xr.ReadElementString("showMotVects"));
				}
				try {
					if (xr.IsStartElement("MVScaling")) {
						// An existing scaling object is reused and filled in place. ForceRescale
						// is called only after FromXml has read all its values.
						if (this._motVecScaling == null)
							this._motVecScaling = new MotionVectorScaling();
						this._motVecScaling.FromXml(xr);
						this._motVecScaling.ForceRescale();
					}
				} catch (Exception) { }
				xr.ReadEndElement();
			}
			catch (Exception ex) {
				Trace.WriteLine("AnnotationContainer.ROIsFromXml - Exception: " + ex.Message);
			}
			// Both notifications are raised even after a failed parse, so listeners refresh after
			// every load attempt. The motion vector event comes before the count change.
			if (this.MotionVectorPrefsChanged != null)
				this.MotionVectorPrefsChanged(this);

			this.NotifyRoiCountChange();
		}
		#endregion

		/// <summary>
		/// Maps an annotation menu action to the annotation kind it creates, one to one by name.
		/// Any other action, which creates nothing, yields null.
		/// </summary>
		public AnnotationCreateType? CreateType(AnnotationMenuAction action) {
			switch (action) {
				case AnnotationMenuAction.Line:
					return AnnotationCreateType.Line;
				case AnnotationMenuAction.Rectangle:
					return AnnotationCreateType.Rectangle;
				case AnnotationMenuAction.Ellipse:
					return AnnotationCreateType.Ellipse;
				case AnnotationMenuAction.Text:
					return AnnotationCreateType.Text;
				case AnnotationMenuAction.Polygon:
					return AnnotationCreateType.Polygon;
				case AnnotationMenuAction.Polyline:
					return AnnotationCreateType.Polyline;
				case AnnotationMenuAction.Image:
					return AnnotationCreateType.Image;
				case AnnotationMenuAction.Plot:
					return AnnotationCreateType.Plot;
				case AnnotationMenuAction.DateTime:
					return AnnotationCreateType.DateTime;
				case AnnotationMenuAction.Logo:
					return AnnotationCreateType.Logo;
				case AnnotationMenuAction.MeasDistance:
					return AnnotationCreateType.MeasDistance;
				case AnnotationMenuAction.MeasAngle:
					return AnnotationCreateType.MeasAngle;
				case AnnotationMenuAction.BulletList:
					return AnnotationCreateType.BulletList;
				case AnnotationMenuAction.ZoomBox:
					return AnnotationCreateType.ZoomBox;
				case AnnotationMenuAction.ScaledGrid:
					return AnnotationCreateType.ScaledGrid;
				default:
					return null;
			}
		}

		/// <summary>
		/// Rebuilds every plot annotation bound to the ROI's name that has the given plot type and
		/// orientation. ROIs are matched by name, not by reference, so plots keyed to an older name
		/// do not match.
		/// </summary>
		public void RefreshPlotAnnotation(Roi roi, PlotType type, PlotOrientation layout) {
			foreach (Annotation a in this._listAnnotations) {
				PlotAnnotation pa = a as PlotAnnotation;
				if (pa != null) {
					if (pa.RoiName == roi.Name && pa.PlotType == type && pa.PlotDirection == layout)
						pa.CreatePlot();
				}
			}
		}

		/// <summary>
		/// Like RefreshPlotAnnotation, but rebuilds all of the ROI's plots regardless of type or
		/// orientation.
		/// </summary>
		public void RefreshRoiPlotAnnotations(Roi roi) {
			foreach (Annotation a in this._listAnnotations) {
				PlotAnnotation pa = a as PlotAnnotation;
				if (pa != null) {
					if (pa.RoiName == roi.Name)
						pa.CreatePlot();
				}
			}
		}

		/// <summary>
		/// Setting the current value does nothing. A change rescales at once, switching plots
		/// between shared and own limits and raising AnnotationsChanged.
		/// </summary>
		public bool AutoscalePlots {
			get { return this._autoscalePlots; }
			set {
				if (this._autoscalePlots == value)
					return;
				this._autoscalePlots = value;
				this.ScalePlotAnnotations();
			}
		}

		/// <summary>
		/// Scales the plots to the point that all plot annotations share the same scale.
		/// </summary>
		public void ScalePlotAnnotations() {
			// Each plot family keeps a running left/right range and its units. Unknown units mean
			// nothing has been merged yet, so the first contribution replaces the
			// MaxValue/MinValue seeds outright.
			if (this._autoscalePlots) {
				float specLeft = float.MaxValue;
				float specRight = float.MinValue;
				AmpDisplayUnit specUnits = AmpDisplayUnit.Unknown;
				float waveLeft = float.MaxValue;
				float waveRight = float.MinValue;
				AmpDisplayUnit waveUnits = AmpDisplayUnit.Unknown;
				float transLeft = float.MaxValue;
				float transRight = float.MinValue;
				AmpDisplayUnit transXUnits = AmpDisplayUnit.Unknown;
				float phaseLeft = float.MaxValue;
				float phaseRight = float.MinValue;
				AmpDisplayUnit transYUnits = AmpDisplayUnit.Unknown;
				float pLeft = float.MaxValue;
				float pRight = float.MinValue;
				AmpDisplayUnit pUnits = AmpDisplayUnit.Unknown;
				// Every ROI with a calculation container contributes; ROIs without one are
				// skipped.
				foreach (Roi r in this._listROIs) {
					if (r.CalculationContainer != null) {
						// spectrum X
						if (r.CalculationContainer.SpecX != null) {
							float specXLeftLimitDisplay;
							float specXRightLimitDisplay;
							AmpDisplayUnit specXUnits;
							r.CalculationContainer.GetSpecXLimitsDisplay(out specXLeftLimitDisplay, out specXRightLimitDisplay, out specXUnits);
							// The first spectrum taken sets the range and units. Later ones go
							// through NormalizeUnits with both ranges held in arrays, and the
							// limits are read back from the arrays after the call, so any
							// conversion written into them is kept before the union is taken. For
							// example, 0..100 merged with 0..250 in the same units gives 0..250.
							if (specUnits == AmpDisplayUnit.Unknown) {
								specLeft = specXLeftLimitDisplay;
								specRight = specXRightLimitDisplay;
								specUnits = specXUnits;
							} else {
								double[] specDisplay = new double[] { specLeft, specRight };
								double[] specXDisplay = new double[] { specXLeftLimitDisplay, specXRightLimitDisplay };
								specUnits = Helpers.NormalizeUnits(specUnits, specDisplay, specXUnits, specXDisplay);
								specLeft = (float)Math.Min(specDisplay[0], specXDisplay[0]);
								specRight = (float)Math.Max(specDisplay[1], specXDisplay[1]);
							}
						}
						// spectrum Y
						if (r.CalculationContainer.SpecY != null) {
							float specYLeftLimitDisplay;
							float specYRightLimitDisplay;
							AmpDisplayUnit specYUnits;
							r.CalculationContainer.GetSpecYLimitsDisplay(out specYLeftLimitDisplay, out specYRightLimitDisplay, out specYUnits);
							// X and Y spectra share one range, so Spectrum plots of both axes get
							// the same scale.
							if (specUnits == AmpDisplayUnit.Unknown) {
								specLeft = specYLeftLimitDisplay;
								specRight = specYRightLimitDisplay;
								specUnits = specYUnits;
							} else {
								double[] specDisplay = new double[] { specLeft, specRight };
								double[] specYDisplay = new double[] { specYLeftLimitDisplay, specYRightLimitDisplay };
								specUnits = Helpers.NormalizeUnits(specUnits, specDisplay, specYUnits, specYDisplay);
								specLeft = (float)Math.Min(specDisplay[0], specYDisplay[0]);
								specRight = (float)Math.Max(specDisplay[1], specYDisplay[1]);
							}
						}
						// waveform X
						if (r.CalculationContainer.WfrmX != null) {
							float wfrmXLeftLimitDisplay;
							float wfrmXRightLimitDisplay;
							AmpDisplayUnit wfrmXUnits;
							r.CalculationContainer.GetWfrmXLimitsDisplay(out wfrmXLeftLimitDisplay, out wfrmXRightLimitDisplay, out wfrmXUnits);
							// Waveform X and Y likewise merge into one range, which also feeds
							// Orbit plots.
							if (waveUnits == AmpDisplayUnit.Unknown) {
								waveLeft = wfrmXLeftLimitDisplay;
								waveRight = wfrmXRightLimitDisplay;
								waveUnits = wfrmXUnits;
							} else {
								double[] waveDisplay = new double[] { waveLeft, waveRight };
								double[] wfrmXDisplay = new double[] { wfrmXLeftLimitDisplay, wfrmXRightLimitDisplay };
								waveUnits = Helpers.NormalizeUnits(waveUnits, waveDisplay, wfrmXUnits, wfrmXDisplay);
								waveLeft = (float)Math.Min(waveDisplay[0], wfrmXDisplay[0]);
								waveRight = (float)Math.Max(waveDisplay[1], wfrmXDisplay[1]);
							}
						}
						// waveform Y
						if (r.CalculationContainer.WfrmY != null) {
							float wfrmYLeftLimitDisplay;
							float wfrmYRightLimitDisplay;
							AmpDisplayUnit wfrmYUnits;
							r.CalculationContainer.GetWfrmYLimitsDisplay(out wfrmYLeftLimitDisplay, out wfrmYRightLimitDisplay, out wfrmYUnits);
							if (waveUnits == AmpDisplayUnit.Unknown) {
								waveLeft = wfrmYLeftLimitDisplay;
								waveRight = wfrmYRightLimitDisplay;
								waveUnits = wfrmYUnits;
							} else {
								double[] waveDisplay = new double[] { waveLeft, waveRight };
								double[] wfrmYDisplay = new double[] { wfrmYLeftLimitDisplay, wfrmYRightLimitDisplay };
								waveUnits = Helpers.NormalizeUnits(waveUnits, waveDisplay, wfrmYUnits, wfrmYDisplay);
								waveLeft = (float)Math.Min(waveDisplay[0], wfrmYDisplay[0]);
								waveRight = (float)Math.Max(waveDisplay[1], wfrmYDisplay[1]);
							}
						}
						// transient
						if (r.CalculationContainer != null && r.CalculationMode == enROICalculationMode.Transient) {
							// transient waveform X
							if (r.CalculationContainer.TransWfrmX != null) {
								float transWfrmXLeftLimitDisplay;
								float transWfrmXRightLimitDisplay;
								AmpDisplayUnit transWfrmXUnits;
								r.CalculationContainer.GetTransWfrmXLimitsDisplay(out transWfrmXLeftLimitDisplay, out transWfrmXRightLimitDisplay, out transWfrmXUnits);
								if (transXUnits == AmpDisplayUnit.Unknown) {
									transLeft = transWfrmXLeftLimitDisplay;
									transRight = transWfrmXRightLimitDisplay;
									transXUnits = transWfrmXUnits;
								} else {
									double[] transXDisplay = new double[] { transLeft, transRight };
									double[] transWfrmXDisplay = new double[] { transWfrmXLeftLimitDisplay, transWfrmXRightLimitDisplay };
									transXUnits = Helpers.NormalizeUnits(transXUnits, transXDisplay, transWfrmXUnits, transWfrmXDisplay);
									transLeft = (float)Math.Min(transXDisplay[0], transWfrmXDisplay[0]);
									transRight = (float)Math.Max(transXDisplay[1], transWfrmXDisplay[1]);
								}
							}
							// transient waveform Y
							if (r.CalculationContainer.TransWfrmY != null) {
								float transWfrmYLeftLimitDisplay;
								float transWfrmYRightLimitDisplay;
								AmpDisplayUnit transWfrmYUnits;
								r.CalculationContainer.GetTransWfrmYLimitsDisplay(out transWfrmYLeftLimitDisplay, out transWfrmYRightLimitDisplay, out transWfrmYUnits);
								if (transXUnits == AmpDisplayUnit.Unknown) {
									transLeft = transWfrmYLeftLimitDisplay;
									transRight = transWfrmYRightLimitDisplay;
									transXUnits = transWfrmYUnits;
								} else {
									double[] transXDisplay = new double[] { transLeft, transRight };
									double[] transWfrmYDisplay = new double[] { transWfrmYLeftLimitDisplay, transWfrmYRightLimitDisplay };
									transXUnits = Helpers.NormalizeUnits(transXUnits, transXDisplay, transWfrmYUnits, transWfrmYDisplay);
									transLeft = (float)Math.Min(transXDisplay[0], transWfrmYDisplay[0]);
									transRight = (float)Math.Max(transXDisplay[1], transWfrmYDisplay[1]);
								}
							}
							// transient smooth waveform X
							if (r.CalculationContainer.TransSmoothWfrmX != null) {
								float transModelWfrmXLeftLimitDisplay;
								float transModelWfrmXRightLimitDisplay;
								AmpDisplayUnit transModelWfrmXUnits;
								r.CalculationContainer.GetTransSmoothWfrmXLimitsDisplay(out transModelWfrmXLeftLimitDisplay, out transModelWfrmXRightLimitDisplay, out transModelWfrmXUnits);
								if (transXUnits == AmpDisplayUnit.Unknown) {
									transLeft = transModelWfrmXLeftLimitDisplay;
									transRight = transModelWfrmXRightLimitDisplay;
									transXUnits = transModelWfrmXUnits;
								} else {
									double[] transXDisplay = new double[] { transLeft, transRight };
									double[] transWfrmXDisplay = new double[] { transModelWfrmXLeftLimitDisplay, transModelWfrmXRightLimitDisplay };
									transXUnits = Helpers.NormalizeUnits(transXUnits, transXDisplay, transModelWfrmXUnits, transWfrmXDisplay);
									transLeft = (float)Math.Min(transXDisplay[0], transWfrmXDisplay[0]);
									transRight = (float)Math.Max(transXDisplay[1], transWfrmXDisplay[1]);
								}
								// The smooth X waveform also feeds the pLeft/pRight range with
								// transYUnits, which is the second range given to TransientModel
								// plots.
								if (transYUnits == AmpDisplayUnit.Unknown) {
									pLeft = transModelWfrmXLeftLimitDisplay;
									pRight = transModelWfrmXRightLimitDisplay;
									transYUnits = transModelWfrmXUnits;
								} else {
									double[] pDisplay = new double[] { pLeft, pRight };
									double[] wfrmXDisplay = new double[] { transModelWfrmXLeftLimitDisplay, transModelWfrmXRightLimitDisplay };
									transYUnits = Helpers.NormalizeUnits(transYUnits, pDisplay, transModelWfrmXUnits, wfrmXDisplay);
									pLeft = (float)Math.Min(pDisplay[0], wfrmXDisplay[0]);
									pRight = (float)Math.Max(pDisplay[1], wfrmXDisplay[1]);
								}
							}
							// transient smooth ware Y
							if (r.CalculationContainer.TransSmoothWfrmY != null) {
								float transModelWfrmYLeftLimitDisplay;
								float transModelWfrmYRightLimitDisplay;
								AmpDisplayUnit transModelWfrmYUnits;
								r.CalculationContainer.GetTransSmoothWfrmYLimitsDisplay(out transModelWfrmYLeftLimitDisplay, out transModelWfrmYRightLimitDisplay, out transModelWfrmYUnits);
								if (transXUnits == AmpDisplayUnit.Unknown) {
									transLeft = transModelWfrmYLeftLimitDisplay;
									transRight = transModelWfrmYRightLimitDisplay;
									transXUnits = transModelWfrmYUnits;
								} else {
									double[] transXDisplay = new double[] { transLeft, transRight };
									double[] modelXDisplay = new double[] { transModelWfrmYLeftLimitDisplay, transModelWfrmYRightLimitDisplay };
									transXUnits = Helpers.NormalizeUnits(transXUnits, transXDisplay, transModelWfrmYUnits, modelXDisplay);
									transLeft = (float)Math.Min(transXDisplay[0], modelXDisplay[0]);
									transRight = (float)Math.Max(transXDisplay[1], modelXDisplay[1]);
								}
								// The smooth Y waveform also feeds phaseLeft/phaseRight with
								// pUnits, which is the first range given to TransientModel plots.
								if (pUnits == AmpDisplayUnit.Unknown) {
									phaseLeft = transModelWfrmYLeftLimitDisplay;
									phaseRight = transModelWfrmYRightLimitDisplay;
									pUnits = transModelWfrmYUnits;
								} else {
									double[] phaseDisplay = new double[] { phaseLeft, phaseRight };
									double[] wfrmYDisplay = new double[] { transModelWfrmYLeftLimitDisplay, transModelWfrmYRightLimitDisplay };
									pUnits = Helpers.NormalizeUnits(pUnits, phaseDisplay, transModelWfrmYUnits, wfrmYDisplay);
									phaseLeft = (float)Math.Min(phaseDisplay[0], wfrmYDisplay[0]);
									phaseRight = (float)Math.Max(phaseDisplay[1], wfrmYDisplay[1]);
								}
							}
							// transient model vs y limits need to match
							if (transYUnits != pUnits) {
								double[] pDisplay = new double[] { pLeft, pRight };
								double[] phaseDisplay = new double[] { phaseLeft, phaseRight };
								AmpDisplayUnit newBaseUnits = Helpers.NormalizeUnits(transYUnits, pDisplay, pUnits, phaseDisplay);
								if (newBaseUnits != transYUnits) {
									transYUnits = newBaseUnits;
									pLeft = (float)pDisplay[0];
									pRight = (float)pDisplay[1];
								}
								if (newBaseUnits != pUnits) {
									pUnits = newBaseUnits;
									phaseLeft = (float)phaseDisplay[0];
									phaseRight = (float)phaseDisplay[1];
								}
							}
						}
					}
				}
				// Symmetric waveform scaling requests positive number
				float waveAmpLimit = Math.Abs(waveLeft);
				// The larger magnitude of the two waveform limits gives a symmetric orbit range.
				// For example, limits -3 and 2 give 3, so orbits span -3..3.
				if (waveRight > waveAmpLimit)
					waveAmpLimit = waveRight;
				
				// Update all the plot annotations with the common units
				foreach (Annotation a in this._listAnnotations) {
					// Each plot annotation takes the shared range for its type, and other plot
					// types keep the limits they had. If no ROI supplied data for a type, its
					// range stays at the MaxValue/MinValue seeds with Unknown units and is passed
					// on as is.
					PlotAnnotation pa = a as PlotAnnotation;
					if (pa != null) {
						if (pa.PlotType == PlotType.Spectrum)
							pa.UseExternalLimits(specLeft, specRight, specUnits);
						else if (pa.PlotType == PlotType.Waveform)
							pa.UseExternalLimits(waveLeft, waveRight, waveUnits);
						else if (pa.PlotType == PlotType.Orbit)
							pa.UseExternalLimits(-waveAmpLimit, waveAmpLimit, waveUnits);
						else if (pa.PlotType == PlotType.Transient)
							pa.UseExternalLimits(transLeft, transRight, transXUnits);
						else if (pa.PlotType == PlotType.TransientModel)
							pa.UseExternalLimits(phaseLeft, phaseRight, pUnits, pLeft, pRight, transYUnits);
					}
				}
			}
			else {
				// With autoscaling off, every plot annotation returns to its own limits.
				foreach (Annotation a in this._listAnnotations) {
					PlotAnnotation pa = a as PlotAnnotation;
					if (pa != null)
						pa.UseLocalLimits();
				}
			}
			// Raised in both branches, once per call.
			if (AnnotationsChanged != null)
				AnnotationsChanged(this);
		}

		/// <summary>
		/// Sets the desired preferred units for the ROI's contained.
		/// </summary>
		/// <param name="unitSystem">The display unit system.</param>
		/// <param name="wfrmAmpUnits">the displayed waveform amplitude units.</param>
		/// <param name="specAmpUnits">The displayed spectrum amplitude units.</param>
		/// <param name="unitModeDisp">The displayed waveform displacement unit mode.</param>
		/// <param name="unitModeVel">The displayed waveform velocity unit mode.</param>
		/// <param name="unitModeAccel">The displayed waveform acceleration unit mode.</param>
		/// <param name="freqUnits">The displayed frequency units.</param>
		public void SetUnitsPrefs(enUnitSystem unitSystem, enAmplitudeUnits wfrmAmpUnits, enAmplitudeUnits specAmpUnits,
			enAmplitudeUnits transAmpUnits, enAmplitudeUnits pathAmpUnits, enUnitMode unitModeDisp,
			enUnitMode unitModeVel, enUnitMode unitModeAccel, enFreqUnits freqUnits) {

			// The unit modes are passed as an array ordered displacement, velocity, acceleration.
			enUnitMode[] unitModes = new enUnitMode[] { unitModeDisp, unitModeVel, unitModeAccel };
			// Only the displacement and transient fields are filled; the acceleration amplitude
			// fields keep their default values.
			structAmpUnits ampUnits = default(structAmpUnits);
			ampUnits.dispWfrmAmpUnits = wfrmAmpUnits;
			ampUnits.dispSpecAmpUnits = specAmpUnits;
			ampUnits.transAmpUnits = transAmpUnits;
			ampUnits.pathAmpUnits = pathAmpUnits;

			// This overload updates only the main ROI list, not hierarchy ROIs or measurement
			// annotations, and then rescales the plots.
			foreach (Roi r in this._listROIs) {
				r.SetUnitsPrefs(unitSystem, ampUnits, unitModes, freqUnits);
			}
			ScalePlotAnnotations();
		}

		/// <summary>
		/// Sets the desired preferred units for the ROI's contained.
		/// </summary>
		/// <param name="unitSystem">The display unit system.</param>
		/// <param name="dispWfrmAmpUnits">The displayed displacement waveform amplitude units</param>
		/// <param name="accelWfrmAmpUnits">The displayed acceleration waveform amplitude units.</param>
		/// <param name="dispSpecAmpUnits">The displayed displacement spectrum amplitude units.</param>
		/// <param name="accelSpecAmpUnits">The displayed acceleration spectrum amplitude units.</param>
		/// <param name="transAmpUnits">The display transient amplitude units.</param>
		/// <param name="pathAmpUnits">The display transient model (path) amplitude units.</param>
		/// <param name="unitModeDisp">The displayed waveform displacement unit mode.</param>
		/// <param name="unitModeVel">The displayed waveform velocity unit mode.</param>
		/// <param name="unitModeAccel">The displayed waveform acceleration unit mode.</param>
		/// <param name="freqUnits">The displayed frequency units.</param>
		public void SetUnitsPrefs(enUnitSystem unitSystem, enAmplitudeUnits dispWfrmAmpUnits, enAmplitudeUnits accelWfrmAmpUnits,
			enAmplitudeUnits dispSpecAmpUnits, enAmplitudeUnits accelSpecAmpUnits,
			enAmplitudeUnits transAmpUnits, enAmplitudeUnits pathAmpUnits,
			enUnitMode unitModeDisp, enUnitMode unitModeVel, enUnitMode unitModeAccel, enFreqUnits freqUnits) {

			// Same order as in the other overload: displacement, velocity, acceleration.
			enUnitMode[] unitModes = new enUnitMode[] { unitModeDisp, unitModeVel, unitModeAccel };
			structAmpUnits ampUnits = default(structAmpUnits);
			ampUnits.dispWfrmAmpUnits = dispWfrmAmpUnits;
			ampUnits.accelWfrmAmpUnits = accelWfrmAmpUnits;
			ampUnits.dispSpecAmpUnits = dispSpecAmpUnits;
			ampUnits.accelSpecAmpUnits = accelSpecAmpUnits;
			ampUnits.transAmpUnits = transAmpUnits;
			ampUnits.pathAmpUnits = pathAmpUnits;

			foreach (Roi r in this._listROIs) {
				r.SetUnitsPrefs(unitSystem, ampUnits, unitModes, freqUnits);
			}
			// Hierarchy ROIs take the same units as the main list.
			foreach (Roi r in this._listHierarchyROIs) {
				r.SetUnitsPrefs(unitSystem, ampUnits, unitModes, freqUnits);
			}
			// Measurement annotations only need the unit system. Each one that changes raises its
			// own notification, and ScalePlotAnnotations raises AnnotationsChanged once more at
			// the end.
			foreach (Annotation a in this._listAnnotations) {
				MeasurementAnnotation ma = a as MeasurementAnnotation;
				if (ma != null && ma.DisplayUnitSystem != unitSystem) {
					ma.DisplayUnitSystem = unitSystem;
					NotifyAnnotationsChanged();
				}
			}
			ScalePlotAnnotations();
		}

		/// <summary>
		/// Updates the unit preferences of all existing ROI's.  This is better than SetUnitsPrefs when external ROI's may be
		/// set on this object that need to be updated to match internal settings.
		/// </summary>
		public void UpdateUnitPrefs(enUnitSystem unitSystem, structAmpUnits ampUnits, enUnitMode[] unitModes) {
			// Unlike SetUnitsPrefs, this passes the prepared struct and mode array straight to
			// Roi.UpdateUnitPrefs for both lists. It sets no frequency units and leaves
			// measurement annotations unchanged.
			foreach (Roi r in this._listROIs) {
				r.UpdateUnitPrefs(unitSystem, ampUnits, unitModes);
			}
			foreach (Roi r in this._listHierarchyROIs) {
				r.UpdateUnitPrefs(unitSystem, ampUnits, unitModes);
			}
			ScalePlotAnnotations();
		}

		/// <summary>
		/// Notifies the object that the underlying data has changed for an ROI.  The object is responsible for removing all overlays that refer
		/// to the specified roi.
		/// </summary>
		/// <param name="roi">The roi that has changed.</param>
		public void RoiDataChanged(Roi roi) {
			// Every other ROI drops the changed ROI's overlays from its plot details. The changed
			// ROI is identified by name, so ROIs sharing its name are skipped too, as are ROIs
			// without plot details.
			foreach (Roi r in this._listROIs) {
				if (r.Name != roi.Name && r.PlotDetails != null)
					r.PlotDetails.RemoveOverlaysForRoi(roi);
			}
		}

		/// <summary>
		/// Applies one legend setting to every plot annotation; nothing is redrawn or notified
		/// here.
		/// </summary>
		public void UpdatePlotAnnotationsPrefs(bool showLegend) {
			foreach (Annotation a in this._listAnnotations) {
				PlotAnnotation pa = a as PlotAnnotation;
				if (pa != null)
					pa.ShowLegend = showLegend;
			}
		}

		/// <summary>
		/// Determines whether the specified XML blob corresponds to an anntotion array.
		/// </summary>
		public static bool AnnotationsInXml(string blob) {
			// Only the header is read: version, culture and count. A parsing error, a wrong root
			// element, a newer version or an unknown culture name all yield false, and so does a
			// count of zero or less.
			if (string.IsNullOrEmpty(blob))
				return false;
			try {
				using (StringReader sr = new StringReader(blob)) {
					using (XmlTextReader xr = new XmlTextReader(sr)) {
						// Clearing the resolver stops the reader from fetching external DTDs or
						// entities named in the blob.
						xr.XmlResolver = null;
						xr.Read();
						if (!xr.IsStartElement("AnnotationSet"))
							throw new Exception("AnnotationSet StartElement not found");
						xr.ReadStartElement("AnnotationSet");
						int xmlVersion = Int32.Parse(xr.ReadElementString("version"));
						if (xmlVersion > version)
							throw new Exception("Invalid AnnotationSet version");
						// The culture is built only so that an unknown name fails this check, as
						// it would in a full load; it is not used afterwards.
						CultureInfo annoCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
						string strCulture = xr.ReadElementString("cultureName");
						if (strCulture != annoCulture.Name)
							annoCulture = new CultureInfo(strCulture);
						int annotationNum = Int32.Parse(xr.ReadElementString("numAnnotations"));
						return annotationNum > 0;
					}
				}
			} catch  {
				return false;
			}
		}

		/// <summary>
		/// Determines whether the specified XML blob corresponds to an ROI array.
		/// </summary>
		public static bool RoisInXml(string blob) {
			// Runs the same header check as AnnotationsInXml, but for the RoiSet header that
			// ConvertXmlToROIs and ROIsFromXml expect.
			if (string.IsNullOrEmpty(blob))
				return false;
			try {
				using (StringReader sr = new StringReader(blob)) {
					using (XmlTextReader xr = new XmlTextReader(sr)) {
						xr.XmlResolver = null;
						xr.Read();
						if (!xr.IsStartElement("RoiSet"))
							throw new Exception("RoiSet StartElement not found");
						xr.ReadStartElement("RoiSet");
						int xmlVersion = Int32.Parse(xr.ReadElementString("version"));
						if (xmlVersion > version)
							throw new Exception("Invalid RoiSet version");
						CultureInfo roiCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
						string strCulture = xr.ReadElementString("cultureName");
						if (strCulture != roiCulture.Name)
							roiCulture = new CultureInfo(strCulture);
						int roiNum = Int32.Parse(xr.ReadElementString("numROIs"));
						return roiNum > 0;
					}
				}
			} catch  {
				return false;
			}
		}

		/// <summary>
		/// Rotates the roi by the specified image amount.  Used when the image has been done from originate.
		/// </summary>
		/// <param name="logger">Logger to be used.</param>
		/// <param name="r">The ROI to be rotated.</param>
		/// <param name="rotateMode">The rotation mode (arbitrary not supported)</param>
		/// <param name="targetImageSize">The size of the image, required to calculate rotation.</param>
		public static Roi RotateROI(LorraRex.QUAVIREX_log logger, Roi r, RotateFlipType rotateMode, Size targetImageSize) {
			// Only the four quarter-turn rotations without flips are accepted; any other mode
			// throws.
			if (rotateMode != RotateFlipType.RotateNoneFlipNone && rotateMode != RotateFlipType.Rotate90FlipNone
				&& rotateMode != RotateFlipType.Rotate180FlipNone && rotateMode != RotateFlipType.Rotate270FlipNone)
				throw new ArgumentException("Unexpected rotate mode specified");
			// Both the image anchor and the size point must be set, since both are rotated.
			if (!r.AnchorImage.HasValue || !r.SizeImage.HasValue)
				throw new ArgumentException("Roi image coordinates not specified");

			// The input ROI is left unchanged; the result is a copy made with the copy
			// constructor.
			Roi rNew = new Roi(r, true);
			rNew.AnchorImage = Helpers.RotatedPoint(r.AnchorImage.Value, rotateMode, targetImageSize);
			// SizeImage holds the ROI's corner point, not an extent, so it turns like the anchor.
			rNew.SizeImage = Helpers.RotatedPoint(r.SizeImage.Value, rotateMode, targetImageSize);
			// A quarter turn swaps the image axes, so Axial and Horizontal modes trade places.
			// Other modes, and 180 degree turns, keep their mode.
			if (rotateMode == RotateFlipType.Rotate90FlipNone || rotateMode == RotateFlipType.Rotate270FlipNone) {
				if (r.CalculationMode == enROICalculationMode.Axial)
					rNew.CalculationMode = enROICalculationMode.Horizontal;
				else if (r.CalculationMode == enROICalculationMode.Horizontal)
					rNew.CalculationMode = enROICalculationMode.Axial;
			}
			// The copy gets its own calculation container, built from the source's and bound to
			// the copy, and that container's data is rotated to match.
			if (rNew.CalculationContainer != null) {
				rNew.CalculationContainer = new ROICalcContainer(r.CalculationContainer, rNew);
				rNew.CalculationContainer.RotateData(logger, rotateMode, targetImageSize);
			}

			return rNew;
		}

		/// <summary>
		/// Determines whether the specified XML blob corresponds to an analysis region array.
		/// </summary>
		public static bool RegionSegmentsInXml(string blob) {
			// Checks an AnalysisRegion header against regSetVersion. regSetType (version 3 and
			// later) and defaultSense are parsed only to step past them and to fail on non-numeric
			// text. Returns true only for a positive segment count.
			if (string.IsNullOrEmpty(blob))
				return false;
			try {
				using (StringReader sr = new StringReader(blob)) {
					using (XmlTextReader xr = new XmlTextReader(sr)) {
						xr.XmlResolver = null;
						xr.Read();
						xr.IsStartElement("AnalysisRegion");
						xr.ReadStartElement("AnalysisRegion");
						int version = Int32.Parse(xr.ReadElementString("version"));
						if (version > regSetVersion)
							throw new Exception("Invalid region set version");
						CultureInfo culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
						string strCulture = xr.ReadElementString("cultureName");
						if (strCulture != culture.Name)
							culture = new CultureInfo(strCulture);
						if (version >= 3) {
							int.Parse(xr.ReadElementString("regSetType"));
						}
						int.Parse(xr.ReadElementString("defaultSense"));
						int segmentNum = Int32.Parse(xr.ReadElementString("numSegments"));
						return (segmentNum > 0);
					}
				}
			} catch  {
				return false;
			}
		}

		/// <summary>
		/// Determines whether the specified XML blob corresponds to an distance marker array.
		/// </summary>
		public static bool DistanceMarkersInXml(string blob) {
			// Checks a DistMarkerSet header against dMkrSetVersion and returns true only for a
			// positive marker count; any error gives false.
			if (string.IsNullOrEmpty(blob))
				return false;
			try {
				using (StringReader sr = new StringReader(blob)) {
					using (XmlTextReader xr = new XmlTextReader(sr)) {
						xr.XmlResolver = null;
						xr.Read();
						xr.IsStartElement("DistMarkerSet");
						xr.ReadStartElement("DistMarkerSet");
						int version = Int32.Parse(xr.ReadElementString("version"));
						if (version > dMkrSetVersion)
							throw new Exception("Invalid distMarker set version");
						CultureInfo culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
						string strCulture = xr.ReadElementString("cultureName");
						if (strCulture != culture.Name)
							culture = new CultureInfo(strCulture);
						int markerNum = Int32.Parse(xr.ReadElementString("numDistMarkers"));
						return (markerNum > 0);
					}
				}
			} catch  {
				return false;
			}
		}

		/// <summary>
		/// Plain flags for orbit, spectrum and transient plots; setting one raises no event and
		/// does not rescale.
		/// </summary>
		public bool AllowOrbitPlots {
			get { return this._orbitPlotsAllowed; }
			set { this._orbitPlotsAllowed = value; }
		}

		public bool AllowSpectrumPlots {
			get { return this._spectPlotsAllowed; }
			set { this._spectPlotsAllowed = value; }
		}

		public bool AllowTransientPlots {
			get { return this._transPlotsAllowed; }
			set { this._transPlotsAllowed = value; }
		}

	}
}
