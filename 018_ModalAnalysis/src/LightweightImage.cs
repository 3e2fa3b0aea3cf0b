using System;
using System.Linq;

namespace ModalAnalysis
{
  /// <summary>
  /// The purpose of this class is to be able to put lightweight images on the heap that are easy to instantiate.
  /// This class will be instantiated up from our disk based storage class.
  /// Since most of the time we only want to view a subsection of images, this will allow us to read only the unzipped
  /// version of that image while keeping the compressed one on disk as well.
  /// This will decouple the disk / compressed space usuage separately from the heap usage, allowing richer control over capabilties.
  /// </summary>
  public class LightweightImage
  {
    /// <summary>
    /// Holds the decoded image bytes by reference; the array is not copied, so changes by the
    /// caller show through.
    /// </summary>
    public byte[] _bytes;
    public ModalImageDetails _details;
    public LightweightImage(byte[] bytes, ModalImageDetails details)
    {
      _bytes = bytes;
      _details = details;
    }

    /// <summary>
    /// Not set by the constructor; stays 0 until assigned.
    /// </summary>
    public UInt32 FrameCount { get; set; }
  }

  /// <summary>
  /// Per-image timing and reference state, supplied by concrete subclasses.
  /// </summary>
  public abstract class ModalImageDetails
  {
    public abstract void SetAsReference();
    public abstract bool ReferenceSet { get; }
    public abstract double TimeOffset { get; }
    public abstract double TimeStampSec { get; }
  };
}
