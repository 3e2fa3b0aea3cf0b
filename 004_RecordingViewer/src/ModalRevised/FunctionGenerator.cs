/*
 * Fills a buffer with a sine, triangle, square or TTL-level waveform, using freq as cycles per
 * sample.
 */
using System;
using NationalInstruments.DAQmx;

namespace RecordingViewer.ModalRevised
{
	internal class FunctionGenerator
	{
		private double _desiredFrequency;
		private int _samplesPerBuffer;
		private int _cyclesPerBuffer;
		private WavegenType _type;
		private double _amplitude;
		private double _resultingSampleClockRate;
		private double _resultingFrequency;
		private double _desiredSampleClockRate;
		private double _samplesPerCycle;

		public FunctionGenerator() { }

		/// <summary>
		/// data must hold at least numSamples values. For ramp, square and TTL, phase is in cycles
		/// and wraps from above 0.5 back into (-0.5, 0.5].
		/// </summary>
		private void GenerateOutputSignal( WavegenType type, int numSamples, double amp, double freq, double[] data )
		{
			double TWOPI = 6.283185307179586;
			double twopi_f = freq;
			double voltage = 0.0;
			double phase = 0.0;

			switch ( type )
			{

				case WavegenType.Sine:
					// The sine phase advances in radians. freq 0.25 steps by pi/2, giving about
					// amp, 0, -amp, 0.
					twopi_f *= TWOPI;
					for ( int zp = 0 ; zp < numSamples ; zp++ )
					{
						voltage = amp * Math.Cos( phase );
						data[zp] = voltage;
						phase += twopi_f;
					}
					break;

				case WavegenType.Ramp:
					// Voltage is 2*phase*amp, and the sign of amp flips on each wrap, which
					// produces a triangle with a period of 1/freq samples. From phase 0 it rises
					// to amp, then falls through 0 to -amp. Output is clamped to ±10.
					for ( int zp = 0 ; zp < numSamples ; zp++ )
					{
						voltage = 2.0 * phase * amp;
						if ( voltage < -10.0 ) voltage = -10.0;
						if ( voltage > 10.0 ) voltage = 10.0;
						data[zp] = voltage;
						phase += 2 * twopi_f;
						if ( phase > .5 )
						{
							phase = phase - 1;
							amp = -amp;
						}
					}
					break;

				case WavegenType.Square:
					// Outputs amp while phase is at or above 0 and -amp below it, clamped to ±10,
					// giving a period of 1/freq samples.
					for ( int zp = 0; zp < numSamples; zp++ )
					{
						if ( phase < 0.0 )
							voltage = -amp;
						else
							voltage = amp;
						if ( voltage < -10.0 ) voltage = -10.0;
						if ( voltage > 10.0 ) voltage = 10.0;
						data[zp] = voltage;
						phase += twopi_f;
						if ( phase > .5 ) phase = phase - 1;
					}
					break;

				case WavegenType.TTLClock:
					// Same timing as the square wave, but the levels are 0 and 3.3.
					for ( int zp = 0; zp < numSamples; zp++ )
					{
						if ( phase < 0.0 )
							voltage = 0.0;
						else
							voltage = 3.3;
						data[zp] = voltage;
						phase += twopi_f;
						if ( phase > .5 ) phase = phase - 1;
					}
					break;

				default:
					// Any other type writes the sample index itself.
					for ( int zp = 0 ; zp < numSamples ; zp++ ) data[zp] = zp;
					break;
			}
		}
	}
}
