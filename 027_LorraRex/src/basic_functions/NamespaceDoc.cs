namespace LorraRex.basic_functions
{
    /// <summary>
    /// Holds the namespace for 004's LiveMADlg.cs using line; no type of it is called yet.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
