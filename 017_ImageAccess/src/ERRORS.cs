namespace ImageAccess
{
    /// <summary>
    /// Result codes of the array and block file calls (ArrayFileAccess, BlockFileAccess), returned
    /// as a byte. 0 means success.
    /// </summary>
    public enum ERRORS : byte
    {
        NO_ERROR = 0,
        FILE_NOT_FOUND,
        FILE_EXISTS,
        GENERIC_FILE_ERROR,
        COULD_NOT_OPEN_FROM_FILE,
        BAD_BLOCK,
        FAILED_TO_WRITE_TO_FILE
    }
}
