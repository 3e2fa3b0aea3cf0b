namespace QUAVIREX.Common.EventArguments
{
    /// <summary>
    /// Placeholder: callers import this namespace with a using directive but use none of its
    /// types here, so this empty type only makes the namespace exist.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
