using System;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Contain a TopFreq line used by this application. To create TopFreq
    /// formatted output, the data needs to be in this containter.
    /// </summary>
    public class TopFreqContainer
    {
        #region Variables
        private bool      _selected = true;   //!< Should a line be selected?
        private string    _filename = "";     //!< Filename/cell name.
        private float     _baseFreq = 0.0F;   //!< Frequency in Hz.
        private float     _lowFreq  = 0.0F;   //!< Lowest frequency display value.
        private float     _highFreq = 0.0F;   //!< Highest frequency display value.
        private Guid      _id;                //!< Internal id tracking number, so we can find these things.

        #endregion Variables

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="selected">True if this line should be included in the results.</param>
        /// <param name="filename">File/cell identifier.</param>
        /// <param name="baseFreq">Base frequency for this line (Hz).</param>
        /// <param name="lowFreq">Beginning of range of frequencies to mark (Hz).</param>
        /// <param name="highFreq">End of range of frequencies to mark (Hz).</param>
public TopFreqContainer(bool selected, string filename, float baseFreq, float lowFreq, float highFreq)
        {
            _selected = selected;
            // A null filename is stored as given. The empty-string default above is always
            // overwritten by both constructors.
            _filename = filename;
            _baseFreq = baseFreq;
            // No order is enforced between low and high, and none against the base frequency, so
            // callers must keep low at or below high themselves.
            _lowFreq  = lowFreq;
            _highFreq = highFreq;
            // Each new line gets a fresh id. The id is the only field not settable afterwards, so
            // it stays fixed for the object's life.
            _id = Guid.NewGuid();
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="tfc">TopFreqContainer to copy.</param>
        public TopFreqContainer(TopFreqContainer tfc)
        {
            _selected = tfc.Selected;
            _filename = tfc.Filename;
            _baseFreq = tfc.BaseFreq;
            _lowFreq  = tfc.FreqLow;
            _highFreq = tfc.FreqHigh;
            // The copy keeps the source's id rather than drawing a new one, so a copy and its
            // original are found as the same line. Edits to either stay separate because the
            // fields are copied one by one.
            _id = tfc._id;
        }

        // Properties.
        public bool    Selected
        {
            get             {return _selected;}
            set             {_selected = value;}
        }
        public string  Filename
        {
            get             {return _filename;}
            set             {_filename = value;}
        }
        public float   BaseFreq
        {
            get             {return _baseFreq;}
            set             {_baseFreq = value;}
        }
        public float   FreqLow
        {
            get             {return _lowFreq;}
            set             {_lowFreq = value;}
        }
        public float   FreqHigh
        {
            get             {return _highFreq;}
            set             {_highFreq = value;}
        }
        public Guid    Id
        {
            get             {return _id;}
        }
    }
}
