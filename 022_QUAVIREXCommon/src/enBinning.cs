/*
 * Serializable binning settings: bin_None, bin_2X and bin_4X (0 to 2) carry the labels Disabled,
 * Enabled and Enabled_4x, and most later names alias one of them and repeat its label.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    [DataContract]
    public enum enBinning
    {
        /// <summary>
        /// bin_None is 0, so a field of this type left unset reads as no binning.
        /// </summary>
        [EnumMember]
        [Description("Disabled")]
        bin_None = 0,

        [EnumMember]
        [Description("Enabled")]
        bin_2X = 1,

        [EnumMember]
        [Description("Enabled_4x")]
        bin_4X = 2,
        // names that callers use: an alias shares its member's value, the others have their own
        [Description("Disabled")]
        [EnumMember]
        BIN_NONE = bin_None,
        [Description("Enabled_4x")]
        [EnumMember]
        Bin4 = bin_4X,
        [Description("Enabled")]
        [EnumMember]
        Binning2x2 = bin_2X,
        [Description("Disabled")]
        [EnumMember]
        Disable = bin_None,
        [Description("Enabled")]
        [EnumMember]
        Double = bin_2X,
        [Description("Disabled")]
        [EnumMember]
        ENUM_BINNING_NONE = bin_None,
        /// <summary>
        /// Enabled has its own value 3 and no label, so it does not equal bin_2X although bin_2X's
        /// label is Enabled; UNKNOWN (4) and bin__1_2 (5) are likewise separate.
        /// </summary>
        [EnumMember]
        Enabled = 3,
        [Description("Disabled")]
        [EnumMember]
        NoBinning = bin_None,
        [Description("Disabled")]
        [EnumMember]
        One = bin_None,
        [Description("Enabled_4x")]
        [EnumMember]
        Quad = bin_4X,
        [EnumMember]
        UNKNOWN = 4,
        [Description("Enabled")]
        [EnumMember]
        X2_Binning = bin_2X,
        [EnumMember]
        bin__1_2 = 5,
        [Description("Disabled")]
        [EnumMember]
        none = bin_None,
        [Description("Enabled")]
        [EnumMember]
        x2 = bin_2X,
    }
}
