using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// One named text box drawn by an OverlayPane. It holds the lines, colours and layout flags,
	/// and repaints its parent pane when the text, line colours or frame change.
	/// </summary>
	public class MeasurementOverlay
	{
		#region Instance data fields

		protected string name=string.Empty;
		protected bool hidden=false;
		
		/// <summary>
		/// A value of -1 means the overlay was not placed on the last paint. RenderPane resets it
		/// to -1 for every overlay and sets it only for visible ones.
		/// </summary>
		protected int yLoc=-1;
		protected int skipLines=0;
		/// <summary>
		/// The pane draws exactly this many lines from text. This count is separate from
		/// text.Length, and text must hold at least this many entries or rendering fails on the
		/// index.
		/// </summary>
		protected int lines=0;
		protected bool paneBottom=false;
		protected string[] text=null;
		protected Color[] lineColors=null;

		protected bool showFrame=true;
		protected Color colorFrame=Color.Black;
		protected Color colorText=Color.Black;
		private StringAlignment alignText=StringAlignment.Center;
		protected Font fontText=null;
		protected bool showFill=true;
		protected Color colorFill=Color.White;
		
		/// <summary>
		/// The pane measures this string in the overlay's font. The widest string across the pane
		/// and all its overlays sets the pane width.
		/// </summary>
		protected string sizingString="XX";

		/// <summary>
		/// With None, HandleUpdateNotification never calls the callback.
		/// </summary>
		protected OverlayUpdates notifyFilter = OverlayUpdates.None;
		protected MeasurementOverlayNotifyDelegate notifyCallback=null;
		protected OverlayPane parent=null;
		#endregion

		#region Public Properties

		/// <summary>
		/// The values are distinct bits so they can be combined. For example, Point|Cursor is 12
		/// and matches any filter holding either bit.
		/// </summary>
		[Flags]
		public enum OverlayUpdates
		{
			None = 0,
			Data = 1,
			Scale = 2,
			Point = 4,
			Cursor = 8,
			RefCursor = 16,
			// names that callers use: an alias shares its member's value, the others have their own
			CursorLocation = Cursor,
			CursorPos = Cursor,
			CursorRef = RefCursor,
			TooltipValid = 32,
		}


		/// <summary>
		/// The unique name for this overlay box
		/// </summary>
		public string Name
		{
			get { return this.name; }
		}

		/// <summary>
		/// When true, this overlay will be hidden from display
		/// </summary>
		public bool Hidden
		{
			get { return this.hidden; }
			set { this.hidden = value; }
		}
		
		/// <summary>
		/// The vertical pixel position of the top line of text in this overlay, relative to the top of the control.
		/// This value is updated by the OverlayPane code as it is done rendering.
		/// </summary>
		public int VertPos
		{
			get { return this.yLoc; }
			internal set { this.yLoc = value; }
		}
		
		/// <summary>
		/// The number of blank lines of text to skip rendering of text.
		/// </summary>
		public int SkipLines
		{
			get { return this.skipLines; }
			// Negative values are stored as 0, so -3 becomes 0.
			set { this.skipLines = value>=0 ? value : 0; }
		}
		
		/// <summary>
		/// The total number of lines of text that will be rendered for this overlay.
		/// </summary>
		public int Lines
		{
			get { return this.lines; }
		}
		
		/// <summary>
		/// When true, this text will be rendered at the bottom of the pane, otherwise at the top.
		/// </summary>
		public bool PaneBottom
		{
			get { return this.paneBottom; }
			set { this.paneBottom = value; }
		}
		
		/// <summary>
		/// An array of strings of text to be rendered in successive lines in this overlay.
		/// </summary>
		public string[] Text
		{
			get { return this.text; }
		}

		/// <summary>
		/// Updates the data to be rendered in this overlay box.
		/// </summary>
		/// <param name="nLines">The total number of lines of text to be rendered in this overlay box.</param>
		/// <param name="newText">An array of strings to be rendered in successive lines, one string per line.</param>
		public void SetText(int nLines, params string[] newText)
		{
			// The array reference is stored as given, and nLines is not checked against its
			// length.
			this.lines=nLines;
			this.text=newText;
			// Without a parent nothing repaints. The text shows once the overlay is added to a
			// pane.
			if (this.parent!=null)
			{
				this.parent.Invalidate();
			}
		}

		/// <summary>
		/// If this contains null, individual line are rendered with colors from TextColor,
		/// otherwise, each successive line is rendered with the color from this array.
		/// If each line has only one color, this array must have one element for each line in Text.
		/// </summary>
		public Color[] LineColors
		{
			get { return this.lineColors; }
		}

		/// <summary>
		/// Separate color for each line of text in this overlay.
		/// </summary>
		/// <param name="newColors">An array of colors, one for each line of text to be rendered in this overlay.</param>
		public void SetLineColors(Color[] newColors)
		{
			// Null makes every line use TextColor. If the array is shorter than Lines, the
			// remaining lines also use TextColor.
			this.lineColors=newColors;
			if (this.parent!=null)
			{
				this.parent.Invalidate();
			}
		}

		/// <summary>
		/// Condition: Set this false to suppress borders of this overlay box
		/// </summary>
		public bool ShowFrame
		{
			get { return this.showFrame; }
			set
			{
				this.showFrame = value;
				if (this.parent != null)
				{
					this.parent.Invalidate();
				}
			}
		}

		/// <summary>
		/// The color used for rendering the frame of this overlay box.
		/// </summary>
		public Color FrameColor
		{
			get { return this.colorFrame; }
			set
			{
				this.colorFrame = value;
				if (this.parent != null)
				{
					this.parent.Invalidate();
				}
			}
		}

		/// <summary>
		/// The color used for rendering text in this overlay box.
		/// </summary>
		public Color TextColor
		{
			get { return this.colorText; }
			set
			{
				this.colorText = value;
				if (this.parent != null)
				{
					this.parent.Invalidate();
				}
			}
		}

		/// <summary>
		/// The font used for rendering text in this overlay box. If not set, the parent pane's default font is used.
		/// </summary>
		public Font TextFont
		{
			get { return this.fontText; }
			// Setting this does not repaint or re-measure the pane. OverlayPane.UpdateOverlay(id,
			// Font) does both. The pane draws with a scaled copy of this font and disposes only
			// that copy.
			set { this.fontText = value; }
		}

		/// <summary>
		/// How text in the overlay box is aligned.
		/// </summary>
		public StringAlignment TextAlignment
		{
			get { return this.alignText; }
			set { this.alignText = value; }
		}

		/// <summary>
		/// Condition: Set this false to suppress filling of this overlay box
		/// </summary>
		public bool ShowFill
		{
			get { return this.showFill; }
			// Unlike ShowFrame, this does not invalidate the parent. The change appears at the
			// next repaint.
			set { this.showFill = value; }
		}

		/// <summary>
		/// The color used for filling this overlay box
		/// </summary>
		public Color FillColor
		{
			get { return this.colorFill; }
			set { this.colorFill = value; }
		}

		/// <summary>
		/// The pane reads this during RecalcLayout. Changing it here does not trigger a new layout.
		/// </summary>
		public string SizingString
		{
			get { return this.sizingString; }
			set { this.sizingString = value; }
		}

		public MeasurementOverlayNotifyDelegate NotifyCallback
		{
			get { return this.notifyCallback; }
			set { this.notifyCallback = value; }
		}

		public OverlayUpdates NotifyFilter
		{
			get { return this.notifyFilter; }
			set { this.notifyFilter = value; }
		}

		/// <summary>
		/// The callback runs only when an update bit matches the filter, and the text is replaced
		/// only when the callback returns true. The overwritable output is not used.
		/// </summary>
		public void HandleUpdateNotification(object oSender, OverlayUpdates updates, object oInfo)
		{
			int lines;
			string[] text;
			bool overwritable;

			// Short-circuit order keeps the callback from running when the filter does not match
			// or no callback is set.
			if ((updates & notifyFilter) != 0 
				&& notifyCallback != null
				&& notifyCallback(oSender, updates, oInfo, out lines, out text, out overwritable))
			{
				SetText(lines, text);
			}
		}

		#endregion


		#region Constructors and Destructor

		/// <summary>
		/// The id is the key used by OverlayPane. Adding a second overlay with the same name
		/// replaces the first.
		/// </summary>
		public MeasurementOverlay(string id)
		{
			this.name = id;
		}

		/// <summary>
		/// AddOverlay sets this and RemoveOverlay clears it. While it is null, changes made here
		/// trigger no repaint.
		/// </summary>
		public OverlayPane Parent
		{
			get { return this.parent; }
			set { this.parent = value; }
		}

		#endregion

	}
}
