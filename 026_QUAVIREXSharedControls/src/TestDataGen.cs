/*
 * Fills caller-supplied arrays with synthetic chart test data: uniform random values, plain and
 * damped sine waves, time-stamped trends, orbits, polar curves, step series, descending decades, a
 * pulse, and 3-D cube and sphere outlines. No generator allocates or resizes the ref arrays it is
 * given, so each array must already be long enough for what is written. Most methods write exactly
 * nPoints entries; the cube and sphere builders return how many points they wrote. The random
 * generators share the one Random made in the constructor, except GenerateCircWformData, which
 * makes its own. The control itself only hosts a designer label whose settings come from
 * resources.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
	public class TestDataGen : System.Windows.Forms.UserControl
	{
        private System.Windows.Forms.Label label1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

        /// <summary>
        /// Created once in the constructor, so successive calls draw from one continuing random
        /// sequence instead of reseeding each time.
        /// </summary>
        private Random rnd = null;

		public TestDataGen()
		{
			// This call is required by the designer.
			InitializeComponent();

			// Add any constructor code after InitializeComponent call

            rnd = new Random();
		}

		/// <summary>
		/// Designer components are released only on an explicit Dispose, not from a finalizer; the
		/// base control then releases its own resources.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TestDataGen));
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AccessibleDescription = resources.GetString("label1.AccessibleDescription");
			this.label1.AccessibleName = resources.GetString("label1.AccessibleName");
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("label1.Anchor")));
			this.label1.AutoSize = ((bool)(resources.GetObject("label1.AutoSize")));
			this.label1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("label1.Dock")));
			this.label1.Enabled = ((bool)(resources.GetObject("label1.Enabled")));
			this.label1.Font = ((System.Drawing.Font)(resources.GetObject("label1.Font")));
			this.label1.Image = ((System.Drawing.Image)(resources.GetObject("label1.Image")));
			this.label1.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.ImageAlign")));
			this.label1.ImageIndex = ((int)(resources.GetObject("label1.ImageIndex")));
			this.label1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("label1.ImeMode")));
			this.label1.Location = ((System.Drawing.Point)(resources.GetObject("label1.Location")));
			this.label1.Name = "label1";
			this.label1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("label1.RightToLeft")));
			this.label1.Size = ((System.Drawing.Size)(resources.GetObject("label1.Size")));
			this.label1.TabIndex = ((int)(resources.GetObject("label1.TabIndex")));
			this.label1.Text = resources.GetString("label1.Text");
			this.label1.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.TextAlign")));
			this.label1.Visible = ((bool)(resources.GetObject("label1.Visible")));
			// 
			// TestDataGen
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.label1);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "TestDataGen";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.ResumeLayout(false);

		}
 		#endregion

        /// <summary>
        /// Uses a 0 to 100 range and otherwise behaves like the four-argument overload.
        /// </summary>
        public void GenerateRandomData(int nPoints, ref float[] fData)
        {
            GenerateRandomData(nPoints, 0.0f, 100.0f, ref fData);
        }

        /// <summary>
        /// Writes uniform values in [min, max) to the first nPoints entries, then pins the first
        /// entry to min and the last to max, so the data always spans the whole range. nPoints must
        /// be at least 1.
        /// </summary>
        public void GenerateRandomData(int nPoints, float fDataMinY, float fDataMaxY, ref float[] fData)
        {
            // Generate random test data within range.
            float fDataRange = fDataMaxY - fDataMinY;
            for (int i = 0; i < nPoints; i++)
            {
                fData[i] = fDataMinY + fDataRange * (float)rnd.NextDouble();
            }
            fData[0] = fDataMinY;
            fData[nPoints - 1] = fDataMaxY;
        }

        /// <summary>
        /// Spreads fPeriods full cycles over nPoints samples. Example: nPoints 100 and fPeriods 2
        /// give deltaPhase 4π/100, so one cycle spans 50 points.
        /// </summary>
        public void GenerateSineData(int nPoints, float fPeriods, bool bRectify, bool bRandomStart,
            float fDataMinY, float fDataMaxY, ref float[] fData)
        {
            float fDataRange = fDataMaxY - fDataMinY;
            double deltaPhase = fPeriods * 2 * Math.PI / nPoints;
            double phase = 0.0;
            if (bRandomStart)
            {
                // Start at random phase between 0 and 360 degrees.
                phase = Math.PI * 2 * rnd.NextDouble();
            }
            for (int i = 0; i < nPoints; i++)
            {
                // (1 + sin) runs from 0 to 2, and half the range scales that to 0..range, so a
                // sine of -1 maps to fDataMinY and +1 maps to fDataMaxY.
                fData[i] = fDataMinY + (float)(1.0 + Math.Sin(phase)) * (fDataRange/2.0f);
                // The absolute value is taken after the shift, so rectifying only changes output
                // when fDataMinY is negative: with min -10 and max 10, a sine of -1 gives -10,
                // which becomes 10.
                if (bRectify) fData[i] = (float)Math.Abs(fData[i]);
                phase += deltaPhase;
            }
        }

        /// <summary>
        /// Same wave as GenerateSineData, but its envelope shrinks linearly from 1 to 0 over
        /// fDampPeriods cycles and then stays at 0.
        /// </summary>
        public void GenerateDampedSineData(int nPoints, float fPeriods, float fDampPeriods, bool bRectify, bool bRandomStart, 
            float fDataMinY, float fDataMaxY, ref float[] fData)
        {
            float fDataRange = fDataMaxY - fDataMinY;
            double deltaPhase = fPeriods * 2 * Math.PI / nPoints;
            double dampPhaseIn = fDampPeriods * 2 * Math.PI;

            double phase = 0.0f;
            if (bRandomStart)
            {
                // Start at random phase between 0 and 360 degrees.
                phase = 2 * Math.PI * rnd.NextDouble();
            }

            // Offset the damping so that we have a full damped cycle - 
            // essentially the damping hits zero at the end of the data.
            double offsetPhase = phase;

            double dampingFactor = 1;
            for (int i = 0; i < nPoints; i++)
            {
                // offsetPhase holds the start phase, so this equals 1 minus the phase advanced
                // divided by dampPhaseIn. Example: fDampPeriods 2 makes dampPhaseIn 4π; after one
                // cycle the factor is 0.5, after two it is 0, and the clamp below keeps it there.
                dampingFactor = (offsetPhase - phase + dampPhaseIn) / dampPhaseIn;
                if (dampingFactor < 0.0) dampingFactor = 0.0;
                // The factor scales (1 + sin) rather than sin alone, so damping pulls samples down
                // toward fDataMinY, not toward the midline.
                fData[i] = fDataMinY + (float)(dampingFactor * (1.0 + Math.Sin(phase))) * (fDataRange / 2.0f);
                if (bRectify) fData[i] = (float)Math.Abs(fData[i]);
                phase += deltaPhase;
            }
        }

		/// <summary>
		/// Defaults the maximum value to 100.
		/// </summary>
		public void GenerateTrendData(int nPoints, ref System.DateTime[] tData, ref float[] fData)
        {
            GenerateTrendData(nPoints, 100.0f, ref tData, ref fData);
        }

        /// <summary>
        /// Builds a span of nPoints days that begins nPoints/2 days before now (integer division).
        /// Example: nPoints 10 runs from 5 days ago to 5 days ahead. The local named end holds the
        /// earlier time and start the later one, and they are passed in that order as tStart and
        /// tEnd.
        /// </summary>
        public void GenerateTrendData(int nPoints, float fMaxVal, ref System.DateTime[] tData, ref float[] fData)
        {
            System.DateTime end = System.DateTime.Now;
            end = end.AddDays(-nPoints/2);

            System.DateTime start = end;
            start = start.AddDays(nPoints);

            GenerateTrendData(nPoints, end, start, fMaxVal, ref tData, ref fData);
        }

        /// <summary>
        /// Timestamps step by (tEnd - tStart)/nPoints ticks, truncated, so the last stamp is tStart
        /// plus nPoints-1 steps and lands one step before tEnd. The first value is 0, the last is
        /// fMaxVal, and the values between are uniform in [0, fMaxVal). nPoints must be at least 1.
        /// </summary>
        public void GenerateTrendData(int nPoints, DateTime tStart, DateTime tEnd, float fMaxVal, ref System.DateTime[] tData, ref float[] fData)
        {
            // Build uniform time values.
            TimeSpan ts = tEnd - tStart;
            long duration = ts.Ticks;
            long tinc = duration / nPoints;

            TimeSpan tsInc = new TimeSpan(tinc);

            tData[0] = tStart;
            fData[0] = 0.0f;
            // Index 0 is filled before the loop so that each later stamp can add tsInc to the one
            // before it.
            for (int i = 1; i < nPoints; i++)
            {
                tData[i] = tData[i-1] + tsInc;
                fData[i] = fMaxVal * (float)rnd.NextDouble();
            }

            fData[nPoints - 1] = fMaxVal;
        }

        /// <summary>
        /// Steps like the overload above with a fixed 0 to 100 range, but the last stamp is then
        /// overwritten with end. The final interval is therefore about two steps long while all the
        /// others are one.
        /// </summary>
        public void GenerateTrendData(int nPoints, DateTime start, DateTime end, ref System.DateTime[] tData, ref float[] fData)
        {
            tData[0] = start;
            fData[0] = 0.0f;

            TimeSpan tsInc = new TimeSpan((end.Ticks - start.Ticks)/nPoints);

            for (int i = 1; i < nPoints; i++)
            {
                tData[i] = tData[i - 1] + tsInc;

                fData[i] = (float)((double)100.0 * rnd.NextDouble());
            }

            tData[nPoints-1] = end;
            fData[nPoints - 1] = 100.0f;
        }


        /// <summary>
        /// Values are uniform in [min, max) except the endpoints, which are pinned to min and max;
        /// timestamps follow the fixed-range overload above, with end written last.
        /// </summary>
        public void GenerateTrendData(int nPoints, DateTime start, DateTime end,
            float min, float max, ref System.DateTime[] tData, ref float[] fData)
        {
            tData[0] = start;
            fData[0] = min;

            TimeSpan tsInc = new TimeSpan((end.Ticks - start.Ticks)/nPoints);

            for (int i = 1; i < nPoints; i++)
            {
                tData[i] = tData[i - 1] + tsInc;

                fData[i] = min + (max-min) * (float)rnd.NextDouble();
            }

            tData[nPoints-1] = end;
            fData[nPoints - 1] = max;
        }

        /// <summary>
        /// X = sin(phase) and Y = sin(phase + fPhase·2π), both with unit amplitude, so fPhase is a
        /// fraction of a cycle. Example: fPhase 0.25 puts Y a quarter cycle ahead and the points
        /// trace a circle; fPhase 0 gives a diagonal line.
        /// </summary>
        public void GenerateOrbitData(int nPoints, float fPeriods, float fPhase, ref float[] fXData, ref float[] fYData)
        {
            double deltaPhase = fPeriods * 2 * Math.PI / nPoints;
            double phase = 0.0;
            double phaseOffset = fPhase * 2 * Math.PI;
            for (int i = 0; i < nPoints; i++)
            {
                fXData[i] = (float)(Math.Sin(phase));
                fYData[i] = (float)(Math.Sin(phase + phaseOffset));
                phase += deltaPhase;

            }
        }

        /// <summary>
        /// Same orbit scaled by fMaxAmpl; it also records where each cycle begins as a fractional
        /// sample index in dPulses.
        /// </summary>
        public void GenerateOrbitData(int nPoints, float fPeriods, float fPhase, float fMaxAmpl, ref float[] fXData, ref float[] fYData,
            ref double[] dPulses)
        {
            // Build array of theta pulse locations.
            double deltaPulse = (double)nPoints / (double)fPeriods;
            double pulseLocation = 0.0;
            int j = 0;
            // Markers fall at 0, n/fPeriods, 2n/fPeriods and so on, one per cycle. Example:
            // nPoints 360 and fPeriods 4 give 0, 90, 180, 270. The loop stops at nPoints or when
            // dPulses is full, and later entries keep their old contents.
            while (pulseLocation < nPoints && j < dPulses.Length)
            {
                dPulses[j++] = pulseLocation;
                pulseLocation += deltaPulse;
            }
            double deltaPhase = fPeriods * 2 * Math.PI / nPoints;
            double phase = 0.0;
            double phaseOffset = fPhase * 2 * Math.PI;
            for (int i = 0; i < nPoints; i++)
            {
                fXData[i] = fMaxAmpl * (float)(Math.Sin(phase));
                fYData[i] = fMaxAmpl * (float)(Math.Sin(phase + phaseOffset));
                phase += deltaPhase;
            }
        }

        /// <summary>
        /// Sinusoid centred on (fMin+fMax)/2 with amplitude (fMax-fMin)/2, so without noise it
        /// swings exactly between fMin and fMax, starting at fPhase·2π. A new Random is created for
        /// each call and hides the shared field.
        /// </summary>
        public void GenerateCircWformData(int nPoints, float fPeriods, float fPhase, 
            float fMin, float fMax, float fNoise, ref float[] fData)
        {
            // Random number generator:
            Random rnd = new Random();

            double noiseLevel = (double)fNoise;
            double deltaPhase = fPeriods * 2.0 * Math.PI / nPoints;
            double phase = 0.0;
            double phaseOffset = fPhase * 2.0 * Math.PI;
            double amplitude = (fMax - fMin) / 2.0;
            double avg = (fMin + fMax) / 2.0;
            for (int i = 0; i < nPoints; i++)
            {
                fData[i] = (float)(avg + amplitude * Math.Sin(phase + phaseOffset));
                if (noiseLevel > 0.0)
                {
                    // noiseLevel enters twice, so the added noise is uniform within
                    // ±noiseLevel²·amplitude/2. Example: noise 0.2 and amplitude 10 give at most
                    // ±0.2.
                    float randAmpl = (float)(noiseLevel * (rnd.NextDouble() - 0.5) * noiseLevel * amplitude);
                    fData[i] += randAmpl;
                }
                phase += deltaPhase;
            }
        }

        /// <summary>
        /// Writes three linear ramps, each starting at its offset and adding its step per point.
        /// Phase is wrapped into (-180, 180] before the first write and after every step, so a
        /// start of 170 with step 20 gives -170 as the second value.
        /// </summary>
        public void GeneratePeakPhaseData(int nPoints, float fRpmOffset, float fRpmStep,
            float fAmplOffset, float fAmplStep, float fPhaseOffset, float fPhaseStep,
            ref float[] fRpmData, ref float[] fAmplData, ref float[] fPhaseData)
        {
            float fRpm = fRpmOffset;
            float fAmpl = fAmplOffset;
            float fPhase = fPhaseOffset;
            NormalizePhase(ref fPhase);
            for (int i = 0; i < nPoints; i++)
            {
                fRpmData[i] = fRpm;
                fAmplData[i] = fAmpl;
                fPhaseData[i] = fPhase;
                fRpm += fRpmStep;
                fAmpl += fAmplStep;
                fPhase += fPhaseStep;
                NormalizePhase(ref fPhase);
            }
        }

        /// <summary>
        /// RPM ramps across all points. For the first nPoints/2 points X stays at fXMin while Y
        /// climbs; Y then holds at fYMax while X climbs, which makes an L-shaped path. With an even
        /// nPoints, X and RPM stop one increment short of their maxima.
        /// </summary>
        public void GenerateShaftCenterline(int nPoints, float fRpmMin, float fRpmMax,
            float fXMin, float fXMax, float fYMin, float fYMax,
            ref float[] fRpmData, ref float[] fXData, ref float[] fYData)
        {
            float fRpmInc = (fRpmMax - fRpmMin) / nPoints;
            float fXInc = (fXMax - fXMin) / (nPoints/2);
            float fYInc = (fYMax - fYMin) / (nPoints/2);

            float fRpm = fRpmMin;
            float fX = fXMin;
            float fY = fYMin;

            int i;

            for (i = 0; i < nPoints/2; i++)
            {
                fRpmData[i] = fRpm;
                fXData[i] = fX;
                fYData[i] = fY;
                fRpm += fRpmInc;
                fY += fYInc;
            }

            for (; i < nPoints; i++)
            {
                fRpmData[i] = fRpm;
                fXData[i] = fX;
                fYData[i] = fY;
                fRpm += fRpmInc;
                fX += fXInc;
            }
        }


        /// <summary>
        /// Angles step by 360/nPoints degrees from 0 and end one step before 360. Radii alternate
        /// between fMeanR+fDeltaR at even indices and fMeanR-fDeltaR at odd ones, giving a spiked
        /// star. Example: nPoints 8 gives angles 0, 45, … 315.
        /// </summary>
        public void GeneratePolarFlower(int nPoints,
            float fMeanR, float fDeltaR,
            ref float[] fAngData, ref float[] fRadData)
        {
            float fAngInc = 360.0f / nPoints;
            float fAng = 0.0f;
            int i = 0;
            while (i < nPoints)
            {
                fAngData[i] = fAng;
                if (i % 2 == 0)
                {
                    fRadData[i] = fMeanR + fDeltaR;
                }
                else
                {
                    fRadData[i] = fMeanR - fDeltaR;
                }
                i++;
                fAng += fAngInc;
            }
        }

        /// <summary>
        /// Wraps by whole turns into (-180, 180]: 540 becomes 180, and -180 also becomes 180
        /// because the lower bound is exclusive.
        /// </summary>
        public void NormalizePhase(ref float fPhase)
        {
            while (fPhase > 180.0f) fPhase -= 360.0f;
            while (fPhase <= -180.0f) fPhase += 360.0f;
        }

        /// <summary>
        /// Fills blocks of equal powers of ten, falling from 10^ceil(log10|max|). Example: min 0.01
        /// and max 1000 span decades -2 to 3, which is 5 blocks; nPoints 20 gives 4 points each of
        /// 1000, 100, 10, 1 and 0.1. The per-block count is rounded up, so 21 points would write 25
        /// entries, and fData must be that long.
        /// </summary>
        public void GenerateDecadeData(int nPoints,
            float fDataMinY, float fDataMaxY, ref float[] fData)
        {
            double decStart = Math.Floor(Math.Log10(Math.Abs((double)fDataMinY)));
            double decEnd = Math.Ceiling(Math.Log10(Math.Abs((double)fDataMaxY)));

            int nDecades = (int)Math.Ceiling(decEnd - decStart);
            int pointsPerDecade = (int)Math.Ceiling((double)nPoints / (double)nDecades);
            double dec = decEnd;

            int j;
            int i;
            int cnt = 0;
            for  (i = 0; i < nDecades; i++)
            {
                float val = (float)Math.Pow(10, dec);
                for (j = 0; j < pointsPerDecade; j++)
                {
                    fData[cnt++] = val;
                }
                dec = dec - 1;
            }
        }

        /// <summary>
        /// Falls from fDataMaxY by (max-min)/nPoints per point, so the last value is min plus one
        /// increment. Example: 0 to 10 over 5 points gives 10, 8, 6, 4, 2.
        /// </summary>
        public void GenerateLinearData(int nPoints,
            float fDataMinY, float fDataMaxY, ref float[] fData)
        {
            float min = fDataMinY;
            float max = fDataMaxY;
            float inc = (max - min) / nPoints;

            float val = max;

            for (int i = 0; i < nPoints; i++)
            {
                fData[i] = val;
                val -= inc;
            }
        }

        /// <summary>
        /// X is the sample index. Y walks through nSteps evenly spaced levels from min to max, or
        /// from max to min when not increasing; range 0..10 with 3 steps gives levels 0, 5 and 10.
        /// </summary>
        public void GenerateStepData(int nPoints,
            float fDataMinY, float fDataMaxY, int nSteps, bool bIncreasing,
            float fRandomNoise, ref float[] fXData, ref float[] fYData)
        {
            float dYStep = (fDataMaxY - fDataMinY) / (nSteps-1);
            float yVal;
            if (bIncreasing)
            {
                yVal = fDataMinY;
            }
            else
            {
                yVal = fDataMaxY;
                dYStep = -dYStep;
            }
            int pointsPerStep = nPoints / nSteps;
            int stepN = 0;
            for (int i = 0; i < nPoints; i++)
            {
                fXData[i] = (float)i;
                fYData[i] = yVal;
                stepN++;
                // The counter is incremented before the test, so each level holds pointsPerStep+1
                // points. Example: 12 points and 3 steps give pointsPerStep 4 and levels at
                // indices 0-4, 5-9 and 10-11.
                if (stepN > pointsPerStep)
                {
                    yVal += dYStep;
                    stepN = 0;
                }
            }
            if (fRandomNoise != 0.0f)
            {
                float amp = Math.Abs(fRandomNoise);
                for (int i = 0; i < nPoints; i++)
                {
                    // Noise is uniform in [-amp/2, amp/2) and the sign of fRandomNoise is ignored.
                    // Results are clamped to the original range, but only when noise is added.
                    fYData[i] += (amp * (float)rnd.NextDouble() - amp/2.0f);
                    if (fYData[i] > fDataMaxY) fYData[i] = fDataMaxY;
                    if (fYData[i] < fDataMinY) fYData[i] = fDataMinY;
                }
            }
        }

        /// <summary>
        /// Polar form of GenerateStepData, with the same stepped radius, counter rule and clamped
        /// noise. Angle runs from 0 at the first point to 360 at the last, so the outline closes;
        /// nPoints must be greater than 1.
        /// </summary>
        public void GeneratePolarStepData(int nPoints,
            float fDataMinR, float fDataMaxR, int nSteps, bool bIncreasing,
            float fRandomNoise, ref float[] fAData, ref float[] fRData)
        {
            float dRStep = (fDataMaxR - fDataMinR) / (nSteps-1);
            float rVal;
            if (bIncreasing)
            {
                rVal = fDataMinR;
            }
            else
            {
                rVal = fDataMaxR;
                dRStep = -dRStep;
            }
            int pointsPerStep = nPoints / nSteps;
            int stepN = 0;
            for (int i = 0; i < nPoints; i++)
            {
                fAData[i] = (float)i * 360f/((float)nPoints - 1);
                fRData[i] = rVal;
                stepN++;
                if (stepN > pointsPerStep)
                {
                    rVal += dRStep;
                    stepN = 0;
                }
            }
            if (fRandomNoise != 0.0f)
            {
                float amp = Math.Abs(fRandomNoise);
                for (int i = 0; i < nPoints; i++)
                {
                    fRData[i] += (amp * (float)rnd.NextDouble() - amp/2.0f);
                    if (fRData[i] > fDataMaxR) fRData[i] = fDataMaxR;
                    if (fRData[i] < fDataMinR) fRData[i] = fDataMinR;
                }
            }
        }

        /// <summary>
        /// Values follow the same levels, counter rule and clamped noise as GenerateStepData, with
        /// one timestamp per minute.
        /// </summary>
        public void GenerateStepTrendData(int nPoints,
            float fDataMinY, float fDataMaxY, int nSteps, bool bIncreasing,
            float fRandomNoise, ref System.DateTime[] tData, ref float[] fData)
        {
            tData[0] = System.DateTime.Now;
            tData[0] = tData[0].AddMinutes(-nPoints / 2);
            // Truncating to the date makes the series start at midnight of the day that was
            // nPoints/2 minutes ago.
            tData[0] = tData[0].Date;

            fData[0] = 0.0f;
            float dYStep = (fDataMaxY - fDataMinY) / (nSteps-1);
            float yVal;
            if (bIncreasing)
            {
                yVal = fDataMinY;
            }
            else
            {
                yVal = fDataMaxY;
                dYStep = -dYStep;
            }
            int pointsPerStep = nPoints / nSteps;
            int stepN = 0;
            for (int i = 0; i < nPoints; i++)
            {
                if (i > 0)
                {
                    tData[i] = tData[i - 1].AddMinutes(1.0);
                }
				fData[i] = yVal;

                stepN++;
                if (stepN > pointsPerStep)
                {
                    yVal += dYStep;
                    stepN = 0;
                }
            }
            if (fRandomNoise != 0.0f)
            {
                float amp = Math.Abs(fRandomNoise);
                for (int i = 0; i < nPoints; i++)
                {
                    fData[i] += (amp * (float)rnd.NextDouble() - amp/2.0f);
                    if (fData[i] > fDataMaxY) fData[i] = fDataMaxY;
                    if (fData[i] < fDataMinY) fData[i] = fDataMinY;
                }
            }
        }

        /// <summary>
        /// Traces the cube's edges as one continuous polyline, retracing some edges, and returns
        /// the number of points written: 31 for the plain cube and 34 with the clipped corner.
        /// Clipping replaces the corner at the maximum of all three axes with points a quarter side
        /// in along its three edges.
        /// </summary>
        public int GenerateCubeData(int maxPoints, float fSideLength,
            float fXCenter, float fYCenter, float fZCenter, bool bClipCorner,
            ref float[] fXData, ref float[] fYData, ref float[] fZData)
        {
            // Only maxPoints is compared here; the lengths of the arrays themselves are not
            // checked.
            if (bClipCorner && maxPoints < 35)
            {
                throw new ArgumentException("Clipped corner cube requires 35 points.", "maxPoints");

            }
            else if (maxPoints < 32)
            {
                throw new ArgumentException("Simple cube requires 32 points.", "maxPoints");
            }

            // Index 0 of each position array is the minimum face and index 2 the maximum face.
            // Index 1 lies halfway between the centre and the maximum face and is used only for
            // the clipped corner.
            float halfSide = fSideLength / 2.0f;

            float[] xpos = new float[5];
            float[] ypos = new float[5];
            float[] zpos = new float[5];

            xpos[0] = fXCenter - halfSide;
            xpos[1] = fXCenter + halfSide/2.0f;
            xpos[2] = fXCenter + halfSide;

            ypos[0] = fYCenter - halfSide;
            ypos[1] = fYCenter + halfSide / 2.0f;
            ypos[2] = fYCenter + halfSide;

            zpos[0] = fZCenter - halfSide;
            zpos[1] = fZCenter + halfSide / 2.0f;
            zpos[2] = fZCenter + halfSide;

            int i = 0;
            fXData[i] = xpos[0];
            fYData[i] = ypos[0];
            fZData[i] = zpos[0];
            i++;
            fXData[i] = xpos[0];
            fYData[i] = ypos[0];
            fZData[i] = zpos[2];
            i++;
            fXData[i] = xpos[2];
            fYData[i] = ypos[0];
            fZData[i] = zpos[2];
            i++;
            fXData[i] = xpos[2];
            fYData[i] = ypos[0];
            fZData[i] = zpos[0];
            i++;
            fXData[i] = xpos[0];
            fYData[i] = ypos[0];
            fZData[i] = zpos[0];
            i++;
            fXData[i] = xpos[0];
            fYData[i] = ypos[2];
            fZData[i] = zpos[0];
            i++;
            fXData[i] = xpos[2];
            fYData[i] = ypos[2];
            fZData[i] = zpos[0];
            i++;
            fXData[i] = xpos[2];
            fYData[i] = ypos[0];
            fZData[i] = zpos[0];
            i++;
            fXData[i] = xpos[0];
            fYData[i] = ypos[0];
            fZData[i] = zpos[0];
            i++;
            fXData[i] = xpos[0];
            fYData[i] = ypos[0];
            fZData[i] = zpos[2];
            i++;
            fXData[i] = xpos[0];
            fYData[i] = ypos[2];
            fZData[i] = zpos[2];
            i++;
            fXData[i] = xpos[0];
            fYData[i] = ypos[2];
            fZData[i] = zpos[0];
            i++;
            fXData[i] = xpos[0];
            fYData[i] = ypos[0];
            fZData[i] = zpos[0];
            i++;
            fXData[i] = xpos[0];
            fYData[i] = ypos[2];
            fZData[i] = zpos[0];
            i++;
            fXData[i] = xpos[2];
            fYData[i] = ypos[2];
            fZData[i] = zpos[0];
            i++;
            if (bClipCorner)
            {
                // Clipped: instead of touching the corner, the path goes through two of the cut
                // points, (max, max, mid) and then (mid, max, max).
                fXData[i] = xpos[2];
                fYData[i] = ypos[2];
                fZData[i] = zpos[1];
                i++;
                fXData[i] = xpos[1];
                fYData[i] = ypos[2];
                fZData[i] = zpos[2];
            }
            else
            {
                fXData[i] = xpos[2];
                fYData[i] = ypos[2];
                fZData[i] = zpos[2];
            }
            i++;
            fXData[i] = xpos[0];
            fYData[i] = ypos[2];
            fZData[i] = zpos[2];
            i++;
            fXData[i] = xpos[0];
            fYData[i] = ypos[2];
            fZData[i] = zpos[0];
            i++;
            fXData[i] = xpos[0];
            fYData[i] = ypos[0];
            fZData[i] = zpos[0];
            i++;
            fXData[i] = xpos[2];
            fYData[i] = ypos[0];
            fZData[i] = zpos[0];
            i++;
            fXData[i] = xpos[2];
            fYData[i] = ypos[2];
            fZData[i] = zpos[0];
            i++;
            if (bClipCorner)
            {
                fXData[i] = xpos[2];
                fYData[i] = ypos[2];
                fZData[i] = zpos[1];
                i++;
                fXData[i] = xpos[2];
                fYData[i] = ypos[1];
                fZData[i] = zpos[2];
            }
            else
            {
                fXData[i] = xpos[2];
                fYData[i] = ypos[2];
                fZData[i] = zpos[2];
            }
            i++;
            fXData[i] = xpos[2];
            fYData[i] = ypos[0];
            fZData[i] = zpos[2];
            i++;
            fXData[i] = xpos[2];
            fYData[i] = ypos[0];
            fZData[i] = zpos[0];
            i++;
            fXData[i] = xpos[0];
            fYData[i] = ypos[0];
            fZData[i] = zpos[0];
            i++;
            fXData[i] = xpos[0];
            fYData[i] = ypos[0];
            fZData[i] = zpos[2];
            i++;
            fXData[i] = xpos[2];
            fYData[i] = ypos[0];
            fZData[i] = zpos[2];
            i++;
            if (bClipCorner)
            {
                fXData[i] = xpos[2];
                fYData[i] = ypos[1];
                fZData[i] = zpos[2];
                i++;
                fXData[i] = xpos[1];
                fYData[i] = ypos[2];
                fZData[i] = zpos[2];
            }
            else
            {
                fXData[i] = xpos[2];
                fYData[i] = ypos[2];
                fZData[i] = zpos[2];
            }
            i++;
            fXData[i] = xpos[0];
            fYData[i] = ypos[2];
            fZData[i] = zpos[2];
            i++;
            fXData[i] = xpos[0];
            fYData[i] = ypos[0];
            fZData[i] = zpos[2];
            i++;
            fXData[i] = xpos[0];
            fYData[i] = ypos[0];
            fZData[i] = zpos[0];
            i++;

            return i;
        }

        /// <summary>
        /// Builds a wire sphere in 10-degree steps: 37 meridians (longitude -180 to 180), each with
        /// 19 points from pole to pole, then 19 parallels with 37 points each. The -180 and 180
        /// points coincide, which closes each parallel. That makes 1406 points, returned as the
        /// count, and the arrays must hold them all.
        /// </summary>
        public int GenerateSphereData(int maxPoints, float fRadius,
            float fXCenter, float fYCenter, float fZCenter, bool bDimple,
            ref float[] fXData, ref float[] fYData, ref float[] fZData)
        {
            double xVal, yVal, zVal, r, holeRadius = 0.75;
            int i = 0;
            for (double lng = -180; lng <= +180; lng += 10)
            {
                double lngRad = DrawingMath.DegToRad(lng);
                for (double lat = 0; lat <= 180; lat += 10)
                {
                    double latRad = DrawingMath.DegToRad(lat);
                    r = fRadius;
                    // With bDimple the latitude-0 point is drawn at 75% of the radius. Setting lat
                    // to 10 afterwards makes the next value 20, so the 10-degree ring is skipped:
                    // 18 points per meridian and 1332 in all.
                    if (bDimple && lat <= 10) r *= holeRadius;
                    // Latitude is measured from the +Z pole, so lat 0 maps to (0, 0, r) and lat
                    // 180 to (0, 0, -r) before the centre offset is added.
                    xVal = r * Math.Sin(latRad) * Math.Cos(lngRad);
                    yVal = r * Math.Sin(latRad) * Math.Sin(lngRad);
                    zVal = r * Math.Cos(latRad);
                    fXData[i] = ((float)xVal + fXCenter);
                    fYData[i] = ((float)yVal + fYCenter);
                    fZData[i++] = ((float)zVal + fZCenter);
                    if (bDimple && lat <= 10) lat = 10;
                }
            }
            for (double lat = 0; lat <= 180; lat += 10)
            {
                double latRad = DrawingMath.DegToRad(lat);
                for (double lng = -180; lng <= +180; lng += 10)
                {
                    double lngRad = DrawingMath.DegToRad(lng);
                    r = fRadius;
                    if (bDimple && lat <= 10) r *= holeRadius;
                    xVal = r * Math.Sin(latRad) * Math.Cos(lngRad);
                    yVal = r * Math.Sin(latRad) * Math.Sin(lngRad);
                    zVal = r * Math.Cos(latRad);
                    fXData[i] = ((float)xVal + fXCenter);
                    fYData[i] = ((float)yVal + fYCenter);
                    fZData[i++] = ((float)zVal + fZCenter);
                }
                if (bDimple && lat <= 10) lat = 10;
            }
            return i;
        }

        /// <summary>
        /// Produces a Gaussian bump of height fDataMaxY centred on the sample index fPulseLoc.
        /// </summary>
        public void GeneratePulseData(int nPoints, float fPulseLoc, 
            float fPulseWidth, float fDataMaxY, ref float[] fData)
        {
            const double maxVal = 0.5;
            double max = (double)fDataMaxY;
            double center = (double)fPulseLoc;
            double decay = (double)fPulseWidth;
            // Set the decay factor: Value(P) = AMax * exp(-DecayFactor * (P - PLoc)*(P - PLoc));
            double c = -0.25 * Math.Log(maxVal) / decay / decay;
            for (int i = 0; i < nPoints; i++)
            {
                double p = (double)i;
                fData[i] = (float)(max * Math.Pow(Math.E, -c * (p - center) * (p - center)));
            }
        }

        /// <summary>
        /// Runs up the left side, across the top, down the right side and back along the bottom,
        /// with nPoints/4 points per side. Each corner appears twice, once at the end of a side and
        /// again at the start of the next. Leftover points when nPoints is not a multiple of 4 are
        /// not written.
        /// </summary>
        public void GenerateRectangleData(int nPoints,
            float fXMin, float fXMax, float fYMin, float fYMax, bool bClipMaxCorner,
            ref float[] fXData, ref float[] fYData)
        {
            if (nPoints < 8)
            {
                throw new ArgumentException("Rectangle data requires 8 points.", "nPoints");
            }
            else
            {
                int nPoints4segs = nPoints / 4;
                int i = 0;
                int j;
                // Dividing by the per-side count minus one lands each side's last point on its far
                // corner; nPoints 8 gives 2 points per side, just the corners.
                float fXInc = (fXMax - fXMin) / (nPoints4segs - 1);
                float fYInc = (fYMax - fYMin) / (nPoints4segs - 1);

                float fX = fXMin;
                float fY = fYMin;
                for (j = 0; j < nPoints4segs; j++)
                {
                    fXData[i] = fX;
                    fYData[i] = fY;
                    i++;
                    fY += fYInc;
                }

                fY = fYMax;
                fX = fXMin;
                for (j = 0; j < nPoints4segs; j++)
                {
                    fXData[i] = fX;
                    fYData[i] = fY;
                    i++;
                    // With clipping, X stops advancing at fXMax - 2·fXInc, so the last three
                    // points of the top side coincide there.
                    if (j < nPoints4segs - 3 || !bClipMaxCorner) fX += fXInc;
                }

                fX = fXMax;
                fY = fYMax;
                // The clipped right side starts 2·fYInc below the top and repeats that point three
                // times before descending. The step from the top's last point to here cuts the
                // corner diagonally.
                if (bClipMaxCorner) fY -= (2.0f * fYInc);
                for (j = 0; j < nPoints4segs; j++)
                {
                    fXData[i] = fX;
                    fYData[i] = fY;
                    i++;
                    if (j > 1 || !bClipMaxCorner) fY -= fYInc;
                }

                fY = fYMin;
                fX = fXMax;
                for (j = 0; j < nPoints4segs; j++)
                {
                    fXData[i] = fX;
                    fYData[i] = fY;
                    i++;
                    fX -= fXInc;
                }
            }
        }
    }
}
