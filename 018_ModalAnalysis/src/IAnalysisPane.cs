/*
 * Contract for panes that redraw from a modal project and release resources.
 */
using QUAVIREX.Modal.Calculations;
using QUAVIREX.Modal.Structs;

namespace ModalAnalysis
{
  public interface IAnalysisPane
  {
    void UpdateDisplay(ModalProjectStruct project);
    void Cleanup();
  }
}
