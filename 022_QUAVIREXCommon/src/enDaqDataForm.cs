using System.Linq;

namespace QUAVIREX.Common
{
	/// <summary>
	/// Describes the row layout of the data, not its units.
	/// </summary>
	public enum enDaqDataForm
	{
		Raw,            // as supplied from the hardware (top row is first)
        DaqAligned,     // aligned in the daq section
        OptAligned,     // aligned in the optical section
        // names that callers use: an alias shares its member's value, the others have their own
        Displacement = 3,
    }
}
