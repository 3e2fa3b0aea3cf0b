// Stand-in for the small types of com.softwarekey.Client.Gui: which dialog to show, the bit sets of
// allowed actions and tabs, and the event arguments of the licence management dialog.
using System;

namespace com.softwarekey.Client.Gui
{
    public enum LicensingGuiDialog
    {
        Normal,
        Fake,
        Instance
    }

    public static class LicenseManagementActions
    {
        public const int All = 63;
    }

    public static class LicensingGuiActiveTabs
    {
        public const int All = 63;
    }

    public class LicenseManagementActionCompleteEventArgs : EventArgs
    {
    }

    public class ManualActionLoadRequestedEventArgs : EventArgs
    {
        public string Contents { get; set; }
    }

    public class ManualActionSaveRequestedEventArgs : EventArgs
    {
        public string Contents { get; set; }
    }
}
