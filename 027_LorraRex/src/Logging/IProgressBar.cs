/*
 * Callers report a running count; implementers decide how progress is shown.
 */
namespace LorraRex.Logging
{
  public interface IProgressBar
  {
    void ShowProgress(int currentCount);
  }
}
