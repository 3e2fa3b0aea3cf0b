/*
 * Asks how to handle a project that already holds data; the selected combo index plus one becomes
 * the enProjHasDataAction read through ProjectHasDataAction.
 */
using System.Windows.Forms;

namespace ModalAnalysis
{
    public partial class ProjectHasDataDlg: Form
    {
        private enProjHasDataAction _action;

        public ProjectHasDataDlg()
        {
            InitializeComponent();

            comboBoxOptions.SelectedIndex = 0;
            // Preset from index 0, so a Cancel close still reports the first option's action.
            _action = (enProjHasDataAction)(comboBoxOptions.SelectedIndex+1);
        }

        private void ProjectHasDataDlg_FormClosing( object sender, FormClosingEventArgs e )
        {
            if ( DialogResult == DialogResult.OK )
            {
                // An OK close with no selection is refused and the dialog stays open.
                if ( comboBoxOptions.SelectedIndex < 0 )
                {
                    MessageBox.Show( "Please select an option." );
                    e.Cancel = true;
                    comboBoxOptions.Focus();
                }
                else
                    _action = (enProjHasDataAction)(comboBoxOptions.SelectedIndex+1);
            }
        }

        public enProjHasDataAction ProjectHasDataAction => _action;
    }
}
