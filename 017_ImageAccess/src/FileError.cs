namespace ImageAccess
{
    /// <summary>
    /// Result codes of ImageFileAccess.OpenImageFile and its image reads, as the recording's header
    /// reports them (0 means success): a header of no version this reader knows, one of another
    /// version, no header (summary) file.
    /// </summary>
    public enum FileError : byte
    {
        NoError = 0,
        NoImagesInRecording = 1,
        IncompatibleVersion = 2,
        NoSummaryFound = 4
    }
}
