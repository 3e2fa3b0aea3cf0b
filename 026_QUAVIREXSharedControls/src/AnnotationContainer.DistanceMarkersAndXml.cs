/*
 * Maintains the recording's distance-marker list (_listDistMarkers) and serializes markers,
 * annotations and regions of interest to XML. Markers come from the recording's stored XML, or
 * from a default marker plus entries converted from the recording's DistanceContainer. Edits,
 * activation and unit changes update the list in place and raise DistMarkersChanged,
 * DefaultDistanceChanged or ActiveDistMarkerChanged. Snapshots and database checks serialize the
 * list to an XML string and compare strings, so writer and reader must keep the same element
 * order. The _dirty and _distMarkersDirty flags are set by edits and cleared by loads and stores.
 */
using QUAVIREX.Common;
using ImageAccess;
using Hierarchy;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;
using System.IO;

namespace QUAVIREX.Shared.Controls
{
	#region AnnotationContainer class

	/// <summary>
	/// Summary description for AnnotationContainer
	/// Contains and manages the set of Annotation objects assoicated with a 
	/// recording. Ensures that screen postions of the annotaions are correctly
	/// updated when event occur that affect these positions.
	/// </summary>
	public partial class AnnotationContainer
	{
		// -------------------------------------------------------------------------------------
		// Methods
		// -------------------------------------------------------------------------------------

		#region Distance Markers

		public void KeepDistMarkersVisible3d()
		{
			// Finds the marker's side length in image coordinates by mapping two display points,
			// half a marker width either side of the frame center, through DisplayToImage and
			// measuring the X distance between them.
			Rectangle displayRect = _imageControl.SubImageDisplay;
			PointF frameCenter = _targetControl.FrameCenter;
			PointF frameMarkerCenterLeft = new PointF(frameCenter.X - (float)(_marker_0.Width / 2), frameCenter.Y);
			PointF frameMarkerCenterRight = new PointF(frameCenter.X + (float)(_marker_0.Width / 2), frameCenter.Y);
			PointF? imageMarkerCenterLeft = _targetControl.DisplayToImage(frameMarkerCenterLeft);
			PointF? imageMarkerCenterRight = _targetControl.DisplayToImage(frameMarkerCenterRight);
			// If either point cannot be mapped, no marker size is known, so the method throws
			// instead of shifting markers.
			if (!imageMarkerCenterLeft.HasValue || !imageMarkerCenterRight.HasValue)
				throw new Exception("AnnotationContainer.KeepDistMarkersVisible3d - unable to compute marker size");
			PointF imgMarkerCenterLeft = imageMarkerCenterLeft.Value;
			PointF imgMarkerCenterRight = imageMarkerCenterRight.Value;
			float markerSize = (float)Math.Abs(imgMarkerCenterRight.X - imgMarkerCenterLeft.X);
			// With an empty sub-image display rectangle nothing is clipped against, so all markers
			// are left unchanged.
			if (displayRect.Width > 0 && displayRect.Height > 0)
			{
				foreach (Annotation ann in _listDistMarkers)
				{
					ManualDistanceMarker mdm = ann as ManualDistanceMarker;
					CalculatedDistanceMarker cdm = ann as CalculatedDistanceMarker;
					// PositionAnnotation is called on markers that lack an image anchor or size
					// before mdm.AnchorImage.Value is read below.
					if (!ann.AnchorImage.HasValue || !ann.SizeImage.HasValue)
						PositionAnnotation(ann);
					PointF mdmAnchor = PointF.Empty;
					PointF cdmStart = PointF.Empty;
					PointF cdmEnd = PointF.Empty;
					Rectangle markerRect = Rectangle.Empty;
					if (mdm != null)
					{
						mdmAnchor = mdm.AnchorImage.Value;
						// A manual marker occupies a square of side markerSize centered on its
						// anchor, e.g. anchor (100,50) and size 20 give (90,40,20,20).
						markerRect = Rectangle.Round(new RectangleF(mdmAnchor.X - markerSize / 2, mdmAnchor.Y - markerSize / 2, markerSize, markerSize));
					}

					if (cdm != null)
					{
						// Calculated markers hold their end points in display coordinates, so they
						// are mapped to image coordinates; a marker whose points cannot be mapped
						// is skipped.
						PointF? cdmStartP = _targetControl.DisplayToImage(cdm.StartPoint);
						PointF? cdmEndP = _targetControl.DisplayToImage(cdm.EndPoint);
						if (!cdmStartP.HasValue || !cdmEndP.HasValue)
							continue;
						cdmStart = cdmStartP.Value;
						cdmEnd = cdmEndP.Value;
						float cdmLeft = Math.Min(cdmStart.X, cdmEnd.X);
						float cdmTop = Math.Min(cdmStart.Y, cdmEnd.Y);
						float cdmWidth = Math.Abs(cdmStart.X - cdmEnd.X);
						float cdmHeight = Math.Abs(cdmStart.Y - cdmEnd.Y);
						// A line narrower or shorter than a marker is widened to markerSize around
						// its middle, e.g. X from 100 to 104 with size 20 gives left 92, width 20.
						if (cdmWidth < markerSize)
						{
							cdmLeft -= (markerSize - cdmWidth) / 2;
							cdmWidth = markerSize;
						}
						if (cdmHeight < markerSize)
						{
							cdmTop -= (markerSize - cdmHeight) / 2;
							cdmHeight = markerSize;
						}
						markerRect = Rectangle.Round(new RectangleF(cdmLeft, cdmTop, cdmWidth, cdmHeight));
					}
					Rectangle imgIntersect = Rectangle.Intersect(markerRect, displayRect);
					// Only horizontal clipping, or no overlap at all, triggers a shift; a marker
					// cut off only at the top or bottom keeps its full width and is left in place.
					if (imgIntersect.IsEmpty || imgIntersect.Width < markerRect.Width)
					{
						int xOffset = 0;
						// The offset moves the marker back inside: left edge at -5 with display
						// left 0 gives +5. If both edges are outside, the right-edge test runs
						// last and its offset wins.
						if (markerRect.Left < displayRect.Left) // marker out of bounds to left
							xOffset = displayRect.Left - markerRect.X;
						if (markerRect.Right > displayRect.Right) // marker out of bounds to right
							xOffset = displayRect.Right - markerRect.Right;
						Rectangle newMarkerRect = markerRect;
						newMarkerRect.Offset(xOffset, 0);
						if (mdm != null)
						{
							// The manual marker's anchor is shifted; its screen anchor is cleared
							// and SizeImage set to an empty point before PositionAnnotation runs
							// on the new anchor.
							mdmAnchor.X += xOffset;
							mdm.AnchorImage = mdmAnchor;
							mdm.AnchorScreen = PointF.Empty;
							mdm.SizeImage = new PointF?(PointF.Empty);
						}
						if (cdm != null)
						{
							// Both end points move by the same image offset and are mapped back to
							// display coordinates; clearing the image anchor and size hands the
							// new geometry to PositionAnnotation.
							cdmStart.X += xOffset;
							cdmEnd.X += xOffset;
							cdm.StartPoint = (PointF)_targetControl.ImageToDisplay(cdmStart);
							cdm.EndPoint = (PointF)_targetControl.ImageToDisplay(cdmEnd);
							ann.AnchorImage = null;
							ann.SizeImage = null;
						}

						PositionAnnotation(ann);
					}
				}
			}
		}

		/// <summary>
		/// Exposes _inLoadFile, which the DefaultDistance setter checks before it allows a
		/// calculated default marker's distance to change.
		/// </summary>
		public bool LoadingNewFile
		{
			get
			{
				return _inLoadFile;
			}
			set
			{
				_inLoadFile = value;
			}
		}

		/// <summary>
		/// Gets or sets the default distance for the recording.
		/// The default distance is by definition the distance to the red
		/// marker.
		/// We will not permit changes to the distance of calculated distance
		/// default marker.
		/// </summary>
		/// <value>The default distance.</value>
		public double DefaultDistance
		{
			get { return _defaultDistance; }
			set
			{
				// Setting the same value does nothing; otherwise the new value is tagged with the
				// current units and copied to each marker flagged IsDefault. A calculated default
				// marker makes the setter throw unless a file is being loaded.
				if (_defaultDistance != value)
				{
					_defaultDistance = value;
					_defaultDistanceUnits = _distanceUnits;
					if (_listDistMarkers != null)
					{
						foreach (Annotation ann in _listDistMarkers)
						{
							IDistanceMarker idm = ann as IDistanceMarker;
							if (idm != null && idm.IsDefault)
							{
								if (!_inLoadFile && ann is CalculatedDistanceMarker)
									throw new Exception("Annotation.DefaultDistance.set - Attempt to change calculated default distance");
								idm.Distance = _defaultDistance;
							}
						}
					}
					// Raised after the default markers have their new distance.
					DefaultDistanceChanged?.Invoke(this);
				}
			}
		}

		/// <summary>
		/// Units that _defaultDistance is expressed in, captured when DefaultDistance is set or
		/// converted by DistanceUnits.
		/// </summary>
		public enDistanceUnits DefaultDistanceUnits
		{
			get { return _defaultDistanceUnits; }
		}

		public enDistanceUnits DistanceUnits
		{
			get { return _distanceUnits; }
			set
			{
				if (_distanceUnits != value)
				{
					// Conversion factor from the old units to the new: leaving rduFeet multiplies
					// by mPerFt, leaving any other unit divides by it.
					double conv = (_distanceUnits == enDistanceUnits.rduFeet) ? mPerFt : (1.0 / mPerFt);
					// The default distance is only rescaled when its recorded units differ from
					// the target units.
					if (_defaultDistanceUnits != value)
					{
						_defaultDistanceUnits = value;
						_defaultDistance *= conv;
					}
					_distanceUnits = value;
					foreach (Annotation ann in _listDistMarkers)
					{
						// Every list entry is cast to IDistanceMarker, so a list entry that does
						// not implement it throws InvalidCastException here.
						IDistanceMarker idm = (IDistanceMarker)ann;
						idm.Distance *= conv;
					}
					_dirty = true;
					DistanceUnitsChanged?.Invoke(_distanceUnits);
				}
			}

		}

		public bool IsDefaultDistanceCalculated
		{
			get
			{
				return _defaultDistanceIsCalculated;
			}
			set
			{
				if (_defaultDistanceIsCalculated != value)
				{
					_defaultDistanceIsCalculated = value;
					DefaultDistanceChanged?.Invoke(this);
				}
			}
		}

		public byte DefaultDistanceCalculatedByte
		{
			get
			{
				// Stores the calculated flag as 1 or 0; the setter treats any nonzero byte as true
				// and raises DefaultDistanceChanged only on a real change.
				return (byte)(_defaultDistanceIsCalculated ? 1 : 0);
			}
			set
			{
				bool newVal = value != 0;
				if (_defaultDistanceIsCalculated != newVal)
				{
					_defaultDistanceIsCalculated = newVal;
					DefaultDistanceChanged?.Invoke(this);
				}
			}
		}

        public List<Annotation> GetDistMarkers()
		{
			// A missing or empty list is replaced by a fresh set holding just the default marker,
			// so callers get a non-empty list.
			if (_listDistMarkers == null || _listDistMarkers.Count <= 0)
				InitDistMarkerSet();
			return _listDistMarkers;
		}

		public Annotation LocateDistMarker(string name)
		{
			// Matches on the annotation Name, not DistanceName; returns the first match or null.
			foreach (Annotation n in _listDistMarkers)
				if (n.Name == name)
					return n;
			return null;
		}

		public Color NextDistMarkerColor(List<Color> defColors)
		{
			// Returns the default color used by the fewest markers, comparing colors by ARGB
			// value; ties go to the earliest color. E.g. colors Red, Blue, Green with markers Red,
			// Red, Blue give counts 2, 1, 0 and return Green. A null or empty list gives Red.
			if (defColors == null || defColors.Count <= 0)
				return Color.Red;
			int nDefColors = defColors.Count;
			int[] colorCount = new int[nDefColors];
			for (int i = 0; i < defColors.Count; i++)
			{
				foreach (Annotation ann in _listDistMarkers)
				{
					Color dmColor = ann.LineColor;
					int dmColorArgb = dmColor.ToArgb();
					if (dmColorArgb.Equals(defColors[i].ToArgb()))
						colorCount[i]++;
				}
			}
			int minIndex = 0;
			int minCount = colorCount[0];
			for (int k = 1; k < colorCount.Length; k++)
			{
				if (colorCount[k] < minCount)
				{
					minCount = colorCount[k];
					minIndex = k;
				}
			}
			return defColors[minIndex];
		}

		public void AddDistMarkerSet(List<Annotation> lcList, bool canUndo, bool isPaste)
		{
			// Each incoming marker is replicated, so the caller's objects are not placed in the
			// list; the copy is bound to this container, renamed to be unique and positioned.
			foreach (Annotation ann in lcList)
			{
				Annotation annRep = ann.Replicate();
				annRep.Container = this;
				UniqueAnnotationName(annRep);
				_listDistMarkers.Add(annRep);
				PositionAnnotation(annRep);
			}

			_distMarkersDirty = true;
			DistMarkersChanged?.Invoke(this);
		}

		public void ClearDistMarkers()
		{
			// Replaces the list with a new empty one without setting either dirty flag.
			_listDistMarkers = new List<Annotation>();
			DistMarkersChanged?.Invoke(this);
		}

		public void ResetDistMarkers()
		{
			// The active marker is read before the list is rebuilt, so listeners are told there is
			// no active marker only when one existed.
			Annotation oldActiveAnnotation = GetActiveDistMarker();
			_dirty = true;
			InitDistMarkerSet();
			_distMarkersDirty = true;
			if (oldActiveAnnotation != null && ActiveDistMarkerChanged != null)
				ActiveDistMarkerChanged(this, null);
			DistMarkersChanged?.Invoke(this);
		}

		public bool DistMarkersPresent()
		{
			if (_listDistMarkers == null || _listDistMarkers.Count <= 0)
				return false;
			return true;
		}

		public bool NonDefaultDistMarkersPresent()
		{
			// Two or more markers always count as non-default; a single marker counts when it is
			// not the default, is calculated, or its distance differs from _defaultDistance by
			// more than 0.0001.
			if (_listDistMarkers == null || _listDistMarkers.Count <= 0)
				return false;
			if (_listDistMarkers.Count == 1)
			{
				IDistanceMarker idm = (IDistanceMarker)_listDistMarkers[0];
				if (!idm.IsDefault)           // if there is only one marker, and it isn't the default, return TRUE
					return true;
				if (idm.IsCalculated)         // if there is only one marker and it is calculatee, return TRUE
					return true;
				if (Math.Abs(idm.Distance - _defaultDistance) > 0.0001)     // if adistance is not the default, return TRUE
					return true;
				return false;
			}
			return true;
		}

		public void RemoveDistMarker(Annotation dm, bool deactivate)
		{
			// The default marker cannot be removed; the call returns without touching the list or
			// raising events.
			if (((IDistanceMarker)dm).IsDefault)
				return;
			_listDistMarkers.Remove(dm);
			_dirty = true;
			_distMarkersDirty = true;
			if (deactivate)
			{
				// An active marker has been deleted. Deactivate it, so that
				// we can notify our clients there is no longer an active marker
				if (dm.Active && ActiveDistMarkerChanged != null)
					ActiveDistMarkerChanged(this, null);
			}
			DistMarkersChanged(this);
		}

		public void ReplaceDistMarker(Annotation dm, Annotation newDm)
		{
			// The marker is found by Name and the replacement goes in at the same index, keeping
			// list order. With no match the list is unchanged but DistMarkersChanged is still
			// raised.
			for (int i = 0; i < _listDistMarkers.Count; i++)
			{
				if (_listDistMarkers[i].Name == dm.Name)
				{
					_listDistMarkers.RemoveAt(i);

					newDm.Container = this;
					UniqueAnnotationName(newDm);
					_listDistMarkers.Insert(i, newDm);
					PositionAnnotation(newDm);
					_distMarkersDirty = true;
					_dirty = true;
					break;
				}
			}
			DistMarkersChanged(this);
		}


		public void ActivateDistMarker(Annotation aa)
		{
			// Activating a marker requires an open edit session; passing null to deactivate all is
			// allowed at any time.
			if (!_distMarkerEditActive && aa != null)
				throw new Exception("AnnotationContainer.ActivateDistMarker called with _regionEditActive = false");

			String activeName = aa != null ? aa.Name : String.Empty;
			// The loop runs over a ToArray copy because invalid markers are removed from
			// _listDistMarkers while iterating.
			foreach (Annotation ann in _listDistMarkers.ToArray())
			{
				// Markers are compared by Name, so a marker sharing aa's name is not deactivated
				// here.
				if (ann.Name != activeName && ann.Active)
				{
					if (!ann.IsValid(true))
					{
						// This a an incomplete or invalid annotation. In most cases, we need to 
						// remove it before making another annotation active. However, if we are
						// actively editing this invalid annotation, then KeepInvalidAnnotation
						// will be set to TRUE. In this case, we do not remove the annotation and
						// also do not mark another annotation active.
						if (ann.KeepInvalidAnnotation)
							return;
						// When KeepInvalidAnnotation is set, the method returns before aa is
						// activated and before any event is raised.
						ann.Active = false;
						// The invalid marker is removed from _listDistMarkers, and the loop goes
						// on so the other markers are deactivated too.
						_listDistMarkers.Remove(ann);
						continue;
					}
					ann.Active = false;
				}
			}

			if (aa != null)
				aa.Active = true;

			ActiveDistMarkerChanged?.Invoke(this, aa);
			DistMarkersChanged?.Invoke(this);
		}

		public void ActivateDistMarker(String actName)
		{
			// Unlike the overload above, this one neither checks the edit session nor removes
			// invalid markers; an unknown name deactivates every marker and reports null as
			// active.
			Annotation actAnn = null;
			foreach (Annotation ann in _listDistMarkers)
			{
				if (ann.Name == actName)
				{
					actAnn = ann;
				}
				else if (ann.Active)
				{
					ann.Active = false;
				}
			}

			if (actAnn != null)
				actAnn.Active = true;
			ActiveDistMarkerChanged?.Invoke(this, actAnn);
			DistMarkersChanged?.Invoke(this);
		}

		internal void RaiseDistMarkersChanged()
		{
			// Lets code outside this class raise DistMarkersChanged without changing the list.
			DistMarkersChanged?.Invoke(this);
		}


		public Annotation GetActiveDistMarker()
		{
			// Uses IDistanceMarker.ActiveDistance, not Annotation.Active, and returns the first
			// such marker or null.
			foreach (Annotation am in _listDistMarkers)
				if (((IDistanceMarker)am).ActiveDistance)
					return am;
			return null;
		}

		public void SetDistMarkerEditActive(bool active)
		{
			// Ending a session deactivates all markers and then copies any change of the default
			// marker back into the default distance, before listeners learn the new state.
			_distMarkerEditActive = active;
			if (!_distMarkerEditActive)
			{
				ActivateDistMarker((Annotation)null);
				UpdateDefaultDistanceFromMarkerEdit();
			}
			DistMarkersEditChanged?.Invoke(this, _distMarkerEditActive);
		}

		/// <summary>
		/// Gets a value indicating if distance marker edit is active (active editing session).
		/// </summary>
		/// <value>
		///   <c>true</c> if [distance marker edit active]; otherwise, <c>false</c>.
		/// </value>
		public bool DistMarkerEditActive
		{
			get { return _distMarkerEditActive; }
		}

		public void UpdateDefaultDistanceFromMarkerEdit()
		{
			// this routine is called when we want to see if the default distance was changed
			// during a dist-marker editing session. This can only happen if the user changed
			// the name of the default dist-marker or changed its distance to a calculated
			// value. The name of the default distance marker should has to be the same as the
			// DefaultDistanceName.
			foreach (Annotation ann in _listDistMarkers)
			{
				IDistanceMarker idm = ann as IDistanceMarker;
				if (idm != null && idm.DistanceName == DefaultDistanceName)
				{
					// The check compares IsCalculated, but the stored flag also turns true for
					// IsFromTarget markers. E.g. a default-named marker at 12 with
					// _defaultDistance 10 sets the default to 12, raises DefaultDistanceChanged
					// and stops the search.
					if ((_defaultDistance != idm.Distance) || (_defaultDistanceIsCalculated != idm.IsCalculated))
					{
						_defaultDistance = idm.Distance;
						_defaultDistanceIsCalculated = idm.IsCalculated || idm.IsFromTarget;
						DefaultDistanceChanged?.Invoke(this);
						break;
					}
				}
			}
		}

		public Annotation LocateInvalidDistMarker(out DistMarkerInvalidItem invItem)
		{
			// Flags accumulate for the marker being checked; any flag ends the search, so the
			// returned flags all belong to the returned marker.
			invItem = DistMarkerInvalidItem.None;
			if (_listDistMarkers != null)
			{
				for (int i = 0; i < _listDistMarkers.Count; i++)
				{
					Annotation ann = _listDistMarkers[i];
					IDistanceMarker dm = ann as IDistanceMarker;
					CalculatedDistanceMarker cdm = ann as CalculatedDistanceMarker;
					if (dm != null)
					{
						if (String.IsNullOrWhiteSpace(dm.DistanceName))
							invItem |= DistMarkerInvalidItem.NoName;
						if (!dm.IsCalculated && dm.Distance <= 0)
							invItem |= DistMarkerInvalidItem.Distance;
						// A calculated marker is read as CalculatedDistanceMarker for its Length.
						if (dm.IsCalculated && cdm.Length <= 0)
							invItem |= DistMarkerInvalidItem.Length;
						for (int j = 0; j < _listDistMarkers.Count; j++)
						{
							if (j != i)
							{
								IDistanceMarker adm = _listDistMarkers[j] as IDistanceMarker;
								// Names are compared ignoring case against every other marker and
								// against each segmented object's name.
								if (String.Equals(dm.DistanceName, adm.DistanceName, StringComparison.OrdinalIgnoreCase))
								{
									invItem |= DistMarkerInvalidItem.DupName_Location;
									break;
								}
							}
						}
						for (int s = 0; s < SegmentedObjectManager.Instance.SegmentedObjects.Count; s++)
						{
							SegmentedObject sobj = SegmentedObjectManager.Instance.SegmentedObjects[s];
							if (String.Equals(dm.DistanceName, sobj.Name, StringComparison.OrdinalIgnoreCase))
							{
								invItem |= DistMarkerInvalidItem.DupName_Object;
								break;
							}
						}
					}
					if (invItem != DistMarkerInvalidItem.None)
						return ann;
				}
			}
			return null;
		}

		public void RepositionDistanceMarkers()
		{
			// Markers with image coordinates get their screen anchor and size cleared, so
			// PositionAnnotation works from the image values; the others are positioned as they
			// are.
			foreach (Annotation ann in _listDistMarkers)
			{
				if (ann.AnchorImage != null && ann.SizeImage != null)
				{
					ann.AnchorScreen = PointF.Empty;
					ann.SizeScreen = PointF.Empty;
				}
				PositionAnnotation(ann);
			}
		}

		public void SaveDistMarkerSetSnapshot()
		{
			// When the list had to be built from scratch, the flag records that the snapshot holds
			// only that generated default set.
			_distMarkerSetSnapShotIsInit = false;
			if (_listDistMarkers == null || _listDistMarkers.Count <= 0)
			{
				InitDistMarkerSet();
				_distMarkerSetSnapShotIsInit = true;
			}
			var sb = new StringBuilder();
			using (var writer = new StringWriter(sb))
			{
				using (XmlTextWriter xw = new XmlTextWriter(writer))
				{
					DistMarkerSetToXml(xw);
				}
			}
			// The snapshot is the full XML text, including the current culture name, compared
			// later as a plain string.
			_distMarkerSetSnapshot = sb.ToString();
		}

		public bool DistMarkerSetMatchesSnapshot()
		{
			var sb = new StringBuilder();
			using (var writer = new StringWriter(sb))
			{
				using (XmlTextWriter xw = new XmlTextWriter(writer))
				{
					DistMarkerSetToXml(xw);
				}
			}
			return _distMarkerSetSnapshot == sb.ToString();
		}

		/// <summary>
		/// Loads the dist marker set from snapshot.
		/// </summary>
		/// <returns>true if we were able to create a dist marker set 
		///     from the snapshot
		/// </returns>
		public bool LoadDistMarkerSetFromSnapshot()
		{
			// Without a snapshot the current list is left untouched and false is returned;
			// otherwise the list is replaced before parsing.
			if (_distMarkerSetSnapshot == null || _distMarkerSetSnapshot.Length <= 0)
				return false;
			bool retStat = true;
			_listDistMarkers = new List<Annotation>();
			try
			{
				using (StringReader strRdr = new StringReader(_distMarkerSetSnapshot))
				{
					using (XmlTextReader xr = new XmlTextReader(strRdr))
					{
						DistMarkerSetFromXml(xr);
					}
				}
			}
			catch (Exception)
			{
				retStat = false;
			}
			// The loaded set counts as unchanged.
			_distMarkersDirty = false;
			return retStat;
		}

		public bool DistMarkerSetMatchesDb()
		{
			// Compares the serialized set with the recording's stored XML string; with no
			// recording the result is false.
			if (_recording != null)
			{
				var sb = new StringBuilder();
				using (var writer = new StringWriter(sb))
				{
					using (XmlTextWriter xw = new XmlTextWriter(writer))
					{
						DistMarkerSetToXml(xw);
					}
				}
				return _recording.DistanceMarkerContainerXML == sb.ToString();
			}
			return false;
		}

		public void StoreDistMarkerSetChangesToDb()
		{
			// A generated default set that is still unchanged is not written; the list is emptied
			// and the recording keeps what it had.
			if (_distMarkerSetSnapShotIsInit && DistMarkerSetMatchesSnapshot())
			{
				_listDistMarkers = new List<Annotation>();    // this is so we don't replace data in recording with empty dist marker list
				return;
			}
			StoreDistMarkerSetToDb();
		}
		public void StoreDistMarkerSetToDb()
		{
			// The XML replaces the recording's stored set and the older DistanceContainer is
			// cleared before Update, so only the XML form remains on the recording.
			if (_recording != null)
			{
				var sb = new StringBuilder();
				using (var writer = new StringWriter(sb))
				{
					using (XmlTextWriter xw = new XmlTextWriter(writer))
					{
						DistMarkerSetToXml(xw);
					}
				}
				_recording.DistanceMarkerContainerXML = sb.ToString();
				if (_recording.DistanceContainer != null)
				{
					_recording.DistanceContainer = null;
				}

				_recording.Update();
			}
			// Cleared even when there is no recording to write to.
			_distMarkersDirty = false;
		}

		public bool DistanceMarkersImported
		{
			get
			{
				return _distMarkersImported;
			}
			set
			{
				_distMarkersImported = value;
			}
		}

		public void InitDistMarkerSet()
		{
			// Builds a new list holding one active default marker at the image center; an empty
			// center makes the call throw.
			_listDistMarkers = new List<Annotation>();
			PointF imageCenter = LocateImageCenter(RecProperties);
			if (imageCenter.IsEmpty)
				throw new Exception("InitDistMarkerSet - unable to determine image center");
			ManualDistanceMarker defDistMarker = new ManualDistanceMarker(imageCenter, true);
			defDistMarker.IsDefault = true;
			defDistMarker.Distance = _defaultDistance;
			defDistMarker.IsFromTarget = false;
			defDistMarker.ActiveDistance = true;
			defDistMarker.DistanceName = DefaultDistanceName;
			defDistMarker.LineColor = DefaultDistanceColor;
			defDistMarker.Container = this;
			UniqueAnnotationName(defDistMarker);
			_listDistMarkers.Add(defDistMarker);
			PositionAnnotation(defDistMarker);
			_distMarkersDirty = true;
			_dirty = true;
		}

		private PointF LocateImageCenter(RecordingProperties recProps=null)
		{
			// Recording properties, when given, supply both the raw size and the displayed
			// rectangle (StereoOverlapRonL) instead of the image control.
			SizeF rawImageSize;
			if (recProps != null)
				rawImageSize = new SizeF(recProps.Width, recProps.Height);
			else
				rawImageSize = (SizeF)_imageControl.GetRawImageSize();
			Rectangle displayedImageRect;
			if (recProps != null)
				displayedImageRect = recProps.StereoOverlapRonL;
			else
				displayedImageRect = _imageControl.SubImageDisplay;
			if ((displayedImageRect.Width > 0 && displayedImageRect.Height > 0) || (rawImageSize.Width > 0 && rawImageSize.Height > 0))
			{
				PointF center;
				// The displayed rectangle's center is used unless it is empty, then the raw image
				// center. Integer division applies, e.g. (10,20,101,50) gives (60,45).
				if (displayedImageRect.IsEmpty)
				{
					center = new PointF(rawImageSize.Width / 2.0F, rawImageSize.Height / 2.0F);
				}
				else
				{
					center = new PointF((float)(displayedImageRect.X + displayedImageRect.Width / 2),
						(float)(displayedImageRect.Y + displayedImageRect.Height / 2));
				}
				return center;
			}
			// Callers treat PointF.Empty as meaning no center could be found.
			return PointF.Empty;
		}

		public bool LoadDistMarkerSetFromDb(RecordingProperties recProps=null)
		{
			bool retStat = true;
			// Three sources are tried: stored XML, else a default marker plus markers converted
			// from DistanceContainer, else a lone default marker if the list ends up empty.
			_listDistMarkers = new List<Annotation>();
			_distMarkersImported = false;
			if (_recording != null)
			{
				if (_recording.DistanceMarkerContainerXML != null && _recording.DistanceMarkerContainerXML.Length > 0)
				{
					try
					{
						using (StringReader strRdr = new StringReader(_recording.DistanceMarkerContainerXML))
						{
							using (XmlTextReader xr = new XmlTextReader(strRdr))
							{
								DistMarkerSetFromXml(xr);
							}
						}
					}
					catch (Exception)
					{
						// A failed parse leaves an empty list, which the fallback below fills with
						// a default marker.
						_listDistMarkers = new List<Annotation>();
					}
				}
				else
				{
					PointF imageCenter = LocateImageCenter(recProps);
					if (imageCenter.IsEmpty)
						throw new Exception("LoadDistMarkerSetFromDb - unable to determine image center");
					ManualDistanceMarker defDistMarker = new ManualDistanceMarker(imageCenter, true);
					defDistMarker.IsDefault = true;
					defDistMarker.Distance = _defaultDistance;
					defDistMarker.ActiveDistance = true;
					defDistMarker.DistanceName = DefaultDistanceName;
					defDistMarker.LineColor = DefaultDistanceColor;
					AddDistMarker(defDistMarker);
					if (_recording.DistanceContainer != null && _recording.DistanceContainer.Distances.Count > 0)
					{
						_distMarkersImported = true;
						foreach (RecordingDistance rd in _recording.DistanceContainer.Distances)
						{
							double distance = rd.Distance;
							if (rd.DistanceUnits != _distanceUnits)
							{
								// Entries in other units are converted to _distanceUnits: feet are
								// multiplied by mPerFt, meters divided by it, other units left as
								// they are.
								switch (rd.DistanceUnits)
								{
									case enDistanceUnits.rduFeet:
										distance *= mPerFt;
										break;
									case enDistanceUnits.rduMeters:
										distance /= mPerFt;
										break;
									default:
										break;
								}
							}
							ManualDistanceMarker mdm = new ManualDistanceMarker((PointF)rd.Position, true);
							mdm.Distance = distance;
							mdm.ActiveDistance = rd.ActiveDistance;
							mdm.DistanceName = rd.LocationName;
							mdm.LineColor = rd.PinColor;
							// An imported active marker takes the active role from the default
							// marker.
							if (mdm.ActiveDistance)
							{
								defDistMarker.ActiveDistance = false;
							}
							AddDistMarker(mdm);
						}
					}
				}
			}
			// Also covers a recording with nothing stored, a failed parse and a null recording.
			if (_listDistMarkers.Count <= 0)
			{
				PointF imageCenter = LocateImageCenter(recProps);
				if (imageCenter.IsEmpty)
					throw new Exception("LoadDistMarkerSetFromDb - unable to determine image center");
				ManualDistanceMarker defDistMarker = new ManualDistanceMarker(imageCenter, true);
				defDistMarker.IsDefault = true;
				defDistMarker.Distance = _defaultDistance;
				defDistMarker.ActiveDistance = true;
				defDistMarker.DistanceName = DefaultDistanceName;
				defDistMarker.LineColor = DefaultDistanceColor;
				AddDistMarker(defDistMarker);
			}
			// The list now matches what was loaded, so it is not marked changed.
			_distMarkersDirty = false;
			return retStat;
		}

		public void DistMarkerSetToXml(XmlTextWriter xw)
		{
			DistMarkerSetToXml(xw, _listDistMarkers);
		}

		public void DistMarkerSetToXml(XmlTextWriter xw, List<Annotation> listLocs)
		{
			try
			{
				// Layout: DistMarkerSet holding version, cultureName, numDistMarkers and then each
				// marker's own XML; DistMarkerSetFromXml reads the elements in this order.
				xw.WriteStartElement("DistMarkerSet");
				xw.WriteElementString("version", dMkrSetVersion.ToString());
				xw.WriteElementString("cultureName", CultureInfo.CurrentCulture.Name);
				xw.WriteElementString("numDistMarkers", listLocs.Count.ToString());
				for (int i = 0; i < listLocs.Count; i++)
				{
					listLocs[i].ToXml(xw);
				}

				xw.WriteEndElement();
			}
			catch (Exception e)
			{
				throw new Exception("Exception in AnnotationContainer.DistMarkerSetToXml: ", e);
			}
		}

		public void DistMarkerSetFromXml(XmlTextReader xr)
		{
			try
			{
				// The first Read moves past the XML declaration before the DistMarkerSet element
				// is read.
				xr.Read();		// skip <xml> tag
				xr.IsStartElement("DistMarkerSet");
				xr.ReadStartElement("DistMarkerSet");
				int ver = Int32.Parse(xr.ReadElementString("version"));
				// Sets written by a newer format version are rejected; older ones are read.
				if (ver > dMkrSetVersion)
					throw new Exception("Invalid distMarker set version");
				CultureInfo ci = (CultureInfo)CultureInfo.CurrentCulture.Clone();
				string recCultureName = xr.ReadElementString("cultureName");
				if (recCultureName != ci.Name)
				{

					// Marker values are parsed with the culture they were written in, so decimal
					// separators match.
					ci = new CultureInfo(recCultureName);
				}
				_listDistMarkers.Clear();
				// Exactly numDistMarkers entries are read; entries that come back null are
				// skipped.
				int numAnnotations = Int32.Parse(xr.ReadElementString("numDistMarkers"));
				Annotation ann = null;
				for (int i = 0; i < numAnnotations; i++)
				{
					ann = Annotation.FromXml(xr, ci);
					if (ann != null)
					{
						UniqueAnnotationName(ann);
						ann.Container = this;
						_listDistMarkers.Add(ann);
					}
				}
				// Any exception ends reading silently, leaving the markers added so far in the
				// list.
				xr.ReadEndElement();
			}
			catch (Exception)
			{
			}
		}

		#endregion

		#region Annotations

		/// <summary>
		/// Stores the annotations to the database if they differ from the stored ones.
		/// </summary>
		public void StoreAnnotationsToDb()
		{
			if (_recording != null)
			{
				var sb = new StringBuilder();
				using (var writer = new StringWriter(sb))
				{
					using (XmlTextWriter xw = new XmlTextWriter(writer))
					{
						AnnotationsToXml(xw);
					}
				}
				// The recording is updated only when the new XML differs from the stored text;
				// _dirty is cleared either way.
				if (sb.ToString().CompareTo(_recording.AnnotationsXML) != 0)
				{
					_recording.AnnotationsXML = sb.ToString();
					_recording.Update();
				}
			}
			_dirty = false;
		}

		/// <summary>
		/// Loads the annotations from database.
		/// </summary>
		/// <returns>true if annotations were successfully loaded</returns>
		public bool LoadAnnotationsFromDb()
		{
			bool retStat = true;
			if (_recording != null)
			{
				// The annotation list is replaced only when there is a recording; otherwise the
				// current list is kept and checked below.
				_listAnnotations = new List<Annotation>();
				if (_recording.AnnotationsXML != null && _recording.AnnotationsXML.Length > 0)
				{
					try
					{
						using (StringReader strRdr = new StringReader(_recording.AnnotationsXML))
						{
							using (XmlTextReader xr = new XmlTextReader(strRdr))
							{
								AnnotationsFromXml(xr);
							}
						}
					}
					catch (Exception)
					{
						retStat = false;
					}
				}
			}
			foreach (Annotation ann in _listAnnotations)
			{
				ScaledGridAnnotation sgAnn = ann as ScaledGridAnnotation;
				if (sgAnn != null)
				{
					// Scaled grid annotations are converted to the application's current unit
					// system after loading.
					if (sgAnn.UnitSystem != _appSettingsShared.UnitSystem)
						sgAnn.ChangeUnitSystem(_appSettingsShared.UnitSystem);
				}
			}
			_dirty = false;
			return retStat;
		}

		/// <summary>
		/// Serializes all annotations to xml
		/// </summary>
		/// <param name="xw">The XML writer.</param>
		public void AnnotationsToXml(XmlTextWriter xw)
		{
			AnnotationsToXml(xw, _listAnnotations);
		}

		/// <summary>
		/// Serializes all annotations to xml.
		/// New style is used to allow Undo after deletion of Annotation.
		/// </summary>
		/// <param name="xw">The XML writer.</param>
		/// <param name="listAnnot">Pass a list of annotations to get this list serialized</param>
		public void AnnotationsToXml(XmlTextWriter xw, List<Annotation> listAnnot)
		{
			try
			{
				// Layout: AnnotationSet holding version, cultureName, numAnnotations and each
				// annotation's XML, in the order AnnotationsFromXml reads them.
				xw.WriteStartElement("AnnotationSet");
				xw.WriteElementString("version", version.ToString());
				xw.WriteElementString("cultureName", CultureInfo.CurrentCulture.Name);
				xw.WriteElementString("numAnnotations", listAnnot.Count.ToString());
				for (int i = 0; i < listAnnot.Count; i++)
				{
					listAnnot[i].ToXml(xw);
				}
				xw.WriteEndElement();
			}
			catch (Exception e)
			{
				throw new Exception("Exception in AnnotationContainer.AnnotationsToXml: ", e);
			}
		}

		/// <summary>
		/// Deserializes from XML a string of annotations.
		/// </summary>
		/// <param name="xr">The xml reader.</param>
		/// <param name="rename">If true, assign new names to each annotation,
		/// to insure that names are unique.</param>
		public void AnnotationsFromXml(XmlTextReader xr, bool rename = false)
		{
			try
			{
				xr.Read();      // skip <xml> tag
				if (!xr.IsStartElement("AnnotationSet"))
					throw new Exception("AnnotationSet StartElement not found");
				xr.ReadStartElement("AnnotationSet");
				int ver = Int32.Parse(xr.ReadElementString("version"));
				if (ver > version)
					throw new Exception("Invalid AnnotationSet version");
				CultureInfo ci = (CultureInfo)CultureInfo.CurrentCulture.Clone();
				string recCultureName = xr.ReadElementString("cultureName");
				if (recCultureName != ci.Name)
				{

					ci = new CultureInfo(recCultureName);
				}
				// Existing annotations are dropped before the new ones are read.
				_listAnnotations.Clear();
				int numAnnotations = Int32.Parse(xr.ReadElementString("numAnnotations"));
				for (int i = 0; i < numAnnotations; i++)
				{
					Annotation ann = Annotation.FromXml(xr, ci);
					ann.Container = this;
					if (rename)
						ann.Name = SafeAnnotationName(ann.BaseName);
					_listAnnotations.Add(ann);
					if (ann is PlotAnnotation)
					{
						PlotAnnotation pa = (PlotAnnotation)ann;
						// Plot annotations are linked to their region of interest by RoiName
						// through LocateRoi, and their plot is created during reading.
						pa.RegionOfInterest = LocateRoi(pa.RoiName);
						pa.CreatePlot(0);
					}
				}
				// Version 2 sets end with an origDispToImgFactor element; it is read and discarded
				// so ReadEndElement meets the closing tag.
				if (ver == 2)
				{
					xr.ReadElementString("origDispToImgFactor");
				}
				xr.ReadEndElement();
			}
			catch (Exception e)
			{
				// Exceptions are only traced; annotations read before the error stay in the list.
				Trace.WriteLine("AnnotationContainer.AnnotationsFromXml - Exception: " + e.Message);
			}
		}
		#endregion Annotations

		#region Regions of Interest
		/// <summary>
		/// Converts the ROI set to XML.
		/// </summary>
		/// <param name="xw">The XML writer to use for output.</param>
		/// <param name="roiList">The list of Roi objects.</param>
		/// <param name="showMotVects">if set to <c>true</c> [show motion vectors].</param>
		/// <param name="motVecScaling">The motion vector scaling to output.</param>
		public static void ConvertRoisToXml(XmlTextWriter xw, List<Roi> roiList, bool showMotVects = false, MotionVectorScaling motVecScaling = null)
		{
			try
			{
				xw.WriteStartElement("RoiSet");
				xw.WriteElementString("version", version.ToString());
				xw.WriteElementString("cultureName", CultureInfo.CurrentCulture.Name);
				// A null or empty list writes a count of 0; showMotVects is always written, and
				// the scaling element only when scaling is given.
				if (roiList == null || roiList.Count <= 0)
				{
					xw.WriteElementString("numROIs", "0");
				}
				else
				{
					xw.WriteElementString("numROIs", roiList.Count.ToString());
					for (int i = 0; i < roiList.Count; i++)
					{
						roiList[i].ToXml(xw);
					}
				}
                xw.WriteElementString("showMotVects", showMotVects.ToString());
                if (motVecScaling != null)
                {
                    motVecScaling.ToXml(xw);
                }
                xw.WriteEndElement();
			}
			catch (Exception e)
			{
				throw new Exception("Exception in AnnotationContainer.ConvertROIsToXml: ", e);
			}
		}

		/// <summary>
		/// Converts the ROI set to an XML string
		/// </summary>
		/// <param name="xw">The XML writer.</param>
		public void ROIsToXml(XmlTextWriter xw)
		{
            try
            {
                // Writes the container's own ROI list, motion-vector flag and scaling in the same
                // layout as ConvertRoisToXml.
                xw.WriteStartElement("RoiSet");
                xw.WriteElementString("version", version.ToString());
                xw.WriteElementString("cultureName", CultureInfo.CurrentCulture.Name);
                xw.WriteElementString("numROIs", _listROIs.Count.ToString());
                for (int i = 0; i < _listROIs.Count; i++)
                {
                    _listROIs[i].ToXml(xw);
                }
                xw.WriteElementString("showMotVects", _showMotionVectors.ToString());
                if (_motVecScaling != null)
                {
                    _motVecScaling.ToXml(xw);
                }
                xw.WriteEndElement();
            }
			catch (Exception e)
			{
				throw new Exception("Exception in AnnotationContainer.ROIsToXml: ", e);
			}

		}
        #endregion Regions of Interest
    }
	#endregion
}
