// Stand-in for com.softwarekey.Client.Gui.LicensingGui: the licence management dialog. There is no
// licence server to activate, refresh or deactivate with, so the dialog has no action to offer: it
// closes at once as cancelled, and no action ever completes.
using System;
using System.Windows.Forms;
using com.softwarekey.Client.Licensing;

namespace com.softwarekey.Client.Gui
{
    public class LicensingGui
    {
        public bool AllowManualTriggerCode { get; set; }

        public License ApplicationLicense { get; set; }

        /// <summary>A LicenseManagementActions / LicensingGuiActiveTabs bit set.</summary>
        public int LicenseManagementActionsAllowed { get; set; }

        public int TriggerCodeSeed { get; set; }

        public int RegKey2Seed { get; set; }

        public event EventHandler<LicenseManagementActionCompleteEventArgs> LicenseManagementActionComplete;
        public event EventHandler<ManualActionLoadRequestedEventArgs> ManualActionLoadRequested;
        public event EventHandler<ManualActionSaveRequestedEventArgs> ManualActionSaveRequested;

        public DialogResult ShowDialog(LicensingGuiDialog dialog, Form owner, FormStartPosition startPosition)
        {
            return DialogResult.Cancel;
        }
    }
}
