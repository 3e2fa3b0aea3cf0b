namespace QUAVIREX.Shared.Controls
{
    /// <summary> Explains the fixed-size ROI mode when the user selects it. </summary>
    public class FixedSizeInfo : InfoMessageDlg
    {
        public FixedSizeInfo()
            : base("Fixed-size regions", "In this mode every region of interest has the same fixed size. Click on the image to place a region; its size is set with the size controls of the image window, not by dragging.")
        {
        }
    }
}
