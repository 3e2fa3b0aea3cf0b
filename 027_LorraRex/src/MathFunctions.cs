namespace LorraRex
{
    /// <summary>
    /// No members yet: 004's ModalRevised/ModalMath.cs imports it with using static, and nothing it calls comes from here.
    /// </summary>
    public static class MathFunctions
    {
    }
}
