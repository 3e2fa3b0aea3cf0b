/*
 * Holds one image with its index and timestamp, stored either as bytes or as 16-bit words
 * depending on the constructor, with the other array left null. BytesLength gives the payload size
 * in bytes, counting two per word, or zero when neither array is set.
 */
using System;

namespace ImageAccess
{
    public class QUAVIREX_Image
    {
        private byte[] _bytes;
        private ushort[] _words;
        private uint _imageIndex;
        private DateTime _imageTime;

        /// <summary>
        /// The array is kept by reference, not copied, so changes the caller makes later show
        /// through Bytes.
        /// </summary>
        public QUAVIREX_Image(byte[] bytes, uint imageIndex, DateTime imageTime)
        {
            _bytes = bytes;
            _words = null;
            _imageIndex = imageIndex;
            _imageTime = imageTime;
        }

        public QUAVIREX_Image(ushort[] words, uint imageIndex, DateTime imageTime)
        {
            _bytes = null;
            _words = words;
            _imageIndex = imageIndex;
            _imageTime = imageTime;
        }

        public byte[] Bytes
        {
            get { return _bytes; }
        }

        public ushort[] Words
        {
            get { return _words; }
        }

        public int BytesLength
        {
            get
            {
                if (_bytes != null)
                    return _bytes.Length;
                if (_words != null)
                    return 2 * _words.Length;

                return 0;
            }
        }

        public uint ImageIndex
        {
            get { return _imageIndex; }
            set { _imageIndex = value; }
        }

        public DateTime ImageTime
        {
            get { return _imageTime; }
            set { _imageTime = value; }
        }
    }
}
