/*
 * Maps a fixed set of context menu items to a lookup key and to display text. GetContextMenuKey
 * returns the enum member's name. GetContextMenuText switches on the member to read the matching
 * string from the project's Resources class, and returns an empty string for any value without a
 * case. Four last members carry explicit values and share display text with earlier members while
 * keeping their own names, so they give the same text under a different key.
 */
using System.Windows.Forms;

using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{
    public static class ContextMenuHelper
    {
        #region Nested Classes

        /// <summary>
        /// Members from AddAnnotation down to CreateMeasLocArray take the implicit values 0 to 59
        /// in declaration order, so inserting or removing one shifts every value after it.
        /// </summary>
        public enum ContextMenuItems
        {
            /// <summary>
            /// AddAnnotation has value 0, which is also the value of a ContextMenuItems field that
            /// was never assigned.
            /// </summary>
            AddAnnotation,
            AddPolygonPoint,
            AddPolylinePoint,
            Annotations,
            /// <summary>
            /// AnnotationBar has no case in GetContextMenuText, so its text is an empty string.
            /// </summary>
            AnnotationBar,
            AnnotationID,
            AnnotationPropertiesDots,
            AutoLocate,
            BringAnnotationToFront,
            ClearClipboard,
            Copy,
            CopyAllAnnotations,
            CopyAnnotation,
            CopyImage,
            CursorReadout,
            DeleteAllAnnotations,
            DeleteAnnotation,
            DeleteAllRegionSegments,
            DeleteRegionSegment,
            DeleteAllDistances,
            DeleteDistance,
            DeletePolygonPoint,
            DeletePolylinePoint,
            DisplayMode,
            Ellipse,
            HideVirtSens,
            Image,
            InitFilter,
            InitFiltManual,
            InitFiltHdr,
            Line,
            MeasAutoPosValue,
            MeasPointDistance,
            Paste,
            PasteAtClick,
            PasteOrig,
            Polygon,
            Polyline,
            Rectangle,
            RefreshROI,
            RoiOptions,
            SaveAnnotations,
            SendAnnotationToBack,
            Text,
            DeleteAllROIs,
            DeleteROI,
            DuplicateAllROIs,
            DuplicateROI,
            RecalculateROI,
            RecalculateAllROIs,
            ShowROIProperties,
            ShowHiddenROIs,
            ShowVirtSens,
            MaxZoom,
            UndoRoiChanges,
            DeleteAllMeasLocs,
            DeleteMeasLoc,
            DuplicateMeasLoc,
            DuplicateAllMeasLocs,
            /// <summary>
            /// CreateMeasLocArray is the last implicit member, at 59; the explicit values below
            /// continue from 60 with no gap.
            /// </summary>
            CreateMeasLocArray,
            // names that callers use: an alias shares its member's value, the others have their own
            DeleteAllMeasurementLocations = 60,
            DeleteMeasurementLocation = 61,
            DuplicateAllMeasurementLocations = 62,
            DuplicateMeasurementLocation = 63,
        };

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the member name, such as "DuplicateROI". For DuplicateMeasurementLocation it
        /// returns that name, not "DuplicateMeasLoc", even though both give the same text. A value
        /// cast from an integer outside the enum returns its digits, such as "99".
        /// </summary>
        public static string GetContextMenuKey(ContextMenuItems item)
        {
            return item.ToString();
        }

        /// <summary>
        /// Each call reads the string from Resources at that moment; nothing is cached here. Every
        /// named member except AnnotationBar has a case, and that member and any undefined integer
        /// cast to the enum fall to default.
        /// </summary>
        public static string GetContextMenuText(ContextMenuItems item)
        {
            // A member added to the enum also needs a case here, otherwise its text comes back
            // empty through default.
            switch (item)
            {
                case ContextMenuItems.AddAnnotation:
                    return Resources.ctx_AddAnnotation;
                case ContextMenuItems.AddPolygonPoint:
                    return Resources.ctx_AddPolygonPoint;
                case ContextMenuItems.AddPolylinePoint:
                    return Resources.ctx_AddPolylinePoint;
                case ContextMenuItems.Annotations:
                    return Resources.ctx_Annotations;
                // AnnotationID is shown with the ctx_ROIs string, not one named after the member.
                case ContextMenuItems.AnnotationID:
                    return Resources.ctx_ROIs;
                case ContextMenuItems.AnnotationPropertiesDots:
                    return Resources.ctx_AnnotationPropertiesDots;
                case ContextMenuItems.AutoLocate:
                    return Resources.ctx_AutoLocate;
                case ContextMenuItems.BringAnnotationToFront:
                    return Resources.ctx_BringAnnotationToFront;
                case ContextMenuItems.ClearClipboard:
                    return Resources.ctx_ClearClipboard;
                case ContextMenuItems.Copy:
                    return Resources.ctx_Copy;
                case ContextMenuItems.CopyAllAnnotations:
                    return Resources.ctx_CopyAllAnnotations;
                case ContextMenuItems.CopyAnnotation:
                    return Resources.ctx_CopyAnnotation;
                case ContextMenuItems.CopyImage:
                    return Resources.ctx_CopyImage;
                case ContextMenuItems.CursorReadout:
                    return Resources.ctx_CursorReadout;
                case ContextMenuItems.DeleteAllAnnotations:
                    return Resources.ctx_DeleteAllAnnotations;
                case ContextMenuItems.DeleteAnnotation:
                    return Resources.ctx_DeleteAnnotation;
                case ContextMenuItems.DeleteAllRegionSegments:
                    return Resources.ctx_DeleteAllRegionSegments;
                case ContextMenuItems.DeleteRegionSegment:
                    return Resources.ctx_DeleteRegionSegmentx;
                case ContextMenuItems.DeleteAllDistances:
                    return Resources.ctx_DeleteAllDistances;
                case ContextMenuItems.DeleteDistance:
                    return Resources.ctx_DeleteDistance;
                case ContextMenuItems.DeletePolygonPoint:
                    return Resources.ctx_DeletePolygonPoint;
                case ContextMenuItems.DeletePolylinePoint:
                    return Resources.ctx_DeletePolylinePoint;
                case ContextMenuItems.DisplayMode:
                    return Resources.ctx_DisplayMode;
                case ContextMenuItems.Ellipse:
                    return Resources.ctx_Ellipse;
                case ContextMenuItems.HideVirtSens:
                    return Resources.ctx_HideVirtSens;
                case ContextMenuItems.Image:
                    return Resources.ctx_Image;
                case ContextMenuItems.InitFilter:
                    return Resources.ctx_InitFilter;
                // InitFiltManual and InitFiltHdr read resources spelled InitFilterManual and
                // InitFilterHDR, so member names and resource names do not match letter for
                // letter.
                case ContextMenuItems.InitFiltManual:
                    return Resources.ctx_InitFilterManual;
                case ContextMenuItems.InitFiltHdr:
                    return Resources.ctx_InitFilterHDR;
                case ContextMenuItems.Line:
                    return Resources.ctx_Line;
                case ContextMenuItems.MeasAutoPosValue:
                    return Resources.ctx_MeasAutoPosValue;
                case ContextMenuItems.MeasPointDistance:
                    return Resources.ctx_MeasPointDistance;
                case ContextMenuItems.Paste:
                    return Resources.ctx_Paste;
                case ContextMenuItems.PasteAtClick:
                    return Resources.ctx_PasteAtClick;
                case ContextMenuItems.PasteOrig:
                    return Resources.ctx_PasteOrig;
                case ContextMenuItems.Polygon:
                    return Resources.ctx_Polygon;
                case ContextMenuItems.Polyline:
                    return Resources.ctx_Polyline;
                case ContextMenuItems.Rectangle:
                    return Resources.ctx_Rectangle;
                // Resource names use their own casing, such as ctx_RefreshRoi for RefreshROI and
                // ctx_UndoROIChanges for UndoRoiChanges; renaming either side needs the matching
                // edit here.
                case ContextMenuItems.RefreshROI:
                    return Resources.ctx_RefreshRoi;
                case ContextMenuItems.RoiOptions:
                    return Resources.ctx_RoiOptions;
                case ContextMenuItems.SaveAnnotations:
                    return Resources.ctx_SaveAnnotations;
                case ContextMenuItems.SendAnnotationToBack:
                    return Resources.ctx_SendAnnotationToBack;
                case ContextMenuItems.Text:
                    return Resources.ctx_Text;
                case ContextMenuItems.DeleteAllROIs:
                    return Resources.ctx_DeleteAllRois;
                case ContextMenuItems.DeleteROI:
                    return Resources.ctx_DeleteRoi;
                case ContextMenuItems.DuplicateAllROIs:
                    return Resources.ctx_DuplicateAllRois;
                case ContextMenuItems.DuplicateROI:
                    return Resources.ctx_DuplicateRoi;
                case ContextMenuItems.RecalculateROI:
                    return Resources.ctx_RecalculateRoi;
                case ContextMenuItems.RecalculateAllROIs:
                    return Resources.ctx_RecalculateAllRois;
                case ContextMenuItems.ShowROIProperties:
                    return Resources.ctx_ShowROIProperties;
                case ContextMenuItems.ShowHiddenROIs:
                    return Resources.ctx_ShowHiddenROIs;
                case ContextMenuItems.ShowVirtSens:
                    return Resources.ctx_ShowVirtSens;
                case ContextMenuItems.MaxZoom:
                    return Resources.ctx_MaxZoom;
                case ContextMenuItems.UndoRoiChanges:
                    return Resources.ctx_UndoROIChanges;
                // Each pair of stacked labels maps a short name and its longer name to one
                // resource string. The two members have different values, so both labels can stand
                // together.
                case ContextMenuItems.DeleteAllMeasLocs:
                case ContextMenuItems.DeleteAllMeasurementLocations:
                    return Resources.ctx_DeleteAllMeasLocs;
                case ContextMenuItems.DeleteMeasLoc:
                case ContextMenuItems.DeleteMeasurementLocation:
                    return Resources.ctx_DeleteMeasLoc;
                case ContextMenuItems.DuplicateMeasLoc:
                case ContextMenuItems.DuplicateMeasurementLocation:
                    return Resources.ctx_DuplicateMeasLoc;
                case ContextMenuItems.DuplicateAllMeasLocs:
                case ContextMenuItems.DuplicateAllMeasurementLocations:
                    return Resources.ctx_DuplicateAllMeasLocs;
                case ContextMenuItems.CreateMeasLocArray:
                    return Resources.ctx_CreateMeasLocArray;
                // An unlisted item gives blank text rather than an exception.
                default:
                    return string.Empty;
            }
        }

        #endregion
    }
}
