/*
 * A Windows Forms control that shows the coordinates of three plot cursors (active, reference and
 * difference) as "(x,y)" or "(x,y,z)" text. Each group has a check box or icon beside it, and a
 * mode button sits next to the groups. Callers push values as strings through the Set*Values
 * methods. RecalcLayout turns the font, layout flags and child sizes into the rectangles and
 * points that RenderPane later draws into, so it must run before painting. UpdateCursorControls
 * copies the enabled flags and the cursor mode into the check boxes and both context menus. When a
 * SourcePlot is attached, user actions in those controls are forwarded to it: clearing cursors and
 * changing the mode.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{
	public class CursorDisplay : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Selects which image ReplaceBitmap swaps. The first three replace both the check box
		/// image and the picture box image of a group. The last three replace image list slots 0, 1
		/// and 2, which UpdateCursorControls assigns to the mode button as ImageIndex.
		/// </summary>
		public enum CursorDisplayBitmapType
		{
			Active,
			Reference,
			Difference,
			Normal,
			Harmonic,
			Sideband
		};

		/// <summary>
		/// May be null; every handler checks for null before forwarding a cursor clear or a mode
		/// change to the plot.
		/// </summary>
		private QuavirexPlot plotControlSource;
		// Properties
		/// <summary>
		/// The PlotControl, if any, which this display works in conjunction with.
		/// </summary>
		[
			Category ("Behavior"),
			Description ("The plot control which is associated with this cursor display.")
		]
		public QuavirexPlot SourcePlot
		{
			get { return plotControlSource; }
			set
			{
				plotControlSource = value;
				// Pulls the plot's current cursor mode into this display; with a null plot,
				// SynchronizeCursorControls returns early and the display keeps its own mode.
				SynchronizeCursorControls();
			}
		}

        /// <summary>
        /// Number of coordinates per cursor: above 2, RenderPane appends the Z value, and
        /// RecalcLayout reserves one measured coordinate width per dimension. The setter does not
        /// call RecalcLayout, so the widths follow on the next layout pass.
        /// </summary>
        public int Dimensions
		{
			get { return iDimensions; }
			set
			{
                if (iDimensions < 2 || iDimensions > 3)
                {
                    throw new ArgumentException("Invalid dimension count specified.");
                }
                iDimensions = value;
            }
		}

		/// <summary>
		/// True stacks the three cursor groups top to bottom; false places them side by side with
		/// the mode button to their right.
		/// </summary>
		private bool bVertical;
		/// <summary>
		/// Control whether or not the components are laid out vertically or horizontally.
		/// </summary>
		[
			Category ("Appearance"),
			Description ("How to arrange elements within the display. true for vertical, false for horizontal")
		]
		public bool VerticalLayout
		{
			get { return bVertical; }
			set
			{
				bVertical = value;
				RecalcLayout();
				Invalidate();
			}
		}

		/// <summary>
		/// True sizes each group to its measured content; false splits the client area into thirds
		/// after reserving room for the mode button.
		/// </summary>
		private bool bCompact = false;
		/// <summary>
		/// Control whether or not the components are grouped together or evenly spaced out.
		/// </summary>
		[
			Category ("Appearance"),
			Description ("true to keep display elements near each other.  false to have them fill the display area.")
		]
		public bool CompactLayout
		{
			get { return bCompact; }
			set
			{
				bCompact = value;
				RecalcLayout();
				Invalidate();
			}
		}

		/// <summary>
		/// Read only in the compact branches of RecalcLayout, so it has no effect when
		/// CompactLayout is false.
		/// </summary>
		private bool bCenter = true;
		/// <summary>
		/// Control whether or not the compacted components are centered or placed at the left/top of the container.
		/// </summary>
		[
			Category ("Appearance"),
			Description ("true to center compacted display elements.  false to place them at the left/top of the display area.")
		]
		public bool CenterLayout
		{
			get { return bCenter; }
			set
			{
				bCenter = value;
				RecalcLayout();
				Invalidate();
			}
		}

		/// <summary>
		/// When ShowControls is true, the picture boxes are hidden whatever ShowIcons says; icons
		/// only appear when the check boxes are off.
		/// </summary>
		private bool bShowControls = true;
		private bool bShowModeControl = true;
		private bool bShowIcons = true;

		/// <summary>
		/// Largest width and height among the visible check boxes, or else the picture boxes; the
		/// mode button adds only to the height. Both stay 0 when neither kind is shown, so groups
		/// then shrink to text only.
		/// </summary>
		private int iCtrlHeight = 0, iCtrlWidth = 0;
		/// <summary>
		/// Written at the end of RecalcLayout so a container can size the control to fit all three
		/// groups and the mode button.
		/// </summary>
		private int iMinWidth = 0, iMinHeight = 0;
		
		private bool bCenterItems = false;
		/// <summary>
		/// Center the cursor values within their display areas.
		/// </summary>
		[
			Category ("Appearance"),
			Description ("Center cursor values within their display areas.")
		]
		public bool CenterItems
		{
			get { return bCenterItems; }
			set { bCenterItems = value; Invalidate(); }
		}

		public int MinimumHeight
		{
			get { return iMinHeight; }
		}

		public int MinimumWidth
		{
			get { return iMinWidth; }
		}

		/// <summary>
		/// Stored as an alpha byte, 0 to 255, not as the 0 to 100 percentage that Opacity exposes.
		/// </summary>
		protected int alphaBkgnd = 255;
		/// <summary>
		/// Alpha-blend value with which the background is drawn.
		/// This is as a percentage between 0 and 100, where 0 is completely transparent, and 100 is completely opaque.
		/// </summary>
		[
			Category ("Appearance"),
			Description ("How opaque or transparent the control is. 0 is transparent, 100 is opaque")
		]
		public int Opacity
		{
			get
			{
				// Rounds to the nearest percent: alpha 128 gives 0.5 + 12800/255 = 50.7, returned
				// as 50; alpha 255 gives 100.5, clamped to 100.
				float val = 0.5F + 100 * alphaBkgnd / 255.0F;
				if (val > 100) val = 100;
				if (val < 0) val = 0;
				return (int)val;
			}

			set
			{
				// Truncates: 50 percent gives 12750/100 = 127.5, stored as 127, which reads back
				// as 50. A value of 150 gives 382, clamped to 255.
				int val = (int)((value * 255) / 100.0F);
				if (val > 255) val = 255;
				if (val < 0) val = 0;
				alphaBkgnd = val;
				// Setting BackColor raises OnBackColorChanged, which sees the alpha already
				// matches and passes the change on to the base class.
				Color c = Color.FromArgb(alphaBkgnd, BackColor);
				BackColor = c;
				Invalidate();
			}
		}

		/// <summary>
		/// The "On" flags decide whether a group's value text is drawn. The "Enabled" flags are the
		/// user-facing state mirrored into the check boxes and menu items by UpdateCursorControls.
		/// </summary>
		private bool bActOn = false;
		private bool bRefOn = false;
		private bool bDifOn = false;
		private bool bActiveEnabled;
		private bool bReferenceEnabled;
		private bool bDifferenceEnabled;
		public bool ActiveOn
		{
			get { return bActOn; }
		}
		/// <summary>
		/// UpdateCursorControls runs only when the enabled state actually changes, and it already
		/// invalidates; bRepaint forces a repaint even when nothing changed.
		/// </summary>
		public void ShowActive(bool bDisplay, bool bRepaint)
		{
			bActOn = bDisplay;
			if (bActiveEnabled != bActOn)
			{
				bActiveEnabled = bActOn;
				UpdateCursorControls();
			}
			if (bRepaint) Invalidate();
		}
		public bool ReferenceOn
		{
			get { return bRefOn; }
		}
		public void ShowReference(bool bDisplay, bool bRepaint)
		{
			bRefOn = bDisplay;
			if (bReferenceEnabled != bRefOn)
			{
				bReferenceEnabled = bRefOn;
				// While bDifMachesRef is set, showing or hiding the reference also shows or hides
				// the difference.
				if (bDifMachesRef)
				{
					bDifOn = bRefOn;
					bDifferenceEnabled = bReferenceEnabled;
				}
				UpdateCursorControls();
			}
			if (bRepaint) Invalidate();
		}
		public bool DifferenceOn
		{
			// Both flags are needed, matching the test RenderPane uses before drawing the
			// difference text.
			get { return (bDifOn && bDifferenceEnabled); }
		}
		public void ShowDifference(bool bDisplay, bool bRepaint)
		{
			// Hiding always applies. Showing applies only when the difference is already enabled:
			// with bDifferenceEnabled false, ShowDifference(true, ...) changes nothing except the
			// optional repaint.
			if (!bDisplay || bDifferenceEnabled)
			{
				bDifOn = bDisplay;
				if (bDifferenceEnabled != bDifOn)
				{
					bDifferenceEnabled = bDifOn;
					UpdateCursorControls();
				}
			}
			if (bRepaint) Invalidate();
		}
		[
			Category ("Appearance"),
			Description ("Display cursor controls.")
		]
		public bool ShowControls
		{
			get { return bShowControls; }
			set
			{
				bShowControls = value;
				RecalcLayout();
				Invalidate();
			}
		}
		[
			Category ("Appearance"),
			Description ("Display the cursor mode control.")
		]
		public bool ShowModeControl
		{
			get { return bShowModeControl; }
			set
			{
				bShowModeControl = value;
				RecalcLayout();
				Invalidate();
			}
		}
		[
			Category ("Appearance"),
			Description ("Display cursor value icons.")
		]
		public bool ShowIcons
		{
			get { return bShowIcons; }
			set
			{
				bShowIcons = value;
				RecalcLayout();
				Invalidate();
			}
		}

		private bool bShowContextMenu = true;
		/// <summary>
		/// Show the cursor control context menu.
		/// </summary>
		[
			Category ("Appearance"),
			Description ("Enable the cursor control context menu.")
		]
		public bool ShowContextMenu
		{
			get { return bShowContextMenu; }
			set
			{
				bShowContextMenu = value;
				// Swapping the ContextMenu property detaches the menu without discarding it, so
				// turning the option back on restores the same menu.
				if (bShowContextMenu)
				{
					ContextMenu = contextMenuMain;
				}
				else
				{
					ContextMenu = null;
				}
			}
		}
		public void ReplaceBitmap(CursorDisplayBitmapType type, Bitmap bmp)
		{
			switch (type)
			{
				case CursorDisplayBitmapType.Active:
					cbAct.Image = bmp;
					pbAct.Image = bmp;
					break;
				case CursorDisplayBitmapType.Reference:
					cbRef.Image = bmp;
					pbRef.Image = bmp;
					break;
				case CursorDisplayBitmapType.Difference:
					cbDif.Image = bmp;
					pbDif.Image = bmp;
					break;
				case CursorDisplayBitmapType.Normal:
					// Slot indexes must stay in step with the ImageIndex values chosen per mode in
					// UpdateCursorControls. The button is invalidated because changing the list
					// does not redraw it.
					imageList1.Images[0] = bmp;
					btnMode.Invalidate();
					break;
				case CursorDisplayBitmapType.Harmonic:
					imageList1.Images[1] = bmp;
					btnMode.Invalidate();
					break;
				case CursorDisplayBitmapType.Sideband:
					imageList1.Images[2] = bmp;
					btnMode.Invalidate();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// The cursor colours are used by RenderPane for both text and frames. Their setters do not
		/// invalidate, so a change shows on the next paint.
		/// </summary>
		private Color colAct = Color.Black;
		/// <summary>
		/// The color to use for drawing the active cursor.
		/// </summary>
		[
			Category ("Appearance"),
			Description ("The color to display active cursor values")
		]
		public Color ActiveColor
		{
			get { return colAct; }
			set { colAct = value; }
		}

		private Color colRef = Color.Black;
		/// <summary>
		/// The color to use for drawing the reference cursor.
		/// </summary>
		[
			Category ("Appearance"),
			Description ("The color to display reference cursor values")
		]
		public Color ReferenceColor
		{
			get { return colRef; }
			set { colRef = value; }
		}

		private Color colDif = Color.Black;
		/// <summary>
		/// The color to use for drawing the cursor difference display.
		/// </summary>
		[
			Category ("Appearance"),
			Description ("The color to display cursor value differences")
		]
		public Color DifferenceColor
		{
			get { return colDif; }
			set { colDif = value; }
		}

		private bool bShowFrames = false;
		/// <summary>
		/// Draw rectangular frames around cursor value displays.
		/// </summary>
		[
			Category ("Appearance"),
			Description ("Draw rectangular frames around cursor value dieplays")
		]
		public bool ShowFrames
		{
			get { return bShowFrames; }
			set { bShowFrames = value; Invalidate(); }
		}

		private bool bShowSeparator = false;
		/// <summary>
		/// Draw a line separating the cursor display from its parent window.
		/// </summary>
		[
			Category ("Appearance"),
			Description ("Draw a line separating the cursor display from its parent window.")
		]
		public bool ShowSeparator
		{
			get { return bShowSeparator; }
			set { bShowSeparator = value; Invalidate(); }
		}

		private Color colSep = Color.Black;
		/// <summary>
		/// The color to use for drawing the separator between the cursor display and its
		/// parent window.
		/// </summary>
		[
			Category ("Appearance"),
			Description ("The color of the separator line.")
		]
		public Color SeparatorColor
		{
			get { return colSep; }
			set { colSep = value; Invalidate(); }
		}

		private int iBorder = 2;		// space between items in display in any direction
		private int iSeparator = 2;		// space between cursor value displays in dimension groups

		/// <summary>
		/// Kept exactly as passed in and joined by RenderPane into "(X,Y)" or "(X,Y,Z)";
		/// ClearDisplay resets them to empty.
		/// </summary>
		private string sActX = string.Empty, sActY = string.Empty, sActZ = string.Empty;
		private string sRefX = string.Empty, sRefY = string.Empty, sRefZ = string.Empty;
		private string sDifX = string.Empty, sDifY = string.Empty, sDifZ = string.Empty;
		private int iDimensions = 2;			// how many dimensions of data to show per cursor

		/// <summary>
		/// Receiving values marks the active cursor as drawn and, if the active check box was off,
		/// turns it on through UpdateCursorControls.
		/// </summary>
		public void SetActiveValues(string sX, string sY, string sZ, bool bRepaint)
		{
			bActOn = true;
			sActX = sX;
			sActY = sY;
			sActZ = sZ;
			if (!bActiveEnabled)
			{
				bActiveEnabled = true;
				UpdateCursorControls();
			}
			if (bRepaint)
			{
				Invalidate();
			}
		}
		/// <summary>
		/// Like SetActiveValues, but enabling the reference also enables the difference while
		/// bDifMachesRef is set. It does not set bDifOn, so difference text still waits for
		/// SetDifferenceValues.
		/// </summary>
		public void SetReferenceValues(string sX, string sY, string sZ, bool bRepaint)
		{
			bRefOn = true;
			sRefX = sX;
			sRefY = sY;
			sRefZ = sZ;
			if (!bReferenceEnabled)
			{
				bReferenceEnabled = true;
				if (bDifMachesRef) { bDifferenceEnabled = bReferenceEnabled; }
				UpdateCursorControls();
			}
			if (bRepaint)
			{
				Invalidate();
			}
		}
		/// <summary>
		/// Sets bDifOn but not bDifferenceEnabled, so the text appears only once the difference is
		/// enabled through the reference, the check box or the menu.
		/// </summary>
		public void SetDifferenceValues(string sX, string sY, string sZ, bool bRepaint)
		{
			bDifOn = true;
			sDifX = sX;
			sDifY = sY;
			sDifZ = sZ;
			if (bRepaint)
			{
				Invalidate();
			}
		}

		/// <summary>
		/// UpdateCursorControls maps only Differential, Harmonic and Sideband to button images and
		/// menu checks; any other value gives ImageIndex -1 and no checked item.
		/// </summary>
		private PlotCursorMode modeCursors = PlotCursorMode.Differential;
		/// <summary>
		/// Gets or sets the current mode of the Cursor controller.
		/// </summary>
		[
			Category ("Behavior"),
			Description ("Current mode of cursors.")
		]
		public PlotCursorMode CursorMode
		{
			get { return modeCursors; }
			set
			{
				// Active and All are refused because neither can be shown by the mode button or
				// chosen from the mode menus.
				if( (value == PlotCursorMode.Active) || (value == PlotCursorMode.All))
				{
					throw new ArgumentException("Invalid cursor mode specified.");
				}

				modeCursors = value;
				UpdateCursorControls();
				Invalidate();
			}
		}

		/// <summary>
		/// Used as a bit set: UpdateAllowedCursorModes tests each of the three selectable modes
		/// with &amp; to enable or disable its menu items.
		/// </summary>
		private PlotCursorMode allowedCursorModes = PlotCursorMode.All;		// what display-mode changes are allowed?
		/// <summary>
		/// Gets or sets the allowed cursor modes.
		/// </summary>
		[
			Category ("Behavior"),
			Description ("Allowed (i.e. selectable) modes for cursors.")
		]
		public PlotCursorMode AllowedCursorModes
		{
			get { return allowedCursorModes; }
			set
			{
				allowedCursorModes = value;
				UpdateAllowedCursorModes();
			}
		}

		/// <summary>
		/// When true, every change to the reference enabled state is copied to the difference
		/// enabled state.
		/// </summary>
		private bool bDifMachesRef = true;
		/// <summary>
		/// Drops all values and hides all text, but leaves the enabled flags, check boxes and menus
		/// as they are, so new values reappear under the same settings.
		/// </summary>
		public void ClearDisplay()
		{
			bActOn = false;
			sActX = String.Empty;
			sActY = String.Empty;
			sActZ = String.Empty;

			bRefOn = false;
			sRefX = String.Empty;
			sRefY = String.Empty;
			sRefZ = String.Empty;

			bDifOn = false;
			sDifX = String.Empty;
			sDifY = String.Empty;
			sDifZ = String.Empty;

			Invalidate();
		}

		/// <summary>
		/// Measures the display font and positions the three groups and the mode button. It writes
		/// rAct, rRef, rDif and the control points used by RenderPane and the child controls, then
		/// updates the minimum size. DisplayFont must be set first because it is measured here.
		/// </summary>
		protected void RecalcLayout()
		{
			iCtrlHeight = 0;
			iCtrlWidth = 0;
			if( bShowControls)
			{
				iCtrlHeight = cbAct.Height;
				if( cbRef.Height > iCtrlHeight) iCtrlHeight = cbRef.Height;
				if( cbDif.Height > iCtrlHeight) iCtrlHeight = cbDif.Height;
				if( bShowModeControl)
				{
					if( btnMode.Height > iCtrlHeight) iCtrlHeight = btnMode.Height;
				}

				iCtrlWidth = cbAct.Width;
				if( cbRef.Width > iCtrlWidth) iCtrlWidth = cbRef.Width;
				if( cbDif.Width > iCtrlWidth) iCtrlWidth = cbDif.Width;
			}
			else if( bShowIcons)
			{
				iCtrlHeight = pbAct.Height;
				if( pbRef.Height > iCtrlHeight) iCtrlHeight = pbRef.Height;
				if( pbDif.Height > iCtrlHeight) iCtrlHeight = pbDif.Height;

				iCtrlWidth = pbAct.Width;
				if( pbRef.Width > iCtrlWidth) iCtrlWidth = pbRef.Width;
				if( pbDif.Width > iCtrlWidth) iCtrlWidth = pbDif.Width;
			}

			Graphics grfR = CreateGraphics();
			// Sample strings stand in for one coordinate with its comma and for the parentheses
			// with one extra character; their widths size compact groups and the minimum width.
			SizeF szTextSize = grfR.MeasureString("XXXXXX,", DisplayFont);
			int iCursorHeight = (int)szTextSize.Height;
			int iCoordWidth = (int)szTextSize.Width;
			szTextSize = grfR.MeasureString("X ()", DisplayFont);
			int iSampleNumWidth = (int)szTextSize.Width;
			grfR.Dispose();

			// Text width per group: with 2 dimensions, a coordinate width of 50 and a sample width
			// of 20, this is 2*50 + 20 = 120.
			int iMiscSpace = (iDimensions*iCoordWidth) + iSampleNumWidth;
			// Group thickness is the taller of the text and the controls, plus a border on each
			// side: text 12 high and controls 20 high with borders of 2 gives 24.
			int iGroupSpace = iBorder + iCursorHeight + iBorder;
			if( iCtrlHeight > iCursorHeight)
			{
				// control is taller, allow for it
				iGroupSpace = iBorder + iCtrlHeight + iBorder;
			}
            Rectangle r = ClientRectangle;
            if (bVertical)
            {
				int iWidth = r.Width - (2 * iBorder);
				int iGroupHeight, iTop;
				if (bCompact)
                {
					iGroupHeight = iGroupSpace + iSeparator;
					iTop = iBorder;
					if (bCenter)
					{
						// Centers the three groups: height 100 and iGroupHeight 26 give iTop = 2 +
						// (100 - 78)/2 = 13.
						iTop += (r.Height - (3 * iGroupHeight))/2;
					}

					// figure out position of group mode
					if (bShowControls && bShowModeControl)
					{
						if (bCenter)
						{
							// Moves the block up by half the mode button plus its gap, so that the
							// groups and the button below them are centered together.
							iTop -= (btnMode.Height + iSeparator)/2;
						}
                        pModeCtl = new Point((r.Width - btnMode.Width) / 2, iTop + (3 * iGroupHeight));
					}
				}
				else
				{
					// Non-compact: the whole height is shared. With height 120 and a 20-pixel
					// button, 120 - (2 + 20 + 2) = 96 remains, giving three groups of 32.
					iGroupHeight = r.Height;
					iTop = iBorder;
					// figure out position of group mode
					if( bShowControls && bShowModeControl) 
					{
                        pModeCtl = new Point((r.Width - btnMode.Width) / 2, iTop + iGroupHeight - iBorder - btnMode.Height);
						iGroupHeight -= iBorder + btnMode.Height + iSeparator;
					}

					// figure out how high to draw each item
					iGroupHeight /= 3;
				}
				// The control or icon is centered vertically in its group. The value rectangle
				// starts just right of the widest control and steps down by one group height per
				// cursor.
				Point pCtrl = new Point(iBorder, iTop + ((iGroupHeight - iCtrlHeight)/2)),
					pDisp = new Point(iBorder + iCtrlWidth + iSeparator, iTop);
				pActCtl = new Point(pCtrl.X, pCtrl.Y);
				rAct = new Rectangle(pDisp.X, pDisp.Y,
					iWidth - iSeparator - iCtrlWidth, iGroupHeight - (2 * iBorder));
				pCtrl.Y += iGroupHeight;		// move down to next group
				pDisp.Y += iGroupHeight;		// move down to next group
				pRefCtl = new Point(pCtrl.X, pCtrl.Y);
				rRef = new Rectangle(pDisp.X, pDisp.Y,
					iWidth - iSeparator - iCtrlWidth, iGroupHeight - (2 * iBorder));
				pCtrl.Y += iGroupHeight;		// move down to next group
				pDisp.Y += iGroupHeight;		// move down to next group
				pDifCtl = new Point(pCtrl.X, pCtrl.Y);
				rDif = new Rectangle(pDisp.X, pDisp.Y,
					iWidth - iSeparator - iCtrlWidth, iGroupHeight - (2 * iBorder));
            }
            else
            {
				int iHeight = r.Height - (2 * iBorder);
				int iGroupWidth, iLeft;
                if (bCompact)
                {
					// A compact group is the control width plus the text width, with a separator
					// after each.
					iGroupWidth = iCtrlWidth + iSeparator + iMiscSpace + iSeparator;
					iLeft = iBorder;
					if (bCenter)
					{
						iLeft += (r.Width - (3 * iGroupWidth))/2;
					}
		
					// figure out position of group mode
					if (bShowControls && bShowModeControl)
					{
						if (bCenter)
						{
							iLeft -= (btnMode.Width + iSeparator)/2;
						}
						// In compact mode the mode button follows directly after the third group.
						pModeCtl = new Point(iLeft + (3 * iGroupWidth), iBorder);
					}
                }
                else
                {
					iGroupWidth = r.Width;
					iLeft = iBorder;
					// figure out position of group mode
					if( bShowControls && bShowModeControl) 
					{
						// In spread mode the mode button is pinned to the right edge, and its
						// width plus a separator is removed before dividing by three.
						pModeCtl = new Point(r.Width - iBorder - btnMode.Width, iBorder);
						iGroupWidth -= btnMode.Width + iSeparator;
					}

					// figure out how wide to draw each item
					iGroupWidth /= 3;
				}
			
				// Horizontally, every control is centered on the full client height, and the value
				// rectangles span that height less the borders.
				Point pCtrl = new Point(iLeft, iBorder + ((r.Height - iCtrlHeight)/2)),
					pDisp = new Point(iLeft + iCtrlWidth + iSeparator, iBorder);
				pActCtl = new Point(pCtrl.X, pCtrl.Y);
				rAct = new Rectangle(pDisp.X, pDisp.Y,
					iGroupWidth - iSeparator - iCtrlWidth - (2 * iBorder), iHeight);
				pCtrl.X += iGroupWidth;		// move across to next group
				pDisp.X += iGroupWidth;		// move across to next group
				pRefCtl = new Point(pCtrl.X, pCtrl.Y);
				rRef = new Rectangle(pDisp.X, pDisp.Y,
					iGroupWidth - iSeparator - iCtrlWidth - (2 * iBorder), iHeight);
				pCtrl.X += iGroupWidth;		// move across to next group
				pDisp.X += iGroupWidth;		// move across to next group
				pDifCtl = new Point(pCtrl.X, pCtrl.Y);
				rDif = new Rectangle(pDisp.X, pDisp.Y,
					iGroupWidth - iSeparator - iCtrlWidth - (2 * iBorder), iHeight);
            }

			// Visibility follows the flags: check boxes when controls are shown, otherwise picture
			// boxes if icons are on. Both share the same computed positions.
			cbAct.Visible = bShowControls;
			cbRef.Visible = bShowControls;
			cbDif.Visible = bShowControls;
			btnMode.Visible = bShowControls && bShowModeControl;

			pbAct.Visible = !bShowControls && bShowIcons;
			pbRef.Visible = !bShowControls && bShowIcons;
			pbDif.Visible = !bShowControls && bShowIcons;

			cbAct.Location = pActCtl;
			cbRef.Location = pRefCtl;
			cbDif.Location = pDifCtl;
			btnMode.Location = pModeCtl;

			pbAct.Location = pActCtl;
			pbRef.Location = pRefCtl;
			pbDif.Location = pDifCtl;

			// Minimum size of the arrangement: vertically, with iGroupSpace 24 and borders and
			// separators of 2, height is 2 + 72 + 4 + 2 = 80, plus 22 when the mode button shows.
			if (bVertical)
			{
				iMinWidth = iBorder + iCtrlWidth + iSeparator + iMiscSpace + iBorder;
				iMinHeight = iBorder + 3 * iGroupSpace + (2 * iSeparator) + iBorder;
				if (bShowControls && bShowModeControl)
				{
					iMinHeight += iSeparator + btnMode.Height;
				}
			}
			else
			{
				iMinWidth = iBorder + 3 * (iCtrlWidth + iSeparator + iMiscSpace) + (2 * iSeparator) + iBorder;
				if( bShowControls && bShowModeControl)
				{
					iMinWidth += iSeparator + btnMode.Width;
				}
				iMinHeight = iGroupSpace;
			}
		}

		/// <summary>
		/// Recomputes before the base layout so that resizes and font changes reposition the
		/// children and rectangles before the next paint.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			RecalcLayout();
			base.OnLayout(e);
		}

		/// <summary>
		/// Forces the stored alpha onto any assigned back colour. The reassignment re-enters this
		/// method, where the alpha now matches, so the base handler runs exactly once with the
		/// corrected colour.
		/// </summary>
		protected override void OnBackColorChanged(EventArgs e)
		{
			if (BackColor.A != alphaBkgnd)
			{
				Color c = Color.FromArgb(alphaBkgnd, BackColor);
				BackColor = c;
				Invalidate();
			}
			else
			{
				base.OnBackColorChanged(e);
			}
		}

		/// <summary>
		/// Draws at offset 0 without icons, because the live check boxes or picture boxes already
		/// show their own images on the control.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics grfS = e.Graphics;
			RenderPane(grfS, 0, false);
		}

		/// <summary>
		/// Draws frames, separator, optional icons and value text onto any Graphics. iLeft shifts
		/// the whole pane horizontally. With bRenderIcons true, the picture boxes' images are read
		/// directly, so each needs an image.
		/// </summary>
		public virtual void RenderPane(Graphics grfS, int iLeft, bool bRenderIcons)
		{
			// Uses the text and smoothing settings shared through DrawingTools, so the text
			// matches other drawing that relies on them.
			grfS.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
			grfS.SmoothingMode = DrawingTools.GraphicsSmoothingMode;

			SolidBrush brActCol = new SolidBrush(colAct),
				brRefCol = new SolidBrush(colRef),
				brDifCol = new SolidBrush(colDif);
			Pen pnActCol = new Pen(colAct, 0),
				pnRefCol = new Pen(colRef, 0),
				pnDifCol = new Pen(colDif, 0);
			Pen pnSepCol = new Pen(colSep, 0);
			// Combined with the anchor point chosen below: Center alignment centers the text on
			// the rectangle's middle, while Near starts it iSeparator pixels inside the left edge.
			StringFormat sft = new StringFormat();
			if (bCenterItems)
			{
				sft.Alignment = StringAlignment.Center;
			}
			else
			{
				sft.Alignment = StringAlignment.Near;
			}
			sft.LineAlignment = StringAlignment.Center;

			int iX = iLeft, iY = 0;
			int iPlaceX = 0, iPlaceY = 0;

			if (bShowSeparator)
			{
                if (bVertical)
                {
                    // Vertical layouts draw the separator along the left edge; horizontal layouts
                    // draw it along the bottom edge. Both stop 2 pixels short of the ends.
                    grfS.DrawLine(pnSepCol, iX, iY + 2, iX, iY + Height - 2);
                }
                else
                {
                    grfS.DrawLine(pnSepCol, iX + 2, iY + Height - 1, iX + Width - 2, iY + Height - 1);
                }
			}

			Rectangle rFrame = Rectangle.Empty,
				rDisp = Rectangle.Empty;
			string s = string.Empty;
			SizeF szString = SizeF.Empty;
			Point p = Point.Empty;

			// Width reserved left of each value rectangle for its check box or icon, so frames and
			// drawn icons can reach back over that area.
			int iIconStart = iCtrlWidth + iSeparator + 2;

			rDisp = rAct;
			rDisp.Offset(iX, iY);
			// Shrinks the rectangle by one pixel on each side so the frame line lands inside the
			// computed group area.
			rDisp.Inflate(-1, -1);
			if (bShowFrames)
			{
				rFrame = rDisp;
				// Extends the frame leftward to enclose the control or icon area as well as the
				// text.
				rFrame.X -= iIconStart;
				rFrame.Width += iIconStart;
				grfS.DrawRectangle(pnActCol, rFrame);
			}
			if (bRenderIcons)
			{
				// Places the image near the left of the reserved area, centered vertically on the
				// value rectangle.
				iPlaceX = rDisp.Left - iIconStart + iSeparator;
				iPlaceY = ((rDisp.Top + rDisp.Bottom)/2) - (pbAct.Image.Height/2);
				grfS.DrawImage(pbAct.Image, iPlaceX, iPlaceY, pbAct.Image.Width, pbAct.Image.Height);
			}
			if (bActOn)
			{
				// With values "1" and "2" this builds "(1,2)", or "(1,2,3)" when three dimensions
				// are shown.
				s = "(" + sActX + "," + sActY;
				if (iDimensions > 2)
				{
					s += "," + sActZ;
				}
				s += ")";
				szString = grfS.MeasureString(s, DisplayFont);
				if (bCenterItems)
				{
					p = new Point(rDisp.X + (rDisp.Width/2), rDisp.Y + (rDisp.Height/2));
				}
				else
				{
					p = new Point(rDisp.X + iSeparator, rDisp.Y + (rDisp.Height/2));
				}
				grfS.DrawString(s, DisplayFont, brActCol, p, sft);
			}
			rDisp = rRef;
			rDisp.Offset(iX, iY);
			rDisp.Inflate(-1, -1);
			if (bShowFrames)
			{
				rFrame = rDisp;
				rFrame.X -= iIconStart;
				rFrame.Width += iIconStart;
				grfS.DrawRectangle(pnRefCol, rFrame);
			}
			if (bRenderIcons)
			{
				iPlaceX = rDisp.Left - iIconStart + iSeparator;
				iPlaceY = ((rDisp.Top + rDisp.Bottom)/2) - (pbRef.Image.Height/2);
				grfS.DrawImage(pbRef.Image, iPlaceX, iPlaceY, pbRef.Image.Width, pbRef.Image.Height);
			}
			if (bRefOn)
			{
				s = "(" + sRefX + "," + sRefY;
				if (iDimensions > 2)
				{
					s += "," + sRefZ;
				}
				s += ")";
				szString = grfS.MeasureString(s, DisplayFont);
				if (bCenterItems)
				{
					p = new Point(rDisp.X + (rDisp.Width/2), rDisp.Y + (rDisp.Height/2));
				}
				else
				{
					p = new Point(rDisp.X + iSeparator, rDisp.Y + (rDisp.Height/2));
				}
				grfS.DrawString(s, DisplayFont, brRefCol, p, sft);
			}
			rDisp = rDif;
			rDisp.Offset(iX, iY);
			rDisp.Inflate(-1, -1);
			if (bShowFrames)
			{
				rFrame = rDisp;
				rFrame.X -= iIconStart;
				rFrame.Width += iIconStart;
				grfS.DrawRectangle(pnDifCol, rFrame);
			}
			if (bRenderIcons)
			{
				iPlaceX = rDisp.Left - iIconStart + iSeparator;
				iPlaceY = ((rDisp.Top + rDisp.Bottom)/2) - (pbDif.Image.Height/2);
				grfS.DrawImage(pbDif.Image, iPlaceX, iPlaceY, pbDif.Image.Width, pbDif.Image.Height);
			}
			if (bDifOn && bDifferenceEnabled)			// show difference only if difference cursor is set
			{
				s = "(" + sDifX + "," + sDifY;
				if (iDimensions > 2)
				{
					s += "," + sDifZ;
				}
				s += ")";
				szString = grfS.MeasureString(s, DisplayFont);
				if (bCenterItems)
				{
					p = new Point(rDisp.X + (rDisp.Width/2), rDisp.Y + (rDisp.Height/2));
				}
				else
				{
					p = new Point(rDisp.X + iSeparator, rDisp.Y + (rDisp.Height/2));
				}
				grfS.DrawString(s, DisplayFont, brDifCol, p, sft);
			}

			// Brushes, pens and the format are created for every paint call and released here.
			brActCol.Dispose();
			brRefCol.Dispose();
			brDifCol.Dispose();
			pnActCol.Dispose();
			pnRefCol.Dispose();
			pnDifCol.Dispose();
			pnSepCol.Dispose();
			sft.Dispose();
		}

		/// <summary>
		/// Written by RecalcLayout and read by RenderPane; they stay empty until the first layout
		/// pass.
		/// </summary>
		private Rectangle rAct = Rectangle.Empty, rRef = Rectangle.Empty, rDif = Rectangle.Empty;
		private Point pActCtl = Point.Empty, pRefCtl = Point.Empty, pDifCtl = Point.Empty, pModeCtl = Point.Empty;

		/// <summary>
		/// Assigned in the constructor before the first RecalcLayout. The setter recalculates the
		/// layout but does not invalidate.
		/// </summary>
		private System.Drawing.Font displayFont = null;
		public System.Drawing.Font DisplayFont
		{
			get { return displayFont; }
			set
			{
                displayFont = value;
                RecalcLayout();
            }
		}

		private System.Windows.Forms.ContextMenu contextMenuMode;
		private System.Windows.Forms.CheckBox cbRef;
		private System.Windows.Forms.CheckBox cbAct;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.MenuItem miDdModeNormal;
		private System.Windows.Forms.MenuItem miDdModeHarmonic;
		private System.Windows.Forms.MenuItem miDdModeSideband;
		private ModeSelectButton btnMode;
		private System.Windows.Forms.ContextMenu contextMenuMain;
		private System.Windows.Forms.MenuItem miActiveCursor;
		private System.Windows.Forms.MenuItem miReferenceCursor;
		private System.Windows.Forms.MenuItem miMode;
		private System.Windows.Forms.MenuItem miModeNormal;
		private System.Windows.Forms.MenuItem miModeHarmonic;
		private System.Windows.Forms.MenuItem miModeSideband;
		private System.Windows.Forms.MenuItem miCursorDifference;
		private System.Windows.Forms.CheckBox cbDif;
		private System.Windows.Forms.PictureBox pbAct;
		private System.Windows.Forms.PictureBox pbRef;
		private System.Windows.Forms.PictureBox pbDif;
		/// <summary>
		/// Required designer variable.
		/// </summary>
        private System.ComponentModel.IContainer components;

		/// <summary>
		/// Order matters: children are created first, then the font RecalcLayout measures with. The
		/// styles enable self-painting with a translucent background, and setting BackColor applies
		/// the alpha through OnBackColorChanged. UpdateCursorControls then aligns the check boxes
		/// and menus with the initial flags.
		/// </summary>
		public CursorDisplay()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Font size is given in pixels, so the measured layout does not follow the display's
			// DPI setting.
			displayFont = new Font(Resources.CursorDisplay_DefaultFontFamily, 10.0f, FontStyle.Regular, GraphicsUnit.Pixel);

			RecalcLayout();
            SetStyle(System.Windows.Forms.ControlStyles.Selectable, false);	// because of its context menu,
			SetStyle(ControlStyles.UserPaint, true);						// it needs to be a paint-it-yourself,
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);		// transparency supporting,
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);				// no background clearing, control

			Color c = Color.FromArgb(alphaBkgnd, BackColor);
			BackColor = c;

			UpdateCursorControls();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CursorDisplay));
			this.contextMenuMode = new System.Windows.Forms.ContextMenu();
			this.miDdModeNormal = new System.Windows.Forms.MenuItem();
			this.miDdModeHarmonic = new System.Windows.Forms.MenuItem();
			this.miDdModeSideband = new System.Windows.Forms.MenuItem();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.cbRef = new System.Windows.Forms.CheckBox();
			this.cbAct = new System.Windows.Forms.CheckBox();
			this.cbDif = new System.Windows.Forms.CheckBox();
			this.btnMode = new QUAVIREX.Shared.Controls.ModeSelectButton();
			this.contextMenuMain = new System.Windows.Forms.ContextMenu();
			this.miActiveCursor = new System.Windows.Forms.MenuItem();
			this.miReferenceCursor = new System.Windows.Forms.MenuItem();
			this.miCursorDifference = new System.Windows.Forms.MenuItem();
			this.miMode = new System.Windows.Forms.MenuItem();
			this.miModeNormal = new System.Windows.Forms.MenuItem();
			this.miModeHarmonic = new System.Windows.Forms.MenuItem();
			this.miModeSideband = new System.Windows.Forms.MenuItem();
			this.pbAct = new System.Windows.Forms.PictureBox();
			this.pbRef = new System.Windows.Forms.PictureBox();
			this.pbDif = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// contextMenuMode
			// 
			this.contextMenuMode.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miDdModeNormal,
            this.miDdModeHarmonic,
            this.miDdModeSideband});
			this.contextMenuMode.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("contextMenuMode.RightToLeft")));
			// 
			// miDdModeNormal
			// 
			this.miDdModeNormal.Enabled = ((bool)(resources.GetObject("miDdModeNormal.Enabled")));
			this.miDdModeNormal.Index = 0;
			this.miDdModeNormal.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miDdModeNormal.Shortcut")));
			this.miDdModeNormal.ShowShortcut = ((bool)(resources.GetObject("miDdModeNormal.ShowShortcut")));
			this.miDdModeNormal.Text = resources.GetString("miDdModeNormal.Text");
			this.miDdModeNormal.Visible = ((bool)(resources.GetObject("miDdModeNormal.Visible")));
			this.miDdModeNormal.Click += new System.EventHandler(this.miDdModeNormal_Click);
			// 
			// miDdModeHarmonic
			// 
			this.miDdModeHarmonic.Enabled = ((bool)(resources.GetObject("miDdModeHarmonic.Enabled")));
			this.miDdModeHarmonic.Index = 1;
			this.miDdModeHarmonic.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miDdModeHarmonic.Shortcut")));
			this.miDdModeHarmonic.ShowShortcut = ((bool)(resources.GetObject("miDdModeHarmonic.ShowShortcut")));
			this.miDdModeHarmonic.Text = resources.GetString("miDdModeHarmonic.Text");
			this.miDdModeHarmonic.Visible = ((bool)(resources.GetObject("miDdModeHarmonic.Visible")));
			this.miDdModeHarmonic.Click += new System.EventHandler(this.miDdModeHarmonic_Click);
			// 
			// miDdModeSideband
			// 
			this.miDdModeSideband.Enabled = ((bool)(resources.GetObject("miDdModeSideband.Enabled")));
			this.miDdModeSideband.Index = 2;
			this.miDdModeSideband.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miDdModeSideband.Shortcut")));
			this.miDdModeSideband.ShowShortcut = ((bool)(resources.GetObject("miDdModeSideband.ShowShortcut")));
			this.miDdModeSideband.Text = resources.GetString("miDdModeSideband.Text");
			this.miDdModeSideband.Visible = ((bool)(resources.GetObject("miDdModeSideband.Visible")));
			this.miDdModeSideband.Click += new System.EventHandler(this.miDdModeSideband_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = ((System.Drawing.Size)(resources.GetObject("imageList1.ImageSize")));
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// cbRef
			// 
			this.cbRef.AccessibleDescription = resources.GetString("cbRef.AccessibleDescription");
			this.cbRef.AccessibleName = resources.GetString("cbRef.AccessibleName");
			this.cbRef.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("cbRef.Anchor")));
			this.cbRef.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("cbRef.Appearance")));
			this.cbRef.BackColor = System.Drawing.Color.Transparent;
			this.cbRef.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cbRef.BackgroundImage")));
			this.cbRef.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("cbRef.CheckAlign")));
			this.cbRef.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("cbRef.Dock")));
			this.cbRef.Enabled = ((bool)(resources.GetObject("cbRef.Enabled")));
			this.cbRef.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("cbRef.FlatStyle")));
			this.cbRef.Font = ((System.Drawing.Font)(resources.GetObject("cbRef.Font")));
			this.cbRef.Image = ((System.Drawing.Image)(resources.GetObject("cbRef.Image")));
			this.cbRef.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("cbRef.ImageAlign")));
			this.cbRef.ImageIndex = ((int)(resources.GetObject("cbRef.ImageIndex")));
			this.cbRef.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("cbRef.ImeMode")));
			this.cbRef.Location = ((System.Drawing.Point)(resources.GetObject("cbRef.Location")));
			this.cbRef.Name = "cbRef";
			this.cbRef.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("cbRef.RightToLeft")));
			this.cbRef.Size = ((System.Drawing.Size)(resources.GetObject("cbRef.Size")));
			this.cbRef.TabIndex = ((int)(resources.GetObject("cbRef.TabIndex")));
			this.cbRef.Text = resources.GetString("cbRef.Text");
			this.cbRef.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("cbRef.TextAlign")));
			this.cbRef.Visible = ((bool)(resources.GetObject("cbRef.Visible")));
			this.cbRef.CheckedChanged += new System.EventHandler(this.cbRef_CheckedChanged);
			// 
			// cbAct
			// 
			this.cbAct.AccessibleDescription = resources.GetString("cbAct.AccessibleDescription");
			this.cbAct.AccessibleName = resources.GetString("cbAct.AccessibleName");
			this.cbAct.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("cbAct.Anchor")));
			this.cbAct.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("cbAct.Appearance")));
			this.cbAct.BackColor = System.Drawing.Color.Transparent;
			this.cbAct.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cbAct.BackgroundImage")));
			this.cbAct.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("cbAct.CheckAlign")));
			this.cbAct.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("cbAct.Dock")));
			this.cbAct.Enabled = ((bool)(resources.GetObject("cbAct.Enabled")));
			this.cbAct.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("cbAct.FlatStyle")));
			this.cbAct.Font = ((System.Drawing.Font)(resources.GetObject("cbAct.Font")));
			this.cbAct.Image = ((System.Drawing.Image)(resources.GetObject("cbAct.Image")));
			this.cbAct.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("cbAct.ImageAlign")));
			this.cbAct.ImageIndex = ((int)(resources.GetObject("cbAct.ImageIndex")));
			this.cbAct.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("cbAct.ImeMode")));
			this.cbAct.Location = ((System.Drawing.Point)(resources.GetObject("cbAct.Location")));
			this.cbAct.Name = "cbAct";
			this.cbAct.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("cbAct.RightToLeft")));
			this.cbAct.Size = ((System.Drawing.Size)(resources.GetObject("cbAct.Size")));
			this.cbAct.TabIndex = ((int)(resources.GetObject("cbAct.TabIndex")));
			this.cbAct.Text = resources.GetString("cbAct.Text");
			this.cbAct.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("cbAct.TextAlign")));
			this.cbAct.Visible = ((bool)(resources.GetObject("cbAct.Visible")));
			this.cbAct.CheckedChanged += new System.EventHandler(this.cbAct_CheckedChanged);
			// 
			// cbDif
			// 
			this.cbDif.AccessibleDescription = resources.GetString("cbDif.AccessibleDescription");
			this.cbDif.AccessibleName = resources.GetString("cbDif.AccessibleName");
			this.cbDif.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("cbDif.Anchor")));
			this.cbDif.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("cbDif.Appearance")));
			this.cbDif.BackColor = System.Drawing.Color.Transparent;
			this.cbDif.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cbDif.BackgroundImage")));
			this.cbDif.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("cbDif.CheckAlign")));
			this.cbDif.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("cbDif.Dock")));
			this.cbDif.Enabled = ((bool)(resources.GetObject("cbDif.Enabled")));
			this.cbDif.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("cbDif.FlatStyle")));
			this.cbDif.Font = ((System.Drawing.Font)(resources.GetObject("cbDif.Font")));
			this.cbDif.Image = ((System.Drawing.Image)(resources.GetObject("cbDif.Image")));
			this.cbDif.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("cbDif.ImageAlign")));
			this.cbDif.ImageIndex = ((int)(resources.GetObject("cbDif.ImageIndex")));
			this.cbDif.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("cbDif.ImeMode")));
			this.cbDif.Location = ((System.Drawing.Point)(resources.GetObject("cbDif.Location")));
			this.cbDif.Name = "cbDif";
			this.cbDif.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("cbDif.RightToLeft")));
			this.cbDif.Size = ((System.Drawing.Size)(resources.GetObject("cbDif.Size")));
			this.cbDif.TabIndex = ((int)(resources.GetObject("cbDif.TabIndex")));
			this.cbDif.Text = resources.GetString("cbDif.Text");
			this.cbDif.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("cbDif.TextAlign")));
			this.cbDif.Visible = ((bool)(resources.GetObject("cbDif.Visible")));
			this.cbDif.CheckedChanged += new System.EventHandler(this.cbDif_CheckedChanged);
			// 
			// btnMode
			// 
			this.btnMode.AccessibleDescription = resources.GetString("btnMode.AccessibleDescription");
			this.btnMode.AccessibleName = resources.GetString("btnMode.AccessibleName");
			this.btnMode.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnMode.Anchor")));
			this.btnMode.ArrowColor = System.Drawing.SystemColors.ControlDark;
			this.btnMode.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnMode.BackgroundImage")));
			this.btnMode.ContextMenu = this.contextMenuMode;
			this.btnMode.DarkColor = System.Drawing.SystemColors.ControlDark;
			this.btnMode.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnMode.Dock")));
			this.btnMode.Enabled = ((bool)(resources.GetObject("btnMode.Enabled")));
			this.btnMode.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("btnMode.FlatStyle")));
			this.btnMode.Font = ((System.Drawing.Font)(resources.GetObject("btnMode.Font")));
			this.btnMode.Image = ((System.Drawing.Image)(resources.GetObject("btnMode.Image")));
			this.btnMode.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnMode.ImageAlign")));
			this.btnMode.ImageIndex = ((int)(resources.GetObject("btnMode.ImageIndex")));
			this.btnMode.ImageList = this.imageList1;
			this.btnMode.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnMode.ImeMode")));
			this.btnMode.LightColor = System.Drawing.SystemColors.ControlLightLight;
			this.btnMode.Location = ((System.Drawing.Point)(resources.GetObject("btnMode.Location")));
			this.btnMode.Name = "btnMode";
			this.btnMode.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnMode.RightToLeft")));
			this.btnMode.Size = ((System.Drawing.Size)(resources.GetObject("btnMode.Size")));
			this.btnMode.TabIndex = ((int)(resources.GetObject("btnMode.TabIndex")));
			this.btnMode.Text = resources.GetString("btnMode.Text");
			this.btnMode.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnMode.TextAlign")));
			this.btnMode.Visible = ((bool)(resources.GetObject("btnMode.Visible")));
			this.btnMode.Click += new System.EventHandler(this.btnMode_Click);
			// 
			// contextMenuMain
			// 
			this.contextMenuMain.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miActiveCursor,
            this.miReferenceCursor,
            this.miCursorDifference,
            this.miMode});
			this.contextMenuMain.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("contextMenuMain.RightToLeft")));
			// 
			// miActiveCursor
			// 
			this.miActiveCursor.Enabled = ((bool)(resources.GetObject("miActiveCursor.Enabled")));
			this.miActiveCursor.Index = 0;
			this.miActiveCursor.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miActiveCursor.Shortcut")));
			this.miActiveCursor.ShowShortcut = ((bool)(resources.GetObject("miActiveCursor.ShowShortcut")));
			this.miActiveCursor.Text = resources.GetString("miActiveCursor.Text");
			this.miActiveCursor.Visible = ((bool)(resources.GetObject("miActiveCursor.Visible")));
			this.miActiveCursor.Click += new System.EventHandler(this.miActiveCursor_Click);
			// 
			// miReferenceCursor
			// 
			this.miReferenceCursor.Enabled = ((bool)(resources.GetObject("miReferenceCursor.Enabled")));
			this.miReferenceCursor.Index = 1;
			this.miReferenceCursor.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miReferenceCursor.Shortcut")));
			this.miReferenceCursor.ShowShortcut = ((bool)(resources.GetObject("miReferenceCursor.ShowShortcut")));
			this.miReferenceCursor.Text = resources.GetString("miReferenceCursor.Text");
			this.miReferenceCursor.Visible = ((bool)(resources.GetObject("miReferenceCursor.Visible")));
			this.miReferenceCursor.Click += new System.EventHandler(this.miReferenceCursor_Click);
			// 
			// miCursorDifference
			// 
			this.miCursorDifference.Enabled = ((bool)(resources.GetObject("miCursorDifference.Enabled")));
			this.miCursorDifference.Index = 2;
			this.miCursorDifference.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miCursorDifference.Shortcut")));
			this.miCursorDifference.ShowShortcut = ((bool)(resources.GetObject("miCursorDifference.ShowShortcut")));
			this.miCursorDifference.Text = resources.GetString("miCursorDifference.Text");
			this.miCursorDifference.Visible = ((bool)(resources.GetObject("miCursorDifference.Visible")));
			this.miCursorDifference.Click += new System.EventHandler(this.miCursorDifference_Click);
			// 
			// miMode
			// 
			this.miMode.Enabled = ((bool)(resources.GetObject("miMode.Enabled")));
			this.miMode.Index = 3;
			this.miMode.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miModeNormal,
            this.miModeHarmonic,
            this.miModeSideband});
			this.miMode.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miMode.Shortcut")));
			this.miMode.ShowShortcut = ((bool)(resources.GetObject("miMode.ShowShortcut")));
			this.miMode.Text = resources.GetString("miMode.Text");
			this.miMode.Visible = ((bool)(resources.GetObject("miMode.Visible")));
			// 
			// miModeNormal
			// 
			this.miModeNormal.Enabled = ((bool)(resources.GetObject("miModeNormal.Enabled")));
			this.miModeNormal.Index = 0;
			this.miModeNormal.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miModeNormal.Shortcut")));
			this.miModeNormal.ShowShortcut = ((bool)(resources.GetObject("miModeNormal.ShowShortcut")));
			this.miModeNormal.Text = resources.GetString("miModeNormal.Text");
			this.miModeNormal.Visible = ((bool)(resources.GetObject("miModeNormal.Visible")));
			this.miModeNormal.Click += new System.EventHandler(this.miModeNormal_Click);
			// 
			// miModeHarmonic
			// 
			this.miModeHarmonic.Enabled = ((bool)(resources.GetObject("miModeHarmonic.Enabled")));
			this.miModeHarmonic.Index = 1;
			this.miModeHarmonic.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miModeHarmonic.Shortcut")));
			this.miModeHarmonic.ShowShortcut = ((bool)(resources.GetObject("miModeHarmonic.ShowShortcut")));
			this.miModeHarmonic.Text = resources.GetString("miModeHarmonic.Text");
			this.miModeHarmonic.Visible = ((bool)(resources.GetObject("miModeHarmonic.Visible")));
			this.miModeHarmonic.Click += new System.EventHandler(this.miModeHarmonic_Click);
			// 
			// miModeSideband
			// 
			this.miModeSideband.Enabled = ((bool)(resources.GetObject("miModeSideband.Enabled")));
			this.miModeSideband.Index = 2;
			this.miModeSideband.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miModeSideband.Shortcut")));
			this.miModeSideband.ShowShortcut = ((bool)(resources.GetObject("miModeSideband.ShowShortcut")));
			this.miModeSideband.Text = resources.GetString("miModeSideband.Text");
			this.miModeSideband.Visible = ((bool)(resources.GetObject("miModeSideband.Visible")));
			this.miModeSideband.Click += new System.EventHandler(this.miModeSideband_Click);
			// 
			// pbAct
			// 
			this.pbAct.AccessibleDescription = resources.GetString("pbAct.AccessibleDescription");
			this.pbAct.AccessibleName = resources.GetString("pbAct.AccessibleName");
			this.pbAct.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pbAct.Anchor")));
			this.pbAct.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pbAct.BackgroundImage")));
			this.pbAct.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pbAct.Dock")));
			this.pbAct.Enabled = ((bool)(resources.GetObject("pbAct.Enabled")));
			this.pbAct.Font = ((System.Drawing.Font)(resources.GetObject("pbAct.Font")));
			this.pbAct.Image = ((System.Drawing.Image)(resources.GetObject("pbAct.Image")));
			this.pbAct.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pbAct.ImeMode")));
			this.pbAct.Location = ((System.Drawing.Point)(resources.GetObject("pbAct.Location")));
			this.pbAct.Name = "pbAct";
			this.pbAct.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pbAct.RightToLeft")));
			this.pbAct.Size = ((System.Drawing.Size)(resources.GetObject("pbAct.Size")));
			this.pbAct.SizeMode = ((System.Windows.Forms.PictureBoxSizeMode)(resources.GetObject("pbAct.SizeMode")));
			this.pbAct.TabIndex = ((int)(resources.GetObject("pbAct.TabIndex")));
			this.pbAct.TabStop = false;
			this.pbAct.Text = resources.GetString("pbAct.Text");
			this.pbAct.Visible = ((bool)(resources.GetObject("pbAct.Visible")));
			// 
			// pbRef
			// 
			this.pbRef.AccessibleDescription = resources.GetString("pbRef.AccessibleDescription");
			this.pbRef.AccessibleName = resources.GetString("pbRef.AccessibleName");
			this.pbRef.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pbRef.Anchor")));
			this.pbRef.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pbRef.BackgroundImage")));
			this.pbRef.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pbRef.Dock")));
			this.pbRef.Enabled = ((bool)(resources.GetObject("pbRef.Enabled")));
			this.pbRef.Font = ((System.Drawing.Font)(resources.GetObject("pbRef.Font")));
			this.pbRef.Image = ((System.Drawing.Image)(resources.GetObject("pbRef.Image")));
			this.pbRef.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pbRef.ImeMode")));
			this.pbRef.Location = ((System.Drawing.Point)(resources.GetObject("pbRef.Location")));
			this.pbRef.Name = "pbRef";
			this.pbRef.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pbRef.RightToLeft")));
			this.pbRef.Size = ((System.Drawing.Size)(resources.GetObject("pbRef.Size")));
			this.pbRef.SizeMode = ((System.Windows.Forms.PictureBoxSizeMode)(resources.GetObject("pbRef.SizeMode")));
			this.pbRef.TabIndex = ((int)(resources.GetObject("pbRef.TabIndex")));
			this.pbRef.TabStop = false;
			this.pbRef.Text = resources.GetString("pbRef.Text");
			this.pbRef.Visible = ((bool)(resources.GetObject("pbRef.Visible")));
			// 
			// pbDif
			// 
			this.pbDif.AccessibleDescription = resources.GetString("pbDif.AccessibleDescription");
			this.pbDif.AccessibleName = resources.GetString("pbDif.AccessibleName");
			this.pbDif.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pbDif.Anchor")));
			this.pbDif.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pbDif.BackgroundImage")));
			this.pbDif.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pbDif.Dock")));
			this.pbDif.Enabled = ((bool)(resources.GetObject("pbDif.Enabled")));
			this.pbDif.Font = ((System.Drawing.Font)(resources.GetObject("pbDif.Font")));
			this.pbDif.Image = ((System.Drawing.Image)(resources.GetObject("pbDif.Image")));
			this.pbDif.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pbDif.ImeMode")));
			this.pbDif.Location = ((System.Drawing.Point)(resources.GetObject("pbDif.Location")));
			this.pbDif.Name = "pbDif";
			this.pbDif.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pbDif.RightToLeft")));
			this.pbDif.Size = ((System.Drawing.Size)(resources.GetObject("pbDif.Size")));
			this.pbDif.SizeMode = ((System.Windows.Forms.PictureBoxSizeMode)(resources.GetObject("pbDif.SizeMode")));
			this.pbDif.TabIndex = ((int)(resources.GetObject("pbDif.TabIndex")));
			this.pbDif.TabStop = false;
			this.pbDif.Text = resources.GetString("pbDif.Text");
			this.pbDif.Visible = ((bool)(resources.GetObject("pbDif.Visible")));
			// 
			// CursorDisplay
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ContextMenu = this.contextMenuMain;
			this.Controls.Add(this.btnMode);
			this.Controls.Add(this.pbDif);
			this.Controls.Add(this.pbRef);
			this.Controls.Add(this.pbAct);
			this.Controls.Add(this.cbDif);
			this.Controls.Add(this.cbAct);
			this.Controls.Add(this.cbRef);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "CursorDisplay";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.ResumeLayout(false);
		}

		#endregion Component Designer generated code

		#region Event Handlers
		/// <summary>
		/// Handles the user clicking the active check box, and also programmatic changes made by
		/// UpdateCursorControls. Turning it off asks the plot to clear its cursors.
		/// </summary>
		private void cbAct_CheckedChanged(object sender, System.EventArgs e)
		{
			bActiveEnabled = cbAct.Checked;
			if( !bActiveEnabled && plotControlSource != null) 
			{
				plotControlSource.ClearCursors(true);
			}

			UpdateCursorControls();
		}

		private void cbRef_CheckedChanged(object sender, System.EventArgs e)
		{
			bReferenceEnabled = cbRef.Checked;
			// Keeps the difference in step with the reference before UpdateCursorControls mirrors
			// the state.
			if (bDifMachesRef) { bDifferenceEnabled = bReferenceEnabled; }
			if( !bReferenceEnabled && plotControlSource != null) 
			{
				plotControlSource.ClearReferenceCursor();
			}

			UpdateCursorControls();
		}

		private void cbDif_CheckedChanged(object sender, System.EventArgs e)
		{
			bDifferenceEnabled = cbDif.Checked;

			UpdateCursorControls();
		}

		/// <summary>
		/// Toggles the difference state; the menu item is disabled by UpdateCursorControls whenever
		/// the reference is off.
		/// </summary>
		private void miCursorDifference_Click(object sender, System.EventArgs e)
		{
			bDifferenceEnabled = !bDifferenceEnabled;

			UpdateCursorControls();
		}

		private void miActiveCursor_Click(object sender, System.EventArgs e)
		{
			bActiveEnabled = !bActiveEnabled;
			if( !bActiveEnabled && plotControlSource != null) 
			{
				plotControlSource.ClearCursors(true);
			}

			UpdateCursorControls();
		}

		private void miReferenceCursor_Click(object sender, System.EventArgs e)
		{
			bReferenceEnabled = !bReferenceEnabled;
			if (bDifMachesRef) { bDifferenceEnabled = bReferenceEnabled; }
			if( !bReferenceEnabled && plotControlSource != null) 
			{
				plotControlSource.ClearReferenceCursor();
			}

			UpdateCursorControls();
		}
		/// <summary>
		/// Assigns the field directly instead of the CursorMode property, then pushes the new mode
		/// to the plot before refreshing the button image and menu checks.
		/// </summary>
		private void miModeNormal_Click(object sender, System.EventArgs e)
		{
			modeCursors = PlotCursorMode.Differential;
			if(plotControlSource != null) 
			{
				plotControlSource.CursorMode = modeCursors;
			}
			UpdateCursorControls();
		}

		private void miModeHarmonic_Click(object sender, System.EventArgs e)
		{
			modeCursors = PlotCursorMode.Harmonic;
			if(plotControlSource != null) 
			{
				plotControlSource.CursorMode = modeCursors;
			}
			UpdateCursorControls();
		}

		private void miModeSideband_Click(object sender, System.EventArgs e)
		{
			modeCursors = PlotCursorMode.Sideband;
			if(plotControlSource != null) 
			{
				plotControlSource.CursorMode = modeCursors;
			}
			UpdateCursorControls();
		}

		/// <summary>
		/// The "Dd" items belong to the drop-down menu shown by the mode button and have the same
		/// effect as the matching main context menu items.
		/// </summary>
		private void miDdModeNormal_Click(object sender, System.EventArgs e)
		{
			modeCursors = PlotCursorMode.Differential;
			if(plotControlSource != null) 
			{
				plotControlSource.CursorMode = modeCursors;
			}
			UpdateCursorControls();
		}

		private void miDdModeHarmonic_Click(object sender, System.EventArgs e)
		{
			modeCursors = PlotCursorMode.Harmonic;
			if(plotControlSource != null) 
			{
				plotControlSource.CursorMode = modeCursors;
			}
			UpdateCursorControls();
		}

		private void miDdModeSideband_Click(object sender, System.EventArgs e)
		{
			modeCursors = PlotCursorMode.Sideband;
			if(plotControlSource != null) 
			{
				plotControlSource.CursorMode = modeCursors;
			}
			UpdateCursorControls();
		}

		#endregion Event Handlers

		/// <summary>
		/// Mirrors mode and enabled state into the mode button, both menus and the check boxes, as
		/// a chain: reference shows checked only while active is on, and difference only while
		/// reference is on.
		/// </summary>
		private void UpdateCursorControls()
		{
			switch( modeCursors)
			{
				case PlotCursorMode.Differential:
					btnMode.ImageIndex = 0;
					break;
				case PlotCursorMode.Harmonic:
					btnMode.ImageIndex = 1;
					break;
				case PlotCursorMode.Sideband:
					btnMode.ImageIndex = 2;
					break;
				default:
					btnMode.ImageIndex = -1;
					break;
			}

			miModeNormal.Checked = (modeCursors == PlotCursorMode.Differential);
			miModeHarmonic.Checked = (modeCursors == PlotCursorMode.Harmonic);
			miModeSideband.Checked = (modeCursors == PlotCursorMode.Sideband);
			miDdModeNormal.Checked = (modeCursors == PlotCursorMode.Differential);
			miDdModeHarmonic.Checked = (modeCursors == PlotCursorMode.Harmonic);
			miDdModeSideband.Checked = (modeCursors == PlotCursorMode.Sideband);

			cbAct.Checked = bActiveEnabled;
			miActiveCursor.Checked = bActiveEnabled;
			if( bActiveEnabled) {
				cbRef.Checked = bReferenceEnabled;
				miReferenceCursor.Checked = bReferenceEnabled;
				if( bReferenceEnabled) {
					cbDif.Checked = bDifferenceEnabled;
					miCursorDifference.Checked = bDifferenceEnabled;
				} else {
					cbDif.Checked = false;
					miCursorDifference.Checked = false;
				}
			} else {
				// Setting cbRef.Checked to false here raises cbRef_CheckedChanged if it was
				// checked. That clears bReferenceEnabled and the plot's reference cursor, so
				// turning off the active cursor cascades to the reference.
				cbRef.Checked = false;
				miReferenceCursor.Checked = false;
				cbDif.Checked = false;
				miCursorDifference.Checked = false;
			}

			// The reference controls are usable only while the active cursor is enabled, and the
			// difference controls only while the reference is enabled.
			cbRef.Enabled = bActiveEnabled;
			miReferenceCursor.Enabled = bActiveEnabled;
			cbDif.Enabled = bReferenceEnabled;
			miCursorDifference.Enabled = bReferenceEnabled;

			Invalidate();
		}

		/// <summary>
		/// updates the cursor context menus to allow or disallow various control functions based on the
		/// allowed cursor mode value passed to the control
		/// </summary>
		private void UpdateAllowedCursorModes()
		{
			// Each menu item is enabled when its mode's bit is present in allowedCursorModes; the
			// check marks set by UpdateCursorControls are not changed.
			miModeNormal.Enabled = ((allowedCursorModes & PlotCursorMode.Differential) != 0);
			miModeHarmonic.Enabled = ((allowedCursorModes & PlotCursorMode.Harmonic) != 0);
			miModeSideband.Enabled = ((allowedCursorModes & PlotCursorMode.Sideband) != 0);
			miDdModeNormal.Enabled = ((allowedCursorModes & PlotCursorMode.Differential) != 0);
			miDdModeHarmonic.Enabled = ((allowedCursorModes & PlotCursorMode.Harmonic) != 0);
			miDdModeSideband.Enabled = ((allowedCursorModes & PlotCursorMode.Sideband) != 0);
		}

		private void btnMode_Click(object sender, System.EventArgs e)
		{
			// Opens the mode drop-down at the current mouse position, converted into the button's
			// client coordinates.
			contextMenuMode.Show(btnMode, btnMode.PointToClient(Control.MousePosition));
		}

		/// <summary>
		/// Synchronizes the cursor controls display to the cursor mode of the
		/// attached plot control.
		/// </summary>
		private void SynchronizeCursorControls()
		{
			// With no plot attached, the display keeps its current mode and controls untouched.
			if( plotControlSource == null)
			{
				return;
			}

			modeCursors = plotControlSource.CursorMode;

			UpdateCursorControls();
		}
	}
}
