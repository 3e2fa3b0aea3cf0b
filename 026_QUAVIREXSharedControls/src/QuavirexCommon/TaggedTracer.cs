using System.Diagnostics;

namespace QuavirexCommon
{
    /// <summary>
    /// Writes "tag: value" lines to the trace listeners, for the [Conditional("TRACE")] dumps of
    /// ROI geometry in AnnotationContainer.
    /// </summary>
    public static class TaggedTracer
    {
        public static void TraceData(string tag, string data)
        {
            Trace.WriteLine(tag + ": " + data);
        }
    }
}
