/*
 * Holds a recording name together with a jagged array of float coordinates, exposed as plain
 * settable properties.
 */
namespace RecordingViewer
{
    public class ShaftLocationCollection
    {
        #region Properties

        public string Recording { get; set; }
        public float[][] Coordinates { get; set; }

        #endregion

        #region Constructors

        public ShaftLocationCollection()
        {

        }

        #endregion

    }
}
