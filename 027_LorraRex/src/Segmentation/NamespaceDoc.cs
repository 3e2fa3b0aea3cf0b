namespace LorraRex.Segmentation
{
    /// <summary>
    /// Holds the namespace for 026's SegmentedObjectSelectionControl.cs using line; no type of it is called yet.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
