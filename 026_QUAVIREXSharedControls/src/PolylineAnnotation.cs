using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Media;
using System.Reflection;
using System.Xml;


namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// PolylineAnnotation is the serializable base class for annotation in the shape of a polyline.
	/// </summary>
	[Serializable, Obfuscation(Exclude = true, ApplyToMembers = false)]
	public class PolylineAnnotation : Annotation
	{
		#region Attributes
		// The actual points defining this polyline in screen and/or image coordinates.
		// They are only valid when _anchorScreen, _sizeScreen, _anchorImage,
		// and _sizeImage are all non-null, respectively.
		protected int _numPts;
		/// <summary>
		/// As in the polygon, screen and image arrays hold the same outline. Any edit keeps one
		/// side and nulls the other, so that side must be rebuilt before it is read.
		/// </summary>
		protected PointF[] _ptsScreen;
		protected PointF[] _ptsImage;
		#endregion
		//
		#region Properties
		[Obfuscation(Exclude = true)]
		public override string BaseName
		{
			get	{ return Properties.Resources.AnnotationSafeName_Polyline; }
		}
		/// <summary> Get/set the number of points defining this polyline. </summary>
		[Obfuscation(Exclude = true)]
		public int NumPoints
		{
			get { return _numPts; }
			// Changing this count does not resize the arrays. Loops over the points trust it, so
			// it must match the array length.
			set { _numPts = value; }
		}
		/// <summary> Get the minimum number of points that define this annotation. </summary>
		[Obfuscation(Exclude = true)]
		public override int MinPoints
		{
			get { return 3; }
		}
		/// <summary> Get/set the point array defining the polyline in screen coordinates. </summary>
		[Obfuscation(Exclude = true)]
		public PointF[] PointsScreen
		{
			get { return _ptsScreen; }
			set { _ptsScreen = value; }
		}
		/// <summary> Get/set the point array defining the polyline in image coordinates. </summary>
		[Obfuscation(Exclude = true)]
		public PointF[] PointsImage
		{
			get { return _ptsImage; }
			set { _ptsImage = value; }
		}
		/// <summary> True to indicate this polyline is large enough to be visible on screen. </summary>
		[Obfuscation(Exclude = true)]
		public override bool IsLargeEnough
		{
			get
			{
				if (_ptsScreen == null)
					_container.PositionAnnotation(this);
				// Size is judged by the first segment only, which is the segment checked by
				// AddDragPoint during creation.
				if (_numPts < 2)
					return false;
				return (DrawingMath.Distance(_ptsScreen[1], _ptsScreen[0]) >= this.MinimumSizeDisplay);
			}
		}
		#endregion
		//
		#region Public methods


		/// <summary>
		/// This method will replace the existing points with a default set of 5 points.
		/// This is mainly used when a polyline annotation has been dragged to create it.
		/// </summary>
		public void SetDefaultPoints()
		{
			SetDefaultPoints(80.0f, 80.0f);
		}

		/// <summary>
		/// This method will replace the existing points with a default set of 5 points.
		/// This is mainly used when a polyline is created by copy-paste keyboard shortcuts.
		/// </summary>
		/// <param name="width">Width of the polyline in display (screen) pixels.</param>
		/// <param name="height">Height of the polyline in display (screen) pixels.</param>
		public void SetDefaultPoints(float width, float height)
		{
			PointF center = this._anchorScreen;
			float dx = width / 8.0f;
			float dy = height / 8.0f;

			PointF[] pts = new PointF[5];
			// Coordinates are in steps of width/8 and height/8. With the default 80 by 80 the step
			// is 10, giving the path (-20,40), (40,20), (0,0), (20,-20), (-40,-40) relative to the
			// anchor.
			pts[0] = new PointF(center.X - 2.0f * dx, center.Y + 4.0f * dy);
			pts[1] = new PointF(center.X + 4.0f * dx, center.Y + 2.0f * dy);
			pts[2] = new PointF(center.X, center.Y);
			pts[3] = new PointF(center.X + 2.0f * dx, center.Y - 2.0f * dy);
			pts[4] = new PointF(center.X - 4.0f * dx, center.Y - 4.0f * dy);
			_ptsScreen = pts;
			_ptsImage = null;
			_numPts = _ptsScreen.Length;
		}

		/// <summary>
		/// This method will insert a new point before the selected point in the traversal.
		/// That is, the new point will lie halfway between the specified point and
		/// the point preceding it (or the last point in the case of the first point).
		/// </summary>
		/// <param name="index">Index of an existing point in screen coords.</param>
		public void AddPoint(int index)
		{
			if (index < 0 || index >= _numPts)
				throw new System.Exception("Invalid point index specified");

			// Calculate the new point.
			PointF ptNew = PointF.Empty;
			if (index == 0)
			{
				// Even though a polyline is open, index 0 still takes the midpoint with the last
				// point. The new first point therefore lies between the two open ends.
				ptNew = new PointF((_ptsScreen[0].X + _ptsScreen[_numPts - 1].X) / 2.0f,
					(_ptsScreen[0].Y + _ptsScreen[_numPts - 1].Y) / 2.0f);
			}
			else
			{
				ptNew = new PointF((_ptsScreen[index].X + _ptsScreen[index - 1].X) / 2.0f,
					(_ptsScreen[index].Y + _ptsScreen[index - 1].Y) / 2.0f);
			}

			// Make room for the new point.
			PointF[] pts = new PointF[_numPts + 1];
			int i = 0;
			for (; i < index; i++)
				pts[i] = _ptsScreen[i];
			pts[i++] = ptNew;
			for (; i <= _numPts; i++)
				pts[i] = _ptsScreen[i - 1];

			// Put in the new points.
			_ptsScreen = pts;
			_ptsImage = null;
			_numPts = _ptsScreen.Length;
		}

		/// <summary>
		/// This method is called when a polyline is being created and the drag point has
		/// been moved. This method makes sure the annotation shape is updated accordingly.
		/// </summary>
		/// <param name="pt">Screen coordinates of the new point.</param>
		public void UpdateDragPoint(PointF pt)
		{
			if (!_creating)
				throw new System.Exception("UpdateDragPoint called outside of polyline creation");

			// Modify the existing final point to match the current.
			_ptsScreen[_numPts - 1] = new PointF(pt.X, pt.Y);
			_ptsImage = null;
		}

		/// <summary>
		/// This method is called when the annotation is being created and we want to
		/// lock in the current drag point and add a new one at this location. As
		/// such, it will add a new duplicate point to serve as the new final drag point.
		/// </summary>
		/// <param name="pt">Point in screen coordinates of the new final drag point.</param>
		public bool AddDragPoint(PointF pt)
		{
			if (!_creating)
				throw new System.Exception("AddDragPoint called outside of polyline creation");

			// Make sure we don't add a redundant drag point.
			float dist = DrawingMath.Distance(_ptsScreen[_numPts - 2], pt);
			// Clicks closer than one pixel to the last locked-in point, such as a double-click,
			// add nothing.
			if (dist < 1)
				return false;

			// As special behavior for a polyline, we will not add the drag point
			// if it is not sufficiently far away from the previous.
			if (_numPts <= 2 && dist < this.MinimumSizeDisplay)
				return false;

			// Make room for the new drag point.
			PointF[] pts = new PointF[_numPts + 1];
			int i = 0;
			for (; i < _numPts - 1; i++)
				pts[i] = _ptsScreen[i];

			// Update the existing final drag point.
			pts[i++] = new PointF(pt.X, pt.Y);

			// Add a new drag point.
			pts[i++] = new PointF(pt.X, pt.Y);

			// Adjust other data members.
			_ptsScreen = pts;
			_ptsImage = null;
			_numPts = _ptsScreen.Length;
			_activeHandle = _numPts - 1;

			return true;
		}

		/// <summary>
		/// This method is called when we are ready to finish creating an annotation.
		/// This method will simply update the drag point and then remove any trailing
		/// drag points which are duplicates of the previous one.
		/// This last step is necessary because there may have been a problem with
		/// accurately detecting a double-click, so we will filter out the extra points.
		/// </summary>
		/// <param name="pt">Point in screen coordinates of the new final drag point.</param>
		public void FinalDragPoint(PointF pt)
		{
			if (!_creating)
				throw new System.Exception("FinalDragPoint called outside of polyline creation");

			// Make sure the existing final point matches the current.
			PointF ptLast = new PointF(pt.X, pt.Y);
			_ptsScreen[_numPts - 1] = ptLast;

			// Remove any trailing points which are duplicates.
			int i = _numPts;
			// Exactly equal trailing points are dropped from the end; near-duplicates are kept.
			while (i > 1 && ((_ptsScreen[i - 1] == _ptsScreen[i - 2])))
				--i;

			// If we end up with less than three points, we must have a problem.
			// This might happen under some obscure scenarios.
			if (i < 3)
			{
				SystemSounds.Beep.Play();
				return;
			}

			// Update the fields if there were any points removed.
			_numPts = i;
			if (_numPts < _ptsScreen.Length)
			{
				PointF[] pts = new PointF[_numPts];
				for (i = 0; i < _numPts; i++)
					pts[i] = _ptsScreen[i];
				_ptsScreen = pts;
			}

			// Set the image points, which should have been null.
			_ptsImage = null;

			// Wrap things up.
			this.Creating = false;
		}

		/// <summary>
		/// This method is called when the user presses the escape key when in the process
		/// of creating the given polyline annotation. This means that the data is still
		/// in a state of flux and as such, we will use the existing extraneous final
		/// drag point (since the mouse may not be in place to update it). We know at this
		/// moment that the new point has been added, so the last step is to remove trailing
		/// points that are duplicates (this should normally result in just one being removed).
		/// </summary>
		public void EscapeDragPoint()
		{
			if (!_creating)
				throw new System.Exception("EscapeDragPoint called outside of polyline creation");

			// Remove any trailing points which are duplicates.
			int i = _numPts;
			while (i > 1 && ((_ptsScreen[i - 1] == _ptsScreen[i - 2])))
				--i;

			// If we end up with less than three points, we must have a problem.
			// This might happen under some obscure scenarios.
			if (i < 3)
			{
				SystemSounds.Beep.Play();
				return;
			}

			// Update the fields if there were any points removed.
			_numPts = i;
			if (_numPts < _ptsScreen.Length)
			{
				PointF[] pts = new PointF[_numPts];
				for (i = 0; i < _numPts; i++)
					pts[i] = _ptsScreen[i];
				_ptsScreen = pts;
			}

			// Set the image points, which should have been null.
			_ptsImage = null;

			// Wrap things up.
			this.Creating = false;
		}

		/// <summary>
		/// This method will add a new point to the list of points, inserting it
		/// just after the specified index (in the traversal order).
		/// </summary>
		/// <param name="index">Index of an existing point in screen coords.</param>
		/// <param name="pt">Screen coordinates of the new point to create.</param>
		public void AddScreenPoint(int index, PointF pt)
		{
			// Make room for the new point.
			PointF[] pts = new PointF[_numPts + 1];
			int i = 0;
			// The point is inserted after index. Index -1 puts it first, and _numPts - 1 appends
			// it at the end.
			for (; i <= index; i++)
				pts[i] = _ptsScreen[i];
			pts[i++] = new PointF(pt.X, pt.Y);
			for (; i <= _numPts; i++)
				pts[i] = _ptsScreen[i - 1];

			// Put in the new points.
			_ptsScreen = pts;
			_ptsImage = null;
			_numPts = _ptsScreen.Length;
		}

		/// <summary>
		/// This method will remove an existing point from the list of points.
		/// The number of points will not go below three under any condition.
		/// </summary>
		/// <param name="index">Index of an existing point in screen coords.</param>
		public void DeletePoint(int index)
		{
			// There must be at least three points.
			if (_numPts <= 3)
			{
				return;
			}

			// Make room for the new point.
			PointF[] pts = new PointF[_numPts - 1];
			int i = 0;
			for (; i < index; i++)
				pts[i] = _ptsScreen[i];
			// This skips the removed slot. The index is not validated against the count.
			i++;
			for (; i < _numPts; i++)
				pts[i - 1] = _ptsScreen[i];

			// Put in the new points.
			_ptsScreen = pts;
			_ptsImage = null;
			_numPts = _ptsScreen.Length;
		}

		/// <summary>
		/// Return the average of the polyline points in screen coordinates.
		/// </summary>
		public PointF AveragePointScreen
		{
			get
			{
				float sumX = 0.0f;
				float sumY = 0.0f;
				for (int i = 0; i < _ptsScreen.Length; i++)
				{
					sumX += _ptsScreen[i].X;
					sumY += _ptsScreen[i].Y;
				}
				// An empty array yields NaN, and a null array throws.
				sumX /= _ptsScreen.Length;
				sumY /= _ptsScreen.Length;
				return new PointF(sumX, sumY);
			}
		}
		#endregion
		//
		#region Overridden methods
		/// <summary>
		/// This method is used in various places to get the maximum possible extent of
		/// a point-array-based annotation, acting as the smallest rectangle in image coords 
		/// containing the vector-based annotation of concern.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public override RectangleF ImageRectangle
		{
			get
			{
				// Missing image geometry is rebuilt through the container before the bounds are
				// measured. If that fails, the result is empty.
				if (!_anchorImage.HasValue || !_sizeImage.HasValue || _ptsImage == null)
				{
					if (!_container.PositionAnnotation(this))
						return RectangleF.Empty;
				}

				// Find the extreme extents defined by the point set.
				float xMin = float.MaxValue;
				float xMax = float.MinValue;
				float yMin = float.MaxValue;
				float yMax = float.MinValue;
				for (int i = 0; i < _ptsImage.Length; i++)
				{
					if (_ptsImage[i].X < xMin)
						xMin = _ptsImage[i].X;
					if (_ptsImage[i].X > xMax)
						xMax = _ptsImage[i].X;
					if (_ptsImage[i].Y < yMin)
						yMin = _ptsImage[i].Y;
					if (_ptsImage[i].Y > yMax)
						yMax = _ptsImage[i].Y;
				}
				return ( new RectangleF( xMin, yMin, xMax - xMin, yMax - yMin ) );
			}
		}
		#endregion
		//
		#region Constructors
		public PolylineAnnotation()
			: base() { }

		public PolylineAnnotation(Point pt) 
			: base()
		{
			InitializeDefaults();

			// Construct one initial point/handle in addition to the two drag points.
			_creating = true;
			_createPtStart = pt;
			_createPtEnd = pt;
			// Creation starts with a fixed start point and a drag point at the same spot.
			_ptsScreen = new PointF[2];
			_ptsScreen[0] = pt;
			_ptsScreen[1] = pt;
			_numPts = 2;
			_activeHandle = _numPts - 1;
		}

		internal PolylineAnnotation(string sId) 
			: base()
		{
			InitializeDefaults();
			_name = sId;
		}

		internal PolylineAnnotation(string sId, PointF ptLocation) 
			: base()
		{
			InitializeDefaults();
			_name = sId;
			_anchorScreen = ptLocation;
		}

		internal PolylineAnnotation(string sId, PointF[] points, bool imageCoords)
		{
			InitializeDefaults();
			_name = sId;
			_numPts = points.Length;

			_anchorScreen = PointF.Empty;
			_widthScreen = -1.0f;
			_heightScreen = -1.0f;

			if (!imageCoords)
			{
				// The array is stored as given, not copied.
				_ptsScreen = points;

				// Calculate anchor.
				float sumX = 0.0f;
				float sumY = 0.0f;
				for (int i = 0; i < _numPts; i++)
				{
					sumX += points[i].X;
					sumY += points[i].Y;
				}
				// An empty points array divides by zero and gives a NaN anchor.
				sumX /= _numPts;
				sumY /= _numPts;
				_anchorScreen = new PointF(sumX, sumY);
				_ptsImage = null;
				_anchorImage = null;
				_sizeImage = null;
			}
			else
			{
				_ptsScreen = null;
				_ptsImage = points;

				// Calculate anchor.
				float sumX = 0.0f;
				float sumY = 0.0f;
				for (int i = 0; i < _numPts; i++)
				{
					sumX += points[i].X;
					sumY += points[i].Y;
				}
				sumX /= _numPts;
				sumY /= _numPts;
				_anchorImage = new PointF(sumX, sumY);
				_sizeImage = null;
			}
		}
		#endregion
		//
		#region Copying/replicating/equality method(s)
		/// <summary>
		/// Copy constructor, for creating a replica of this annotation to have
		/// its own identity, while retaining all the current data members.
		/// </summary>
		/// <param name="src">The source object to duplicate.</param>
		public PolylineAnnotation(PolylineAnnotation src)
		{
			// Copy all the basic fields,
			// but be careful about any objects (if any) referred to.
			_name = src._name;
			_prevName = src._prevName;
			_anchorImage = src._anchorImage;

			// Set the rest of the fields from scratch just like in the constructor.
			_anchorScreen = PointF.Empty;
			_bounds = null;
			// The copy has no container, parent or handles, and must be placed again before it is
			// used on screen.
			_container = null;
			_parent = null;
			_handleList = new List<DragHandle>();
			_activeHandle = -1;
			_lineList = new List<DragLine>();
			_activeLine = -1;
			_sizeImage = src._sizeImage;
			_sizeScreen = PointF.Empty;
			_shadowColor = src._shadowColor;
			_shadowOffset = src._shadowOffset;
			_highlightColor = src._highlightColor;
			_highlightOffset = src._highlightOffset;
			_showShadow = src._showShadow;
			_showHighlight = src._showHighlight;
			_lineColor = src._lineColor;
			_lineWidthImage = src._lineWidthImage;
			_lineWidthDisplay = src._lineWidthDisplay;
			// The angle is not copied here, unlike in the polygon copy.
			_widthScreen = src._widthScreen;
			_heightScreen = src._heightScreen;

			// Only non-primitive data is an array of point objects.
			_numPts = src._numPts;
			if (src._ptsScreen != null)
				_ptsScreen = new PointF[_numPts];
			if (src._ptsImage != null)
				_ptsImage = new PointF[_numPts];
			for (int i = 0; i < _numPts; i++)
			{
				if (src._ptsScreen != null)
					_ptsScreen[i] = new PointF(src._ptsScreen[i].X, src._ptsScreen[i].Y);
				if (src._ptsImage != null)
					_ptsImage[i] = new PointF(src._ptsImage[i].X, src._ptsImage[i].Y);
			}
		}

		/// <summary>
		/// This method returns what should be a true copy of the current annotation,
		/// in the form of the base class type. This uses the copy constructor
		/// to do all the work.
		/// </summary>
		/// <returns></returns>
		public override Annotation Replicate()
		{
			return new PolylineAnnotation(this);
		}

		/// <summary>
		/// For debugging purposes only. Determines whether two annotations
		/// have equal properties.
		/// </summary>
		/// <param name="other">Another annotation to compare to.</param>
		/// <returns>True if the specified annotation contains the same properties.</returns>
		public override bool IsReplica(Annotation other)
		{
			if (other == null)
				return false;
			// Exact runtime type must match, so subclasses never compare equal to this class.
			if (other.GetType().FullName != this.GetType().FullName)
				return false;

			// Datatypes known to be equal.
			PolylineAnnotation o = other as PolylineAnnotation;

			// Compare each member individually.
			if (_name != o._name)
				return false;
			if (_prevName != o._prevName)
				return false;
			if (DrawingTools.ArePointFNullsEqual(_anchorImage, o._anchorImage) == false)
				return false;
			if (DrawingTools.ArePointFNullsEqual(_sizeImage, o._sizeImage) == false)
				return false;
			if (_shadowColor != o._shadowColor)
				return false;
			if (_shadowOffset != o._shadowOffset)
				return false;
			if (_highlightColor != o._highlightColor)
				return false;
			if (_highlightOffset != o._highlightOffset)
				return false;
			if (_showShadow != o._showShadow)
				return false;
			if (_showHighlight != o._showHighlight)
				return false;
			if (_lineColor != o._lineColor)
				return false;
			if (_lineWidthImage != o._lineWidthImage)
				return false;
			if (_widthScreen != o._widthScreen)
				return false;
			if (_heightScreen != o._heightScreen)
				return false;
			if (_numPts != o._numPts)
				return false;
			// Only image points take part in the comparison. Screen-only annotations never count
			// as replicas.
			if (_ptsImage == null || o._ptsImage == null)
				return false;
			if (_numPts != _ptsImage.Length || _ptsImage.Length != o._ptsImage.Length)
				return false;
			for (int i = 0; i < _numPts; i++)
			{
				if (_ptsImage[i] != o._ptsImage[i])
					return false;
			}

			// Discrepancy not found.
			return true;
		}
		#endregion
		//
		#region XML import/export
		/// <summary>
		/// Write appropriate XML tags representing the image coordinates,
		/// versus XML tags representing the display (screen) coordinates.
		/// Control of this is helpful for exporting files to be used by
		/// certain applications, namely UnixSlicer.
		/// </summary>
		/// <param name="xw">XmlWriter object.</param>
		protected override void CoreToXml(XmlTextWriter xw)
		{
			// Base implementation.
			base.CoreToXml(xw);

			// Number of points.
			xw.WriteElementString("numPts", _numPts.ToString());

			// Points.
			for (int i = 0; i < _numPts; i++)
				DrawingTools.PointFToXml(_ptsImage[i], "ptsImage" + i.ToString(), xw);
		}

		protected override void CoreFromXml(XmlTextReader xr, CultureInfo ci)
		{
			// Base implementation.
			base.CoreFromXml(xr, ci);

			// Number of points.
			_numPts = int.Parse(xr.ReadElementString("numPts"));

			// Allocate space for the points.
			_ptsImage = new PointF[_numPts];

			// Points.
			for (int i = 0; i < _numPts; i++)
				_ptsImage[i] = DrawingTools.PointFFromXml("ptsImage" + i.ToString(), xr, ci);
		}
		#endregion
	}
}
