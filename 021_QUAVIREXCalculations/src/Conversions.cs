/*
 * Shared unit factors; both scale inch-based values by 25.4 into metric.
 */
using QUAVIREX.Common;

namespace QUAVIREX.Calculations
{
   public class Conversions
   {
		public const float CONV_MILS_TO_MICRONS = 25.4f;
		public const float CONV_IN_PER_SEC_TO_MM_PER_SEC = 25.4f;
	}
}
