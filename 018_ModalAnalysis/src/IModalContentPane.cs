/*
 * Contract for content panes: load a project, respond to context changes, and clean up.
 */
using QUAVIREX.Modal.Structs;

namespace ModalAnalysis
{
  public interface IModalContentPane
  {
    void LoadProject(ModalProjectStruct project);
    bool ChangingContext(bool appClosing = false);
    void Cleanup();
    void OnMeasLocSettingsRequest();
  }
}
