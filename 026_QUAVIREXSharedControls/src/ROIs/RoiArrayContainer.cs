using System;
using System.Xml;
using System.Drawing;
using System.Globalization;

namespace QUAVIREX.Shared.Controls.ROIs
{
	/// <summary>
	/// A rectangle laid over the image that holds a grid of ArrayRows x ArrayColumns ROI
	/// placeholders of RoiWidth x RoiHeight image pixels. The container draws the grid and
	/// stores the placeholder centres (image coordinates) in RoiCenters; the host creates one
	/// ROI per centre when the array is confirmed.
	/// </summary>
	public class RoiArrayContainer : RectangleAnnotation
	{
		#region Attributes
		protected int _arrayRows = 2;
		protected int _arrayColumns = 2;
		protected int _roiWidth;
		protected int _roiHeight;
		protected PointF[] _roiCenters;
		protected DistanceInfo _distance;
		#endregion
		////////////////////////////////////////////////////////////////////////
		#region Properties
		public int ArrayRows
		{
			get { return _arrayRows; }
			set { _arrayRows = value; }
		}
		public int ArrayColumns
		{
			get { return _arrayColumns; }
			set { _arrayColumns = value; }
		}
		/// <summary> Width of each ROI in image pixels. </summary>
		public int RoiWidth
		{
			get { return _roiWidth; }
			set { _roiWidth = value; }
		}
		/// <summary> Height of each ROI in image pixels. </summary>
		public int RoiHeight
		{
			get { return _roiHeight; }
			set { _roiHeight = value; }
		}
		/// <summary> Centres of the ROI placeholders in image coordinates, row by row (filled when drawn). </summary>
		public PointF[] RoiCenters
		{
			get { return _roiCenters; }
			set { _roiCenters = value; }
		}
		/// <summary> Distance given to the ROIs created from the array; null = the container's default. </summary>
		public DistanceInfo Distance
		{
			get { return _distance; }
			set { _distance = value; }
		}
		#endregion
		////////////////////////////////////////////////////////////////////////
		#region Constructors
		public RoiArrayContainer()
		{
		}
		public RoiArrayContainer(Point pt)
			: base(pt)
		{
			_roiWidth = _preferences.SharedSettings.RoiFixedWidth;
			_roiHeight = _preferences.SharedSettings.RoiFixedHeight;
		}
		public RoiArrayContainer(RoiArrayContainer src)
			: base(src)
		{
			_arrayRows = src._arrayRows;
			_arrayColumns = src._arrayColumns;
			_roiWidth = src._roiWidth;
			_roiHeight = src._roiHeight;
			_roiCenters = src._roiCenters == null ? null : (PointF[])src._roiCenters.Clone();
			_distance = src._distance;
		}
		#endregion
		////////////////////////////////////////////////////////////////////////
		#region Methods
		public override Annotation Replicate()
		{
			return new RoiArrayContainer(this);
		}
		protected override void CoreToXml(XmlTextWriter xw)
		{
			base.CoreToXml(xw);
			xw.WriteElementString("arrayRows", _arrayRows.ToString());
			xw.WriteElementString("arrayColumns", _arrayColumns.ToString());
			xw.WriteElementString("roiWidth", _roiWidth.ToString());
			xw.WriteElementString("roiHeight", _roiHeight.ToString());
		}
		protected override void CoreFromXml(XmlTextReader xr, CultureInfo ci)
		{
			base.CoreFromXml(xr, ci);
			_arrayRows = int.Parse(xr.ReadElementString("arrayRows"));
			_arrayColumns = int.Parse(xr.ReadElementString("arrayColumns"));
			_roiWidth = int.Parse(xr.ReadElementString("roiWidth"));
			_roiHeight = int.Parse(xr.ReadElementString("roiHeight"));
		}
		#endregion
	}
}
