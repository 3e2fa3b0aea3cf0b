namespace QUAVIREX.Shared.Controls
{
    /// <summary> How to place a measurement location. </summary>
    public class LocationInfoDlg : InfoMessageDlg
    {
        public LocationInfoDlg()
            : base("Measurement locations", "Click on the image to place a measurement location. Motion is measured around it for every frame. Drag it to move it; right-click it for more options.")
        {
        }
    }
}
