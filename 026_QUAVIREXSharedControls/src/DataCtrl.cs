/*
 * Bundles a Data object with an extra coordinate, two names, a color and two flags; the one
 * constructor sets every public field.
 */
using System;
using System.Drawing;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// DataCtrl - used to send new data collection to plot control (LRT, PRoll charts)
	/// </summary>
	public class DataCtrl
	{
        public Data data;
        public object extCoord;
        public string name = string.Empty;
        public string name2 = string.Empty;
        public Color idColor = Color.Empty;
        public bool updateOnly;
        public bool forceColId;
        public Exception excpt;

        public DataCtrl(Data newData, object oExtraCoord, string strName,  string strName2, Color col, bool bUpdateOnly, bool forceCol = false)
		{
            data = newData;
            extCoord = oExtraCoord;
            name = strName;
            name2 = strName2;
            idColor = col;
            updateOnly = bUpdateOnly;
            // forceCol is optional, so six-argument calls leave forceColId false.
            forceColId = forceCol;
            // excpt always starts null; the constructor takes no exception argument.
            excpt = null;
        }
	}
}
