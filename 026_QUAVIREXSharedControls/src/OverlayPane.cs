using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using QUAVIREX.Shared.Controls.Properties;
using QUAVIREX.Shared;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// A panel containing a list of measurement value overlays, which can be drawn on top of the measurement graph, or wherever needed.
	/// </summary>
	public class OverlayPane : System.Windows.Forms.UserControl
	{
		#region Instance Data
		/// <summary>
		/// Defines the background color of a class OverlayPane.
		/// </summary>
		protected int alphaBkgnd = 255;

		/// <summary>
		/// The base default font used for measurement overlays in this pane.
		/// Autoscaled based on AutoScale property divided by AutoScaleFactor multiplied by ZoomFactor.
		/// </summary>
		protected Font overlayFontBase;

		/// <summary>
		/// The scaled default font used for measurement overlays in this pane.
		/// </summary>
		protected Font overlayFont = null;
		
		/// <summary>
		/// Specifies the list of overlays to be drawn on this pane.
		/// </summary>
		protected ArrayList overlayList = new ArrayList();

		
		/// <summary>
		/// The sizing string used to determine the default width of this pane.
		/// </summary>
		protected string sizingString = "XX";

		/// <summary>
		/// The absolute width to be used for this pane.
		/// </summary>
		protected float absoluteWidth = 0;

		/// <summary>
		/// The width of this pane, given the current font and text and the absolute width for this pane.
		/// </summary>
		protected float paneWidth = 0;

		/// <summary>
		/// When true, a frame will be drawn around this pane (not around each individual overlay within it, which are also controlled by their own properties).
		/// </summary>
		protected bool showFrame = true;

		/// <summary>
		/// The color used to draw the frame around the pane.
		/// </summary>
		protected Color colorFrame = Color.Black;

		/// <summary>
		/// in container Overlay System
		/// Indicate whether to AutoScale the  fonts of all overlayBox contained in this container.
		/// </summary>
		protected bool autoscaleFonts = false;

		/// <summary>
		/// scale factor between current AutoScaleFactor and base AutoScaleFactor: 96x96 dpi
		/// </summary>
		protected float fScale = 1.0f;   //Autoscale font scale = AutoScaleFactor/baseAutoScaleFactor = orgAutoScaleFactor*Pixel_width/ClientArea.Width

		/// <summary>
		/// If true, skip lines are ignored when overlay is at the edge of the pane.
		/// </summary>
		protected bool ignoreSkipAtEdge = true;
		/// <summary>
		/// Designer container. Dispose releases it.
		/// </summary>
		private System.ComponentModel.Container components=null;

		/// <summary>
		/// When set, this supplies the font scale and autoscale flag and receives forwarded key and
		/// mouse input.
		/// </summary>
		private IDrawable parent=null;
		#endregion

		#region Public Properties

		/// <summary>
		/// Indicates the opacity of this component.
		/// Used by PatchReader tool, which where the background can take on the colors of the images.
		/// </summary>
		[Category("Appearance")]
		[Description("How opaque or transparent the control is. 0 is transparent, 100 is opaque")]
		public int Opacity
		{
			get
			{
				// Converts alpha to a rounded percentage. Alpha 128 gives 100*128/255+0.5 = 50.7,
				// so 50. Alpha 255 gives 100.5, clamped to 100.
				float dblBkgnd = 100*(this.alphaBkgnd/255.0f)+0.5f;
				if (dblBkgnd > 100) dblBkgnd = 100;
				if (dblBkgnd < 0) dblBkgnd = 0;
				return (int)dblBkgnd;
			}
			set
			{
				// Converts a percentage to alpha by truncating. 50 gives 127.5, so 127, which
				// reads back as 50. Out-of-range values clamp to 0 or 255.
				int val = (int)(value * 255/100.0f);
				if (val > 255) val = 255;
				if (val < 0) val = 0;
				this.alphaBkgnd = val;
				// Reassigning BackColor re-enters OnBackColorChanged. The alpha already matches,
				// so nothing more happens there.
				Color colBkgnd = Color.FromArgb(this.alphaBkgnd, this.BackColor);
				this.BackColor = colBkgnd;
				Invalidate();
			}
		}

		/// <summary>
		/// The default font used for measurement overlays in this pane.
		/// </summary>
		[Category("Appearance")]
		[Description("The default font used for measurement overlays in this pane.")]
		public Font OverlayFont
		{
			// Returns the unscaled base font. Drawing uses the scaled copy in overlayFont.
			get { return this.overlayFontBase; }
			set
			{
				// The assigned font is disposed together with this pane.
				this.overlayFontBase = value;
				RecalcLayout(true);
			}
		}

		/// <summary>
		/// The sizing string used to determine the default width of this pane.
		/// </summary>
		[Category("Appearance")]
		[Description("The sizing string used to determine the default width of this pane.")]
		public string SizingString
		{
			get { return this.sizingString; }
			set
			{
				this.sizingString = value;
				RecalcLayout(true);
			}
		}

		/// <summary>
		/// The absolute width to be used for this pane.
		/// </summary>
		[Category("Appearance")]
		[Description("The absolute width to be used for this pane.")]
		public float AbsoluteWidth
		{
			get { return this.absoluteWidth; }
			set
			{
				// A positive value overrides measurement. Zero or a negative value makes
				// RecalcLayout measure the sizing strings.
				this.absoluteWidth = value;
				RecalcLayout(true);
			}
		}
		
		/// <summary>
		/// The pane's width, given the current font and text and the absolute width for this pane.
		/// </summary>
		public float PreferredWidth
		{
			// Adds a fixed 10 px margin, so a measured 84.3 gives 94.3.
			get { return this.paneWidth + 10; }
		}


		/// <summary>
		/// Indicates whether to show border around panel
		/// </summary>
		public bool ShowFrame
		{
			get { return this.showFrame; }
			set
			{
				this.showFrame = value;
				Invalidate();
			}
		}
		
		/// <summary>
		/// The color used to draw the frame around the pane.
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
		#endregion

		#region Public methods

		/// <summary>
		/// Constructor
		/// </summary>
		public OverlayPane()
		{
			InitializeComponent();

			// The base font must exist before AdjustFontSizes runs, because the scaled overlayFont
			// is derived from it.
			overlayFontBase = new Font(Resources.OverlayPane_DefaultFontFamily, DrawingTools.BaseOverlayFontSize, FontStyle.Regular, GraphicsUnit.Pixel);
			AdjustFontSizes();

			// Not selectable, so the pane cannot receive focus.
			SetStyle(ControlStyles.Selectable, false);
			SetStyle(ControlStyles.UserPaint, true);
			//DoubleBuffer property could also be set in driver rendering component Control
			SetStyle(ControlStyles.DoubleBuffer, true);
			// This style must be set before any BackColor with alpha below 255 is assigned.
			// Without it, WinForms rejects translucent back colours.
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			// Applies the current alpha to the colour InitializeComponent set. This only works
			// after the transparency style above is set.
			Color colBkgnd = Color.FromArgb(this.alphaBkgnd, this.BackColor);
			this.BackColor = colBkgnd;
		}

		/// <summary>
		/// Dispose all class Instances of class OverlayPane
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if(this.overlayFont!=null)
				{
					this.overlayFont.Dispose();
				}
				if(this.overlayFontBase!=null)
				{
					this.overlayFontBase.Dispose();
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}



		//
		//Autoscale Functions: all use one-to-one mapping to ClientRectangle. just scale reference font wrt screen resolution
		//
		/// <summary>
		/// Sets/gets AutoScale all panes/fonts all at once
		/// Means how the panel of drawing four drawing component were sized
		/// it is only enabled when the ClientRectangle were sized larger than the reference frame
		/// because smaller font size will not look good at higher resolution.
		/// </summary>
		public bool AutoscaleFonts
		{
			get { return this.autoscaleFonts; }
			set
			{
				this.autoscaleFonts = value;	//// derived class set could be enough
				RecalcLayout();
			}
		}
		/// <summary>
		/// virtual member of overlayPane, in case inherited class has other fonts
		/// inherited class should call this version of this function first
		/// then recalc its own font layouts.
		/// </summary>
		public virtual void AdjustFontSizes()
		{
			//fonts autoscaled
			//equal to  (AutoScaleFactor*width/baseAutoScaleFactor)/width =AutoScaleFactor/baseAutoScaleFactor
			float scaleWidth, scaleHeight;
			// fScale is rebuilt on every call from one of three sources: the parent's factor, this
			// pane's own client size when autoscaling, or 1.
			scaleWidth = scaleHeight = fScale = 1;
			if (parent != null)
			{
				// With a parent, both the autoscale flag and the scale come from it, and any value
				// set on this pane is overwritten.
				autoscaleFonts = parent.GetAutoscaleFonts();  //Only for composite to set AutoscaleFonts 
				fScale = parent.GetFontScaleFactor();   //Only for composite to set fonts
			}
			else if (autoscaleFonts)
			{
				scaleWidth = ClientRectangle.Width / DrawingTools.FontScalingFactor;
				scaleHeight = ClientRectangle.Height / DrawingTools.FontScalingFactor;
				// Takes the smaller ratio so text fits both dimensions. Ratios of 2 wide and 1.5
				// high give 1.5.
				fScale = scaleWidth < scaleHeight ? scaleWidth : scaleHeight;
			}

			if (overlayFontBase != null)
			{
				// A new scaled font on every call. For example, a 12 px base at scale 1.5 gives 18
				// px in the base font's unit.
				overlayFont = new Font(overlayFontBase.FontFamily.Name, overlayFontBase.Size*fScale, overlayFontBase.Style, overlayFontBase.Unit);
			}
			else
			{
				overlayFont = null;
			}
		}

		/// <summary>
		/// Resets the layout and sizing of this panel in a complete and forceful manner, optionally refreshing the display right away to avoid flicker, waiting until paint time to flush buffered drawing commands.
		/// </summary>
		public void Reset()
		{
			RecalcLayout(true);
		}

		/// <summary>
		/// True if one of the overlays has some non-blank text to display. 
		/// It there is no text, then graphics need not be generated for this overlay pane.
		/// </summary>
		public bool IsOverlayVisible
		{
			get
			{
				foreach (MeasurementOverlay mo in overlayList)
				{
					if (mo.Text != null)
					{
						foreach (string s in mo.Text)
						{
							if (s.Trim().Length > 0)
							{
								return true;
							}
						}
					}
				}
				return false;
			}
		}
		#endregion

		#region private methods
		/// <summary>
		/// Recalculates the width of this pane, utilizing the absolute width setting if there is one, or else sizing in comparison to all the overlay settings
		/// to find the largest width needed to display all the sizing strings, then adding that plus a fudge factor to the pane width.
		/// </summary>
		protected void RecalcLayout()
		{
			RecalcLayout(false);
		}
		
		/// <summary>
		/// Recalculates the width of this pane, utilizing the absolute width setting if there is one, or else sizing in comparison to all the overlay settings
		/// to find the largest width needed to display all the sizing strings, then adding that plus a fudge factor to the pane width.
		/// </summary>
		/// <param name="refresh">True if screen should be refreshed, otherwise false.</param>
		protected void RecalcLayout(bool refresh)
		{
			// Issue 5180 - enables compositePanel to update during drawPanel runs
			if (this.IsDisposed)
			{
				// Layout calls can still arrive after disposal, and CreateGraphics would then
				// throw, so the method does nothing.
				return;
			}

			// Fonts are rescaled first so widths are measured at the current scale.
			AdjustFontSizes();
			float paneWidthOld=this.paneWidth;
			
			if (this.absoluteWidth>0)
			{
				this.paneWidth=this.absoluteWidth;
			}
			else if (this.overlayFont!=null)
			{
				Graphics grfx=CreateGraphics();
				
				// The pane's own sizing string sets the starting width. Each overlay's string can
				// only widen it.
				SizeF sz=grfx.MeasureString(this.sizingString,this.overlayFont);
				this.paneWidth=sz.Width;

				// Hidden overlays are measured too, so hiding one never narrows the pane.
				foreach (MeasurementOverlay overlay in this.overlayList)
				{
					Font fnt=overlay.TextFont;
					// An overlay's own font is measured as set. Otherwise the scaled default is
					// used.
					if (fnt == null)
					{
						fnt=this.overlayFont;
					}

					sz=grfx.MeasureString(overlay.SizingString,fnt);
					if (sz.Width>this.paneWidth)
					{
						this.paneWidth=sz.Width;
					}
				}
				grfx.Dispose();
			}

			// The parent is asked for a new layout only when the width actually changed.
			if (this.paneWidth != paneWidthOld && this.parent != null)
			{
				this.parent.RefreshDisplay(LayoutChange.Layout);
			}
			
			if (refresh)
			{
				Invalidate();
			}
		}//RecalcLayout

		/// <summary>
		/// The default combined line spacing "XX" in the current font
		/// </summary>
		public float DefaultLineHeight
		{
			get
			{
				// Measured afresh on each read. overlayFont must not be null.
				Graphics grfx=CreateGraphics();
				SizeF sz=grfx.MeasureString("XX",this.overlayFont);
				grfx.Dispose();
				
				return sz.Height;
			}
		}

		/// <summary>
		/// Adds an overlay to this collection, calling Reset to recalculate layout based on the new contents.
		/// </summary>
		/// <param name="mo">The new overlay to be added.</param>
		public void AddOverlay(MeasurementOverlay mo)
		{
			// Names are compared with ==, which is ordinal and case-sensitive. The break must
			// follow Remove at once, because an ArrayList enumerator throws once the list changes.
			// A replacement goes to the end of the list, so it is drawn last in its stack.
			foreach (MeasurementOverlay ov in this.overlayList)
			{
				if (ov.Name == mo.Name)
				{
					this.overlayList.Remove(ov);
					break;
				}
			}
			this.overlayList.Add(mo);
			mo.Parent=this;
			RecalcLayout(true);
		}//Add
		
		/// <summary>
		/// Removes the overlay with the specified ID, calling Reset to recalculate layout based on the new contents.
		/// </summary>
		/// <param name="id">The unique identifier for the overlay to be removed.</param>
		/// <returns>True if the overlay was found and removed, otherwise false.</returns>
		public bool RemoveOverlay(string id)
		{
			foreach (MeasurementOverlay ov in this.overlayList)
			{
				if (ov.Name == id)
				{
					// Returning right after Remove keeps the enumeration from continuing over the
					// changed list.
					this.overlayList.Remove(ov);
					ov.Parent=null;
					RecalcLayout(true);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Hides or displays the specified overlay.
		/// </summary>
		/// <param name="id">The unique identifier for the overlay to be hidden.</param>
		/// <param name="hide">True if the overlay should be hidden, false if it should be displayed.</param>
		/// <returns>True if the overlay was found and hid, otherwise false.</returns>
		public bool HideOverlay(string id,bool hide)
		{
			foreach (MeasurementOverlay ov in this.overlayList)
			{
				if (ov.Name == id)
				{
					// A hidden overlay stays in the list and still counts toward the pane width.
					ov.Hidden=hide;
					RecalcLayout(true);
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Updates the text on the specified overlay without changing any other overlay properties.
		/// </summary>
		/// <param name="id">The unique ID for the overlay to be updated.</param>
		/// <param name="nLines">The number of lines of text in the overlay.</param>
		/// <param name="newText">An array of newly-updated text, one string per line starting with element [0].</param>
		/// <returns>True if the overlay was found and updated, otherwise false.</returns>
		public bool UpdateOverlay(string id,int nLines,string[] newText)
		{
			foreach (MeasurementOverlay ov in this.overlayList)
			{
				if (ov.Name == id)
				{
					ov.SetText(nLines,newText);
					if (ov.Lines!=nLines)
					{
						RecalcLayout(true);
					}
					else
					{
						Invalidate();
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Updates the text on the specified overlay without changing any other overlay properties.
		/// </summary>
		/// <param name="id">The unique ID for the overlay to be updated.</param>
		/// <param name="nLines">The number of lines of text in the overlay.</param>
		/// <param name="newText">An array of newly-updated text, one string per line starting with element [0].</param>
		/// <param name="colText">The color of the overlay text</param>
		/// <param name="showFrame">Condition: Set this false to suppress borders of this overlay box.</param>
		/// <param name="colFrame">The color of the overlay border.</param>
		/// <param name="showFill">Condition: Set this false to suppress filling of this overlay box.</param>
		/// <param name="colFill">The color to use when filling the overlay border, if any.</param>
		/// <returns>True if the overlay was found and updated, otherwise false.</returns>
		public bool UpdateOverlay(string id, int nLines, string[] newText, Color colText, bool showFrame, Color colFrame, bool showFill, Color colFill)
		{
			foreach (MeasurementOverlay ov in this.overlayList)
			{
				if (ov.Name == id)
				{
					ov.SetText(nLines,newText);
					ov.TextColor=colText;
					ov.ShowFrame=showFrame;
					ov.FrameColor=colFrame;
					ov.ShowFill=showFill;
					ov.FillColor=colFill;
					if (ov.Lines!=nLines)
					{
						RecalcLayout(true);
					}
					else
					{
						Invalidate();
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Updates coloring on the specified overlay, without changing any other properties.
		/// </summary>
		/// <param name="id">The unique ID of the overlay to be modified.</param>
		/// <param name="colText">The new color for rendering text in the overlay box.</param>
		/// <param name="colFrame">The new overlay border color.</param>
		/// <param name="colFill">The new overlay border fill color, if the fill property is turned on.</param>
		/// <returns>True if the overlay was found and updated, otherwise false.</returns>
		public bool UpdateOverlay(string id,Color colText,Color colFrame,Color colFill)
		{
			foreach (MeasurementOverlay ov in overlayList)
			{
				if (ov.Name == id)
				{
					ov.TextColor=colText;
					ov.FrameColor=colFrame;
					ov.FillColor=colFill;
					Invalidate();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Updates frame and fill on the specified overlay, without changing any other properties.
		/// </summary>
		/// <param name="id">The unique ID of the overlay to be modified.</param>
		/// <param name="showFrame">Condition: Set this false to suppress borders of this overlay box.</param>
		/// <param name="showFill">Condition: Set this false to suppress filling of this overlay box.</param>
		/// <returns>True if the overlay was found and updated, otherwise false.</returns>
		public bool UpdateOverlay(string id, bool showFrame, bool showFill)
		{
			foreach (MeasurementOverlay ov in overlayList)
			{
				if (ov.Name == id)
				{
					ov.ShowFrame = showFrame;
					ov.ShowFill = showFill;
					Invalidate();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Updates text font on the specified overlay, without changing any other properties.
		/// </summary>
		/// <param name="id">The unique ID of the overlay to be modified.</param>
		/// <param name="textFont">The font to be used for rendering text in this overlay box.</param>
		/// <returns>True if the overlay was found and updated, otherwise false.</returns>
		public bool UpdateOverlay(string id, Font textFont)
		{
			foreach (MeasurementOverlay ov in this.overlayList)
			{
				if (ov.Name == id)
				{
					ov.TextFont = textFont;
					this.RecalcLayout(true);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Updates text alignment on the specified overlay, without changing any other properties.
		/// </summary>
		/// <param name="id">The unique ID of the overlay to be modified.</param>
		/// <param name="textAlignment">How text within this overlay box will be aligned.</param>
		/// <returns>True if the overlay was found and updated, otherwise false.</returns>
		public bool UpdateOverlay(string id, StringAlignment textAlignment)
		{
			foreach (MeasurementOverlay ov in this.overlayList)
			{
				if (ov.Name == id)
				{
					ov.TextAlignment = textAlignment;
					this.Invalidate();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Removes all overlays, resetting the pane size.
		/// </summary>
		public void ClearOverlays()
		{
			this.overlayList.Clear();
			RecalcLayout(true);
		}

		/// <summary>
		/// Recalculates layout of this pane in response to a layout event.
		/// </summary>
		/// <param name="e">Layout event arguments.</param>
		protected override void OnLayout(LayoutEventArgs e)
		{
			// A layout event recomputes the width but does not force a repaint.
			RecalcLayout();
			base.OnLayout (e);
		}

		/// <summary>
		/// Forces the background color to keep the pane's opacity after the color has been changed.
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void OnBackColorChanged(EventArgs e)
		{
			// Any new colour gets the pane's alpha applied again. The reassignment re-enters this
			// handler once, finds the alpha matching, and stops.
			if (this.BackColor.A != this.alphaBkgnd)
			{
				Color colBkgnd = Color.FromArgb(this.alphaBkgnd, this.BackColor);
				this.BackColor = colBkgnd;
				Invalidate();
			}
			else
				base.OnBackColorChanged(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g=e.Graphics;
			g.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
			g.SmoothingMode = DrawingTools.GraphicsSmoothingMode;

			// Draws into an offscreen bitmap of the control's size, using g's resolution, then
			// copies it in one DrawImage.
			Bitmap bmpBuf=new Bitmap(Width,Height, g);
			Graphics grfx=Graphics.FromImage(bmpBuf);
			RenderPane(grfx, 0);
			grfx.Dispose();
			g.DrawImage(bmpBuf, new PointF(0, 0));
			bmpBuf.Dispose();
		}

		/// <summary>
		/// Draws this overlay pane, aligned to the left side of any panes already drawn, displaying all its overlays in order.
		/// </summary>
		/// <param name="grfB">The graphics object upon which to draw this pane.</param>
		/// <param name="iLeft">The left pixel location of this pane.</param>
		public virtual void RenderPane(Graphics grfB,int iLeft)
		{
			// Set again because RenderPane is public and may draw onto a caller's Graphics.
			grfB.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
			grfB.SmoothingMode = DrawingTools.GraphicsSmoothingMode;

			// A width-0 pen always draws one device pixel, whatever the transform.
			Pen p=new Pen(this.colorFrame,0);//must always be one pixel
			StringFormat sf=new StringFormat();
			sf.Alignment=StringAlignment.Center;
			sf.LineAlignment=StringAlignment.Near;

			// iLeft shifts the pane when it is drawn into a shared surface.
			Rectangle rc=new Rectangle(iLeft,0,Width,Height);
			// DrawRectangle draws the right and bottom edges at Right and Bottom. Shrinking by 1
			// keeps them inside: with Width 100, the right edge lands at x 99.
			rc.Inflate(-1,-1);

			//Starts with border
			if (this.showFrame)
			{
				grfB.DrawRectangle(p,rc);
			}
			//border plus top 1 pixel
			rc.Inflate(-1,-1);//border+vertical space
			// top limit
			int top=rc.Top;
			// bottom limit
			int bottom=rc.Bottom;
			
			// Top-anchored overlays stack downward and bottom-anchored ones stack upward, each
			// with its own cursor. List order sets the stacking order, and nothing stops the two
			// stacks overlapping.
			foreach (MeasurementOverlay overlay in this.overlayList)
			{
				// Hidden overlays keep VertPos at -1.
				overlay.VertPos=-1;

				if (!overlay.Hidden)
				{
					Font fnt=null;
					if (overlay.TextFont!=null)
					{
						// A scaled copy of the overlay font is made on each paint and disposed at
						// the end of this overlay.
						fnt=new Font(overlay.TextFont.FontFamily.Name, overlay.TextFont.Size*fScale,
							overlay.TextFont.Style,overlay.TextFont.Unit
							);
					}
					else
					{
						fnt=overlayFont;
					}
					sf.Alignment=overlay.TextAlignment;

					SolidBrush[] brushesText=null;
					if (overlay.LineColors!=null)
					{
						brushesText=new SolidBrush[overlay.LineColors.Length];
						for (int i=0;i<overlay.LineColors.Length;i++)
						{
							brushesText[i]=new SolidBrush(overlay.LineColors[i]);
						}
					}
					SolidBrush brushText=new SolidBrush(overlay.TextColor);
					SolidBrush brushFill=new SolidBrush(overlay.FillColor);
					Pen penFrame=new Pen(overlay.FrameColor,0);//must always be one pixel

					if (overlay.PaneBottom)
					{
						Rectangle rc1;
						// bottom still equal to rc.Bottom means this is the first box at the
						// bottom edge. In that case skip lines are dropped if the edge rule is on.
						if ( (bottom == rc.Bottom) && ignoreSkipAtEdge )
						{
							// The box is Lines*Height+2 tall. With 3 lines of 15 px, it is 47 px
							// tall and starts 45 px above the bottom.
							rc1=new Rectangle(rc.Left,bottom-fnt.Height*overlay.Lines,
								rc.Width,2+fnt.Height*overlay.Lines);
						}
						else
						{
							// Skip lines lift the box further. One skip line at 15 px raises it
							// another 15 px.
							rc1=new Rectangle(rc.Left,bottom-fnt.Height*overlay.Lines-fnt.Height*overlay.SkipLines,
								rc.Width,2+fnt.Height*overlay.Lines);
						}

						// Frame and fill sit 1 px inside the slot.
						rc1.Inflate(-1,-1);

						if (overlay.ShowFill)
						{
							grfB.FillRectangle(brushFill,rc1);
						}
						if (overlay.ShowFrame)
						{
							grfB.DrawRectangle(penFrame,rc1);
						}

						// Text sits one more pixel inside the frame.
						rc1.Inflate(-1,-1);
						int y=rc1.Top;
						overlay.VertPos=y;

						for (int i=0;i<overlay.Lines;i++)
						{
							Brush drawnTextBrush =brushText;
							if (brushesText!=null && brushesText.Length>i)
							{
								drawnTextBrush=brushesText[i];
							}
							
							Rectangle rc2 = new Rectangle(
							rc1.Left,y,rc1.Width,fnt.Height);
							grfB.DrawString(overlay.Text[i],fnt,drawnTextBrush,rc2,sf);
							
							y+=fnt.Height;
						}
						// The next bottom overlay stacks above this box's text top.
						bottom=rc1.Top;
					}
					else
					{
						Rectangle rc1=new Rectangle(rc.Left,top+((top>rc.Top || !ignoreSkipAtEdge) ? fnt.Height*overlay.SkipLines : 0),
							rc.Width,2+fnt.Height*overlay.Lines);
						rc1.Inflate(-1,-1);

						if (overlay.ShowFill)
						{
							grfB.FillRectangle(brushFill,rc1);
						}
						if (overlay.ShowFrame)
						{
							grfB.DrawRectangle(penFrame,rc1);
						}

						rc1.Inflate(-1,-1);

						// Skip lines move the text cursor unless this is the first box at the top
						// edge with the edge rule on.
						if (overlay.SkipLines>0 && (top>rc.Top || !ignoreSkipAtEdge) )
						{
							// Equivalent to top += Height*SkipLines.
							for (int i=0;i<overlay.SkipLines;i++)
							{
								top+=fnt.Height;
							}							
						}

						int y=top;
						overlay.VertPos=y;
						for (int i=0;i<overlay.Lines;i++)
						{
							Brush drawnTextBrush =brushText;
							if (brushesText!=null && brushesText.Length>i)
							{
								drawnTextBrush=brushesText[i];
							}

							Rectangle rc2 = new Rectangle(
							rc1.Left,y,rc1.Width,fnt.Height);
							grfB.DrawString(overlay.Text[i],fnt,drawnTextBrush,rc2,sf);
							y+=fnt.Height;
						}
						// The next top overlay starts right below this one's last line.
						top=y;
					}
					if (brushesText!=null)
					{
						for (int i=0;i<brushesText.Length;i++)
						{
							brushesText[i].Dispose();
						}
					}
					brushText.Dispose();
					brushFill.Dispose();
					penFrame.Dispose();

					// Only the per-overlay copy is disposed. The shared default font stays owned
					// by the pane.
					if (overlay.TextFont!=null)
					{
						fnt.Dispose();
					}
				}
			}//foreach overlay
			p.Dispose();
			sf.Dispose();
		}//RenderPane
		
		/// <summary>
		/// If true, skip lines at edge of overlay pane are ignored.  Defaults to true.
		/// </summary>
		public bool IgnoreSkipLinesAtEdge
		{
			get { return this.ignoreSkipAtEdge; }
			set
			{
				this.ignoreSkipAtEdge = value;
				Invalidate();
			}
		}
		#endregion

		/// <summary>
		/// In feedback system, 3 overlay panes must coordinated with others
		/// </summary>
		[Category("Behavior")]
		[Description("The plot containing this overlay pane.")]
		public IDrawable ParentPlotControl
		{
			get { return parent; }
			set
			{
				// A new parent changes where fonts are scaled from on the next AdjustFontSizes,
				// and where input is forwarded.
				this.parent = value;
				SynchronizeOverlayPane();
			}
		}

		/// <summary>
		/// Synchronize overlays in overlayPane with driver when panel 
		/// has different data source like pref frame
		/// </summary>
		private void SynchronizeOverlayPane()
		{
			if (this.parent == null)
			{
				return;
			}
			UpdateOverlays();
		}

		/// <summary>
		/// Redraws the contained overlays.
		/// </summary>
		private void UpdateOverlays()
		{
			Invalidate();
		}

		/// <summary>
		/// Notifies all attached overlays of certain types of updates they should pay attention to.
		/// </summary>
		/// <param name="updates">Specifies types of updates that have occurred.</param>
		/// <param name="oInfo">Detailed info about the update as per the previous parameter.</param>
		public void NotifyOverlays(MeasurementOverlay.OverlayUpdates updates, object oInfo)
		{
			// The filter is checked here and again in HandleUpdateNotification. The sender passed
			// on is the parent plot, not this pane, and it may be null.
			foreach (MeasurementOverlay overlay in this.overlayList)
			{
				if ( ((overlay.NotifyFilter & updates) != 0) && (overlay.NotifyCallback != null) )
				{
					overlay.HandleUpdateNotification(this.parent, updates, oInfo);
				}
			}
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Arrow keys, with or without modifiers, are treated as input so they reach OnKeyDown
			// instead of moving focus.
			if ((keyData & Keys.Left) == Keys.Left
				|| (keyData & Keys.Right) == Keys.Right
				|| (keyData & Keys.Up) == Keys.Up
				|| (keyData & Keys.Down) == Keys.Down)
			{
				return true;
			}
			return base.IsInputKey (keyData);
		}
		
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// With a parent, input goes only to the parent, and the base handler that raises this
			// control's own event is not called.
			if (this.parent!=null)
			{
				this.parent.DoKeyDown(this,e);
			}
			else
			{
				base.OnKeyDown (e);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (this.parent!=null)
			{
				this.parent.DoMouseDown(this,e);
			}
			else
			{
				base.OnMouseDown (e);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (this.parent!=null)
			{
				this.parent.DoMouseMove(this,e);
			}
			else
			{
				base.OnMouseMove (e);
			}
		}
		
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (this.parent!=null)
			{
				this.parent.DoMouseUp(this,e);
			}
			else
			{
				base.OnMouseUp (e);
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OverlayPane));
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackColor = System.Drawing.SystemColors.Control;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "OverlayPane";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
		}
		#endregion
	}
}
