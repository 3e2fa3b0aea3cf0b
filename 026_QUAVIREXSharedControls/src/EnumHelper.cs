/*
 * Translates between the common-library enums for plot direction, plot type and plot layout and
 * the control-side PlotOrientation and PlotType enums. Direction and orientation map one to one on
 * X, Y and Z, and the combined X_Y direction stands for Unspecified in both directions. The
 * layout-aware method expands one plot type plus one layout into two parallel arrays, one entry
 * per plot. ToPlotType gives a single type for the whole selection, and every method is static
 * with no shared state.
 */
using System;
using System.Collections.Generic;

using QUAVIREX.Common;
namespace QUAVIREX.Shared.Controls
{
    public class EnumHelper
    {
        /// <summary>
        /// X_Y and any value outside the four listed both yield Unspecified, so a round trip
        /// through ToDirection returns X_Y rather than the original value.
        /// </summary>
        public static PlotOrientation ToPlotOrientation(enDirection end)
        {
            switch (end)
            {
                case enDirection.X: return PlotOrientation.X;
                case enDirection.Y: return PlotOrientation.Y;
                case enDirection.X_Y: return PlotOrientation.Unspecified;
                case enDirection.Z: return PlotOrientation.Z;
                default: return PlotOrientation.Unspecified;
            }
        }

        /// <summary>
        /// Returns Unspecified for every layout without reading the argument; the orientations a
        /// layout implies come from ToPlotTypeAndOrientation.
        /// </summary>
        public static PlotOrientation ToPlotOrientation(enPlotLayout enpl)
        {
            return PlotOrientation.Unspecified;
        }

        /// <summary>
        /// Index i of pTypes and index i of pOrients together describe one plot, and entries are
        /// added in X, Y, Z order. Example: Waveform with Double passes both the X and the Y test,
        /// giving pTypes {Waveform, Waveform} and pOrients {X, Y}. A layout that no branch matches,
        /// or a type with no case, yields two empty arrays, not null.
        /// </summary>
        public static void ToPlotTypeAndOrientation(enPlotType enpt, enPlotLayout enpl, out PlotType[] pTypes, out PlotOrientation[] pOrients)
        {
            // Each Add to typeList is paired with an Add to orientList, which keeps the two arrays
            // the same length.
            List<PlotType> typeList = new List<PlotType>();
            List<PlotOrientation> orientList = new List<PlotOrientation>();

            switch (enpt)
            {
                case enPlotType.Waveform:
                    // Double and XYPlusAlarmGauge pass both this X test and the Y test below, so
                    // each adds two plots; Single adds X only and AltSingle adds Y only.
                    if(((enpl == enPlotLayout.Single || enpl == enPlotLayout.Double)
                        || (enpl == enPlotLayout.XYPlusAlarmGauge)))
                    {
                        typeList.Add(PlotType.Waveform);
                        orientList.Add(PlotOrientation.X);
                    }
                    
                    if(((enpl == enPlotLayout.AltSingle || enpl == enPlotLayout.Double)
                        ||(enpl == enPlotLayout.XYPlusAlarmGauge)))
                    {
                        typeList.Add(PlotType.Waveform);
                        orientList.Add(PlotOrientation.Y);
                    }
                    
                    // None of these layouts appears in the X or Y tests, so ZSingle, AltDouble,
                    // All3Axes, XZPlusAlarmGauge and YZPlusAlarmGauge each add one Z plot.
                    if((enpl == enPlotLayout.ZSingle || enpl == enPlotLayout.AltDouble)
                        ||(enpl == enPlotLayout.All3Axes || enpl == enPlotLayout.XZPlusAlarmGauge)
                        ||(enpl == enPlotLayout.YZPlusAlarmGauge)){
                        typeList.Add(PlotType.Waveform);
                        orientList.Add(PlotOrientation.Z);
                    }
                    break;

                // Same layout tests as Waveform, producing Spectrum entries.
                case enPlotType.Spectrum:
                    if(((enpl == enPlotLayout.Single || enpl == enPlotLayout.Double)
                        || (enpl == enPlotLayout.XYPlusAlarmGauge)))
                    {
                        typeList.Add(PlotType.Spectrum);
                        orientList.Add(PlotOrientation.X);
                    }

                    if(((enpl == enPlotLayout.AltSingle || enpl == enPlotLayout.Double)
                        || (enpl == enPlotLayout.XYPlusAlarmGauge)))
                    {
                        typeList.Add(PlotType.Spectrum);
                        orientList.Add(PlotOrientation.Y);
                    }

                    if((enpl == enPlotLayout.ZSingle || enpl == enPlotLayout.AltDouble)
                        ||(enpl == enPlotLayout.All3Axes || enpl == enPlotLayout.XZPlusAlarmGauge)
                        ||(enpl == enPlotLayout.YZPlusAlarmGauge)){
                        typeList.Add(PlotType.Spectrum);
                        orientList.Add(PlotOrientation.Z);
                    }
                    break;

                // A matching layout adds a Spectrum entry and then a Waveform entry for the same
                // axis, so XAltDouble gives {Spectrum, Waveform} with {X, X}; ToPlotType reports
                // this type as Combined instead.
                case enPlotType.SpecAndWfrm:
                    if(enpl == enPlotLayout.XAltDouble || enpl == enPlotLayout.DoubleXPlusAlarmGauge)
                    {
                        typeList.Add(PlotType.Spectrum);
                        orientList.Add(PlotOrientation.X);
                        typeList.Add(PlotType.Waveform);
                        orientList.Add(PlotOrientation.X);
                    }

                    if(enpl == enPlotLayout.YAltDouble || enpl == enPlotLayout.DoubleYPlusAlarmGauge)
                    {
                        typeList.Add(PlotType.Spectrum);
                        orientList.Add(PlotOrientation.Y);
                        typeList.Add(PlotType.Waveform);
                        orientList.Add(PlotOrientation.Y);
                    }

                    if(enpl == enPlotLayout.ZAltDouble || enpl == enPlotLayout.DoubleZPlusAlarmGauge)
                    {
                        typeList.Add(PlotType.Spectrum);
                        orientList.Add(PlotOrientation.Z);
                        typeList.Add(PlotType.Waveform);
                        orientList.Add(PlotOrientation.Z);
                    }
                    break;

                // Orbit and Path ignore the layout and always produce one entry with Unspecified
                // orientation.
                case enPlotType.Orbit:
                    typeList.Add(PlotType.Orbit);
                    orientList.Add(PlotOrientation.Unspecified);
                    break;

                // Transient has only X and Y tests, so Z-only layouts such as ZSingle give empty
                // arrays for this type.
                case enPlotType.Transient:
                    if(((enpl == enPlotLayout.Single || enpl == enPlotLayout.Double)
                        || (enpl == enPlotLayout.XYPlusAlarmGauge)))
                    {
                        typeList.Add(PlotType.Transient);
                        orientList.Add(PlotOrientation.X);
                    }

                    if(((enpl == enPlotLayout.AltSingle || enpl == enPlotLayout.Double)
                        || (enpl == enPlotLayout.XYPlusAlarmGauge)))
                    {
                        typeList.Add(PlotType.Transient);
                        orientList.Add(PlotOrientation.Y);
                    }
                    break;

                case enPlotType.Path:
                    typeList.Add(PlotType.Path);
                    orientList.Add(PlotOrientation.Unspecified);
                    break;

            }

            pTypes = typeList.ToArray();
            pOrients = orientList.ToArray();
        }

        /// <summary>
        /// Inverse of the direction mapping for X, Y and Z; Unspecified and any unlisted value
        /// become X_Y.
        /// </summary>
        public static enDirection ToDirection(PlotOrientation po)
        {

            switch (po)
            {
                case PlotOrientation.X: return enDirection.X;
                case PlotOrientation.Y: return enDirection.Y;
                case PlotOrientation.Unspecified: return enDirection.X_Y;
                case PlotOrientation.Z: return enDirection.Z;
                default: return enDirection.X_Y;
            }
        }

        /// <summary>
        /// SpecAndWfrm folds into Combined, and any value not listed gives None.
        /// </summary>
        public static PlotType ToPlotType(enPlotType enpt)
        {
            switch (enpt)
            {
                case enPlotType.Waveform: return PlotType.Waveform;
                case enPlotType.Spectrum: return PlotType.Spectrum;
                case enPlotType.SpecAndWfrm: return PlotType.Combined;
                case enPlotType.Orbit: return PlotType.Orbit;
                case enPlotType.Transient: return PlotType.Transient;
                case enPlotType.Path: return PlotType.Path;
                default: return PlotType.None;
            }
        }
    }
}
