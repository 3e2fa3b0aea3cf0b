namespace RecordingViewer.Modal
{
    /// <summary>
    /// The displacement one ROI measured during one hit of the old modal form (ModalAnalysis).
    /// </summary>
    public class ModalSensor
    {
        public double[] displacementX;
        public double[] displacementY;
    }
}
