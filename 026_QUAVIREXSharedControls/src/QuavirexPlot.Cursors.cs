using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


using QUAVIREX.Common.Drawing;
using QUAVIREX.Segmentation;
using QUAVIREX.Common.UI;
using System.Drawing.Design;
using QUAVIREX.Common;



namespace QUAVIREX.Shared.Controls
{
    public abstract partial class QuavirexPlot
    {
        /// <summary>
        /// Steps the first reference cursor found in cursorsList by one point, or by a
        /// BumpMicrocursor sub-step, within the visible range of its own dataset, then stores the
        /// new position and tells listeners the reference cursor moved.
        /// </summary>
        public void BumpReferenceCursor(bool bIncrease, bool bMicro)
        {
            // No cursors created when cursor mode is off.
            if (modeCursors == PlotCursorMode.Off)
            {
                return;
            }

            // If the scan finds no reference cursor, cur is left holding the last cursor in the
            // list, so only iCursor staying at -1 shows that none exists.
            Cursor cur = null;
            int iCursor = -1;

            for (int iC = 0; iC < cursorsList.Count; iC++)
            {
                cur = (Cursor)cursorsList[iC];
                if (cur.Reference != null)
                {
                    iCursor = iC;
                    break;
                }
            }

            if (iCursor < 0)
            {
                return;
            }

            // Receives the three coordinate values of the new position from either GetPoint or
            // Interpolate, then feeds SetValues and the move notification.
            Object[] newvals = new Object[3];

            int iS, iP1, iP2;
            float fract;

            // iS is the dataset index, iP1 the current point, and iP2 with fract describe a
            // position between two points; a point-snapped cursor has iP2 below zero.
            cur.GetIndexes(out iS, out iP1, out iP2, out fract);

            DataSet ds = dataSetList[iS];

            int iStart, iEnd;

            // The step is bounded by the visible point range, not by the whole dataset, so a
            // cursor is never stepped to a point outside [iStart, iEnd].
            VisiblePoints(iS, out iStart, out iEnd);

            // Gates storing the result: it is set true for a point step and takes Interpolate's
            // return value for a micro step, so a failed interpolation leaves the cursor where it
            // was.
            bool bB = false;

            // If the selected cursor is pinned to points, apply bump to it.
            if (bCursorSnap)
            {
                // If the microcursor is active, it doesn't need to be pinned.
                // If we are doing a micromove, pass through to microcursor code.
                if (!bMicroCursor || !bMicro)
                {
                    // Worked example with iStart 10 and iEnd 20: a cursor on point 20 stepped
                    // forward becomes 21, which is past iEnd, so it goes to 10 when wrapPoint is
                    // set and stays at 20 otherwise; stepping back from 10 gives 20 or 10 the same
                    // way.
                    if (bIncrease)
                    {
                        iP1++;
                        if (iP1 > iEnd)
                        {
                            if (wrapPoint)
                            {
                                iP1 = iStart;
                            }
                            else
                            {
                                iP1 = iEnd;
                            }
                        }
                    }
                    else
                    {
                        iP1--;
                        if (iP1 < iStart)
                        {
                            if (wrapPoint)
                            {
                                iP1 = iEnd;
                            }
                            else
                            {
                                iP1 = iStart;
                            }
                        }
                    }
                    // After a point step the cursor is put exactly on iP1: iP2 = -1 and fract = 0
                    // form the on-point state that GetSelectedPoint and the point-selection
                    // notifications test through iP2 < 0.
                    ds.data.GetPoint(iP1, out newvals[0], out newvals[1], out newvals[2]);
                    iP2 = -1;
                    fract = 0.0f;
                    bB = true;
                }
                else
                {
                    // A micro step is taken only when snapping is on, the microcursor is active
                    // and a micro move was asked for; BumpMicrocursor adjusts the indexes and
                    // fraction in place and Interpolate turns them into values.
                    BumpMicrocursor(bIncrease, iStart, iEnd, ref iP1, ref iP2, ref fract);
                    bB = ds.data.Interpolate(iP1, iP2, fract, out newvals[0], out newvals[1], out newvals[2]);
                }
            }
            else
            {
                // With snapping off every bump goes through BumpMicrocursor, whether or not bMicro
                // was asked for.
                BumpMicrocursor(bIncrease, iStart, iEnd, ref iP1, ref iP2, ref fract);
                bB = ds.data.Interpolate(iP1, iP2, fract, out newvals[0], out newvals[1], out newvals[2]);
            }
            // When bB is false neither the cursor nor the listeners change, but RefreshCursors
            // below still runs.
            if (bB)
            {
                cur.SetValues(newvals[0], newvals[1], newvals[2], iS, iP1, iP2, fract);
                UpdateCursorDisplay();
                // Notify microtrending overlay of cursor moves if Ref Cursor mode.
                // Notification of non-microchange is handled in the refcursor method.
                NotifyReferenceCursorMove(iS, iP1, iP2, fract, newvals[0], newvals[1], newvals[2], true);
            }
            // In all cases, need to refresh cursors.
            RefreshCursors();
        }



        /// <summary>
        /// Applies the same point or micro step as BumpReferenceCursor to every cursor in the list,
        /// each within the visible range of its own dataset, and sends move and point-selection
        /// notifications only for non-reference cursors.
        /// </summary>
        public void BumpAllCursors(bool bIncrease, bool bMicro)
        {
            // No cursors created when cursor mode is off.
            if (modeCursors == PlotCursorMode.Off)
            {
                return;
            }

            Cursor cur = null;

            // There is an assumption that we don't need to keep a Y value
            // for the cursor.  This could change!
            for (int iC = 0; iC < cursorsList.Count; iC++)
            {
                // Each cursor keeps its own dataset, indexes and visible range, so cursors on
                // different traces are stepped independently in one call.
                cur = (Cursor)cursorsList[iC];
                // A fresh array per cursor keeps one cursor's values from carrying over into the
                // next cursor's SetValues.
                Object[] newvals = new Object[3];

                int iS, iP1, iP2;
                float fract;

                cur.GetIndexes(out iS, out iP1, out iP2, out fract);

                DataSet ds = dataSetList[iS];

                int iStart, iEnd;

                VisiblePoints(iS, out iStart, out iEnd);

                bool bB = false;

                // If the selected cursor is pinned to points, apply bump to it.
                if (bCursorSnap)
                {
                    // If the microcursor is active, it doesn't need to be pinned.
                    // If we are doing a micromove, pass through to microcursor code.
                    if (!bMicroCursor || !bMicro)
                    {
                        // Same wrap-or-clamp rule as in BumpReferenceCursor, driven by wrapPoint
                        // and the visible range [iStart, iEnd] of this cursor's dataset.
                        if (bIncrease)
                        {
                            iP1++;
                            if (iP1 > iEnd)
                            {
                                if (wrapPoint)
                                {
                                    iP1 = iStart;
                                }
                                else
                                {
                                    iP1 = iEnd;
                                }
                            }
                        }
                        else
                        {
                            iP1--;
                            if (iP1 < iStart)
                            {
                                if (wrapPoint)
                                {
                                    iP1 = iEnd;
                                }
                                else
                                {
                                    iP1 = iStart;
                                }
                            }
                        }
                        // On-point state again: iP2 = -1 and fract = 0 mean the cursor sits
                        // exactly on point iP1, which is what the selection branch below tests.
                        ds.data.GetPoint(iP1, out newvals[0], out newvals[1], out newvals[2]);
                        iP2 = -1;
                        fract = 0.0f;
                        bB = true;
                    }
                    else
                    {
                        BumpMicrocursor(bIncrease, iStart, iEnd, ref iP1, ref iP2, ref fract);
                        bB = ds.data.Interpolate(iP1, iP2, fract, out newvals[0], out newvals[1], out newvals[2]);
                    }
                }
                else
                {
                    // Snapping off sends every cursor through the micro step, even when bMicro is
                    // false.
                    BumpMicrocursor(bIncrease, iStart, iEnd, ref iP1, ref iP2, ref fract);
                    bB = ds.data.Interpolate(iP1, iP2, fract, out newvals[0], out newvals[1], out newvals[2]);
                }
                if (bB)
                {
                    cur.SetValues(newvals[0], newvals[1], newvals[2], iS, iP1, iP2, fract);
                    // UpdateCursorDisplay runs once for each cursor that moved, inside the loop,
                    // while RefreshCursors runs once after it.
                    UpdateCursorDisplay();

                    // Notify microtrending overlay of cursor moves if not Ref Cursor mode.
                    // Notification of reference cursor moves is handled in the refcursor method.
                    if (cur.Reference == null)
                    {
                        // The last argument is true on every bump path; ForceCursorUpdate and
                        // AdjustCursorTraces replay positions with false instead.
                        NotifyCursorMove(iS, iP1, iP2, fract, newvals[0], newvals[1], newvals[2], true);

                        // Notify any overlays of the change in the selected point.
                        if (iP2 < 0)
                        {
                            // A cursor left on a point (iP2 < 0) selects that point; a cursor left
                            // between points clears any selection.
                            NotifyPointSelection(iS, iP1, newvals[0], newvals[1], newvals[2], true);
                        }
                        else
                        {
                            NotifyPointDeselection();
                        }
                    }
                }
            }

            // In all cases, need to refresh cursors.
            RefreshCursors();
        }



        /// <summary>
        /// Re-sends every cursor's current indexes and values to the move notifications without
        /// moving anything, passing false as the last argument; it does not check modeCursors and
        /// does nothing on an empty list.
        /// </summary>
        public void ForceCursorUpdate()
        {
            for (int iC = 0; iC < cursorsList.Count; iC++)
            {
                Cursor cur = (Cursor)cursorsList[iC];

                int iS, iP1, iP2;
                float f;

                cur.GetIndexes(out iS, out iP1, out iP2, out f);

                Object pnt1;
                Object pnt2;
                Object pnt3;
                // Values are sent as stored in the cursor, with no untransforming or coordinate
                // reordering.
                cur.GetValues(out pnt1, out pnt2, out pnt3);

                // Notify microtrending overlay of cursor moves if not Ref Cursor mode.
                // Notification of reference cursor moves is handled in the refcursor method.
                if (cur.Reference == null)
                {
                    NotifyCursorMove(iS, iP1, iP2, f, pnt1, pnt2, pnt3, false);
                }
                else
                {
                    NotifyReferenceCursorMove(iS, iP1, iP2, f, pnt1, pnt2, pnt3, false);
                }
            }
        }

        /// <summary>
        /// Read by BumpTrace and BumpReferenceTrace: when true, stepping past either end of
        /// traceOrder wraps to the other end, otherwise the step clamps at the end.
        /// </summary>
        public bool TraceArrowWrap
        {
            get
            {
                return wrapTrace;
            }
            set
            {
                wrapTrace = value;
            }
        }

        /// <summary>
        /// Read by the point-stepping branches of BumpReferenceCursor and BumpAllCursors: when
        /// true, stepping past the visible range wraps to its other end, otherwise it clamps.
        /// </summary>
        public bool PointArrowWrap
        {
            get
            {
                return wrapPoint;
            }
            set
            {
                wrapPoint = value;
            }
        }

        /// <summary>
        /// The base implementation returns the point unchanged; being virtual, a derived plot can
        /// replace it with its own shift between the two given indexes.
        /// </summary>
        protected virtual System.Drawing.PointF ShiftPoint(System.Drawing.PointF pIn, int is1, int is2)
        {
            return pIn;
        }

        /// <summary>
        /// Moves the first non-reference cursor to the next or previous visible trace in traceOrder
        /// by carrying its values over to that trace and relocating there, then notifies listeners
        /// and pulls the reference cursor onto the same trace when AdjustCursorTraces can.
        /// </summary>
        protected virtual void BumpTrace(bool bNext)
        {
            // No cursors created when cursor mode is off.
            if (modeCursors == PlotCursorMode.Off)
            {
                return;
            }

            // Can't do anything if there aren't at least two datasets.
            if (dataSetList.Count < 2 || traceOrder == null)
            {
                return;
            }

            DataSet ds = null;
            // visTest counts datasets whose data is not NullData; fewer than two means there is no
            // other trace to move to.
            int visTest = 0;

            // Don't do anything if there is less than two visible traces (e.g. X/Y plot).
            for (int i = 0; i < dataSetList.Count; i++)
            {
                ds = dataSetList[i];
                if (!(ds.data is NullData))
                {
                    visTest++;
                }
            }

            if (visTest < 2)
            {
                return;
            }



            // Find the non-reference cursor.
            Cursor cur = null;
            int iCursor = -1;
            // The first cursor with a null Reference is the one moved; a list holding only
            // reference cursors ends the call.
            for (int iC = 0; iC < cursorsList.Count; iC++)
            {
                cur = (Cursor)cursorsList[iC];
                if (cur.Reference == null)
                {
                    iCursor = iC;
                    break;
                }
            }

            // A non-reference cursor wasn't found, so return.
            if (iCursor < 0)
            {
                return;
            }

            // Get position and find it in the list.
            Object[] oVals = new Object[3];
            int iDataset = 0;
            // This GetValues overload also returns the dataset index the cursor sits on, which is
            // what traceOrder stores.
            cur.GetValues(out iDataset, out oVals[0], out oVals[1], out oVals[2]);

            // The iDataset is the actual data index - this is 
            // different than the iSet.
            int iS = 0;
            // Finds the slot in traceOrder holding the cursor's dataset; if none matches, iS ends
            // at traceOrder.Length, so with a length of 3 a forward step gives 4, which wraps to 0
            // or clamps to 2, and a backward step gives 2.
            for (iS = 0; iS < traceOrder.Length; iS++)
            {
                if (traceOrder[iS] == iDataset)
                {
                    break;
                }
            }

            // get set order is always 0 -> max, so easier to bump by order
            // than by data set, which will return an iDataset index relative
            // to this order.
            while (true)
            {
                // Each pass moves one slot and stops on the first trace whose data is not
                // NullData; without wrapping, landing on a NullData trace at the end returns, and
                // a clamp at the end onto a visible trace keeps the cursor on that same trace.
                // Example: traceOrder {2, 0, 1} with the cursor on dataset 0 sits at slot 1, so a
                // forward step selects dataset 1.
                if (bNext)
                {
                    iS = iS + 1;
                    if (iS >= traceOrder.Length)
                    {
                        if (wrapTrace)
                        {
                            iS = 0;
                        }
                        else
                        {
                            iS = traceOrder.Length - 1;
                        }
                    }
                }
                else
                {
                    iS = iS - 1;
                    if (iS < 0)
                    {
                        if (wrapTrace)
                        {
                            iS = traceOrder.Length - 1;
                        }
                        else
                        {
                            iS = 0;
                        }
                    }
                }

                // traceOrder maps a slot to a dataset index; ds becomes the target trace used for
                // untransforming and relocating below.
                iDataset = traceOrder[iS];
                ds = dataSetList[iDataset];
                if (!(ds.data is NullData))
                {
                    break;
                }

                // No visible trace remains in this direction.
                if (!wrapTrace && ((bNext && iS == traceOrder.Length - 1) || (!bNext && iS == 0)))
                {
                    return;
                }
            }

            // The cursor's stored values are passed through the target trace's UntransformValue so
            // they can be located on that trace; a null slot, such as a missing Z, is left null.
            for (int ai = 0; ai < 3; ai++)
            {
                if (oVals[ai] != null)
                {
                    oVals[ai] = ds.data.UntransformValue(ai, oVals[ai]);
                }
            }

            // Places the cursor on the target trace through Locate and Interpolate; if Locate
            // fails the cursor keeps its old trace and position, and the notifications below
            // report that unchanged state.
            CursorToInnerCoordinate(iDataset, oVals[0], oVals[1], oVals[2]);

            // Notify any overlays of the change in cursor position.
            int iS1, iP1, iP2;
            float fract;
            // Indexes and values are read back from the cursor because CursorToInnerCoordinate may
            // have replaced them with the snapped position on the new trace.
            cur.GetIndexes(out iS1, out iP1, out iP2, out fract);
            cur.GetValues(out oVals[0], out oVals[1], out oVals[2]);
            NotifyCursorMove(iS1, iP1, iP2, fract, oVals[0], oVals[1], oVals[2], true);

            // Notify any overlays of the change in the selected point.
            if (iP2 < 0)
            {
                NotifyPointSelection(iS1, iP1, oVals[0], oVals[1], oVals[2], true);
            }
            else
            {
                NotifyPointDeselection();
            }

            // false means the main cursor was the one moved, so the reference cursor is the one
            // rebuilt on the new trace.
            AdjustCursorTraces(false);
        }



        /// <summary>
        /// Moves the first reference cursor to the next or previous visible trace in traceOrder,
        /// using the same slot stepping as BumpTrace, then notifies a reference-cursor move and
        /// pulls the main cursor onto the new trace when AdjustCursorTraces can; no point-selection
        /// notification is sent here.
        /// </summary>
        protected virtual void BumpReferenceTrace(bool bNext)
        {
            // No cursors created when cursor mode is off.
            if (modeCursors == PlotCursorMode.Off)
            {
                return;
            }

            // Can't do anything if there aren't at least two datasets.
            if (dataSetList.Count < 2 || traceOrder == null)
            {
                return;
            }


            DataSet ds = null;
            int visTest = 0;

            // Don't do anything if there is less than two visible traces (e.g. X/Y plot).
            for (int i = 0; i < dataSetList.Count; i++)
            {
                ds = dataSetList[i];
                if (!(ds.data is NullData))
                {
                    visTest++;
                }
            }

            if (visTest < 2)
            {
                return;
            }

            // Find the reference cursor.
            Cursor cur = null;
            int iCursor = -1;
            // The first cursor with a non-null Reference is moved; without one the call ends.
            for (int iC = 0; iC < cursorsList.Count; iC++)
            {
                cur = (Cursor)cursorsList[iC];
                if (cur.Reference != null)
                {
                    iCursor = iC;
                    break;
                }
            }

            // A reference cursor wasn't found, so return.
            if (iCursor < 0)
            {
                return;
            }

            // Get position and find it in the list.
            Object[] oVals = new Object[3];
            int iDataset = 0;
            // Returns the dataset index of the reference cursor along with its three stored
            // values.
            cur.GetValues(out iDataset, out oVals[0], out oVals[1], out oVals[2]);

            // The iDataset is the actual data index - this is 
            // different than the iSet.
            int iS = 0;
            // Same slot search as BumpTrace: a dataset missing from traceOrder leaves iS at
            // traceOrder.Length, which the first step then wraps or clamps.
            for (iS = 0; iS < traceOrder.Length; iS++)
            {
                if (traceOrder[iS] == iDataset)
                {
                    break;
                }
            }

            // get set order is always 0 -> max, so easier to bump by order
            // than by data set, which will return an iDataset index relative
            // to this order.
            while (true)
            {
                // Steps one slot per pass, skipping NullData traces, with wrapTrace choosing wrap
                // or clamp at either end; without wrapping, an end slot holding NullData returns
                // with nothing moved.
                if (bNext)
                {
                    iS = iS + 1;
                    if (iS >= traceOrder.Length)
                    {
                        if (wrapTrace)
                        {
                            iS = 0;
                        }
                        else
                        {
                            iS = traceOrder.Length - 1;
                        }
                    }
                }
                else
                {
                    iS = iS - 1;
                    if (iS < 0)
                    {
                        if (wrapTrace)
                        {
                            iS = traceOrder.Length - 1;
                        }
                        else
                        {
                            iS = 0;
                        }
                    }
                }

                iDataset = traceOrder[iS];
                ds = (DataSet)dataSetList[iDataset];
                if (!(ds.data is NullData))
                {
                    break;
                }

                // No visible trace remains in this direction.
                if (!wrapTrace && ((bNext && iS == traceOrder.Length - 1) || (!bNext && iS == 0)))
                {
                    return;
                }
            }

            // Converts the stored values back through the target trace's UntransformValue before
            // relocating, leaving null slots null.
            for (int ai = 0; ai < 3; ai++)
            {
                if (oVals[ai] != null)
                {
                    oVals[ai] = ds.data.UntransformValue(ai, oVals[ai]);
                }
            }

            // ReferenceCursorToInnerCoordinate only acts in Differential, Sideband or Harmonic
            // mode and only when Locate succeeds; otherwise the reference cursor stays where it
            // was and the notification below reports that position.
            ReferenceCursorToInnerCoordinate(iDataset, oVals[0], oVals[1], oVals[2]);

            // Notify any overlays of the change in cursor position.
            int iS1, iP1, iP2;
            float fract;
            cur.GetIndexes(out iS1, out iP1, out iP2, out fract);
            cur.GetValues(out oVals[0], out oVals[1], out oVals[2]);
            NotifyReferenceCursorMove(iS1, iP1, iP2, fract, oVals[0], oVals[1], oVals[2], true);

            // true means the reference cursor was the one moved, so the main cursor is rebuilt on
            // the reference cursor's trace.
            AdjustCursorTraces(true);
        }



        /// <summary>
        /// Keeps both cursors on one trace: toRef true rebuilds the main cursor on the reference
        /// cursor's trace, toRef false rebuilds the reference cursor on the main cursor's trace,
        /// and in either case the rebuilt cursor replaces the old one and is appended to the end of
        /// cursorsList.
        /// </summary>
        protected void AdjustCursorTraces(bool toRef)
        {
            Cursor cNorm = null;
            Cursor cRef = null;
            int iCNorm = -1;
            int iCRef = 1;

            // Find the reference and non-reference cursors.
            for (int iC = 0; iC < cursorsList.Count; iC++)
            {
                Cursor test = (Cursor)cursorsList[iC];
                if (test.Reference == null)
                {
                    iCNorm = iC;
                    cNorm = test;
                }
                else
                {
                    iCRef = iC;
                    cRef = test;
                }
            }

            // Both kinds of cursor must exist; with only one there is nothing to align.
            if (cNorm == null || cRef == null)
            {
                return;
            }

            // Cursors already on the same trace need no change.
            if (cNorm.Set == cRef.Set)
            {
                return;
            }

            if (toRef)
            {
                // Go to the position of the active cursor (the ref cursor in this case)
                // search for a reference to the normal cursor trace. If found, set to
                // that position, and put it on the top of the draw list.
                Cursor curOnTrace = CursorOnTrace(cNorm, cRef.Set);
                // CursorOnTrace returns null when its Locate fails on the target trace, and then
                // the main cursor is left untouched.
                if (curOnTrace != null)
                {
                    cNorm = curOnTrace;
                    // The old entry is removed before the new one is added, so iCNorm still points
                    // at it; appending puts the rebuilt cursor at the end of the list.
                    cursorsList.RemoveAt(iCNorm);
                    cursorsList.Add(cNorm);

                    int iS, iP1, iP2;
                    float fract;
                    cNorm.GetIndexes(out iS, out iP1, out iP2, out fract);
                    Object pnt1;
                    Object pnt2;
                    Object pnt3;
                    cNorm.GetValues(out pnt1, out pnt2, out pnt3);

                    // Notify microtrending overlay of cursor moves if not Ref Cursor mode.
                    // Notification of reference cursor moves is handled in the refcursor method.
                    NotifyCursorMove(iS, iP1, iP2, fract, pnt1, pnt2, pnt3, false);

                    // Notify any overlays of the change in the selected point.
                    if (iP2 < 0)
                    {
                        NotifyPointSelection(iS, iP1, pnt1, pnt2, pnt3, false);
                    }
                    else
                    {
                        NotifyPointDeselection();
                    }
                }
            }
            else
            {
                // Go to the position of the non-active cursor (the non-ref cursor in this case)
                // search for a reference to the reference cursor trace. If found, set to
                // that position, and put it on the top of the draw list.
                Cursor curOnTrace = CursorOnTrace(cRef, cNorm.Set);
                // The rebuilt cursor copies cRef.Reference in CursorOnTrace, so it stays a
                // reference cursor after replacing cRef at the end of the list.
                if (curOnTrace != null)
                {
                    cRef = curOnTrace;
                    cursorsList.RemoveAt(iCRef);
                    cursorsList.Add(cRef);

                    int iS, iP1, iP2;
                    float fract;
                    cRef.GetIndexes(out iS, out iP1, out iP2, out fract);
                    Object pnt1;
                    Object pnt2;
                    Object pnt3;
                    cRef.GetValues(out pnt1, out pnt2, out pnt3);

                    // Notify microtrending overlay of cursor moves if not Ref Cursor mode.
                    // Notification of reference cursor moves is handled in the refcursor method.
                    NotifyReferenceCursorMove(iS, iP1, iP2, fract, pnt1, pnt2, pnt3, false);
                }
            }
        }

        /// <summary>
        /// Builds a new cursor on the given trace at the position matching scur's values, or
        /// returns null when scur is null, the trace index is out of range or Locate finds no
        /// position there; scur and cursorsList are not changed.
        /// </summary>
        protected Cursor CursorOnTrace(Cursor scur, int trace)
        {
            if (scur == null)
            {
                return null;
            }

            if (trace < 0 || trace >= dataSetList.Count)
            {
                return null;
            }

            Object[] pnt = new Object[3];
            Object[] pntt = new Object[3];

            int iS, iP1, iP2;
            float fract;
            // Only the values are used; Locate below overwrites iP1, iP2 and fract with the
            // position on the target trace.
            scur.GetIndexes(out iS, out iP1, out iP2, out fract);
            scur.GetValues(out pnt[0], out pnt[1], out pnt[2]);

            DataSet ds = dataSetList[trace];
            // Each non-null value is untransformed through the target trace's data, by slot index
            // i, so it can be located there; null slots stay null in pntt.
            for (int i = 0; i < 3; i++)
            {
                if (pnt[i] != null)
                {
                    pntt[i] = ds.data.UntransformValue(i, pnt[i]);
                }
            }


            // Locate finds the point index, second index and fraction on the target trace; if it
            // fails no cursor is made.
            if (ds.data.Locate(pntt[0], pntt[1], pntt[2], out iP1, out iP2, out fract))
            {
                Cursor curOnTrace = new Cursor();

                // Interpolate replaces the values with the exact ones at the located position on
                // the target trace, so the new cursor lies on that trace's data rather than at
                // scur's values.
                ds.data.Interpolate(iP1, iP2, fract, out pnt[0], out pnt[1], out pnt[2]);
                curOnTrace.SetValues(pnt[0], pnt[1], pnt[2], trace, iP1, iP2, fract);
                // Copying Reference keeps the new cursor the same kind as scur: main if scur's is
                // null, reference otherwise.
                curOnTrace.Reference = scur.Reference;

                return curOnTrace;

            }

            return null;
        }



        /// <summary>
        /// Reports the dataset and point under the first main cursor only when it sits exactly on a
        /// point; both outputs stay -1 and the result is false when cursors are off, no main cursor
        /// exists or the cursor lies between points.
        /// </summary>
        public bool GetSelectedPoint(out int iSet, out int iPoint)
        {
            iSet = iPoint = -1;


            // No cursors created when cursor mode is off.
            if (modeCursors == PlotCursorMode.Off)
            {
                return false;
            }

            // Find the non-reference cursor - must be on a point.
            int iCursor = -1;
            int iS, iP1, iP2;
            float fract;

            for (int i = 0; i < cursorsList.Count; i++)
            {
                if (((Cursor)cursorsList[i]).Reference == null)
                {
                    iCursor = i;
                    break;
                }
            }

            if (iCursor < 0)
            {
                return false;
            }

            ((Cursor)cursorsList[iCursor]).GetIndexes(out iS, out iP1, out iP2, out fract);

            // A non-negative iP2 means the cursor lies between two points, so no single point is
            // selected.
            if (iP2 >= 0)
            {
                return false;
            }

            iSet = iS;
            iPoint = iP1;

            return true;
        }



        /// <summary>
        /// Returns the raw dataset and position indexes of the first main cursor whether it is on a
        /// point or between points; outputs are -1 and 0 when false is returned.
        /// </summary>
        public bool GetCursor(out int iS, out int iP1, out int iP2, out float fract)
        {
            iS = iP1 = iP2 = -1;
            fract = 0.0f;

            if (modeCursors == PlotCursorMode.Off)
            {
                return false;
            }

            // Find the non-reference cursor - must be on a point.
            int iCursor = -1;

            for (int i = 0; i < cursorsList.Count; i++)
            {
                if (((Cursor)cursorsList[i]).Reference == null)
                {
                    iCursor = i;
                    break;
                }
            }

            if (iCursor < 0)
            {
                return false;
            }

            ((Cursor)cursorsList[iCursor]).GetIndexes(out iS, out iP1, out iP2, out fract);

            return true;
        }



        /// <summary>
        /// Returns the first main cursor's values exactly as stored, without any UntransformValue,
        /// unlike GetCursor(out Object...).
        /// </summary>
        public virtual bool GetCursorTransf(out Object o1, out Object o2, out Object o3)
        {
            Object newvals = null;

            o1 = o2 = o3 = newvals;

            int iDataset = 0;

            // No cursors created when cursor mode is off.
            if (modeCursors == PlotCursorMode.Off)
            {
                return false;
            }

            // Find the non-reference cursor.
            int iCursor = -1;

            for (int i = 0; i < cursorsList.Count; i++)
            {
                if (((Cursor)cursorsList[i]).Reference == null)
                {
                    iCursor = i;
                    break;
                }
            }

            if (iCursor < 0)
            {
                return false;
            }

            ((Cursor)cursorsList[iCursor]).GetValues(out iDataset, out o1, out o2, out o3);

            return true;
        }



        /// <summary>
        /// Returns the first main cursor's values converted back through its dataset's
        /// UntransformValue; outputs are null when false is returned.
        /// </summary>
        public virtual bool GetCursor(out Object o1, out Object o2, out Object o3)
        {
            Object newvals = null;

            o1 = o2 = o3 = newvals;

            int iDataset = 0;

            // No cursors created when cursor mode is off.
            if (modeCursors == PlotCursorMode.Off)
            {
                return false;
            }

            // Find the non-reference cursor.
            int iCursor = -1;

            for (int i = 0; i < cursorsList.Count; i++)
            {
                if (((Cursor)cursorsList[i]).Reference == null)
                {
                    iCursor = i;
                    break;
                }
            }

            if (iCursor < 0)
            {
                return false;
            }

            ((Cursor)cursorsList[iCursor]).GetValues(out iDataset, out o1, out o2, out o3);

            // The dataset index comes from the cursor itself and is not range-checked here.
            DataSet ds = (DataSet)dataSetList[iDataset];
            // For TrendData the first value is returned as stored; every other case untransforms
            // all three.
            if (!(ds.data is TrendData))
            {
                // Each value is converted to double first, and axisDataIndex[k] chooses which data
                // axis's transform is undone for output slot k.
                o1 = ds.data.UntransformValue((int)axisDataIndex[0], DrawingMath.ToDouble(o1));
            }
            o2 = ds.data.UntransformValue((int)axisDataIndex[1], DrawingMath.ToDouble(o2));
            o3 = ds.data.UntransformValue((int)axisDataIndex[2], DrawingMath.ToDouble(o3));

            return true;
        }



        /// <summary>
        /// Returns the raw dataset and position indexes of the first reference cursor; outputs are
        /// -1 and 0 when false is returned.
        /// </summary>
        public bool GetReferenceCursor(out int iS, out int iP1, out int iP2, out float fract)
        {
            iS = iP1 = iP2 = -1;
            fract = 0.0f;

            if (modeCursors == PlotCursorMode.Off)
            {
                return false;
            }

            // Find the reference cursor - must be on a point.
            int iCursor = -1;

            for (int i = 0; i < cursorsList.Count; i++)
            {
                if (((Cursor)cursorsList[i]).Reference != null)
                {
                    iCursor = i;
                    break;
                }
            }

            if (iCursor < 0)
            {
                return false;
            }

            ((Cursor)cursorsList[iCursor]).GetIndexes(out iS, out iP1, out iP2, out fract);

            return true;
        }



        /// <summary>
        /// Same as GetCursor(out Object...) but for the first reference cursor: values are
        /// untransformed through its dataset, except the first one on TrendData.
        /// </summary>
        public virtual bool GetReferenceCursor(out Object o1, out Object o2, out Object o3)
        {
            Object newvals = null;

            o1 = o2 = o3 = newvals;

            int iDataset = 0;

            // No cursors created when cursor mode is off.
            if (modeCursors == PlotCursorMode.Off)
            {
                return false;
            }

            // Find the reference cursor.
            int iCursor = -1;

            for (int i = 0; i < cursorsList.Count; i++)
            {
                if (((Cursor)cursorsList[i]).Reference != null)
                {
                    iCursor = i;
                    break;
                }
            }

            if (iCursor < 0)
            {
                return false;
            }

            ((Cursor)cursorsList[iCursor]).GetValues(out iDataset, out o1, out o2, out o3);

            // The dataset index stored in the reference cursor selects whose transforms are
            // undone.
            DataSet ds = (DataSet)dataSetList[iDataset];
            if (!(ds.data is TrendData))
            {
                o1 = ds.data.UntransformValue((int)axisDataIndex[0], DrawingMath.ToDouble(o1));
            }
            o2 = ds.data.UntransformValue((int)axisDataIndex[1], DrawingMath.ToDouble(o2));
            o3 = ds.data.UntransformValue((int)axisDataIndex[2], DrawingMath.ToDouble(o3));

            return true;
        }



        /// <summary>
        /// Returns the first reference cursor's values exactly as stored, with no untransforming;
        /// outputs are null when false is returned.
        /// </summary>
        public virtual bool GetReferenceCursorTransf(out Object o1, out Object o2, out Object o3)
        {
            Object newvals = null;

            o1 = o2 = o3 = newvals;

            int iDataset = 0;

            // No cursors created when cursor mode is off.
            if (modeCursors == PlotCursorMode.Off)
            {
                return false;
            }

            // Find the reference cursor.
            int iCursor = -1;

            for (int i = 0; i < cursorsList.Count; i++)
            {
                if (((Cursor)cursorsList[i]).Reference != null)
                {
                    iCursor = i;
                    break;
                }
            }

            if (iCursor < 0)
            {
                return false;
            }

            ((Cursor)cursorsList[iCursor]).GetValues(out iDataset, out o1, out o2, out o3);

            return true;
        }



        /// <summary>
        /// Puts the main cursor exactly on point iP of dataset iSet, creating and appending a main
        /// cursor if the list has none, and returns false without change when cursors are off or
        /// either index is out of range.
        /// </summary>
        public bool CursorToPoint(int iSet, int iP)
        {
            // No cursors created when cursor mode is off.
            if (modeCursors == PlotCursorMode.Off)
            {
                return false;
            }

            if ((iSet < 0) || (iSet >= dataSetList.Count))
            {
                return false;
            }

            DataSet ds = (DataSet)dataSetList[iSet];

            // Valid point indexes run from 0 to Points - 1; with 100 points, 99 is accepted and
            // 100 is refused.
            if ((iP < 0) || (iP >= ds.data.Points))
            {
                return false;
            }

            // Find the non-reference cursor.
            Cursor cur = null;
            int iCursor = -1;

            for (int i = 0; i < cursorsList.Count; i++)
            {
                cur = (Cursor)cursorsList[i];
                if (cur.Reference == null)
                {
                    iCursor = i;
                    break;
                }
            }

            // With no main cursor in the list a new one is appended, and its index from Add is
            // used below.
            if (iCursor < 0)
            {
                cur = new Cursor();
                iCursor = cursorsList.Add(cur);
            }

            Object pnt1, pnt2, pnt3;
            ds.data.GetPoint(iP, out pnt1, out pnt2, out pnt3);
            cur = (Cursor)cursorsList[iCursor];
            // This SetValues overload takes no second index or fraction, which is how the
            // notification below reports the cursor as on-point with -1 and 0.0f.
            cur.SetValues(pnt1, pnt2, pnt3, iSet, iP);
            // Clearing Reference keeps the placed cursor counted as the main cursor by every later
            // scan.
            cur.Reference = null;

            UpdateCursorDisplay();
            RefreshCursors();

            // Normalizing and ordering work on the local copies after the cursor is stored, so the
            // cursor keeps the data values while overlays receive the reordered ones.
            NormalizeCoordinates(ref pnt1, ref pnt2, ref pnt3);
            OrderCoordinates(ref pnt1, ref pnt2, ref pnt3);

            // Notify any overlays that may use the cursor position.
            NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.Cursor,
                                      new NotifyInfoCursor(iSet, iP, -1, 0.0f, pnt1, pnt2, pnt3));

            return true;
        }



        /// <summary>
        /// Places the main cursor at an interpolated position between iP1 and iP2 of dataset iS,
        /// creating a main cursor if needed; iS is not range-checked here, so callers must pass a
        /// valid dataset index.
        /// </summary>
        public bool CursorToPosition(int iS, int iP1, int iP2, float fract)
        {
            // No cursors created when cursor mode is off.
            if (modeCursors == PlotCursorMode.Off)
            {
                return false;
            }

            Object pnt1, pnt2, pnt3;
            // A failed Interpolate returns false before any cursor is created or moved.
            if (!dataSetList[iS].data.Interpolate(iP1, iP2, fract, out pnt1, out pnt2, out pnt3))
            {
                return false;
            }

            // Find the non-reference cursor.
            Cursor cur = null;
            int iCursor = -1;

            for (int i = 0; i < cursorsList.Count; i++)
            {
                cur = (Cursor)cursorsList[i];
                if (cur.Reference == null)
                {
                    iCursor = i;
                    break;
                }
            }

            if (iCursor < 0)
            {
                cur = new Cursor();
                iCursor = cursorsList.Add(cur);
            }

            cur = (Cursor)cursorsList[iCursor];
            cur.SetValues(pnt1, pnt2, pnt3, iS, iP1, iP2, fract);
            cur.Reference = null;

            UpdateCursorDisplay();
            RefreshCursors();

            NormalizeCoordinates(ref pnt1, ref pnt2, ref pnt3);
            OrderCoordinates(ref pnt1, ref pnt2, ref pnt3);

            // Notify any overlays that may use the cursor position.
            NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.Cursor,
                                      new NotifyInfoCursor(iS, iP1, iP2, fract, pnt1, pnt2, pnt3));

            return true;
        }



        /// <summary>
        /// Places the main cursor on dataset 0.
        /// </summary>
        public bool CursorToCoordinate(Object oXin, Object oYin, Object oZin)
        {
            return CursorToCoordinate(0, oXin, oYin, oZin);
        }



        public bool CursorToCoordinate(int iSet, Object oXin, Object oYin, Object oZin)
        {
            // Converts the caller's X, Y and Z into the order the inner method expects before
            // locating.
            ReorderCoordinates(ref oXin, ref oYin, ref oZin);

            return CursorToInnerCoordinate(iSet, oXin, oYin, oZin);
        }



        /// <summary>
        /// Locates the given coordinate on dataset iSet and puts the main cursor on the data at
        /// that spot, creating a main cursor if none exists; returns Locate's result, and on false
        /// nothing is changed or notified.
        /// </summary>
        internal virtual bool CursorToInnerCoordinate(int iSet, Object oXin, Object oYin, Object oZin)
        {
            // No cursors created when cursor mode is off.
            if (modeCursors == PlotCursorMode.Off)
            {
                return false;
            }

            int iP1 = -1;
            int iP2 = -1;
            float fract;

            DataSet ds = dataSetList[iSet];

            Object[] oIn = new Object[3] { oXin, oYin, oZin };

            // axisDataIndex picks which input feeds each Locate argument; with axisDataIndex {1,
            // 0, 2}, Locate receives Y, X and Z in that order.
            bool fRet = ds.data.Locate(oIn[axisDataIndex[0]],
                                       oIn[axisDataIndex[1]],
                                       oIn[axisDataIndex[2]],
                                       out iP1, out iP2, out fract);

            if (fRet)
            {
                // The located position is turned back into values with Interpolate, overwriting
                // the inputs, so the cursor holds the data's own values rather than the caller's
                // coordinate.
                ds.data.Interpolate(iP1, iP2, fract, out oIn[0], out oIn[1], out oIn[2]);

                // Find the non-reference cursor.
                Cursor cur = null;
                int iCursor = -1;

                for (int i = 0; i < cursorsList.Count; i++)
                {
                    cur = (Cursor)cursorsList[i];
                    if (cur.Reference == null)
                    {
                        iCursor = i;
                        break;
                    }
                }

                if (iCursor < 0)
                {
                    cur = new Cursor();
                    iCursor = cursorsList.Add(cur);
                }

                cur = (Cursor)cursorsList[iCursor];
                cur.SetValues(oIn[0], oIn[1], oIn[2], iSet, iP1, iP2, fract);
                cur.Reference = null;

                UpdateCursorDisplay();
                RefreshCursors();

                NormalizeCoordinates(ref oIn[0], ref oIn[1], ref oIn[2]);
                OrderCoordinates(ref oIn[0], ref oIn[1], ref oIn[2]);

                // Notify any overlays that may use the cursor position.
                NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.Cursor,
                                          new NotifyInfoCursor(iSet, iP1, iP2, fract, oIn[0], oIn[1], oIn[2]));
            }

            return fRet;
        }



        /// <summary>
        /// Puts the reference cursor exactly on point iP of dataset iSet in Differential, Sideband
        /// or Harmonic mode, creating the main cursor at the same point if it is missing and the
        /// reference cursor if it is missing, then links the reference cursor to the main one.
        /// </summary>
        public bool ReferenceCursorToPoint(int iSet, int iP)
        {
            if (modeCursors == PlotCursorMode.Differential ||
                modeCursors == PlotCursorMode.Sideband ||
                modeCursors == PlotCursorMode.Harmonic)
            {
                if ((iSet < 0) || (iSet >= dataSetList.Count))
                {
                    return false;
                }

                DataSet ds = (DataSet)dataSetList[iSet];

                if ((iP < 0) || (iP >= ds.data.Points))
                {
                    return false;
                }

                // Find the non-reference cursor.
                Cursor cur = null;
                int iCursor = -1;
                int iCursorR = -1;

                // No break: the last main cursor and the last reference cursor in the list are the
                // ones used.
                for (int i = 0; i < cursorsList.Count; i++)
                {
                    cur = (Cursor)cursorsList[i];
                    if (cur.Reference == null)
                    {
                        iCursor = i;
                    }
                    if (cur.Reference != null)
                    {
                        iCursorR = i;
                    }
                }

                Object pnt1, pnt2, pnt3;
                ds.data.GetPoint(iP, out pnt1, out pnt2, out pnt3);

                // A reference cursor must point at a main cursor, so a missing main cursor is
                // first created at the same point.
                if (iCursor < 0)
                {
                    cur = new Cursor();
                    cur.SetValues(pnt1, pnt2, pnt3, iSet, iP);
                    cur.Reference = null;
                    iCursor = cursorsList.Add(cur);
                }

                // A new reference cursor is appended empty and filled in by the SetValues call
                // below.
                if (iCursorR < 0)
                {
                    cur = new Cursor();
                    iCursorR = cursorsList.Add(cur);
                }

                cur = (Cursor)cursorsList[iCursorR];
                cur.SetValues(pnt1, pnt2, pnt3, iSet, iP);
                // Setting Reference to the main cursor is what marks this entry as the reference
                // cursor in every scan of the list.
                cur.Reference = (Cursor)cursorsList[iCursor];

                UpdateCursorDisplay();
                RefreshCursors();

                NormalizeCoordinates(ref pnt1, ref pnt2, ref pnt3);
                OrderCoordinates(ref pnt1, ref pnt2, ref pnt3);

                // Notify any overlays that may use the cursor position.
                NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.RefCursor,
                                          new NotifyInfoCursor(iSet, iP, -1, 0.0f, pnt1, pnt2, pnt3));

                return true;
            }
            return false;
        }



        /// <summary>
        /// Puts the reference cursor at an interpolated position in Differential, Sideband or
        /// Harmonic mode, creating and linking cursors as ReferenceCursorToPoint does; iS is not
        /// range-checked, and a failed Interpolate returns false with nothing changed.
        /// </summary>
        public bool ReferenceCursorToPosition(int iS, int iP1, int iP2, float fract)
        {
            if (modeCursors == PlotCursorMode.Differential ||
                modeCursors == PlotCursorMode.Sideband ||
                modeCursors == PlotCursorMode.Harmonic)
            {
                Object[] pnt = new Object[3];
                if (!dataSetList[iS].data.Interpolate(iP1, iP2, fract,
                    out pnt[0], out pnt[1], out pnt[2]))
                {
                    return false;
                }

                // Find the non-reference cursor.
                Cursor cur = null;
                int iCursor = -1;
                int iCursorR = -1;

                for (int i = 0; i < cursorsList.Count; i++)
                {
                    cur = (Cursor)cursorsList[i];
                    if (cur.Reference == null)
                    {
                        iCursor = i;
                    }
                    if (cur.Reference != null)
                    {
                        iCursorR = i;
                    }
                }

                if (iCursor < 0)
                {
                    cur = new Cursor();
                    cur.SetValues(pnt[0], pnt[1], pnt[2], iS, iP1, iP2, fract);
                    cur.Reference = null;
                    iCursor = cursorsList.Add(cur);
                }

                if (iCursorR < 0)
                {
                    cur = new Cursor();
                    iCursorR = cursorsList.Add(cur);
                }

                cur = (Cursor)cursorsList[iCursorR];
                cur.SetValues(pnt[0], pnt[1], pnt[2], iS, iP1, iP2, fract);
                cur.Reference = (Cursor)cursorsList[iCursor];

                UpdateCursorDisplay();
                RefreshCursors();

                NormalizeCoordinates(ref pnt[0], ref pnt[1], ref pnt[2]);
                OrderCoordinates(ref pnt[0], ref pnt[1], ref pnt[2]);

                // Notify any overlays that may use the cursor position.
                // Also notify microtrends of curors change via this.
                NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.RefCursor,
                                          new NotifyInfoCursor(iS, iP1, iP2, fract, pnt[0], pnt[1], pnt[2]));
                // Unlike the point and coordinate variants, this one also sends a reference-cursor
                // move with false after the overlay notification.
                NotifyReferenceCursorMove(iS, iP1, iP2, fract, pnt[0], pnt[1], pnt[2], false);

                return true;
            }
            return false;
        }



        /// <summary>
        /// Places the reference cursor on dataset 0.
        /// </summary>
        public bool ReferenceCursorToCoordinate(Object oXin, Object oYin, Object oZin)
        {
            return ReferenceCursorToCoordinate(0, oXin, oYin, oZin);
        }



        public bool ReferenceCursorToCoordinate(int iSet, Object oXin, Object oYin, Object oZin)
        {
            // Reorders the caller's coordinates into inner order before locating, as
            // CursorToCoordinate does.
            ReorderCoordinates(ref oXin, ref oYin, ref oZin);

            return ReferenceCursorToInnerCoordinate(iSet, oXin, oYin, oZin);
        }



        /// <summary>
        /// Locates the coordinate on dataset iSet and puts the reference cursor on the data there,
        /// in Differential, Sideband or Harmonic mode only; creates the main cursor at the same
        /// spot if missing, and returns false with no change when the mode is wrong or Locate
        /// fails.
        /// </summary>
        internal virtual bool ReferenceCursorToInnerCoordinate(int iSet, Object oXin, Object oYin, Object oZin)
        {
            if (modeCursors == PlotCursorMode.Differential ||
                modeCursors == PlotCursorMode.Sideband ||
                modeCursors == PlotCursorMode.Harmonic)
            {
                int iP1 = -1;
                int iP2 = -1;
                float fract;
                DataSet ds = dataSetList[iSet];

                Object[] oIn = new Object[3] { oXin, oYin, oZin };

                bool fRet = ds.data.Locate(oIn[axisDataIndex[0]],
                                           oIn[axisDataIndex[1]],
                                           oIn[axisDataIndex[2]],
                                           out iP1, out iP2, out fract);

                if (fRet)
                {
                    ds.data.Interpolate(iP1, iP2, fract, out oIn[0], out oIn[1], out oIn[2]);

                    // Find the non-reference cursor.
                    Cursor cur = null;
                    int iCursor = -1;
                    int iCursorR = -1;

                    // Keeps the last main and last reference cursor indexes, since the loop has no
                    // break.
                    for (int i = 0; i < cursorsList.Count; i++)
                    {
                        cur = (Cursor)cursorsList[i];
                        if (cur.Reference == null)
                        {
                            iCursor = i;
                        }
                        if (cur.Reference != null)
                        {
                            iCursorR = i;
                        }
                    }

                    // A missing main cursor is created at the located position so the reference
                    // cursor has one to link to.
                    if (iCursor < 0)
                    {
                        cur = new Cursor();
                        cur.SetValues(oIn[0], oIn[1], oIn[2], iSet, iP1, iP2, fract);
                        cur.Reference = null;
                        iCursor = cursorsList.Add(cur);
                    }

                    if (iCursorR < 0)
                    {
                        cur = new Cursor();
                        iCursorR = cursorsList.Add(cur);
                    }

                    cur = (Cursor)cursorsList[iCursorR];
                    cur.SetValues(oIn[0], oIn[1], oIn[2], iSet, iP1, iP2, fract);
                    cur.Reference = (Cursor)cursorsList[iCursor];

                    UpdateCursorDisplay();
                    RefreshCursors();

                    NormalizeCoordinates(ref oIn[0], ref oIn[1], ref oIn[2]);
                    OrderCoordinates(ref oIn[0], ref oIn[1], ref oIn[2]);

                    // Notify any overlays that may use the cursor position.
                    NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.RefCursor,
                                              new NotifyInfoCursor(iSet, iP1, iP2, fract, oIn[0], oIn[1], oIn[2]));
                }

                return fRet;
            }
            return false;
        }



        // The following are used to place cursors when the X (or Y) values might not
        // be matchable to actual data. Specifically, when the cursors are90 degree waveform cursors.
        // though it would be desirable to calculate the actual values to which they correspond,
        // they are going to correspond to bin or revolution numbers anyway and this is faster.
        // Also, the X value held in the cursor will be used to return the CrossCoord for any extrema.
        public bool CursorOffData(int iSet, Object oXin, Object oYin)
        {
            // Passes a null Z, so only X and Y are given.
            return CursorOffData(iSet, oXin, oYin, null);
        }

        public virtual bool CursorOffData(int iSet, Object oXin, Object oYin, Object oZin)
        {
            // Reorders the caller's coordinates before the inner placement, and the reordered
            // values are the ones kept as raw values.
            ReorderCoordinates(ref oXin, ref oYin, ref oZin);

            return CursorOffDataInner(iSet, oXin, oYin, oZin);
        }



        /// <summary>
        /// Places the main cursor at the caller's coordinate rather than snapping it to data:
        /// Locate supplies the indexes and decides success, while the stored values are the inputs
        /// passed through TransformValue; returns Locate's result.
        /// </summary>
        internal bool CursorOffDataInner(int iSet, Object oXin, Object oYin, Object oZin)
        {
            // No cursors created when cursor mode is off.
            if (modeCursors == PlotCursorMode.Off)
            {
                return false;
            }

            int iP1 = -1;
            int iP2 = -1;
            float fract;

            DataSet ds = dataSetList[iSet];

            Object[] oIn = new Object[3] { oXin, oYin, oZin };

            // Locate only gates success and supplies iP1, iP2 and fract; its position is not
            // turned back into values here, unlike CursorToInnerCoordinate.
            bool fRet = ds.data.Locate(oIn[axisDataIndex[0]],
                                       oIn[axisDataIndex[1]],
                                       oIn[axisDataIndex[2]],
                                       out iP1, out iP2, out fract);

            if (fRet)
            {
                // Transform the values, since the UserValues are not meant to be used with data
                oIn[0] = ds.data.TransformValue(axisDataIndex[0], oIn[0]);
                oIn[1] = ds.data.TransformValue(axisDataIndex[1], oIn[1]);
                oIn[2] = ds.data.TransformValue(axisDataIndex[2], oIn[2]);

                // Find the non-reference cursor.
                Cursor cur = null;
                int iCursor = -1;

                for (int i = 0; i < cursorsList.Count; i++)
                {
                    cur = (Cursor)cursorsList[i];
                    if (cur.Reference == null)
                    {
                        iCursor = i;
                        break;
                    }
                }

                if (iCursor < 0)
                {
                    cur = new Cursor();
                    iCursor = cursorsList.Add(cur);
                }

                cur = (Cursor)cursorsList[iCursor];
                // This SetValues overload takes an extra true argument; the raw inputs are stored
                // next, and UpdateCursors later recomputes the values from them when IsOffData is
                // set.
                cur.SetValues(oIn[0], oIn[1], oIn[2], true, iSet, iP1, iP2, fract);
                // Keeping the untransformed inputs lets UpdateCursors re-apply TransformValue
                // after the data's transforms change.
                cur.SetRawValues(oXin, oYin, oZin);
                cur.Reference = null;

                UpdateCursorDisplay();
                RefreshCursors();

                NormalizeCoordinates(ref oIn[0], ref oIn[1], ref oIn[2]);
                OrderCoordinates(ref oIn[0], ref oIn[1], ref oIn[2]);

                // Notify any overlays that may use the cursor position.
                NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.Cursor,
                                          new NotifyInfoCursor(iSet, iP1, iP2, fract, oIn[0], oIn[1], oIn[2]));
            }
            return fRet;
        }



        /// <summary>
        /// Reorders the caller's coordinates and places the reference cursor off the data through
        /// the inner method.
        /// </summary>
        public virtual bool ReferenceCursorOffData(int iSet, Object oXin, Object oYin, Object oZin)
        {
            ReorderCoordinates(ref oXin, ref oYin, ref oZin);

            return ReferenceCursorOffDataInner(iSet, oXin, oYin, oZin);
        }



        /// <summary>
        /// Places the reference cursor at the caller's transformed coordinate in Differential,
        /// Sideband or Harmonic mode, storing the raw inputs as CursorOffDataInner does; a missing
        /// main cursor is created on-data at the same transformed values and linked as the
        /// Reference.
        /// </summary>
        internal bool ReferenceCursorOffDataInner(int iSet, Object oXin, Object oYin, Object oZin)
        {
            if (modeCursors == PlotCursorMode.Differential ||
                modeCursors == PlotCursorMode.Sideband ||
                modeCursors == PlotCursorMode.Harmonic)
            {
                int iP1 = -1;
                int iP2 = -1;
                float fract;
                DataSet ds = dataSetList[iSet];

                Object[] oIn = new Object[3] { oXin, oYin, oZin };

                bool fRet = ds.data.Locate(oIn[axisDataIndex[0]],
                                           oIn[axisDataIndex[1]],
                                           oIn[axisDataIndex[2]],
                                           out iP1, out iP2, out fract);

                if (fRet)
                {
                    // Transform the values, since the UserValues are not meant to be used with data
                    oIn[0] = ds.data.TransformValue(axisDataIndex[0], oIn[0]);
                    oIn[1] = ds.data.TransformValue(axisDataIndex[1], oIn[1]);
                    oIn[2] = ds.data.TransformValue(axisDataIndex[2], oIn[2]);

                    // Find the reference cursors
                    Cursor cur = null;
                    int iCursor = -1;
                    int iCursorR = -1;

                    for (int i = 0; i < cursorsList.Count; i++)
                    {
                        cur = (Cursor)cursorsList[i];
                        if (cur.Reference == null)
                        {
                            iCursor = i;
                        }
                        if (cur.Reference != null)
                        {
                            iCursorR = i;
                        }
                    }

                    // The created main cursor uses the SetValues overload without the extra true
                    // argument and gets no raw values, so only the reference cursor is off-data
                    // here.
                    if (iCursor < 0)
                    {
                        cur = new Cursor();
                        cur.SetValues(oIn[0], oIn[1], oIn[2], iSet, iP1, iP2, fract);
                        cur.Reference = null;
                        iCursor = cursorsList.Add(cur);
                    }

                    if (iCursorR < 0)
                    {
                        cur = new Cursor();
                        iCursorR = cursorsList.Add(cur);
                    }

                    cur = (Cursor)cursorsList[iCursorR];
                    // The reference cursor gets the extra true argument and the raw inputs, so
                    // UpdateCursors recomputes it from them.
                    cur.SetValues(oIn[0], oIn[1], oIn[2], true, iSet, iP1, iP2, fract);
                    cur.SetRawValues(oXin, oYin, oZin);
                    cur.Reference = (Cursor)cursorsList[iCursor];

                    UpdateCursorDisplay();
                    RefreshCursors();

                    NormalizeCoordinates(ref oIn[0], ref oIn[1], ref oIn[2]);
                    OrderCoordinates(ref oIn[0], ref oIn[1], ref oIn[2]);

                    // Notify any overlays that may use the cursor position.
                    NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.RefCursor,
                                              new NotifyInfoCursor(iSet, iP1, iP2, fract, oIn[0], oIn[1], oIn[2]));
                }
                return fRet;
            }
            return false;
        }



        /// <summary>
        /// Refreshes every cursor's values from its stored indexes or raw inputs after the data or
        /// transforms change, removes cursors whose dataset index is no longer valid, then updates
        /// the cursor display once.
        /// </summary>
        protected virtual void UpdateCursors()
        {
            // There is an assumption that we don't need to keep a Y value
            // for the cursor.  This could change!
            for (int iC = 0; iC < cursorsList.Count; iC++)
            {
                Cursor cur = (Cursor)cursorsList[iC];
                Object[] newvals = new Object[3];
                Object[] oData = new Object[3];
                int iS, iP1, iP2;
                float fract;

                cur.GetIndexes(out iS, out iP1, out iP2, out fract);

                // A dataset index outside [0, dataSetList.Count) means the cursor's trace is gone,
                // and the cursor is removed below.
                if (iS >= 0 && iS < dataSetList.Count)
                {
                    DataSet ds = dataSetList[iS];

                    if (!cur.IsOffData)
                    {
                        // On-data cursors are re-interpolated at their stored indexes; if
                        // Interpolate fails the old values are kept.
                        if (ds.data.Interpolate(iP1, iP2, fract, out newvals[0], out newvals[1], out newvals[2]))
                        {
                            // The three-value SetValues keeps the cursor's stored indexes and
                            // fraction.
                            cur.SetValues(newvals[0], newvals[1], newvals[2]);
                        }
                    }
                    else
                    {
                        // Use the stored UserValues instead and calculate the data values from them
                        Object oX, oY, oZ;
                        // Off-data cursors start from the stored raw inputs and are transformed
                        // again through the current data.
                        cur.GetRawValues(out oData[0], out oData[1], out oData[2]);
                        oX = ds.data.TransformValue(axisDataIndex[0], oData[0]);
                        oY = ds.data.TransformValue(axisDataIndex[1], oData[1]);
                        oZ = ds.data.TransformValue(axisDataIndex[2], oData[2]);

                        // AdjustValues receives the freshly transformed values; the raw inputs
                        // stay stored for the next refresh.
                        cur.AdjustValues(oX, oY, oZ);
                    }
                }
                else
                {
                    // Removing shifts later cursors down by one, and iC-- makes the loop revisit
                    // the same index: with [A, B, C] and B removed at index 1, the next pass reads
                    // C at index 1.
                    cursorsList.Remove(cur);
                    iC--;
                }
            }

            // Runs once after every cursor has been refreshed or removed.
            UpdateCursorDisplay();
        }
    }
}
