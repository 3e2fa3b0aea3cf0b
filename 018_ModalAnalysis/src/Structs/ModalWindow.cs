namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// The input and response windows of the project's WindowProperties, one factor per sample of
    /// the records they are applied to.
    /// </summary>
    public class ModalWindow
    {
        public double[] InputWindow { get; set; }
        public double[] OutputWindow { get; set; }
    }
}
