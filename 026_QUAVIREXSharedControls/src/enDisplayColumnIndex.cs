namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Column positions of the table that DataGridDisplay.Populate builds (Name, Description, Size,
    /// Type, Id); rows are read back through ItemArray with these indexes.
    /// </summary>
    public enum enDisplayColumnIndex
    {
        Name,
        Description,
        Size,
        Type,
        Id
    }
}
