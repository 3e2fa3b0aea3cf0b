/*
 * Holds tach trigger settings: StartTriggerProps and RefTriggerProps each store a trigger type,
 * level and channel, and ModalTachProperties combines one of each with a post-trigger sample
 * count. The accessors only assign and return fields, so no value is checked.
 */
using System;
using OpenLayers.Base;                      // For TriggerType

namespace RecordingViewer
{
    // WIN576 Start and Reference triggers are shared across acquisition channels

    public class StartTriggerProps
    {
        private TriggerType _type;
        private double _level;
        private int _chan;

        public TriggerType Type { get { return _type; } set { _type = value; } }
        public double Level { get { return _level; } set { _level = value; } }
        public int Chan { get { return _chan; } set { _chan = value; } }

        /// <summary>
        /// Defaults to a software trigger at level 0 on channel 0.
        /// </summary>
        public StartTriggerProps()
        {
            _type = TriggerType.Software;
            _level = 0;
            _chan = 0;
        }
    }

    public class RefTriggerProps
    {
        private ReferenceTriggerType _type;
        private double _level;
        private int _chan;

        public ReferenceTriggerType Type { get { return _type; } set { _type = value; } }
        public double Level { get { return _level; } set { _level = value; } }
        public int Chan { get { return _chan; } set { _chan = value; } }

        /// <summary>
        /// Same defaults as the start trigger, using the reference trigger's own software type.
        /// </summary>
        public RefTriggerProps()
        {
            _type = ReferenceTriggerType.Software;
            _level = 0;
            _chan = 0;
        }
    }

    public class ModalTachProperties
    {
        private StartTriggerProps _startTrigger;
        private RefTriggerProps _refTrigger;
        private int _postTriggerSamples;
        public StartTriggerProps StartTrigger { get { return _startTrigger; } set { _startTrigger = value; } }
        public RefTriggerProps RefTrigger { get { return _refTrigger; } set { _refTrigger = value; } }
        public int PostTriggerSamples { get { return _postTriggerSamples; } set { _postTriggerSamples = value; } }


        /// <summary>
        /// Both trigger objects are built here, so they are non-null unless a caller assigns null
        /// through the setters; the post-trigger count starts at 0.
        /// </summary>
        public ModalTachProperties()
        {
            _startTrigger = new StartTriggerProps();
            _refTrigger = new RefTriggerProps();

            _postTriggerSamples = 0;

        }
    }

}
