using System;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// The signal a shaker project drives its shaker with: one of the signals that ship with the
    /// program (ExcitationResource), or a .wav file of the user's (UserDefinedFile, ExcitationFile).
    /// </summary>
    [Serializable]
    public class ShakerProperties
    {
        public enExcitationResource ExcitationResource { get; set; }
        public string ExcitationFile { get; set; }
        public bool UserDefinedFile { get; set; }
    }
}
