using System;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// A plain discrete Fourier transform (no FFT library), for short records shown in dialogs.
	/// </summary>
	public static class SimpleDFT
	{
		/// <summary>
		/// Transforms n points in place (re/im hold the input and receive the transform; direction 1
		/// is forward, -1 inverse) after applying the window, and returns the single-sided amplitude
		/// of lines 0 .. n/2 - 1: a sine of amplitude A on line k reads A there.
		/// </summary>
		public static float[] PerformDFT_Magnitude(int direction, enWindowType window, int n, ref float[] re, ref float[] im)
		{
			// Window and its coherent gain, so that the amplitude does not depend on the window.
			double gain = 0.0;
			double[] xr = new double[n];
			double[] xi = new double[n];
			for (int i = 0; i < n; i++)
			{
				double w = WindowValue(window, i, n);
				gain += w;
				xr[i] = re[i] * w;
				xi[i] = im[i] * w;
			}

			double sign = (direction >= 0) ? -1.0 : 1.0;
			for (int k = 0; k < n; k++)
			{
				double sr = 0.0, si = 0.0;
				for (int i = 0; i < n; i++)
				{
					double a = sign * 2.0 * Math.PI * k * i / n;
					double c = Math.Cos(a), s = Math.Sin(a);
					sr += xr[i] * c - xi[i] * s;
					si += xr[i] * s + xi[i] * c;
				}
				re[k] = (float)sr;
				im[k] = (float)si;
			}

			float[] mag = new float[n / 2];
			for (int k = 0; k < mag.Length; k++)
			{
				double m = Math.Sqrt((double)re[k] * re[k] + (double)im[k] * im[k]) / gain;
				// Every line but DC has its mirror above n/2, which carries the other half.
				mag[k] = (float)((k == 0) ? m : 2.0 * m);
			}
			return mag;
		}

		private static double WindowValue(enWindowType window, int i, int n)
		{
			switch (window)
			{
				case enWindowType.Hann:
					return 0.5 - 0.5 * Math.Cos(2.0 * Math.PI * i / (n - 1));
				case enWindowType.Hamming:
					return 0.54 - 0.46 * Math.Cos(2.0 * Math.PI * i / (n - 1));
				default:
					return 1.0;
			}
		}
	}
}
