namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Used to define how an item will behave logically when coupled with another item
    /// </summary>
    public enum enLogicContainerType
    {
        /// <summary>
        /// The item stands alone rather than opening or closing a group.
        /// </summary>
        Singular,
        /// <summary>
        /// Start and Stop mark the two ends of a coupled pair of items.
        /// </summary>
        Start,
        Stop,
    }
}
