namespace ModalAnalysis
{
    /// <summary>
    /// Asks for the new name of the current project (File > Rename Current Project), with the
    /// same rules as a new project's name.
    /// </summary>
    public class ProjectSaveAsDlg : NewProjectDlg
    {
        public ProjectSaveAsDlg(string currentProjectName, string projectDirectory)
            : base(currentProjectName, projectDirectory)
        {
            this.labelName.Text = "New name of project " + currentProjectName + ":";
            this.Name = "ProjectSaveAsDlg";
            this.Text = "Rename Project";
        }
    }
}
