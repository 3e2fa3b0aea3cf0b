// Stand-in for ScottPlot 4's ScottPlot.Control.Configuration: the mouse interaction switches of a
// FormsPlot. The stand-in's FormsPlot offers no mouse pan or zoom, so these only record the choice.
namespace ScottPlot.Control
{
    public class Configuration
    {
        public bool Pan = true;
        public bool Zoom = true;
        public bool ScrollWheelZoom = true;
        public bool MiddleClickDragZoom = true;
    }
}
