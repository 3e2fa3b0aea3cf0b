namespace QUAVIREX.Shared.Controls
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Collections;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Windows.Forms;


	/// <summary>Custom client control that displays cascading 2D plots.</summary>
	/// <remarks>Client applications that wish to display 2D plots require an instance of this class to
	/// actually show the plots.</remarks>
	public class QuavirexPlotCascade : QuavirexPlotXY
	{
		#region Simple Private Members

		/// <summary>Internal maximum number of traces to display at once.</summary>
		protected int maxTraces;

		/// <summary>Internal width of cascade axis.</summary>
		protected float fCsAxisWd;

		/// <summary>Internal height portion of plot which may be used to render data.</summary>
		protected float fCsYRange;

		/// <summary>Internal width portion of plot which may be used to render data.</summary>
		protected float fCsXRange;

		/// <summary>Internal useful distance of cascade plot traces.</summary>
		protected float fTraceLabelWd;

		/// <summary>Internal height of ROI flag.</summary>
		protected float fRoiFlagSpan;

		/// <summary>Internal flag indicating whether internal origin list is valid.</summary>
		protected bool originListValid;

		/// <summary>Internal flag for floor cursor use.</summary>
		protected bool floorCursor;
		/// <summary>Internal flag for plane cursor use.</summary>
		protected bool planeCursor;

		/// <summary>Internal storage for primary cursor.</summary>
		protected Cursor priCur;

		/// <summary>Internal storage for secondary cursor.</summary>
		protected Cursor secCur;

		/// <summary>Internal storage for dynamic cursors.</summary>
		protected ArrayList dynCursors;

		#endregion

		#region Private Members

		/// <summary>Internal vertical overlap percentage.</summary>
		protected double dCascadeOverlap = 50;

		/// <summary>Internal angle of cascade plot.</summary>
		protected double dCascadeAngle = DrawingMath.DegToRad(20);

		/// <summary>Internal flag denoting whether to show walls for cascade plot.</summary>
		protected bool bShowWalls = true;

		/// <summary>Internal flag denoting whether to label cascade plot traces.</summary>
		protected bool labelTraces = true;
		/// <summary>Internal flag denoting whether to label cascade plot trace with secondary label.</summary>
		protected bool labelTraces2ndLine = true;

		/// <summary>Internal origin list of screen positions.</summary>
		protected ArrayList originList = new ArrayList();

		/// <summary>The color to draw a tracking cursor w.r.t. the trace floor.</summary>
		protected Color floorCursorColor = Color.Black;
		/// <summary>Flag to indicate whether to draw the plane cursor base line.</summary>
		protected bool planeCursorBaseline = true;
		/// <summary>The color to draw a tracking cursor w.r.t. the trace floor.</summary>
		protected Color planeCursorColor = Color.Gray;
		/// <summary>Value indicating the range 0..255 of opaqueness to apply to the plane cursor.</summary>
		protected int planeCursorAlpha = (128);
		/// <summary>Float value in the range 0.0 to 1.0 indicating what fraction of 
		/// opaqueness to apply to plane cursors as they progress away from the trace.</summary>
		protected float planeCursorFade = 1.0f;
		/// <summary>Boolean value indicating whether to draw the planes with a fixed height 
		/// or a reducing height as they move away from their parent trace in the sideband
		/// and harmonic cursor modes.</summary>
		protected bool planeCursorFixedHeight = true;

		/// <summary>The label for the z axis.</summary>
		protected string sZAxisLabel = string.Empty;

		/// <summary>Minimum position of plot origin.</summary>
		protected PointF minOrigin = PointF.Empty;

		/// <summary>Maximum position of plot origin.</summary>
		protected PointF maxOrigin = PointF.Empty;

		#endregion

		#region Construction

		/// <summary>String Windows Form constructor.</summary>	
		public QuavirexPlotCascade()
		{
			// The axes must be typed and parented before RecalcLayout runs at the end of the
			// constructor, because the layout measures axis[1] ticks.
			this.Log("Constructor - QuavirexPlotCascade");
			this.InitializeComponent();

			// Assign parent reference/type to axis if available.
			if (this.axis[0] != null)
			{
				this.axis[0].Parent	= this;
				this.axis[0].Type	= PlotAxis.X;
			}
			if (this.axis[1] != null)
			{
				this.axis[1].Parent	= this;
				this.axis[1].Type	= PlotAxis.Y;
			}

			// Set all to their default values.
			this.sZAxisLabel = QUAVIREX.Shared.Controls.Properties.Resources.PlotControlXYZ_DefZAxisLabel;

			// Modify base class functionality.
			this.allowedAreaZoom = (QuavirexPlot.AreaZoomMode.Off | QuavirexPlot.AreaZoomMode.HorzOnly);
			// Y panning is switched off and area zoom is limited to Off or HorzOnly, since each
			// trace sits in its own shifted frame.
			this.bCanPanYAxis = false;
			this.bClipToDS = true;

			// Lay the plot out.
			this.RecalcLayout();
		}

		#endregion

		#region Public Properties

		/// <summary>Cascade vertical overlap percentage.</summary>
		/// <remarks>Values for the CascadeOverlap property indicate by what percentage successive
		/// plots overlay each other.</remarks>
		[Description("Cascade vertical overlap percentage")]
		[Category("Appearance")]
		[DefaultValue(50)]
		public int CascadeOverlap
		{
			get
			{
				return (int) this.dCascadeOverlap;
			}

			set
			{
				// Clamped to 0..100, so a 100% overlap stacks every trace on the same baseline and
				// 0% stacks them with no overlap at all.
				double nv = value;
				if (nv > 100)
				{
					nv = 100;
				} 
				else if (nv < 0)
				{
					nv = 0;
				}

				this.dCascadeOverlap = nv;
				// A Layout refresh is needed because the overlap changes the per-trace height and
				// the horizontal shift computed in RecalcLayout.
				this.RefreshDisplay(LayoutChange.Layout);
			}
		}

		/// <summary>Cascade angle for plots.</summary>
		[Description("Cascade angle for plots")]
		[Category("Appearance")]
		[DefaultValue(20)]
		public int CascadeAngle
		{
			get
			{
				// The stored value is in radians. Ceiling and the clamp bring it back to a whole
				// degree in -45..45, matching the range the setter allows.
				double dAngle = Math.Ceiling(DrawingMath.RadToDeg(this.dCascadeAngle));

				if (dAngle < (-45))
				{
					dAngle = (-45);
				}
				else if (dAngle > 45)
				{
					dAngle = 45;
				}

				return (int) dAngle;
			}

			set
			{
				// Clamped to -45..45 degrees. The sign picks which way successive traces are
				// shifted, and the magnitude sets the shift through sin(angle).
				double nv = value;

				if (nv > 45)
				{
					nv = 45;
				}
				else if (nv < (-45))
				{
					nv = -45;
				}

				this.dCascadeAngle = DrawingMath.DegToRad(nv);
				this.RefreshDisplay(LayoutChange.Layout);
			}
		}

		/// <summary>Display 'walls' of cascade plot.</summary>
		/// <remarks>Enabling walls causes the plot area to appear to be facing towards you instead
		/// of away from you.</remarks>
		[Description("Display 'walls' of cascade plot")]
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool ShowWalls
		{
			get
			{
				return this.bShowWalls;
			}

			set
			{
				this.bShowWalls = value;
				this.RefreshDisplay(LayoutChange.Layout);
			}
		}

		/// <summary>Maximum traces count.</summary>
		public int MaxTraces
		{
			get
			{
				return this.maxTraces;
			}

			set
			{
				// A non-positive value means no limit. When the value drops below the current
				// count, the oldest data sets (index 0) are removed until the count fits.
				this.maxTraces = value;

				if ((this.maxTraces > 0 ) && (this.dataSetList.Count > this.maxTraces))
				{
					while(this.dataSetList.Count > this.maxTraces)
					{
						this.dataSetList.RemoveAt(0);
					}
				}
			}
		}

		/// <summary>Label cascade plot traces.</summary>
		[Description("Label cascade plot traces")]
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool LabelTraces
		{
			get
			{
				return this.labelTraces;
			}

			set
			{
				this.labelTraces = value;
				this.RefreshDisplay(LayoutChange.Layout);
			}
		}

		/// <summary>Display two line cascade plot trace labelss.</summary>
		[Description("Display two line cascade plot trace labelss")]
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool LabelTraces2ndLine
		{
			get
			{
				return this.labelTraces2ndLine;
			}

			set
			{
				this.labelTraces2ndLine = value;
				this.RefreshDisplay(LayoutChange.Layout);
			}
		}


		/// <summary>Gets the internal trace number of the internal cursor active trace.  Overriden from base class.</summary>
		/// <remarks>This property exists to allow other portions of the base class to find the highlighted trace without
		/// directly accessing the cursor / cursorSet members.</remarks>
		protected override int HighlightedTrace
		{
			get
			{
				// Returns -1 until DrawPoints has built the dynamic cursor list, and also when no
				// cursor qualifies.
				if (this.dynCursors == null) { return -1; }

				for(int i = 0; i < this.dynCursors.Count; i++)
				{
					DynamicCursor cur = (DynamicCursor) this.dynCursors[i];

					// In Sideband mode the reference cursor counts as highlighted, because the
					// sidebands are built around it.
					if ((cur.type == DynamicCursorType.Active) ||
						(this.CursorMode == PlotCursorMode.Sideband && cur.type == DynamicCursorType.Reference))
					{
						if (this.traceOrder != null)
						{
							// cur.iSet is mapped through traceOrder so that callers receive the
							// trace position rather than the raw data set index.
							return traceOrder[cur.iSet];
						}
						else
						{
							return cur.iSet;
						}
					}
				}
				
				return -1;
			}
		}


		/// <summary>Whether to changes the color of the highlighted trace.</summary>
		/// <remarks>The color and width for changing the highlighted trace are set via the <see cref="HighlightTraceColor"/>
		/// and <see cref="HighlightTraceWidth"/> properties.</remarks>
		public bool HighlightTraceOverrideColor
		{
			get
			{
				return this.highlightTraceOverrideColor;
			}
			set
			{
				this.highlightTraceOverrideColor = value;
				this.RefreshDisplay(LayoutChange.None);
			}
		}

		/// <summary>Color to use changing the highlighted trace.</summary>
		/// <remarks>This property will only take effect if the <see cref="HighlightTraceOverrideColor"/> property is true.</remarks>
		public Color HighlightTraceColor
		{
			get
			{
				return this.highlightTraceColor;
			}
			set
			{
				this.highlightTraceColor = value;
				this.RefreshDisplay(LayoutChange.None);
			}
		}

		/// <summary>Width of the line used for changing the highlighted trace.</summary>
		/// <remarks>This property will only take effect if the <see cref="HighlightTraceOverrideColor"/> property is true.</remarks>
		public float HighlightTraceWidth
		{
			get
			{
				return this.highlightTraceWidth;
			}
			set
			{
				this.highlightTraceWidth = value;
				this.RefreshDisplay(LayoutChange.None);
			}
		}

		/// <summary>Whether to clip data to the common data frame.</summary>
		public bool ClipToDataSetFrame
		{
			get
			{
				return this.bClipToDS;
			}
			set
			{
				this.bClipToDS = value;
				this.RefreshDisplay(LayoutChange.None);
			}
		}

		#endregion

		#region Overridden Functions

		/// <summary>Updates the size and position of plot elements.</summary>
		/// <param name="bNotify">Whether to notify subscribers of changes made.</param>
		protected override void RecalcLayout(bool bNotify)
		{
			// Font sizes and the cursor info and overlay panes are laid out first, because the
			// widths and heights below are taken from them.
			this.AdjustFontSizes();

			this.CursInfoLayout();
			this.OverlayPaneLayout();

			// Compute the x axis label area and check for plot width conflict.
			if (bShowXAxis)
			{
				fXAxisHt = fAxisTickSize + fntAxisTick.Height;
				if ((sXAxisLabel.Length > 0) || (XAxis.EnableTickBase))
				{
					fXAxisHt += fAxisLabelGap + fntAxisLabel.Height;
				}
			}
			else
			{
				fXAxisHt = 0;
			}

			// Compute the y axis label area and check for plot width conflict.
			if (bShowYAxis)
			{
				if (bYTickLabelVert)
				{
					fYAxisWd = fAxisTickSize + fntAxisTick.Height;
					fYAxisTickWd = fntAxisTick.Height;
				}
				else
				{
					// Horizontal tick labels need their widest text measured. This uses a
					// temporary Graphics that is disposed once the width is known.
					Graphics tmpGfx = this.CreateGraphics();
					fYAxisTickWd = 0;
					for(int i = 0; i < axis[1].Ticks; i++)
					{
						Axis.TickMark tick = axis[1].GetTick(i);
						SizeF fontSize = tmpGfx.MeasureString(axis[1].GetUnLogValueString(tick.scaledValue, this.sAxisTickFormat[1]), fntAxisTick);
						if (fontSize.Width > this.fYAxisTickWd) fYAxisTickWd = fontSize.Width;
					}
					fYAxisWd = fAxisTickSize + fYAxisTickWd;
					tmpGfx.Dispose();
				}
				if (sYAxisLabel.Length > 0)
				{
					fYAxisWd += fAxisLabelGap + fntAxisLabel.Height;
				}
			}
			else
			{
				fYAxisWd = 0;
			}

			// Compute the total length of all the cascade plot trace labels.
			this.fTraceLabelWd = 0;
			if (this.labelTraces)
			{
				Graphics tmpGfx = this.CreateGraphics();

				// Compute the flag size if it hasn't yet been done.
				if (this.fRoiFlagSpan <= 0)
				{
					SizeF fontSize = tmpGfx.MeasureString("X", fntAxisTick);
					this.fRoiFlagSpan = fontSize.Height;
				}

				for(int i = 0; i < this.dataSetList.Count; i++)
				{
					DataSet setData = (DataSet) this.dataSetList[i];
					SizeF fontSize = tmpGfx.MeasureString(setData.name, fntAxisTick);
					float fWd = fontSize.Width;
					if (setData.data.FlagRoi)
					{
						// A label with an ROI flag is widened by 1.25 flag widths, which is the
						// same advance RenderBackground uses when it draws the flag in front of
						// the name.
						fWd += 1.25f * this.fRoiFlagSpan;
					}
					if (fWd > this.fTraceLabelWd) fTraceLabelWd = fWd;
					if (this.labelTraces2ndLine)
					{
						fontSize = tmpGfx.MeasureString(setData.name2, fntAxisTick);
						if (fontSize.Width > this.fTraceLabelWd) fTraceLabelWd = fontSize.Width;
					}
				}
				tmpGfx.Dispose();
				// separatorGap is added on both sides so labels clear the frame edge.
				// RenderBackground offsets the labels by the same 2 * separatorGap.
				this.fTraceLabelWd += 2 * this.separatorGap;
			}

			// Compute the plot height and width available and check for a conflict
			// with our previous width estimate.
			double fPlotWidth = this.Size.Width - (2.0 * borderGap) - (2.0 * fYAxisWd) - this.leftOverlayWidth - this.rightOverlayWidth - fCursInfoWd - extraLeftBorder - extraRightBorder;
			// The label column takes the place of the right-hand y axis width. Only the part wider
			// than fYAxisWd is removed from the plot width.
			if ((this.labelTraces) && (this.fTraceLabelWd > fYAxisWd))
			{
				fPlotWidth -= this.fTraceLabelWd - fYAxisWd;
			}

			double fPlotHeight = this.Size.Height - (2.0 * borderGap) - fCursInfoHt - fHeadRoomHt - extraTopBorder - extraBottomBorder - fXAxisHt;

			// Compute the possible cascade plot traces areas.
			double fWhole	= 1;
			this.fCsAxisWd	= 0;
			if (dataSetList.Count > 1)
			{
				double setPc	=	dataSetList.Count - 1.0;
				fWhole			+=	setPc * (100.0 - dCascadeOverlap) / 100.0;

				fPlotHeight		/=	fWhole;
				double csOvr	=	fPlotHeight * (100.0 - dCascadeOverlap) / 100.0;
				// The sideways shift of the whole stack is sin(angle) * (n-1) * step. With the
				// example above, a 50 px step and 20 degrees give about 0.342 * 4 * 50 = 68 px.
				fCsAxisWd		=	(float) Math.Abs(Math.Sin(dCascadeAngle) * setPc * csOvr);
			}

			// Adjust our estimate of the plot width for the horizontal shift we'll apply when plotting our
			// resultant cascade traces.
			fPlotWidth -= fCsAxisWd;

			// Make sure both axes are scaling the same if axesScaleTogether is true.
			if (bAxesScaleTogether)
			{
				// With axes scaled together, both dimensions shrink to the smaller one.
				if (fPlotHeight < fPlotWidth)
				{
					fPlotWidth = fPlotHeight;
				}
				if (fPlotWidth < fPlotHeight)
				{
					fPlotHeight = fPlotWidth;
				}
			}

			// Handle anomalous conditions.
			if (fPlotWidth < 1) {fPlotWidth = 1;}
			if (fPlotHeight < 1) {fPlotHeight = 1;}

			// Assign the current area estimation values to internal variables.
			this.fCsYRange = (float) fPlotHeight;
			this.fCsXRange = (float) fPlotWidth;

			// Compute & assign values to the axis.
			axis[0].SetMap(fPlotWidth);
			axis[1].SetMap(fPlotHeight);

			if (bNotify) NotifyLayoutChanges();
		}

		/// <summary>Notifies plot of a data change.  Invalidates the cached origin list.</summary>
		protected override void DataChanged(QuavirexPlot.DataChangeType type)
		{
			// Any data change can alter the set count or order, so all origin-based mapping must
			// rebuild the list before it is used again.
			this.originListValid = false;
			base.DataChanged(type);
		}

		/// <summary>Draw the plot using the specified graphics context.</summary>
		/// <param name="grfS">Graphics context to use.</param>
		/// <remarks>This is the place where all plot rendering must take place.</remarks>
		public override void DoPaint(Graphics grfS)
		{
			try
			{
				// Ensure that the specified graphics context is the current context.
				grfS.TextRenderingHint	= DrawingTools.GraphicsTextRenderingHint;
				grfS.SmoothingMode		= DrawingTools.GraphicsSmoothingMode;

				// The background bitmap is rendered only while it is null. Clearing it elsewhere
				// is what forces axes, walls and labels to be redrawn.
				lock (this.bmpBackground)
				{
					// Check to see if we have a previously rendered background image.
					if (this.bmpBackground.image == null)
					{
						// Create a background image.
						this.bmpBackground.image = new Bitmap(this.Width, this.Height, grfS);

						// Draw into our new background image.
						Graphics tmpBkg = Graphics.FromImage(this.bmpBackground.image);

						// Render our background into the next image.
						this.RenderBackground(tmpBkg);
						tmpBkg.Dispose();
					}

					// The off-screen image is the background with the foreground traces composited
					// on top. It is reused as-is until it is cleared.
					lock (this.bmpOffScreen)
					{
						// Check to see if we have a previously rendered offscreen image.
						Graphics tmpOff = null;
						if (this.bmpOffScreen.image != null)
						{
							// Draw into our offscreen image.
							tmpOff = Graphics.FromImage(this.bmpOffScreen.image);
						}
						else
						{
							// Create a foreground image.
							this.bmpOffScreen.image = new Bitmap(this.Width, this.Height, grfS);

							// Draw into our new offscreen image.
							tmpOff = Graphics.FromImage(this.bmpOffScreen.image);

							// Composite it onto the base image.
							grfS.TextRenderingHint	= DrawingTools.GraphicsTextRenderingHint;
							grfS.SmoothingMode		= DrawingTools.GraphicsSmoothingMode;

							// The background must be copied in before RenderForeground draws,
							// otherwise the traces would land on an empty bitmap.
							tmpOff.DrawImage(this.bmpBackground.image, 0, 0);

							// Render our foreground into the next image.
							this.RenderForeground(tmpOff);
						}

						// Release any in-use graphics object.
						if (tmpOff != null) tmpOff.Dispose();

						// Display pre-rendered image.
						grfS.DrawImage(this.bmpOffScreen.image, new PointF(0, 0));
					}
				}

				// Tell drawing object which part of the plot it may use.
				grfS.SetClip(this.dataArea, CombineMode.Intersect);

				// Render graphics objects which are unique to this display mode.
				this.DrawActiveOverlays(grfS);
				
				// Limit the area for drawing cursors.
				grfS.SetClip(cursorArea, CombineMode.Replace);

				// Draw Cursors (if necessary).
				if (this.modeCursors != PlotCursorMode.Off) this.DrawCursors(grfS);

				// Draw color filled rectangle to represent selected zoom area.
				if (mouseZoomDrag && (ptMouseZoomLast.X != -1))
				{
					this.lastAreaZoomRect = DrawingMath.NormalizeRectangle(this.ptMouseZoomStart, this.ptMouseZoomLast);
					// In HorzOnly zoom the selection is stretched down to the bottom of the mouse
					// data area, so only its horizontal extent matters.
					if (areaZoom == AreaZoomMode.HorzOnly)
					{
						lastAreaZoomRect.Height += rMouseDataArea.Bottom -lastAreaZoomRect.Bottom;
					}

					SolidBrush sb = new SolidBrush(Color.FromArgb(63, Color.Gray));
					grfS.FillRectangle(sb, lastAreaZoomRect);
					sb.Dispose();
				}
			}
			catch(Exception exp)
			{
				// Paint errors are logged and swallowed, so a failed frame leaves the previous
				// image on screen instead of throwing from the paint path.
				this.Log("- - - - - - - - - -");
				this.Log("Exception caught during OnPaint");
				this.Log(exp.ToString());
			}
		}

		/// <summary>Whether to allow the floor cursor functionality.</summary>
		/// <remarks>This floor cursor is enabled/disabled via the [cursor mode selector | cursor 
		/// mode selector] and by property access.</remarks>
		[Description("Enable display of the floor cursor")]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool FloorCursor
		{
			get
			{
				return this.floorCursor;
			}
			set
			{
				// Save the selection.
				this.floorCursor = value;
				this.RefreshDisplay(LayoutChange.None);
			}
		}

		/// <summary>The color to draw a tracking cursor w.r.t. the trace floor.</summary>
		/// <remarks>Tracing cursor's have a semi-transparent plane drawn between the trace and the 
		/// floor which makes it easier to trace a point back to its underlying trace.</remarks>
		[Description("The color of the floor cursor")]
		[Category("Appearance")]
		public Color FloorCursorColor
		{
			get
			{
				return this.floorCursorColor;
			}
			set
			{
				this.floorCursorColor = value;
				// Only refreshed when the floor cursor is on, because the colour has no visible
				// effect otherwise. The same applies to the plane cursor setters below.
				if (this.floorCursor)
				{
					this.RefreshDisplay(LayoutChange.None);
				}
			}
		}

		/// <summary>Whether to allow the plane cursor functionality.</summary>
		/// <remarks>This plane cursor is enabled/disabled via the [cursor mode selector | cursor 
		/// mode selector] and by property access.</remarks>
		[Description("Enable display of a plane cursor")]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool PlaneCursor
		{
			get
			{
				return this.planeCursor;
			}
			set
			{
				// Save the selection.
				this.planeCursor = value;
				this.RefreshDisplay(LayoutChange.None);
			}
		}

		/// <summary>Whether to highlight the trace which is holding the active cursor.</summary>
		/// <remarks>This highlighting nicely compliments the tracing cursors by
		/// visually confirming the trace being observed.</remarks>
		[Description("Enable highlighting of the trace holding the active cursor")]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool HighlightCursorTrace
		{
			get
			{
				return this.highlightCursorTrace;
			}
			set
			{
				this.highlightCursorTrace = value;
				this.RefreshDisplay(LayoutChange.None);
			}
		}

		/// <summary>Flag to indicate whether to draw the plane cursor base line.</summary>
		/// <remarks>Displaying a base-line under the plane cursor w.r.t. the trace is useful for viewing
		/// the colors of the underlying trace.</remarks>
		public bool PlaneCursorBaseline
		{
			get
			{
				return this.planeCursorBaseline;
			}
			set
			{
				this.planeCursorBaseline = value;
				if (this.planeCursor)
				{
					this.RefreshDisplay(LayoutChange.None);
				}
			}
		}

		/// <summary>The color to draw a plane cursor.</summary>
		/// <remarks>Tracing cursor's have a semi-transparent plane drawn between the trace and the 
		/// floor which makes it easier to trace a point back to its underlying trace.  This 
		/// PlaneCursorColor property selects the color of the plane.</remarks>
		[Description("The color of the plane cursor")]
		[Category("Appearance")]
		public Color PlaneCursorColor
		{
			get
			{
				return this.planeCursorColor;
			}
			set
			{
				this.planeCursorColor = value;
				if (this.planeCursor)
				{
					this.RefreshDisplay(LayoutChange.None);
				}
			}
		}

		/// <summary>How opaque or transparent the plane cursor is.  0 is transparent, 100 is opaque.</summary>
		[Description("How opaque or transparent the plane cursor is. 0 is transparent, 100 is opaque")]
		[Category("Appearance")]
		[DefaultValue(50)]
		public int PlaneCursorOpacity
		{
			get
			{
				// Converts the 0..255 alpha to a rounded percentage. Example: 50 stores (int)(50 *
				// 255 / 100) = 127, and reading it back gives 127 * 100 / 255 + 0.5 = 50.3, which
				// returns 50.
				float tmp = ((((float) this.planeCursorAlpha) * 100.0f) / 255.0f) + 0.5f;

				if (tmp > 100) { tmp = 100; }
				if (tmp < 0) { tmp = 0; }

				return (int) tmp;
			}
			set
			{
				// The percentage is truncated to an alpha value and clamped to 0..255, so
				// out-of-range percentages saturate.
				int tmp = (int) ((value * 255f) / 100f);
				
				if (tmp > 255) { tmp = 255; }
				if (tmp < 0) { tmp = 0; }

				this.planeCursorAlpha = tmp;

				if (this.planeCursor)
				{
					this.RefreshDisplay(LayoutChange.None);
				}
			}
		}

		/// <summary>Float value in the range 0.0 to 1.0 indicating what fraction of opaqueness to apply to plane cursors as they progress away from the trace.</summary>
		/// <remarks>Values for the PlaneCursorFadeFraction control how quickly the transparency fades away from the 
		/// tracing plane cursor planes.  A value of 1.0 (the default value) will apply the cursor plane alpha-channel
		/// at a 100% opaque state.  As the value is lowered and approaches zero, more and more of the cursor plane
		/// is faded away as it progresses away from the trace.</remarks>
		public float PlaneCursorFadeFraction
		{
			get
			{
				return this.planeCursorFade;
			}
			set
			{
				// Clamped to 0..1. Each successive harmonic or sideband multiplies its fade by
				// this value, so 1 keeps full opacity and 0.5 halves it at each step.
				this.planeCursorFade = value;
				if (this.planeCursorFade < 0) { planeCursorFade = 0f; }
				if (this.planeCursorFade > 1) { planeCursorFade = 1.0f; }
				if (this.planeCursor)
				{
					this.RefreshDisplay(LayoutChange.None);
				}
			}
		}

		/// <summary>Boolean value indicating whether to draw the planes with a fixed height or a reducing height as they move away from their parent trace in the sideband and harmonic cursor modes.</summary>
		/// <remarks>When moving traces in the sideband and harmonics cursor modes, the planes between traces can be dynamically changed as they move
		/// away from the parent trace.  Setting this property to true will cause the planes to stay the same height as the positions of the cursors are changed.
		/// Setting this value to false will cause the planes to reduce in height as they position themselves further and further away from the
		/// parent trace.</remarks>
		public bool PlaneCursorFixedHeight
		{
			get
			{
				return this.planeCursorFixedHeight;
			}
			set
			{
				this.planeCursorFixedHeight = value;
				if (this.planeCursor)
				{
					this.RefreshDisplay(LayoutChange.None);
				}
			}
		}

		/// <summary>Handle a cursor move for a single cursor.</summary>
		/// <param name="iSet">internal indexer of data set.</param>
		/// <param name="iPt1">point one index.</param>
		/// <param name="iPt2">point two index.</param>
		/// <param name="fract">interform fraction between point one and two.</param>
		/// <param name="oX">X coordinate.</param>
		/// <param name="oY">Y coordinate.</param>
		/// <param name="oZ">Z coordinate.</param>
		/// <param name="isBump">passed on to the base class.</param>
		protected override void NotifyCursorMove(int iSet, int iPt1, int iPt2, float fract, object oX, object oY, object oZ, bool isBump)
		{			
			// Let base class do it's thing.
			base.NotifyCursorMove(iSet, iPt1, iPt2, fract, oX, oY, oZ, isBump);

			// Update the cascade plot.
			this.RefreshDisplay(LayoutChange.None);
		}

		/// <summary>Handle a cursor move for a pair of cursors.</summary>
		/// <remarks>A cursor pair occurs in differential mode.</remarks>
		/// <param name="iSet">internal indexer of data set.</param>
		/// <param name="iPt1">point one index.</param>
		/// <param name="iPt2">point two index.</param>
		/// <param name="fract">interform fraction between point one and two.</param>
		/// <param name="oX">X coordinate.</param>
		/// <param name="oY">Y coordinate.</param>
		/// <param name="oZ">Z coordinate.</param>
		/// <param name="isBump">passed on to the base class.</param>
		protected override void NotifyReferenceCursorMove(int iSet, int iPt1, int iPt2, float fract, object oX, object oY, object oZ, bool isBump)
		{			
			// Let base class do it's thing.
			base.NotifyReferenceCursorMove(iSet, iPt1, iPt2, fract, oX, oY, oZ, isBump);

			// Update the cascade plot.
			this.RefreshDisplay(LayoutChange.None);
		}

		/// <summary>Request that a specific portion of the display be updated.</summary>
		/// <remarks>This method is overriden to force the recomputation of otherwise
		/// cached display information.</remarks>
		/// <param name="reason">Why a refresh is needed.</param>
		/// <param name="hint">Additional context specific information.</param>
		public override void RefreshDisplay(LayoutChange reason, object hint)
		{
			// Clear our tick mark cache if we need to.
			if (reason == LayoutChange.Range)
			{
				// A range change makes the cached band rectangles and brushes stale for every set.
				// The list is walked through traceOrder.
				for(int i = 0; i < dataSetList.Count; i++)
				{
					DataSet ds = (DataSet) dataSetList[this.traceOrder[i]];
					ds.trace.bandRects.Clear();
					ds.trace.ClearBandBrushes();
				}
			}

			base.RefreshDisplay (reason, hint);
		}

		/// <summary>Draws data point cursors.</summary>
		/// <param name="grf">graphics context to draw in.</param>
		protected override void DrawPoints(Graphics grf)
		{
			// This is the starting cursor height. Harmonic and sideband cursors shrink from it by
			// their step factors.
			float cursorHeight = 2 * cursorLineLength * dataArea.Height;
			
			PointF myPt = new PointF();
			int 	setPri=0,	setRef=0;
			object[] valsNew = new object[3];
			object[] valsRef = new object[3];

			this.priCur = null;
			this.secCur = null;

			DataSet dataPri = null;
			DataSet dataRef = null;

			// Get cursor data ready.
			for(int i = 0; i < cursorsList.Count; i++)
			{
				Cursor cNew = (Cursor) cursorsList[i];
				if (cNew.Reference == null)
				{
					this.priCur = cNew;
					cNew.GetValues(out setPri, out valsNew[0], out valsNew[1], out valsNew[2]);
					// Bounds are cleared here so that they are filled in again when this frame
					// draws the cursors.
					cNew.Bounds = null;
					dataPri = ((DataSet) this.dataSetList[setPri]);
				}
				else
				{
					this.secCur = cNew;
					cNew.GetValues(out setRef, out valsRef[0], out valsRef[1], out valsRef[2]);
					cNew.Bounds = null;
					dataRef = ((DataSet) this.dataSetList[setRef]);
				}
			}

			// Order the cursor coordinates by axis.
			object coordNewX = valsNew[axisDataIndex[0]];
			object coordNewY = valsNew[axisDataIndex[1]];
			object coordNewZ = valsNew[axisDataIndex[2]];
			object coordRefX = valsRef[axisDataIndex[0]];
			object coordRefY = valsRef[axisDataIndex[1]];
			object coordRefZ = valsRef[axisDataIndex[2]];

			// Report cursors on mismatched traces.
			if ((modeCursors == PlotCursorMode.Sideband) || (modeCursors == PlotCursorMode.Harmonic))
			{
				if (this.priCur != null && this.secCur != null)
				{
					if (setPri != setRef)
					{
						this.Log("QuavirexPlotCascade.DrawPoints:  Sidband (or harmonic useRef) cursor mode with mismatched traces");
					}
				}
			}

			// Initialize the list of dynamic cursors.
			dynCursors = new ArrayList();

			// Prepare cursor data for specific cursor mode.
			if (modeCursors == PlotCursorMode.Single || modeCursors == PlotCursorMode.Differential)
			{
				if (this.priCur != null)
				{
					DynamicCursor the = new DynamicCursor();
					the.type	= DynamicCursorType.Active;
					the.iSet	= setPri;
					the.xCoord	= coordNewX;
					the.ht		= cursorHeight;
					the.fade	= 1.0f;
					the.cur		= priCur;
					dynCursors.Add(the);
				}

				if (this.secCur != null)
				{
					DynamicCursor the	= new DynamicCursor();
					the.iSet	= setRef;
					the.type	= DynamicCursorType.Reference;
					the.xCoord	= coordRefX;
					the.ht		= cursorHeight;
					the.fade	= 1.0f;
					the.cur		= secCur;
					dynCursors.Add(the);
				}
			}

			if (modeCursors == PlotCursorMode.Harmonic)
			{
				if (this.priCur != null)
				{
					DynamicCursor the = null;

					// When the reference cursor is not being used as the harmonic spacing, it is
					// still shown as an ordinary reference cursor.
					if (this.secCur != null && this.harmUseRefCursor == false)
					{
						the			= new DynamicCursor();
						the.iSet	= setPri;
						the.type	= DynamicCursorType.Reference;
						the.xCoord	= coordRefX;
						the.ht		= cursorHeight;
						the.fade	= 1.0f;
						the.cur		= secCur;
						this.dynCursors.Add(the);
					}

					// Primary cursor.
					the = new DynamicCursor();
					the.iSet	= setPri;
					the.type	= DynamicCursorType.Active;
					the.xCoord	= coordNewX;
					the.ht		= cursorHeight;
					the.fade	= 1.0f;
					the.cur		= priCur;
					this.dynCursors.Add(the);

					// Harmonic cursors.
					float ht	= cursorHeight;
					float fade	= 1.0f;
					int numHarms = 0;

					// Generate harmonics forward until we get off the end of the graph.
					if (this.axis[0].GetType().FullName == typeof(FrequencyAxis).FullName)
					{
						object coord		= this.axis[this.axisDataIndex[0]].GetDifference(coordNewX, null);
						object lastTraceX	= coordNewX;
						object iCoord		= dataPri.data.UntransformValue(axisDataIndex[0], coord);
						object curI			= dataPri.data.UntransformValue(axisDataIndex[0], lastTraceX);
						while(myPt.X <= this.dataArea.Right)
						{
							// Save the previous point's X coordinate so we can tell if
							// we've advanced since the last point.
							float fPrevX = myPt.X;

							curI				= this.axis[0].AdjustValue(curI, iCoord, true);								
							lastTraceX			= dataPri.data.TransformValue(axisDataIndex[0], curI);
							myPt.X				= this.AxisScaleWorldToScreen(PlotAxis.X, setPri, curI);

							// Terminate the loop if we're not progressing (we're as far right as we can get)
							// or if we've been given a maximum count of values to break out on.
							if ((fPrevX == myPt.X) || ((harmCurCount > 0) && (numHarms >= harmCurCount)))
							{
								break;
							}

							ht		= harmCurStepHt * ht;
							fade	= this.planeCursorFade * fade;

							the			= new DynamicCursor();
							the.type	= DynamicCursorType.Harmonic;
							the.iSet	= setPri;
							the.xCoord	= lastTraceX;
							the.ht		= ht;
							the.fade	= fade;
							this.dynCursors.Add(the);

							numHarms++;
						}
					}
					else 
					{
						// Calculate harmonic period.
						if (harmUseRefCursor && this.secCur != null || harmCurPeriod != null)
						{
							object coord;
							// The default reference point lies just outside the data area, so no
							// harmonic can be mistaken for the reference cursor.
							PointF refPt = new PointF(this.dataArea.Left - 10, this.dataArea.Bottom - 10);
							if (harmUseRefCursor && secCur != null)
							{
								refPt		= this.WorldToScreen(setPri, coordRefX, coordRefY, coordRefZ);
								coord		= this.axis[this.axisDataIndex[0]].GetDifference(coordNewX, coordRefX);
								coord		= dataPri.data.UntransformValue(axisDataIndex[0], coord);
							}
							else
							{
								coord		= this.harmCurPeriod;
							}

							// Generate lower harmonics.
							myPt			= this.WorldToScreen(setPri, coordNewX, coordNewY, coordNewZ);
							PointF pMin		= myPt;
							float ht2		= ht;
							float fade2		= fade;
							object lastTraceX2	= coordNewX;
							object iCoord2	= dataPri.data.UntransformValue(axisDataIndex[0], lastTraceX2);

							while(myPt.X >= this.dataArea.Left)
							{
								// Save the previous point's X coordinate so we can tell if
								// we've advanced since the last point.
								float fPrevX = myPt.X;

								iCoord2			= this.axis[0].AdjustValue(iCoord2, coord, false);
								lastTraceX2		= dataPri.data.TransformValue(axisDataIndex[0], iCoord2);
								myPt.X			= this.AxisScaleWorldToScreen(PlotAxis.X, setPri, iCoord2);

								// Stop this loop once the X coordinate leaves the data area.
								if (myPt.X < this.dataArea.Left)
								{
									break;
								}
									
								// Off the end of the number of steps.  Exit the loop.
								if ((this.harmCurCount > 0) && (numHarms >= this.harmCurCount))
								{
									break;
								}

								ht2				= this.harmCurStepHt * ht2;
								fade2			= this.planeCursorFade * fade2;

								// Break if the cursor height falls below the minimum.
								if ((int) this.harmCursorFlag == 0)
								{
									if (ht2 < this.harmCurMinHt)
									{
										break;
									}
								}

								the			= new DynamicCursor();

								// A harmonic within one pixel of the reference cursor is drawn as
								// that reference cursor instead of as a duplicate harmonic.
								if (Math.Abs(refPt.X - myPt.X) <= 1.0f)
								{
									the.type = DynamicCursorType.Reference;
									the.cur = secCur;
								}
								else
								{
									the.type = DynamicCursorType.Harmonic;
								}
								the.iSet	= setPri;
								the.xCoord	= lastTraceX2;
								the.ht		= ht2;
								the.fade	= fade2;
								this.dynCursors.Add(the);

								numHarms++;

								// Break if our last two screen positions are the same.  This means that
								// we're getting clobbered when computing the location of the next cursor.
								if (fPrevX == myPt.X)
								{
									break;
								}
							}

							// Generate upper harmonics.
							myPt			= pMin;
							ht2				= ht;
							fade2			= fade;
							// The harmonic count restarts, so harmCurCount limits each side
							// separately.
							numHarms		= 0;
							lastTraceX2		= coordNewX;
							iCoord2			= dataPri.data.UntransformValue(axisDataIndex[0], lastTraceX2);

							while(myPt.X <= this.dataArea.Right)
							{
								// Save the previous point's X coordinate so we can tell if
								// we've advanced since the last point.
								float fPrevX = myPt.X;

								iCoord2			= this.axis[0].AdjustValue(iCoord2, coord, true);
								lastTraceX2		= dataPri.data.TransformValue(axisDataIndex[0], iCoord2);
								myPt.X			= this.AxisScaleWorldToScreen(PlotAxis.X, setPri, iCoord2);

								if (myPt.X > this.dataArea.Right)
								{
									break;
								}

								// Off the end of the number of steps.  Exit the loop.
								if ((this.harmCurCount > 0) && (numHarms >= this.harmCurCount))
								{
									break;
								}

								ht2				= this.harmCurStepHt * ht2;
								fade2			= this.planeCursorFade * fade2;

								// Break if the cursor height falls below the minimum.
								if ((int) this.harmCursorFlag == 0)
								{
									if (ht2 < this.harmCurMinHt)
									{
										break;
									}
								}

								the			= new DynamicCursor();
								
								if (Math.Abs(refPt.X - myPt.X) <= 1.0f)
								{
									the.type = DynamicCursorType.Reference;
									the.cur = secCur;
								}
								else
								{
									the.type = DynamicCursorType.Harmonic;
								}
								the.iSet	= setPri;
								the.xCoord	= lastTraceX2;
								the.ht		= ht2;
								the.fade	= fade2;
								this.dynCursors.Add(the);

								numHarms++;

								// Break if our last two screen positions are the same.  This means that
								// we're getting clobbered when computing the location of the next cursor.
								if (fPrevX == myPt.X)
								{
									break;
								}

							}
						}
					}
				}
			}

			// Sidebands
			if (modeCursors == PlotCursorMode.Sideband)
			{
				if (this.priCur != null)
				{
					int numHarms = 0;

					// Generate sidebands forward and backward until we get off each end of the graph.
					if (this.axis[0].GetType().FullName == typeof(FrequencyAxis).FullName)
					{
						// Sidebands need both cursors. The reference is the centre, and the
						// distance to the primary cursor is the sideband spacing.
						if (this.secCur != null)
						{
							float ht		= cursorHeight;
							float fade		= 1.0f;

							DynamicCursor the = new DynamicCursor();
							the.type	= DynamicCursorType.Reference;
							the.iSet	= setPri;
							the.xCoord	= coordRefX;
							the.ht		= ht;
							the.fade	= fade;
							the.cur		= secCur;
							this.dynCursors.Add(the);

							// Calculate sideband distance.
							myPt				= this.WorldToScreen(setPri, coordRefX, coordRefY, coordRefZ);
							object coord1		= dataPri.data.UntransformValue(axisDataIndex[0], coordNewX);
							object coord2		= dataRef.data.UntransformValue(axisDataIndex[0], coordRefX);
							// The spacing is an absolute difference, so it does not matter which
							// side of the centre the primary cursor is on.
							object coord		= Math.Abs(DrawingMath.ToDouble(coord1) - DrawingMath.ToDouble(coord2));

							// Generate lower sideband.
							PointF myPt1		= myPt;
							PointF myPt2		= myPt;

							// Generate upper sideband.
							myPt				= this.WorldToScreen(setPri, coordNewX, coordNewY, coordNewZ);
							object ptNewX1		= coordRefX;
							object ptNewX2		= ptNewX1;

							object iI1			= dataPri.data.UntransformValue(axisDataIndex[0], ptNewX1);
							object iI2			= dataPri.data.UntransformValue(axisDataIndex[0], ptNewX2);
							
							// The loop keeps going while either side is still on screen. A side
							// that has left the data area is simply not added.
							while((myPt1.X >= this.dataArea.Left) || (myPt2.X <= this.dataArea.Right))
							{
								// Reduce the height and opacity of successive sidebands.
								ht				= this.sideCurStepHt * ht;
								fade			= this.planeCursorFade * fade;

								// Break if the cursor height falls below the minimum.
								if ((int) this.sideCursorFlag == 0)
								{
									if (ht < this.sideCurMinHt)
									{
										break;
									}
								}

								if ((this.sideCurCount > 0) && (numHarms >= this.sideCurCount))
								{
									break;
								}

								// Save the previous point's X coordinate so we can tell if
								// we've advanced since the last point.
								float fPrevX = myPt1.X;

								// Finish calculating new values for both cursors.
								iI1				= this.axis[0].AdjustValue(iI1, coord, false);
								ptNewX1			= dataPri.data.TransformValue(axisDataIndex[0], iI1);
								myPt1.X			= this.AxisWorldToScreen(PlotAxis.X, setPri, ptNewX1);

								// Terminate the loop if we're not progressing (we're as far left as we can get).
								if (fPrevX == myPt1.X)
								{
									break;
								}

								// Save the previous point's X coordinate so we can tell if
								// we've advanced since the last point.
								float fPrevX2 = myPt2.X;

								// Finish calculating new values for both cursors.
								iI2				= this.axis[0].AdjustValue(iI2, coord, true);
								ptNewX2			= dataPri.data.TransformValue(axisDataIndex[0], iI2);
								myPt2.X			= this.AxisWorldToScreen(PlotAxis.X, setPri, ptNewX2);

								// Terminate the loop if we're not progressing (we're as far right as we can get).
								if (fPrevX2 == myPt2.X)
								{
									break;
								}

								if (myPt1.X >= this.dataArea.Left)
								{
									the = new DynamicCursor();
									// A sideband within one pixel of the primary cursor is drawn
									// as the active cursor, so the primary is not drawn twice.
									if (Math.Abs(myPt1.X - myPt.X) <= 1.0f)
									{
										the.type = DynamicCursorType.Active;
										the.cur = priCur;
									}
									else
									{
										the.type	= DynamicCursorType.Sideband;
									}
									the.iSet	= setPri;
									the.xCoord	= ptNewX1;
									the.ht		= ht;
									the.fade	= fade;
									this.dynCursors.Add(the);
								}							

								if (myPt2.X <= this.dataArea.Right)
								{
									the = new DynamicCursor();
									if (Math.Abs(myPt2.X - myPt.X) <= 1.0f)
									{
										the.type = DynamicCursorType.Active;
										the.cur = priCur;
									}
									else
									{
										the.type	= DynamicCursorType.Sideband;
									}
									the.iSet	= setPri;
									the.xCoord	= ptNewX2;
									the.ht		= ht;
									the.fade	= fade;
									this.dynCursors.Add(the);
								}

								numHarms++;
							}
						}
						else
						{
							// Without a reference cursor, sideband mode falls back to showing only
							// the primary cursor.
							if (this.priCur != null)
							{
								DynamicCursor the = new DynamicCursor();
								the.type	= DynamicCursorType.Active;
								the.iSet	= setPri;
								the.xCoord	= coordNewX;
								the.ht		= cursorHeight;
								the.fade	= 1.0f;
								the.cur		= priCur;
								dynCursors.Add(the);
							}
						}

					}
				}
			}

			// The base class draws the traces, and the BeforeDraw and AfterDraw hooks below draw
			// the cursors using dynCursors.
			base.DrawPoints(grf);
		}

		/// <summary>Overridden to support custom highlighting of trace under a blade cursor.</summary>
		/// <param name="grf">Graphics context to use.</param>
		/// <param name="iS">Internal data-set index.</param>
		/// <param name="iT">Trace index of draw operation.</param>
		protected override void BeforeDrawDataSetPoints(Graphics grf, int iS, int iT)
		{
			// Make sure there is a cursor in the list.
			if (this.modeCursors == PlotCursorMode.Off || cursorsList.Count <= 0) return;

			// Only draw once...
			if (iT > 0) return;

			// Assure that floor / plane backing should be drawn.
			if (this.floorCursor || this.planeCursor)
			{
				// Initialize drawing tools.
				Pen penFloor = new Pen(this.floorCursorColor, 0);
				Pen penPlane = new Pen(this.planeCursorColor, 0);

				for(int i = 0; i < this.dynCursors.Count; i++)
				{
					DynamicCursor theCur = (DynamicCursor) this.dynCursors[i];
					// Cursors whose X lies outside the current axis window are skipped, so no
					// plane is drawn outside the frame.
					if (DrawingMath.ToDouble(theCur.xCoord) < DrawingMath.ToDouble(this.axis[0].Offset)) continue;
					if (DrawingMath.ToDouble(theCur.xCoord) > (DrawingMath.ToDouble(this.axis[0].Offset) + DrawingMath.ToDouble(this.axis[0].Range))) continue;

					// The plane alpha is scaled by the cursor's fade, so successive harmonics or
					// sidebands get lighter.
					Brush brPlane = new SolidBrush(Color.FromArgb((int) (this.planeCursorAlpha * theCur.fade), this.planeCursorColor));

					// Calculate point positions.
					PointF[] alpha = new PointF[5];
					if (this.traceOrder == null)
					{
						alpha[0] = this.WorldToScreen(iS, theCur.xCoord, this.axis[1].Offset, null);
					} else {
						alpha[0] = this.WorldToScreen(this.traceOrder[iT], theCur.xCoord, this.axis[1].Offset, null);
					}

					alpha[1] = this.minOrigin;
					alpha[1].X += this.axis[0].MapValue(theCur.xCoord);
					
					DataSet ds = null;
					if (this.traceOrder == null)
					{
						ds = (DataSet) dataSetList[iS];
					} else {
						ds = (DataSet) dataSetList[this.traceOrder[iT]];
					}

					float theHt = ds.frame.Height;
					// When the height is not fixed, the plane uses the cursor's shrinking height
					// instead of the full frame height.
					if (!this.planeCursorFixedHeight) theHt = theCur.ht;

					alpha[2] = alpha[1];
					alpha[2].Y -= theHt;

					alpha[3] = alpha[0];
					alpha[3].Y -= theHt;

					alpha[4] = alpha[0];

					// Draw floor and plane cursors.
					if (this.floorCursor)
					{
						grf.DrawLine(penFloor, alpha[0], alpha[1]);
					}
					if (this.planeCursor)
					{
						grf.FillPolygon(brPlane, alpha);
						if (this.planeCursorBaseline)
						{
							grf.DrawLine(penPlane, alpha[0], alpha[1]);
						}
					}
					brPlane.Dispose();
					
				}
				penPlane.Dispose();
				penFloor.Dispose();
			}
		}

		/// <summary>Overridden to support custom highlighting of trace under a blade cursor.</summary>
		/// <param name="grf">Graphics context to use.</param>
		/// <param name="iS">Internal data-set index.</param>
		/// <param name="iT">Trace index of draw operation.</param>
		protected override void AfterDrawDataSetPoints(Graphics grf, int iS, int iT)
		{
			// Make sure there is a cursor in the list.
			if (this.modeCursors == PlotCursorMode.Off || cursorsList.Count <= 0) return;

			RectangleF flagRect = RectangleF.Empty;
			Pen cursorPen = new Pen(this.colCursor, DrawingTools.BaseCursorPenWidth);
			Pen harmCursorPen = new Pen(this.colHarmCursor, DrawingTools.BaseCursorPenWidth);
			Pen sideCursorPen = new Pen(this.colSideCursor, DrawingTools.BaseCursorPenWidth);
			Pen floorPen = new Pen(this.floorCursorColor, DrawingTools.BaseFloorPenWidth);
			Pen planePen = new Pen(this.planeCursorColor, DrawingTools.BasePlanePenWidth);

			DynamicCursor cur;

			// Prepare data for drawing routine.
			object[] oVals = new object[3];

			for(int i = 0; i < this.dynCursors.Count; i++)
			{
				cur = (DynamicCursor) dynCursors[i];
				if (DrawingMath.ToDouble(cur.xCoord) < DrawingMath.ToDouble(this.axis[0].Offset)) continue;
				if (DrawingMath.ToDouble(cur.xCoord) > (DrawingMath.ToDouble(this.axis[0].Offset) + DrawingMath.ToDouble(this.axis[0].Range))) continue;

				if (floorCursor || planeCursor)
				{
					Brush planeBrush = new SolidBrush(Color.FromArgb((int) (this.planeCursorAlpha * cur.fade), this.planeCursorColor));

					// Calculate point positions.
					PointF[] alpha = new PointF[5];
					DataSet ds = null;
					if (this.traceOrder == null)
					{
						alpha[0] = this.WorldToScreen(iS, cur.xCoord, this.axis[1].Offset, null);
						// The last trace has no next trace, so its plane reaches to maxOrigin at
						// the same X.
						if ((iS + 1) < this.dataSetList.Count)
						{
							alpha[1] = this.WorldToScreen(iS + 1, cur.xCoord, this.axis[1].Offset, null);
						}
						else
						{
							alpha[1] = this.maxOrigin;
							alpha[1].X += this.axis[0].MapValue(cur.xCoord);
						}
						ds = (DataSet) this.dataSetList[iS];
					}
					else
					{
						alpha[0] = this.WorldToScreen(this.traceOrder[iT], cur.xCoord, this.axis[1].Offset, null);
						if ((iT + 1) < this.traceOrder.Length)
						{
							alpha[1] = this.WorldToScreen(this.traceOrder[iT + 1], cur.xCoord, this.axis[1].Offset, null);
						}
						else
						{
							alpha[1] = this.maxOrigin;
							alpha[1].X += this.axis[0].MapValue(cur.xCoord);
						}
						ds = (DataSet) this.dataSetList[this.traceOrder[iT]];
					}

					float theHt = ds.frame.Height;
					if (!this.planeCursorFixedHeight) theHt = cur.ht;

					alpha[2] = alpha[1];
					alpha[2].Y -= theHt;

					alpha[3] = alpha[0];
					alpha[3].Y -= theHt;

					alpha[4] = alpha[0];

					// Draw floor and plane cursors.
					if (this.floorCursor)
					{
						grf.DrawLine(floorPen, alpha[0], alpha[1]);
					}
					if (this.planeCursor)
					{
						grf.FillPolygon(planeBrush, alpha);
						if (this.planeCursorBaseline)
						{
							grf.DrawLine(planePen, alpha[0], alpha[1]);

							// This code draws the bottom part of the plane cursor.
							PointF pt5 = alpha[0];
							if (this.traceOrder == null)
							{
								pt5 = this.WorldToScreen(iS, cur.xCoord, this.GetAmplitudeAtScaled(iS, cur.xCoord), null);
							} else {
								pt5 = this.WorldToScreen(this.traceOrder[iT], cur.xCoord, this.GetAmplitudeAtScaled(this.traceOrder[iT], cur.xCoord), null);
							}
							if (pt5 != alpha[0])
							{
								grf.DrawLine(planePen, pt5, alpha[0]);
							}
						}
					}
					planeBrush.Dispose();
				}

				// Only cursors that belong to the trace being drawn are drawn here, so each cursor
				// is drawn once, in trace order.
				if ((this.traceOrder == null && cur.iSet == iS) || ((cur.iSet == this.traceOrder[iT])))
				{
					// Decide whether to keep data in our calculations or not.
					bool keepData = true;
					if (this.modeCursors == PlotCursorMode.Harmonic)
					{
						// In harmonic and sideband modes the TrackData settings decide whether
						// cursors follow the trace amplitude or sit on the axis offset.
						keepData = this.harmCurTrackData;
					}
					if (this.modeCursors == PlotCursorMode.Sideband)
					{
						keepData = this.sideCurTrackData;
					}

					PlotCursorFlagType flagType;
					Pen penUsed;

					if (cur.type == DynamicCursorType.Active)
					{
						flagType = this.actCursorFlag;
						if (this.modeCursors == PlotCursorMode.Harmonic) penUsed = harmCursorPen;
						else if (this.modeCursors == PlotCursorMode.Sideband) penUsed = sideCursorPen;
						else penUsed = cursorPen;

					} 
					else if (cur.type == DynamicCursorType.Reference)
					{
						flagType = this.refCursorFlag;
						if (this.modeCursors == PlotCursorMode.Harmonic) penUsed = harmCursorPen;
						else if (this.modeCursors == PlotCursorMode.Sideband) penUsed = sideCursorPen;
						else penUsed = cursorPen;
					} 
					else if (cur.type == DynamicCursorType.Harmonic)
					{
						flagType = this.harmCursorFlag;
                        penUsed = harmCursorPen;
                    }
					else if (cur.type == DynamicCursorType.Sideband)
					{
						flagType = this.sideCursorFlag;
						penUsed = sideCursorPen;
					}
					else
					{
						// Cursor types not handled above are not drawn.
						continue;
					}

					flagRect = GetDataArea(cur.iSet);
					// The clip is widened by the flag size around the set's data area so that
					// flags at the edge still show. The previous clip is put back afterwards.
					flagRect.Inflate(this._curFlagSize, _curFlagSize);

					Region saveClip = grf.Clip;
					grf.SetClip(flagRect, CombineMode.Replace);

					oVals[0] = cur.xCoord;
					// An off-data cursor keeps the raw Y it was placed with instead of snapping to
					// the trace.
					if (cur.cur.IsOffData)
					{
						object ox, oy, oz;
						cur.cur.GetRawValues(out ox, out oy, out oz);
						oVals[1] = oy;
					} else if (keepData) {
						oVals[1] = this.GetAmplitudeAtScaled(cur.iSet, cur.xCoord);
					} else {
						oVals[1] = this.axis[1].Offset;
					}
					
					this.DrawCursor(grf, penUsed, oVals, cur.iSet, flagType, flagLocation, cur.ht, ref cur.cur);
					grf.SetClip(saveClip, CombineMode.Replace);
				}
			}

			planePen.Dispose();
			floorPen.Dispose();
			sideCursorPen.Dispose();
			harmCursorPen.Dispose();
			cursorPen.Dispose();
		}


		/// <summary>Forces refresh of cursors.  Overriden from base class to refresh the whole display.</summary>
		protected override void RefreshCursors()
		{
			// Cursors are drawn into the cached foreground image, so any cursor change needs a
			// full refresh.
			this.RefreshDisplay(LayoutChange.None);
		}

		/// <summary>Renders foreground data into an off-screen bitmap.</summary>
		/// <param name="grf">Output graphics context to display into.</param>
		/// <remarks>You can use this method in derived classes to display a target
		/// independent representations of derived class specific foreground elements.</remarks>
		protected override void RenderForeground(Graphics grf)
		{
			// Ensure that the specified graphics context is the current context.
			grf.TextRenderingHint	= DrawingTools.GraphicsTextRenderingHint;
			grf.SmoothingMode		= DrawingTools.GraphicsSmoothingMode;

			// Prepare the foreground rendering graphics context.
			if (dataSetList.Count > 0)
			{
				// Traces are clipped to frameData, the cascade outline built in RenderBackground.
				// RenderBackground must therefore have run first.
				grf.SetClip(frameData, CombineMode.Intersect);

				// Calculate plate points.
				this.BuildPointsList();

				// Render test optics.
				this.DrawPoints(grf);
			}
		}

		/// <summary>Internal calculation routine for cascade plot origin coordinates.</summary>
		/// <remarks>Do not call this method from client code.</remarks>
		protected virtual void BuildOriginList()
		{
			// cT is the left edge of the first frame. With a positive angle, traces shift left as
			// they go up, so the first frame starts fCsAxisWd to the right. With a negative angle,
			// the label column is on the left instead.
			float cT = this.borderGap + this.fYAxisWd + this.leftOverlayWidth;
			if (this.dCascadeAngle >= 0)
			{
				cT += this.fCsAxisWd;
			}
			else
			{
				cT += this.fTraceLabelWd;

				if (this.fTraceLabelWd > 0.0f)
				{
					cT -= this.fYAxisWd;
				}
			}
			// cL is the bottom of the first frame. Each later frame moves down by csOdY, so
			// traceOrder[0] is at the top and the last trace is at the bottom front.
			float cL = this.fCursInfoHt + this.fHeadRoomHt + this.borderGap + this.fCsYRange;

			// Example: 100 px frames at 50% overlap give csOdY = 50 px, and at 20 degrees csOdX is
			// about 17 px per trace.
			float csOdY = this.fCsYRange * (float) (100.0 - this.dCascadeOverlap) / 100.0f;
			float csOdX = csOdY * (float) Math.Abs(Math.Sin(this.dCascadeAngle));

			for(int i = 0; i < this.dataSetList.Count; i++)
			{
				RectangleF newFrame = new RectangleF(cT, cL - this.fCsYRange, (float) this.fCsXRange, this.fCsYRange);
				DataSet dsRef = (DataSet) dataSetList[traceOrder[i]];

				// Band caches are cleared only when a frame actually moves, so an unchanged layout
				// keeps its cached bands.
				if (dsRef.frame != newFrame)
				{
					dsRef.frame = newFrame;
					dsRef.trace.bandRects.Clear();
					dsRef.trace.ClearBandBrushes();
				}

				cL += (float) csOdY;
				cT -= (float) (Math.Sign(this.dCascadeAngle) * csOdX);
			}

			lock (this.originList)
			{
				this.originList.Clear();

				// Fill the list with data.
				for(int i = 0; i < this.dataSetList.Count; i++)
				{
					DataSet ds = (DataSet) this.dataSetList[i];
					this.originList.Add(new PointF(ds.frame.Left, ds.frame.Bottom));
				}

				// Did not draw any data sets?
				if (this.originList.Count <= 0)
				{
					// Add the last position.
					this.originList.Add(new PointF(cT, cL));
				}
			}

			// Mark our list as current... 
			this.originListValid = true;
		}

		/// <summary>Internal routine to shift a world coordinate from one origin to another.</summary>
		/// <param name="pIn">World point to shift.</param>
		/// <param name="is1">Source data set index.</param>
		/// <param name="is2">Target data set index.</param>
		/// <returns>Shifted point.</returns>
		protected override PointF ShiftPoint(PointF pIn, int is1, int is2)
		{

			// Until the origins are built, points are returned unshifted.
			if (!this.originListValid) return pIn;

			lock (this.originList)
			{
				if (is1 < 0 || is1 >= this.originList.Count || is2 < 0 || is2 >= this.originList.Count)
				{
					throw new ArgumentException("Invalid data set index specified");
				}
				PointF p1 = (PointF) originList[is1];
				PointF p2 = (PointF) originList[is2];

				// Moves the point by the difference between the two origins. Example: origins
				// (100,300) and (83,350) move (150,200) to (133,250).
				return new PointF(pIn.X + (p2.X - p1.X), pIn.Y + (p2.Y - p1.Y));
			}
		}



		#endregion

		#region Private Members

		/// <summary>The label for the z axis.</summary>
		/// <remarks>This string holds the description of the z (trace) axis.
		/// Changing this may cause the plot to recompute its overall
		/// layout.</remarks>
		[Description("The label for the z axis")]
		[Category("Plot")]
		[DefaultValue("Z axis")]
		public string ZAxisLabel
		{
			get
			{
				return this.sZAxisLabel;
			}
			set
			{
				if (value != null)
				{
					this.sZAxisLabel = value.Trim();
				}
				else
				{
					this.sZAxisLabel = string.Empty;
				}

				this.RefreshDisplay(LayoutChange.Layout);
			}
		}

		/// <summary>Render plot's background.</summary>
		/// <param name="grfB">Graphics context used for drawing.</param>
		protected override void RenderBackground(System.Drawing.Graphics grfB)
		{
			// Set the rendering characteristics of the graphics object
			grfB.TextRenderingHint	= DrawingTools.GraphicsTextRenderingHint;
			grfB.SmoothingMode		= DrawingTools.GraphicsSmoothingMode;

			// Clear the click areas in the axis.
			this.axis[0].ClearClickMarkAreas();
			this.axis[1].ClearClickMarkAreas();

			// Calculate origins for plot areas.
			BuildOriginList();

			// Get the extremes in the origin list.
			lock (this.originList)
			{
				// minOrigin is the first trace in order (top), and maxOrigin is the last (bottom
				// front). The grid, walls and frame are all drawn between these two.
				if (this.traceOrder == null)
				{
					this.minOrigin = (PointF) originList[0];
					this.maxOrigin = (PointF) originList[0];
				}
				else
				{
					this.minOrigin = (PointF) originList[this.traceOrder[0]];
					this.maxOrigin = (PointF) originList[this.traceOrder[this.dataSetList.Count - 1]];
				}
			}

			// Initialize our drawing tools.
			Pen penDraw		= new Pen(this.colAxes, 0);
			Pen penGrid		= new Pen(Color.FromArgb(this.alphaGrid, this.colGrid), 0);
			Brush brAxes	= new SolidBrush(this.colAxes);

			// Cache our cascade angle since we need it often.
			double cALocal	= Math.Abs(dCascadeAngle);
			// Below 5 degrees the cascade is almost vertical. The side walls and slanted labels
			// would collapse onto each other, so several parts are left out under this angle.
			double cAMin	= DrawingMath.DegToRad(5);

			// Data points for drawing.
			if (this.bShowGrid)
			{
				lock (this.originList)
				{
					// Draw plot 'shooting' lines.
					for(int i = 0; i < originList.Count; i++)
					{
						PointF myCsPt, myPt, myPtY;

						myCsPt = myPt = myPtY = (PointF) originList[this.traceOrder[i]];

						// Calculate the Y end point position.
						if (this.dCascadeAngle >= 0)
						{
							myPt.X += this.fCsXRange;
							myPtY.Y -= this.fCsYRange;
						}
						else
						{
							myCsPt.X += this.fCsXRange;
							myPtY.X += this.fCsXRange;
							myPtY.Y -= this.fCsYRange;
						}
						
						grfB.DrawLine(penGrid, myCsPt, myPt);
						if (bShowWalls && (cALocal >= cAMin)) grfB.DrawLine(penGrid, myCsPt, myPtY);
					}
				}

				// Draw "plane" lines corresponding to Y axis ticks.
				for(int i = 0; i < this.axis[0].Ticks; i++)
				{
					PointF myCsPt	= this.minOrigin;
					PointF myPt		= this.maxOrigin;
					PointF myPtV	= myCsPt;

					myPtV.Y -= this.fCsYRange;

					// Since the axis will render ticks that do not fit in the defined
					// space, don't bother drawing lines that don't intersect the plane.
					Axis.TickMark atm = this.axis[0].GetTick(i);
					float cp = this.axis[0].MapValue(atm.scaledValue);
					// Ticks are mapped in order, so the first one past the frame width ends the
					// loop.
					if (cp > fCsXRange) break;

					// Advance to the location of the tick mark.
					myCsPt.X	+= cp;
					myPt.X		+= cp;
					myPtV.X		+= cp;

					// Draw the grid lines.
					grfB.DrawLine(penGrid, myCsPt, myPt);
					if (this.bShowWalls)
					{
						grfB.DrawLine(penGrid, myCsPt, myPtV);
					}
				}

				// Draw plane lines corresponding to Z axis ticks.
				if (this.bShowWalls)
				{
					for(int i = 0; i < this.axis[1].Ticks; i++)
					{
						PointF myCsPt, myPt, myPtW;

						if (this.dCascadeAngle >= 0)
						{
							myCsPt = minOrigin;
							myPt = maxOrigin;
							myPtW = myCsPt;
							myPtW.X += this.fCsXRange;
						}
						else
						{
							myCsPt = minOrigin;
							myPt = myCsPt;
							myCsPt.X += this.fCsXRange;
							myPtW = maxOrigin;
							myPtW.X += this.fCsXRange;
						}

						// Since the axis may render ticks that do not fit in the defined
						// space, don't bother drawing lines that don't intersect the plane.
						Axis.TickMark atm = this.axis[1].GetTick(i);
						float cp = this.axis[1].MapValue(atm.scaledValue);
						if (cp > fCsYRange) break;

						// Draw the grid lines.
						myCsPt.Y	-= cp;
						myPt.Y		-= cp;
						myPtW.Y		-= cp;
						
						if ((this.dCascadeAngle < 0) || (cALocal >= cAMin))
						{
							grfB.DrawLine(penGrid, myCsPt, myPt);
						}
						if ((this.dCascadeAngle >= 0) || (cALocal >= cAMin))
						{
							grfB.DrawLine(penGrid, myCsPt, myPtW);
						}
					}
				}
			}

			// Data axes.
			PointF myPtA	= minOrigin;
			PointF myPtB	= maxOrigin;
			grfB.DrawLine(penDraw, myPtA, myPtB);
			myPtA.X += this.fCsXRange;
			myPtB.X += this.fCsXRange;
			grfB.DrawLine(penDraw, myPtA, myPtB);

			if (bShowWalls)
			{
				if (cALocal >= cAMin)
				{
					if (this.dCascadeAngle >= 0)
					{
						myPtA.X -= this.fCsXRange;
						myPtB.X -= this.fCsXRange;
					}

					myPtA.Y -= this.fCsYRange;
					myPtB.Y -= this.fCsYRange;
					grfB.DrawLine(penDraw, myPtA, myPtB);
				}
			}

			if (bShowWalls)
			{
				myPtA = minOrigin;
				myPtA.Y -= this.fCsYRange;

				myPtB = myPtA;
				myPtB.X += this.fCsXRange;
				grfB.DrawLine(penDraw, myPtA, myPtB);
			}

			// Two calls to the same routine...
			PointF myPtC = maxOrigin;
			DrawHorizontalAxis(grfB, this.axis[0], myPtC, true, true, this.sAxisTickFormat[0], true, 0);

			// Vertical rendering is more complicated...
			myPtA = this.minOrigin;
			DrawHorizontalAxis(grfB, this.axis[0], myPtA, true, false, this.sAxisTickFormat[0], false, 0);

			// Do we show plot walls...
			if (bShowWalls)
			{
				// The axis positions swap with the sign of the angle. When the angle is too small,
				// both vertical axes attach to the same origin.
				if (this.dCascadeAngle >= 0 || (cALocal < cAMin))
				{
					myPtA = this.minOrigin;
					myPtA.X += this.fCsXRange;
					if (cALocal < cAMin)
					{
						myPtC = this.minOrigin;
					}
					else
					{
						myPtC = this.maxOrigin;
					}
				}
				else
				{
					myPtA = this.maxOrigin;
					myPtA.X += this.fCsXRange;
					if (cALocal < cAMin)
					{
						myPtC = maxOrigin;
					}
					else
					{
						myPtC = this.minOrigin;
					}
				}

				// Draw Z axis.
				DrawVerticalAxis(grfB,
					this.axis[1],
					myPtA,
					true,
					(((cALocal >= cAMin) || (this.dCascadeAngle < 0))),
					this.bYTickLabelVert,
					this.sAxisTickFormat[0],
					((cALocal < cAMin) && (this.dCascadeAngle < 0)),
					true,
					(this.labelTraces && (this.dCascadeAngle >= 0)),
					0);

				// Draw Y axis.
				DrawVerticalAxis(grfB,
					this.axis[1],
					myPtC,
					true,
					((cALocal >= cAMin) || (this.dCascadeAngle >= 0)),
					this.bYTickLabelVert,
					this.sAxisTickFormat[0],
					((cALocal < cAMin) && (this.dCascadeAngle >= 0)),
					false,
					(this.labelTraces && (this.dCascadeAngle < 0)),
					1);

				// Cascade plot origin.
				myPtA = this.minOrigin;
				if (this.dCascadeAngle < 0) myPtA.X += this.fCsXRange;
				DrawVerticalAxis(grfB, this.axis[1], myPtA, true, false, false, this.sAxisTickFormat[0], false, false, false, 0);
			}
			else
			{
				// Without walls, one vertical axis is drawn halfway between the front and back
				// origins.
				myPtA = this.maxOrigin;
				if (this.dCascadeAngle < 0) myPtA.X += this.fCsXRange;

				PointF pAvg = new PointF((this.minOrigin.X + this.maxOrigin.X) / 2, (this.minOrigin.Y + this.maxOrigin.Y) / 2);

				myPtA.Y = pAvg.Y;

				DrawVerticalAxis(grfB, 
					this.axis[1], 
					myPtA, 
					true, 
					true, 
					this.bYTickLabelVert, 
					this.sAxisTickFormat[0], 
					false, 
					(this.dCascadeAngle < 0),
					false,
					0);
			}

			// Draw the lower left plot label and the tick base.
			string sCat = string.Empty;

			if (cALocal >= cAMin)
			{
				myPtC = new PointF(0,0);

				SizeF myLetterSz = grfB.MeasureString("X", this.fntAxisTick);

				float inset		= 4 * myLetterSz.Width;
				float fArrowSz	= 2 * myLetterSz.Height;

				float x1Min, y1Min, y2Min;
					
				if (this.dCascadeAngle > 0)
				{
					myPtC.X = maxOrigin.X - (this.fAxisTickSize + this.fYAxisTickWd + this.fAxisLabelGap);
					myPtC.Y = maxOrigin.Y - this.fCsYRange / 2;

					x1Min	= this.maxOrigin.X - this.fAxisTickSize - inset;
					y1Min	= this.maxOrigin.Y + this.fAxisTickSize - fArrowSz;
					y2Min	= this.maxOrigin.Y - this.fCsYRange - this.fAxisTickSize;
				}
				else
				{
					myPtC.X = minOrigin.X - (this.fAxisTickSize + this.fYAxisTickWd + this.fAxisLabelGap);
					myPtC.Y = minOrigin.Y - this.fCsYRange / 2;

					x1Min	= myPtC.X - myLetterSz.Height / 2;
					y1Min	= this.minOrigin.Y - this.fAxisTickSize;
					y2Min	= this.minOrigin.Y - this.fCsYRange - this.fAxisTickSize;
				}

				sCat = this.axis[1].GetAxisPrefix() + this.sYAxisLabel + this.axis[1].GetAxisPostfix();
				StringFormat mySF = new StringFormat();
				mySF.FormatFlags = StringFormatFlags.DirectionVertical;
				mySF.Alignment = StringAlignment.Center;
				mySF.LineAlignment = StringAlignment.Near;

				// Create a matrix to turn our coordinate system around.
				Matrix mString = new Matrix(-1, 0, 0, -1, 0, 0);
				mString.Translate(myPtC.X, myPtC.Y, MatrixOrder.Append);

				// Rotate our drawing matrix.
				grfB.Transform = mString;

				// Draw our label.
				grfB.DrawString(sCat, this.fntAxisLabel, brAxes, new PointF(0,0), mySF);

				// Restore our flipped matrix.
				grfB.ResetTransform();

				mySF.Dispose();

				if (this.axis[1].AllowClickLimits)
				{
					// Compute the scroll up/down rectangle select areas.
					RectangleF mnArea = new RectangleF(x1Min, y1Min, inset, fArrowSz);
					RectangleF mxArea = new RectangleF(x1Min, y2Min, inset, fArrowSz);

					this.axis[1].SetMinClickArea(mnArea, 0);
					this.axis[1].SetMaxClickArea(mxArea, 0);
				}
			}

			// Draw axis to the side of the plot if needed.
			if ((sZAxisLabel != null) && 
				(sZAxisLabel.Length > 0) &&
				(minOrigin != maxOrigin))
			{
				myPtC = new PointF(0,0);
				{
					if (this.dCascadeAngle >= 0)
					{
						myPtC.X	= maxOrigin.X + this.fCsXRange + (this.fAxisTickSize + this.fTraceLabelWd + this.fAxisLabelGap);
						myPtC.Y	= maxOrigin.Y;
					}
					else
					{
						myPtC.X	= maxOrigin.X - (this.fAxisTickSize + this.fTraceLabelWd + this.fAxisLabelGap);
						myPtC.Y	= maxOrigin.Y;
					}

					sCat = this.axis[2].GetAxisPrefix() + this.sZAxisLabel + this.axis[2].GetAxisPostfix();

					StringFormat mySF = new StringFormat();
					if (this.dCascadeAngle >= 0)
					{
						mySF.Alignment = StringAlignment.Near;
					}
					else
					{
						mySF.Alignment = StringAlignment.Far;
					}
					mySF.LineAlignment = StringAlignment.Near;

					// The label is rotated to follow the line from the back origin to the front
					// origin, so it runs along the cascade direction.
					double dDAngle = DrawingMath.RadToDeg(Math.Atan2(minOrigin.Y - maxOrigin.Y, minOrigin.X - maxOrigin.X));

					// Create a matrix to turn our coordinate system around.
					Matrix mString;
					if (this.dCascadeAngle < 0)
					{
						mString = new Matrix(-1, 0, 0, -1, 0, 0);
					}
					else
					{
						mString = new Matrix();
					}
					mString.Translate(myPtC.X, myPtC.Y, MatrixOrder.Append);


					// Rotate our drawing matrix.
					mString.Rotate((float) dDAngle);
					grfB.Transform = mString;
				
					// Draw our label.
					grfB.DrawString(sCat, this.fntAxisLabel, brAxes, new PointF(0, 0), mySF);

					mySF.Dispose();

					grfB.ResetTransform();
				}
			}


			// Release drawing tools.
			penDraw.Dispose();
			penGrid.Dispose();
			brAxes.Dispose();

			// Draw traces...
			if (labelTraces)
			{
				StringFormat mySF = new StringFormat();
				mySF.Alignment = StringAlignment.Near;
				mySF.LineAlignment = StringAlignment.Near;

				for(int i = 0; i < this.dataSetList.Count; i++)
				{
					DataSet ds = (DataSet) dataSetList[this.traceOrder[i]];

					// Get the point at which to start drawing the text.
					lock (this.originList) myPtA = (PointF) originList[this.traceOrder[i]];
					if (this.dCascadeAngle < 0)
					{
						myPtA.X -= this.fTraceLabelWd;
					}
					else
					{
						myPtA.X += this.fCsXRange + (2 * this.separatorGap);
					}

					// Two-line labels start one font height up, and one-line labels start half a
					// height up, so the text stays centred on the baseline of the trace.
					if (this.labelTraces2ndLine)
					{
								myPtA.Y -= fntAxisTick.Height;
					}
					else
					{
						myPtA.Y -= fntAxisTick.Height / 2;
					}

					// Draw the constituent parts of the label onto the graphics context
					if (ds.name.Length > 0 || ds.data.FlagRoi)
					{
						// Draw flag hat refers to the trace ...
						if (ds.data.FlagRoi)
						{
							Pen flagPen = new Pen(ds.idColor, 1);
							grfB.DrawRectangle(flagPen, myPtA.X, myPtA.Y, this.fRoiFlagSpan, this.fRoiFlagSpan);
							myPtA.X += 1.25f * this.fRoiFlagSpan;
							flagPen.Dispose();
						}

						// Draw text parts of caption.
						Brush brush = new SolidBrush(ds.trace.LineColor);
						grfB.DrawString(ds.name, this.fntAxisTick, brush, myPtA, mySF);
						if (this.labelTraces2ndLine && ds.name2.Length > 0)
						{
							myPtA.Y += fntAxisTick.Height;
							grfB.DrawString(ds.name2, this.fntAxisTick, brush, myPtA, mySF);
						}

						brush.Dispose();
					}
				}
				mySF.Dispose();
			}

			// Compute cursor info area.
			this.activeArea = new RectangleF(this.leftOverlayWidth, this.fCursInfoHt, this.Size.Width - this.leftOverlayWidth - this.rightOverlayWidth - this.fCursInfoWd, this.Size.Height - this.fCursInfoHt);

			// Compute data area.
			this.dataArea = new RectangleF(this.borderGap + this.leftOverlayWidth, this.borderGap + this.fCursInfoHt, this.Size.Width - (2 * this.borderGap) - this.fCursInfoWd - this.leftOverlayWidth - this.rightOverlayWidth, this.Size.Height - (2 * borderGap) - this.fCursInfoHt);
			cursorArea = dataArea;

			// Extend the cursor area usable beyond the border of the data area so
			// that cursor flags can be seen over this border.
			cursorArea.Inflate(_curFlagSize, _curFlagSize);

			// Create the frame for the whole plot.
			PointF[] pFrame = new PointF[6];
			pFrame[0] = pFrame[1] = this.minOrigin;
			pFrame[0].Y -= this.fCsYRange;
			pFrame[1] = pFrame[0];
			pFrame[1].X += this.fCsXRange;

			if (this.dCascadeAngle >= 0)
			{
				pFrame[2] = this.minOrigin;
				pFrame[2].X += this.fCsXRange;
			}
			else
			{
				pFrame[2] = this.maxOrigin;
				pFrame[2].X += this.fCsXRange;
				pFrame[2].Y -= this.fCsYRange;
			}

			pFrame[3] = pFrame[4] = this.maxOrigin;
			pFrame[3].X += this.fCsXRange;

			if (this.dCascadeAngle >= 0)
			{
				pFrame[5] = this.maxOrigin;
				pFrame[5].Y -= this.fCsYRange;
			}
			else
			{
				pFrame[5] = this.minOrigin;
			}

			// The previous path is disposed before it is replaced, because RenderForeground clips
			// to this path.
			if (this.frameData != null) this.frameData.Dispose();
			this.frameData = new GraphicsPath();
			this.frameData.AddPolygon(pFrame);
		}

		/// <summary>Draws the horizontal axis at the designated distance along the vertical axis.</summary>
		/// <param name="grf">Graphics context to use for display.</param>
		/// <param name="axis">Axis object that receives the coordinate parameter.</param>
		/// <param name="ptOrigin">Screen position of the start of the axis.</param>
		/// <param name="bShowTicks">Whether to show tick marks.</param>
		/// <param name="bLabelTicks">Whether to label tick marks.  If ShowTickMarks is false, this parameter is ignored.</param>
		/// <param name="sTickFormat">C# formatting string used when fitting tick labels.</param>
		/// <param name="bLabelAxis">Whether to label the axis.</param>
		/// <param name="idx">Axis index.</param>
		protected virtual void DrawHorizontalAxis(
			Graphics grf, 
			Axis axis, 
			PointF ptOrigin, 
			bool bShowTicks, 
			bool bLabelTicks,
			string sTickFormat,
			bool bLabelAxis,
			int idx = 0)
		{
			// Drawing tools.
			PointF	ptTemp	= new PointF(0,0);
			Pen		pen		= new Pen(colAxes, 0);
			Brush	brush	= new SolidBrush(colAxes);

			// Justify the drawn text w.r.t. a central point at the base of the axis tick.
			StringFormat mySF = new StringFormat();
			mySF.Alignment		= StringAlignment.Center;
			mySF.LineAlignment	= StringAlignment.Near;

			// The distance spanned horizontally by the axis.
			float pANow = axis.PixelSpan;

			// Draw the main X axis.
			if (this.bShowXAxis)
			{
				grf.DrawLine(pen, ptOrigin.X, ptOrigin.Y, ptOrigin.X + pANow, ptOrigin.Y);
			}

			// Render axis ticks if requested
			if (bShowTicks)
			{
				ptTemp.Y = ptOrigin.Y + this.fAxisTickSize;

				// Determine priority of ticks we can display.  Start with the highest priority
				// and keep lowering it until the labels no longer overlap.
				int nPri = -1;
				// The tick priority is lowered until the labels of all ticks at or below that
				// priority fit without overlapping, with a 2 px gap. It never goes below 1, even
				// if overlaps remain at 1.
				if (bLabelTicks)
				{
					nPri = axis.MaximumTickPriority;
					while(nPri > 0)
					{
						bool overlap = false;
						float last_x = float.MinValue;
						for(int i = 0; i < axis.Ticks; i++)
						{
							Axis.TickMark tick = axis.GetTick(i);
							float cp = axis.MapValue(tick.scaledValue);
							if (cp <= pANow && tick.priority <= nPri)
							{
								string s = axis.GetUnLogValueString(tick.scaledValue, sTickFormat);
								SizeF size = grf.MeasureString(s, fntAxisTick);
								if (last_x > cp - size.Width / 2)
								{
									overlap = true;
									break;
								}
								else
								{
									last_x = 2 + cp + size.Width / 2;
								}
							}
						}
						if (!overlap)
						{
							break;
						}
						nPri--;
					}

				}

				// Draw the tick marks.
				for(int i = 0; i < axis.Ticks; i++)
				{
					Axis.TickMark tick = axis.GetTick(i);
					float cp = axis.MapValue(tick.scaledValue);
					if (cp <= pANow)
					{
						grf.DrawLine(pen, ptOrigin.X + cp, ptOrigin.Y, ptOrigin.X + cp, ptOrigin.Y + this.fAxisTickSize);
						
						// Labelled ticks must also clear the value of fMaxPriority.
						if (bLabelTicks && tick.priority <= nPri)
						{
							ptTemp.X = ptOrigin.X + cp;
							string s = axis.GetUnLogValueString(tick.scaledValue, sAxisTickFormat[0]);
							SizeF size = grf.MeasureString(s, fntAxisTick);

							// Does the centre of the string overlap beyond the right end of the axis?
							if (cp + (size.Width / 2) > pANow + borderGap)
							{
								// Shift the coordinate to justify it at the end of the axis.
								ptTemp.X = ptOrigin.X + pANow + borderGap - (size.Width / 2);
							}

							grf.DrawString(s, fntAxisTick, brush, ptTemp, mySF);
						}
					}
				}
			}

			// Render axis label and tick mark base.
			if (bLabelAxis)
			{
				ptTemp.Y = ptOrigin.Y + this.fAxisTickSize + this.fntAxisTick.Height + this.fAxisLabelGap;
				ptTemp.X = ptOrigin.X + (pANow / 2);

				SizeF myLetterSz = grf.MeasureString("X", this.fntAxisTick);

				float inset		= 4 * myLetterSz.Width;
				float fArrowSz	= 2 * myLetterSz.Height;

				float y2Base	= ptOrigin.Y + this.fAxisTickSize;

				string sCat = string.Empty;

				// Draw the X axis label.
				sCat = axis.GetAxisPrefix() + this.sXAxisLabel + axis.GetAxisPostfix();
				grf.DrawString(sCat, this.fntAxisLabel, brush, ptTemp, mySF);

				if (axis.AllowClickLimits)
				{
					// Compute the scroll of our numbers to appear below the X axis.
					float x1Min		= ptOrigin.X - this.fAxisTickSize;
					float x2Min		= ptOrigin.X + pANow + this.fAxisTickSize - inset;

					// Compute the scroll up/down rectangle select areas.
					RectangleF mnArea	= new RectangleF(x1Min, y2Base, inset, fArrowSz);
					RectangleF mxArea	= new RectangleF(x2Min, y2Base, inset, fArrowSz);
					axis.SetMinClickArea(mnArea, 0);
					axis.SetMaxClickArea(mxArea, 0);
				}
			}
					

			// Release drawing tools.
			pen.Dispose();
			brush.Dispose();
			mySF.Dispose();
		}
		
		/// <summary>Draws the vertical axis at the designated X value.</summary>
		/// <param name="grf">Graphics context used for drawing.</param>
		/// <param name="axis">Axis object that receives the coordinate parameter.</param>
		/// <param name="ptOrigin">Screen position of the base of the axis.</param>
		/// <param name="bShowTicks">Boolean value indicating whether the tick marks are to be drawn along the Y axis.</param>
		/// <param name="bLabelTicks">Boolean value indicating whether the selected ticks on the Y axis are to have their values labelled.</param>
		/// <param name="bTickLabelVert">Whether the tick labels are to run vertically.</param>
		/// <param name="sTickFormat">C# formatting string to apply to tick labels.</param>
		/// <param name="bLabelAxis">Boolean value indicating whether the axis itself is to be labelled.</param>
		/// <param name="bTicksRight">Whether the tick marks are to appear to the right of the vertical axis line rather than the left.  The axis label is moved accordingly.</param>
		/// <param name="bNoFirstTickLabel">Whether to hide the first tick label.</param>
		/// <param name="idx">Axis index.</param>
		protected virtual void DrawVerticalAxis(
			Graphics grf, 
			Axis axis, 
			PointF ptOrigin, 
			bool bShowTicks, 
			bool bLabelTicks,
			bool bTickLabelVert,
			string sTickFormat,
			bool bLabelAxis,
			bool bTicksRight,
			bool bNoFirstTickLabel,
			int idx = 0)
		{
			// Drawing tools.
			Pen		pen		= new Pen(colAxes, 0);
			Brush	brush	= new SolidBrush(colAxes);

			// Justify the drawn text w.r.t. a central point at the base of the axis tick.
			StringFormat mySF = new StringFormat();
			mySF.FormatFlags = StringFormatFlags.DirectionVertical;
			mySF.Alignment		= StringAlignment.Center;
			mySF.LineAlignment	= StringAlignment.Near;
			StringFormat mySF2 = new StringFormat();
			mySF2.Alignment		= StringAlignment.Far;
			mySF2.LineAlignment	= StringAlignment.Center;

			// The distance spanned vertically by the axis.
			float pANow = axis.PixelSpan;
			PointF ptTemp = new PointF(0,0);

			// Draw the main Y axis.
			grf.DrawLine(pen, ptOrigin.X, ptOrigin.Y, ptOrigin.X, ptOrigin.Y - pANow);

			// Render axis ticks if requested
			if (bShowTicks)
			{
				// Determine priority of ticks we can display.  Start with the highest priority
				// and keep lowering it until the labels no longer overlap.
				int nPri = -1;
				if (bLabelTicks)
				{
					nPri = axis.MaximumTickPriority;
					while(nPri > 0)
					{
						bool overlap = false;
						float last_y;
						if (bTickLabelVert)
						{
							last_y = float.MinValue;
						}
						else
						{
							last_y = float.MaxValue;
						}
						for(int i = 0; i < axis.Ticks; i++)
						{
							Axis.TickMark tick = axis.GetTick(i);
							float cp = axis.MapValue(tick.scaledValue);
							if (cp <= pANow && tick.priority <= nPri)
							{
								// Horizontal labels are tested by their font height on the
								// inverted (upward) axis. Vertical labels are tested by their
								// measured width, as on the horizontal axis.
								if (!bTickLabelVert)
								{
									if (last_y < -cp + this.fntAxisTick.Height / 2)
									{
										overlap = true;
										break;
									}
									else
									{
										last_y = -cp - this.fntAxisTick.Height / 2;
									}
								}
								else
								{
									string s = axis.GetUnLogValueString(tick.scaledValue, sTickFormat);
									SizeF size = grf.MeasureString(s, fntAxisTick);
									if (last_y > cp - size.Width / 2)
									{
										overlap = true;
										break;
									}
									else
									{
										last_y = 2 + cp + size.Width / 2;
									}
								}
							}
						}
						if (!overlap)
						{
							break;
						}
						nPri--;
					}

				}

				// Position the tick marks.
				float posTickStartFactor = this.fAxisTickSize;
				float posTickStarve = 0f;
				// Ticks on the right reverse the tick direction. The text offset becomes a small 2
				// px inset instead of the tick label width.
				if (bTicksRight)
				{
					mySF2.Alignment = StringAlignment.Near;
					posTickStartFactor = - posTickStartFactor;
					posTickStarve = -2;
				}
				else
				{
					mySF2.Alignment = StringAlignment.Far;
					posTickStarve = this.fYAxisTickWd;
				}

				// Draw the tick marks.
				for(int i = 0; i < axis.Ticks; i++)
				{
					Axis.TickMark tick = axis.GetTick(i);
					float cp = axis.MapValue(tick.scaledValue);
					if (cp <= pANow)
					{
						grf.DrawLine(pen, ptOrigin.X, ptOrigin.Y - cp, ptOrigin.X - posTickStartFactor, ptOrigin.Y - cp);

						// The first tick set ofsets the rendering of up/down arrows so it can't be drawn.
						// Don't draw it.
						if (i == 0 && bNoFirstTickLabel)
						{
							// do nothing.
						}
						else
						{
							// Labelled ticks must also clear the value of fMaxPriority.
							if (bLabelTicks && tick.priority <= nPri)
							{
								string s = axis.GetUnLogValueString(tick.scaledValue, sTickFormat);

								if (bTickLabelVert)
								{
									ptTemp.X = ptOrigin.X - posTickStartFactor;
									ptTemp.Y = ptOrigin.Y - cp;
									if (bTicksRight)
									{
										grf.DrawString(s, fntAxisTick, brush, ptTemp, mySF);
									}
									else
									{
										Matrix mString = new Matrix(-1, 0, 0, -1, 0, 0);
										mString.Translate(ptTemp.X, ptTemp.Y, MatrixOrder.Append);

										// Rotate the drawing matrix.
										grf.Transform = mString;

										// Draw the number with respect to the scrolled origin.
										grf.DrawString(s, fntAxisTick, brush, new PointF(0,0), mySF);

										// Restore the drawing matrix.
										grf.ResetTransform();
									}
								}
								else
								{
									RectangleF myBounds = new RectangleF(ptOrigin.X - posTickStartFactor - posTickStarve, ptOrigin.Y - cp - this.fntAxisTick.Height / 2, this.fYAxisTickWd, this.fntAxisTick.Height);
									grf.DrawString(s, this.fntAxisTick, brush, myBounds, mySF2);
								}
							}
						}
					}
				}
			}

			// Render axis label.
			if (bLabelAxis)
			{
				PointF ptCoord = new PointF(0,0);

				// Compute the starting position.
				if (!bTicksRight)
				{
					ptCoord.X = ptOrigin.X - (this.fAxisTickSize + this.fYAxisTickWd + this.fAxisLabelGap);
				}
				else
				{
					ptCoord.X = ptOrigin.X + (this.fAxisTickSize + this.fYAxisTickWd + this.fAxisLabelGap);
				}

				ptCoord.Y = ptOrigin.Y - (pANow / 2);

				SizeF myLetterSz = grf.MeasureString("X", this.fntAxisTick);

				float inset		= 4 * myLetterSz.Width;
				float fArrowSz	= 2 * myLetterSz.Height;

				float x1Min		= ptCoord.X - this.fAxisTickSize - inset;

				string sCat = string.Empty;

				// Draw the Y axis label.
				sCat = axis.GetAxisPrefix() + sYAxisLabel + axis.GetAxisPostfix();
				if (bTicksRight)
				{
					grf.DrawString(sCat, fntAxisLabel, brush, ptCoord, mySF);
				}
				else
				{
					Matrix mString = new Matrix(-1, 0, 0, -1, 0, 0);
					mString.Translate(ptCoord.X, ptCoord.Y, MatrixOrder.Append);

					// Rotate the drawing matrix.
					grf.Transform = mString;

					// Draw the number with respect to the scrolled origin.
					grf.DrawString(sCat, fntAxisLabel, brush, new PointF(0,0), mySF);

					// Restore the drawing matrix.
					grf.ResetTransform();
				}

				if (axis.AllowClickLimits)
				{
					// Compute the scroll of our numbers to appear below the Y axis.
					float y1Min		= ptOrigin.Y - this.fAxisTickSize;
					float y2Min		= (ptOrigin.Y + pANow) - fArrowSz + this.fAxisTickSize;

					// Compute the scroll up/down rectangle select areas.
					RectangleF mnArea = new RectangleF(x1Min, y1Min, inset, fArrowSz);
					RectangleF mxArea = new RectangleF(x1Min, y2Min, inset, inset);
					axis.SetMinClickArea(mnArea, 0);
					axis.SetMaxClickArea(mxArea, 0);
				}
			}

			// Release drawing tools.
			pen.Dispose();
			brush.Dispose();
			mySF2.Dispose();
			mySF.Dispose();
		}

		/// <summary>Initialize form components.</summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(QuavirexPlotCascade));

			this.SuspendLayout();
			// 
			// cursorDisplay
			// 
			this.cursorDisplay.Name = "cursorDisplay";
			// 
			// QuavirexPlotCascade
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "QuavirexPlotCascade";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.Controls.SetChildIndex(cursorDisplay, 0);
			this.ResumeLayout(false);
		}

		#endregion

		#region Definitions

		/// <summary>Checks a point to see what type of plot area it resides within.</summary>
		/// <param name="pt">Point to check.</param>
		/// <param name="tickRect">return value, rectangle of axis click-area.</param>
		/// <returns>ClickType within which the point resides.</returns>
		protected override QuavirexPlot.PlotClickType ClickType(Point pt, out RectangleF tickRect)
		{
			tickRect = RectangleF.Empty;

			// Origins may still be unbuilt if a click arrives before the first paint.
			if (!this.originListValid) this.BuildOriginList();

			PointF originMin, originMax, refLine;

			lock (this.originList)
			{
				if (this.traceOrder == null)
				{
					originMin = (PointF) this.originList[0];
					originMax = (PointF) this.originList[0];
				}
				else
				{
					originMin = (PointF) this.originList[this.traceOrder[0]];
					originMax = (PointF) this.originList[this.traceOrder[this.dataSetList.Count - 1]];
				}
				if (this.bShowWalls)
				{
					refLine = originMax;
					if (this.dCascadeAngle < 0) refLine.X += fCsXRange;
				}
				else
				{
					refLine = new PointF((originMin.X + originMax.X) / 2, (originMin.Y + originMax.Y) / 2);
					if (this.dCascadeAngle < 0)  refLine.X += fCsXRange;
				}
			}

			// r1 is the front face of the data (the floor and the back wall), r2 is the label side
			// strips, and r3 is the area below the front trace where the X axis is.
			PointF[] myFrame = null;
			// Create the frame for the X axis
			myFrame = new PointF[6];
			if (this.dCascadeAngle >= 0)
			{
				myFrame[0] = originMax;
				myFrame[1] = myFrame[0];
				myFrame[1].X += fCsXRange;
				myFrame[2] = originMin;
				myFrame[2].X += fCsXRange;
				myFrame[3] = myFrame[2];
				myFrame[3].Y -= this.fCsYRange;
				myFrame[4] = myFrame[3];
				myFrame[4].X -= fCsXRange;
				myFrame[5] = originMax;
				myFrame[5].Y -= fCsYRange;
			}
			else
			{
				myFrame[0] = originMin;
				myFrame[1] = originMax;
				myFrame[2] = myFrame[1];
				myFrame[2].X += fCsXRange;
				myFrame[3] = myFrame[2];
				myFrame[3].Y -= this.fCsYRange;
				myFrame[4] = originMin;
				myFrame[4].X += fCsXRange;
				myFrame[4].Y -= fCsYRange;
				myFrame[5] = myFrame[4];
				myFrame[5].X -= fCsXRange;
			}

			GraphicsPath gp = new GraphicsPath();
			gp.AddPolygon(myFrame);
			Region r1 = new Region(gp);
			gp.Dispose();

			// Compute the zones covered by the plots.
			RectangleF zone1, zone2;
			zone1 = new RectangleF();
			zone2 = new RectangleF();
			if (bShowWalls)
			{
				if (this.dCascadeAngle >= 0)
				{
					zone1.X			= 0;
					zone1.Width		= originMax.X - zone1.X;
					zone1.Y			= originMax.Y - this.fCsYRange;
					zone1.Height	= this.fCsYRange;

					zone2.X			= originMin.X + this.fCsXRange;
					zone2.Width		= this.Width - zone2.X;
					zone2.Y			= originMin.Y - this.fCsYRange;
					zone2.Height	= this.fCsYRange;
				}
				else
				{
					zone1.X			= originMax.X + fCsXRange;
					zone1.Width		= this.Width - zone1.X;
					zone1.Y			= originMax.Y - fCsYRange;
					zone1.Height	= originMax.Y - zone1.Y;

					zone2.X			= 0;
					zone2.Width		= originMin.X;
					zone2.Y			= originMin.Y - fCsYRange;
					zone2.Height	= this.fCsYRange;
				}
			}
			else
			{
				if (this.dCascadeAngle >= 0)
				{
					zone1.X			= 0;
					zone1.Width		= originMax.X - zone1.X;
					zone1.Y			= refLine.Y - this.fCsYRange;
					zone1.Height	= refLine.Y - zone1.Y;
				}
				else
				{
					zone1.X			= originMax.X + this.fCsXRange;
					zone1.Width		= this.Width - zone1.X;
					zone1.Y			= refLine.Y - this.fCsYRange;
					zone1.Height	= refLine.Y - zone1.Y;
				}
			}

			Region r2			= new Region(zone1);
			if (!zone2.IsEmpty)
			{
				r2.Union(zone2);
			}

			// Compute visible portion of frame.
			RectangleF zone3		= new RectangleF();
			zone3.X				= originMax.X;
			zone3.Width			= this.fCsXRange;
			zone3.Y				= originMax.Y;
			zone3.Height		= (this.Bottom) - zone3.Y;
			Region r3			= new Region(zone3);

			// Check to see if the point is within a part of the axis open to horizontal scrolling
			RectangleF markRect;
			Axis.ClickMarkType curMark;
			// Axis click marks are checked before the areas, so the min and max arrows win even
			// where they overlap the data or axis regions.
			if (axis[0].PointInMinMaxClickMark(pt, out markRect, out curMark))
			{
				tickRect = markRect;
				if (curMark == Axis.ClickMarkType.Minimum)
				{
					return QuavirexPlot.PlotClickType.X_AxisMinTick;
				}
				else if (curMark == Axis.ClickMarkType.Maximum)
				{
					return QuavirexPlot.PlotClickType.X_AxisMaxTick;
				}
			}

			// Check to see if the point is within a part of the axis open to vertical scrolling
			if (this.axis[1].PointInMinMaxClickMark(pt, out markRect, out curMark))
			{
				tickRect = markRect;
				if (curMark == Axis.ClickMarkType.Minimum)
				{
					return QuavirexPlot.PlotClickType.Y_AxisMinTick;
				}
				else if (curMark == Axis.ClickMarkType.Maximum)
				{
					return QuavirexPlot.PlotClickType.Y_AxisMaxTick;
				}
			}

			// Otherwise classify the point by the area it falls in.
			if (pt.Y < this.fCursInfoHt)
			{
				return QuavirexPlot.PlotClickType.CursorInfo;
			}
			else if (pt.X < this.leftOverlayWidth)
			{
				return QuavirexPlot.PlotClickType.LeftOverlayPane;
			}
			else if (pt.X > (this.Size.Width - this.rightOverlayWidth))
			{
				return QuavirexPlot.PlotClickType.RightOverlayPane;
			}
			else if (r1.IsVisible(pt))
			{
				return QuavirexPlot.PlotClickType.DataArea;
			}
			else if (r2.IsVisible(pt))
			{
				return QuavirexPlot.PlotClickType.Y_Axis;
			}
			else if (r3.IsVisible(pt))
			{
				return QuavirexPlot.PlotClickType.X_Axis;
			}
			return QuavirexPlot.PlotClickType.Inactive;
		}

		/// <summary>Converts world values into view screen coordinates.</summary>
		/// <param name="iSet">Internal data-set index.</param>
		/// <param name="o1">World X coordinate.</param>
		/// <param name="o2">World Y coordinate.</param>
		/// <param name="o3">World Z coordinate.</param>
		/// <returns>A PointF representing a screen coordinate.</returns>
		protected override PointF WorldToScreen(int iSet, object o1, object o2, object o3)
		{
			// These mappings use origins as built so far. An index outside the list throws instead
			// of falling back to a default origin.
			if (!this.originListValid) BuildOriginList();

			PointF myOrigin;
			lock (originList)
			{
				if (iSet < 0 || iSet >= originList.Count)
					throw new ArgumentException("Invalid origin list index specified.", "iSet");
				myOrigin = (PointF) this.originList[iSet];
			}

			// Each trace uses the shared axis maps offset by its own origin, and screen Y grows
			// downward, hence the subtraction.
			float x = this.axis[0].MapValue(o1);
			float y = this.axis[1].MapValue(o2);

			float x2 = myOrigin.X + x;
			float y2 = myOrigin.Y - y;

			return new PointF(x2, y2);
		}

		/// <summary>Converts screen coordinates into world coordinates.</summary>
		/// <param name="iSet">Internal data-set index.</param>
		/// <param name="p">Screen point.</param>
		/// <param name="o1">Output parameter for world X coordinate.</param>
		/// <param name="o2">Output parameter for world Y coordinate.</param>
		/// <param name="o3">Output parameter for world Z coordinate.</param>
		protected override void ScreenToWorld(int iSet, PointF p, out object o1, out object o2, out object o3)
		{
			if (!this.originListValid) BuildOriginList();

			PointF myOrigin;
			lock (originList)
			{
				if (iSet < 0 || iSet >= originList.Count)
					throw new ArgumentException("Invalid origin list index specified.", "iSet");
				myOrigin = (PointF) this.originList[iSet];
			}

			o1 = this.axis[0].ScreenToWorld(p.X - myOrigin.X);
			o2 = this.axis[1].ScreenToWorld(myOrigin.Y - p.Y);
			o3 = null;
		}

		/// <summary>Maps a world value onto the screen relative to a given dataset and axes.</summary>
		/// <remarks>This routine is used during cursor maximizing when we want to
		/// get an idea of what the screen coordinates would be for a specified
		/// X axis world coordinate.</remarks>
		/// <param name="ax">The axis to use in mapping.</param>
		/// <param name="iSet">The dataset to use in mapping.</param>
		/// <param name="o">The world value to scale and map.</param>
		/// <returns>Position of specified world axis coordinate on screen.</returns>
		public override float AxisScaleWorldToScreen(PlotAxis ax, int iSet, object o)
		{
			if (!this.originListValid) BuildOriginList();

			PointF myOrigin;
			lock (originList)
			{
				if (iSet < 0 || iSet >= originList.Count)
					throw new ArgumentException("Invalid origin list index specified.", "iSet");
				myOrigin = (PointF) this.originList[iSet];
			}

			switch(ax)
			{
				case PlotAxis.X:
					// This version scales the raw world value first. AxisWorldToScreen below
					// expects an already scaled value.
					o = this.axis[0].ScaleValue(o);
					return myOrigin.X + axis[0].MapValue(o);
				case PlotAxis.Y:
					o = this.axis[1].ScaleValue(o);
					return myOrigin.Y - axis[1].MapValue(o);
			}

			throw new ArgumentException("Invalid plot axis specified.", "ax");
		}

		/// <summary>Maps a world value onto the screen relative to a given dataset and axes.</summary>
		/// <remarks>This routine is used during cursor maximizing when we want to
		/// get an idea of what the screen coordinates would be for a specified
		/// X axis world coordinate.</remarks>
		/// <param name="ax">The axis to use in mapping.</param>
		/// <param name="iSet">The dataset to use in mapping.</param>
		/// <param name="o">The world value to map.</param>
		/// <returns>Position of specified world axis coordinate on screen.</returns>
		public override float AxisWorldToScreen(PlotAxis ax, int iSet, object o)
		{
			if (!this.originListValid) BuildOriginList();

			PointF myOrigin;
			lock (originList)
			{
				if (iSet < 0 || iSet >= originList.Count)
					throw new ArgumentException("Invalid data set index specified.", "iSet");
				myOrigin = (PointF) this.originList[iSet];
			}

			switch(ax)
			{
				case PlotAxis.X:
					return myOrigin.X + axis[0].MapValue(o);
				case PlotAxis.Y:
					return myOrigin.Y - axis[1].MapValue(o);
			}

			throw new ArgumentException("Invalid plot axis specified.", "ax");
		}

		/// <summary>Object client method to add data to the plot.</summary>
		public override void AddData(Data newData, object oExtraCoord, string strName, string strName2, Color colId, bool bUpdateOnly, bool forceColId = false)
		{
			// Check to see if we have limited the number of traces which we
			// can display.
			if (maxTraces > 0 && dataSetList.Count > maxTraces - 1)
				while(dataSetList.Count > maxTraces - 1) dataSetList.RemoveAt(0);

			// Pass along the add data to the base class.
			base.AddData(newData, oExtraCoord, strName, strName2, colId, bUpdateOnly, forceColId);
		}

		/// <summary>Checks to see if an area zoom is possible at the specified edge</summary>
		/// <param name="pt">Test coordinate checked for zoom activation.</param>
		/// <param name="type">Area at coordinate.</param>
		/// <returns>Whether an area zoom is possible.</returns>
		protected override bool CanInitAreaZoom(Point pt, QuavirexPlot.PlotClickType type)
		{
			// Zoom is tested against the active trace's frame only, because every frame shares the
			// same axis maps.
			DataSet myDS = ((DataSet) dataSetList[this.ActiveTrace]);
			if (myDS == null) return false;
			Rectangle dataFrame = Rectangle.Round(myDS.frame);

			// Special case area zoom.
			if (type == QuavirexPlot.PlotClickType.DataArea)
			{
				if (areaZoom == AreaZoomMode.Area)
				{
					if (pt.X >= dataFrame.Left  && pt.X <= dataFrame.Right &&
						pt.Y <= dataFrame.Bottom && pt.Y >= dataFrame.Top)
						return true;
				}
				else if (areaZoom == AreaZoomMode.HorzOnly)
				{
					if (pt.X >= dataFrame.Left && pt.X <= dataFrame.Right)
						return true;

				}
				else if (areaZoom == AreaZoomMode.VertOnly)
				{
					if (pt.Y <= dataFrame.Bottom && pt.Y >= dataFrame.Top)
						return true;
				}
			}

			return false;
		}

		/// <summary>Active trace index.</summary>
		/// <remarks>Return a trace index for a trace to use in operations which
		/// can require a trace number, but where it is not important to have
		/// a specific trace... such as getting a data frame to test for area
		/// zoom operations available.</remarks>
		protected virtual int ActiveTrace
		{
			get
			{
				// With no highlighted cursor, the first trace position is used.
				int i = this.HighlightedTrace;
				if (i < 0)
				{
					i = 0;
				}
				if (this.traceOrder != null)
				{
					return traceOrder[i];
				}
				return i;
			}
		}

		/// <summary>Active data frame.</summary>
		/// <remarks>Return the active data frame for an area zoom operation.</remarks>
		protected override Rectangle MouseDataArea
		{
			get
			{
				// Get the right data frame...
				return Rectangle.Round(((DataSet) dataSetList[this.ActiveTrace]).frame);
			}
		}

		/// <summary>Perform the area zoom.</summary>
		/// <param name="rZoom">Rectangle of zoom area.</param> 
		protected override void DoAreaZoom(Rectangle rZoom)
		{
			int setNow = this.ActiveTrace;
			PointF myOrigin;

			if (this.areaZoomEvents)
			{
				// With areaZoomEvents set, the plot does not zoom itself. It only reports the
				// world corners to subscribers.
				object[] vals1 = this.UnscaleScreenToWorld(setNow, new PointF(rZoom.Left, rZoom.Top));
				object[] vals2 = this.UnscaleScreenToWorld(setNow, new PointF(rZoom.Right, rZoom.Bottom));
				this.NotifyAreaZoomRequest(vals1, vals2);
			}
			else
			{
				if (!this.originListValid) BuildOriginList();
				lock (this.originList)
				{
					myOrigin = (PointF) this.originList[setNow]; 
				}
			
				if (areaZoom == QuavirexPlot.AreaZoomMode.HorzOnly || areaZoom == QuavirexPlot.AreaZoomMode.Area)
				{
					// Remove the screen offset component.
					if (!this.axis[0].AtMinRange)
					{
						// The screen X is taken relative to the active trace's origin, so the
						// offset is correct whichever shifted frame the user dragged in.
						object offset = this.axis[axisDataIndex[0]].ScreenToWorld(rZoom.Left - myOrigin.X);
						offset = this.axis[axisDataIndex[0]].UnscaleValue(offset);
				
						// Scale to the width of our zoom window.
						object newRange = this.axis[axisDataIndex[0]].ScreenRangeToWorld(rZoom.Width);
						newRange = this.axis[axisDataIndex[0]].UnscaleValue(newRange);

						// Set (and force range change).
						this.axis[axisDataIndex[0]].SetRangeOffset(newRange, offset);
					}
				}

				if (areaZoom == QuavirexPlot.AreaZoomMode.VertOnly || areaZoom == QuavirexPlot.AreaZoomMode.Area)
				{
					// Remove the screen offset component.
					if (!this.axis[1].AtMinRange)
					{
						object offset = this.axis[axisDataIndex[1]].ScreenToWorld(myOrigin.Y - rZoom.Bottom);
						offset = this.axis[axisDataIndex[1]].UnscaleValue(offset);

						// Scale to the width of our zoom window.
						object newRange = this.axis[axisDataIndex[1]].ScreenRangeToWorld(rZoom.Height);
						newRange = this.axis[axisDataIndex[1]].UnscaleValue(newRange);

						// Set (and force range change).
						this.axis[axisDataIndex[1]].SetRangeOffset(newRange, offset);
					}
				}

				// Redraw the plot.
				this.RefreshDisplay(LayoutChange.Range);
			}
		}

		/// <summary>For 2D line plots this method determines whether or not the next
		/// point in the coordinates list will be displayed and returns the screen
		/// coordinate and whether the point will show.</summary>
		/// <remarks>This implementation of the method builds off the implementation
		/// used in the QuavirexPlotXY implementation.  It adds the ability to test and
		/// see if a value will be cut-off in Cascade plot mode.</remarks>
		/// <param name="pt">The current plot point at whose location will be in question.</param>
		/// <param name="frame">The allowable area for the specified point.</param>
		/// <param name="prevPt">The last plot point of the preceeding data coordinates.</param>
		/// <param name="fill">The fill style for the trace.</param>
		/// <param name="ptShows">Boolean flag indicating whether or not the plot point will actually 
		/// display.</param>
		/// <returns>Whether or not the test succeeded.</returns>
		protected override bool WillPointShow(PointF pt, RectangleF frame, PointF prevPt, TraceAttributes.FillStyle fill, out bool ptShows)
		{
			bool test = base.WillPointShow (pt, frame, prevPt, fill, out ptShows);

			// If ptShows is currently true and our axes are at a pan/zoom interactive state, see
			// if this point will happen to show on the restricted axes.
			if ((test == true) && (ptShows == true))
			{
				// Under an interactive or fixed scale, points outside the frame horizontally are
				// hidden, because the frames overlap and would otherwise show other traces' edges.
				if ((axis[0].FixedScaleActive == true) || (axis[0].UserScaleActive == true))
				{
					if (pt.X < frame.Left || pt.X > frame.Right)
					{
						ptShows = false;
						return false;
					}
				}
			}
			return test;
		}

		/// <summary>Client method for placing a cursor.</summary>
		/// <remarks>The x-parameter, output y-parameter, and output z-parameter will all be 
		/// in the units of measurment for the XYZ plot in which the cursor is being placed.</remarks>
		/// <returns>Whether or not the cursor was put in place.</returns>
		public override bool CursorOffData(int iSet, object oXin, object oYin, object oZin)
		{
			// The caller's coordinates are reordered into the plot's internal order before they
			// are placed.
			this.ReorderCoordinates(ref oXin, ref oYin, ref oZin);
			return this.CursorOffDataInner(iSet, oXin, oYin, oZin);
		}

		/// <summary>Client method for placing a reference cursor relative to the primary cursor.</summary>
		/// <remarks>The x-parameter, output y-parameter, and output z-parameter will all be 
		/// in the units of measurment for the XYZ plot in which the cursor is being placed.</remarks>
		/// <returns>Whether or not the cursor was put in place.</returns>
		public override bool ReferenceCursorOffData(int iSet, object oXin, object oYin, object oZin)
		{
			this.ReorderCoordinates(ref oXin, ref oYin, ref oZin);
			return this.ReferenceCursorOffDataInner(iSet, oXin, oYin, oZin);

		}

		/// <summary>Inner implementation method for setting the primary cursor.</summary>
		/// <param name="iSet">Internal data-set index.</param>
		/// <param name="oXin">Input world X coordinate.</param>
		/// <param name="oYin">Input world Y coordinate.</param>
		/// <param name="oZin">Input world Z coordinate.</param>
		/// <returns>Whether the point was located.</returns>
		internal bool xCursorOffDataInner(int iSet, object oXin, object oYin, object oZin)
		{
			if (this.modeCursors == PlotCursorMode.Off) return false;

			int segIndex1	= -1;
			int segIndex2	= -1;

			// Do the searching
			float curPos;
			DataSet dataItem	= ((DataSet) dataSetList[iSet]);

			// Prepare position tracker.
			object[] myVals = new object[3];
			myVals[0] = oXin;
			myVals[1] = oYin;
			myVals[2] = oZin;

			// Locate the clicked data point.
			bool bFound = dataItem.data.Locate(
				myVals[this.axisDataIndex[0]],
				myVals[this.axisDataIndex[1]],
				myVals[this.axisDataIndex[2]],
				out segIndex1,
				out segIndex2,
				out curPos);

			// We've clicked on the data.
			if (bFound)
			{
				// Transform the data items.							
				myVals[0] = dataItem.data.TransformValue(axisDataIndex[0], myVals[0]);
				myVals[1] = dataItem.data.TransformValue(axisDataIndex[1], myVals[1]);
				myVals[2] = dataItem.data.TransformValue(axisDataIndex[2], myVals[2]);

				// Deal with the cursor primary / reference.
				Cursor curNow = null;
				int setNow = -1;

				for(int i = 0; i < cursorsList.Count; i++)
				{
					curNow = (Cursor) cursorsList[i];
					// The first cursor without a Reference is reused as the primary. A new one is
					// added only when none exists.
					if (curNow.Reference == null)
					{
						setNow = i;
						break;
					}
				}

				if (setNow < 0)
				{
					curNow = new Cursor();
					setNow = cursorsList.Add(curNow);
				}

				curNow = (Cursor) cursorsList[setNow];
				curNow.SetValues(myVals[0], myVals[1], myVals[2], true, iSet, segIndex1, segIndex2, curPos);
				// The raw input values are kept so that an off-data cursor can later draw at the Y
				// it was given.
				curNow.SetRawValues(oXin, oYin, oZin);
				curNow.Reference = null;

				// Update the cursor displays.
				this.UpdateCursorDisplay();
				this.RefreshCursors();

				// Notification values are normalized and reordered back to client order. Both run
				// after the cursor has already been stored in transformed form.
				NormalizeCoordinates(ref myVals[0], ref myVals[1], ref myVals[2]);
				OrderCoordinates(ref myVals[0], ref myVals[1], ref myVals[2]);
				NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.Cursor, new NotifyInfoCursor(iSet, segIndex1, segIndex2, curPos, myVals[0], myVals[1], myVals[2]));
			}
			return bFound;
		}

		/// <summary>Inner implementation method for placing the reference cursor at the location specified.</summary>
		/// <remarks>A primary cursor is created at the same location when none exists.</remarks>
		/// <param name="iSet">Internal data-set index.</param>
		/// <param name="oXin">Input coordinate.</param>
		/// <param name="oYin">Input coordinate.</param>
		/// <param name="oZin">Input coordinate.</param>
		/// <returns>Whether the point was located.</returns>
		internal bool xReferenceCursorOffDataInner(int iSet, object oXin, object oYin, object oZin)
		{
			// A reference cursor only exists in the modes that pair two cursors. In any other mode
			// the call returns false without placing anything.
			if (this.modeCursors == PlotCursorMode.Differential || this.modeCursors == PlotCursorMode.Sideband || this.modeCursors == PlotCursorMode.Harmonic)
			{
				// Search for the clicked point.
				int segIndex1		= -1;
				int segIndex2		= -1;
				float curPos;
				DataSet dataItem	= ((DataSet) dataSetList[iSet]);

				// This implementation takes coordinates in an unspecified sequence that needs to
				// be converted to the sequence which the axis need.
				object[] myVals = new object[3];
				myVals[0] = oXin;
				myVals[1] = oYin;
				myVals[2] = oZin;
				
				// Locate the clicked point.
				bool bFound = dataItem.data.Locate(myVals[axisDataIndex[0]], myVals[axisDataIndex[1]], myVals[axisDataIndex[2]], out segIndex1, out segIndex2, out curPos);

				// We've clicked on the data.
				if (bFound)
				{
					// Transform the data items.
					myVals[0]				= dataItem.data.TransformValue(axisDataIndex[0], myVals[0]);
					myVals[1]				= dataItem.data.TransformValue(axisDataIndex[1], myVals[1]);
					myVals[2]				= dataItem.data.TransformValue(axisDataIndex[2], myVals[2]);
					
					// Deal with the cursor primary / reference.
					Cursor myCur			= null;
					int myPri				= -1;
					int myRef				= -1;

					for(int i = 0; i < cursorsList.Count; i++)
					{
						myCur				= (Cursor) cursorsList[i];
						if (myCur.Reference == null)
						{
							myPri			= i;
						}
						if (myCur.Reference != null)
						{
							myRef			= i;
						}
					}

					// No primary cursor?  Make one.
					if (myPri < 0)
					{
						myCur				= new Cursor();
			
						myCur.SetValues(myVals[0], myVals[1], myVals[2], iSet, segIndex1, segIndex2, curPos);
						myCur.Reference		= null;

						myPri				= cursorsList.Add(myCur);
					}
					
					// No reference cursor?  Make one.
					if (myRef < 0)
					{
						myCur				= new Cursor();
						myRef				= cursorsList.Add(myCur);
					}

					// Assign values to reference cursor, and make it a reference type cursor.
					myCur					= (Cursor) cursorsList[myRef];
					myCur.SetValues(myVals[0], myVals[1], myVals[2], true, iSet, segIndex1, segIndex2, curPos);
					myCur.SetRawValues(oXin, oYin, oZin);
					// The reference is tied to the current primary. DrawPoints tells the two apart
					// by this Reference link.
					myCur.Reference			= (Cursor) cursorsList[myPri];

					// Update the cursor displays.
					this.UpdateCursorDisplay();
					this.RefreshCursors();

					NormalizeCoordinates(ref myVals[0], ref myVals[1], ref myVals[2]);
					OrderCoordinates(ref myVals[0], ref myVals[1], ref myVals[2]);
					NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.RefCursor, new NotifyInfoCursor(iSet, segIndex1, segIndex2, curPos, myVals[0], myVals[1], myVals[2]));
				}
				return bFound;
			}
			return false;
		}
		#endregion
	}
}
