using System;
using System.Collections.Generic;



using LorraRex;
using QUAVIREX.Common;
using ImageAccess;


namespace QUAVIREX.Calculations
{
    /// <summary>
    /// Temporary read container - this is used when reading data from non-buffer sources such as messages or IRIG
    /// </summary>
    public class TmpReadContainer
    {
        #region MemberData
        /// <summary>
        /// Holds one read from a message or IRIG source, with its index, time and raw 16-bit
        /// samples.
        /// </summary>
        public uint _idx;
        public DateTime _date;
        public UInt16[] _data;
        #endregion // MemberData

        #region CTOR/DTOR
        // creation for processing
        public TmpReadContainer(uint idx, DateTime date, UInt16[] data)
        {
            _idx = idx;
            _date = date;
            _data = data;
        }

        // out of region placement (first read etc)
        public TmpReadContainer(TmpReadContainer src)
        {
            _idx = src._idx;
            _date = src._date;
            // The copy takes its own pooled buffer so it can outlive the source; the pool owns
            // that buffer under the key "prf_rd".
            _data = BufferPool.Instance.GetU16Buffer("prf_rd", src._data.Length);
            src._data.CopyTo(_data, 0);
        }

        #endregion
    }
}
