/*
 * Holds five unsigned values for a camera image: width, height, X and Y offsets and a format code.
 * Each is a plain read/write property over a private field, with no range checks or links between
 * them, so any combination of values is accepted.
 */
namespace RecordingViewer.ModalRevised
{
    public class CameraSettings
    {      
        private uint _width;
        private uint _height;
        private uint _offsetX;
        private uint _offsetY;
        private uint _format;

        /// <summary>
        /// The parameterless constructor leaves every value at zero until the properties are set.
        /// </summary>
        public CameraSettings() { }
        public CameraSettings(uint width,uint height,uint offsetX,uint offsetY,uint format) {
            _width = width;
            _height = height;
            _offsetX = offsetX;
            _offsetY = offsetY;
            _format = format;
        }

        #region Properties
        public uint Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public uint Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public uint OffsetX
        {
            get { return _offsetX; }
            set { _offsetX = value; }
        }

        public uint OffsetY
        {
            get { return _offsetY; }
            set { _offsetY = value; }
        }

        public uint Format
        {
            get { return _format; }
            set { _format = value; }
        }
        #endregion
    }
}
