namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// In-process clipboard shared by an ImageControl and its ImageZoomPan: holds the copied
    /// annotation (an Annotation or a List&lt;Annotation&gt; of replicas) until it is pasted or cleared.
    /// </summary>
    public class SharedClipboard
    {
        public object Data { get; set; }
    }
}
