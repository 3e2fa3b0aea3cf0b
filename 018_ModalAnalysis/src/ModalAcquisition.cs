/*
 * Declares DAQ acquisition states, the progress messages passed to IDaqAcquire.DaqAcquireProgress,
 * and a state-change callback carrying trigger details.
 */
namespace ModalAnalysis
{
  public enum ModalDaqAcqState
  {
    Unspecified = 0,
    Starting = 1,
    Running = 2,
    DataComplete = 3,
    Stopped = 4
  }

  public enum AcqMessage
  {
    Started =0,
    Triggered = 1,
    Completed = 2
  }

  public delegate void ModalAcquisitionStateDelegate(ModalDaqAcqState state, bool triggered, int trigIdx);
}
