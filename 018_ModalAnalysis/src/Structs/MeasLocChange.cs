using System;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// What changed on one measurement location since the project's data was last brought up to
    /// date; the flags of several changes to one location are gathered in one entry.
    /// </summary>
    public class MeasLocChange
    {
        public MeasLocChange(MeasurementLocationStruct measLoc, enMeasLocChangeType change)
        {
            MeasLoc = measLoc;
            Change = change;
        }

        public MeasurementLocationStruct MeasLoc { get; private set; }
        public enMeasLocChangeType Change { get; set; }
    }
}
