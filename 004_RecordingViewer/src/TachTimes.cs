/*
 * Plain holder of index, tick, time and period values, all zeroed by the constructor.
 */
namespace RecordingViewer
{
    public class TachTimes
    {
        public uint index;
        public uint tick;
        public double time;
        public double period;
        public TachTimes()
        {
            index = 0;
            tick = 0;
            time = 0.0;
            period = 0.0;
            } 
    }
}
