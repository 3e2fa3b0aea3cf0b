namespace QUAVIREX.Shared.Controls
{
    /// <summary> How to draw a region of interest. </summary>
    public class RoiInfoDlg : InfoMessageDlg
    {
        public RoiInfoDlg()
            : base("Regions of interest", "Click and drag on the image to draw a region of interest. Motion is measured inside it for every frame. Drag the region or its handles to move or resize it; right-click it for more options.")
        {
        }
    }
}
