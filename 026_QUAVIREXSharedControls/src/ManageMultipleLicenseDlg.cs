/*
 * Dialog that lets the user pick which of two license types to manage, with a status text shown
 * under each choice. The caller fills it with SetLicenseType before showing it, then reads the
 * choice with GetLicenseType after OK closes it. Both radio buttons sit on the same form, so
 * checking one clears the other.
 */
using System;
using System.Windows.Forms;
using QUAVIREX.Licensing;

namespace QUAVIREX.Shared.Controls
{
    public partial class ManageMultipleLicenseDlg : Form
    {
        #region Constructors

        public ManageMultipleLicenseDlg()
        {
            InitializeComponent();
        }

        #endregion

        #region Public methods

        public void SetLicenseType(MALicenseTypes type, String MALicenseString, String MMLicenseString)
        {
            // Any type other than the stand-alone one selects the Motion Amplification button.
            if (type == MALicenseTypes.StandAloneMotionMonitorLicense)
            {
                this.radioButtonStandAloneMotionMonitor.Checked = true;
            }
            else
            {
                this.radioButtonMotionAmplification.Checked = true;
            }

            this.labelMALicenseStatus.Text = MALicenseString;
            this.labelSALicenseStatus.Text = MMLicenseString;
        }

        public MALicenseTypes GetLicenseType()
        {
            if (this.radioButtonMotionAmplification.Checked)
            {
                return MALicenseTypes.MotionAmplificationLicense;
            }
            else
            {
                return MALicenseTypes.StandAloneMotionMonitorLicense;
            } 
        }

        #endregion

    }
}
