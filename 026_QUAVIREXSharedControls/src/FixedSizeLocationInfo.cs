namespace QUAVIREX.Shared.Controls
{
    /// <summary> Explains the fixed-size location mode when the user selects it. </summary>
    public class FixedSizeLocationInfo : InfoMessageDlg
    {
        public FixedSizeLocationInfo()
            : base("Fixed-size locations", "In this mode every measurement location has the same fixed size. Click on the image to place a location; its size is set with the size controls of the image window, not by dragging.")
        {
        }
    }
}
