/*
 * Maps a value from 0 to 1 onto a heat-map colour by linear interpolation between five stops, from
 * blue through cyan, green and yellow to red. Alpha and the single-channel value scale the
 * unclamped input by 255.
 */
using System;

namespace RecordingViewer
{
	/// <summary>
	/// Summary description for GradientHelper.
	/// </summary>
	class GradientHelper
	{
		public static void GetHeatMapColor(float original, out int red, out int green, out int blue, out int alpha, out int singleClr)
		{
			float[,] rgbVals = new float [5,3]	{{0,0,255},
													{0,225,225},
													{0,255,0},
													{255,255,0},
													{255,0,0}};	

			float val = original;

			int intVal1;
			int intVal2;

			float relVal = 0;

			if(val <= 0)
			{
				intVal1 = 0;
				intVal2 = 0;
			}
			else if(val >= 1)
			{
				intVal1 = 4;
				intVal2 = 4;
			}
			else
			{
				// For example, 0.6 becomes 2.4, blending stops 2 and 3 with a weight of 0.4. This
				// gives red 102, green 255 and blue 0.
				val = val * 4;
				intVal1 = (int)Math.Floor(val);
				intVal2 = intVal1 + 1;
				relVal = val - intVal1;
			}

			red = (int)((rgbVals[intVal2,0] - rgbVals[intVal1,0]) * relVal + rgbVals[intVal1,0]);
			green = (int)((rgbVals[intVal2,1] - rgbVals[intVal1,1]) * relVal + rgbVals[intVal1,1]);
			blue = (int)((rgbVals[intVal2,2] - rgbVals[intVal1,2]) * relVal + rgbVals[intVal1,2]);
			alpha = (int)(original * 255);

            singleClr = (int)(original * 255);
		}
	}
}
