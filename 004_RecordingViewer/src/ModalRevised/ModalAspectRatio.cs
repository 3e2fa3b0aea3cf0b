/*
 * A named crop size with its allowed frame rates, placed at the centre of a 1920x1200 area. For
 * 1280x720, top is 600 - 360 = 240 and left is 960 - 640 = 320. Integer halving drops the
 * remainder, so a width of 1281 also gives left 320.
 */
namespace RecordingViewer.ModalRevised
{
    public class ModalAspectRatio
    {
        const int max_width = 1920;
        const int max_height = 1200;
        const int horizontal_center = max_width >> 1;
        const int vertical_center = max_height >> 1;

        private string _name;
        private int _width;
        private int _height;
        private int _top;
        private int _left;
        private double[] _frameRates;

        /// <summary>
        /// Top and Left are computed only here. Setting Width or Height later does not move them. A
        /// size larger than 1920x1200 gives a negative offset.
        /// </summary>
        public ModalAspectRatio(string name, int width, int height, double[] frameRates)
        {
            _name = name;
            _width = width;
            _height = height;
            // Stores the caller's array reference, so later changes to that array show through
            // FrameRates.
            _frameRates = frameRates;

            _top = vertical_center - _height / 2;
            _left = horizontal_center - _width / 2;
        }

        // *********************************************************

        public string Name { get { return _name; } set { _name = value; } }

        public int Width { get { return _width; } set { _width = value; } }
        public int Height { get { return _height; } set { _height = value; } }

        public double[] FrameRates { get { return _frameRates; } set { _frameRates = value; } }

        public int Top { get { return _top; } set { _top = value; } }
        public int Left { get { return _left; } set { _left = value; } }




    }

}
