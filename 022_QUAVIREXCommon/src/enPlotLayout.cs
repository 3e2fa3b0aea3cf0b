/*
 * Plot layouts: the fifteen axis combinations X to Y_Z_Horizontal hold 0 to 14, and every name
 * after them gets its own value from 15 to 44, so no name aliases another.
 */
namespace QUAVIREX.Common
{
	public enum enPlotLayout
	{
        X,
        Y,
		X_Y_Vertical,
		X_Y_Horizontal,
		X_SW_Vertical,
		X_SW_Horizontal,
		Y_SW_Vertical,
		Y_SW_Horizontal,
        Z,
        Z_SW_Vertical,
        Z_SW_Horizontal,
        X_Z_Vertical,
        X_Z_Horizontal,
        Y_Z_Vertical,
        Y_Z_Horizontal,
        // names that callers use: an alias shares its member's value, the others have their own
        All3Axes = 15,
        AltDouble = 16,
        AltSingle = 17,
        Double = 18,
        DoubleXPlusAlarmGauge = 19,
        DoubleYPlusAlarmGauge = 20,
        DoubleZPlusAlarmGauge = 21,
        DualXAandZ = 22,
        DualXY = 23,
        DualYAandZ = 24,
        DualYX = 25,
        DualZandXA = 26,
        DualZandYA = 27,
        /// <summary>
        /// Single (28) differs from SingleX (29) and from X (0), so each spelling selects a
        /// different layout.
        /// </summary>
        Single = 28,
        SingleX = 29,
        SingleXAngled = 30,
        SingleXZ = 31,
        SingleY = 32,
        SingleYAngled = 33,
        SingleYZ = 34,
        SingleZ = 35,
        SingleZAngled = 36,
        SingleZStacked = 37,
        XAltDouble = 38,
        XYPlusAlarmGauge = 39,
        XZPlusAlarmGauge = 40,
        YAltDouble = 41,
        YZPlusAlarmGauge = 42,
        ZAltDouble = 43,
        ZSingle = 44,
    }

}
