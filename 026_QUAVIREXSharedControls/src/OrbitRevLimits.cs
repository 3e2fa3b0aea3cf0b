/*
 * Settings object for limiting orbit plots by revolution: an on/off flag and a limit, a current
 * and a maximum rev block, whether blocks exist, and samples per block. It can be copied, compared
 * field by field, and written to or read from XML. The XML form is a fixed sequence of elements
 * that starts with a format version.
 */
using System;
using System.Xml;
using System.Globalization;

namespace QUAVIREX.Shared.Controls
{
    public class OrbitRevLimits
    {
        /// <summary>
        /// The defaults leave limiting off, with a limit of one revolution and no blocks.
        /// </summary>
        public OrbitRevLimits()
        {
            _limitRevs = false;
            _revsLimit = 1;
            _revsBlock = 0;
            _revsBlockMax = 0;
            _haveRevBlocks = false;
            _sampPerBlock = 0;
        }
        public OrbitRevLimits(OrbitRevLimits orl)
        {
            _limitRevs = orl._limitRevs;
            _revsLimit = orl._revsLimit;
            _revsBlock = orl._revsBlock;
            _revsBlockMax = orl._revsBlockMax;
            _haveRevBlocks = orl._haveRevBlocks;
            _sampPerBlock = orl._sampPerBlock;
        }
        /// <summary>
        /// Compares all six settings but not the version field. Float and double are compared
        /// exactly, so values that differ only by rounding count as different.
        /// </summary>
        public bool IsReplica(OrbitRevLimits orl)
        {
            if (_limitRevs != orl._limitRevs) return false;
            if (_revsLimit != orl._revsLimit) return false;
            if (_revsBlock != orl._revsBlock) return false;
            if (_revsBlockMax != orl._revsBlockMax) return false;
            if (_haveRevBlocks != orl._haveRevBlocks) return false;
            if (_sampPerBlock != orl._sampPerBlock) return false;

            return true;
        }
        #region Xml
        protected int _orlVersion = 1;

        public void ToXml(XmlTextWriter xw)
        {
            // The elements must stay in this order, because FromXml reads them one after another
            // with ReadElementString, which throws when the next element's name does not match.
            xw.WriteElementString("version", _orlVersion.ToString());
            xw.WriteElementString("limitRevs", _limitRevs.ToString());
            xw.WriteElementString("revsLimit", _revsLimit.ToString());
            xw.WriteElementString("revsBlock", _revsBlock.ToString());
            xw.WriteElementString("revsBlockMax", _revsBlockMax.ToString());
            xw.WriteElementString("haveRevBlocks", _haveRevBlocks.ToString());
            xw.WriteElementString("sampPerBlock", _sampPerBlock.ToString());
        }
        public void FromXml(XmlTextReader xr, CultureInfo ci)
        {
            int version = int.Parse(xr.ReadElementString("version"));

            // Versions newer than this class supports are rejected; equal or older versions are
            // read with the current layout.
            if (version > _orlVersion)
                throw (new System.Exception("Invalid OrbitRevLimits version"));

            _limitRevs = bool.Parse(xr.ReadElementString("limitRevs"));
            // ToXml formats these values with the current culture, so ci should be the culture
            // that was current when they were written. For example, "1,5" written under a
            // comma-decimal culture and parsed with the invariant culture and NumberStyles.Any
            // gives 15.
            _revsLimit = float.Parse(xr.ReadElementString("revsLimit"), NumberStyles.Any, ci);
            _revsBlock = int.Parse(xr.ReadElementString("revsBlock"));
            _revsBlockMax = int.Parse(xr.ReadElementString("revsBlockMax"));
            _haveRevBlocks = bool.Parse(xr.ReadElementString("haveRevBlocks"));
            _sampPerBlock = double.Parse(xr.ReadElementString("sampPerBlock"), NumberStyles.Any, ci);
        }

        #endregion

        #region MVC

        /// <summary>
        /// Plain backing fields; the properties below set them without validation, so any range
        /// rule is up to callers.
        /// </summary>
        bool _limitRevs;
        float _revsLimit;
        int _revsBlock; //when sampling per rev, we allow the block (rev then move) to move forward
        int _revsBlockMax;
        bool _haveRevBlocks;
        double _sampPerBlock;

        public bool LimitRevs
        {
            get { return _limitRevs; }
            set { _limitRevs = value; }
        }
        public float Limit
        {
            get { return _revsLimit; }
            set { _revsLimit = value; }
        }
        public int Block
        {
            get { return _revsBlock; }
            set { _revsBlock = value; }
        }
        public int MaxBlock
        {
            get { return _revsBlockMax; }
            set { _revsBlockMax = value; }
        }
        public bool HaveRevBlocks
        {
            get { return _haveRevBlocks; }
            set { _haveRevBlocks = value; }
        }
        public double SampPerBlock
        {
            get { return _sampPerBlock; }
            set { _sampPerBlock = value; }
        }
        #endregion
    }
}
