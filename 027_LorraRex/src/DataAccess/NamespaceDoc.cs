namespace LorraRex.DataAccess
{
    /// <summary>
    /// Holds the namespace for 021's ProcessDisplacement.cs using line; no type of it is called yet.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
