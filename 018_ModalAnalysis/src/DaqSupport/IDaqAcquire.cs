/*
 * Callback contract that lets acquisition code poll for cancellation and report its progress.
 */
namespace ModalAnalysis.DaqSupport
{
  public interface IDaqAcquire
  {
    bool DaqAcquireCancelRequested { get; }
    void CancelDaqAcquire();
    void DaqAcquireProgress(AcqMessage msg);
  }
}
