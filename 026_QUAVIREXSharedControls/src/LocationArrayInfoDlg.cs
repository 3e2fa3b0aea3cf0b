namespace QUAVIREX.Shared.Controls
{
    /// <summary> How to place an array of measurement locations. </summary>
    public class LocationArrayInfoDlg : InfoMessageDlg
    {
        public LocationArrayInfoDlg()
            : base("Location array", "Click and drag on the image to draw the area the array covers. Set the number of rows and columns and the size of each location in the array's properties; the locations are created when you confirm the array.")
        {
        }
    }
}
