namespace QUAVIREX.CameraControls;

/// <summary>
/// Tells the user that the Iris MA camera's capture directory can't be used and that a firmware
/// update repairs it. OK starts the update, Cancel leaves the program.
/// </summary>
public class IrisHSCaptureDirAcessFWUpdateDlg : IrisHSFirmwareUpdateAvailableDlg
{
    public IrisHSCaptureDirAcessFWUpdateDlg()
    {
        labelMessage.Text = "The camera's capture directory can't be accessed; a firmware update repairs it.\r\n\r\nUpdate the camera now?";
        Name = "IrisHSCaptureDirAcessFWUpdateDlg";
        Text = "Camera Firmware Update Required";
    }
}
