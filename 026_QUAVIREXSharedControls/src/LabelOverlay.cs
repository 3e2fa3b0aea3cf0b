// File: QUAVIREX\Shared\Controls\LabelOverlay.cs

using System.Drawing;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// This class provides a simple label overlay mechanism that can be shown anywhere in the
	/// drawing area of the QuavirexPlot.
	/// </summary>
	public class LabelOverlay : ActiveOverlay
	{
		protected bool _showLine = false;
		protected object[] _coord;
		protected int _dashLength = 0;
		protected float _lineLength = 20.0f;
		protected float _itemSpace = 4.0f;
		protected float _lineAngle = 90.0f;
		protected Color _labelColor = Color.Black;
		protected string _label = string.Empty;
		protected Font _labelFont;
		protected bool _labelVertical = false;

		/// <summary>
		/// This function shows or hides a line pointing to the label.
		/// </summary>
		public bool ShowLine
		{
			get { return _showLine; }
			set
			{
				_showLine = value;
				if (_parent != null)
					_parent.RefreshActiveOverlays();
			}
		}

		/// <summary>
		/// This function sets the length of the line pointing to the label.
		/// </summary>
		public float LineLength
		{
			get { return _lineLength; }
			set
			{
				// Negative values are silently ignored. This setter does not refresh the overlays.
				if (value >= 0)
					_lineLength = value;
			}
		}

		/// <summary>
		/// This function specifies the distance between the line and the label.
		/// </summary>
		public float ItemSpace
		{
			get { return _itemSpace; }
			set
			{
				// Negative values are silently ignored, and no refresh is triggered.
				if (value >= 0)
					_itemSpace = value;
			}
		}

		/// <summary>
		/// This function specifies the angle the line points to the label.
		/// </summary>
		public float LineAngle
		{
			get { return _lineAngle; }
			set
			{
				// Normalizes the angle to the range (-180, 180]; for example, 270 becomes -90 and
				// -180 becomes 180.
				float f = value;
				while (f <= -180) f += 360;
				while (f > 180) f -= 360;
				_lineAngle = f;
				if (_parent != null)
					_parent.RefreshActiveOverlays();
			}
		}

		/// <summary>
		/// This function specifies the ending location of the line that points to the label.
		/// </summary>
		public void SetCoordinate(object[] oCoord)
		{
			// An array of three or more is kept by reference. A shorter one is copied into three
			// slots, with the missing axes left null.
			if (oCoord.GetLength(0) >= 3)
				_coord = oCoord;
			else
			{
				_coord = new object[3];
				for (int i = 0; i < oCoord.GetLength(0); ++i)
					_coord[i] = oCoord[i];
			}

			if (_parent != null)
				_parent.RefreshActiveOverlays();
		}

		/// <summary>
		/// This function specifies the ending location of the line that points to the label.
		/// </summary>
		public void SetCoordinate(float[] fCoord)
		{
			object[] oCoord = new object[3];

			// More than three floats would overrun the three slots and throw
			// IndexOutOfRangeException.
			for (int i = 0; i < fCoord.GetLength(0); ++i)
				oCoord[i] = fCoord[i];

			_coord = oCoord;

			if (_parent != null)
				_parent.RefreshActiveOverlays();
		}

		/// <summary>
		/// This function retieves the ending location of the line that points to the label.
		/// </summary>
		public void GetCoordinate(out object[] oCoord)
		{
			// Returns the internal array itself, so changes to it alter the overlay without a
			// refresh.
			oCoord = _coord;
		}

		/// <summary>
		/// This function changes the color of the label.
		/// </summary>
		public Color LabelColor
		{
			get { return _labelColor; }
			set
			{
				_labelColor = value;
				if (_parent != null)
					_parent.RefreshActiveOverlays();
			}
		}

        /// <summary>
		/// This function changes the number of pixels between the starting location of the line and the label.
		/// </summary>
		public int DashLength
		{
			get { return _dashLength; }
			set
			{
				_dashLength = value;
				if (_parent != null)
					_parent.RefreshActiveOverlays();
			}
		}

		/// <summary>
		/// This function changes the text of the label.
		/// </summary>
		public string Label
		{
			get { return _label; }
			set
			{
				_label = value;
				if (_parent != null)
					_parent.RefreshActiveOverlays();
			}
		}

		/// <summary>
		/// This function changes the font of the label.
		/// </summary>
		public Font LabelFont
		{
			get { return _labelFont; }
			set
			{
				_labelFont = value;
				if (_parent != null)
					_parent.RefreshActiveOverlays();
			}
		}

		/// <summary>
		/// This function shows or hides a vertical label.
		/// </summary>
		public bool LabelVertical
		{
			get { return _labelVertical; }
			set
			{
				_labelVertical = value;
				if (_parent != null)
					_parent.RefreshActiveOverlays();
			}
		}

		/// <summary>
		/// The constructor for this class, which assigns members.
		/// </summary>
		/// <param name="id">The name ID for this overlay.</param>
		/// <param name="strLabel">The label string.</param>
		public LabelOverlay(string id, string strLabel)
		{
			// The constructors do not refresh the overlays; they only assign fields.
			_name = id;
			_label = strLabel;
		}

		/// <summary>
		/// The constructor for this class, which assigns members.
		/// </summary>
		/// <param name="id">The name ID for this overlay.</param>
		/// <param name="strLabel">The label string.</param>
		/// <param name="oCoord">The line end point coordinates.</param>
		public LabelOverlay(string id, string strLabel, object[] oCoord)
		{
			_name = id;
			_label = strLabel;
			_coord = oCoord;
		}

		/// <summary>
		/// The constructor for this class, which assigns members.
		/// </summary>
		/// <param name="id">The name ID for this overlay.</param>
		/// <param name="strLabel">The label string.</param>
		/// <param name="iSet">The relative data set for the label.</param>
		/// <param name="oCoord">The line end point coordinates.</param>
		public LabelOverlay(string id, string strLabel, int iSet, object[] oCoord)
		{
			_name = id;
			_label = strLabel;
			_dataSetIndex = iSet;
            _coord = oCoord;
        }
	}
}
