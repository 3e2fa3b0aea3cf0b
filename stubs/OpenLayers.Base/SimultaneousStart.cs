// Stand-in for OpenLayers.Base.SimultaneousStart: starts the subsystems added to it from one common
// clock, so the simulated input and output run in step.
using System.Collections.Generic;
using System.Diagnostics;

namespace OpenLayers.Base
{
    public class SimultaneousStart
    {
        readonly List<SubsystemBase> _subsystems = new List<SubsystemBase>();
        bool _prestarted;

        public void AddSubsystem(SubsystemBase subsystem)
        {
            if (!_subsystems.Contains(subsystem))
            {
                _subsystems.Add(subsystem);
            }
        }

        public void PreStart()
        {
            foreach (SubsystemBase subsystem in _subsystems)
            {
                subsystem.CheckConfigured();
            }
            _prestarted = true;
        }

        public void Start()
        {
            if (!_prestarted)
            {
                throw new OlException("PreStart was not called");
            }
            _prestarted = false;
            Stopwatch clock = Stopwatch.StartNew();
            foreach (SubsystemBase subsystem in _subsystems)
            {
                subsystem.Start(clock);
            }
        }
    }
}
