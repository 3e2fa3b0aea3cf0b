/*
 * Draws the XY plot's cursors and its active overlays. RenderCursors is the entry point for
 * cursors. In single or differential mode it draws each listed cursor through DrawCursor. In
 * harmonic and sideband modes it picks out the active cursor (Reference null) and the reference
 * cursor, then steps along X from them, drawing repeated marks whose length shrinks geometrically.
 * DrawCursor maps a world coordinate to the screen, draws the flag and the lines split around it,
 * and stores the visible strips as the Cursor's Bounds region; the harmonic and sideband paths
 * also set Bounds directly.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
	public partial class QuavirexPlotXY : QuavirexPlot
	{
		/// <summary>
		/// Draws a cursor without keeping its hit-test region: a fresh Cursor receives the Bounds
		/// and is then discarded. The harmonic and sideband marks below use this form because they
		/// are not list cursors.
		/// </summary>
		protected void DrawCursor(Graphics grf, Pen cursPen, object[] coord, int iSet, PlotCursorFlagType flgType, PlotCursorFlagLocation flgLoc, float fSize)
		{
			Cursor cur = new Cursor();
			DrawCursor(grf, cursPen, coord, iSet, flgType, flgLoc, fSize, ref cur);
		}

		protected virtual void DrawCursor(Graphics grf, Pen cursPen, object[] coord, int iSet, PlotCursorFlagType flgType, PlotCursorFlagLocation flgLoc, float fSize, ref Cursor cur)
		{
			// sepFactor is the flag size, fs2 is half of it, and cs2 is half the requested length
			// fSize, so each line reaches cs2 beyond the gap on its side of the flag.
			float sepFactor = CursorFlagSize;
			float fs2 = sepFactor / 2.0f;
			float cs2 = fSize / 2.0f;
			// coord is read through axisDataIndex, so the X, Y and third values come from
			// whichever data columns are mapped to each axis.
			PointF pf = WorldToScreen(iSet, coord[axisDataIndex[0]], coord[axisDataIndex[1]], coord[axisDataIndex[2]]);
			// Shifts the centre by half a flag so the flag sits above or below the data point; the
			// lines are centred on the shifted point as well.
			if (flgLoc == PlotCursorFlagLocation.Above)
				pf.Y -= fs2;
			else if (flgLoc == PlotCursorFlagLocation.Below)
				pf.Y += fs2;
			if (flgType != PlotCursorFlagType.NoFlag)
				DrawCursorFlag(grf, cursPen, pf, flgType, sepFactor);

			// The vertical strip is one flag wide and runs from pf.Y - fs2 - sepSz - cs2 to the
			// same distance below. For example, flag 10, sepSz 2 and fSize 40 give a height of 10
			// + 4 + 40 = 54, from pf.Y - 27 to pf.Y + 27. Intersecting with cursorArea trims the
			// strip, and a cursor wholly outside the area gives an empty rectangle.
			RectangleF rfv = new RectangleF(pf.X - fs2, pf.Y - fs2 - sepSz - cs2, sepFactor, sepFactor + 2f * sepSz + 2f * cs2);
			rfv.Intersect(cursorArea);

			// rfh stays Empty when the crosshair is off, so only the vertical strip counts toward
			// drawing and Bounds.
			RectangleF rfh = RectangleF.Empty;
			if (cursorCrosshair)
			{
				rfh = new RectangleF(pf.X - fs2 - sepSz - cs2, pf.Y - fs2, sepFactor + 2f * sepSz + 2f * cs2, sepFactor);
				rfh.Intersect(cursorArea);
			}

			// Nothing is visible, so Bounds is cleared and no region from an earlier draw is left
			// behind.
			if (rfv.IsEmpty && rfh.IsEmpty)
			{
				if (cur != null)
					cur.Bounds = null;
			}
			else
			{
				if (cur != null)
				{
					// Bounds is rebuilt on each draw as the union of whichever strips are still
					// non-empty after clipping.
					cur.Bounds = null;
					if (!rfv.IsEmpty)
						cur.Bounds = new Region(rfv);
					if (!rfh.IsEmpty)
					{
						if (cur.Bounds == null)
							cur.Bounds = new Region(rfh);
						else
							cur.Bounds.Union(new Region(rfh));
					}
				}

				// Draw vertical line.
				if (!rfv.IsEmpty)
				{
					// Each half starts sepSz beyond the flag edge, which leaves a gap around the
					// flag, and ends at the clipped strip edge, so the line never extends past
					// cursorArea.
					grf.DrawLine(cursPen, pf.X, pf.Y - fs2 - sepSz, pf.X, rfv.Top);
					grf.DrawLine(cursPen, pf.X, pf.Y + fs2 + sepSz, pf.X, rfv.Bottom);
				}

				// Draw horizontal line.
				if (!rfh.IsEmpty)
				{
					grf.DrawLine(cursPen, pf.X - fs2 - sepSz, pf.Y, rfh.Left, pf.Y);
					grf.DrawLine(cursPen, pf.X + fs2 + sepSz, pf.Y, rfh.Right, pf.Y);
				}
			}
		}

		/// <summary>
		/// Each entry in list is a Cursor; one whose Reference is null is treated as an active
		/// cursor, and any other as a reference cursor.
		/// </summary>
		protected virtual void RenderCursors(Graphics grf, ArrayList list, PlotCursorMode mode)
		{
			Cursor cur = null;
			RectangleF rfr = RectangleF.Empty;
			PointF pf = PointF.Empty;
			object[] vl = new object[3];
			object[] refCoord = new object[3];
			int i;

			if (mode == PlotCursorMode.Off || list.Count <= 0)
				return;

			// Draw cursors.
			float sepFactor = CursorFlagSize;
			float fs2 = sepFactor / 2.0f;
			// fLen is the full cursor line length in pixels. For example, cursorLineLength 0.25
			// with a 200-pixel-high dataArea gives 2 * 0.25 * 200 = 100.
			float fLen = 2.0f * cursorLineLength * dataArea.Height;

			// Settings are copied into locals once per render.
			PlotCursorFlagType actLabel = actCursorFlag;
			PlotCursorFlagType refLabel = refCursorFlag;
			PlotCursorFlagType harmLabel = harmCursorFlag;
			PlotCursorFlagType sideLabel = sideCursorFlag;
			PlotCursorFlagLocation flgLoc = flagLocation;

			bool harmUseRef = harmUseRefCursor;

			if (mode == PlotCursorMode.Single || mode == PlotCursorMode.Differential)	// Single or differential
			{
				// The pen is shared by every cursor in this mode and disposed after the loop.
				Pen aqua = new Pen(colCursor, (float)_lineWidthCursor);
				for (int c = 0; c < list.Count; c++)
				{
					cur = (Cursor)list[c];
					cur.GetValues(out i, out vl[0], out vl[1], out vl[2]);
					PlotCursorFlagType flg;
					if (cur.Reference == null)
						flg = actLabel;
					else
						flg = refLabel;

					// Clips to the cursor's own data set area, enlarged by one flag size on each
					// side so flags at the edge are not cut off.
					rfr = GetDataArea(i);
					rfr.Inflate(sepFactor, sepFactor);
					grf.SetClip(rfr, System.Drawing.Drawing2D.CombineMode.Replace);

					DrawCursor(grf, aqua, vl, i, flg, flgLoc, fLen, ref cur);
				}
				aqua.Dispose();
				// Restores the clip to the whole cursor area after the per-data-set clipping.
				grf.SetClip(cursorArea, System.Drawing.Drawing2D.CombineMode.Replace);
			}
			else	// Sideband or harmonic
			{
				// Only one active and one reference cursor are used. If the list has several of a
				// kind, the last one wins.
				Cursor actCursor = null;
				Cursor refCursor = null;
				int iAct = 0, iRef = 0;
				DataSet actDataSet = null, refDataSet = null;

				// Each cursor's Bounds is cleared here, so the only regions left afterwards are
				// the ones the drawing below sets.
				for (int c = 0; c < list.Count; c++)
				{
					Cursor curs = (Cursor)list[c];
					if (curs.Reference == null)
					{
						actCursor = curs;
						curs.GetValues(out iAct, out vl[0], out vl[1], out vl[2]);
						curs.Bounds = null;
						actDataSet = dataSetList[iAct];
					}
					else
					{
						refCursor = curs;
						curs.GetValues(out iRef, out refCoord[0], out refCoord[1], out refCoord[2]);
						curs.Bounds = null;
						refDataSet = dataSetList[iRef];
					}
				}
				// Spacing is measured on the active trace, so a reference cursor on a different
				// trace is handled as if it were on the active one, and refDataSet is switched to
				// match.
				if ((mode == PlotCursorMode.Sideband || mode == PlotCursorMode.Harmonic) && actCursor != null && refCursor != null && iAct != iRef)
				{
					Log("QuavirexPlotXY.RenderCursors:  Sideband (or harmonic useRef) cursor mode with mismatched traces");
					iRef = iAct;
					refDataSet = actDataSet;
				}

				object[] refVl = new object[3];

				// With no active cursor, iAct stays 0, so the clip uses the first data set's area.
				rfr = GetDataArea(iAct);
				rfr.Inflate(sepFactor, sepFactor);
				grf.SetClip(rfr, System.Drawing.Drawing2D.CombineMode.Replace);

				if (mode == PlotCursorMode.Harmonic && actCursor != null)
				{
					Pen teal = new Pen(colHarmCursor, (float)_lineWidthCursor);

					// These are the harmonic settings: period, mark count limit (0 or less means
					// none), length multiplier per step, minimum length and data tracking.
					object hcp = harmCurPeriod;
					int hcc = harmCurCount;
					float hcm = harmCurStepHt;
					float hch = harmCurMinHt;
					bool hct = harmCurTrackData;

					float cLen = fLen;
					int hcCur = 0;

					// The reference cursor is drawn first. With tracking on, it follows its data
					// point like a normal cursor. Otherwise it is a fixed-length line rising from
					// the bottom of dataArea with its flag at the bottom, and its Bounds is that
					// column clipped to dataArea.
					if (refCursor != null)
					{
						pf = WorldToScreen(iRef, refCoord[axisDataIndex[0]], refCoord[axisDataIndex[1]], refCoord[axisDataIndex[2]]);
						if (hct)
							DrawCursor(grf, teal, refCoord, iRef, refLabel, flgLoc, cLen, ref refCursor);
						else
						{
							if (refLabel != PlotCursorFlagType.NoFlag)
								DrawCursorFlag(grf, teal, pf.X, dataArea.Bottom - fs2, refLabel, sepFactor);
							grf.DrawLine(teal, pf.X, dataArea.Bottom - sepFactor - sepSz, pf.X, dataArea.Bottom - sepFactor - sepSz - cLen);

							RectangleF hclr = new RectangleF(pf.X - fs2, dataArea.Bottom - cLen, sepFactor, cLen);
							hclr.Intersect(dataArea);
							refCursor.Bounds = new Region(hclr);
						}
					}

					// The active cursor is drawn the same way as the reference cursor above.
					pf = WorldToScreen(iAct, vl[axisDataIndex[0]], vl[axisDataIndex[1]], vl[axisDataIndex[2]]);
					if (hct)
						DrawCursor(grf, teal, vl, iAct, actLabel, flgLoc, cLen, ref actCursor);
					else
					{
						if (actLabel != PlotCursorFlagType.NoFlag)
							DrawCursorFlag(grf, teal, pf.X, dataArea.Bottom - fs2, actLabel, sepFactor);
						grf.DrawLine(teal, pf.X, dataArea.Bottom - sepFactor - sepSz, pf.X, dataArea.Bottom - sepFactor - sepSz - cLen);

						RectangleF hcla = new RectangleF(pf.X - fs2, dataArea.Bottom - cLen, sepFactor, cLen);
						hcla.Intersect(dataArea);
						actCursor.Bounds = new Region(hcla);
					}

					// On a frequency axis, the step is whatever axis[0].GetDifference returns for
					// the active X with a null second value. The step is converted out of the data
					// set's transform, added each pass to the untransformed position, and
					// converted back for the mark's data value.
					if (axis[0].GetType().FullName == typeof(FrequencyAxis).FullName)
					{
						object difObj = axis[0].GetDifference(vl[axisDataIndex[0]], null);
						object actObj = vl[axisDataIndex[0]];
						difObj = actDataSet.data.UntransformValue(axisDataIndex[0], difObj);
						object chkObj = actDataSet.data.UntransformValue(axisDataIndex[0], actObj);
						// The loop stops when a step does not move the mark a pixel or when the
						// count is reached. The test uses hcc - 1 because the active cursor counts
						// as the first mark; for example, hcc 5 draws at most four further marks
						// (hcCur 0 to 3).
						while (pf.X <= dataArea.Right)
						{
							float pfX = pf.X;
							chkObj = axis[axisDataIndex[0]].AdjustValue(chkObj, difObj, true);
							actObj = actDataSet.data.TransformValue(axisDataIndex[0], chkObj);
							pf.X = AxisScaleWorldToScreen(PlotAxis.X, iAct, chkObj);
							if (pfX == pf.X || hcc > 0 && hcCur >= hcc - 1)
								break;

							// Each mark is hcm times the previous length; for example, 100 with
							// hcm 0.8 gives 80, 64, 51.2 and so on.
							cLen = hcm * cLen;
							// With tracking, the mark sits on the trace amplitude at that X. Where
							// GetAmplitudeAt returns null, the mark is skipped but still counted.
							if (hct)
							{
								refVl[0] = actObj;
								refVl[1] = GetAmplitudeAt(iAct, chkObj);

								if (refVl[1] != null)
								{
									refVl[1] = axis[axisDataIndex[1]].ScaleValue(refVl[1]);
									DrawCursor(grf, teal, refVl, iAct, harmLabel, flgLoc, cLen);
								}
							}
							else
							{
								if (harmLabel != PlotCursorFlagType.NoFlag)
									DrawCursorFlag(grf, teal, pf.X, dataArea.Bottom - fs2, harmLabel, sepFactor);
								grf.DrawLine(teal, pf.X, dataArea.Bottom - sepFactor - sepSz, pf.X, dataArea.Bottom - sepFactor - sepSz - cLen);
							}
							hcCur++;
						}
					}
					else if ((harmUseRef && refCursor != null) || hcp != null)
					{
						// Off a frequency axis, the spacing is either the X distance between the
						// active and reference cursors (harmUseRef) or the fixed harmCurPeriod.
						// Marks are then stepped out to the left and afterwards to the right of
						// the active cursor.
						object hcInterval = null;
						// refpf starts 10 pixels left of dataArea, so when there is no reference
						// cursor, no mark inside dataArea is taken for it.
						PointF refpf = new PointF((float)(dataArea.Left - 10), (float)(dataArea.Bottom - 10));

						if (refCursor != null)
						{
							// Draw fundamental refCursor.
							refpf = WorldToScreen(iRef, refCoord[axisDataIndex[0]], refCoord[axisDataIndex[1]], refCoord[axisDataIndex[2]]);
							// When the reference sets the spacing, it is not drawn here. It is
							// drawn inside the loops when a harmonic lands within a pixel of it.
							if (!harmUseRef)
							{
								if (hct)
									DrawCursor(grf, teal, refCoord, iRef, refLabel, flgLoc, cLen, ref refCursor);
								else
								{
									if (refLabel != PlotCursorFlagType.NoFlag)
										DrawCursorFlag(grf, teal, refpf.X, dataArea.Bottom - fs2, refLabel, sepFactor);
									grf.DrawLine(teal, refpf.X, dataArea.Bottom - sepFactor - sepSz, refpf.X, dataArea.Bottom - sepFactor - sepSz - cLen);

									RectangleF hclr = new RectangleF(refpf.X - fs2, dataArea.Bottom - cLen, sepFactor, cLen);
									hclr.Intersect(dataArea);
									refCursor.Bounds = new Region(hclr);
								}
							}
						}
						if (harmUseRef && refCursor != null)
						{
							// Use reference trace and fundamental cursor to determine harmonic spacing.
							refpf = WorldToScreen(iRef, refCoord[axisDataIndex[0]], refCoord[axisDataIndex[1]], refCoord[axisDataIndex[2]]);
							// GetDifference of the active and reference X gives the spacing, which
							// is converted out of the data set's transform so stepping happens in
							// untransformed units.
							hcInterval = axis[0].GetDifference(vl[axisDataIndex[0]], refCoord[axisDataIndex[0]]);
							hcInterval = actDataSet.data.UntransformValue(axisDataIndex[0], hcInterval);
						}
						else
							hcInterval = hcp;

						// Left harmonics.
						PointF savepf = pf;
						// The left pass changes pf and cLen, so savepf and saveLen let the right
						// pass restart from the active cursor at the original length.
						float saveLen = cLen;
						object loActObj = vl[axisDataIndex[0]];
						object loChkObj = actDataSet.data.UntransformValue(axisDataIndex[0], loActObj);
						// Each pass steps the untransformed X down by hcInterval. The left pass
						// stops when a mark leaves dataArea, when hcc marks are drawn, or when the
						// length drops below hch with no harmonic flag to show.
						while (pf.X >= dataArea.Left)
						{
							float pfX = pf.X;
							loChkObj = axis[axisDataIndex[0]].AdjustValue(loChkObj, hcInterval, false);
							loActObj = actDataSet.data.TransformValue(axisDataIndex[0], loChkObj);
							pf.X = AxisScaleWorldToScreen(PlotAxis.X, iAct, loChkObj);
							if (pf.X < dataArea.Left)
								break;

							if (hcc > 0 && hcCur >= hcc)
								break;
							cLen = hcm * cLen;
							if (harmLabel == PlotCursorFlagType.NoFlag && cLen < hch)
								break;

							if (hct)
							{
								refVl[0] = loActObj;
								refVl[1] = GetAmplitudeAt(iAct, loChkObj);

								if (refVl[1] != null)
								{
									refVl[1] = axis[axisDataIndex[1]].ScaleValue(refVl[1]);
									// A mark within one pixel of the reference is drawn as the
									// reference cursor at full length fLen and receives its
									// Bounds. Decrementing hcCur cancels the increment below, so
									// it does not use up a harmonic.
									if (Math.Abs(refpf.X - pf.X) <= 1.0f)
									{
										DrawCursor(grf, teal, refVl, iAct, refLabel, flgLoc, fLen, ref refCursor);
										hcCur--;
									}
									else
										DrawCursor(grf, teal, refVl, iAct, harmLabel, flgLoc, cLen);
								}
							}
							else
							{
								// The untracked form of the same reference match sets
								// refCursor.Bounds directly.
								if (Math.Abs(refpf.X - pf.X) <= 1.0f)
								{
									if (refCursorFlag != PlotCursorFlagType.NoFlag)
										DrawCursorFlag(grf, teal, pf.X, dataArea.Bottom - fs2, refLabel, sepFactor);
									grf.DrawLine(teal, pf.X, dataArea.Bottom - sepFactor - sepSz, pf.X, dataArea.Bottom - sepFactor - sepSz - fLen);

									RectangleF hclr = new RectangleF(pf.X - fs2, dataArea.Bottom - fLen, sepFactor, cLen);
									hclr.Intersect(dataArea);
									refCursor.Bounds = new Region(hclr);

									hcCur--;
								}
								else
								{
									if (harmCursorFlag != PlotCursorFlagType.NoFlag)
										DrawCursorFlag(grf, teal, pf.X, dataArea.Bottom - fs2, harmLabel, sepFactor);
									grf.DrawLine(teal, pf.X, dataArea.Bottom - sepFactor - sepSz, pf.X, dataArea.Bottom - sepFactor - sepSz - cLen);
								}
							}

							hcCur++;
							// This is checked after drawing: a step that leaves pf.X unchanged
							// ends the pass, so a zero or sub-pixel interval cannot loop forever.
							if (pfX == pf.X)
								break;
						}

						// Right harmonics.
						cLen = saveLen;
						// The right pass mirrors the left one, stepping upward (AdjustValue with
						// true), with a fresh count and the saved length.
						pf = savepf;
						hcCur = 0;
						loActObj = vl[axisDataIndex[0]];
						loChkObj = actDataSet.data.UntransformValue(axisDataIndex[0], loActObj);
						// The right pass ends when a mark passes dataArea.Right, under the same
						// count, length and no-movement stops as the left pass.
						while (pf.X <= dataArea.Right)
						{
							float pfX = pf.X;
							loChkObj = axis[axisDataIndex[0]].AdjustValue(loChkObj, hcInterval, true);
							loActObj = actDataSet.data.TransformValue(axisDataIndex[0], loChkObj);
							pf.X = AxisScaleWorldToScreen(PlotAxis.X, iAct, loChkObj);
							if (pf.X > dataArea.Right)
								break;

							if (hcc > 0 && hcCur >= hcc)
								break;
							cLen = hcm * cLen;
							if (harmLabel == PlotCursorFlagType.NoFlag && cLen < hch)
								break;

							if (hct)
							{
								refVl[0] = loActObj;
								refVl[1] = GetAmplitudeAt(iAct, loChkObj);

								if (refVl[1] != null)
								{
									refVl[1] = axis[axisDataIndex[1]].ScaleValue(refVl[1]);
									if (Math.Abs(refpf.X - pf.X) <= 1.0f)
									{
										DrawCursor(grf, teal, refVl, iAct, refLabel, flgLoc, fLen, ref refCursor);
										hcCur--;
									}
									else
										DrawCursor(grf, teal, refVl, iAct, harmLabel, flgLoc, cLen);
								}
							}
							else
							{
								if (Math.Abs(refpf.X - pf.X) <= 1.0f)
								{
									if (refLabel != PlotCursorFlagType.NoFlag)
										DrawCursorFlag(grf, teal, pf.X, dataArea.Bottom - fs2, refLabel, sepFactor);
									grf.DrawLine(teal, pf.X, dataArea.Bottom - sepFactor - sepSz, pf.X, dataArea.Bottom - sepFactor - sepSz - fLen);

									RectangleF hclr = new RectangleF(pf.X - fs2, dataArea.Bottom - fLen, sepFactor, cLen);
									hclr.Intersect(dataArea);
									refCursor.Bounds = new Region(hclr);

									hcCur--;
								}
								else
								{
									if (harmCursorFlag != PlotCursorFlagType.NoFlag)
										DrawCursorFlag(grf, teal, pf.X, dataArea.Bottom - fs2, harmLabel, sepFactor);
									grf.DrawLine(teal, pf.X, dataArea.Bottom - sepFactor - sepSz, pf.X, dataArea.Bottom - sepFactor - sepSz - cLen);
								}
							}

							hcCur++;
							if (pfX == pf.X)
								break;
						}
					}
					// The harmonic pen is released once both passes are done.
					teal.Dispose();
				}

				if (mode == PlotCursorMode.Sideband && actCursor != null)
				{
					Pen blue = new Pen(colSideCursor, (float)_lineWidthCursor);

					// These are the sideband counterparts of the harmonic settings: count limit,
					// length multiplier, minimum length and tracking.
					int scc = sideCurCount;
					float scm = sideCurStepHt;
					float sch = sideCurMinHt;
					bool sct = sideCurTrackData;

					// Sideband marks need a FrequencyAxis on X. Otherwise a message is drawn
					// horizontally centred in dataArea, and the clip is restored before the early
					// return because the final reset is skipped.
					if (axis[0].GetType().FullName != typeof(FrequencyAxis).FullName)
					{
						// Sideband mode is not valid without the frequency axis.
						PointF center = new PointF((float)(dataArea.Left + dataArea.Right) / 2.0f, (float)(dataArea.Top + dataArea.Bottom) / 2.0f);
						string msg = Properties.Resources.PlotControlXY_SidebandWithoutFrequency;
						SizeF size = grf.MeasureString(msg, msgFont);
						center.X -= size.Width / 2;
						grf.DrawString(msg, msgFont, blkBrush, center);
						grf.SetClip(cursorArea, System.Drawing.Drawing2D.CombineMode.Replace);
						return;
					}

					float cLen = fLen;
					int scCur = 0;

					// With a reference cursor, sidebands are spaced by the absolute X distance
					// between the active and reference cursors and stepped outward from the
					// reference on both sides at once.
					if (refCursor != null)
					{
						cLen = fLen;
						// iRef equals iAct at this point (forced above when they differ), so the
						// reference is positioned on the active trace.
						pf = WorldToScreen(iAct, refCoord[axisDataIndex[0]], refCoord[axisDataIndex[1]], refCoord[axisDataIndex[2]]);
						if (sct)
							DrawCursor(grf, blue, refCoord, iAct, refLabel, flgLoc, fLen, ref refCursor);
						else
						{
							DrawCursorFlag(grf, blue, pf.X, dataArea.Bottom - fs2, refLabel, sepFactor);
							grf.DrawLine(blue, pf.X, dataArea.Bottom - sepFactor - sepSz, pf.X, dataArea.Bottom - sepFactor - sepSz - cLen);

							RectangleF sclr = new RectangleF(pf.X - fs2, dataArea.Bottom - cLen, sepFactor, cLen);
							sclr.Intersect(dataArea);
							refCursor.Bounds = new Region(sclr);
						}

						// Get sideband spacing from reference cursor.
						object actObj = actDataSet.data.UntransformValue(axisDataIndex[0], vl[axisDataIndex[0]]);
						object refObj = refDataSet.data.UntransformValue(axisDataIndex[0], refCoord[axisDataIndex[0]]);
						// For example, an active cursor at 1000 and a reference at 1100 give a
						// spacing of 100. The left side steps through 1000, 900, and so on, and
						// the right through 1200, 1300, and so on; the left step landing on 1000
						// redraws the active cursor.
						object deltaObj = Math.Abs(DrawingMath.ToDouble(actObj) - DrawingMath.ToDouble(refObj));

						// Loop until we exceed the display range, or a count limit.
						PointF leftPoint = pf, rightPoint = pf;
						// pf becomes the active cursor's screen point, which is used to recognise
						// the step that lands on it; leftPoint and rightPoint both start at the
						// reference.
						pf = WorldToScreen(iAct, vl[axisDataIndex[0]], vl[axisDataIndex[1]], vl[axisDataIndex[2]]);

						object chkObj = refCoord[axisDataIndex[0]];
						object leftObj = chkObj;
						object leftChkObj = actDataSet.data.UntransformValue(axisDataIndex[0], chkObj);
						object rightObj = leftObj;
						object rightChkObj = actDataSet.data.UntransformValue(axisDataIndex[0], leftObj);

						// The loop runs while either side is still inside dataArea. cLen shrinks
						// by scm on each step, with the same minimum-length and count stops as
						// harmonic mode.
						while (leftPoint.X >= dataArea.Left || rightPoint.X <= dataArea.Right)
						{
							cLen = scm * cLen;
							if (sideCursorFlag == PlotCursorFlagType.NoFlag && cLen < sch)
								break;

							if (scc > 0 && scCur >= scc)
								break;
							
							float pfXL = leftPoint.X;
							leftChkObj = axis[axisDataIndex[0]].AdjustValue(leftChkObj, deltaObj, false);
							leftObj = actDataSet.data.TransformValue(axisDataIndex[0], leftChkObj);
							leftPoint.X = AxisWorldToScreen(PlotAxis.X, iAct, leftObj);

							float pfXR = rightPoint.X;
							rightChkObj = axis[axisDataIndex[0]].AdjustValue(rightChkObj, deltaObj, true);
							rightObj = actDataSet.data.TransformValue(axisDataIndex[0], rightChkObj);
							rightPoint.X = AxisWorldToScreen(PlotAxis.X, iAct, rightObj);
							// Neither side moved: the spacing is too small to move a pixel (or zero,
							// with the reference on the active cursor), so the loop would never end.
							if (leftPoint.X == pfXL && rightPoint.X == pfXR)
								break;
							
							// Draw the cursor lines.
							if ((leftPoint.X >= dataArea.Left) && (leftPoint.X != pfXL))
							{
								// A side is drawn only while it is inside dataArea and only if it
								// moved this step, so once one side passes its edge, the other
								// carries on alone.
								if (sct)
								{
									// A step within a pixel of the active cursor draws the active
									// cursor itself at the current shrinking length, which keeps
									// its Bounds up to date.
									if (Math.Abs(leftPoint.X - pf.X) <= 1.0f)
										DrawCursor(grf, blue, vl, iAct, actLabel, flgLoc, cLen, ref actCursor);
									else
									{
										refVl[0] = leftObj;
										refVl[1] = GetAmplitudeAt(iAct, leftChkObj);
										if (refVl[1] != null)
										{
											refVl[1] = axis[axisDataIndex[1]].ScaleValue(refVl[1]);
											DrawCursor(grf, blue, refVl, iAct, sideCursorFlag, flgLoc, cLen);
										}
									}
								}
								else
								{
									// Without tracking, the active cursor's flag is drawn and its
									// Bounds set here; the line below is drawn for every mark.
									if (Math.Abs(leftPoint.X - pf.X) <= 1.0f)
									{
										DrawCursorFlag(grf, blue, leftPoint.X, dataArea.Bottom - fs2, actLabel, sepFactor);
										RectangleF sclr = new RectangleF(leftPoint.X - fs2, dataArea.Bottom - cLen, sepFactor, cLen);
										sclr.Intersect(dataArea);
										actCursor.Bounds = new Region(sclr);
									}
									else if (sideCursorFlag != PlotCursorFlagType.NoFlag)
										DrawCursorFlag(grf, blue, leftPoint.X, dataArea.Bottom - fs2, sideCursorFlag, sepFactor);
									grf.DrawLine(blue, leftPoint.X, dataArea.Bottom - sepFactor - sepSz, leftPoint.X, dataArea.Bottom - sepFactor - sepSz - cLen);
								}
							}

							if ((rightPoint.X <= dataArea.Right) && (rightPoint.X != pfXR))
							{
								if (sct)
								{
									if (Math.Abs(rightPoint.X - pf.X) <= 1.0f)
										DrawCursor(grf, blue, vl, iAct, actLabel, flgLoc, cLen, ref actCursor);
									else
									{
										refVl[0] = rightObj;
										refVl[1] = GetAmplitudeAt(iAct, rightChkObj);
										if (refVl[1] != null)
										{
											refVl[1] = axis[axisDataIndex[1]].ScaleValue(refVl[1]);
											DrawCursor(grf, blue, refVl, iAct, sideCursorFlag, flgLoc, cLen);
										}
									}
								}
								else
								{
									if (Math.Abs(rightPoint.X - pf.X) <= 1.0f)
									{
										DrawCursorFlag(grf, blue, rightPoint.X, dataArea.Bottom - fs2, actLabel, sepFactor);
										RectangleF sclr = new RectangleF(rightPoint.X - fs2, dataArea.Bottom - cLen, sepFactor, cLen);
										sclr.Intersect(dataArea);
										actCursor.Bounds = new Region(sclr);
									}
									else if (sideCursorFlag != PlotCursorFlagType.NoFlag)
										DrawCursorFlag(grf, blue, rightPoint.X, dataArea.Bottom - fs2, sideCursorFlag, sepFactor);
									grf.DrawLine(blue, rightPoint.X, dataArea.Bottom - sepFactor - sepSz, rightPoint.X, dataArea.Bottom - sepFactor - sepSz - cLen);
								}
							}

							// One count covers a step on both sides, so scc limits steps per side,
							// not total marks.
							scCur++;
						}
					}
					else
					{
						// Otherwise, draw the active cursor.
						pf = WorldToScreen(iAct, vl[axisDataIndex[0]], vl[axisDataIndex[1]], vl[axisDataIndex[2]]);
						// With no reference cursor there is no spacing, so only the active cursor
						// is drawn, at full length.
						DrawCursor(grf, blue, vl, iAct, actLabel, flgLoc, fLen, ref actCursor);
					}
					blue.Dispose();

				}
			}
			// Restores the clip whichever mode ran.
			grf.SetClip(cursorArea, System.Drawing.Drawing2D.CombineMode.Replace);
		}

		/// <summary>
		/// Setting the flag location also calls RefreshCursors.
		/// </summary>
		public PlotCursorFlagLocation CursorFlagLocation
		{	get { return flagLocation;}
			set
			{	flagLocation = value; RefreshCursors();	}
		}

		/// <summary>
		/// Returns the world-unit extent, along its own axis, of the first marker overlay with this
		/// name on the X or Y axis. It returns null if no such overlay is found or if an exception
		/// is caught and logged.
		/// </summary>
		public object GetMarkerOverlaySpan(string name)
		{
			object span = null;

			try
			{
				foreach (ActiveOverlay active in activeOvlyList)
				{
					MarkerOverlay mo = active as MarkerOverlay;
					if (mo != null)
						if (mo.Name == name)
						{
							// The default is 2 pixels, used for an empty label or a style other
							// than Tip or Center. Tip labels on X use the text width; Center on X
							// and both styles on Y use the text height.
							float sz = 2f;
							if (mo.Label.Length > 0)
							{
								Font fontu;
								if (mo.LabelFont != null)
									fontu = mo.LabelFont;
								else
									fontu = activeOverlayFont;
								// A temporary Graphics from the control measures the text and is
								// disposed straight after.
								Graphics g = CreateGraphics();
								SizeF szf = g.MeasureString(mo.Label, fontu);
								g.Dispose();

								if (mo.Axis == PlotAxis.X)
								{
									if (mo.LabelStyle == MarkerOverlay.LabelType.Tip)
										sz = szf.Width;
									if (mo.LabelStyle == MarkerOverlay.LabelType.Center)
										sz = szf.Height;
								}
								if (mo.Axis == PlotAxis.Y)
								{
									if (mo.LabelStyle == MarkerOverlay.LabelType.Tip)
										sz = szf.Height;
									if (mo.LabelStyle == MarkerOverlay.LabelType.Center)
										sz = szf.Height;
								}
							}

							// axis[0] converts the pixel size for X markers and axis[1] for Y
							// markers.
							if (mo.Axis == PlotAxis.X)
								return axis[0].ScreenRangeToWorld(sz);
							if (mo.Axis == PlotAxis.Y)
								return axis[1].ScreenRangeToWorld(sz);
						}
				}
			}
			catch (Exception ex)
			{
				Log("- - - - - - - - - -");
				Log("Exception caught during GetActiveOverlaySpan");
				Log(ex.ToString());
			}
			return span;
		}
		
		/// <summary>
		/// Overlays are drawn in list order. An exception, including the one thrown for a marker on
		/// neither axis, is logged and ends drawing of the overlays that follow.
		/// </summary>
		protected override void DrawActiveOverlays(Graphics grf)
		{
			try
			{
				// Scan all active overlays.
				foreach (ActiveOverlay active in activeOvlyList)
				{
					// Find crosshair types.
					CrosshairOverlay co = active as CrosshairOverlay;
					if (co != null && co.Visible)
						DrawCrosshairOverlay(grf, co);

					MarkerOverlay mo = active as MarkerOverlay;
					if (mo != null)
					{
						if (mo.Axis == PlotAxis.X)
							DrawXAxisMarkerOverlay(grf, mo);
						else if (mo.Axis == PlotAxis.Y)
							DrawYAxisMarkerOverlay(grf, mo);
						else
							throw (new Exception("Invalid plot axis specified in active overlay '" + active.Name + "'."));
					}

					LabelOverlay lo = active as LabelOverlay;
					if (lo != null)
						DrawLabelOverlay(grf, lo);

					TraceOverlay to = active as TraceOverlay;
					if (to != null)
						DrawTraceOverlay(grf, to);
				}
			}
			catch (Exception ex)
			{
				Log("- - - - - - - - - -");
				Log("Exception caught during DrawActiveOverlays");
				Log(ex.ToString());
			}
		}

		/// <summary>
		/// Draws the flag and four arms around the crosshair's data point. fs2 adds a 2-pixel gap
		/// beyond half the flag, so FlagSize 8 starts the arms 6 pixels from the centre. Nothing is
		/// drawn when the overlay has no coordinates.
		/// </summary>
		protected virtual void DrawCrosshairOverlay(Graphics grf, CrosshairOverlay co)
		{
			float fs2 = 2.0f + co.FlagSize / 2.0f;
			Pen pen = new Pen(co.CrosshairColor, co.PenWidth);
			Brush red = new SolidBrush(co.CrosshairColor);
			Brush backBrush = new SolidBrush(BackColor);

			object[] vl;
			co.GetCrosshairCoordinates(out vl);
			if (vl == null) return;

			// X and Y are read straight from vl[0] and vl[1], not through axisDataIndex.
			float xf = AxisScaleWorldToScreen(PlotAxis.X, co.DataSetIndex, vl[0]);
			float yf = AxisScaleWorldToScreen(PlotAxis.Y, co.DataSetIndex, vl[1]);

			if (co.FlagType != PlotCursorFlagType.NoFlag)
				DrawCursorFlag(grf, pen, new PointF(xf, yf), co.FlagType, co.FlagSize);
			// A length of zero or less leaves out that pair of arms.
			if (co.VerticalLineLength > 0)
			{
				grf.DrawLine(pen, xf, yf - fs2, xf, yf - fs2 - co.VerticalLineLength);
				grf.DrawLine(pen, xf, yf + fs2, xf, yf + fs2 + co.VerticalLineLength);
			}
			if (co.HorizontalLineLength > 0)
			{
				grf.DrawLine(pen, xf - fs2, yf, xf - fs2 - co.HorizontalLineLength, yf);
				grf.DrawLine(pen, xf + fs2, yf, xf + fs2 + co.HorizontalLineLength, yf);
			}
			backBrush.Dispose();
			red.Dispose();
			pen.Dispose();
		}

		/// <summary>
		/// Draws the same figure as DrawCrosshairOverlay, but at coord instead of the overlay's own
		/// coordinates; coord[0] is X and coord[1] is Y.
		/// </summary>
		protected virtual void DrawCrosshairOverlayAt(Graphics grf, CrosshairOverlay co, object[] coord)
		{
			float fs2 = 2.0f + co.FlagSize / 2.0f;
			Pen pen = new Pen(co.CrosshairColor, co.PenWidth);
			SolidBrush red = new SolidBrush(co.CrosshairColor);
			SolidBrush backBrush = new SolidBrush(BackColor);

			float xf = AxisScaleWorldToScreen(PlotAxis.X, co.DataSetIndex, coord[0]);
			float yf = AxisScaleWorldToScreen(PlotAxis.Y, co.DataSetIndex, coord[1]);

			if (co.FlagType != PlotCursorFlagType.NoFlag)
				DrawCursorFlag(grf, pen, new PointF(xf, yf), co.FlagType, co.FlagSize);
			if (co.VerticalLineLength > 0)
			{
				grf.DrawLine(pen, xf, yf - fs2, xf, yf - fs2 - co.VerticalLineLength);
				grf.DrawLine(pen, xf, yf + fs2, xf, yf + fs2 + co.VerticalLineLength);
			}
			if (co.HorizontalLineLength > 0)
			{
				grf.DrawLine(pen, xf - fs2, yf, xf - fs2 - co.HorizontalLineLength, yf);
				grf.DrawLine(pen, xf + fs2, yf, xf + fs2 + co.HorizontalLineLength, yf);
			}
			backBrush.Dispose();
			red.Dispose();
			pen.Dispose();
		}

	}
}
