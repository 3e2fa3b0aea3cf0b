using System;
using System.Drawing;
using System.Windows.Forms;
using LorraRex;
using System.Drawing.Printing;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// A control to plot min/max 2D XY type data
	/// </summary>
	public partial class QuavirexPlotXY : QuavirexPlot
	{
		#region -- Initialization -----------------------------------------------

		/// <summary> Base Color used to initialize x axis objects </summary>
		protected Color xAxisColor = Color.Empty;
		/// <summary> Base Color used to initialize y axis objects </summary>
		protected Color yAxisColor = Color.Empty;

		/// <summary> index for min value user Limit </summary>
		protected int _axIdxULim  = -1;
		/// <summary> minimum user limit editor </summary>
		private FloatTextBox _ftxULim = null;
		/// <summary>  flag to indicate if editing min or max user limit </summary>
		private bool _isMinULim = false;
		/// <summary>  if ftxULim was changed or not </summary>
		private bool _ftxULimChanged = false;

		/// <summary> Flag to use user limits or relative when orbit style is enabled</summary>
		private bool _orbitStyleUserLimits = false;

        /// <summary> Flag to use user limits or relative when path style is enabled</summary>
        private bool _pathStyleUserLimits = false;

        /// <summary> Flag that indicates to show limits in right click menu.  </summary>
        protected bool ShowAxisClickLimits {  get;  set; } = true; // default to show user limits as requested for CR 1010379.

		protected System.Drawing.Bitmap cursorDragBitmap;
		protected bool cursorDragActive;

		protected int cursorDragIndex = -1, cursorDragSubIndex = -1;

		protected PlotCursorFlagLocation cursorDragFlagLocation;

		/// <summary> where cursor flags are drawn relative to the cursor line </summary>
		protected PlotCursorFlagLocation flagLocation = PlotCursorFlagLocation.Centered;

		/// <summary> cached static plot image for exported frames (null: render again) </summary>
		protected Bitmap exportPlotImage;
		/// <summary> exported frames draw the tracker </summary>
		protected bool exportHasTracker;
		/// <summary> first/last export index of the tracked range (-1: no range) </summary>
		protected int exportTrackStartIdx = -1, exportTrackEndIdx = -1;

		#endregion// Initialization

		#region -- Context Menu -------------------------------------------------

		protected System.Drawing.PointF rtClickPoint = System.Drawing.PointF.Empty;
		protected DateTime rtClickDateTimeX = DateTime.MinValue;

		protected float? rtClickCoordX = null;
		protected float? rtClickCoordY = null;

		#endregion // Menu

		#region -- Constructors -------------------------------------------------

		/// <summary>
		/// Constructor; set default valuesand layout
		/// </summary>
		public QuavirexPlotXY()
		{
			Log( "Constructor - QuavirexPlotXY" );

			// WindowsForms autogen function - do not remove!
			InitializeComponent();

			cursorSnapMode = PlotCursorSnapMode.DropToPoint;

			// set up axis objects
			if( axis[ GetAxisID(PlotAxis.X) ] != null )
			{
				axis[ GetAxisID(PlotAxis.X) ].Parent = this;
				axis[ GetAxisID(PlotAxis.X) ].Type = PlotAxis.X;
			}
			if( axis[ GetAxisID(PlotAxis.Y) ] != null )
			{
				axis[ GetAxisID(PlotAxis.Y) ].Parent = this;
				axis[ GetAxisID(PlotAxis.Y) ].Type = PlotAxis.Y;
				axis[ GetAxisID(PlotAxis.Y) ].PerpendicularTicks = !bYTickLabelVert;
			}

			// if we have default labels, set the # of lines
			sXAxisLabel = QUAVIREX.Shared.Controls.Properties.Resources.PlotControlXY_DefXAxisLabel;
			sYAxisLabel = QUAVIREX.Shared.Controls.Properties.Resources.PlotControlXY_DefYAxisLabel;
			// Labels are split on carriage returns only, and the line counts then size the axis
			// frames.
			char[] sx = { '\r' };
			linesXAxisLabel = sXAxisLabel.Split( sx ); nXAxisLabelLines = linesXAxisLabel.Length;
			linesYAxisLabel = sYAxisLabel.Split( sx ); nYAxisLabelLines = linesYAxisLabel.Length;
			

			allowedAreaZoom = AreaZoomMode.All;
			
			// mark object as ready to use
			bInitialized = true;

			// The tooltip is attached with empty text, so nothing shows until text is set later.
			tTip = new ToolTip();
			tTip.AutoPopDelay = 1000;
			tTip.InitialDelay = 1000;
			tTip.ReshowDelay = 500;
			tTip.ShowAlways = true;
			tTip.SetToolTip( this, string.Empty );

			// initial layout
			RecalcLayout();
		}

         private MenuItem menuItem1;
         private MenuItem menuItem2;
 
 

		#endregion // Constructors

		#region -- Layout & Sizing ---------------------------------------------

		protected bool bShowLegend = false;
		protected int nLegendDatSets = 1;
		protected virtual float ComputeLegendFrameHeight()
		{
			float fResult = 0;
			// The legend row is only reserved when more data sets are visible than nLegendDatSets.
			if( bShowLegend && this.VisibleDataSets > nLegendDatSets )
			{
				fResult = 2 + fntAxisLabel.Height;
			}
			return fResult;
		}

		protected string[] linesXAxisLabel;
		protected string[] linesYAxisLabel;
		protected float fLegendHt = 0;

		protected float fXAxisHt = 0;
		protected float fXAxisTickHt = 0;
		protected float fYAxisWd = 0;
		protected float fYAxisTickWd = 0;
		protected bool bYTickLabelVert = false;
		protected bool bXTickLabelVert = false;
		/// <summary> Updates the XAxisFrameWidth and XAxisMinFrameHeight used for alignment </summary>
		protected virtual float ComputeXAxisFrameHeight()
		{
			float fResult = this.borderGap;
			if( bShowXAxis )
			{
				fResult += fAxisTickSize;
				if( bShowXAxisTickLabels )
				{
					if( bXTickLabelVert == false )
					{
						fXAxisTickHt = fntAxisTick.Height;
					}
					else
					{
						// find string length
						System.Drawing.Graphics g = this.CreateGraphics();
						fXAxisTickHt = 0;
						for( int i = 0; i < axis[ 0 ].Ticks; i++ )
						{
							Axis.TickMark tm = axis[ 0 ].GetTick( i );
							string str = axis[ 0 ].GetUnLogValueString( tm.scaledValue, sAxisTickFormat[ 0 ] );
							System.Drawing.SizeF cursStrDim = g.MeasureString( str, fntAxisTick );
							if( cursStrDim.Width > fXAxisTickHt )
								fXAxisTickHt = cursStrDim.Width;
						}
						g.Dispose();
					}
					fResult += fXAxisTickHt;
				}
				// Label space is also reserved when the tick base is enabled, even if there are no
				// label lines.
				if( nXAxisLabelLines > 0 || this.XAxis.EnableTickBase )
				{
					fResult += fAxisLabelGap + nXAxisLabelLines * fntAxisLabel.Height;
				}
			}
			return fResult;
		}
		protected bool bShowXAxis = true;
		protected bool bShowYAxis = true;

		/// <summary> Updates the YAxisFrameWidth and YAxisMinFrameWidth used for alignment	</summary>
		protected float ComputeYAxisFrameWidth()
		{
			float fResult = this.borderGap;
			if( bShowYAxis )
			{
				fResult += fAxisTickSize;
				if( bShowYAxisTickLabels )
				{
					if( bYTickLabelVert == true )
					{
						fYAxisTickWd = fntAxisTick.Height;
					}
					else
					{
						// find string length
						System.Drawing.Graphics g = this.CreateGraphics();
						fYAxisTickWd = 0;
						for( int i = 0; i < axis[ 1 ].Ticks; i++ )
						{
							Axis.TickMark tm = axis[ 1 ].GetTick( i );
							string str = axis[ 1 ].GetUnLogValueString( tm.scaledValue, sAxisTickFormat[ 1 ] );
							System.Drawing.SizeF cursStrDim = g.MeasureString( str, fntAxisTick );
							if( cursStrDim.Width > fYAxisTickWd )
								fYAxisTickWd = cursStrDim.Width;
						}
						g.Dispose();
					}
					fResult += fYAxisTickWd;
				}
				if( nYAxisLabelLines > 0 )
				{
					fResult += fAxisLabelGap + nYAxisLabelLines * fntAxisLabel.Height;
				}
			}
			return fResult;
		}

		public float YAxisFrameWidth
		{
			get { return this.fYAxisWd;	}
		}
		public float XAxisFrameHeight
		{
			get { return this.fXAxisHt;	}
		}

		protected float overrideOriginX = 0;
		public float OverrideOriginXPosition
		{
			get { return overrideOriginX; }
			set
			{
				overrideOriginX = value;
				// Negative values are clamped to 0, and 0 turns the override off in RecalcLayout.
				if( this.overrideOriginX < 0 ) overrideOriginX = 0;
				this.RefreshDisplay( LayoutChange.Layout ); // trigger a relayout
			}
		}

		protected float xAxisInset = 0;
		protected float yAxisInset = 0;
		protected float xSpare = 0;
		protected float ySpare = 0;

		protected override void RecalcLayout( bool bNotify )
		{
			// Layout can be requested after disposal, when CreateGraphics and the fonts are no
			// longer usable.
			if( this.IsDisposed ) return;

			// provide for iaterating until fixed
			int nloop = 0;

			AdjustFontSizes();

			this.borderGap = DrawingTools.BorderGap;
			// The border gap is never smaller than one tick font line, so edge tick labels have
			// room to be drawn.
			if( borderGap < fntAxisTick.Height ) borderGap = fntAxisTick.Height;

			// display details
			CursInfoLayout();

			// other overlays
			OverlayPaneLayout();

			// calc axis ranges
			while( true )
			{
				this.fLegendHt = ComputeLegendFrameHeight();
				this.fXAxisHt = ComputeXAxisFrameHeight();
				this.fYAxisWd = ComputeYAxisFrameWidth();
				// A positive origin override replaces the measured Y axis frame width, so the data
				// area starts at that X offset.
				if( this.overrideOriginX > 0 )
					this.fYAxisWd = overrideOriginX;

				// The data width is whatever remains after the border, the cursor info panel, the
				// Y axis frame, both overlays and the extra side borders. A small control can make
				// this negative.
				double wmap = this.Size.Width - this.borderGap - this.fCursInfoWd - fYAxisWd -
					this.leftOverlayWidth - this.rightOverlayWidth - extraLeftBorder - extraRightBorder;
				double hmap = this.Size.Height - this.borderGap- this.fCursInfoHt -
					this.fHeadRoomHt - this.extraTopBorder - this.extraBottomBorder - this.fXAxisHt - this.fLegendHt;

				xSpare = 0;
				ySpare = 0;
				// When the axes scale together, the longer side is cut to the shorter one and the
				// excess is kept in xSpare or ySpare. For example, wmap 500 and hmap 300 gives
				// wmap 300 and xSpare 200.
				if( this.bAxesScaleTogether )
				{
					if( hmap < wmap )
					{
						xSpare = (float)(wmap - hmap);
						wmap = hmap;
					}
					else if( wmap < hmap )
					{
						ySpare = (float)(hmap - wmap);
						hmap = wmap;
					}
				}

				// Both axes get their pixel span only after the legend, tick label and axis label
				// frames have been subtracted, so the maps always describe the area left for the
				// data.
				axis[ GetAxisID(PlotAxis.X) ].SetMap( wmap, xAxisInset );
				axis[ GetAxisID(PlotAxis.Y) ].SetMap( hmap, yAxisInset );

				// retry until the frame sizes settle
				if( nloop != 0
					|| ( fXAxisHt == this.ComputeXAxisFrameHeight()
					&& (overrideOriginX <= 0 || fYAxisWd == overrideOriginX )
					&& (overrideOriginX > 0 || fYAxisWd == this.ComputeYAxisFrameWidth()) ) ) break;
				nloop++;
			}

			if( bNotify )
				NotifyLayoutChanges();
		}

		/// <summary> Looks at the xAxisColor and apply's it to the x axis objects </summary>
		public Color XAxisColor
		{
			get { return xAxisColor; }
			set { xAxisColor = value; this.Invalidate(); }
		}
		/// <summary> Looks at the yAxisColor and apply's it to the y axis objects </summary>
		public Color YAxisColor
		{
			get { return yAxisColor; }
			set { yAxisColor = value; this.Invalidate(); }
		}

		/// <summary> Guard gap around x axis </summary>
		public float XAxisInset
		{
			get { return xAxisInset; }
			set
			{
				xAxisInset = value;
				// Clamped to 0 so the inset never widens the axis map beyond its span.
				if( this.xAxisInset < 0 ) this.xAxisInset = 0;
				this.RefreshDisplay( LayoutChange.Layout ); // trigger a relayout
			}
		}

		/// <summary> Guard gap around y axis </summary>
		public float YAxisInset
		{
			get { return yAxisInset; }
			set
			{
				yAxisInset = value;
				// Clamped to 0 for the same reason as the X inset.
				if( this.yAxisInset < 0 ) this.yAxisInset = 0;
				this.RefreshDisplay( LayoutChange.Layout ); // trigger a relayout
			}
		}

		private AxisAutoscaleDelegate _axisAutoscaleOverride;

		#endregion

		#region -- Painting -----------------------------------------------------

		protected bool bAxesScaleTogether = false;

		/// <summary>Paints the control</summary>
		/// <param name="grfS">The graphics context to paint on</param>
		public override void DoPaint( System.Drawing.Graphics grfS )
		{
			try
			{
				// get the drawing mode conditions correct
				grfS.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
				grfS.SmoothingMode = DrawingTools.GraphicsSmoothingMode;

				System.Drawing.RectangleF recClp;

				// The background lock is held while the off screen buffer is built, because a new
				// buffer is seeded from the background image.
				lock( bmpBackground )
				{
					// ensure we have a bitmap
					if( bmpBackground.image == null )
					{
						bmpBackground.image = new Bitmap( this.Width, this.Height, grfS );
						Graphics gBack = System.Drawing.Graphics.FromImage( bmpBackground.image );

						// cerate the background image
						RenderBackground( gBack );
						gBack.Dispose();
					}
					
					lock( bmpOffScreen )
					{
						Graphics gBuf = null;

						// do we have an offscreen buffer?
						if( bmpOffScreen.image != null )
						{
							gBuf = Graphics.FromImage( bmpOffScreen.image );
						}
						else
						{
							// create and initialize an offscreen buffer to draw on
							bmpOffScreen.image = new Bitmap( this.Width, this.Height, grfS );
							gBuf = Graphics.FromImage( bmpOffScreen.image );
						
							// set up the fastest and simplest drawing modes
							grfS.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
							grfS.SmoothingMode = DrawingTools.GraphicsSmoothingMode;

							// add the background image
							gBuf.DrawImage( bmpBackground.image, 0, 0 );

							// need to redraw the foreground so force a paint
							RenderForeground( gBuf );
						}

						if( gBuf != null ) gBuf.Dispose();

						// draw the off screen buffer
						grfS.DrawImage( bmpOffScreen.image, new System.Drawing.PointF( 0, 0 ) );
					}
				}
				// overlays
				recClp = grfS.ClipBounds;
				// Overlays, cursors and the zoom rectangle all lie inside the data area, so a
				// paint that does not reach it ends here.
				if( !recClp.IntersectsWith( dataArea ) ) return;
				grfS.SetClip( dataArea, System.Drawing.Drawing2D.CombineMode.Intersect );
				DrawActiveOverlays( grfS );

				// cursors
				grfS.SetClip( cursorArea, System.Drawing.Drawing2D.CombineMode.Replace );
				if( this.modeCursors != PlotCursorMode.Off )
					DrawCursors( grfS );

				// mouse drag area zoom
				if( mouseZoomDrag && ptMouseZoomLast.X != -1 )
				{
					lastAreaZoomRect = DrawingMath.NormalizeRectangle( ptMouseZoomStart, ptMouseZoomLast );
					// A horizontal only zoom stretches the rectangle down to the bottom of the
					// mouse data area, so the selected band covers the full plot height.
					if( areaZoom == AreaZoomMode.HorzOnly ) // promote rect to full height of the paint area
						lastAreaZoomRect.Height += rMouseDataArea.Bottom - lastAreaZoomRect.Bottom;

					// Create translucent rectangle.
					SolidBrush transPen = new SolidBrush( Color.FromArgb( 63, Color.Gray ) );
					grfS.FillRectangle( transPen, lastAreaZoomRect );
					transPen.Dispose();
				}
			}
			catch( Exception expnt )
			{
				Log( "- - - - - - - - - -" );
				Log( "Exception caught during OnPaint" );
				Log( expnt.ToString() );
			}
		}

		protected float harmCurStepHt = 0.8F;
		protected float harmCurMinHt = 3.0F;
		protected System.Drawing.Color colHarmCursor = Color.Black;
		protected bool harmCurTrackData = true;
		protected int harmCurCount = 0;

		protected float sideCurStepHt = 0.6F;
		protected float sideCurMinHt = 3.0F;
		protected System.Drawing.Color colSideCursor = Color.Black;
		protected bool sideCurTrackData = true;
		protected int sideCurCount = 0;

		#endregion

		protected bool bCanPanYAxis = true;
		protected bool bCanAutoscaleAxes = true;
		protected string sXAxisLabel = string.Empty;
		protected int nXAxisLabelLines = 1;
		protected string sYAxisLabel = string.Empty;
		protected int nYAxisLabelLines = 1;
		protected bool bShowXAxisTickLabels = true;
		protected bool bShowYAxisTickLabels = true;

		protected bool bAutoScaleYAxisToXAxisRange = false;
		protected bool _includedValsInAutoscaleYAxisToXAxisRange = false;
		protected PlotCursorFlagType harmCursorFlag = PlotCursorFlagType.Circle;
		protected PlotCursorFlagType sideCursorFlag = PlotCursorFlagType.Diamond;

	}
}
