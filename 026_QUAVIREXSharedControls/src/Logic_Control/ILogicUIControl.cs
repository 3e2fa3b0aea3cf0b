/*
 * Contract for a control that reports its height as an int.
 */
namespace QUAVIREX.Shared.Controls.Logic_Control
{
    public interface ILogicUIControl
    {
        int GetHeight();
    }
}
