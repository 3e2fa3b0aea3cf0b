/*
 * Callback signatures used across these controls for adding a logic group, requesting an item
 * action, changing the active plot and reading a value for a logic element.
 */
namespace QUAVIREX.Shared.Controls {
    public delegate void AddGroupDelegate(Logic_Control.LogicBlock logicBlock);
    public delegate void ActionRequestedDelegate(enItemActionType action, ContextItem context, enActionState state = enActionState.None);
    public delegate void ActivePlotChangedDelegate(object sender, QuavirexPlotXY activePlot);
    public delegate float AcquireDataDelegate(Logic_Control.LogicElement logicElement);
}
