/*
 * Four outcomes: Success 0 (the default), Cancel 1, Error 2, Abort 3.
 */
namespace QUAVIREX.Shared.Controls
{
    public enum enResult
    {
        Success,
        Cancel,
        Error,
        Abort,
    }
}
