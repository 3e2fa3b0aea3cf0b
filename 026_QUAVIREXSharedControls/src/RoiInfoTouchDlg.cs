namespace QUAVIREX.Shared.Controls
{
    /// <summary> How to draw a region of interest (touch mode). </summary>
    public class RoiInfoTouchDlg : InfoMessageDlg
    {
        public RoiInfoTouchDlg()
            : base("Regions of interest", "Touch and drag on the image to draw a region of interest. Motion is measured inside it for every frame. Drag the region or its handles to move or resize it; use the arrow and size buttons of its properties window for fine placement.", true)
        {
        }
    }
}
