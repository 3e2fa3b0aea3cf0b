/*
 * Describes one overlay trace: a data type, destination and source region names with their
 * orientations, a data offset, and a historical flag. It can be built from explicit values or from
 * a BaseOverlayTrace. Both constructors reject a trace whose source and destination share a name
 * and orientation, but the second one allows this for historical traces. IsDuplicate compares the
 * descriptive fields. ToXml and FromXml prefix every element name with a key supplied by the
 * caller, so several traces can sit side by side in one document.
 */
namespace QUAVIREX.Shared.Controls
{
    using QUAVIREX.Common;
    using System;
    using System.Globalization;
    using System.Xml;

    public class OverlayTraceDetails
    {
        private PlotType _dataType;
        private string _dstRoiName;
        private PlotOrientation _dstDir;
        private string _srcRoiName;
        private PlotOrientation _srcDir;
        private int _dataOffset;
        /// <summary>
        /// Set only by the constructor that takes a BaseOverlayTrace.
        /// </summary>
        private bool _isHistorical;
        /// <summary>
        /// Version of the last document read. FromXml sets it to 1 when the version element is
        /// absent.
        /// </summary>
        protected int _fromXmlVer;
        /// <summary>
        /// Format number written by ToXml. FromXml refuses documents that declare a higher one.
        /// </summary>
        protected int version = 2;

        /// <summary>
        /// Throws when the names are equal under ordinal string comparison (two nulls count as
        /// equal) and the orientations match.
        /// </summary>
        public OverlayTraceDetails(PlotType dataType, string dstRoiName, PlotOrientation dstDir, string srcRoiName, PlotOrientation srcDir, int offset)
        {
            this._dataType = dataType;
            this._dstRoiName = dstRoiName;
            this._dstDir = dstDir;
            this._srcRoiName = srcRoiName;
            this._srcDir = srcDir;
            this._dataOffset = offset;
            if ((this._dstRoiName == this._srcRoiName) && (this._dstDir == this._srcDir))
            {
                throw new Exception("RoiPlotDetails.OverlayTraceDetails.Constructor - Source and destination are same ROI and direction");
            }
        }

        public OverlayTraceDetails()
        {
        }

        /// <summary>
        /// Converts the overlay's enums to PlotOrientation through EnumHelper. The destination
        /// direction comes from the dstDir argument, not from ovly.
        /// </summary>
        public OverlayTraceDetails(enDirection dstDir, BaseOverlayTrace ovly)
        {
            this._dataType = EnumHelper.ToPlotType(ovly.DataType);
            this._dstRoiName = ovly.DestinationRoi.Name;
            this._dstDir = EnumHelper.ToPlotOrientation(dstDir);
            this._srcRoiName = ovly.SourceRoi.Name;
            this._srcDir = EnumHelper.ToPlotOrientation(ovly.SourceDirection);
            this._dataOffset = ovly.DataOffset;
            this._isHistorical = ovly.IsHistorical;
            // Historical traces may share region and direction with their destination; any other
            // trace throws, as in the first constructor.
            if (!ovly.IsHistorical && (this._dstRoiName == this._srcRoiName) && (this._dstDir == this._srcDir))
            {
                throw new Exception("RoiPlotDetails.OverlayTraceDetails.Constructor - Source and destination are same ROI and direction");
            }
        }

        /// <summary>
        /// Returns true only when the data type, both region names, both orientations and the
        /// offset all match. A null o throws.
        /// </summary>
        public bool IsDuplicate(OverlayTraceDetails o)
        {
            if (this._dataType != o._dataType)
            {
                return false;
            }
            if (this._dstRoiName != o._dstRoiName)
            {
                return false;
            }
            if (this._dstDir != o._dstDir)
            {
                return false;
            }
            if (this._srcRoiName != o._srcRoiName)
            {
                return false;
            }
            if (this._srcDir != o._srcDir)
            {
                return false;
            }
            if (this._dataOffset != o._dataOffset)
            {
                return false;
            }
            return true;
        }

        public PlotType DataType => 
            this._dataType;

        public PlotOrientation DestinationDirection => 
            this._dstDir;

        public string DestinationRoiName => 
            this._dstRoiName;

        public string SourceRoiName => 
            this._srcRoiName;

        public PlotOrientation SourceOrientation => 
            this._srcDir;

        /// <summary>
        /// Converts the stored orientation back to a direction through EnumHelper.
        /// </summary>
        public enDirection SourceDirection => 
            EnumHelper.ToDirection(this._srcDir);

        public int DataOffset => 
            this._dataOffset;

        public bool IsHistorical => 
            this._isHistorical;

        /// <summary>
        /// Each element name is key plus a suffix; for example, key ovly_0 gives ovly_0version and
        /// ovly_0_dataType. Enums are written as integers.
        /// </summary>
        public virtual void ToXml(string key, XmlTextWriter xw)
        {
            xw.WriteElementString(key + "version", this.version.ToString());
            xw.WriteElementString(key + "_dataType", ((int) this._dataType).ToString());
            xw.WriteElementString(key + "_dstRoiName", this._dstRoiName);
            xw.WriteElementString(key + "_dstDir", ((int) this._dstDir).ToString());
            xw.WriteElementString(key + "_srcRoiName", this._srcRoiName);
            xw.WriteElementString(key + "_srcDir", ((int) this._srcDir).ToString());
            xw.WriteElementString(key + "_dataOffset", this._dataOffset.ToString());
        }

        public virtual void FromXml(string key, XmlTextReader xr, CultureInfo ci)
        {
            this._fromXmlVer = 1;
            // The version element is optional. If the reader's current element is not the
            // versioned name, reading starts at _dataType and version 1 is assumed.
            if (xr.Name == key + "version")
            {
                this._fromXmlVer = int.Parse(xr.ReadElementString(key + "version"));
            }
            if (this._fromXmlVer > this.version)
            {
                throw new Exception("Invalid OverlayTraceDetails version");
            }
            // The remaining elements are read in the order ToXml writes them, and
            // ReadElementString throws if the next element has a different name.
            this._dataType = (PlotType) int.Parse(xr.ReadElementString(key + "_dataType"));
            this._dstRoiName = xr.ReadElementString(key + "_dstRoiName");
            this._dstDir = (PlotOrientation) int.Parse(xr.ReadElementString(key + "_dstDir"));
            this._srcRoiName = xr.ReadElementString(key + "_srcRoiName");
            this._srcDir = (PlotOrientation) int.Parse(xr.ReadElementString(key + "_srcDir"));
            this._dataOffset = int.Parse(xr.ReadElementString(key + "_dataOffset"));
        }
    }
}
