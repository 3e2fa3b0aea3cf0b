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
    }
}
