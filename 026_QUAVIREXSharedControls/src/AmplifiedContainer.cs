using System;
using System.Drawing;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// One amplified frame for video export. Colour (Bayer) recordings carry the original and
    /// amplified images; mono recordings carry the original and amplified 8-bit bytes.
    /// </summary>
    public class AmplifiedContainer
    {
        public AmplifiedContainer(uint index, DateTime date, Image originalImage, Image amplifiedImage)
        {
            Index = index;
            Date = date;
            OriginalImage = originalImage;
            AmplifiedImage = amplifiedImage;
        }

        public AmplifiedContainer(uint index, DateTime date, byte[] readBytes, byte[] amplifiedBytes)
        {
            Index = index;
            Date = date;
            ReadBytes = readBytes;
            AmplifiedBytes = amplifiedBytes;
        }

        public uint Index { get; private set; }

        public DateTime Date { get; private set; }

        public Image OriginalImage { get; private set; }

        public Image AmplifiedImage { get; private set; }

        public byte[] ReadBytes { get; private set; }

        public byte[] AmplifiedBytes { get; private set; }
    }
}
