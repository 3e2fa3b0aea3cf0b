/*
 * Holds a left and a right image with one shared index and a separate timestamp for each side. The
 * images are stored as byte arrays, as word arrays, or as words copied out of two Emgu CV
 * matrices, and whichever form a constructor does not use is left null.
 */
using System;
using System.Collections.Generic;
using Emgu.CV;

namespace ImageAccess
{
    public class QUAVIREX_ImagePair
    {
        private byte[] _bytesL;
        private byte[] _bytesR;
        private ushort[] _wordsL;
        private ushort[] _wordsR;
        private uint _imageIndex;
        private DateTime _imageTimeL;
        private DateTime _imageTimeR;

        /// <summary>
        /// Both arrays are stored by reference, and left and right are not checked for equal size.
        /// </summary>
        public QUAVIREX_ImagePair(byte[] bytesL, byte[] bytesR, uint imageIndex, DateTime imageTimeL, DateTime imageTimeR)
        {
            _bytesL = bytesL;
            _bytesR = bytesR;
            _wordsL = null;
            _wordsR = null;
            _imageIndex = imageIndex;
            _imageTimeL = imageTimeL;
            _imageTimeR = imageTimeR;
        }

        public QUAVIREX_ImagePair(ushort[] wordsL, ushort[] wordsR, uint imageIndex, DateTime imageTimeL, DateTime imageTimeR)
        {
            _bytesL = null;
            _bytesR = null;
            _wordsL = wordsL;
            _wordsR = wordsR;
            _imageIndex = imageIndex;
            _imageTimeL = imageTimeL;
            _imageTimeR = imageTimeR;
        }

        /// <summary>
        /// Each word array is sized rows times columns times channels, so 480 by 640 with one
        /// channel gives 307200 words. The matrix data is then copied in as ushort elements, so
        /// later changes to the matrices do not affect the pair.
        /// </summary>
        public QUAVIREX_ImagePair(Mat frmL_16, Mat frmR_16, uint imageIndex, DateTime imageTimeL, DateTime imageTimeR)
        {
            _bytesL = null;
            _bytesR = null;
            _wordsL = new ushort[frmL_16.Rows * frmL_16.Cols * frmL_16.NumberOfChannels];
            _wordsR = new ushort[frmR_16.Rows * frmR_16.Cols * frmR_16.NumberOfChannels];
            frmL_16.CopyTo<ushort>(_wordsL);
            frmR_16.CopyTo<ushort>(_wordsR);
            _imageIndex = imageIndex;
            _imageTimeL = imageTimeL;
            _imageTimeR = imageTimeR;
        }

        public byte[] BytesL
        {
            get { return _bytesL; }
        }

        public byte[] BytesR
        {
            get { return _bytesR; }
        }

        public ushort[] WordsL
        {
            get { return _wordsL; }
        }

        public ushort[] WordsR
        {
            get { return _wordsR; }
        }

        /// <summary>
        /// Measured from the left image only: the left byte length, two bytes per left word, or
        /// zero. The right image is never consulted.
        /// </summary>
        public int BytesLength
        {
            get
            {
                if (_bytesL != null)
                    return _bytesL.Length;
                if (_wordsL != null)
                    return 2 * _wordsL.Length;

                return 0;
            }
        }

        /// <summary>
        /// One index covers both images, while each side keeps its own timestamp in ImageTimeL and
        /// ImageTimeR.
        /// </summary>
        public uint ImageIndex
        {
            get { return _imageIndex; }
            set { _imageIndex = value; }
        }

        public DateTime ImageTimeL
        {
            get { return _imageTimeL; }
            set { _imageTimeL = value; }
        }

        public DateTime ImageTimeR
        {
            get { return _imageTimeR; }
            set { _imageTimeR = value; }
        }

    }
}
